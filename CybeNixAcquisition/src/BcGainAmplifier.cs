/*
 * Amplifier gain settings whose values 0 to 3 are indices, not the gain factors in their names.
 */
namespace CybeNix.Acquisition
{
    public enum BcGainAmplifier : int
    {
        Gain1 = 0,
        Gain4 = 1,
        Gain8 = 2,
        Gain16 = 3
    }
}
