/*
 * Runs spike detection over a device's raw buffer, either live during acquisition or over a stored
 * recording, and reports spike times through events or into a caller's spike-train dictionary.
 * SetSpikeDetectorAndDelegates binds one SpikeDetector entry point per algorithm to a delegate
 * field. Spiking then sizes each read and the frames held back between reads. StartDetectingSpikes
 * loops over cycles from streamPos, runs the bound delegate per channel in parallel, and passes
 * the timestamps reported through SaveSpikeTimeStamp to the acquisition or recording
 * post-processing. In acquisition with automatic noise, the loop first gathers noise trials
 * through EvaluateOnlineNoise, which sets the channel set via SetOnlyNoisyChannelsFields before
 * detection can run. All per-channel arrays in cycleState are indexed by position in that set, and
 * StartBlankingNoise is a second loop that reads with margins around each cycle and reports raw
 * ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using _melreVan.Core;

using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.Diagnostic;
using CybeNix.DataProcessing.Scheduling;
using CybeNix.DataStorage;
using CybeNix.Devices;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Spike detection manager.
    /// </summary>
    public class SignalAnalyzer : IDisposable
    {
        #region Fields

        /// <summary>
        /// Set by the constructor. Acquisition forces the NegPeak assignment rule, uses the
        /// scheduler and online noise, and raises per-cycle events, while recording fills
        /// spikeTrains and reports progress.
        /// </summary>
        bool isAcquisition; // flag indicating the acquiring or the recording scenario
        // required for operations
        System.Threading.CancellationToken cancelToken; // cancellation token
        /// <summary>
        /// Only consulted in PostSpikingRecording, where a pending pause blocks between cycles; it
        /// stays null unless the overload taking a PauseToken is used.
        /// </summary>
        PauseToken pauseToken;
        /// <summary>
        /// Supplies the raw buffer, the channel-to-index and channel-to-tag mapping, sampling info
        /// and the MEA provider that decides whether any detector is built.
        /// </summary>
        Device device;
        SpikeDetSettings spikeDetSettings;

        // spike detection algorithms
        SpikeDetector spikeDetector;
        /// <summary>
        /// Entry points bound in SetSpikeDetectorAndDelegates: Ptsd, Swdt and HardThr fill the
        /// static and dynamic pair, and the other two algorithms fill their own. Any delegate not
        /// matching the configured algorithm stays null, so the loops choose one by that same
        /// algorithm setting.
        /// </summary>
        StaticDetectionHandler staticDetection;
        DynamicDetectionHandler dynamicDetection;
        SaturationDetectionHandler saturationDetection;
        QbdDetectionHandler qbdDetection;

        /// <summary>
        /// Makes Dispose release the detector only once.
        /// </summary>
        bool disposed; // disposed flag

        // auxiliary fields
        Dictionary<ChCoord, float[]> baseStdMean; // noise values per channel: std dev and mean respectively
        /// <summary>
        /// Absolute frame where the next read begins. It moves forward by the read length minus
        /// stopAtOffset, or is reset to the buffer's QueueTotalCount after a noise or discard pass.
        /// </summary>
        long streamPos; // the position of last processed value
        CycleChannelState cycleState; // channel fields

        /// <summary>
        /// Each loop registers this worker on the raw buffer for reads and removals and passes it
        /// to the acquisition scheduler. It is unregistered in each loop's finally block and on a
        /// noise-evaluation failure.
        /// </summary>
        SWorker worker = new SWorker("SpikeDetManager"); // worker registered on the raw buffer
        /// <summary>
        /// Caps parallelism only in the per-frame median loop and the per-channel detection loops;
        /// the noise loops call Parallel.For without it.
        /// </summary>
        ParallelOptions parallelOptions;

        // noise analysis
        bool signalAnalysisEnabled;
        /// <summary>
        /// Auto for the acquisition constructor; the recording constructor leaves it at the enum's
        /// default value. It decides whether SetOnlyNoisyChannelsFields copies noise values, and
        /// which branch the loops take when analysis cannot run.
        /// </summary>
        NoiseEvaluation noiseEvaluation;

        // used for online noisy channels detection
        OnlineNoiseState onlineNoise;

        /// <summary>
        /// Frames per second; used to turn milliseconds into frame counts and frame gaps into
        /// milliseconds.
        /// </summary>
        double samplingRate;
        // frames kept between consecutive cycles
        int stopAtOffset;
        /// <summary>
        /// Each Next() gives the frame count of the coming read; Reset is called whenever streamPos
        /// is repositioned.
        /// </summary>
        Cycler cycler; // number of frames per cycle

        // used for saturation detection
        short[] medians;

        // used to detect spikes with QBD
        short[][] frameSamples;

        /// <summary>
        /// Created on the first recording cycle with one list per channel tag and kept across runs;
        /// PostSpikingRecordingFinish copies the lists out and empties them.
        /// </summary>
        Dictionary<ushort, List<Spike>> spikeBuffer;

        // spike assignment
        Dictionary<ChCoord, Spike[]> spikeTrains;

        // rising and falling edge
        int risingEdgeLength = 770;
        /// <summary>
        /// Frame margins kept before (risingEdgeLength) and after each analysed cycle in
        /// StartBlankingNoise, which rounds them up to whole cycles.
        /// </summary>
        int fallingEdgeLength = 154;
        int bufferOffset; // track the starting position and when to remove the frames from buffer

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalAnalyzer"/> class. This will be used for acquisition.
        /// </summary>
        public SignalAnalyzer(Device device, SpikeDetSettings spikeDetSettings)
        {
            // setting acqMeaStream
            this.device = device;

            this.spikeDetSettings = spikeDetSettings;
            // The acquisition constructor takes the rate from the device; the recording one
            // receives it as an argument.
            samplingRate = device.MeaRecInfo.SamplingRate;
            // Starts empty. SetNoiseEvaluation fills it in manual mode, and EvaluateOnlineNoise
            // replaces it once all trials are collected.
            baseStdMean = new Dictionary<ChCoord, float[]>();
            parallelOptions = new ParallelOptions();
            // One task per logical processor by default; MaxDegreeOfParallelism can change it
            // later.
            parallelOptions.MaxDegreeOfParallelism = Environment.ProcessorCount;

            // Must be set before SetSpikeDetectorAndDelegates, which reads it to force the NegPeak
            // assignment rule.
            isAcquisition = true;

            // noise
            signalAnalysisEnabled = false;
            // Detection stays off until SignalAnalysisEnabled is set, and with Auto the channel
            // set is chosen by online noise evaluation.
            noiseEvaluation = NoiseEvaluation.Auto;

            // The detector and delegates bound here follow the algorithm in spikeDetSettings at
            // construction time.
            SetSpikeDetectorAndDelegates();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalAnalyzer"/> class. This will be used for recording.
        /// </summary>
        public SignalAnalyzer(Device device, SpikeDetSettings spikeDetSettings, ref Dictionary<ChCoord, float[]> baseStdMean, ref Dictionary<ChCoord, Spike[]> spikeTrains, double samplingRate, params TimeInterval[] skipIntervals)
        {
            this.device = device;
            this.spikeDetSettings = spikeDetSettings;
            // Keeps the caller's dictionary itself, so SetOnlyNoisyChannelsFields reads noise
            // values straight from it.
            this.baseStdMean = baseStdMean;
            // The caller's dictionary; PostSpikingRecordingFinish writes one spike array per
            // analysed channel into it.
            this.spikeTrains = spikeTrains;
            this.samplingRate = samplingRate;

            parallelOptions = new ParallelOptions();
            parallelOptions.MaxDegreeOfParallelism = Environment.ProcessorCount;

            // Runs while noiseEvaluation still holds the enum default. Unless that value is
            // Disabled or the algorithm is Qbd, baseStdMean needs an entry for every channel in
            // spikeDetSettings.Chs, or the dictionary lookup throws.
            SetOnlyNoisyChannelsFields(spikeDetSettings.Chs);

            // Set after the channel setup and before the detector is built, so the assignment rule
            // from the settings is kept for recording.
            isAcquisition = false;
            SetSpikeDetectorAndDelegates();
        }
        #endregion // Constructors

        #region Interface

        /// <summary>
        /// Gets or sets a value indicating whether to analyze the signal online.
        /// </summary>
        public bool SignalAnalysisEnabled
        {
            get { return signalAnalysisEnabled; }
            set
            {
                // Turning analysis on drops timestamps left in the per-channel lists from earlier
                // cycles, so the first report after enabling holds only new spikes. This is
                // skipped while no channel set exists.
                if (value && cycleState.channels != null)
                    for (int i = 0; i < cycleState.channels.Length; i++)
                        cycleState.channelSpikeTimes[i].Clear();
                signalAnalysisEnabled = value;
            }
        }

        /// <summary>
        /// Gets current noise evaluation mode.
        /// </summary>
        public NoiseEvaluation NoiseEvaluation
        {
            get { return noiseEvaluation; }
        }

        /// <summary>
        /// Gets or sets the maximum degree of parallelism (number of concurrent computations on different cores).
        /// </summary>
        public int MaxDegreeOfParallelism
        {
            get { return parallelOptions.MaxDegreeOfParallelism; }
            // Applies to the detection loops on their next Parallel.For call; -1 lifts the cap,
            // and 0 or values below -1 make this setter throw.
            set { parallelOptions.MaxDegreeOfParallelism = value; }
        }

        public SWorker SWorker
        {
            // Returns the worker created with this instance; the field is never replaced.
            get { return worker; }
        }

        /// <summary>
        /// Wraps SaveSpikeTimeStamp as the detector's callback, so every spike the detector reports
        /// lands in cycleState.channelSpikeTimes at the index it passes.
        /// </summary>
        void SetSpikeDetectorAndDelegates()
        {
            // create spike event delegate
            SpikeFound spdelegate = new SpikeFound(SaveSpikeTimeStamp);
            // Only the CybeNix provider gets a detector. For any other provider the detection
            // delegates stay null.
            switch (device.MeaChip.MeaSystem.Provider)
            {
                case MeaProvider._melreVan:
                    {
                        // Acquisition ignores the configured rule and always uses NegPeak;
                        // recording keeps the rule from the settings.
                        SpikeAssignmentRule assignRule = spikeDetSettings.Params.AssignmentRule;
                        if (isAcquisition)
                            assignRule = SpikeAssignmentRule.NegPeak;

                        // initialize spike detector
                        spikeDetector = new SpikeDetector(spdelegate, ConstAlgorithms.MeaRecording.CybeNixMaxSignal, ConstAlgorithms.MeaRecording.CybeNixMinSignal);

                        // set algorithm params
                        if (spikeDetSettings.Params.Algorithm == SpikeDetectionAlgorithm.Qbd)
                        {
                            // Qbd gets only its own initialisation, sized by the channel count of
                            // spikeDetSettings.Chs; InitAllAlgoButQbd is not called for it.
                            spikeDetector.InitQbd(samplingRate, spikeDetSettings.Chs.Length, spikeDetSettings.Params.QbdThreshold, spikeDetSettings.Params.QbdMinAvgAmp, spikeDetSettings.Params.QbdRepolarizationThreshold, spikeDetSettings.Params.QbdMinLenght, spikeDetSettings.Params.QbdMaxLenght);
                        }
                        else
                        {
                            // Rolling noise buffer length in frames: the bin length in ms divided
                            // by 1000, times the rate, truncated. For example, a 100 ms bin at
                            // 20000 Hz would give 2000 frames.
                            int bufferSize = (int)(ConstAlgorithms.StdAndMeanDefault.BIN_SIZE_MS / 1000.0 * samplingRate);

                            // Every non-Qbd algorithm, SaturationDetection included, shares this
                            // initialisation, with the settings' std factor and the chosen
                            // assignment rule passed as a byte.
                            spikeDetector.InitAllAlgoButQbd(ConstAlgorithms.SpikeDetDefault.SKIP_SAMPLES_WHEN_SATURATION, spikeDetSettings.Params.StdDevFactor, (byte)assignRule,
                                bufferSize, // for the rolling buffer used to refresh noise info in realtime during acq., that always means plotting
                                ConstAlgorithms.SpikeDetDefault.UPDATE_RATE_FOR_NOISE_INFO);
                        }

                        // distribute algo params
                        switch (spikeDetSettings.Params.Algorithm)
                        {
                            case SpikeDetectionAlgorithm.Ptsd:
                                // Millisecond parameters are converted to frames and truncated to
                                // int before reaching the detector.
                                spikeDetector.SetPTSDparams((int)device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.PtsdPeakLifetimePeriod),
                                    (int)device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.RefractoryPeriod), (int)device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.PtsdOvershoot));

                                // Both variants are bound; the loops choose between them on each
                                // cycle from IsNoiseUpdated.
                                staticDetection = spikeDetector.PTSDstatic;
                                dynamicDetection = spikeDetector.PTSDdinamic;
                                break;
                            case SpikeDetectionAlgorithm.Swdt:
                                // Only the window length is passed; Spiking and StartBlankingNoise
                                // convert the same setting again to size their reads.
                                spikeDetector.SetSWDTparams((int)device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.SwdtSlidingWindowLength));

                                staticDetection = spikeDetector.SWDTstatic;
                                dynamicDetection = spikeDetector.SWDTdinamic;
                                break;
                            case SpikeDetectionAlgorithm.HardThr:
                                // The same inspection window also becomes stopAtOffset in Spiking.
                                spikeDetector.SetHTparams((int)device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.HtInspectionWindowLength),
                                    (int)device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.RefractoryPeriod));

                                staticDetection = spikeDetector.HTstatic;
                                dynamicDetection = spikeDetector.HTdinamic;
                                break;
                            case SpikeDetectionAlgorithm.SaturationDetection:
                                // Saturation detection binds only its own delegate; the static and
                                // dynamic ones stay null.
                                saturationDetection = spikeDetector.SaturationDetection;
                                break;
                            case SpikeDetectionAlgorithm.Qbd:
                                qbdDetection = spikeDetector.Qbd;
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case MeaProvider.MultiChannelSystem:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the computed noise values for each channel.
        /// </summary>
        public Dictionary<ChCoord, float[]> GetNoiseValues()
        {
            // Returns the live dictionary, not a copy. After EvaluateOnlineNoise or a manual
            // SetNoiseEvaluation replace the field, references returned earlier no longer follow
            // it.
            return baseStdMean;
        }

        /// <summary>
        /// Sets the noise evaluation type.
        /// </summary>
        /// <param name="noiseEvaluation">Specify Offline or Online for automatic computation of noise values. Specify manual to provide noise values relative to each channel.</param>
        /// <param name="baseStdMean">Standard deviations and means for each channel; required only if noiseEvaluation is Manual.</param>
        public void SetNoiseEvaluation(NoiseEvaluation noiseEvaluation, Dictionary<ChCoord, float[]> baseStdMean)
        {
            // Only Manual needs values; for the other modes the argument is ignored.
            if (noiseEvaluation == NoiseEvaluation.Manual && baseStdMean == null)
                throw new ArgumentException("Noise values cannot be null when the noise evaluation is set to manual.");

            // Auto leaves the channel set untouched here; StartDetectingSpikes clears it during
            // acquisition, and online evaluation sets it again.
            this.noiseEvaluation = noiseEvaluation;

            // deep copy
            if (noiseEvaluation == NoiseEvaluation.Manual)
            {
                // The new dictionary keeps the caller's float arrays as its values.
                this.baseStdMean = new Dictionary<ChCoord, float[]>();
                // Channels not among the device's spike recording channels are dropped, so the
                // analysed set can be smaller than the caller's dictionary.
                ChCoord[] enabled = device.MeaRecInfo.SpikeRecChs;
                foreach (ChCoord ch in baseStdMean.Keys)
                    if (enabled.Contains(ch))
                        this.baseStdMean[ch] = baseStdMean[ch];
                // The kept channels become the analysed set, and their std and mean are loaded
                // into cycleState unless the algorithm is Qbd.
                SetOnlyNoisyChannelsFields(this.baseStdMean.Keys.ToArray());
            }
            else if (noiseEvaluation == NoiseEvaluation.Disabled)
                SetOnlyNoisyChannelsFields(spikeDetSettings.Chs);
        }

        /// <summary>
        /// Evaluates standard deviation and mean of the buffered raw data for each channel.
        /// </summary>
        public Dictionary<ChCoord, float[]> ManualEvaluateNoise(long startFrame, int nFrames)
        {
            // Both ends are checked against the buffered range. For example, a start of 1000 with
            // 500 frames needs RawBufferFirstFrame at most 1000 and RawBufferLastFrame at least
            // 1500.
            long endFrame = startFrame + nFrames;
            if (endFrame > device.RawBufferLastFrame)
                throw new IndexOutOfRangeException("The requested position is out of the range of available buffered data.");
            if (startFrame < device.RawBufferFirstFrame)
                throw new IndexOutOfRangeException("The requested position is out of the range of available buffered data.");

            // get raw data
            bool hasValidOldData;
            // Channels come from spikeDetSettings.Chs, not the current analysed set, so the result
            // covers every configured channel.
            int[] rawBufferChsIndex = device.RawBufferChsToIndexes(spikeDetSettings.Chs);
            short[][] newdata = device.RawBuffer.GetValues(worker, startFrame, nFrames, rawBufferChsIndex, out hasValidOldData);

            // evaluate std and mean
            double[] std = new double[rawBufferChsIndex.Length];
            double[] mean = new double[rawBufferChsIndex.Length];

            // A channel with any sample outside the min and max signal bounds is skipped and
            // reports zero std and mean, because the result arrays start zeroed.
            Parallel.For(0, rawBufferChsIndex.Length, delegate(int i)
            {
                if (!Functions.ExistOutOfRange(newdata[i], ConstAlgorithms.MeaRecording.CybeNixMinSignal, ConstAlgorithms.MeaRecording.CybeNixMaxSignal, false, false))
                    Functions.StandardDeviationdAndMean(newdata[i], out std[i], out mean[i]);
            });

            // The values are only returned; they change nothing here until passed to
            // SetNoiseEvaluation with Manual.
            Dictionary<ChCoord, float[]> noiseValues = new Dictionary<ChCoord, float[]>();
            for (int i = 0; i < spikeDetSettings.Chs.Length; i++)
                noiseValues[spikeDetSettings.Chs[i]] = new float[2] { (float)std[i], (float)mean[i] };

            return noiseValues;
        }

        /// <summary>
        /// Runs one noise trial per call while the loop waits for a channel set. Each call measures
        /// the latest bin, and the call that completes the last trial sets baseStdMean and the
        /// channel set and raises NoiseEvaluationFinished.
        /// </summary>
        void EvaluateOnlineNoise()
        {
            try
            {
                // streamPos holds QueueTotalCount from the previous pass (zero on the first), and
                // that count is compared with five seconds of frames.
                double elapsed = this.streamPos;
                // Frames before this point are discarded; at 20000 Hz the limit is 100000 frames.
                double shortest = 5.0 * samplingRate;

                if (elapsed < shortest)
                {
                    device.RawBuffer.RemoveAllValues(worker);
                    return;
                }

                // initialize arrays
                if (onlineNoise.trialIndex == 0)
                {
                    // The trial arrays are reallocated at the start of each round, so every slot
                    // starts at zero, and a skipped channel keeps zero for that trial.
                    onlineNoise.trialMeans = new double[spikeDetSettings.Chs.Length][];
                    onlineNoise.trialStdDevs = new double[spikeDetSettings.Chs.Length][];
                    for (int i = 0; i < spikeDetSettings.Chs.Length; i++)
                    {
                        onlineNoise.trialMeans[i] = new double[ConstAlgorithms.StdAndMeanDefault.ONLINE_NUMBER_OF_TRIALS];
                        onlineNoise.trialStdDevs[i] = new double[ConstAlgorithms.StdAndMeanDefault.ONLINE_NUMBER_OF_TRIALS];
                    }
                }

                // get raw data
                int[] rawBufferChsIndex = device.RawBufferChsToIndexes(spikeDetSettings.Chs);
                // Each trial uses only the most recent bin, taken only when more than a bin is
                // queued. A dequeue that returns nothing or reports hasValidOldData ends the call
                // without counting a trial.
                int binSize = (int)(ConstAlgorithms.StdAndMeanDefault.BIN_SIZE_MS / 1000.0 * samplingRate);
                short[][] newdata = new short[][] { };
                if (device.RawBuffer.QueueCount > binSize)
                {
                    bool hasValidOldData;
                    newdata = device.RawBuffer.DequeueLatestValues(worker, binSize, rawBufferChsIndex, out hasValidOldData);
                    if (newdata.Length == 0 || hasValidOldData)
                        return;
                }
                else
                    return;

                // evaluate BaseStdMean for this try
                Parallel.For(0, rawBufferChsIndex.Length, delegate(int i)
                {
                    // Out-of-range channels leave this trial's slots at zero, which the final step
                    // treats as invalid.
                    if (!Functions.ExistOutOfRange(newdata[i], ConstAlgorithms.MeaRecording.CybeNixMinSignal, ConstAlgorithms.MeaRecording.CybeNixMaxSignal, false, false))
                        Functions.StandardDeviationdAndMean(newdata[i], out onlineNoise.trialStdDevs[i][onlineNoise.trialIndex], out onlineNoise.trialMeans[i][onlineNoise.trialIndex]);
                });

                // add up the try
                onlineNoise.trialIndex++;

                // all tries collected
                if (onlineNoise.trialIndex == ConstAlgorithms.StdAndMeanDefault.ONLINE_NUMBER_OF_TRIALS)
                {
                    // final evaluation of BaseStdMean (along row for each channel)
                    baseStdMean = new Dictionary<ChCoord, float[]>();
                    // std, mean and includedChs grow together, so index i in all three refers to
                    // the same channel.
                    List<double> std = new List<double>();
                    List<double> mean = new List<double>();
                    List<int> includedChs = new List<int>();
                    int invalidchs = 0;
                    for (int c = 0; c < spikeDetSettings.Chs.Length; c++)
                    {
                        // filter invalid values (max signal or min signal or samplings values out of range)
                        IEnumerable<double> valids = onlineNoise.trialStdDevs[c].Except(new double[] { 0 });
                        // A channel keeps the smallest nonzero std across trials and the average
                        // of its nonzero means. Except also drops repeated values, so equal trial
                        // values count once; a channel with no nonzero std counts as invalid.
                        if (valids.Count() != 0)
                        {
                            std.Add(valids.Min());
                            mean.Add(onlineNoise.trialMeans[c].Except(new double[] { 0 }).Average());

                            includedChs.Add(c);
                        }
                        else
                            invalidchs++;
                    }

                    // final filter for outliers
                    double stdstd;
                    double meanstd;
                    // A channel is kept only if its std lies strictly within meanstd ±
                    // ONLINE_OUTLIERS_THR × stdstd. With meanstd 10, stdstd 2 and a threshold of
                    // 3, only stds between 4 and 16 survive.
                    Functions.StandardDeviationdAndMean(std.ToArray(), out stdstd, out meanstd);
                    int outliers = 0;
                    for (int i = 0; i < includedChs.Count; i++)
                        if (std[i] > meanstd - ConstAlgorithms.StdAndMeanDefault.ONLINE_OUTLIERS_THR * stdstd && std[i] < meanstd + ConstAlgorithms.StdAndMeanDefault.ONLINE_OUTLIERS_THR * stdstd)
                            baseStdMean[spikeDetSettings.Chs[includedChs[i]]] = new float[2] { (float)std[i], (float)mean[i] };
                        else
                            outliers++;

                    // If every channel was dropped, the channel set is empty,
                    // CanPerformSignalAnalysis stays false for non-manual noise, and the loop
                    // starts another round.
                    onlineNoise.trialIndex = 0; // reset std analyzer counter

                    // fix the online size of noisy arrays
                    SetOnlyNoisyChannelsFields(baseStdMean.Keys.ToArray());

                    // signal to the caller
                    OnNoiseEvaluationFinished(new NoiseEvaluationFinishedEventArgs(baseStdMean, invalidchs, outliers, meanstd, stdstd));
                }
            }
            catch (Exception e)
            {
                // On failure the worker leaves the raw buffer and the error is logged, not
                // rethrown.
                device.RawBuffer.Unregister(worker);
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// Rebuilds every per-channel array of cycleState for the given channels, so all of them
        /// share one length and order. Spike times, raw ranges and start positions begin empty or
        /// zero.
        /// </summary>
        void SetOnlyNoisyChannelsFields(ChCoord[] onlynoisy)
        {
            cycleState.channels = onlynoisy;
            // Raw buffer indexes in the same order as the channels; reads return one row per entry
            // here.
            cycleState.channelIndexes = device.RawBufferChsToIndexes(onlynoisy);

            cycleState.channelTags = device.MeaChip.ChsToTags(onlynoisy);

            cycleState.channelStartFrom = new int[onlynoisy.Length];

            // With noise disabled the existing mean and std arrays are left as they are; with none
            // yet, as at an acquisition's start, they are made and hold zeros.
            if (noiseEvaluation != NoiseEvaluation.Disabled || cycleState.channelMeans == null)
            {
                cycleState.channelStdDevs = new double[onlynoisy.Length];
                cycleState.channelMeans = new double[onlynoisy.Length];
            }

            cycleState.channelSpikeTimes = new List<long>[onlynoisy.Length];
            cycleState.channelRawRanges = new SparseRangeArray<short>[onlynoisy.Length];
            for (int i = 0; i < onlynoisy.Length; i++)
            {
                // Noise values are copied only when noise is enabled and the algorithm is not Qbd;
                // baseStdMean[ch][0] is the std and [1] the mean.
                if (noiseEvaluation != NoiseEvaluation.Disabled && spikeDetSettings.Params.Algorithm != SpikeDetectionAlgorithm.Qbd)
                {
                    cycleState.channelStdDevs[i] = baseStdMean[onlynoisy[i]][0];
                    cycleState.channelMeans[i] = baseStdMean[onlynoisy[i]][1];
                }

                cycleState.channelSpikeTimes[i] = new List<long>();
                cycleState.channelRawRanges[i] = new SparseRangeArray<short>();
            }
        }

        /// <summary>
        /// For each algorithm, sets the read sizes and stopAtOffset and sets the dequeue signal.
        /// stopAtOffset is the number of frames at the end of each read that are not consumed and
        /// are read again next cycle. Called once near the start of StartDetectingSpikes.
        /// </summary>
        void Spiking(int nFramesPerCycle)
        {
            // These defaults cover SaturationDetection and any other unlisted algorithm: fixed
            // reads of nFramesPerCycle frames, with nothing held back.
            stopAtOffset = 0;
            cycler = new Cycler(new int[] { nFramesPerCycle });
            device.RawBuffer.SetDequeueSignal(worker, nFramesPerCycle);
            medians = null;

            // frames to wait in the buffer before requesting (algorithms analysis)
            int nFramesBuffered;
            switch (spikeDetSettings.Params.Algorithm)
            {
                case SpikeDetectionAlgorithm.Ptsd:
                    // PTSD holds back its peak lifetime plus overshoot; if these convert to 20 and
                    // 10 frames, 30 frames are held back.
                    stopAtOffset = (int)(device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.PtsdPeakLifetimePeriod) + device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.PtsdOvershoot));

                    // A cycle must be at least twice the held-back frames; with 30 held back,
                    // fewer than 60 frames per cycle throws.
                    if (nFramesPerCycle < stopAtOffset * 2)
                        throw new InvalidOperationException("The number of acquired frames per cycle is too small compared to the spike detection parameters.");

                    // The cycler holds the plain cycle size and the size widened by stopAtOffset.
                    // Since streamPos advances by read length minus stopAtOffset, a read of
                    // nFramesPerCycle + 30 frames moves on by exactly nFramesPerCycle.
                    cycler = new Cycler(new int[] { nFramesPerCycle, nFramesPerCycle + stopAtOffset }); // a cycler that simulates the process as if there was the reprogrammer
                    cycler.Jump = 1;
                    if (isAcquisition)
                        AcqController.SpikeDetMaxRemainderOnCycle = stopAtOffset;
                    device.RawBuffer.SetDequeueSignal(worker, nFramesPerCycle);
                    break;
                case SpikeDetectionAlgorithm.HardThr:
                    // HardThr holds back one inspection window, with the same two-size cycler and
                    // the same twice-the-hold minimum.
                    stopAtOffset = (int)device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.HtInspectionWindowLength);

                    if (nFramesPerCycle < stopAtOffset * 2)
                        throw new InvalidOperationException("The number of acquired frames per cycle is too small compared to the spike detection parameters.");

                    cycler = new Cycler(new int[] { nFramesPerCycle, nFramesPerCycle + stopAtOffset }); // a cycler that simulates the process as if there was the reprogrammer
                    cycler.Jump = 1;
                    if (isAcquisition)
                        AcqController.SpikeDetMaxRemainderOnCycle = stopAtOffset;
                    device.RawBuffer.SetDequeueSignal(worker, nFramesPerCycle);
                    break;
                case SpikeDetectionAlgorithm.Swdt:
                    // SWDT holds nothing back; instead SwdtCycler picks read sizes that line up
                    // with the sliding window.
                    stopAtOffset = 0;
                    if (nFramesPerCycle < (int)device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.SwdtSlidingWindowLength) * 2)
                        throw new InvalidOperationException("The number of acquired frames per cycle is too small compared to the spike detection parameters.");

                    cycler = SwdtCycler((int)device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.SwdtSlidingWindowLength), nFramesPerCycle, out nFramesBuffered);

                    // During acquisition AcqController gets the largest lag SwdtCycler found
                    // between received and read frames.
                    if (isAcquisition)
                        AcqController.SpikeDetMaxRemainderOnCycle = nFramesBuffered;
                    device.RawBuffer.SetDequeueSignal(worker, Functions.Min(cycler.ToArray()));
                    break;
                case SpikeDetectionAlgorithm.Qbd:
                    // Qbd always analyses every configured channel.
                    SetOnlyNoisyChannelsFields(spikeDetSettings.Chs);

                    // the allocated buffer for saturation removal (can be removed if moved online)
                    medians = new short[nFramesPerCycle];
                    // Per-frame scratch rows for the cross-channel median. They hold
                    // nFramesPerCycle frames, so no read may exceed that; the single-size default
                    // cycler keeps reads at that length.
                    frameSamples = new short[nFramesPerCycle][];
                    for (int i = 0; i < nFramesPerCycle; i++)
                        frameSamples[i] = new short[cycleState.ChannelCount];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stores the pause token used by recording post-processing, then runs the same loop as the
        /// overload without one.
        /// </summary>
        public void StartDetectingSpikes(int nFramesPerCycle, System.Threading.CancellationToken cancel, PauseToken pause)
        {
            this.pauseToken = pause;

            this.StartDetectingSpikes(nFramesPerCycle, cancel);
        }

        /// <summary>
        /// Decides whether a loop iteration runs detection. Qbd and SaturationDetection need no
        /// noise values and Manual already has them; the other cases need a non-empty channel set
        /// from noise evaluation.
        /// </summary>
        public bool CanPerformSignalAnalysis()
        {
            switch (spikeDetSettings.Params.Algorithm)
            {
                case SpikeDetectionAlgorithm.Qbd:
                case SpikeDetectionAlgorithm.SaturationDetection:
                    return true;
                default:
                    break;
            }

            if (noiseEvaluation == NoiseEvaluation.Manual)
                return true;

            if (cycleState.channels != null)
                return cycleState.channels.Length != 0;

            return false;
        }

        /// <summary>
        /// Main detection loop, run on the caller's thread until cancellation, an empty read or
        /// hasValidOldData. Each iteration analyses one cycle, runs a noise trial or discards
        /// buffered frames.
        /// </summary>
        public void StartDetectingSpikes(int nFramesPerCycle, System.Threading.CancellationToken cancel)
        {
            try
            {
                this.cancelToken = cancel;

                // During acquisition with online noise the channel set is cleared, so analysis
                // waits until noise values define it again. Manual and disabled noise keep the set
                // SetNoiseEvaluation made.
                if (isAcquisition && noiseEvaluation == NoiseEvaluation.Auto)
                    cycleState.channels = null;

                // resetting global buffer pointer
                streamPos = 0;
                // Registered here and unregistered in finally, so every exit path releases the
                // worker.
                device.RawBuffer.Register(worker);

                bool hasValidOldData = false;

                // Spiking can throw for a cycle too short for the algorithm; the catch logs it and
                // the loop never starts.
                Spiking(nFramesPerCycle);

                // During acquisition each iteration is bracketed by the scheduler's RequestToStart
                // and SignalCompletion calls for this worker.
                while (!hasValidOldData && !cancel.IsCancellationRequested)
                {
                    // start request cvcle
                    if (isAcquisition)
                        AcqController.Scheduler.RequestToStart(worker);

                    // EVALUATE ONLINE
                    if ((CanPerformSignalAnalysis() && signalAnalysisEnabled) || !isAcquisition)
                    {
                        // get new data. In case of recording, no wait.
                        short[][] raw;
                        {
                            // Reads cycler.Next() frames from streamPos for the analysed channels
                            // only, one row per channel in cycleState order; an empty result ends
                            // the loop.
                            raw = device.RawBuffer.GetValues(worker, streamPos, cycler.Next(), cycleState.channelIndexes, out hasValidOldData);

                            if (raw.Length == 0)
                                break;
                        }

                        // QBD computed medians
                        if (spikeDetSettings.Params.Algorithm == SpikeDetectionAlgorithm.Qbd)
                        {
                            // saturation detection is not part of the new CybeNix4.LIB, we therefore remove saturations here
                            Parallel.For(0, raw[0].Length, parallelOptions, delegate(int c)
                            {
                                // Transposes the cycle into frame rows and takes the median across
                                // channels for each frame; Qbd receives these medians with each
                                // channel's samples.
                                for (int i = 0; i < cycleState.ChannelCount; i++)
                                    frameSamples[c][i] = raw[i][c];

                                medians[c] = _melreVan.Core.Functions.Median(frameSamples[c]);
                            });
                        }

                        // call spike detection algorithm
                        Parallel.For(0, cycleState.ChannelCount, parallelOptions, delegate(int i)
                        {
                            // Each task handles one channel index i, so it touches only that
                            // channel's start, mean and std slots. The dynamic variant writes its
                            // updated mean and std back into cycleState by ref.
                            switch (spikeDetSettings.Params.Algorithm)
                            {
                                case SpikeDetectionAlgorithm.Qbd:
                                    qbdDetection(i, raw[i], medians, streamPos);
                                    break;
                                default:
                                    if (spikeDetSettings.Params.Algorithm == SpikeDetectionAlgorithm.SaturationDetection)
                                        saturationDetection(i, raw[i], streamPos);
                                    else if (spikeDetSettings.Params.IsNoiseUpdated)
                                        dynamicDetection(i, raw[i], streamPos, ref cycleState.channelStartFrom[i], stopAtOffset, ref cycleState.channelMeans[i], ref cycleState.channelStdDevs[i]);
                                    else
                                        staticDetection(i, raw[i], streamPos, ref cycleState.channelStartFrom[i], stopAtOffset, cycleState.channelMeans[i], cycleState.channelStdDevs[i]);
                                    break;
                            }
                        });

                        // post processing
                        if (isAcquisition)
                            PostSpikingAcquisition(streamPos, streamPos + raw[0].Length - stopAtOffset);
                        else
                            PostSpikingRecording();

                        // Advances by the frames consumed: with a 1050-frame read and a
                        // stopAtOffset of 50, streamPos moves by 1000, and the last 50 frames
                        // start the next read.
                        streamPos += raw[0].Length - stopAtOffset;

                        // removing already analyzed values (that's different from JIT analysis!)
                        device.RawBuffer.RemoveValues(worker, streamPos - 1);
                    }
                    else if (noiseEvaluation == NoiseEvaluation.Auto && spikeDetSettings.Params.Algorithm != SpikeDetectionAlgorithm.Qbd)
                    {
                        // With Auto noise and a non-Qbd algorithm, one noise trial runs in place
                        // of detection, and streamPos is then set to QueueTotalCount.
                        EvaluateOnlineNoise();
                        cycler.Reset();
                        streamPos = device.RawBuffer.QueueTotalCount;
                    }
                    else // no spike detection in this first loop
                    {
                        // No analysis is possible yet, so the buffered frames are dropped and the
                        // read position is moved the same way.
                        device.RawBuffer.RemoveAllValues(worker);
                        cycler.Reset();
                        streamPos = device.RawBuffer.QueueTotalCount;

                    }

                    // in case of acquisition, signal the end of this cycle
                    if (isAcquisition)
                        AcqController.Scheduler.SignalCompletion(worker);
                }

                // Only recording copies the buffered spikes into the caller's spikeTrains; this is
                // skipped when the loop exits by exception.
                if (!isAcquisition)
                    PostSpikingRecordingFinish();

                // Raised on this thread after the loop ends normally; it is not raised when an
                // exception was caught.
                OnSpikeDetectionFinished(EventArgs.Empty);
            }

            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
            finally
            {
                device.RawBuffer.Unregister(worker);
            }
        }

        /// <summary>
        /// Called by the detector from the Parallel.For tasks; chIndex selects the list of one
        /// analysed channel.
        /// </summary>
        void SaveSpikeTimeStamp(int chIndex, long timestamp)
        {
            // we don't copy directly the ts because they will differ in absolute time and we want to let the caller
            // decide which ts interval to copy over (e.g. can un-sync the recording)
            cycleState.channelSpikeTimes[chIndex].Add(timestamp);
        }

        /// <summary>
        /// Sends one cycle's spike times to SpikeAnalysisCycleCompleted, then clears them. The body
        /// runs once and is skipped when cancellation is already requested, which leaves the lists
        /// as they are.
        /// </summary>
        void PostSpikingAcquisition(long intervalStart, long intervalEnd)
        {
            // check cancellation
            bool cancel = cancelToken.IsCancellationRequested;

            // rasterise
            while (!cancel)
            {
                // A first pass counts the channels with spikes so the tag and list arrays can be
                // sized exactly.
                int chsWithSpikes = 0;
                for (int cycle = 0; cycle < cycleState.channelSpikeTimes.Length; cycle++)
                {
                    int count = cycleState.channelSpikeTimes[cycle].Count;
                    if (count == 0)
                        continue;
                    chsWithSpikes++;
                }

                // When no channel has spikes the event still fires, with SpikesFound false and
                // null arrays, so subscribers get the interval of each analysed cycle.
                ushort[] tags = null;
                List<long>[] tss = null;
                if (chsWithSpikes != 0)
                {
                    tags = new ushort[chsWithSpikes];
                    tss = new List<long>[chsWithSpikes];
                    int q = 0;
                    for (int cycle = 0; cycle < cycleState.ChannelCount; cycle++)
                    {
                        int count = cycleState.channelSpikeTimes[cycle].Count;
                        if (count == 0)
                            continue;

                        tags[q] = cycleState.channelTags[cycle];
                        // The event carries the live lists, which are cleared right after the
                        // handlers return, so subscribers must copy what they keep before
                        // returning.
                        tss[q] = cycleState.channelSpikeTimes[cycle];
                        q++;
                    }
                }

                if (SpikeAnalysisCycleCompleted != null)
                    SpikeAnalysisCycleCompleted(this, new SpikeAnalysisCycleCompletedEventArgs(chsWithSpikes != 0, intervalStart, intervalEnd, tags, tss));

                for (int cycle = 0; cycle < cycleState.ChannelCount; cycle++)
                    cycleState.channelSpikeTimes[cycle].Clear();

                break;
            }
        }

        /// <summary>
        /// Moves one cycle's spike times into spikeBuffer as Spike objects with inter-spike
        /// intervals, then reports progress. It runs once unless cancellation is already requested.
        /// </summary>
        void PostSpikingRecording()
        {
            // check cancellation
            bool cancel = cancelToken.IsCancellationRequested;

            // rasterise
            while (!cancel)
            {
                // wait if paused
                if (pauseToken != null && pauseToken.IsPauseRequested)
                    pauseToken.WaitUntillPaused();

                // Built on first use from the current tags, so the channel set must be fixed
                // before the first recording cycle.
                if (spikeBuffer == null)
                {
                    // init
                    spikeBuffer = new Dictionary<ushort, List<Spike>>();
                    for (int i = 0; i < cycleState.channelTags.Length; i++)
                        spikeBuffer[cycleState.channelTags[i]] = new List<Spike>();
                }

                if (spikeDetSettings.Params.Algorithm != SpikeDetectionAlgorithm.SaturationDetection)
                {
                    for (int i = 0; i < cycleState.ChannelCount; i++)
                    {
                        for (int k = 0; k < cycleState.channelSpikeTimes[i].Count; k++)
                        {
                            // The ISI in ms is the gap to the previous spike in the same channel's
                            // buffer, even across cycles: 200 frames at 20000 Hz gives 10 ms. A
                            // channel's first spike keeps the default Isi.
                            spikeBuffer[cycleState.channelTags[i]].Add(new Spike(cycleState.channelSpikeTimes[i][k]));
                            int lastindex = spikeBuffer[cycleState.channelTags[i]].Count - 1;
                            if (lastindex - 1 >= 0)
                                spikeBuffer[cycleState.channelTags[i]][lastindex].Isi = (float)((spikeBuffer[cycleState.channelTags[i]][lastindex].Time - spikeBuffer[cycleState.channelTags[i]][lastindex - 1].Time) / samplingRate * 1000.0);
                        }
                        cycleState.channelSpikeTimes[i].Clear();
                    }
                }

                else
                {
                    for (int i = 0; i < cycleState.ChannelCount; i++)
                    {
                        // For saturation the times come in start/end pairs, and every frame in
                        // [start, end) becomes a Spike, so consecutive entries are
                        // 1000/samplingRate ms apart. Each list is expected to hold an even count.
                        for (int k = 0; k < cycleState.channelSpikeTimes[i].Count; k+=2)
                            for (long s = cycleState.channelSpikeTimes[i][k]; s < cycleState.channelSpikeTimes[i][k + 1]; s++)
                            {
                                spikeBuffer[cycleState.channelTags[i]].Add(new Spike(s));
                                int lastindex = spikeBuffer[cycleState.channelTags[i]].Count - 1;
                                if (lastindex - 1 >= 0)
                                    spikeBuffer[cycleState.channelTags[i]][lastindex].Isi = (float)((spikeBuffer[cycleState.channelTags[i]][lastindex].Time - spikeBuffer[cycleState.channelTags[i]][lastindex - 1].Time) / samplingRate * 1000.0);

                            }
                        cycleState.channelSpikeTimes[i].Clear();
                    }
                }

                // Progress is measured in steps out of NUMBER_OF_STEPS, from streamPos before this
                // cycle's advance: streamPos 500000 of 1000000 frames with 100 steps reports 50.
                if (!isAcquisition)
                    OnStepForwardOnAnalysis(new ProcessingManager.StepForwardOnAnalysisEventArgs(0, AnalysesType.SpikeDetection, (int)(streamPos * ConstAlgorithms.SpikeDetDefault.NUMBER_OF_STEPS / device.MeaRecInfo.NRecFrames)));
                break;
            }
        }

        /// <summary>
        /// Fills the caller's spikeTrains, then empties each buffer but keeps it for a later run.
        /// When no cycle ran (spikeBuffer was never made), each channel gets an empty train.
        /// </summary>
        void PostSpikingRecordingFinish()
        {
            // assing rasters
            for (int i = 0; i < cycleState.channels.Length; i++)
            {
                // Trains are keyed by channel coordinate in cycleState order, replacing any train
                // the caller already had for that channel.
                spikeTrains[cycleState.channels[i]] = spikeBuffer == null ? new Spike[0] : spikeBuffer[cycleState.channelTags[i]].ToArray();

                // reset for possible upcoming analysis
                spikeBuffer?[cycleState.channelTags[i]].Clear();
            }
        }

        /// <summary>
        /// Builds SWDT read sizes that keep the total read in step with frames received in chunks
        /// of nFramesPerCycle. nFramesBuffered reports the largest number of received frames left
        /// unread at any step.
        /// </summary>
        Cycler SwdtCycler(int sliding_window_length, int nFramesPerCycle, out int nFramesBuffered)
        {
            // If nFramesPerCycle divides evenly by this multiple, one fixed size suffices and
            // nothing stays buffered.
            int upMultiple = Functions.NearestMultiple(sliding_window_length, nFramesPerCycle);

            // if there is no leftover, use the multiple
            if (nFramesPerCycle % upMultiple == 0)
            {
                nFramesBuffered = 0;
                return new Cycler(new int[] { upMultiple });
            }

            // sequence of poll times that will restore MEA dev clock after each cycle (not drift)
            int downMultiple = Functions.NearestMultipleDown(sliding_window_length, nFramesPerCycle);

            // synchronizing that to nFramesPerCycle up multiple
            int upMultipleSame = Functions.NearestMultipleUp(sliding_window_length, nFramesPerCycle);

            // cur counts frames scheduled for reading and i counts frames received. Each step adds
            // the smaller multiple when the larger would pass the next cycle's total, and the loop
            // stops once the two match. With 900, 1200 and 1000-frame cycles: [900] gives lag 100,
            // then 900 (2100 > 2000) gives lag 200, then 1200 (3000 is not > 3000) brings cur to
            // 3000 = i, so the result is [900, 900, 1200] with nFramesBuffered 200.
            List<int> bulk = new List<int>();
            bulk.Add(downMultiple); //do not use upMultiple as based on end and not on length duration
            int cur = downMultiple;

            int i = nFramesPerCycle; //do not use upMultiple as based on end and not on length duration
            nFramesBuffered = i - cur;
            while (cur != i)
            {
                if (cur + upMultipleSame > i + nFramesPerCycle)
                {
                    bulk.Add(downMultiple); // the next polled amount
                    cur += downMultiple; // we add the multiple down, so that in next iteration we add the multiple up
                }
                else
                {
                    bulk.Add(upMultipleSame);
                    cur += upMultipleSame;
                }

                i += nFramesPerCycle;

                if (i - cur > nFramesBuffered)
                {
                    nFramesBuffered = i - cur;
                }
            }

            return new Cycler(bulk.ToArray());
        }

        #endregion // Interface

        #region Event raisers

        /// <summary>
        /// Copies the handler to a local before the null check, so an unsubscribe on another thread
        /// between the check and the call cannot leave a null to invoke.
        /// </summary>
        void OnNoiseEvaluationFinished(NoiseEvaluationFinishedEventArgs e)
        {
            EventHandler<NoiseEvaluationFinishedEventArgs> handler = NoiseEvaluationFinished;
            if (handler != null)
                handler(this, e);
        }

        void OnSpikeDetectionFinished(EventArgs e)
        {
            EventHandler<EventArgs> handler = SpikeDetectionFinished;
            if (handler != null)
                handler(this, e);
        }

        void OnStepForwardOnAnalysis(ProcessingManager.StepForwardOnAnalysisEventArgs e)
        {
            EventHandler<ProcessingManager.StepForwardOnAnalysisEventArgs> handler = StepForwardOnAnalysis;
            if (handler != null)
                handler(this, e);
        }

        #endregion // Event raisers

        #region Scan and wavelets

        /// <summary>
        /// Alternative loop that analyses each cycle with whole-cycle margins kept around it and
        /// reports per-channel raw ranges through RawRangesFound. It does not call Spiking, and it
        /// uses only the static and dynamic delegates, which are bound just for Ptsd, Swdt and
        /// HardThr.
        /// </summary>
        public void StartBlankingNoise(int nFramesPerCycle, System.Threading.CancellationToken cancel)
        {
            try
            {
                int remainder = 0;
                device.RawBuffer.Register(worker);
                this.cancelToken = cancel;

                // mutliple enough to have >=risingEdgeLength frames before rasterized spike
                int pollCycles = (int)Math.Ceiling((double)risingEdgeLength / (double)nFramesPerCycle) + (int)Math.Ceiling((double)fallingEdgeLength / (double)nFramesPerCycle);
                int atLeast = pollCycles * nFramesPerCycle;

                // useful to know the length of the piece of buffer that should be analyzed
                bufferOffset = (int)Math.Ceiling((double)risingEdgeLength / (double)nFramesPerCycle) * nFramesPerCycle;
                streamPos = bufferOffset; // start from bufferOffset

                bool hasValidOldData = false;
                // reset global stats
                if (isAcquisition)
                    onlineNoise = new OnlineNoiseState();
                // remainder stays zero in this loop, so every frame read is consumed, and zero is
                // passed as the stop offset.
                remainder = 0;

                // swdt algorithm settings; any other algorithm reads whole cycles
                Cycler swdtCojump = new Cycler(new int[] { nFramesPerCycle });
                int nFramesBuffered;
                if (spikeDetSettings.Params.Algorithm == SpikeDetectionAlgorithm.Swdt)
                {
                    remainder = 0;
                    // Only the read sizes from SwdtCycler are used here.
                    swdtCojump = SwdtCycler((int)device.MeaRecInfo.MsToFrames(spikeDetSettings.Params.SwdtSlidingWindowLength), nFramesPerCycle, out nFramesBuffered);
                }

                // Nothing is read until at least atLeast frames are queued; while fewer are
                // waiting, an iteration only brackets itself with the scheduler calls.
                while (!hasValidOldData && !cancel.IsCancellationRequested)
                {
                    // start request cvcle
                    if (isAcquisition)
                        AcqController.Scheduler.RequestToStart(worker);

                    // if enough samples in current recording buffer, proceed
                    if (device.RawBuffer.QueueCount >= atLeast)
                    {
                        // EVALUATE ONLINE
                        if ((CanPerformSignalAnalysis() && signalAnalysisEnabled) || !isAcquisition)
                        {
                            // get new data. In case of recording, no wait.
                            short[][] raw;
                            {
                                raw = device.RawBuffer.GetValues(worker, streamPos, swdtCojump.Next(), cycleState.channelIndexes, out hasValidOldData);

                                if (raw.Length == 0)
                                    break;
                            }

                            // call spike detection algorithm
                            Parallel.For(0, cycleState.ChannelCount, parallelOptions, delegate(int i)
                            {
                                if (spikeDetSettings.Params.IsNoiseUpdated)
                                    dynamicDetection(i, raw[i], streamPos, ref cycleState.channelStartFrom[i], remainder, ref cycleState.channelMeans[i], ref cycleState.channelStdDevs[i]);
                                else
                                    staticDetection(i, raw[i], streamPos, ref cycleState.channelStartFrom[i], remainder, cycleState.channelMeans[i], cycleState.channelStdDevs[i]);
                            });

                            // post processing
                            if (isAcquisition)
                                PostSpikingBlankingAcquisition(streamPos - risingEdgeLength, streamPos + raw[0].Length - remainder + fallingEdgeLength);

                            // The interval reported just above widens the read by 770 frames
                            // before and 154 after: a 100-frame read at streamPos 800 reports [30,
                            // 1054).
                            streamPos += raw[0].Length - remainder;

                            // removing already analyzed values (that's different from JIT analysis!)
                            device.RawBuffer.RemoveValues(worker, streamPos - 1 - bufferOffset);
                        }
                        else if (noiseEvaluation == NoiseEvaluation.Auto)
                        {
                            // This branch has no Qbd check, and the reset position keeps the
                            // bufferOffset margin past QueueTotalCount.
                            EvaluateOnlineNoise();
                            swdtCojump.Reset();
                            streamPos = device.RawBuffer.QueueTotalCount + bufferOffset;
                        }
                    }

                    // fundamental: let other workers continue after this frame
                    if (isAcquisition)
                        AcqController.Scheduler.SignalCompletion(worker);
                }

                OnSpikeDetectionFinished(EventArgs.Empty);
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
            finally
            {
                device.RawBuffer.Unregister(worker);
            }
        }

        /// <summary>
        /// Reports the raw ranges gathered this cycle through RawRangesFound and clears them.
        /// Nothing is raised when no channel has a range, and handlers get the live arrays, which
        /// are cleared right after.
        /// </summary>
        void PostSpikingBlankingAcquisition(long intervalStart, long intervalEnd)
        {
            // check cancellation
            bool cancel = cancelToken.IsCancellationRequested;

            // rasterise
            while (!cancel)
            {
                int chsWithRanges = 0;
                for (int cycle = 0; cycle < cycleState.channelRawRanges.Length; cycle++)
                {
                    int count = cycleState.channelRawRanges[cycle].Count;
                    if (count == 0)
                        continue;
                    chsWithRanges++;
                }

                if (chsWithRanges == 0)
                    break;

                ushort[] tags = new ushort[chsWithRanges];
                SparseRangeArray<short>[] tss = new SparseRangeArray<short>[chsWithRanges];
                int q = 0;
                for (int cycle = 0; cycle < cycleState.ChannelCount; cycle++)
                {
                    int count = cycleState.channelRawRanges[cycle].Count;
                    if (count == 0)
                        continue;

                    tags[q] = cycleState.channelTags[cycle];
                    tss[q] = cycleState.channelRawRanges[cycle];
                    q++;
                }

                if (RawRangesFound != null)
                    RawRangesFound(this, new RawRangesEventArgs(intervalStart, intervalEnd, tags, tss));

                for (int cycle = 0; cycle < cycleState.ChannelCount; cycle++)
                    cycleState.channelRawRanges[cycle].Clear();

                break;
            }
        }

        /// <summary>
        /// Occurs when spike detection is finished (all threads gone).
        /// </summary>
        public event EventHandler<EventArgs> SpikeDetectionFinished;

        /// <summary>
        /// Occurs when the noise evaluation is finished.
        /// </summary>
        public event EventHandler<NoiseEvaluationFinishedEventArgs> NoiseEvaluationFinished;

        /// <summary>
        /// Occurs when a spike detection cycle is completed.
        /// </summary>
        public event EventHandler<SpikeAnalysisCycleCompletedEventArgs> SpikeAnalysisCycleCompleted;

        /// <summary>
        /// Occurs on spike analysis step forward cycles (provide info to update progress bar in session recording).
        /// </summary>
        public event EventHandler<ProcessingManager.StepForwardOnAnalysisEventArgs> StepForwardOnAnalysis;

        /// <summary>
        /// Per-cycle spike report whose two arrays are parallel: ChTags[k] names the channel of
        /// ChSpikeTimeStamps[k]. Both are null when SpikesFound is false.
        /// </summary>
        public class SpikeAnalysisCycleCompletedEventArgs : EventArgs
        {
            public readonly bool SpikesFound;
            public readonly long FromMeaStreamPosInclusive;
            public readonly long ToMeaStreamPosExclusive;
            public readonly ushort[] ChTags;
            public readonly List<long>[] ChSpikeTimeStamps;


            public SpikeAnalysisCycleCompletedEventArgs(bool spikesFound, long fromMeaStreamPosInclusive, long toMeaStreamPosExclusive, 
                ushort[] chTags, List<long>[] chSpikeTimeStamps)
            {
                // Lengths are checked only when spikes were found, because the arrays are null
                // otherwise.
                if (spikesFound)
                {
                    if (chTags.Length != chSpikeTimeStamps.Length)
                        throw new ArgumentException("Array lengths missmatch.");
                }

                this.SpikesFound = spikesFound;
                this.FromMeaStreamPosInclusive = fromMeaStreamPosInclusive;
                this.ToMeaStreamPosExclusive = toMeaStreamPosExclusive;
                this.ChTags = chTags;
                this.ChSpikeTimeStamps = chSpikeTimeStamps;
            }
        }

        /// <summary>
        /// Result of an online noise round: the kept std and mean per channel, and the counts of
        /// channels dropped as invalid and as outliers. It also carries the mean and std of the
        /// per-channel stds used in the outlier check.
        /// </summary>
        public class NoiseEvaluationFinishedEventArgs : EventArgs
        {
            public readonly Dictionary<ChCoord, float[]> BaseStdMean;
            public readonly int NInvalid;
            public readonly int NOutliers;
            public readonly double MeanStd;
            public readonly double StdStd;
            public NoiseEvaluationFinishedEventArgs(Dictionary<ChCoord, float[]> baseStdMean, int nInvalid, int nOutliers, double meanStd, double stdStd)
            {
                this.BaseStdMean = baseStdMean;
                NInvalid = nInvalid;
                NOutliers = nOutliers;
                MeanStd = meanStd;
                StdStd = stdStd;
            }
        }

        public delegate void RawRangesFoundEventHandler(object sender, RawRangesEventArgs e);
        /// <summary>
        /// Range report whose tag and range arrays are parallel; the lengths are always checked, so
        /// both arrays must be non-null.
        /// </summary>
        public class RawRangesEventArgs : EventArgs
        {
            long fromMeaStreamPosInclusive;
            long toMeaStreamPosExclusive;
            ushort[] chTags;
            SparseRangeArray<short>[] sparseRangeArrays;

            public RawRangesEventArgs(long fromMeaStreamPosInclusive, long toMeaStreamPosExclusive, ushort[] chTags, SparseRangeArray<short>[] sparseRangeArrays)
            {
                if (chTags.Length != sparseRangeArrays.Length)
                    throw new ArgumentException("Array lengths missmatch.");
                this.fromMeaStreamPosInclusive = fromMeaStreamPosInclusive;
                this.toMeaStreamPosExclusive = toMeaStreamPosExclusive;
                this.chTags = chTags;
                this.sparseRangeArrays = sparseRangeArrays;
            }

            public long FromMeaStreamPosInclusive
            {
                get { return fromMeaStreamPosInclusive; }
            }

            public long ToMeaStreamPosExclusive
            {
                get { return toMeaStreamPosExclusive; }
            }

            public ushort[] ChTags
            {
                get { return chTags; }
            }

            public SparseRangeArray<short>[] SparseRangeArrays
            {
                get { return sparseRangeArrays; }
            }
        }

        /// <summary>
        /// Occurs when all raw ranges have been found in the incremental buffer.
        /// </summary>
        public event RawRangesFoundEventHandler RawRangesFound;

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-specific tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the detector is released; the flag makes repeated calls do nothing.
            if (!disposed)
            {
                if (spikeDetector != null)
                    spikeDetector.Dispose();
                disposed = true;
            }
        }

        #endregion // IDisposable

        #region Auxiliary structs and types
        /// <summary>
        /// Mutable struct held in a field and accessed through it, so writes such as the ref
        /// arguments to the detection delegates reach the stored value. An array replaced on a
        /// local copy would not reach the field.
        /// </summary>
        struct CycleChannelState // channel fields
        {
            public ChCoord[] channels; // channel coordinates of the analyzed channels
            public int[] channelIndexes; // raw buffer indexes of the channels above
            public ushort[] channelTags; // tags of the channels above

            public double[] channelMeans; // mean value per channel
            public double[] channelStdDevs; // std dev value per channel
            public int[] channelStartFrom; // last used frame by the algorithm

            public List<long>[] channelSpikeTimes; // list of spikes
            public SparseRangeArray<short>[] channelRawRanges; // list of saved ranges per channel

            /// <summary>
            /// Throws a NullReferenceException while no channel set exists, as during an
            /// automatic-noise acquisition before evaluation finishes.
            /// </summary>
            public int ChannelCount { get { return channels.Length; } }
        }

        /// <summary>
        /// Accumulates one round of noise trials: trialIndex counts the trials done, and both
        /// arrays are indexed [channel][trial] in spikeDetSettings.Chs order.
        /// </summary>
        struct OnlineNoiseState
        {
            public int trialIndex;
            public double[][] trialMeans; // channel mean
            public double[][] trialStdDevs; // channel std
        }

        /// <summary>
        /// The static variant gets mean and threshold by value, while the dynamic one takes mean
        /// and std by ref so its updates persist in cycleState. Both take startFrom by ref and
        /// receive stopAtOffset, or zero in the blanking loop, as stopAt.
        /// </summary>
        delegate void StaticDetectionHandler(int tag, short[] values, long streamPos, ref int startFrom, int stopAt, double mean, double spikeThr);
        delegate void DynamicDetectionHandler(int tag, short[] values, long streamPos, ref int startFrom, int stopAt, ref double mean, ref double std);
        delegate void SaturationDetectionHandler(int tag, short[] values, long streamPos); // saturation removal function
        /// <summary>
        /// Qbd receives the per-frame medians across channels, computed before the channel loop.
        /// </summary>
        delegate void QbdDetectionHandler(int tag, short[] values, short[] medians, long streamPos);
        #endregion // Auxiliary structs
    }
}
