using System.Drawing;

namespace CybeNix.GUI
{
    /// <summary>
    /// Color value class that uses HSL.
    /// </summary>
    public class HSLColor 
    {
        /// <summary>
        /// Components are stored as fractions from 0 to 1, and the public properties scale them to
        /// 0–240.
        /// </summary>
        private double _hue = 1.0;
        private double _saturation = 1.0;
        private double _luminosity = 1.0;

        private const double HSLMAX = 240.0;

        /// <summary>
        /// Value of this instance as an HSL triplet.
        /// </summary>
        public double Hue
        {
            // Input is on a 0–240 scale and clamped, so 300 is stored as 1.0 and read back as 240.
            set { _hue = ValidateSubComponentValue(value / HSLMAX); }
            get { return _hue * HSLMAX; }
        }

        /// <summary>
        /// Value of this instance as an HSL triplet.
        /// </summary>
        public double Saturation
        {
            set { _saturation = ValidateSubComponentValue(value / HSLMAX); }
            get { return _saturation * HSLMAX; }
        }

        /// <summary>
        /// Value of this instance as an HSL triplet.
        /// </summary>
        public double Luminosity
        {
            set { _luminosity = ValidateSubComponentValue(value / HSLMAX); }
            get { return _luminosity * HSLMAX; }
        }

        /// <summary>
        /// Allows the component values to range only from 0-1 
        /// </summary>
        private double ValidateSubComponentValue(double component)
        {
            if (component < 0.0)
            {
                component = 0.0;
            }

            if (component > 1.0)
            {
                component = 1.0;
            }

            return component;
        }

        /// <summary>
        /// Initializes a new instance of the HSLColor class.
        /// </summary>
        public HSLColor() { }

        /// <summary>
        /// Initializes a new instance of the HSLColor class.
        /// </summary>
        /// <param name="color">A Color to set the initial state of this instance to.</param>
        public HSLColor(Color color)
        {
            this.SetRGB(color.R, color.G, color.B);
        }

        /// <summary>
        /// Initializes a new instance of the HSLColor class.
        /// </summary>
        /// <param name="red">An integer value to initialize the red component to.</param>
        /// <param name="green">An integer value to initialize the green component to.</param>
        /// <param name="blue">An integer value to initialize the blue component to.</param>
        public HSLColor(int red, int green, int blue)
        {
            this.SetRGB(red, green, blue);
        }

        /// <summary>
        /// Initializes a new instance of the HSLColor class.
        /// </summary>
        /// <param name="hue">A double value to initialize the hue component to.</param>
        /// <param name="saturation">A double value to initialize the saturation component to.</param>
        /// <param name="luminosity">A double value to initialize the luminosity component to.</param>
        public HSLColor(double hue, double saturation, double luminosity)
        {
            this.Hue = hue;
            this.Saturation = saturation;
            this.Luminosity = luminosity;
        }

        /// <summary>
        /// Returns a string representation of this HSLColor instance.
        /// </summary>
        /// <returns>A string representation of this HSLColor instance.</returns>
        public override string ToString()
        {
            return string.Format("H: {0:#0.##} S: {1:#0.##} L: {2:#0.##}", this.Hue, this.Saturation, this.Luminosity);
        }

        /// <summary>
        /// Returns a string representation of the .Net Color representation of the current HSLColor instance.
        /// </summary>
        public string ToRGBString()
        {
            Color color = (Color)this;
            return string.Format("R: {0:#0.##} G: {1:#0.##} B: {2:#0.##}", color.R, color.G, color.B);
        }

        /// <summary>
        /// Standard HSL-to-RGB conversion. Zero luminosity gives black, and zero saturation gives
        /// gray equal to luminosity. Alpha is always 255, so the source alpha is lost.
        /// </summary>
        public static implicit operator Color(HSLColor hslColor)
        {
            double r = 0, g = 0, b = 0;
            if (hslColor._luminosity != 0)
            {
                if (hslColor._saturation == 0)
                    r = g = b = hslColor._luminosity;
                else
                {
                    double   temp2 = GetTemp2(hslColor);
                    double temp1 = 2.0 * hslColor._luminosity - temp2;

                    // Red and blue use hue shifted by a third of a turn in each direction.
                    // MoveIntoRange wraps the result back into 0–1.
                    r = GetColorComponent(temp1, temp2, hslColor._hue + 1.0 / 3.0);
                    g = GetColorComponent(temp1, temp2, hslColor._hue);
                    b = GetColorComponent(temp1, temp2, hslColor._hue - 1.0 / 3.0);
                }
            }
            // Truncates and does not round, so luminosity 0.5 at zero saturation gives 127.
            return Color.FromArgb((int)(255 * r),
                          (int)(255 * g),
                          (int)(255 * b));
        }

