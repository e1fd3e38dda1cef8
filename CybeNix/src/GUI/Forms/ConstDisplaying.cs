using CybeNix.Common;

namespace CybeNix.GUI
{
    /// <summary>
    /// Default axis settings for the displayed recordings: times in frames, voltages in microvolts.
    /// </summary>
    public class ConstDisplaying
    {
        /// <summary>
        /// Recordings in a general (non BRW) file: the time axis in seconds from frame 0, the
        /// voltage axis over the +-4125 uV that the MEA chips convert.
        /// </summary>
        public struct GeneralFileDefaultAxisProp
        {
            public const byte X_AXIS_UNIT_MEASURE = (byte)TimeUnitMeasures.Seconds;
            public const double X_AXIS_MIN_DISP = 0;
            public const byte Y_AXIS_UNIT_MEASURE = (byte)VoltageUnitMeasures.MicroVolt;
            public const double Y_AXIS_MIN_DISP = -4125;
            public const double Y_AXIS_MAX_DISP = 4125;
        }

        /// <summary>
        /// Recordings in a BRW file: the time axis in seconds from frame 0, the voltage axis in
        /// microvolts (its range comes from the recording).
        /// </summary>
        public struct BrwFileDefaultAxisProp
        {
            public const byte X_AXIS_UNIT_MEASURE = (byte)TimeUnitMeasures.Seconds;
            public const double X_AXIS_MIN_DISP = 0;
            public const byte Y_AXIS_UNIT_MEASURE = (byte)VoltageUnitMeasures.MicroVolt;
        }
    }
}
