using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CybeNix.Common;


namespace CybeNix.GUI
{
    /// <summary>
    /// This class contains all utility for graphics stuff
    /// </summary>
    public static class GuiUtilities
    {
        #region Variables

        private static ImageAttributes m_ToBWAttributes;
        private static ImageAttributes m_ToLighterImageAttributes;
        private static ImageAttributes m_ToDarkerImageAttributes;

        private static Color[] m_OrderedSystemColors;
        private static Tuple<int, bool, bool> m_OrderedSystemColorsArgs;

        #endregion


        #region Properties

        /// <summary>
        /// Gets an image attributes to converts from colors to BW
        /// </summary>
        public static ImageAttributes ToBWAttributes
        {
            get
            {
                if (m_ToBWAttributes == null)
                {
                    // GDI+ multiplies the pixel vector [R G B A 1] by this matrix, so each row
                    // holds the weight of one input channel on all outputs. The weights 0.3 + 0.59
                    // + 0.11 add up to 1, so white stays white and every output channel gets the
                    // same luminance.
                    float[][] colorMatrixElements =
                    {
                        new float[] {0.3f, 0.3f, 0.3f, 0, 0},
                        new float[] {0.59f, 0.59f, 0.59f, 0, 0},
                        new float[] {0.11f, 0.11f, 0.11f, 0, 0},
                        new float[] {0, 0, 0, 1, 0},
                        new float[] {0, 0, 0, 0, 1}
                    };

                    // The attributes are built once and then reused by every caller, so callers
                    // must not change the returned object.
                    ColorMatrix colorMatrix = new ColorMatrix(colorMatrixElements);

                    m_ToBWAttributes = new ImageAttributes();
                    m_ToBWAttributes.SetColorMatrix(colorMatrix);
                }

                return m_ToBWAttributes;
            }
        }


        /// <summary>
        /// Gets an image attributes to converts from colors to their most clear shades
        /// </summary>
        public static ImageAttributes ToLighterImageAttributes
        {
            get
            {
                if (m_ToLighterImageAttributes == null)
                {
                    float[][] colorMatrixElements =
                    {
                        new float[] {1, 0, 0, 0, 0},
                        new float[] {0, 1, 0, 0, 0},
                        new float[] {0, 0, 1, 0, 0},
                        new float[] {0, 0, 0, 1, 0},
                        new float[] {0.15f, 0.15f, 0.15f, 0, 1}
                    };

                    ColorMatrix colorMatrix = new ColorMatrix(colorMatrixElements);

                    m_ToLighterImageAttributes = new ImageAttributes();
                    m_ToLighterImageAttributes.SetColorMatrix(colorMatrix);
                }

                return m_ToLighterImageAttributes;
            }
        }


