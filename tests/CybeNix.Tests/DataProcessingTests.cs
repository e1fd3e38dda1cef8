/*
 * Checks the numeric routines of Functions against inputs whose answers can be worked by hand:
 * noise statistics and medians, histograms over fixed and generated bins, threshold runs that
 * become artifact regions, splitting a range into chunks, and a polynomial fit. In the artifact
 * test the indices returned by FindOverThreshold are the input of
 * GenerateIntervalsBasedOnAdjacentElements.
 */
using System.Collections.Generic;
using System.Linq;
using CybeNix.Common;
using CybeNix.DataProcessing;
using Xunit;

namespace CybeNix.Tests
{
    public class DataProcessingTests
    {
        [Fact]
        public void Functions_NoiseIsThePopulationStdAroundTheMean_AndMediansLeaveTheInputAlone()
        {
            double std, mean;
            // The mean is 40 / 8 = 5. The squared deviations sum to 32, and 32 / 8 = 4 gives 2,
            // the population value; dividing by 7 would give about 2.14.
            Functions.StandardDeviationdAndMean(new short[] { 2, 4, 4, 4, 5, 5, 7, 9 }, out std, out mean);
            Assert.Equal(5d, mean, 9);
            Assert.Equal(2d, std, 9);

            short[] shorts = { 4, 1, 3, 2 };
            // Sorted, the values are 1, 2, 3, 4. The short overload returns the upper middle
            // value, 3, while the double overload averages the two middle values to 2.5. Both
            // leave the array in the order it was passed.
            Assert.Equal((short)3, Functions.Median(shorts));
            Assert.Equal(new short[] { 4, 1, 3, 2 }, shorts);
            double[] doubles = { 4, 1, 3, 2 };
            Assert.Equal(2.5d, Functions.Median(doubles), 9);
            Assert.Equal(new double[] { 4, 1, 3, 2 }, doubles);
        }

        [Fact]
        public void Functions_HistogramsCountEachValueInItsBin()
        {
            int count;
            // 0..23 in bins of 5: four bins, the leftover 20..23 is not counted.
            double[] hist = Functions.Histogram(new[] { 0, 4, 5, 12, 17, 18, 23 }, 0, 23, 5, false, out count);
            // 0 and 4 fall in the first bin, 5 in the second, 12 in the third, and 17 and 18 in
            // the fourth, giving 6 counted values.
            Assert.Equal(new double[] { 2, 1, 1, 2 }, hist);
            Assert.Equal(6, count);

            // The expected counts show three bins, 0..10, 10..20 and 20..30, each excluding its
            // upper bound. -1 and 30 fall outside, 0 and 9.9 go in the first bin, 10 in the
            // second, and 25 and 29.9 in the third.
            Interval[] bins = Functions.GenerateIntervals(0d, 30d, 10d, 5d);
            double[] sorted = { -1, 0, 9.9, 10, 25, 29.9, 30 };
            Assert.Equal(new double[] { 2, 1, 2 }, Functions.HistogramFast(sorted, bins, false, false, out count));
            Assert.Equal(5, count);
            // With the fourth flag set, each count is divided by the 5 counted values.
            Assert.Equal(new double[] { 0.4, 0.2, 0.4 }, Functions.HistogramFast(sorted, bins, false, true, out count));
        }

        [Fact]
        public void Functions_ArtifactRegionsComeFromThresholdCrossings()
        {
            // Samples more than 50 above the mean form runs of adjacent indices (End inclusive).
            short[] data = { 0, 60, 80, 70, 0, 0, 55, 0, 90, 100 };
            // Indices 1, 2, 3, 6, 8 and 9 hold values over 50. Adjacent indices join into one run,
            // and the lone index 6 becomes an interval whose Begin equals its End.
            int[] over = Functions.FindOverThreshold(data, 0, 50, true);
            TimeInterval[] runs = Functions.GenerateIntervalsBasedOnAdjacentElements(over, true);
            Assert.Equal(new[] { new TimeInterval(1, 3), new TimeInterval(6, 6), new TimeInterval(8, 9) }, runs);

            // Overlapping artifacts of all channels merge into one region; separate ones stay apart.
            var trains = new Dictionary<ChCoord, Artifact[]>
            {
                { new ChCoord(1, 1), new[] { new Artifact(12, 10, 15), new Artifact(45, 40, 50) } },
                { new ChCoord(1, 2), new[] { new Artifact(14, 12, 20) } },
            };
            // An artifact spanning 10..15 on one channel overlaps one spanning 12..20 on another,
            // and together they give 10..20. The artifact at 40..50 touches nothing and stays
            // alone.
            Assert.Equal(new[] { new TimeInterval(10, 20), new TimeInterval(40, 50) }, Functions.CalcArtifactRegions(trains));
        }

        [Fact]
        public void Functions_ChunksSplitARangeAndDropAShortRemainder()
        {
            // 25 in steps of 10 leaves a last interval of length 5, which is kept here. With 6 as
            // the fourth argument, that remainder of 5 is dropped and 2 intervals are left.
            TimeInterval[] chunks = Functions.GenerateIntervals(0L, 25L, 10L);
            Assert.Equal(new[] { new TimeInterval(0, 10), new TimeInterval(10, 20), new TimeInterval(20, 25) }, chunks);
            Assert.Equal(2, Functions.GenerateIntervals(0L, 25L, 10L, 6L).Length);
            // A range of whole lengths has no empty interval after them.
            Assert.Equal(new[] { new TimeInterval(0, 10), new TimeInterval(10, 20) }, Functions.GenerateIntervals(0L, 20L, 10L));
            Assert.Equal(2, Functions.GenerateIntervals(0d, 20d, 10d).Length);
        }

        [Fact]
        public void Functions_PolyfitRecoversThePolynomialCoefficients()
        {
            double[] x = { -2, -1, 0, 1, 2, 3 };
            double[] y = x.Select(v => 1 + 2 * v + 3 * v * v).ToArray();
            // Six points of y = 1 + 2x + 3x² fit exactly with degree 2, and the coefficients come
            // back lowest power first.
            double[] coefficients = Functions.Polyfit(x, y, 2);
            Assert.Equal(3, coefficients.Length);
            Assert.Equal(1d, coefficients[0], 6);
            Assert.Equal(2d, coefficients[1], 6);
            Assert.Equal(3d, coefficients[2], 6);
        }
    }
}
