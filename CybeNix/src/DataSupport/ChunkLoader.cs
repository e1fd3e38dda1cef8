using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CybeNix.Common;
using CybeNix.Diagnostic;
using CybeNix.DataProcessing;
using System.Runtime.InteropServices;
using static CybeNix.Common.Utilities;
using CybeNix.Configurations;
using System.Windows.Forms;

namespace CybeNix.DataSupport
{
    /// <summary>
    /// Class that manages the opening of chunks of data streams of <typeparamref name="T"/> type.
    /// T can be double or short.
    /// Chunks are keps in a buffer. The class can detect if some data is already loded in the buffer.
    /// </summary>
    public class ChunkLoader<T> where T : struct
    {

        
        #region Declarations
        /// <summary>
        /// The three handler types receive only the event data, with no sender. All three events
        /// are raised on loader threads, never on the thread that called StartLoading.
        /// </summary>
        public delegate void LoadingStartsEventHandler(LoadingStartsEventArgs e);
        public delegate void StepForwardOnLoadingEventHandler(StepForwardOnLoadingEventArgs e);
        public delegate void LoadingFinishedEventHandler(LoadingFinishedEventArgs e);

        public enum RawDataMergingTypes { AppendToBegin, AppendToEnd, AddNewChs };
        #endregion

        /// <summary>
        /// Event data for the start of the loading of a new raw data.
        /// </summary>
        public class LoadingStartsEventArgs
        {
            private int _totalSteps;

            /// <summary>
            /// One StartLoading request can raise several LoadingStarts: one each for a head
            /// extension, a tail extension, a full reload and a new-channel load. Each one restarts
            /// the step count.
            /// </summary>
            internal int TotalSteps
            {
                get
                {
                    return _totalSteps;
                }
                private set
                {
                    _totalSteps = value;
                }
            }
            internal LoadingStartsEventArgs(int totalSteps)
            {
                this.TotalSteps = totalSteps;
            }
        }

        /// <summary>
        /// Event data for the end of the loading of each chunk.
        /// </summary>
        public class StepForwardOnLoadingEventArgs : EventArgs
        {
            private int stepsCompleted;

            /// <summary>
            /// Completed steps out of total nr of steps calculated with LoadingStartEventHandler
            /// </summary>
            public int StepsCompleted
            {
                get
                {
                    return stepsCompleted;
                }
            }

            /// <summary>
            /// Counts from 1 up to the TotalSteps of the latest LoadingStarts. A chunk read after
            /// an abort is not reported.
            /// </summary>
            public StepForwardOnLoadingEventArgs(int stepsCompleted)
            {
                this.stepsCompleted = stepsCompleted;
            }
        }

        /// <summary>
        /// Event data for the end of the loading sequence of a new raw data.
        /// </summary>
        public class LoadingFinishedEventArgs
        {
            private Dictionary<ChCoord, T[]> rawData;
            /// <summary>
            /// Gets the raw data loaded. If loading was aborted this is null.
            /// </summary>
            private bool loadingCompleted;
            /// <summary>
            /// Gets a value indicating whether the loading ended in the regular way.
            /// </summary>

            internal Dictionary<ChCoord, T[]> ChannelData
            {
                get
                {
                    return rawData;
                }
                private set
                {
                    rawData = value;
                }
            }

            internal bool Succeeded
            {
                get
                {
                    return loadingCompleted;
                }
                private set
                {
                    loadingCompleted = value;
                }
            }

            /// <summary>
            /// rawData is null whenever loadingCompleted is false. On success it can be the buffer
            /// dictionary itself rather than a copy.
            /// </summary>
            internal LoadingFinishedEventArgs(Dictionary<ChCoord, T[]> rawData, bool loadingCompleted)
            {
                this.ChannelData = rawData;
                this.Succeeded = loadingCompleted;
            }
        }

        #region Buffering
        /// <summary>
        /// Device for raw data file opening.
        /// </summary>
        private Device currentDevice;

        /// <summary>
        /// Loaded channel coordinates of the buffered raw data.
        /// </summary>
        private ChCoord[] currentChCoords;
        /// <summary>
        /// Beginning of the current data loaded in the buffer.
        /// </summary>
        private long currentStartFrame;
        /// <summary>
        /// End of the data currently loaded in the buffer.
        /// </summary>
        private long currentEndFrame;
        /// <summary>
        /// Gets the raw data currently buffered.
        /// </summary>
        /// <value>The current raw data.</value>
        private Dictionary<ChCoord, T[]> currentRawData;

