using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CybeNix.Common;
using static CybeNix.Common.Utilities;

namespace CybeNix.GUI.UserControls
{
    public partial class DeviceImage : UserControl
    {
        /// <summary>
        /// Removes the recording or stimulating clusters from the channels with a given name.
        /// </summary>
        /// <param name="clusterNames">The names of the clusters to be removed.</param>
        public void RemoveClusters(string[] clusterNames)
        {
            // Each removal passes false so the color update, redraw and change event run once
            // after the loop instead of once per cluster. Each name is looked up afresh, so index
            // shifts from earlier removals don't matter. Unknown names are skipped.
            for (int j = 0; j < clusterNames.Length; j++)
            {
                string name = clusterNames[j];

                bool refreshChMap= false;
                this.RemoveClusterByName(name, refreshChMap);
            }

            this.UpdateStatusColor();
            this.InvalidateImage();

            // The event fires even when none of the names matched.
            if (this.clustersChangedHandler != null)
            {
                clustersChangedHandler(this, new ClustersChangedEventArgs(this.clusters.ToArray()));
            }
        }

        /// <summary>
        /// Removes the cluster named clusterName.
        /// </summary>
        /// <param name="clusterName"></param>
        private void RemoveClusterByName(string clusterName, bool refreshChMap)
        {
            int clusterIndex = this.GetClusterIndex(clusterName);

            // GetClusterIndex gives -1 for an unknown name, and the call then does nothing.
            if (clusterIndex != -1)
            {
                this.RemoveClusterAt(clusterIndex, refreshChMap);
            }
        }

        /// <summary>
        /// Removes the cluster that corresponds to clusterIndex.
        /// </summary>
        /// <param name="clusterIndex"></param>
        private void RemoveClusterAt(int clusterIndex, bool refreshChMap)
        {
            if ((clusterIndex < 0) || (clusterIndex >= clusters.Count))
                return;

            // Clearing runs before RemoveAt while clusterIndex still names this cluster, because
            // that index is what gets skipped when each channel is handed to another cluster.
            this.ClearClusterChannels(clusterIndex, false);

            clusters.RemoveAt(clusterIndex);
            this.RebuildClusterMap();

            if (!refreshChMap)
                return;

            this.UpdateStatusColor();
            this.InvalidateImage();

            if (this.clustersChangedHandler != null)
            {
                clustersChangedHandler(this, new ClustersChangedEventArgs(this.clusters.ToArray()));
            }
        }

        /// <summary>
        /// Applies the channel at the given 0-based row and column to the cluster with the specified index.
        /// </summary>
        /// <param name="clusterIndex">The cluster index.</param>
        /// <param name="rowIndex">The 0-based row index.</param>
        /// <param name="colIndex">The 0-based col index.</param>
        private void AssignChannelAt(int clusterIndex, int rowIndex, int colIndex)
        {
            // ChCoord is 1-based, so the 0-based indices are shifted by one.
            this.AssignChannelToCluster(clusterIndex, new ChCoord(rowIndex + 1, colIndex + 1));
        }

        /// <summary>
        /// Updates the cluster with the specified index, removing the corresponding ChCoord from chCoords.
        /// </summary>
        /// <param name="chCoords">The channel coordinates.</param>
        /// <param name="clusterIndex">The cluster index.</param>
        private void AssignChannelToCluster(int clusterIndex, ChCoord chCoords)
        {
            // With an out-of-range index nothing changes and no event is raised.
            if ((clusterIndex < 0) || (clusterIndex >= clusters.Count))
                return;

            ICluster cluster = clusters[clusterIndex];

            // If this cluster holds the coordinate, its map cell is first handed to another
            // cluster holding it, or cleared, before the coordinate is dropped below.
            if (cluster.Chs.Contains(chCoords))
            {
                this.RemoveChannelFromOtherClusters(clusterIndex, chCoords);
            }

            // Except drops the coordinate and, being a set operation, also any duplicate entries
            // already in Chs. It runs even if the coordinate wasn't there.
            cluster.Chs = cluster.Chs.Except(new ChCoord[] { chCoords }).ToArray();

            this.InvalidateImage();

            if (this.clustersChangedHandler != null)
            {
                clustersChangedHandler(this, new ClustersChangedEventArgs(this.clusters.ToArray()));
            }
        }

