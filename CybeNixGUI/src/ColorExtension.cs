/*
 * Converts a color to gray by a weighted average of its channels, keeping alpha.
 */
using System.Drawing;

namespace CybeNix.GUI
{
    public static class ColorExtension
    {
        public static Color ToGrayScale(this Color color)
        {
            int avg = (int)(color.R * 0.3 + color.G * 0.59 + color.B * 0.11);
            return Color.FromArgb(color.A, avg, avg, avg);
        }
    }
}