        /// <summary>
        /// Beginning of raw data buffered.
        /// </summary>
        private long rawDataBufferingBeginning;
        /// <summary>
        /// End of raw data buffered.
        /// </summary>
        private long rawDataBufferingEnd;
        /// <summary>
        /// Raw data that are currently buffered.
        /// </summary>
        private T[][] rawDataChunk;
        #endregion
        #region Other fields for loading thread
        /// <summary>
        /// Thread for opening a new channels.
        /// </summary>
        private Thread openRawStreamThread;
        /// <summary>
        /// Thread for setting the loaded raw data. This also waits for the opening thread to finish.
        /// </summary>
        private Thread setRawDataThread;
        /// <summary>
        /// Flag that indicates that an existing raw data loasing shoulb be aborted.
        /// </summary>
        private bool rawDataLoadingAborted;
        /// <summary>
        /// Status of the file opening.
        /// </summary>
        private ProcessStatus status;
        /// <summary>
        /// Array of frames to be opened by chunk.
        /// </summary>
        private TimeInterval[] loadIntervals;
        #endregion
        #region Events
        /// <summary>
        /// Declares an event to be fired when the loading of a new raw data starts.
        /// </summary>
        private LoadingStartsEventHandler loadingStarts;
        /// <summary>
        /// Declares an event to be fired after each chunk loading step.
        /// </summary>
        private StepForwardOnLoadingEventHandler stepForwardOnLoading;
        /// <summary>
        /// Declares an event to be fired at the end of the sequence of loading steps.
        /// </summary>
        private LoadingFinishedEventHandler loadingFinished;

        /// <summary>
        /// StopLoading and ControlStatus set it, and StartLoading clears it. The loaders test it
        /// between chunks and skip every buffer update once it is set.
        /// </summary>
        public bool RawDataLoadingAborted
        {
            get
            {
                return rawDataLoadingAborted;
            }
            set
            {
                rawDataLoadingAborted = value;
            }
        }

        /// <summary>
        /// Get or sets the process status of file opening.
        /// </summary>
        public ProcessStatus ProcessStatus
        {
            get
            {
                return status;
            }
            set
            {
                // Paused and Running take effect in ControlStatus before the next chunk is read. A
                // chunk read already under way is not interrupted.
                status = value;
                //if an empty SBF is loaded and subsequently the stop button is pressed, we must wait for the setRawDataThread to finish
                if (status == ProcessStatus.Aborted && setRawDataThread != null)
                    setRawDataThread.Join();
            }
        }
        
