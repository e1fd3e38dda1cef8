using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.Diagnostic;
using CybeNix.DataProcessing;

namespace CybeNix.DataStorage
{
    /// <summary>
    /// The MEA experiment analyses results.
    /// The results includes: the parameters used in the processing
    /// and the computation results.
    /// </summary>
    [Serializable]
    public class MeaResults : ClonableEquatableSerializableClass<MeaResults>, IDisposable
    {
        // Set to true when there are new results that can be saved
        // Subscribe to the 'ResultsChanged' event to know when this value is set to true
        // should be set to false when the file that holds the results is saved
        private bool newResults;
        private bool disposed;

        /// <summary>
        /// Analyses that have been performed.
        /// Gets always a array with the positions formed based on MeaAnalysisType ordinal
        /// number. The value is true when the analysis has been performed.
        /// </summary>
        private Dictionary<AnalysesType, bool> performedAnalysis;
        public Dictionary<AnalysesType, bool> PerformedAnalysis
        {
            get { return this.performedAnalysis; }
        }

        /// <summary>
        /// The processing parameters to the experiment.
        /// </summary>
        private ProcessingParameters processingParams;
        /// <summary>
        /// The processing parameters to the experiment.
        /// </summary>
        public ProcessingParameters ProcessingParams
        {
            get { return this.processingParams; }
            set { this.processingParams = value; }
        }

        /// <summary>
        /// Array indexed by [channel coordinate][signalStdAndMean parameter].
        /// The position 0 of 'signalStdAndMean parameter' should be used to identify
        /// the signal std of the channel and the position 1 should be used to identify
        /// the signal mean of the channel.
        /// </summary>
        private Dictionary<ChCoord, float[]> signalStdAndMean;
        /// <summary>
        /// Array indexed by [channel coordinate][signalStdAndMean parameter].
        /// The position 0 of 'signalStdAndMean parameter' should be used to identify
        /// the signal std of the channel and the position 1 should be used to identify
        /// the signal mean of the channel.
        /// </summary>
        public Dictionary<ChCoord, float[]> SignalStdAndMean
        {
            get
            {
                return this.signalStdAndMean;
            }
            set
            {
                this.signalStdAndMean = value;
            }
        }

        /// <summary>
        /// True when the values of the signal std and signal mean of the BmeaResults are
        /// manual, False when automatic.
        /// </summary>
        public bool SignalStdAndMeanManual { get; set; }

        /// <summary>
        /// ChannelArtifacts array indexed by the channel coordinates.
        /// Each artifact array contains the artifacts found on the channel.
        /// Artifacts positions in the array are arranged by artifact time occurrence.
        /// </summary>
        private Dictionary<ChCoord, Artifact[]> artifactTrains;
        /// <summary>
        /// ChannelArtifacts array indexed by the channel coordinates.
        /// Each Artifact array contains the artifacts found in the channel.
        /// Artifacts positions in the array are arranged by artifact time occurrence.
        /// </summary>
        public Dictionary<ChCoord, Artifact[]> ArtifactTrains
        {
            get
            {
                return this.artifactTrains;
            }
            set
            {
                this.artifactTrains = value;
            }
        }

        /// <summary>
        /// Array with time interval regions that indicates where there are artifacts
        /// in time
        /// </summary>
        private TimeInterval[] artifactRegions;
        /// <summary>
        /// Array with time interval regions that indicates where there are artifacts
        /// in time
        /// </summary>
        public TimeInterval[] ArtifactRegions
        {
            get
            {
                return this.artifactRegions;
            }
            set
            {
                this.artifactRegions = value;
            }
        }

        /// <summary>
        /// ChannelSpikes array indexed by the channel coordinates.
        /// Each Spike array contains the Spikes found in the channel.
        /// Spikes positions in the array are arranged by spike time occurrence.
        /// </summary>
        private Dictionary<ChCoord, Spike[]> spikeTrains;
        /// <summary>
        /// ChannelSpikes array indexed by the channel coordinates.
        /// Each Spike array contains the Spikes found in the channel.
        /// Spikes positions in the array are arranged by spike time occurrence.
        /// </summary>
        public Dictionary<ChCoord, Spike[]> SpikeTrains
        {
            get
            {
                return this.spikeTrains;
            }
            set
            {
                this.spikeTrains = value;
            }
        }

        // Indicates if any channel was spike detected online AND saved
        // to disk. Spike train of each channel saved on disk.
        // Used in functions that loads spike information and computes burst detection
        // from the spike information that is saved on disk.
        private bool spikesOnlineComputed;
        /// <summary>
        /// Indicates if any channel was spike detected online AND saved to disk
        /// </summary>
        public bool SpikesOnlineComputed
        {
            get
            {
                return spikesOnlineComputed;
            }
            set
            {
                spikesOnlineComputed = value;
            }
        }

        /// <summary>
        /// ChannelBursts array indexed by the channel coordinates.
        /// Each Burst array contains the Bursts found in the channel.
        /// Bursts positions in the array are arranged by burst time occurrence.
        /// </summary>
        private Dictionary<ChCoord, Burst[]> burstTrains;
        /// <summary>
        /// ChannelBursts array indexed by the channel coordinates.
        /// Each Burst array contains the Bursts found in the channel.
        /// Bursts positions in the array are arranged by burst time occurrence.
        /// </summary>
        public Dictionary<ChCoord, Burst[]> BurstTrains
        {
            get
            {
                return this.burstTrains;
            }
            set
            {
                this.burstTrains = value;
            }
        }

        /// <summary>
        /// Array of all network bursts found in the channel
        /// </summary>
        private NetBurst[] netBursts;
        /// <summary>
        /// Array of all network bursts found in the channel
        /// </summary>
        public NetBurst[] NetBursts
        {
            get
            {
                return this.netBursts;
            }
            set
            {
                this.netBursts = value;
            }
        }

        private Dictionary<ChCoord, Wavelet[]> waveletTrains;
        public Dictionary<ChCoord, Wavelet[]> WaveletTrains
        {
            get
            {
                return this.waveletTrains;
            }
            set
            {
                this.waveletTrains = value;
            }
        }

        /// <summary>
        /// Channel clusters defined by the user. Each cluster is one group of channels.
        /// </summary>
        private UserCluster[] userClusters;
        /// <summary>
        /// Channel clusters defined by the user. Each cluster is one group of channels.
        /// </summary>
        public UserCluster[] UserClusters
        {
            get
            {
                return this.userClusters;
            }
            set
            {
                this.userClusters = value;
            }
        }

