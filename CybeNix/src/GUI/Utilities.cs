using System;
using System.Drawing;
using System.Windows.Forms;

using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.GUI.UserControls;

namespace CybeNix.GUI
{
    /// <summary>
    /// Helpers that map channel coordinates to screen geometry on a DeviceImage and build its
    /// channel status matrix.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Get the array of positions on the screen for the provided channel coordenates
        /// </summary>
        /// <param name="deviceImage">Device image</param>
        /// <param name="chCoords"> Channel coordenates </param>
        /// <returns> Array of screen locations </returns>
        public static Point[] ChsScreenLocation(DeviceImage deviceImage, ChCoord[] chCoords)
        {
            // The result has the same length and order as the input. An empty array gives an empty
            // result.
            Point[] chsLocation = new Point[chCoords.Length];
            for (int i = 0; i < chCoords.Length; i++)
                chsLocation[i] = ChScreenLocation(deviceImage, chCoords[i]);

            return chsLocation;
        }

        /// <summary>
        /// Get the array of screen rectangle for the provided channel coordenates
        /// </summary>
        /// <param name="deviceImage">Device image</param>
        /// <param name="chCoords"> Channel coordenates </param>
        /// <returns> Array of screen rectangle </returns>
        public static Rectangle[] ChsScreenRectangle(DeviceImage deviceImage, ChCoord[] chCoords)
        {
            Rectangle[] chsLocation = new Rectangle[chCoords.Length];
            for (int i = 0; i < chCoords.Length; i++)
                chsLocation[i] = ChsScreenRectangle(deviceImage, chCoords[i]);

            return chsLocation;
        }

        /// <summary>
        /// Get the position on the screen for the provided channel coordenates
        /// </summary>
        /// <param name="deviceImage"> Device Image</param> 
        /// <param name="chCoord"> Channel coordenate </param>
        /// <returns> Screen position </returns>
        public static Point ChScreenLocation(DeviceImage deviceImage, ChCoord chCoord)
        {
            Point chLocation = deviceImage.GetChannelPositionTopLeft(chCoord);
            // Converts the top-left point from the image's client coordinates to screen
            // coordinates.
            return deviceImage.PointToScreen(chLocation);
        }
        /// <summary>
        /// Get the Screen rectangle for the provided channel coordenates
        /// </summary>
        /// <param name="chCoord"> Channel coordenate </param>
        /// <returns> Screen rectangle </returns>
        public static Rectangle ChsScreenRectangle(DeviceImage deviceImage, ChCoord chCoord)
        {
            Point chLocation = deviceImage.GetChannelPositionTopLeft(chCoord);
            // The cell size is the image size divided by the rows and columns using integer
            // division. Example: 300 px over 64 columns gives 4 px, and the leftover pixels are
            // dropped.
            Rectangle rect = new Rectangle(chLocation, new Size(deviceImage.Width / deviceImage.NumberOfColumns,
                deviceImage.Height / deviceImage.NumberOfRows));

            return deviceImage.RectangleToScreen(rect);
        }

