using System;
namespace CybeNix.Devices
{
    using Common;
    using static Common.Utilities;

    /// <summary>
    /// <para>
    /// APS MEA device property, like layout, number of channels, gains and sampling rate. It can be used to optimize GUI and
    /// the other software components to display all the 64x64 MEA channels.
    /// </para>
    /// <para>
    /// melreVan MEA devices consist of any array of 2D microelectrodes, but usually each electrode is flanked by a symmetric
    /// conductor one (e.g., bipolar), which has to remain at a fixed voltage potential. This is accomplished by a small
    /// metallic pad (called "blank") electrically connected to those conductors.<br/>
    /// For this and other technical reason, all MEA devices envisages an internal multiplexing mechanism between the MEA and the
    /// signal acquisition chip, which at the end takes the name of "virtual MEA". Due to this multiplexing the typical virtual
    /// electrode density is around the 45 um pitch, which means that it is not possible to simultaneously stim more than 1 channel
    /// in a little field of view of +-40 um.<br/>
    /// In order to target the stimulation in a region smaller than that expected with a single cell, we decided to configurate a
    /// special virtual MEA.<br/>
    /// 
    /// So, the APS MEA chip consists of a 4x4 matrix of virtual micri-electrodes simultaneously stimulated in the center
    /// of the chip plus one more external compensation electrode placed in one edge of the chip.<br/>
    /// 
    /// The APS chip has a fixed and unique geometry, so it is not dependent on the physical dimension of the platform.<br/>
    /// 
    /// The 4x4 center square is located in the box between rows 30 to 33 and colomns 30 to 33, the compensation electrode in
    /// row 63 column 31.<br/>
    /// 
    /// Pitch between virtual electrodes is about 42.6 um;<br/>
    /// Sampling rate: about 7022 Hz<br/>
    /// Signal amplifier range: +-3187 uV ca.
    /// </para>
    /// </summary>
    [Serializable]
    public class ApsMeaChip : MeaChip
    {
        /// <summary>Number of rows in a 64x64 MEA.</summary>
        public const int NROWS = 64;
        /// <summary>Number of columns in a 64x64 MEA.</summary>
        public const int NCOLS = 64;
        /// <summary>Number of channels in a 64x64 MEA.</summary>
        public const int NCHS = 4096;
        /// <summary>Sampling rate in a 64x64 MEA.</summary>
        public const int SAMPLING_RATE_AT_FULL_FRAME = 7022;
        /// <summary>Number of rows in a 4x4 Stimulationn Area in the center of the Aps MEA.</summary>
        public const int NSTIM_ROWS = 4;
        /// <summary>Number of columns in a 4x4 Stimulationn Area in the center of the Aps MEA.</summary>
        public const int NSTIM_COLS = 4;
        /// <summary>Number of channels in a 4x4 Stimulationn Area in the center of the 64x64 MEA.</summary>
        public const int NSTIM_CHS = NSTIM_ROWS * NSTIM_COLS;
        /// <summary>The real range of the amplifier is +- 187 uV, but we're forced by the format of the data file.</summary>
        public const double MINIMUM_VOLTAGE = -4125.0;
        /// <summary>The range of the amplifier is +- 187 uV, but we're forced by the format of the data file.</summary>
        public const double MAXIMUM_VOLTAGE = 4125.0;
        /// <summary>Gain compensation factor.</summary>
        public const double GAIN_COMPENSATION = 400.0; //INTERIM
        /// <summary>The default value for the Short Calibration Interval.</summary>
        public const float DEFAULT_SHORT_CALIBRATION_INTERVAL_MS = 40.0f;
        /// <summary>The default value for the Normal Calibration Interval.</summary>
        public const float DEFAULT_NORMAL_CALIBRATION_INTERVAL_MS = 150.0f;
        /// <summary>The default value for the Long Calibration Interval.</summary>
        public const float DEFAULT_LONG_CALIBRATION_INTERVAL_MS = 400.0f;
        /// <summary>The default value for the Gain Compensation factor.</summary>
        public const int DEFAULT_CHIP_GAIN = 1;
        /// <summary>Donwards signal has to be inverted (APS MEA chips only).</summary>
        public const double INVERTED_SIGNAL = -1.0;
        /// <summary>Bit depth resolution.</summary>
        public const int BIT_DEPTH = 12;
        /// <summary>There are up to 2^12 digital acquisition values.</summary>
        public const short NDIGITAL_VALUES = 4096;
        /// <summary>The number of bytes in APS MEA chips of a single value.</summary>
        public const int NBYTES_SAMPLE = 2;
        /// <summary>Threshold of upper signal saturation.</summary>
        public const double UPPER_SATURATION_THRESHOLD_ANALOG = +1.485 * 2500.0;
        /// <summary>Threshold of lower signal saturation.</summary>
        public const double LOWER_SATURATION_THRESHOLD_ANALOG = -1.485 * 2500.0;
        /// <summary>Threshold of upper signal saturation.</summary>
        public const short UPPER_SATURATION_THRESHOLD_DIGITAL = 0x0e66;
        /// <summary>Threshold of lower signal saturation.</summary>
        public const short LOWER_SATURATION_THRESHOLD_DIGITAL = 0x0199;
        /// <summary>Channel labelling convention (APS MEA chips only).</summary>
        public const ChLabelingConventions CH_LABEL_CONV = ChLabelingConventions.Matrix;
        /// <summary>Minimum temperature which can be measured (sensor range).</summary>
        public const double MIN_MEASURABLE_VOLT_TEMP = 0.5;
        /// <summary>Maximum temperature which can be measured (sensor range).</summary>
        public const double MAX_MEASURABLE_VOLT_TEMP = 2.0;
        /// <summary>Temperature resolution.</summary>
        public const double VOLT_TEMP_STEP = 0.004;
        /// <summary>Minimum settable temperature.</summary>
        public const double MIN_SETTABLE_TEMP = 28.0;
        /// <summary>Maximum settable temperature.</summary>
        public const double MAX_SETTABLE_TEMP = 40.0;
        /// <summary>The virtual chip dimension.</summary>
        public static readonly ChCoord DEFAULT_SYSTEM_CH = ApsMeaChipInfo.DEFAULT_SYSTEM_CH;

