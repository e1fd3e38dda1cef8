/*
 * Writes one device's recording to a BRW file: raw frames filtered by a channel mask, and spike
 * timestamps collected from a SignalAnalyzer. StartDataSaving sets up the file on a background
 * task. After that, the acquisition scheduler calls the consume-cycle method once per cycle, and
 * it decides whether to wait, fail, start, write or finish. Raw data is written every cycle from
 * the received bytes, while spike timestamps gathered by the analyzer event handler are buffered
 * and written in segments every CyclesPerFlush cycles. Flags guarded by LOCK carry the stop
 * request and the lifecycle state between the caller, the setup task and the consume cycle.
 * Outcomes are reported through the StartStoring, StoreProgressChanged and FinishedStoring events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.DataProcessing;
using CybeNix.DataProcessing.Scheduling;


namespace CybeNix.DataStorage
{
    /// <summary>
    /// FileManager is in charge of storing data in files. It provides the appropriate methods for initializing file storing,
    /// storing stream data (from a single MeaDevice) to files, and gracefully stopping file storing.
    /// Since it inherits from DataReceiver it has to provide definitions for the abstract methods:
    ///   - PreConsumeTarget
    ///   - ConsumeCycleTarget.
    ///   In this case however, the user of FileManager needs not be aware about this, since its job is done after proper initialization.
    /// </summary>
    public class FileManager
        : DataReceiver<byte>
    {        
        #region Private Fields

        // for internal settings during initialization:
        private IStorageBrwFile   _file;    
        private MeaRecInfo        _recInfo;
        private SignalAnalyzer    _signalAnalyzer;
        /// <summary>
        /// Channel mask for the raw stream. It is set only when raw data is recorded and is set to
        /// null again by DoCleanupAfterStoring.
        /// </summary>
        private MeaAcqMask        _acqRawRecPartMask;
        /// <summary>
        /// Both are used only for progress reports: the file's length after each cycle and the free
        /// space on its drive.
        /// </summary>
        private FileInfo          _fileInfo;
        private DriveInfo         _driveInfo;

        /// <summary>
        /// Absolute MEA stream frame where recording begins. The value -1 means "start at the chunk
        /// start of the first storing cycle", which then replaces it. Spike timestamps and
        /// NFinishedFrames are made relative to this frame.
        /// </summary>
        private long              _firstFrameToStore    = -1;
        /// <summary>
        /// _nStoredFrames counts raw frames written so far. _nFinishedFrames is the absolute,
        /// exclusive end position of the last spike analysis cycle received while storing.
        /// </summary>
        private long              _nStoredFrames, _nFinishedFrames;
        /// <summary>
        /// Set either by StopDataSaving or when NRecFrames is reached. The consume cycle closes the
        /// file when it sees it.
        /// </summary>
        private bool              _finished;
        /// <summary>
        /// _startSaving becomes true once the file is set up, _stop becomes true after cleanup, and
        /// _isStoring becomes true on the first cycle that stores data. Together they drive
        /// IsSavingActive and the stop paths.
        /// </summary>
        private bool              _startSaving;
        private bool              _stop;
        private bool              _isStoring;

        /// <summary>
        /// Buffered spike data between flushes. Because it is a struct, it must be changed through
        /// the _spikes field itself; changes made to a local copy would be lost.
        /// </summary>
        private struct SpikeWriteState
        {
            /// <summary>
            /// Cycles counted since the last flush. When it reaches CyclesPerFlush, StoreSpikes
            /// writes a segment.
            /// </summary>
            public int            CycleCounter;
            public int            CyclesPerFlush;
            /// <summary>
            /// Set only when finishing, so StoreSpikes writes whatever is buffered regardless of
            /// the counter.
            /// </summary>
            public bool           IsFinalCycle;
            public long           DiscontinuityStart;  // Saving frame relative to the data being saved.

            /// <summary>
            /// Sorted tags of the recorded spike channels. SpikeTimeStamps[i] holds the frame
            /// offsets for SpikeChTags[i].
            /// </summary>
            public ushort[]       SpikeChTags;
            public List<long>[]   SpikeTimeStamps;
        }
        private SpikeWriteState   _spikes;


        /// <summary>
        /// The latest raw-range event data, kept as received. Each event overwrites the previous
        /// values.
        /// </summary>
        private ushort[]             _chRangeFoundTags;
        private SparseRangeArray<short>[] _chSparseRangeArray;
        private long                      _fromRangeFoundMeaStreamPosInclusive;

        #endregion Private Fields


        #region Constructor
        public FileManager()
        {
            _saveRawSWorker    = new SWorker("SaveRaw");
            _saveSpikesSWorker = new SWorker("SaveSpikes");
        }  
        #endregion Constructor
        

        #region Public Properties
        /// <summary>
        /// Reports the further-advanced of the two streams: raw frames written or spike analysis
        /// progress. For a spike-only recording, _nStoredFrames stays 0, so the spike progress is
        /// what gets reported.
        /// </summary>
        public long NStoredFrames
        {
            get
            {
                if (NFinishedFrames >= _nStoredFrames)
                    return NFinishedFrames;
                else
                    return _nStoredFrames;
            }
        }

        /// <summary>
        /// Spike analysis progress relative to the first stored frame. It is negative before the
        /// first analysis event, because _nFinishedFrames starts at 0.
        /// </summary>
        private long NFinishedFrames
        {
            get
            {
                return _nFinishedFrames - _firstFrameToStore;
            }
        }

        /// <summary>
        /// Scheduler worker that brackets raw writing each cycle. The spike worker below brackets
        /// spike writing.
        /// </summary>
        SWorker _saveRawSWorker;
        public SWorker SaveRawSWorker 
        { 
            get 
            { 
                return _saveRawSWorker; 
            } 
        }

        SWorker _saveSpikesSWorker;
        public SWorker SaveSpikesSWorker 
        { 
            get 
            { 
                return _saveSpikesSWorker; 
            } 
        }

        #endregion Public Properties


        #region Private Properties

        /// <summary>
        /// Guards the lifecycle flags and the spike buffer, which are shared by the caller thread,
        /// the setup task, the consume cycle and the analyzer handler.
        /// </summary>
        private readonly object LOCK = new object();

        #endregion Private Properties


        #region Public Methods
        /// <summary>
        /// Returns before the file exists; setup runs on a task. A stop requested before setup runs
        /// is honoured because _finished is reset here, under the lock, before the task starts.
        /// </summary>
        public void StartDataSaving(MeaRecInfo meaRecInfo, SignalAnalyzer signalAnalyzer, long startFrame = -1)
        {
            _recInfo = meaRecInfo;
            _signalAnalyzer = signalAnalyzer;
            _firstFrameToStore = startFrame;
            lock (LOCK)
                _finished = false;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    StartDataSavingUnsafe();
                }
                catch (Exception ex)
                {
                    // Setup failures never throw to the caller. They arrive as a FinishedStoring
                    // event carrying the exception message.
                    OnFinishedStoring(new FinishedStoringEventArgs(ex.Message));
                }
            });
        }

        /// <summary>
        /// Only requests the stop and returns; the file is usually closed later by the consume
        /// cycle.
        /// </summary>
        public void StopDataSaving()
        {
            lock (LOCK)
            {
                _finished = true;
                // If the file is set up but no chunk has been stored yet, it is closed and deleted
                // at once; before the setup, the setup task sees _finished and creates no file.
                // Otherwise only _finished is set, for the consume cycle to act on.
                if (!_isStoring && IsSavingActive())
                    StopFileStoring();
            }
        }
        #endregion Public Methods


        #region Private Methods

        /// <summary>
        /// Closes the file normally. The _stop check makes repeated calls harmless: after the first
        /// cleanup, later calls return without raising a second event.
        /// </summary>
        private void OnFinishedStoringSuccessfully()
        {
            lock (LOCK)
            {
                if (!_stop)
                {
                    // Cycles buffered since the last flush would otherwise be lost, so they are
                    // written as a final segment.
                    if (_spikes.CycleCounter != 0)
                    {
                        _spikes.IsFinalCycle = true;
                        StoreSpikes();
                    }
                    _file.FinishWriting();
                    DoCleanupAfterStoring();
                }
                else // Storing was stopped previously, file cleanup should already be done.
                    return;
            }

            // Raised outside the lock, so handlers can call back into this object without holding
            // LOCK.
            OnFinishedStoring(FinishedStoringEventArgs.Success);
        }

        private void DoCleanupAfterStoring()
        {
            this._acqRawRecPartMask = null;
            // Once _stop is true, IsSavingActive is false, so later consume cycles only pass
            // through the scheduler workers.
            this._stop = true;
            this._startSaving = false;
            this._isStoring = false;
        }

        private bool IsSavingActive()
        {
            lock (LOCK)
            {
                return !_stop && _startSaving;
            }
        }

        /// <summary>
        /// Abandons the recording: closes the file and deletes it from disk. It is used for a stop
        /// before the first chunk, a start frame that has already been passed, and a cancelled
        /// start.
        /// </summary>
        private void StopFileStoring()
        {
            _file.FinishWriting();
            File.Delete(_recInfo.SourceFilePaths[0]);
            DoCleanupAfterStoring();
        }

        /// <summary>
        /// True while the requested start frame is still at least one cycle beyond the current
        /// chunk end. For example, with NFramesPerCycle 1000 and start 5000, a chunk ending at 4000
        /// gives 4000 &gt;= 4000, so the cycle waits.
        /// </summary>
        private bool ShouldSendStart()
        {
            return _firstFrameToStore != -1 && !(_firstFrameToStore - AcqController.NFramesPerCycle < AcqController.MeaStreamChunkEndPosition);
        }

        /// <summary>
        /// Must run under LOCK so that StopDataSaving sees either no file or a fully prepared one.
        /// It returns early, creating nothing, if a stop came first.
        /// </summary>
        private void StartDataSavingUnsafe()
        {
            lock (LOCK)
            {
                if (_finished)
                    return;
                if (_recInfo.IsRecRawStream)
                    _acqRawRecPartMask = _recInfo.OnRecordingGetAcqMask(_recInfo.RawRecChs);

                if (_recInfo.IsRecSpikeStream)
                {
                    _spikes = new SpikeWriteState();
                    // Cycles per spike flush, truncated: a MsPerCycle of 50 gives 60, and 40 gives
                    // 75.
                    _spikes.CyclesPerFlush = (int)(3000.0 / AcqController.MsPerCycle);
                    _spikes.CycleCounter = 0;
                    _spikes.DiscontinuityStart = -1;
                    _spikes.SpikeChTags = _recInfo.MeaChip.ChsToTags(_recInfo.SpikeRecChs);
                    // Sorted so the analyzer handler can find each tag's slot with
                    // OnSortedIndexOf.
                    _spikes.SpikeChTags.Sort();
                    _spikes.SpikeTimeStamps = new List<long>[_recInfo.SpikeNRecChs];
                    for (int i = 0; i < _spikes.SpikeTimeStamps.Length; i++)
                        _spikes.SpikeTimeStamps[i] = new List<long>();
                }

                _file = new BrwFileLevel0(_recInfo.SourceFilePaths[0], _recInfo, new ExpNotes());
                if (_recInfo.IsRecSpikeStream)
                    _file.SetDiscontinuousDataSettings(AcqController.NFramesPerCycle * _spikes.CyclesPerFlush);
                _file.InitWriting();


                _nStoredFrames = 0;
                _nFinishedFrames = 0;

                _fileInfo = new FileInfo(_recInfo.SourceFilePaths[0]);
                _driveInfo = new DriveInfo(_recInfo.SourceFilePaths[0]);

                // Removing before adding keeps exactly one subscription when saving is started
                // again on the same instance.
                _signalAnalyzer.SpikeAnalysisCycleCompleted -= SignalAnalyzerManager_SpikeAnalysisCycleCompleted;
                _signalAnalyzer.SpikeAnalysisCycleCompleted += SignalAnalyzerManager_SpikeAnalysisCycleCompleted;
                // Set last, so the consume cycle treats saving as active only after the file is
                // ready.
                _startSaving = true;
                _stop = false;
            }            
        }        

        /// <summary>
        /// Runs the same request, completion and rendezvous sequence as a storing cycle, but writes
        /// nothing. Cycles that store nothing still pass both workers through the scheduler in the
        /// usual order.
        /// </summary>
        private void FlushOutSpikes()
        {
            Scheduler scheduler = AcqController.Scheduler;
            SWorker saveRawSWorker = _saveRawSWorker; 

            // Request and Signal SaveRaw
            scheduler.RequestToStart(saveRawSWorker);
            scheduler.SignalCompletion(saveRawSWorker);
            AcqController.Scheduler.AttendTheRendezvous(_saveRawSWorker);

            // Request and Signal SaveSpikes
            AcqController.Scheduler.RequestToStart(_saveSpikesSWorker);
            AcqController.Scheduler.SignalCompletion(_saveSpikesSWorker);
        }

        // Level 2 Tasks - DataConsumer
        private void OnStoreInSameThreadScheduled()
        {
            bool savingActive = IsSavingActive();

            // Nothing is stored while saving is inactive or the start frame is still ahead.
            if (!savingActive || ShouldSendStart())
            {
                FlushOutSpikes();
                return;
            }
            
            // The start frame has already been passed before storing began, so the file is
            // discarded and the failure is reported. For example, with NFramesPerCycle 1000 and
            // start 5000, a chunk starting at 4500 gives 4000 < 4500 and fails, while a chunk
            // starting at 4000 does not.
            if (!_isStoring && _firstFrameToStore != -1 && _firstFrameToStore - AcqController.NFramesPerCycle < AcqController.MeaStreamChunkStartPosition)
            {
                StopFileStoring();
                OnFinishedStoring(new FinishedStoringEventArgs("The MEA stream is not properly alligned with the recording parameters: " +
                    Environment.NewLine + 
                    "The start frame requested for recording is passed by (req.frame: " +
                    _firstFrameToStore + 
                    " - curr. frame: " + 
                    AcqController.MeaStreamChunkStartPosition + ")."));
                return;
            }
            
            // Stop Event
            bool startingNow = false;
            bool stopRequested = false;
            // The flags are decided under the lock, but the events are raised after it is
            // released. Only one cycle can see _isStoring go from false to true.
            lock (LOCK)
            {
                if (_finished)
                    stopRequested = true;
                else if (!_isStoring)
                {
                    _isStoring = true;
                    startingNow = true;

                    // With no start frame requested, recording starts at this chunk.
                    if (_firstFrameToStore == -1)
                        _firstFrameToStore = AcqController.MeaStreamChunkStartPosition;
                }
            }

            // A stop arrived after storing began: the workers are passed through and the file is
            // closed normally.
            if (stopRequested)
            {
                FlushOutSpikes();
                OnFinishedStoringSuccessfully();
                return;
            }

            // Start Event
            if (startingNow)
            {
                // Any StartStoring handler can set Cancel. The file is then deleted, and a
                // FinishedStoring event with Cancelled true is raised.
                var startArgs = new CancelEventArgs();
                OnStartStoring(startArgs);

                if (startArgs.Cancel)
                {
                    this.StopFileStoring();                
                    OnFinishedStoring(new FinishedStoringEventArgs(false, null, true));                

                    return;
                }
            }

            // Consuming
            AcqController.Scheduler.RequestToStart(_saveRawSWorker);
            if (_recInfo.IsRecRawStream)
                StoreUnitChunkInfoInSameThread();
            AcqController.Scheduler.SignalCompletion(_saveRawSWorker);

            AcqController.Scheduler.AttendTheRendezvous(_saveRawSWorker);
            AcqController.Scheduler.RequestToStart(_saveSpikesSWorker);
            if (_recInfo.IsRecSpikeStream)
                StoreSpikes();
            AcqController.Scheduler.SignalCompletion(_saveSpikesSWorker);

            // Without Refresh, FileInfo would report a cached length.
            _fileInfo.Refresh();
            OnStoreProgressChanged(new StoreProgressChangedEventArgs(this.NStoredFrames, _fileInfo.Length, _driveInfo.AvailableFreeSpace));

            // The store methods set _finished when NRecFrames is reached, so the file is closed in
            // the same cycle that writes the last frames.
            if (_finished)
                OnFinishedStoringSuccessfully();
        }

        /// <summary>
        /// Writes the part of the received chunk that lies at or after the start frame, capped at
        /// NRecFrames in total. For example, with 2,000,000 received bytes and NBytesAcqFrame 2000,
        /// the chunk holds 1000 frames; if the start frame is 200 frames into the chunk, 800 frames
        /// are written.
        /// </summary>
        private void StoreUnitChunkInfoInSameThread()
        {
            long frameStart  = AcqController.MeaStreamChunkStartPosition;
            long frameEnd    = _firstFrameToStore;

            // Frames at the head of the chunk that come before the start frame. It is 0 once the
            // chunk starts at or after the start frame.
            int notUsedFrames = frameStart < frameEnd ? (int)(_firstFrameToStore - AcqController.MeaStreamChunkStartPosition) : 0;
            int writeChunkSize = this.receivedData.Length / _acqRawRecPartMask.NBytesAcqFrame - notUsedFrames;

            // Caps the final write: with NRecFrames 10000, 9500 stored and an 800-frame chunk,
            // only 500 frames are written.
            if (this._nStoredFrames + writeChunkSize > _recInfo.NRecFrames)
                writeChunkSize = (int)(_recInfo.NRecFrames - this._nStoredFrames);
            byte[] frameChunkWithoutUnselectedChs = _acqRawRecPartMask.GetMaskedBytes(receivedData, notUsedFrames, writeChunkSize);

            this._file.WriteRawData(this._recInfo.DeviceNumber, frameChunkWithoutUnselectedChs, writeChunkSize);

            this._nStoredFrames += writeChunkSize;
            // Exact equality is enough here, because the cap above prevents the total from
            // overshooting.
            if (this.IsSavingActive() && this._nStoredFrames == this._recInfo.NRecFrames)
                _finished = true;
        }
        

        /// <summary>
        /// Writes buffered spikes as one segment every CyclesPerFlush cycles, on every cycle once
        /// the end of the recording is near, or on the final call.
        /// </summary>
        private void StoreSpikes()
        {
            lock (LOCK)
            {
                if (!_spikes.IsFinalCycle)
                {
                    _spikes.CycleCounter++;
                    // With CyclesPerFlush 60, cycles 1 to 59 return here and cycle 60 writes. Near
                    // the end, the second condition fails, so every cycle writes.
                    if (_spikes.CycleCounter != _spikes.CyclesPerFlush && NFinishedFrames < _recInfo.NRecFrames - AcqController.SpikeDetMaxRemainderOnCycle)
                        return;
                }

                // On the final write with no spikes buffered, the segment start is set just before
                // the end, so a closing segment is still written.
                if (_spikes.IsFinalCycle && _spikes.DiscontinuityStart == -1)
                    _spikes.DiscontinuityStart = NFinishedFrames - 1;

                // When no spikes arrived during the flush period, nothing is written; only the
                // counter is reset.
                if (_spikes.DiscontinuityStart != -1)
                {
                    long start = _spikes.DiscontinuityStart;
                    long end = NFinishedFrames;
                    // The segment end is clamped to the recording length, because analysis can run
                    // past NRecFrames.
                    if (end > _recInfo.NRecFrames)
                        end = _recInfo.NRecFrames;
                    _file.WriteDiscontinuousData(_recInfo.DeviceNumber, start, end, _spikes.SpikeChTags, _spikes.SpikeTimeStamps);
                    for (int i = 0; i < _spikes.SpikeTimeStamps.Length; i++)
                    {
                        _spikes.SpikeTimeStamps[i].Clear();
                    }
                }

                _spikes.CycleCounter = 0;
                _spikes.DiscontinuityStart = -1;

                // For example, with NRecFrames 100000 and SpikeDetMaxRemainderOnCycle 500, the
                // recording is marked finished once analysis reaches relative frame 99500.
                if (IsSavingActive() && NFinishedFrames >= _recInfo.NRecFrames - AcqController.SpikeDetMaxRemainderOnCycle)
                    _finished = true;
            }
        }


        /// <summary>
        /// Receives each spike analysis cycle. Spikes are only buffered, never written here. They
        /// are converted to offsets from the start frame and kept if they fall between 0 and
        /// NRecFrames inclusive.
        /// </summary>
        public void SignalAnalyzerManager_SpikeAnalysisCycleCompleted(object sender, SignalAnalyzer.SpikeAnalysisCycleCompletedEventArgs e)
        {
            // Events that arrive before the first storing cycle or after cleanup are ignored
            // entirely, including for progress.
            if (_isStoring)
            {
                this._nFinishedFrames = e.ToMeaStreamPosExclusive;
                if (e.SpikesFound)
                {
                    if (_recInfo.SpikeDetParams.Algorithm != SpikeDetectionAlgorithm.SaturationDetection)
                    {
                        if (_spikes.DiscontinuityStart == -1)
                        {
                            // The segment starts at the first analysis range containing spikes
                            // since the last flush.
                            _spikes.DiscontinuityStart = e.FromMeaStreamPosInclusive - _firstFrameToStore;
                        }
                        for (int i = 0; i < e.ChTags.Length; i++)
                        {
                            int index = _spikes.SpikeChTags.OnSortedIndexOf(e.ChTags[i]);
                            for (int j = 0; j < e.ChSpikeTimeStamps[i].Count; j++)
                            {
                                if (e.ChSpikeTimeStamps[i][j] - _firstFrameToStore >= 0 && e.ChSpikeTimeStamps[i][j] - _firstFrameToStore <= _recInfo.NRecFrames)
                                    this._spikes.SpikeTimeStamps[index].Add(e.ChSpikeTimeStamps[i][j] - _firstFrameToStore);
                            }
                        }
                    }
                    else
                    {
                        if (_spikes.DiscontinuityStart == -1)
                        {
                            _spikes.DiscontinuityStart = e.FromMeaStreamPosInclusive - _firstFrameToStore;
                        }
                        for (int i = 0; i < e.ChTags.Length; i++)
                        {
                            int index = _spikes.SpikeChTags.OnSortedIndexOf(e.ChTags[i]);
                            // Saturation detection reports pairs of start and exclusive end
                            // frames, and every frame in each range is buffered. For example, the
                            // pair (1200, 1203) with start frame 1000 adds 200, 201 and 202.
                            for (int j = 0; j < e.ChSpikeTimeStamps[i].Count; j += 2)
                            {
                                for (long k = e.ChSpikeTimeStamps[i][j]; k < e.ChSpikeTimeStamps[i][j + 1]; k++)
                                {
                                    if (k - _firstFrameToStore >= 0 && k - _firstFrameToStore <= _recInfo.NRecFrames)
                                        this._spikes.SpikeTimeStamps[index].Add(k - _firstFrameToStore);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignored until setup has created a file. The call passes -1 and StreamType.Null to the
        /// file.
        /// </summary>
        public void SetExperimentNotes(ExpNotes expNotes)
        {
            if (_file != null)
                _file.StoreAdditionalInformation(expNotes, -1, StreamType.Null);
        }


        public void SignalAnalyzerManager_RawRangesFound(object sender, SignalAnalyzer.RawRangesEventArgs e)
        {
            this._chRangeFoundTags = e.ChTags;
            this._fromRangeFoundMeaStreamPosInclusive = e.FromMeaStreamPosInclusive;
            this._chSparseRangeArray = e.SparseRangeArrays;
        }
        #endregion Private Methods


        #region Events

        private EventHandler<CancelEventArgs> _eventStartStoring;
        /// <summary>
        /// Lock-free subscription: the new delegate is swapped in only if the field still holds the
        /// one read. Otherwise the loop retries with the current value, so concurrent adds and
        /// removes are not lost.
        /// </summary>
        public event EventHandler<CancelEventArgs> StartStoring
        {
            add
            {
                EventHandler<CancelEventArgs> curHandler;
                EventHandler<CancelEventArgs> initialHandler = _eventStartStoring;
                do
                {
                    curHandler = initialHandler;
                    EventHandler<CancelEventArgs> newHandler = (EventHandler<CancelEventArgs>)Delegate.Combine(curHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref _eventStartStoring, newHandler, curHandler);
                } while (curHandler != initialHandler);
            }
            remove
            {
                EventHandler<CancelEventArgs> curHandler;
                EventHandler<CancelEventArgs> initialHandler = _eventStartStoring;
                do
                {
                    curHandler = initialHandler;
                    EventHandler<CancelEventArgs> newHandler = (EventHandler<CancelEventArgs>)Delegate.Remove(curHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref _eventStartStoring, newHandler, curHandler);
                } while (curHandler != initialHandler);
            }
        }
        
        private void OnStartStoring(CancelEventArgs e)
        {
            // Copying the field first means a concurrent unsubscribe cannot make it null between
            // the check and the call.
            EventHandler<CancelEventArgs> handler = _eventStartStoring;
            if (handler != null)
                handler(this, e);
        }

        private EventHandler<FinishedStoringEventArgs> _eventFinishedStoring;
        public event EventHandler<FinishedStoringEventArgs> FinishedStoring
        {
            add
            {
                EventHandler<FinishedStoringEventArgs> curHandler;
                EventHandler<FinishedStoringEventArgs> initialHandler = _eventFinishedStoring;
                do
                {
                    curHandler = initialHandler;
                    EventHandler<FinishedStoringEventArgs> newHandler = (EventHandler<FinishedStoringEventArgs>)Delegate.Combine(curHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref _eventFinishedStoring, newHandler, curHandler);
                } while (curHandler != initialHandler);
            }
            remove
            {
                EventHandler<FinishedStoringEventArgs> curHandler;
                EventHandler<FinishedStoringEventArgs> initialHandler = _eventFinishedStoring;
                do
                {
                    curHandler = initialHandler;
                    EventHandler<FinishedStoringEventArgs> newHandler = (EventHandler<FinishedStoringEventArgs>)Delegate.Remove(curHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref _eventFinishedStoring, newHandler, curHandler);
                } while (curHandler != initialHandler);
            }
        }

        /// <summary>
        /// Payload of the per-cycle progress event: the frame count from NStoredFrames, the file
        /// length in bytes and the drive's free space.
        /// </summary>
        public class StoreProgressChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets the NStoredFrames.
            /// </summary>
            public long NStoredFrames { get; private set; }
            public long FileLength { get; private set; }
            public long AvailableFreeSpace { get; private set; }

            public StoreProgressChangedEventArgs(long nStoredFrames, long fileLength, long availableFreeSpace)
            {
                this.NStoredFrames = nStoredFrames;
                this.FileLength = fileLength;
                this.AvailableFreeSpace = availableFreeSpace;
            }
        }
        private EventHandler<StoreProgressChangedEventArgs> _eventStoreProgressChanged;
        public event EventHandler<StoreProgressChangedEventArgs> StoreProgressChanged
        {
            add
            {
                EventHandler<StoreProgressChangedEventArgs> curHandler;
                EventHandler<StoreProgressChangedEventArgs> initialHandler = _eventStoreProgressChanged;
                do
                {
                    curHandler = initialHandler;
                    EventHandler<StoreProgressChangedEventArgs> newHandler = (EventHandler<StoreProgressChangedEventArgs>)Delegate.Combine(curHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref _eventStoreProgressChanged, newHandler, curHandler);
                } while (curHandler != initialHandler);
            }
            remove
            {
                EventHandler<StoreProgressChangedEventArgs> curHandler;
                EventHandler<StoreProgressChangedEventArgs> initialHandler = _eventStoreProgressChanged;
                do
                {
                    curHandler = initialHandler;
                    EventHandler<StoreProgressChangedEventArgs> newHandler = (EventHandler<StoreProgressChangedEventArgs>)Delegate.Remove(curHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref _eventStoreProgressChanged, newHandler, curHandler);
                } while (curHandler != initialHandler);
            }
        }

        private void OnStoreProgressChanged(StoreProgressChangedEventArgs e)
        {
            EventHandler<StoreProgressChangedEventArgs> handler = _eventStoreProgressChanged;
            if (handler != null)
                handler(this, e);
        }

        public class FinishedStoringEventArgs : EventArgs
        {

            /// <summary>
            /// One shared instance is reused for every successful finish.
            /// </summary>
            public static readonly FinishedStoringEventArgs Success = new FinishedStoringEventArgs(true);

            public readonly bool Successfull;
            public readonly bool Cancelled;
            public readonly string Error;

            /// <summary>
            /// Failure with a message; Cancelled stays false.
            /// </summary>
            public FinishedStoringEventArgs(string error)
            {
                Successfull = false;
                Error = error;
            }

            public FinishedStoringEventArgs(bool successfull, string error = null, bool cancelled = false)
            {
                Successfull = successfull;
                Error = error;
                Cancelled = cancelled;
            }
        }

        private void OnFinishedStoring(FinishedStoringEventArgs e)
        {
            EventHandler<FinishedStoringEventArgs> handler = _eventFinishedStoring;
            if (handler != null)
                handler(this, e);
        }
        #endregion Events

        #region DataReceiver
        /// <summary>
        /// The scheduler calls the returned method once per acquisition cycle, and everything this
        /// class writes happens inside that call.
        /// </summary>
        public override Action ConsumeCycleTarget()
        {
            return this.OnStoreInSameThreadScheduled;
        }

        /// <summary>
        /// One shared no-op, because nothing needs to run before consumption.
        /// </summary>
        private static Action _preConsumeCycleProc = () => { };
        public override Action PreConsumeTarget()
        {
            return _preConsumeCycleProc;
        }
        #endregion DataReceiver
    }
}