        public event LoadingStartsEventHandler LoadingStarts
        {
            add
            {
                // Lock-free subscribe. The combined delegate is built from a snapshot and
                // published only if the field still holds that snapshot. If another thread changed
                // it, CompareExchange returns the newer value and the loop retries from it, so no
                // concurrent subscription is lost.
                LoadingStartsEventHandler loadingStartsHandler = loadingStarts;
                LoadingStartsEventHandler assumedLoadingStartsHandler;
                do
                {
                    assumedLoadingStartsHandler = loadingStartsHandler;
                    LoadingStartsEventHandler completeLoadingStartsHandler = (LoadingStartsEventHandler)Delegate.Combine(assumedLoadingStartsHandler, value);    
                    loadingStartsHandler = System.Threading.Interlocked.CompareExchange<LoadingStartsEventHandler>(ref loadingStarts, completeLoadingStartsHandler, assumedLoadingStartsHandler);   
                } while (loadingStartsHandler != assumedLoadingStartsHandler);
            }
            remove
            {
                // Same compare-and-swap retry as add, using Delegate.Remove. Removing a handler
                // that is not subscribed leaves the list unchanged.
                LoadingStartsEventHandler handler = loadingStarts;
                LoadingStartsEventHandler assumedHandler;
                do
                {
                    assumedHandler = handler;
                    LoadingStartsEventHandler completeHandler = (LoadingStartsEventHandler)Delegate.Remove(assumedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<LoadingStartsEventHandler>(ref loadingStarts, completeHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
        }
        public event StepForwardOnLoadingEventHandler StepForwardOnLoading
        {
            add
            {
                // Same compare-and-swap loop as LoadingStarts.
                StepForwardOnLoadingEventHandler handler = stepForwardOnLoading;
                StepForwardOnLoadingEventHandler assumedHandler;
                do
                {
                    assumedHandler = handler;
                    StepForwardOnLoadingEventHandler completeHandler = (StepForwardOnLoadingEventHandler)Delegate.Combine(assumedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<StepForwardOnLoadingEventHandler>(ref stepForwardOnLoading, completeHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
            remove
            {
                StepForwardOnLoadingEventHandler handler = stepForwardOnLoading;
                StepForwardOnLoadingEventHandler assumedHandler;
                do
                {
                    assumedHandler = handler;
                    StepForwardOnLoadingEventHandler completeHandler = (StepForwardOnLoadingEventHandler)Delegate.Remove(assumedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<StepForwardOnLoadingEventHandler>(ref stepForwardOnLoading, completeHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
        }
        public event LoadingFinishedEventHandler LoadingFinished
        {
            add
            {
                // Same compare-and-swap loop as LoadingStarts.
                LoadingFinishedEventHandler handler = loadingFinished;
                LoadingFinishedEventHandler assumedHandler;
                do
                {
                    assumedHandler = handler;
                    LoadingFinishedEventHandler completeHandler = (LoadingFinishedEventHandler)Delegate.Combine(assumedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<LoadingFinishedEventHandler>(ref loadingFinished, completeHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
            remove
            {
                LoadingFinishedEventHandler handler = loadingFinished;
                LoadingFinishedEventHandler assumedHandler;
                do
                {
                    assumedHandler = handler;
                    LoadingFinishedEventHandler completeHandler = (LoadingFinishedEventHandler)Delegate.Remove(assumedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<LoadingFinishedEventHandler>(ref loadingFinished, completeHandler, assumedHandler);
                } while (handler != assumedHandler);
            }
        }

        #endregion

        #region Public
        /// <summary>
        /// Sets the device for raw data file overview.
        /// </summary>
        public Device Device
        {
            set
            {
                // The new device is used by the next chunk-size calculation and the next loading
                // thread started.
                currentDevice = value;
            }
        }

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="device">Device for raw data file opening.</param>
        public ChunkLoader(Device device)
        {
            // GetChunks sizes chunks with Marshal.SizeOf of T, and LoadRawDataStream treats every
            // non-double T as short. Any other type is therefore refused here.
            if (typeof(T) != typeof(short) && typeof(T) != typeof(double))
            {
                throw new ArgumentException("Only short and double are valid types for this class.");
            }
            //the device is gotten from outside, so that it's possible to change it (useful for complex playback) without destroing the object
            currentDevice = device;
            // An empty buffer dictionary sends the first SetRawData down the full-load path.
            currentRawData = new Dictionary<ChCoord, T[]>();
            
        }

        /// <summary>
        /// Returns the number of steps of a chunk loading sequence based on starting frame
        /// number and number of frames passed as parameters.
        /// </summary>
        /// <param name="startingFrameNr">The number of the start frame of the loading sequence.</param>
        /// <param name="nrOfFrames">The number of frames to be loaded.</param>
        /// <returns>Number of loading steps.</returns>
        public int CalculateTotNumberOfSteps(long startingFrameNr, long nrOfFrames)
        {
            // This also replaces loadIntervals, the interval list that a running loading thread
            // reads.
            return GetChunks(startingFrameNr, nrOfFrames);
        }

        /// <summary>
        /// Opens a SBF file and sets the current raw data.
        /// </summary>
        /// <param name="chCoords">Channel coordinates of requested channels.</param>
        /// <param name="startFrame">Starting frame of the requested range.</param>
        /// <param name="endFrame">End frame of the requested range.</param>
        public void StartLoading(ChCoord[] chCoords, long startFrame, long endFrame)
        {
            // endFrame is exclusive, so frames 100 to 300 request 200 frames. At least one channel
            // is required.
            if (chCoords.Length <= 0)
                throw new ArgumentException("The number of channels to be loaded must be strictly greater than 0");
            if (startFrame >= endFrame)
                throw new ArgumentException("Start frame must be striclty greater than end frame");
            this.currentChCoords = chCoords;
            this.currentStartFrame = startFrame;
            this.currentEndFrame = endFrame;
            // The abort flag and status are reset before the thread starts. The loaders stop as
            // soon as they see either one left set by a previous stop.
            this.rawDataLoadingAborted = false;
            this.status = ProcessStatus.Running;
            // The work runs on setRawDataThread and this method returns at once. The result
            // arrives only through LoadingFinished, raised on that thread.
            this.setRawDataThread = new Thread(new ThreadStart(SetRawData));
            this.setRawDataThread.Name = "Set raw data";
            this.setRawDataThread.Start();
        }

        /// <summary>
        /// Stops the loading sequence.
        /// </summary>
        public void StopLoading()
        {
            // Nothing to stop if no request is running. Both flags are set because ControlStatus
            // reads the status while the loaders read the abort flag.
            if (this.setRawDataThread != null && this.setRawDataThread.IsAlive)
            {
                this.status = ProcessStatus.Aborted;
                this.rawDataLoadingAborted = true;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // Polls every 100 ms and blocks the calling thread, with a wait cursor, until
                // SetRawData has returned. The current chunk read finishes first.
                while (this.setRawDataThread.IsAlive)
                {
                    Thread.Sleep(100);
                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Clears the buffer.
        /// </summary>
        public void ClearBuffer()
        {
            // With the dictionary empty, the next request reloads the whole range instead of
            // extending the buffer.
            this.currentRawData.Clear();
            this.rawDataChunk = null;
            this.rawDataBufferingBeginning = 0;
            this.rawDataBufferingEnd = 0;
        }
        #endregion
        /// <summary>
        /// Gets the current raw data as dictionary channel coordinate-raw data array. This method is used as ThreadStart for setRawDataThread.
        /// </summary>
        private void SetRawData()
        {
            try
            {
                // Stays empty if the load is aborted. The finished event then receives null
                // instead.
                Dictionary<ChCoord, T[]> rawDat = new Dictionary<ChCoord, T[]>();

                int totCurrentRawDataChs = currentRawData.Count;

                // Empty buffer: every requested channel is loaded for the whole range in one pass.
                if (totCurrentRawDataChs == 0)
                {
                    //start a new thread for raw data opening an copying
                    StartRawDataLoading(currentChCoords, currentStartFrame, currentEndFrame - currentStartFrame);
                    // When abort was already set, StartRawDataLoading creates the thread but never
                    // starts it. The IsAlive test then skips Join, which would throw on an
                    // unstarted thread.
                    if (openRawStreamThread.IsAlive)
                        openRawStreamThread.Join();
                    if (!rawDataLoadingAborted)
                    {
                        // rawDataChunk rows follow currentChCoords order, so row i belongs to
                        // channel i. The buffer now spans exactly the request, and rawDat is the
                        // buffer dictionary itself, not a copy.
                        rawDataBufferingBeginning = currentStartFrame;
                        rawDataBufferingEnd = currentEndFrame;
                        for (int i = 0; i < currentChCoords.Length; i++)
                        {
                            currentRawData[currentChCoords[i]] = rawDataChunk[i];
                        }
                        rawDataChunk = null;
                        rawDat = currentRawData;
                    }
                }
                else
                {
                    // New channels are loaded for the whole range. Common channels are loaded only
                    // for the frames the buffer lacks. Discarded channels are dropped once such a
                    // load succeeds.
                    ChCoord[] bufferedChCoords = currentRawData.Keys.ToArray();
                    ChCoord[] newChCoords = ManageChCoords.NewChCoords(bufferedChCoords, currentChCoords);
                    ChCoord[] commonChCoords = ManageChCoords.ChCoordsIntersection(bufferedChCoords, currentChCoords);
                    ChCoord[] discardedChCoords = ManageChCoords.SubtractChCoords(bufferedChCoords, currentChCoords);

                    // The request begins before the buffer and reaches it, so only the missing
                    // head is loaded. Buffer 1000-5000 with request 600-3000 loads 400 frames from
                    // 600, and the buffer becomes 600-5000.
                    if (currentStartFrame < rawDataBufferingBeginning && currentEndFrame >= rawDataBufferingBeginning)
                    {
                        if (commonChCoords.Length == 0)
                        {
                            // With no shared channels, nothing buffered is reused.
                            RemoveRawData(bufferedChCoords);
                        }
                        else
                        {
                            StartRawDataLoading(commonChCoords, currentStartFrame, rawDataBufferingBeginning - currentStartFrame);
                            if (openRawStreamThread.IsAlive)
                                openRawStreamThread.Join();
                            if (!rawDataLoadingAborted)
                            {
                                // Unwanted channels are dropped only after the head load
                                // succeeded. On abort the buffer stays as it was.
                                RemoveRawData(discardedChCoords);
                                rawDataBufferingBeginning = currentStartFrame;
                                SetRawDataChunk(RawDataMergingTypes.AppendToBegin, commonChCoords);
                            }
                        }
                    }
                    // Same for a request reaching past the buffer end. When both cases apply, the
                    // head is merged first. Buffer 1000-5000 with request 600-6000 loads 600-1000,
                    // then 5000-6000, and ends as 600-6000.
                    if (currentEndFrame > rawDataBufferingEnd && currentStartFrame <= rawDataBufferingEnd)
                    {
                        if (commonChCoords.Length == 0) //if there are not previous channels in buffer I must remove them anyway
                        {
                            RemoveRawData(bufferedChCoords);
                        }
                        else
                        {
                            StartRawDataLoading(commonChCoords, rawDataBufferingEnd, currentEndFrame - rawDataBufferingEnd);
                            if (openRawStreamThread.IsAlive)
                                openRawStreamThread.Join();
                            if (!rawDataLoadingAborted)
                            {
                                RemoveRawData(discardedChCoords);
                                rawDataBufferingEnd = currentEndFrame;
                                SetRawDataChunk(RawDataMergingTypes.AppendToEnd, commonChCoords);
                            }
                        }
                    }
                    // Disjoint request: the whole buffer is dropped and the common channels are
                    // reloaded for the request. A request starting exactly at the buffer end
                    // counts as adjacent and goes through the tail case instead.
                    if (currentStartFrame > rawDataBufferingEnd || currentEndFrame < rawDataBufferingBeginning)
                    {
                        RemoveRawData(bufferedChCoords);

                        if (commonChCoords.Length != 0)
                        {
                            StartRawDataLoading(commonChCoords, currentStartFrame, currentEndFrame - currentStartFrame);
                            if (openRawStreamThread.IsAlive)
                                openRawStreamThread.Join();
                            if (!rawDataLoadingAborted)
                            {
                                rawDataBufferingBeginning = currentStartFrame;
                                rawDataBufferingEnd = currentEndFrame;
                                for (int i = 0; i < commonChCoords.Length; i++)
                                {
                                    currentRawData[commonChCoords[i]] = rawDataChunk[i];
                                }
                                rawDataChunk = null;
                                rawDat = currentRawData;
                            }
                        }
                    }
                    // Channels not yet buffered are loaded for the whole buffered range and added
                    // beside the buffered ones. If nothing is buffered, the request range is used.
                    if (newChCoords.Length > 0)
                    {
                        bool bufferWasEmpty = currentRawData.Count == 0;
                        long newChsStart = bufferWasEmpty ? currentStartFrame : rawDataBufferingBeginning;
                        long newChsEnd = bufferWasEmpty ? currentEndFrame : rawDataBufferingEnd;
                        StartRawDataLoading(newChCoords, newChsStart, newChsEnd - newChsStart);
                        if (openRawStreamThread.IsAlive)
                            openRawStreamThread.Join();
                        if (!rawDataLoadingAborted)
                        {
                            SetRawDataChunk(RawDataMergingTypes.AddNewChs, newChCoords);
                            rawDataBufferingBeginning = newChsStart;
                            rawDataBufferingEnd = newChsEnd;
                        }
                    }
                    // Drops the last loaded rows so they are not held until the next request.
                    rawDataChunk = null;
                    if (!rawDataLoadingAborted)
                    {
                        // The buffer covers more than was asked for, so the request is copied out.
                        // Buffer 1000-5000 with request 2000-3000 copies 1000 frames from offset
                        // 1000 of each channel.
                        if (rawDataBufferingBeginning < currentStartFrame || rawDataBufferingEnd > currentEndFrame) //this means that the buffer cointains more data than requested
                        {
                            rawDat = GetDataWhenBufferOversized(currentStartFrame - rawDataBufferingBeginning, currentEndFrame - currentStartFrame);
                        }
                        else
                        {
                            // The buffer matches the request, so the buffered arrays are returned
                            // without copying.
                            rawDat = GetWantedRawData();
                        }
                    }
                }
                if (loadingFinished != null)
                { 
                    // Success is reported only when no abort was seen. Every failed or aborted
                    // path passes null data.
                    if (!rawDataLoadingAborted)
                    {
                        if (currentChCoords.Length > 0)
                        {
                            loadingFinished(new LoadingFinishedEventArgs(rawDat, true));
                        }
                        else
                        {
                            loadingFinished(new LoadingFinishedEventArgs(null, false));
                        }
                    }
                    else
                    {
                        loadingFinished(new LoadingFinishedEventArgs(null, false));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a missing buffered channel, is logged and
                // reported as an unsuccessful load. A device read failure is logged on the loading
                // thread and also reported as an unsuccessful load.
                AppMessagesManager.Instance.AddException(ex);
                if (loadingFinished != null)
                    loadingFinished(new LoadingFinishedEventArgs(null, false));
            }
        }

        /// <summary>
        /// Gets the raw data traces of the channels in the channelCoords array of the ChunkLoader object.
        /// </summary>
        /// <returns>Dictionary where the key is the channel coordinate and value is the raw data.</returns>
        private Dictionary<ChCoord, T[]> GetWantedRawData()
        {
            // Returns the buffer's own arrays. A requested channel missing from the buffer makes
            // the indexer throw KeyNotFoundException.
            Dictionary<ChCoord, T[]> rds = new Dictionary<ChCoord, T[]>(currentChCoords.Length);
            for (int i = 0; i < currentChCoords.Length; i++)
            {
                rds[currentChCoords[i]] = currentRawData[currentChCoords[i]];
            }
            return rds;
        }

        /// <summary>
        /// Gets a dictionay of raw data when the buffer is oversized in comparison with the requested data.
        /// </summary>
        /// <param name="begin">Offset of the requested data in the buffer.</param>
        /// <param name="duration">Number of frames requested.</param>
        /// <returns>Dictionary where the key is the channel coordinate and value is the raw data.</returns>
        private Dictionary<ChCoord, T[]> GetDataWhenBufferOversized(long begin, long duration)
        {
            // begin is an offset into the buffered arrays, not a frame number. Array.Copy throws
            // if begin plus duration exceeds the buffered length.
            Dictionary<ChCoord, T[]> rds = new Dictionary<ChCoord, T[]>(currentChCoords.Length);
            for (int i = 0; i < currentChCoords.Length; i++)
            {
                rds[currentChCoords[i]] = new T[duration];
                Array.Copy(currentRawData[currentChCoords[i]], begin, rds[currentChCoords[i]], 0, duration);
            }
            return rds;
        }

        /// <summary>
        /// Merges the newly loaded raw data into the raw data buffer.
        /// </summary>
        /// <param name="mergingType">How the loaded data are merged.</param>
        /// <param name="chCoords">Channels of the loaded data.</param>
        private void SetRawDataChunk(RawDataMergingTypes mergingType, ChCoord[] chCoords)
        {
            // Nothing is merged when no chunk was loaded. Row i of rawDataChunk belongs to
            // chCoords[i], since both come from the same load call.
            if (rawDataChunk != null)
            {
                int totalNoOfFrames;
                Dictionary<ChCoord, T[]> newRawData = new Dictionary<ChCoord, T[]>();
                switch (mergingType)
                {
                    case RawDataMergingTypes.AppendToBegin:
                        // The merged length is taken from the first channel, so all buffered
                        // channels and all loaded rows must share their lengths. For example, 400
                        // loaded plus 4000 buffered gives 4400, with the loaded frames at 0 and
                        // the old ones from 400.
                        totalNoOfFrames = rawDataChunk[0].Length + currentRawData[chCoords[0]].Length;
                        for(int i=0; i < chCoords.Length; i++)
                        {
                            newRawData[chCoords[i]] = new T[totalNoOfFrames];
                            Array.Copy(rawDataChunk[i], 0, newRawData[chCoords[i]], 0, rawDataChunk[i].Length);
                            Array.Copy(currentRawData[chCoords[i]], 0, newRawData[chCoords[i]], rawDataChunk[i].Length, currentRawData[chCoords[i]].Length);
                            // References are cleared as soon as each channel has been copied.
                            rawDataChunk[i] = null;
                            currentRawData[chCoords[i]] = null;
                        }
                        break;
                    case RawDataMergingTypes.AppendToEnd:
                        // Mirror of the head case: old frames come first, and loaded frames follow
                        // from the old length on.
                        totalNoOfFrames = rawDataChunk[0].Length + currentRawData[chCoords[0]].Length;
                        for(int i=0; i < chCoords.Length; i++)
                        {
                            newRawData[chCoords[i]] = new T[totalNoOfFrames];
                            Array.Copy(currentRawData[chCoords[i]], 0, newRawData[chCoords[i]], 0, currentRawData[chCoords[i]].Length);
                            Array.Copy(rawDataChunk[i], 0, newRawData[chCoords[i]], currentRawData[chCoords[i]].Length, rawDataChunk[i].Length);
                            rawDataChunk[i] = null;
                            currentRawData[chCoords[i]] = null;
                        }
                        break;
                    case RawDataMergingTypes.AddNewChs:
                        for (int i = 0; i < chCoords.Length; i++)//this effectively adds new channels
                        {
                            newRawData[chCoords[i]] = rawDataChunk[i];
                            rawDataChunk[i] = null;
                        }

                        ChCoord[] oldChCoords = currentRawData.Keys.ToArray();
                        for (int i = 0; i < oldChCoords.Length; i++) //copies channels already present in the buffer into the new buffer
                        {
                            newRawData[oldChCoords[i]] = currentRawData[oldChCoords[i]];
                        }

                        //we discard channels that are not needed anymore
                        if (chCoords.Length + oldChCoords.Length > AppPreferences.Instance.graphsSettings.maxNoOfRawTraces)
                        {
                            // Channels over the maxNoOfRawTraces limit are taken from buffered
                            // channels the current request does not use, in key enumeration order.
                            // With limit 8, 6 buffered and 4 new, 2 unrequested buffered channels
                            // go. If fewer unrequested ones exist, the buffer stays above the
                            // limit.
                            int noOfChannelsToDiscard = chCoords.Length + oldChCoords.Length - AppPreferences.Instance.graphsSettings.maxNoOfRawTraces;
                            int discarded = 0;
                            for (int j = 0; j < oldChCoords.Length; j++)
                            {
                                if (!currentChCoords.Contains<ChCoord>(oldChCoords[j]))
                                {
                                    newRawData.Remove(oldChCoords[j]);
                                    discarded++;
                                }
                                if (discarded == noOfChannelsToDiscard)
                                    break;
                            }
                            for (int j = 0; j < oldChCoords.Length; j++)
                            {
                                if (currentChCoords.Contains<ChCoord>(oldChCoords[j]))
                                {
                                    newRawData[oldChCoords[j]] = currentRawData[oldChCoords[j]];
                                }
                            }
                        }
                        break;
                }
                // Only chCoords survive the AppendToBegin and AppendToEnd cases. For AddNewChs the
                // new dictionary also holds the kept buffered channels.
                currentRawData = newRawData;
                newRawData = null;
                
            }
        }
        
        /// <summary>
        /// Removes channels from the buffer.
        /// </summary>
        /// <param name="chCoords">Channels to remove from buffer.</param>
        private void RemoveRawData(ChCoord[] chCoords)
        {
            // Channels not in the buffer are ignored.
            for (int i = 0; i < chCoords.Length; i++)
            {
                if (currentRawData.ContainsKey(chCoords[i]))
                    currentRawData.Remove(chCoords[i]);
            }
        }

        /// <summary>
        /// Calculates the loading intervals and starts the thread that loads the raw data.
        /// </summary>
        /// <param name="chCoords">Channel coordinates.</param>
        /// <param name="startFrame">Starting frame.</param>
        /// <param name="duration">Number of frames to be loaded.</param>
        private void StartRawDataLoading(ChCoord[] chCoords, long startFrame, long duration)
        {
            // GetChunks stores loadIntervals, which the loading thread reads, so it must run
            // before the thread starts. LoadingStarts is raised here on the calling loader thread
            // with the step count.
            int totalSteps = GetChunks(startFrame, duration);
            if (loadingStarts != null)
                loadingStarts(new LoadingStartsEventArgs(totalSteps));
            // currentDevice is read when the thread runs, not at this point. The thread is created
            // even when aborting but started only otherwise, which is why callers test IsAlive
            // before Join.
            openRawStreamThread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    LoadRawDataStream(currentDevice, chCoords, duration);
                }
                catch (Exception ex)
                {
                    // A failed read is logged and ends the load as aborted.
                    AppMessagesManager.Instance.AddException(ex);
                    rawDataLoadingAborted = true;
                }
            }));
            if (!rawDataLoadingAborted)
            {
                openRawStreamThread.Name = "Load raw data";
                openRawStreamThread.Start();
            }
        }

        /// <summary>
        /// Loads raw data in multiple steps.
        /// </summary>
        /// <param name="rawStream">The stream to be read from.</param>
        /// <param name="chCoords">Channel coordinates.</param>
        /// <param name="duration">Number of frames to be loaded.</param>
        private void LoadRawDataStream(Device rawStream, ChCoord[] chCoords, long duration)
        {
            //remember that the beginning of a chCoord-rawData dictionary is the beginning of the first interval
            //rows are chCoords, columns are frames
            T[][] loadedData = new T[chCoords.Length][];
            
            // Each row holds all duration frames, so memory for the whole range is taken before
            // the first read.
            for (int i = 0; i < chCoords.Length; i++)
            {
                 loadedData[i] = new T[duration];
            }

            // Chunks are placed relative to the first interval. Intervals starting at 600 and 1600
            // land at offsets 0 and 1000.
            long firstFrameInStreamLtd = loadIntervals[0].Begin;
           
            //cycles for opening domains (rawChunkSize) and reorganizing data in raw library as well
            if (typeof(T)==typeof(double))
            { 
                for (int i = 0; i < loadIntervals.Length; i++)
                {
                    // Pause and stop are honoured only between chunks. A read already under way
                    // completes.
                    ControlStatus();
                    if (rawDataLoadingAborted)
                        break;

                    // In this branch T is double, so Array.Copy moves the double rows into the T[]
                    // rows without conversion.
                    double[][] currentChunk = rawStream.GetRawAnalogData(chCoords, loadIntervals[i].Begin, loadIntervals[i].Duration);
                   
                    for (int j = 0; j < chCoords.Length; j++)
                    {
                        Array.Copy(currentChunk[j], 0, loadedData[j], loadIntervals[i].Begin - firstFrameInStreamLtd, currentChunk[j].Length);
                    }

                    if (!rawDataLoadingAborted)
                    { 
                        // Progress is reported from this loading thread, counting from 1.
                        if (stepForwardOnLoading != null)
                            stepForwardOnLoading(new StepForwardOnLoadingEventArgs(1 + i));
                    }
                }
            }
            else
            {
                {
                    for (int i = 0; i < loadIntervals.Length; i++)
                    {
                        ControlStatus();
                        if (rawDataLoadingAborted)
                            break;

                        // T is short here, because the constructor admits only short and double.
                        short[][] currentChunk = rawStream.GetRawDigitalData(chCoords, loadIntervals[i].Begin, loadIntervals[i].Duration);
                    
                        for (int j = 0; j < chCoords.Length; j++)
                        {
                        
                            Array.Copy(currentChunk[j], 0, loadedData[j], loadIntervals[i].Begin - firstFrameInStreamLtd, currentChunk[j].Length);

                        }
                        if (!rawDataLoadingAborted)
                        { 
                            if (stepForwardOnLoading != null)
                                stepForwardOnLoading(new StepForwardOnLoadingEventArgs(1 + i));
                        }
                    }
                }

            }

            // On abort the partial rows are discarded and rawDataChunk keeps its earlier value.
            if (!rawDataLoadingAborted)
                rawDataChunk = loadedData;
            loadedData = null;
       
            GC.Collect(0);
        }

        /// <summary>
        /// Controls that the process status is running and handles the pause an stop conditions.
        /// </summary>
        private void ControlStatus()
        {
            // Runs on the loading thread and blocks it while Paused, rechecking every 100 ms.
            // Stopped is turned into the abort flag that both loaders test.
            while (this.status == ProcessStatus.Paused)
            {
                int millisecondTimeout = 100;
                Thread.Sleep(millisecondTimeout); //wait some time and go through cycle again
            }
            if (this.status == ProcessStatus.Aborted)
                    this.rawDataLoadingAborted = true;
        }

        /// <summary>
        /// Calculates the loading intervals for a device.
        /// </summary>
        /// <param name="beginning">Beginning of the interval to load.</param>
        /// <param name="duration">Total number of frames to be loaded.</param>
        /// <returns>Number of loading intervals.</returns>
        private int GetChunks(long beginning, long duration)
        {
            //an instance of T is needed to get the size of the data type
            T t = default(T);
            int dataTypeSize = Marshal.SizeOf(t);
            int chunkSize = dataTypeSize;

            // Bytes per frame over all recorded channels of the device, whichever channels are
            // requested: the sample size plus 4 more bytes per channel.
            int dim = currentDevice.MeaRecInfo.RawNRecChs * chunkSize + currentDevice.MeaRecInfo.RawNRecChs * 2 * 2;
            // Frames per chunk, capped at 1000. With 60 channels of double, dim is 60*8 + 60*4 =
            // 720, and 104857600 / 720 gives 145635, so the cap applies. The result falls below
            // 1000 only once dim exceeds 104857 bytes.
            int carrierSize = (int)Math.Floor(104857600.0 / dim);
            carrierSize = Math.Min(carrierSize, 1000);

            loadIntervals = Functions.GenerateIntervals(beginning, beginning + duration, carrierSize, new long[0]);

            // The number of intervals is the number of progress steps reported for this sub-load.
            return loadIntervals.Length;
        }
    }
}