        /// <summary>
        /// Set to true when there are new results that can be saved.
        /// Subscribe to the 'ResultsChanged' event to know when this value is set to true.
        /// Should be set to false when the file that holds the results is saved.
        /// </summary>
        public bool NewResults
        {
            get
            {
                return this.newResults;
            }
            set
            {
                this.newResults = value;
            }
        }

        public bool Disposed
        {
            get 
            {
                return this.disposed;
            }
            set
            {
                this.disposed = value;
            }
        }

        /// <summary>
        /// Chrannel coordinates of the analysis that were performed
        /// </summary>
        public ChCoord[] PeakDetPerformedChCoords
        {
            get
            {
                // This returns a copy of the keys, so the caller can change the array without
                // touching spikeTrains. The order follows the dictionary's enumeration order.
                ChCoord[] peakDetPerformedChCoords = new ChCoord[this.spikeTrains.Count];
                this.spikeTrains.Keys.CopyTo(peakDetPerformedChCoords, 0);
                return peakDetPerformedChCoords;
            }
        }

        /// <summary>
        /// Channel coordinates of the burst detection that were performed
        /// </summary>
        public ChCoord[] BurstDetPerformedChCoords
        {
            get
            {
                ChCoord[] burstDetPerformedChCoords = new ChCoord[this.burstTrains.Count];
                this.burstTrains.Keys.CopyTo(burstDetPerformedChCoords, 0);
                return burstDetPerformedChCoords;
            }
        }

        /// <summary>
        /// Channel coordinates of the wavelet analysis that were performed
        /// </summary>
        public ChCoord[] WaveletDetPerformedChCoords
        {
            get
            {
                ChCoord[] waveletDetPerformedChCoords = new ChCoord[this.waveletTrains.Count];
                this.waveletTrains.Keys.CopyTo(waveletDetPerformedChCoords, 0);
                return waveletDetPerformedChCoords;
            }
        }

        #region Events
        public class ResultsChangedEventArgs
        {
            private AnalysesType _analysisType;

            /// <summary>
            /// Gets the analysis type that changed its results.
            /// </summary>
            public AnalysesType AnalysesType
            {
                get { return _analysisType; }
            }

            public ResultsChangedEventArgs(AnalysesType analysesType)
            {
                _analysisType = analysesType;
            }
        }

        /// <summary>
        /// Event handler delegate for the ResultsChanged event
        /// </summary>
        public delegate void ResultsChangedEventHandler(Object sender, ResultsChangedEventArgs e);

        /// <summary>
        /// Occurs when there are new results or results were changed
        /// 
        /// e is MeaResults.ResultsChangedEventArgs
        /// </summary>
        public event ResultsChangedEventHandler ResultsChanged;
        #endregion

        public MeaResults()
        {
            this.performedAnalysis = new Dictionary<AnalysesType, bool>();
            // Every analysis below Size gets an entry, so IsAnalysisPerformed and the flag writes
            // never meet a missing key for those values. IsAnyAnalysisPerformed also relies on the
            // values being 0 to Count - 1.
            for (short n = 0; n < (short)AnalysesType.Size; n++)
            {
                this.performedAnalysis.Add((AnalysesType)n, false);
            }
            this.processingParams = new ProcessingParameters();

            // Collections start empty rather than null, so Count, Length and ContainsKey work
            // before any analysis has run.
            this.signalStdAndMean = new Dictionary<ChCoord, float[]>();
            this.artifactTrains = new Dictionary<ChCoord, Artifact[]>();
            this.artifactRegions = new TimeInterval[0];
            this.spikeTrains = new Dictionary<ChCoord, Spike[]>();
            this.burstTrains = new Dictionary<ChCoord, Burst[]>();
            this.netBursts = new NetBurst[0];
            this.waveletTrains = new Dictionary<ChCoord, Wavelet[]>();
            this.userClusters = new UserCluster[0];

            this.newResults = false;
        }

        public ChCoord[] GetChCoordsContainingSpikes(int minNoOfSpikes)
        {
            // keys comes from the same dictionary, so it holds exactly spikeTrains.Count entries
            // in the order the loop uses.
            ChCoord[] keys = PeakDetPerformedChCoords;
            var temp = new ChCoord[spikeTrains.Count];
            int count = 0;
            for (int i = 0; i < spikeTrains.Count; i++)
            {
                if (spikeTrains[keys[i]].Length >= minNoOfSpikes)
                {
                    temp[count++] = keys[i];
                }
            }
            // temp is sized for every channel and then trimmed to the number kept. For example,
            // trains of 3, 0 and 7 spikes with minNoOfSpikes 2 keep 2 channels. A minNoOfSpikes of
            // 0 or less keeps all of them.
            if (count < keys.Length)
            {
                temp = (ChCoord[])ManageArrays.TrimArray(temp, count);
            }
            return temp;
        }

        /// <summary>
        /// Verify if the analysis result was performed
        /// </summary>
        /// <param name="analysis">Analysis type</param>
        /// <returns></returns>
        public bool IsAnalysisPerformed(AnalysesType analysis)
        {
            return this.performedAnalysis[analysis];
        }

        /// <summary>
        /// Verify if any analysis were performed (activity or artifacts)
        /// </summary>
        /// <returns></returns>
        public bool IsAnyAnalysisPerformed()
        {
            bool isPerformed = false;
            for (int i = 0; i < this.performedAnalysis.Count; i++)
            {
                // This indexes by casting the loop counter, which works only while the keys are
                // exactly 0 to Count - 1, as the constructor fills them.
                if (this.performedAnalysis[(AnalysesType)i])
                {
                    isPerformed = true;
                    break;
                }
            }
            return isPerformed;
        }