        /// <summary>
        /// Removes from a recording or stimulating cluster, the channels that are defined in chs and that correspond to that cluster.
        /// </summary>
        /// <param name="clusterIndex">Index of the cluster.</param>
        /// <param name="chs">The chs.</param>
        public void RemoveChannelsFromCluster(int clusterIndex, ChCoord[] chs)
        {
            if ((clusterIndex >= 0) && (clusterIndex < clusters.Count))
            {
                ICluster cluster = clusters[clusterIndex];

                // Only coordinates this cluster holds have their map cell reassigned; the others
                // keep their current cluster.
                Parallel.For(0, chs.Length, i =>
                {
                    if (cluster.Chs.Contains(chs[i]))
                        this.RemoveChannelFromOtherClusters(clusterIndex, chs[i]);
                });

                // Every coordinate in chs is dropped. Ones the cluster doesn't hold, and
                // duplicates in chs, have no effect.
                cluster.Chs = cluster.Chs.Except(chs).ToArray();
                this.InvalidateImage();

                if (this.clustersChangedHandler != null)
                {
                    clustersChangedHandler(this, new ClustersChangedEventArgs(this.clusters.ToArray()));
                }
            }
        }

        /// <summary>
        /// Removes from a recording or stimulating cluster, the channels that are defined in chs and that correspond to that cluster.
        /// </summary>
        /// <param name="clusterName">Name of the cluster.</param>
        /// <param name="chs">The chs.</param>
        public void RemoveChannelsFromCluster(string clusterName, ChCoord[] chs)
        {
            int clusterIndex = this.GetClusterIndex(clusterName);

            if (clusterIndex != -1)
            {
                this.RemoveChannelsFromCluster(clusterIndex, chs);
            }
        }

        /// <summary>
        /// Remove all the channels from a cluster.
        /// </summary>
        /// <param name="clusterIndex">Index of the cluster.</param>
        public void RemoveAllChannelsFromCluster(int clusterIndex)
        {
            this.ClearClusterChannels(clusterIndex, true);
        }

        /// <summary>
        /// Remove all the channels from a cluster.
        /// </summary>
        /// <param name="clusterName">Name of the cluster.</param>
        public void RemoveAllChannelsFromCluster(string clusterName)
        {
            int clusterIndex = this.GetClusterIndex(clusterName);

            if (clusterIndex != -1)
            {
                this.RemoveAllChannelsFromCluster(clusterIndex);
            }
        }
        
        /// <summary>
        /// Remove all the channels from a cluster.
        /// </summary>
        /// <param name="clusterIndex">Index of the cluster.</param>
        /// <param name="invalidateSelectedChannels">True to redraw the image and notify the change.</param>
        private void ClearClusterChannels(int clusterIndex, bool invalidateSelectedChannels)
        {
            // With an out-of-range index nothing changes and no event is raised.
            if ((clusterIndex < 0) || (clusterIndex >= clusters.Count))
                return;

            ICluster cluster = clusters[clusterIndex];

            for (int j = 0; j < cluster.Chs.Length; j++)
            {
                this.RemoveChannelFromOtherClusters(clusterIndex, cluster.Chs[j]);
            }

            // Emptied only after the loop, since the loop reads cluster.Chs.
            cluster.Chs = new ChCoord[0];

            // When false, the caller owns the redraw and the change event, as in RemoveClusterAt.
            if (!invalidateSelectedChannels)
                return;

            this.InvalidateImage();

            if (this.clustersChangedHandler != null)
            {
                clustersChangedHandler(this, new ClustersChangedEventArgs(this.clusters.ToArray()));
            }
        }

        /// <summary>
        /// Clears all channels from arrays that control recording and stimulating clusters.
        /// </summary>
        private void ResetClusterMap()
        {
            for (int i = 0; i < rowCount; i++)
            {
                sbyte[] channelIdsRow = channelIds[i];

                for (int j = 0; j < columnCount; j++)
                {
                    // -1 marks a channel with no cluster; any value of 0 or above is an index into
                    // clusters.
                    channelIdsRow[j] = -1;
                }
            }
        }

        /// <summary>
        /// Sets the channels from arrays.
        /// </summary>
        private void RebuildClusterMap()
        {
            this.ResetClusterMap();

            // Clusters are written in list order, so a channel held by several clusters ends with
            // the highest index. This is the same rule UpdateClusterIndex and
            // RemoveChannelFromOtherClusters keep.
            for (int i = 0; i < clusters.Count; i++)
            {
                ChCoord[] chCoords = clusters[i].Chs;

                for (int j = 0; j < chCoords.Length; j++)
                {
                    // ChCoord is 1-based. Each coordinate must lie within rowCount by columnCount,
                    // or the indexing throws.
                    sbyte[] channelIdsRow = channelIds[chCoords[j].Row - 1];
                    int chCol = chCoords[j].Col - 1;
                    // The map stores indices as sbyte, so cluster indices must stay within 0 to
                    // 127 to be stored as they are.
                    sbyte clusterIndex = (sbyte)i;
                    channelIdsRow[chCol] = clusterIndex;
                }
            }
            this.InvalidateImage();
        }

