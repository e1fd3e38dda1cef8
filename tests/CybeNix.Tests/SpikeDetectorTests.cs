using System;
using System.Collections.Generic;
using System.Linq;
using _melreVan.Core;
using Xunit;

namespace CybeNix.Tests
{
    /// <summary>
    /// Drives SpikeDetector as SignalAnalyzer does: chunks read from streamPos, the last stopAt
    /// frames of each read again at the start of the next, spikes collected per channel index.
    /// 20 kHz frames: 2 ms = 40, 1 ms = 20, 0.7 ms = 14, 0.5 ms = 10.
    /// </summary>
    public class SpikeDetectorTests
    {
        /// <summary>
        /// The rails passed to the detector as its saturation bounds.
        /// </summary>
        const short Upper = 4095, Lower = 0, Mean = 2048;
        const double Std = 2.0; // of the noise below
        static readonly int[] Spikes = { 1020, 3980, 6010, 10020, 14020 };
        const int SmallSpike = 6022; // 12 frames after 6010, within every refractory period used

        /// <summary>
        /// Noise of -3..3 around Mean, a negative spike troughing at each frame of Spikes (and a
        /// smaller one at SmallSpike), the lower rail at 8000-8010 and the upper one at 12000-12004.
        /// </summary>
        static short[] Signal(int seed, bool withSpikes)
        {
            // The trough is 11 frames wide, at most 200 counts deep at the spike frame, then rises
            // 8 counts above the noise for 5 frames.
            int[] depth = { 40, 80, 120, 160, 190, 200, 190, 160, 120, 80, 40 };
            var random = new Random(seed);
            var signal = new short[16000];
            for (int t = 0; t < signal.Length; t++)
                signal[t] = (short)(Mean + random.Next(-3, 4));
            if (!withSpikes)
                return signal;
            foreach (int f in Spikes.Concat(new[] { SmallSpike }))
            {
                // The small spike troughs at 0.6 × 200 = 120 counts.
                double scale = f == SmallSpike ? 0.6 : 1;
                for (int k = -5; k <= 5; k++)
                    signal[f + k] -= (short)(depth[k + 5] * scale);
                for (int k = 6; k <= 10; k++)
                    signal[f + k] += 8;
            }
            for (int t = 8000; t <= 8010; t++)
                signal[t] = Lower;
            for (int t = 12000; t <= 12004; t++)
                signal[t] = Upper;
            return signal;
        }

        static void Stream(short[] signal, int advance, int stopAt, Action<short[], long> detect)
        {
            long streamPos = 0;
            while (true)
            {
                // Each chunk holds advance + stopAt frames, fewer for the last. With 1990 and 54,
                // chunks of 2044 frames start 1990 apart.
                int length = (int)Math.Min(advance + stopAt, signal.Length - streamPos);
                var chunk = new short[length];
                Array.Copy(signal, streamPos, chunk, 0, length);
                detect(chunk, streamPos);
                if (streamPos + length >= signal.Length)
                    break;
                // The next chunk starts stopAt frames before this one ends, so those frames are
                // read twice. With stopAt 0, chunks abut.
                streamPos += length - stopAt;
            }
        }

        static SpikeDetector Detector(List<long> found, byte sar = 0)
        {
            // Every detector here but Qbd's sees a single channel, index 0.
            var detector = new SpikeDetector((ch, ts) => { Assert.Equal(0, ch); found.Add(ts); }, Upper, Lower);
            detector.InitAllAlgoButQbd(2, 8.0, sar, 2000, 0.2);
            return detector;
        }

        [Fact]
        public void Ptsd_ReportsEachSpikeOnceAcrossChunks_NotTheRailsNorWithinTheRefractoryPeriod()
        {
            foreach (byte sar in new byte[] { 0, 2 }) // negative and higher peak
            {
                var found = new List<long>();
                var detector = Detector(found, sar);
                detector.SetPTSDparams(40, 20, 14);
                int startFrom = 0;
                // startFrom carries across chunks by ref. The stopAt passed in must equal the
                // overlap Stream uses.
                Stream(Signal(1, true), 1990, 54, (chunk, pos) => detector.PTSDstatic(0, chunk, pos, ref startFrom, 54, Mean, Std));
                // SmallSpike is absent: it falls within the refractory period of 6010.
                Assert.Equal(Spikes.Select(f => (long)f), found);
            }
        }

        [Fact]
        public void PtsdDinamic_LearnsMeanAndStdFromTheSignal_ThenDetects()
        {
            var found = new List<long>();
            var detector = Detector(found);
            detector.SetPTSDparams(40, 20, 14);
            int startFrom = 0;
            double mean = 2000, std = 50; // threshold 400: no spike passes until std has come down
            Stream(Signal(2, true), 1990, 54, (chunk, pos) => detector.PTSDdinamic(0, chunk, pos, ref startFrom, 54, ref mean, ref std));
            Assert.Equal(new long[] { 10020, 14020 }, found);
            // moved by 0.2 of the way at each 2000 samples window
            Assert.InRange(mean, 2030, 2048);
            Assert.InRange(std, 2, 20);
        }

