/*
 * Renders the device grid into 32-bit ARGB bitmaps by locking the pixel data and writing cell
 * rectangles, lines and points through GraphicUtilities. Every helper derives pixel positions the
 * same way: the cell at (row, col) spans x from col * chWidth to (col + 1) * chWidth - 1 and y
 * likewise with chHeight. BuildDeviceBitmap makes the base image, filling each cell with the color
 * GetCellFillColor picks for the current userMode and caching it in channelColors. DrawCellEdges,
 * DrawClusterColors, DrawHighlights, DrawAreas and DrawHighlightFrame each lock that bitmap again
 * and paint over it, so whatever is drawn later covers earlier pixels. Most passes branch on
 * HasNarrowChannels: wide cells get bevels and thick cluster outlines, narrow cells get
 * single-pixel borders and outlines.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D ;
using System.Drawing.Imaging;

using CybeNix.Common ;
using CybeNix.Configurations;

namespace CybeNix.GUI.UserControls
{
    public partial class DeviceImage : UserControl
    {
        /// <summary>
        /// Builds a heat map in which each cell is filled with the gradient color of its value,
        /// scaled between minVal and maxVal. values must hold at least one row, and every row is
        /// read up to the length of the first row.
        /// </summary>
        public static Bitmap GetBitmapValues(int width, int height, double[][] values, double minVal, double maxVal, ColorGradient colorGradient, bool exp, double expRate)
        {
            int numberOfRows = values.Length;
            int numberOfColumns = values[0].Length;

            // Integer division can leave the image smaller than requested. For example, width 100
            // with 8 columns gives cells 12 pixels wide and a bitmap 96 pixels wide. If width is
            // less than the column count, the cell width is 0 and the Bitmap constructor throws.
            int chWidth = width / numberOfColumns;
            int chHeight = height / numberOfRows;

            Bitmap bitmap;
            bitmap = new Bitmap(numberOfColumns * chWidth, numberOfRows * chHeight, PixelFormat.Format32bppArgb);

            // The pixel buffer stays locked until UnlockBits below, and all cell writes go through
            // this BitmapData rather than through the Bitmap itself.
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            for (int chRow = 0; chRow < numberOfRows; chRow++)
            {
                for (int chCol = 0; chCol < numberOfColumns; chCol++)
                {
                    // With minVal 0 and maxVal 10, a value of 5 maps to 0.5. Values outside the
                    // range fall outside 0 to 1 and are passed on as they are. When minVal equals
                    // maxVal, 0/0 gives NaN, which is reset to 0, while a nonzero difference over
                    // zero gives infinity and is not reset.
                    float normVal = (float)((values[chRow][chCol] - minVal) / (maxVal - minVal));
                    if (float.IsNaN(normVal))
                        normVal = 0;

                    Color color = ColorScaleImage.GetScaleColor(normVal, colorGradient, exp, expRate);
                    GraphicUtilities.DrawArea(data, chCol * chWidth, (chCol + 1) * chWidth - 1, chRow * chHeight, (chRow + 1) * chHeight - 1, color);
                }
            }

            bitmap.UnlockBits(data);

            return bitmap;
        }

        /// <summary>
        /// chWidth and chHeight are the pixel width and height of one cell, while columnCount
        /// and rowCount give the grid size. Eight columns of 10 pixels make an 80-pixel image, or
        /// 81 with the edge.
        /// </summary>
        private Bitmap BuildDeviceBitmap(int chHeight, int chWidth, bool drawEdge)
        {
            Bitmap bitmap;

            // Only grids with narrow channels get the optional extra pixel on the right and
            // bottom. That pixel holds the light gray outline drawn after the fill.
            bool hasNarrowChannels = HasNarrowChannels();

            if (hasNarrowChannels)
            {
                if (drawEdge)
                    bitmap = new Bitmap(chWidth * columnCount + 1, chHeight * rowCount + 1, PixelFormat.Format32bppArgb);
                else
                    bitmap = new Bitmap(chWidth * columnCount, chHeight * rowCount, PixelFormat.Format32bppArgb);
            }
            else
                bitmap = new Bitmap(chWidth * columnCount, chHeight * rowCount, PixelFormat.Format32bppArgb);

            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            Color color;

            for (int chRow = 0; chRow < rowCount; chRow++)
            {
                for (int chCol = 0; chCol < columnCount; chCol++)
                {
                    // Every cell is written, including absent ones, which get Color.Transparent in
                    // most modes.
                    color = GetCellFillColor(chRow, chCol);

                    // The chosen fill is stored per cell in channelColors, so that array mirrors
                    // the bitmap after every rebuild.
                    channelColors[chRow][chCol] = color;

                    GraphicUtilities.DrawArea(data, chCol * chWidth, (chCol + 1) * chWidth - 1,
                                                    chRow * chHeight, (chRow + 1) * chHeight - 1, color);
                }
            }

            if (hasNarrowChannels && drawEdge)
            {
                // The outline runs around the whole bitmap, including the extra pixel added above,
                // so it sits just outside the last row and column of cells.
                GraphicUtilities.DrawRectangle(data, 0, data.Width - 1, 0, data.Height - 1, Color.LightGray);
            }

            bitmap.UnlockBits(data);

            return bitmap;
        }

        /// <summary>
        /// Chooses a cell's fill color from userMode and the channel's present, recorded,
        /// stimulated, selectable and selected state, taking the fill colors from AppPreferences.
        /// Modes with no case below give Color.Transparent.
        /// </summary>
        private Color GetCellFillColor(int chRow, int chCol)
        {
            Color color = Color.Empty;

            switch (userMode)
            {
                case UserModes.ChannelValuesDisplay:

                    // Only recorded channels show a value color. The value is normalized by
                    // GetNormalizedValue and mapped through the gradient and exponent settings of
                    // colorDefinition.
                    if (IsChannelRecorded(chRow, chCol))
                    {
                        double value = GetNormalizedValue(chRow, chCol);
                        color = ColorScaleImage.GetScaleColor(value, colorDefinition.ColorGradient, colorDefinition.IsExp, colorDefinition.ExpFactor);
                    }
                    else if (IsChannelPresent(chRow, chCol))
                        color = AppPreferences.Instance.deviceImageSettings.existentFillColor;
                    else
                        color = Color.Transparent;

                    break;

                case UserModes.RecordingChannelsDefinition:
                case UserModes.StimulationChannelsDefinition:
                case UserModes.RecordedChannelsSelection:
                case UserModes.ClustersDefinition:

                    // Absent cells are transparent. For present cells the fill depends on the pair
                    // (recorded, stimulated): recorded only uses the recorded, selected or
                    // desaturated colors; stimulated only uses the stimulated color; both uses the
                    // combined color. A present cell that is neither keeps Color.Empty.
                    if (!IsChannelPresent(chRow, chCol))
                    {
                        color = Color.Transparent;
                    }
                    else if (IsChannelRecorded(chRow, chCol) && !IsChannelStimulated(chRow, chCol))
                    {
                        // Selectability is checked before selection, so a recorded cell that
                        // cannot be selected always shows the desaturated recorded color, even
                        // when it is selected.
                        if (!IsChannelSelectableAt(chRow, chCol))
                            color = HSLColor.DesaturateMore(AppPreferences.Instance.deviceImageSettings.recordedFillColor);
                        else if (IsChannelSelected(chRow, chCol))
                        {
                            color = AppPreferences.Instance.deviceImageSettings.selectedFillColor;
                        }
                        else
                            color = AppPreferences.Instance.deviceImageSettings.recordedFillColor;
                    }
                    else if (!IsChannelRecorded(chRow, chCol) && IsChannelStimulated(chRow, chCol))
                    {
                        color = AppPreferences.Instance.deviceImageSettings.stimulatedFillColor;
                    }
                    else if (IsChannelRecorded(chRow, chCol) && IsChannelStimulated(chRow, chCol))
                    {
                        color = AppPreferences.Instance.deviceImageSettings.recStimFillColor;
                    }

                    break;

                case UserModes.DeviceLayoutDefinition :

                    if (IsChannelPresent(chRow, chCol))
                        color = AppPreferences.Instance.deviceImageSettings.existentFillColor;
                    else
                        color = Color.Transparent;

                    break;

                default:
                    color = Color.Transparent;
                    break;
            }

            // A disabled control shows every fill, including value colors, converted to gray
            // scale.
            if (this.Enabled == false)
                return color.ToGrayScale();

            return color;
        }

        /// <summary>
        /// Frame color that DrawHighlights uses for cells flagged in channelHighlighted.
        /// </summary>
        public Color HighlightChColor
        {
            get
            {
                return highlightColor;
            }

            set
            {
                highlightColor = value;
            }
        }

        /// <summary>
        /// Frame color that DrawHighlights uses for cells flagged in channelHighlighted2.
        /// </summary>
        public Color Highlight2ChColor
        {
            get
            {
                return highlight2Color;
            }

            set
            {
                highlight2Color = value;
            }
        }
        
        /// <summary>
        /// Draws a one-pixel frame on the outermost pixels of each highlighted cell, reading the
        /// two flag grids channelHighlighted and channelHighlighted2.
        /// </summary>
        private void DrawHighlights(Bitmap bitmap, int chHeight, int chWidth)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            for (int row = 0; row < rowCount; row++)
            {
                for (int col = 0; col < columnCount; col++)
                {
                    if (channelHighlighted[row][col] == true)
                        DrawCellFrame(data, chHeight, chWidth, row, col, 1, highlightColor);

                    // Both frames occupy the same one-pixel ring, so a cell flagged in both grids
                    // ends up showing highlight2Color.
                    if (channelHighlighted2[row][col] == true)
                        DrawCellFrame(data, chHeight, chWidth, row, col, 1, highlight2Color);
                }
            }

            bitmap.UnlockBits(data);
        }

        /// <summary>
        /// Paints each entry of areas over a rectangular block of cells. It does nothing when areas
        /// is null.
        /// </summary>
        private void DrawAreas(Bitmap bitmap, int chHeight, int chWidth)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            if (areas != null)
            {
                for (int i = 0; i < areas.Length; i++)
                {
                    // Area bounds are 1-based, and the stop row and column are exclusive. For
                    // example, StartCol 2 and StopCol 4 with 10-pixel cells give x from (2-1)*10 =
                    // 10 to (4-1)*10-1 = 29, which covers the second and third columns.
                    switch (areas[i].AreaDrawType)
                    {
                        case AreaDrawType.Edge:
                            DrawAreaFrame(data, chHeight, chWidth,
                                areas[i].StartRow - 1, areas[i].StartCol - 1, areas[i].StopRow - 1, areas[i].StopCol - 1,
                                1, areas[i].Color);
                            break;
                        case AreaDrawType.Fill:
                            GraphicUtilities.DrawArea(data, (areas[i].StartCol - 1) * chWidth, (areas[i].StopCol - 1) * chWidth - 1,
                                (areas[i].StartRow - 1) * chHeight, (areas[i].StopRow - 1) * chHeight - 1, areas[i].Color);
                            break;
                        case AreaDrawType.Internal:
                            // Internal fills the same block as Fill, shrunk by one pixel on every
                            // side (x 11 to 28 in the example above), so cell frames around the
                            // block stay visible.
                            GraphicUtilities.DrawArea(data, (areas[i].StartCol - 1) * chWidth + 1, (areas[i].StopCol - 1) * chWidth - 2,
                                (areas[i].StartRow - 1) * chHeight + 1, (areas[i].StopRow - 1) * chHeight - 2, areas[i].Color);
                            break;
                    }
                }
            }

            bitmap.UnlockBits(data);
        }

        /// <summary>
        /// Bevel thickness grows by one pixel for every 20 pixels of ChannelWidth. For example, a
        /// width of 45 gives 1 + 2 = 3. It reads the ChannelWidth property rather than a passed-in
        /// cell width.
        /// </summary>
        private int GetEdgeThickness()
        {
            return 1 + (ChannelWidth / 20);
        }

        /// <summary>
        /// Draws per-cell borders that depend on userMode and cell width. Wide cells get raised or
        /// pressed bevels, narrow cells get single-pixel borders, and in value display only
        /// selected cells are framed. Modes without a case draw nothing.
        /// </summary>
        private void DrawCellEdges(Bitmap bitmap, int chHeight, int chWidth)
        {
            int chEdge = GetEdgeThickness();

            Color clusterEdgeColor = Color.Empty;

            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            // Wide cells: in the channel and cluster definition modes, present cells get a bevel
            // that appears pressed when selected. Absent cells get no border.
            if (HasNarrowChannels() == false)
            {
                switch (userMode)
                {
                    case UserModes.RecordingChannelsDefinition:
                    case UserModes.StimulationChannelsDefinition:
                    case UserModes.RecordedChannelsSelection:
                    case UserModes.ClustersDefinition:

                        for (int chRow = 0; chRow < rowCount; chRow++)
                        {
                            for (int chCol = 0; chCol < columnCount; chCol++)
                            {
                                if (IsChannelPresent(chRow, chCol))
                                    DrawBevelCell(data, chHeight, chWidth, chRow, chCol, chEdge, IsChannelSelected(chRow, chCol));
                            }
                        }
                        break;

                    case UserModes.DeviceLayoutDefinition :
                        for (int chRow = 0; chRow < rowCount; chRow++)
                        {
                            for (int chCol = 0; chCol < columnCount; chCol++)
                            {
                                // In layout definition, absent cells still get a thin light gray
                                // frame, so the whole grid stays visible while the layout is
                                // edited.
                                if (IsChannelPresent(chRow, chCol))
                                    DrawBevelCell(data, chHeight, chWidth, chRow, chCol, chEdge, false);
                                else
                                    DrawCellFrame(data, chHeight, chWidth, chRow, chCol, 1, Color.LightGray);
                            }
                        }
                        break;

                    case UserModes.ChannelValuesDisplay:

                        for (int chRow = 0; chRow < rowCount; chRow++)
                        {
                            for (int chCol = 0; chCol < columnCount; chCol++)
                            {
                                // Selected cells are framed in a color chosen to stand out against
                                // the current gradient, so the frame stays visible over value
                                // colors.
                                Color invertedColor = ColorScaleImage.GetContrastingColor(colorDefinition.ColorGradient);
                                if (IsChannelSelected(chRow, chCol))
                                {
                                    DrawCellFrame(data, chHeight, chWidth, chRow, chCol, 1, invertedColor);
                                }

                            }
                        }
                        break;
                }
            }
            else
            {
                // Narrow cells: the layout and value-display cases behave as in the wide branch,
                // but the definition modes use flat one-pixel borders instead of bevels.
                switch (userMode)
                {
                    case UserModes.RecordingChannelsDefinition:
                    case UserModes.StimulationChannelsDefinition:
                    case UserModes.RecordedChannelsSelection:
                    case UserModes.ClustersDefinition:

                        for (int chRow = 0; chRow < rowCount; chRow++)
                        {
                            for (int chCol = 0; chCol < columnCount; chCol++)
                            {
                                // Color precedence: present and not recorded uses the existent
                                // edge color, recorded and unselected uses the recorded/stimulated
                                // edge color, and selected uses the selected edge color.
                                if (IsChannelPresent(chRow, chCol) && IsChannelRecorded(chRow, chCol) == false)
                                    clusterEdgeColor = AppPreferences.Instance.deviceImageSettings.existentEdgeColor;
                                else if (IsChannelRecorded(chRow, chCol) && IsChannelSelected(chRow, chCol) == false)
                                    clusterEdgeColor = AppPreferences.Instance.deviceImageSettings.recStimEdgeColor;
                                else if (IsChannelSelected(chRow, chCol))
                                    clusterEdgeColor = AppPreferences.Instance.deviceImageSettings.selectedEdgeColor;

                                DrawCellBorder(data, chHeight, chWidth, chRow, chCol, clusterEdgeColor, clusterEdgeColor);
                            }
                        }
                        break;

                    case UserModes.DeviceLayoutDefinition :
                        for (int chRow = 0; chRow < rowCount; chRow++)
                        {
                            for (int chCol = 0; chCol < columnCount; chCol++)
                            {
                                if (IsChannelPresent(chRow, chCol))
                                    DrawBevelCell(data, chHeight, chWidth, chRow, chCol, chEdge, false);
                                else
                                    DrawCellFrame(data, chHeight, chWidth, chRow, chCol, 1, Color.LightGray);
                            }
                        }
                        break;

                    case UserModes.ChannelValuesDisplay:

                        for (int chRow = 0; chRow < rowCount; chRow++)
                        {
                            for (int chCol = 0; chCol < columnCount; chCol++)
                            {
                                Color invertedColor = ColorScaleImage.GetContrastingColor(colorDefinition.ColorGradient);
                                if (IsChannelSelected(chRow, chCol))
                                {
                                    DrawCellFrame(data, chHeight, chWidth, chRow, chCol, 1, invertedColor);
                                }
                            }
                        }

                        break;
                }

            }

            bitmap.UnlockBits(data);
        }

        /// <summary>
        /// Draws the top and left lines in borderColor and the bottom and right lines in
        /// clusterColor. The right and bottom lines use (index + 1) * size, which is the first
        /// pixel of the next cell, so neighboring cells share those lines and the later cell's top
        /// or left line draws over them.
        /// </summary>
        private void DrawCellBorder(BitmapData data, int chHeight, int chWidth, int chRow, int chCol, Color borderColor, Color clusterColor)
        {
            int rowStart = chRow * chHeight;
            int rowEnd = (chRow + 1) * chHeight;
            int colStart = chCol * chWidth;
            int colEnd = (chCol + 1) * chWidth ;

            GraphicUtilities.DrawHorizontalLine(data, colStart, colEnd, rowStart, borderColor);
            GraphicUtilities.DrawHorizontalLine(data, colStart, colEnd, rowEnd, clusterColor);

            GraphicUtilities.DrawVerticalLine(data, colStart, rowStart, rowEnd, borderColor);
            GraphicUtilities.DrawVerticalLine(data, colEnd, rowStart, rowEnd, clusterColor);
        }

        /// <summary>
        /// Outlines each cell that belongs to a cluster in that cluster's color. channelIds holds
        /// an index into clusters, and -1 means the cell has no cluster. Wide cells get a thick
        /// outline inside the bevel, narrow cells a one-pixel outline. DeviceLayoutDefinition draws
        /// nothing.
        /// </summary>
        private void DrawClusterColors(Bitmap bitmap, int chHeight, int chWidth)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            if (HasNarrowChannels() == false)
            {
                switch (userMode)
                {
                    case UserModes.RecordingChannelsDefinition:
                    case UserModes.StimulationChannelsDefinition:
                    case UserModes.RecordedChannelsSelection:
                        {
                            for (int chRow = 0; chRow < rowCount; chRow++)
                            {
                                for (int chCol = 0; chCol < columnCount; chCol++)
                                {
                                    // In these three modes a cluster outline is drawn only on
                                    // present cells, so cluster membership of absent cells is not
                                    // shown.
                                    if (channelIds[chRow][chCol] > -1 && IsChannelPresent(chRow, chCol))
                                    {
                                        Color color = clusters[channelIds[chRow][chCol]].Color ;

                                        DrawThickCellOutline(data, chHeight, chWidth, chRow, chCol, color);
                                    }
                                }
                            }

                            break;
                        }

                    case UserModes.ClustersDefinition:
                    case UserModes.ChannelValuesDisplay:
                        {
                            for (int chRow = 0; chRow < rowCount; chRow++)
                            {
                                for (int chCol = 0; chCol < columnCount; chCol++)
                                {
                                    // The cluster and value-display modes skip the presence check
                                    // and outline every cell with a cluster index.
                                    if (channelIds[chRow][chCol] > -1)
                                    {
                                        Color color = clusters[channelIds[chRow][chCol]].Color ;

                                        DrawThickCellOutline(data, chHeight, chWidth, chRow, chCol, color);
                                    }
                                }
                            }
                            break;
                        }
                }
            }
            else
            {
                // With narrow cells, all five modes draw the one-pixel outline, and presence is
                // not checked.
                switch (userMode)
                {
                    case UserModes.RecordingChannelsDefinition:
                    case UserModes.StimulationChannelsDefinition:
                    case UserModes.RecordedChannelsSelection:
                    case UserModes.ClustersDefinition:
                    case UserModes.ChannelValuesDisplay:
                        {
                            for (int chRow = 0; chRow < rowCount; chRow++)
                            {
                                for (int chCol = 0; chCol < columnCount; chCol++)
                                {
                                    if (channelIds[chRow][chCol] > -1)
                                    {
                                        Color color = clusters[channelIds[chRow][chCol]].Color ;

                                        DrawCellOutline(data, chHeight, chWidth, chRow, chCol, color);
                                    }
                                }
                            }

                            break;
                        }
                }
            }

            bitmap.UnlockBits(data);
        }

        /// <summary>
        /// Draws nested rings inset by the bevel thickness, so the outline sits just inside the
        /// bevel from DrawCellEdges. For example, ChannelWidth 45 gives an edge of 3 and a
        /// thickness of 3, so in column 0 with 45-pixel cells the rings run from x 3 to 41, then 4
        /// to 40, then 5 to 39.
        /// </summary>
        private void DrawThickCellOutline(BitmapData data, int chHeight, int chWidth, int chRow, int chCol, Color color)
        {
            bool bEnabled = this.Enabled;

            if (!bEnabled)
                color = color.ToGrayScale();

            int chEdge = GetEdgeThickness();

            // Thickness is ChannelWidth / 15, rounded, with a minimum of 1. For example, 22 gives
            // 1.47, which rounds to 1, and 7 gives 0.47, which rounds to 0 and is raised to 1.
            int thick = (int)System.Math.Round(ChannelWidth / 15f);
            if (thick == 0)
                thick = 1;

            for (int j = 0; j < thick; j++)
            {
                GraphicUtilities.DrawHorizontalLine(data, chCol * chWidth + chEdge + j, (chCol + 1) * chWidth - chEdge - 1 - j, chRow * chHeight + chEdge + j, color);
                GraphicUtilities.DrawHorizontalLine(data, chCol * chWidth + chEdge + j, (chCol + 1) * chWidth - chEdge - 1 - j, (chRow + 1) * chHeight - 1 - chEdge - j, color);

                GraphicUtilities.DrawVerticalLine(data, chCol * chWidth + chEdge + j, chRow * chHeight + chEdge + j, (chRow + 1) * chHeight - 1 - chEdge - j, color);
                GraphicUtilities.DrawVerticalLine(data, (chCol + 1) * chWidth - chEdge - 1 - j, chRow * chHeight + chEdge + j, (chRow + 1) * chHeight - 1 - chEdge - j, color);
            }
        }

        /// <summary>
        /// For a 10-pixel cell at (0, 0), the lines run over x 1 to 9 and y 1 to 9. Pixel 0 on the
        /// top and left stays free for the DrawCellBorder line, and the right and bottom lines use
        /// the cell's own last pixel, which that border leaves untouched.
        /// </summary>
        private void DrawCellOutline(BitmapData data, int chHeight, int chWidth, int chRow, int chCol, Color color)
        {
            bool bEnabled = this.Enabled;

            if (!bEnabled)
                color = color.ToGrayScale();

            GraphicUtilities.DrawHorizontalLine(data, chCol * chWidth + 1, (chCol + 1) * chWidth - 1, chRow * chHeight + 1, color);
            GraphicUtilities.DrawHorizontalLine(data, chCol * chWidth + 1, (chCol + 1) * chWidth - 1, (chRow + 1) * chHeight - 1, color);

            GraphicUtilities.DrawVerticalLine(data, chCol * chWidth + 1, chRow * chHeight + 1, (chRow + 1) * chHeight - 1, color);
            GraphicUtilities.DrawVerticalLine(data, (chCol + 1) * chWidth - 1, chRow * chHeight + 1, (chRow + 1) * chHeight - 1, color);
        }

        /// <summary>
        /// Shades the rectangle between selectionStart and selectionEnd in defaultColor with a 0.4
        /// factor passed to DrawArea, then traces its four edges in the same color.
        /// GetClampedRectangle supplies the bounds.
        /// </summary>
        private void DrawHighlightFrame(Bitmap bitmap)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            
            Rectangle rect = GetClampedRectangle(selectionStart, selectionEnd);
            
            // The fill comes first so the solid edge lines drawn afterwards stay on top of it.
            GraphicUtilities.DrawArea(data, rect.Left, rect.Right, rect.Top, rect.Bottom, defaultColor, 0.4f);
            GraphicUtilities.DrawHorizontalLine(data, rect.Left, rect.Right, rect.Top, defaultColor);
            GraphicUtilities.DrawHorizontalLine(data, rect.Left, rect.Right, rect.Bottom, defaultColor);
            GraphicUtilities.DrawVerticalLine(data, rect.Left, rect.Top, rect.Bottom, defaultColor);
            GraphicUtilities.DrawVerticalLine(data, rect.Right, rect.Top, rect.Bottom, defaultColor);

            bitmap.UnlockBits(data);
        }

        /// <summary>
        /// Single-color frame: the same color is passed for both sides and for the corners.
        /// </summary>
        private void DrawCellFrame(BitmapData data, int chHeight, int chWidth, int chRow, int chCol, int thickess, Color color)
        {
            DrawColoredFrame(data, chHeight, chWidth, chRow, chCol, thickess, color, color, color);
        }

        /// <summary>
        /// Draws thickess concentric rings along the inside of one cell, moving one pixel inward on
        /// each pass. Top and left use topLeftColor, bottom and right use bottomRightColor, and
        /// each ring's top-right and bottom-left pixels are then overwritten with cornerColor.
        /// </summary>
        private void DrawColoredFrame(BitmapData data, int chHeight, int chWidth, int chRow, int chCol, int thickess, Color topLeftColor, Color bottomRightColor, Color cornerColor)
        {
            for (int i = 0; i < thickess; i++)
            {
                GraphicUtilities.DrawHorizontalLine(data, chCol * chWidth + i, (chCol + 1) * chWidth - 1 - i, chRow * chHeight + i, topLeftColor);
                GraphicUtilities.DrawHorizontalLine(data, chCol * chWidth + i, (chCol + 1) * chWidth - 1 - i, (chRow + 1) * chHeight - 1 - i, bottomRightColor);

                GraphicUtilities.DrawVerticalLine(data, chCol * chWidth + i, chRow * chHeight + i, (chRow + 1) * chHeight - 1 - i, topLeftColor);
                GraphicUtilities.DrawVerticalLine(data, (chCol + 1) * chWidth - 1 - i, chRow * chHeight + i, (chRow + 1) * chHeight - 1 - i, bottomRightColor);

                // These two corners are where a topLeftColor line meets a bottomRightColor line,
                // so a separate corner color keeps the joints from taking either side's color.
                GraphicUtilities.DrawPoint(data, (chCol + 1) * chWidth - 1 - i, chRow * chHeight + i, cornerColor);
                GraphicUtilities.DrawPoint(data, chCol * chWidth + i, (chRow + 1) * chHeight - 1 - i, cornerColor);
            }
        }

        /// <summary>
        /// Like DrawColoredFrame, but it spans a block of cells. stopRow and stopCol are exclusive
        /// 0-based cell indices, so the frame ends at the last pixel of cell stop - 1.
        /// </summary>
        private void DrawAreaFrame(BitmapData data, int chHeight, int chWidth, int startRow, int startCol, int stopRow, int stopCol, int thickess, Color color)
        {
            for (int i = 0; i < thickess; i++)
            {
                GraphicUtilities.DrawHorizontalLine(data, startCol * chWidth + i, stopCol * chWidth - 1 - i, startRow * chHeight + i, color);
                GraphicUtilities.DrawHorizontalLine(data, startCol * chWidth + i, stopCol * chWidth - 1 - i, stopRow * chHeight - 1 - i, color);

                GraphicUtilities.DrawVerticalLine(data, startCol * chWidth + i, startRow * chHeight + i, stopRow * chHeight - 1 - i, color);
                GraphicUtilities.DrawVerticalLine(data, stopCol * chWidth - 1 - i, startRow * chHeight + i, stopRow * chHeight - 1 - i, color);

                GraphicUtilities.DrawPoint(data, stopCol * chWidth - 1 - i, startRow * chHeight + i, color);
                GraphicUtilities.DrawPoint(data, startCol * chWidth + i, stopRow * chHeight - 1 - i, color);
            }
        }

        /// <summary>
        /// An unselected cell gets a light top-left and a dark bottom-right, which reads as raised.
        /// A selected cell swaps them to look pressed, and the corners are always light gray.
        /// </summary>
        private void DrawBevelCell(BitmapData data, int chHeight, int chWidth, int chRow, int chCol, int thickess, bool selected)
        {
            Color topLeftColor;
            Color bottomRightColor;

            if (selected)
            {
                topLeftColor = Color.DarkGray;
                bottomRightColor = Color.White;
            }
            else
            {
                topLeftColor = Color.White;
                bottomRightColor = Color.DarkGray;
            }

            DrawColoredFrame(data, chHeight, chWidth, chRow, chCol, thickess, topLeftColor, bottomRightColor, Color.LightGray);
        }

        /// <summary>
        /// Parses a grid of 0/1 flags from a text stream into a numberOfRows by numberOfColumns
        /// table, where true marks a present channel. Each row must sit on its own line with at
        /// least numberOfColumns words after two leading words.
        /// </summary>
        public static bool[][] ReadExistentChannelTable(StreamReader streamReader, int numberOfRows, int numberOfColumns)
        {
            bool[][] existingChannels = new bool[numberOfRows][];

            // The first two lines the reader returns are read and discarded before the first row.
            string line = CodeTextFileUtil.ReadNextLine(streamReader);
            line = CodeTextFileUtil.ReadNextLine(streamReader);

            for (int existRow = 0; existRow < numberOfRows; existRow++)
            {
                existingChannels[existRow] = new bool[numberOfColumns];

                line = CodeTextFileUtil.ReadNextLine(streamReader);
                // The first two words of each row line are removed unread, so only the words after
                // them count as flags. For example, with 3 columns, a row whose remaining words
                // are 1 0 1 gives true, false, true.
                string word = CodeTextFileUtil.GetFirstWord(line);
                line = CodeTextFileUtil.RemoveFirstWord(line);
                word = CodeTextFileUtil.GetFirstWord(line);
                line = CodeTextFileUtil.RemoveFirstWord(line);

                for (int existCol = 0; existCol < numberOfColumns; existCol++)
                {
                    word = CodeTextFileUtil.GetFirstWord(line);

                    // Any number other than 0 or 1 throws FormatException, and Convert.ToInt16
                    // also throws on non-numeric words, so a bad table stops parsing instead of
                    // yielding a partial result.
                    switch (Convert.ToInt16(word))
                    {
                        case 0:
                            existingChannels[existRow][existCol] = false;
                            break;
                        case 1:
                            existingChannels[existRow][existCol] = true;
                            break;
                        default:
                            throw new FormatException("Invalid value in stimulation channel table");
                    }

                    line = CodeTextFileUtil.RemoveFirstWord(line);
                }
            }

            return existingChannels;
        }

        /// <summary>
        /// Stores the channel labeling convention and syncs the check marks on the three menu items
        /// to it.
        /// </summary>
        private void SetLabelingConvention(ChLabelingConventions convention)
        {
            labelingConventions = convention;

            // All three items are cleared first so that at most one stays checked.
            // UserDefined leaves none checked.
            noneLabelingItem.Checked = false;
            matrixCoordinatesItem.Checked = false;
            multiChannelSystemsItem.Checked = false;

            switch (convention)
            {
                case ChLabelingConventions.None:
                    noneLabelingItem.Checked = true;
                    break;
                case ChLabelingConventions.Matrix:
                    matrixCoordinatesItem.Checked = true;
                    break;
                case ChLabelingConventions.MultiChannelSystems:
                    multiChannelSystemsItem.Checked = true;
                    break;
                case ChLabelingConventions.UserDefined:
                    break;
            }

            // Invalidate queues a repaint so the grid is drawn again with the new convention.
            this.Invalidate();
        }
    }
}