        private static double GetColorComponent(double temp1, double temp2, double temp3)
        {
            temp3 = MoveIntoRange(temp3);
            if (temp3 < 1.0 / 6.0)
                return temp1 + (temp2 - temp1) * 6.0 * temp3;
            else if (temp3 < 0.5)
                return temp2;
            else if (temp3 < 2.0 / 3.0)
                return temp1 + ((temp2 - temp1) * ((2.0 / 3.0) - temp3) * 6.0);
            else
                return temp1;
        }

        /// <summary>
        /// A single wrap is enough, because hue stays in 0–1 and shifts by at most one third.
        /// </summary>
        private static double MoveIntoRange(double temp3)
        {
            if (temp3 < 0.0)
                temp3 += 1.0;
            else if (temp3 > 1.0)
                temp3 -= 1.0;
            return temp3;
        }

        /// <summary>
        /// Upper bound of the channel range. Example: L 0.25, S 1 gives 0.5, and L 0.75, S 1 gives
        /// 1.0.
        /// </summary>
        private static double GetTemp2(HSLColor hslColor)
        {
            double temp2;
            if (hslColor._luminosity < 0.5)
                temp2 = hslColor._luminosity * (1.0 + hslColor._saturation);
            else
                temp2 = hslColor._luminosity + hslColor._saturation - (hslColor._luminosity * hslColor._saturation);
            return temp2;
        }

        public static implicit operator HSLColor(Color color)
        {
            HSLColor hslColor = new HSLColor();
            // These Color getters work in HSB terms. Their brightness and saturation are used here
            // as HSL luminosity and saturation, and hue 0–360 is mapped to 0–1.
            hslColor._hue = color.GetHue() / 360.0; /* we store hue as 0-1 as opposed to 0-360 */
            hslColor._luminosity = color.GetBrightness();
            hslColor._saturation = color.GetSaturation();
            return hslColor;
        }

        public void SetRGB(int red, int green, int blue)
        {
            // Goes through Color, so out-of-range channels throw ArgumentException from FromArgb.
            HSLColor hslColor = (HSLColor)Color.FromArgb(red, green, blue);
            this._hue = hslColor._hue;
            this._saturation = hslColor._saturation;
            this._luminosity = hslColor._luminosity;
        }

        #region Public static members

        #region Generation and creation.

        /// <summary>
        /// Create a more saturated color with HSL. Elegant compared to RGB.
        /// </summary>
        /// <param name="color">A .Net color structure.</param>
        public static Color Saturate(Color color)
        {
            HSLColor c = new HSLColor(color);
            // Results above 240 are clamped, so a saturation of 200 becomes 240, not 300.
            c.Saturation *= 1.5;

            return c;
        }

        /// <summary>
        /// Create a much more saturated color with HSL. Elegant compared to RGB.
        /// </summary>
        /// <param name="color">A .Net color structure.</param>
        public static Color SaturateMore(Color color)
        {
            HSLColor c = new HSLColor(color);
            c.Saturation *= 2.0;

            return c;
        }

        /// <summary>
        /// Almost fully saturate the color
        /// </summary>
        public static Color SaturateAll(Color color)
        {
            HSLColor c = new HSLColor(color);
            c.Saturation = HSLMAX;

            return c;
        }

        /// <summary>
        /// Create a less saturated color with HSL. Elegant compared to RGB.
        /// </summary>
        /// <param name="color">A .Net color structure.</param>
        public static Color Desaturate(Color color)
        {
            HSLColor c = new HSLColor(color);
            c.Saturation *= .5;

            return c;
        }

        /// <summary>
        /// Create a much less saturated color with HSL. Elegant compared to RGB.
        /// </summary>
        /// <param name="color">A .Net color structure.</param>
        public static Color DesaturateMore(Color color)
        {
            HSLColor c = new HSLColor(color);
            c.Saturation *= .2;

            return c;
        }

        /// <summary>
        /// Desaturate the color all the way.
        /// Same as converting to HSL, setting S to 0 and converting back to RGB.
        /// </summary>
        /// <param name="color">A .Net color structure.</param>
        public static Color DesaturateAll(Color color)
        {
            HSLColor c = new HSLColor(color);
            c.Saturation = 0;

            return c;
        }

