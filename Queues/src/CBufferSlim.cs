using System;
using System.Collections.Concurrent;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Queues
{
    /// <summary>
    /// Data numbers are absolute indices counted from the last Reset; each consumer keeps the
    /// number of its next unread value, and the slots behind the slowest consumer are the only ones
    /// freed for the producer.
    /// </summary>
    public class CBufferSlim<T> : ICollection
    {
        // array buffer
        private T[] buffer;
        private Mode mode;

        // var indicates how many elements are present in the buffer
        private int _count = 0;
        // var indicates how many elements have been declared available to dequeue
        private long _lastEnqueuedDataNumber = -1;

        /// <summary>
        /// Current array length; in Growable mode it changes when IncreaseBufferCB reallocates.
        /// </summary>
        private int size;

        // var indicates the start point of the buffered data (the last available data)
        // head will always indicate where the following data will be added (if enqueued) 
        private int _head = 0;

        // var indicate the end point of the buffered data (the first available data)
        // tail will always indicate where the following data will be rider (if dequeued) 
        private int _tail = 0;

        // consumers list
        private Dictionary<Object, long> firstDataNumberToDequeue;

        // dequeue signals for each consumer
        private Dictionary<Object, int> dequeueSignals;

        // producer and consumers synchronization and security related routines
        private volatile int enqueueSignal = 1;
        private volatile int dequeueSignal = 1;
        private volatile bool enqueueingFinished = false;
        private CancellationToken cancelToken;
        private readonly Object syncRoot = new Object();
        private ManualResetEventSlim mres = new ManualResetEventSlim(false);
        private ManualResetEventSlim spaceMres = new ManualResetEventSlim(false);
        private ReaderWriterLockSlim rwls = new ReaderWriterLockSlim();

        /// <summary>
        /// -1 means unlimited; any other value caps the array length that growth may reach.
        /// </summary>
        private int sizeLimit = -1;

        /// <summary>
        /// Initializes and mounts a new buffer with the specified size and mode.
        /// </summary>
        public CBufferSlim(int queueSize, Mode mode)
        {
            // Default token never cancels, so waits end only by signal or timeout unless the
            // four-argument constructor replaces it.
            cancelToken = default(CancellationToken);
            Mount(queueSize, mode);
        }

        /// <summary>
        /// Initializes and mounts a new buffer with the specified size and mode, registering the given consumers.
        /// </summary>
        public CBufferSlim(int queueSize, Mode mode, object[] consumers)
            : this(queueSize, mode)
        {
            if (consumers != null)
                foreach (object consumer in consumers)
                    Register(consumer);
        }

        /// <summary>
        /// Initializes and mounts a new buffer with the specified size and mode, registering the given consumers.
        /// The cancellation token is used to stop the waiting operations.
        /// </summary>
        public CBufferSlim(int queueSize, Mode mode, object[] consumers, CancellationToken cancelToken)
            : this(queueSize, mode, consumers)
        {
            // Assigned after the base constructors run; registration does not depend on the token.
            this.cancelToken = cancelToken;
        }

        /// <summary>
        /// Value used to limit the buffer size in growable mode.
        /// When set to -1 (default value) there will be no size limit.
        /// </summary>
        public int SizeLimit
        {
            get { return sizeLimit; }
            set
            {
                // Zero passes this check, so a limit of zero makes every growth attempt throw
                // QueueSizeLimitException.
                if (value < -1)
                    throw new ArgumentException("The value of SizeLimit must be greater than zero or must equals -1.");
                sizeLimit = value;
            }
        }

        /// <summary>
        /// The number of data that the producer must enqueue before considering the enqueueing phase as completed
        /// (which signals the consumer that it can start dequeuing values)
        /// when buffer is in Blocking mode.
        /// If setted, value must be greater than zero.
        /// </summary>
        public int EnqueueSignal
        {
            get { return enqueueSignal; }
            set
            {
                rwls.EnterWriteLock();
                try
                {
                    // Checked against the current dequeueSignal, which is the smallest
                    // per-consumer signal; with size 10 and dequeueSignal 3, values above 7 are
                    // rejected.
                    if (value + dequeueSignal > size)
                        throw new ArgumentOutOfRangeException("The sum of EnqueueSignal and DequeueSignal must be smaller than the size to avoid Deadlocks.");
                    enqueueSignal = value;
                }
                catch (Exception e) { throw e; }
                finally { rwls.ExitWriteLock(); }
            }
        }

        /// <summary>
        /// The minimum number of data that the consumer must dequeue.
        /// </summary>
        public int DequeueSignal { get { return dequeueSignal; } }

        /// <summary>
        /// Gets the elements currently in this buffer.
        /// </summary>
        public T[] Values
        {
            get
            {
                rwls.EnterReadLock();
                long firstDataNumber;
                int howMany;
                try
                {
                    // Oldest retained number: with 12 enqueued (last number 11) and 5 held, the
                    // first is 7.
                    firstDataNumber = _lastEnqueuedDataNumber - _count + 1;
                    howMany = _count;
                }
                finally { rwls.ExitReadLock(); }

                // Copying happens outside the lock, so a concurrent enqueue may move _head between
                // snapshot and copy.
                return GetValuesCB(firstDataNumber, howMany);
            }
        }

        /// <summary>
        /// Gets the total count of enqueued data since the last buffer reset.
        /// </summary>
        public long TotalCount { get { return _lastEnqueuedDataNumber + 1; } }


        /// <summary>
        /// Gets a value which indicates that the underrun is blocking.
        /// </summary>
        public bool IsBlockingUnderrun
        {
            // Growable counts as blocking on underrun, so its readers wait for data instead of
            // throwing.
            get { return (mode == Mode.BlockingAll) || (mode == Mode.BlockingUnderrun) || (mode == Mode.Growable); }
        }

        /// <summary>
        /// Gets a value which indicates that the overrun is blocking.
        /// </summary>
        public bool IsBlockingOverrun
        {
            get { return (mode == Mode.BlockingAll) || (mode == Mode.BlockingOverrun); }
        }

        /// <summary>
        /// Gets a value which indicates that the buffer is currently mounted.
        /// </summary>
        public bool IsMounted
        {
            get { return buffer != null; }
        }

        /// <summary>
        /// Mounts the buffer.
        /// </summary>
        /// <param name="queueSize">The buffer size.</param>
        /// <param name="mode">The buffer mode.</param>
        public void Mount(int queueSize, Mode mode)
        {
            rwls.EnterWriteLock();
            try
            {
                // Rejects empty or negative sizes before any state is changed.
                if (queueSize < 1)
                    throw new ArgumentException("size must be greater than zero.");

                size = queueSize;
                this.mode = mode;
                firstDataNumberToDequeue = new Dictionary<object, long>();
                dequeueSignals = new Dictionary<object, int>();
                enqueueSignal = 1;
                dequeueSignal = 1;
                // Mounting restores default signals and an unlimited size limit and drops all
                // registered consumers.
                sizeLimit = -1;

            }
            finally { rwls.ExitWriteLock(); }

            // Reset takes the write lock itself, so it runs after the lock above is released;
            // ReaderWriterLockSlim defaults to no recursion.
            Reset();
        }

        /// <summary>
        /// Unmounts the buffer.
        /// </summary>
        public void Unmount()
        {
            rwls.EnterWriteLock();
            try
            {
                buffer = null;
                firstDataNumberToDequeue = null;
                dequeueSignals = null;
                // After Unmount the dictionaries are null, so Register, Reset and the read methods
                // fail until Mount is called again.
                GC.Collect(0);
            }
            finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Reset the buffer.
        /// </summary>
        public void Reset()
        {
            rwls.EnterWriteLock();
            try
            {
                buffer = new T[size];
                _count = 0;
                _lastEnqueuedDataNumber = -1;
                // Every consumer restarts at data number 0, matching _lastEnqueuedDataNumber of
                // -1.
                foreach (var c in firstDataNumberToDequeue.Keys.ToArray())
                    firstDataNumberToDequeue[c] = 0;
                _tail = 0;
                _head = 0;
                enqueueingFinished = false;
            }
            finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Registers a new consumer to the buffer with the default dequeue signal.
        /// </summary>
        public void Register(object consumer)
        {
            rwls.EnterWriteLock();
            try
            {
                // A new consumer starts at the oldest value still held, not at the next value to
                // come; an already registered consumer keeps its position.
                if (!firstDataNumberToDequeue.ContainsKey(consumer))
                    firstDataNumberToDequeue[consumer] = _lastEnqueuedDataNumber + 1 - _count;
            }
            finally { rwls.ExitWriteLock(); }

            // for each consumer the dequeue signal is initially setted to 1
            SetDequeueSignal(consumer, 1);
        }

        /// <summary>
        /// Registers a new consumer to the buffer with the specified dequeue signal.
        /// </summary>
        public void Register(object consumer, int dequeueSignal)
        {
            rwls.EnterWriteLock();
            try
            {
                if (!firstDataNumberToDequeue.ContainsKey(consumer))
                    firstDataNumberToDequeue[consumer] = _lastEnqueuedDataNumber + 1 - _count;
            }
            finally { rwls.ExitWriteLock(); }

            // The signal is still replaced for an already registered consumer.
            SetDequeueSignal(consumer, dequeueSignal);
        }

        /// <summary>
        /// Unregisters the consumer.
        /// </summary>
        public void Unregister(object consumer)
        {
            rwls.EnterWriteLock();
            try
            {
                if (firstDataNumberToDequeue != null && firstDataNumberToDequeue.ContainsKey(consumer))
                {
                    firstDataNumberToDequeue.Remove(consumer);
                    dequeueSignals.Remove(consumer);
                    // Removing the slowest consumer can advance the tail and free space, which may
                    // wake a blocked producer.
                    UpdateTailOnConsumerAction();
                    UpdateDequeueSignal();
                }
            }
            finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Returns if a consumer is currently registered to the buffer.
        /// </summary>
        public bool IsRegistered(object consumer)
        {
            Boolean isRegistered = false;
            rwls.EnterReadLock();
            try
            {
                isRegistered = firstDataNumberToDequeue.ContainsKey(consumer);
            }
            finally { rwls.ExitReadLock(); }
            return isRegistered;
        }

        /// <summary>
        /// Sets the dequeue signal for the specific consumer.
        /// </summary>
        /// <param name="consumer"></param>
        /// <param name="dequeueSignal"></param>
        public void SetDequeueSignal(object consumer, int dequeueSignal)
        {
            // Validated before the lock, so a concurrent EnqueueSignal change can slip between
            // check and store.
            if (dequeueSignal + enqueueSignal > size)
                throw new ArgumentOutOfRangeException("The sum of EnqueueSignal and DequeueSignal must be smaller than the size to avoid Deadlocks.");

            rwls.EnterWriteLock();
            try
            {
                dequeueSignals[consumer] = dequeueSignal;
                // The buffer-wide dequeueSignal is the minimum over all consumers, so one consumer
                // with a small signal wakes readers early.
                UpdateDequeueSignal();
            }
            finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Returns the requesting consumer first available data number within the queue.
        /// </summary>
        public long GetFirstDataNumber(object consumer)
        {
            if (!IsRegistered(consumer))
                throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            rwls.EnterReadLock();
            try
            {
                return firstDataNumberToDequeue[consumer];
            }
            finally { rwls.ExitReadLock(); }
        }

        /// <summary>
        /// Waits until the last declared available data in this buffer reaches lastRequestedDataNumber.
        /// Use msTimeout to specify the time to wait before raising a QueueTimeoutException when on waiting operation.
        /// </summary>
        public void WaitForDataNumber(long lastRequestedDataNumber, params int[] msTimeout)
        {
            // Cancellation is swallowed here, so the call simply returns when the token is
            // cancelled.
            try { WaitForValues(lastRequestedDataNumber, msTimeout); }
            catch (OperationCanceledException) { }
            catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Enqueues a single value inside the buffer.
        /// Use msTimeout to specify the time to wait before raising a QueueTimeoutException when on waiting operation.
        /// </summary>
        public void EnqueueValue(T value, params int[] msTimeout)
        {
            EnqueueValues(new T[] { value }, msTimeout);
        }

        /// <summary>
        /// Enqueues an array of values inside the buffer.
        /// Use msTimeout to specify the time to wait before raising a QueueTimeoutException when on waiting operation.
        /// </summary>
        public void EnqueueValues(T[] values, params int[] msTimeout)
        {
            try
            {
                // Overwritable mode always writes; the write can overrun unread slots, and _count
                // is then capped at size.
                if ((size - _count >= values.Length) || (mode == Mode.BasicOverwrittable))
                    EnqueueValuesCB(values);
                else
                {
                    if (mode == Mode.Growable)
                    {
                        // Growth doubles the array until the free space fits the whole batch, then
                        // writes in one pass.
                        IncreaseBufferCB(values.Length);
                        EnqueueValuesCB(values);
                    }
                    else
                    {
                        if (!IsBlockingOverrun)
                            throw new QueueOverrunException("Circular Buffer capacity exceeded --(buffer size: " + size + ", data to contain: " + (_count + values.Length) + ")");

                        // No timeout argument means wait indefinitely (-1 for
                        // ManualResetEventSlim.Wait).
                        if (msTimeout.Length == 0)
                            msTimeout = new int[] { -1 };

                        DateTime start = DateTime.Now;

                        while (size - _count < values.Length)
                        {
                            // Reset before Wait so only a Set after this point ends the wait; the
                            // loop re-checks free space after every wakeup.
                            spaceMres.Reset();
                            if (size - _count >= values.Length)
                                break;
                            try { spaceMres.Wait(msTimeout[0], cancelToken); }
                            catch (OperationCanceledException) { return;  }
                            // The elapsed time is measured from the first wait, so the timeout
                            // bounds the whole call and not each wakeup.
                            if (msTimeout[0] != -1)
                                if ((DateTime.Now.Subtract(start).TotalMilliseconds > msTimeout[0]) && (size - _count < values.Length))
                                    throw new QueueTimeoutException();
                        }
                        // Space is not reserved between the loop check and this write.
                        EnqueueValuesCB(values);
                    }
                }
            }
            catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Sets the "EnqueueingFinished" flag in the buffer,
        /// and eventually unlocks all dequeue waiting calls.
        /// </summary>
        public void EnqueueingFinished()
        {
            // Readers waiting on partial data then return what exists and report valuesOver.
            enqueueingFinished = true;
            if (IsBlockingUnderrun)
                mres.Set();
        }

        /// <summary>
        /// Returns the requesting consumer first nValues data present in the buffer.
        /// Use msTimeout to specify the time to wait before raising a QueueTimeoutException when on waiting operation.
        /// </summary>
        public T[] DequeueFirstValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout)
        {
            if (!IsRegistered(consumer))
                throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            rwls.EnterReadLock();
            long firstDataNumber;
            try
            {
                firstDataNumber = firstDataNumberToDequeue[consumer];
            }
            finally { rwls.ExitReadLock(); }
            return DequeueValues(consumer, firstDataNumber, nValues, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Returns the requesting consumer last nValues data present in the buffer.
        /// Use msTimeout to specify the time to wait before raising a QueueTimeoutException when on waiting operation.
        /// </summary>
        public T[] DequeueLatestValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout)
        {
            if (!IsRegistered(consumer))
                throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            // Only the fixed assignment is made here; DequeueValues sets the final value.
            valuesOver = false;

            try { WaitForLatestValues(nValues, msTimeout); }
            catch (OperationCanceledException) { return new T[0]; }
            catch (Exception e) { throw e; }

            rwls.EnterReadLock();
            long firstDataNumber;
            try
            {
                // Last nValues numbers: with last number 20 and nValues 5, reading starts at 16.
                firstDataNumber = Math.Max(_lastEnqueuedDataNumber + 1 - nValues, _lastEnqueuedDataNumber + 1 - _count);
            }
            finally { rwls.ExitReadLock(); }

            return DequeueValues(consumer, firstDataNumber, nValues, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Returns all the data present in the buffer from the requesting consumer point of view.
        /// Use msTimeout to specify the time to wait before raising a QueueTimeoutException when on waiting operation.
        /// </summary>
        public T[] DequeueAllValues(object consumer, out bool valuesOver, params int[] msTimeout)
        {
            if (!IsRegistered(consumer))
                throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            rwls.EnterReadLock();
            long startingDataNumber;
            int nValues;
            try
            {
                startingDataNumber = firstDataNumberToDequeue[consumer];
                // Count of unread values for this consumer; 0 when it is already at the end.
                nValues = (int)(_lastEnqueuedDataNumber + 1 - startingDataNumber);
            }
            finally { rwls.ExitReadLock(); }
            return DequeueValues(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Returns a defined number of values starting from a specific data number,
        /// with respect of the requesting consumer point of view.
        /// Use msTimeout to specify the time to wait before raising a QueueTimeoutException when on waiting operation.
        /// </summary>
        public T[] DequeueValues(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout)
        {
            if (!IsRegistered(consumer))
                throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            try
            {
                T[] data = GetValues(startingDataNumber, nValues, out valuesOver, msTimeout);
                // The consumer advances only by the length actually returned; an empty result
                // (cancellation) moves it back to startingDataNumber - 1 + 1, leaving it
                // unchanged.
                RemoveValues(consumer, startingDataNumber + data.Length - 1);
                return data;
            }
            catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Reads the requesting consumer first available nValues data present in the buffer.
        /// Use msTimeout to specify the time to wait before raising a QueueTimeoutException when on waiting operation.
        /// </summary>
        public T[] GetFirstValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout)
        {
            if (!IsRegistered(consumer))
                throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            rwls.EnterReadLock();
            long firstDataNumber;
            try
            {
                firstDataNumber = firstDataNumberToDequeue[consumer];
            }
            finally { rwls.ExitReadLock(); }
            return GetValues(consumer, firstDataNumber, nValues, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Reads the requesting consumer last nValues data present in the buffer.
        /// Use msTimeout to specify the time to wait before raising a QueueTimeoutException when on waiting operation.
        /// </summary>
        public T[] GetLatestValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout)
        {
            if (!IsRegistered(consumer))
                throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");

            valuesOver = false;

            try { WaitForLatestValues(nValues, msTimeout); }
            catch (OperationCanceledException) { return new T[0]; }
            catch (Exception e) { throw e; }

            rwls.EnterReadLock();
            long firstDataNumber;
            try
            {
                firstDataNumber = Math.Max(_lastEnqueuedDataNumber + 1 - nValues, _lastEnqueuedDataNumber + 1 - _count);
            }
            finally { rwls.ExitReadLock(); }

            return GetValues(consumer, firstDataNumber, nValues, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Gets a defined number of values starting from a specific data number,
        /// with respect of the requesting consumer point of view.
        /// Use msTimeout to specify the time to wait before raising a QueueTimeoutException when on waiting operation.
        /// </summary>
        public T[] GetValues(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout)
        {
            if (!IsRegistered(consumer))
                throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            try { return GetValues(startingDataNumber, nValues, out valuesOver, msTimeout); }
            catch (Exception e) { throw e; }
        }


        /// <summary>
        /// Removes all the values from the buffer,
        /// with respect of the requesting consumer point of view.
        /// </summary>
        public void RemoveAllValues(object consumer)
        {
            // Read without the lock; values enqueued concurrently after this read stay unread.
            RemoveValues(consumer, _lastEnqueuedDataNumber);
        }

        /// <summary>
        /// Removes a specific number of data from the buffer,
        /// with respect of the requesting consumer point of view.
        /// </summary>
        public void RemoveFirstValues(object consumer, int nValues)
        {
            rwls.EnterReadLock();
            long firstDataNumber;
            try
            {
                // Indexing throws KeyNotFoundException for an unregistered consumer before the
                // registration check in RemoveValues.
                firstDataNumber = firstDataNumberToDequeue[consumer];
            }
            finally { rwls.ExitReadLock(); }
            RemoveValues(consumer, firstDataNumber + nValues - 1);
        }

        /// <summary>
        /// Removes exact number of values from the buffer,
        /// with respect of the requesting consumer point of view.
        /// </summary>
        public void RemoveValues(object consumer, long lastDataNumberToRemove)
        {
            if (!IsRegistered(consumer))
                throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
            rwls.EnterWriteLock();
            try
            {
                // Clamping prevents a consumer from skipping past data not yet enqueued.
                if (lastDataNumberToRemove > _lastEnqueuedDataNumber)
                    lastDataNumberToRemove = _lastEnqueuedDataNumber;
                firstDataNumberToDequeue[consumer] = lastDataNumberToRemove + 1;
                UpdateTailOnConsumerAction();
            }
            finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Wait until the number of elements in this buffer reach nValues.
        /// It throws an exception in case of request of elements before the "EnqueueingFinished" flag has been called.
        /// Use msTimeout to specify the time to wait before raising an QueueTimeoutException when on waiting operation.
        /// </summary>
        private void WaitForLatestValues(int nValues, params int[] msTimeout)
        {
            // Unlocked read of _count; waiting ends early once enqueueing is finished, even if
            // fewer values exist.
            if (nValues <= _count) return;

            if (msTimeout.Length == 0)
                msTimeout = new int[] { -1 };

            DateTime start = DateTime.Now;

            while (nValues > _count && !enqueueingFinished)
            {
                mres.Reset();
                if (nValues <= _count || enqueueingFinished) break;
                // Cancellation propagates as OperationCanceledException to the callers, which
                // return an empty array.
                mres.Wait(msTimeout[0], cancelToken);
                if (msTimeout[0] != -1)
                    if ((DateTime.Now.Subtract(start).TotalMilliseconds > msTimeout[0]) && (nValues > _count) && !enqueueingFinished)
                        throw new QueueTimeoutException();
            }

        }

        /// <summary>
        /// Wait until the last declared available data in this buffer reach lastRequestedDataNumber.
        /// It throws an exception in case of request of elements before the "EnqueueingFinished" flag has been called.
        /// Use msTimeout to specify the time to wait before raising an QueueTimeoutException when on waiting operation.
        /// </summary>
        private void WaitForValues(long lastRequestedDataNumber, params int[] msTimeout)
        {
            // Strictly less, so asking for exactly the last number still enters the loop, which
            // exits at once because the condition is no longer true.
            if (lastRequestedDataNumber < _lastEnqueuedDataNumber) return;

            if (msTimeout.Length == 0)
                msTimeout = new int[] { -1 };

            DateTime start = DateTime.Now;
            while (lastRequestedDataNumber > _lastEnqueuedDataNumber && !enqueueingFinished)
            {
                mres.Reset();
                if (lastRequestedDataNumber <= _lastEnqueuedDataNumber || enqueueingFinished)
                    break;
                mres.Wait(msTimeout[0], cancelToken);
                if (msTimeout[0] != -1)
                    if ((DateTime.Now.Subtract(start).TotalMilliseconds > msTimeout[0]) && (lastRequestedDataNumber > _lastEnqueuedDataNumber) && !enqueueingFinished)
                        throw new QueueTimeoutException();
            }
        }

        /// <summary>
        /// General method used to get to read a specific number of data elements starting from a defined dataIndex.
        /// Use msTimeout to specify the time to wait before raising a QueueTimeoutException when on waiting operation.
        /// </summary>
        private T[] GetValues(long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout)
        {
            // Numbers older than the oldest value held for any consumer have been overwritten or
            // freed. The last number and the count are read under the lock, since a producer moves
            // them together and a read between the two would find data removed.
            long oldestDataNumber;
            rwls.EnterReadLock();
            try { oldestDataNumber = _lastEnqueuedDataNumber + 1 - _count; }
            finally { rwls.ExitReadLock(); }
            if (startingDataNumber < oldestDataNumber)
                throw new QueueRemovedDataRequestException();
            try
            {
                valuesOver = false;

                if (startingDataNumber + nValues - 1 <= _lastEnqueuedDataNumber) // is all data T[] available?
                    return GetValuesCB(startingDataNumber, nValues);
                else // if only partial T[] data is available
                {
                    // if the last elements have been declared available = all data are finally present in the buffer
                    if (enqueueingFinished)
                    {
                        valuesOver = true;
                        // Returns only what exists; with start 8 and last number 10 that is 3
                        // values.
                        return GetValuesCB(startingDataNumber, (int)(_lastEnqueuedDataNumber - startingDataNumber + 1));
                    }
                    else
                    {
                        // Non-blocking modes throw instead of waiting when the range is not
                        // complete.
                        if (!IsBlockingUnderrun)
                            throw new QueueUnderrunException("Requested data is not available yet -- (farther requested data number: " + (startingDataNumber + nValues - 1) + ", last enqueued data number: " + _lastEnqueuedDataNumber + ")");

                        // blocking mode waiting this condition
                        try { 
                            WaitForValues(startingDataNumber + nValues - 1, msTimeout);

                        }
                        catch (OperationCanceledException) { return new T[0]; }
                        catch (Exception e) { throw e; }

                        // if the last elements have been declared available = all data are finally present in the buffer
                        if (enqueueingFinished)
                        {
                            valuesOver = true;
                            return GetValuesCB(startingDataNumber, (int)(_lastEnqueuedDataNumber - startingDataNumber + 1));
                        }
                        else
                            return GetValuesCB(startingDataNumber, nValues);
                    }
                }
            }
            catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Enqueues the array of values inside the array buffer (in CIRCULAR mode).
        /// </summary>
        private void EnqueueValuesCB(T[] values)
        {
            // the writing process starts from _head (current available index where new data can be added) and uses circularity
            int nrOfValues = values.Length;
            int newHead;
            // With size 8, head 5 and 3 values, slots 5..7 are filled and head wraps to 0.
            if (_head + nrOfValues <= size) // if no circularity is required for enqueuing the data
            {
                // Array writes happen before the write lock; readers see the new data only once
                // _head and _lastEnqueuedDataNumber change below.
                Array.Copy(values, 0, buffer, _head, nrOfValues);
                newHead = _head + nrOfValues;
                if (newHead == size)
                    newHead = 0;
            }
            else // with circularity required
            {
                // With size 8, head 6 and 4 values, 2 go to slots 6..7 and 2 to slots 0..1,
                // leaving head at 2.
                int firstPartValuesToCopy = size - _head;
                int secondPartValuesToCopy = nrOfValues - firstPartValuesToCopy;
                Array.Copy(values, 0, buffer, _head, firstPartValuesToCopy);
                Array.Copy(values, firstPartValuesToCopy, buffer, 0, secondPartValuesToCopy);
                newHead = secondPartValuesToCopy;
            }

            // update of the shared variables, enter in critical section
            rwls.EnterWriteLock();
            _head = newHead;
            _lastEnqueuedDataNumber += nrOfValues;
            _count += nrOfValues;
            // Only reached in overwrite mode; the oldest values are then lost to all consumers.
            if (_count > size)
                _count = size;
            // atomic flag sent to the dequeue process that new data is available to be read
            if (IsBlockingUnderrun && _count >= dequeueSignal)
                mres.Set();
            // end of critical section
            rwls.ExitWriteLock();
        }

        /// <summary>
        /// Increase at least twice the buffer size to contain the specified number of elements.
        /// If the sizeLimit is reached, a QueueSizeLimitException will be raised.
        /// </summary>
        private void IncreaseBufferCB(int targetSize)
        {
            int newSize = size;
            // Doubles from the current size: size 4 holding 3, adding 6, grows to 8 (5 free) then
            // 16.
            while (newSize - _count < targetSize)
                newSize *= 2;

            // Checked before allocation so a refused growth leaves the buffer unchanged.
            if (sizeLimit != -1 && newSize > sizeLimit)
                throw new QueueSizeLimitException();

            T[] newBuffer = new T[newSize];

            rwls.EnterReadLock();
            int actualTail;
            int actualCount;
            try
            {
                actualTail = _tail;
                actualCount = _count;
            }
            finally { rwls.ExitReadLock(); }

            // Data is copied unwrapped, so the new array holds the oldest value at index 0.
            if (actualTail + actualCount <= size)
                Array.Copy(buffer, actualTail, newBuffer, 0, actualCount);
            else
            {
                int firstPartValuesToCopy = size - actualTail;
                int secondPartValuesToCopy = actualCount - firstPartValuesToCopy;
                Array.Copy(buffer, actualTail, newBuffer, 0, firstPartValuesToCopy);
                Array.Copy(buffer, 0, newBuffer, firstPartValuesToCopy, secondPartValuesToCopy);
            }

            // update of the shared variables, enter in critical section
            rwls.EnterWriteLock();
            try
            {
                buffer = newBuffer;
                // After the copy the tail is index 0, so _head becomes _count.
                _tail -= actualTail;
                if (_tail < 0)
                    _tail += size;
                _head = _tail + _count;
                size = newSize;
            }
            finally { rwls.ExitWriteLock(); }
        }

        /// <summary>
        /// Gets nValues from the array indexing startingIndex in CIRCULAR mode.
        /// </summary>
        private T[] GetValuesCB(long startingDataNumber, int nValues)
        {            
            int startingIndex = BufferBasedPosition(startingDataNumber);

            T[] values = new T[nValues];

            // if no circularity is necessary to get the requested elements
            if (startingIndex + nValues <= size)
                Array.Copy(buffer, startingIndex, values, 0, nValues);
            else // at the end of the buffer, circularity required
            {
                int firstPartValuesToCopy = size - startingIndex;
                int secondPartValuesToCopy = nValues - firstPartValuesToCopy;
                Array.Copy(buffer, startingIndex, values, 0, firstPartValuesToCopy);
                Array.Copy(buffer, 0, values, firstPartValuesToCopy, secondPartValuesToCopy);
            }

            return values;
        }

        /// <summary>
        /// Calculates the buffer array position for dataNumber.
        /// </summary>
        private int BufferBasedPosition(long dataNumber)
        {
            rwls.EnterReadLock();
            int position;
            try
            {
                // _head - 1 holds _lastEnqueuedDataNumber; with head 2, last 10 and data 8,
                // position is -1, wrapped to size - 1.
                position = (int)(_head - 1 - (_lastEnqueuedDataNumber - dataNumber));
                if (position < 0)
                    position = size + position;
            }
            finally { rwls.ExitReadLock(); }
            return position;
        }

        /// <summary>
        /// Routine called by RemoveValues() after a consumer decided to remove values inside queue,
        /// in order to update the array size and check if the producer is allowed to restart the enqueuing phase (after reaching the overrun).
        /// </summary>
        private void UpdateTailOnConsumerAction()
        {
            // Starting past the last number means that with no consumers _count drops to 0 and
            // every slot is freed.
            long minDataNumber = _lastEnqueuedDataNumber + 1;
            foreach (object key in firstDataNumberToDequeue.Keys)
                if (firstDataNumberToDequeue[key] < minDataNumber)
                    minDataNumber = firstDataNumberToDequeue[key];
            

            // Everything from the slowest consumer's position onward is kept for reading, up to
            // the array length.
            _count = (int)(_lastEnqueuedDataNumber - minDataNumber + 1); // actual data inside the queue
            if (_count > size)
                _count = size;
            _tail = _head - _count; // updating the tail pointer in the array (last valid available data)

            if (_tail < 0) // circularity exceeded
                _tail = size + _tail;

            // if in blocking mode signals the producer by inducing a change in the flag the consume process is waiting for
            if (IsBlockingOverrun && size - _count >= enqueueSignal)
                spaceMres.Set();
        }

        /// <summary>
        /// Routine called for updating the buffer dequeue signal when a register or set function is called.
        /// </summary>
        private void UpdateDequeueSignal()
        {
            // With no consumers left, the signal stays Int32.MaxValue and EnqueueValuesCB never
            // wakes readers.
            dequeueSignal = Int32.MaxValue;
            foreach (object key in dequeueSignals.Keys)
                if (dequeueSignals[key] < dequeueSignal)
                    dequeueSignal = dequeueSignals[key];
        } 


        #region ICollection Members

        /// <summary>
        /// Gets a value which indicates that the queue is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            // Reports false as the ICollection contract; synchronization is internal, not through
            // SyncRoot.
            get { return false; }
        }

        /// <summary>
        /// Gets the size of the queue.
        /// </summary>
        public int Size
        {
            get { return size; }
        }

        /// <summary>
        /// Gets the current number of elements stored in the queue.
        /// </summary>
        public int Count
        {
            get { return _count; }
        }

        /// <summary>
        /// Copy the elements of the queue to an Array, starting at a particular Array index.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            // Copies a snapshot of all held values, regardless of consumer positions.
            this.Values.CopyTo(array, index);
        }

        // SyncRoot Object
        public Object SyncRoot
        {
            get { return this.syncRoot; }
        }
        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Not Implemented.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            throw new NotImplementedException("Not Implemented.");
        }
        #endregion

    }
}
