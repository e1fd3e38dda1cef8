/*
 * Declares the calls that an update routine uses to report per-file and overall progress, and to
 * log messages marking starts, ends, successes and errors.
 */
namespace SoftwareUpdater
{
    public interface IUpdaterForm
    {
        void SetFileProgressMax(int max);
        void SetFileProgressValue(int value);
        void SetTotalProgressMax(int max);
        void SetTotalProgressValue(int value);

        void LogStart(string msg);
        void LogEnd(string msg);
        void LogSuccess(string msg);
        void LogError(string msg);
    }
}
