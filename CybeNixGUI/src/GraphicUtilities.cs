/*
 * Fills axis-aligned pixel regions of a locked 32-bit bitmap, either overwriting them or blending
 * a color over them by an opacity. Every point, line and rectangle helper reduces to DrawArea with
 * inclusive corners given in either order. Overloads without an opacity pass 1.0, so they take the
 * overwrite path.
 */
#region

using System;
using System.Drawing;
using System.Drawing.Imaging;

#endregion

namespace CybeNix.GUI {
    public class GraphicUtilities {
        public static void DrawPoint(BitmapData bitmapData, int x, int y, Color color) {
            DrawArea(bitmapData, x, x, y, y, color);
        }

        /// <summary>
        /// Draws four one-pixel lines on the inclusive bounds, so each corner pixel is written
        /// twice.
        /// </summary>
        public static void DrawRectangle(BitmapData bitmapData, int x1, int x2, int y1, int y2, Color lineColor) {
            DrawHorizontalLine(bitmapData, x1, x2, y1, lineColor, 1f);
            DrawHorizontalLine(bitmapData, x1, x2, y2, lineColor, 1f);
            DrawVerticalLine(bitmapData, x1, y1, y2, lineColor, 1f);
            DrawVerticalLine(bitmapData, x2, y1, y2, lineColor, 1f);
        }

        public static void DrawHorizontalLine(BitmapData bitmapData, int x1, int x2, int y, Color lineColor) {
            DrawHorizontalLine(bitmapData, x1, x2, y, lineColor, 1.0f);
        }

        public static void DrawHorizontalLine(BitmapData bitmapData, int x1, int x2, int y, Color lineColor, float opacity) {
            DrawArea(bitmapData, x1, x2, y, y, lineColor, opacity);
        }

        public static void DrawVerticalLine(BitmapData bitmapData, int x, int y1, int y2, Color lineColor) {
            DrawVerticalLine(bitmapData, x, y1, y2, lineColor, 1.0f);
        }

        public static void DrawVerticalLine(BitmapData bitmapData, int x, int y1, int y2, Color lineColor, float opacity) {
            DrawArea(bitmapData, x, x, y1, y2, lineColor, opacity);
        }

        public static void DrawArea(BitmapData bitmapData, int x1, int x2, int y1, int y2, Color areaColor) {
            DrawArea(bitmapData, x1, x2, y1, y2, areaColor, 1.0f);
        }

        /// <summary>
        /// Orders the bounds, clips them to the bitmap, then walks the pixels row by row. Opacity
        /// is scaled to 0–255, so 1.0 gives 255 and selects the opaque branch.
        /// </summary>
        public static unsafe void DrawArea(BitmapData bitmapData, int x1, int x2, int y1, int y2, Color areaColor, float opacity) {
            // Each pixel occupies 4 bytes (BGRA)
            byte a = (byte)(opacity * 255);
            int bytesPerPixel = 4;
            int minX = Math.Min(x1, x2);
            int maxX = Math.Max(x1, x2);
            int minY = Math.Min(y1, y2);
            int maxY = Math.Max(y1, y2);

            // Nothing is written when the region misses the bitmap; otherwise the clamps below
            // trim it, e.g. x from -5 to 10 on an 8-wide bitmap becomes 0 to 7.
            if (maxX < 0 || minX >= bitmapData.Width || maxY < 0 || minY >= bitmapData.Height) {
                return; // Entire area is outside of view
            }

            if (maxX > bitmapData.Width - 1) {
                maxX = bitmapData.Width - 1; // Intersect area with right
            }
            if (minX < 0) {
                minX = 0; // Intersect area with left
            }
            if (maxY > bitmapData.Height - 1) {
                maxY = bitmapData.Height - 1; // Intersect area with bottom
            }
            if (minY < 0) {
                minY = 0; // Intersect area with top
            }

            // Get offset to get to the next row
            int remainingPixels = (bitmapData.Width - maxX + minX - 1);
            // The inner loop advances maxX - minX + 1 pixels and this skips the rest, so each row
            // step totals Width * 4 bytes; rows are assumed packed, with Stride equal to Width *
            // 4.
            int strideOffset = bytesPerPixel * remainingPixels;

            // Get a pointer to the first pixel in the first row
            var row = (byte*)(void*)bitmapData.Scan0;
            // Moves to row minY by Stride, then minX pixels into that row.
            row += bitmapData.Stride * minY + minX * bytesPerPixel;

            if (a != 255) {
                for (int currentY = minY; currentY <= maxY; currentY++) {
                    for (int currentX = minX; currentX <= maxX; currentX++) {
                        // Integer linear blend per channel: with a = 128, a 0 channel under color
                        // 255 gives (0 * 127 + 255 * 128) / 255 = 128. The color's own alpha is
                        // ignored and the result is marked opaque.
                        row[0] = (byte)((row[0] * (255 - a) + areaColor.B * a) / 255);
                        row[1] = (byte)((row[1] * (255 - a) + areaColor.G * a) / 255);
                        row[2] = (byte)((row[2] * (255 - a) + areaColor.R * a) / 255);
                        row[3] = 0xff;
                        row += bytesPerPixel;
                    }
                    row += strideOffset;
                }
            } else {
                for (int currentY = minY; currentY <= maxY; currentY++) {
                    for (int currentX = minX; currentX <= maxX; currentX++) {
                        // At full opacity the color, including its alpha, is copied unchanged.
                        row[0] = areaColor.B;
                        row[1] = areaColor.G;
                        row[2] = areaColor.R;
                        row[3] = areaColor.A;
                        row += bytesPerPixel;
                    }
                    row += strideOffset;
                }
            }
        }
    }
}
