using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace Queues {
    /// <summary>
    /// Several circular queues sharing one head, tail and count, so a data number names the same
    /// slot in every queue and an enqueue adds the same number of values to each.
    /// </summary>
    public class MultiCBufferSlim<T> : ICollection {
        /// <summary>
        /// Mounts the buffer with no consumers, a token that never cancels, and parallel copies
        /// limited to the processor count; Mount throws for a queueSize below 1.
        /// </summary>
        public MultiCBufferSlim(int queueSize, Mode mode, int nQueues) {
            this.cancelToken = default(CancellationToken);
            po.MaxDegreeOfParallelism = Environment.ProcessorCount;
            Mount(queueSize, mode, nQueues);
        }

        /// <summary>
        /// Registers each consumer with a dequeue signal of 1, starting at data number 0 since
        /// nothing is stored yet; a null array registers none. With queueSize 1 this throws,
        /// because 1 plus EnqueueSignal 1 exceeds it.
        /// </summary>
        public MultiCBufferSlim(int queueSize, Mode mode, int nQueues, object[] consumers)
            : this(queueSize, mode, nQueues) {
            if (consumers != null) for (int i = 0; i < consumers.Length; i++) Register(consumers[i]);
        }

        /// <summary>
        /// The token is stored after the chained constructors run and governs every later wait:
        /// cancelling it makes waiting enqueues return without writing and waiting reads return
        /// empty arrays.
        /// </summary>
        public MultiCBufferSlim(int queueSize, Mode mode, int nQueues, object[] consumers, CancellationToken cancelToken)
            : this(queueSize, mode, nQueues, consumers) {
            this.cancelToken = cancelToken;
        }

        /// <summary>
        /// Free slots per queue that a consumer's removal must leave before waiting producers are
        /// woken; a new value is checked against the current DequeueSignal under the write lock.
        /// </summary>
        public int EnqueueSignal {
            get { return enqueueSignal; }
            set {
                rwls.EnterWriteLock();
                try {
                    try {
                        // Example: queueSize 10 and DequeueSignal 3 accept up to 7 and reject 8,
                        // since 8 + 3 = 11 exceeds 10.
                        if (value + dequeueSignal > queueSize) throw new ArgumentOutOfRangeException("The sum of EnqueueSignal and DequeueSignal must be smaller than the size to avoid Deadlocks.");
                        enqueueSignal = value;
                    } catch (Exception e) { throw e; }
                } finally { rwls.ExitWriteLock(); }
            }
        }

        /// <summary>
        /// Smallest dequeue signal among registered consumers; an enqueue wakes waiting readers
        /// only once the stored count reaches it. Mount sets it to 1, and it becomes int.MaxValue
        /// after the last consumer leaves.
        /// </summary>
        public int DequeueSignal {
            get { return dequeueSignal; }
        }

        /// <summary>
        /// Snapshot of every stored value, laid out queue after queue in one flat array.
        /// </summary>
        public T[] QueueValues {
            get {
                long initDataNumber;
                int nReqValues;

                rwls.EnterReadLock();
                try {
                    // Oldest number and count are read together under the lock so the range
                    // matches one state; the copies run after the lock is released.
                    initDataNumber = _lastEnqueuedDataNumber - _count + 1;
                    nReqValues = _count;
                } finally { rwls.ExitReadLock(); }

                T[] reqValues = new T[nReqValues * nQueues];

                // Example: with 2 queues and 3 stored values the result is queue 0's three values
                // followed by queue 1's, each block starting at i * nReqValues.
                for (int i = 0; i < nQueues; i++) Array.Copy(GetValuesCB(initDataNumber, nReqValues, i)[0], 0, reqValues, i * nReqValues, nReqValues);
                return reqValues;
            }
        }
        /// <summary>
        /// Same snapshot interleaved by data number: value i of queue j sits at i * NQueues + j.
        /// </summary>
        public T[] QueueValuesMux {
            get {
                long initDataNumber;
                int nReqValues;

                rwls.EnterReadLock();
                try {
                    initDataNumber = _lastEnqueuedDataNumber - _count + 1;
                    nReqValues = _count;
                } finally { rwls.ExitReadLock(); }

                return GetValuesMuxCB(initDataNumber, nReqValues);
            }
        }
        /// <summary>
        /// Same snapshot as one array per queue, indexed [queue][value].
        /// </summary>
        public T[][] QueuesValues {
            get {
                long initDataNumber;
                int nReqValues;

                rwls.EnterReadLock();
                try {
                    initDataNumber = _lastEnqueuedDataNumber - _count + 1;
                    nReqValues = _count;
                } finally { rwls.ExitReadLock(); }
                return GetValuesCB(initDataNumber, nReqValues);
            }
        }

        /// <summary>
        /// Values per queue enqueued since the last Reset, including those already released or
        /// overwritten; it is 0 right after Reset, when the last number is -1.
        /// </summary>
        public long QueueTotalCount {
            get { return _lastEnqueuedDataNumber + 1; }
        }

        /// <summary>
        /// Values per queue still held, from the slowest consumer's position to the last enqueued
        /// number, capped at QueueSize after an enqueue.
        /// </summary>
        public int QueueCount {
            get { return _count; }
        }

        /// <summary>
        /// Slots per queue; in Growable mode it doubles each time IncreaseBufferCB replaces the
        /// arrays.
        /// </summary>
        public int QueueSize {
            get { return queueSize; }
        }

        /// <summary>
        /// Bound on the slots per queue that growth may reach; -1, set by Mount, means no bound,
        /// and values below -1 are rejected.
        /// </summary>
        public int QueueSizeLimit {
            get { return queueSizeLimit; }
            set {
                if (value < -1) throw new ArgumentException("The value of QueueSizeLimit must be greater than zero or must equals -1.");
                queueSizeLimit = value;
            }
        }

        public int NQueues {
            get { return nQueues; }
        }

        /// <summary>
        /// Bound on total slots, checked as the new per-queue size times NQueues when growing; -1
        /// means no bound.
        /// </summary>
        public long SizeLimit {
            get { return sizeLimit; }
            set {
                if (value < -1) throw new ArgumentException("The value of SizeLimit must be greater than zero or must equals -1.");
                sizeLimit = value;
            }
        }

        /// <summary>
        /// In these modes readers wait for missing data instead of getting QueueUnderrunException;
        /// Growable is included.
        /// </summary>
        public bool IsBlockingUnderrun {
            get { return mode == Mode.BlockingAll || mode == Mode.BlockingUnderrun || mode == Mode.Growable; }
        }

        /// <summary>
        /// In these modes producers wait for space instead of getting QueueOverrunException;
        /// Growable enlarges the arrays instead.
        /// </summary>
        public bool IsBlockingOverrun {
            get { return mode == Mode.BlockingAll || mode == Mode.BlockingOverrun; }
        }

        /// <summary>
        /// False after Unmount until Mount builds new arrays.
        /// </summary>
        public bool IsMounted {
            get { return buffer != null; }
        }

        /// <summary>
        /// Every Parallel.For copy in the class passes this same options object, so this setting
        /// limits all of them.
        /// </summary>
        public int MaxDegreeOfParallelism {
            get { return po.MaxDegreeOfParallelism; }
            set { po.MaxDegreeOfParallelism = value; }
        }

        /// <summary>
        /// Applies new sizes and mode and starts over: previous consumers and their signals are
        /// dropped, both signals return to 1, size limits return to -1 and Reset rebuilds the
        /// arrays.
        /// </summary>
        public void Mount(int queueSize, Mode mode, int nQueues) {
            rwls.EnterWriteLock();
            try {
                // Checked before any field changes, so a rejected call leaves the previous setup
                // in place.
                if (queueSize < 1) throw new ArgumentException("size must be greater than zero.");

                this.queueSize = queueSize;
                this.mode = mode;
                this.nQueues = nQueues;
                firstDataNumberToDequeue = new Dictionary<object, long>();
                dequeueSignals = new Dictionary<object, int>();
                enqueueSignal = 1;
                dequeueSignal = 1;
                sizeLimit = -1;
                queueSizeLimit = -1;
            } finally { rwls.ExitWriteLock(); }

            // Called after the write lock is released, because the lock is built with the default
            // constructor, which forbids recursive entry; entering it again here would throw
            // LockRecursionException.
            Reset();
        }

        /// <summary>
        /// Drops the arrays and consumer tables so their memory can be reclaimed; Mount must run
        /// again before the buffer is used.
        /// </summary>
        public void Unmount() {
            rwls.EnterWriteLock();
            try {
                buffer = null;
                firstDataNumberToDequeue = null;
                dequeueSignals = null;
                // Requests a generation-0 collection while the write lock is still held.
                GC.Collect(0);
            } finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Empties all queues but keeps consumers and their signals: new default-filled arrays,
        /// count 0, last number -1, and every consumer moved to data number 0, the number the next
        /// enqueued value gets.
        /// </summary>
        public void Reset() {
            rwls.EnterWriteLock();
            try {
                buffer = new T[nQueues][];

                for (int i = 0; i < nQueues; i++)
                    buffer[i] = new T[queueSize];
                _count = 0;
                _lastEnqueuedDataNumber = -1;

                // Keys are copied to an array first so the loop does not enumerate the dictionary
                // it writes to.
                object[] consumerKeys = firstDataNumberToDequeue.Keys.ToArray();
                for (int i = 0; i < consumerKeys.Length; i++) firstDataNumberToDequeue[consumerKeys[i]] = 0;
                _tail = 0;
                _head = 0;
                // Clears the finished flag, so readers wait or underrun again instead of taking
                // partial ranges.
                enqueueingFinished = false;
            } finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Adds a consumer at the oldest stored data number so it can read everything still held;
        /// an existing consumer keeps its position. Either way its dequeue signal becomes 1.
        /// </summary>
        public void Register(object consumer) {
            rwls.EnterWriteLock();
            try {
                // Example: last number 9 and count 4 give a start of 6, so the new consumer can
                // read values 6 to 9.
                if (!firstDataNumberToDequeue.ContainsKey(consumer)) firstDataNumberToDequeue[consumer] = _lastEnqueuedDataNumber + 1 - _count;
            } finally { rwls.ExitWriteLock(); }

            // Called after the lock is released because SetDequeueSignal takes the same lock; if 1
            // plus EnqueueSignal exceeds QueueSize it throws after the consumer was already added.
            SetDequeueSignal(consumer, 1);
        }

        /// <summary>
        /// Same as Register(object), with the consumer's own threshold for waking readers.
        /// </summary>
        public void Register(object consumer, int dequeueSignal) {
            rwls.EnterWriteLock();
            try {
                if (!firstDataNumberToDequeue.ContainsKey(consumer)) firstDataNumberToDequeue[consumer] = _lastEnqueuedDataNumber + 1 - _count;
            } finally { rwls.ExitWriteLock(); }

            SetDequeueSignal(consumer, dequeueSignal);
        }

        /// <summary>
        /// Removes a consumer and, under one write lock, recomputes count and tail without it and
        /// the shared dequeue signal, so data only it still needed is released and waiting
        /// producers may wake.
        /// </summary>
        public void Unregister(object consumer) {
            rwls.EnterWriteLock();
            try {
                // The null test lets the call return quietly after Unmount; unknown consumers are
                // ignored.
                if (firstDataNumberToDequeue != null && firstDataNumberToDequeue.ContainsKey(consumer)) {
                    firstDataNumberToDequeue.Remove(consumer);
                    dequeueSignals.Remove(consumer);
                    UpdateTailOnConsumerAction();
                    UpdateDequeueSignal();
                }
            } finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Registration check used at the start of most public read and remove methods; the read
        /// lock is held only for the lookup.
        /// </summary>
        public bool IsRegistered(object consumer) {
            bool c = false;
            rwls.EnterReadLock();
            try {
                c = firstDataNumberToDequeue.ContainsKey(consumer);
            } finally { rwls.ExitReadLock(); }
            return c;
        }

        /// <summary>
        /// Stores a consumer's wake threshold and recomputes DequeueSignal as the minimum over all
        /// consumers.
        /// </summary>
        public void SetDequeueSignal(object consumer, int dequeueSignal) {
            // Checked before the lock, against the current EnqueueSignal. Example: queueSize 10
            // and EnqueueSignal 4 allow signals up to 6.
            if (dequeueSignal + enqueueSignal > queueSize) throw new ArgumentOutOfRangeException("The sum of EnqueueSignal and DequeueSignal must be smaller than the size to avoid Deadlocks.");

            rwls.EnterWriteLock();
            try {
                dequeueSignals[consumer] = dequeueSignal;
                UpdateDequeueSignal();
            } finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Returns the next data number this consumer would read; unregistered consumers get
        /// ArgumentException.
        /// </summary>
        public long GetFirstDataNumber(object consumer) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            rwls.EnterReadLock();
            try {
                return firstDataNumberToDequeue[consumer];
            } finally { rwls.ExitReadLock(); }
        }

        /// <summary>
        /// Blocks until the given data number is enqueued, enqueueing finishes or the timeout
        /// passes; cancellation ends the wait silently, while a timeout still throws
        /// QueueTimeoutException. No timeout argument means no limit.
        /// </summary>
        public void WaitForDataNumber(long lastRequestedDataNumber, params int[] msTimeout) {
            try { WaitForValues(lastRequestedDataNumber, msTimeout); } 
            catch(OperationCanceledException) {}
            catch (Exception e) { throw e; }
        }
        
        /// <summary>
        /// values holds one array per queue, each as long as values[0], which sets how many data
        /// numbers are added; free space is QueueSize minus the stored count, and the mode decides
        /// what happens when it is too small.
        /// </summary>
        public void EnqueueValues(T[][] values, params int[] msTimeout) {
            try {
                // BasicOverwrittable writes whatever the free space; the write caps the count at
                // QueueSize, so the oldest stored values are overwritten.
                if (queueSize - _count >= values[0].Length || mode == Mode.BasicOverwrittable) EnqueueValuesCB(values);
                else if (mode == Mode.Growable) {
                    // Growable doubles the arrays until the run fits, or throws
                    // QueueSizeLimitException at a limit.
                    IncreaseBufferCB(values[0].Length);
                    EnqueueValuesCB(values);
                } else if (IsBlockingOverrun) {
                    // No timeout argument means -1, an unlimited wait; only the first element of
                    // msTimeout is used.
                    if (msTimeout.Length == 0) msTimeout = new int[] { -1 };
                    DateTime initTime = DateTime.Now;

                    // The free space is checked again after each wake and after each reset.
                    while (queueSize - _count < values[0].Length) {
                        spaceMres.Reset();
                        if (queueSize - _count >= values[0].Length) break;
                        try {
                            // Space is signalled by consumer releases once at least EnqueueSignal
                            // slots are free; cancellation returns without writing anything.
                            spaceMres.Wait(msTimeout[0], cancelToken);
                        } catch(OperationCanceledException) { return; }
                        // Timeout counts from the first wait, not from each wake. Example: with
                        // 100 ms, a wake at 60 ms with too little space waits again, and it throws
                        // only once over 100 ms have passed in total with space still short.
                        if (msTimeout[0] != -1) { if (DateTime.Now.Subtract(initTime).TotalMilliseconds > msTimeout[0] && queueSize - _count < values[0].Length) throw new QueueTimeoutException(); }
                    }
                    EnqueueValuesCB(values);
                } else throw new QueueOverrunException("Circular Buffer capacity exceeded --(buffer size: " + queueSize + ", data to contain: " + (_count + values[0].Length) + ")");
            } catch (Exception e) { throw e; }
        }

        /// <summary>
        /// values is interleaved by data number, each queue's value for one number next to the
        /// others, and is split across the queues as it is written.
        /// </summary>
        public void EnqueueValuesDeMux(T[] values, int nValuesPerQueue, params int[] msTimeout) {
            // Example: 3 queues and 2 values per queue need exactly 6 values, read as a0 b0 c0 a1
            // b1 c1.
            if (nValuesPerQueue * nQueues != values.Length) throw new ArgumentException("The number of values to enqueue in each queue missmatch with the size of the array of values.");
            try {
                // Unlike EnqueueValues there is no branch for BasicOverwrittable here, so in that
                // mode a run larger than the free space reaches the overrun exception.
                if (queueSize - _count >= nValuesPerQueue) EnqueueValuesDeMuxCB(values);
                else if (mode == Mode.Growable) {
                    IncreaseBufferCB(nValuesPerQueue);
                    EnqueueValuesDeMuxCB(values);
                } else if (IsBlockingOverrun) {
                    if (msTimeout.Length == 0) msTimeout = new int[] { -1 };
                    DateTime initTime = DateTime.Now;

                    while (queueSize - _count < nValuesPerQueue) {
                        spaceMres.Reset();
                        if (queueSize - _count >= nValuesPerQueue) break;
                        try {
                            spaceMres.Wait(msTimeout[0], cancelToken);
                        } catch (OperationCanceledException) { return; }
                        if (msTimeout[0] != -1) { if (DateTime.Now.Subtract(initTime).TotalMilliseconds > msTimeout[0] && queueSize - _count < nValuesPerQueue) throw new QueueTimeoutException(); }
                    }
                    EnqueueValuesDeMuxCB(values);
                } else throw new QueueOverrunException("Circular Buffer capacity exceeded --(buffer size: " + queueSize + ", data to contain: " + (_count + nValuesPerQueue) + ")");
            } catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Marks that no more data will come and wakes readers in blocking modes; reads that reach
        /// past the last number then return the shorter range with valuesOver set instead of
        /// waiting. Reset clears it.
        /// </summary>
        public void EnqueueingFinished() {
            enqueueingFinished = true;
            if (IsBlockingUnderrun) mres.Set();
        }

        /// <summary>
        /// Reads nValues from the consumer's own position and advances it past what was returned.
        /// </summary>
        public T[][] DequeueFirstValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
            } finally { rwls.ExitReadLock(); }
            
            return DequeueValues(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        /// <summary>
        /// Copies only the queues listed in queueIndexes, in that order; the position is one number
        /// for all queues, so values of unlisted queues are skipped as well.
        /// </summary>
        public T[][] DequeueFirstValues(object consumer, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
            } finally { rwls.ExitReadLock(); }
            
            return DequeueValues(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }
        
        /// <summary>
        /// Reads the newest nValues and moves the consumer past them, skipping older values it had
        /// not read.
        /// </summary>
        public T[][] DequeueLatestValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            valuesOver = false;
            // Waits until at least nValues are stored or enqueueing finishes; cancellation returns
            // an empty array and leaves the position unchanged.
            try { WaitForLatestValues(nValues, msTimeout); }
            catch(OperationCanceledException) { return new T[0][]; }
            catch (Exception e) { throw e; }
            
            long startingDataNumber;
            rwls.EnterReadLock();
            try {
                // Start is the later of the nValues-th newest and the oldest stored number.
                // Example: last 19 and count 8: nValues 5 gives 15 (values 15 to 19), nValues 10
                // gives 12, the oldest held.
                startingDataNumber = Math.Max(_lastEnqueuedDataNumber + 1 - nValues, _lastEnqueuedDataNumber + 1 - _count);
            } finally { rwls.ExitReadLock(); }

            // RemoveValues sets the position to just after the returned range, wherever the
            // consumer stood before.
            return DequeueValues(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        /// <summary>
        /// Same as above, copying only the queues listed in queueIndexes.
        /// </summary>
        public T[][] DequeueLatestValues(object consumer, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            valuesOver = false;
            try { WaitForLatestValues(nValues, msTimeout); }
            catch (OperationCanceledException) { return new T[0][]; }
            catch (Exception e) { throw e; }
            
            long startingDataNumber;
            rwls.EnterReadLock();
            try {
                startingDataNumber = Math.Max(_lastEnqueuedDataNumber + 1 - nValues, _lastEnqueuedDataNumber + 1 - _count);
            } finally { rwls.ExitReadLock(); }

            return DequeueValues(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Reads everything from the consumer's position to the last enqueued number and advances
        /// past it.
        /// </summary>
        public T[][] DequeueAllValues(object consumer, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            int nValues;

            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
                // Example: position 12 and last 19 give 8 values; an up-to-date consumer gets 0,
                // one empty array per queue, and its position stays the same.
                nValues = (int)(_lastEnqueuedDataNumber + 1 - startingDataNumber);
            } finally { rwls.ExitReadLock(); }

            return DequeueValues(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        /// <summary>
        /// Same as above, copying only the listed queues.
        /// </summary>
        public T[][] DequeueAllValues(object consumer, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            int nValues;

            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
                nValues = (int)(_lastEnqueuedDataNumber + 1 - startingDataNumber);
            } finally { rwls.ExitReadLock(); }

            return DequeueValues(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Copies through GetValues, which may wait, shorten the final range or throw, then moves
        /// the consumer to just after the values actually returned.
        /// </summary>
        public T[][] DequeueValues(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            try {
                T[][] reqValues = GetValues(startingDataNumber, nValues, out valuesOver, msTimeout);
                // An empty outer array, as a cancelled wait returns, leaves the position alone;
                // otherwise the row length, not nValues, sets the new position, so a short final
                // range is counted correctly.
                if (reqValues.Length != 0) RemoveValues(consumer, startingDataNumber + reqValues[0].Length - 1);
                return reqValues;
            } catch (Exception e) { throw e; }
        }
        /// <summary>
        /// Same, copying only the listed queues.
        /// </summary>
        public T[][] DequeueValues(object consumer, long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            try {
                T[][] reqValues = GetValues(startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
                if(reqValues.Length != 0) RemoveValues(consumer, startingDataNumber + reqValues[0].Length - 1);
                return reqValues;
            } catch (Exception e) { throw e; }
        }
        
        /// <summary>
        /// Interleaved form of DequeueFirstValues: value i of queue j sits at i * NQueues + j in
        /// one flat array.
        /// </summary>
        public T[] DequeueFirstValuesMux(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
            } finally { rwls.ExitReadLock(); }

            return DequeueValuesMux(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        /// <summary>
        /// Interleaved, listed queues only: value i of the k-th listed queue sits at i *
        /// queueIndexes.Length + k.
        /// </summary>
        public T[] DequeueFirstValuesMux(object consumer, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
            } finally { rwls.ExitReadLock(); }

            return DequeueValuesMux(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Interleaved form of DequeueAllValues.
        /// </summary>
        public T[] DequeueAllValuesMux(object consumer, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            int nValues;

            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
                nValues = (int)(_lastEnqueuedDataNumber + 1 - startingDataNumber);
            } finally { rwls.ExitReadLock(); }

            return DequeueValuesMux(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        /// <summary>
        /// Interleaved form of DequeueAllValues for the listed queues.
        /// </summary>
        public T[] DequeueAllValuesMux(object consumer, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            int nValues;

            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
                nValues = (int)(_lastEnqueuedDataNumber + 1 - startingDataNumber);
            } finally { rwls.ExitReadLock(); }

            return DequeueValuesMux(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Copies an interleaved range and advances the consumer by the number of data numbers it
        /// covers.
        /// </summary>
        public T[] DequeueValuesMux(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            try {
                T[] reqValues = GetValuesMux(startingDataNumber, nValues, out valuesOver, msTimeout);
                // Data numbers covered are the flat length divided by NQueues. Example: 3 queues
                // and 12 values give 4, so the position becomes start + 4; an empty array from a
                // cancelled wait sets it to startingDataNumber.
                RemoveValues(consumer, startingDataNumber + (reqValues.Length / nQueues) - 1);
                return reqValues;
            } catch (Exception e) { throw e; }
        }
        /// <summary>
        /// Interleaved copy of the listed queues, then the same advance.
        /// </summary>
        public T[] DequeueValuesMux(object consumer, long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            try {
                T[] reqValues = GetValuesMux(startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
                // The divisor is the number of listed queues, the width of each row in the result.
                RemoveValues(consumer, startingDataNumber + (reqValues.Length / queueIndexes.Length) - 1);
                return reqValues;
            } catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Copies from the consumer's position without moving it, so the same values can be read
        /// again.
        /// </summary>
        public T[][] GetFirstValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
            } finally { rwls.ExitReadLock(); }

            return GetValues(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        /// <summary>
        /// Same peek, copying only the listed queues.
        /// </summary>
        public T[][] GetFirstValues(object consumer, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
            } finally { rwls.ExitReadLock(); }

            return GetValues(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Copies the newest nValues without moving the consumer; waiting and the start choice
        /// match DequeueLatestValues.
        /// </summary>
        public T[][] GetLatestValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            valuesOver = false;
            try { WaitForLatestValues(nValues, msTimeout); } 
            catch(OperationCanceledException) { return new T[0][]; }
            catch (Exception e) { throw e; }

            long startingDataNumber;
            rwls.EnterReadLock();
            try {
                startingDataNumber = Math.Max(_lastEnqueuedDataNumber + 1 - nValues, _lastEnqueuedDataNumber + 1 - _count);
            } finally { rwls.ExitReadLock(); }

            return GetValues(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        /// <summary>
        /// Same peek of the newest values for the listed queues only.
        /// </summary>
        public T[][] GetLatestValues(object consumer, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            valuesOver = false;
            try { WaitForLatestValues(nValues, msTimeout); }
            catch (OperationCanceledException) { return new T[0][]; }
            catch (Exception e) { throw e; }

            long startingDataNumber;
            rwls.EnterReadLock();
            try {
                startingDataNumber = Math.Max(_lastEnqueuedDataNumber + 1 - nValues, _lastEnqueuedDataNumber + 1 - _count);
            } finally { rwls.ExitReadLock(); }

            return GetValues(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Copies from any start for a registered consumer without moving its position; a start
        /// older than the oldest stored number throws.
        /// </summary>
        public T[][] GetValues(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            try { return GetValues(startingDataNumber, nValues, out valuesOver, msTimeout); } catch (Exception e) { throw e; }
        }
        /// <summary>
        /// Same, copying only the listed queues.
        /// </summary>
        public T[][] GetValues(object consumer, long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            try { return GetValues(startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout); } catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Interleaved copy from the consumer's position; the position is unchanged.
        /// </summary>
        public T[] GetFirstValuesMux(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            
            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
            } finally { rwls.ExitReadLock(); }

            return GetValuesMux(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        /// <summary>
        /// Interleaved copy of the listed queues from the consumer's position; the position is
        /// unchanged.
        /// </summary>
        public T[] GetFirstValuesMux(object consumer, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            long startingDataNumber;
            
            rwls.EnterReadLock();
            try {
                startingDataNumber = firstDataNumberToDequeue[consumer];
            } finally { rwls.ExitReadLock(); }

            return GetValuesMux(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Interleaved copy from any start; the position is unchanged.
        /// </summary>
        public T[] GetValuesMux(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            try { return GetValuesMux(startingDataNumber, nValues, out valuesOver, msTimeout); } catch (Exception e) { throw e; }
        }
        /// <summary>
        /// Interleaved copy of the listed queues from any start; the position is unchanged.
        /// </summary>
        public T[] GetValuesMux(object consumer, long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            try { return GetValuesMux(startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout); } catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Moves the consumer past every enqueued value, which may free space and wake producers.
        /// </summary>
        public void RemoveAllValues(object consumer) {
            RemoveValues(consumer, _lastEnqueuedDataNumber);
        }

        /// <summary>
        /// Moves the consumer nValues past its current position, clamped to the last enqueued
        /// number.
        /// </summary>
        public void RemoveFirstValues(object consumer, int nValues) {
            long firstValueToRemove;
            rwls.EnterReadLock();
            try {
                // Read before RemoveValues checks registration, so an unregistered consumer fails
                // here with the dictionary's KeyNotFoundException.
                firstValueToRemove = firstDataNumberToDequeue[consumer];
            } finally { rwls.ExitReadLock(); }

            RemoveValues(consumer, firstValueToRemove + nValues - 1);
        }
        
        /// <summary>
        /// Sets the consumer's next data number to one past lastDataNumberToRemove, then recomputes
        /// the shared count and tail from the slowest consumer.
        /// </summary>
        public void RemoveValues(object consumer, long lastDataNumberToRemove) {
            if (!IsRegistered(consumer)) throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            rwls.EnterWriteLock();
            try {
                // Clamped so the position never passes the next number to be enqueued. Example:
                // last 19 and a request up to 25 set the position to 20.
                if (lastDataNumberToRemove > _lastEnqueuedDataNumber) lastDataNumberToRemove = _lastEnqueuedDataNumber;
                firstDataNumberToDequeue[consumer] = lastDataNumberToRemove + 1;

                // Under the same write lock, since it reads all positions and rewrites count and
                // tail together.
                UpdateTailOnConsumerAction();
            } finally { rwls.ExitWriteLock(); }
        }
        
        /// <summary>
        /// Blocks until at least nValues are stored or enqueueing finishes, returning at once if
        /// enough are held; cancellation surfaces as OperationCanceledException from Wait, which
        /// callers turn into an empty result.
        /// </summary>
        private void WaitForLatestValues(int nValues, params int[] msTimeout) {
            if (nValues <= _count) return;
            if (msTimeout.Length == 0) msTimeout = new int[] { -1 };
            DateTime initTime = DateTime.Now;

            while (nValues > _count && !enqueueingFinished) {
                // The event is reset before each wait and the condition is checked again after
                // the reset, so a Set just before the Reset is not lost.
                mres.Reset();
                if (nValues <= _count || enqueueingFinished) break;
                mres.Wait(msTimeout[0], cancelToken);
                // Measured from the first wait; it throws only if the condition still fails once
                // the whole timeout has passed.
                if (msTimeout[0] != -1) { if (DateTime.Now.Subtract(initTime).TotalMilliseconds > msTimeout[0] && nValues > _count && !enqueueingFinished) throw new QueueTimeoutException(); }
            }
        }
        /// <summary>
        /// Blocks until lastRequestedDataNumber is enqueued or enqueueing finishes.
        /// </summary>
        private void WaitForValues(long lastRequestedDataNumber, params int[] msTimeout) {
            // A number below the last enqueued one is already stored; an equal one fails the loop
            // test, so it also returns without waiting.
            if (lastRequestedDataNumber < _lastEnqueuedDataNumber) return;
            if (msTimeout.Length == 0) msTimeout = new int[] { -1 };
            DateTime initTime = DateTime.Now;

            while (lastRequestedDataNumber > _lastEnqueuedDataNumber && !enqueueingFinished) {
                mres.Reset();
                if (lastRequestedDataNumber <= _lastEnqueuedDataNumber || enqueueingFinished) break;
                // Readers are woken by enqueues once the count reaches DequeueSignal, and by
                // EnqueueingFinished.
                mres.Wait(msTimeout[0], cancelToken);
                if (msTimeout[0] != -1) { if ((DateTime.Now.Subtract(initTime).TotalMilliseconds > msTimeout[0]) && lastRequestedDataNumber > _lastEnqueuedDataNumber && !enqueueingFinished) throw new QueueTimeoutException(); }
            }
        }

        // The oldest stored data number. The last number and the count are read under the lock,
        // since a producer moves them together and a read between the two would find data removed.
        private long OldestDataNumber {
            get {
                rwls.EnterReadLock();
                try { return _lastEnqueuedDataNumber + 1 - _count; } finally { rwls.ExitReadLock(); }
            }
        }

        /// <summary>
        /// Returns nValues per queue from startingDataNumber, or waits, shortens or throws when the
        /// range runs past the last enqueued number; a start older than anything held throws
        /// QueueRemovedDataRequestException.
        /// </summary>
        private T[][] GetValues(long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (startingDataNumber < OldestDataNumber) throw new QueueRemovedDataRequestException();
            try {
                valuesOver = false;
                // Whole range already stored: copy it directly.
                if (startingDataNumber + nValues - 1 <= _lastEnqueuedDataNumber) return GetValuesCB(startingDataNumber, nValues);
                else {
                    // Finished: return what exists up to the last number and set valuesOver.
                    // Example: start 10, nValues 5 and last 12 return 3 values, 10 to 12.
                    if (enqueueingFinished) {
                        valuesOver = true;
                        return GetValuesCB(startingDataNumber, (int)(_lastEnqueuedDataNumber - startingDataNumber + 1));
                    } else if (IsBlockingUnderrun) {
                        // Waits for the final requested number; cancellation yields an empty outer
                        // array.
                        try { WaitForValues(startingDataNumber + nValues - 1, msTimeout); }
                        catch(OperationCanceledException) { return new T[0][]; }
                        catch (Exception e) { throw e; }
                        // Enqueueing may have finished during the wait, so the shorter range is
                        // returned instead of copying numbers that never arrived.
                        if (enqueueingFinished) {
                            valuesOver = true;
                            return GetValuesCB(startingDataNumber, (int)(_lastEnqueuedDataNumber - startingDataNumber + 1));
                        }
                        return GetValuesCB(startingDataNumber, nValues);
                    } else throw new QueueUnderrunException("Requested data is not available yet -- (farther requested data number: " + (startingDataNumber + nValues - 1) + ", last enqueued data number: " + _lastEnqueuedDataNumber + ")");
                }
            } catch (Exception e) { throw e; }
        }
        /// <summary>
        /// Same logic, copying only the queues listed in queueIndexes.
        /// </summary>
        private T[][] GetValues(long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (startingDataNumber < OldestDataNumber) throw new QueueRemovedDataRequestException();
            try {
                valuesOver = false;
                if (startingDataNumber + nValues - 1 <= _lastEnqueuedDataNumber) return GetValuesCB(startingDataNumber, nValues, queueIndexes);
                else {
                    if (enqueueingFinished) {
                        valuesOver = true;
                        return GetValuesCB(startingDataNumber, (int)(_lastEnqueuedDataNumber - startingDataNumber + 1), queueIndexes);
                    } else if (IsBlockingUnderrun) {
                        try { WaitForValues(startingDataNumber + nValues - 1, msTimeout); }
                        catch (OperationCanceledException) { return new T[0][]; }
                        catch (Exception e) { throw e; }
                        if (enqueueingFinished) {
                            valuesOver = true;
                            return GetValuesCB(startingDataNumber, (int)(_lastEnqueuedDataNumber - startingDataNumber + 1), queueIndexes);
                        }
                        return GetValuesCB(startingDataNumber, nValues, queueIndexes);
                    } else throw new QueueUnderrunException("Requested data is not available yet -- (farther requested data number: " + (startingDataNumber + nValues - 1) + ", last enqueued data number: " + _lastEnqueuedDataNumber + ")");
                }
            } catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Same logic producing one interleaved array; a cancelled wait returns an empty array.
        /// </summary>
        private T[] GetValuesMux(long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            if (startingDataNumber < OldestDataNumber) throw new QueueRemovedDataRequestException();
            try {
                valuesOver = false;
                if (startingDataNumber + nValues - 1 <= _lastEnqueuedDataNumber) return GetValuesMuxCB(startingDataNumber, nValues);
                else {
                    if (enqueueingFinished) {
                        valuesOver = true;
                        return GetValuesMuxCB(startingDataNumber, (int)(_lastEnqueuedDataNumber - startingDataNumber + 1));
                    } else if (IsBlockingUnderrun) {
                        try { WaitForValues(startingDataNumber + nValues - 1, msTimeout); }
                        catch (OperationCanceledException) { return new T[0]; }
                        catch (Exception e) { throw e; }
                        if (enqueueingFinished) {
                            valuesOver = true;
                            return GetValuesMuxCB(startingDataNumber, (int)(_lastEnqueuedDataNumber - startingDataNumber + 1));
                        }
                        return GetValuesMuxCB(startingDataNumber, nValues);
                    } else throw new QueueUnderrunException("Requested data is not available yet -- (farther requested data number: " + (startingDataNumber + nValues - 1) + ", last enqueued data number: " + _lastEnqueuedDataNumber + ")");
                }
            } catch (Exception e) { throw e; }
        }
        /// <summary>
        /// Same logic, interleaved, listed queues only.
        /// </summary>
        private T[] GetValuesMux(long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            if (startingDataNumber < OldestDataNumber) throw new QueueRemovedDataRequestException();
            try {
                valuesOver = false;
                if (startingDataNumber + nValues - 1 <= _lastEnqueuedDataNumber) return GetValuesMuxCB(startingDataNumber, nValues, queueIndexes);
                else {
                    if (enqueueingFinished) {
                        valuesOver = true;
                        return GetValuesMuxCB(startingDataNumber, (int)(_lastEnqueuedDataNumber - startingDataNumber + 1), queueIndexes);
                    } else if (IsBlockingUnderrun) {
                        try { WaitForValues(startingDataNumber + nValues - 1, msTimeout); }
                        catch(OperationCanceledException) { return new T[0]; }
                        catch (Exception e) { throw e; }
                        if (enqueueingFinished) {
                            valuesOver = true;
                            return GetValuesMuxCB(startingDataNumber, (int)(_lastEnqueuedDataNumber - startingDataNumber + 1), queueIndexes);
                        }

                        return GetValuesMuxCB(startingDataNumber, nValues, queueIndexes);
                    } else throw new QueueUnderrunException("Requested data is not available yet -- (farther requested data number: " + (startingDataNumber + nValues - 1) + ", last enqueued data number: " + _lastEnqueuedDataNumber + ")");
                }
            } catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Writes one run per queue at the head, then publishes it. The copies run in parallel, one
        /// task per queue, before the lock is taken; head, last number and count change only
        /// afterwards, so readers locate data by the old counters until the run is in place.
        /// </summary>
        private void EnqueueValuesCB(T[][] values) {
            int nValues = values[0].Length;
            int auxHead;
            if (_head + nValues <= queueSize) {
                // No wrap: one copy per queue from the head; landing exactly on the array end
                // wraps the head to 0.
                Parallel.For(0, values.Length, po, i => Array.Copy(values[i], 0, buffer[i], _head, nValues));
                auxHead = _head + nValues;
                if (auxHead == queueSize) auxHead = 0;
            } else {
                // Wrap: the first part fills to the end, the rest starts at slot 0. Example:
                // QueueSize 8, head 6 and 5 values put 2 in slots 6-7 and 3 in slots 0-2, and the
                // head becomes 3.
                int nValuesEnd = queueSize - _head;
                int nValuesBegin = nValues - nValuesEnd;
                Parallel.For(0, values.Length, po, delegate(int i) {
                    Array.Copy(values[i], 0, buffer[i], _head, nValuesEnd);
                    Array.Copy(values[i], nValuesEnd, buffer[i], 0, nValuesBegin);
                });
                auxHead = nValuesBegin;
            }

            rwls.EnterWriteLock();
            try {
                _head = auxHead;
                _lastEnqueuedDataNumber += nValues;
                _count += nValues;

                // An overwriting enqueue can push the count past QueueSize; the cap keeps it at
                // the number of slots.
                if (_count > queueSize) _count = queueSize;

                // Readers are woken only in blocking-underrun modes and once the count reaches the
                // smallest consumer threshold, which is int.MaxValue when no consumers remain.
                if (IsBlockingUnderrun && _count >= dequeueSignal) mres.Set();
            } finally { rwls.ExitWriteLock(); }
        }
        /// <summary>
        /// Splits an interleaved input across the queues at the head; value j of time index i comes
        /// from values[i * NQueues + j].
        /// </summary>
        private void EnqueueValuesDeMuxCB(T[] values) {
            int nValuesPerQueue = values.Length / nQueues;

            int auxHead;

            if (_head + nValuesPerQueue <= queueSize) {
                Parallel.For(0, nValuesPerQueue, po, delegate(int i) {
                    // Each parallel task handles one data number and writes it to every queue.
                    for (int j = 0; j < nQueues; j++) buffer[j][_head + i] = values[(i * nQueues) + j];
                });
                auxHead = _head + nValuesPerQueue;
                if (auxHead == queueSize) auxHead = 0;
            } else {
                int nValuesEnd = queueSize - _head;
                int nValuesBegin = nValuesPerQueue - nValuesEnd;

                Parallel.For(0, nValuesEnd, po, delegate(int i) {
                    for (int j = 0; j < nQueues; j++) buffer[j][_head + i] = values[(i * nQueues) + j];
                });
                // The wrapped part goes to slots from 0 on, reading input from time index
                // nValuesEnd on.
                Parallel.For(0, nValuesBegin, po, delegate(int i) {
                    for (int j = 0; j < nQueues; j++) buffer[j][i] = values[((nValuesEnd + i) * nQueues) + j];
                });
                // The head becomes the count of wrapped values, the next free slot after them.
                auxHead = nValuesBegin;
            }

            rwls.EnterWriteLock();
            try {
                _head = auxHead;
                _lastEnqueuedDataNumber += nValuesPerQueue;
                _count += nValuesPerQueue;

                if (_count > queueSize) _count = queueSize;

                if (IsBlockingUnderrun && _count >= dequeueSignal) mres.Set();
            } finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Replaces the arrays with larger ones, doubling the per-queue size until targetSize more
        /// values fit, and moves the stored values to the front of the new arrays.
        /// </summary>
        private void IncreaseBufferCB(int targetSize) {
            int newSize = queueSize;
            // Example: QueueSize 8, count 6, targetSize 5: size 8 leaves 2 free, 16 leaves 10, so
            // the new size is 16.
            while (newSize - _count < targetSize) {
                // Stops before a doubling would pass int.MaxValue.
                if (((long)newSize) * 2 > int.MaxValue) throw new QueueSizeLimitException();
                newSize *= 2;
            }

            // Limits apply to the final size and throw before any array is allocated. Example:
            // NQueues 4, new size 16 and SizeLimit 50 throw, since 64 exceeds 50.
            if ((queueSizeLimit != -1 && newSize > queueSizeLimit) || (sizeLimit != -1 && (((long)newSize * (long)nQueues) > sizeLimit))) throw new QueueSizeLimitException();

            T[][] newBuffer = new T[nQueues][];
            for (int i = 0; i < nQueues; i++) newBuffer[i] = new T[newSize];

            int prevTail;
            int count;

            // Tail and count are read once so the copies below work on one consistent range.
            rwls.EnterReadLock();
            try {
                prevTail = _tail;
                count = _count;
            } finally { rwls.ExitReadLock(); }

            // Stored values move from the old tail to index 0 of the new arrays, in two pieces
            // when they wrap past the old end.
            if (prevTail + count <= queueSize) Parallel.For(0, nQueues, po, i => Array.Copy(buffer[i], prevTail, newBuffer[i], 0, count));
            else {
                int nValuesEnd = queueSize - prevTail;
                int nValuesBegin = count - nValuesEnd;
                Parallel.For(0, nQueues, po, delegate(int i) {
                    Array.Copy(buffer[i], prevTail, newBuffer[i], 0, nValuesEnd);
                    Array.Copy(buffer[i], 0, newBuffer[i], nValuesEnd, nValuesBegin);
                });
            }

            rwls.EnterWriteLock();
            try {
                buffer = newBuffer;
                // If the tail has not moved since the snapshot it becomes 0; otherwise it keeps
                // its distance from the old tail. The wrap uses the old QueueSize, which is
                // replaced only below.
                _tail -= prevTail;
                if (_tail < 0) _tail += queueSize;
                // The head follows directly after the stored values, which no longer wrap.
                _head = _tail + _count;
                queueSize = newSize;
            } finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Copies nValues per queue from startingDataNumber into [queue][value] arrays; an empty
        /// queueIndexes means all queues, otherwise only the listed ones in that order.
        /// </summary>
        private T[][] GetValuesCB(long startingDataNumber, int nValues, params int[] queueIndexes) {
            T[][] reqValues = new T[0][];
            // nValuesEnd and nValuesBegin split a wrapping range into the part up to the array end
            // and the part from slot 0; they are unused when the range does not wrap.
            int start = BufferBasedPosition(startingDataNumber);
            int nValuesEnd = queueSize - start;
            int nValuesBegin = nValues - nValuesEnd;

            if (queueIndexes.Length == 0) {
                reqValues = new T[nQueues][];
                for (int i = 0; i < nQueues; i++) reqValues[i] = new T[nValues];
                if (start + nValues <= queueSize) Parallel.For(0, nQueues, po, i => Array.Copy(buffer[i], start, reqValues[i], 0, nValues));
                else Parallel.For(0, nQueues, po, delegate(int i) {
                    Array.Copy(buffer[i], start, reqValues[i], 0, nValuesEnd);
                    Array.Copy(buffer[i], 0, reqValues[i], nValuesEnd, nValuesBegin);
                });
            } else {
                reqValues = new T[queueIndexes.Length][];
                for (int i = 0; i < queueIndexes.Length; i++) reqValues[i] = new T[nValues];
                if (start + nValues <= queueSize) Parallel.For(0, queueIndexes.Length, po, i => Array.Copy(buffer[queueIndexes[i]], start, reqValues[i], 0, nValues));
                else Parallel.For(0, queueIndexes.Length, po, delegate(int i) {
                    Array.Copy(buffer[queueIndexes[i]], start, reqValues[i], 0, nValuesEnd);
                    Array.Copy(buffer[queueIndexes[i]], 0, reqValues[i], nValuesEnd, nValuesBegin);
                });
            }
            return reqValues;
        }
        /// <summary>
        /// Copies the same range into one interleaved array: value i of the k-th output queue at i
        /// * width + k, width being NQueues or the number of listed queues.
        /// </summary>
        private T[] GetValuesMuxCB(long startingDataNumber, int nValues, params int[] queueIndexes) {
            T[] reqValues = new T[0];
            int start = BufferBasedPosition(startingDataNumber);

            if (queueIndexes.Length == 0) {
                reqValues = new T[nQueues * nValues];
                if (start + nValues <= queueSize) Parallel.For(0, nValues, po, delegate(int i) {
                    // Each parallel task gathers one data number from all queues.
                    for (int j = 0; j < nQueues; j++) reqValues[i * nQueues + j] = buffer[j][start + i];
                });
                else {
                    int nValuesEnd = queueSize - start;
                    int nValuesBegin = nValues - nValuesEnd;
                    Parallel.For(0, nValuesEnd, po, delegate(int i) {
                        for (int j = 0; j < nQueues; j++) reqValues[i * nQueues + j] = buffer[j][start + i];
                    });
                    Parallel.For(0, nValuesBegin, po, delegate(int i) {
                        // Wrapped values come from slot 0 and land after the first nValuesEnd
                        // rows.
                        for (int j = 0; j < nQueues; j++) reqValues[(nValuesEnd + i) * nQueues + j] = buffer[j][i];
                    });
                }
            } else {
                reqValues = new T[queueIndexes.Length * nValues];

                if (start + nValues <= queueSize) Parallel.For(0, nValues, po, delegate(int i) {
                    for (int j = 0; j < queueIndexes.Length; j++) reqValues[i * queueIndexes.Length + j] = buffer[queueIndexes[j]][start + i];
                });
                else {
                    int nValuesEnd = queueSize - start;
                    int nValuesBegin = nValues - nValuesEnd;
                    Parallel.For(0, nValuesEnd, po, delegate(int i) {
                        for (int j = 0; j < queueIndexes.Length; j++) reqValues[i * queueIndexes.Length + j] = buffer[queueIndexes[j]][start + i];
                    });
                    Parallel.For(0, nValuesBegin, po, delegate(int i) {
                        for (int j = 0; j < queueIndexes.Length; j++) reqValues[(nValuesEnd + i) * queueIndexes.Length + j] = buffer[queueIndexes[j]][i];
                    });
                }
            }

            return reqValues;
        }

        /// <summary>
        /// Maps a data number to its slot: the last enqueued number sits at head - 1 and each
        /// earlier number one slot further back, wrapped once.
        /// </summary>
        private int BufferBasedPosition(long dataNumber) {
            rwls.EnterReadLock();
            int ret;
            try {
                // Example: QueueSize 8, head 2, last 17: 17 is in slot 1, 16 in slot 0, and 15
                // gives 2 - 1 - 2 = -1, wrapped to 7. One wrap reaches numbers fewer than
                // QueueSize behind the last.
                ret = (int)(_head - 1 - (_lastEnqueuedDataNumber - dataNumber));
                if (ret < 0) ret += queueSize;
            } finally { rwls.ExitReadLock(); }
            return ret;
        }

        /// <summary>
        /// Recomputes count and tail from the smallest consumer position; callers hold the write
        /// lock.
        /// </summary>
        private void UpdateTailOnConsumerAction() {
            // Starting at last + 1 means that with no consumers the count becomes 0 and everything
            // is released.
            long minimumDataNumber = _lastEnqueuedDataNumber + 1;
            foreach (object consumer in firstDataNumberToDequeue.Keys) if (firstDataNumberToDequeue[consumer] < minimumDataNumber) minimumDataNumber = firstDataNumberToDequeue[consumer];

            // Example: last 19 and consumers at 15 and 18 give count 19 - 15 + 1 = 5; with head 4
            // and QueueSize 8 the tail is -1, wrapped to 7.
            _count = (int)(_lastEnqueuedDataNumber - minimumDataNumber + 1);
            _tail = _head - _count;
            if (_tail < 0) _tail = queueSize + _tail;

            // Producers blocked on space are woken once the free slots reach EnqueueSignal.
            if (IsBlockingOverrun && queueSize - _count >= enqueueSignal) spaceMres.Set();
        }
        /// <summary>
        /// Sets the shared signal to the smallest consumer signal; callers hold the write lock.
        /// </summary>
        private void UpdateDequeueSignal() {
            // Stays int.MaxValue when no consumer has a signal, so an enqueue's count never
            // reaches it.
            this.dequeueSignal = int.MaxValue;
            foreach (object consumer in dequeueSignals.Keys) if (dequeueSignals[consumer] < dequeueSignal) dequeueSignal = dequeueSignals[consumer];
        }

        /// <summary>
        /// Returned by SyncRoot; the class's own methods lock with rwls, not this object.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// One array per queue, indexed [queue][slot]; all have QueueSize slots and share head,
        /// tail and count.
        /// </summary>
        private T[][] buffer;
        private Mode mode;

        /// <summary>
        /// Number of parallel queues, fixed until the next Mount.
        /// </summary>
        private int nQueues;
        private int _count; // Number of values on the Queue.
        /// <summary>
        /// Running number of the newest value, -1 after Reset; it only grows until the next Reset.
        /// </summary>
        private long _lastEnqueuedDataNumber; // Last value count.
        private int queueSize; // Size of each Queue.
        private int _head; //(where elements are pushed to)
        private int _tail; //(where elements are popped from)
        /// <summary>
        /// Per consumer, the next data number it will read; the smallest decides how much stays
        /// stored.
        /// </summary>
        private Dictionary<object, long> firstDataNumberToDequeue;
        /// <summary>
        /// Per consumer, the stored count at which it wants waiting readers woken.
        /// </summary>
        private Dictionary<object, int> dequeueSignals;
        /// <summary>
        /// Wakes waiting readers; set by enqueues and EnqueueingFinished, reset by waiters before
        /// they sleep.
        /// </summary>
        private ManualResetEventSlim mres = new ManualResetEventSlim(false);
        /// <summary>
        /// Wakes producers waiting for space; set when consumers release values.
        /// </summary>
        private ManualResetEventSlim spaceMres = new ManualResetEventSlim(false);
        /// <summary>
        /// Read without the lock by the property getters and by SetDequeueSignal's range check.
        /// </summary>
        private volatile int enqueueSignal;
        private volatile int dequeueSignal;
        /// <summary>
        /// Guards counters, head, tail and consumer tables; it forbids recursion, so methods
        /// release it before calling others that take it.
        /// </summary>
        private ReaderWriterLockSlim rwls = new ReaderWriterLockSlim();
        /// <summary>
        /// Volatile so waiters see it without taking the lock.
        /// </summary>
        private volatile bool enqueueingFinished;
        /// <summary>
        /// Total-slot bound for growth; -1 means none.
        /// </summary>
        private long sizeLimit;
        private int queueSizeLimit;
        /// <summary>
        /// Passed to every wait on either event.
        /// </summary>
        private CancellationToken cancelToken;
        /// <summary>
        /// Shared by all parallel copies; its degree of parallelism is exposed as
        /// MaxDegreeOfParallelism.
        /// </summary>
        private ParallelOptions po = new ParallelOptions();

        /// <summary>
        /// Reports false; locking inside the class uses rwls, not SyncRoot.
        /// </summary>
        public bool IsSynchronized {
            get { return false; }
        }
        /// <summary>
        /// Total slots across all queues.
        /// </summary>
        public int Size {
            get { return queueSize * nQueues; }
        }
        /// <summary>
        /// Total stored values across all queues, the per-queue count times NQueues.
        /// </summary>
        public int Count {
            get { return _count * nQueues; }
        }
        /// <summary>
        /// Copies an interleaved snapshot of the stored values, ordered as QueueValuesMux.
        /// </summary>
        public void CopyTo(Array array, int index) {
            T[] values = QueueValuesMux;
            values.CopyTo(array, index);
        }

        public object SyncRoot {
            get { return syncRoot; }
        }

        /// <summary>
        /// Enumerates an interleaved snapshot taken at the call, so later enqueues or removals do
        /// not change it.
        /// </summary>
        public IEnumerator GetEnumerator() {
            return QueueValuesMux.GetEnumerator();
        }
    }
}
