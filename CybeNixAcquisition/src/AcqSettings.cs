using System;
using System.Collections.Generic;
using System.Linq;

using CybeNix.Common;
using CybeNix.Diagnostic;
using CybeNix.Devices;
using Queues;
using CybeNix.DataProcessing;
using System.Runtime.Serialization;
using System.Drawing;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// Represents an acquisition settings.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AcqSettings : IEqualityComparer<AcqSettings>, IEquatable<AcqSettings>
    {
        /// <summary>
        /// Represents the default settings.
        /// </summary>
        [NonSerialized] public static readonly AcqSettings Default = new AcqSettings();

        /// <summary>
        /// Maximum time (in milliseconds) for data chunks transferred during an acquisition.
        /// </summary>
        [NonSerialized] public const double DATA_CHUNK_MS = 25.0;

        /// <summary>
        /// Used instead of DATA_CHUNK_MS when closed loop mode is on, giving shorter chunks.
        /// </summary>
        [NonSerialized] public const double DATA_CHUNK_MS_CLOSEDLOOP = 5.0;

        /// <summary>
        /// Holds the unstored members.
        /// </summary>
        [NonSerialized] public Unstored unstored;

        [DataMember] string name;
        [DataMember] Color color;

        [DataMember] CalibrationInterval calibrationInterval;
        [DataMember] ChCoord systemChOutput;
        [DataMember] float? hpCutOffFrequency; // hi pass cut off frequency (HPF).
        [DataMember] Roi[] roi;

        [DataMember] BcFrameRateDivider frameRateDivider;
        [DataMember] BcGainAmplifier gainAmplifier;

        [DataMember] AnalogIOMode analogIOMode;
        [DataMember] ChCoord analogIOCh;
        [DataMember] float analogIOTriggerDelay;
        [DataMember] ChCoord analogIOSystemChOutput;
        [DataMember] NoiseEvaluation noiseEvaluation;
        /// <summary>
        /// Not a data member, so it is never saved. A loaded instance holds null until
        /// SetNoiseEvaluation is called.
        /// </summary>
        [NonSerialized] Dictionary<ChCoord, float[]> manualNoiseValues = null;

        [DataMember] SpikeDetSettings.Parameters spikeDetParams;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcqSettings"/> class.
        /// </summary>
        public AcqSettings()
        {
            name = "Default";
            color = Color.Gray;

            calibrationInterval = Acquisition.CalibrationInterval.Long;
            systemChOutput = ApsMeaChipInfo.DEFAULT_SYSTEM_CH;
            hpCutOffFrequency = 0.5f;
            roi = ApsMeaChipInfo.RoiFullArray(RecMode.RawSpk);

            frameRateDivider = BcFrameRateDivider.Divider1;
            gainAmplifier = BcGainAmplifier.Gain1;

            analogIOMode = Acquisition.AnalogIOMode.Off;
            analogIOCh = ChCoord.None;
            analogIOTriggerDelay = 0;
            analogIOSystemChOutput = ChCoord.None;
            noiseEvaluation = default(NoiseEvaluation);
            manualNoiseValues = null;

            spikeDetParams = new SpikeDetSettings.Parameters();
        }

        /// <summary>
        /// Gets or sets the name of this configuration.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the color of this configuration.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Gets the sampling rate (in Hz) - might be different than the APU acquisition sampling rate 
        /// if host-side frame rate divider is active (see <see cref="Unstored.samplingRate"/>).
        /// </summary>
        public double SamplingRate
        {
            // Zero until SetSamplingRate or SetSamplingRates is called. Unstored values are never
            // saved, so this also holds after loading.
            get { return unstored.samplingRate; }
        }

        /// <summary>
        /// Gets or sets whether the closed loop mode is enabled (to report spikes for immediate stimulation).
        /// </summary>
        public bool EnableClosedLoopMode
        {
            get { return unstored.enableClosedLoopMode; }
            set { unstored.enableClosedLoopMode = value; }
        }

        /// <summary>
        /// Lives in unstored, so it is not saved with the settings.
        /// </summary>
        public int ClosedLoopNBuffers
        {
            get { return unstored.closedLoopNBuffers; }
            set { unstored.closedLoopNBuffers = value; }
        }

        /// <summary>
        /// Gets the maximum duration (in milliseconds) of one data chunk transferred during an acquisition.
        /// </summary>
        public double AcqDataChunkMs
        {
            get { return unstored.enableClosedLoopMode ? DATA_CHUNK_MS_CLOSEDLOOP : DATA_CHUNK_MS; }
        }

        /// <summary>
        /// Gets the number of BC frames within one acquisition data chunk.
        /// </summary>
        public int AcqDataChunkNFrames
        {
            // The cast truncates. For example, 25 ms at a BC rate of 20000 Hz gives 500 frames,
            // and 5 ms in closed loop gives 100. It reads bcSamplingRate, which only
            // SetSamplingRates assigns, so the result is 0 until that call.
            get { return (int)(AcqDataChunkMs / 1000.0 * unstored.bcSamplingRate); }
        }

        /// <summary>
        /// Gets the length (in WORDs) of one acquisition data chunk.
        /// </summary>
        public int AcqDataChunkLength
        {
            // Two WORDs per channel per frame. For example, 500 frames over 1024 channels gives
            // 1024000 WORDs. Each read rebuilds AcqChs through AcqChsCount.
            get { return AcqDataChunkNFrames * AcqChsCount * 2; }
        }

        /// <summary>
        /// Gets or sets the time interval between auto-calibrations.
        /// </summary>
        public CalibrationInterval CalibrationInterval
        {
            get { return calibrationInterval; }
            set { calibrationInterval = value; }
        }

        /// <summary>
        /// Gets the time interval between auto-calibrations (in milliseconds).
        /// </summary>
        public float CalibrationIntervalMs
        {
            get
            {
                // Any value not listed, including unknown ones, falls back to the Long interval of
                // 400 ms.
                switch (calibrationInterval)
                {
                    case Acquisition.CalibrationInterval.Short:
                        return 40.0f;
                    case Acquisition.CalibrationInterval.Normal:
                        return 150.0f;
                    case Acquisition.CalibrationInterval.Long:
                    default:
                        return 400.0f;
                }
            }
        }

        /// <summary>
        /// Gets or sets the system electrode for data output from the BC, in channel 
        //  coordinates 0-Based (ChCoord).
        /// </summary>
        public ChCoord SystemChOutput
        {
            get { return systemChOutput; }
            set { systemChOutput = value; }
        }

        /// <summary>
        /// Gets or sets the filter cut-off frequency, in hertz.
        /// </summary>
        public float? HpCutOffFrequency
        {
            get { return hpCutOffFrequency; }
            set { hpCutOffFrequency = value; }
        }

        /// <summary>
        /// Gets or sets the selected clusters, in channel coordinates 0-Based (ChCoord)
        /// and with a recording type.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// <paramref name="value"/> is <c>null</c> or empty.
        /// </exception>
        public Roi[] Roi
        {
            get { return roi; }
            set
            {
                // Keeps roi non-empty for AcqChs, IsRoiFullArray and the derived channel lists.
                if(value.IsNullOrEmpty())
                    throw new ArgumentException();
                roi = value;
            }
        }

        /// <summary>
        /// Gets the BC Frame Rate Divider.
        /// </summary>
        public BcFrameRateDivider FrameRateDivider
        {
            get { return frameRateDivider; }
        }

        /// <summary>
        /// Gets the BC Gain Amplifier.
        /// </summary>
        public BcGainAmplifier GainAmplifier
        {
            get { return gainAmplifier; }
        }

        /// <summary>
        /// If not NONE, defines which Analog I/O channel will be used for stimulation.
        /// </summary>
        public AnalogIOMode AnalogIOMode
        {
            get { return analogIOMode; }
            set { analogIOMode = value; }
        }

        /// <summary>
        /// AnalogIOChStim and AnalogIOChOutput share analogIOCh. Set AnalogIOMode first: in any
        /// other mode the setter throws and the getter returns None, while the stored channel is
        /// kept.
        /// </summary>
        public ChCoord AnalogIOChStim
        {
            get
            {
                if(analogIOMode == AnalogIOMode.Stimulation)
                    return analogIOCh;
                else
                    return ChCoord.None;
            }
            set
            {
                if(analogIOMode != AnalogIOMode.Stimulation)
                    throw new System.InvalidOperationException();
                analogIOCh = value;
            }
        }

        public ChCoord AnalogIOChOutput
        {
            get
            {
                if(analogIOMode == AnalogIOMode.ChannelOutput)
                    return analogIOCh;
                else
                    return ChCoord.None;
            }
            set
            {
                if(analogIOMode != AnalogIOMode.ChannelOutput)
                    throw new System.InvalidOperationException();
                analogIOCh = value;
            }
        }

        public ChCoord AnalogIOSystemChOutput
        {
            get { return analogIOSystemChOutput; }
            set { analogIOSystemChOutput = value; }
        }

        /// <summary>
        /// Gets or sets the trigger delay for the Calibration Trigger Output, in number of frames.
        /// </summary>
        public float AnalogIOTriggerDelay
        {
            get { return analogIOTriggerDelay; }
            set { analogIOTriggerDelay = value; }
        }

        /// <summary>
        /// Gets whether noise evaluation is performed when starting acquisition.
        /// </summary>
        public bool IsNoiseEvaluationEnabled
        {
            // Every method other than Disabled counts as enabled.
            get { return noiseEvaluation != NoiseEvaluation.Disabled; }
        }

        /// <summary>
        /// Gets the noise evaluation method.
        /// </summary>
        public NoiseEvaluation NoiseEvaluation
        {
            get { return noiseEvaluation; }
        }

        /// <summary>
        /// Sets noise evaluation.
        /// </summary>
        /// <param name="noiseEvaluation">enum type to identify method of noise evaluation for spike detection.</param>
        /// <param name="manualNoiseValues">holds ChCoord identifying channel and an array of doubles identifying noise.</param>
        public void SetNoiseEvaluation(NoiseEvaluation noiseEvaluation, Dictionary<ChCoord, float[]> manualNoiseValues)
        {
            this.noiseEvaluation = noiseEvaluation;
            // Keeps the caller's dictionary reference, so later changes to it show through
            // ManualNoiseValues. Null is accepted.
            this.manualNoiseValues = manualNoiseValues;
        }

        /// <summary>
        /// Gets noise values that have been provided manually.
        /// </summary>
        public Dictionary<ChCoord, float[]> ManualNoiseValues
        {
            get { return manualNoiseValues; }
        }

        /// <summary>
        /// Gets or sets the spike detection parameters.
        /// </summary>
        public SpikeDetSettings.Parameters SpikeDetParams
        {
            get { return spikeDetParams; }
            set { spikeDetParams = value; }
        }

        //
        // **************************
        // Readonly (computed) Values
        // **************************
        //

        /// <summary>
        /// Gets the selected channels for raw recording.
        /// </summary>
        public ChCoord[][] RawRecChs
        {
            get
            {
                // RawSpk regions appear both here and in SpikeRecChs.
                return Roi.
                    Where(r => r.UserRecType == RecMode.Raw || r.UserRecType == RecMode.RawSpk).
                    Select(r=>r.Chs).
                    ToArray();
            }
        }

        /// <summary>
        /// Gets the selected channels for spike recording (LFP is not considered), excluding 
        /// the system electrode if such electrode is specified.
        /// </summary>
        public ChCoord[][] SpikeRecChs
        {
            get
            {
                var chs = Roi.
                    Where(r => r.UserRecType == RecMode.Spk || r.UserRecType == RecMode.RawSpk).
                    Select(r=>r.Chs);

                // Except also removes duplicate channels within a region, not only the system
                // electrode.
                if (SystemChOutput != ChCoord.None)
                    chs = chs.Select(e => e.Except(new[] { SystemChOutput }).ToArray());

                return chs.ToArray();
            }
        }

        /// <summary>
        /// Gets the channels to be sent to the APU acquisition function,
        /// according to <see cref="Roi"/>, including LFP, Spike and System electrode
        /// and sorted so that the (ascending) first coordinate of the first channel in each cluster is strictly increasing.
        /// </summary>
        public ChCoord[][] AcqChs
        {
            get
            {
                // A full-array region yields one cluster from CreateFullChsArray and skips
                // conversion and sorting. Otherwise clusters are keyed by their first channel, so
                // none may be empty. OrderBy is stable, so equal keys keep their Roi order.
                return
                    IsRoiFullArray() ? new[] { ApsMeaChipInfo.CreateFullChsArray() } :
                     ApsMeaChipInfo.FromChsToAcqChs(Roi.Select(r => r.Chs).ToArray()).
                     OrderBy(e => e[0]).
                     ToArray();
            }
        }

        /// <summary>
        /// Gets all the acquisition channels (including LFP, Spike and System electrode),
        /// as a sequential list.
        /// </summary>
        public ChCoord[] AcqChsSequentially
        {
            // Channels follow the sorted cluster order of AcqChs.
            get { return AcqChs.SelectMany(e => e).ToArray(); }
        }

        /// <summary>
        /// Gets the number of channels that will be acquired (including the system electrode
        /// and all other acquisition channels).
        /// </summary>
        public int AcqChsCount
        {
            get
            {
                var n = 0;
                Array.ForEach(AcqChs, e => n += e.Length);
                return n;
            }
        }

        /// <summary>
        /// Determines whether the region of interest corresponds to the full MEA chip array.
        /// </summary>
        public bool IsRoiFullArray()
        {
            // Except ignores order, duplicates and extra channels, so a single region holding
            // every chip channel counts as full even if it lists more. Several regions that
            // together cover the chip do not count.
            return
                (roi.Length == 1) &&
                (ApsMeaChipInfo.CreateFullChsArray().Except(roi[0].Chs).Count() == 0);
        }

        #region Comparer & ToString
        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="Object"/> to compare with this instance.</param>
        /// <returns>
        /// true if <c>obj</c> is a <see cref="AcqSettings"/> and its value is the same as this instance; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // A null or differently typed obj gives false.
            return 
                (obj is AcqSettings) && 
                (this.Equals((AcqSettings)obj));
        }

        /// <summary>
        /// Serves as the default hash function.
        /// </summary>
        /// <returns>
        /// A hash code for this instance that is suitable for use in hashing algorithms and data structures 
        /// such as a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the lower-cased name so that it agrees with the case-insensitive Equals. A
            // null name throws here.
            return this.name.ToLowerInvariant().GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return
                string.IsNullOrEmpty(this.name) ?
                "{Name: null; " + this.color.ToString() + "}" :
                "{" +
                "Name: " + this.name + "; " +
                this.color.ToString() +
                "}";
        }
        #endregion

        #region IEqualityComparer<AcqSettings> Members
        /// <summary>
        /// Delegates to x.Equals(y), so x must not be null.
        /// </summary>
        public bool Equals(AcqSettings x, AcqSettings y)
        {
            return x.Equals(y);
        }

        public int GetHashCode(AcqSettings obj)
        {
            return obj.GetHashCode();
        }
        #endregion

        #region IEquatable<AcqSettings> Members
        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        public bool Equals(AcqSettings other)
        {
            // Only the name counts, ignoring case, so settings with equal names but different
            // channels are equal. other must not be null.
            return this.name.Equals(other.name, StringComparison.InvariantCultureIgnoreCase);
        }
        #endregion

        /// <summary>
        /// Ask if two objects are equals, or only their settings are equal (<paramref name="checkOnlySettings"/> = true).
        /// The colors and names are not considered as "settings".
        /// </summary>
        public bool Equals(AcqSettings other, bool checkOnlySettings)
        {
            // Besides name and color, this also leaves out the frame rate divider, gain, the
            // unstored values and the manual noise values. The trigger delay counts only in
            // CalibrationTrigger mode, and the system output channel only in stimulation or
            // calibration trigger mode. analogIOCh is always compared, even when the current mode
            // hides it.
            if (checkOnlySettings)
            {
                if (calibrationInterval != other.calibrationInterval ||
                    systemChOutput != other.systemChOutput ||
                    hpCutOffFrequency != other.hpCutOffFrequency ||
                    !Utilities.SequencesEqual(roi, other.roi) ||
                    analogIOMode != other.analogIOMode ||
                    (analogIOMode == AnalogIOMode.CalibrationTrigger && analogIOTriggerDelay != other.analogIOTriggerDelay) ||
                    analogIOCh != other.analogIOCh ||
                    (AcquisitionExtensions.IsStimulationOrCalibrationTrigger(analogIOMode) && analogIOSystemChOutput != other.analogIOSystemChOutput) ||
                    noiseEvaluation != other.noiseEvaluation ||
                    spikeDetParams != other.spikeDetParams)
                {
                    return false;
                }
                else
                    return true;
            }
            else
                return Equals(other);
        }

        /// <summary>
        /// Sets the sampling rate (in Hz).
        /// </summary>
        public void SetSamplingRate(double samplingRate)
        {
            // Leaves bcSamplingRate unchanged, so AcqDataChunkNFrames is unaffected.
            this.unstored.samplingRate = samplingRate;

            OnBoardDependingSettingsChanged(new AcqBoardDependingSettingsChangedEventArgs(samplingRate));
        }

        /// <summary>
        /// Sets the sampling rates (in Hz).
        /// </summary>
        public void SetSamplingRates(double bcFrameRate, double hostFrameRate)
        {
            this.unstored.bcSamplingRate = bcFrameRate;
            this.unstored.samplingRate = hostFrameRate;

            // Handlers receive the host rate, not the BC rate.
            OnBoardDependingSettingsChanged(new AcqBoardDependingSettingsChangedEventArgs(this.unstored.samplingRate));
        }

        #region Private Serialization
        // Not serialized values retrieved to default if they don't exist in the file.
        [OnDeserializing]
        void InitVals(StreamingContext _)
        {
            frameRateDivider = BcFrameRateDivider.Divider1; // "physical" FRD must be set in the hardware whenever the settings are deserialized
            gainAmplifier = BcGainAmplifier.Gain1;

            // The constructor does not run during deserialization, so these defaults replace zero
            // values. Members present in the data are read afterwards and overwrite them.
            analogIOSystemChOutput = ChCoord.None;
        }
        #endregion

        #region AcqBoardDependingSettingsChanged
        public event EventHandler<AcqBoardDependingSettingsChangedEventArgs> AcqBoardDependingSettingsChanged;

        private void OnBoardDependingSettingsChanged(AcqBoardDependingSettingsChangedEventArgs e)
        {
            if (this.AcqBoardDependingSettingsChanged != null)
                this.AcqBoardDependingSettingsChanged(this, e);
        }
        #endregion



        /// <summary>
        /// Holds values that are not stored when saving the object.
        /// </summary>
        public struct Unstored
        {
            /// <summary>
            /// Gets or sets the sampling rate (in Hz) - might be different than the APU acquisition sampling rate 
            /// if host-side frame rate divider is active.
            /// </summary>
            public double samplingRate;

            /// <summary>
            /// Gets or sets the APU/BC acquisition frame rate (in Hz).
            /// </summary>
            public double bcSamplingRate;

            /// <summary>
            /// Gets or sets whether the closed loop mode is enabled (to report spikes for immediate stimulation).
            /// </summary>
            public bool enableClosedLoopMode;

            public int closedLoopNBuffers;
        }
    }
}