        /// <summary>
        /// Gets an image attributes to converts from colors to their most dark shades
        /// </summary>
        public static ImageAttributes ToDarkerImageAttributes
        {
            get
            {
                if (m_ToDarkerImageAttributes == null)
                {
                    float[][] colorMatrixElements =
                    {
                        new float[] {1, 0, 0, 0, 0},
                        new float[] {0, 1, 0, 0, 0},
                        new float[] {0, 0, 1, 0, 0},
                        new float[] {0, 0, 0, 1, 0},
                        new float[] {-0.15f, -0.15f, -0.15f, 0, 1}
                    };

                    ColorMatrix colorMatrix = new ColorMatrix(colorMatrixElements);

                    m_ToDarkerImageAttributes = new ImageAttributes();
                    m_ToDarkerImageAttributes.SetColorMatrix(colorMatrix);
                }

                return m_ToDarkerImageAttributes;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Converts from the specified time to the provided locked time unit.
        /// </summary>
        /// <param name="value">The value to be converted, in the specified time unit</param>
        /// <param name="targetTimeUnitMeasure">The time unit to convert the value to</param>
        /// <param name="samplingRate">Sampling rate</param>
        /// <returns>The value in the desired time unit</returns>
        public static string CreateTimeValueString(double value, TimeUnitMeasures targetTimeUnitMeasure, double samplingRate)
        {
            // value is always read as seconds. It is converted to the target unit before
            // formatting.
            double ts = Utilities.Converters.ConvertTimeValue(value, TimeUnitMeasures.Seconds, targetTimeUnitMeasure, samplingRate);

            // The number of decimals comes from the info attached to the target unit, and the unit
            // text is appended after a space.
            string numberFormatString = Utilities.GetFormatString((int)InfoAttribute.GetInfo(targetTimeUnitMeasure));
            return ts.ToString(numberFormatString) + " " + InfoAttribute.GetText(targetTimeUnitMeasure);
        }


        /// <summary>
        /// Gets the TimeSpane in a string format, which contains the days, hours and minutes
        /// </summary>
        /// <param name="ts"></param>
        /// <returns></returns>
        public static string GetDurationString(TimeSpan ts)
        {
            // Only non-zero components are written, and they are joined with ", ". A zero TimeSpan
            // gives an empty string. The unit words never change to singular, so 3723500 ms gives
            // "1 hours, 2 min, 3 sec, 500 ms".
            string durationString = "";

            if (ts.Days != 0)
                durationString += ts.Days + " days";

            if (ts.Hours != 0)
            {
                if (durationString != "") durationString += ", ";

                durationString += ts.Hours + " hours";
            }

            if (ts.Minutes != 0)
            {
                if (durationString != "") durationString += ", ";

                durationString += ts.Minutes + " min";
            }

            if (ts.Seconds != 0)
            {
                if (durationString != "") durationString += ", ";

                durationString += ts.Seconds + " sec";
            }

            if (ts.Milliseconds != 0)
            {
                if (durationString != "") durationString += ", ";

                durationString += ts.Milliseconds + " ms";
            }

            return durationString;
        }


        /// <summary>
        /// Gets the TimeSpane in a string format, which contains the days, hours and minutes
        /// </summary>
        /// <param name="duration">The duration in milliseconds</param>
        public static string GetDurationString(double duration)
        {
            // The fractional part of a millisecond is cut off by the int cast, so 1500.9 becomes 1
            // sec, 500 ms.
            var ts = new TimeSpan(0, 0, 0, 0, (int)duration);
            return GetDurationString(ts);
        }


        /// <summary>
        /// Gets the best contrasting colors, colors that fit well with each other
        /// </summary>
        /// <param name="color">The color to get a contrasting color to</param>
        /// <returns>The best contrasting color, black or white</returns>
        public static Color GetBestContrastingColor(Color color)
        {
            //threshold chosen by experimenting until a value is found, for hard to see colors, which gives nice results
            int colorContrast = (int)(color.R * 0.300 + color.G * 0.59 + color.B * 0.110);
            // This is the same luminance weighting as the grayscale matrix. Pure red gives 76, so
            // the result is white. Yellow gives 226, so the result is black.
            return colorContrast >= 128 ? Color.Black : Color.White;
        }

        /// <summary>
        /// Gets the location and graph size for each graph (position) based on the provided arrangement
        /// </summary>
        /// <param name="graphsArrangement">The graph arrangement</param>
        /// <param name="containerSize">The size of the container in which the graphs are going to be placed</param>
        /// <param name="numberOfGraphs">The total number of graphs</param>
        /// <param name="chCoords">In case of DeviceLayout, the coordinates of the graphs</param>
        /// <param name="graphSize">The single graph size</param>
        public static Point[] GetGraphLocationsAndSize(GraphsArrangements graphsArrangement, Size containerSize, int numberOfGraphs, ChCoord[] chCoords, out Size graphSize)
        {
            var locations = new Point[numberOfGraphs];

            graphSize = new Size(0, 0);

            int rows = 0, cols = 0;
            int minRow = int.MaxValue, minCol = int.MaxValue;

            // With no graphs, rows and cols stay 0. graphSize then stays 0x0 and the returned
            // array is empty.
            if (numberOfGraphs > 0)
            {
                //Different case depending on the provided graphs arrangement
                switch (graphsArrangement)
                {
                    // This finds the smallest square-ish grid, with rows never fewer than columns,
                    // whose cell count is at least numberOfGraphs. For 5 graphs it tries 1x1, 2x1,
                    // 2x2, 3x1 and stops at 3 rows by 2 columns. For 4 graphs it stops at 2x2.
                    case GraphsArrangements.MaxGraphSize: //Euristic at maximizing the size of the graphs
                        bool skip = false;
                        // The loop counters are also the result: the break keeps rows and cols at
                        // the first values that fit.
                        for (rows = 1; rows <= numberOfGraphs; rows++) //Rows
                        {
                            for (cols = 1; cols <= rows; cols++) //Cols
                            {
                                if (rows * cols >= numberOfGraphs) //if set, return with the last values
                                {
                                    skip = true;
                                    break;
                                }
                            }
                            if (skip)
                                break;
                        }
                        break;
                    case GraphsArrangements.DeviceLayout:
                        int maxRow = int.MinValue, maxCol = int.MinValue;

                        //Finding the bounds of the coordinates
                        for (int i = 0; i < chCoords.Length; i++) //Num of graphs
                        {
                            if (chCoords[i].Row < minRow) minRow = chCoords[i].Row;
                            if (chCoords[i].Row > maxRow) maxRow = chCoords[i].Row;
                            if (chCoords[i].Col < minCol) minCol = chCoords[i].Col;
                            if (chCoords[i].Col > maxCol) maxCol = chCoords[i].Col;
                        }

                        // The grid spans from the smallest to the largest coordinate, so gaps in
                        // the device layout stay as empty cells. Rows 2..4 give 3 rows.
                        rows = maxRow - minRow + 1;
                        cols = maxCol - minCol + 1;
                        break;
                    case GraphsArrangements.VerticalAlignment:
                        cols = 1;
                        rows = (short)numberOfGraphs;
                        break;
                }
            }

            //Set in any case number of columns and rows
            var tl = new TableLayout(rows, cols);

            //set graph size
            if (tl.NumberOfRows > 0 && tl.NumberOfColumns > 0)
            {
                graphSize.Width = containerSize.Width / tl.NumberOfColumns;
                graphSize.Height = containerSize.Height / tl.NumberOfRows;
            }

            for (int i = 0; i < numberOfGraphs; i++)
            {
                //for each graphs and for each graph type
                switch (graphsArrangement)
                {
                    case GraphsArrangements.MaxGraphSize:
                        // Graphs fill the grid row by row. With 2 columns and a 600x300 container
                        // (cells 300x100), graph 3 is placed at (300, 100).
                        locations[i] = new Point(i % tl.NumberOfColumns * graphSize.Width,
                            i / tl.NumberOfColumns * graphSize.Height);
                        break;
                    case GraphsArrangements.DeviceLayout:
                        // Coordinates are shifted by the minimum row and column so the top-left
                        // used cell starts at (0, 0).
                        locations[i] = new Point(
                            (chCoords[i].Col - minCol) * graphSize.Width,
                            (chCoords[i].Row - minRow) * graphSize.Height);
                        break;
                    case GraphsArrangements.VerticalAlignment:
                        locations[i] = new Point(0, i * graphSize.Height);
                        break;
                }
            }

            return locations;
        }

        /// <summary>
        /// Returns an array with all the colors currently implemented by Color.
        /// </summary>
        public static Color[] RetrieveAllSystemColors()
        {
            List<Color> colorList = new List<Color>();

            //Retrieve an array of all the predefined colors in the Color class
            var colorsArray = typeof(Color).GetProperties();
            for (int i = 0; i < colorsArray.Length; i++)
            {
                // Only properties of type Color are kept. Instance members such as R or IsEmpty
                // are also returned by GetProperties and are skipped here.
                var colorFlag = colorsArray[i].PropertyType.FullName == "System.Drawing.Color";

                if (!colorFlag)
                    continue;

                //Convert from name string to Color object
                Color color = (Color)colorsArray[i].GetValue(typeof(Color),
                    BindingFlags.Static | BindingFlags.Public, null, null, null);

                //Filter out the default Color that is Transparent
                if (color != Color.Transparent)
                {
                    colorList.Add(color);
                }
            }

            return colorList.ToArray();
        }

        /// <summary>
        /// Returns a color array with To and From colors (Linear interpolation colors) ordered by HSB (Hue, Saturation, Brightness).
        /// </summary>
        /// <param name="limit">In the range [0;255], to filter all colors with a lighter or darker shade</param>
        /// <param name="darker">If true it will filter all the colors that have a shade lighter than the limit, else
        /// all the ones that are darker</param>
        /// <param name="excludeGrays">If true it will filter all grayscale values</param>
        public static Color[] RetrieveOrderedSystemColors(int limit, bool darker, bool excludeGrays)
        {
            // The filtered and sorted list is built on the first call and stored in
            // m_OrderedSystemColors. Later calls with the same arguments return that stored array.
            var args = Tuple.Create(limit, darker, excludeGrays);
            if (m_OrderedSystemColors == null || !args.Equals(m_OrderedSystemColorsArgs))
            {
                m_OrderedSystemColorsArgs = args;
                List<Color> colorList = new List<Color>();

                //Retrieve an array of all the predefined colors in the Color class
                var colorsArray = typeof(Color).GetProperties();
                for (int i = 0; i < colorsArray.Length; i++)
                {
                    var colorFlag = colorsArray[i].PropertyType.FullName == "System.Drawing.Color";

                    if (!colorFlag)
                        continue;

                    //Convert from name string to Color object
                    Color color = (Color)colorsArray[i].GetValue(typeof(Color),
                        BindingFlags.Static | BindingFlags.Public, null, null, null);

                    //Filter out the default Color that is Transparent
                    if (color == Color.Transparent) continue;

                    //Filter the colors to exclude the grays
                    if (excludeGrays && color.R == color.G && color.G == color.B)
                        continue;

                    //Filter the colors against the limit
                    if ((darker && (color.R < limit || color.G < limit || color.B < limit)) ||
                        (!darker && (color.R >= limit || color.G >= limit || color.B >= limit)))
                        colorList.Add(color);
                }

                //Order the colors array by HSB (Hue, Saturation, Brightness)
                m_OrderedSystemColors =
                    colorList.OrderBy(e => e.GetHue())
                        .ThenBy(e => e.GetSaturation())
                        .ThenBy(e => e.GetBrightness())
                        .ToArray();
            }

            return m_OrderedSystemColors;
        }

        /// <summary>
        /// Returns the default colors for BW.
        /// </summary>
        public static Color[] RetrieveBWDefaultSystemColors()
        {
            // These are fixed, in a fixed order, so index n always gets the same colour.
            Color[] col = new Color[16];

            col[0] = Color.Aqua;
            col[1] = Color.DeepSkyBlue;
            col[2] = Color.RoyalBlue;
            col[3] = Color.Navy;
            col[4] = Color.Purple;
            col[5] = Color.Maroon;
            col[6] = Color.Firebrick;
            col[7] = Color.Red;
            col[8] = Color.HotPink;
            col[9] = Color.Salmon;
            col[10] = Color.Orange;
            col[11] = Color.Gold;
            col[12] = Color.Yellow;
            col[13] = Color.Aquamarine;
            col[14] = Color.SpringGreen;
            col[15] = Color.ForestGreen;

            return col;
        }

        /// <summary>
        /// Converts a given image to a bitmap, in order to extract pixel data and to be able to find the average color
        /// </summary>
        /// <param name="image">Image to calculate the average color of</param>
        /// <returns>A Color structure containing the color that is average of the non transparent pixel colors</returns>
        public static Color AverageColor(Image image)
        {
            // The cast throws unless the image is really a Bitmap.
            Bitmap original = (Bitmap)image;
            //Extract image size
            int imageWidth = original.Width;
            int imageHeight = original.Height;

            //Initialize variables to find average
            double averageR = 0;
            double averageG = 0;
            double averageB = 0;
            double total = 0;

            //Iterate through the pixels to sum the colors
            for (int i = 0; i < imageWidth; i++)
            {
                for (int j = 0; j < imageHeight; j++)
                {
                    Color pixel = original.GetPixel(i, j);

                    // Avoid transparent pixels in the calcolation
                    if (pixel.A == 0) continue;

                    //Sum the colors of the selected pixel
                    averageR += pixel.R;
                    averageG += pixel.G;
                    averageB += pixel.B;

                    //Increment number of pixel counter
                    total += 1;
                }
            }

            //Calculate the final average color
            averageR = averageR / total;
            averageG = averageG / total;
            averageB = averageB / total;

            // The average of byte values cannot go above 255. The result is always opaque, because
            // FromArgb with three arguments sets alpha to 255.
            if (averageR > 255) averageR = 255;
            if (averageG > 255) averageG = 255;
            if (averageB > 255) averageB = 255;

            //Return the final Color
            return Color.FromArgb((int)averageR, (int)averageG, (int)averageB);
        }

        /// <summary>
        /// Returns the bitmap with the original colors changed to the new one
        /// </summary>
        /// <param name="original">The original bitmap</param>
        /// <param name="oldColor">The old color to be changed. This can be Color.Transparent</param>
        /// <param name="newColor">The new color to be assigned. This can be Color.Transparent</param>
        /// <param name="tollerance">The tollerance of the match, between 0 and 255; without it only the exact color matches</param>
        public static Bitmap ChangeColor(Bitmap original, Color oldColor, Color newColor, int tollerance = 0)
        {
            // The work is done on a clone, so the caller's bitmap is never modified.
            var bitmap = (Bitmap)original.Clone();

            //Make the old color transparent when the new color is transparent
            if (newColor == Color.Transparent)
            {
                // In this branch only exact matches of oldColor become transparent, and tollerance
                // is not used.
                bitmap.MakeTransparent(oldColor);
                return bitmap;
            }

            //Loop through the images pixels to reset color.
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Color pixel = bitmap.GetPixel(x, y);
                    // Each channel must lie within plus or minus tollerance of oldColor. For R =
                    // 200 and tollerance 10, that means 190..210. Fully transparent pixels are
                    // never recoloured.
                    if (pixel.A != 0 && pixel.R >= oldColor.R - tollerance && pixel.R <= oldColor.R + tollerance &&
                        pixel.G >= oldColor.G - tollerance && pixel.G <= oldColor.G + tollerance &&
                        pixel.B >= oldColor.B - tollerance && pixel.B <= oldColor.B + tollerance)
                        bitmap.SetPixel(x, y, Color.FromArgb(pixel.A, newColor.R, newColor.G, newColor.B));
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Converts an image from colors to grayscale
        /// </summary>
        /// <param name="original">Image to convert to grayscale</param>
        /// <returns>The converted bitmap</returns>
        public static Bitmap ToGrayScale(Image original, bool light = false)
        {
            return ToGrayScale(original, new Rectangle(0, 0, original.Width, original.Height), light);
        }

        /// <summary>
        /// Converts the provided pixels of an image from colors to grayscale
        /// </summary>
        /// <param name="original">Image to convert to grayscale</param>
        /// <param name="rectangle">Portion of the original image to convert to grayscale, the rest will be left unchanged</param>
        /// <returns>The converted bitmap</returns>
        public static Bitmap ToGrayScale(Image original, Rectangle rectangle, bool light = false)
        {
            //Range check
            if (rectangle.X < 0)
            {
                throw new ArgumentException();
            }

            if (rectangle.Y < 0)
            {
                throw new ArgumentException();
            }

            if (rectangle.Right > original.Width)
            {
                rectangle.Width = original.Width - rectangle.X;
            }

            if (rectangle.Bottom > original.Height)
            {
                //If the height overflows...
                rectangle.Height = original.Height - rectangle.Y;
            }

            //Create a new bitmap
            Bitmap bitmap = new Bitmap(original.Width, original.Height);

            //Create graphics from image
            Graphics g = Graphics.FromImage(bitmap);

            //Create the ColorMatrix and define its alpha and gray scale constants
            ColorMatrix cm = new ColorMatrix(new [] {
                new float[] {0.3f, 0.3f, 0.3f, 0, 0},
                new float[] {0.59f, 0.59f, 0.59f, 0, 0},
                new float[] {0.11f, 0.11f, 0.11f, 0, 0},
                new float[] {0, 0, 0, 1, 0},
                new float[] {0, 0, 0, 0, 1}
            });

            //Create an Image Attribute object and set the ColorMatrix as an attribute
            ImageAttributes attributes = new ImageAttributes();
            attributes.SetColorMatrix(cm);

            // For a partial region, the whole image is first copied in colour. The gray portion is
            // then drawn over it, so pixels outside the rectangle keep their colour.
            if (rectangle.X != 0 || rectangle.Y != 0 ||
                rectangle.Width != original.Width || rectangle.Height != original.Height)
            {
                g.DrawImage(original,
                    new Rectangle(0, 0, original.Width, original.Height), //destination
                    0, //srcX,
                    0, //srcY,
                    original.Width, //srcWidth,
                    original.Height, //srcHeight,
                    GraphicsUnit.Pixel);
            }

            //Draw the original image portion using the ImageAttributes
            g.DrawImage(original, //image
                new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height), //destination
                rectangle.X, //srcX,
                rectangle.Y, //srcY,
                rectangle.Width, //srcWidth,
                rectangle.Height, //srcHeight,
                GraphicsUnit.Pixel, //srcUnit,
                attributes); //imageAttr

            g.Dispose();

            return bitmap;
        }

        /// <summary>
        /// Converts a bitmap to icon
        /// </summary>
        public static Icon BitmapToIcon(Bitmap image)
        {
            // The returned Icon wraps the handle made by GetHicon.
            IntPtr Hicon = image.GetHicon();
            Icon ResultIcon = Icon.FromHandle(Hicon);
            return ResultIcon;
        }

        /// <summary>
        /// Creates a bitmap icon of the specified size with an empty content and color
        /// </summary>
        public static Icon CreateColorIcon(int width, int height, Color color, Color borderColor)
        {
            Bitmap bitmap = CreateColorBitmap(width, height, color, borderColor);
            IntPtr Hicon = bitmap.GetHicon();
            Icon ResultIcon = Icon.FromHandle(Hicon);
            return ResultIcon;
        }

        /// <summary>
        /// Creates a transparent bitmap with an empty color fill and border
        /// </summary>
        public static Bitmap CreateColorBitmap(int width, int height, Color color, Color borderColor)
        {
            // The fill is done first and the border is drawn over its edge pixels. With width or
            // height 1, the whole bitmap ends up in the border colour.
            Bitmap bitmap = new Bitmap(width, height);

            //Set the color
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    bitmap.SetPixel(x, y, color);
                }
            }

            //Set the border color
            for (int x = 0; x < width; x++)
            {
                bitmap.SetPixel(x, 0, borderColor);
                bitmap.SetPixel(x, height - 1, borderColor);
            }

            for (int y = 0; y < height; y++)
            {
                bitmap.SetPixel(0, y, borderColor);
                bitmap.SetPixel(width - 1, y, borderColor);
            }


            return bitmap;
        }

