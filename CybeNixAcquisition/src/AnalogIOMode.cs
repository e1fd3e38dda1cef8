/*
 * Modes for an analog I/O line, stored as an sbyte, where each Description attribute gives a
 * display label stating whether the mode is an input or an output.
 */
using System.ComponentModel;

namespace CybeNix.Acquisition
{
    public enum AnalogIOMode : sbyte
    {
        [Description("Disabled")]
        Off = 0,
        [Description("Input: Analog Channel")]
        AnalogInput = 1,
        [Description("Input: Channel Stimulation")]
        Stimulation = 2,
        [Description("Input: TTL Calibration Triggering")]
        CalibrationTrigger = 3,
        [Description("Output: Analog Channel")]
        ChannelOutput = 4,
    }
}