        /// <summary>
        /// Sets the last cluster to the cluster array at the index of the 
        /// specified channel coordinates - useful when you are only adding channels to the last element in the cluster list.
        /// </summary>
        /// <param name="chs">The channel coordinates.</param>
        private void MapChannelsToLastCluster(ChCoord[] chs)
        {
            for (int i = 0; i < chs.Length; i++)
            {
                sbyte[] channelIdsRow = channelIds[chs[i].Row - 1];
                int chCol = chs[i].Col - 1;
                // This overwrites whatever cluster the cell held. With an empty cluster list this
                // is -1, which marks the cells as having no cluster.
                sbyte clusterIndex = (sbyte)(clusters.Count - 1);

                channelIdsRow[chCol] = clusterIndex;
            }
        }

        /// <summary>
        /// Sets the ClusterIndex.
        /// </summary>
        /// <param name="newCluIndex">The new cluster index.</param>
        /// <param name="chCoords">The row/col.</param>
        private void UpdateClusterIndex(int newCluIndex, ChCoord chCoords)
        {
            // The write happens only when the cell is empty (-1) or holds a lower index, so the
            // highest-index cluster wins, as in RebuildClusterMap. Example: cell 2 with new index
            // 1 stays 2; cell 1 with new index 3 becomes 3.
            int currCluIndex = channelIds[chCoords.Row - 1][chCoords.Col - 1];

            // if the channel doesn't belong to a cluster or belongs to a cluster that appears earlier in the list, it changes the array.
            if ((currCluIndex >= newCluIndex) && (currCluIndex != -1))
            {
                // Leave the deepest cluster from the cluster list.
                return;
            }

            channelIds[chCoords.Row - 1][chCoords.Col - 1] = (sbyte)newCluIndex;
        }

        /// <summary>
        /// Sets the deepest cluster, other than the one with the given index, that contains 
        /// the channel coordinates (a coordinate can belong to more than one cluster simultaneously).
        /// </summary>
        /// <param name="clusterIndex">The cluster index to skip.</param>
        /// <param name="chCoords">The channel coordinates.</param>
        private void RemoveChannelFromOtherClusters(int clusterIndex, ChCoord chCoords)
        {
            // The map cell ends on the highest-index cluster, other than clusterIndex, that holds
            // the coordinate. A later hit overwrites an earlier one, and a miss clears the cell to
            // -1 only while no hit has been seen yet. Example: other clusters 0 and 2 hold the
            // channel and 1 doesn't, so the cell goes 0, stays 0, then becomes 2.
            bool chHasBeenFound = false;
            channelIds[chCoords.Row - 1][chCoords.Col - 1] = -1;

            for (int i = 0; i < clusters.Count; i++)
            {
                if (clusterIndex == i)
                    continue;

                bool chCoordsIsInCluster = clusters[i].Chs.Contains(chCoords);

                if (chCoordsIsInCluster)
                {
                    channelIds[chCoords.Row - 1][chCoords.Col - 1] = (sbyte)i;
                    chHasBeenFound = true;
                }
                else if (!chHasBeenFound)
                {
                    channelIds[chCoords.Row - 1][chCoords.Col - 1] = -1;
                }
            }
        }

        /// <summary>
        /// Gets the name of the cluster corresponding to the specified channel coordinates.
        /// </summary>
        /// <param name="chCoords">The channel coordinates.</param>
        /// <returns>Cluster name</returns>
        private string GetClusterNameAt(ChCoord chCoords)
        {
            // An empty string means no cluster; UpdateToolTip compares against "".
            string cluName = string.Empty;
            int cluIndex = channelIds[chCoords.Row - 1][chCoords.Col - 1];

            if (cluIndex != -1)
            {
                cluName = clusters[cluIndex].Name;
            }
            return cluName;
        }

        /// <summary>
        /// Returns true if the channels of the device image are too narrow to display a number in the corresponding area.
        /// </summary>
        /// <returns>True if the channel width is 16 or less; False otherwise</returns>
        private bool HasNarrowChannels()
        {
            // ChannelWidth is in pixels; 16 or less also turns off selection in
            // IsChannelSelectable.
            return (this.ChannelWidth <= 16);
        }

