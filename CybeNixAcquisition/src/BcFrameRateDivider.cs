/*
 * Frame rate divider settings whose integer values equal the divisor: 1, 2, 4, 8.
 */
namespace CybeNix.Acquisition
{
    public enum BcFrameRateDivider : int
    {
        Divider1 = 1,
        Divider2 = 2,
        Divider4 = 4,
        Divider8 = 8
    }
}
