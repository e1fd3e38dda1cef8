/*
 * Draws spike-rate-over-time plots (Y axis titled "Average Firing Rate (spikes/sec)") for the
 * selected channels of a recording: one graph per channel, one combined graph, or one graph per
 * user cluster, depending on the plot type in the general analysis settings. Initialize wires the
 * control to a DeviceControl and subscribes to result, settings and cluster events. Those handlers
 * and the VisibleChanged handler either call Redraw at once or set the inherited invalidated flag
 * so the next show redraws. Redraw checks that spike data and a channel selection exist, then
 * Params derives the bin width, then one of the three plot methods bins spike timestamps into a
 * histogram, normalizes it and builds ZedGraph curves through the device's GraphsHandler.
 */
using System;

using CybeNix.Configurations;
using System.Drawing;
using System.Windows.Forms;
using CybeNix.Diagnostic;
using ZedGraph;
using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.DataProcessing;
using CybeNix.GUI;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace CybeNix.GUI.UserControls
{
	/// <summary>
	/// Keeps clones of the general and rate settings from its last draw, so it can tell whether
	/// settings have changed since then.
	/// </summary>
	public class AfrPlotControl : AnalysisControlBase
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel;

		/// <summary>
		/// Source of the recording info, results, axis configuration, channel selection and graph
		/// handler; it is null until Initialize runs, and every drawing path dereferences it.
		/// </summary>
		private DeviceControl deviceControl;

        #region Settings
        private GenAnalysisSettings genAnalysisSettings = null;
	    private FraSettings fraSettings = null;
        /// <summary>
        /// Returns the rate settings clone from the last redraw decision; it is null until the
        /// control has first been shown or a rate settings change has been handled.
        /// </summary>
        public FraSettings Settings{get{return fraSettings;}}
        #endregion Settings

		#region Constructor
		public AfrPlotControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#endregion Constructor

        #region Utils
        /// <summary>
        /// Must run before the control becomes visible, because VisibleChangedEventHandler and
        /// Redraw use deviceControl. Setting invalidated forces a draw on the first show. Each call
        /// adds another subscription to the four events.
        /// </summary>
        public void Initialize(DeviceControl deviceControl)
        {
            this.deviceControl = deviceControl;
            invalidated = true;
            ClustersControl.Instance.ClustersChanged += new ClustersControl.ClustersChangedEventHandler(AfrPlotControl_ClustersChanged);
            SettingsControl.Instance.GeneralSettingsChanged += new SettingsControl.GeneralSettingsChangedEventHandler(Instance_GeneralSettingsChanged);
            SettingsControl.Instance.SettingsChanged += new SettingsControl.SettingsChangedEventHandler(Instance_SettingsChanged);

            deviceControl.MeaResults.ResultsChanged += new CybeNix.DataStorage.MeaResults.ResultsChangedEventHandler(MeaResults_ResultsChanged);
        }

        /// <summary>
        /// Builds one graph per selected channel, keyed by its ChCoord in GraphsHandler, and bins
        /// each channel's own spike timestamps.
        /// </summary>
        void PerChannelPlot()
        {
            ZedGraphControl newZgc;
            GraphPane newMasterPane;

            try
            {
                // If there are too many channels, the method shows an advisory label and returns
                // with the panel still hidden by Redraw.
                if (chCoords.Length > Configurations.AppPreferences.Instance.graphsSettings.maxNoOfPlots)
                {
                    BottomToolStripManager.Instance.ShowLabel(deviceControl.CreateAdvisorString(chCoords.Length > Configurations.AppPreferences.Instance.graphsSettings.maxNoOfPlots), true);
                    return;
                }
                this.panel.Visible = true;
                deviceControl.GraphsHandler.BuildGraphs(this.panel, AnalysisPage.AfrTabPage, chCoords.Length, ManageChCoords.ConvertToObjects(chCoords));
                // One entry per whole bin. The count is truncated, so any trailing partial bin is
                // dropped. For example, 25,500 frames with binSize 1000 gives 25 bins.
                double[] x = new double[(int)(deviceControl.MeaRecInfo.NRecFrames / binSize)];
                for (int d = 0; d < x.Length; d++)
                    x[d] = binSize / 2 + binSize*d;
                int nonZeroBinsNum = 0;
                for (int d = 0; d < chCoords.Length; d++)
                {
                    newZgc = deviceControl.GraphsHandler[chCoords[d]];
                    newZgc.ZoomEvent += new ZedGraphControl.ZoomEventHandler(zgc_ZoomEvent);
                    double[] spikesTimeStampsD = deviceControl.MeaResults.GetSpikesTimeStampsAsDouble(chCoords[d]);
                    double[] spikeCount = Functions.HistogramFast(spikesTimeStampsD, 0d, 0d, deviceControl.MeaRecInfo.NRecFrames, binSize, false, out nonZeroBinsNum);
                    // Normalize rescales the counts using the bin width in seconds. The normTo
                    // value it returns becomes the Y axis maximum.
                    double normTo; spikeCount = Functions.Normalize(spikeCount, binSizeSec, out normTo);

                    newMasterPane = newZgc.GraphPane;

                    newMasterPane.XAxis.ScaleFormatEvent += new Axis.ScaleFormatHandler(deviceControl.GraphsHandler.XAxis_ScaleFormatEvent);
                    newMasterPane.XAxis.ScaleTitleEvent += new Axis.ScaleTitleEventHandler(deviceControl.GraphsHandler.XAxis_ScaleTitleEvent);
                    // Every graph starts from the shared axis configuration, so all channels show
                    // the same time window.
                    newMasterPane.XAxis.Scale.Min = deviceControl.AxisConfig.XAxisLowVal;
                    newMasterPane.XAxis.Scale.Max = deviceControl.AxisConfig.XAxisHighVal;
                    newMasterPane.YAxis.Title.Text = "Average Firing Rate (spikes/sec)";
                    // Adds 10% headroom above normTo so the highest bin does not touch the top of
                    // the plot.
                    newMasterPane.YAxis.Scale.Max = normTo * 1.1;

                    newMasterPane.Border.IsVisible = false;
                    newMasterPane.Legend.IsVisible = false;
                    deviceControl.GraphsHandler.DefineXAxisMajorMinorSteps(newMasterPane.XAxis.Scale);

                    FilteredPeakDetectedPointList plist = new FilteredPeakDetectedPointList(x, spikeCount);
                    deviceControl.GraphsHandler.AddFiltList(plist, newZgc);

                    plist.IsApplyHighLowLogic = true;
                    // Bounds the point list to the current X scale range, passing twice the
                    // control's pixel width as the third argument. This must come after Scale.Min
                    // and Scale.Max are set above.
                    plist.SetBounds(newMasterPane.XAxis.Scale.Min, newMasterPane.XAxis.Scale.Max, 2 * newZgc.Width);

                    LineItem channelCurve = newMasterPane.AddCurve("", plist, Configurations.AppPreferences.Instance.graphsSettings.plotsLineColor, SymbolType.None);
                    channelCurve.Line.Fill = new Fill(Configurations.AppPreferences.Instance.graphsSettings.plotsFillColor);
                    channelCurve.Line.Width = Configurations.AppPreferences.Instance.graphsSettings.plotsLineWidth;
                    deviceControl.GraphsHandler.PlotArtifactEvents(newZgc);
                    deviceControl.GraphsHandler.PlotNetBurstEvents(newZgc);
                    // Recomputes the axis layout after the curve and event overlays have been
                    // added.
                    newZgc.AxisChange();
                }

            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// Draws a single combined graph. BuildGraphs receives a count of 1 and no key objects, so
        /// the graph is fetched by index 0 instead of by key.
        /// </summary>
        void HistogramPlot()
        {
            try
            {
                this.panel.Visible = true;

                deviceControl.GraphsHandler.BuildGraphs(this.panel, AnalysisPage.AfrTabPage, 1, null);
                double[] x = new double[(int)(deviceControl.MeaRecInfo.NRecFrames / binSize)];
                for (int d = 0; d < x.Length; d++)
                    x[d] = binSize / 2 + binSize * d;

                // Collects the spike timestamps of all selected channels into one array, so the
                // histogram counts every selected channel's spikes together.
                double[] spikesTimeStampsD = deviceControl.MeaResults.GetSpikesTimeStampsAsDouble(chCoords, false, false);
                int nonZeroBinsNum;
                double[] spikeCount = Functions.Histogram(spikesTimeStampsD, 0d, deviceControl.MeaRecInfo.NRecFrames, binSize, false, out nonZeroBinsNum);
                double normTo; spikeCount = Functions.Normalize(spikeCount, binSizeSec, out normTo);

                ZedGraphControl newZgc = deviceControl.GraphsHandler.GetGraphs()[0];
                newZgc.ZoomEvent += new ZedGraphControl.ZoomEventHandler(zgc_ZoomEvent);
                GraphPane newMasterPane = newZgc.GraphPane;
                // Only the combined plot sets BaseDimension; the per-channel and per-cluster
                // graphs keep their default.
                newMasterPane.BaseDimension = 10f;
                newMasterPane.XAxis.ScaleFormatEvent += new Axis.ScaleFormatHandler(deviceControl.GraphsHandler.XAxis_ScaleFormatEvent);
                newMasterPane.XAxis.ScaleTitleEvent += new Axis.ScaleTitleEventHandler(deviceControl.GraphsHandler.XAxis_ScaleTitleEvent);
                newMasterPane.XAxis.Scale.Min = deviceControl.AxisConfig.XAxisLowVal;
                newMasterPane.XAxis.Scale.Max = deviceControl.AxisConfig.XAxisHighVal;
                newMasterPane.YAxis.Title.Text = "Average Firing Rate (spikes/sec)";
                newMasterPane.YAxis.Scale.Max = normTo * 1.1;


                newMasterPane.Border.IsVisible = false;
                newMasterPane.Legend.IsVisible = false;
                deviceControl.GraphsHandler.DefineXAxisMajorMinorSteps(newMasterPane.XAxis.Scale);

                FilteredPeakDetectedPointList plist = new FilteredPeakDetectedPointList(x, spikeCount);
                deviceControl.GraphsHandler.AddFiltList(plist, newZgc);

                plist.IsApplyHighLowLogic = true;
                plist.SetBounds(newMasterPane.XAxis.Scale.Min, newMasterPane.XAxis.Scale.Max, 2 * newZgc.Width);



                LineItem channelCurve = newMasterPane.AddCurve("", plist, Configurations.AppPreferences.Instance.graphsSettings.plotsLineColor, SymbolType.None);
                channelCurve.Line.Fill = new Fill(Configurations.AppPreferences.Instance.graphsSettings.plotsFillColor);
                channelCurve.Line.Width = Configurations.AppPreferences.Instance.graphsSettings.plotsLineWidth;
                deviceControl.GraphsHandler.PlotArtifactEvents(newZgc);
                deviceControl.GraphsHandler.PlotNetBurstEvents(newZgc);
                newZgc.AxisChange();
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// Draws one graph per visible user cluster, counting only the selected channels that
        /// belong to that cluster.
        /// </summary>
        void PerClusterPlot()
        {
            try
            {
                // Checks for any defined clusters at all, before filtering to the visible ones.
                if (deviceControl.MeaResults.UserClusters.Length == 0)
                {
                    BottomToolStripManager.Instance.ShowLabel("No clusters have been defined. Please define channels lists in order to plot Per-Cluster data.", true);
                    return;
                }

                UserCluster[] visibleClusters = ClustersControl.Instance.GetVisibleClusters();
                ChCoord[][] chCoordsLists = null; UserCluster[] uclusters = visibleClusters;

                // Keeps only the clusters that contain selected channels. It returns them in
                // uclusters, with chCoordsLists[d] holding the matching channels of uclusters[d];
                // the loop below depends on these two arrays lining up.
                ManageChCoords.GroupChCoords(uclusters, chCoords, SortChsOrder.None, out uclusters, out chCoordsLists);

                if (uclusters.Length == 0)
                {
                    BottomToolStripManager.Instance.ShowLabel("No one of the selected channels belong to the defined clusters.", true);
                    return;
                }
                if (uclusters.Length > Configurations.AppPreferences.Instance.graphsSettings.maxNoOfPlots)
                {
                    BottomToolStripManager.Instance.ShowLabel(deviceControl.CreateAdvisorString(uclusters.Length > Configurations.AppPreferences.Instance.graphsSettings.maxNoOfPlots), true);
                    return;
                }
                this.panel.Visible = true;
                deviceControl.GraphsHandler.BuildGraphs(this.panel, AnalysisPage.AfrTabPage, uclusters.Length, ManageClusters.ConvertToObjects(uclusters));
                double[] x = new double[(int)(deviceControl.MeaRecInfo.NRecFrames / binSize)];
                for (int d = 0; d < x.Length; d++)
                    x[d] = binSize / 2 + binSize * d;
                for (int d = 0; d < uclusters.Length; d++)
                {
                    ZedGraphControl newZgc = deviceControl.GraphsHandler[uclusters[d]];
                    newZgc.ZoomEvent += new ZedGraphControl.ZoomEventHandler(zgc_ZoomEvent);
                    // Merges the timestamps of only this cluster's selected channels into one
                    // histogram input.
                    double[] spikesTimeStampsD = deviceControl.MeaResults.GetSpikesTimeStampsAsDouble(chCoordsLists[d], false, false);
                    int nonZeroBinsNum;
                    double[] spikeCount = Functions.Histogram(spikesTimeStampsD, 0d, deviceControl.MeaRecInfo.NRecFrames, binSize, false, out nonZeroBinsNum);
                    double normTo; spikeCount = Functions.Normalize(spikeCount, binSizeSec, out normTo);

                    GraphPane newMasterPane = newZgc.GraphPane;
                    newMasterPane.XAxis.ScaleFormatEvent += new Axis.ScaleFormatHandler(deviceControl.GraphsHandler.XAxis_ScaleFormatEvent);
                    newMasterPane.XAxis.ScaleTitleEvent += new Axis.ScaleTitleEventHandler(deviceControl.GraphsHandler.XAxis_ScaleTitleEvent);
                    newMasterPane.XAxis.Scale.Min = deviceControl.AxisConfig.XAxisLowVal;
                    newMasterPane.XAxis.Scale.Max = deviceControl.AxisConfig.XAxisHighVal;
                    newMasterPane.YAxis.Title.Text = "Average Firing Rate (spikes/sec)";
                    newMasterPane.YAxis.Scale.Max = normTo * 1.1;


                    newMasterPane.Border.IsVisible = false;
                    newMasterPane.Legend.IsVisible = false;
                    deviceControl.GraphsHandler.DefineXAxisMajorMinorSteps(newMasterPane.XAxis.Scale);

                    FilteredPeakDetectedPointList plist = new FilteredPeakDetectedPointList(x, spikeCount);
                    deviceControl.GraphsHandler.AddFiltList(plist, newZgc);

                    plist.IsApplyHighLowLogic = true;
                    plist.SetBounds(newMasterPane.XAxis.Scale.Min, newMasterPane.XAxis.Scale.Max, 2 * newZgc.Width);

                    LineItem channelCurve = newMasterPane.AddCurve("", plist, Configurations.AppPreferences.Instance.graphsSettings.plotsLineColor, SymbolType.None);
                    channelCurve.Line.Fill = new Fill(Configurations.AppPreferences.Instance.graphsSettings.plotsFillColor);
                    channelCurve.Line.Width = Configurations.AppPreferences.Instance.graphsSettings.plotsLineWidth;
                    deviceControl.GraphsHandler.PlotArtifactEvents(newZgc);
                    deviceControl.GraphsHandler.PlotNetBurstEvents(newZgc);
                    newZgc.AxisChange();
                }
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        /// <summary>
        /// Returns true when nothing has been drawn yet, or when either stored clone no longer
        /// equals the current UserSettings. The general settings are compared first, and the rate
        /// settings only if those match.
        /// </summary>
        private bool IsNewSettings()
        {
            if (genAnalysisSettings == null || fraSettings == null)
                return true;
            if (!genAnalysisSettings.SettingsEqual(UserSettings.Instance.genAnalysisSettings))
                return true;
            return !fraSettings.SettingsEqual(UserSettings.Instance.fraSettings);
        }
        #endregion Utils

        #region Defining params

        /// <summary>
        /// Must run before any plot method, since they all read binSize and binSizeSec. The bin
        /// setting is converted to frames at the recording's sampling rate. When the unit is
        /// milliseconds, both values are divided by 1000. For example, 500 ms at 10,000 Hz gives
        /// binSizeSec 0.5 and binSize 5000 frames.
        /// </summary>
        private void Params()
        {
            double binSizeInFrames = Common.Utilities.Converters.SecToFrames(UserSettings.Instance.fraSettings.binSize, deviceControl.MeaRecInfo.SamplingRate);
            this.binSize = binSizeInFrames;

            this.binSizeSec = UserSettings.Instance.fraSettings.binSize;
            if (UserSettings.Instance.fraSettings.binSizeUnitMeasure == TimeUnitMeasures.Milliseconds)
            {
                this.binSize /= 1000;
                this.binSizeSec /=1000;

            }

            // Rounds to a whole number of frames, so bins align with frame indices.
            binSize = Math.Round(binSize,0);
        }

        /// <summary>
        /// Bin width in frames, rounded to a whole number, and used for both the histogram and the
        /// x positions.
        /// </summary>
        private double binSize;
        /// <summary>
        /// The same bin width in seconds, passed to Normalize.
        /// </summary>
        private double binSizeSec;
        /// <summary>
        /// Snapshot of the device's selected channels, taken at the start of each Redraw.
        /// </summary>
        private ChCoord[] chCoords;



        #endregion Defining params

        #region Event Handlers

        private void VisibleChangedEventHandler(object sender, System.EventArgs e)
        {
            // Redraws only when becoming visible and something may have changed. It stores fresh
            // clones first, so later IsNewSettings calls compare against what was just drawn.
            if (Visible && (DesignMode || invalidated || IsNewSettings()))
            {
                genAnalysisSettings = UserSettings.Instance.genAnalysisSettings.Clone();
                fraSettings = (FraSettings)UserSettings.Instance.fraSettings.Clone();
                Redraw();
            }
        }

        /// <summary>
        /// Keeps the rest of the UI in step with a zoom on any one graph. It writes the new X range
        /// (in seconds) into the shared axis configuration, then refreshes the stream track bar,
        /// the command controls and every graph's zoom state from that configuration.
        /// </summary>
        void zgc_ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            AxisConfiguration axisConfig = deviceControl.AxisConfig;

            axisConfig.SetXAxisLowValDisp(sender.GraphPane.XAxis.Scale.Min, TimeUnitMeasures.Seconds);
            axisConfig.SetXAxisHighValDisp(sender.GraphPane.XAxis.Scale.Max, TimeUnitMeasures.Seconds);

            deviceControl.RecRepControl.UpdateStreamTrackBar();

            CommandsControl.Instance.UpdateComponents(deviceControl.AxisConfig);
            deviceControl.GraphsHandler.UpdateGraphsZoomState(deviceControl.AxisConfig, false, false);
        }

        void MeaResults_ResultsChanged(object sender, CybeNix.DataStorage.MeaResults.ResultsChangedEventArgs e)
        {
            // The detection raises this on its own thread: the control is drawn on the UI thread.
            if (InvokeRequired)
            {
                // Re-raises the same handler on the UI thread and returns; the asynchronous call
                // then passes through the checks below.
                BeginInvoke(new CybeNix.DataStorage.MeaResults.ResultsChangedEventHandler(MeaResults_ResultsChanged), sender, e);
                return;
            }
            // Only spike detection results feed this plot, so other result types are ignored.
            if (e.AnalysesType != AnalysesType.SpikeDetection)
                return;
            if (this.Visible)
            {
                Redraw();
                return;
            }
            else
                invalidated = true;
        }

        void Instance_GeneralSettingsChanged(object sender, SettingsControl.GeneralSettingsChangedEventArgs e)
        {
            if (Visible && IsNewSettings())
            {
                // Stores only the general settings clone from the event. The rate settings clone
                // is refreshed when the control is next shown or on a rate settings event.
                genAnalysisSettings = e.GenAnalysisSettings.Clone();
                Redraw();
            }
        }

        void Instance_SettingsChanged(object sender, SettingsControl.SettingsChangedEventArgs e)
        {
            // The settings event is shared by all analysis panels; only rate settings concern this
            // control.
            if (!(e.AnalysisSettingsBase is FraSettings))
                return;

            if (Visible && IsNewSettings())
            {
                fraSettings = (FraSettings)e.AnalysisSettingsBase.Clone();
                Redraw();
            }
        }

        void AfrPlotControl_ClustersChanged(object sender, ClustersControl.ClustersChangedEventArgs e)
        {
            // Cluster edits matter only when the per-cluster plot type is selected.
            if (UserSettings.Instance.genAnalysisSettings.plotType != PlotType.PerCluster)
                return;
            if (Visible)
            {
                Redraw();
                return;
            }
            else
                invalidated = true;
        }

        #endregion Event Handlers

        #region Properties

        public override AnalysisPage AnalysisPage
        {
            get { return AnalysisPage.AfrTabPage; }
        }

        #endregion Properties

        #region Overwritten
        /// <summary>
        /// Returns true for every reason; the New case gives the same answer as the fall-through.
        /// </summary>
        public override bool RequireInvalidation(InvalidationReason invalidationReason)
        {
            switch (invalidationReason)
            {
                case InvalidationReason.New:
                    return true;
            }

            return true;
        }

        /// <summary>
        /// Hides the panel first, so an early return leaves no stale graphs showing. Each plot
        /// method shows the panel again once it starts building graphs.
        /// </summary>
        public override void Redraw()
        {
            try
            {
                this.panel.Visible = false;
                chCoords = deviceControl.SelectedChCoords;
                BottomToolStripManager.Instance.HideLabel(true);

                // These two checks tell apart spike detection that has not run from spike
                // detection that ran and found no spikes, and each case gets its own message.
                if (!deviceControl.MeaResults.IsAnalysisPerformed(AnalysesType.SpikeDetection))
                {
                    BottomToolStripManager.Instance.ShowLabel("No available data to display. Please select \"Analysys\" to process spike detection.", true);
                    return;
                }
                else if (!deviceControl.MeaResults.ExistResultsOn(AnalysesType.SpikeDetection))
                {
                    BottomToolStripManager.Instance.ShowLabel("No spikes have been found. Please select \"Analysys\" to process spike detection.", true);
                    return;
                }

                if (chCoords.Length == 0)
                {
                    BottomToolStripManager.Instance.ShowLabel("Please select channels in order to plot a raster.", true);
                    return;
                }
                    
                Cursor.Current = Cursors.WaitCursor;

                // Params must run here, after the checks and before the switch, because the plot
                // methods read the bin sizes it sets.
                Params();
				
				// A plot type other than these three draws nothing and leaves the panel hidden.
				switch(UserSettings.Instance.genAnalysisSettings.plotType)
				{
					case PlotType.PerChannel:
						PerChannelPlot();
						break;
					case PlotType.Cumulative:
						HistogramPlot();
						break;
					case PlotType.PerCluster:
						PerClusterPlot();
						break;
				}

                // Cleared only after a plot path has run, so an early return above leaves the
                // control marked stale.
                invalidated = false ;
                Cursor.Current = Cursors.Default;
            }
            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }

        #endregion Overwritten

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose( disposing );
        }
        #endregion Dispose

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(451, 241);
            this.panel.TabIndex = 0;
            // 
            // IsiPlotControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Name = "IsiPlotControl";
            this.Size = new System.Drawing.Size(451, 241);
            this.VisibleChanged += new System.EventHandler(this.VisibleChangedEventHandler);
            this.ResumeLayout(false);

        }
		#endregion Component Designer generated code
	}
}
