using System;

namespace CybeNix.Common
{
    /// <summary>
    /// An interval of frames or sample indices.
    /// </summary>
    [Serializable]
    public class TimeInterval : Interval<long>
    {
        public TimeInterval(long begin, long end) : base(begin, end)
        {
        }

        public TimeInterval(TimeInterval timeInterval) : base(timeInterval)
        {
        }

        public long Duration
        {
            get { return End - Begin; }
        }
    }
}