        /// <summary>
        /// Takes a screenshot of the desktop of the provided control. If the control is null,
        /// the entire desktop is returned instead
        /// </summary>
        public static Bitmap TakeScreenshot(Control control = null)
        {
            Rectangle bounds = Rectangle.Empty;

            //If there's a control, take its bounds, else the size of all the screens
            if (control != null)
                bounds = control.Parent != null ? control.Parent.RectangleToScreen(control.Bounds) : control.Bounds;
            else
            {
                // Starting from the primary screen, the size is extended to the right and bottom
                // edges of the farthest other screen, measured from the origin.
                bounds = Screen.PrimaryScreen.Bounds;

                //Get the size of all the screens
                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.Primary) continue; //Skip the primary, already calculated

                    if (screen.Bounds.X + screen.Bounds.Width > bounds.Width) bounds.Width = screen.Bounds.X + screen.Bounds.Width;
                    if (screen.Bounds.Y + screen.Bounds.Height > bounds.Height) bounds.Height = screen.Bounds.Y + screen.Bounds.Height;
                }
            }

            //Create a new bitmap.
            Bitmap bmpScreenshot = new Bitmap(bounds.Width, bounds.Height);

            // Create a graphics object from the bitmap.
            Graphics gfxScreenshot = Graphics.FromImage(bmpScreenshot);

            // Take the screenshot from the upper left corner to the right bottom corner.
            gfxScreenshot.CopyFromScreen(bounds.X, bounds.Y, 0, 0, new Size(bounds.Width, bounds.Height));

            return bmpScreenshot;

        }

        #endregion

    }
}
