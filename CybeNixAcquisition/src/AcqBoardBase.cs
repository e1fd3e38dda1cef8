/*
 * Wraps a hardware acquisition board in a fixed sequence of steps: the public methods check state
 * (board open, serial port initialized) and then call the abstract *Core methods that each board
 * type implements. During acquisition, subclass code pushes raw bytes into a shared byte buffer
 * through FillBuffer. A background task started by Start pulls one chunk at a time in
 * ConsumeBuffer and raises DataAcquired with a running chunk number. The expected order is Open,
 * InitAcq (the protocol fixes the chunk size), Start, Stop, Close, and the serial calls need
 * SerialInit after Open. Stop cancels and awaits the consumer, empties the buffer, then stops the
 * hardware.
 */
using CybeNix.Diagnostic;
using Queues;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace CybeNix.Acquisition
{
    ///<summary>
    /// Base class for hardware dependent acquisition board.
    ///</summary>
    public abstract class AcqBoardBase : IAcqBoard
    {
        /// <summary>
        /// Buffer capacity in chunks; Start sizes the byte buffer to DataChunkLength times this
        /// value.
        /// </summary>
        protected const int BUFFER_N_CHUNKS = 50;
        /// <summary>
        /// Fill fraction that FillBuffer compares against after each enqueue; with a 50-chunk
        /// buffer, more than 35 pending chunks raises AcqBufferCritical.
        /// </summary>
        protected const double ACQ_BUFFER_CRITICAL_LEVEL = 0.7;

        protected const int MAX_UART_BUFFER = 1024;

        /// <summary>
        /// Monitor target entered by TakeLock and exited by ReleaseLock; callers use the pair to
        /// serialize their own access to the board.
        /// </summary>
        protected readonly object syncRoot = new object();

        #region Fields
        /// <summary>
        /// Its frames per buffer and channels per frame determine DataChunkLength; Close resets it
        /// to Empty, so after reopening, InitAcq with the same protocol runs InitAcqCore again.
        /// </summary>
        protected BcDataProtocol bcDataProtocol;

        protected int id;
        protected string serialNumber;
        private BcSerialPort bcSerialPort;
        /// <summary>
        /// Set only after SerialInitCore returns, cleared by Close, and checked by every Serial*
        /// method except SerialWaitForMsgReady.
        /// </summary>
        protected bool isSerialInitialized;

        /// <summary>
        /// Number given to each DataAcquired event; Start resets it and the consumer task
        /// increments it.
        /// </summary>
        protected long dataChunkCounter;

        /// <summary>
        /// Start recreates the buffer, the task and the token source; Stop nulls the task and the
        /// source but keeps the buffer, emptied.
        /// </summary>
        protected CBufferSlim<byte> buffer;
        protected Task bufferConsumerTask;
        protected CancellationTokenSource bufferCancelSource;
        #endregion

        #region Constructors
        /// <summary>
        /// Starting from Empty means the first InitAcq with any different protocol reaches
        /// InitAcqCore.
        /// </summary>
        public AcqBoardBase(int id)
        {
            this.id = id;
            this.bcDataProtocol = BcDataProtocol.Empty;
            this.isSerialInitialized = false;
            this.IsMsgLoggingEnabled = true;
        }
        #endregion

        #region Public Methods
        public virtual void Open()
        {
            if (this.IsOpen)
            {
                return;
            }

            this.OpenCore(this.id);

        }
        /// <summary>
        /// Any exception from OpenCore is swallowed and reported as false.
        /// </summary>
        public virtual bool TryOpen()
        {
            if (this.IsOpen)

            {
                return true;
            }
            try
            {
                this.OpenCore(this.id);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The new protocol is stored before InitAcqCore runs and the previous one is restored if
        /// that call throws, so a failed init keeps the earlier setting; passing the protocol
        /// already set does nothing.
        /// </summary>
        public virtual void InitAcq(BcDataProtocol bcDataProtocol)
        {
            if (!this.IsOpen)
            {
                throw new InvalidOperationException("The acquisition board is not open.");
            }
            else if (this.bcDataProtocol != bcDataProtocol)
            {
                var bcDataProtocolOld = this.bcDataProtocol;
                this.bcDataProtocol = bcDataProtocol;
                try
                {
                    this.InitAcqCore(bcDataProtocol);
                }
                catch
                {
                    this.bcDataProtocol = bcDataProtocolOld;
                    throw;
                }
            }
        }
        public virtual void Start()
        {
            if (!this.IsOpen)
            {
                throw new InvalidOperationException("The acquisition board is not open.");
            }

            // Configure data buffer
            bufferCancelSource = new CancellationTokenSource();
            // The task is created unstarted and tied to the token, so it only runs once it is
            // started below.
            bufferConsumerTask = new Task(RunBufferConsumer, bufferCancelSource.Token);
            // Capacity is in bytes; for example 1600-byte chunks give an 80000-byte buffer.
            buffer = new CBufferSlim<byte>((DataChunkLength * BUFFER_N_CHUNKS), Mode.BlockingAll, new object[] { this },
                bufferCancelSource.Token);
            buffer.SetDequeueSignal(this, DataChunkLength);
            buffer.EnqueueSignal = DataChunkLength;

            // Start the board data consumer, first because it can empty the "buffer" internal board buffer
            bufferConsumerTask.Start();

            // Reset before StartCore so the first chunk of each run is numbered 0.
            dataChunkCounter = 0;

            // The hardware starts last, once the consumer and buffer are ready to receive data.
            this.StartCore();
        }
        public virtual void Stop()
        {
            if (!this.IsOpen)
            {
                return;
            }

            // Stop the board data consumer, and wait for its termination
            AggregateException consumerError = null;
            // A null source means no run is active (Stop already ran), so there is nothing to
            // cancel or await.
            if (bufferCancelSource != null)
            {
                // Tell the consumer to cancel the pending request
                bufferCancelSource.Cancel();

                // But, wait for the async task to come to an end.
                try
                {
                    // ConsumeBuffer's loop exits only by throwing, so this Wait ends in an
                    // AggregateException holding a cancellation or a handler error.
                    bufferConsumerTask.Wait();
                }
                catch (AggregateException ex)
                {
                    // Cancellation shows up as OperationCanceledException and is swallowed; any
                    // other exception, such as one thrown by a DataAcquired handler, is rethrown
                    // once the board is stopped.
                    try
                    {
                        // Handle rethrows a new AggregateException holding only the exceptions the
                        // predicate rejects.
                        ex.Flatten().Handle(e => e is OperationCanceledException);
                    }
                    catch (AggregateException unhandled)
                    {
                        consumerError = unhandled;
                    }
                }
                bufferConsumerTask = null;
                bufferCancelSource = null;
            }
            // Empty the buffer to be able to launch this->Start() again
            buffer?.RemoveAllValues(this);

            // StopCore runs even when the consumer faulted; the error is rethrown only after the
            // hardware is stopped.
            this.StopCore();

            if (consumerError != null)
            {
                throw consumerError;
            }
        }
        public virtual void Close()
        {
            if (!this.IsOpen)
            {
                return;
            }

            // State is reset before CloseCore, so it is cleared even if CloseCore throws.
            this.bcDataProtocol = BcDataProtocol.Empty;
            this.isSerialInitialized = false;

            this.CloseCore();
        }
        public abstract bool IsAvailable(int index);

        /// <summary>
        /// The port and flag are stored only after SerialInitCore returns, so a throw leaves the
        /// previous serial state unchanged.
        /// </summary>
        public virtual void SerialInit(BcSerialPort bcSerialPort)
        {
            if (!this.IsOpen)
            {
                throw new InvalidOperationException("The acquisition board is not open.");
            }

            this.SerialInitCore(bcSerialPort);

            this.bcSerialPort = bcSerialPort;
            this.isSerialInitialized = true;
        }
        public virtual void SerialWrite(params byte[] data)
        {
            if (!this.isSerialInitialized)
            {
                throw new InvalidOperationException("Serial port is not initialized.");
            }
            this.SerialWriteCore(data);
        }
        public virtual void SerialRead(out byte[] data, int maxLength)
        {
            if (!this.isSerialInitialized)
            {
                throw new InvalidOperationException("Serial port is not initialized.");
            }
            this.SerialReadCore(out data, maxLength);
        }
        public virtual void SerialRead(out byte[] data)
        {
            if (!this.isSerialInitialized)
            {
                throw new InvalidOperationException("Serial port is not initialized.");
            }
            this.SerialReadCore(out data);
        }
        public virtual void SerialFlush()
        {
            if (!this.isSerialInitialized)
            {
                throw new InvalidOperationException("Serial port is not initialized.");
            }
            this.SerialFlushCore();
        }
        /// <summary>
        /// Sleeps for an estimated transfer time of nBytes, at 10 bits per byte plus 40 bits of
        /// margin, converted to milliseconds at the port's baud rate and rounded up; for example 20
        /// bytes at 9600 baud gives 240 bits, so 25 ms.
        /// </summary>
        public virtual void SerialWaitForMsgReady(int nBytes)
        {
            var encodage = (nBytes * 10);
            var encodageEstimated = encodage + 40;
            var transmitionTime = encodageEstimated * 1000.0 / AcquisitionExtensions.ToBaudRate(this.bcSerialPort.BaudRate);
            var waitingTime = (int)Math.Ceiling(transmitionTime);
            Thread.Sleep(waitingTime);
        }

        /// <summary>
        /// Blocks until the lock is held and then returns true; the same thread must call
        /// ReleaseLock, because Monitor.Exit throws for a thread that does not own the lock.
        /// </summary>
        public virtual bool TakeLock()
        {
            bool hasLock = false;
            Monitor.Enter(this.syncRoot, ref hasLock);
            return hasLock;
        }
        public virtual void ReleaseLock()
        {
            Monitor.Exit(this.syncRoot);
        }
        #endregion

        #region Public Properies
        public virtual int Id => this.id;
        public virtual string SN => this.serialNumber;
        public abstract AcqBoardModel AcqBoardModel { get; }
        public virtual int ChSampleLength => 2;
        /// <summary>
        /// Bytes per chunk, at 2 bytes per sample: 32 frames of 4 channels give 256 bytes.
        /// </summary>
        public virtual int DataChunkLength => this.bcDataProtocol.NFramesPerBuffer * this.bcDataProtocol.NChsPerFrame * 2;
        public virtual BcSerialPort BcSerialPort => this.bcSerialPort;
        public virtual bool IsSerialInitialized => this.isSerialInitialized;
        public abstract bool IsOpen { get; }
        public virtual bool IsMsgLoggingEnabled { get; set; }
        /// <summary>
        /// Fraction from 0 to 1 of the buffer's size that is filled; 0 before the first Start.
        /// </summary>
        public virtual double BufferLevel
        {
            get
            {
                if (buffer == null)
                {
                    return 0;
                }
                return (double)buffer.Count / (double)buffer.Size;
            }
        }
        #endregion

        #region Public Events
        public event EventHandler<DataAcquiredEventArgs> DataAcquired;
        public event EventHandler<System.EventArgs> AcqBufferCritical;
        public event EventHandler<System.EventArgs> DataAcquisitionLoss;
        public event EventHandler<System.EventArgs> DataAcquisitionError;
        public event EventHandler<System.ComponentModel.ProgressChangedEventArgs> UpdatingSettings;
        #endregion

        #region Protected Methods
        protected abstract void OpenCore(int index);
        protected abstract void StartCore();
        protected abstract void StopCore();
        protected abstract void CloseCore();

        protected abstract void InitAcqCore(BcDataProtocol bcDataProtocol);

        protected abstract void SerialInitCore(BcSerialPort bcSerialPort);
        protected abstract void SerialWriteCore(params byte[] data);
        protected abstract void SerialReadCore(out byte[] data, int maxLength);
        protected abstract void SerialReadCore(out byte[] data);
        protected abstract void SerialFlushCore();
        protected abstract string GetErrorCode(int status);

        /// <summary>
        /// Names the calling thread only if it has none. AcqBufferCritical is raised on this thread
        /// after every enqueue that leaves the level above 0.7, so it repeats for as long as the
        /// level stays high.
        /// </summary>
        protected virtual void FillBuffer(byte[] data)
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "Acquisition Board Callback";
            }

            this.buffer.EnqueueValues(data);

            if ((double)buffer.Count / (double)buffer.Size > ACQ_BUFFER_CRITICAL_LEVEL)
            {
                this.OnAcqBufferCritical(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Runs on the consumer task and asks for one chunk per dequeue. DataAcquired handlers run
        /// on this thread, and an exception from one ends the loop and faults the task, which Stop
        /// then rethrows.
        /// </summary>
        protected virtual void ConsumeBuffer(CancellationToken cancel)
        {
            var isInterruption = false;
            while (true)
            {
                cancel.ThrowIfCancellationRequested();
                var values = this.buffer.DequeueFirstValues(this, this.DataChunkLength, out isInterruption);
                // A dequeue cut short by the cancellation returns no chunk to hand on.
                cancel.ThrowIfCancellationRequested();
                // Post-increment: the chunk gets the current number, so the first chunk of a run
                // gets 0.
                this.OnDataAcquired(new DataAcquiredEventArgs(values, this.dataChunkCounter++));
            }
        }

        // Aux
        protected virtual void OnDataAcquired(DataAcquiredEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same value
            // if a handler unsubscribes on another thread in between; the other On* raisers follow
            // the same pattern.
            var handler = this.DataAcquired;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnAcqBufferCritical(EventArgs e)
        {
            var handler = this.AcqBufferCritical;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnDataAcquisitionLoss(EventArgs e)
        {
            var handler = this.DataAcquisitionLoss;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnDataAcquisitionError(EventArgs e)
        {
            var handler = this.DataAcquisitionError;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnUpdatingSettings(ProgressChangedEventArgs e)
        {
            var handler = this.UpdatingSettings;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        // Logging
        protected virtual void LogInformationOrThrowOnError(bool successful, string action, string source, bool isDebugInfo = false)
        {
            // On failure, logs a Warning and throws AcqBoardException with the same message; on
            // success, logs at Information, or at Debug when isDebugInfo is set.
            if (!successful)
            {
                var message = this.GetErrorMessage(action);
                this.Log(LoggingEventType.Warning, message, source);
                throw new AcqBoardException(message);
            }
            else
            {
                this.Log(!isDebugInfo ? LoggingEventType.Information : LoggingEventType.Debug, this.GetSuccessMessage(action), source);
            }
        }
        protected virtual void LogInformationOrThrowOnError(int status, string action, string source, bool isDebugInfo = false)
        {
            // Status 0 means success; any other value is turned into text by the subclass's
            // GetErrorCode and added to the message.
            if (status != 0)
            {
                var message = this.GetErrorMessage(status, action);
                this.Log(LoggingEventType.Warning, message, source);
                throw new AcqBoardException(message);
            }
            else
            {
                this.Log(!isDebugInfo ? LoggingEventType.Information : LoggingEventType.Debug, this.GetSuccessMessage(action), source);
            }
        }
        protected virtual void ThrowOnError(bool successful, string action, string source)
        {
            // Same failure path as LogInformationOrThrowOnError, but nothing is logged on success.
            if (!successful)
            {
                var message = this.GetErrorMessage(action);
                this.Log(LoggingEventType.Warning, message, source);
                throw new AcqBoardException(message);
            }
        }
        protected virtual void ThrowOnError(int status, string action, string source)
        {
            if (status != 0)
            {
                var message = this.GetErrorMessage(status, action);
                this.Log(LoggingEventType.Warning, message, source);
                throw new AcqBoardException(message);
            }
        }
        protected virtual string GetErrorMessage(string action)
        {
            return "ERROR - " + action;
        }
        protected virtual string GetErrorMessage(int status, string action)
        {
            // The code text follows the action with no separator added here.
            return "ERROR - " + action + this.GetErrorCode(status);
        }
        protected virtual string GetSuccessMessage(string action)
        {
            return "Successful - " + action;
        }
        protected virtual void Log(LoggingEventType loggingEventType, string message, string source = "AcqBoardBase") 
        {
            // Types whose enum value is above Information are always logged; Information and lower
            // are logged only while IsMsgLoggingEnabled is true.
            if (loggingEventType > LoggingEventType.Information || this.IsMsgLoggingEnabled)
            {
                Logger.Log(loggingEventType, message, source);
            }
        }
        /// <summary>
        /// Having no instance, this logs the bare action text with no prefix or error code and
        /// ignores IsMsgLoggingEnabled.
        /// </summary>
        protected static void LogInformationOrThrowOnErrorStatic(int status, string action, string source)
        {
            if (status != 0)
            {
                Logger.Log(LoggingEventType.Warning, action, source);
                throw new AcqBoardException(action);
            }
            Logger.Log(LoggingEventType.Information, action, source);
        }
        #endregion

        #region Private Methods
        private void RunBufferConsumer()
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "ACQ - Data from AcqBoard Internal Buffer";
            }
            // Reads the field at run time; Stop nulls it only after this task has finished, so the
            // token here is the one made by the Start that created the task.
            this.ConsumeBuffer(bufferCancelSource.Token);
        }
        #endregion
    }
}
