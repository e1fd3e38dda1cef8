/*
 * Runs a per-device schedule of signal analyses over recorded multi-channel data: baseline noise
 * (std and mean), artifact detection, spike detection and burst detection. The constructors fill
 * parallel arrays indexed by device (results, recording info, processing parameters, devices,
 * scheduled analyses, channels per analysis). StartAnalysis walks these arrays device by device
 * and sends each scheduled analysis to a Compute method, which reads raw data through Device,
 * writes into that device's MeaResults and raises progress and completion events. Pause and abort
 * requests arrive through the ProcessStatus setter and reach the work loops through a
 * PauseTokenSource and a CancellationTokenSource that are checked between steps. Static helpers
 * evaluate noise, extract spike waveforms, and run a BackgroundWorker that rebuilds a
 * DeviceControl's spike trains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.DataStorage;
using CybeNix.DataSupport;
using CybeNix.Diagnostic;
using CybeNix.GUI;
using CybeNix.GUI.Forms;
using CybeNix.GUI.UserControls;

namespace CybeNix.DataProcessing
{
    #region Class: ProcessingManager 

    /// <summary>
    /// One instance processes its devices one after another; deviceIndex and analysisIndex mark the
    /// current position, and the Compute methods and event handlers read them to pick which
    /// device's arrays to use.
    /// </summary>
    public class ProcessingManager
    {
        #region Public variables

        /// <summary>
        /// The value is copied into every event argument this class builds, and
        /// AvsStepForwardOnAnalysis stamps it onto arguments made by SignalAnalyzer, so listeners
        /// that watch several managers can tell which one is reporting.
        /// </summary>
        public byte ThreadIndex
        {
            get { return threadIndex; }
            set { threadIndex = value; }
        }

        /// <summary>
        /// Write-only: the stored status is read by PauseThreadIfRequested and StartAnalysis.
        /// Aborted, Paused and Running also drive the pause and cancel sources; any other value is
        /// only stored and forwarded.
        /// </summary>
        public ProcessStatus ProcessStatus
        {
            set
            {
                // Store the new status
                processStatus = value;

                // Forward the status to the chunk loader, if any
                if (chunkLoader != null)
                {
                    // chunkLoader is non-null only while ComputeArtifactDetection() is waiting for
                    // its data, so only loading in progress at that moment receives the new
                    // status.
                    chunkLoader.ProcessStatus = value;
                }

                // If new status is Cancelled, then release the paused thread and cancel the analysis
                if (processStatus == ProcessStatus.Aborted)
                {
                    // UnPause comes before Cancel so that a thread held in the pause wait is
                    // released and can then observe the cancellation at its next check.
                    pauseSource.UnPause();
                    cancelSource.Cancel();
                }

                // If new status is Paused, then pause the analysis
                if (processStatus == ProcessStatus.Paused)
                {
                    pauseSource.Pause();
                }

                // If new status is Running, then unpause (resume) the analysis
                if (processStatus == ProcessStatus.Running)
                {
                    pauseSource.UnPause();
                }
            }
        }

        /// <summary>
        /// Returns the array held by the instance, so callers see each device's results as the
        /// analyses write into them.
        /// </summary>
        public MeaResults[] MeaResults
        {
            get { return allMeaResults; }
        }
        #endregion

        #region Private variables

        /// <summary>
        /// Index into all the per-device arrays. StartAnalysis advances it after each device's
        /// list, and the spike detection finish handler reads it when the analyzer reports
        /// completion.
        /// </summary>
        short deviceIndex;
        /// <summary>
        /// Number of devices to process. It is 1 or the input array length, but stays 0 in the
        /// parameterless and two-argument constructors, so StartAnalysis then has nothing to do.
        /// </summary>
        short nDevices;
        Device[] devices;
        /// <summary>
        /// Per-device results. The Compute methods write into the dictionaries and arrays of the
        /// entry at deviceIndex.
        /// </summary>
        MeaResults[] allMeaResults;
        MeaRecInfo[] allMeaRecInfos;
        /// <summary>
        /// Built from each MeaResults.ProcessingParams at construction. Artifact detection can add
        /// or remove reference channels in it, and spike detection replaces its channel list.
        /// </summary>
        ProcessingParameters[] allProcessingParams;
        /// <summary>
        /// Ordered list of analyses per device. StartAnalysis runs them in list order, so an
        /// analysis that needs another's output must come after it.
        /// </summary>
        List<AnalysesType>[] scheduledAnalyses;
        /// <summary>
        /// Channels per analysis per device. StdAndMean, SpikeDetection and BurstDetection are
        /// skipped without any event when their key is missing. Artifact detection reads the
        /// StdAndMean entry when it picks channels automatically.
        /// </summary>
        Dictionary<AnalysesType, ChCoord[]>[] scheduledChs;
        /// <summary>
        /// When true, an artifact detection that finds nothing is accepted without asking the user
        /// and without cancelling the run.
        /// </summary>
        bool skipArtifactErrors;

        /// <summary>
        /// Position within the current device's list. It starts at -1, so GetNextIndex returns 0
        /// before the first analysis. The for loop in StartAnalysis writes this field directly so
        /// the progress helpers follow it.
        /// </summary>
        short analysisIndex = -1;

        /// <summary>
        /// Filled by ComputeChunksNum, which also returns its length.
        /// </summary>
        TimeInterval[] chunkIntervals;

        ProcessStatus processStatus;
        byte threadIndex;

        /// <summary>
        /// Created fresh by each ComputeArtifactDetection() call and set back to null once the wait
        /// for data ends.
        /// </summary>
        ChunkLoader<short> chunkLoader;
        /// <summary>
        /// Set by chunkLoader_LoadingFinished and polled by ComputeArtifactDetection(). The
        /// detection overload clears it so the next call waits for fresh data instead of reusing
        /// old data.
        /// </summary>
        Dictionary<ChCoord, short[]> loadedChData;

        /// <summary>
        /// Set to true before loading starts. The LoadingFinished handler stores the loader's
        /// outcome here, and a false value ends the polling loop without data.
        /// </summary>
        bool loadingSucceeded;


        /// <summary>
        /// Number of progress steps the chunk loader reports. It is set only when
        /// GetAnalysisStepCount counts ArtifactDetection, and it offsets the per-channel progress
        /// values reported after loading. With several devices it holds the value from the last
        /// device counted.
        /// </summary>
        int artifactLoadingSteps;

        /// <summary>
        /// One source per instance, and nothing in this class resets it. Once cancelled, every
        /// later cancellation check in this instance sees the cancellation, including checks for
        /// later devices.
        /// </summary>
        CancellationTokenSource cancelSource = new CancellationTokenSource();
        /// <summary>
        /// Taken from Locker.LockerObj rather than created per instance. SendAnalysisPerformedEvent
        /// locks on it while raising AnalysisPerformed.
        /// </summary>
        object lockerObj = Locker.LockerObj;
        /// <summary>
        /// Paused by the setter and by PauseThreadIfRequested, and unpaused by the setter. Its
        /// token is also handed to SignalAnalyzer so spike detection can be paused.
        /// </summary>
        PauseTokenSource pauseSource = new PauseTokenSource();

        #endregion

        #region Events

        // Declare the delegates (how they are called)
        public delegate void AnalysisPerformedEventHandler(AnalysisPerformedEventArgs e);
        /// <summary>
        /// Raised once per device after its scheduled list ends, unless cancellation was requested.
        /// </summary>
        public delegate void AllScheduledAnalysesPerformedEventHandler(AllScheduledAnalysesPerformedEventArgs e);
        public delegate void OperationCompletedEventHandler(OperationCompletedEventArgs e);
        /// <summary>
        /// Progress steps are counted within one analysis; GetAnalysisStepCount gives the total a
        /// listener should expect for each type.
        /// </summary>
        public delegate void StepForwardOnAnalysisEventHandler(StepForwardOnAnalysisEventArgs e);

        // This public event can be used by other objects to tell if an analysis is performed
        public event AnalysisPerformedEventHandler AnalysisPerformed;

        // This public event can be used by other objects to tell if ALL the scheduled analyses are performed
        public event AllScheduledAnalysesPerformedEventHandler AllScheduledAnalysesPerformed;

        // This public event can be used by other objects to follow the progress of an analysis
        public event StepForwardOnAnalysisEventHandler StepForwardOnAnalysis;

        // The class used to provide event argument for StepForwardOnAnalysis event

        public class StepForwardOnAnalysisEventArgs : EventArgs
        {
            byte threadIndex;
            AnalysesType analysisType;
            int stepsCompleted;

            /// <summary>
            /// Has a setter, unlike the other properties, so that AvsStepForwardOnAnalysis can
            /// stamp this manager's index onto arguments built by SignalAnalyzer.
            /// </summary>
            public byte ThreadIndex { get { return threadIndex; } set { threadIndex = value; } }

            public AnalysesType AnalysisType { get { return analysisType; } }

            /// <summary>
            /// Cumulative count within the current analysis, not an increment. For example,
            /// StdAndMean reports 1, 2, … per trial and then OFFLINE_NUMBER_OF_TRIALS + 1 at the
            /// end, which matches its count in GetAnalysisStepCount.
            /// </summary>
            public int StepsCompleted { get { return stepsCompleted; } }

            public StepForwardOnAnalysisEventArgs(byte threadIndex, AnalysesType analysisType, int stepsCompleted)
            {
                this.threadIndex = threadIndex;
                this.analysisType = analysisType;
                this.stepsCompleted = stepsCompleted;
            }

            /// <summary>
            /// Leaves ThreadIndex at 0 and AnalysisType at the enum's default value; a receiver
            /// such as AvsStepForwardOnAnalysis fills in the thread index.
            /// </summary>
            public StepForwardOnAnalysisEventArgs(int stepsCompleted)
            {
                this.stepsCompleted = stepsCompleted;
            }
        }

        // The class used to provide event argument for AnalysisPerformed event

        public class AnalysisPerformedEventArgs : EventArgs
        {
            public readonly byte ThreadIndex;
            public readonly AnalysesType AnalysisType;
            public readonly ProcessResult AnalysisResult;
            /// <summary>
            /// Set only by the catch block in StartAnalysis; every other AnalysisPerformed event
            /// leaves it null.
            /// </summary>
            public readonly Exception Exception;

            public AnalysisPerformedEventArgs(byte threadIndex, AnalysesType analysisType, ProcessResult analysisResult, Exception exception = null)
            {
                this.ThreadIndex = threadIndex;
                this.AnalysisType = analysisType;
                this.AnalysisResult = analysisResult;
                this.Exception = exception;
            }
        }

        // The class used to provide event argument for AllScheduledAnalysesPerformed event

        public class AllScheduledAnalysesPerformedEventArgs : EventArgs
        {
            byte threadIndex;
            /// <summary>
            /// True when the device that just finished was the last one, because StartAnalysis
            /// compares the already incremented deviceIndex with nDevices.
            /// </summary>
            bool isLastAnalysis;

            public byte ThreadIndex { get { return threadIndex; } }
            public bool IsLastAnalysis { get { return isLastAnalysis; } }

            public AllScheduledAnalysesPerformedEventArgs(byte threadIndex, bool isLastAnalysis)
            {
                this.threadIndex = threadIndex;
                this.isLastAnalysis = isLastAnalysis;
            }
        }

        // The class used to provide event argument for OperationCompleted event

        public class OperationCompletedEventArgs : EventArgs
        {
            object data;
            bool aborted;

            public object Data { get { return data; } }
            public bool Aborted { get { return aborted; } }

            public OperationCompletedEventArgs(object data, bool aborted)
            {
                this.data = data;
                this.aborted = aborted;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Leaves every array null and nDevices 0. Such an instance can still run the members that
        /// take all their inputs as arguments, such as ArtifactDetection,
        /// SlidingWindowDifferentialThreshold, HardThresholdSpikeDetection and the
        /// PreciseTimingSpikeDetection overloads without updateRate.
        /// </summary>
        public ProcessingManager()
        {
        }

        /// <summary>
        /// Fills only the results and recording info for device 0. That is enough for members that
        /// read allMeaRecInfos[deviceIndex], such as MergeSpikes and the adaptive
        /// PreciseTimingSpikeDetection overloads, but nDevices stays 0, so StartAnalysis runs
        /// nothing.
        /// </summary>
        public ProcessingManager(MeaResults meaResults, MeaRecInfo meaRecInfo)
        {
            // Only one MEA device
            allMeaResults = new MeaResults[] { meaResults };
            allMeaRecInfos = new MeaRecInfo[] { meaRecInfo };
        }

        /// <summary>
        /// Single device and single analysis: the one key of chsToAnalyze becomes the whole
        /// schedule. The status starts as Running, so PauseThreadIfRequested does not pause before
        /// the first analysis.
        /// </summary>
        public ProcessingManager(MeaResults meaResults, MeaRecInfo meaRecInfo, Device device,
            Dictionary<AnalysesType, ChCoord[]> chsToAnalyze)
        {
            // Only one EO
            nDevices = 1;

            // Only one MEA device
            allMeaResults = new MeaResults[] { meaResults };
            // The parameters object is taken from the results, so changes made by artifact or
            // spike detection land in meaResults.ProcessingParams.
            allProcessingParams = new ProcessingParameters[] { meaResults.ProcessingParams };
            allMeaRecInfos = new MeaRecInfo[] { meaRecInfo };

            devices = new Device[] { device };

            // Check that chsToAnalyze only contains one key
            if (chsToAnalyze.Count != 1)
                throw new ArgumentException("This ProcessingManage constructor doesn't allow multiple analysis.");

            scheduledChs = new Dictionary<AnalysesType, ChCoord[]>[] { chsToAnalyze };

            AnalysesType[] analysesType = new AnalysesType[1];
            // Copying the key collection into a one-element array is how the single key is
            // extracted; the Count check above guarantees exactly one key.
            chsToAnalyze.Keys.CopyTo(analysesType, 0);
                                  
            List<AnalysesType> analysesToPerform = new List<AnalysesType>();
            analysesToPerform.Add(analysesType[0]);
            scheduledAnalyses = new List<AnalysesType>[] { analysesToPerform };

            skipArtifactErrors = false;

            processStatus = ProcessStatus.Running;
        }

        /// <summary>
        /// Single device with an explicit order. chsToAnalyze may hold keys for analyses not in the
        /// list. When ArtifactDetection is scheduled with the Auto algorithm, the map also needs a
        /// StdAndMean entry, because the channel choice and the step count read it.
        /// </summary>
        public ProcessingManager(MeaResults meaResults, MeaRecInfo meaRecInfo, Device device,
            List<AnalysesType> analysesToPerform, Dictionary<AnalysesType, ChCoord[]> chsToAnalyze)
        {
            // Only one EO
            nDevices = 1;

            allMeaResults = new MeaResults[] { meaResults };
            allProcessingParams = new ProcessingParameters[] { meaResults.ProcessingParams };
            allMeaRecInfos = new MeaRecInfo[] { meaRecInfo };
            devices = new Device[] { device };

            scheduledChs = new Dictionary<AnalysesType, ChCoord[]>[] { chsToAnalyze };
            scheduledAnalyses = new List<AnalysesType>[] { analysesToPerform };

            skipArtifactErrors = false;
            processStatus = ProcessStatus.Running;
        }

        public ProcessingManager(MeaResults[] meaResults, MeaRecInfo[] meaRecInfo, Device[] device,
            List<AnalysesType>[] analysesToPerform, Dictionary<AnalysesType, ChCoord[]>[] chsToAnalyze, bool skipArtifactDetectionError)
        {
            // Checks meaRecInfo, device and chsToAnalyze against the length of meaResults; each
            // index i across these arrays must describe the same device.
            if (meaResults.Length != meaRecInfo.Length || meaResults.Length != device.Length || meaResults.Length != chsToAnalyze.Length)
                throw new ArgumentException("Arrays passed as parameters for ProcessingManager should have same length.");

            // The device count comes from the array length, cast to short to match the field.
            nDevices = (short)meaResults.Length;
            allMeaResults = meaResults;
            allProcessingParams = new ProcessingParameters[meaResults.Length];
            // Collects the parameter object of each result so the algorithm settings can be read
            // per device without going through MeaResults.
            for (int i = 0; i < allProcessingParams.Length; i++)
                allProcessingParams[i] = meaResults[i].ProcessingParams;
            allMeaRecInfos = meaRecInfo;
            devices = device;
            scheduledChs = chsToAnalyze;
            scheduledAnalyses = analysesToPerform;
            // processStatus is not set here, so it keeps its enum default until the ProcessStatus
            // setter is used.
            skipArtifactErrors = skipArtifactDetectionError;
        }

        #endregion

        #region Processing Methods

        /// <summary>
        /// Runs every scheduled analysis for every device in order, on the calling thread. Before
        /// each analysis it honours pause and abort. After each device it raises
        /// AllScheduledAnalysesPerformed, unless cancelled. If cancellation happened at any point,
        /// it raises a final AnalysisPerformed with AnalysesType.Unknown, which
        /// SendAnalysisPerformedEvent reports as UserAborted.
        /// </summary>
        public void StartAnalysis()
        {
            // One try around the whole run: an exception in any analysis stops the remaining
            // analyses of all devices.
            try
            {
                // Devices are taken from index 0 every time, so calling StartAnalysis again
                // restarts the schedule, but with the same cancellation source.
                deviceIndex = 0;
                while (deviceIndex < nDevices)
                {
                    for (analysisIndex = 0; analysisIndex < scheduledAnalyses[deviceIndex].Count; analysisIndex++)
                    {
                        // Checked before each analysis rather than inside it, so an analysis
                        // without its own checks finishes before a pause or abort takes effect.
                        PauseThreadIfRequested();
                        // The break only leaves the current device's list. The outer loop still
                        // advances deviceIndex, and for each later device the first iteration
                        // breaks again because the cancellation stays requested.
                        if (cancelSource.IsCancellationRequested)
                            break;

                        // Types with no case here, such as SpikeSorting, do no work and raise no
                        // event.
                        switch (scheduledAnalyses[deviceIndex][analysisIndex])
                        {
                            case AnalysesType.StdAndMean:
                                // A missing channel key means the analysis was listed without
                                // channels; it is skipped and no AnalysisPerformed event is raised
                                // for it.
                                if (scheduledChs[deviceIndex].ContainsKey(AnalysesType.StdAndMean))
                                {
                                    ComputeSignalStdAndMean();
                                    SendAnalysisPerformedEvent(AnalysesType.StdAndMean);
                                }
                                break;
                            case AnalysesType.ArtifactDetection:
                                bool artifactDetectionStatus = false;
                                // Returns false when loading failed or when no artifacts were
                                // found and the user declined to go on.
                                artifactDetectionStatus = ComputeArtifactDetection();
                                // A failed detection stops the run only when errors are not being
                                // skipped and the run was not already aborted; with
                                // skipArtifactErrors true the run continues to the next analysis.
                                if (artifactDetectionStatus == false && skipArtifactErrors == false && processStatus != ProcessStatus.Aborted)
                                {
                                    cancelSource.Cancel();

                                    // Don't send the event when the analysis has been programmed
                                    // to be skipped or the process has been cancelled
                                    if (AnalysisPerformed != null)
                                    {
                                        // On this path listeners first receive this UserAborted
                                        // event, and then the one raised by
                                        // SendAnalysisPerformedEvent below, which also reports
                                        // UserAborted because cancellation is now requested.
                                        AnalysisPerformed(new AnalysisPerformedEventArgs(threadIndex, AnalysesType.ArtifactDetection,
                                            ProcessResult.UserAborted));
                                    }
                                }
                                // Raised whatever the detection returned. It reports Successful
                                // unless cancellation has been requested, so a skipped failure is
                                // reported as Successful.
                                SendAnalysisPerformedEvent(AnalysesType.ArtifactDetection);
                                break;
                            case AnalysesType.SpikeDetection :
                                if (scheduledChs[deviceIndex].ContainsKey(AnalysesType.SpikeDetection))
                                {
                                    ComputeSpikeDetection();
                                    SendAnalysisPerformedEvent(AnalysesType.SpikeDetection);
                                }
                                break;
                            case AnalysesType.BurstDetection:
                                if (scheduledChs[deviceIndex].ContainsKey(AnalysesType.BurstDetection))
                                {
                                    ComputeBurstDetection();
                                    SendAnalysisPerformedEvent(AnalysesType.BurstDetection);
                                }
                                break;
                            case AnalysesType.NetBurstDetection:
                                // NetBurstDetection and Unknown produce no work and no event.
                                break;
                            case AnalysesType.Unknown:
                                break;
                        }
                    }

                    // Incremented before the event so that IsLastAnalysis is true after the final
                    // device: with nDevices 2, finishing device 1 makes deviceIndex 2, which
                    // equals nDevices.
                    deviceIndex++;

                    if (AllScheduledAnalysesPerformed != null && !cancelSource.IsCancellationRequested)
                    {
                        AllScheduledAnalysesPerformed(new AllScheduledAnalysesPerformedEventArgs(threadIndex, (deviceIndex == nDevices)));
                    }
                }

                // A single extra event after all devices tells listeners the run ended by
                // cancellation rather than completion.
                if (cancelSource.IsCancellationRequested)
                {
                    SendAnalysisPerformedEvent(AnalysesType.Unknown);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported with type Cancelled and
                // ProcessResult.UnableToAccomplish, never rethrown.
                AppMessagesManager.Instance.AddException(ex);

                // This path raises the event without taking lockerObj, unlike
                // SendAnalysisPerformedEvent.
                if (AnalysisPerformed != null)
                {
                    AnalysisPerformed(new AnalysisPerformedEventArgs(threadIndex, AnalysesType.Unknown,
                        ProcessResult.UnableToAccomplish, ex));
                }
            }
        }

        /// <summary>
        /// This method is for internal use only. Provides details at the analysis level:
        /// number of steps of each scheduled analysis and their total.
        /// </summary>
        /// <param name="nTasks">The number of steps for each of the analyses in the list of analyses</param>
        /// <returns>The total number of steps</returns>
        internal int CountAnalysisSteps(out Dictionary<AnalysesType, int>[] nTasks)
        {
            // Sums the step counts of every scheduled analysis of every device. Counting
            // ArtifactDetection has a side effect: it sets artifactLoadingSteps, which later
            // progress reports depend on. If a list repeats a type, the dictionary keeps one entry
            // but the total adds the count twice.
            Dictionary<AnalysesType, int>[] tasks = new Dictionary<AnalysesType, int>[nDevices];
            // The out parameter refers to the same array that the loop fills, so the caller sees
            // every per-device dictionary.
            nTasks = tasks;
            int total = 0;
            for (int index1 = 0; index1 < nDevices; index1++)
            {
                tasks[index1] = new Dictionary<AnalysesType, int>();
                foreach (AnalysesType analysis in scheduledAnalyses[index1])
                {
                    tasks[index1][analysis] = GetAnalysisStepCount(index1, analysis);
                    total += tasks[index1][analysis];
                }
            }
            return total;
        }

        /// <summary>
        /// This method retrieves the index of the next analysis in the list of the device which performs it
        /// </summary>
        /// <param name="idMeaResult">The index of the device which performs the next analysis</param>
        /// <returns>A zero-based analysis index, -1 when no analysis is left</returns>
        private int GetNextIndex(out int idMeaResult)
        {
            // Works from the current position. For example, with device 0 holding 3 analyses and
            // analysisIndex 2, nextIndex 3 equals the count, so the result moves to device 1 and
            // index 0 when nDevices is 2, or to -1 when nDevices is 1. Before the run starts,
            // analysisIndex -1 gives 0.
            idMeaResult = deviceIndex;
            int nextIndex = analysisIndex + 1;
            // Still inside the current device's list, so the device index stays as it is.
            if (nextIndex != scheduledAnalyses[idMeaResult].Count)
                return nextIndex;

            // Past the end of this device's list, so the next analysis is the first one of the
            // following device, if there is one.
            idMeaResult = idMeaResult + 1;
            if (idMeaResult < nDevices)
                return 0;

            return -1;
        }


        /// <summary>
        /// Builds a caption for the next analysis from the AnalysisAttribute on its enum member.
        /// The caption gets a device-name prefix only when several devices are processed. Here ch
        /// holds the analysis index and index holds the device index returned by GetNextIndex.
        /// </summary>
        internal string BuildAnalysisLabel()
        {
            string taskDescription = "";
            int index;
            int ch = GetNextIndex(out index);
            // An empty string means no analysis is left.
            if (ch == -1)
                return taskDescription;

            if (nDevices > 1)
                taskDescription = devices[index].MeaRecInfo.DeviceName + " - ";
            // Reflection finds the enum field whose name matches the value, so every AnalysesType
            // member reached here needs an AnalysisAttribute for the Caption read below.
            System.Reflection.FieldInfo field = scheduledAnalyses[index][ch].GetType().GetField(
                scheduledAnalyses[index][ch].ToString());
            AnalysisAttribute aa = (AnalysisAttribute)System.Attribute.GetCustomAttribute(
                field, typeof(AnalysisAttribute));
            taskDescription += aa.Caption;
            return taskDescription;
        }

        /// <summary>
        /// Retrieves the type of the next analysis to be performed. Returns AnalysesType.Unknown when none is left.
        /// </summary>
        internal AnalysesType GetNextAnalysisType()
        {
            // Unknown doubles as the "nothing left" answer, since GetNextIndex reports -1 after
            // the last analysis of the last device.
            AnalysesType analysesType = AnalysesType.Unknown;

            int index;
            int nextIndex = GetNextIndex(out index);
            if (nextIndex == -1)
                return analysesType;

            return scheduledAnalyses[index][nextIndex];
        }

        /// <summary>
        /// Calculates the number of steps of the next analysis to be performed
        /// </summary>
        /// <returns>Returns the number of steps, 0 when no analysis is left</returns>
        internal int GetNextAnalysisSteps()
        {
            // ch here holds a step count, not a channel; it stays 0 when no analysis is left.
            int ch = 0;
            int idMeaResult;
            int nextIndex = GetNextIndex(out idMeaResult);

            if (nextIndex != -1)
                ch = GetAnalysisStepCount(idMeaResult, scheduledAnalyses[idMeaResult][nextIndex]);

            return ch;
        }

        /// <summary>
        /// This method retrieves the number of processing tasks (individual execution steps) in a given analyses pipeline
        /// </summary>
        /// <param name="DeviceIndex">The index of the Device/MeaResults instance for which this ProcessingManager instance execute the analysis</param>
        /// <param name="AnalysisType">The type of analysis to be performed</param>
        /// <returns>The number of tasks that the analysis consists in</returns>
        internal int GetAnalysisStepCount(int DeviceIndex, AnalysesType AnalysisType)
        {
            // Must match the progress values each Compute method reports. StdAndMean gives trials
            // + 1 because one step is reported per trial plus a final one. SpikeSorting and
            // BurstDetection give one step per channel. Types with no case count 0.
            int tasks = 0;
            switch (AnalysisType)
            {
                case AnalysesType.StdAndMean:
                    // The extra step is the final report that ComputeSignalStdAndMean raises after
                    // the outlier pass.
                    tasks = ConstAlgorithms.StdAndMeanDefault.OFFLINE_NUMBER_OF_TRIALS + 1; break;
                case AnalysesType.ArtifactDetection :
                    // A separate loader over the whole recording is built only to ask how many
                    // steps loading will take; ComputeArtifactDetection() later loads through its
                    // own loader.
                    ChunkLoader<double> chLoader = new ChunkLoader<double>(devices[DeviceIndex]);
                    int offlineSaFramesPerChunk = chLoader.CalculateTotNumberOfSteps(0, devices[DeviceIndex].MeaRecInfo.NRecFrames);
                    tasks = offlineSaFramesPerChunk;
                    // Stored so that per-channel progress in ComputeArtifactDetection can continue
                    // from where loading progress stopped.
                    artifactLoadingSteps = tasks;
                    if (allProcessingParams[DeviceIndex].ArtifactDetParams.Algorithm == ArtifactDetectionAlgorithm.Manual)
                    {
                        // Manual mode adds 100 steps per reference channel. For example, 40
                        // loading steps and 3 reference channels give 340.
                        tasks += 100 * (allProcessingParams[DeviceIndex].ArtifactDetParams.ReferenceChs.Count);
                        break;
                    }
                    // Auto mode analyses at most 5 channels, matching the random pick in
                    // ComputeArtifactDetection(). For example, 12 StdAndMean channels count as 5,
                    // giving loading steps + 500.
                    int nOfChsToUse = scheduledChs[DeviceIndex][AnalysesType.StdAndMean].Length > 5 ? 5 : scheduledChs[DeviceIndex][AnalysesType.StdAndMean].Length;
                    tasks += 100 * nOfChsToUse;
                    break;
                case AnalysesType.SpikeDetection:
                    tasks = ConstAlgorithms.SpikeDetDefault.NUMBER_OF_STEPS; break;
                case AnalysesType.SpikeSorting:
                    // Reads the channel list for the type, so a scheduled type without a
                    // scheduledChs entry throws KeyNotFoundException here.
                    tasks = scheduledChs[DeviceIndex][AnalysesType.SpikeSorting].Length; break;
                case AnalysesType.BurstDetection:
                    tasks = scheduledChs[DeviceIndex][AnalysesType.BurstDetection].Length; break;
                case AnalysesType.NetBurstDetection:
                    tasks = 10; break;
            }
            return tasks;
        }

        /// <summary>
        /// The result depends on the cancellation state at the moment of raising, not on how the
        /// analysis went: any cancellation before this point turns every later event into
        /// UserAborted.
        /// </summary>
        private void SendAnalysisPerformedEvent(AnalysesType analysesType)
        {
            // Held while invoking the handlers, so handlers run under this lock and should not
            // wait on another thread that takes the same object.
            lock (lockerObj)
            {
                if (AnalysisPerformed != null)
                {
                    if (cancelSource.IsCancellationRequested)
                    {
                        AnalysisPerformed(new AnalysisPerformedEventArgs(threadIndex, analysesType, ProcessResult.UserAborted));
                    }
                    else
                    {
                        AnalysisPerformed(new AnalysisPerformedEventArgs(threadIndex, analysesType, ProcessResult.Successful));
                    }
                }
            }
        }

        /// <summary>
        /// Check whether the analysis has been cancelled and eventually pause the thread
        /// </summary>
        private void PauseThreadIfRequested()
        {
            // Reads the status once into a local. When it is Paused, control passes to
            // pauseSource.WaitUntillPaused, and the ProcessStatus setter calls UnPause when the
            // status becomes Running or Aborted.
            ProcessStatus status = processStatus;
            switch (status)
            {
                case ProcessStatus.Paused:
                    pauseSource.Pause();
                    pauseSource.WaitUntillPaused();
                    break;
            }
            // Reads the field again after any pause, so an abort requested while paused becomes
            // cancellation before the caller's cancellation check.
            if (processStatus == ProcessStatus.Aborted)
            {
                cancelSource.Cancel();
            }
        }

        /// <summary>
        /// Compute the number of file chunks where the raw file has to be splitted
        /// </summary>
        /// <returns>The number of chunks</returns>
        private int ComputeChunksNum(int DeviceIndex, AnalysesType AnalysisType, bool IsChunkPowerOfTwo, params int[] MinutesMargin)
        {
            // Splits the recording into frame intervals and stores them in chunkIntervals. When
            // artifact regions exist and the flag is set, the artifact regions are left out and
            // only the gaps between them are split.
            long lastFrame = devices[DeviceIndex].MeaRecInfo.NRecFrames;

            // Maximum chunk of raw data is defined to speed up the process, doesn't depend on maximum CBuffer size
            double maxChunkInBytes = 104857600;
            // Calculation the maximum number of frames to be analyzed in a batch
            int maxChunkInFrames = (int)Math.Floor(maxChunkInBytes / (devices[DeviceIndex].MeaRecInfo.RawNRecChs * 1 * 8 + devices[DeviceIndex].MeaRecInfo.RawNRecChs * 2 * 2));

            // Only the first value of the optional MinutesMargin argument is used; when none is
            // given, 0 is passed on.
            int _minutesMargin = 0;
            if (MinutesMargin.Length > 0)
                _minutesMargin = MinutesMargin[0];

            // Uses a plain split of [0, lastFrame] when the flag is false or there are no artifact
            // regions, so the margin is passed only on the gap path.
            if (IsChunkPowerOfTwo == false || allMeaResults[DeviceIndex].ArtifactRegions == null || allMeaResults[DeviceIndex].ArtifactRegions.Length == 0)
                chunkIntervals = Functions.GenerateIntervals(0, lastFrame, maxChunkInFrames, new long[0]);
            else
            {
                TimeInterval[] artifactRegions = allMeaResults[DeviceIndex].ArtifactRegions;
                List<TimeInterval> intervals = new List<TimeInterval>();
                long tempEnd = 0;
                // Regions are taken in array order and need ascending Begin values. For example,
                // regions [1000,1200] and [5000,5100] with 10000 frames produce the gaps [0,1000],
                // [1200,5000] and [5100,10000], each split separately.
                for (int i = 0; i < artifactRegions.Length; i++)
                {
                    intervals.AddRange(Functions.GenerateIntervals(tempEnd, artifactRegions[i].Begin, maxChunkInFrames, new long[] { _minutesMargin }));
                    tempEnd = artifactRegions[i].End;
                }
                intervals.AddRange(Functions.GenerateIntervals(tempEnd, lastFrame, maxChunkInFrames, new long[] { _minutesMargin }));
                chunkIntervals = intervals.ToArray();
            }
            return chunkIntervals.Length;
        }

        #region Static methods

        /// <summary>
        /// Reads nFrames samples of each channel starting at startFrame. It returns a two-element
        /// {std, mean} per channel, with both values 0 when Functions.ExistOutOfRange flags the
        /// channel's samples against the 409 and 3686 bounds.
        /// </summary>
        public static Dictionary<ChCoord, float[]> ManualEvaluateNoise(Device device, ChCoord[] chCoords, long startFrame, int nFrames)
        {
            short[][] rawSignal = device.GetRawDigitalData(chCoords, startFrame, nFrames);
            double[] stds = new double[rawSignal.Length];
            double[] means = new double[rawSignal.Length];
            // Each parallel iteration writes only its own slot of stds and means, so the
            // iterations share no element.
            Parallel.For(0, rawSignal.Length, (i) =>
            {
                if (!Functions.ExistOutOfRange(rawSignal[i], (short)409, (short)3686, false, false))
                    Functions.StandardDeviationdAndMean(rawSignal[i], out stds[i], out means[i]);
            });

            Dictionary<ChCoord, float[]> results = new Dictionary<ChCoord, float[]>();
            // The result is keyed by chCoords order, so the rows returned by GetRawDigitalData
            // must follow that order; with duplicate coordinates, the last row wins.
            for (int i = 0; i < chCoords.Length; i++)
                results[chCoords[i]] = new float[] { (float)stds[i], (float)means[i] };

            return results;
        }

        #endregion

        #region Std and Mean computation

        /// <summary>
        /// Computes baseline statistics (std and mean) of the selected channels by loading signal windows
        /// (BIN_SIZE_MS) at evenly spaced starting points of the recording. <br/>
        /// Channels whose std is an outlier are marked with invalid values.
        /// </summary>
        public void ComputeSignalStdAndMean()
        {
            // This is the results dictionary itself, so the writes below update MeaResults
            // directly. Channels whose valid minimum std falls outside the outlier band, or that
            // had no valid trial, get {-1, -1}.
            Dictionary<ChCoord, float[]> baseStdAndMean = allMeaResults[deviceIndex].SignalStdAndMean;
            ChCoord[] chsToAnalyze = scheduledChs[deviceIndex][AnalysesType.StdAndMean];

            // One slot per trial per channel. A slot left at 0 means that trial was skipped for
            // the channel because of out-of-range samples, and the summary pass below ignores it.
            double[][] std = new double[chsToAnalyze.Length][];
            for (int ii = 0; ii < chsToAnalyze.Length; ii++)
            {
                std[ii] = new double[ConstAlgorithms.StdAndMeanDefault.OFFLINE_NUMBER_OF_TRIALS];
            }

            double[][] mean = new double[chsToAnalyze.Length][];
            for (int ii = 0; ii < chsToAnalyze.Length; ii++)
            {
                mean[ii] = new double[ConstAlgorithms.StdAndMeanDefault.OFFLINE_NUMBER_OF_TRIALS];
            }

            short[][] Raw;

            // Each trial reads one bin of BIN_SIZE_MS converted to frames.
            int offlineSaFramesPerTrial = (int)devices[deviceIndex].MeaRecInfo.MsToFrames(ConstAlgorithms.StdAndMeanDefault.BIN_SIZE_MS);

            long fromFrame = 0;      // The frame from when to start reading the data when extracting the values for computation
            // Sampling covers at most the first 100 trial windows of the recording, or the whole
            // recording when it is shorter.
            long toFrame = devices[deviceIndex].MeaRecInfo.NRecFrames < offlineSaFramesPerTrial * 100
                ? devices[deviceIndex].MeaRecInfo.NRecFrames
                : (offlineSaFramesPerTrial * 100);

            // Spaces trial starts evenly so the last window ends within toFrame. For example, with
            // 1000-frame trials and toFrame 100000, 10 trials give step (100000 − 1000) / 10 =
            // 9900, so trials start at 0, 9900, … 89100 and the last one ends at 90100.
            long step = (toFrame-offlineSaFramesPerTrial) / ConstAlgorithms.StdAndMeanDefault.OFFLINE_NUMBER_OF_TRIALS;

            Action<int> converter = null;

            for (int i = 0; i < ConstAlgorithms.StdAndMeanDefault.OFFLINE_NUMBER_OF_TRIALS; i++)
            {
                PauseThreadIfRequested();
                if (cancelSource.IsCancellationRequested)
                    break;

                fromFrame = i * step;
                Raw = devices[deviceIndex].GetRawDigitalData(chsToAnalyze, fromFrame, offlineSaFramesPerTrial);

                // The lambda is created once but captures the variables i and Raw, not their
                // values, so each Parallel.For call below sees the current trial index and the
                // data just loaded.
                if (converter == null)
                    converter = (chIndex) =>
                        {
                            if (!Functions.ExistOutOfRange(Raw[chIndex], (short)409,
                                (short)3686, false, false))
                            {
                                // Writes only [chIndex][i], so parallel iterations for different
                                // channels touch different arrays.
                                Functions.StandardDeviationdAndMean(Raw[chIndex], out std[chIndex][i], out mean[chIndex][i]);
                            }
                        };

                Parallel.For(0, chsToAnalyze.Length, converter);
                     
                // The progress value is the trial number counted from 1.
                if (StepForwardOnAnalysis != null)
                    StepForwardOnAnalysis(new StepForwardOnAnalysisEventArgs(threadIndex, AnalysesType.StdAndMean, i + 1));
            }

            // Safer to see if the analysis hasn't been aborted and no result is available at all
            if (!cancelSource.IsCancellationRequested)
            {
                // Outliers to remove from std, e.g. channels with too high or low std
                List<double> stdValues = new List<double>();
                // stdValues, meanValues and validChannelsIndexes grow together, so position ii in
                // each refers to the same channel.
                List<double> meanValues = new List<double>();
                List<int> validChannelsIndexes = new List<int>();

                for (int chIndex = 0; chIndex < chsToAnalyze.Length; chIndex++)
                {
                    double[] singleChannelStds = std[chIndex];
                    // Zeros mark skipped trials, so they are dropped before taking the minimum std
                    // and the average mean.
                    var singleChannelStds_ = singleChannelStds.Except(new double[] { 0 });
                    if (singleChannelStds_.Count() != 0)
                    {
                        // The channel's baseline std is its quietest trial, which keeps a trial
                        // with bursts of activity from inflating it.
                        stdValues.Add(singleChannelStds_.Min());
                        meanValues.Add(mean[chIndex].Except(new double[] { 0 }).Average());
                        validChannelsIndexes.Add(chIndex);
                    }
                    else 
                    {
                        // A channel with no usable trial is marked with -1 for both values; later
                        // readers treat this as invalid.
                        baseStdAndMean[chsToAnalyze[chIndex]] = new float[] { -1, -1 };
                    }
                }

                double globalStd, globalMean;
                // The spread of the per-channel minimum stds across channels sets the outlier band
                // below.
                Functions.StandardDeviationdAndMean(stdValues.ToArray(), out globalStd, out globalMean);

                // A channel is kept only when its std lies strictly inside globalMean ±
                // ONLINE_OUTLIERS_THR × globalStd. A lone valid channel has nothing to compare
                // with, so it is stored without the test; with none, nothing more is written.
                if (validChannelsIndexes.Count > 1)
                {
                    for (int ii = 0; ii < validChannelsIndexes.Count; ii++)
                    {
                        if (stdValues[ii] > globalMean - ConstAlgorithms.StdAndMeanDefault.ONLINE_OUTLIERS_THR * globalStd &&
                           stdValues[ii] < globalMean + ConstAlgorithms.StdAndMeanDefault.ONLINE_OUTLIERS_THR * globalStd)
                        {
                            baseStdAndMean[chsToAnalyze[validChannelsIndexes[ii]]] = new float[] { (float)stdValues[ii], (float)meanValues[ii] };
                        }
                        else 
                        {
                            baseStdAndMean[chsToAnalyze[validChannelsIndexes[ii]]] = new float[] { -1, -1 };
                        }
                    }
                }
                else if (validChannelsIndexes.Count == 1)
                {
                    baseStdAndMean[chsToAnalyze[validChannelsIndexes[0]]] = new float[] { (float)stdValues[0], (float)meanValues[0] };
                }

                // This final step brings progress to the total that GetAnalysisStepCount gives for
                // StdAndMean.
                if (StepForwardOnAnalysis != null)
                    StepForwardOnAnalysis(new StepForwardOnAnalysisEventArgs(threadIndex, AnalysesType.StdAndMean, ConstAlgorithms.StdAndMeanDefault.OFFLINE_NUMBER_OF_TRIALS + 1));

                // Check also if all the selected channels don't lay in invalid channels detected by MCR when generting
                // the .raw file
                if (ManageChCoords.ChCoordsMatch(allMeaResults[deviceIndex].GetInvalidChannels(), chsToAnalyze))
                {
                    MainForm.Instance.ShowMessageForm("Warning", "Error while evaluating noise",
                        "No channels among the selected ones have been found with right values of noise.\nThe process will be aborted.",
                        BWMessageIcon.Info);
                    cancelSource.Cancel();
                }

                // Once the CBuffer analisys is complete, updates results
                allMeaResults[deviceIndex].NewAnalysisResults(AnalysesType.StdAndMean);
            }
        }

        /// <summary>
        /// Blends old and new statistics with weight updateRate. For example, with rate 0.1,
        /// previous std 10 and new-frame std 20, the result is 0.9×10 + 0.1×20 = 11; the mean is
        /// blended the same way. The std values themselves are blended, not the variances.
        /// </summary>
        public unsafe double UpdateSignalStdAndMean(double* newData, int numberOfFrames, float updateRate, double prevStd, double prevMean, out double updatedMean)
        {
            double NewFramesStd, _NewFramesMean;
            NewFramesStd = Functions.StandardDeviationdAndMean(newData, numberOfFrames, out _NewFramesMean);

            updatedMean = prevMean * (1 - updateRate) + _NewFramesMean * updateRate;
            return prevStd * (1 - updateRate) + NewFramesStd * updateRate;
        }
        #endregion

        #region Artifact Detection

        /// <summary>
        /// Detect artifacts for duration of the recording<br/>
        /// </summary>
        public bool ComputeArtifactDetection()
        {
            // Retrieve the number of frames for a whole recording
            long lastFrame = devices[deviceIndex].MeaRecInfo.NRecFrames;

            // Receives the data from meadata to perform artifacts detection
            ChCoord[] chsToLoad = new ChCoord[0];

            // Needed for cancelation action
            loadingSucceeded = true;

            // Loads the chosen channels over the whole recording with a fresh ChunkLoader, then
            // polls until its LoadingFinished handler delivers data or failure, and finally runs
            // detection on that data. Unsubscribing before subscribing keeps each handler attached
            // once to this loader.
            chunkLoader = new ChunkLoader<short>(devices[deviceIndex]);
            chunkLoader.StepForwardOnLoading -= chunkLoader_StepForwardOnLoading;
            chunkLoader.StepForwardOnLoading += chunkLoader_StepForwardOnLoading;
            chunkLoader.LoadingFinished -= chunkLoader_LoadingFinished;
            chunkLoader.LoadingFinished += chunkLoader_LoadingFinished;

            switch (allProcessingParams[deviceIndex].ArtifactDetParams.Algorithm)
            {
                case ArtifactDetectionAlgorithm.Auto:
                    ChCoord[] chCoordsByStd;

                    // Auto mode uses up to 5 channels drawn at random from the StdAndMean
                    // selection; 12 selected channels give 5, 3 give 3.
                    int nOfChsToUse = scheduledChs[deviceIndex][AnalysesType.StdAndMean].Length > 5 ? 5 : scheduledChs[deviceIndex][AnalysesType.StdAndMean].Length;
                    chCoordsByStd = (ChCoord[])Common.Utilities.ManageArrays.GetRandomly(scheduledChs[deviceIndex][AnalysesType.StdAndMean], nOfChsToUse);
                    chsToLoad = chCoordsByStd;
                    break;
                case ArtifactDetectionAlgorithm.Manual:
                    // Manual mode loads every reference channel the user configured, whatever its
                    // threshold.
                    chsToLoad = allProcessingParams[deviceIndex].ArtifactDetParams.ReferenceChs.Keys.ToArray();
                    break;
            }

            // Frames 0 to NRecFrames are requested, so the whole recording of each chosen channel
            // is held in memory for detection.
            chunkLoader.StartLoading(chsToLoad, 0, lastFrame);

            // Polls every 500 ms. The loop ends when the handler stores data, or when it reports
            // failure and loadingSucceeded becomes false.
            while (loadingSucceeded && loadedChData == null)
            {
                Thread.Sleep(500);
            }
            // Cleared so the ProcessStatus setter stops forwarding status to a loader that has
            // finished.
            chunkLoader = null;

            if (loadingSucceeded)
                return ComputeArtifactDetection(loadedChData, chsToLoad);

            return false;
        }

        /// <summary>
        /// Forwards loader progress unchanged as ArtifactDetection steps; these cover the first
        /// artifactLoadingSteps of the total.
        /// </summary>
        void chunkLoader_StepForwardOnLoading(ChunkLoader<short>.StepForwardOnLoadingEventArgs e)
        {
            if (StepForwardOnAnalysis != null)
                StepForwardOnAnalysis(new StepForwardOnAnalysisEventArgs(threadIndex, AnalysesType.ArtifactDetection, e.StepsCompleted));
        }

        /// <summary>
        /// Both fields are written by this handler and read by the polling loop in
        /// ComputeArtifactDetection().
        /// </summary>
        void chunkLoader_LoadingFinished(ChunkLoader<short>.LoadingFinishedEventArgs e)
        {
            loadingSucceeded = e.Succeeded;
            loadedChData = e.ChannelData;
        }

        /// <summary>
        /// Detect artifacts for already loaded data<br/>
        /// </summary>
        /// <param name="chData">Channel data</param>
        /// <param name="takenChCoords">Channel coordinates</param>
        /// <returns>True when the detection succeeded</returns>
        public bool ComputeArtifactDetection(Dictionary<ChCoord, short[]> chData, ChCoord[] takenChCoords)
        {
            // Needed to cancelation action
            bool success = true;

            // Detects artifacts on loaded data and, on success, stores the trains and merged
            // regions in MeaResults. Auto mode keeps only the channel with the most artifacts.
            // Manual mode keeps every reference channel that shows artifacts and asks the user, or
            // skips, when a channel shows none. It returns false only when the user declines to
            // continue.
            Dictionary<ChCoord, Artifact[]> ArtifactTrains = new Dictionary<ChCoord, Artifact[]>();
            TimeInterval[] ArtifactRegions = new TimeInterval[0];

            ArtifactDetectionAlgorithm alg = allProcessingParams[deviceIndex].ArtifactDetParams.Algorithm;

            switch (alg)
            {
                case ArtifactDetectionAlgorithm.Auto:
                    Artifact[][] artifacts = new Artifact[takenChCoords.Length][];
                    float[] thresholds = new float[takenChCoords.Length];
                    // The threshold for each channel is its mean plus std ×
                    // AUTO_ARTIFACT_DETECTION_STD_DEV_FACTOR, which is an absolute signal level;
                    // 0.5 ms before and 1.0 ms after each artifact are added to its span.
                    for (int ii = 0; ii < takenChCoords.Length; ii++)
                    {
                        float std = allMeaResults[deviceIndex].GetChannelStd(takenChCoords[ii]);
                        thresholds[ii] = (float)allMeaResults[deviceIndex].GetChannelMean(takenChCoords[ii]) + std * ConstAlgorithms.ArtifactDetDefault.AUTO_ARTIFACT_DETECTION_STD_DEV_FACTOR;
                        artifacts[ii] = ArtifactDetection(chData[takenChCoords[ii]], allMeaResults[deviceIndex].GetChannelMean(takenChCoords[ii]), thresholds[ii], std,
                            (int)Common.Utilities.Converters.MsToFrames(0.5, allMeaRecInfos[deviceIndex].SamplingRate),
                            (int)Common.Utilities.Converters.MsToFrames(1.0, allMeaRecInfos[deviceIndex].SamplingRate));

                        // Channel ii reports artifactLoadingSteps + ii × 100, continuing from
                        // where loading progress stopped.
                        if (StepForwardOnAnalysis != null)
                        {
                            StepForwardOnAnalysisEventArgs span = new StepForwardOnAnalysisEventArgs(threadIndex,
                                AnalysesType.ArtifactDetection, artifactLoadingSteps + ii * 100);
                            StepForwardOnAnalysis(span);
                        }
                    }

                    // Picks the channel with the most artifacts; its index selects both the
                    // channel coordinate and the threshold stored below.
                    Artifact[] longestArray = (Artifact[])Common.Utilities.ManageArrays.LongestArray(artifacts, out int longestArrayIndex);
                    if (longestArray.Length == 0)
                    {
                        // With no artifacts on any channel, the run fails only when errors are not
                        // skipped and the user does not answer Yes; otherwise it goes on with
                        // empty results.
                        if (skipArtifactErrors == false &&
                            MessageForm.Show("Warning", "Error while searching for artifacts",
                            "No artifacts have been found. Would you like to go on and skip this step?",
                            BWMessageIcon.Info, BWMessageButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                            success = false;
                    }
                    if (success)
                    {
                        // Replaces the threshold if this channel is already among the reference channels.
                        allProcessingParams[deviceIndex].ArtifactDetParams.ReferenceChs[takenChCoords[longestArrayIndex]] = thresholds[longestArrayIndex];
                        // Only the winning channel's train is stored, and each of its artifacts
                        // becomes one region below.
                        ArtifactTrains.Add(takenChCoords[longestArrayIndex], longestArray);

                        int nOfArtifacts = longestArray.Length;
                        // Regions copy each artifact's Start and End in the same order as the
                        // train, without merging.
                        ArtifactRegions = new TimeInterval[nOfArtifacts];

                        int ii = 0;
                        foreach (Artifact artifact in longestArray)
                        {
                            ArtifactRegions[ii].Begin = artifact.Start;
                            ArtifactRegions[ii++].End = artifact.End;
                        }
                    }
                    break;
                case ArtifactDetectionAlgorithm.Manual:
                    int progressStep = 0;
                    // Iterates over a copy because the loop removes keys from the original
                    // dictionary, and removing from a Dictionary while enumerating it throws
                    // InvalidOperationException.
                    Dictionary<ChCoord, float> RefChs = new Dictionary<ChCoord, float>(allProcessingParams[deviceIndex].ArtifactDetParams.ReferenceChs);
                    foreach (KeyValuePair<ChCoord, float> RefCh in RefChs)
                    {
                        // Pauses between channels but does not check cancellation here, so an
                        // abort takes effect only after this loop.
                        PauseThreadIfRequested();

                        // progressStep counts from 1; it drives both the progress value and the
                        // test for the last channel.
                        progressStep++;

                        // The threshold is the distance between the converted reference level and
                        // the channel mean, with the subtraction reversed when InvertedSignal is
                        // -1. For example, a digital level of 3000 and a mean of 2048 give 952 or
                        // -952, and the sign decides whether ArtifactDetection searches above or
                        // below the mean.
                        double threshold = allMeaRecInfos[deviceIndex].InvertedSignal != -1 ? devices[deviceIndex].AnalogToDigital(RefCh.Value) - allMeaResults[deviceIndex].GetChannelMean(RefCh.Key) :
                            allMeaResults[deviceIndex].GetChannelMean(RefCh.Key) - devices[deviceIndex].AnalogToDigital(RefCh.Value);

                        Artifact[] artifactTrains = ArtifactDetection(chData[RefCh.Key], allMeaResults[deviceIndex].GetChannelMean(RefCh.Key), (float)threshold, allMeaResults[deviceIndex].GetChannelStd(RefCh.Key),
                            (int)Common.Utilities.Converters.MsToFrames(0.5, allMeaRecInfos[deviceIndex].SamplingRate),
                            (int)Common.Utilities.Converters.MsToFrames(1.0, allMeaRecInfos[deviceIndex].SamplingRate));

                        // No artifacts on this channel. The action depends on whether this is the
                        // last channel and on whether any earlier channel produced a train.
                        if (artifactTrains.Length == 0)
                        {
                            // Last channel with nothing found on any channel: both result fields
                            // become null, and success depends on the skip flag, on whether spike
                            // detection is scheduled, or on the user's answer.
                            if (RefChs.Count == progressStep && ArtifactTrains.Count == 0)
                            {
                                ArtifactTrains = null;
                                ArtifactRegions = null;
                                if (skipArtifactErrors)
                                {
                                    allProcessingParams[deviceIndex].ArtifactDetParams.ReferenceChs.Remove(RefCh.Key);
                                    success = true;
                                    break;
                                }
                                // When spike detection is not scheduled, the user is only informed
                                // and the loop ends with success still true, so null trains and
                                // regions get stored below.
                                if (!allProcessingParams[deviceIndex].SpikeDetParams.IsScheduled)
                                {
                                    MainForm.Instance.ShowMessageForm("Warning", "Error while searching for artifacts",
                                        "No artifacts have been found for chosen reference channel(s).",
                                        BWMessageIcon.Info);
                                    break;
                                }
                                System.Windows.Forms.DialogResult buttonYes =
                                    MessageForm.Show("Warning", "Error while searching for artifacts",
                                    "No artifacts have been found for selected channel(s). Would you like to go on and skip this step?",
                                    BWMessageIcon.Info, BWMessageButtons.YesNo);

                                if (buttonYes == System.Windows.Forms.DialogResult.Yes)
                                {
                                    allProcessingParams[deviceIndex].ArtifactDetParams.ReferenceChs.Remove(RefCh.Key);
                                    success = true;
                                    break;
                                }
                                else
                                {
                                    success = false;
                                    break;
                                }
                            }
                            else if (skipArtifactErrors)
                            {
                                allProcessingParams[deviceIndex].ArtifactDetParams.ReferenceChs.Remove(RefCh.Key);
                                continue;
                            }
                            else
                            {
                                // Asks per channel. Yes drops it from the reference set and
                                // continues; No fails the whole detection at once.
                                System.Windows.Forms.DialogResult buttonYes =
                                    MessageForm.Show("Warning", "Error while searching for artifacts",
                                    "No artifacts have been found for channel (" + RefCh.Key.ToString(",") + "). Would you like to go on and skip this channel?",
                                    BWMessageIcon.Info, BWMessageButtons.YesNo);

                                if (buttonYes == System.Windows.Forms.DialogResult.Yes)
                                {
                                    allProcessingParams[deviceIndex].ArtifactDetParams.ReferenceChs.Remove(RefCh.Key);
                                    continue;
                                }
                                else
                                {
                                    success = false;
                                    break;
                                }
                            }
                        }

                        // Only channels that produced artifacts reach this point, so every stored
                        // train is non-empty.
                        ArtifactTrains.Add(RefCh.Key, artifactTrains);

                        if (StepForwardOnAnalysis != null)
                        {
                            StepForwardOnAnalysisEventArgs span = new StepForwardOnAnalysisEventArgs(threadIndex,
                                AnalysesType.ArtifactDetection, artifactLoadingSteps + progressStep * 100);
                            StepForwardOnAnalysis(span);
                        }
                    }

                    if (success)
                    {
                        if (ArtifactTrains != null)
                            ArtifactRegions = Functions.CalcArtifactRegions(ArtifactTrains);
                        else
                            ArtifactRegions = null;
                    }

                    break;
            }

            // Nothing is written to MeaResults on failure, so results from a previous detection
            // stay in place.
            if (success)
            {
                allMeaResults[deviceIndex].ArtifactTrains = ArtifactTrains;
                allMeaResults[deviceIndex].ArtifactRegions = ArtifactRegions;

                // Once the CBuffer analisys is complete, updates results
                allMeaResults[deviceIndex].NewAnalysisResults(AnalysesType.ArtifactDetection);
            }

            // Cleared on every path so that the next ComputeArtifactDetection() call waits for new
            // data instead of reusing this data.
            loadedChData = null;
            return success;
        }

        /// <summary>
        /// Detecting artifacts based on signal statistics
        /// </summary>
        /// <param name="data">Raw channel data</param>
        /// <param name="mean">Channel mean</param>
        /// <param name="artifactThr">Artifact threshold</param>
        /// <param name="chStd">Channel standard deviation</param>
        /// <param name="overstepBackward">Frames added before each artifact</param>
        /// <param name="overstepForward">Frames added after each artifact</param>
        /// <returns>Detected artifacts</returns>
        public Artifact[] ArtifactDetection(short[] data, double mean, float artifactThr, float chStd, int overstepBackward, int overstepForward)
        {
            // Finds the samples beyond the threshold, groups adjacent ones into runs and takes
            // each run's extreme as an artifact peak. Each peak is then widened to the nearest
            // quiet local extremum on each side, plus the overstep frames. A positive threshold
            // searches above the mean; zero or negative searches below.
            List<Artifact> artifactsList = new List<Artifact>();
            int[] indexArray;

            if (artifactThr > 0)
                indexArray = Functions.FindOverThreshold(data, mean, (double)artifactThr, true);
            else
                indexArray = Functions.FindUnderThreshold(data, mean, (double)artifactThr, true);

            // No sample beyond the threshold gives an empty array rather than null.
            int nFound = indexArray.Length;
            if (nFound == 0)
                return new Artifact[] { };

            TimeInterval[] intervalArray = Functions.GenerateIntervalsBasedOnAdjacentElements(indexArray, true);
            // The runs end on their last sample, while FindMaximum/FindMinimum stop before End.
            intervalArray = intervalArray.Select(e => new TimeInterval(e.Begin, e.End + 1)).ToArray();
            // The run extreme is the maximum for a threshold of zero or more, and the minimum
            // otherwise.
            int[] peakArray = artifactThr >= 0 ? Functions.FindMaximum(data, intervalArray) : Functions.FindMinimum(data, intervalArray);

            // End of the previous artifact. Peaks that fall inside it are skipped, so artifacts in
            // the list do not overlap and come in ascending order.
            long lastMin = 0;

            for (int ii = 0; ii < peakArray.Length; ii++)
            {
                long index = peakArray[ii];
                if (index < lastMin)
                    continue;

                // Go backward until a local extremum close to the mean is found
                int forwardBackCounter = -1;
                // Walks back from the sample before the peak until a sample is a local peak or
                // trough and lies within chStd × STD_FACTOR_FOR_ARTIFACT_ZONE of the mean; the
                // walk stops at index 1 at the latest.
                while (true)
                {
                    if (index + forwardBackCounter <= 0)
                        break;
                    if (((data[index + forwardBackCounter] >= data[index + forwardBackCounter - 1] && data[index + forwardBackCounter] > data[index + forwardBackCounter + 1]) ||
                        (data[index + forwardBackCounter] <= data[index + forwardBackCounter - 1] && data[index + forwardBackCounter] < data[index + forwardBackCounter + 1])) &&
                         Math.Abs(data[index + forwardBackCounter] - mean) < chStd * ConstAlgorithms.ArtifactDetDefault.STD_FACTOR_FOR_ARTIFACT_ZONE)
                    {
                        break;
                    }

                    forwardBackCounter--;
                }
                // Adds the backward margin and clamps at 0. For example, a quiet extremum at 480
                // with overstepBackward 10 starts the artifact at 470.
                long firstMin = index + forwardBackCounter - overstepBackward;
                if (firstMin <= 0)
                    firstMin = 0;

                // Go forward until a local extremum close to the mean is found
                forwardBackCounter = 1;
                // Walks forward from the sample after the peak with the same test, stopping one
                // sample before the end so that index + 1 stays valid.
                while (true)
                {
                    if (index + forwardBackCounter >= data.Length - 1)
                        break;
                    if (((data[index + forwardBackCounter] > data[index + forwardBackCounter - 1] && data[index + forwardBackCounter] >= data[index + forwardBackCounter + 1]) ||
                        (data[index + forwardBackCounter] < data[index + forwardBackCounter - 1] && data[index + forwardBackCounter] <= data[index + forwardBackCounter + 1])) &&
                        Math.Abs(data[index + forwardBackCounter] - mean) < chStd * ConstAlgorithms.ArtifactDetDefault.STD_FACTOR_FOR_ARTIFACT_ZONE)
                    {
                        break;
                    }

                    forwardBackCounter++;
                }
                // Adds the forward margin and clamps to the last index. For example, a quiet
                // extremum at 530 with overstepForward 20 ends the artifact at 550; this value
                // also becomes lastMin for skipping later peaks.
                lastMin = index + forwardBackCounter + overstepForward;
                if (lastMin > data.Length - 1)
                    lastMin = data.Length - 1;

                artifactsList.Add(new Artifact(index, firstMin, lastMin));
            }

            return artifactsList.ToArray();
        }
        #endregion

        #region Spike Detection

        /// <summary>
        /// Compute the spike detection based on algorithm chosen by the user
        /// </summary>
        public void ComputeSpikeDetection()
        {
            // Runs spike detection over the whole recording through SignalAnalyzer, which writes
            // into the device's SpikeTrains dictionary. Completion is handled by
            // AvsSpikeDetectionFinished, which releases the raw buffer and notifies MeaResults.
            ChCoord[] validSelectedChs = scheduledChs[deviceIndex][AnalysesType.SpikeDetection];

            ChCoord[] invalidSelectedChs = new ChCoord[0];

            SpikeDetectionAlgorithm algorithm = allMeaResults[deviceIndex].ProcessingParams.SpikeDetParams.Params.Algorithm;

            // Only algorithms other than HardThr exclude channels marked invalid, since the others
            // depend on per-channel noise statistics.
            if (algorithm != SpikeDetectionAlgorithm.HardThr)
                invalidSelectedChs = allMeaResults[deviceIndex].GetInvalidChannels();

            Dictionary<ChCoord, Spike[]> spikes = allMeaResults[deviceIndex].SpikeTrains;
            Dictionary<ChCoord, float[]> signalStdAndMean = allMeaResults[deviceIndex].SignalStdAndMean;

            if (invalidSelectedChs.Length > 0)
            {
                // The filtered list is written into the parameters; the buffer, the device fill
                // and the analyzer all read it from there.
                allProcessingParams[deviceIndex].SpikeDetParams.Chs = validSelectedChs.Except(invalidSelectedChs).ToArray();
                // With every selected channel invalid, the method returns before mounting a
                // buffer, so no analyzer runs and NewAnalysisResults is not called.
                if (allProcessingParams[deviceIndex].SpikeDetParams.Chs.Length == 0)
                    return;
                // Invalid channels get empty trains so later steps, such as burst detection, find
                // an entry for them.
                for (int ic = 0; ic < invalidSelectedChs.Length; ic++)
                    spikes[invalidSelectedChs[ic]] = new Spike[] { };
            }
            else
                allProcessingParams[deviceIndex].SpikeDetParams.Chs = validSelectedChs;

            // The last argument sizes the buffer to the filtered channel count, so it has to match
            // the channel list given to StartFillingBuffer.
            Queues.MultiCBufferSlim<short> rawBuffer = new Queues.MultiCBufferSlim<short>
                (30720, Queues.Mode.BlockingAll, allProcessingParams[deviceIndex].SpikeDetParams.Chs.Length);

            rawBuffer.MaxDegreeOfParallelism = CybeNix.BWApp.MaxParallelThreads;

            devices[deviceIndex].MountBuffer(rawBuffer);
            // The device fills the buffer from frame 0 to the end of the recording, and the
            // cancellation token lets an abort stop the fill.
            devices[deviceIndex].StartFillingBuffer(allProcessingParams[deviceIndex].SpikeDetParams.Chs, 0, devices[deviceIndex].MeaRecInfo.NRecFrames, cancelSource.Token);

            // The statistics and spike dictionaries are passed by ref, so the analyzer works on
            // the same dictionaries held by MeaResults.
            SignalAnalyzer signalAnalyzer = new SignalAnalyzer(devices[deviceIndex],
                allProcessingParams[deviceIndex].SpikeDetParams, ref signalStdAndMean, ref spikes,
                allMeaRecInfos[deviceIndex].SamplingRate, allMeaResults[deviceIndex].ArtifactRegions);

            signalAnalyzer.MaxDegreeOfParallelism = CybeNix.BWApp.MaxParallelThreads;
            signalAnalyzer.StepForwardOnAnalysis += new EventHandler<StepForwardOnAnalysisEventArgs>(AvsStepForwardOnAnalysis);
            signalAnalyzer.SpikeDetectionFinished += new EventHandler<EventArgs>(AvsSpikeDetectionFinished);
            // Both the cancel and the pause token are passed, so the ProcessStatus setter reaches
            // detection running inside the analyzer.
            signalAnalyzer.StartDetectingSpikes(4096, cancelSource.Token, pauseSource.Token);
        }

        void AvsStepForwardOnAnalysis(object sender, StepForwardOnAnalysisEventArgs e)
        {
            StepForwardOnAnalysisEventHandler h = StepForwardOnAnalysis;

            if (h != null)
            {
                // Arguments from the analyzer do not know this manager's index, so it is stamped
                // on before forwarding.
                e.ThreadIndex = threadIndex;
                StepForwardOnAnalysis(e);
            }
        }

        void AvsSpikeDetectionFinished(object sender, EventArgs e)
        {
            // Uses deviceIndex at the time the analyzer reports completion to pick the device
            // whose buffer is released.
            Device device = devices[deviceIndex];
            device.UnMountRawBuffer();

            allMeaResults[deviceIndex].NewAnalysisResults(AnalysesType.SpikeDetection);
            ((SignalAnalyzer)sender).Dispose();
        }

        /// <summary>
        /// Concatenates the arrays in order, releases each input slot by setting it to null, and
        /// sets each spike's Isi to the gap from the spike before it in the merged order. For
        /// example, times 100 and 300 at 20000 Hz give 200 frames, i.e. 10 ms. The first spike
        /// keeps its Isi.
        /// </summary>
        private Spike[] MergeSpikes(Spike[][] spks)
        {
            // Calculate lentgth of result array
            int nSpks = 0;
            for (int ii = 0; ii < spks.Length; ii++)
            {
                nSpks += spks[ii].Length;
            }
            Spike[] res = new Spike[nSpks];
            // With no spikes at all, the empty array is returned before the copy and Isi passes.
            if (res.Length == 0) return res;
            
            // Copy the array in result array
            nSpks = 0;
            for (int ii = 0; ii < spks.Length; ii++)
            {
                Array.Copy(spks[ii], 0, res, nSpks, spks[ii].Length);
                nSpks += spks[ii].Length;
                spks[ii] = null;
            }
            for (int ii = 1; ii < res.Length; ii++)
            {
                res[ii].Isi = (float)Common.Utilities.Converters.ConvertTimeValue(res[ii].Time - res[ii - 1].Time,
                        TimeUnitMeasures.Frames, TimeUnitMeasures.Milliseconds, allMeaRecInfos[deviceIndex].SamplingRate);
            }
            
            return res;
        }

        /// <summary>
        /// Detect the exact maximum or minimum of the spikes located by the SpikeDetection methods
        /// </summary>
        /// <param name="dataChunk">Raw data containing the spikes of interest</param>
        /// <param name="numberOfFrames">Number of frames in the Raw datachunk</param>
        /// <param name="relativeIndex">Time index, to convert from local to relative to recording start time</param>
        /// <param name="mean">Data mean</param>
        /// <param name="spikeThr">Threshold</param>
        /// <param name="sar">Spike assignment rule</param>
        /// <param name="plp">Peaks lookup period in frames</param>
        /// <param name="rp">Refractory period in frames</param>
        /// <param name="ol">Overlap in frames</param>
        /// <returns>Array of Spike</returns>
        public unsafe Spike[] PreciseTimingSpikeDetection(double* dataChunk, long numberOfFrames, long relativeIndex, float mean,
            float spikeThr, SpikeAssignmentRule sar, int plp, int rp, int ol)
        {
            // Scans for local extremes of |x − mean| and pairs each with the opposite extreme
            // within plp frames, or within plp + ol when the opposite extreme sits at the window
            // edge. A pair whose peak-to-peak size reaches spikeThr becomes a spike, timed by the
            // assignment rule. Spike times are shifted by relativeIndex into recording time.
            ArrayList spikesTimeIndexArr = new ArrayList();

            // Start 1 frame after, so the slope calculation doesn't get a wrong baseline
            long i = 1;
            // i is the next frame allowed after a spike; jumping ii to it enforces the refractory
            // period.
            for (long ii = 1; ii < numberOfFrames - 1; ii++)
            {
                if (ii < i)
                    ii = i;

                // Stops two frames before the end so that ii + 1 and the lookahead window stay
                // inside the chunk.
                if (ii >= numberOfFrames - 2)
                    break;

                // A candidate is a local extreme of the distance from the mean: strictly larger
                // than the previous frame and at least as large as the next.
                if (Math.Abs(dataChunk[ii] - mean) > Math.Abs(dataChunk[ii - 1] - mean) && (Math.Abs(dataChunk[ii] - mean) >= Math.Abs(dataChunk[ii + 1] - mean)))
                {
                    long index1 = ii;
                    double maxOrMin1 = dataChunk[index1] - mean;
                    int plp_;
                    // Clips the lookahead so jj never exceeds the last frame; near the chunk end
                    // the window shrinks to what is left.
                    if (ii + plp >= numberOfFrames)
                        plp_ = (int)(numberOfFrames - ii - 1);
                    else
                        plp_ = plp;
                    long index2 = ii + 1;
                    double maxOrMin2 = maxOrMin1;
                    // A positive first peak pairs with the lowest value ahead. The first peak is
                    // then moved to the highest value before that trough, so a rising slope is
                    // followed to its top.
                    if (maxOrMin1 > 0)  // Looking for positive spikes, assumes the first peak to be a maximum, but it can also be a minimum the second point isn't a local minimum...
                    {
                        for (long jj = ii + 1; jj <= ii + plp_; jj++)
                        {
                            if (dataChunk[jj] - mean < maxOrMin2)
                            {
                                index2 = jj;
                                maxOrMin2 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of increasing signal value, keeping the index of the largest one
                        for (long jj = ii + 1; jj < index2; jj++)
                        {
                            if (dataChunk[jj] - mean > maxOrMin1)
                            {
                                index1 = jj;
                                maxOrMin1 = dataChunk[jj] - mean;
                            }
                        }

                        // Amongst a monotonic series of decreasing signal value, search for the lowest
                        
                        if (index2 == (ii + plp_) && ((ii + plp_ + ol) < numberOfFrames))
                        {
                            for (long jj = index2 + 1; jj <= (ii + plp_ + ol); jj++)
                            {
                                if (dataChunk[jj] - mean < maxOrMin2)
                                {
                                    index2 = jj;
                                    maxOrMin2 = dataChunk[jj] - mean;
                                }
                            }
                        }                        
                    }
                    else // Looking for negative spikes, assumes the first peak to be a minimum , but it can also be a maximum the second point isn't a local minimum...
                    {
                        for (long jj = ii + 1; jj <= ii + plp_; jj++)
                        {
                            if (dataChunk[jj] - mean > maxOrMin2)
                            {
                                index2 = jj;
                                maxOrMin2 = dataChunk[jj] - mean;
                            }
                        }

                        // Amongst a monotonic series of decreasing signal value, keep the index of the lowest
                        for (long jj = ii + 1; jj < index2; jj++)
                        {
                            if (dataChunk[jj] - mean < maxOrMin1)
                            {
                                index1 = jj;
                                maxOrMin1 = dataChunk[jj] - mean;
                            }
                        }

                        // Amongst a monotonic series of decreasing signal value, search for the highest
                        if (index2 == (ii + plp_) && ((ii + plp_ + ol) < numberOfFrames))
                        {
                            for (long jj = index2 + 1; jj <= (ii + plp_ + ol); jj++)
                            {
                                if (dataChunk[jj] - mean > maxOrMin2)
                                {
                                    index2 = jj;
                                    maxOrMin2 = dataChunk[jj] - mean;
                                }
                            }
                        }
                    }

                    // Compares the full swing between the two extremes with the threshold. For
                    // example, +60 and -40 give 100, which passes a threshold of 80.
                    if (Math.Abs(maxOrMin1 - maxOrMin2) >= spikeThr)
                    {
                        // Both extremes, converted back to absolute values, must lie strictly
                        // between -3712.5 and 3712.5, or the pair is not recorded.
                        if (maxOrMin1 + mean < 3712.5 && maxOrMin1 + mean > -3712.5 &&
                            maxOrMin2 + mean < 3712.5 && maxOrMin2 + mean > -3712.5)
                        {
                            // NegPeak times the spike at the lower extreme, PosPeak at the higher
                            // one, and HigherPeak at the one farther from the mean. In the
                            // example, +60 and -40 give index1 for PosPeak and HigherPeak, and
                            // index2 for NegPeak.
                            switch (sar)
                            {
                                case SpikeAssignmentRule.NegPeak:
                                    if (maxOrMin1 < maxOrMin2)
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                                case SpikeAssignmentRule.PosPeak:
                                    if (maxOrMin1 > maxOrMin2)
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                                case SpikeAssignmentRule.HigherPeak:
                                    if (Math.Abs(maxOrMin1) > Math.Abs(maxOrMin2))
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                            }

                            // The scan resumes rp frames after the spike if that is past the
                            // second extreme and inside the chunk, otherwise right after the
                            // second extreme. For example, a spike at local frame 100 with rp 40
                            // and index2 110 resumes at 140.
                            if (((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp > index2 &&
                                ((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp < numberOfFrames - 1)
                                i = ((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp;
                            else
                                i = index2 + 1;
                        }
                        else
                            i = ii + rp;
                    }
                }
            }

            Spike[] outputSpikes = new Spike[spikesTimeIndexArr.Count];
            spikesTimeIndexArr.CopyTo(outputSpikes);
            return outputSpikes;
        }

        /// <summary>
        /// Same scan as the pointer overload, with the array length as the frame count.
        /// </summary>
        public Spike[] PreciseTimingSpikeDetection(double[] dataChunk, long relativeIndex, float mean,
            float spikeThr, SpikeAssignmentRule sar, int plp, int rp, int ol)
        {
            ArrayList spikesTimeIndexArr = new ArrayList();

            long i = 1;// Start 1 frame after, so the slope calculation doesn't get a wrong baseline
            for (long ii = 1; ii < (dataChunk.Length - 1); ii++)
            {
                if (ii < i)
                    ii = i;

                if (ii >= dataChunk.Length - 2)
                    break;

                if (Math.Abs(dataChunk[ii] - mean) > Math.Abs(dataChunk[ii - 1] - mean) && (Math.Abs(dataChunk[ii] - mean) >= Math.Abs(dataChunk[ii + 1] - mean)))
                {
                    long index1 = ii;
                    double maxOrMin1 = dataChunk[index1] - mean;
                    int plp_;
                    if (ii + plp >= dataChunk.Length)
                        plp_ = (int)(dataChunk.Length - ii - 1);
                    else
                        plp_ = plp;
                    long index2 = ii + 1;
                    double maxOrMin2 = maxOrMin1;
                    if (maxOrMin1 > 0) // Looking for positive spikes, assumes the first peak to be a maximum, but it can also be a minimum the second point isn't a local minimum...
                    {
                        for (long jj = ii + 1; jj <= ii + plp_; jj++)
                        {
                            if (dataChunk[jj] - mean < maxOrMin2)
                            {
                                index2 = jj;
                                maxOrMin2 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of increasing signal value, keeping the index of the largest one
                        for (long jj = ii + 1; jj < index2; jj++)
                        {
                            if (dataChunk[jj] - mean > maxOrMin1)
                            {
                                index1 = jj;
                                maxOrMin1 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of decreasing signal value, search for the lowest

                        if (index2 == (ii + plp_) && ((ii + plp_ + ol) < dataChunk.Length))
                        {
                            for (long jj = index2 + 1; jj <= (ii + plp_ + ol); jj++)
                            {
                                if (dataChunk[jj] - mean < maxOrMin2)
                                {
                                    index2 = jj;
                                    maxOrMin2 = dataChunk[jj] - mean;
                                }
                            }
                        }
                    }
                    else // Looking for negative spikes, assumes the first peak to be a minimum , but it can also be a maximum the second point isn't a local minimum...
                    {
                        for (long jj = ii + 1; jj <= (ii + plp_); jj++)
                        {
                            if (dataChunk[jj] - mean > maxOrMin2)
                            {
                                index2 = jj;
                                maxOrMin2 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of decreasing signal value, keep the index of the lowest
                        for (long jj = ii + 1; jj < index2; jj++)
                        {
                            if (dataChunk[jj] - mean < maxOrMin1)
                            {
                                index1 = jj;
                                maxOrMin1 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of decreasing signal value, search for the highest
                        if (index2 == (ii + plp_) && ((ii + plp_ + ol) < dataChunk.Length))
                        {
                            for (long jj = index2 + 1; jj <= (ii + plp_ + ol); jj++)
                            {
                                if (dataChunk[jj] - mean > maxOrMin2)
                                {
                                    index2 = jj;
                                    maxOrMin2 = dataChunk[jj] - mean;
                                }
                            }
                        }
                    }

                    if (Math.Abs(maxOrMin1 - maxOrMin2) >= spikeThr)
                    {
                        if (maxOrMin1 + mean < 3712.5 && maxOrMin1 + mean > -3712.5 &&
                            maxOrMin2 + mean < 3712.5 && maxOrMin2 + mean > -3712.5)
                        {
                            switch (sar)
                            {
                                case SpikeAssignmentRule.NegPeak:
                                    if (maxOrMin1 < maxOrMin2)
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                                case SpikeAssignmentRule.PosPeak:
                                    if (maxOrMin1 > maxOrMin2)
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                                case SpikeAssignmentRule.HigherPeak:
                                    if (Math.Abs(maxOrMin1) > Math.Abs(maxOrMin2))
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                            }

                            if (((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp > index2 &&
                                ((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp < dataChunk.Length - 1)
                                i = ((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp;
                            else
                                i = index2 + 1;
                        }
                        else
                            i = ii + rp;
                    }
                }
            }

            Spike[] outputSpikes = new Spike[spikesTimeIndexArr.Count];
            spikesTimeIndexArr.CopyTo(outputSpikes);
            return outputSpikes;
        }

        /// <summary>
        /// Detect the exact maximum or minimum of the spikes located by the SpikeDetection methods
        /// </summary>
        /// <param name="dataChunk">Raw data containing the spikes of interest</param>
        /// <param name="numberOfFrames">Number of frames in the chunk</param>
        /// <param name="relativeIndex">Time index, to convert from local to relative to recording start time</param>
        /// <param name="mean">Data mean</param>
        /// <param name="std">Data standard deviation</param>
        /// <param name="stdFactor">Multiplicative factor for the threshold</param>
        /// <param name="sar">Spike assignment rule</param>
        /// <param name="plp">Peaks lookup period in frames</param>
        /// <param name="rp">Refractory period in frames</param>
        /// <param name="ol">Overlap in frames</param>
        /// <param name="updateRate">Weight of the new statistics when updating std and mean</param>
        /// <returns>Array of Spike</returns> 
        public unsafe Spike[] PreciseTimingSpikeDetection(double* dataChunk, long numberOfFrames, long relativeIndex, float mean, float std, float stdFactor,
            SpikeAssignmentRule sar, int plp, int rp, int ol, float updateRate, out float updatedMean, out float updatedStd)
        {
            // The threshold adapts as the scan runs. Once per bin, valid samples are collected and
            // blended into mean and std through UpdateSignalStdAndMean, and the threshold becomes
            // std × stdFactor. The final mean and std are returned so the next chunk can start
            // from them.
            int updateOverInterval = (int)allMeaRecInfos[deviceIndex].MsToFrames(ConstAlgorithms.StdAndMeanDefault.BIN_SIZE_MS);
            // Unmanaged scratch space for one bin of samples, released after the scan.
            double*  extractedRawFrames = (double*)Marshal.AllocHGlobal((updateOverInterval) * sizeof(double));

            int index = 0, counter = 1;
            float threshold = std * stdFactor;
            ArrayList spikesTimeIndexArr = new ArrayList();

            long i = 1;// Start 1 frame after, so the slope calculation doesn't get a wrong baseline
            for (long ii = 1; ii < (numberOfFrames - 1); ii++)
            {
                if (ii < i)
                    ii = i;

                if (ii >= numberOfFrames - 2)
                    break;

                // Collection starts only once ii reaches the current bin boundary, and skips
                // samples outside ±3712.5. With 1000-frame bins, collection starts at frame 1000,
                // and frames the scan jumps over after a spike are not collected.
                if (ii >= (updateOverInterval * counter) && dataChunk[ii] < 3712.5 && dataChunk[ii] > -3712.5)
                    extractedRawFrames[index++] = dataChunk[ii];
                // When a full bin of samples is collected, the statistics are blended. counter
                // then moves the next collection start to the following bin boundary; for example,
                // the second update collects from frame 2000.
                if (index == updateOverInterval)
                {
                    std = (float)UpdateSignalStdAndMean(extractedRawFrames, updateOverInterval, updateRate, std, mean, out double mean_);
                    mean = (float)mean_;
                    threshold = std * stdFactor;
                    index = 0;
                    counter++;
                }

                #region spike detection

                if (Math.Abs(dataChunk[ii] - mean) > Math.Abs(dataChunk[ii - 1] - mean) && (Math.Abs(dataChunk[ii] - mean) >= Math.Abs(dataChunk[ii + 1] - mean)))
                {
                    long index1 = ii;
                    double maxOrMin1 = dataChunk[index1] - mean;
                    int plp_;
                    if (ii + plp >= numberOfFrames)
                        plp_ = (int)(numberOfFrames - ii - 1);
                    else
                        plp_ = plp;
                    long index2 = ii + 1;
                    double maxOrMin2 = maxOrMin1;
                    if (maxOrMin1 > 0) // Looking for positive spikes, assumes the first peak to be a maximum, but it can also be a minimum the second point isn't a local minimum...
                    {
                        for (long jj = ii + 1; jj <= ii + plp_; jj++)
                        {
                            if (dataChunk[jj] - mean < maxOrMin2)
                            {
                                index2 = jj;
                                maxOrMin2 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of increasing signal value, keeping the index of the largest one
                        for (long jj = ii + 1; jj < index2; jj++)
                        {
                            if (dataChunk[jj] - mean > maxOrMin1)
                            {
                                index1 = jj;
                                maxOrMin1 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of decreasing signal value, search for the lowest
                        if (index2 == (ii + plp_) && ((ii + plp_ + ol) < numberOfFrames))
                        {
                            for (long jj = index2 + 1; jj <= (ii + plp_ + ol); jj++)
                            {
                                if (dataChunk[jj] - mean < maxOrMin2)
                                {
                                    index2 = jj;
                                    maxOrMin2 = dataChunk[jj] - mean;
                                }
                            }
                        }
                    }
                    else // Looking for negative spikes, assumes the first peak to be a minimum , but it can also be a maximum the second point isn't a local minimum...
                    {
                        for (long jj = ii + 1; jj <= (ii + plp_); jj++)
                        {
                            if (dataChunk[jj] - mean > maxOrMin2)
                            {
                                index2 = jj;
                                maxOrMin2 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of decreasing signal value, keep the index of the lowest
                        for (long jj = ii + 1; jj < index2; jj++)
                        {
                            if (dataChunk[jj] - mean < maxOrMin1)
                            {
                                index1 = jj;
                                maxOrMin1 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of decreasing signal value, search for the highest
                        if (index2 == (ii + plp_) && ((ii + plp_ + ol) < numberOfFrames))
                        {
                            for (long jj = index2 + 1; jj <= (ii + plp_ + ol); jj++)
                            {
                                if (dataChunk[jj] - mean > maxOrMin2)
                                {
                                    index2 = jj;
                                    maxOrMin2 = dataChunk[jj] - mean;
                                }
                            }
                        }
                    }

                    // Uses the adaptive threshold in place of a fixed spikeThr.
                    if (Math.Abs(maxOrMin1 - maxOrMin2) >= threshold)
                    {
                        if (maxOrMin1 + mean < 3712.5 && maxOrMin1 + mean > -3712.5 &&
                            maxOrMin2 + mean < 3712.5 && maxOrMin2 + mean > -3712.5)
                        {
                            switch (sar)
                            {
                                case SpikeAssignmentRule.NegPeak:
                                    if (maxOrMin1 < maxOrMin2)
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                                case SpikeAssignmentRule.PosPeak:
                                    if (maxOrMin1 > maxOrMin2)
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                                case SpikeAssignmentRule.HigherPeak:
                                    if (Math.Abs(maxOrMin1) > Math.Abs(maxOrMin2))
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                            }

                            if (((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp > index2 &&
                                ((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp < numberOfFrames - 1)
                                i = ((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp;
                            else
                                i = index2 + 1;
                        }
                        else
                            i = ii + rp;
                    }
                }
                #endregion
            }
            Marshal.FreeHGlobal((IntPtr)extractedRawFrames);
            Spike[] outputSpikes = new Spike[spikesTimeIndexArr.Count];
            spikesTimeIndexArr.CopyTo(outputSpikes);

            // Returns the statistics as last updated, which are the inputs unchanged when no full
            // bin was collected.
            updatedMean = mean;
            updatedStd = std;

            return outputSpikes;
        }

        /// <summary>
        /// Same adaptive scan as the pointer overload, using the array length as the frame count
        /// and reading the bin size from allMeaRecInfos[deviceIndex].
        /// </summary>
        public unsafe Spike[] PreciseTimingSpikeDetection(double[] dataChunk, long relativeIndex, float mean, float std, float stdFactor,
            SpikeAssignmentRule sar, int plp, int rp, int ol, float updateRate, out float updatedMean, out float updatedStd)
        {
            int offlineUpdateOverInterval = (int)allMeaRecInfos[deviceIndex].MsToFrames(ConstAlgorithms.StdAndMeanDefault.BIN_SIZE_MS);
            double* extractedRawFrames = (double*)Marshal.AllocHGlobal((offlineUpdateOverInterval) * sizeof(double));

            int index = 0, counter = 1;
            float threshold = std * stdFactor;
            ArrayList spikesTimeIndexArr = new ArrayList();

            long i = 1;// Start 1 frame after, so the slope calculation doesn't get a wrong baseline
            for (long ii = 1; ii < (dataChunk.Length - 1); ii++)
            {
                if (ii < i)
                    ii = i;

                if (ii >= dataChunk.Length - 2)
                    break;

                if (ii >= (offlineUpdateOverInterval * counter) && dataChunk[ii] < 3712.5 && dataChunk[ii] > -3712.5)
                    extractedRawFrames[index++] = dataChunk[ii];
                if (index == offlineUpdateOverInterval)
                {
                    std = (float)UpdateSignalStdAndMean(extractedRawFrames, offlineUpdateOverInterval, updateRate, std, mean, out double mean_);
                    mean = (float)mean_;
                    threshold = std * stdFactor;
                    index = 0;
                    counter++;
                }

                #region spike detection

                if (Math.Abs(dataChunk[ii] - mean) > Math.Abs(dataChunk[ii - 1] - mean) && (Math.Abs(dataChunk[ii] - mean) >= Math.Abs(dataChunk[ii + 1] - mean)))
                {
                    long index1 = ii;
                    double maxOrMin1 = dataChunk[index1] - mean;
                    int plp_;
                    if (ii + plp >= dataChunk.Length)
                        plp_ = (int)(dataChunk.Length - ii - 1);
                    else
                        plp_ = plp;
                    long index2 = ii + 1;
                    double maxOrMin2 = maxOrMin1;
                    if (maxOrMin1 > 0) // Looking for positive spikes, assumes the first peak to be a maximum, but it can also be a minimum the second point isn't a local minimum...
                    {
                        for (long jj = ii + 1; jj <= ii + plp_; jj++)
                        {
                            if (dataChunk[jj] - mean < maxOrMin2)
                            {
                                index2 = jj;
                                maxOrMin2 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of increasing signal value, keeping the index of the largest one
                        for (long jj = ii + 1; jj < index2; jj++)
                        {
                            if (dataChunk[jj] - mean > maxOrMin1)
                            {
                                index1 = jj;
                                maxOrMin1 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of decreasing signal value, search for the lowest
                        if (index2 == (ii + plp_) && ((ii + plp_ + ol) < dataChunk.Length))
                        {
                            for (long jj = index2 + 1; jj <= (ii + plp_ + ol); jj++)
                            {
                                if (dataChunk[jj] - mean < maxOrMin2)
                                {
                                    index2 = jj;
                                    maxOrMin2 = dataChunk[jj] - mean;
                                }
                            }
                        }
                    }
                    else // Looking for negative spikes, assumes the first peak to be a minimum , but it can also be a maximum the second point isn't a local minimum...
                    {
                        for (long jj = ii + 1; jj <= (ii + plp_); jj++)
                        {
                            if (dataChunk[jj] - mean > maxOrMin2)
                            {
                                index2 = jj;
                                maxOrMin2 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of decreasing signal value, keep the index of the lowest
                        for (long jj = ii + 1; jj < index2; jj++)
                        {
                            if (dataChunk[jj] - mean < maxOrMin1)
                            {
                                index1 = jj;
                                maxOrMin1 = dataChunk[jj] - mean;
                            }
                        }

                        // Among a monotonic series of decreasing signal value, search for the highest
                        if (index2 == (ii + plp_) && ((ii + plp_ + ol) < dataChunk.Length))
                        {
                            for (long jj = index2 + 1; jj <= (ii + plp_ + ol); jj++)
                            {
                                if (dataChunk[jj] - mean > maxOrMin2)
                                {
                                    index2 = jj;
                                    maxOrMin2 = dataChunk[jj] - mean;
                                }
                            }
                        }
                    }

                    if (Math.Abs(maxOrMin1 - maxOrMin2) >= threshold)
                    {
                        if (maxOrMin1 + mean < 3712.5 && maxOrMin1 + mean > -3712.5 &&
                            maxOrMin2 + mean < 3712.5 && maxOrMin2 + mean > -3712.5)
                        {
                            switch (sar)
                            {
                                case SpikeAssignmentRule.NegPeak:
                                    if (maxOrMin1 < maxOrMin2)
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                                case SpikeAssignmentRule.PosPeak:
                                    if (maxOrMin1 > maxOrMin2)
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                                case SpikeAssignmentRule.HigherPeak:
                                    if (Math.Abs(maxOrMin1) > Math.Abs(maxOrMin2))
                                        spikesTimeIndexArr.Add(new Spike(index1 + relativeIndex));
                                    else
                                        spikesTimeIndexArr.Add(new Spike(index2 + relativeIndex));
                                    break;
                            }

                            if (((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp > index2 &&
                                ((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp < dataChunk.Length - 1)
                                i = ((Spike)spikesTimeIndexArr[spikesTimeIndexArr.Count - 1]).Time - relativeIndex + rp;
                            else
                                i = index2 + 1;
                        }
                        else
                            i = ii + rp;
                    }
                }
                #endregion
            }
            Marshal.FreeHGlobal((IntPtr)extractedRawFrames);
            Spike[] outputSpikes = new Spike[spikesTimeIndexArr.Count];
            spikesTimeIndexArr.CopyTo(outputSpikes);

            updatedMean = mean;
            updatedStd = std;

            return outputSpikes;
        }
        
        /// <summary>
        /// Detect spike using differential threshold algorithm
        /// </summary>
        /// <param name="dataChunk">Raw data</param>
        /// <param name="numberOfFrames">Number of frames in chunk</param>
        /// <param name="mean">Data mean</param>
        /// <param name="sar">Spike assignment rule algorithm</param>
        /// <param name="spikeThr">Spike threshold</param>
        /// <param name="swl">Sliding window length in frames</param>
        public unsafe Spike[] SlidingWindowDifferentialThreshold(double* dataChunk, long numberOfFrames, long relativeIndex, float mean, SpikeAssignmentRule sar, float spikeThr, int swl)
        {
            List<Spike> spikes = new List<Spike>();
            double max, min;
            long minIndex, maxIndex;
            int index = 0;
            // Every whole window is scanned: with 100 frames and swl 10, windows start at 0 to 90.
            // swl must be positive; with 0, index never advances.
            while (index + swl <= numberOfFrames)
            {
                // Each window gives at most one spike.
                double value = dataChunk[index];

                max = value;
                min = value;
                maxIndex = index;
                minIndex = index;
                // Strict comparisons keep the first position when a value repeats, so ties resolve
                // to the earliest frame in the window.
                for (int ii = 1; ii < swl; ii++)
                {
                    double dataPoint = dataChunk[index + ii];
                    if (dataPoint < min)
                    {
                        min = dataChunk[index + ii];
                        minIndex = index + ii;
                    }
                    if (dataChunk[index + ii] > max)
                    {
                        max = dataChunk[index + ii];
                        maxIndex = index + ii;
                    }
                }

                // A window holds a spike when its range reaches spikeThr and its extremes stay
                // inside ±3712.5. For example, a minimum of 1990 at offset 3 and a maximum of 2110
                // at offset 7 give 120, which passes 100; PosPeak then times the spike at offset 7
                // + relativeIndex.
                if ((Math.Abs(max - min) >= spikeThr) && max < 3712.5 && min > -3712.5)
                {
                    switch (sar)
                    {
                        case SpikeAssignmentRule.NegPeak:
                            spikes.Add(new Spike(minIndex + relativeIndex));
                            break;
                        case SpikeAssignmentRule.PosPeak:
                            spikes.Add(new Spike(maxIndex + relativeIndex));
                            break;
                        case SpikeAssignmentRule.HigherPeak:
                            // HigherPeak uses the distance from the mean, not the raw values, to
                            // choose between the two extremes.
                            if (Math.Abs(max - mean) > Math.Abs(min - mean))
                                spikes.Add(new Spike(maxIndex + relativeIndex));
                            else
                                spikes.Add(new Spike(minIndex + relativeIndex));
                            break;
                    }
                }
                index = index + swl;
            }

            return spikes.ToArray();
        }

        /// <summary>
        /// Same window scan as the pointer overload, with the array length as the frame count.
        /// </summary>
        public Spike[] SlidingWindowDifferentialThreshold(double[] dataChunk, long relativeIndex, float mean, SpikeAssignmentRule sar, float spikeThr, int swl)
        {
            List<Spike> spikes = new List<Spike>();
            double max, min;
            long minIndex, maxIndex;
            int index = 0;
            while (index + swl <= dataChunk.Length)
            {
                double value = dataChunk[index];

                max = value;
                min = value;
                maxIndex = index;
                minIndex = index;
                for (int ii = 1; ii < swl; ii++)
                {
                    double dataPoint = dataChunk[index + ii];
                    if (dataPoint < min)
                    {
                        min = dataChunk[index + ii];
                        minIndex = index + ii;
                    }
                    if (dataChunk[index + ii] > max)
                    {
                        max = dataChunk[index + ii];
                        maxIndex = index + ii;
                    }
                }

                if ((Math.Abs(max - min) >= spikeThr) && max < 3712.5 && min > -3712.5)
                {
                    switch (sar)
                    {
                        case SpikeAssignmentRule.NegPeak:
                            spikes.Add(new Spike(minIndex + relativeIndex));
                            break;
                        case SpikeAssignmentRule.PosPeak:
                            spikes.Add(new Spike(maxIndex + relativeIndex));
                            break;
                        case SpikeAssignmentRule.HigherPeak:
                            if (Math.Abs(max - mean) > Math.Abs(min - mean))
                                spikes.Add(new Spike(maxIndex + relativeIndex));
                            else
                                spikes.Add(new Spike(minIndex + relativeIndex));
                            break;
                    }
                }
                index = index + swl;
            }

            return spikes.ToArray();
        }

        /// <summary>
        /// Detect spikes using fixed threshold algorithm
        /// </summary>
        /// <param name="dataChunk">Raw data</param>
        /// <param name="numberOfFrames">Number of frames in chunk</param>
        /// <param name="relativeIndex">Relative time index in frames</param>
        /// <param name="mean">Chunk mean</param>
        /// <param name="sar">Spike assignment rule</param>
        /// <param name="spikeThr">Spike threshold</param>
        /// <param name="iwl">Interval window length in frames</param>
        /// <param name="rp">Refractory period in frames</param>
        /// <returns>Spikes array</returns>
        public unsafe Spike[] HardThresholdSpikeDetection(double* dataChunk, long numberOfFrames, long relativeIndex, double mean, SpikeAssignmentRule sar, double spikeThr, int iwl, int rp)
        {
            // Only one polarity is searched at a time, so HigherPeak is rejected. NegPeak and any
            // other value go to the negative branch.
            if (sar == SpikeAssignmentRule.HigherPeak)
                throw new ArgumentException("SpikeAssignementRule can't be 'HigherPeak'.");

            ArrayList spikes = new ArrayList();
            int peakIndex = 0;

            if (sar == SpikeAssignmentRule.PosPeak)
            {
                #region maximum
                // At the first sample at or above mean + spikeThr, the maximum is searched from
                // there over iwl frames, clipped to the chunk end.
                for (int jj = 0; jj < numberOfFrames; jj++)
                {
                    if (dataChunk[jj] - mean >= spikeThr)
                    {
                        peakIndex = jj + iwl <= numberOfFrames ? Functions.FindMaximum(dataChunk, jj, jj + iwl) : Functions.FindMaximum(dataChunk, jj, (int)numberOfFrames);

                        // A peak below 3712.5 is recorded, and the scan jumps to peak + rp; the
                        // loop increment then resumes one frame later. For example, a crossing at
                        // 100 with its peak at 108 and rp 50 resumes at 159.
                        if (dataChunk[peakIndex] < 3712.5)
                        {
                            spikes.Add(new Spike(peakIndex + relativeIndex));
                            jj = peakIndex + rp;
                        }
                        else
                        {
                            // An out-of-range peak is not recorded, and the scan resumes just
                            // after it without a refractory skip.
                            jj = (peakIndex + 1);
                        }
                    }
                }
                #endregion
            }
            else
            {
                #region minimum
                // The threshold is negated so the same comparison finds samples at or below mean −
                // spikeThr.
                spikeThr = -spikeThr;
                for (int jj = 0; jj < numberOfFrames; jj++)
                {
                    if (dataChunk[jj] - mean <= spikeThr)
                    {
                        peakIndex = jj + iwl <= numberOfFrames ? Functions.FindMinimum(dataChunk, jj, jj + iwl) : Functions.FindMinimum(dataChunk, jj, (int)numberOfFrames);

                        if (dataChunk[peakIndex] > -3712.5)
                        {
                            spikes.Add(new Spike(peakIndex + relativeIndex));
                            jj = peakIndex + rp;
                        }
                        else
                        {
                            jj = (peakIndex + 1);
                        }
                    }
                }
                #endregion
            }
            return (Spike[])spikes.ToArray(typeof(Spike));
        }

        /// <summary>
        /// Same crossing-and-peak scan as the pointer overload, with the array length as the frame
        /// count.
        /// </summary>
        public Spike[] HardThresholdSpikeDetection(double[] dataChunk, long relativeIndex, double mean, SpikeAssignmentRule sar, double spikeThr, int iwl, int rp)
        {
            if (sar == SpikeAssignmentRule.HigherPeak)
                throw new ArgumentException("SpikeAssignementRule can't be 'HigherPeak'.");

            ArrayList spikes = new ArrayList();
            int peakIndex = 0;

            if (sar == SpikeAssignmentRule.PosPeak)
            {
                #region maximum
                for (int jj = 0; jj < dataChunk.Length; jj++)
                {
                    if (dataChunk[jj] - mean >= spikeThr)
                    {
                        peakIndex = jj + iwl <= dataChunk.Length ? Functions.FindMaximum(dataChunk, jj, jj + iwl) : Functions.FindMaximum(dataChunk, jj, dataChunk.Length);

                        if (dataChunk[peakIndex] < 3712.5)
                        {
                            spikes.Add(new Spike(peakIndex + relativeIndex));
                            jj = peakIndex + rp;
                        }
                        else
                        {
                            jj = (peakIndex + 1);
                        }
                    }
                }
                #endregion
            }
            else
            {
                #region minimum
                spikeThr = -spikeThr;
                for (int jj = 0; jj < dataChunk.Length; jj++)
                {
                    if (dataChunk[jj] - mean <= spikeThr)
                    {
                        peakIndex = jj + iwl <= dataChunk.Length ? Functions.FindMinimum(dataChunk, jj, jj + iwl) : Functions.FindMinimum(dataChunk, jj, dataChunk.Length);

                        if (dataChunk[peakIndex] > -3712.5)
                        {
                            spikes.Add(new Spike(peakIndex + relativeIndex));
                            jj = peakIndex + rp;
                        }
                        else 
                        {
                            jj = (peakIndex + 1);
                        }
                    }
                }
                #endregion
            }
            return (Spike[])spikes.ToArray(typeof(Spike));
        }
        #endregion

        #region Waveform extraction
        /// <summary>
        /// Method to extract raw data centered around the given spike on a particular channel
        /// </summary>
        /// <param name="chCoord">Electrode channel coordinate</param>
        /// <param name="spkTs">Spike time</param>
        /// <param name="framesBeforeTs">Data to be extracted before the given spike time</param>
        /// <param name="framesAfterTs">Data to be extracted after the given spike time</param>
        /// <returns>Matrix of extracted raw data</returns>
        public static short[][] WaveformExtractionDigital(ChCoord chCoord, List<int> spkTs, Device device, int framesBeforeTs, int framesAfterTs)
        {
            // Each waveform has framesBeforeTs + 1 + framesAfterTs samples starting framesBeforeTs
            // before the spike. For example, 20 before and 40 after give 61 samples starting at t
            // − 20. Each spike is a separate single-channel read, and only its first row is kept.
            int nPoints = framesBeforeTs + 1 + framesAfterTs;
            short[][] wavForms = new short[spkTs.Count][];

            for (int ii = 0; ii < spkTs.Count; ii++)
            {
                wavForms[ii] = device.GetRawDigitalData(new ChCoord[] { chCoord }, spkTs[ii] - framesBeforeTs, nPoints)[0];
            }

            return wavForms;
        }

        /// <summary>
        /// Same extraction for spike times given as a long array.
        /// </summary>
        public static short[][] WaveformExtractionDigital(ChCoord chCoord, long[] spkTs, Device device, int framesBeforeTs, int framesAfterTs)
        {
            int nPoints = framesBeforeTs + 1 + framesAfterTs;
            short[][] wavForms = new short[spkTs.Length][];

            for (int ii = 0; ii < spkTs.Length; ii++)
            {
                wavForms[ii] = device.GetRawDigitalData(new ChCoord[] { chCoord }, spkTs[ii] - framesBeforeTs, nPoints)[0];
            }

            return wavForms;
        }

        /// <summary>
        /// Method to extract raw ANALOG data centered around the given spike on a particular channel
        /// </summary>
        /// <param name="chCoord">Electrode channel coordinate</param>
        /// <param name="spkTs">Spike time</param>
        /// <param name="framesBeforeTs">Data to be extracted before the given spike time</param>
        /// <param name="framesAfterTs">Data to be extracted after the given spike time</param>
        /// <returns>Matrix of extracted raw ANALOG data</returns>
        public static double[][] WaveformExtractionAnalog(ChCoord chCoord, long[] spkTs, Device device, int framesBeforeTs, int framesAfterTs)
        {
            // Same windows as the digital version, but read through GetRawAnalogData.
            int nPoints = framesBeforeTs + 1 + framesAfterTs;
            double[][] wavForms = new double[spkTs.Length][];

            for (int ii = 0; ii < spkTs.Length; ii++)
            {
                wavForms[ii] = device.GetRawAnalogData(new ChCoord[] { chCoord }, spkTs[ii] - framesBeforeTs, nPoints)[0];
            }

            return wavForms;
        }
        #endregion

        #region Burst Detection

        /// <summary>
        /// Finds bursts for each scheduled channel from its spike train. A channel with no spikes
        /// gets an empty array. Progress counts one step per channel, matching
        /// GetAnalysisStepCount.
        /// </summary>
        public void ComputeBurstDetection()
        {
            // This is the number of channel entries in SpikeTrains, not the number of spikes; with
            // no entries, nothing runs and no results are announced.
            int nSpks = allMeaResults[deviceIndex].SpikeTrains.Count;
            if (nSpks != 0)
            {
                Dictionary<ChCoord, Burst[]> burstTrains = allMeaResults[deviceIndex].BurstTrains;
                ChCoord[] ChCoords = scheduledChs[deviceIndex][AnalysesType.BurstDetection];

                for (int ii = 0; ii < ChCoords.Length; ii++)
                {
                    PauseThreadIfRequested();
                    if (cancelSource.IsCancellationRequested)
                        break;

                    // Reads the train through the indexer, so every scheduled channel needs a
                    // SpikeTrains entry or a KeyNotFoundException is thrown.
                    if (allMeaResults[deviceIndex].SpikeTrains[ChCoords[ii]].Length != 0)
                    {
                        Burst[] bursts = BurstDetection(allMeaResults[deviceIndex].SpikeTrains[ChCoords[ii]]);
                        burstTrains[ChCoords[ii]] = bursts;
                    }
                    else
                    {
                        burstTrains[ChCoords[ii]] = new Burst[] { };
                    }

                    if (StepForwardOnAnalysis != null)
                    {
                        StepForwardOnAnalysisEventArgs span = new StepForwardOnAnalysisEventArgs(threadIndex,
                            AnalysesType.BurstDetection, ii + 1);
                        StepForwardOnAnalysis(span);
                    }
                }

                // Results are announced only when the loop was not cancelled, though bursts
                // already computed stay in the dictionary.
                if (!cancelSource.IsCancellationRequested)
                {
                    allMeaResults[deviceIndex].NewAnalysisResults(AnalysesType.BurstDetection);
                }
            }
        }

        /// <summary>
        /// Groups consecutive spikes whose Isi is at most MaxIntraIsi; a group of at least
        /// MinNoOfIntraSpks spikes becomes a burst. Each spike's Isi is its gap to the previous
        /// spike, so a run of k short gaps covers k + 1 spikes, which is why the count starts at 1.
        /// </summary>
        public Burst[] BurstDetection(Spike[] spikes)
        {
            List<Burst> burstsResults = new List<Burst>();
            short minNOfSpikes = allProcessingParams[deviceIndex].BurstDetParams.MinNoOfIntraSpks;

            short maxIsi = allProcessingParams[deviceIndex].BurstDetParams.MaxIntraIsi;
            short interSpikes = 1;
            int jj = 1;
            // Trace with Isi values [-,5,5,50,5,5,5], maxIsi 10 and minimum 3: spikes 0–2 form a
            // burst. Spike 3 breaks the run and starts the next candidate, so spikes 3–6 form a
            // second burst of 4. A single-spike train never enters the loop.
            while (jj < spikes.Length)
            {
                while (jj < spikes.Length && spikes[jj].Isi <= maxIsi)
                {
                    interSpikes++;
                    jj++;
                }
                if (interSpikes >= minNOfSpikes)
                {
                    burstsResults.Add(new Burst(spikes[jj - interSpikes].Time, spikes[jj - 1].Time, interSpikes));
                }
                interSpikes = 1;
                // Skips past the spike that ended the run. Its long Isi belongs to the gap before
                // it, so it becomes the first spike of the next candidate.
                jj++;
            }

            if (burstsResults.Count > 0)
            {
                Burst[] burstArray = new Burst[burstsResults.Count];
                burstArray[0] = burstsResults[0];
                for (int ii = 1; ii < burstsResults.Count; ii++)
                {
                    burstArray[ii] = burstsResults[ii];
                    // Ibi is the gap from the previous burst's end to this burst's start, and Bp
                    // is the start-to-start distance, both in ms; the first burst keeps its
                    // default values.
                    burstArray[ii].Ibi = (float)Common.Utilities.Converters.ConvertTimeValue(burstArray[ii].Start - burstArray[ii - 1].End,
                        TimeUnitMeasures.Frames, TimeUnitMeasures.Milliseconds, allMeaRecInfos[deviceIndex].SamplingRate);
                    burstArray[ii].Bp = (float)Common.Utilities.Converters.ConvertTimeValue(burstArray[ii].Start - burstArray[ii - 1].Start,
                        TimeUnitMeasures.Frames, TimeUnitMeasures.Milliseconds, allMeaRecInfos[deviceIndex].SamplingRate);
                }
                return burstArray;
            }
            else
            {
                return new Burst[] { };
            }
        }
        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Arranges analog data in a rows × columns grid following the chip layout, placing each
        /// channel at [Row − 1][Col − 1] because the coordinates are 1-based; layout positions
        /// without a requested channel stay null.
        /// </summary>
        double[][][] GetAnalogDataByLayout(ChCoord[] takenChCoords, long startFrame, long nFrames)
        {
            double[][][] res = new double[devices[deviceIndex].MeaRecInfo.MeaChip.LayoutNRows][][];

            for (int i = 0; i < res.Length; i++)
            {
                res[i] = new double[devices[deviceIndex].MeaRecInfo.MeaChip.LayoutNCols][];
            }

            double[][] chsValues = devices[deviceIndex].GetRawAnalogData(takenChCoords, startFrame, nFrames);

            for (int i = 0; i < takenChCoords.Length; i++)
            {
                res[takenChCoords[i].Row - 1][takenChCoords[i].Col - 1] = chsValues[i];
            }
            return res;
        }

        #endregion

        #region Peak Extraction

        /// <summary>
        /// Static state shared by the peak extraction steps, so only one extraction can run at a
        /// time; a new call replaces the worker, control and form.
        /// </summary>
        static BackgroundWorker peakExtractionBackgroundWorker;
        static object gui;
        static ProgressBarForm ProcessForm;

        /// <summary>
        /// Starts the worker, then shows the progress form modally. ShowDialog blocks the caller
        /// until the form closes, and the completion handler closes it.
        /// </summary>
        public static void PeakExtraction(DeviceControl activeDeviceControl)
        {
            gui = activeDeviceControl;
            peakExtractionBackgroundWorker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            BackgroundWorker peakExtraction = peakExtractionBackgroundWorker;
            ProcessForm = new ProgressBarForm("Peak Extraction", 0, 100, "", ProgressBarForm.Buttons.AbortRetry);
            ProcessForm.ProcessStatusChanged += new ProgressBarForm.ProcessStatusChangedEventHandler(ProcessForm_ProcessStatusChanged);
            peakExtraction.DoWork += new DoWorkEventHandler(AbstractPeakExtraction);
            peakExtraction.ProgressChanged += new ProgressChangedEventHandler(peakExtraction_ProgressChanged);
            peakExtraction.RunWorkerCompleted += new RunWorkerCompletedEventHandler(peakExtraction_RunWorkerCompleted);
            peakExtraction.RunWorkerAsync();
            ProcessForm.ShowDialog(MainForm.Instance);
        }

        private static void ProcessForm_ProcessStatusChanged(object sender, ProgressBarForm.ProcessStatusChangedEventArgs e)
        {
            // An abort from the form requests cancellation only while the worker is running; the
            // worker checks for it before each batch.
            if (e.ProcessStatus == ProcessStatus.Aborted)
                {
                    if (peakExtractionBackgroundWorker.IsBusy)
                    {
                        peakExtractionBackgroundWorker.CancelAsync();
                    }
                }
        }

        /// <summary>
        /// Runs on the worker thread: it reads the spikes the device already detected, batch by
        /// batch over the whole recording, and collects them per channel. Isi values are filled in
        /// afterwards and the result is handed back through e1.Result.
        /// </summary>
        private static void AbstractPeakExtraction(object sender, DoWorkEventArgs e1)
        {
            DeviceControl recGUI = (DeviceControl)gui;

            ChCoord[] takenChCoords = recGUI.MeaRecInfo.GetRecChs(StreamType.Spikes);
            int[] nDetectedSpikes = recGUI.Device.GetNDetectedSpikes(takenChCoords);
            Dictionary<ChCoord, List<Spike>> spkTs = new Dictionary<ChCoord, List<Spike>>();

            for (int j = 0; j < takenChCoords.Length; j++)
            {
                // Lists start with the capacity reported by GetNDetectedSpikes, so adding each
                // channel's spikes rarely has to grow a list.
                spkTs[takenChCoords[j]] = new List<Spike>(nDetectedSpikes[j]);
            }

            long[][] chsSpikes;
            // A batch spans ten characteristic periods of the spike stream.
            long fromFrame = 0, toFrame = 0, stepFrames = 10L * recGUI.Device.ISourceMea.GetDiscontinuousStreamCharacteristicPeriod(0, StreamType.Spikes);
            while (fromFrame < recGUI.MeaRecInfo.NRecFrames)
            {
                if (peakExtractionBackgroundWorker.CancellationPending)
                {
                    e1.Cancel = true;
                    return;
                }

                // The last batch is clipped to the end of the recording.
                toFrame = fromFrame + stepFrames <= recGUI.MeaRecInfo.NRecFrames ?
                    fromFrame + stepFrames : recGUI.MeaRecInfo.NRecFrames;
                chsSpikes = recGUI.Device.GetSpikes(takenChCoords, fromFrame, toFrame);
                for (int j = 0; j < takenChCoords.Length; j++)
                    for (int k = 0; k < chsSpikes[j].Length; k++)
                        spkTs[takenChCoords[j]].Add(new Spike(chsSpikes[j][k]));

                fromFrame += stepFrames;
                // Reports the covered share as a percentage. For example, 1000000 frames in
                // batches of 200000 report 20, 40, 60, 80 and 100.
                peakExtractionBackgroundWorker.ReportProgress((int)(((double)fromFrame / (double)recGUI.MeaRecInfo.NRecFrames) * 100));
            }

            for (int j = 0; j < takenChCoords.Length; j++)
                for (int k = 1; k < spkTs[takenChCoords[j]].Count; k++)
                {
                    // Isi is the gap to the previous spike on the same channel, in ms; each
                    // channel's first spike keeps its default.
                    spkTs[takenChCoords[j]][k].Isi = (float)recGUI.Device.MeaRecInfo.FramesToMs(spkTs[takenChCoords[j]][k].Time - spkTs[takenChCoords[j]][k - 1].Time);
                }

            Dictionary<ChCoord, Spike[]> _spkTs = new Dictionary<ChCoord, Spike[]>();
            for (int j = 0; j < takenChCoords.Length; j++)
            {
                _spkTs[takenChCoords[j]] = spkTs[takenChCoords[j]].ToArray();
                // Clears the lists once copied to arrays, so each list's contents can be released
                // before the worker finishes.
                spkTs[takenChCoords[j]].Clear();
            }
            e1.Result = _spkTs;
        }

        private static void peakExtraction_ProgressChanged(object sender, ProgressChangedEventArgs e1)
        {
            ProcessForm.UpdateOverallProgressBar(e1.ProgressPercentage);
        }

        /// <summary>
        /// Reads e1.Result only when the worker neither failed nor was cancelled; in every case the
        /// progress form is closed, which releases the ShowDialog call in PeakExtraction.
        /// </summary>
        private static void peakExtraction_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e1)
        {
            if (e1.Error != null)
            {
                MessageBox.Show(MainForm.Instance, "An error occured", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                AppMessagesManager.Instance.AddException(e1.Error);
            }
            else if (!e1.Cancelled)
            {
                DeviceControl recGUI = (DeviceControl)gui;
                // Replaces the whole spike-train dictionary, so spike trains from an earlier
                // detection are dropped.
                recGUI.MeaResults.SpikeTrains = (Dictionary<ChCoord, Spike[]>)e1.Result;
                recGUI.MeaResults.ProcessingParams.SpikeDetParams.Chs = recGUI.MeaResults.SpikeTrains.Keys.ToArray();
                // The spike detection parameters are taken from the device's recording info at
                // index 0, so the results carry the settings the stored spikes were detected with.
                recGUI.MeaResults.ProcessingParams.SpikeDetParams.Params = recGUI.Device.ISourceMea.GetMeaRecInfo(0).SpikeDetParams;

                DeviceControl deviceControl = ((DeviceControl)gui);
                deviceControl.UpdateChCoordsAndTabs(new ChCoordsTypes[] { ChCoordsTypes.PeakDetected });
                deviceControl.MeaResults.SpikesOnlineComputed = true;
                // Marks the spikes as computed online and notifies listeners of MeaResults, as the
                // offline spike detection path does after its analyzer finishes.
                deviceControl.MeaResults.NewAnalysisResults(AnalysesType.SpikeDetection);
            }
            ProcessForm.Close();
        }
        #endregion
    }
    #endregion
}
