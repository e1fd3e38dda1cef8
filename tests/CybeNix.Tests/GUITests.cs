using System.Drawing;
using CybeNix.Common;
using CybeNix.GUI;
using CybeNix.GUI.UserControls;
using Xunit;

namespace CybeNix.Tests
{
    public class GUITests
    {
        [Fact]
        public void GetScaleColor_MapsValuesAlongTheGradientSegments()
        {
            // Blue -> Lime -> Yellow -> Red: three segments of one third each.
            ColorGradient gradient = ColorGradient.DefaultGradient;
            Assert.Equal(Color.Blue.ToArgb(), ColorScaleImage.GetScaleColor(0, gradient, false, 25).ToArgb());
            Assert.Equal(Color.FromArgb(127, 255, 0).ToArgb(), ColorScaleImage.GetScaleColor(0.5, gradient, false, 25).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), ColorScaleImage.GetScaleColor(1, gradient, false, 25).ToArgb());
            // The exponential scale keeps a middle value at the start colour.
            Assert.Equal(Color.Blue.ToArgb(), ColorScaleImage.GetScaleColor(0.5, gradient, true, 25).ToArgb());
        }

        [Fact]
        public void OrderedSystemColors_FollowTheLimitOfEachCall()
        {
            Color[] dark = GuiUtilities.RetrieveOrderedSystemColors(200, true, true);
            Color[] light = GuiUtilities.RetrieveOrderedSystemColors(200, false, true);
            Assert.All(dark, c => Assert.True(c.R < 200 || c.G < 200 || c.B < 200));
            Assert.All(light, c => Assert.True(c.R >= 200 || c.G >= 200 || c.B >= 200));
            Assert.NotEmpty(light);
        }
    }
}
