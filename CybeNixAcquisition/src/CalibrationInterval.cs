/*
 * Calibration interval choices whose Description labels differ from the member names.
 */
using System.ComponentModel;

namespace CybeNix.Acquisition
{
    public enum CalibrationInterval
    {
        [Description("Direct Stimulation")]
        Short = 0,
        [Description("Daylight")]
        Normal = 1,
        [Description("Dark")]
        Long = 2
    }
}