        /// <summary>
        /// Verify if on the given channel, there is at least one result for the given
        /// analysis.
        /// </summary>
        /// <param name="analysis">The result will be looked for this analysis type.</param>
        /// <param name="ch">The result will be looked for this channel.</param>
        /// <returns></returns>
        public bool ExistResultsOn(AnalysesType analysis, ChCoord ch)
        {
            switch (analysis)
            {
                case AnalysesType.StdAndMean:
                    // For Std and Artifact, a key on the channel is enough even if its array is
                    // empty. Spikes, bursts and wavelets below need at least one element.
                    return this.IsAnalysisPerformed(AnalysesType.StdAndMean)
                        ? this.signalStdAndMean.ContainsKey(ch)
                        : false;

                case AnalysesType.ArtifactDetection:
                    bool artifactDetPerformed =
                        this.IsAnalysisPerformed(AnalysesType.ArtifactDetection);
                    if (!artifactDetPerformed)
                        return false;

                    return this.artifactTrains.ContainsKey(ch);

                case AnalysesType.SpikeDetection:
                    return (this.IsAnalysisPerformed(AnalysesType.SpikeDetection)
                        && this.spikeTrains.ContainsKey(ch)
                        && this.spikeTrains[ch].Length > 0);

                case AnalysesType.BurstDetection:
                    if (!this.IsAnalysisPerformed(AnalysesType.BurstDetection)
                        || !this.burstTrains.ContainsKey(ch))
                    {
                        return false;
                    }
                    return (this.burstTrains[ch].Length > 0);

                case AnalysesType.NetBurstDetection:
                    // Network bursts are not stored per channel, so this overload rejects them.
                    // Use the overload without a channel instead.
                    throw new ArgumentException(
                        "Network burst detection does not produce channel data specific.");

                case AnalysesType.WaveLetDetection:
                    if (!this.IsAnalysisPerformed(AnalysesType.WaveLetDetection)
                        || !this.waveletTrains.ContainsKey(ch))
                    {
                        return false;
                    }
                    return this.waveletTrains[ch].Length != 0;

                default:
                    // Analyses with no case here, including SpikeDetectionConversionFactor, always
                    // report no results.
                    return false;
            }
        }

