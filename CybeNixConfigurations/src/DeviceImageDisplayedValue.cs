/*
 * Choices for the value shown on the device image; None carries no InfoAttribute label.
 */
using CybeNix.Common;


namespace CybeNix.Configurations
{
    public enum DeviceImageDisplayedValue
    {
        [InfoAttribute("Variation")]
        Variation,
        [InfoAttribute("Potential")]
        Potential,
        None
    };       
}
