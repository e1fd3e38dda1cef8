using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Queues {
    public class CBuffer<T> : ICollection {

        #region initialization of queue

        #region constructors

        public CBuffer() {
        }

        public CBuffer(int queueSize, Mode mode) {
            Mount(queueSize, mode);
        }

        public CBuffer(int queueSize, Mode mode, object[] consumers)
            : this(queueSize, mode) {
            if (consumers != null) {
                for (int i = 0; i < consumers.Length; i++) {
                    Register(consumers[i]);
                }
            }
        }

        #region private variables declaration
        // these two variables are always related to each other. count must increase once lastEnqueuedDataNumeber increases.
        // this ensures that lastEnqueuedDataNumber represents the latest data number

        /// <summary>
        /// represents the data number corresponding to the last value enqueued.
        /// </summary>
        private long lastEnqueuedDataNumber; // number of data elements having been enqueued since the beginning of this circular buffer usage.

        /// <summary>
        /// private form of SizeLimit; represents the count of maximum possible values that circular buffer can carried
        /// </summary>
        private int sizeLimit;

        /// <summary>
        /// class mode tells whether there is blocking while enqueueing or dequeueing
        /// </summary>
        private Mode mode;

        /// <summary>
        /// It shows the first element that had not been dequeued yet by each consumer
        /// firstDataNumberToDequeue is a dictionary where consumers are the keys to data number to dequeue. 
        /// Each data number to dequeue represent an indication of
        /// the earliest data number to dequeue registered from each consumer, used by dequeueing methods.
        /// It is important to note that the queue keep data while any element is registered with a value greater than the first data number in the queue.
        /// </summary>
        private Dictionary<object, long> firstDataNumberToDequeue;

        /// <summary>
        /// private form of EnqueueSignal; Once count is equal or greater than signal, the enqueueing continues.
        /// </summary>
        private int enqueueSignal;

        /// <summary>
        /// private form of DequeueSignal; Once size - count is equal or greater than DequeueSignal value, the enqueueing continue.
        /// </summary>
        private int dequeueSignal;

        /// <summary>
        /// It contains the elements that had been enqueued and have not be dequeued/removed.
        /// </summary>
        private T[] buffer;

        /// <summary>
        /// size of buffer
        /// </summary>
        private int size;

        /// <summary>
        /// count of values currently carried on buffer
        /// </summary>
        private int count;

        /// <summary>
        /// index pointing to free elements on the buffer
        /// </summary>
        private int head;

        /// <summary>
        /// index pointing the first dequeue element in the buffer
        /// </summary>
        private int tail;

        /// <summary>
        /// represents whether enqueueing has been finished of not.
        /// </summary>
        private bool enqueueingFinished;
        private bool abort;
        #endregion
        #endregion

        #region properties

        private readonly object syncRoot = new object(); // cSharp syncro object, which may provide thread-safe operations regarding specifically the enqueuing process not intefering in the reading process

        /// <summary>
        /// Let the specified value be pulsed in the monitor case any thread be locked while enqueueing. 
        /// The only condition is that the EnqueueSignal plus DequeueSignal must be smaller than the buffer size.
        /// </summary>
        public int EnqueueSignal {
            get {
                lock (syncRoot) {
                    return enqueueSignal;
                }
            }
            set {
                // to avoid deadlock, the sum of enqueueSignal and dequeueSignal must be smaller than the buffer size
                lock (syncRoot) {
                    // The limit is checked against size at the time of the call; a Growable buffer
                    // that grows later is not checked again. Sums equal to size are accepted.
                    if (value + dequeueSignal > size) {
                        throw new ArgumentOutOfRangeException("The sum of EnqueueSignal and DequeueSignal must be smaller than the size to avoid Deadlocks.");
                    }
                    enqueueSignal = value;
                }
            }
        }

        /// <summary>
        /// Let the specified value be pulsed in the monitor case any thread be locked while dequeueing. 
        /// The only condition is that the EnqueueSignal plus DequeueSignal must be smaller than the buffer size.
        /// </summary>
        public int DequeueSignal {
            get {
                lock (syncRoot) {
                    return dequeueSignal;
                }
            }
            set {
                // to avoid deadlock, the sum of enqueueSignal and dequeueSignal must be smaller than the buffer size
                lock (syncRoot) {
                    if (value + enqueueSignal > size) {
                        throw new ArgumentOutOfRangeException("The sum of EnqueueSignal and DequeueSignal must be smaller than the size to avoid Deadlocks.");
                    }
                    dequeueSignal = value;
                }
            }
        }

        /// <summary>
        /// Property providing the actual holded values of the circular buffer. 
        /// The values are ordered in time, considering the first element to be the oldest enqueued value. Notice that these values are not ordered in their physical memory spaces.
        /// </summary>
        public T[] Values {
            get {
                lock (syncRoot) {
                    // The oldest value still held is lastEnqueuedDataNumber - count + 1. Example:
                    // last 99 and count 10 return numbers 90 to 99, oldest first.
                    return GetValuesCB(lastEnqueuedDataNumber - count + 1, count);
                }
            }
        }

        /// <summary>
        /// Provides the total count of the values already enqueeud till the current moment, considering the begining of a circular buffer usage. 
        /// Notice that this counting is restarted by Mount and Reset.
        /// The number of samples in memory is provided by property Count.
        /// </summary>
        public long TotalCount {
            get {
                lock (syncRoot) {
                    // Data numbers start at 0, so the total is one more than the last number. An
                    // empty buffer after Reset reports 0.
                    return lastEnqueuedDataNumber + 1;
                }
            }
        }

        /// <summary>
        /// Let you specifiy a limit for the maximum circular buffer length. If you desire to explicit the lenght limit, such value cannot be lower than zero. 
        /// </summary>
        public int SizeLimit {
            get {
                lock (syncRoot) {
                    return sizeLimit;
                }
            }
            set {
                if (value < 0) {
                    throw new ArgumentException("The value of SizeLimit must be greater than zero or must equals zero.");
                }
                lock (syncRoot) {
                    sizeLimit = value;
                }
            }
        }

        /// <summary>
        /// Describes whether blocking underrun is enabled in the current mode.
        /// </summary>
        public bool IsBlockingUnderrun { get { return (mode == Mode.BlockingAll || mode == Mode.BlockingUnderrun || mode == Mode.Growable); } }
        /// <summary>
        /// Describes whether blocking overrun is enabled in the current mode.
        /// </summary>
        public bool IsBlockingOverrun { get { return (mode == Mode.BlockingAll || mode == Mode.BlockingOverrun); } }

        /// <summary>
        /// Indicates if Mount was called or the class has never been mounted.
        /// </summary>
        public bool IsMounted {
            get {
                return buffer != null;
            }
        }

        #endregion

        #region mounting methods

        /// <summary>
        /// Provides the circular buffer with the default settings, except for the circular buffer lenght, that need to be explicit in the first parameter.
        /// EnqueueSignal and DequeueSignal values are set to 1, however their values can be overwritten after the Mount.       
        /// </summary>
        /// <param name="queueSize">You have initial length for the circular buffer. However, if you desire, you can force growable mode and let the buffer grow.</param>
        /// <param name="mode"> Select mode</param>
        public void Mount(int queueSize, Mode mode) {
            lock (syncRoot) {
                if (queueSize < 1) {
                    throw new ArgumentException("size must be greater than zero.");
                }
                size = queueSize;
                this.mode = mode;
                firstDataNumberToDequeue = new Dictionary<object, long>();
                enqueueSignal = 1;
                dequeueSignal = 1;
                sizeLimit = 0;
                abort = false;
                // Reset runs last because it reads size and firstDataNumberToDequeue, both set
                // above. A remount therefore drops all registered consumers and all data.
                Reset();
            }
        }

        /// <summary>
        /// Allows to disallocates the circular buffer. This way Mount must be performed to reallocate space when needed later on.
        /// </summary>
        public void Unmount() {
            lock (syncRoot) {
                buffer = null;
                firstDataNumberToDequeue = null;
            }
        }

        /// <summary>
        /// When locked by blocking methods due to buffer overrun or underrun, you may want immediatly unlock a blocked method to execute a switch take or other method
        /// </summary>
        public void AbortBlockedProcesses() {
            lock (syncRoot) {
                if (IsBlockingOverrun || IsBlockingUnderrun) {
                    // abort is never cleared here, only by Mount, so every later blocking wait
                    // returns at once.
                    abort = true;
                    Monitor.PulseAll(syncRoot);
                }
            }
        }

        /// <summary>
        /// Reset the buffer pointers and data to domiciliar conditions, freeing only the data.
        /// </summary>
        public void Reset() {
            lock (syncRoot) {
                buffer = new T[size];
                count = 0;
                lastEnqueuedDataNumber = -1;
                // The keys are copied to an array first, because assigning through the indexer
                // while enumerating Keys would invalidate the enumerator.
                var registeredConsumers = firstDataNumberToDequeue.Keys.ToArray();
                for (int i = 0; i < registeredConsumers.Length; i++) {
                    // Each consumer restarts at data number 0, which is the first number the next
                    // enqueue produces, because lastEnqueuedDataNumber resets to -1.
                    firstDataNumberToDequeue[registeredConsumers[i]] = 0;
                }
                tail = 0;
                head = 0;
                enqueueingFinished = false;
            }
        }

        #endregion

        #region coonsumer methods

        /// <summary>
        /// We can only perform queue actions, such as dequeue or GetValues regarding a registered consumer. 
        /// Registering a consumer means starting an access control, which is provided by the dictionary firstDataNumberToDequeue
        /// </summary>
        public void Register(object consumer) {
            lock (syncRoot) {
                if (!firstDataNumberToDequeue.ContainsKey(consumer)) {
                    // A new consumer starts at the oldest value still held, so registering never
                    // moves the tail and never frees data that other consumers still need.
                    firstDataNumberToDequeue[consumer] = lastEnqueuedDataNumber + 1 - count;// This calculation ensures no data will be removed becauseo of this registration
                }
            }
        }

        /// <summary>
        /// The consumer will be removed from the consumers registered to access this object. 
        /// This is important to unlock parts of the queue as other consumers moves the tail and increase the queue FIFO space.
        /// </summary>
        public void Unregister(object consumer) {
            lock (syncRoot) {
                if (firstDataNumberToDequeue.ContainsKey(consumer)) {
                    firstDataNumberToDequeue.Remove(consumer);
                    // Removing the slowest consumer may move the tail forward and free space for
                    // blocked producers.
                    UpdateTailOnConsumerAction();
                }
            }
        }

        /// <summary>
        /// Informs if a consumer is registered.
        /// </summary>
        public bool IsRegistered(object consumer) {
            lock (syncRoot) {
                return firstDataNumberToDequeue.ContainsKey(consumer);
            }
        }

        #endregion

        /// <summary>
        /// Provides the first consumer data number, so the user can star requestes in an ordered way and minimize misrequestes risks.
        /// </summary>
        /// <param name="consumer">The principle consumer requesting information.</param>
        public long GetFirstDataNumber(object consumer) {
            lock (syncRoot) {
                if (!IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                else {
                    return firstDataNumberToDequeue[consumer];
                }
            }
        }

        #region waiting methods for specific conditions

        /// <summary>
        /// Prevents unscheduled OperationCanceledException to close the application due to AbortBlockedObjects.
        /// </summary>
        public void WaitForDataNumber(long lastRequestedDataNumber, params int[] msTimeout) {
            try {
                WaitForValues(lastRequestedDataNumber, msTimeout);
            }
            catch (OperationCanceledException) {
            }
            catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// Wait until the circular buffer is capable of handling the amount of values specified by nValues, what might be locked forever
        /// depending on the BlockingMode. When there is no more space in the circular buffer, an exception is thrown by default, however
        /// you should code in a way not to need the exception. You may desire to use overwriting mechanisms instead. 
        /// </summary>
        /// <param name="value">Specify here the value that will be stored in the buffer.</param>
        /// <param name="msTimeout">In milliseconds, specifify the maximum waiting time for overflow cases.</param>
        public void EnqueueValue(T value, params int[] msTimeout) {
            EnqueueValues(new T[] { value }, msTimeout);
        }

        /// <summary>
        /// Wait until the circular buffer is capable of handling the amount of values specified by nValues, what might be locked forever
        /// depending on the BlockingMode. When there is no more space in the circular buffer, an exception is thrown by default, however
        /// you should code in a way not to need the exception. You may desire to use overwriting mechanisms instead. 
        /// </summary>
        /// <param name="values">Specify here the values to be stored in the buffer. You may want to consider that crossEnqueueing is feasible with this method.</param>
        /// <param name="msTimeout">In milliseconds, specifify the maximum waiting time for overflow cases.</param>
        public void EnqueueValues(T[] values, params int[] msTimeout) {
            lock (syncRoot) {

                #region enough buffer capacity
                // In BasicOverwrittable mode every write goes through, even when it is larger than
                // the free space; a batch longer than size wraps onto itself, and only its last
                // size values remain.
                if (size - count >= values.Length || mode == Mode.BasicOverwrittable) { // this is a very expected case, that should be optimized
                    EnqueueValuesCB(values);
                }
                #endregion

                #region growing buffer
                else if (mode == Mode.Growable) {
                    IncreaseBufferCB(values.Length);
                    EnqueueValuesCB(values);
                }
                #endregion

                #region buffer overrun
                else {

                    #region no capacity to wait
                    if (!IsBlockingOverrun) {
                        throw new QueueOverrunException($"Circular Buffer capacity exceeded --(buffer size: {size}, data to contain: {count + values.Length})");
                    }
                    #endregion

                    #region capacity to wait
                    else {
                        // An empty msTimeout becomes -1, which Monitor.Wait treats as an infinite
                        // wait. Only the first timeout element is ever used.
                        if (msTimeout.Length == 0) {
                            msTimeout = new int[] { -1 };
                        }
                        // The loop re-checks the free space after every wake-up because PulseAll
                        // wakes every waiter, and other threads may have used the space first.
                        while (size - count < values.Length && !abort) {
                            try {
                                if (!Monitor.Wait(syncRoot, msTimeout[0])) {
                                    throw new QueueTimeoutException();
                                }
                            }
                            catch {
                                Monitor.PulseAll(syncRoot);
                                throw;
                            }
                        }
                        // After AbortBlockedProcesses the values are dropped without an exception.
                        // abort stays set until Mount, so later blocking calls in this instance
                        // return at once.
                        if (abort) {
                            return;  // nothing is added pack to the queue. continue a thread with a set of samples that handles the blocked sets
                        }

                        // enqueue nValues as needed space is now avaialble after pulsation
                        EnqueueValuesCB(values);
                    }
                    #endregion
                }
                #endregion
            }
        }
        /// <summary>
        /// Inform to consumers that no more samples will be enqueued, which is important to inform a potential underrun 
        /// exception is a dequeueing consumer stil wants to request nSamples just before the last sample be enqueued.
        /// After a reset such conditions are washed.
        /// </summary>
        public void EnqueueingFinished() {
            lock (syncRoot) {
                enqueueingFinished = true;
                if (IsBlockingUnderrun) {
                    Monitor.PulseAll(syncRoot);
                }
            }
        }

        #endregion

        #region dequeueing methods

        /// <summary>
        /// The queue is considered FIFO. When Dequeueing the first element index is considered, nValues is the demand to be retrieved.
        /// Dequeueing does remove from your queue. For enqueueing, call EnqueueValue or EnqueueValues.
        /// </summary>
        /// <param name="nValues"> nValues is the demand for data from the queue, such value must be equal or greater than the samples count</param>
        /// <param name="valuesOver">This flag should be listened and treaten whenever the queue relie on exactly nValues to properly finish. </param>
        public T[] DequeueFirstValues(int nValues, out bool valuesOver, params int[] msTimeout) {

            long firstQueuedDataNumber;

            lock (syncRoot) {
                // The start is read under the lock but used after releasing it, so another thread
                // may remove values first; GetValues then throws QueueRemovedDataRequestException.
                firstQueuedDataNumber = lastEnqueuedDataNumber - count + 1;
            }
            return DequeueValues(firstQueuedDataNumber, nValues, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Every data number corresponds to a single sample not yet dequeued. These sample counting is done internally and may be masked by the user.
        /// A circular buffer is constantly sampled internally with every enqueueing. DequeueValues let you specifyc what elements do you desire to dequeue.
        /// This way you answer any question about which samples had been already dequeued or are still in memory and can be consumed.
        /// Recalling that with DequeueValues one can specify where to start the consumption of samples, and once it is done, the data number for further requests is internally updated.
        /// The command above can be called multiple times for a single queue, e.g. one function might request 40 samples while another requests 1500.
        /// </summary>
        public T[] DequeueValues(long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {
            try {
                T[] values = GetValues(startingDataNumber, nValues, out valuesOver, msTimeout);
                // With registered consumers the removal below does nothing, since the
                // consumer-less RemoveValues acts only when no consumer is registered.
                RemoveValues(startingDataNumber + values.Length - 1); // adjusting buffer considering the dequeued elements

                return values;
            }
            catch (Exception e) {
                throw e;
            }
        }
        /// <summary>
        /// This command brings the first amount of nValues from the queue independently from which samples haven't been dequeued yet.
        /// For this and another methods to work the consumer must have been added to the queue being registered via sample.Register("yourid").
        /// </summary>
        public T[] DequeueFirstValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {

            long firstDataNumberToDequeue;

            lock (syncRoot) {
                if (!IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                firstDataNumberToDequeue = this.firstDataNumberToDequeue[consumer];
            }

            return DequeueValues(consumer, firstDataNumberToDequeue, nValues, out valuesOver, msTimeout);
        }

        /// <summary>
        ///  Dequeues latest data first, what is a responsibility of the user and might not be guaranted if 
        ///  additional consumers exists. For this and another methods to work the consumer must have been added to the queue being registered via sample.Register("yourid").
        /// </summary>
        public T[] DequeueLatestValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {

            lock (syncRoot) {
                if (!IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }
            valuesOver = false;

            try {
                WaitForLatestValues(nValues, msTimeout);
            }
            catch (OperationCanceledException) {
                return new T[0];
            }
            catch (Exception e) {
                throw e;
            }

            long startingDataNumber;

            lock (syncRoot) {
                // Starts nValues back from the newest value, but never before the oldest value held.
                startingDataNumber = Math.Max(lastEnqueuedDataNumber + 1 - nValues, lastEnqueuedDataNumber + 1 - count);
            }

            return DequeueValues(consumer, startingDataNumber, nValues, out valuesOver, msTimeout);
        }

        /// <summary>
        /// This is useful for lower sampling rates or whenever you expect that the consumer overhead is minimum. 
        /// More applications will exists as the consumer speed increases and becomes bigger managed in comparison to the producer.
        /// For this and another methods to work the consumer must have been added to the queue being registered via sample.Register("yourid").
        /// </summary>
        public T[] DequeueAllValues(object consumer, out bool valuesOver, params int[] msTimeout)
        {
            long firstDataNumberToDequeue;
            int nToRead;

            lock (syncRoot) {
                if (!IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                firstDataNumberToDequeue = this.firstDataNumberToDequeue[consumer];
                // Reads everything from the consumer's position to the newest value; a consumer
                // that is up to date gets 0 values.
                nToRead = (int)(lastEnqueuedDataNumber + 1 - firstDataNumberToDequeue);
            }

            return DequeueValues(consumer, firstDataNumberToDequeue, nToRead, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Once you move the sample head by your DequeueValues requests, the backstage tail automatically adjust. This backstage work sample to sample, 
        /// because that are dynamic regions to protect for buffer underrun, where DequeueValues is specifyc.Every consumer has its own DequeueValue, as the
        /// user must perform a register call to give access to the queue. The sample that external consumers rely on must function as a bus, and not a switch 
        /// to be picked by a single point of attention. Methods as the dequeueing from startingDataNumber until nValues or GetValues (seealso) were developped
        /// for this kind of support as some futher developping might need samples not to be ereased.
        /// </summary>
        /// <param name="consumer">A user define consumer, just used for identification purposes.</param>
        /// <param name="startingDataNumber">A data number is the identification an internal stack provides for every consumed sample since it's arrival at the queue.
        /// Software utilizing the queue can simply ignore such concept as the controll access is made natively throug dequeueing methods.
        /// </param>
        /// <param name="nValues">Represents the number of values the consumer may want to retrieve. if there are less elements in queue than nValues, waiting is enforced.
        /// Waiting for samples can be prevented with AbortBlockedProcess or timeout feature.
        /// </param>
        /// <param name="valuesOver">Indicates if the last sample will be dequeued.</param>
        /// <param name="msTimeout">Limits a period of time in case the last sample never arrive at command GetValues()</param>
        public T[] DequeueValues(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {

            lock (syncRoot) {
                if (!IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }
            try {

                T[] values = GetValues(startingDataNumber, nValues, out valuesOver, msTimeout);

                // The position moves only past the values actually returned, so a short read after
                // enqueueing finished, or an empty read after an abort, does not skip any data.
                RemoveValues(consumer, startingDataNumber + values.Length - 1); // adjusting buffer considering the dequeued elements
                return values;
            }
            catch (Exception e) {
                throw e;
            }
        }

        #endregion

        #region values reading methods

        /// <summary>
        /// This command brings the first amount of nValues from the queue independently from which samples haven't been dequeued yet.
        /// For this and another methods to work the consumer must have been added to the queue being registered via sample.Register("yourid").
        /// </summary>
        public T[] GetFirstValues(object consumer, int nValues, out bool valuesOver, params int[] msTimeout) {

            long givenConsumerFirstDataNumberToDequeue;

            lock (syncRoot) {
                if (!IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                givenConsumerFirstDataNumberToDequeue = firstDataNumberToDequeue[consumer];
            }

            return GetValues(consumer, givenConsumerFirstDataNumberToDequeue, nValues, out valuesOver, msTimeout);
        }

        public T[] GetValues(object consumer, long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {

            lock (syncRoot) {
                if (!IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
            }
            try {
                return GetValues(startingDataNumber, nValues, out valuesOver, msTimeout);
            }
            catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        ///  Brings values from the more recent ones until the number of nValues are collected.
        /// </summary>
        public T[] GetLatestValues(int nValues, out bool valuesOver, params int[] msTimeout) {

            valuesOver = false;

            try {
                WaitForLatestValues(nValues, msTimeout);
            }
            catch (OperationCanceledException) {
                return new T[0];
            }
            catch (Exception e) {
                throw e;
            }

            long startingDataNumber;
            lock (syncRoot) {
                startingDataNumber = Math.Max(lastEnqueuedDataNumber + 1 - nValues, lastEnqueuedDataNumber + 1 - count);
            }

            return GetValues(startingDataNumber, nValues, out valuesOver, msTimeout);
        }

        /// <summary>
        /// Every data number corresponds to one sample. One can understand that using the sample.TotalCount property, having the fact that sample have 
        /// being incremented one by one as the huge buffer is turned into a circular buffer(what means it has a limited amount of storage.
        /// Once you request values from the queue, you can use this method to request specific values without being subject to DequeueValues 
        /// specificities: the checking of data number sequential dequeueing or the removal of dequeued samples from the queue. 
        /// You can specific from which element to retrieve, retrieve all the values or jump elements.
        /// This command brings or waits nValues elements, and if there is not enough samples in the queue having being collected by the moment the method is called,
        /// depending on the BlockingUnderrun, an exception is thrown if data is lacking, othewise it waits until nValues are present in queue. The method exits
        /// or switch to exception in case of timeout, as specified in msTimeout or when the operation is canceled externally by calling AbortBlockedProcesses.
        /// </summary>
        /// <param name="valuesOver">Flag to indicate if there is enough bytes in the queue both with an underrun or not</param>
        public T[] GetValues(long startingDataNumber, int nValues, out bool valuesOver, params int[] msTimeout) {

            lock (syncRoot) {
                // Numbers below the oldest value still held have been removed or overwritten and
                // cannot be read.
                if (startingDataNumber < lastEnqueuedDataNumber + 1 - count) {
                    throw new QueueRemovedDataRequestException();
                }
                else {
                    try {
                        valuesOver = false;

                        #region requested data already into circular buffer, or number of data may be smaller than nValues because over flag is up

                        // This is the fast path: every requested number is already stored, so no
                        // wait is needed.
                        if (startingDataNumber + nValues - 1 <= lastEnqueuedDataNumber) {   // we consider the data Number in memory to track if all data is collected
                            return GetValuesCB(startingDataNumber, nValues);
                        }
                        else {
                            // Once enqueueing is finished a short read is returned with valuesOver
                            // set, rather than waiting for data that will never come.
                            if (enqueueingFinished) {
                                valuesOver = true;
                                return GetValuesCB(startingDataNumber, (int)(lastEnqueuedDataNumber - startingDataNumber + 1));
                            }
                            else {

                                #region exception on bufferUnderrun

                                // Without blocking underrun, asking for data that has not arrived
                                // yet is an error instead of a wait.
                                if (!IsBlockingUnderrun) {
                                    throw new QueueUnderrunException($"Requested data is not available yet -- (farther requested data number: { startingDataNumber + nValues - 1 }, last enqueued data number: {lastEnqueuedDataNumber})");
                                }
                                #endregion

                                #region wait until all data is there
                                else {
                                    try {
                                        WaitForValues(startingDataNumber + nValues - 1, msTimeout);
                                    }
                                    catch (OperationCanceledException) {
                                        // An abort is reported to the caller as an empty array,
                                        // not as an exception.
                                        return new T[0];
                                    }
                                    catch (Exception e) {
                                        throw e;
                                    }

                                    #region bufferExceeded after data is ready

                                    if (enqueueingFinished) {
                                        valuesOver = true;
                                        return GetValuesCB(startingDataNumber, (int)(lastEnqueuedDataNumber - startingDataNumber + 1));
                                    }

                                    #endregion
                                    #region data ready
                                    else {
                                        // A wait loop may also end because of abort without all
                                        // the data having arrived; the empty result stops
                                        // GetValuesCB from reading past the last enqueued number.
                                        if (abort) {
                                            return new T[0]; // nothing is added pack to the queue. continue a thread with a set of samples that handles the blocked sets
                                        }
                                        return GetValuesCB(startingDataNumber, nValues);
                                    }
                                    #endregion

                                }
                                #endregion
                            }
                        }
                        #endregion
                    }
                    catch (Exception e) {
                        throw e;
                    }
                }
            }
        }

        #endregion

        #region enqueueing methods

        /// <summary>
        /// The queue is considered FIFO. When Dequeueing the first element index is used as reference, nValues is the amount to be removed.
        /// Dequeueing does remove from your queue. For enqueueing call EnqueueValue or EnqueueValues instead.
        /// </summary>
        public void RemoveAllValues(object consumer) {

            lock (syncRoot) {
                RemoveValues(consumer, lastEnqueuedDataNumber);  // adjusting buffer considering the dequeued elements
            }
        }

        /// <summary>
        /// The queue is considered FIFO. When Dequeueing the first element index is used as reference, nValues is the demand to be removed.
        /// Dequeueing does remove from your queue. For enqueueing call EnqueueValue or EnqueueValues instead.
        /// </summary>
        public void RemoveFirstValues(object consumer, int nValues) {
            long firstDataNumberToDequeue;
            lock (syncRoot) {
                // An unregistered consumer throws KeyNotFoundException here, not the
                // ArgumentException that the other consumer methods throw.
                firstDataNumberToDequeue = this.firstDataNumberToDequeue[consumer];
            }
            // The target is clamped to the last enqueued number in RemoveValues, so asking for
            // more than is stored just marks everything as read.
            RemoveValues(consumer, firstDataNumberToDequeue + nValues - 1);  // adjusting buffer considering the dequeued elements
        }

        /// <summary>
        /// The queue is considered FIFO. When Dequeueing the first element index is used as reference, nValues is the demand to be removed.
        /// Removing does not remove from your queue. For enqueueing, call EnqueueValue or EnqueueValues.
        /// </summary>
        public void RemoveAllValues() {

            lock (syncRoot) {
                RemoveValues(lastEnqueuedDataNumber); // adjusting buffer considering the dequeued elements
            }
        }

        /// <summary>
        /// The queue is considered FIFO. When Dequeueing the first element index is used as reference, nValues is the demand to be removed.
        /// Removing does not remove from your queue. For enqueueing calls EnqueueValue or EnqueueValues instead.
        /// </summary>
        public void RemoveFirstValues(int nValues) {

            lock (syncRoot) {

                // The tail moves only when no consumer is registered; otherwise this call does
                // nothing. nValues is not checked against count, so a value larger than count
                // makes count negative.
                if (firstDataNumberToDequeue.Count == 0) {
                    // movimenta-se o tail em nSamples
                    tail = tail + nValues;
                    if (tail >= size) { // dois limites dependendo do tail estar no virar
                        tail -= size;
                    }

                    count -= nValues; // decrementado os receptores disponíveis na memória
                    if (IsBlockingOverrun && size - count >= enqueueSignal) {
                        Monitor.PulseAll(syncRoot);
                    }
                }
            }
        }


        /// <summary>
        /// Privately adjust indexes within the circular buffer to consider given lastDataNumberToRemove.
        /// Such repositioning is compatible with FIFO (first-in, first-out) concepts, removing the first elements in queue.
        /// Higher values of lastDataNumberToRemove typically relates to data that are already dequeued. 
        /// </summary>
        public void RemoveValues(object consumer, long lastDataNumberToRemove) {

            lock (syncRoot) {

                if (!IsRegistered(consumer)) {
                    throw new ArgumentException("The requesting consumer is not registered for accessing the queue.");
                }
                // Positions beyond the newest value are clamped so that a consumer never points
                // past data that has not been written yet.
                if (lastDataNumberToRemove > lastEnqueuedDataNumber) {
                    lastDataNumberToRemove = lastEnqueuedDataNumber;
                }

                firstDataNumberToDequeue[consumer] = lastDataNumberToRemove + 1; // decided or not to remove those values from the queue
                UpdateTailOnConsumerAction(); // pointers and final FIFO caring
            }
        }
        /// <summary>
        /// Privately adjust indexes within the circular buffer to consider given lastDataNumberToRemove.
        /// Such repositioning is compatible with FIFO (first-in, first-out) concepts, removing the first elements in queue.
        /// Higher values of lastDataNumberToRemove typically relates to data that are already dequeued. 
        /// </summary>
        public void RemoveValues(long lastDataNumberToRemove) {

            lock (syncRoot) {

                if (firstDataNumberToDequeue.Count == 0) {

                    if (lastDataNumberToRemove > lastEnqueuedDataNumber) {
                        lastDataNumberToRemove = lastEnqueuedDataNumber;
                    }
                    // With no consumers registered, everything after lastDataNumberToRemove is
                    // kept. Example: head 5, last 30, removing up to 27 leaves count 3 and tail 2.
                    tail = head - (int)(lastEnqueuedDataNumber - lastDataNumberToRemove);  // (manually) caring the pointers when not using dequeueing methods
                    if (tail < 0) {
                        tail = size + tail;
                    }
                    count = (int)(lastEnqueuedDataNumber - lastDataNumberToRemove);
                    if (IsBlockingOverrun && size - count >= enqueueSignal) {
                        Monitor.PulseAll(syncRoot);
                    }
                }
            }
        }
        #endregion

        #region private methods

        private void WaitForLatestValues(int nValues, params int[] msTimeout) {

            lock (syncRoot) {

                if (nValues <= count) {
                    return;
                }
                if (msTimeout.Length == 0) {
                    msTimeout = new int[] { -1 };
                }
                // The wait also ends when enqueueing has finished or abort is set, so callers must
                // check which condition let them through.
                while (nValues > count && !enqueueingFinished && !abort) {
                    try {

                        if (!Monitor.Wait(syncRoot, msTimeout[0])) { // if it is waiting and timeout already exists, Exception is thrown
                            throw new QueueTimeoutException();
                        }
                    }
                    finally {
                        Monitor.PulseAll(syncRoot);
                    }
                }
            }
        }
        private void WaitForValues(long lastRequestedDataNumber, params int[] msTimeout) {

            lock (syncRoot) {

                if (lastRequestedDataNumber <= lastEnqueuedDataNumber) {
                    return;
                }

                if (msTimeout.Length == 0) {
                    msTimeout = new int[] { -1 };
                }
                // Same wait as WaitForLatestValues but keyed on a data number instead of on count,
                // so a consumer at an older position waits for its own range to arrive.
                while (lastRequestedDataNumber > lastEnqueuedDataNumber && !enqueueingFinished && !abort) {
                    try {

                        if (!Monitor.Wait(syncRoot, msTimeout[0])) { // if it is waiting and timeout already exists, throw exception
                            throw new QueueTimeoutException();
                        }
                    }
                    finally {
                        Monitor.PulseAll(syncRoot);
                    }
                }
            }
        }

        /// <summary>
        /// CB stands for "circular buffer" to care memory positions. Those values are stored continously in memory, which borrows a high ammount
        /// of memory and must be adequated/cared. The head and tail pointers refers to these locations and moves in a control FIFO queue. 
        /// For the dequeueing class, all dequeueing methods are making care of arbitrating operations between dequeue processes regarding threads
        /// and tasks.
        /// enqueueing can be made partially, crossing the buffer borders.
        /// Notice that in the event of Crossed Boundary Enqueueing Condition the enqueueing will be performed
        /// crossing the buffer borders. Overruning is avoided through flow control 
        /// mechanisms by the Dequeueing/Enqueueing methods.
        /// </summary>
        private void EnqueueValuesCB(T[] values) {

            #region counting elements before enqueueing

            int valuesSize = values.Length;

            #endregion
            #region enqueueing

            if (head + valuesSize <= size) { // regular case, enqueueing finally without crossing buffer borders
                Array.Copy(values, 0, buffer, head, valuesSize);
                head += valuesSize;

                #region changing thread
                // When a write ends exactly at the array end, head wraps to 0 so that
                // BufferBasedPosition still finds the last value at size - 1.
                if (head == size) {
                    head = 0;
                }
                #endregion

            }
            else {                          // special case, circular buffer is applied, enqueueing may be divided if free space is insufficient

                // The write is split at the end of the array. Example: size 8, head 6, 5 values
                // gives 2 copied to slots 6 and 7 and 3 to slots 0 to 2, leaving head at 3.
                int firstCopySize = size - head;
                int secondCopySize = valuesSize - firstCopySize;
                int sourceIndex = 0;
                if (secondCopySize > size) { // only the last size values can remain in the buffer
                    sourceIndex = valuesSize - size;
                    head = (head + sourceIndex % size) % size;
                    firstCopySize = size - head;
                    secondCopySize = size - firstCopySize;
                }

                Array.Copy(values, sourceIndex, buffer, head, firstCopySize);                 // completing this copy cycle
                Array.Copy(values, sourceIndex + firstCopySize, buffer, 0, secondCopySize);       // copying compementary data            
                head = secondCopySize;                                              // positioning head
            }
            #endregion

            #region adjusting counting control

            // lastEnqueuedDataNumber and count always move together; a mismatch would shift every
            // data-number to slot mapping made by BufferBasedPosition.
            lastEnqueuedDataNumber += valuesSize; // more quick and objective than count
            count += valuesSize;                  // in this action, head move forward to enqueue

            #endregion

            #region boundary conditions

            // In BasicOverwrittable mode more values can be written than there are free slots;
            // capping count at size makes the oldest values drop out, and the tail then follows
            // from lastEnqueuedDataNumber - count + 1 and head.
            if (count > size) {
                count = size;
            }

            #endregion

            #region locked condition

            // Consumers waiting for data are woken once count reaches dequeueSignal. Growable mode
            // counts as blocking underrun, so its readers wait here too.
            if (IsBlockingUnderrun && count >= dequeueSignal) {  // underrun is no problem here, but blocking happens signals are given to unlock a blocked process waiting for enqueueing
                Monitor.PulseAll(syncRoot);
            }
            #endregion
        }

        private void IncreaseBufferCB(int targetSize) {
            int newSize = size;
            // Doubling repeats until the free space fits the request. Example: size 4, count 3, 6
            // values gives 8, then 16, because 8 - 3 is below 6 and 16 - 3 is not.
            while (newSize - count < targetSize) {
                newSize *= 2;
            }
            // A sizeLimit of 0 means no limit. When the limit applies, the exception is thrown
            // before any state changes, so the buffer is left as it was.
            if (sizeLimit != 0 && newSize > sizeLimit) {
                throw new QueueSizeLimitException();
            }
            T[] newBuffer = new T[newSize];

            // The live values are copied oldest-first to index 0 of the new array, which is why
            // tail resets to 0 and head to count afterwards.
            if (tail + count <= size) {
                Array.Copy(buffer, tail, newBuffer, 0, count);
            }
            else {
                int firstCopySize = size - tail;
                int secondCopySize = count - firstCopySize;
                Array.Copy(buffer, tail, newBuffer, 0, firstCopySize);
                Array.Copy(buffer, 0, newBuffer, firstCopySize, secondCopySize);
            }

            tail = 0;
            head = count;

            // after growth the backstage control
            size = newSize;
            buffer = newBuffer;
        }

        /// <summary>
        /// CB stands for "circular buffer" to show that values are taken differently from enqueueing, considering borders.
        /// This is the internal command for obtaining values from the buffer in it's borders. Internal routines takes care of all the request be suplied, considering
        /// the returned arry of values might have a different length. This is taken care by the caller methods.
        /// startingDataNumber refers to the data Number that is being demanded. Decreasing data number is moving toward the tail position, and increasing numbers
        /// moves toward the head postition in the circular buffer. It is the responsability of higher level methods to check the appropriateness of the demand where
        /// each consumer is registered.
        /// </summary>
        private T[] GetValuesCB(long startingDataNumber, int nValues) {
            int bufferIndex = BufferBasedPosition(startingDataNumber);
            T[] values = new T[nValues];
            // Reads that run past the array end are split in two, just as writes are in
            // EnqueueValuesCB.
            if (bufferIndex + nValues <= size) {  // normal read, considering FIFO position and buffer constraints
                Array.Copy(buffer, bufferIndex, values, 0, nValues);
            }
            else { // copies involving circular buffers will be splited

                int firstCopySize = size - bufferIndex;
                int secondCopySize = nValues - firstCopySize;

                Array.Copy(buffer, bufferIndex, values, 0, firstCopySize);  // first part, up to the end of the buffer
                Array.Copy(buffer, 0, values, firstCopySize, secondCopySize); // second part, from the beginning of the buffer
            }

            return values;
        }
        private int BufferBasedPosition(long dataNumber) {
            // Maps a data number to its array slot by counting back from head, where head - 1
            // holds lastEnqueuedDataNumber. Example: size 8, head 3, last number 20, requesting 18
            // gives 3 - 1 - 2 = 0; requesting 15 gives -3, wrapped to 5.
            int bufferIndex = (int)(head - 1 - (lastEnqueuedDataNumber - dataNumber));
            if (bufferIndex < 0) {
                bufferIndex = size + bufferIndex;
            }
            return bufferIndex;
        }

        private void UpdateTailOnConsumerAction() {
            // With no consumers registered, tail and count are only moved by the consumer-less
            // RemoveValues and RemoveFirstValues overloads.
            if (firstDataNumberToDequeue.Count == 0) {
                return;
            }
            // Starting at last + 1 means a consumer that has read everything yields count 0.
            long firstDataNumberInQueue = lastEnqueuedDataNumber + 1; // considering nothing was dequeued yet
            foreach (object objectKey in firstDataNumberToDequeue.Keys) {
                if (firstDataNumberToDequeue[objectKey] < firstDataNumberInQueue) {
                    firstDataNumberInQueue = firstDataNumberToDequeue[objectKey];
                }
            }
            // count becomes the span from the oldest number any registered consumer still needs up
            // to the last enqueued one, so the slowest consumer decides what stays in memory.
            // Example: last 49, consumers at 40 and 45 give count 10.
            count = (int)(lastEnqueuedDataNumber - firstDataNumberInQueue + 1);
            // The tail is derived from head and count rather than advanced, so it always stays
            // consistent with the slowest consumer's position.
            tail = head - count;

            // if alreay removed elements or already dequeued results in pointer reset, begining of the buffer may be resumed
            if (tail < 0) {
                tail = size + tail;
            }

            // Producers blocked on a full buffer are woken only once at least enqueueSignal slots
            // are free, which limits wake-ups to useful amounts of space.
            if (IsBlockingOverrun && size - count >= enqueueSignal) {
                Monitor.PulseAll(syncRoot);
            }
        }

        #endregion

        #region required abstract members

        public bool IsSynchronized {
            get { return true; }
        }
        /// <summary>
        /// Size is read without the lock, so a concurrent grow in Growable mode may not be visible
        /// to the caller right away.
        /// </summary>
        public int Size {
            get {
                return size;
            }
        }
        public int Count {
            get {
                lock (syncRoot) {
                    return count;
                }
            }
        }
        public void CopyTo(Array array, int index) {
            // A snapshot is taken under the lock, and the copy then runs outside it.
            Values.CopyTo(array, index);
        }
        public object SyncRoot {
            get { return syncRoot; }
        }
        public IEnumerator GetEnumerator() {
            return Values.GetEnumerator();
        }
        #endregion

        #endregion

    }
}
