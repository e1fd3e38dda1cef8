using System;

namespace CybeNix.Common
{
    /// <summary>
    /// Progress given as a count (e.g. of frames) rather than a percentage.
    /// </summary>
    public class LongProgressChangedEventArgs : EventArgs
    {
        public long Progress { get; private set; }

        public LongProgressChangedEventArgs(long progress)
        {
            Progress = progress;
        }
    }
}