        /// <summary>
        /// Create a lighter color with HSL. Elegant compared to RGB.
        /// </summary>
        /// <param name="color">A .Net color structure.</param>
        public static Color Light(Color color)
        {
            HSLColor c = new HSLColor(color);
            c.Luminosity *= 1.5;

            return c;
        }

        /// <summary>
        /// Create a much lighter color with HSL. Elegant compared to RGB.
        /// </summary>
        /// <param name="color">A .Net color structure.</param>
        public static Color LightMore(Color color)
        {
            HSLColor c = new HSLColor(color);
            c.Luminosity *= 2.0;

            return c;
        }

        /// <summary>
        /// Create a darker color with HSL. Elegant compared to RGB.
        /// </summary>
        /// <param name="color">A .Net color structure.</param>
        public static Color Dark(Color color)
        {
            HSLColor c = new HSLColor(color);
            c.Luminosity *= .5;

            return c;
        }

        /// <summary>
        /// Create a much darker color with HSL. Elegant compared to RGB.
        /// </summary>
        /// <param name="color">A .Net color structure.</param>
        public static Color DarkMore(Color color)
        {
            HSLColor c = new HSLColor(color);
            c.Luminosity *= .2;

            return c;
        }

        /// <summary>
        /// Creates a highly contrasting color based on the input color's saturation.
        /// </summary>
        /// <param name="color">The value of the input color will be used to create the output color.</param>
        public static Color ChangeSaturation(Color color)
        {
            HSLColor c = new HSLColor(color);

            // Values at or above the midpoint of 120 are reduced and those below are raised,
            // pushing away from the input. Example: 100 becomes 150, and 160 becomes 80.
            c.Saturation = c.Saturation >= HSLMAX / 2 ? c.Saturation * 0.5 : c.Saturation * 1.5;

            return c;
        }

        /// <summary>
        /// Creates a highly contrasting color based on the input color's saturation.
        /// </summary>
        /// <param name="color">The value of the input color will be used to create the output color.</param>
        public static Color ChangeSaturationMore(Color color)
        {
            HSLColor c = new HSLColor(color);

            c.Saturation = c.Saturation >= HSLMAX / 2 ? c.Saturation * 0.2 : c.Saturation * 2.0;

            return c;
        }

        /// <summary>
        /// Creates a highly contrasting color based on the input color's saturation.
        /// </summary>
        /// <param name="color">The value of the input color will be used to create the output color.</param>
        public static Color ChangeSaturationMoreMore(Color color)
        {
            HSLColor c = new HSLColor(color);

            // Low values are multiplied by 5 and clamped, so anything at or above 48 (up to 120)
            // becomes 240.
            c.Saturation = c.Saturation >= HSLMAX / 2 ? c.Saturation * 0.05 : c.Saturation * 5.0;

            return c;
        }

        /// <summary>
        /// Creates a highly contrasting color based on the input color's luminosity.
        /// </summary>
        /// <param name="color">The value of the input color will be used to create the output color.</param>
        public static Color ChangeLuminosity(Color color)
        {
            HSLColor c = new HSLColor(color);

            // The same contrast rule applied to luminosity. Example: 200 becomes 100, and 60
            // becomes 90.
            c.Luminosity = c.Luminosity >= HSLMAX / 2 ? c.Luminosity * 0.5 : c.Luminosity * 1.5;

            return c;
        }

        /// <summary>
        /// Creates a highly contrasting color based on the input color's luminosity.
        /// </summary>
        /// <param name="color">The value of the input color will be used to create the output color.</param>
        public static Color ChangeLuminosityMore(Color color)
        {
            HSLColor c = new HSLColor(color);

            c.Luminosity = c.Luminosity >= HSLMAX / 2 ? c.Luminosity * 0.2 : c.Luminosity * 2.0;

            return c;
        }

        /// <summary>
        /// Creates a highly contrasting color based on the input color's luminosity.
        /// </summary>
        /// <param name="color">The value of the input color will be used to create the output color.</param>
        public static Color ChangeLuminosityMoreMore(Color color)
        {
            HSLColor c = new HSLColor(color);

            c.Luminosity = c.Luminosity >= HSLMAX / 2 ? c.Luminosity * 0.05 : c.Luminosity * 5.0;

            return c;
        }
        #endregion

        #endregion


    }
}
