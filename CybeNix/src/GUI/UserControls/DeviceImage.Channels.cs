#region === Using ===
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using CybeNix.Configurations;
using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.Devices;
using CybeNix.GUI;
#endregion

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// Provides an image representing the configuration of existent, recorded, stimulated and selected channels
    /// as a mosaic of rectangles.
    /// </summary>
    public partial class DeviceImage : System.Windows.Forms.UserControl
    {
		#region === Methods ===

        #region === New methods / IO ===


        /// <summary>
        /// Mask indices are 0-based, and only cells marked true are changed. The loop bounds come
        /// from the mask, not from the grid size.
        /// </summary>
        public void SetChannelsStatus(bool[,] channelTarget, ChannelStatus channelStatus)
        {
            for (int i = 0; i < channelTarget.GetLength(0); i++)
                for (int j = 0; j < channelTarget.GetLength(1); j++)
                    if (channelTarget[i, j])
                        SetChannelStatusAt(i, j, channelStatus);

            Invalidate();
        }


        /// <summary>
        /// Every cell covered by the array is set, using 0-based indices.
        /// </summary>
        public void SetChannelsStatus(ChannelStatus[,] channelStatus)
        {
            for (int i = 0; i < channelStatus.GetLength(0); i++)
                for (int j = 0; j < channelStatus.GetLength(1); j++)
                    SetChannelStatusAt(i, j, channelStatus[i, j]);

            Invalidate();
        }


        /// <summary>
        /// Both corners are 1-based and inclusive. For example, (2,3)..(4,5) sets zero-based rows
        /// 1..3 and columns 2..4, which is 9 cells. If upperLeft lies past lowerRight on either
        /// axis, no cell is set.
        /// </summary>
        public void SetChannelsStatus(ChCoord upperLeft, ChCoord lowerRight, ChannelStatus channelStatus)
        {
            for (int i = upperLeft.Row - 1; i < lowerRight.Row; ++i)
                for (int j = upperLeft.Col - 1; j < lowerRight.Col; j++)
                    SetChannelStatusAt(i, j, channelStatus);

            Invalidate();
        }

        /// <summary>
        /// Global method to perform each action on channels that are in the coordinate list.
        /// </summary>
        /// <param name="channels">The list of channels to perform action on.</param>
        /// <param name="action">The action to perform, will be one of the following: Create, Destroy, Record, Unrecord, Stimulate, Unstimulate, Select, Deselect.</param>
        private void ApplyChannelAction(ChCoord[] channels, Actions action)
        {
            ChannelStatus eventStatus = ChannelStatus.Unknown;

            ArrayList successCoordsArrayList = new ArrayList();

            bool refreshSelectedDataGraph = false;
            // When the control is not modifiable, nothing changes: no event is raised and no
            // repaint is requested.
            if (!isModifiable)
                return;

            for (int i = 0; i < channels.Length; i++)
            {
                // Input coordinates are 1-based and the flag arrays are 0-based. For example,
                // ChCoord(1,1) addresses channelExists[0][0].
                int row = channels[i].Row - 1;
                int col = channels[i].Col - 1;

                bool successfullyAppliedTarget = false;
                // A channel that fails IsChannelActive is skipped silently and never appears in
                // the event.
                if (IsChannelActive(channels[i]))
                {
                    switch (action)
                    {
                        #region === Create ===
                        case Actions.Create:
                            eventStatus = ChannelStatus.Created;

                            if (IsChannelPresent(row, col) == false)
                            {
                                successfullyAppliedTarget = true;
                                channelExists[row][col] = true;
                            }
                            break;
                        #endregion

                        #region === Destroy ===
                        case Actions.Destroy:
                            eventStatus = ChannelStatus.NonExistent;

                            // Destroying clears every other flag too, so a non-existent channel is
                            // never left recorded, stimulated, selectable or selected.
                            if (IsChannelPresent(row, col) == true)
                            {
                                successfullyAppliedTarget = true;
                                channelExists[row][col] = false;
                                channelRecorded[row][col] = false;
                                channelStimulated[row][col] = false;
                                channelSelectable[row][col] = false;
                                channelSelected[row][col] = false;
                            }
                            break;
                        #endregion

                        #region === Record ===
                        case Actions.Record:
                            eventStatus = ChannelStatus.Recorded;

                            if (this.IsChannelPresent(row, col) && this.IsChannelRecorded(row, col) == false)
                            {
                                successfullyAppliedTarget = true;
                                channelRecorded[row][col] = true;
                            }
                            break;
                        #endregion

                        #region === Un Record ===
                        case Actions.Unrecord:
                            eventStatus = ChannelStatus.Created;

                            if (this.IsChannelRecorded(row, col) == true)
                            {
                                successfullyAppliedTarget = true;
                                channelRecorded[row][col] = false;
                            }
                            break;
                        #endregion

                        #region === Select ===
                        case Actions.Select:
                            eventStatus = ChannelStatus.Selected;

                            // Selection needs the channel to exist, to be selectable and not to be
                            // selected already.
                            if (IsChannelPresent(row, col) &&
                                !this.IsChannelSelected(row, col) &&
                                IsChannelSelectableAt(row, col))
                            {
                                successfullyAppliedTarget = true;
                                refreshSelectedDataGraph = true;
                                channelSelected[row][col] = true;
                            }
                            break;
                        #endregion

                        #region === Deselect ===
                        case Actions.Deselect:
                            eventStatus = ChannelStatus.Recorded;
                            if ((this.IsChannelSelected(row, col) == true))
                            {
                                successfullyAppliedTarget = true;
                                refreshSelectedDataGraph = true;
                                channelSelected[row][col] = false;
                            }
                            break;
                        #endregion

                        #region === Stimulate ===
                        case Actions.Stimulate:
                            eventStatus = ChannelStatus.Stimulated;
                            if (this.IsChannelPresent(row, col))
                            {
                                successfullyAppliedTarget = true;
                                channelStimulated[row][col] = true;
                            }
                            break;
                        #endregion

                        #region === Unstimulate ===
                        case Actions.Unstimulate:
                            eventStatus = ChannelStatus.Created;
                            if (this.IsChannelPresent(row, col) && this.IsChannelStimulated(row, col))
                            {
                                successfullyAppliedTarget = true;
                                channelStimulated[row][col] = false;
                            }
                            break;
                            #endregion
                    }//end switch
                }
                // A coordinate counts only when the action actually changed a flag. A duplicate in
                // the input succeeds once at most, because the second pass finds the flag already
                // set. Stimulate is the exception: it does not check the current state, so every
                // present coordinate counts.
                if (successfullyAppliedTarget)
                {
                    successCoordsArrayList.Add(channels[i]);
                }
            }//end for

            ChCoord[] successCoordsArray = new ChCoord[successCoordsArrayList.Count];
            successCoordsArrayList.CopyTo(successCoordsArray);
            // No event is raised for an empty input or when nothing changed. Changed coordinates
            // keep their input order.
            if (successCoordsArray.Length > 0) // If there's a change make the event.
            {
                ChannelsStatusChangedEventArgs ea = new ChannelsStatusChangedEventArgs(successCoordsArray, eventStatus);
                OnChannelsStatusChanged(ea);
            }

            // The selection-changed notification follows the status event and is raised only when
            // a Select or Deselect changed at least one channel.
            if (refreshSelectedDataGraph)
            {
                RaiseSelectedChannelsChanged();
            }
            
            // A repaint is requested on every call that gets past the modifiable check, even when
            // nothing changed.
            InvalidateImage();

        }
        #endregion

        #region === Create ===
        /// <summary>
        /// Create all device channels
        /// </summary>
        public void CreateAllChannels()
        {
            // Every grid coordinate is passed, but only channels that actually change appear in
            // the event.
            ChCoord[] virtualCoords = CreateAllChannelCoords();
            CreateChannels(virtualCoords);
        }

        /// <summary>
        /// Create a single channel given its coordinates.
        /// </summary>
        /// <param name="row">Channel's row index, range 0..N-1</param>
        /// <param name="col">Channel's column index, range 0..N-1</param>
        private void CreateSingleChannel(int row, int col)
        {
            // The 0-based row and column are turned into the 1-based coordinates the public
            // methods expect.
            ChCoord[] coords = new ChCoord[1] { new ChCoord(row + 1, col + 1) };
            this.CreateChannels(coords);
        }

        /// <summary>
        ///  Create channels given their coordinates.
        ///  Range for both rows and cols is 1...n i.e. not ordinal.
        ///  If any channel changes, OnChannelsStatusChanged will be invoked.
        /// </summary>
        /// <param name="chCoords">Coordinates of channels to create.</param>
        public void CreateChannels(ChCoord[] chCoords)
        {
            ApplyChannelAction(chCoords, Actions.Create);
        }
        #endregion

        #region === Destroy ===

        /// <summary>
        /// Destroy all the channels
        /// </summary>
        public void DestroyAllChannels()
        {
            ChCoord[] virtualCoords = CreateAllChannelCoords();
            DestroyChannels(virtualCoords);
        }

        /// <summary>
        /// Destroy a channel given its position
        /// </summary>
        /// <param name="row">Channel row index, range 0..N-1</param>
        /// <param name="col">Channel column index, range 0..N-1</param>
        private void DestroySingleChannel(int row, int col)
        {
            ChCoord[] coords = new ChCoord[1] { new ChCoord(row + 1, col + 1) };
            this.DestroyChannels(coords);
        }
        /// <summary>
        ///  Destroy channels given their coordinates.
        ///  Range for both rows and cols is 1...n i.e. not ordinal.
        ///  If any channel changes, OnChannelsStatusChanged will be invoked.
        /// </summary>
        /// <param name="chCoords">Coordinates of channels to destroy.</param>
        public void DestroyChannels(ChCoord[] chCoords)
        {
            ApplyChannelAction(chCoords, Actions.Destroy);
        }
        #endregion

        #region === Record ===
        private void RecordSingleChannel(int row, int col)
        {
            ChCoord[] coords = new ChCoord[1] { new ChCoord(row + 1, col + 1) };
            this.RecordChannels(coords);
        }

        public void RecordChannels(ChCoord[] chCoords)
        {
            ApplyChannelAction(chCoords, Actions.Record);
        }

        private void UnrecordSingleChannel(int row, int col)
        {
            ChCoord[] coords = new ChCoord[1] { new ChCoord(row + 1, col + 1) };
            this.UnrecordChannels(coords);
        }

        /// <summary>
        /// Un-record channels given their coordinates.
        /// Range for both rows and cols is 1...n i.e. not ordinal.
        /// If any channel changes, OnChannelsStatusChanged will be invoked.
        /// </summary>
        /// <param name="chCoords">Coordinates of channels to un-record.</param>
        public void UnrecordChannels(ChCoord[] chCoords)
        {
            ApplyChannelAction(chCoords, Actions.Unrecord);
        }
        /// <summary>
        /// Record all device channels.
        /// </summary>
        public void RecordAllChannels()
        {
            ChCoord[] virtualCoords = CreateAllChannelCoords();
            RecordChannels(virtualCoords);
        }


        /// <summary>
        /// Un-Record all device channels.
        /// </summary>
        public void UnrecordAllChannels()
        {
            ChCoord[] virtualCoords = CreateAllChannelCoords();
            UnrecordChannels(virtualCoords);
        }
        #endregion

        #region === Select ===
        private void SelectSingleChannel(int row, int col)
        {
            ChCoord[] coords = new ChCoord[1] { new ChCoord(row + 1, col + 1) };
            this.SelectChannels(coords);
        }

        private void AddToSelection(ChCoord[] channels)
        {
            lastSelectedCoords = ManageChCoords.ChCoordsUnion(lastSelectedCoords, channels);
            // Only the last maxSelectableChannels coordinates of the union are kept.
            lastSelectedCoords = ManageChCoords.GetLastChannelsCoords(lastSelectedCoords, maxSelectableChannels);
        }

        /// <summary>
        /// Selects all device channels (limited by the maximum number of selectable channels, if set).
        /// </summary>
        public void SelectAllChannels()
        {
            ChCoord[] virtualCoords = CreateAllChannelCoords();
            SelectChannels(virtualCoords);
        }


        public void DeselectAllChannels()
        {
            ChCoord[] virtualCoords = CreateAllChannelCoords();
            DeselectChannels(virtualCoords);
        }
        /// <summary>
        /// Select channels given their coordinates.
        /// Range for both rows and cols is 1...n i.e. not ordinal.
        /// If any channel changes, OnChannelsStatusChanged will be invoked.
        /// </summary>
        /// <param name="chCoords">Coordinates of channels to select.</param>
        public void SelectChannels(ChCoord[] chCoords)
        {
            // A value of -1 (or any negative) means no limit, and the given coordinates are
            // selected as they are.
            if (maxSelectableChannels > -1) // If maxSelectableChannels is set, the number of channels to select
                                            // is limited
            {
                // The selection is first merged into lastSelectedCoords and trimmed to the last
                // maxSelectableChannels entries. Channels that were selected but fell out of that
                // list are then deselected before lastSelectedCoords is selected. Deselecting first keeps
                // the grid from ever holding more than the limit.
                AddToSelection(chCoords);
                chCoords = ManageChCoords.SubtractChCoords(GetSelectedChannelCoords(), lastSelectedCoords);
                DeselectChannels(chCoords);
                // Channels in lastSelectedCoords that are already selected fail the not-yet-selected check
                // in ApplyChannelAction. The event therefore lists only the newly selected ones.
                ApplyChannelAction(lastSelectedCoords, Actions.Select);
            }
            else
            {
                ApplyChannelAction(chCoords, Actions.Select);
            }
        }
        #endregion

        #region === Deselect ===
        private void DeselectSingleChannel(int row, int col)
        {
            ChCoord[] coords = new ChCoord[1] { new ChCoord(row + 1, col + 1) };
            this.DeselectChannels(coords);
        }

        /// <summary>
        /// Deselect channels given their coordinates.
        /// Range for both rows and cols is 1...n i.e. not ordinal.
        /// If any channel changes, OnChannelsStatusChanged will be invoked.
        /// </summary>
        /// <param name="chCoords">Coordinates of channels to deselect.</param>
        public void DeselectChannels(ChCoord[] chCoords)
        {
            // The channels are removed from lastSelectedCoords before the grid flags change, so the bounded
            // selection history stays in step with what is shown.
            lastSelectedCoords = ManageChCoords.SubtractChCoords(lastSelectedCoords, chCoords);            
            ApplyChannelAction(chCoords, Actions.Deselect);
        }
        #endregion

        #region === Stimulation ===
        public void StimulateAllChannels()
        {
            ChCoord[] virtualCoords = CreateAllChannelCoords();
            StimulateChannels(virtualCoords);
        }

        public void UnstimulateAllChannels()
        {
            ChCoord[] virtualCoords = CreateAllChannelCoords();
            UnstimulateChannels(virtualCoords);
        }

        private void StimulateSingleChannel(int row, int col)
        {
            ChCoord[] coords = new ChCoord[1] { new ChCoord(row + 1, col + 1) };
            this.StimulateChannels(coords);
        }

        public void StimulateChannels(ChCoord[] chCoords)
        {
            ApplyChannelAction(chCoords, Actions.Stimulate);
        }

        private void UnstimulateSingleChannel(int row, int col)
        {
            ChCoord[] coords = new ChCoord[1] { new ChCoord(row + 1, col + 1) };
            this.UnstimulateChannels(coords);
        }

        public void UnstimulateChannels(ChCoord[] chCoords)
        {
            ApplyChannelAction(chCoords, Actions.Unstimulate);
        }
        #endregion

        #region === Misc methods ===
        /// <summary>
        /// Get channel rows and cols given position of a point on screen.
        /// </summary>
        /// <param name="p">The point to be evaluated.</param>
        /// <returns>The channel coordinates.</returns>
        public ChCoord GetChannelCoord(Point p)
        {
            return GetChannelCoord(p.X, p.Y);
        }

        /// <summary>
        /// Get channel rows and cols given position of a point on screen.
        /// </summary>
        /// <param name="x">Horizontal position of the point.</param>
        /// <param name="y">Vertical position of the point.</param>
        /// <returns>The channel coordinates.</returns>
        public ChCoord GetChannelCoord(int x, int y)
        {
            if (x < 0)
            {
                x = 0;
            }
            if (y < 0)
            {
                y = 0;
            }
            // Clamping both sides means any point, even one outside the control, maps to a valid
            // 1-based cell. Example: with ChannelHeight 20, y = 45 gives row 1 + 2 = 3.
            int ycoord = 1 + (int)(y / ChannelHeight);
            if (ycoord > rowCount)
                ycoord = rowCount;
                
            int xcoord = 1 + (int)(x / ChannelWidth);
            if (xcoord > columnCount)
                xcoord = columnCount;

            return new ChCoord(ycoord, xcoord);

        }

        public Point GetChannelPositionTopLeft(ChCoord chCoord)
        {
            // The cell size here is a float derived from the control size, while the bottom-right
            // corner adds the integer ChannelWidth and ChannelHeight. Example: Height 100 and
            // rowCount 3 give a cell height of 33.33, so row 3 starts at y = 66.
            float chH = (float)Height / (float)rowCount;
            float chW = (float)Width / (float)columnCount;
            int x = (int)((chCoord.Col - 1) * chW);
            int y = (int)(((chCoord.Row - 1) * chH));
            return new Point(x, y);
        }

        public Point GetChannelPositionBottomRight(ChCoord chCoord)
        {
            var topLeft = GetChannelPositionTopLeft(chCoord);
            return new Point(topLeft.X + ChannelWidth, topLeft.Y + ChannelHeight);
        }

        /// <summary>
        /// Get the coordinates of recorded channels.
        /// </summary>
        /// <returns>Coordinates of recorded channels.</returns>
        public ChCoord[] GetRecordedChannelCoords()
        {
            List<ChCoord> coords = new List<ChCoord>();

            for (Int16 i = 0; i < rowCount; ++i)
                for (Int16 j = 0; j < columnCount; ++j)
                {
                    if (IsChannelRecorded(i, j) == false) continue;
                    coords.Add(new ChCoord(i + 1, j + 1));
                }
            return coords.ToArray();
        }

        /// <summary>
        /// Get the coordinates of not recorded channels.
        /// </summary>
        /// <returns>Coordinates of not recorded channels.</returns>
        public ChCoord[] GetNotRecordedChannelCoords()
        {
            List<ChCoord> coords = new List<ChCoord>();
            
            for (Int16 i = 0; i < rowCount; ++i) 
                for (Int16 j = 0; j < columnCount; ++j)
			    {
                    if (IsChannelRecorded(i, j) == true) continue;
                    coords.Add(new ChCoord(i + 1, j + 1));
			    }

            return coords.ToArray();
        }

        /// <summary>
        /// Get the numeric labels of recorded channels.
        /// </summary>
        /// <returns>Numeric labels of recorded channels.</returns>
        public Int16[] GetRecordedChannels()
        {
            ChCoord[] coords = GetRecordedChannelCoords();
            Int16[] labels = new Int16[coords.Length]; 

            for (int i = 0; i < labels.Length; ++i)
            {
                int row = coords[i].Row - 1;
                int col = coords[i].Col - 1;
                // Labels come back in row-major order, matching the order of
                // GetRecordedChannelCoords.
                labels[i] = this.gridValues[row][col];
            }

            return labels;
        }

        /// <summary>
        /// Get the coordinates of selected channels.
        /// </summary>
        /// <returns>Coordinates of selected channels.</returns>
        public ChCoord[] GetSelectedChannelCoords()
        {
            ArrayList coords = new ArrayList();

            for (Int16 i = 0; i < rowCount; ++i)
                for (Int16 j = 0; j < columnCount; ++j)
                {
                    if (IsChannelSelected(i, j) == false) continue;
                    coords.Add(new ChCoord(i + 1, j + 1));
                }

            return (ChCoord[])coords.ToArray(typeof(ChCoord));
        }

        /// <summary>
        /// Get the coordinates of stimulated channels.
        /// </summary>
        /// <returns>Coordinates of stimulated channels.</returns>
        public ChCoord[] GetStimulatedChannelCoords()
        {
            ArrayList coords = new ArrayList();

            for (Int16 i = 0; i < rowCount; ++i)
                for (Int16 j = 0; j < columnCount; ++j)
                {
                    if (IsChannelStimulated(i, j) == false) continue;
                    coords.Add(new ChCoord(i + 1, j + 1));
                }

            return (ChCoord[])coords.ToArray(typeof(ChCoord));
        }

        #region === Bitmap related ===
        /// <summary>
        /// Get the channel value normalized between the minimum and maximum displayed values.
        /// </summary>
        /// <param name="row">Channel row index, range 0..N-1.</param>
        /// <param name="col">Channel column index, range 0..N-1.</param>
        /// <returns>Normalized value in the range 0..1.</returns>
        private double GetNormalizedValue(int row, int col)
        {
            // Example: with min 10, max 20 and a value of 15, the result is 0.5. When max equals
            // min, a value equal to both gives 0/0, which is NaN and becomes 0. Any other value
            // gives an infinity, which is clamped to 1 or 0.
            double relativeValue = (displayedValues[row][col] - minDisplayValue) / (maxDisplayValue - minDisplayValue);

            // clamp to [0, 1]
            if (Double.IsNaN(relativeValue))
                relativeValue = 0;
            else if (relativeValue > 1)
                relativeValue = 1;
            else if (relativeValue < 0)
                relativeValue = 0;

            return relativeValue;
        }

        /// <summary>
        /// Gets the real rectangle of a 2 points sel.
        /// </summary>
        /// <param name="sp1">Starting point.</param>
        /// <param name="sp2">Ending point.</param>
        /// <returns>Rectangle.</returns>
        private Rectangle GetClampedRectangle(Point sp1, Point sp2)
        {
            // Only the end point is clamped to the drawable area, so the start point is expected
            // to lie inside it already.
            if (sp2.X < 0)
            {
                sp2.X = 0;

            }
            else if (sp2.X > RealWidth - 1)
            {
                sp2.X = RealWidth - 1;
            }
            if (sp2.Y < 0)
            {
                sp2.Y = 0;
            }
            else if (sp2.Y > RealHeight - 1)
            {
                sp2.Y = RealHeight - 1;
            }
            // Width and height are plain differences, so the far edge pixel is not included.
            // Example: sp1 (10,5) and sp2 (3,-4) give sp2.Y = 0 and the rectangle (3,0,7,5).
            int width = Math.Abs(sp1.X - sp2.X);
            int height = Math.Abs(sp1.Y - sp2.Y);
            int X = Math.Min(sp1.X, sp2.X);
            int Y = Math.Min(sp1.Y, sp2.Y);
            Rectangle r = new Rectangle(X, Y, width, height);
            return r;
        }
        #endregion

        #endregion

        #region === GUI methods ===
        /// <summary>
        /// A thread safe approach to invalidate the imageBox
        /// </summary>
        public void InvokeInvalidateImage()
        {
            // BeginInvoke only posts the call to the UI thread, so the caller returns before the
            // invalidation happens.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new RefreshHandler(this.InvalidateImage));
            }
            else
            {
                InvalidateImage();
            }
        }

        /// <summary>
        /// A thread safe approach to refresh the imageBox
        /// </summary>
        public void InvokeRefreshImage()
        {
            // Refresh paints synchronously, unlike Invalidate, which only queues a paint. From
            // another thread it still runs later on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new RefreshHandler(this.RefreshImage));
            }
            else
            {
                RefreshImage();
            }
        }

        private void RefreshImage()
        {
            Refresh();
        }

        private void InvalidateImage()
        {
            Invalidate();
        }

        /// <summary>
        /// Draw the label of a channel on given graphics
        /// </summary>
        /// <param name="e">Graphics on which the label will be drawn.</param>
        /// <param name="row">Channel row index, range 0..N-1.</param>
        /// <param name="col">Channel column index, range 0..N-1.</param>
        private void DrawChannelLabel(Graphics e, int row, int col)
        {
            float chH;
            float chW;

            chH = ChannelHeight;

            chW = ChannelWidth;
            

            float startX, startY;

            bool isselected = IsChannelSelected(row, col);

            bool exist = IsChannelPresent(row, col);

            // The font scales with the cell width. With chW = 40, a selected cell gets 11.2, an
            // existing unselected one 12, and a non-existent unselected one 11.6.
            float fontHeight = 0.28f * chW;

            if (!isselected)
                fontHeight = exist ? 0.3f * chW : 0.29f * chW;


            Font font = new Font(FontFamily.GenericSansSerif, fontHeight, FontStyle.Regular);

            startX = col * chW;
            startY = row * chH;

            Color txtColor;

            // Existing channels get a text color that contrasts with their fill color.
            // Non-existent ones are always gray.
            if (IsChannelPresent(row, col))
                txtColor = GuiUtilities.GetBestContrastingColor(channelColors[row][col]);
            else
                txtColor = Color.Gray;
            
            Brush solidbrush = new SolidBrush(txtColor);

            
            string label = ManageChCoords.GetChannelLabel(this.labelingConventions, row, col);


            // measure message and calc middle alignment
            SizeF messageSize = TextRenderer.MeasureText(label, font);

            int correction = GetEdgeThickness();

            // Half of the edge thickness is added so the label centers inside the drawn border.
            // Example: chW 40, a text width of 20 and an edge of 2 place the text at startX + 11.
            float drawHorStartPos = (float)System.Math.Round(startX + (chW - messageSize.Width + correction) / 2);
            float drawVerStartPos = (float)System.Math.Round(startY + ((chH - messageSize.Height) / 2));

            
            e.DrawString(label, font, solidbrush, drawHorStartPos, drawVerStartPos);
            solidbrush.Dispose();
            font.Dispose();
        }

        /// <summary>
        /// Draw all the channel labels.
        /// </summary>
        /// <param name="g">Graphics on which the labels will be drawn.</param>
        private void DrawChannels(Graphics g)
        {  
            for (int i = 0; i < rowCount; ++i)
                for (int j = 0; j < columnCount; ++j)
                {
                    // Only selectable channels get a label.
                    if (IsChannelSelectable(i, j) == false) continue;
                    DrawChannelLabel(g, i, j);
                }
        }
        #endregion

        #region === Event & behavior methods ===
        #region === Event methods ===
        /// <summary>
        /// called (also) when enabled and disabled are changed to perform actual drawing DeviceImage
        /// </summary>
        /// <param name="e"></param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            // The image is invalidated so that changes to the enabled state show on the next
            // paint.
            InvalidateImage();
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// Will paint the DeviceImage.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The view transform is applied before drawing, so all drawing below works in unscaled
            // cell coordinates.
            e.Graphics.Transform = viewTransform;
            DrawCachedImage(e.Graphics);
        }

        /// <summary>
        /// Draw device image without handling events.
        /// The device bitmap is drawn first, then the channel labels when the channels are wide enough.
        /// </summary>
        /// <param name="g">Graphics on which the image will be drawn.</param>
        private void DrawCachedImage(Graphics g)
        {
            // The device bitmap is rebuilt on every paint. Labels are added only when the channels
            // are not narrow.
            Bitmap backgroundImage = BuildDeviceBitmap();
            g.DrawImage(backgroundImage, new Point(0, 0));
            if (!HasNarrowChannels())
            {
                DrawChannels(g);
            }
        }

        [Obsolete("TMP version")]
        public Bitmap GetDeviceImageScreenshotBitmapSelectedChs(int channelHeight, int channelWidth)
        {
            List<ChCoord> sels = new List<ChCoord>();
            for (int i = 0; i < rowCount; ++i)
                for (int j = 0; j < columnCount; ++j)
                {
                    if (IsChannelSelected(i, j) == false) continue;
                    sels.Add(new ChCoord(i + 1, j + 1));
                }
            ChCoord[] selsm = sels.ToArray();


            // data necessary for copying only indicated area 
            int height = 0; int width = 0;

            // Width and height count the distinct columns and rows among the selected channels,
            // not their span.
            List<int> differentCols = new List<int>();
            List<int> differentRows = new List<int>();


            for (int i = 0; i < selsm.Length; i++)
            {

                if (!differentCols.Contains(selsm[i].Col))
                {
                    differentCols.Add(selsm[i].Col);
                    width++;
                }

                if (!differentRows.Contains(selsm[i].Row))
                {
                    differentRows.Add(selsm[i].Row);
                    height++;
                }
            }

            // With no selected channel, null is returned.
            if (width != 0 && height != 0)
            {

                // The integer ratio scales each cell. For example, 8 columns with 3 distinct
                // selected columns give 8 / 3 = 2, which doubles channelWidth.
                channelWidth = channelWidth * (columnCount / width);
                channelHeight = channelHeight * (rowCount / height);



                // background creation
                Bitmap returnBitmap = new Bitmap(channelWidth * width, channelHeight * height, PixelFormat.Format32bppArgb);

                BitmapData returnBitmapData = returnBitmap.LockBits(new Rectangle(0, 0, returnBitmap.Width, returnBitmap.Height),
                                                                ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

                for (int i = 0; i < selsm.Length; i++)
                {
                    int row = differentRows.Count(r => r < selsm[i].Row);
                    int col = differentCols.Count(c => c < selsm[i].Col);
                    System.Drawing.Color actualColor = GetCellFillColor(selsm[i].Row - 1, selsm[i].Col - 1);
                    GraphicUtilities.DrawArea(returnBitmapData, col * channelWidth, (col + 1) * channelWidth - 1, row * channelHeight, (row + 1) * channelHeight - 1, actualColor);

                }

                // A light gray border is drawn around the whole image after the cells, so it
                // covers their outer pixels.
                GraphicUtilities.DrawRectangle(returnBitmapData, 0, returnBitmapData.Width - 1, 0, returnBitmapData.Height - 1, Color.LightGray);

                returnBitmap.UnlockBits(returnBitmapData);

                return (returnBitmap);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a screenshot of the device image with the electrodes of the arbitrarily defined dimensions
        /// </summary>
        /// <param name="channelHeight">the height of an electrode in the screenshot</param>
        /// <param name="channelWidth">the width of an electrode in the screenshot</param>
        /// <param name="includeSelectionEdges">Should the selected electrodes be surrounded by colored rim</param>
        /// <returns></returns>
        public Bitmap GetDeviceImageScreenshotBitmap(int channelHeight, int channelWidth, bool includeSelectionEdges)
        {
            // background creation
            Bitmap returnBitmap = BuildDeviceBitmap(channelHeight, channelWidth, false);
            DrawClusterColors(returnBitmap, channelHeight, channelWidth);
            // Without selection edges, the screenshot holds only cell fills and cluster colors.
            // With them, the layers follow the same order as the on-screen bitmap.
            if (includeSelectionEdges)
            {
                if (HighlightZOrderAboveSelection)
                {
                    DrawCellEdges(returnBitmap, channelHeight, channelWidth);
                }

                DrawSpikeEdges(returnBitmap, channelHeight, channelWidth);
                DrawHighlights(returnBitmap, channelHeight, channelWidth);
                DrawAreas(returnBitmap, channelHeight, channelWidth);

                if (!HighlightZOrderAboveSelection)
                {
                    DrawCellEdges(returnBitmap, channelHeight, channelWidth);
                }
            }
            return returnBitmap;
        }

        /// <summary>
        /// Draw background image.
        /// </summary>
        /// <returns>Bitmap used as background.</returns>
        private Bitmap BuildDeviceBitmap()
        {
            int channelHeight = ChannelHeight;
            int channelWidth = ChannelWidth;

            var workingImage = BuildDeviceBitmap(channelHeight, channelWidth, true);
            DrawClusterColors(workingImage, channelHeight, channelWidth);
            // Layers drawn later paint over earlier ones. Cell edges go either under or over the
            // spike frames, highlights and areas, depending on HighlightZOrderAboveSelection.
            if (HighlightZOrderAboveSelection)
            {
                DrawCellEdges(workingImage, channelHeight, channelWidth);
            }
            DrawSpikeEdges(workingImage, channelHeight, channelWidth);
            DrawHighlights(workingImage, channelHeight, channelWidth);
            DrawAreas(workingImage, channelHeight, channelWidth);
            if (!HighlightZOrderAboveSelection)
            {
                DrawCellEdges(workingImage, channelHeight, channelWidth);
            }

            // The drag-selection frame is drawn only while a selection is in progress, when start
            // and end differ, and only if the overlay is enabled. Screenshots never include it.
            if (selectionStart != selectionEnd)
            {
                if (drawOverlay == true)
                {
                    DrawHighlightFrame(workingImage);
                }
            }
            return workingImage;
        }

        /// <summary>
        /// Stores the channels showing spike activity and the time of the update
        /// </summary>
        public void SpikeDetectionEdgesUpdate(bool[][] spikeDetectionEdgeArrayTemp)
        {
            // The caller's array is kept by reference, so later changes the caller makes to it
            // show on the next paint. The timestamp starts the 500 ms display window used by
            // DrawSpikeEdges.
            activeChannelMask = spikeDetectionEdgeArrayTemp;
            spikeEdgesTime = DateTime.Now;
        }

        /// <summary>
        /// Draw the channels that show activity changes
        /// </summary>
        private void DrawSpikeEdges(Bitmap background, int channelHeight, int channelWidth)
        {
            // The array is read into a local copy for the null check.
            bool[][] localChannelsDetectionEdges = activeChannelMask;
            if (localChannelsDetectionEdges == null) return;

            //if too old data -- do not show
            var currentTime = DateTime.Now;
            var spanToTooLongActionsInMilliseconds = 500;
            var spanToTooLongActions = currentTime.Subtract(spikeEdgesTime);

            // Activity older than 500 ms is dropped. Clearing the mask makes later paints skip
            // this step until SpikeDetectionEdgesUpdate supplies a new one.
            if (spanToTooLongActions.TotalMilliseconds >= spanToTooLongActionsInMilliseconds)
            {
                activeChannelMask = null;
                return;
            }
           
            BitmapData bitmapData = background.LockBits(new Rectangle(0, 0, background.Width, background.Height),
                                                             ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            // Each active cell gets a 1-pixel frame in the spike-events color from the application
            // preferences.
            Color activityDetectionColor = AppPreferences.Instance.graphsSettings.spikeEventsColor;
            for (int i = 0; i < rowCount; ++i)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    if (activeChannelMask[i][j])
                    {
                        DrawCellFrame(bitmapData, channelHeight, channelWidth, i, j, 1, activityDetectionColor);
                    }
                }
            }

            background.UnlockBits(bitmapData);
        }
        #endregion
        #endregion
        #endregion
    }
}
