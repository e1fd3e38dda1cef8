/*
 * Enumerates two named acquisition board models plus an Unknown value.
 */
namespace CybeNix.Acquisition
{
    public enum AcqBoardModel
    {
        Leonardo = 0,
        GrabLink = 1,
        Unknown = 2
    }
}
