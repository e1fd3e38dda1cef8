using System.Runtime.InteropServices;

namespace _melreVan.Core
{
    public partial class SpikeDetector
    {
        SpikeFound sfc;

        /// <summary>
        /// Creates a detector that reports each spike through spikeFound. Samples at or beyond
        /// upperSaturationThr or lowerSaturationThr are saturated.
        /// </summary>
        public SpikeDetector(SpikeFound spikeFound, short upperSaturationThr, short lowerSaturationThr)
        {
            sfc = spikeFound;
            gchDelegate = GCHandle.Alloc(spikeFound);
            this.upperSaturationThr = upperSaturationThr;
            this.lowerSaturationThr = lowerSaturationThr;
        }

        #region Detection

        /// <summary>
        /// Precise timing spike detection on one chunk of a channel, with fixed mean and std.
        /// Peaks are sought from startFrom up to stopAt frames before the end of values; startFrom
        /// is left at the first frame allowed in the next chunk, which starts stopAt frames before
        /// this chunk's end.
        /// </summary>
        public void PTSDstatic(int tag, short[] values, long streamPos, ref int startFrom, int stopAt, double mean, double std)
        {
            _spikeDetector.PTSD(tag, values, streamPos, ref startFrom, stopAt, ref mean, ref std, false);
        }

        /// <summary>
        /// As PTSDstatic, updating mean and std while it scans.
        /// </summary>
        public void PTSDdinamic(int tag, short[] values, long streamPos, ref int startFrom, int stopAt, ref double mean, ref double std)
        {
            _spikeDetector.PTSD(tag, values, streamPos, ref startFrom, stopAt, ref mean, ref std, true);
        }

        /// <summary>
        /// Sliding window differential threshold on one chunk of a channel, with fixed mean and std.
        /// </summary>
        public void SWDTstatic(int tag, short[] values, long streamPos, ref int startFrom, int stopAt, double mean, double std)
        {
            _spikeDetector.SWDT(tag, values, streamPos, stopAt, ref mean, ref std, false);
        }

        /// <summary>
        /// As SWDTstatic, updating mean and std while it scans.
        /// </summary>
        public void SWDTdinamic(int tag, short[] values, long streamPos, ref int startFrom, int stopAt, ref double mean, ref double std)
        {
            _spikeDetector.SWDT(tag, values, streamPos, stopAt, ref mean, ref std, true);
        }

        /// <summary>
        /// Hard threshold on one chunk of a channel, with fixed mean and std; startFrom and stopAt
        /// as for PTSDstatic.
        /// </summary>
        public void HTstatic(int tag, short[] values, long streamPos, ref int startFrom, int stopAt, double mean, double std)
        {
            _spikeDetector.HT(tag, values, streamPos, ref startFrom, stopAt, ref mean, ref std, false);
        }

        /// <summary>
        /// As HTstatic, updating mean and std while it scans.
        /// </summary>
        public void HTdinamic(int tag, short[] values, long streamPos, ref int startFrom, int stopAt, ref double mean, ref double std)
        {
            _spikeDetector.HT(tag, values, streamPos, ref startFrom, stopAt, ref mean, ref std, true);
        }

        /// <summary>
        /// Reports each saturated stretch of the chunk as two calls: its first frame and the frame
        /// after its end.
        /// </summary>
        public void SaturationDetection(int tag, short[] values, long streamPos)
        {
            _spikeDetector.SaturationDetection(tag, values, streamPos);
        }

        /// <summary>
        /// Quantile based detection on one chunk of a channel; medians holds, per frame, the median
        /// of all channels.
        /// </summary>
        public void Qbd(int tag, short[] values, short[] medians, long streamPos)
        {
            _spikeDetectorQbd.Qbd(tag, values, medians, streamPos);
        }

        #endregion // Detection
    }
}