        /// <summary>
        /// Returns true if the channel label is shown, depending on the channel width and the user mode.
        /// </summary>
        /// <returns>True if the channel label is shown; False otherwise</returns>
        private bool IsChannelEditable(int rowIndex, int colIndex)
        {
            // With narrow channels, the label shows for every cell in layout definition and for
            // present cells in the other listed modes. With wide channels, it shows only in
            // ChannelValuesDisplay and only for present cells.
            if (this.HasNarrowChannels())
            {
                switch (userMode)
                {
                    case UserModes.DeviceLayoutDefinition:
                        return true;
                    case UserModes.RecordingChannelsDefinition:
                    case UserModes.StimulationChannelsDefinition:
                    case UserModes.RecordedChannelsSelection:
                    case UserModes.ClustersDefinition:
                    case UserModes.ChannelValuesDisplay:
                        return this.IsChannelPresent(rowIndex, colIndex);
                    default:
                        break;
                }

                return false;
            }

            switch (userMode)
            {
                case UserModes.ChannelValuesDisplay:
                    return this.IsChannelPresent(rowIndex, colIndex);

                case UserModes.DeviceLayoutDefinition:
                case UserModes.RecordingChannelsDefinition:
                case UserModes.StimulationChannelsDefinition:
                case UserModes.RecordedChannelsSelection:
                case UserModes.ClustersDefinition:
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the channel can be selected, depending on the channel width and the user mode.
        /// </summary>
        /// <returns>True if the channel can be selected; False otherwise</returns>
        private bool IsChannelSelectable(int rowIndex, int colIndex)
        {
            // Narrow channels are never selectable, whatever the mode.
            if (this.HasNarrowChannels())
                return false;

            switch (userMode)
            {
                case UserModes.DeviceLayoutDefinition:
                    return true;
                case UserModes.RecordingChannelsDefinition:
                case UserModes.StimulationChannelsDefinition:
                case UserModes.RecordedChannelsSelection:
                case UserModes.ClustersDefinition:
                    return this.IsChannelPresent(rowIndex, colIndex);
                case UserModes.ChannelValuesDisplay:
                    break;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the point lies on a channel that is displayed.
        /// </summary>
        /// <returns>True if the point lies on a displayed channel; False otherwise</returns>
        private bool IsPointOnChannel(Point point)
        {
            // The bounds are inclusive, so a point exactly at RealWidth or RealHeight still goes
            // on to GetChannelCoord.
            if (point.X < 0 || point.X > RealWidth)
                return false;
            if (point.Y < 0 || point.Y > RealHeight)
                return false;

            ChCoord chCoords = GetChannelCoord(point);

            return IsChannelActive(chCoords);
        }

        /// <summary>
        /// Returns true if the channel is displayed.
        /// </summary>
        /// <param name="chInfo">The channel coordinates.</param>
        /// <returns>True if the channel is displayed; False otherwise</returns>
        private bool IsChannelActive(ChCoord chInfo)
        {
            return IsChannelDisplayed(chInfo.Row - 1, chInfo.Col - 1);
        }

        /// <summary>
        /// Returns true if the channel is displayed, depending on the user mode.
        /// </summary>
        /// <param name="rowIndex">The 0-based row index.</param>
        /// <param name="colIndex">The 0-based col index.</param>
        /// <returns>True if the channel is displayed; False otherwise</returns>
        private bool IsChannelDisplayed(int rowIndex, int colIndex)
        {
            switch (userMode)
            {
                case UserModes.DeviceLayoutDefinition:
                    return true;
                case UserModes.RecordingChannelsDefinition:
                case UserModes.StimulationChannelsDefinition:
                case UserModes.ClustersDefinition:
                    return this.IsChannelPresent(rowIndex, colIndex);
                case UserModes.RecordedChannelsSelection:
                case UserModes.ChannelValuesDisplay:
                    // In these two modes a channel must be both recorded and selectable to be
                    // shown.
                    return this.IsChannelRecorded(rowIndex, colIndex) && this.IsChannelSelectableAt(rowIndex, colIndex);
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Shows the label of the channel under the mouse in the tooltip.
        /// </summary>
        private void UpdateToolTip()
        {
            Point point = this.PointToClient(Control.MousePosition);

            point = this.ToDevicePoint(point);

            // Negative device coordinates are clamped to 0 before the channel lookup; larger
            // values are passed as they are.
            if (point.X < 0)
                point.X = 0;

            if (point.Y < 0)
                point.Y = 0;

            ChCoord chCoords = this.GetChannelCoord(point.X, point.Y);                
            string cluName = GetClusterNameAt(chCoords);
            string caption;
            string heading;

            // heading is the tooltip heading and caption its body text. Example: a channel in
            // cluster "A" with label L gives heading L and body "A". A channel without a cluster
            // gives an empty heading and body L. When the label isn't shown, the body is just the
            // cluster name.
            if (IsChannelEditable(chCoords.Row-1, chCoords.Col-1))
            {
                if (cluName != "")
                {
                    heading = ManageChCoords.GetChannelLabel(this.labelingConventions, chCoords.Row - 1, chCoords.Col - 1);
                    caption = cluName;
                }
                else
                {
                    heading = "";
                    caption = ManageChCoords.GetChannelLabel(this.labelingConventions, chCoords.Row - 1, chCoords.Col - 1);
                }
            }
            else
            {
                heading = "";
                caption = cluName;
            }

            if (showingToolTipHandler != null)
            {
                ShowingToolTipEventArgs e = new ShowingToolTipEventArgs(toolTip, caption, chCoords);

                showingToolTipHandler(this, e);

                // A handler may set Title; null keeps heading. The body always
                // comes from e.Caption.
                this.toolTip.ToolTipTitle = e.Title != null ? e.Title : heading;
                this.toolTip.SetToolTip(this, e.Caption);
            }
            else
            {
                this.toolTip.ToolTipTitle = heading;
                this.toolTip.SetToolTip(this, caption);
            }
        }

        /// <summary>
        /// Gets the status of the row and column.
        /// </summary>
        /// <param name="rowIndex">The 0-based row index.</param>
        /// <param name="colIndex">The 0-based col index.</param>
        /// <returns>True if it is in bounds, False otherwise</returns>
        private bool IsWithinLayout(int rowIndex, int colIndex)
        {
            // Guards the jagged arrays; every Is... accessor checks this before indexing.
            if ((rowIndex >= 0) && (rowIndex < rowCount) &&
                (colIndex >= 0) && (colIndex < columnCount))
                    return true;

            return false;
        }

        /// <summary>
        /// Returns True if the channel is in bounds and exists.
        /// </summary>
        /// <param name="rowIndex">The 0-based row index.</param>
        /// <param name="colIndex">The 0-based col index.</param>
        /// <returns>True if the channel exists, False otherwise</returns>
        private bool IsChannelPresent(int rowIndex, int colIndex)
        {
            return (this.IsWithinLayout(rowIndex, colIndex) && this.channelExists[rowIndex][colIndex]);
        }

        /// <summary>
        /// Returns True if the channel exists and has been stimulated.
        /// </summary>
        /// <param name="rowIndex">The 0-based row index.</param>
        /// <param name="colIndex">The 0-based col index.</param>
        /// <returns>True if the channel exists and has been stimulated, False otherwise</returns>
        private bool IsChannelStimulated(int rowIndex, int colIndex)
        {
            return (this.IsWithinLayout(rowIndex, colIndex) && this.channelStimulated[rowIndex][colIndex]);
        }
        
        /// <summary>
        /// Returns True if the channel exists and has been recorded.
        /// </summary>
        /// <param name="rowIndex">The 0-based row index.</param>
        /// <param name="colIndex">The 0-based col index.</param>
        /// <returns>True if the channel exists and has been recorded, False otherwise</returns>
        private bool IsChannelRecorded(int rowIndex, int colIndex)
        {
            return (this.IsWithinLayout(rowIndex, colIndex) && this.channelRecorded[rowIndex][colIndex]);
        }

        /// <summary>
        /// Returns True if the channel exists and is selected.
        /// </summary>
        /// <param name="rowIndex">The 0-based row index.</param>
        /// <param name="colIndex">The 0-based col index.</param>
        /// <returns>True if the channel exists and is selected, False otherwise</returns>
        private bool IsChannelSelected(int rowIndex, int colIndex)
        {
            return (this.IsWithinLayout(rowIndex, colIndex) && this.channelSelected[rowIndex][colIndex]);
        }

        /// <summary>
        /// Returns True if the channel exists and can be selected.
        /// </summary>
        /// <param name="rowIndex">The 0-based row index.</param>
        /// <param name="colIndex">The 0-based col index.</param>
        /// <returns>True if it exists and can be selected, False otherwise</returns>
        private bool IsChannelSelectableAt(int rowIndex, int colIndex)
        {
            return (this.IsWithinLayout(rowIndex, colIndex) && this.channelSelectable[rowIndex][colIndex]);
        }

        /// <summary>
        /// Returns true if the cluster index of a specified channel coordinate is different than -1.
        /// </summary>
        /// <returns>true if the cluster index is different than -1; False otherwise</returns>
        private bool HasCluster(int rowIndex, int colIndex)
        {
            // There is no bounds check here; indices must already lie within the layout.
            return channelIds[rowIndex][colIndex] != -1;
        }

        /// <summary>
        /// Sets the color that represents the ChCoords of the device image that the user has selected.
        /// </summary>
        private void UpdateStatusColor()
        {
            // altPressed switches from the palette for cluster channels to the one for
            // user-selected channels. An unlisted mode returns and leaves defaultColor unchanged.
            if (!altPressed)
            {
                // Color of the channel coordinates from the last cluster of the cluster list.
                switch (userMode)
                {
                    case UserModes.RecordingChannelsDefinition:
                        defaultColor = Color.DarkGreen;
                        break;
                    case UserModes.StimulationChannelsDefinition:
                        defaultColor = Color.Red;
                        break;
                    case UserModes.ChannelValuesDisplay:
                        defaultColor = Color.Orange;
                        break;
                    case UserModes.ClustersDefinition:
                        // Blue when there are no clusters; otherwise the color of the last
                        // cluster, which is the one MapChannelsToLastCluster maps new channels to.
                        defaultColor = clusters.IsNullOrEmpty()? Color.Blue : clusters[clusters.Count - 1].Color;
                        break;
                    case UserModes.DeviceLayoutDefinition:
                        defaultColor = Color.Gray;
                        break;
                    case UserModes.RecordedChannelsSelection:
                        defaultColor = Color.Blue;
                        break;
                    default:
                        return;
                }
            }
            else
            {
                // Color of the channel coordinates that the user has selected.
                switch (userMode)
                {
                    case UserModes.RecordingChannelsDefinition:
                    case UserModes.StimulationChannelsDefinition:
                        defaultColor = Color.DarkGray;
                        break;
                    case UserModes.ClustersDefinition:
                        defaultColor = Color.Orange;
                        break;
                    case UserModes.ChannelValuesDisplay:
                        defaultColor = Color.Blue;
                        break;
                    case UserModes.DeviceLayoutDefinition:
                        defaultColor = Color.Red;
                        break;
                    case UserModes.RecordedChannelsSelection:
                        defaultColor = Color.Orange;
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Returns the coordinates of all the channels of the layout.
        /// </summary>
        /// <returns>The coordinates of all the channels of the layout.</returns>
        private ChCoord[] CreateAllChannelCoords()
        {
            // Coordinates are row-major and 1-based: a 2 by 3 layout gives (1,1), (1,2), (1,3),
            // (2,1), (2,2), (2,3).
            ChCoord[] chCoords = new ChCoord[rowCount * columnCount];
            int index = 0;

            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    chCoords[index] = new ChCoord(i+1, j+1);
                    index++;
                }
            }
            return chCoords;
        }        

        /// <summary>
        /// Gets the table layout.
        /// </summary>
        /// <returns>The table layout <see cref="CybeNix.Common.TableLayout"/></returns>
        public TableLayout GetTableLayout()
        {
            return new TableLayout(rowCount, columnCount);
        }

        /// <summary>
        /// Changes the layout dimensions.
        /// </summary>
        /// <param name="numberOfRows">The number of rows.</param>
        /// <param name="numberOfColumns">The number of columns.</param>
        public void ChangeLayoutDimensions(int numberOfRows, int numberOfColumns)
        {
            // All per-channel arrays are reallocated, so every flag, value, highlight and cluster
            // mapping of the previous layout is lost. The clusters list itself is not touched
            // here.
            this.rowCount = numberOfRows;
            this.columnCount = numberOfColumns;

            this.channelExists = new bool[rowCount][];
            this.channelRecorded = new bool[rowCount][];
            this.channelStimulated = new bool[rowCount][];
            this.channelSelected = new bool[rowCount][];
            this.channelSelectable = new bool[rowCount][];
            this.channelHighlighted = new bool[rowCount][];
            this.channelHighlighted2 = new bool[rowCount][];
            this.displayedValues = new double[rowCount][];
            this.channelColors = new System.Drawing.Color[rowCount][];
            this.channelIds = new sbyte[rowCount][];
            this.gridValues = new short[rowCount][];

            for (int i = 0; i < rowCount; i++)
            {
                this.channelExists[i] = new bool[columnCount];
                this.channelRecorded[i] = new bool[columnCount];
                this.channelStimulated[i] = new bool[columnCount];
                this.channelSelected[i] = new bool[columnCount];
                this.channelSelectable[i] = new bool[columnCount];
                this.channelHighlighted[i] = new bool[columnCount];
                this.channelHighlighted2[i] = new bool[columnCount];
                this.displayedValues[i] = new double[columnCount];
                this.channelColors[i] = new System.Drawing.Color[columnCount];
                this.channelIds[i] = new sbyte[columnCount];
                this.gridValues[i] = new short[columnCount];
            }

            this.lastSelectedCoords = new ChCoord[0];

            this.DestroyAllChannels();

            this.highlightedCoords = new ChCoord[0];
            this.highlightedCoords2 = new ChCoord[0];

            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    this.channelExists[i][j] = false;
                    this.channelRecorded[i][j] = false;
                    this.channelStimulated[i][j] = false;
                    this.channelSelected[i][j] = false;
                    // The explicit fill matters for the non-false defaults. New sbyte and short
                    // arrays start at 0, which in channelIds would mean cluster 0, and channels
                    // must start selectable.
                    this.channelSelectable[i][j] = true;
                    this.channelHighlighted[i][j] = false;
                    this.channelHighlighted2[i][j] = false;
                    this.displayedValues[i][j] = 0;
                    this.channelIds[i][j] = -1;
                    this.gridValues[i][j] = -1;
                }
            }

            // Example: ChannelWidth 20 and 8 rows give a height of 161.
            this.Height = ((ChannelWidth * rowCount) + 1);

            this.InvalidateImage();
        }

        /// <summary>
        /// Adjusts the size of the image.
        /// </summary>
        private void ResizeToFit()
        {
            int width = this.Width;
            int height = this.Height;

            // With a non-zero maxSize the grid is fitted inside it, using the tighter of the two
            // per-channel sizes. rowCount and columnCount must be non-zero here. Example: maxSize
            // 300x400 with 10 rows and 10 columns gives chWidth 29 and chHeight 39, so width is
            // 300 and height is 300 / 10 * 10 + 1 = 301.
            if ((maxSize.Width != 0) && (maxSize.Height != 0))
            {
                int chWidth = (maxSize.Width - 1) / columnCount;
                int chHeight = (maxSize.Height - 1) / rowCount;
                
                if (chWidth < chHeight)
                {
                    width = maxSize.Width;
                    height = (maxSize.Width / columnCount * rowCount) + 1;
                }
                else
                {
                    width = (maxSize.Height / rowCount * columnCount) + 1;
                    height = maxSize.Height;
                }
            }
            else
            {
                // Without maxSize, the dimension that changed since the last call drives the
                // other. If both changed, the height block runs last and wins.
                if (lastSize.Width != this.Width)
                {
                    width = this.Width;
                    height = (ChannelWidth * rowCount) + 1;
                }

                if (lastSize.Height != this.Height)
                {
                    width = (ChannelHeight * columnCount) + 1;
                    height = this.Height;
                }
            }

            // lastSize is stored before Size is set, so a call made while the new size is being
            // applied sees no change and keeps it.
            this.lastSize = new Size(width, height);

            this.Size = new Size(width, height);
        }

        /// <summary>
        /// Updates the array that contains the displayed values for each channel on the image.
        /// </summary>
        /// <param name="newDisplayedValues">The new displayed values.</param>
        public void SetDisplayedValues(double[][] newDisplayedValues)
        {
            // The call is silently ignored when the array is null, when this control has no rows,
            // or when the row count or first-row length differs. The lengths of the other rows
            // aren't checked. The array is kept by reference, not copied.
            if ((newDisplayedValues != null)
               && (displayedValues.Length != 0))
            {
                int dyOldLength = this.displayedValues.Length;
                int newDisplayedValuesLength = newDisplayedValues.Length;

                if (dyOldLength != newDisplayedValuesLength)
                    return;

                if (displayedValues[0].Length == newDisplayedValues[0].Length)
                {
                    this.displayedValues = newDisplayedValues;
                    this.InvokeRefreshImage();                   
                }
            }
        }

        /// <summary>
        /// Highlights a set of channels with a color.
        /// </summary>
        /// <param name="chCoords">The row/col.</param>
        public void HighlightChannels(ChCoord[] chCoords)
        {
            // The previous set is cleared before the new one is marked, so a coordinate in both
            // stays highlighted. An empty array clears all highlights. Coordinates must lie within
            // the layout.
            for (int i = 0; i < this.highlightedCoords.Length; i++)
            {
                int row = this.highlightedCoords[i].Row - 1;
                int col = this.highlightedCoords[i].Col - 1;

                channelHighlighted[row][col] = false;
            }

            for (int i = 0; i < chCoords.Length; i++)
            {
                int row = chCoords[i].Row - 1;
                int col = chCoords[i].Col - 1;

                channelHighlighted[row][col] = true;
            }

            this.InvokeInvalidateImage();

            // The caller's array is kept, not copied, and it is what the next call clears.
            // Changing it in between changes which cells get cleared.
            this.highlightedCoords = chCoords;
        }

        /// <summary>
        /// Highlights two related channels with the predefined color.
        /// </summary>
        /// <param name="chCoords">The row/col.</param>
        public void Highlight2Channels(ChCoord[] chCoords)
        {
            // Same rules as HighlightChannels, applied to the second highlight set.
            for (int i = 0; i < this.highlightedCoords2.Length; i++)
            {
                int row = this.highlightedCoords2[i].Row - 1;
                int col = this.highlightedCoords2[i].Col - 1;

                channelHighlighted2[row][col] = false;
            }

            for (int i = 0; i < chCoords.Length; i++)
            {
                int row = chCoords[i].Row - 1;
                int col = chCoords[i].Col - 1;

                channelHighlighted2[row][col] = true;
            }

            this.InvokeInvalidateImage();

            this.highlightedCoords2 = chCoords;
        }

        /// <summary>
        /// Highlights all the channel coordinates defined in Area.
        /// </summary>
        /// <param name="areas">The areas.</param>
        public void HighlightArea(Area[] areas)
        {
            // Replaces the previous areas; the array is kept, not copied.
            this.areas = areas;
            this.InvokeInvalidateImage();
        }

        /// <summary>
        /// Sets the status of the channel.
        /// </summary>
        /// <param name="rowIndex">The 0-based row index.</param>
        /// <param name="colIndex">The 0-based col index.</param>
        /// <param name="channelStatus">The channel status.</param>
        private void SetChannelStatusAt(int rowIndex, int colIndex, ChannelStatus channelStatus)
        {
            // When the control is not modifiable the call is ignored, and selectionChanged is left
            // untouched.
            if (this.isModifiable)
            {
                bool before = this.channelSelected[rowIndex][colIndex];

                switch (channelStatus)
                {
                    case ChannelStatus.NonExistent:
                        this.channelExists[rowIndex][colIndex] = false;
                        this.channelRecorded[rowIndex][colIndex] = false;
                        this.channelStimulated[rowIndex][colIndex] = false;
                        this.channelSelectable[rowIndex][colIndex] = false;
                        this.channelSelected[rowIndex][colIndex] = false;
                        break;
                    case ChannelStatus.Created:
                        this.channelExists[rowIndex][colIndex] = true;
                        this.channelRecorded[rowIndex][colIndex] = false;
                        this.channelStimulated[rowIndex][colIndex] = false;
                        this.channelSelectable[rowIndex][colIndex] = false;
                        this.channelSelected[rowIndex][colIndex] = false;
                        break;
                    case ChannelStatus.Recorded:
                        this.channelExists[rowIndex][colIndex] = true;
                        this.channelRecorded[rowIndex][colIndex] = true;
                        this.channelStimulated[rowIndex][colIndex] = false;
                        this.channelSelectable[rowIndex][colIndex] = false;
                        this.channelSelected[rowIndex][colIndex] = false;
                        break;
                    // Stimulated and RecordedAndStimulated only set flags; selectable and selected
                    // keep their previous values. Selectable likewise leaves selected as it was.
                    case ChannelStatus.Stimulated:
                        this.channelExists[rowIndex][colIndex] = true;
                        this.channelStimulated[rowIndex][colIndex] = true;
                        break;
                    case ChannelStatus.RecordedAndStimulated:
                        this.channelExists[rowIndex][colIndex] = true;
                        this.channelRecorded[rowIndex][colIndex] = true;
                        this.channelStimulated[rowIndex][colIndex] = true;
                        break;
                    case ChannelStatus.Selectable:
                        this.channelExists[rowIndex][colIndex] = true;
                        this.channelRecorded[rowIndex][colIndex] = true;
                        this.channelSelectable[rowIndex][colIndex] = true;
                        break;
                    case ChannelStatus.Selected:
                        this.channelExists[rowIndex][colIndex] = true;
                        this.channelRecorded[rowIndex][colIndex] = true;
                        this.channelSelectable[rowIndex][colIndex] = true;
                        this.channelSelected[rowIndex][colIndex] = true;
                        break;
                    default:
                        break;
                }

                // selectionChanged is true only if this call changed the selected flag.
                // SetChannelsStatus overwrites it for each coordinate, so after a batch it
                // reflects only the last coordinate.
                this.selectionChanged = (before != this.channelSelected[rowIndex][colIndex]);
            }
        }

        /// <summary>
        /// Sets the status of the channels.
        /// </summary>
        /// <param name="channelCoords">The coordinates.</param>
        /// <param name="channelStatus">The channel status.</param>
        public void SetChannelsStatus(ChCoord[] channelCoords, ChannelStatus channelStatus)
        {
            // Coordinates are 1-based and must lie within the layout, since SetChannelStatusAt
            // does no bounds check.
            for (int i = 0; i < channelCoords.Length; i++)
            {
                int rowIndex = channelCoords[i].Row - 1;
                int colIndex = channelCoords[i].Col - 1;

                this.SetChannelStatusAt(rowIndex, colIndex, channelStatus);
            }

            this.Invalidate();
        }
    }
}
