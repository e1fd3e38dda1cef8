using System;
using System.Linq;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Structure for burst detection
    /// </summary>
    [Serializable]
    public partial struct Burst : IComparable
    {
        #region Members
        /// <summary>
        /// Unlike Artifact, these times are not checked, so negative values and a start after the
        /// end are accepted.
        /// </summary>
        private long start;
        /// <summary>
        /// Gets or sets the start time of burst
        /// </summary>
        public long Start
        {
            get { return start; }
            set { start = value; }
        }

        private long end;
        /// <summary>
        /// Gets or sets the end time of burst
        /// </summary>
        public long End
        {
            get { return end; }
            set { end = value; }
        }

        /// <summary>
        /// Stored as short, so a burst holds at most 32767 spikes; callers must narrow larger
        /// counts themselves.
        /// </summary>
        private short noOfSpikes;
        /// <summary>
        /// Gets or sets the total number of spikes in that segment
        /// </summary>
        public short NoOfSpikes
        {
            get { return noOfSpikes; }
            set { noOfSpikes = value; }
        }

        private float amplitude;
        /// <summary>
        /// Gets or sets the total amplitude of burst
        /// </summary>
        public float Amplitude
        {
            get { return amplitude; }
            set { amplitude = value; }
        }

        private float ibi;
        /// <summary>
        /// Gets or sets the Inter-Burst-Interval
        /// Time difference in Sec between two adjacent burst
        /// </summary>
        public float Ibi
        {
            get { return ibi; }
            set { ibi = value; }
        }

        private float bp;
        /// <summary>
        /// Gets or sets the Burst Period
        /// Time difference in Sec from START of the burst 
        /// to the END of the next burst
        /// </summary>
        public float Bp
        {
            get { return bp; }
            set { bp = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initial new instance of <see cref="Burst"/> structure
        /// </summary>
        /// <param name="start">Start time of the burst</param>
        /// <param name="end">Stop time of the burst</param>
        /// <param name="noOfSpikes">Number of spikes in that segment</param>
        public Burst(long start, long end, short noOfSpikes)
        {
            this.start = start;
            this.end = end;
            this.noOfSpikes = noOfSpikes;
            // -1 marks amplitude, IBI and burst period as not yet assigned. A default(Burst) holds
            // 0 in these fields instead, so the -1 marker only exists on constructed values.
            this.amplitude = -1;
            this.ibi = -1;
            this.bp = -1;
        }

        /// <summary>
        /// Initialize new instance of <see cref="Burst"/> structure
        /// </summary>
        /// <param name="start">Start time of the burst</param>
        /// <param name="end">Stop time of the burst</param>
        /// <param name="noOfSpikes">Number of spikes in that segment</param>
        /// <param name="amplitude">Amplitude</param>
        public Burst(long start, long end, short noOfSpikes, float amplitude)
            : this(start, end, noOfSpikes)
        {
            // The chained constructor first sets amplitude to -1, and this line then overwrites
            // it. IBI and burst period stay -1.
            this.amplitude = amplitude;
        } 
        #endregion

        #region IComparable Members
        /// <summary>
        /// Orders bursts by start time.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.start.CompareTo(((Burst)obj).start);
        }
        #endregion
    }
}
