using CybeNix.Common;
using Xunit;

namespace CybeNix.Tests
{
    public class CommonTests
    {
        [Fact]
        public void Converters_TimeUnitsGoThroughFramesAtTheSamplingRate()
        {
            Assert.Equal(20000d, Utilities.Converters.SecToFrames(2, 10000), 6);
            Assert.Equal(15d, Utilities.Converters.MsToFrames(1.5, 10000), 6);
            Assert.Equal(0.5d, Utilities.Converters.ConvertTimeValue(30, TimeUnitMeasures.Seconds, TimeUnitMeasures.Minutes, 7000), 9);
            Assert.Equal(250d, Utilities.Converters.ConvertTimeValue(5000, TimeUnitMeasures.Frames, TimeUnitMeasures.Milliseconds, 20000), 9);
        }
    }
}
