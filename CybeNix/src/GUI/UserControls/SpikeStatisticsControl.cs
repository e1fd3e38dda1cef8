/*
 * Computes and shows per-channel spike statistics after spike detection: spike count, mean firing
 * rate (spikes per second of recording) and mean ISI. These are shown in a grid, a device image
 * colored by the chosen statistic, a descending curve, and a summary list with overall, in-range
 * and per-cluster rows. Redraw fetches the detected channels and DisplayChannelSpikeValue fills
 * the index-aligned chCoords, fr and isiMean arrays and the table. PostUserClusters and
 * BuildDeviceImage then render from those arrays, and Redraw_proc repeats only that rendering when
 * settings or clusters change. Initialize has to run before any redraw, since every drawing path
 * dereferences deviceControl and dt. Grid, image and CommandsControl selections are kept in step
 * by detaching the opposite handler while one view updates the others.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CybeNix.Configurations;
using CybeNix.Common;
using CybeNix.DataStorage;
using CybeNix.DataProcessing;
using CybeNix.Diagnostic;
using ZedGraph;
using static CybeNix.Common.Utilities;
using System.ComponentModel;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// Represents the graphic control related to the Firing Rate Analysis Tab within Analysis Tool.
    /// </summary>
    public class SpikeStatisticsControl : AnalysisControlBase
    {

        #region Private fields

        /// <summary>
        /// Owning device control, assigned in Initialize; it supplies recording layout, results and
        /// the current channel selection.
        /// </summary>
        private DeviceControl deviceControl = null;
        /// <summary>
        /// Clone of the user SST settings taken at the last draw; SettingsEqual against the live
        /// settings decides whether a re-render is due.
        /// </summary>
        private SstSettings settings;

        /// <summary>
        /// Channels on which peak detection ran; stays null until Redraw finds results, which
        /// Redraw_proc and PostUserClusters check before drawing.
        /// </summary>
        private ChCoord[] chCoords;
        /// <summary>
        /// Per-channel mean ISI and firing rate, both indexed like chCoords, so index i of each
        /// array refers to chCoords[i].
        /// </summary>
        private double[] isiMean;
        private double[] fr;
        /// <summary>
        /// Backing table of the grid, keyed by ChCoord so SelectCorrespondingRows can test
        /// membership with Rows.Contains.
        /// </summary>
        private DataTable dt;
        // True while the grid's own selection is handed to the other views.
        private bool gridSelectionChanging;

        private IContainer components;
        
        private SplitContainerBrw sstHorizSplitContainerBrw;// Horizontal Split Container
        private SplitContainerBrw sstVert1SplitContainerBrw;// Vertical Split Container
        private DeviceImage sstDeviceImage;
        private ColorScaleImage sstColorScaleImage;
        private SplitContainerBrw sstVert2SplitContainerBrw;// Vertical Split Container
        private DataGridView sstDataGridView;
        private ListView sstListView;
        /// <summary>
        /// The list view adds these headers in the order 1, 7, 2, 5, 6, 3, 4, which is the order of
        /// the strings in each row built by PostUserClusters: item, total, in range, over, below,
        /// MFR, mean ISI.
        /// </summary>
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader3;
      
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader7;
      

        #endregion

        #region Constructor
        /// <summary>
        /// Builds only the child controls; no data is drawn until Initialize has attached a device
        /// control.
        /// </summary>
        public SpikeStatisticsControl()
        {
            InitializeComponent();
        }
        #endregion


        #region Private Properties

        /// <summary>
        /// Gets a value indicating whether the control is visible and active (that is, the selected analysis tab page uses this analysis control).
        /// </summary>
        private bool IsActive
        {
            // True only when the device control is active and its selected analysis tab is this
            // control's page.
            get { return deviceControl.Active && deviceControl.SelectedAnalysisTabPage == AnalysisPage.SpikeStatisticsTabPage; }
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Gets the <see cref="CybeNix.Configurations.SstSettings">SstSettings</see> for this control.
        /// </summary>
        public SstSettings Settings
        {
            // Null until the control first becomes visible or a relevant settings change arrives.
            get { return settings; }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Performs initialization actions. Must be called immediately after construction.
        /// </summary>
        /// <param name="deviceControl">The top level user control where this object is assigned to.</param>
        public void Initialize(DeviceControl deviceControl)
        {
            this.deviceControl = deviceControl;
            // Forces the first VisibleChanged to run the full Redraw rather than only re-rendering
            // arrays that do not exist yet.
            invalidated = true;
            // The table and grid columns are built before the handlers are attached, because the
            // results handler can reach Redraw, which clears dt.
            InitializeDataTable();

            ClustersControl.Instance.ClustersChanged += new ClustersControl.ClustersChangedEventHandler(ClustersControl_ClustersChanged);
            SettingsControl.Instance.SettingsChanged += new SettingsControl.SettingsChangedEventHandler(SettingsControl_SettingsChanged);
            deviceControl.MeaResults.ResultsChanged += new CybeNix.DataStorage.MeaResults.ResultsChangedEventHandler(MeaResults_ResultsChanged);
        }

        /// <summary>
        /// Use this method when there's the need to change the status of the channels also in this analysis control (for example when a selection to the channels is done in another analysis control).
        /// </summary>
        /// <param name="selectableChCoords">The selectable channels of the array.</param>
        /// <param name="selectedChCoords">The selected channels of the array.</param>
        public void UpdateChannelsStatus(ChCoord[] selectableChCoords, ChCoord[] selectedChCoords)
        {
            // Replaces only the status drawn on the device image, using the chip layout size and
            // the recorded channels; grid rows and CommandsControl are left as they are.
            sstDeviceImage.SetChannelsStatus(Utilities.CreateDeviceImageChsStatus(deviceControl.MeaRecInfo.MeaChip.LayoutNRows, deviceControl.MeaRecInfo.MeaChip.LayoutNCols,
                deviceControl.MeaRecInfo.AllRecChs, selectableChCoords, selectedChCoords, null, null));           
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Redraws the statistics and the device image from the already computed values.
        /// </summary>
        private void Redraw_proc()
        {
            // Nothing has been computed until Redraw has found peak-detection results.
            if (chCoords == null)
                return;

            // Defines the isolated clusters and adds them to the list (from user cluster addition).
            PostUserClusters(deviceControl.MeaResults.UserClusters);           
            
            // Sets each channel grid on the basis of the selected type.
            BuildDeviceImage();
        }

        /// <summary>
        /// Posts information about user defined clusters within Analisis Tool, and also updates statistics.
        /// </summary>
        /// <param name="userClusters">Clusters defined within Cluster Tool that user has chosen to add to the results of any performed analisis on indicated device.</param>
        private void PostUserClusters(params UserCluster[] userClusters)
        {
            // This method is also reached from ClustersChanged, which can arrive before any Redraw
            // has computed the arrays.
            if (chCoords == null)
                return;

            // Thresholds are read from the live user settings, not from the settings snapshot, so
            // counts follow the current values.
            double highThrFr = UserSettings.Instance.sstSettings.highThrFr;
            double  lowThrFr = UserSettings.Instance.sstSettings.lowThrFr;
            double highThrIsi = UserSettings.Instance.sstSettings.highThrIsi;
           double   lowThrIsi = UserSettings.Instance.sstSettings.lowThrIsi;

            // Initialize counters
            double overallMeanFiringRate = 0;
            // Overall sums cover every channel whatever its range and are later divided by
            // chCoords.Length.
            double overallMeanISI = 0;

            // Each channel falls into exactly one of the three counters, so in + over + below
            // equals chCoords.Length.
            int belowRangeChannels = 0;
            int overRangeChannels = 0;
            double inRangeMeanFiringRate = 0;
            double inRangeIsiMean = 0;
            int inRangeChannels = 0;

            // These lists are handed to the settings panel once classification is done.
            List<ChCoord> inRangeChCoords = new List<ChCoord>();
            List<ChCoord> outRangeChCoords = new List<ChCoord>();

            // User Clusters

            double[] channelsMeanFiringRate = new double[0];
            // Per-cluster arrays stay empty when there are no clusters, so the inner loops over
            // channelsIsiMean.Length never run and userClusters is never indexed.
            double[] channelsIsiMean = new double[0];
            int[] channelsInRange = new int[0];
            int[] channelsBelowRange = new int[0];
            int[] channelsOverRange = new int[0];

            if (userClusters != null && userClusters.Length > 0)
            {
                channelsMeanFiringRate = new double[userClusters.Length];
                channelsIsiMean = new double[userClusters.Length];
                channelsInRange = new int[userClusters.Length];
                channelsBelowRange = new int[userClusters.Length];
                channelsOverRange = new int[userClusters.Length];
            }

            // Counts channels within, above and below range, depending
            // if stats are grouped according to firing rates or the isi mean
            // and also builds a list of the in-range and out-range channels

            if (UserSettings.Instance.sstSettings.spikeStatType == SpikeStatType.Mfr)
            {
                // MFR mode classifies each channel by its firing rate; for example, with
                // thresholds 0.1 and 40, a rate of 0.1 is in range, 0.05 is below, and 40.5 is
                // over.
                for (int i = 0; i < chCoords.Length; i++)
                {
                    overallMeanISI += isiMean[i];
                    overallMeanFiringRate += fr[i];

                    // Both bounds are inclusive, so values equal to a threshold count as in range.
                    if (fr[i] >= lowThrFr && fr[i] <= highThrFr)
                    {
                        inRangeMeanFiringRate += fr[i];
                        inRangeIsiMean += isiMean[i];
                        inRangeChannels++;
                        inRangeChCoords.Add(chCoords[i]);
                    }
                    else if (fr[i] < lowThrFr)
                    {
                        belowRangeChannels++;
                        outRangeChCoords.Add(chCoords[i]);
                    }
                    else
                    {
                        overRangeChannels++;
                        outRangeChCoords.Add(chCoords[i]);
                    }

                    // Each channel is checked against every cluster, so a channel belonging to
                    // several clusters is added to each of them.
                    for (int j = 0; j < channelsIsiMean.Length; j++)
                    {

                        if ((userClusters[j].Chs.Contains(chCoords[i])))
                        {
                            channelsIsiMean[j] += isiMean[i];
                            channelsMeanFiringRate[j] += fr[i];

                            if (fr[i] >= lowThrFr && fr[i] <= highThrFr)
                            {
                                channelsInRange[j]++;
                            }
                            else if (fr[i] < lowThrFr)
                            {
                                channelsBelowRange[j]++;
                            }
                            else
                            {
                                channelsOverRange[j]++;
                            }
                        }
                    }
                }
            }
            // Otherwise, if statistics are grouped and done according to the mean isi, let's set or initialize some variables
            else
            {

                // ISI mode has the same structure, but classifies by mean ISI; both sums are still
                // accumulated for every channel.
                for (int i = 0; i < chCoords.Length; i++)
                {
                    overallMeanFiringRate += fr[i];
                    overallMeanISI += isiMean[i];

                    // Inclusive bounds here too, using the ISI thresholds.
                    if (isiMean[i] >= lowThrIsi && isiMean[i] <= highThrIsi)
                    {
                        inRangeMeanFiringRate += fr[i];
                        inRangeIsiMean += isiMean[i];
                        inRangeChannels++;
                        inRangeChCoords.Add(chCoords[i]);
                    }
                    else if (isiMean[i] < lowThrIsi)
                    {
                        belowRangeChannels++;
                        outRangeChCoords.Add(chCoords[i]);
                    }
                    else
                    {
                        overRangeChannels++;
                        outRangeChCoords.Add(chCoords[i]);
                    }

                    for (int j = 0; j < channelsIsiMean.Length; j++)
                    {
                        if ((userClusters[j].Chs.Contains(chCoords[i])))
                        {
                            channelsIsiMean[j] += isiMean[i];
                            channelsMeanFiringRate[j] += fr[i];

                            if (isiMean[i] >= lowThrIsi && isiMean[i] <= highThrIsi)
                            {
                                channelsInRange[j]++;
                            }
                            else if (isiMean[i] < lowThrIsi)
                            {
                                channelsBelowRange[j]++;
                            }
                            else
                            {
                                channelsOverRange[j]++;
                            }
                        }
                    }
                }
            }

            // Publishes the in-range and out-of-range channel sets to the settings panel.
            SettingsControl.Instance.SstPanel.InRangeChCoords = inRangeChCoords.ToArray();
            SettingsControl.Instance.SstPanel.OutRangeChCoords = outRangeChCoords.ToArray();

            // Every call rebuilds the whole list from scratch.
            sstListView.Items.Clear();

            // Add statistics per row

            ListViewItem item;

            // Total

            string[] arr1 = { "All Channels", chCoords.Length.ToString(), inRangeChannels.ToString(), overRangeChannels.ToString(), belowRangeChannels.ToString(), Math.Round(overallMeanFiringRate / chCoords.Length, 2).ToString(), Math.Round(overallMeanISI / chCoords.Length, 2).ToString() };
            // The overall means are sums divided by the channel count; for example, rates of 2, 4
            // and 6 give 4. With no channels, 0.0/0 yields NaN.
            item = new ListViewItem(arr1, sstListView.Groups["sstOverallStatListViewGroup"]);
            sstListView.Items.Add(item);

            // Within Range - Total

            string[] arr2 = { "In-Range Channels", inRangeChannels.ToString(), inRangeChannels.ToString(), "0", "0", Math.Round(inRangeMeanFiringRate / inRangeChannels, 2).ToString(), Math.Round(inRangeIsiMean / inRangeChannels, 2).ToString() };
            // The in-range row repeats its count as both total and in range, and its over and
            // below columns are fixed at "0". With no in-range channels its means come out NaN.
            item = new ListViewItem(arr2, sstListView.Groups["sstOverallStatListViewGroup"]);
            sstListView.Items.Add(item);

            // Clusters

            for (int i = 0; i < channelsIsiMean.Length; i++)
            {
                // Cluster means are divided by the cluster's own channel count, not by how many of
                // its channels were detected; for example, 4 channels, 3 of them detected with
                // rates 2, 3 and 4, give 9/4 = 2.25.
                if (userClusters[i].Chs.Length != 0)
                {
                    string[] arr = { userClusters[i].Name, userClusters[i].Chs.Length.ToString(), channelsInRange[i].ToString(), channelsOverRange[i].ToString(), channelsBelowRange[i].ToString(), Math.Round(channelsMeanFiringRate[i] / userClusters[i].Chs.Length, 2).ToString(), Math.Round(channelsIsiMean[i] / userClusters[i].Chs.Length, 2).ToString() };
                    item = new ListViewItem(arr, sstListView.Groups["sstChsListStatListViewGroup"]);
                }
                else
                {
                    // A cluster without channels gets a placeholder row instead of a division by
                    // zero.
                    string[] arr = { userClusters[i].Name, "0", "0", "0", "-", "-" };
                    item = new ListViewItem(arr, sstListView.Groups["sstChsListStatListViewGroup"]);
                }
                sstListView.Items.Add(item);
            }
        }

        /// <summary>
        /// Fills a layout-sized matrix with the selected statistic, sets the image and color scale
        /// ranges to the thresholds, pushes the channel status, and rebuilds the sorted curve.
        /// </summary>
        private void BuildDeviceImage()
        {
            // Matrix dimensions are the chip layout; cells with no detected channel keep the value
            // 0.
            double[][] deviceMatrix = new double[deviceControl.MeaRecInfo.MeaChip.LayoutNRows][];

            for (int i = 0; i < deviceMatrix.Length; i++)
            {
                // We initialize the device image matrix to zero.
                deviceMatrix[i] = new double[deviceControl.MeaRecInfo.MeaChip.LayoutNCols];
            }

            // We set each element of the matrix given the value of some of the fields of each result (for the selected result type).

            if (UserSettings.Instance.sstSettings.spikeStatType == SpikeStatType.Mfr)
            {
                for (int j = 0; j < chCoords.Length; j++)
                {
                    // ChCoord rows and columns are 1-based, so Row 1, Col 1 lands in
                    // deviceMatrix[0][0].
                    deviceMatrix[chCoords[j].Row - 1][chCoords[j].Col - 1] = fr[j];
                }

            }
            else
            {
                for (int j = 0; j < chCoords.Length; j++)
                {
                    deviceMatrix[chCoords[j].Row - 1][chCoords[j].Col - 1] = isiMean[j];
                }
            }

            sstDeviceImage.NumberOfRows = deviceControl.MeaRecInfo.MeaChip.LayoutNRows;
            sstDeviceImage.NumberOfColumns = deviceControl.MeaRecInfo.MeaChip.LayoutNCols;
            sstDeviceImage.UserMode = DeviceImage.UserModes.ChannelValuesDisplay;
            sstDeviceImage.ChannelLabelingConvention = deviceControl.MeaRecInfo.MeaChip.ChLabelingConvention;
            // The image reuses the color scale's gradient, so the bar and the image map values the
            // same way.
            sstDeviceImage.ColorGradient = sstColorScaleImage.ColorGradient;

            if (UserSettings.Instance.sstSettings.spikeStatType == SpikeStatType.Mfr)
            {
                // Displayed range and scale range are both set to the firing-rate thresholds.
                sstDeviceImage.MinimumDisplayedValue = UserSettings.Instance.sstSettings.lowThrFr;
                sstDeviceImage.MaximumDisplayedValue = UserSettings.Instance.sstSettings.highThrFr;
                sstColorScaleImage.MinimumScaleValue = UserSettings.Instance.sstSettings.lowThrFr;
                sstColorScaleImage.MaximumScaleValue = UserSettings.Instance.sstSettings.highThrFr;
            }
            else
            {
                // In ISI mode both ranges use the ISI thresholds instead.
                sstDeviceImage.MinimumDisplayedValue = UserSettings.Instance.sstSettings.lowThrIsi;
                sstDeviceImage.MaximumDisplayedValue = UserSettings.Instance.sstSettings.highThrIsi;
                sstColorScaleImage.MinimumScaleValue = UserSettings.Instance.sstSettings.lowThrIsi;
                sstColorScaleImage.MaximumScaleValue = UserSettings.Instance.sstSettings.highThrIsi;
            

            }
            
            // Channel status is rebuilt from the device control's current selectable and selected
            // channels.
            sstDeviceImage.SetChannelsStatus(Utilities.CreateDeviceImageChsStatus(deviceControl.MeaRecInfo.MeaChip.LayoutNRows, deviceControl.MeaRecInfo.MeaChip.LayoutNCols,
                deviceControl.MeaRecInfo.AllRecChs, deviceControl.SelectableChCoords, deviceControl.SelectedChCoords, null, null));
            // Values are applied after rows, columns and ranges are set, so they are drawn against
            // the new layout and range.
            sstDeviceImage.SetDisplayedValues(deviceMatrix);

            // Build the graphic curve

            double[] channels = new double[deviceControl.MeaRecInfo.AllNRecChs];

            // X values are 0 to AllNRecChs - 1: the curve is a rank order, not channel identities.
            for (int i = 0; i < channels.Length; ++i)
            {
                channels[i] = i;
            }

            LineItem li;
            ZedGraphControl zgc;

            if (UserSettings.Instance.sstSettings.spikeStatType == SpikeStatType.Mfr)
            {
                // BuildGraphs creates one graph in the right-hand panel for this page;
                // GetGraphs()[0] takes that graph.
                deviceControl.GraphsHandler.BuildGraphs(sstVert1SplitContainerBrw.Panel2, AnalysisPage.SpikeStatisticsTabPage, 1, null, new GraphAssets[] { new GraphAssets("MFR Slope", "Channels", "MFR [spikes/sec]") });
                zgc = deviceControl.GraphsHandler.GetGraphs()[0];

                // Sorting the fr so we display the channels from the most active to the least.

                double[] sortedFr = new double[fr.Length];
                // Sorting works on a copy so fr stays aligned with chCoords for the table,
                // statistics and image.
                fr.CopyTo(sortedFr, 0);

                // An ascending sort followed by a reverse gives descending order; for example, 3,
                // 1, 2 becomes 1, 2, 3, then 3, 2, 1.
                Array.Sort(sortedFr);
                Array.Reverse(sortedFr);

                li = zgc.GraphPane.AddCurve("", channels, sortedFr, AppPreferences.Instance.graphsSettings.plotsLineColor, SymbolType.None);

                // Set the max and min of the X and Y axis to fixed values.

                zgc.GraphPane.YAxis.Scale.Max = UserSettings.Instance.sstSettings.highThrFr;
                // The Y axis is pinned to the thresholds, so values outside them fall off the
                // visible plot.
                zgc.GraphPane.YAxis.Scale.Min = UserSettings.Instance.sstSettings.lowThrFr;
            }
            else
            {
                deviceControl.GraphsHandler.BuildGraphs(sstVert1SplitContainerBrw.Panel2, AnalysisPage.SpikeStatisticsTabPage, 1, null, new GraphAssets[] { new GraphAssets("Mean ISI Slope", "Channels", "Mean ISI [ms]") });
                zgc = deviceControl.GraphsHandler.GetGraphs()[0];

                // Sorting the mean ISI values in descending order.

                double[] sortedIsiMean = new double[isiMean.Length];
                // Copied for the same reason as fr: isiMean must keep its index alignment.
                isiMean.CopyTo(sortedIsiMean, 0);

                Array.Sort(sortedIsiMean);
                Array.Reverse(sortedIsiMean);

                li = zgc.GraphPane.AddCurve("", channels, sortedIsiMean, AppPreferences.Instance.graphsSettings.plotsLineColor, SymbolType.None);

                // Set the max and min of the X and Y axis to fixed values.

                zgc.GraphPane.YAxis.Scale.Max = UserSettings.Instance.sstSettings.highThrIsi;
                // The Y axis is pinned to the ISI thresholds.
                zgc.GraphPane.YAxis.Scale.Min = UserSettings.Instance.sstSettings.lowThrIsi;
                

            }

            // Set the max and min of the X and Y axis to fixed values.
            zgc.IsEnableHZoom = false;
            // Zoom is disabled so the user cannot leave the pinned ranges.
            zgc.IsEnableVZoom = false;

            zgc.GraphPane.XAxis.Scale.Min = 0;
            // The X range spans every recorded channel slot.
            zgc.GraphPane.XAxis.Scale.Max = deviceControl.MeaRecInfo.AllNRecChs;

            // Sets the info relative to the color and line size of the graphic plot.
            li.Line.Fill = new Fill(AppPreferences.Instance.graphsSettings.plotsFillColor);
            // Fill color and line width come from the application graph preferences.
            li.Line.Width = AppPreferences.Instance.graphsSettings.plotsLineWidth;

            // Scale the axes and refresh the window
            zgc.AxisChange();
            // AxisChange recomputes the axis layout for the new scales before Invalidate repaints.
            zgc.Invalidate();
        }

        /// <summary>
        /// Makes the image selection equal to the given channels without raising this control's
        /// status handler, so the change is not echoed back to the grid and CommandsControl.
        /// </summary>
        internal void SyncImageSelection(ChCoord[] chCoords)
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method.
            sstDeviceImage.ChannelsStatusChanged -= new DeviceImage.ChannelsStatusChangedEventHandler(sstDeviceImage_ChannelsStatusChanged);

            // Deselecting first makes the result an exact replacement rather than an addition.
            sstDeviceImage.DeselectAllChannels();
            sstDeviceImage.SelectChannels(chCoords);

            sstDeviceImage.ChannelsStatusChanged += new DeviceImage.ChannelsStatusChangedEventHandler(sstDeviceImage_ChannelsStatusChanged);
        }
        /// <summary>
        /// Selects/deselects rows in Data Grid corresponding to specified channels .
        /// </summary>
        /// <param name="selected">If true, the corresponding rows are selected, otherwise they are deselected.</param>
        private void SelectCorrespondingRows(DataGridView dataGridView, DataTable dt, ChCoord[] chCoords, bool selected)
        {

            // For each channel present in the table, scans the grid rows for the matching ChCoord
            // in column 0; only the first matching row is changed.
            for (int i = 0; i < chCoords.Length; i++)
            {
                if (dt.Rows.Contains(chCoords[i]))
                {
                    for (int j = 0; j < dataGridView.Rows.Count; j++)
                    {
                        if ((ChCoord)dataGridView.Rows[j].Cells[0].Value == chCoords[i])
                        {
                            dataGridView.Rows[j].Selected = selected;

                            if (selected == true)
                            {
                                // A newly selected row is scrolled into view; with several
                                // channels, the last one found ends up on top.
                                dataGridView.FirstDisplayedScrollingRowIndex = j;
                                break;
                            }
                            break;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Initializes data table.
        /// </summary>
        private void InitializeDataTable()
        {
            // Builds a four-column table and binds it through a BindingSource. Failures are only
            // reported to AppMessagesManager, which can leave dt partly built.
            try
            {
                dt = new DataTable();

                DataColumn keyColumn = dt.Columns.Add("chCoordColumn", typeof(ChCoord));

                // The primary key is what lets Rows.Contains look up a ChCoord.
                dt.PrimaryKey = new DataColumn[] { keyColumn };
                dt.Columns.Add("noOfSpikeColumn", typeof(int));

                dt.Columns.Add("meanFiringRateColumn", typeof(double));
                dt.Columns.Add("isiMeanColumn", typeof(double));

                BindingSource bindingSource1 = new BindingSource();
                bindingSource1.DataSource = dt;

                // Grid columns are defined by hand, and each DataPropertyName must match a table
                // column name.
                sstDataGridView.AutoGenerateColumns = false;
                int index;

                // The first column uses the ChCoord column type; the selection code reads
                // Cells[0].Value as a ChCoord.
                DataGridViewChCoordColumn chCoordtextBoxColumn = new DataGridViewChCoordColumn();
                index = sstDataGridView.Columns.Add(chCoordtextBoxColumn);
                sstDataGridView.Columns[index].HeaderText = "Ch Coord";
                sstDataGridView.Columns[index].DataPropertyName = "chCoordColumn";
                sstDataGridView.Columns[index].Width = 60;
                sstDataGridView.Columns[index].ReadOnly = true;



                // The newline puts the unit on a second header line, which the AutoSize header
                // height set in InitializeComponent leaves room for.
                index = sstDataGridView.Columns.Add("noOfSpikeColumn", "No. of Spikes" + "\n[" + "count" + "]");
                sstDataGridView.Columns[index].DataPropertyName = "noOfSpikeColumn";
                sstDataGridView.Columns[index].Width = 100;
                sstDataGridView.Columns[index].ReadOnly = true;

                index = sstDataGridView.Columns.Add("meanFiringRateColumn", "MFR" + "\n[" + "spikes/sec" + "]");
                sstDataGridView.Columns[index].DataPropertyName = "meanFiringRateColumn";
                sstDataGridView.Columns[index].Width = 100;
                sstDataGridView.Columns[index].ReadOnly = true;

                index = sstDataGridView.Columns.Add("isiMeanColumn", "Mean ISI" + "\n[" + "ms" + "]");
                sstDataGridView.Columns[index].DataPropertyName = "isiMeanColumn";
                sstDataGridView.Columns[index].Width = 100;
                sstDataGridView.Columns[index].ReadOnly = true;
                

                sstDataGridView.MaximumSize = new Size(380, 2000);

                // Binding comes last so the grid picks up the finished columns.
                sstDataGridView.DataSource = bindingSource1;
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// On becoming visible, an invalidated control gets a fresh settings snapshot and a full
        /// Redraw. Otherwise, a settings change since the last snapshot only re-renders the
        /// existing arrays.
        /// </summary>
        private void SpikeStatisticsControl_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                // The designer shows the control without a device control, so nothing is drawn
                // there.
                if (DesignMode) return;
           
             
                if (invalidated)
                {
                    settings = (SstSettings)UserSettings.Instance.sstSettings.Clone();
                    Redraw();
                }
                else if (settings == null || !settings.SettingsEqual(UserSettings.Instance.sstSettings))
                {
                    settings = (SstSettings)UserSettings.Instance.sstSettings.Clone();
                   
                    Redraw_proc();
                }
            }
        }

        /// <summary>
        /// Handles the ColorScaleChanged event of the ColorScaleImage control: sets the new device image color scale.
        /// </summary>
        /// <param name="sender">The possible type of this parameter: ColorScaleImage.</param>
        /// <param name="e">Contains color definition (array of colors) of the current color gradient scale of the image.</param>
        private void sstColorScaleImage_ColorScaleChanged(object sender, ColorScaleImage.ColorScaleChangedEventArgs e)
        {
            // Keeps the image colors in step with the scale bar.
            sstDeviceImage.ColorDef = e.ColorDef;
        }

        private void sstVert1SplitContainerBrw_Panel1_Resize(object sender, EventArgs e)
        {
            // Leaves room below the image for the bar plus 12 px; for example, a 409 px panel with
            // an 8 px bar caps the image at 389 px.
            sstDeviceImage.MaximumSize = new Size(sstVert1SplitContainerBrw.Panel1.Width, sstVert1SplitContainerBrw.Panel1.Height - sstColorScaleImage.Height - 12);
            // The bar sits 6 px below the image's drawn height and matches its drawn width.
            sstColorScaleImage.Location = new Point(sstDeviceImage.Location.X, sstDeviceImage.RealHeight + 6);
            sstColorScaleImage.Width = sstDeviceImage.RealWidth;
        }

        /// <summary>
        /// Called when the channel status of the MEA has been changed
        /// </summary>
        /// <param name="sender">device image-usually sstDeviceImage</param>
        /// <param name="e">information about the channel coordinates in which the change occured</param>
        private void sstDeviceImage_ChannelsStatusChanged(object sender, DeviceImage.ChannelsStatusChangedEventArgs e)
        {
            // Grid selection changes made here must not reach the grid handler, which would push
            // the selection back to the image.
            sstDataGridView.SelectionChanged -= new EventHandler(sstDataGridView_SelectionChanged);

            // Any status other than Selected is handled as a deselection.
            switch (e.NewChannelsStatus)
            {
                case DeviceImage.ChannelStatus.Selected:
                    SelectCorrespondingRows(sstDataGridView, dt, e.ChannelsCoords, true);
                    CommandsControl.Instance.SelectChannels(e.ChannelsCoords, true);
                    break;
                default:
                    SelectCorrespondingRows(sstDataGridView, dt, e.ChannelsCoords, false);
                    CommandsControl.Instance.DeselectChannels(e.ChannelsCoords, true);
                    break;
            }

            sstDataGridView.SelectionChanged += new EventHandler(sstDataGridView_SelectionChanged);
        }

        /// <summary>
        /// Used for when a selection to the channels is done in DataGridView object named sstDataGridView.
        /// </summary>
        /// <param name="sender">The possible type of this parameter: DataGridView.</param>
        /// <param name="e">Contains information about the channels selected.</param>
        private void sstDataGridView_SelectionChanged(object sender, System.EventArgs e)
        {
            // Selected grid rows are the target selection; the image selection is compared against
            // them.
            int sstDataGridViewSelectedRows = sstDataGridView.SelectedRows.Count;
            // While this is true, RequireInvalidation answers false for selChsChanged, so
            // invalidations with that reason raised during this handler don't ask for a redraw.
            gridSelectionChanging = true;
            // Detached so the image changes below do not come back through the image handler.
            sstDeviceImage.ChannelsStatusChanged -= new DeviceImage.ChannelsStatusChangedEventHandler(sstDeviceImage_ChannelsStatusChanged);
            // An empty grid selection clears the selection everywhere.
            if (sstDataGridViewSelectedRows == 0)
            {
                sstDeviceImage.DeselectAllChannels();
                CommandsControl.Instance.DeselectAllChannels(true);
            }
            else
            {
                // Check selections done in the DataGrid
                ChCoord[] sstDiSelectedChCoords = sstDeviceImage.GetSelectedChannelCoords();
                // Channels of the selected rows, read from the ChCoord cell in column 0.
                ChCoord[] selectedChCoordArray = new ChCoord[sstDataGridViewSelectedRows];
                for (int i = 0; i < sstDataGridViewSelectedRows; i++)
                {
                    selectedChCoordArray[i] = (ChCoord)sstDataGridView.SelectedRows[i].Cells[0].Value;
                }
                
                // If the two selections share no channel, the image selection is replaced outright
                // by the grid's.
                if (ManageChCoords.ChCoordsIntersection(sstDiSelectedChCoords, selectedChCoordArray).Length == 0)
                {
                    sstDeviceImage.DeselectAllChannels();

                    // Deselect channels all over Analysis Tool.
                    CommandsControl.Instance.DeselectAllChannels(false);

                    // Reflect changes in Device Image
                    sstDeviceImage.SelectChannels(selectedChCoordArray);

                    CommandsControl.Instance.SelectChannels(selectedChCoordArray, true);
                }

                ChCoord[] chCoords;
                // Selection counts decide the direction. Image {A,B} with grid {A,B,C} selects
                // {C}; image {A,B,C} with grid {A} deselects {B,C}.
                if (sstDataGridViewSelectedRows > sstDiSelectedChCoords.Length)
                {
                    chCoords = ManageChCoords.SubtractChCoords(selectedChCoordArray, sstDiSelectedChCoords);
                    sstDeviceImage.SelectChannels(chCoords);
                    CommandsControl.Instance.SelectChannels(chCoords, true);
                }
                else
                {
                    chCoords = ManageChCoords.SubtractChCoords(sstDiSelectedChCoords, selectedChCoordArray);
                    sstDeviceImage.DeselectChannels(chCoords);
                    CommandsControl.Instance.DeselectChannels(chCoords, true);
                }
            }
            // The image handler is reattached and the flag cleared only after every change has
            // been made.
            sstDeviceImage.ChannelsStatusChanged += new DeviceImage.ChannelsStatusChangedEventHandler(sstDeviceImage_ChannelsStatusChanged);
            gridSelectionChanging = false;
        }

        /// <summary>
        /// Called when the results are changed (i.e. a new extraction and peak detection is done)
        /// and when the user changes the method type
        /// </summary>
        /// <param name="sender">the device control</param>
        /// <param name="e">specifies the current result type</param>
        private void MeaResults_ResultsChanged(object sender, MeaResults.ResultsChangedEventArgs e)
        {          
            // The detection raises this on its own thread: the control is drawn on the UI thread.
            if (InvokeRequired)
            {
                // Re-posts the same call with the same arguments, then returns so the body runs
                // only on the UI thread.
                BeginInvoke(new MeaResults.ResultsChangedEventHandler(MeaResults_ResultsChanged), sender, e);
                return;
            }
            // Only spike-detection results affect this control; other analysis types are ignored.
            switch (e.AnalysesType)
            {
                case AnalysesType.SpikeDetection:                    
                    // Visible controls recompute at once; hidden ones are marked so the next
                    // VisibleChanged runs the full Redraw.
                    if (Visible)
                    {
                        Redraw();
                    }
                    else
                    {
                        invalidated = true;
                    }                  
                    break;               
            }            
        }
        /// <summary>
        /// Called when the settings in the SettingsControl are changed
        /// </summary>
        /// <param name="sender">Settings control</param>
        /// <param name="e">Specifies the current settings</param>
        private void SettingsControl_SettingsChanged(object sender, SettingsControl.SettingsChangedEventArgs e)
        {
            // Settings for other analyses are ignored.
            if (!(e.AnalysisSettingsBase is SstSettings))
                return;

            // Goes on only when this page is the active tab, or when it is visible and settings
            // are linked across controls.
            if (!IsActive && !(Visible && SettingsControl.Instance.LinkSettings))
                return;

            if (settings == null || !settings.SettingsEqual(UserSettings.Instance.sstSettings))
            {
                // The snapshot is cloned from the event's settings, while the comparison above
                // used the live user settings.
                settings = (SstSettings)e.AnalysisSettingsBase.Clone();                    
                // Thresholds and statistic type change only the rendering, so the computed arrays
                // are reused.
                Redraw_proc();
            }
        }
        
        /// <summary>
        /// Called when the cluster are changed in the ClusterControl
        /// </summary>
        /// <param name="sender">The cluster control</param>
        /// <param name="e">specifies the current clusters</param>
        private void ClustersControl_ClustersChanged(object sender, ClustersControl.ClustersChangedEventArgs e)
        {
            // Cluster changes for other devices, identified by BWGuid, are ignored.
            if (e.BWGuid == deviceControl.BWGuid)
                PostUserClusters(e.UserClusters);
        }
       
        #endregion
     
        #region Abstract methods override

        /// <summary>
        /// Identifies this control's analysis tab page.
        /// </summary>
        public override AnalysisPage AnalysisPage
        {
            get { return AnalysisPage.SpikeStatisticsTabPage; }
        }

        /// <summary>
        /// Determines whether the view needs to be re-drawn when redrawing has been invalidated.
        /// </summary>
        /// <param name="invalidationReason">The reason for the invalidation.</param>
        /// <returns>True if view needs to be re-drawn, False otherwise.</returns>
        public override bool RequireInvalidation(InvalidationReason invalidationReason)
        {
            switch (invalidationReason)
            {
                // A user request alone does not force a redraw; any other reason does, except a
                // selection made in the grid itself.
                case InvalidationReason.UserRequest:
                    return false;
                // A selection made in the grid needs no refill of its table, which would drop the
                // rows under the cell the grid is making current.
                case InvalidationReason.selChsChanged:
                    return !gridSelectionChanging;
                default:
                    // Every other invalidation reason requires a redraw.
                    return true;
            }
        }

        /// <summary>
        /// Redraws the control canvas.
        /// </summary>
        public override void Redraw()
        {
            // Full recompute: when spike detection has not run or found no spikes, a message is
            // shown and the panels are hidden; otherwise values, statistics and image are rebuilt.
            try
            {
                // Clears any earlier status message before deciding what to show.
                BottomToolStripManager.Instance.HideLabel(true);
                if (!deviceControl.MeaResults.IsAnalysisPerformed(AnalysesType.SpikeDetection))
                {                
                    BottomToolStripManager.Instance.ShowLabel("No available data to display. Please select \"Analysys\" to process spike detection.", true);
                    sstHorizSplitContainerBrw.Visible = false;
                }
                else
                {
                    if (!deviceControl.MeaResults.ExistResultsOn(AnalysesType.SpikeDetection))
                    {
                        BottomToolStripManager.Instance.ShowLabel("No spikes have been found. Please select \"Analysys\" to process spike detection.", true);                   
                        sstHorizSplitContainerBrw.Visible = false;
                    }
                    else
                    {
                        sstHorizSplitContainerBrw.Visible = true;
                        Cursor.Current = Cursors.WaitCursor;

                        // Get performed channel coordinates in Results
                        chCoords = deviceControl.MeaResults.PeakDetPerformedChCoords;
                        // Detached so emptying the table does not fire the grid selection handler.
                        sstDataGridView.SelectionChanged -= new EventHandler(sstDataGridView_SelectionChanged);
                        // Initialize the datatable
                        dt.Clear();
                        sstDataGridView.SelectionChanged += new EventHandler(sstDataGridView_SelectionChanged);

                        // Compute the values and store them in a matrix
                        DisplayChannelSpikeValue();

                        // Defines the isolated clusters and adds them to the list (from user cluster addition).
                        PostUserClusters(deviceControl.MeaResults.UserClusters);

                        // Sets each channel grid on the basis of the selected type.
                        BuildDeviceImage();
                        // Cleared only after a full draw succeeds; if an exception occurs the flag
                        // stays set and the next showing retries.
                        invalidated = false;

                        Cursor.Current = Cursors.Default;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are reported, not rethrown, so a failed draw leaves the previous
                // display in place.
                AppMessagesManager.Instance.AddException(e);
            }
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, then lets the base class release the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
        
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a horizontal split: the upper half holds the device image and color bar beside
        /// the graph panel, the lower half holds the grid beside the summary list. The list group
        /// names set here are the keys PostUserClusters looks up.
        /// </summary>
        private void InitializeComponent()
        {
            ListViewGroup listViewGroup = new ListViewGroup("Overall Statistics", HorizontalAlignment.Left);
            ListViewGroup listViewGroup2 = new ListViewGroup("Channels List Statistics", HorizontalAlignment.Left);
            this.sstHorizSplitContainerBrw = new SplitContainerBrw();
            this.sstVert1SplitContainerBrw = new SplitContainerBrw();
            this.sstColorScaleImage = new ColorScaleImage();
            this.sstDeviceImage = new DeviceImage();
            this.sstVert2SplitContainerBrw = new SplitContainerBrw();
            this.sstDataGridView = new System.Windows.Forms.DataGridView();
            this.sstListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();

            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();

            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.sstHorizSplitContainerBrw.Panel1.SuspendLayout();
            this.sstHorizSplitContainerBrw.Panel2.SuspendLayout();
            this.sstHorizSplitContainerBrw.SuspendLayout();
            this.sstVert1SplitContainerBrw.Panel1.SuspendLayout();
            this.sstVert1SplitContainerBrw.SuspendLayout();
            this.sstVert2SplitContainerBrw.Panel1.SuspendLayout();
            this.sstVert2SplitContainerBrw.Panel2.SuspendLayout();
            this.sstVert2SplitContainerBrw.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sstDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // sstHorizSplitContainerBrw
            // 
            this.sstHorizSplitContainerBrw.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sstHorizSplitContainerBrw.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sstHorizSplitContainerBrw.Location = new System.Drawing.Point(0, 0);
            this.sstHorizSplitContainerBrw.Name = "sstHorizSplitContainerBrw";
            this.sstHorizSplitContainerBrw.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // sstHorizSplitContainerBrw.Panel1
            // 
            this.sstHorizSplitContainerBrw.Panel1.Controls.Add(this.sstVert1SplitContainerBrw);
            this.sstHorizSplitContainerBrw.Panel1MinSize = 0;
            // 
            // sstHorizSplitContainerBrw.Panel2
            // 
            this.sstHorizSplitContainerBrw.Panel2.Controls.Add(this.sstVert2SplitContainerBrw);
            this.sstHorizSplitContainerBrw.Panel2MinSize = 0;
            this.sstHorizSplitContainerBrw.Size = new System.Drawing.Size(1169, 792);
            this.sstHorizSplitContainerBrw.SplitterDistance = 409;
            this.sstHorizSplitContainerBrw.SplitterIncrement = 64;
            this.sstHorizSplitContainerBrw.SplitterWidth = 6;
            this.sstHorizSplitContainerBrw.TabIndex = 20;
            // 
            // sstVert1SplitContainerBrw
            // 
            this.sstVert1SplitContainerBrw.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sstVert1SplitContainerBrw.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sstVert1SplitContainerBrw.Location = new System.Drawing.Point(0, 0);
            this.sstVert1SplitContainerBrw.Name = "sstVert1SplitContainerBrw";
            // 
            // sstVert1SplitContainerBrw.Panel1
            // 
            this.sstVert1SplitContainerBrw.Panel1.Controls.Add(this.sstColorScaleImage);
            this.sstVert1SplitContainerBrw.Panel1.Controls.Add(this.sstDeviceImage);
            this.sstVert1SplitContainerBrw.Panel1.SizeChanged += new System.EventHandler(this.sstVert1SplitContainerBrw_Panel1_Resize);
            this.sstVert1SplitContainerBrw.Panel1MinSize = 0;
            // 
            // sstVert1SplitContainerBrw.Panel2
            // 
            this.sstVert1SplitContainerBrw.Panel2MinSize = 0;
            this.sstVert1SplitContainerBrw.Size = new System.Drawing.Size(1169, 409);
          
            this.sstVert1SplitContainerBrw.SplitterDistance = 386;
            this.sstVert1SplitContainerBrw.SplitterIncrement = 64;
            this.sstVert1SplitContainerBrw.SplitterWidth = 6;
            this.sstVert1SplitContainerBrw.TabIndex = 19;
            // 
            // sstColorScaleImage
            // 
            this.sstColorScaleImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.sstColorScaleImage.ColorScale = CybeNix.Common.ColorScales.WhiteBlack;
            this.sstColorScaleImage.Location = new System.Drawing.Point(-43, 391);
            this.sstColorScaleImage.MaximumScaleValue = 0F;
            this.sstColorScaleImage.MinimumScaleValue = 0F;
            this.sstColorScaleImage.MinimumSize = new System.Drawing.Size(22, 0);
            this.sstColorScaleImage.Name = "sstColorScaleImage";
            this.sstColorScaleImage.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.sstColorScaleImage.Size = new System.Drawing.Size(427, 8);
            this.sstColorScaleImage.TabIndex = 17;
            this.sstColorScaleImage.ColorScaleChanged += new ColorScaleImage.ColorScaleChangedEventHandler(this.sstColorScaleImage_ColorScaleChanged);
            // 
            // sstDeviceImage
            // 
            this.sstDeviceImage.ChannelsNumbersMapping = DeviceImage.ChannelsNumbersMappings.UserDefined;
            this.sstDeviceImage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.sstDeviceImage.Location = new System.Drawing.Point(0, 0);
            this.sstDeviceImage.MaximumDisplayedValue = 0D;
            this.sstDeviceImage.MinimumDisplayedValue = 0D;
            this.sstDeviceImage.Name = "sstDeviceImage";
            this.sstDeviceImage.NumberOfColumns = 64;
            this.sstDeviceImage.NumberOfRows = 64;
            this.sstDeviceImage.Size = new System.Drawing.Size(385, 385);
            this.sstDeviceImage.TabIndex = 18;
            this.sstDeviceImage.UserMode = DeviceImage.UserModes.DeviceLayoutDefinition;
            this.sstDeviceImage.ChannelsStatusChanged += new DeviceImage.ChannelsStatusChangedEventHandler(this.sstDeviceImage_ChannelsStatusChanged);
            // 
            // sstVert2SplitContainerBrw
            // 
            this.sstVert2SplitContainerBrw.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sstVert2SplitContainerBrw.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sstVert2SplitContainerBrw.Location = new System.Drawing.Point(0, 0);
            this.sstVert2SplitContainerBrw.Name = "sstVert2SplitContainerBrw";
            // 
            // sstVert2SplitContainerBrw.Panel1
            // 
            this.sstVert2SplitContainerBrw.Panel1.Controls.Add(this.sstDataGridView);
            this.sstVert2SplitContainerBrw.Panel1MinSize = 0;
            // 
            // sstVert2SplitContainerBrw.Panel2
            // 
            this.sstVert2SplitContainerBrw.Panel2.Controls.Add(this.sstListView);
            this.sstVert2SplitContainerBrw.Panel2MinSize = 0;
            this.sstVert2SplitContainerBrw.Size = new System.Drawing.Size(1169, 377);
            this.sstVert2SplitContainerBrw.SplitterDistance = 482;
            this.sstVert2SplitContainerBrw.SplitterWidth = 6;
            this.sstVert2SplitContainerBrw.TabIndex = 18;
            // 
            // sstDataGridView
            // 
            this.sstDataGridView.AllowUserToAddRows = false;
            this.sstDataGridView.AllowUserToDeleteRows = false;
            this.sstDataGridView.AllowUserToResizeRows = false;
            this.sstDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.sstDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.sstDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sstDataGridView.GridColor = System.Drawing.SystemColors.Control;
            this.sstDataGridView.Location = new System.Drawing.Point(0, 0);
            this.sstDataGridView.Name = "sstDataGridView";
            this.sstDataGridView.ReadOnly = true;
            this.sstDataGridView.RowHeadersVisible = false;
            this.sstDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.sstDataGridView.Size = new System.Drawing.Size(480, 375);
            this.sstDataGridView.TabIndex = 16;
            this.sstDataGridView.SelectionChanged += new System.EventHandler(this.sstDataGridView_SelectionChanged);
            // 
            // sstListView
            // 
            
            this.sstListView.AllowColumnReorder = true;
            this.sstListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            
            this.columnHeader7,

            this.columnHeader2,this.columnHeader5,this.columnHeader6,
            this.columnHeader3,
            this.columnHeader4
            
            });
            this.sstListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sstListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sstListView.GridLines = true;
            listViewGroup.Header = "Overall Statistics";
            listViewGroup.Name = "sstOverallStatListViewGroup";
            listViewGroup2.Header = "Channels List Statistics";
            listViewGroup2.Name = "sstChsListStatListViewGroup";
            this.sstListView.Groups.AddRange(new ListViewGroup[] {
            listViewGroup,
            listViewGroup2});
            this.sstListView.Location = new System.Drawing.Point(0, 0);
            this.sstListView.Name = "sstListView";
            this.sstListView.Size = new System.Drawing.Size(679, 375);
            this.sstListView.TabIndex = 17;
            this.sstListView.UseCompatibleStateImageBehavior = false;
            this.sstListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Item";
            this.columnHeader1.Width = 151;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Chs Tot. [#]";
            this.columnHeader7.Width = 66;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Chs in Range [#]";
            this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader2.Width = 90;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Chs > Thr. [#]";
            this.columnHeader5.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader5.Width = 74;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Chs < Thr. [#]";
            this.columnHeader6.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader6.Width = 74;
            //
            // columnHeader3
            // 
            this.columnHeader3.Text = "MFR [spks/s]";
            this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader3.Width = 78;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Mean ISI [ms]";
            this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader4.Width = 81;
            // 
            // spikeStatisticsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sstHorizSplitContainerBrw);
            this.Name = "spikeStatisticsControl";
            this.Size = new System.Drawing.Size(1169, 792);
            this.VisibleChanged += new System.EventHandler(this.SpikeStatisticsControl_VisibleChanged);
            this.sstHorizSplitContainerBrw.Panel1.ResumeLayout(false);
            this.sstHorizSplitContainerBrw.Panel2.ResumeLayout(false);
            this.sstHorizSplitContainerBrw.ResumeLayout(false);
            this.sstVert1SplitContainerBrw.Panel1.ResumeLayout(false);
            this.sstVert1SplitContainerBrw.ResumeLayout(false);
            this.sstVert2SplitContainerBrw.Panel1.ResumeLayout(false);
            this.sstVert2SplitContainerBrw.Panel2.ResumeLayout(false);
            this.sstVert2SplitContainerBrw.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sstDataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #region LEFT DETACHED PANEL HANDLERS

        // This method computes all the values

        private void DisplayChannelSpikeValue()
        {
            int noOfSpike;

            // Both arrays are reallocated to chCoords' length so index i matches chCoords[i].
            fr = new double[chCoords.Length];

            isiMean = new double[chCoords.Length];

            // Detached while the table is refilled and row selection is restored, so neither
            // reaches the grid handler.
            sstDataGridView.SelectionChanged -= new EventHandler(sstDataGridView_SelectionChanged);
            dt.Clear();

            for (int i = 0; i < chCoords.Length; i++)
            {
                // The spike count is the length of the channel's spike train, looked up by
                // ChCoord.
                noOfSpike = deviceControl.MeaResults.SpikeTrains[chCoords[i]].Length;

                // The firing rate is spikes over recording seconds; for example, 300 spikes in 60
                // s gives 5 spikes/s.
                fr[i] = (double)noOfSpike / deviceControl.MeaRecInfo.RecDurationSec;
                isiMean[i] = deviceControl.MeaResults.GetIsiMean(chCoords[i]);


                DataRow dr;
                dr = dt.NewRow();
                dr[0] = chCoords[i];
                dr[1] = noOfSpike;
                // The table shows values rounded to 2 decimals, while the arrays keep full
                // precision for the statistics, image and curve.
                dr[2] = Math.Round(fr[i],2);
                dr[3] = Math.Round(isiMean[i], 2);
                dt.Rows.Add(dr);
            }

            // Deselects the first row of the table
            if (sstDataGridView.Rows.Count != 0)
            {
                // Row 0 is deselected so that only rows for the device control's selected channels
                // end up selected.
                sstDataGridView.Rows[0].Selected = false;
            }

            // Selects corresponding channels in sstDataGridView
            SelectCorrespondingRows(sstDataGridView, dt, deviceControl.SelectedChCoords, true);

            // Reattached once the table and its selection match the device control.
            sstDataGridView.SelectionChanged += new EventHandler(sstDataGridView_SelectionChanged);
        }

        #endregion

        #endregion

    }
}
