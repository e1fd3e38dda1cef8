using System;

namespace _melreVan.Core
{
    /// <summary>
    /// Quantile based detection behind SpikeDetector.Qbd. Each channel's signal is taken relative
    /// to the median of all channels at the same frame, and its baseline and variability are
    /// running quantile estimates: the baseline tracks the median of the signal, the variability
    /// the median of its distance from the baseline. A spike starts where the signal falls more
    /// than threshold variabilities below the baseline and ends where it repolarizes, that is rises
    /// back to thrAHP variabilities above the baseline. It is reported at its deepest frame when it
    /// lasted between minSlms and maxSlms, its mean depth reached minAvgAmp variabilities and no
    /// sample of it was saturated.
    /// </summary>
    internal class _SpikeDetectorQbd
    {
        #region Fields

        // share of the variability by which the quantile estimates move at each frame
        const double quantileStep = 0.001;

        SpikeFound sfc;
        short upperSaturationThr;
        short lowerSaturationThr;

        double threshold;
        double minAvgAmp;
        double thrAHP;
        int minSl; // min spike length in frames
        int maxSl; // max spike length in frames

        ChannelState[] channels;

        #endregion // Fields

        public _SpikeDetectorQbd(SpikeFound sfc, short upperSaturationThr, short lowerSaturationThr, double frameRate, int nChs,
            double threshold, double minAvgAmp, double thrAHP, double minSlms, double maxSlms)
        {
            this.sfc = sfc;
            this.upperSaturationThr = upperSaturationThr;
            this.lowerSaturationThr = lowerSaturationThr;
            this.threshold = threshold;
            this.minAvgAmp = minAvgAmp;
            this.thrAHP = thrAHP;
            minSl = (int)Math.Round(minSlms * frameRate / 1000.0);
            maxSl = (int)Math.Round(maxSlms * frameRate / 1000.0);
            channels = new ChannelState[nChs];
        }

        /// <summary>
        /// Runs the detection on one chunk of channel tag; the state of a spike still open at the
        /// end of the chunk carries over to the next one.
        /// </summary>
        public void Qbd(int tag, short[] values, short[] medians, long streamPos)
        {
            ChannelState ch = channels[tag];
            // the first chunk gives the starting estimates: median and median absolute deviation
            if (ch == null)
            {
                short[] signal = new short[values.Length];
                for (int t = 0; t < values.Length; t++)
                    signal[t] = (short)(values[t] - medians[t]);
                ch = new ChannelState();
                ch.baseline = Functions.Median(signal);
                for (int t = 0; t < values.Length; t++)
                    signal[t] = (short)Math.Abs(signal[t] - ch.baseline);
                ch.variability = Math.Max(Functions.Median(signal), 1.0);
                ch.onset = -1;
                channels[tag] = ch;
            }

            for (int t = 0; t < values.Length; t++)
            {
                int x = values[t] - medians[t];
                bool saturated = values[t] >= upperSaturationThr || values[t] <= lowerSaturationThr;
                // depth below the baseline in variabilities
                double a = (ch.baseline - x) / ch.variability;

                if (ch.onset < 0)
                {
                    if (a > threshold)
                    {
                        ch.onset = streamPos + t;
                        ch.peak = ch.onset;
                        ch.peakAmp = a;
                        ch.ampSum = 0;
                        ch.rejected = false;
                    }
                    else
                    {
                        Track(ch, x);
                        continue;
                    }
                }

                long length = streamPos + t - ch.onset;
                if (a <= -thrAHP)
                {
                    // repolarized
                    if (!ch.rejected && length >= minSl && length <= maxSl && ch.ampSum / length >= minAvgAmp)
                        sfc(tag, ch.peak);
                    ch.onset = -1;
                    Track(ch, x);
                }
                else
                {
                    ch.ampSum += a;
                    ch.rejected |= saturated;
                    if (a > ch.peakAmp)
                    {
                        ch.peakAmp = a;
                        ch.peak = streamPos + t;
                    }
                    // a deflection too long to be a spike lets the estimates follow the signal again
                    if (length > maxSl)
                        Track(ch, x);
                }
            }
        }

        /// <summary>
        /// Moves the baseline a step towards x and the variability a step towards |x - baseline|.
        /// </summary>
        static void Track(ChannelState ch, int x)
        {
            double step = quantileStep * ch.variability;
            if (x > ch.baseline)
                ch.baseline += step;
            else if (x < ch.baseline)
                ch.baseline -= step;

            if (Math.Abs(x - ch.baseline) > ch.variability)
                ch.variability += step;
            else
                ch.variability = Math.Max(ch.variability - step, 1);
        }

        class ChannelState
        {
            public double baseline;
            public double variability;
            public long onset; // first frame of the open spike, -1 when none
            public long peak; // deepest frame of the open spike
            public double peakAmp;
            public double ampSum; // sum of the depths of the open spike
            public bool rejected; // the open spike holds a saturated sample
        }
    }
}