        /// <summary>
        /// Constructor: initialize the object, which is a description of the Aps MEA chip we are working with.
        /// </summary>
        public ApsMeaChip() : base(NROWS, NCOLS)
        {
            // The parameterless form leaves the model as Unknown; use the model overload when the
            // exact chip model matters.
            meaSystem = new MeaSystem { Provider = MeaProvider._melreVan, Model = MeaModelBase.Unknown };
            // The label convention is set after the base constructor, which always starts from
            // Matrix, so this line is what makes the chip use CH_LABEL_CONV.
            chLC = CH_LABEL_CONV;
            // Replaces the empty system channel array set by the base class, so every APS chip
            // streams exactly one system channel by default.
            systemChs = new[] { DEFAULT_SYSTEM_CH };
        }
        
        /// <summary>
        /// Constructor: initialize the object cofigured as indicated
        /// </summary>
        /// <param name="model">The MEA model of the chip.</param>
        public ApsMeaChip(MeaModel3Brain model) : base(NROWS, NCOLS)
        {
            // Same setup as the parameterless constructor, except that the caller picks the MEA
            // model.
            meaSystem = new MeaSystem { Provider = MeaProvider._melreVan, Model = model };
            // Reapplied here because this overload chains to the base constructor directly, not to
            // this().
            chLC = CH_LABEL_CONV;
            // A fresh one-element array for each instance, so changing one chip's SystemChs array
            // does not affect another chip.
            systemChs = new[] { DEFAULT_SYSTEM_CH };
        }

        /// <summary>
        /// Constructor: initialize the object cofigured as indicated
        /// </summary>
        /// <param name="clusters">The divisions that couples analog-digital converters with different gains.</param>
        public ApsMeaChip(Cluster[] clusters) : this()
        {
            // The array is stored by reference, so later edits to the caller's array show up in
            // this chip. A null argument replaces the base's empty array, and NClusters would then
            // throw.
            this.clusters = clusters;
        }



