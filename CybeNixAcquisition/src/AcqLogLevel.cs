/*
 * Four log levels, declared allMsg through error, with implicit values 0 to 3.
 */
namespace CybeNix.Acquisition
{
    public enum AcqLogLevel
    {
        allMsg,
        bioCAMMsg,
        warning,
        error
    }
}
