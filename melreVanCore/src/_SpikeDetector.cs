using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace _melreVan.Core
{
    /// <summary>
    /// The PTSD, SWDT, hard threshold and saturation detectors behind SpikeDetector. The scans are
    /// those of CybeNix ProcessingManager (PreciseTimingSpikeDetection,
    /// SlidingWindowDifferentialThreshold, HardThresholdSpikeDetection), run on digital samples
    /// over consecutive chunks of a stream.
    /// </summary>
    internal class _SpikeDetector
    {
        #region Fields

        // spike assignment rules, as the byte values of SpikeAssignmentRule
        const byte NEG_PEAK = 0;
        const byte POS_PEAK = 1;
        const byte HIGHER_PEAK = 2;

        SpikeFound sfc;
        short upperSaturationThr;
        short lowerSaturationThr;

        int nSamplesToSkipWhenSaturation;
        double stdFactor;
        byte sar;
        int nSamplesForNoiseUpdate;
        double noiseUpdateRate;

        int plp; // PTSD peak lifetime period in frames
        int rp; // refractory period in frames
        int ol; // PTSD overshoot in frames
        int swl; // SWDT sliding window length in frames
        int iwl; // HT inspection window length in frames

        // per channel samples gathered for the next noise update
        ConcurrentDictionary<int, List<short>> noiseWindows = new ConcurrentDictionary<int, List<short>>();

        #endregion // Fields

        public _SpikeDetector(SpikeFound sfc, short upperSaturationThr, short lowerSaturationThr)
        {
            this.sfc = sfc;
            this.upperSaturationThr = upperSaturationThr;
            this.lowerSaturationThr = lowerSaturationThr;
        }

        #region Settings

        public void Init(int nSamplesToSkipWhenSaturation, double stdFactor, byte sar, int nSamplesForNoiseUpdate, double noiseUpdateRate)
        {
            Init(nSamplesToSkipWhenSaturation, stdFactor, sar);
            this.nSamplesForNoiseUpdate = nSamplesForNoiseUpdate;
            this.noiseUpdateRate = noiseUpdateRate;
        }

        /// <summary>
        /// Without a noise update count the dynamic algorithms keep mean and std as given.
        /// </summary>
        public void Init(int nSamplesToSkipWhenSaturation, double stdFactor, byte sar)
        {
            this.nSamplesToSkipWhenSaturation = nSamplesToSkipWhenSaturation;
            this.stdFactor = stdFactor;
            this.sar = sar;
        }

        public void SetSWDTparams(int swl)
        {
            this.swl = swl;
        }

        public void SetHTparams(int iwl, int rp)
        {
            this.iwl = iwl;
            this.rp = rp;
        }

        public void SetPTSDparams(int plp, int rp, int ol)
        {
            this.plp = plp;
            this.rp = rp;
            this.ol = ol;
        }

        #endregion // Settings

        #region Detection

        /// <summary>
        /// Scans for spikes as pairs of opposite peaks. A candidate is a frame whose distance from
        /// the mean is larger than the previous frame's and at least the next frame's. Within plp
        /// frames after it, the opposite extreme is sought (index2); the first peak then moves to
        /// the largest deviation before index2. If index2 lands on the last frame of that window,
        /// the search is extended by ol more frames. A spike is reported when the peak-to-peak
        /// difference reaches stdFactor·std and both peaks lie strictly inside the saturation
        /// thresholds. Candidates run from startFrom to the frame that starts the next chunk
        /// (values.Length - stopAt); the refractory skip carries over through startFrom.
        /// </summary>
        public void PTSD(int tag, short[] values, long streamPos, ref int startFrom, int stopAt, ref double mean, ref double std, bool updateNoise)
        {
            int numberOfFrames = values.Length;
            int nextChunkStart = numberOfFrames - stopAt;
            long last = Math.Min(nextChunkStart, numberOfFrames - 2);
            List<short> noiseWindow = updateNoise ? NoiseWindow(tag) : null;
            double spikeThr = stdFactor * std;

            // Start 1 frame after, so the slope calculation doesn't get a wrong baseline
            long i = Math.Max(startFrom, 1);
            for (long ii = i; ii <= last; ii++)
            {
                // i holds the first frame allowed after the last spike; moving ii up to it
                // enforces the refractory skip.
                if (ii < i)
                    ii = i;

                if (ii > last)
                    break;

                if (noiseWindow != null && values[ii] < upperSaturationThr && values[ii] > lowerSaturationThr &&
                    AddNoiseSample(noiseWindow, values[ii], ref mean, ref std))
                    spikeThr = stdFactor * std;

                if (Math.Abs(values[ii] - mean) > Math.Abs(values[ii - 1] - mean) && (Math.Abs(values[ii] - mean) >= Math.Abs(values[ii + 1] - mean)))
                {
                    long index1 = ii;
                    double maxOrMin1 = values[index1] - mean;
                    int plp_;
                    // Shortens the look-ahead so jj never passes the last frame.
                    if (ii + plp >= numberOfFrames)
                        plp_ = (int)(numberOfFrames - ii - 1);
                    else
                        plp_ = plp;
                    long index2 = ii + 1;
                    double maxOrMin2 = maxOrMin1;
                    if (maxOrMin1 > 0) // Looking for positive spikes, assumes the first peak to be a maximum, but it can also be a minimum the second point isn't a local minimum...
                    {
                        for (long jj = ii + 1; jj <= ii + plp_; jj++)
                        {
                            if (values[jj] - mean < maxOrMin2)
                            {
                                index2 = jj;
                                maxOrMin2 = values[jj] - mean;
                            }
                        }

                        // Among a monotonic series of increasing signal value, keeping the index of the largest one
                        for (long jj = ii + 1; jj < index2; jj++)
                        {
                            if (values[jj] - mean > maxOrMin1)
                            {
                                index1 = jj;
                                maxOrMin1 = values[jj] - mean;
                            }
                        }

                        // Amongst a monotonic series of decreasing signal value, search for the lowest
                        if (index2 == (ii + plp_) && ((ii + plp_ + ol) < numberOfFrames))
                        {
                            for (long jj = index2 + 1; jj <= (ii + plp_ + ol); jj++)
                            {
                                if (values[jj] - mean < maxOrMin2)
                                {
                                    index2 = jj;
                                    maxOrMin2 = values[jj] - mean;
                                }
                            }
                        }
                    }
                    else // Looking for negative spikes, assumes the first peak to be a minimum , but it can also be a maximum the second point isn't a local minimum...
                    {
                        for (long jj = ii + 1; jj <= ii + plp_; jj++)
                        {
                            if (values[jj] - mean > maxOrMin2)
                            {
                                index2 = jj;
                                maxOrMin2 = values[jj] - mean;
                            }
                        }

                        // Amongst a monotonic series of decreasing signal value, keep the index of the lowest
                        for (long jj = ii + 1; jj < index2; jj++)
                        {
                            if (values[jj] - mean < maxOrMin1)
                            {
                                index1 = jj;
                                maxOrMin1 = values[jj] - mean;
                            }
                        }

                        // Amongst a monotonic series of decreasing signal value, search for the highest
                        if (index2 == (ii + plp_) && ((ii + plp_ + ol) < numberOfFrames))
                        {
                            for (long jj = index2 + 1; jj <= (ii + plp_ + ol); jj++)
                            {
                                if (values[jj] - mean > maxOrMin2)
                                {
                                    index2 = jj;
                                    maxOrMin2 = values[jj] - mean;
                                }
                            }
                        }
                    }

                    if (Math.Abs(maxOrMin1 - maxOrMin2) >= spikeThr)
                    {
                        // A pair reaching a saturation threshold reports nothing, and the scan
                        // then jumps rp frames past the candidate.
                        if (maxOrMin1 + mean < upperSaturationThr && maxOrMin1 + mean > lowerSaturationThr &&
                            maxOrMin2 + mean < upperSaturationThr && maxOrMin2 + mean > lowerSaturationThr)
                        {
                            // The rule chooses by value, not by time order: the negative peak keeps
                            // whichever deviation is lower, the positive peak whichever is higher,
                            // and the higher peak the one farther from the mean.
                            long spike;
                            switch (sar)
                            {
                                case NEG_PEAK:
                                    spike = maxOrMin1 < maxOrMin2 ? index1 : index2;
                                    break;
                                case POS_PEAK:
                                    spike = maxOrMin1 > maxOrMin2 ? index1 : index2;
                                    break;
                                default:
                                    spike = Math.Abs(maxOrMin1) > Math.Abs(maxOrMin2) ? index1 : index2;
                                    break;
                            }
                            sfc(tag, streamPos + spike);

                            // The scan resumes rp frames after the spike when that point lies past
                            // index2, otherwise one frame after index2.
                            if (spike + rp > index2)
                                i = spike + rp;
                            else
                                i = index2 + 1;
                        }
                        else
                            i = ii + rp;
                    }
                }
            }

            // The next chunk starts at nextChunkStart of this one.
            startFrom = (int)Math.Max(0, Math.Max(i, last + 1) - nextChunkStart);
        }

        /// <summary>
        /// One candidate per non-overlapping window of swl frames, from the start of the chunk up
        /// to stopAt frames before its end. A window yields a spike when max - min reaches
        /// stdFactor·std, with max and min strictly inside the saturation thresholds. The negative
        /// peak rule takes the minimum, the positive one the maximum, and the higher peak the one
        /// farther from the mean. Ties keep the earliest frame.
        /// </summary>
        public void SWDT(int tag, short[] values, long streamPos, int stopAt, ref double mean, ref double std, bool updateNoise)
        {
            List<short> noiseWindow = updateNoise ? NoiseWindow(tag) : null;
            double spikeThr = stdFactor * std;
            short max, min;
            int minIndex, maxIndex;
            int index = 0;
            while (index + swl <= values.Length - stopAt)
            {
                max = values[index];
                min = values[index];
                maxIndex = index;
                minIndex = index;
                for (int ii = 0; ii < swl; ii++)
                {
                    short dataPoint = values[index + ii];
                    if (dataPoint < min)
                    {
                        min = dataPoint;
                        minIndex = index + ii;
                    }
                    if (dataPoint > max)
                    {
                        max = dataPoint;
                        maxIndex = index + ii;
                    }
                    if (noiseWindow != null && dataPoint < upperSaturationThr && dataPoint > lowerSaturationThr &&
                        AddNoiseSample(noiseWindow, dataPoint, ref mean, ref std))
                        spikeThr = stdFactor * std;
                }

                if ((max - min >= spikeThr) && max < upperSaturationThr && min > lowerSaturationThr)
                {
                    switch (sar)
                    {
                        case NEG_PEAK:
                            sfc(tag, streamPos + minIndex);
                            break;
                        case POS_PEAK:
                            sfc(tag, streamPos + maxIndex);
                            break;
                        default:
                            if (Math.Abs(max - mean) > Math.Abs(min - mean))
                                sfc(tag, streamPos + maxIndex);
                            else
                                sfc(tag, streamPos + minIndex);
                            break;
                    }
                }
                index = index + swl;
            }
        }

        /// <summary>
        /// A crossing of stdFactor·std above the mean (positive peak rule) or below it (negative
        /// peak rule) reports the extreme within the next iwl frames, unless that extreme reaches
        /// the saturation threshold; the scan then resumes rp frames after it. Crossings are sought
        /// from startFrom to stopAt frames before the end of the chunk; startFrom is left at the
        /// first frame allowed in the next chunk.
        /// </summary>
        public void HT(int tag, short[] values, long streamPos, ref int startFrom, int stopAt, ref double mean, ref double std, bool updateNoise)
        {
            // Only the positive peak (crossings above the mean, maximum) and the negative peak
            // (crossings below the mean, minimum) are handled.
            if (sar == HIGHER_PEAK)
                throw new ArgumentException("SpikeAssignementRule can't be 'HigherPeak'.");

            int numberOfFrames = values.Length;
            int nextChunkStart = numberOfFrames - stopAt;
            List<short> noiseWindow = updateNoise ? NoiseWindow(tag) : null;
            double spikeThr = stdFactor * std;
            int peakIndex = 0;
            int jj;

            if (sar == POS_PEAK)
            {
                #region maximum
                for (jj = startFrom; jj < nextChunkStart; jj++)
                {
                    if (noiseWindow != null && values[jj] < upperSaturationThr && values[jj] > lowerSaturationThr &&
                        AddNoiseSample(noiseWindow, values[jj], ref mean, ref std))
                        spikeThr = stdFactor * std;

                    if (values[jj] - mean >= spikeThr)
                    {
                        // The peak is sought from jj up to jj + iwl, cut to the chunk end.
                        peakIndex = FindMaximum(values, jj, Math.Min(jj + iwl, numberOfFrames));

                        if (values[peakIndex] < upperSaturationThr)
                        {
                            sfc(tag, streamPos + peakIndex);
                            // The loop increment adds one more frame.
                            jj = peakIndex + rp;
                        }
                        else
                        {
                            jj = (peakIndex + 1);
                        }
                    }
                }
                #endregion
            }
            else
            {
                #region minimum
                for (jj = startFrom; jj < nextChunkStart; jj++)
                {
                    if (noiseWindow != null && values[jj] < upperSaturationThr && values[jj] > lowerSaturationThr &&
                        AddNoiseSample(noiseWindow, values[jj], ref mean, ref std))
                        spikeThr = stdFactor * std;

                    if (values[jj] - mean <= -spikeThr)
                    {
                        peakIndex = FindMinimum(values, jj, Math.Min(jj + iwl, numberOfFrames));

                        if (values[peakIndex] > lowerSaturationThr)
                        {
                            sfc(tag, streamPos + peakIndex);
                            jj = peakIndex + rp;
                        }
                        else
                        {
                            jj = (peakIndex + 1);
                        }
                    }
                }
                #endregion
            }

            // The next chunk starts at nextChunkStart of this one.
            startFrom = jj - nextChunkStart;
        }

        /// <summary>
        /// Reports each stretch of samples at or beyond a saturation threshold as a pair of calls:
        /// its first frame and the frame after its end, the end taken nSamplesToSkipWhenSaturation
        /// frames later (cut to the chunk end) since the signal is still recovering there.
        /// </summary>
        public void SaturationDetection(int tag, short[] values, long streamPos)
        {
            int t = 0;
            while (t < values.Length)
            {
                if (values[t] >= upperSaturationThr || values[t] <= lowerSaturationThr)
                {
                    int start = t;
                    while (t < values.Length && (values[t] >= upperSaturationThr || values[t] <= lowerSaturationThr))
                        t++;
                    t = Math.Min(t + nSamplesToSkipWhenSaturation, values.Length);

                    sfc(tag, streamPos + start);
                    sfc(tag, streamPos + t);
                }
                else
                    t++;
            }
        }

        #endregion // Detection

        #region Auxiliary

        List<short> NoiseWindow(int tag)
        {
            if (nSamplesForNoiseUpdate <= 0)
                return null;
            return noiseWindows.GetOrAdd(tag, t => new List<short>(nSamplesForNoiseUpdate));
        }

        /// <summary>
        /// Adds a sample to the channel's window. When the window holds nSamplesForNoiseUpdate
        /// samples, mean and std move towards the window's by noiseUpdateRate (an exponential
        /// moving average, as ProcessingManager.UpdateSignalStdAndMean), the window is emptied and
        /// true is returned.
        /// </summary>
        bool AddNoiseSample(List<short> noiseWindow, short value, ref double mean, ref double std)
        {
            noiseWindow.Add(value);
            if (noiseWindow.Count < nSamplesForNoiseUpdate)
                return false;

            double windowMean = 0;
            foreach (short v in noiseWindow)
                windowMean += v;
            windowMean /= noiseWindow.Count;
            double windowStd = 0;
            foreach (short v in noiseWindow)
                windowStd += (v - windowMean) * (v - windowMean);
            // population deviation, as Functions.StandardDeviationdAndMean
            windowStd = Math.Sqrt(windowStd / noiseWindow.Count);

            mean = mean * (1 - noiseUpdateRate) + windowMean * noiseUpdateRate;
            std = std * (1 - noiseUpdateRate) + windowStd * noiseUpdateRate;
            noiseWindow.Clear();
            return true;
        }

        /// <summary>
        /// Index of the first maximum in [fromInclusive, toExclusive), as Functions.FindMaximum.
        /// </summary>
        static int FindMaximum(short[] data, int fromInclusive, int toExclusive)
        {
            int index = fromInclusive;
            for (int i = fromInclusive + 1; i < toExclusive; ++i)
                if (data[i] > data[index])
                    index = i;
            return index;
        }

        /// <summary>
        /// Index of the first minimum in [fromInclusive, toExclusive), as Functions.FindMinimum.
        /// </summary>
        static int FindMinimum(short[] data, int fromInclusive, int toExclusive)
        {
            int index = fromInclusive;
            for (int i = fromInclusive + 1; i < toExclusive; ++i)
                if (data[i] < data[index])
                    index = i;
            return index;
        }

        #endregion // Auxiliary
    }
}