        [Fact]
        public void Swdt_ReportsOneSpikePerWindow_IncludingEachChunksLastWindow()
        {
            var found = new List<long>();
            var detector = Detector(found);
            detector.SetSWDTparams(40);
            int startFrom = 0;
            // 3980 lies in the last window of the first 4000 frames chunk
            Stream(Signal(3, true), 4000, 0, (chunk, pos) => detector.SWDTstatic(0, chunk, pos, ref startFrom, 0, Mean, Std));
            Assert.Equal(Spikes.Select(f => (long)f), found);
        }

        [Fact]
        public void Ht_ReportsTheTroughAfterEachCrossing_AndRefusesHigherPeakAndUnknownRules()
        {
            var found = new List<long>();
            var detector = Detector(found);
            detector.SetHTparams(10, 20);
            int startFrom = 0;
            Stream(Signal(4, true), 1990, 10, (chunk, pos) => detector.HTstatic(0, chunk, pos, ref startFrom, 10, Mean, Std));
            Assert.Equal(Spikes.Select(f => (long)f), found);

            var higher = Detector(found, 2);
            higher.SetHTparams(10, 20);
            startFrom = 0;
            // Higher peak is refused only when HT detection runs, while rule 3 is refused already
            // at initialisation.
            Assert.Throws<ArgumentException>(() => higher.HTstatic(0, Signal(4, true), 0, ref startFrom, 10, Mean, Std));
            Assert.Throws<ArgumentException>(() => Detector(found, 3));
        }

        [Fact]
        public void Qbd_ReportsEverySpikeOnTheSpikingChannelOnly_NotTheRailsNorTooShortOrLongDeflections()
        {
            const int nChs = 8, spiking = 3;
            var found = new List<long>[nChs];
            for (int c = 0; c < nChs; c++)
                found[c] = new List<long>();
            var detector = new SpikeDetector((ch, ts) => found[ch].Add(ts), Upper, Lower);
            detector.InitQbd(20000, nChs, 9f, 5f, 0f, 0.4f, 1.5f);
            var signals = Enumerable.Range(0, nChs).Select(c => Signal(10 + c, c == spiking)).ToArray();
            // deflections shorter than the 0.4 ms minimum and longer than the 1.5 ms maximum
            for (int t = 15020; t < 15023; t++)
                signals[spiking][t] -= 150;
            signals[spiking][15023] += 8;
            for (int t = 15500; t < 15540; t++)
                signals[spiking][t] -= 150;
            signals[spiking][15540] += 8;

            // Eight blocks of 2000 frames, without overlap.
            for (int pos = 0; pos < 16000; pos += 2000)
            {
                var raw = signals.Select(s => s.Skip(pos).Take(2000).ToArray()).ToArray();
                // as SignalAnalyzer: the median of all channels at each frame
                var medians = new short[2000];
                for (int t = 0; t < 2000; t++)
                    medians[t] = Functions.Median(raw.Select(r => r[t]).ToArray());
                for (int c = 0; c < nChs; c++)
                    detector.Qbd(c, raw[c], medians, pos);
            }

            // Unlike PTSD, Qbd also reports SmallSpike, 12 frames after 6010.
            Assert.Equal(new long[] { 1020, 3980, 6010, SmallSpike, 10020, 14020 }, found[spiking]);
            Assert.All(found.Where((f, c) => c != spiking), f => Assert.Empty(f));
        }

        [Fact]
        public void SaturationDetection_ReportsEachRailStretchAsStartAndEndPlusSkippedSamples()
        {
            var found = new List<long>();
            var detector = Detector(found);
            Stream(Signal(5, true), 4000, 0, (chunk, pos) => detector.SaturationDetection(0, chunk, pos));
            // Each end lies 3 past the stretch's last rail frame: 8010 gives 8013, 12004 gives
            // 12007.
            Assert.Equal(new long[] { 8000, 8013, 12000, 12007 }, found);
        }

        [Fact]
        public void Median_TakesTheUpperMiddle_AndLeavesTheInputAlone()
        {
            short[] data = { 4, 1, 3, 2 };
            // Of 1, 2, 3, 4 the upper middle is 3.
            Assert.Equal(3, Functions.Median(data));
            Assert.Equal(new short[] { 4, 1, 3, 2 }, data);
            // An empty input gives 0.
            Assert.Equal(0, Functions.Median(new short[0]));
        }
    }
}
