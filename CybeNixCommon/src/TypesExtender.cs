/*
 * Collects the shared enumerations of the program and the ICluster contract. Several enums carry
 * attributes whose arguments hold display labels, file-dialog filters, extensions, integer tags or
 * per-stream properties, so code that reads those attributes gets this metadata straight from the
 * enum member.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace CybeNix.Common
{
    /// <summary>
    /// Backed by short. Null (-1) is kept apart from Unknown (0), and Unknown is what
    /// default(StreamType) yields.
    /// </summary>
    public enum StreamType : short
    {
        Null = -1,
        Unknown = 0,
        [StreamType(MEAstream = true, RawStream = true, SpikeStream = false, DiscontinuousStream = false)]
        Raw = 1,
        [StreamType(MEAstream = true, RawStream = true, SpikeStream = false, DiscontinuousStream = false)]
        RawCompressed = 2,
        [StreamType(MEAstream = true, RawStream = false, SpikeStream = true, DiscontinuousStream = true)]
        Spikes = 3,
        /// <summary>
        /// RawRanges is the one member marked both raw and discontinuous, and Spikes is the one
        /// marked as a spike stream. Aggregated and ArtifactRemoved carry no StreamType attribute.
        /// </summary>
        [StreamType(MEAstream = true, RawStream = true, SpikeStream = false, DiscontinuousStream = true)]
        RawRanges = 4,
        Aggregated = 5,
        ArtifactRemoved = 6
    }

    public enum MeaFamily
    {
        Idea = 0
    }

    public enum BioCamFunc
    {
        AnalogIO,
        AnalogIOWithSimpleAnalogInput,
        AnalogIOWithDedicatedSysChannelOutput,
        SkipSamplesOnCalibration,
        FixedReferenceOffsetOnOff,
        LineScanAcqMode,
        ClosedLoop,
        ProgrammableReferenceOffset,
        LegacyNoAckFirmwareTrigger_noAckHardwareV1,
    }

    /// <summary>
    /// Each single side is a distinct bit, so the combinations are ORed values: TopRight is 1|2 =
    /// 3, TopLeftBottom is 1|8|4 = 13 and All is 15. HasFlag(Top) is true for each of these.
    /// </summary>
    [Flags]
    public enum Direction
    {
        Top = 1,
        Right = 2,
        Bottom = 4,
        Left = 8,
        TopRight = Top | Right,
        BottomRigth = Bottom | Right,
        BottomLeft = Bottom | Left,
        TopLeft = Top | Left,
        TopRightBottom = Top | Right | Bottom,
        BottomLeftRight = Bottom | Left | Right,
        TopLeftBottom = Top | Left | Bottom,
        TopLeftRigth = Top | Left | Right,
        All = Top | Right | Bottom | Left
    }

    /// <summary>
    /// RawSpk is Raw|Spk = 3, so HasFlag is true for it when testing either recording kind. The
    /// Description text gives the user-facing label.
    /// </summary>
    [Flags]
    public enum RecMode
    {
        [Description("Raw")]
        Raw = 1,
        [Description("Spike")]
        Spk = 2,
        [Description("Raw & Spike")]
        RawSpk = Raw | Spk
    }

    public enum RawDataCodingType
    {
        [Info("microVolt")]
        MicroVolt,
        [Info("ADC Counts")]
        AdcCounts,
        None,
    }

    public enum ColorScales
    {
        BlackGreenWhite,
        BlackRedYellowWhite,
        BlueGreenYellowRed,
        BlueWhiteRed,
        WhiteBlack,
        LightBlueViolet,
        YellowRed,
        GreenYellowRed,
        Custom,
        GrayYellowRed,
    }

    /// <summary>
    /// Represents the measure for the voltage representation
    /// </summary>
    public enum VoltageUnitMeasures : byte
    {
        /// <summary>
        /// Info pairs the unit symbol with an integer tag; None has no attribute.
        /// </summary>
        [Info("μV", Info = 0)]
        MicroVolt,
        [Info("mV", Info = 2)]
        MilliVolt,
        None,
    }

    /// <summary>
    /// Represents the measure for the time representation
    /// </summary>
    public enum TimeUnitMeasures : byte
    {
        [Info("frames", Info = 0)]
        Frames,
        [Info("ms", Info = (int)TimeUnitMeasures.Milliseconds)]
        Milliseconds,
        [Info("sec", Info = (int)TimeUnitMeasures.Milliseconds)]
        Seconds,
        [Info("min", Info = (int)TimeUnitMeasures.Minutes)]
        Minutes,
        None,
    }

    public enum UserControlModes
    {
        Online,
        Offline
    }

    public enum ChCoordsTypes
    {
        Raw,
        PeakDetected,
        BurstDetected,
        WaveletDetected
    }

    public enum RawVisualizationStatus
    {
        ReplayerOn,
        ReplayerOff,
        FullView,
    }

    public enum AcquisitionStatus
    {
        AcqBoardUninitialized,
        AcqBoardAbnormal,
        Ready,
        Visualizing,
        Recording,
    }

    public enum SortChsOrder
    {
        ByRows,
        ByColumns,
        None
    }

    /// <summary>
    /// Represents the available formats for the raw data file export
    /// </summary>
    public enum ExportRawDataFormat
    {
        //Raw data based format
        [Info("BRW file(s) (*.brw)", ExtraText = ".brw")]
        Brw,
        [Info("MAT file(s) (*.mat)", ExtraText = ".mat")]
        Mat,
        //Video format
        [Info("AVI file(s) (*.avi)", ExtraText = ".avi")]
        Avi,
        /// <summary>
        /// None carries no Info attribute, so it has no filter label or extension.
        /// </summary>
        None
    }

    public enum ExportResultsFormat
    {
        [Info("MAT file(s) (*.mat)", ExtraText = ".mat")]
        Mat,
        [Info("NEX file(s) (*.nex)", ExtraText = ".nex")]
        Nex,
        None
    }

    /// <summary>
    /// Each value equals the factor in its name, for example Factor16 = 16, so casting to int gives
    /// the factor directly.
    /// </summary>
    public enum ExportCamShotSize
    {
        Factor02 = 2,
        Factor05 = 5,
        Factor08 = 8,
        Factor10 = 10,
        Factor16 = 16,
        Factor20 = 20
    }

    public enum ChLabelingConventions : byte
    {
        None,
        MultiChannelSystems,
        Matrix,
        UserDefined,
    }

    /// <summary>
    /// Only ClusterType is read-only; callers can replace the name, the color and the channel
    /// coordinate array Chs.
    /// </summary>
    public interface ICluster
    {
        ClusterType ClusterType { get; }
        string Name { get; set; }
        Color Color { get; set; }
        ChCoord[] Chs { get; set; }
    }

    /// <summary>
    /// Numbering starts at 1, so default(ClusterType), which is 0, matches no named member.
    /// </summary>
    public enum ClusterType
    {
        Cluster = 1,
        UserCluster = 2,
        Roi = 3
    }
}