        /// <summary>
        /// Create a device image status matrix based on Recorded channels, selectable channels, selected channels and stimulaiton electrodes 
        /// </summary>
        /// <param name="noOfRows"> Number of rows in the Device image</param>
        /// <param name="noOfCols"> Number of columns in the Device image</param>
        /// <param name="recChs"> Recorded channels </param>
        /// <param name="selableChs"> Selectable channels </param>
        /// <param name="selChs"> Selected channels </param>
        /// <param name="stimChs"> Stimulation electrodes </param>
        /// <param name="disabledChs"> Disabled channels </param>
        /// <returns> Matrix with channels status </returns>
        public static DeviceImage.ChannelStatus[,] CreateDeviceImageChsStatus(int noOfRows, int noOfCols,
            ChCoord[] recChs, ChCoord[] selableChs, ChCoord[] selChs, ChCoord[] stimChs, ChCoord[] disabledChs)
        {
            // Coordinates are 1-based. A Row or Col of 0, or one beyond the matrix size, throws
            // IndexOutOfRangeException. Null arrays are skipped. Each pass reads the status left
            // by the previous one, so the order of the passes matters.
            DeviceImage.ChannelStatus[,] deviceImageStatus = new DeviceImage.ChannelStatus[noOfRows, noOfCols];

            try
            {
                // initialization of default channel color
                for (int i = 0; i < noOfRows; i++)
                    for (int j = 0; j < noOfCols; j++)
                        deviceImageStatus[i, j] = DeviceImage.ChannelStatus.Created;

                // to set colors according to the input channel arrays
                int row, col;

                // to color the recorded channels
                if (recChs != null)
                {
                    for (int i = 0; i < recChs.Length; i++)
                    {
                        row = recChs[i].Row - 1;
                        col = recChs[i].Col - 1;
                        deviceImageStatus[row, col] = DeviceImage.ChannelStatus.Recorded;
                    }
                }
                // to color the selectable channels
                if (selableChs != null)
                {
                    for (int i = 0; i < selableChs.Length; i++)
                    {
                        row = selableChs[i].Row - 1;
                        col = selableChs[i].Col - 1;
                        // A channel becomes Selectable only if it was already Recorded. Otherwise
                        // it is set to Created.
                        deviceImageStatus[row, col] = deviceImageStatus[row, col] == DeviceImage.ChannelStatus.Recorded ?
                            DeviceImage.ChannelStatus.Selectable : DeviceImage.ChannelStatus.Created;
                    }
                }
                // to color the selected channels
                if (selChs != null)
                {
                    for (int i = 0; i < selChs.Length; i++)
                    {
                        row = selChs[i].Row - 1;
                        col = selChs[i].Col - 1;
                        // A Selectable channel becomes Selected. Any other channel in this list
                        // becomes Recorded, even one that was Created.
                        deviceImageStatus[row, col] = deviceImageStatus[row, col] == DeviceImage.ChannelStatus.Selectable ?
                             DeviceImage.ChannelStatus.Selected : DeviceImage.ChannelStatus.Recorded;
                    }
                }
                // to color the stimulation electrodes 
                if (stimChs != null)
                {
                    for (int i = 0; i < stimChs.Length; i++)
                    {
                        row = stimChs[i].Row - 1;
                        col = stimChs[i].Col - 1;
                        // Stimulating a Recorded or Selected channel gives RecordedAndStimulated.
                        // Any other status, including Selectable, becomes Stimulated.
                        deviceImageStatus[row, col] = deviceImageStatus[row, col] ==
                            DeviceImage.ChannelStatus.Recorded ||
                                deviceImageStatus[row, col] == DeviceImage.ChannelStatus.Selected ?
                                    DeviceImage.ChannelStatus.RecordedAndStimulated :
                                    DeviceImage.ChannelStatus.Stimulated;
                    }
                }
                // To set up an unexistence channel
                if (disabledChs != null)
                {
                    // This pass runs last, so NonExistent overrides every earlier status.
                    for (int i = 0; i < disabledChs.Length; i++)
                    {
                        row = disabledChs[i].Row - 1;
                        col = disabledChs[i].Col - 1;
                        deviceImageStatus[row, col] = DeviceImage.ChannelStatus.NonExistent;
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows the same exception with its stack trace intact.
                throw;
            }

            return deviceImageStatus;
        }

        /// <summary>
        /// Generates an area based on MEA rectangle and area color  
        /// </summary>
        /// <param name="rect"> Matrix with MEA coordinates</param>
        /// <param name="areaColor"> Color chosen for the Area </param>
        public static DeviceImage.Area MeaRectagleToArea(MeaRectangle rect, DeviceImage.AreaDrawType type, Color areaColor)
        {
            // The rectangle bounds are copied as they are, without any checks.
            DeviceImage.Area arr;

            arr = new DeviceImage.Area();
            arr.StartRow = rect.StartRow;
            arr.StopRow = rect.StopRow;
            arr.StartCol = rect.StartCol;
            arr.StopCol = rect.StopCol;
            arr.AreaDrawType = type;
            arr.Color = areaColor;

            return arr;
        }
    }
}