        /// <summary>
        /// The number of acquisition channels like in MEA2100 indipendently from the Layout.<br/>
        /// In the APSCore this valueis equals to 4096. If the drive is updated to manage only the real channels we'll have
        /// the 4096-!enabledGroundElectrode channels.
        /// </summary>
        public override int LayoutNChs
        {
            // Fixed at 64x64 whatever the layout holds, unlike the base version, which counts the
            // enabled cells of the layout.
            get { return NCHS; }
        }

        /// <summary>
        /// Sampling in full frame.
        /// </summary>
        public override int DefaultFullFrameSamplingRate
        {
            // Overridden because the base property throws NotImplementedException; a subclass that
            // skips this override fails at run time.
            get { return SAMPLING_RATE_AT_FULL_FRAME; }
        }
        
        /// <summary>
        /// The number of bytes per sample for an melreVan MEA2100 data stream acquisition.
        /// </summary>
        public override int NBytesPerSample
        {
            // Two bytes hold one 12-bit sample, so the top four bits of each value are not used by
            // the data.
            get { return NBYTES_SAMPLE; }
        }

        /// <summary>
        /// Bit depth resolution.
        /// </summary>
        public override int BitDepth
        {
            get { return BIT_DEPTH; }
        }

        /// <summary>
        /// The minimum voltage value in the digital data (uV).
        /// </summary>
        public override double MinVolt
        {
            // This is the data-file range (plus or minus 4125), not the amplifier range; any uV
            // conversion scaled on MinVolt and MaxVolt depends on it.
            get { return MINIMUM_VOLTAGE; }
        }

        /// <summary>
        /// The maximum voltage value in the digital data (uV).
        /// </summary>
        public override double MaxVolt
        {
            get { return MAXIMUM_VOLTAGE; }
        }

        /// <summary>
        /// The inverted signal.
        /// </summary>
        public override double InvertedSignal
        {
            // Readers multiply by this factor to flip the signal; -1.0 reverses the polarity.
            get { return INVERTED_SIGNAL; }
        }

        /// <summary>
        /// Resets the default channel labeling convension.
        /// </summary>
        public override void ResetChLabels()
        {
            // Restores the APS convention instead of the base Matrix default. Clearing chLabels
            // makes LayoutChLabels rebuild the labels on the next read.
            chLC = CH_LABEL_CONV;
            chLabels = null;
        }

        /// <summary>
        /// Creates and returns an array of all the coordinates of the MEA system.
        /// </summary>
        /// <returns>The array of coordinates.</returns>
        public override ChCoord[] CreateFullChsArray()
        {
            // Always covers the full 64x64 grid, even if the layout has cells disabled; this gives
            // 4096 coordinates from (1,1) to (64,64).
            return CreateFullChsArray(NROWS, NCOLS);
        }

        /// <summary>
        /// Translate the channel coordinates from its pseudo-matrix coordinates to an acquisition-consistent coordinate grouping.
        /// It just works with a matrix of coordinates.
        /// </summary>
        /// <param name="chs">The acquired channels.</param>
        /// <returns>The channels array re-ordered according to the termianl pin in the connector.</returns>
        public override ChCoord[][] FromChsToAcqChs(ChCoord[][] chs)
        {
            // Hands off to ApsMeaChipInfo, so the order of the result depends on that mapping and
            // not on the base class, which returns the input unchanged.
            return ApsMeaChipInfo.FromChsToAcqChs(chs);
        }

        /// <summary>
        /// Translate the channel coordinates from its pseudo-virtual coordinates to an acquisition-consistent coordinate grouping.
        /// </summary>
        /// <param name="rect">The acquired channels.</param>
        /// <returns>The channels array re-ordered according to the termianl pin in the connector.</returns>
        public override MeaRectangle FromRectangleToAcqRectangle(MeaRectangle rect)
        {
            // Hands off to ApsMeaChipInfo in the same way; the base implementation would return
            // the rectangle unchanged.
            return ApsMeaChipInfo.FromRectangleToAcqRectangle(rect);
        }
    }
}
