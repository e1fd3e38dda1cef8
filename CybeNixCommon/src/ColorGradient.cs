/*
 * Describes a color scale by a start color, an end color and an ordered list of colors between
 * them, and maps it to and from the ColorScales enum. Each preset property builds a new instance
 * on every read, so a caller can change the returned list without changing what later reads
 * return. ToColorScale compares this gradient with every preset through the value-based ==
 * operator, which compares colors by their ARGB values. A gradient rebuilt from stored colors
 * therefore still maps back to its scale.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace CybeNix.Common
{
    /// <summary>
    /// A color scale: a start color, the intermediate colors in order, and an end color. Two
    /// gradients are equal when their colors are, so a loaded gradient matches its preset.
    /// </summary>
    [Serializable]
    public class ColorGradient
    {
        #region Fields

        private Color startColor;
        private Color endColor;
        private List<Color> intermediateColors;

        #endregion

        #region Constructors

        public ColorGradient(Color startColor, Color endColor, List<Color> intermediateColors)
        {
            this.startColor = startColor;
            this.endColor = endColor;
            // A null list becomes an empty one, so equality and hashing can read
            // intermediateColors without a null check. A given list is stored as the same
            // reference, so later changes the caller makes to it show through IntermediateColors.
            this.intermediateColors = intermediateColors ?? new List<Color>();
        }

        #endregion

        #region Properties

        public Color StartColor
        {
            get { return startColor; }
        }

        public Color EndColor
        {
            get { return endColor; }
        }

        /// <summary>
        /// Returns the stored list itself, so adding or removing colors through it changes this
        /// gradient's equality and hash.
        /// </summary>
        public List<Color> IntermediateColors
        {
            get { return intermediateColors; }
        }

        #endregion

        #region Presets

        public static ColorGradient DefaultGradient
        {
            // Each read builds a new BlueGreenYellowRed instance, so DefaultGradient and that
            // preset are equal by == but are never the same reference.
            get { return BlueGreenYellowRed; }
        }

        public static ColorGradient BlackGreenWhite
        {
            get { return new ColorGradient(Color.Black, Color.White, new List<Color> { Color.Green }); }
        }

        public static ColorGradient BlackRedYellowWhite
        {
            get { return new ColorGradient(Color.Black, Color.White, new List<Color> { Color.Red, Color.Yellow }); }
        }

        public static ColorGradient BlueGreenYellowRed
        {
            get { return new ColorGradient(Color.Blue, Color.Red, new List<Color> { Color.Lime, Color.Yellow }); }
        }

        public static ColorGradient BlueWhiteRed
        {
            get { return new ColorGradient(Color.Blue, Color.Red, new List<Color> { Color.White }); }
        }

        public static ColorGradient WhiteBlack
        {
            get { return new ColorGradient(Color.White, Color.Black, new List<Color>()); }
        }

        public static ColorGradient LightBlueViolet
        {
            get { return new ColorGradient(Color.LightBlue, Color.Violet, new List<Color>()); }
        }

        public static ColorGradient YellowRed
        {
            get { return new ColorGradient(Color.Yellow, Color.Red, new List<Color>()); }
        }

        public static ColorGradient GreenYellowRed
        {
            get { return new ColorGradient(Color.Lime, Color.Red, new List<Color> { Color.Yellow }); }
        }

        public static ColorGradient GrayYellowRed
        {
            get { return new ColorGradient(Color.Gray, Color.Red, new List<Color> { Color.Yellow }); }
        }

        #endregion

        #region Conversions

        /// <summary>
        /// The preset gradient of a scale; Custom has none and gives the default gradient.
        /// </summary>
        public static ColorGradient FromColorScale(ColorScales colorScale)
        {
            switch (colorScale)
            {
                case ColorScales.BlackGreenWhite: return BlackGreenWhite;
                case ColorScales.BlackRedYellowWhite: return BlackRedYellowWhite;
                case ColorScales.BlueGreenYellowRed: return BlueGreenYellowRed;
                case ColorScales.BlueWhiteRed: return BlueWhiteRed;
                case ColorScales.WhiteBlack: return WhiteBlack;
                case ColorScales.LightBlueViolet: return LightBlueViolet;
                case ColorScales.YellowRed: return YellowRed;
                case ColorScales.GreenYellowRed: return GreenYellowRed;
                case ColorScales.GrayYellowRed: return GrayYellowRed;
                // Custom and any value without a case end here; for example
                // FromColorScale(ColorScales.Custom) returns a gradient equal to
                // BlueGreenYellowRed.
                default: return DefaultGradient;
            }
        }

        /// <summary>
        /// The scale whose preset equals this gradient, or Custom.
        /// </summary>
        public ColorScales ToColorScale()
        {
            foreach (ColorScales colorScale in Enum.GetValues(typeof(ColorScales)))
            {
                // Custom is skipped because FromColorScale(Custom) gives the default gradient,
                // which would otherwise match BlueGreenYellowRed first or be returned for it. The
                // first matching value in Enum.GetValues order is returned, and no two presets
                // here share all three parts.
                if (colorScale != ColorScales.Custom && this == FromColorScale(colorScale))
                    return colorScale;
            }
            return ColorScales.Custom;
        }

        #endregion

        #region Equality

        public static bool operator ==(ColorGradient a, ColorGradient b)
        {
            // The same reference, including both being null, is equal before any field is read.
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            // Colors are compared by ToArgb, so a named color such as Color.Red equals a color
            // built from the same ARGB numbers, which Color's own equality does not treat as
            // equal. Intermediate colors must match in count and in order.
            return a.startColor.ToArgb() == b.startColor.ToArgb()
                && a.endColor.ToArgb() == b.endColor.ToArgb()
                && a.intermediateColors.Select(c => c.ToArgb()).SequenceEqual(b.intermediateColors.Select(c => c.ToArgb()));
        }

        public static bool operator !=(ColorGradient a, ColorGradient b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // An obj of another type becomes null through as, and a non-null this never equals
            // null, so the result is false.
            return this == obj as ColorGradient;
        }

        public override int GetHashCode()
        {
            // Uses only the ARGB values that == compares plus the intermediate count, so equal
            // gradients always get equal hashes; gradients that differ only in their middle colors
            // share a hash.
            return startColor.ToArgb() ^ (endColor.ToArgb() * 31) ^ intermediateColors.Count;
        }

        #endregion
    }
}
