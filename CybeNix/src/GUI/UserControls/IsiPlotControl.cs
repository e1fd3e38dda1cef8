/*
 * Draws inter-spike-interval histograms for the channels selected in a DeviceControl: one pooled
 * graph, one graph per channel, or one per visible cluster, chosen by the general plot-type
 * setting. Initialize must run first, because it stores the device control and subscribes the
 * handlers for cluster, settings and result events. Those handlers and the visibility handler
 * either call Redraw at once or mark the control invalidated so it redraws the next time it is
 * shown. Redraw checks that spike-detection results and a channel selection exist, then hands off
 * to one of three builders that share the same histogram and axis setup. Cloned settings snapshots
 * are compared with the current user settings so an unchanged configuration is not redrawn.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ZedGraph;

using CybeNix.Common;
using CybeNix.Configurations;
using static CybeNix.Common.Utilities;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.Diagnostic;
using CybeNix.GUI.UserControls;

namespace CybeNix.GUI.UserControls
{
    public class IsiPlotControl : AnalysisControlBase
    {
        /// <summary>
        /// Source of the selected channels, MEA results, graphs handler and BW guid; it is set only
        /// by Initialize, so Initialize must run before any handler or Redraw.
        /// </summary>
        DeviceControl deviceControl;
        /// <summary>
        /// Snapshots cloned from the user settings when a redraw is triggered by visibility or a
        /// settings event; IsDeviceSettingsDifferent compares them with the live settings, and a
        /// null snapshot always counts as different.
        /// </summary>
        private GenAnalysisSettings lastGenAnalysisSettings;
        private IsiSettings lastIsiSettings;
        /// <summary>
        /// Refreshed from the device control at the start of every Redraw, and read by all three
        /// builders, so the builders are only meaningful when called from Redraw.
        /// </summary>
        ChCoord[] selectedChCoords;
        private IContainer components;
        private Panel panel;

        /// <summary>
        /// Null until the first snapshot has been taken by the visibility or ISI-settings handler.
        /// </summary>
        public IsiSettings Settings
        {
            get { return lastIsiSettings; }
        }

        public IsiPlotControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the control with another one which has all needed data
        /// </summary>
        /// <param name="deviceControl"></param>
        public void Initialize(DeviceControl deviceControl)
        {
            // Marks the data stale so that the first time the control becomes visible it is drawn.
            this.deviceControl = deviceControl;
            invalidated = true;

            // Each subscription added here routes external changes to a handler that either
            // redraws now or sets invalidated for later.
            ClustersControl.Instance.ClustersChanged += new ClustersControl.ClustersChangedEventHandler(Clusters_Changed);
            SettingsControl.Instance.GeneralSettingsChanged += new SettingsControl.GeneralSettingsChangedEventHandler(GeneralSettings_Changed);
            SettingsControl.Instance.SettingsChanged += new SettingsControl.SettingsChangedEventHandler(Settings_Changed);
            this.deviceControl.MeaResults.ResultsChanged += new MeaResults.ResultsChangedEventHandler(Results_Changed);
        }

        /// <summary>
        /// Draws all graphs.
        /// </summary>
        private void BuildChannelGraph()
        {
            // Any exception is logged to the message manager instead of propagating, so a failure
            // partway through can leave only the first channels' graphs filled.
            try
            {
                // show advisor
                if (selectedChCoords.Length > AppPreferences.Instance.graphsSettings.maxNoOfPlots)
                {
                    // Too many channels for the configured plot limit: only the advisor text is
                    // shown and the panel stays hidden, as Redraw left it; the argument passed is
                    // always true on this path.
                    BottomToolStripManager.Instance.ShowLabel(deviceControl.CreateAdvisorString(selectedChCoords.Length > AppPreferences.Instance.graphsSettings.maxNoOfPlots), true);
                    return;
                }
                panel.Visible = true;

                // Creates one graph per selected channel inside the panel, keyed by the channel
                // objects, so the indexer below can fetch each channel's graph.
                deviceControl.GraphsHandler.BuildGraphs(panel, AnalysisPage.IsiTabPage, selectedChCoords.Length, ManageChCoords.ConvertToObjects(selectedChCoords));

                foreach (ChCoord electrode in selectedChCoords)
                {
                    ZedGraphControl zedGraphControl = deviceControl.GraphsHandler[electrode];

                    double binSize = UserSettings.Instance.isiSettings.binSize;
                    int maxISIValue = UserSettings.Instance.isiSettings.maxIsiValue;
                    double[] binsISI = new double[0];

                    if (UserSettings.Instance.isiSettings.plotType == IsiPlotType.Linear)
                    {
                        // Linear bins cover 0 to maxIsiValue in steps of binSize, and the count is
                        // truncated; for example, maxIsiValue 100 with binSize 3 gives 100 / 3 =
                        // 33.3, so 33 bins, the last centred at 97.5.
                        binsISI = new double[(int)(maxISIValue / binSize)];

                        for (int i = 0; i < binsISI.Length; i++)
                        {
                            // Bin i is plotted at its centre, so with binSize 2 the x values are
                            // 1, 3, 5 and so on.
                            binsISI[i] = binSize / 2 + binSize * i;
                        }
                    }

                    double[] ISIs;
                    double[] ISIHistogram;
                    int nISI;

                    if (UserSettings.Instance.isiSettings.plotType == IsiPlotType.Linear)
                    {
                        ISIs = deviceControl.MeaResults.GetIsi(electrode);

                        // The linear histogram uses the same 0 to maxIsiValue range and bin size
                        // as the centre array built above, so both arrays line up bin for bin.
                        ISIHistogram = Functions.Histogram(ISIs, 0, maxISIValue, binSize, true, out nISI);
                    }
                    else
                    {
                        ISIs = deviceControl.MeaResults.GetIsi(electrode);
                        // In semi-log mode the bin count comes from the application preferences,
                        // and HistogramLog returns both the bin positions and the values,
                        // replacing the empty binsISI array.
                        Functions.HistogramLog(ISIs, (int)AppPreferences.Instance.graphsSettings.isiPlots.semiLogNoOfBins, true, out binsISI, out ISIHistogram);
                        zedGraphControl.GraphPane.XAxis.Type = AxisType.Log;
                    }

                    // Zooming is turned off in both directions, so the axis ranges set below are
                    // the ones the user sees.
                    zedGraphControl.IsEnableHZoom = false;
                    zedGraphControl.IsEnableVZoom = false;

                    zedGraphControl.GraphPane.XAxis.Title.Text = "Inter Spike Interval (ms)";
                    zedGraphControl.GraphPane.XAxis.Scale.MaxGrace = 0;
                    zedGraphControl.GraphPane.XAxis.Scale.Min = 0;

                    zedGraphControl.GraphPane.YAxis.Title.Text = "Probability per bin";
                    // The Y range is fixed by the user setting rather than fitted to the data, so
                    // every graph shares the same scale.
                    zedGraphControl.GraphPane.YAxis.Scale.Max = UserSettings.Instance.isiSettings.maxYAxisValue;
                    zedGraphControl.GraphPane.YAxis.Scale.Min = 0;

                    zedGraphControl.GraphPane.Border.IsVisible = false;
                    zedGraphControl.GraphPane.Legend.IsVisible = false;

                    // Plots each bin position against its histogram value as an unlabelled line
                    // with no symbols; the fill below turns the line into a filled profile.
                    LineItem isiHistogram = zedGraphControl.GraphPane.AddCurve("", binsISI, ISIHistogram, AppPreferences.Instance.graphsSettings.plotsLineColor, SymbolType.None);
                    isiHistogram.Line.Fill = new Fill(AppPreferences.Instance.graphsSettings.plotsFillColor);
                    isiHistogram.Line.Width = AppPreferences.Instance.graphsSettings.plotsLineWidth;

                    // Recomputes the axis scales after the curve and the fixed limits are set, so
                    // the graph reflects them.
                    zedGraphControl.AxisChange();
                }
            }
            catch (Exception exception)
            {
                AppMessagesManager.Instance.AddException(exception);
            }
        }

        /// <summary>
        /// Draws only one graph with all channels together.
        /// </summary>
        private void BuildGlobalGraph()
        {
            try
            {
                // Unlike the per-channel and per-cluster builders, there is no plot-count limit
                // here, because only one graph is ever built.
                panel.Visible = true;

                // A single graph is requested with no key object, so it is fetched by position
                // from the handler's list instead of through the indexer.
                deviceControl.GraphsHandler.BuildGraphs(panel, AnalysisPage.IsiTabPage, 1, null);
                ZedGraphControl zedGraphControl = deviceControl.GraphsHandler.GetGraphs()[0];

                double binSize = UserSettings.Instance.isiSettings.binSize;
                int maxISIValue = UserSettings.Instance.isiSettings.maxIsiValue;
                double[] binsISI;
                double[] ISIHistogram;
                double[] ISIs;
                int nISI;

                if (UserSettings.Instance.isiSettings.plotType == IsiPlotType.Linear)
                {
                    binsISI = new double[(int)(maxISIValue / binSize)];

                    for (int i = 0; i < binsISI.Length; i++)
                    {
                        binsISI[i] = binSize / 2 + binSize * i;
                    }
                    // Passing the whole selection pools the intervals of all selected channels
                    // into one histogram.
                    ISIs = deviceControl.MeaResults.GetIsi(selectedChCoords);
                    ISIHistogram = Functions.Histogram(ISIs, 0, maxISIValue, binSize, true, out nISI);
                }
                else
                {
                    ISIs = deviceControl.MeaResults.GetIsi(selectedChCoords);
                    Functions.HistogramLog(ISIs, (int)AppPreferences.Instance.graphsSettings.isiPlots.semiLogNoOfBins, true, out binsISI, out ISIHistogram);
                    zedGraphControl.GraphPane.XAxis.Type = AxisType.Log;
                }

                zedGraphControl.IsEnableHZoom = false;
                zedGraphControl.IsEnableVZoom = false;

                // Sets the pane's base dimension, which ZedGraph uses to scale fonts and other
                // sizes; the per-channel graphs keep their default.
                zedGraphControl.GraphPane.BaseDimension = 10f;

                zedGraphControl.GraphPane.XAxis.Title.Text = "Inter Spike Interval (ms)";
                zedGraphControl.GraphPane.XAxis.Scale.MaxGrace = 0;
                zedGraphControl.GraphPane.XAxis.Scale.Min = 0;

                zedGraphControl.GraphPane.YAxis.Title.Text = "Probability per bin";
                zedGraphControl.GraphPane.YAxis.Scale.Max = UserSettings.Instance.isiSettings.maxYAxisValue;
                zedGraphControl.GraphPane.YAxis.Scale.Min = 0;

                zedGraphControl.GraphPane.Border.IsVisible = false;
                zedGraphControl.GraphPane.Legend.IsVisible = false;

                LineItem isiHistogram = zedGraphControl.GraphPane.AddCurve("", binsISI, ISIHistogram, AppPreferences.Instance.graphsSettings.plotsLineColor, SymbolType.None);
                isiHistogram.Line.Fill = new Fill(AppPreferences.Instance.graphsSettings.plotsFillColor);
                isiHistogram.Line.Width = AppPreferences.Instance.graphsSettings.plotsLineWidth;

                zedGraphControl.AxisChange();
            }
            catch (Exception exception)
            {
                AppMessagesManager.Instance.AddException(exception);
            }
        }

        /// <summary>
        /// Draws one graph per cluster.
        /// </summary>
        private void BuildClusterGraph()
        {
            try
            {
                // show advisor
                if (deviceControl.MeaResults.UserClusters.Length == 0)
                {
                    // Without defined clusters there is nothing to group channels by, so only the
                    // message is shown and the panel stays hidden.
                    BottomToolStripManager.Instance.ShowLabel("No clusters have been defined. Please define channels lists in order to plot Per-Cluster data.", true);
                    return;
                }


                // Only clusters currently marked visible in the clusters control take part.
                UserCluster[] visibleClusters = ClustersControl.Instance.GetVisibleClusters();

                UserCluster[] clusters;
                ChCoord[][] chCoords;
                // Produces two parallel arrays, where chCoords at index k holds the selected
                // channels belonging to clusters at index k; the per-cluster lookup below depends
                // on that pairing.
                ManageChCoords.GroupChCoords(visibleClusters, selectedChCoords, SortChsOrder.None, out clusters, out chCoords);

                // This case is reached when clusters exist but none of the visible ones contain a
                // selected channel.
                if (clusters.Length == 0)
                {
                    BottomToolStripManager.Instance.ShowLabel("No one of the selected channels belong to the defined clusters.", true);
                    panel.Visible = false;
                    return;
                }

                // show advisor
                if (clusters.Length > AppPreferences.Instance.graphsSettings.maxNoOfPlots)
                {
                    // The plot limit is checked against the number of non-empty clusters, not
                    // against the number of channels.
                    BottomToolStripManager.Instance.ShowLabel(deviceControl.CreateAdvisorString(clusters.Length > AppPreferences.Instance.graphsSettings.maxNoOfPlots), true);
                    return;
                }
                panel.Visible = true;

                // One graph per cluster, keyed by the cluster objects, so the loop can fetch each
                // graph with the indexer.
                deviceControl.GraphsHandler.BuildGraphs(panel, AnalysisPage.IsiTabPage, clusters.Length, ManageClusters.ConvertToObjects(clusters));

                foreach (UserCluster cluster in clusters)
                {
                    ZedGraphControl zedGraphControl = deviceControl.GraphsHandler[cluster];

                    double binSize = UserSettings.Instance.isiSettings.binSize;
                    int maxISIValue = UserSettings.Instance.isiSettings.maxIsiValue;
                    double[] binsISI = new double[0];

                    if (UserSettings.Instance.isiSettings.plotType == IsiPlotType.Linear)
                    {
                        binsISI = new double[(int)(maxISIValue / binSize)];

                        for (int i = 0; i < binsISI.Length; i++)
                        {
                            binsISI[i] = binSize / 2 + binSize * i;
                        }
                    }

                    double[] ISIs;
                    double[] ISIHistogram;
                    int nHistogram;

                    if (UserSettings.Instance.isiSettings.plotType == IsiPlotType.Linear)
                    {
                        // The cluster's position in the clusters array selects its channel list,
                        // and GetIsi pools the intervals of those channels.
                        ISIs = deviceControl.MeaResults.GetIsi(chCoords[Array.IndexOf(clusters, cluster)]);

                        ISIHistogram = Functions.Histogram(ISIs, 0, maxISIValue, binSize, true, out nHistogram);
                    }
                    else
                    {
                        ISIs = deviceControl.MeaResults.GetIsi(chCoords[Array.IndexOf(clusters, cluster)]);
                        Functions.HistogramLog(ISIs, (int)AppPreferences.Instance.graphsSettings.isiPlots.semiLogNoOfBins, true, out binsISI, out ISIHistogram);
                        zedGraphControl.GraphPane.XAxis.Type = AxisType.Log;
                    }

                    zedGraphControl.GraphPane.BaseDimension = 10f;

                    zedGraphControl.IsEnableHZoom = false;
                    zedGraphControl.IsEnableVZoom = false;

                    zedGraphControl.GraphPane.XAxis.Title.Text = "Inter Spike Interval (ms)";
                    zedGraphControl.GraphPane.XAxis.Scale.MaxGrace = 0;
                    zedGraphControl.GraphPane.XAxis.Scale.Min = 0;

                    zedGraphControl.GraphPane.YAxis.Title.Text = "Probability per bin";
                    zedGraphControl.GraphPane.YAxis.Scale.Max = UserSettings.Instance.isiSettings.maxYAxisValue;
                    zedGraphControl.GraphPane.YAxis.Scale.Min = 0;

                    zedGraphControl.GraphPane.Border.IsVisible = false;
                    zedGraphControl.GraphPane.Legend.IsVisible = false;

                    LineItem isiHistogram = zedGraphControl.GraphPane.AddCurve("", binsISI, ISIHistogram, AppPreferences.Instance.graphsSettings.plotsLineColor, SymbolType.None);
                    isiHistogram.Line.Fill = new Fill(AppPreferences.Instance.graphsSettings.plotsFillColor);
                    isiHistogram.Line.Width = AppPreferences.Instance.graphsSettings.plotsLineWidth;

                    zedGraphControl.AxisChange();
                }
            }
            catch (Exception exception)
            {
                AppMessagesManager.Instance.AddException(exception);
            }
        }

        /// <summary>
        /// Indicates whether the settings have changed since the last time the control was invalidated.
        /// </summary>
        /// <returns>true if the settings have changed</returns>
        private bool IsDeviceSettingsDifferent()
        {
            // Returns false only when both snapshots exist and both equal the current user
            // settings; any missing snapshot or any difference reports a change.
            if (lastGenAnalysisSettings != null)
                if (lastGenAnalysisSettings.SettingsEqual(UserSettings.Instance.genAnalysisSettings))
                    if (lastIsiSettings != null)
                        if (lastIsiSettings.SettingsEqual(UserSettings.Instance.isiSettings))
                            return false;
            return true;
        }

        #region Events Handlers

        /// <summary>
        /// Redraws the control if it is visible.
        /// </summary>
        private void IsiPlotControl_VisibleChanged(object sender, EventArgs e)
        {
            // Redraws on becoming visible only if data was invalidated while hidden or settings
            // differ from the last snapshots. Redraw itself never updates the snapshots, so they
            // are taken here.
            if (Visible == true && !DesignMode && (invalidated || IsDeviceSettingsDifferent() == true))
            {
                // Clones are stored rather than references, so that later changes to the live
                // settings objects show up as differences.
                lastGenAnalysisSettings = (GenAnalysisSettings)UserSettings.Instance.genAnalysisSettings.Clone();
                lastIsiSettings = (IsiSettings)UserSettings.Instance.isiSettings.Clone();
                Redraw();
            }
        }

        /// <summary>
        /// Updates the control's data. Redraws the control if it is visible.
        /// </summary>
        private void Results_Changed(object sender, MeaResults.ResultsChangedEventArgs e)
        {
            // The detection raises this on its own thread: the control is drawn on the UI thread.
            if (InvokeRequired)
            {
                // BeginInvoke queues the same handler on the UI thread and returns at once,
                // without waiting for the redraw.
                BeginInvoke(new MeaResults.ResultsChangedEventHandler(Results_Changed), sender, e);
                return;
            }
            // Only spike-detection results feed the ISI histograms; other analysis types are
            // ignored.
            if (e.AnalysesType == AnalysesType.SpikeDetection)
            {
                // While hidden, the redraw is deferred: invalidated makes the visibility handler
                // redraw when the control is next shown.
                if (Visible == true)
                    Redraw();
                else
                    invalidated = true;
            }
        }

        /// <summary>
        /// Updates the control's data. Redraws the control if it is visible.
        /// </summary>
        private void GeneralSettings_Changed(object sender, SettingsControl.GeneralSettingsChangedEventArgs e)
        {
            // When hidden, nothing is recorded here; the visibility handler later detects the
            // change by comparing the snapshots.
            if (Visible == true && IsDeviceSettingsDifferent() == true)
            {
                // Only the general snapshot is refreshed here, and it is taken from the event's
                // settings; the ISI snapshot is left unchanged.
                lastGenAnalysisSettings = (GenAnalysisSettings)e.GenAnalysisSettings.Clone();
                Redraw();
            }
        }

        /// <summary>
        /// Updates the control's data. Redraws the control if it is visible.
        /// </summary>
        private void Settings_Changed(object sender, SettingsControl.SettingsChangedEventArgs e)
        {
            // Settings events from other analysis pages carry other settings types and are
            // ignored.
            if (e.AnalysisSettingsBase as IsiSettings != null)
                if (Visible == true && IsDeviceSettingsDifferent() == true)
                {
                    // Only the ISI snapshot is refreshed; the general-settings snapshot is left
                    // unchanged.
                    lastIsiSettings = (IsiSettings)e.AnalysisSettingsBase.Clone();
                    Redraw();
                }
        }

        /// <summary>
        /// Invalidates the control's data and redraws the control if it is visible.
        /// </summary>
        private void Clusters_Changed(object sender, ClustersControl.ClustersChangedEventArgs e)
        {
            // Cluster edits matter only for this device's data and only in per-cluster mode; in
            // the other modes the plots do not depend on clusters.
            if (e.BWGuid == deviceControl.BWGuid)
                if (UserSettings.Instance.genAnalysisSettings.plotType == PlotType.PerCluster)
                    if (Visible == true)
                        Redraw();
                    else
                        invalidated = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the associated AnaylsisPage of this control. As a result, the invalidation logic will be more generic.
        /// </summary>
        public override AnalysisPage AnalysisPage
        {
            get
            {
                // Always the ISI tab page, whatever the current plot type.
                return AnalysisPage.IsiTabPage;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Defines if the control should be invalidated upon the input invalidation reason.        
        /// </summary>
        /// <param name="invalidationReason">The invalidation reason.</param>
        /// <returns>True if the control should be invalidated.</returns>
        public override bool RequireInvalidation(InvalidationReason invalidationReason)
        {
            // Every invalidation reason leads to true; the spike-detection case returns the same
            // value as the fall-through.
            switch (invalidationReason)
            {
                case InvalidationReason.SpikeDetectionAnalysis:
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Redraws all graphs of the control.
        /// </summary>
        public override void Redraw()
        {
            try
            {
                // The panel is hidden first, and only a builder that gets as far as building
                // graphs shows it again, so every message-only exit leaves it hidden.
                panel.Visible = false;
                selectedChCoords = deviceControl.SelectedChCoords;
                // Clears any earlier advisor or message before the checks below may post a new
                // one.
                BottomToolStripManager.Instance.HideLabel(true);
                // The checks run in order: no detection has run, then detection found no spikes,
                // then no channels are selected; only the first one that fails shows its message.
                if (!deviceControl.MeaResults.IsAnalysisPerformed(AnalysesType.SpikeDetection))
                    BottomToolStripManager.Instance.ShowLabel("No available data to display. Please select \"Analysys\" to process spike detection.", true);
                else if (!deviceControl.MeaResults.ExistResultsOn(AnalysesType.SpikeDetection))
                    BottomToolStripManager.Instance.ShowLabel("No spikes have been found. Please select \"Analysys\" to process spike detection.", true);
                else if (this.selectedChCoords.Length == 0)
                    BottomToolStripManager.Instance.ShowLabel("Please select channels in order to plot a raster.", true);
                else
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // A plot type other than these three builds nothing, but invalidated is still
                    // cleared below.
                    switch (UserSettings.Instance.genAnalysisSettings.plotType)
                    {
                        case PlotType.Cumulative:
                            this.BuildGlobalGraph();
                            break;
                        case PlotType.PerChannel:
                            this.BuildChannelGraph();
                            break;
                        case PlotType.PerCluster:
                            this.BuildClusterGraph();
                            break;
                    }
                    // Cleared whenever a builder was dispatched, even if that builder stopped at
                    // an advisor message; the three message-only exits leave the flag as it was.
                    this.invalidated = false;
                    Cursor.Current = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the System.Windows.Forms.UserControl and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container when there is one, then lets the base UserControl
            // dispose the rest, including child controls such as the panel.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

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
            // AnaylsisControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Name = "AfrPlotControl";
            this.Size = new System.Drawing.Size(451, 241);
            this.VisibleChanged += new System.EventHandler(this.IsiPlotControl_VisibleChanged);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