        /// <summary>
        /// Verify if there is at least one result on all channels for the given analysis.
        /// </summary>
        /// <param name="analysis">The result will be looked for this analysis type.</param>
        public bool ExistResultsOn(AnalysesType analysis)
        {
            switch (analysis)
            {
                case AnalysesType.StdAndMean:
                    return this.IsAnalysisPerformed(AnalysesType.StdAndMean)
                        ? this.signalStdAndMean.Count > 0
                        : false;

                case AnalysesType.ArtifactDetection:
                    bool artifactDetPerformed =
                        this.IsAnalysisPerformed(AnalysesType.ArtifactDetection);
                    if (!artifactDetPerformed)
                        return false;

                    return this.artifactTrains.Count > 0;

                case AnalysesType.SpikeDetection:
                    if (!this.IsAnalysisPerformed(AnalysesType.SpikeDetection))
                    {
                        return false;
                    }

                    foreach (Spike[] spikeTrain in this.spikeTrains.Values)
                    {
                        if (spikeTrain.Length > 0)
                        {
                            return true;
                        }
                    }
                    return false;

                // This analysis keeps no results in this class, so it always reports none.
                case AnalysesType.SpikeDetectionConversionFactor:
                    return false;

                case AnalysesType.BurstDetection:
                    if (!this.IsAnalysisPerformed(AnalysesType.BurstDetection))
                    {
                        return false;
                    }
                    foreach (Burst[] burstTrain in this.burstTrains.Values)
                    {
                        if (burstTrain.Length > 0)
                            return true;
                    }
                    return false;

                case AnalysesType.NetBurstDetection:
                    bool networkDetPerformed =
                        this.IsAnalysisPerformed(AnalysesType.NetBurstDetection);
                    if (!networkDetPerformed)
                        return false;
    
                    return this.netBursts.Length > 0;

                case AnalysesType.WaveLetDetection:
                    if (!this.IsAnalysisPerformed(AnalysesType.WaveLetDetection))
                    {
                        return false;
                    }
                    foreach (Wavelet[] waves in this.waveletTrains.Values)
                    {
                        if (waves.Length > 0)
                            return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets true in the performed analysis order array to indicate that
        /// the results were performed
        /// </summary>
        /// <param name="t">Indicates witch analysis were performed.</param>
        public void AnalysisResultLoaded(AnalysesType t)
        {
            // This does not set newResults or raise ResultsChanged, so results read back from
            // storage are not reported as unsaved.
            this.performedAnalysis[t] = true;
        }

        /// <summary>
        /// Sets true in the performed analysis order and set true in newResults
        /// to indicate that new results were performed
        /// </summary>
        /// <param name="t">Indicates witch analysis were performed.</param>
        public void NewAnalysisResults(AnalysesType t)
        {
            // The flag and newResults are set before the event is raised, so handlers already see
            // IsAnalysisPerformed(t) as true.
            this.performedAnalysis[t] = true;
            this.newResults = true;

            // The null check skips raising when nobody has subscribed.
            if(this.ResultsChanged!=null)
                this.ResultsChanged(this, new ResultsChangedEventArgs(t));
        }

        /// <summary>
        /// Sets true in the performed analysis order and set true in newResults
        /// to indicate that new results were performed
        /// </summary>
        /// <param name="t">Indicates witch analysis were performed.</param>
        public void NewAnalysisResults(AnalysesType[] t)
        {
            for (int i = 0; i < t.Length; i++)
            {
                // One ResultsChanged event is raised per entry, in array order.
                NewAnalysisResults(t[i]);
            }
        }

        /// <summary>
        /// Clears analysis results. Do not clears linked results.
        /// </summary>
        /// <param name="t">The analysis to clear the results.</param>
        public void ClearResults(AnalysesType t)
        {
            // Only the listed analyses are handled. Other values, such as
            // SpikeDetectionConversionFactor, change nothing. The ResultsChanged event is not
            // raised here.
            switch (t)
            {
                case AnalysesType.StdAndMean:
                    // Each case assigns a new collection instead of clearing the current one.
                    // Callers still holding the previous dictionary or array keep seeing the old
                    // entries.
                    this.signalStdAndMean = new Dictionary<ChCoord, float[]>();
                    this.performedAnalysis[t] = false;
                    this.newResults = true;
                    break;

                case AnalysesType.ArtifactDetection:
                    this.artifactTrains = new Dictionary<ChCoord, Artifact[]>();
                    this.artifactRegions = new TimeInterval[0];
                    this.performedAnalysis[t] = false;
                    this.newResults = true;
                    break;

                case AnalysesType.SpikeDetection:
                    this.spikeTrains = new Dictionary<ChCoord, Spike[]>();
                    this.performedAnalysis[t] = false;
                    this.newResults = true;
                    break;

                case AnalysesType.BurstDetection:
                    this.burstTrains = new Dictionary<ChCoord, Burst[]>();
                    this.performedAnalysis[t] = false;
                    this.newResults = true;
                    break;

                case AnalysesType.NetBurstDetection:
                    this.netBursts = new NetBurst[0];
                    this.performedAnalysis[t] = false;
                    this.newResults = true;
                    break;

                case AnalysesType.WaveLetDetection:
                    this.waveletTrains = new Dictionary<ChCoord, Wavelet[]>();
                    this.performedAnalysis[t] = false;
                    this.newResults = true;
                    break;
            }
        }

        /// <summary>
        /// Clears analysis results AND linked results. Linked results are the results that
        /// depends on other results, like burst detection depends on spike detection and
        /// if spike detection results are cleared, burst results are also cleared.
        /// </summary>
        /// <param name="t">The analysis to clear the results.</param>
        public void ClearResultsAndLinkedResults(AnalysesType t)
        {
            // Clearing cascades down one chain: Std, then Artifact, then SpikeDetection, then
            // BurstDetection, then NetworkBurstDetection. Each step clears itself and then
            // recurses into the next. Wavelet is outside the chain, and the recursion stops at
            // NetworkBurstDetection.
            switch (t)
            {
                case AnalysesType.StdAndMean:
                    ClearResults(t);
                    this.ClearResultsAndLinkedResults(AnalysesType.ArtifactDetection);
                    break;

                case AnalysesType.ArtifactDetection:
                    ClearResults(t);
                    this.ClearResultsAndLinkedResults(AnalysesType.SpikeDetection);
                    break;

                case AnalysesType.SpikeDetection:
                    ClearResults(t);
                    this.ClearResultsAndLinkedResults(AnalysesType.BurstDetection);
                    break;

                case AnalysesType.BurstDetection:
                    ClearResults(t);
                    this.ClearResultsAndLinkedResults(AnalysesType.NetBurstDetection);
                    break;

                case AnalysesType.NetBurstDetection:
                    ClearResults(t);
                    break;

                case AnalysesType.WaveLetDetection:
                    ClearResults(t);
                    break;
            }
        }

        /// <summary>
        /// Deletes results of the given channels
        /// </summary>
        /// <param name="chCoords">Channels to delete the results</param>
        public void DeleteChannelsResult(ChCoord[] chCoords)
        {
            for (int i = 0; i < chCoords.Length; i++)
            {
                DeleteChannelResult(chCoords[i]);
            }
        }

        /// <summary>
        /// Deletes results of the given channel
        /// </summary>
        /// <param name="chCoord">Channel to delete the result</param>
        public void DeleteChannelResult(ChCoord chCoord)
        {
            // Only per-channel collections are touched. netBursts, artifactRegions and the
            // performed flags stay as they are, even if every channel is removed.
            if (this.signalStdAndMean.ContainsKey(chCoord))
                this.signalStdAndMean.Remove(chCoord);
            if (this.artifactTrains.ContainsKey(chCoord))
                this.artifactTrains.Remove(chCoord);
            if (this.spikeTrains.ContainsKey(chCoord))
                this.spikeTrains.Remove(chCoord);
            if (this.burstTrains.ContainsKey(chCoord))
                this.burstTrains.Remove(chCoord);
            if (this.waveletTrains.ContainsKey(chCoord))
                this.waveletTrains.Remove(chCoord);

        }

        /// <summary>
        /// Sets that the results were saved. Should be updated to inform that there are
        /// unsaved results
        /// </summary>
        public void ResultsSaved()
        {
            // This only clears the unsaved flag. It does not write anything.
            this.newResults = false;
        }

        /// <summary>
        /// Gets the standard deviation of the channel signals
        /// </summary>
        /// <param name="chCoordTmp"></param>
        /// <returns></returns>
        public float GetChannelStd(ChCoord chCoordTmp)
        {
            // Position 0 holds the std and position 1 the mean. A channel with no entry makes the
            // dictionary indexer throw KeyNotFoundException.
            return this.signalStdAndMean[chCoordTmp][0];
        }

        /// <summary>
        /// Gets the mean of the channel signals
        /// </summary>
        /// <param name="chCoordTmp"></param>
        /// <returns></returns>
        public float GetChannelMean(ChCoord chCoordTmp)
        {
            return this.signalStdAndMean[chCoordTmp][1];
        }

        /// <summary>
        /// Returns all artifact time stamps (converted to double) stored along every channel,
        /// sorted.
        /// </summary>
        /// <returns>The artifacts time stamps.</returns>
        public double[] GetAllArtifactsTimeStamps()
        {
            Artifact[][] artTrain = new Artifact[this.artifactTrains.Count][];
            this.artifactTrains.Values.CopyTo(artTrain, 0); //Move to an array
            ArrayList artTS = new ArrayList();

            for (int i = 0; i < artTrain.Length; i++)
            {
                for (int j = 0; j < artTrain[i].Length; j++)
                {
                    // Each Actual is boxed as a double, so ArrayList.Sort compares values of one
                    // type. Timestamps from all channels are mixed and then ordered together.
                    artTS.Add((double)artTrain[i][j].Actual);
                }
            }
            artTS.Sort();

            double[] ts = new double[artTS.Count];
            artTS.CopyTo(ts);
            return ts;
        }

        private int GetSpikeTrainLength(ChCoord chCoord)
        {
            // An absent channel counts as an empty train, so the length sums in the callers stay
            // valid.
            if (!this.spikeTrains.ContainsKey(chCoord))
            {
                return 0;
            }

            return this.spikeTrains[chCoord].Length;
        }

        /// <summary>
        /// (Slow Method) Gets the spikes time stamps on the channel
        /// </summary>
        /// <param name="chCoordTmp">Channel to retrieve spike time stamps</param>
        /// <returns>All spikes time stamps found on the channel</returns>
        public double[] GetSpikesTimeStampsAsDouble(ChCoord chCoordTmp)
        {
            double[] spikeTimesTmp = new double[0];
            int i;
            if (this.spikeTrains.ContainsKey(chCoordTmp))
            {
                Spike[] spikeTr = this.spikeTrains[chCoordTmp];
                spikeTimesTmp = new double[spikeTr.Length];
                for (i = 0; i < spikeTr.Length; i++)
                {
                    spikeTimesTmp[i] = spikeTr[i].Time;
                }
            }
            return spikeTimesTmp;
        }

        /// <summary>
        /// (Slow Method) Gets spike time stamps on the channel between time stamp 
        /// begin and end
        /// </summary>
        /// <param name="chCoordTmp">The channel</param>
        /// <param name="ti">Interval of all spike time stamps to ('long' is converted 
        /// to 'double') return</param>
        /// <returns>Spike time stamps of spikes originated from the channel contained
        /// in the time interval.</returns>
        public double[] GetSpikesTimeStampsAsDouble(ChCoord chCoordTmp, Interval<double> ti)
        {
            return GetSpikesTimeStampsAsDouble(chCoordTmp, ti.Begin, ti.End);
        }

        /// <summary>
        /// (Slow Method) Gets spike time stamps on the channel between time stamp 
        /// begin and end
        /// </summary>
        /// <param name="chCoordTmp">The channel</param>
        /// <param name="begin">Indicates the beginning of the interval to 
        /// ('long' is converted to 'double') return</param>
        /// <param name="end">Indicates the end of the interval to 
        /// ('long' is converted to 'double') return</param>
        /// <returns>Spike time stamps of spikes originated from the channel contained
        /// in the time interval.</returns>
        public double[] GetSpikesTimeStampsAsDouble(ChCoord chCoordTmp, double begin, double end)
        {
            //Calc buffer size
            List<double> tmp = new List<double>();

            //Fetch
            if (this.spikeTrains.ContainsKey(chCoordTmp))
            {
                Spike[] sp = this.spikeTrains[chCoordTmp];
                for (int i = 0; i < sp.Length; i++)
                {
                    //Skip
                    if ((double)sp[i].Time < begin)
                        continue;

                    //End?
                    if ((double)sp[i].Time >= end)
                        break;

                    //Store
                    tmp.Add(sp[i].Time);
                }
            }

            //Return results
            return tmp.ToArray();
        }
        ///<summary>
        /// Gets the spike time stamps of all channels coordinated in chCoords
        /// 
        /// </summary>
        /// <param name="chCoords">The collection of the ChCoords</param>
        /// <returns>Spike time stamps of spikes originated from the channel contained
        /// float all channels stored in chCoords.</returns>
        public double[] GetSpikesTimeStampsAsDouble(ChCoord[] chCoords, bool discardDuplicates, bool sort)
        {
            //Calc buffer size
            int len = 0;
            for (int ch = 0; ch < chCoords.Length; ch++)
            {
                // Missing channels count as 0, so the buffer holds exactly the timestamps that the
                // per-channel copies below will write.
                len += GetSpikeTrainLength(chCoords[ch]);
            }

            int tmpLen = 0;
            double[] t = new double[len];
            for (int ch = 0; ch < chCoords.Length; ch++)
            {
                double[] tmp = GetSpikesTimeStampsAsDouble(chCoords[ch]);
                System.Array.Copy(tmp, 0, t, tmpLen, tmp.Length);
                tmpLen += tmp.Length;
            }
            if (discardDuplicates)
            {
                // Distinct keeps the first occurrence of each value in channel order. For example,
                // {5, 9} and {9, 12} give {5, 9, 12} before any sort.
                t = t.Distinct().ToArray();
            }
            //Sort
            if (sort)
            {
                // Without sort the result stays channel by channel, so it is ordered by time only
                // within each channel's stretch.
                System.Array.Sort(t);
            }

            return t;
        }

        ///<summary>
        /// (Slow Method) Gets the spikes time stamps on the channel
        /// </summary>
        /// <param name="chCoordTmp">Channel to retrieve spike time stamps</param>
        /// <returns>All spikes time stamps found on the channel</returns>
        public long[] GetSpikesTimeStamps(ChCoord chCoordTmp)
        {
            long[] spikeTimesTmp = new long[0];
            int i;
            if (this.spikeTrains.ContainsKey(chCoordTmp))
            {
                Spike[] spikeTr = this.spikeTrains[chCoordTmp];
                spikeTimesTmp = new long[spikeTr.Length];
                for (i = 0; i < spikeTr.Length; i++)
                {
                    spikeTimesTmp[i] = spikeTr[i].Time;
                }
            }
            return spikeTimesTmp;
        }

        /// <summary>
        /// (Slow Method) Gets spike time stamps on the channel between time stamp 
        /// begin and end
        /// </summary>
        /// <param name="chCoordTmp">The channel</param>
        /// <param name="ti">Interval of all spike time stamps to return</param>
        /// <returns>Spike time stamps of spikes originated from the channel contained
        /// in the time interval.</returns>
        public long[] GetSpikesTimeStamps(ChCoord chCoordTmp, TimeInterval ti)
        {
            return GetSpikesTimeStamps(chCoordTmp, ti.Begin, ti.End);
        }

        /// <summary>
        /// (Slow Method) Gets spike time stamps on the channel between time stamp 
        /// begin and end
        /// </summary>
        /// <param name="chCoordTmp">The channel</param>
        /// <param name="begin">Indicates the beginning of the interval to return</param>
        /// <param name="end">Indicates the end of the interval to return</param>
        /// <returns>Spike time stamps of spikes originated from the channel contained
        /// in the time interval.</returns>
        public long[] GetSpikesTimeStamps(ChCoord chCoordTmp, long begin, long end)
        {
            //Calc buffer size
            List<long> tmp = new List<long>();

            //Fetch
            if (this.spikeTrains.ContainsKey(chCoordTmp))
            {
                Spike[] sp = this.spikeTrains[chCoordTmp];
                for (int i = 0; i < sp.Length; i++)
                {
                    //Skip
                    if (sp[i].Time < begin)
                        continue;

                    //End?
                    if (sp[i].Time > end)
                        break;

                    //Store
                    tmp.Add(sp[i].Time);
                }
            }

            //Return results
            return tmp.ToArray();
        }

        public List<int> GetSpikesTimeStampsAsInt32List(ChCoord chCoordTmp, long begin,
            long end)
        {
            // Every stored time is at most end, so checking end alone bounds the cast to int from
            // above.
            if (end > int.MaxValue)
                throw new ArgumentException(
                    "Impossible to express as Int32 spike time stamps that exceed the largest possible Int32 value");

            // Code like Array<int>.ConvertAll converts to new array and not sublist
            List<int> points = new List<int>();
            if (this.spikeTrains.ContainsKey(chCoordTmp))
            {
                Spike[] sp = this.spikeTrains[chCoordTmp];
                for (int i = 0; i < sp.Length; i++)
                {
                    //Skip, keep looking until find a greater or equal number
                    if (sp[i].Time < begin)
                        continue;

                    //End?
                    if (sp[i].Time > end)
                        break;

                    //Store
                    points.Add((int)sp[i].Time);
                }
            }
            return points;
        }

        public int CountSpikes(ChCoord chCoord, long begin, long end)
        {
            int count = 0;
            if (this.spikeTrains.ContainsKey(chCoord))
            {
                Spike[] spikeTrain = this.spikeTrains[chCoord];
                for (int i = 0; i < spikeTrain.Length; i++)
                {
                    long tempTime = spikeTrain[i].Time;
                    // Both ends are included, and the scan stops at the first spike after end,
                    // which relies on the train being ordered by time.
                    if (tempTime < begin)
                        continue;

                    if (tempTime > end)
                        break;

                    count++;
                }
            }
            return count;            
        }

        public int[] CountSpikes(ChCoord[] chCoords, long begin, long end)
        {
            int[] count = new int[chCoords.Length];
            for (int spTrainIndex = 0; spTrainIndex < count.Length; spTrainIndex++)
            {
                count[spTrainIndex] = CountSpikes(chCoords[spTrainIndex], begin, end);
            }
            return count;
        }

        public int CountSpikes(ChCoord chCoord, TimeInterval ti)
        {
            return CountSpikes(chCoord, ti.Begin, ti.End);
        }

        public Spike[] GetSpikes(ChCoord chCoord)
        {
            if (this.spikeTrains.ContainsKey(chCoord))
            {
                // This returns the stored array itself, so writing to its elements changes the
                // results kept here. An absent channel gives a new empty array.
                return this.spikeTrains[chCoord];
            }
            else
            {
                return new Spike[0];
            }
        }

        public Spike[] GetSpikes(ChCoord chCoord, TimeInterval ti)
        {
            return GetSpikes(chCoord, ti.Begin, ti.End);
        }

        public Spike[] GetSpikes(ChCoord chCoord, long begin, long end)
        {
            List<Spike> points = new List<Spike>();
            if (this.spikeTrains.ContainsKey(chCoord))
            {
                Spike[] sp = this.spikeTrains[chCoord];
                for (int i = 0; i < sp.Length; i++)
                {
                    //Skip, keep looking until find a greater or equal number
                    long tempTime = sp[i].Time;
                    // This assumes the train is ordered by time. Both begin and end are included.
                    if (tempTime < begin)
                        continue;

                    //End?
                    if (tempTime > end)
                        break;

                    //Store
                    points.Add(sp[i]);
                }
            }
            return points.ToArray();
        }

        ///<summary>
        /// (Slow Method) Gets all spikes in the coordinate channels ChCoord, in the rows and columns,
        /// while in the time interval
        /// </summary>
        /// <param name="chCoords">Channels to retrieve spikes from</param>
        /// <returns>Binary matrix [row, col, time] with 1 where a spike occurred</returns>
        public ushort[,,] GetSpikesFullBinaryMatrix(int rows, int cols,
            ChCoord[] chCoords, TimeInterval ti)
        {
            // The time axis holds End - Begin + 1 slots because both ends are included, and Row
            // and Col are taken as 1-based. For example, Begin 100 and End 199 give 100 slots, and
            // a spike at 150 on channel (2,3) sets [1, 2, 50] to 1.
            ushort[,,] spikeBinMatrix = new ushort[rows, cols, ti.End - ti.Begin + 1];

            // A channel in chCoords with no spike train makes the dictionary indexer throw. The
            // exception is logged here, and the matrix is returned with only the channels filled
            // before that one.
            try
            {
                for (int c = 0; c < chCoords.Length; c++)
                {
                    Spike[] sp = this.spikeTrains[chCoords[c]];
                    for (int i = 0; i < sp.Length; i++)
                    {
                        //Skip
                        if (sp[i].Time < ti.Begin)
                            continue;

                        //End?
                        if (sp[i].Time > ti.End)
                            break;

                        //Store
                        spikeBinMatrix[chCoords[c].Row - 1, chCoords[c].Col - 1,
                            sp[i].Time - ti.Begin] = 1;
                    }
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }

            return spikeBinMatrix;
        }

        /// <summary>
        /// (Slow Method) Gets the inter spike intervals on all channels included in
        /// the given ChCoords array. The returned value is an array with all isi 
        /// concatenated.
        /// </summary>
        /// <param name="chCoords">The array of ChCoords of the channels</param>
        /// <returns></returns>
        public double[] GetIsi(ChCoord[] chCoords)
        {
            int len = 0;
            for (int ch = 0; ch < chCoords.Length; ch++)
            {
                int trainLength = GetSpikeTrainLength(chCoords[ch]);
                // The length is worked out ahead so the buffer is allocated once. It must match
                // what GetIsi(ChCoord) returns: Length - 1 for two or more spikes and 0 otherwise.
                // For example, trains of 5, 1 and 0 spikes give 4 + 0 + 0 = 4 entries.
                len += trainLength != 0 ? trainLength - 1 : 0;
            }

            int len2 = 0;
            double[] t = new double[len];
            for (int ch = 0; ch < chCoords.Length; ch++)
            {
                // Each channel's intervals are appended at offset len2, so the result is channel
                // by channel in chCoords order and is not merged by time.
                double[] tmp = GetIsi(chCoords[ch]);
                System.Array.Copy(tmp, 0, t, len2, tmp.Length);
                len2 += tmp.Length;
            }
            return t;
        }

        /// <summary>
        /// (Slow Method) Gets the inter spike intervals on the channel
        /// </summary>
        /// <param name="chCoordTmp">The channel that the ISI should be retrieved from</param>
        /// <returns></returns>
        public double[] GetIsi(ChCoord chCoordTmp)
        {
            double[] isiTmp = new double[0];
            int i;
            if (this.spikeTrains.ContainsKey(chCoordTmp))
            {
                Spike[] spikeTr = this.spikeTrains[chCoordTmp];
                if (spikeTr.Length > 1)
                {
                    isiTmp = new double[spikeTr.Length - 1];
                    // The loop starts at 1, so each entry is the Isi of the later spike in a
                    // consecutive pair. The first spike's Isi is not returned.
                    for (i = 1; i < spikeTr.Length; i++)
                    {
                        isiTmp[i - 1] = spikeTr[i].Isi;
                    }
                }
            }
            return isiTmp;
        }

        /// <summary>
        /// (Slow Method) Gets the inter spike intervals on the channel
        /// </summary>
        /// <param name="chCoordTmp">The channel that the ISI should be retrieved from</param>
        /// <returns></returns>
        public double[] GetIsi(ChCoord chCoordTmp, float msToFramesConversion)
        {
            double[] isiTmp = new double[0];
            int i;
            if (this.spikeTrains.ContainsKey(chCoordTmp))
            {
                Spike[] spikeTr = this.spikeTrains[chCoordTmp];
                if (spikeTr.Length > 1)
                {
                    isiTmp = new double[spikeTr.Length - 1];
                    for (i = 1; i < spikeTr.Length; i++)
                    {
                        // Each stored Isi is multiplied by the factor passed in. A factor of 1
                        // gives the same values as GetIsi(ChCoord).
                        isiTmp[i - 1] = spikeTr[i].Isi * msToFramesConversion;
                    }
                }
            }
            return isiTmp;
        }

        /// <summary>
        /// Gets spike inter spike interval mean in the channel. If there are less than
        /// two spikes, returns -1. If the channel has no spike train, returns 0.
        /// </summary>
        /// <param name="chCoordTmp"></param>
        /// <returns></returns>
        public double GetIsiMean(ChCoord chCoordTmp)
        {
            double isiMean;
            // The return value encodes three cases: no train gives 0, fewer than two spikes gives
            // -1, and otherwise the sum is divided by Length - 1. Callers must tell 0 apart from
            // -1.
            if (this.spikeTrains.ContainsKey(chCoordTmp))
            {
                Spike[] spikeTr = this.spikeTrains[chCoordTmp];
                if (spikeTr.Length > 1)
                {
                    isiMean = 0;
                    for (int i = 0; i < spikeTr.Length; i++)
                    {
                        isiMean += spikeTr[i].Isi;
                    }
                    isiMean /= (spikeTr.Length - 1);
                }
                else
                {
                    isiMean = -1;
                }
            }
            else
            {
                isiMean = 0;
            }
            return isiMean;
        }

        /// <summary>
        /// Gets the inter bursts intervals on the channel
        /// </summary>
        /// <param name="chCoordTmp">The channel that the ISI should be retrieved from</param>
        /// <returns></returns>
        public double[] GetIbiEndToStart(ChCoord chCoordTmp)
        {
            double[] ibiTmp = new double[0];
            int i;
            if (this.burstTrains.ContainsKey(chCoordTmp))
            {
                Burst[] burstTr = this.burstTrains[chCoordTmp];
                if (burstTr.Length > 1)
                {
                    ibiTmp = new double[burstTr.Length - 1];
                    // The first burst is skipped, so the result has one entry per pair of
                    // consecutive bursts, taken from the later burst's Ibi.
                    for (i = 1; i < burstTr.Length; i++)
                    {
                        ibiTmp[i - 1] = burstTr[i].Ibi;
                    }
                }
            }
            return ibiTmp;
        }

        /// <summary>
        /// Gets the inter bursts intervals on the channel
        /// </summary>
        /// <param name="chCoordTmp">The channel that the ISI should be retrieved from</param>
        /// <returns></returns>
        public double[] GetIbiStartToStart(ChCoord chCoordTmp)
        {
            double[] ibiTmp = new double[0];
            int i;
            if (this.burstTrains.ContainsKey(chCoordTmp))
            {
                Burst[] burstTr = this.burstTrains[chCoordTmp];
                if (burstTr.Length > 1)
                {
                    ibiTmp = new double[burstTr.Length - 1];
                    // This uses Bp of the later burst in each consecutive pair instead of Ibi.
                    for (i = 1; i < burstTr.Length; i++)
                    {
                        ibiTmp[i - 1] = burstTr[i].Bp;
                    }
                }
            }
            return ibiTmp;
        }

        /// <summary>
        /// Gets spike inter burst interval mean in the channel
        /// </summary>
        /// <param name="chCoordTmp"></param>
        /// <returns></returns>
        internal double GetBurstIbiMean(ChCoord chCoordTmp)
        {
            double ibiMean;
            // The convention matches GetIsiMean: 0 when the channel has no burst train and -1 when
            // it has fewer than two bursts.
            if (this.burstTrains.ContainsKey(chCoordTmp))
            {
                Burst[] burstTr = this.burstTrains[chCoordTmp];
                if (burstTr.Length > 1)
                {
                    ibiMean = 0;
                    for (int i = 0; i < burstTr.Length; i++)
                    {
                        ibiMean += burstTr[i].Ibi;
                    }
                    ibiMean /= (burstTr.Length - 1);
                }
                else
                {
                    ibiMean = -1;
                }
            }
            else
            {
                ibiMean = 0;
            }
            return ibiMean;
        }

        /// <summary>
        /// Gets spike burst mean duration in the channel
        /// </summary>
        /// <param name="chCoordTmp"></param>
        /// <returns></returns>
        internal float GetBurstDurationMean(ChCoord chCoordTmp)
        {
            float burstDurationMean = 0;
            // The count starts at 1, so a channel without a burst train gives 0 / 1 = 0 instead of
            // dividing by zero.
            int burstCount = 1;
            if (this.burstTrains.ContainsKey(chCoordTmp))
            {
                Burst[] burstTr = this.burstTrains[chCoordTmp];
                burstCount = burstTr.Length > 0 ? burstTr.Length : 1;
                if (burstTr.Length > 0)
                {
                    //Burt duration in ticks
                    for (int i = 0; i < burstTr.Length; i++)
                    {
                        // The duration is summed in the same units as Start and End. For example,
                        // bursts of 100 to 150 and 200 to 230 give (50 + 30) / 2 = 40.
                        burstDurationMean += (burstTr[i].End - burstTr[i].Start);
                    }
                }
            }
            return burstDurationMean / burstCount;
        }

        internal NetBurst[] GetNetBurstsInInterval(TimeInterval timeInterval)
        {
            List<NetBurst> points = new List<NetBurst>();
            for (int i = 0; i < this.netBursts.Length; i++)
            {
                //Skip
                if (this.netBursts[i].Start < timeInterval.Begin)
                    continue;

                //End?
                if (this.netBursts[i].End > timeInterval.End)
                    break;

                //Store
                points.Add(this.netBursts[i]);
            }
            return points.ToArray();
        }

        /// <summary>
        /// Returns the inter network bursts interval end to start.
        /// If there is less than two network bursts, the array will be empty.
        /// </summary>
        /// <returns></returns>
        public double[] GetInbiEndToStart()
        {
            double[] inbiTmp = new double[0];
            if (this.netBursts.Length > 1)
            {
                inbiTmp = new double[this.netBursts.Length - 1];
                // This starts at 1, so the result pairs each network burst with the one before it,
                // using the later burst's Inbi. Fewer than two network bursts give an empty array.
                for (int i = 1; i < this.netBursts.Length; i++)
                {
                    inbiTmp[i - 1] = this.netBursts[i].Inbi;
                }
            }
            return inbiTmp;
        }

        /// <summary>
        /// Returns the inter network bursts duration (start of one network burst
        /// to the end of the other)
        /// If there is less than two network bursts, the array will be empty.
        /// </summary>
        /// <returns></returns>
        public double[] GetInbiStartToStart()
        {
            double[] inbi = new double[0];
            if (this.netBursts.Length > 1)
            {
                inbi = new double[this.netBursts.Length - 1];
                for (int i = 1; i < this.netBursts.Length; i++)
                {
                    // This uses Nbp of the later network burst in each consecutive pair.
                    inbi[i - 1] = this.netBursts[i].Nbp;
                }
            }
            return inbi;
        }

        /// <summary>
        /// Returns the ChCoord of the channels that are invalid.
        /// </summary>
        /// <returns></returns>
        public ChCoord[] GetInvalidChannels()
        {
            List<ChCoord> invalids = new List<ChCoord>();
            ChCoord[] keys = signalStdAndMean.Keys.ToArray();
            for (int i = 0; i < keys.Length; i++)
            {
                float stdVal = signalStdAndMean[keys[i]][0];
                // A std of exactly -1 marks a channel as invalid. The comparison is exact, so
                // other negative values are not counted.
                float invalidStd = -1f;
                bool isInvalid = stdVal == invalidStd;
                if (isInvalid)
                {
                    invalids.Add(keys[i]);
                }
            }

            return invalids.ToArray();
        }

        /// <summary>
        /// Gets all wavelet time stamps on the channel
        /// </summary>
        /// <param name="chCoordTmp"></param>
        /// <returns></returns>
        internal double[] GetWaveletTimeStamps(ChCoord chCoordTmp)
        {
            double[] waveletsTimeStamps = new double[0];
            if (this.waveletTrains.ContainsKey(chCoordTmp))
            {
                Wavelet[] waveletsTrain = this.waveletTrains[chCoordTmp];
                waveletsTimeStamps = new double[waveletsTrain.Length];
                for (int i = 0; i < waveletsTrain.Length; i++)
                {
                    waveletsTimeStamps[i] = waveletsTrain[i].Time;
                }
            }
            return waveletsTimeStamps;
        }

        /// <summary>
        /// Retrieves the channels that do contain artifacts, none reference artifact is enough
        /// to indicate that artifacts are present in a channel.
        /// </summary>
        /// <param name="artifactChs">The channels that contain non reference artifacts.</param>
        /// <returns>True, if any channel contain artifact. False, if no channel contains artifact.</returns>
        internal bool TryGetChannelsWithNonReferenceArtifacts(out List<ChCoord> artifactChs)
        {
            bool result = false;
            artifactChs = new List<ChCoord>();
            foreach (ChCoord ch in this.artifactTrains.Keys)
            {
                Artifact[] artifacts = this.artifactTrains[ch];
                for (int i = 0; i < artifacts.Length; i++)
                {
                    // The break stops at the first non-reference artifact, so each channel is
                    // added at most once.
                    if (!artifacts[i].IsReference)
                    {
                        artifactChs.Add(ch);
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Verifies if any channel has any non reference artifact detected.
        /// </summary>
        /// <returns>True, artifacts detected in at least one channel.
        /// False, no artifact has been detected in all channel.</returns>
        internal bool HasNonReferenceArtifacts()
        {
            foreach (ChCoord ch in this.artifactTrains.Keys)
            {
                Artifact[] artifacts = this.artifactTrains[ch];
                for (int i = 0; i < artifacts.Length; i++)
                {
                    if (artifacts[i].IsReference == false)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal void MarkAllArtifactsAsReference()
        {
            foreach (Artifact[] artifacts in this.artifactTrains.Values)
            {
                for (int i = 0; i < artifacts.Length; i++)
                {
                    // Artifacts are changed in place, and newResults is set only if at least one
                    // artifact changed. No ResultsChanged event is raised.
                    if (!artifacts[i].IsReference)
                    {
                        artifacts[i].IsReference = true;
                        this.newResults = true;
                    }
                }
            }
        }

        internal void SaveToFile(String binPath)
        {
            base.SerializeObjectToFile(binPath);
        }

        internal MeaResults LoadFromFile(String binPath)
        {
            // The loaded object is returned as a separate instance. Callers must use the returned
            // value rather than this one.
            return base.DeSerializeObjectFromFile(binPath);
        }

        /// <summary>
        /// Updates the user clusters and sets newResults true.
        /// </summary>
        /// <param name="userClusters">User clusters.</param>
        public void UpdateUserClusters(UserCluster[] userClusters)
        {
            // The caller's array is stored as given. newResults is set but ResultsChanged is not
            // raised.
            this.userClusters = userClusters;
            this.newResults = true;
        }
        
        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            // After Dispose the collection fields are null, so later calls that read them throw
            // NullReferenceException. A second Dispose does nothing because of this flag.
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.processingParams != null)
                    {
                        this.processingParams = null;
                    }

                    if (this.artifactTrains != null)
                    {
                        this.artifactTrains = null;
                    }

                    if (this.artifactRegions != null)
                    {
                        this.artifactRegions = null;
                    }

                    if (this.spikeTrains != null)
                    {
                        this.spikeTrains = null;
                    }

                    if (this.burstTrains != null)
                    {
                        this.burstTrains = null;
                    }

                    if (this.waveletTrains != null)
                    {
                        this.waveletTrains = null;
                    }
                }

                this.disposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }
        #endregion

    }
}
