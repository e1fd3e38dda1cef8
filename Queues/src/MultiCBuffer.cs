using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Queues
{
    /// <summary>
    /// Implements ICollection over the flattened contents: Count and Size are multiplied by
    /// nQueues, and CopyTo writes values interleaved by data number.
    /// </summary>
    public class MultiCBuffer<T> : ICollection, IEnumerable
    {
        /// <summary>
        /// The one monitor behind every lock, Monitor.Wait and Monitor.PulseAll in the class;
        /// producers waiting for space and readers waiting for data all sleep on it, so each pulse
        /// wakes both kinds and every waiter re-checks its own loop condition.
        /// </summary>
        private readonly object syncRoot = new object();
        
        /// <summary>
        /// buffer[q][slot] holds queue q's value at a ring slot; all rows have length queueSize and
        /// share head, tail and count.
        /// </summary>
        private T[][] buffer;
        private Mode mode;
        private int nQueues;
        /// <summary>
        /// Number of data numbers currently retained per queue, from lastEnqueuedDataNumber - count
        /// + 1 through lastEnqueuedDataNumber; the enqueue helpers clamp it to queueSize.
        /// </summary>
        private int count;
        /// <summary>
        /// Data number of the newest value; -1 after Reset means nothing is enqueued yet, so the
        /// next value gets number 0. Numbers keep rising across wraps of the ring, which lets
        /// callers address values by number instead of by slot.
        /// </summary>
        private long lastEnqueuedDataNumber;
        /// <summary>
        /// Slots per queue; changes only in Mount and when IncreaseBufferCB doubles it, and Reset
        /// keeps a grown size.
        /// </summary>
        private int queueSize;
        /// <summary>
        /// Slot the next enqueue writes to; the newest value sits at head - 1 (wrapping), which is
        /// the anchor BufferBasedPosition counts back from.
        /// </summary>
        private int head;
        /// <summary>
        /// Slot of the oldest retained value, recomputed from head and count by the removal paths;
        /// IncreaseBufferCB reads it to know where retained data starts when it copies into larger
        /// rows.
        /// </summary>
        private int tail;
        /// <summary>
        /// Maps each registered consumer object to the data number it reads next. Keys use the
        /// dictionary's default equality, so the same object must be passed on every call, and a
        /// null consumer makes the dictionary throw ArgumentNullException.
        /// </summary>
        private Dictionary<object, long> firstDataNumberToDequeue;
        /// <summary>
        /// Minimum free slots per queue a removal must leave before it pulses producers blocked on
        /// a full buffer; Mount sets it to 1.
        /// </summary>
        private int enqueueSignal;
        /// <summary>
        /// Minimum retained count per queue an enqueue must reach before it pulses readers blocked
        /// on missing data; Mount sets it to 1.
        /// </summary>
        private int dequeueSignal;
        /// <summary>
        /// Set by EnqueueingFinished and cleared by Reset; while set, reads reaching past the
        /// newest value return what exists with valuesOver = true instead of waiting or throwing.
        /// </summary>
        private bool enqueueingFinished;
        /// <summary>
        /// Cap on queueSize * nQueues that IncreaseBufferCB may grow to; 0 means no cap.
        /// </summary>
        private long sizeLimit;
        /// <summary>
        /// Cap on the per-queue size that IncreaseBufferCB may grow to; 0 means no cap.
        /// </summary>
        private int queueSizeLimit;
        /// <summary>
        /// Set by AbortBlockedProcesses and cleared only by Mount, not by Reset; while set, every
        /// wait loop exits at once, a read still lacking its range returns empty unless enqueueing
        /// is finished, and a blocked enqueue returns without writing.
        /// </summary>
        private bool abort;

        /// <summary>
        /// Shared by every Parallel.For copy loop; MaxDegreeOfParallelism caps how many threads one
        /// copy may use.
        /// </summary>
        private ParallelOptions po = new ParallelOptions();

        /// <summary>
        /// Leaves the instance unmounted, with the rows and the consumer table still null, so Mount
        /// must be called before use.
        /// </summary>
        public MultiCBuffer() {
            this.po.MaxDegreeOfParallelism = Environment.ProcessorCount;
        }
        /// <summary>
        /// Mounts immediately; a queueSize below 1 throws ArgumentException from Mount.
        /// </summary>
        public MultiCBuffer(int queueSize, Mode mode, int nQueues): this() {
            this.Mount(queueSize, mode, nQueues);
        }
	    /// <summary>
	    /// Registers each given consumer after mounting; a null array registers none, and a
	    /// consumer listed twice is registered once because Register ignores known keys. Each
	    /// starts at data number 0 because nothing is enqueued yet.
	    /// </summary>
	    public MultiCBuffer(int queueSize, Mode mode, int nQueues, object[] consumers): this(queueSize, mode, nQueues) {
            if (consumers != null) {
                for (int ix = 0; ix < consumers.Length; ix++) {
                    this.Register(consumers[ix]);
                }
            }
        }

        #region Properties
		
		/// <summary>
		/// Getter and setter both lock, so the check against DequeueSignal and queueSize sees a
		/// consistent pair.
		/// </summary>
		public int EnqueueSignal {
            get {
                lock (this.syncRoot) {
                    return this.enqueueSignal;
                }
            }
            set {
                lock (this.syncRoot) {
                    // An equal sum is accepted: with queueSize 10 and DequeueSignal 1, any
                    // EnqueueSignal up to 9 passes and 10 throws. No lower bound is checked.
                    if (value + this.dequeueSignal > this.queueSize) {
                        throw new ArgumentOutOfRangeException("The sum of EnqueueSignal and DequeueSignal must be smaller than the size to avoid Deadlocks.");
                    }
                    this.enqueueSignal = value;
                }
            }
        }
        
        /// <summary>
        /// Same check as EnqueueSignal; a larger value delays reader wake-ups until that many
        /// values per queue are retained.
        /// </summary>
        public int DequeueSignal {
            get {
                lock (this.syncRoot) {
                    return this.dequeueSignal;
                }
            }
            set {
                lock (this.syncRoot) {
                    if (value + this.enqueueSignal > this.queueSize) {
                        throw new ArgumentOutOfRangeException("The sum of EnqueueSignal and DequeueSignal must be smaller than the size to avoid Deadlocks.");
                    }
                    this.dequeueSignal = value;
                }
            }
        }
        
        /// <summary>
        /// Snapshot of all retained values laid out queue by queue: queue q fills indexes q*count
        /// to q*count + count - 1, oldest first. With 2 queues and count 3 the result is q0's three
        /// values followed by q1's three.
        /// </summary>
        public T[] QueueValues {
            get {
                lock (this.syncRoot) {
                    T[] values = new T[this.count * this.nQueues];
                    for (int ix = 0; ix < this.nQueues; ix++) {
                        // Passing ix as the single queue index makes GetValuesCB return a one-row
                        // array, whose row is copied into this queue's block.
                        Array.Copy(this.GetValuesCB(this.lastEnqueuedDataNumber - this.count + 1, this.count, ix)[0], 0, values, ix*this.count, this.count);
                    }
				    return values;
			    }
            }
        }
        
        /// <summary>
        /// The retained values interleaved by data number: index i*nQueues + q holds queue q's
        /// value for the i-th oldest number, as built by GetValuesMuxCB.
        /// </summary>
        public T[] QueueValuesMux {
            get {
                lock (this.syncRoot) {
                    return this.GetValuesMuxCB(this.lastEnqueuedDataNumber - this.count + 1, this.count);
                }
            }
        }
        
        /// <summary>
        /// Retained values as one newly allocated array per queue, oldest first; changing them does
        /// not touch the rows.
        /// </summary>
        public T[][] QueuesValues {
            get {
                lock (this.syncRoot) {
                    return this.GetValuesCB(this.lastEnqueuedDataNumber - this.count + 1, this.count);
                }
            }
        }
        
        /// <summary>
        /// Values enqueued per queue since the last Reset, including those already removed or
        /// overwritten, because numbering starts at 0 and only rises.
        /// </summary>
        public long QueueTotalCount {
            get {
                lock (this.syncRoot) {
                    return this.lastEnqueuedDataNumber + 1;
                }
            }
        }
        
        public int QueueCount {
            get {
                lock (this.syncRoot) {
                    return this.count;
                }
            }
		}
        
        /// <summary>
        /// Read without the lock; in Growable mode it can change under a concurrent enqueue.
        /// </summary>
        public int QueueSize {
            get {
                return this.queueSize;
            }
        }
        
        /// <summary>
        /// Accepts 0 for no limit, and a negative value throws before the lock is taken. Only
        /// IncreaseBufferCB reads it, so lowering it never shrinks rows that already grew.
        /// </summary>
        public int QueueSizeLimit {
            get {
                lock (this.syncRoot) {
                    return this.queueSizeLimit;
                }
            }
            set {
                if (value < 0) {
                    throw new ArgumentException("The value of QueueSizeLimit must be greater than zero or must equals zero.");
                }
                lock (this.syncRoot) {
                    this.queueSizeLimit = value;
                }
            }
        }
        
        public int NQueues {
            get {
                lock (this.syncRoot) {
                    return this.nQueues;
                }
            }
        }
        
        /// <summary>
        /// Same rules as QueueSizeLimit, but compared with newSize * nQueues, the element count
        /// over all rows.
        /// </summary>
        public long SizeLimit {
            get {
                lock (this.syncRoot) {
                    return this.sizeLimit;
                }
            }
            set {
                if (value < 0) {
                    throw new ArgumentException("The value of SizeLimit must be greater than zero or must equals zero.");
                }
                lock (this.syncRoot) {
                    this.sizeLimit = value;
                }
            }
        }
        
        /// <summary>
        /// Growable counts as underrun-blocking, so reads in that mode wait for missing data
        /// instead of throwing QueueUnderrunException.
        /// </summary>
        public bool IsBlockingUnderrun {
            get {
                return this.mode == Mode.BlockingAll || this.mode == Mode.BlockingUnderrun || this.mode == Mode.Growable;
            }
        }
        
        /// <summary>
        /// Only these two modes make a full EnqueueValues wait; in EnqueueValues, Growable grows
        /// the rows and BasicOverwrittable writes over old values.
        /// </summary>
        public bool IsBlockingOverrun {
            get {
                return this.mode == Mode.BlockingAll || this.mode == Mode.BlockingOverrun;
            }
        }
        
        /// <summary>
        /// False before the first Mount and after Unmount.
        /// </summary>
        public bool IsMounted {
            get {
                return !(this.buffer == null);
            }
        }
        
        #endregion Properties
		
		#region MainAPI Methods
        
        /// <summary>
        /// Applies a complete fresh configuration: the consumer table is replaced, dropping earlier
        /// registrations, both signals return to 1, both limits to 0, the abort flag clears, and
        /// Reset allocates the rows. noQueues is not range-checked here.
        /// </summary>
        public void Mount(int queueSize, Mode mode, int noQueues) {
            lock (this.syncRoot) {
                if (queueSize < 1) {
                    throw new ArgumentException("size must be greater than zero.");
                }
                this.queueSize = queueSize;
                this.mode = mode;
                this.nQueues = noQueues;
                // Must exist before Reset runs, because Reset walks its keys.
                this.firstDataNumberToDequeue = new Dictionary<object, long>();
                this.enqueueSignal = 1;
                this.dequeueSignal = 1;
                this.sizeLimit = 0;
                this.queueSizeLimit = 0;
                this.abort = false;
                this.Reset();
            }
        }
        
        /// <summary>
        /// Releases the rows and the consumer table without waking blocked threads; members that
        /// reach these fields fail with null references until Mount runs again.
        /// </summary>
        public void Unmount() {
            lock (this.syncRoot) {
                this.buffer = null;
                this.firstDataNumberToDequeue = null;
            }
        }
        
        /// <summary>
        /// Does nothing in a mode that is neither blocking-overrun nor blocking-underrun. The flag
        /// stays set until the next Mount, so later waits also return at once.
        /// </summary>
        public void AbortBlockedProcesses() {
            lock (this.syncRoot) {
                if (this.IsBlockingOverrun || this.IsBlockingUnderrun) {
                    this.abort = true;
                    Monitor.PulseAll(this.syncRoot);
                }
            }
        }
        
        /// <summary>
        /// Empties the buffer without changing its configuration: rows are reallocated at the
        /// current queueSize, so slots hold default(T), numbering restarts, every consumer is
        /// rewound to 0 (the number the next enqueue gets), and the finished flag clears. abort,
        /// signals and limits stay as they are.
        /// </summary>
        public void Reset() {
            lock (this.syncRoot) {
                this.buffer = new T[this.nQueues][];
                for (int ix = 0; ix < this.nQueues; ix++) {
                    this.buffer[ix] = new T[this.queueSize];
                }
                this.count = 0;
                this.lastEnqueuedDataNumber = -1;
                // Copies the keys first so the loop writes through the indexer without enumerating
                // the live key collection.
                var keys = this.firstDataNumberToDequeue.Keys.ToArray();
			    for (int ix = 0; ix < keys.Length; ix++) {
                    this.firstDataNumberToDequeue[keys[ix]] = 0;
                }
                this.tail = 0;
                this.head = 0;
                this.enqueueingFinished = false;
            }
        }
        
        /// <summary>
        /// A new consumer starts at the oldest retained value, so it can read everything still
        /// buffered; registering a known consumer again keeps its current position.
        /// </summary>
        public void Register(object consumer) {
            lock (this.syncRoot) {
                if (!this.firstDataNumberToDequeue.ContainsKey(consumer)) {
                    // Example: lastEnqueuedDataNumber 99 and count 30 give 99 + 1 - 30 = 70, the
                    // oldest retained number.
                    this.firstDataNumberToDequeue[consumer] = this.lastEnqueuedDataNumber + 1 - this.count;
                }
            }
        }
        
        /// <summary>
        /// Dropping a consumer can let the retained range shrink, since the slowest position is
        /// recomputed without it. If it was the last consumer, UpdateTailOnConsumerAction returns
        /// early and count keeps its value.
        /// </summary>
        public void Unregister(object consumer) {
            lock (this.syncRoot) {
                if (this.firstDataNumberToDequeue.ContainsKey(consumer)) {
                    this.firstDataNumberToDequeue.Remove(consumer);
                    this.UpdateTailOnConsumerAction();
                }
            }
        }
        
        public bool IsRegistered(object consumer) {
            lock (this.syncRoot) {
                return this.firstDataNumberToDequeue.ContainsKey(consumer);
            }
        }
        
        /// <summary>
        /// Returns the number this consumer reads next; IsRegistered re-enters the lock already
        /// held, which Monitor allows.
        /// </summary>
        public long GetFirstDataNumber(object consumer) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                return this.firstDataNumberToDequeue[consumer];
            }
        }
        
        /// <summary>
        /// Blocks until the given data number has been enqueued, enqueueing is finished, the wait
        /// is aborted or the timeout elapses, and returns at once if the number already exists.
        /// Only msTimeout[0] is used, in milliseconds, and an absent value waits without limit.
        /// OperationCanceledException is swallowed; other exceptions propagate.
        /// </summary>
        public void WaitForDataNumber(long lastRequestedDataNumber, params int[] msTimeout) {
            try {
                this.WaitForValues(lastRequestedDataNumber, msTimeout);
            }
            catch (System.OperationCanceledException) { }
            catch (Exception exec) {
                throw exec;
            }
        }

        /// <summary>
        /// Enqueues one block: values[q] goes to queue q, and every row is taken to have
        /// values[0].Length entries written as consecutive data numbers. Free space per queue is
        /// compared with that length, and the mode decides what happens when it is short.
        /// </summary>
        public void EnqueueValues(T[][] values, params int[] msTimeout) {
            lock (this.syncRoot) {
                try {
                    // BasicOverwrittable writes regardless of space; when the block exceeds the
                    // free slots, EnqueueValuesCB clamps count to queueSize and the new values
                    // land in slots that held the oldest ones.
                    if (this.queueSize - this.count >= values[0].Length || this.mode == Mode.BasicOverwrittable) {
                        this.EnqueueValuesCB(values);
                    }
                    else if (this.mode == Mode.Growable) {
                            // Grows the rows until the free space covers the block, then writes; a
                            // QueueSizeLimitException from growth leaves the buffer unchanged.
                            this.IncreaseBufferCB(values[0].Length);
                            this.EnqueueValuesCB(values);
                    }
                    else if (this.IsBlockingOverrun) { 
                        // No timeout given becomes -1, which Monitor.Wait treats as infinite.
                        if (msTimeout.Length == 0) {
                            msTimeout = new int[]{-1};
                        }
                        // Loops because PulseAll also wakes this producer for unrelated reasons,
                        // such as data arriving or a removal that freed less than this block
                        // needs. Example: queueSize 8, count 6 and a block of 4 wait until count
                        // drops to 4 or less.
                        while (this.queueSize - this.count < values[0].Length && !this.abort) {
                            try {
                                // Monitor.Wait releases syncRoot while sleeping and returns false
                                // on timeout. The timeout restarts on every wake-up, so the total
                                // wait can exceed msTimeout[0].
                                if (!Monitor.Wait(this.syncRoot, msTimeout[0])) {
                                    throw new QueueTimeoutException();
                                }
                            }
                            catch {
                                // Before the timeout or any other exception leaves, all other
                                // waiters on syncRoot are woken so each re-checks its own
                                // condition.
                                Monitor.PulseAll(this.syncRoot);
                                throw;
                            }
                        }
                        // After an abort the block is dropped: nothing is written and no exception
                        // is raised.
                        if (abort) return;
                        this.EnqueueValuesCB(values);
                    }
                    else {
                        // Reached for modes not handled above when the block does not fit; the
                        // message reports the capacity and the count the block would have needed.
                        throw new QueueOverrunException("Circular Buffer capacity exceeded --(buffer size: " + this.queueSize + ", data to contain: " + (this.count + values[0].Length) + ")");
                    }
                }
                catch (Exception exec) {
                    throw exec;
                }

            }
        }
        
        /// <summary>
        /// Enqueues an interleaved block: values[i * nQueues + q] is queue q's value for the i-th
        /// new data number. Example: nQueues 2 and [a0, b0, a1, b1] write a0, a1 to queue 0 and b0,
        /// b1 to queue 1.
        /// </summary>
        public void EnqueueValuesDeMux(T[] values, int nValuesPerQueue, params int[] msTimeout) {
            // Checked before locking, as it depends only on the arguments and nQueues.
            if (nValuesPerQueue * this.nQueues != values.Length) {
                throw new ArgumentException("The number of values to enqueue in each queue missmatch with the size of the array of values.");
            }
		    lock (this.syncRoot) {
				try {
					if (this.queueSize - this.count >= nValuesPerQueue) {
						this.EnqueueValuesDeMuxCB(values);
					}
					else if (this.mode == Mode.Growable) {
                            this.IncreaseBufferCB(nValuesPerQueue);
                            this.EnqueueValuesDeMuxCB(values);
					}
                    else if (this.IsBlockingOverrun) { 
                        if (msTimeout.Length == 0) {
                            msTimeout = new int[]{-1};
                        }
                        while (this.queueSize - this.count < nValuesPerQueue && !this.abort) {
                            try {
                                if (!Monitor.Wait(this.syncRoot, msTimeout[0])) {
                                    throw new QueueTimeoutException();
                                }
                            }
                            catch {
                                Monitor.PulseAll(this.syncRoot);
                                throw;
                            }
                        }
                        if (abort) return;
                        this.EnqueueValuesDeMuxCB(values);
                    }
					else {
						throw new QueueOverrunException("Circular Buffer capacity exceeded --(buffer size: " + this.queueSize + ", data to contain: " + (this.count + nValuesPerQueue) + ")");
					}
				}
                catch (Exception exec) {
                    throw exec;
                }
			}
        }
        
        /// <summary>
        /// Lets readers finish: reads reaching past the newest value then return the remainder with
        /// valuesOver = true. Only blocking-underrun modes are pulsed. Reset clears the flag.
        /// </summary>
        public void EnqueueingFinished() {
            lock (this.syncRoot) {
                this.enqueueingFinished = true;
                if (this.IsBlockingUnderrun) {
                    Monitor.PulseAll(this.syncRoot);
                }
            }
        }
        
        /// <summary>
        /// Reads from the oldest retained value without a consumer. The start is captured under one
        /// lock and used under another, so a removal in between makes GetValues throw
        /// QueueRemovedDataRequestException.
        /// </summary>
        public T[][] DequeueFirstValues(int nValues, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            lock (this.syncRoot) {
                // Example: lastEnqueuedDataNumber 99 and count 30 give start 70.
                startingDataNumber = this.lastEnqueuedDataNumber - this.count + 1;
            }
            return this.DequeueValues(startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        
        public T[][] DequeueFirstValues(int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            lock (this.syncRoot) {
                startingDataNumber = this.lastEnqueuedDataNumber - this.count + 1;
            }
            return this.DequeueValues(startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }
        
        /// <summary>
        /// Reads, then removes the returned range through the consumer-less RemoveValues, which
        /// changes nothing while any consumer is registered; in that case this behaves like
        /// GetValues.
        /// </summary>
        public T[][] DequeueValues (long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            try {
                T[][] reqValues = this.GetValues(startingDataNumber, nValues, out valuesOver, msTimeout);
                // An empty result means the wait was aborted or cancelled, so nothing is removed.
                if (reqValues.Length == 0) return reqValues;
                // Removes through the last number actually returned, which can be short of nValues
                // when valuesOver is true.
                this.RemoveValues(startingDataNumber + reqValues[0].Length - 1);
                return reqValues;
            }
            catch (Exception exec) {
                throw exec;
            }
        }
        
        public T[][] DequeueValues (long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            try {
                T[][] reqValues = this.GetValues(startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
                if (reqValues.Length == 0) return reqValues;
                this.RemoveValues(startingDataNumber + reqValues[0].Length - 1);
                return reqValues;
            }
            catch (Exception exec) {
                throw exec;
            }
        }

        /// <summary>
        /// Continues from the consumer's own position, so repeated calls walk through the data in
        /// order, and advances that position by what was returned.
        /// </summary>
        public T[][] DequeueFirstValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
            }
            return this.DequeueValues(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        
        public T[][] DequeueFirstValues(object consumer, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
            }
            return this.DequeueValues(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }
        
        /// <summary>
        /// Returns the newest nValues values and moves the consumer past them, so older values it
        /// had not read are skipped for this consumer. It first waits until at least nValues values
        /// per queue are retained, enqueueing is finished or the wait is aborted.
        /// </summary>
        public T[][] DequeueLatestValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }
            valuesOver = false;

            try {
                // Only OperationCanceledException becomes an empty result; timeouts and other
                // exceptions propagate.
                this.WaitForLatestValues(nValues, msTimeout);
            }
            catch (System.OperationCanceledException) { return new T[0][]; }
            catch (Exception exec) {
                throw exec;
            }
            long startingDataNumber;
            lock (this.syncRoot) {
                // Starts nValues back from the newest, but not before the oldest retained value.
                // Example: last 99, count 30: nValues 10 gives max(90, 70) = 90, reading 90 to 99;
                // nValues 50 gives 70, and GetValues handles the shortfall as finished or aborted
                // data.
                startingDataNumber = Math.Max(this.lastEnqueuedDataNumber + 1 - nValues, this.lastEnqueuedDataNumber + 1 - this.count);
            }
            return this.DequeueValues(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }

        public T[][] DequeueLatestValues(object consumer, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }
            valuesOver = false;

            try {
                this.WaitForLatestValues(nValues, msTimeout);
            }
            catch (System.OperationCanceledException) { return new T[0][]; }
            catch (Exception exec) {
                throw exec;
            }
            long startingDataNumber;
            lock (this.syncRoot) {
                startingDataNumber = Math.Max(this.lastEnqueuedDataNumber + 1 - nValues, this.lastEnqueuedDataNumber + 1 - this.count);
            }
            return this.DequeueValues(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }
        
        /// <summary>
        /// Takes everything from the consumer's position to the newest value. When the consumer is
        /// caught up nValues is 0, and the call returns rows of length 0 without moving its
        /// position.
        /// </summary>
        public T[][] DequeueAllValues(object consumer, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            int nValues;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
                // Example: position 70 and lastEnqueuedDataNumber 99 give 99 + 1 - 70 = 30 values.
                nValues = (int)(this.lastEnqueuedDataNumber + 1 - startingDataNumber);
            }
            return this.DequeueValues(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        
        public T[][] DequeueAllValues(object consumer, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            int nValues;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
                nValues = (int)(this.lastEnqueuedDataNumber + 1 - startingDataNumber);
            }
            return this.DequeueValues(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Checks registration, reads through GetValues, then sets the consumer's position to just
        /// after the returned range, whatever it was before; an empty result from an abort or
        /// cancellation leaves the position unchanged.
        /// </summary>
        public T[][] DequeueValues(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }

            try {
                T[][] reqValues = this.GetValues(startingDataNumber, nValues, out valuesOver, msTimeout);
                if (reqValues.Length == 0) return reqValues;
                this.RemoveValues(consumer, startingDataNumber + reqValues[0].Length - 1);
                return reqValues;
            }
            catch (Exception exec) {
                throw exec;
            }
        }

        public T[][] DequeueValues(object consumer, long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }

            try {
                T[][] reqValues = this.GetValues(startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
                if (reqValues.Length == 0) return reqValues;
                this.RemoveValues(consumer, startingDataNumber + reqValues[0].Length - 1);
                return reqValues;
            }
            catch (Exception exec) {
                throw exec;
            }
        }

        /// <summary>
        /// Interleaved counterpart of the consumer DequeueFirstValues.
        /// </summary>
        public T[] DequeueFirstValuesMux(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
            }
            return this.DequeueValuesMux(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }

        public T[] DequeueFirstValuesMux(object consumer, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
            }
            return this.DequeueValuesMux(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Interleaved counterpart of DequeueAllValues; a caught-up consumer gets an empty array
        /// and keeps its position.
        /// </summary>
        public T[] DequeueAllValuesMux(object consumer, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            int nValues;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
                nValues = (int)(this.lastEnqueuedDataNumber + 1 - startingDataNumber);
            }
            return this.DequeueValuesMux(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        
        public T[] DequeueAllValuesMux(object consumer, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            int nValues;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
                nValues = (int)(this.lastEnqueuedDataNumber + 1 - startingDataNumber);
            }
            return this.DequeueValuesMux(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Interleaved read-and-advance; the data numbers consumed equal the result length divided
        /// by nQueues.
        /// </summary>
        public T[] DequeueValuesMux(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }

            try {
                T[] reqValues = this.GetValuesMux(startingDataNumber, nValues, out valuesOver, msTimeout);
                // Example: 3 queues and 12 returned values advance the consumer by 4 numbers. An
                // empty result gives startingDataNumber - 1 here, which sets the position to
                // startingDataNumber.
                this.RemoveValues(consumer, startingDataNumber + (reqValues.Length / nQueues) - 1);
                return reqValues;
            }
            catch (Exception exec) {
                throw exec;
            }
        }

        public T[] DequeueValuesMux(object consumer, long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }

            try {
                T[] reqValues = this.GetValuesMux(startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
                // With a queue subset each data number contributes queueIndexes.Length values, so
                // that is the divisor.
                this.RemoveValues(consumer, startingDataNumber + (reqValues.Length / queueIndexes.Length) - 1);
                return reqValues;
            }
            catch (Exception exec) {
                throw exec;
            }
        }

        /// <summary>
        /// Peeks from the consumer's position without moving it; repeated calls return the same
        /// data until a dequeue or RemoveValues advances the consumer.
        /// </summary>
        public T[][] GetFirstValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
            }
            return this.GetValues(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }
        
        public T[][] GetFirstValues(object consumer, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
            }
            return this.GetValues(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Consumer-checked wrapper around GetValues; only registration is required, and the
        /// consumer's position is neither read nor changed.
        /// </summary>
        public T[][] GetValues(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }
            
            try {
                return this.GetValues(startingDataNumber, nValues, out valuesOver, msTimeout);
            }
            catch (Exception exec) {
                throw exec;
            }
        }

        public T[][] GetValues(object consumer, long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }

            try {
                return this.GetValues(startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
            }
            catch (Exception exec) {
                throw exec;
            }
        }

        /// <summary>
        /// Interleaved peek from the consumer's position.
        /// </summary>
        public T[] GetFirstValuesMux(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
            }
            return this.GetValuesMux(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }

        public T[] GetFirstValuesMux(object consumer, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            long startingDataNumber;
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                startingDataNumber = this.firstDataNumberToDequeue[consumer];
            }
            return this.GetValuesMux(consumer, startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }

        public T[] GetValuesMux(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }

            try {
                return this.GetValuesMux(startingDataNumber, nValues, out valuesOver, msTimeout);
            }
            catch (Exception exec) {
                throw exec;
            }
        }

        public T[] GetValuesMux(object consumer, long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }

            try {
                return this.GetValuesMux(startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
            }
            catch (Exception exec) {
                throw exec;
            }
        }

        /// <summary>
        /// Peeks at the newest nValues values without a consumer and removes nothing; the start is
        /// chosen as in DequeueLatestValues.
        /// </summary>
        public T[][] GetLatestValues(int nValues, out bool valuesOver, params int[] msTimeout) {
            valuesOver = false;

            try {
                this.WaitForLatestValues(nValues, msTimeout);
            }
            catch (System.OperationCanceledException) { return new T[0][]; }
            catch (Exception exec) {
                throw exec;
            }
            long startingDataNumber;
            lock (this.syncRoot) {
                startingDataNumber = Math.Max(this.lastEnqueuedDataNumber + 1 - nValues, this.lastEnqueuedDataNumber + 1 - this.count);
            }
            return this.GetValues(startingDataNumber, nValues, out valuesOver, msTimeout);
        }

        public T[][] GetLatestValues(int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
            valuesOver = false;

            try {
                this.WaitForLatestValues(nValues, msTimeout);
            }
            catch (System.OperationCanceledException) { return new T[0][]; }
            catch (Exception exec) {
                throw exec;
            }
            long startingDataNumber;
            lock (this.syncRoot) {
                startingDataNumber = Math.Max(this.lastEnqueuedDataNumber + 1 - nValues, this.lastEnqueuedDataNumber + 1 - this.count);
            }
            return this.GetValues(startingDataNumber, nValues, queueIndexes, out valuesOver, msTimeout);
        }
        
        /// <summary>
        /// Core read: copies nValues consecutive data numbers from startingDataNumber into one new
        /// array per queue, waiting, throwing or shortening the result when the range is
        /// incomplete. It runs entirely under syncRoot, which is released only inside Monitor.Wait.
        /// </summary>
        public T[][] GetValues(long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
		    lock (this.syncRoot) {
		        // Numbers older than the oldest retained one are gone. Example:
		        // lastEnqueuedDataNumber 99 and count 30, so start 69 throws and 70 is accepted.
		        if (startingDataNumber < this.lastEnqueuedDataNumber - this.count + 1) {
                        throw new QueueRemovedDataRequestException();
                    }
                try {
                    valuesOver = false;
                    // Fast path: a request for 8 values from 5 needs number 5 + 8 - 1 = 12,
                    // available once lastEnqueuedDataNumber reaches 12.
                    if (startingDataNumber + nValues - 1 <= this.lastEnqueuedDataNumber) {
                        return this.GetValuesCB(startingDataNumber, nValues);
                    }
                    // Returns what exists from the start to the newest value; with start 5 and
                    // newest 9 that is 5 values.
                    if (this.enqueueingFinished) {
                        valuesOver = true;
                        return this.GetValuesCB(startingDataNumber, (int)(this.lastEnqueuedDataNumber - startingDataNumber + 1));
                    }
                    // Non-blocking modes report the shortfall instead of waiting.
                    if (!this.IsBlockingUnderrun) {
                        throw new QueueUnderrunException("Requested data is not available yet -- (farther requested data number: " + (startingDataNumber + nValues - 1) + ", last enqueued data number: " + this.lastEnqueuedDataNumber + ")");
                    }
                    try {
                        // WaitForValues locks syncRoot again on this thread, which Monitor allows,
                        // and Monitor.Wait inside it releases the lock fully so producers can
                        // enqueue.
                        this.WaitForValues(startingDataNumber + nValues - 1, msTimeout);
                    }
                    catch (System.OperationCanceledException) { return new T[0][]; }
                    catch (Exception exec) {
                        throw exec;
                    }
                    // Finished is checked before abort, so when both are set the remaining data is
                    // still returned with valuesOver = true.
                    if (this.enqueueingFinished) {
                        valuesOver = true;
                        return this.GetValuesCB(startingDataNumber, (int)(this.lastEnqueuedDataNumber - startingDataNumber + 1));
                    }
                    else if (this.abort) {
                        return new T[0][];
                    }
                    // Reaching here means the wait ended because the requested range is complete.
                    return this.GetValuesCB(startingDataNumber, nValues);
                }
                catch (Exception exec) {
                    throw exec;
                }
		    }
        }

        /// <summary>
        /// Same flow as the overload above, limited to the queues named in queueIndexes, with one
        /// result row per index in that order.
        /// </summary>
        public T[][] GetValues(long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
		    lock (this.syncRoot) {
		        if (startingDataNumber < this.lastEnqueuedDataNumber - this.count + 1) {
                        throw new QueueRemovedDataRequestException();
                    }
                try {
                    valuesOver = false;
                    if (startingDataNumber + nValues - 1 <= this.lastEnqueuedDataNumber) {
                        return this.GetValuesCB(startingDataNumber, nValues, queueIndexes);
                    }
                    if (this.enqueueingFinished) {
                        valuesOver = true;
                        return this.GetValuesCB(startingDataNumber, (int)(this.lastEnqueuedDataNumber - startingDataNumber + 1), queueIndexes);
                    }
                    if (!this.IsBlockingUnderrun) {
                        throw new QueueUnderrunException("Requested data is not available yet -- (farther requested data number: " + (startingDataNumber + nValues - 1) + ", last enqueued data number: " + this.lastEnqueuedDataNumber + ")");
                    }
                    try {
                        this.WaitForValues(startingDataNumber + nValues - 1, msTimeout);
                    }
                    catch (System.OperationCanceledException) { return new T[0][]; }
                    catch (Exception exec) {
                        throw exec;
                    }
                    if (this.enqueueingFinished) {
                        valuesOver = true;
                        return this.GetValuesCB(startingDataNumber, (int)(this.lastEnqueuedDataNumber - startingDataNumber + 1), queueIndexes);
                    }
                    else if (this.abort) {
                        return new T[0][];
                    }
                    return this.GetValuesCB(startingDataNumber, nValues, queueIndexes);
                }
                catch (Exception exec) {
                    throw exec;
                }
		    }
        }
        
        /// <summary>
        /// Same flow, returning one interleaved array of nValues * nQueues entries; an abort or
        /// cancellation yields an empty array instead of empty rows.
        /// </summary>
        public T[] GetValuesMux(long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
		    lock (this.syncRoot) {
		        if (startingDataNumber < this.lastEnqueuedDataNumber - this.count + 1) {
                        throw new QueueRemovedDataRequestException();
                    }
                try {
                    valuesOver = false;
                    if (startingDataNumber + nValues - 1 <= this.lastEnqueuedDataNumber) {
                        return this.GetValuesMuxCB(startingDataNumber, nValues);
                    }
                    if (this.enqueueingFinished) {
                        valuesOver = true;
                        return this.GetValuesMuxCB(startingDataNumber, (int)(this.lastEnqueuedDataNumber - startingDataNumber + 1));
                    }
                    if (!this.IsBlockingUnderrun) {
                        throw new QueueUnderrunException("Requested data is not available yet -- (farther requested data number: " + (startingDataNumber + nValues - 1) + ", last enqueued data number: " + this.lastEnqueuedDataNumber + ")");
                    }
                    try {
                        this.WaitForValues(startingDataNumber + nValues - 1, msTimeout);
                    }
                    catch (System.OperationCanceledException) { return new T[0]; }
                    catch (Exception exec) {
                        throw exec;
                    }
                    if (this.enqueueingFinished) {
                        valuesOver = true;
                        return this.GetValuesMuxCB(startingDataNumber, (int)(this.lastEnqueuedDataNumber - startingDataNumber + 1));
                    }
                    else if (this.abort) {
                        return new T[0];
                    }
                    return this.GetValuesMuxCB(startingDataNumber, nValues);
                }
                catch (Exception exec) {
                    throw exec;
                }
		    }
        }
        
        /// <summary>
        /// Interleaved result with queueIndexes.Length entries per data number, in the order the
        /// indexes are given.
        /// </summary>
        public T[] GetValuesMux(long startingDataNumber, int nValues, int[] queueIndexes, out bool valuesOver, params int[] msTimeout) {
		    lock (this.syncRoot) {
		        if (startingDataNumber < this.lastEnqueuedDataNumber - this.count + 1) {
                        throw new QueueRemovedDataRequestException();
                    }
                try {
                    valuesOver = false;
                    if (startingDataNumber + nValues - 1 <= this.lastEnqueuedDataNumber) {
                        return this.GetValuesMuxCB(startingDataNumber, nValues, queueIndexes);
                    }
                    if (this.enqueueingFinished) {
                        valuesOver = true;
                        return this.GetValuesMuxCB(startingDataNumber, (int)(this.lastEnqueuedDataNumber - startingDataNumber + 1), queueIndexes);
                    }
                    if (!this.IsBlockingUnderrun) {
                        throw new QueueUnderrunException("Requested data is not available yet -- (farther requested data number: " + (startingDataNumber + nValues - 1) + ", last enqueued data number: " + this.lastEnqueuedDataNumber + ")");
                    }
                    try {
                        this.WaitForValues(startingDataNumber + nValues - 1, msTimeout);
                    }
                    catch (System.OperationCanceledException) { return new T[0]; }
                    catch (Exception exec) {
                        throw exec;
                    }
                    if (this.enqueueingFinished) {
                        valuesOver = true;
                        return this.GetValuesMuxCB(startingDataNumber, (int)(this.lastEnqueuedDataNumber - startingDataNumber + 1), queueIndexes);
                    }
                    else if (this.abort) {
                        return new T[0];
                    }
                    return this.GetValuesMuxCB(startingDataNumber, nValues, queueIndexes);
                }
                catch (Exception exec) {
                    throw exec;
                }
		    }
        }
        
        /// <summary>
        /// Marks everything up to the newest value as read by this consumer.
        /// </summary>
        public void RemoveAllValues(object consumer) {
            lock (this.syncRoot) {
                this.RemoveValues(consumer, this.lastEnqueuedDataNumber);
            }
        }

        /// <summary>
        /// Advances the consumer nValues past its current position, clamped to the newest value by
        /// RemoveValues. An unregistered consumer makes the dictionary indexer throw
        /// KeyNotFoundException before RemoveValues' own check.
        /// </summary>
        public void RemoveFirstValues(object consumer, int nValues) {
            long firstDataNumber;
            lock (this.syncRoot) {
                firstDataNumber = this.firstDataNumberToDequeue[consumer];
            }
            this.RemoveValues(consumer, firstDataNumber + nValues - 1);
        }

        /// <summary>
        /// Without registered consumers this empties the buffer, with tail moving to head and count
        /// to 0; with any consumer registered it does nothing.
        /// </summary>
        public void RemoveAllValues () {
            lock (this.syncRoot) {
                this.RemoveValues(this.lastEnqueuedDataNumber);
            }
        }

        /// <summary>
        /// Drops the nValues oldest values when no consumer is registered, otherwise does nothing.
        /// The tail wraps once; example: queueSize 8, tail 6, nValues 4 give tail 10 - 8 = 2.
        /// </summary>
        public void RemoveFirstValues (int nValues) {
            lock (this.syncRoot) {
                if (this.firstDataNumberToDequeue.Count == 0) {
                    this.tail += nValues;
                    if (this.tail >= this.queueSize) {
                        this.tail -= this.queueSize;
                    }
                    this.count -= nValues;
                    // Producers are woken only once at least EnqueueSignal slots per queue are
                    // free.
                    if (this.IsBlockingOverrun && this.queueSize - this.count >= this.enqueueSignal) {
                        Monitor.PulseAll(this.syncRoot);
                    }
                }
            }
        }
        #endregion MainAPI Methods
        
        #region Lock Methods
        
        /// <summary>
        /// Sets the consumer's next data number to one past lastDataNumberToRemove, then
        /// UpdateTailOnConsumerAction recomputes the retained range from the slowest consumer.
        /// </summary>
        public void RemoveValues (object consumer, long lastDataNumberToRemove) {
            lock (this.syncRoot) {
                if (!this.IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                if (lastDataNumberToRemove > this.lastEnqueuedDataNumber) { //to ensure not over consuming
                    lastDataNumberToRemove = this.lastEnqueuedDataNumber;
                }
                this.firstDataNumberToDequeue[consumer] = lastDataNumberToRemove + 1;
                this.UpdateTailOnConsumerAction();
            }
        }
        
        /// <summary>
        /// Consumer-less removal of every value up to lastDataNumberToRemove; ignored while any
        /// consumer is registered, since retention then follows the consumers' positions.
        /// </summary>
        public void RemoveValues (long lastDataNumberToRemove) {
            lock (this.syncRoot) {
                if (this.firstDataNumberToDequeue.Count == 0) {
                    if (lastDataNumberToRemove > this.lastEnqueuedDataNumber) { //to ensure not over consuming
                        lastDataNumberToRemove = this.lastEnqueuedDataNumber;
                    }
                    // Keeps the values after lastDataNumberToRemove, which end just before head.
                    // Example: queueSize 8, head 3, lastEnqueuedDataNumber 20, removal through 17:
                    // 3 values remain, tail = 3 - 3 = 0 and count = 3.
                    this.tail = this.head - (int)(this.lastEnqueuedDataNumber - lastDataNumberToRemove);
                    if (this.tail < 0) {
                        this.tail = this.queueSize + this.tail;
                    }
                    this.count = (int)(this.lastEnqueuedDataNumber - lastDataNumberToRemove);
                    if (this.IsBlockingOverrun && this.queueSize - this.count >= this.enqueueSignal) {
                        Monitor.PulseAll(this.syncRoot);
                    }
                }
            }
        }
        
        #endregion Lock Methods
        
        #region Core
        
	    /// <summary>
	    /// Blocks until at least nValues values per queue are retained, EnqueueingFinished is
	    /// called or the wait is aborted, and returns at once when enough are already there;
	    /// callers then pick the newest values.
	    /// </summary>
	    private void WaitForLatestValues (int nValues, params int[] msTimeout) {
		    lock (this.syncRoot) {
				if (nValues <= this.count) {
					return; //don't wait
				}
                if (msTimeout.Length == 0) {
                    msTimeout = new int[]{-1};
                }
                while (nValues > this.count && !this.enqueueingFinished && !this.abort) {
                    try {
                        // Every pass, woken or timed out, ends by pulsing all waiters in the
                        // finally block, passing the wake-up on to other threads on syncRoot; a
                        // timeout throws QueueTimeoutException after that pulse.
                        if (!Monitor.Wait(this.syncRoot, msTimeout[0])) {
                            throw new QueueTimeoutException();
                        }
                    }
                    finally { Monitor.PulseAll(this.syncRoot); }
                }
                
		    }
        }
        
        /// <summary>
        /// Blocks until lastRequestedDataNumber has been enqueued, enqueueing is finished or the
        /// wait is aborted; callers check afterwards which ended it. Timeouts work as in
        /// WaitForLatestValues: msTimeout[0] per wait, restarting on each wake-up.
        /// </summary>
        private void WaitForValues (long lastRequestedDataNumber, params int[] msTimeout) {
		    lock (this.syncRoot) {
				if (lastRequestedDataNumber <= this.lastEnqueuedDataNumber) {
					return; //don't wait
				}
                if (msTimeout.Length == 0) {
                    msTimeout = new int[]{-1};
                }
                while (lastRequestedDataNumber > this.lastEnqueuedDataNumber && !this.enqueueingFinished && !this.abort) {
                    try {
                        if (!Monitor.Wait(this.syncRoot, msTimeout[0])) {
                            throw new QueueTimeoutException();
                        }
                    }
                    finally { Monitor.PulseAll(this.syncRoot); }
                }
                
		    }
        }

        /// <summary>
        /// Writes one block at head into the row matching each index of values, in parallel per
        /// row, then advances numbering and count. The caller holds syncRoot and has made room,
        /// except in BasicOverwrittable where old values are overwritten.
        /// </summary>
        private void EnqueueValuesCB (T[][] values) {
            int nValues = values[0].Length;
            // No wrap needed; head returns to 0 when the block ends exactly at the last slot, so
            // head stays below queueSize.
            if (this.head + nValues <= this.queueSize) {
                Parallel.For(0, values.Length, this.po, i => {
                    Array.Copy(values[i], 0, this.buffer[i], this.head, nValues);
                });
                this.head += nValues;
                if (this.head == this.queueSize) {
                    this.head = 0;
                }
            }
            else {
                // Example: queueSize 8, head 6 and 5 values: 2 go to slots 6 and 7, 3 to slots 0
                // to 2, and head becomes 3.
                int nValuesEnd = this.queueSize - this.head;
                int nValuesBegin = nValues - nValuesEnd;                
                Parallel.For(0, values.Length, this.po, i => {
                    Array.Copy(values[i], 0, this.buffer[i], this.head, nValuesEnd);
                    Array.Copy(values[i], nValuesEnd, this.buffer[i], 0, nValuesBegin);
                });
                this.head = nValuesBegin;
            }
            this.lastEnqueuedDataNumber += nValues;
            this.count += nValues;
            // count exceeds queueSize here only when a block overwrote retained values, which only
            // the BasicOverwrittable branch of EnqueueValues allows.
            if (this.count > this.queueSize) {
                this.count = this.queueSize;
            }
            // Readers are woken only once at least DequeueSignal values per queue are retained.
            if (this.IsBlockingUnderrun && this.count >= this.dequeueSignal) { 
                Monitor.PulseAll(this.syncRoot);
            }
        }
        
        /// <summary>
        /// Interleaved counterpart of EnqueueValuesCB, parallel over data numbers instead of rows;
        /// queue ix's value for the i-th new number comes from index i * nQueues + ix.
        /// </summary>
        private void EnqueueValuesDeMuxCB (T[] values) {
            int nValuesToCopyPerQueue = values.Length / this.nQueues;
            if (this.head + nValuesToCopyPerQueue <= this.queueSize) {
                Parallel.For(0, nValuesToCopyPerQueue, this.po, i => {
                    for (int ix = 0; ix < this.nQueues; ix++) {
                        this.buffer[ix][this.head + i] = values[i * this.nQueues + ix];
                    }
                });
                this.head += nValuesToCopyPerQueue;
                if (this.head == this.queueSize) {
                    this.head = 0;
                }
            }
            else {
                int nValuesEnd = this.queueSize - this.head;
                int nValuesBegin = nValuesToCopyPerQueue - nValuesEnd;                
                Parallel.For(0, nValuesEnd, this.po, i => {
                    for (int ix = 0; ix < this.nQueues; ix++) {
                        this.buffer[ix][this.head + i] = values[i * this.nQueues + ix];
                    }
                });
                // The second part restarts at slot 0, while its source index continues after the
                // first nValuesEnd samples, so the source index is offset by nValuesEnd.
                Parallel.For(0, nValuesBegin, this.po, i => {
                    for (int ix = 0; ix < this.nQueues; ix++) {
                        this.buffer[ix][i] = values[(nValuesEnd + i) * this.nQueues + ix];
                    }
                });
                this.head = nValuesBegin;
            }
            this.lastEnqueuedDataNumber += nValuesToCopyPerQueue;
            this.count += nValuesToCopyPerQueue;
            if (this.count > this.queueSize) {
                this.count = this.queueSize;
            }
            if (this.IsBlockingUnderrun && this.count >= this.dequeueSignal) { 
                Monitor.PulseAll(this.syncRoot);
            }
        }

        /// <summary>
        /// Doubles the per-queue size until the free space covers targetSize new values, checks the
        /// limits, then copies the retained values in order to the start of new rows. A limit
        /// exception leaves everything unchanged.
        /// </summary>
        private void IncreaseBufferCB (int targetSize) {
            int newSize = this.queueSize;
            // Example: queueSize 100, count 90, targetSize 50: 100 leaves 10 free, 200 leaves 110,
            // so newSize is 200.
            while (newSize - this.count < targetSize) { 
                newSize *= 2;
                // The check runs right after each doubling, so a newSize above int.MaxValue / 2
                // throws QueueSizeLimitException even when it would already leave enough room.
                if (((long)newSize) * 2 > int.MaxValue) {
                    throw new QueueSizeLimitException();
                }
            }
            // queueSizeLimit caps one row and sizeLimit caps the total over all rows, with 0
            // disabling either. Example: nQueues 4, sizeLimit 600 and newSize 200 give 800, which
            // throws.
            if ((this.queueSizeLimit != 0 && newSize > this.queueSizeLimit) || (this.sizeLimit != 0 && ((long)newSize) * ((long)this.nQueues) > this.sizeLimit)) {
                throw new QueueSizeLimitException();
            }
            T[][] newBuffer = new T[this.nQueues][];
            for (int ix = 0; ix < this.nQueues; ix++) {
                newBuffer[ix] = new T[newSize];
            }
            // Retained values start at tail; if they wrap past the end of the old row they are
            // copied in two parts, so the new rows hold them oldest first from index 0.
            if (this.tail + this.count <= this.queueSize) {
                Parallel.For(0, this.nQueues, this.po, i => {
                    Array.Copy(this.buffer[i], this.tail, newBuffer[i], 0, this.count);
                });
            }
            else {
                int nValuesEnd = this.queueSize - this.tail;
                int nValuesBegin = this.count - nValuesEnd; 
                Parallel.For(0, this.nQueues, this.po, i => {
                    Array.Copy(this.buffer[i], this.tail, newBuffer[i], 0, nValuesEnd);
                    Array.Copy(this.buffer[i], 0, newBuffer[i], nValuesEnd, nValuesBegin);
                });
            }
            // After this, tail is 0 and head is just past the retained values; data numbers are
            // unchanged, so BufferBasedPosition still finds every retained value.
            this.tail = 0;
            this.head = this.count;
            this.queueSize = newSize;
            this.buffer = newBuffer;
        }
        
        /// <summary>
        /// Copies nValues consecutive data numbers from startingDataNumber into new arrays, one per
        /// queue, or one per entry of queueIndexes in that order when any are given. The caller
        /// holds syncRoot and has checked that the range is retained and enqueued.
        /// </summary>
        private T[][] GetValuesCB(long startingDataNumber, int nValues, params int[] queueIndexes) {
            T[][] reqValues = new T[0][];
            int start = this.BufferBasedPosition(startingDataNumber);
            // Used only in the wrapped case; when the range fits before the row end nValuesBegin
            // is negative and ignored. Example: queueSize 8, start 6, 5 values: 2 from slots 6 and
            // 7, then 3 from slots 0 to 2.
            int nValuesEnd = this.queueSize - start;
            int nValuesBegin = nValues - nValuesEnd;
            if (queueIndexes.Length == 0) {
                reqValues = new T[this.nQueues][];
                for (int ix = 0; ix < this.nQueues; ix++) {
                    reqValues[ix] = new T[nValues];
                }
                if (start + nValues <= this.queueSize) {
                    Parallel.For(0, this.nQueues, this.po, i => {
                        Array.Copy(this.buffer[i], start, reqValues[i], 0, nValues);
                    });
                }
                else {
                    Parallel.For(0, this.nQueues, this.po, i => {
                        Array.Copy(this.buffer[i], start, reqValues[i], 0, nValuesEnd);
                        Array.Copy(this.buffer[i], 0, reqValues[i], nValuesEnd, nValuesBegin);
                    });
                }
            }
            else {
                reqValues = new T[queueIndexes.Length][];
                for (int ix = 0; ix < queueIndexes.Length; ix++) {
                    reqValues[ix] = new T[nValues];
                }
                if (start + nValues <= this.queueSize) {
                    Parallel.For(0, queueIndexes.Length, this.po, i => {
                        Array.Copy(this.buffer[queueIndexes[i]], start, reqValues[i], 0, nValues);
                    });
                }
                else {
                    Parallel.For(0, queueIndexes.Length, this.po, i => {
                        Array.Copy(this.buffer[queueIndexes[i]], start, reqValues[i], 0, nValuesEnd);
                        Array.Copy(this.buffer[queueIndexes[i]], 0, reqValues[i], nValuesEnd, nValuesBegin);
                    });
                }
            }
            return reqValues;
        }
        
        /// <summary>
        /// Same range as GetValuesCB interleaved into one array: entry i*k + ix holds the value of
        /// queue ix (or queueIndexes[ix]) for the i-th number, where k is the count of queues read.
        /// Example: a0, a1 and b0, b1 give [a0, b0, a1, b1].
        /// </summary>
        private T[] GetValuesMuxCB(long startingDataNumber, int nValues, params int[] queueIndexes) {
            T[] reqValues = new T[0];
            int start = this.BufferBasedPosition(startingDataNumber);
            if (queueIndexes.Length == 0) {
                reqValues = new T[this.nQueues*nValues];
                if (start + nValues <= this.queueSize) {
                    Parallel.For(0, nValues, this.po, i => {
                        for (int ix = 0; ix < this.nQueues; ix++) {
                            reqValues[i*this.nQueues + ix] = this.buffer[ix][start + i];
                        }
                    });
                }
                else {
                    int nValuesEnd = this.queueSize - start;
                    int nValuesBegin = nValues - nValuesEnd;
                    Parallel.For(0, nValuesEnd, this.po, i => {
                        for (int ix = 0; ix < this.nQueues; ix++) {
                            reqValues[i*this.nQueues + ix] = this.buffer[ix][start + i];
                        }
                    });
                    Parallel.For(0, nValuesBegin, this.po, i => {
                        for (int ix = 0; ix < this.nQueues; ix++) {
                            // The wrapped part continues the output after the first nValuesEnd
                            // data numbers while reading from slot 0.
                            reqValues[(nValuesEnd + i)*this.nQueues + ix] = this.buffer[ix][i];
                        }
                    });
                }
            }
            else {
                reqValues = new T[queueIndexes.Length*nValues];
                if (start + nValues <= this.queueSize) {
                    Parallel.For(0, nValues, this.po, i => {
                        for (int ix = 0; ix < queueIndexes.Length; ix++) {
                            reqValues[i*queueIndexes.Length + ix] = this.buffer[queueIndexes[ix]][start + i];
                        }
                    });
                }
                else {
                    int nValuesEnd = this.queueSize - start;
                    int nValuesBegin = nValues - nValuesEnd;
                    Parallel.For(0, nValuesEnd, this.po, i => {
                        for (int ix = 0; ix < queueIndexes.Length; ix++) {
                            reqValues[i*queueIndexes.Length + ix] = this.buffer[queueIndexes[ix]][start + i];
                        }
                    });
                    Parallel.For(0, nValuesBegin, this.po, i => {
                        for (int ix = 0; ix < queueIndexes.Length; ix++) {
                            reqValues[(nValuesEnd + i)*queueIndexes.Length + ix] = this.buffer[queueIndexes[ix]][i];
                        }
                    });
                }
            }
            return reqValues;
        }

        /// <summary>
        /// Maps a data number to its slot by counting back from the newest value at head - 1, with
        /// a single wrap, which covers numbers from lastEnqueuedDataNumber - queueSize + 1 to
        /// lastEnqueuedDataNumber + 1.
        /// </summary>
        private int BufferBasedPosition (long dataNumber) {
            // Example: queueSize 8, head 2, lastEnqueuedDataNumber 20: number 20 maps to slot 1,
            // and number 17 to 2 - 1 - 3 = -2, wrapped to 6.
            int posH = (int)(this.head - 1 - (this.lastEnqueuedDataNumber - dataNumber));
            if (posH < 0) {
                posH = this.queueSize + posH;
            }
            return posH;
        }
        
        /// <summary>
        /// Recomputes retention from the consumers: the oldest position any consumer still needs
        /// becomes the oldest retained value, so data stays until the slowest consumer has moved
        /// past it. Pulses waiting producers when enough space has opened.
        /// </summary>
        private void UpdateTailOnConsumerAction () {
            if (this.firstDataNumberToDequeue.Count == 0) {
                return;
            }
            // Starting one past the newest means count becomes 0 when every consumer is caught up.
            long firstDataNumber = this.lastEnqueuedDataNumber + 1;
            foreach (object key in this.firstDataNumberToDequeue.Keys) {
                if (this.firstDataNumberToDequeue[key] < firstDataNumber) {
                    firstDataNumber = this.firstDataNumberToDequeue[key];
                }
            }
            // Example: positions 70 and 85 with lastEnqueuedDataNumber 99 give count 99 - 70 + 1 =
            // 30 and tail = head - 30, wrapped.
            this.count = (int)(this.lastEnqueuedDataNumber - firstDataNumber + 1);
            this.tail = this.head - this.count;
            if (this.tail < 0) {
                this.tail = this.queueSize + this.tail;
            }
            if (this.IsBlockingOverrun && this.queueSize - this.count >= this.enqueueSignal) {
                Monitor.PulseAll(this.syncRoot);
            }
        }

        #endregion Core

        /// <summary>
        /// Reports true; the lock object is available through SyncRoot.
        /// </summary>
        public bool IsSynchronized {
            get {
                return true;
            }
        }
        
        /// <summary>
        /// Applies to later Parallel.For copies and is read and written without syncRoot.
        /// ParallelOptions rejects 0 and values below -1, and -1 removes the cap.
        /// </summary>
        public int MaxDegreeOfParallelism {
            get {
                return this.po.MaxDegreeOfParallelism;
            }
            set {
                this.po.MaxDegreeOfParallelism = value;
            }
        }

        /// <summary>
        /// Capacity over all queues, read without the lock; it grows with queueSize in Growable
        /// mode.
        /// </summary>
        public int Size {
            get {
                return this.queueSize * this.nQueues;
            }
        }

        /// <summary>
        /// Retained values over all queues, read under the lock.
        /// </summary>
        public int Count {
            get {
                lock (this.syncRoot) {
                    return this.count * this.nQueues;
                }
            }
        }

        /// <summary>
        /// Copies a snapshot in the interleaved order of QueueValuesMux; the lock is held only
        /// while the snapshot is built, and the copy into array happens outside it.
        /// </summary>
        public void CopyTo (Array array, int index) {
            T[] reqValues = this.QueueValuesMux;
            reqValues.CopyTo(array, index);
        }

        /// <summary>
        /// Returns the internal lock object itself, so a caller that locks it excludes every member
        /// that locks syncRoot, including producers and readers returning from Monitor.Wait.
        /// </summary>
        public object SyncRoot {
            get {
                return this.syncRoot;
            }
        }
        public IEnumerator GetEnumerator() {
            throw new NotImplementedException("Not Implemented.");
        }
	}
}
