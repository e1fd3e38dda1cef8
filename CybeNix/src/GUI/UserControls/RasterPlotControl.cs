/*
 * Draws raster plots of spike timestamps from the device's spike-detection results into ZedGraph
 * panes built inside one docked panel. Redraw picks one of five layouts from the user settings:
 * one summed activity row, one pane with a row per selected channel, one pane per channel, or one
 * pane per visible cluster, either as rows or summed. The tooltip, the point-value text and the
 * zoom handler all read state that the drawing methods leave behind: the object[] Tag on each bar
 * curve, the typed Tags on labels and tick lines, and the axis height and text height fields.
 * Initialize must run before the control is shown, since it stores the device and hooks the
 * results, settings and cluster events that redraw or mark the control invalidated. Settings
 * snapshots taken on redraw let a later visibility change skip redrawing when nothing has changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;
using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataProcessing;
using CybeNix.GUI;
using CybeNix.Diagnostic;
using CybeNix.DataStorage;
using static CybeNix.Common.Utilities;

namespace CybeNix.GUI.UserControls
{
	/// <summary>
	/// Summary description for RasterPlotControl.
	/// </summary>
	public class RasterPlotControl : AnalysisControlBase
	{
		#region New Members

		/// <summary>
		/// Source of selected channels, spike results, chip layout, axis configuration and the
		/// graphs handler; set by Initialize and dereferenced by every drawing path.
		/// </summary>
		private DeviceControl					mrDeviceControl;

		/// <summary>
		/// Snapshot of the general analysis settings from the last redraw or settings event;
		/// SettingsChanged compares it with the live settings.
		/// </summary>
		private GenAnalysisSettings				mrGenAnalysisSettings;
		/// <summary>
		/// Snapshot of the raster settings, compared in SettingsChanged and exposed through
		/// Settings; null until the first snapshot is taken.
		/// </summary>
		private RasSettings						mrRasSettings;

		/// <summary>
		/// Channels selected when Redraw last ran; Redraw guarantees it is non-empty before any
		/// Present or Display method reads it.
		/// </summary>
		private ChCoord[]						mrChCoords;

		/// <summary>
		/// Height of one channel bar in Y scale units, recomputed for each raster pane from its
		/// channel count and the overlap setting.
		/// </summary>
		private double							mrBarHeight;

		/// <summary>
		/// Pixel height of a line of label text at mrFontSize, used as the minimum room one label
		/// needs; set by SetAxisMajorStepAndFontSize.
		/// </summary>
		private float							mrAxisMajorStepSize;
		/// <summary>
		/// Pixel height of the chart rectangle of the last pane measured; labels are shown only
		/// when this exceeds the label height times the label count.
		/// </summary>
		private float							mrAxisHeight;

		/// <summary>
		/// Point size of the channel and row/column labels, also used to measure
		/// mrAxisMajorStepSize.
		/// </summary>
		private float							mrFontSize					= 6.0F;

		/// <summary>
		/// Shows a bar's channel label while the mouse is over that bar's row.
		/// </summary>
		private ToolTip							mrToolTip;

		/// <summary>
		/// Last mouse position in scale units, so a mouse move that maps to the same point does no
		/// work.
		/// </summary>
		private double							rPrevXCoordValue			= 0.0;
		private double							rPrevYCoordValue			= 0.0;

		/// <summary>
		/// Top of the Y scale in raster panes; bar positions are worked out in these units and the
		/// scale runs from 0 to this value, so the layout does not depend on pixel size.
		/// </summary>
		private double							mrYHighVal					= 10000.0;

		/// <summary>
		/// Raster settings as of the last snapshot, not the live user settings.
		/// </summary>
		public RasSettings Settings
		{
			get 
			{
				return mrRasSettings;
			}
		}

		#endregion

		#region Control Members

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel panel;
		#endregion

		#region Constructor & Destructor
		public RasterPlotControl()
		{
			InitializeComponent();

			// Delays are in milliseconds: half a second before showing or reshowing, and the tip
			// hides after five seconds.
			mrToolTip						= new ToolTip();
			mrToolTip.InitialDelay			= 500;
			mrToolTip.ReshowDelay			= 500;
			mrToolTip.AutoPopDelay			= 5000;
		}
		#endregion

		#region Members

		/// <summary>
		/// Must be called once before the control is shown; calling it again would subscribe the
		/// handlers a second time.
		/// </summary>
		public void Initialize( DeviceControl deviceControl )
		{
			this.mrDeviceControl			= deviceControl;

			// Marks the control as needing a draw, so the first time it becomes visible
			// OnTabPageVisibleChanged redraws even when settings match.
			invalidated						= true;

			// Cluster, settings and results events all end in Redraw when visible, or in setting
			// invalidated when hidden, except the settings handlers, which act only while visible.
			ClustersControl.Instance.ClustersChanged				+= new ClustersControl.ClustersChangedEventHandler( OnClustersChanged );

			SettingsControl.Instance.GeneralSettingsChanged			+= new SettingsControl.GeneralSettingsChangedEventHandler( OnGeneralSettingsChanged );
			SettingsControl.Instance.SettingsChanged				+= new SettingsControl.SettingsChangedEventHandler( OnSettingsChanged );

			// Only spike-detection results trigger a redraw; OnResultsChanged ignores other
			// analysis types.
			mrDeviceControl.MeaResults.ResultsChanged				+= new MeaResults.ResultsChangedEventHandler( OnResultsChanged );

		}

		/// <summary>
		/// Draws all selected channels as one row of full-height bars from 0 to 1, one bar per
		/// spike, in a single pane.
		/// </summary>
		private void PresentSelectedChsActivity()
		{
			panel.Visible									= true;

			// Builds one graph in the panel; GetGraphs()[0] then returns it.
			mrDeviceControl.GraphsHandler.BuildGraphs( panel, AnalysisPage.RasterTabPage, 1, null, new GraphAssets[0] );

			// Only the time axis is synced on zoom here, since this pane has no channel or row
			// labels to rearrange.
			ZedGraphControl zedGraphCtrl					= mrDeviceControl.GraphsHandler.GetGraphs()[0];
			zedGraphCtrl.ZoomEvent							+= new ZedGraphControl.ZoomEventHandler( OnZedControlTimeZoomEvent );
		
			GraphPane myPane								= zedGraphCtrl.GraphPane;

			myPane.BaseDimension							= 10F;
			myPane.Title.Text								= "";
			myPane.Border.IsVisible							= false;
			myPane.Legend.IsVisible							= false;

			// Tick formatting and the axis title are delegated to the shared graphs handler so all
			// panes label time the same way.
			myPane.XAxis.ScaleFormatEvent					+= new Axis.ScaleFormatHandler( mrDeviceControl.GraphsHandler.XAxis_ScaleFormatEvent );
			myPane.XAxis.ScaleTitleEvent					+= new Axis.ScaleTitleEventHandler( mrDeviceControl.GraphsHandler.XAxis_ScaleTitleEvent );
			myPane.XAxis.Title.Text							= "Time [sec]";
			myPane.XAxis.Scale.Min							= mrDeviceControl.AxisConfig.XAxisLowVal;
			myPane.XAxis.Scale.Max							= mrDeviceControl.AxisConfig.XAxisHighVal;
			myPane.XAxis.MinorTic.IsInside					= false;
			myPane.XAxis.MajorTic.IsInside					= false;
			myPane.XAxis.Type								= AxisType.Linear;

			myPane.YAxis.Title.IsVisible					= false;
			myPane.YAxis.MinorTic.IsAllTics					= false;
			myPane.YAxis.MajorTic.IsAllTics					= false;
			myPane.YAxis.Scale.IsVisible					= false;
			// The Y range 0 to 1 matches the high and low of every bar, so each spike fills the
			// full pane height.
			myPane.YAxis.Scale.Max							= 1.0;
			myPane.YAxis.Scale.Min							= 0.0;

			// Zero cluster width and gaps with the Cluster type draw the single bar series with no
			// spacing between bars.
			myPane.BarSettings.ClusterScaleWidth			= 0.0;
			myPane.BarSettings.MinClusterGap				= 0f;
			myPane.BarSettings.MinBarGap					= 0f;
			myPane.BarSettings.Type							= BarType.Cluster;

			mrDeviceControl.GraphsHandler.DefineXAxisMajorMinorSteps( myPane.XAxis.Scale );

			// Gets one timestamp array for the whole set of selected channels rather than one per
			// channel.
			double[] rBarTimestamps							= mrDeviceControl.MeaResults.GetSpikesTimeStampsAsDouble( mrChCoords, true, false );

			ZedGraph.HiLowBarItem bar;
			// Each PointPair holds the spike time as X, the bar top as Y and the bar bottom as Z,
			// which HiLowBar uses as high and low.
			if( rBarTimestamps.Length > 0 )
			{
				PointPairList points						= new PointPairList();
				for( int i = 0; i < rBarTimestamps.Length; i++ )
				{
					points.Add( rBarTimestamps[i], 1.0, 0.0 );
				}
				bar											= myPane.AddHiLowBar( "", points, AppPreferences.Instance.graphsSettings.spikeEventsColor );
				// A width factor of 0 keeps the default bar border; any other value gives a border
				// of that pen width in the spike colour.
				if( AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor != 0 )
					bar.Bar.Border							= new Border( AppPreferences.Instance.graphsSettings.spikeEventsColor, (float)AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor );
			}
			else
				bar											= myPane.AddHiLowBar( "", rBarTimestamps, new double[0], new double[0], AppPreferences.Instance.graphsSettings.spikeEventsColor );

			// Artifact and network-burst markers are drawn after the spikes so they appear on top
			// in the same pane.
			mrDeviceControl.GraphsHandler.PlotArtifactEvents( zedGraphCtrl );
			mrDeviceControl.GraphsHandler.PlotNetBurstEvents( zedGraphCtrl );

			// Recomputes the axis layout after all curves and objects have been added; without it
			// the new ranges and ticks would not apply.
			zedGraphCtrl.AxisChange();
		}

		/// <summary>
		/// Draws one row of bars per selected channel in a single pane, labels each row, and hooks
		/// mouse, point-value and zoom handlers that read the bar and label Tags set here.
		/// </summary>
		private void PresentSelectedChsRaster()
		{
			panel.Visible									= true;

			ChCoord[] orderedChCoords;
			// Rows order keeps the selection order; Columns order sorts the channels by column
			// first, which DisplayRowColLabels relies on to find contiguous groups.
			if( UserSettings.Instance.rasSettings.rasterOrder == RasterOrder.Rows )
				orderedChCoords								= mrChCoords;
			else
				orderedChCoords								= ManageChCoords.SortChCoords( mrChCoords, SortChsOrder.ByColumns );

			// Without overlap, n rows split the scale evenly, so 4 channels give 10000 / 4 = 2500
			// each. With overlap and factor f, each row's top is barHeight / f below the previous
			// one, and the last row's bottom must land on 0; for n = 5 and f = 2 this gives 10000
			// / (4 / 2 + 1) = 3333.3, with tops 1666.7 apart, so each bar overlaps its neighbour
			// by half.
			mrBarHeight										= UserSettings.Instance.rasSettings.allowOverlap ? ( mrYHighVal / ((orderedChCoords.Length - 1.0) / AppPreferences.Instance.graphsSettings.rasterPlots.barHeightFactor + 1.0) ) : ( mrYHighVal / orderedChCoords.Length );

			double[] rBarTimestamps;
			// Despite its name, rBarX holds each row's top in Y scale units, and rBarY its bottom.
			double[] rBarX							= new double[orderedChCoords.Length];
			double[] rBarY							= new double[orderedChCoords.Length];

			HiLowBarItem[] bars						= new HiLowBarItem[orderedChCoords.Length];
			TextObj[] rLabels						= new TextObj[orderedChCoords.Length];
			string rsValue;

			// Built before the pane is configured, because the pane and its control come from the
			// graphs handler.
			mrDeviceControl.GraphsHandler.BuildGraphs( panel, AnalysisPage.RasterTabPage, 1, null, new GraphAssets[0] );

			ZedGraphControl zedGraphCtrl			= mrDeviceControl.GraphsHandler.GetGraphs()[0];
			// Zoom, mouse and point-value handlers are attached only in the per-row raster
			// layouts, because they depend on the bar Tags and label Tags set below.
			zedGraphCtrl.ZoomEvent					+= new ZedGraphControl.ZoomEventHandler( OnZedControlZoomEvent );
			zedGraphCtrl.MouseMove					+= new MouseEventHandler( OnZedControlMouseMove );
			zedGraphCtrl.MouseClick					+= new MouseEventHandler( OnZedControlMouseClick );
			zedGraphCtrl.PointValueEvent			+= new ZedGraphControl.PointValueHandler( OnPointValueEvent );
			GraphPane myPane						= zedGraphCtrl.GraphPane;
			myPane.BaseDimension					= 10F;
			myPane.XAxis.ScaleFormatEvent			+= new Axis.ScaleFormatHandler( mrDeviceControl.GraphsHandler.XAxis_ScaleFormatEvent );
			myPane.XAxis.ScaleTitleEvent			+= new Axis.ScaleTitleEventHandler( mrDeviceControl.GraphsHandler.XAxis_ScaleTitleEvent );
			myPane.XAxis.Title.Text					= mrDeviceControl.AxisConfig.GetXAxisUnitMeasureString();
			myPane.XAxis.Scale.Min					= mrDeviceControl.AxisConfig.XAxisLowVal;
			myPane.XAxis.Scale.Max					= mrDeviceControl.AxisConfig.XAxisHighVal;
			myPane.XAxis.MinorTic.IsInside			= false;
			myPane.XAxis.MajorTic.IsInside			= false;
			myPane.XAxis.Type						= AxisType.Linear;

			// Widens the left margin to leave room for the labels drawn right-aligned outside the
			// chart edge.
			myPane.Margin.Left						= 12F;

			myPane.YAxis.Title.Text					= "Channels";
			myPane.YAxis.Title.IsOmitMag			= true;
			myPane.YAxis.Title.Gap					= 1F;
			myPane.YAxis.MinorTic.IsAllTics			= false;
			myPane.YAxis.MajorTic.IsAllTics			= false;
			myPane.YAxis.Scale.IsVisible			= false;
			// A 0 to mrYHighVal scale matches the bar positions computed from mrBarHeight below.
			myPane.YAxis.Scale.Min					= 0.0;
			myPane.YAxis.Scale.Max					= mrYHighVal;

			myPane.BarSettings.ClusterScaleWidth	= 0.0;
			myPane.BarSettings.MinClusterGap		= 0f;
			myPane.BarSettings.MinBarGap			= 0f;
			// Overlay draws every channel's bars at their own X positions without shifting them
			// aside, so rows with spikes at the same time stay aligned.
			myPane.BarSettings.Type					= BarType.Overlay;

			mrDeviceControl.GraphsHandler.DefineXAxisMajorMinorSteps( myPane.XAxis.Scale );


			// Must run after the pane is configured and before the label decision, because it
			// measures this pane's chart height and label height.
			SetAxisMajorStepAndFontSize( myPane );

			// Channel labels are shown only if one label height per channel fits in the chart
			// height; for example, a 300 pixel chart with 10 pixel text fits up to 29 channels,
			// and otherwise row/column labels are drawn.
			bool displayChLabels					= ( mrAxisHeight > mrAxisMajorStepSize * orderedChCoords.Length );


			for( int i = 0; i < orderedChCoords.Length; i++ )
			{
				// Timestamps for this one channel only.
				rBarTimestamps						= mrDeviceControl.MeaResults.GetSpikesTimeStampsAsDouble( orderedChCoords[i] );

				if( UserSettings.Instance.rasSettings.allowOverlap )
				{
					// Row 0 starts at the top of the scale and each next row starts barHeight / f
					// lower, so with n = 5 and f = 2 the tops are 10000, 8333.3, 6666.7, 5000 and
					// 3333.3.
					rBarX[i]						= i == 0 ? mrYHighVal : rBarX[i - 1] - ( mrBarHeight / AppPreferences.Instance.graphsSettings.rasterPlots.barHeightFactor );
					rBarY[i]						= rBarX[i] - mrBarHeight;
				}
				else
				{
					// With 4 channels and a height of 2500, row 0 spans 10000 to 7500 and row 3
					// spans 2500 to 0.
					rBarX[i]						= mrBarHeight * ( orderedChCoords.Length - i );
					rBarY[i]						= rBarX[i] - mrBarHeight;
				}

				// A channel with no spikes still gets an empty bar curve, so bars[i] is never null
				// and can carry the Tag that the tooltip and point-value handlers read.
				if( rBarTimestamps.Length > 0 )
				{
					PointPairList points			= new PointPairList();
					for( int ti = 0; ti < rBarTimestamps.Length; ti++ )
					{
						points.Add( rBarTimestamps[ti], rBarX[i], rBarY[i] );
					}
					bars[i]							= myPane.AddHiLowBar( "", points, AppPreferences.Instance.graphsSettings.spikeEventsColor );
					if( AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor != 0 )
						bars[i].Bar.Border			= new Border( true, AppPreferences.Instance.graphsSettings.spikeEventsColor, (float)AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor );
				}
				else
					bars[i]							= myPane.AddHiLowBar( "", rBarTimestamps, new double[0], new double[0], AppPreferences.Instance.graphsSettings.spikeEventsColor );

				// Row and Col are 1-based, so they are shifted to index the chip's label table.
				rsValue								= mrDeviceControl.MeaRecInfo.MeaChip.LayoutChLabels[orderedChCoords[i].Row - 1][orderedChCoords[i].Col - 1];

				// The Tag layout of top, bottom and label is read by OnZedControlMouseMove for hit
				// testing and by OnPointValueEvent for the channel name.
				bars[i].Tag							= new object[]{ rBarX[i], rBarY[i], rsValue };

				// X is 0 in chart-fraction units, which is the left edge of the chart, and Y is
				// the middle of the bar in scale units; right alignment puts the text in the left
				// margin.
				rLabels[i]							= new TextObj( rsValue, 0, rBarY[i] + ( rBarX[i] - rBarY[i] ) / 2 );
				rLabels[i].Location.CoordinateFrame	= CoordType.XChartFractionYScale;
				rLabels[i].FontSpec.Size			= mrFontSize;
				rLabels[i].FontSpec.FontColor		= Color.Black;
				rLabels[i].Location.AlignH			= AlignH.Right;
				rLabels[i].Location.AlignV			= AlignV.Center;
				rLabels[i].FontSpec.Border.IsVisible	= false;
				rLabels[i].FontSpec.Fill.IsVisible	= false;
				// Every label is created even when hidden, so the zoom handler can show it later
				// when zooming in leaves enough room.
				rLabels[i].IsVisible				= displayChLabels;
				rLabels[i].Tag						= GraphItemTypes.RasterChLabel;
			}
			// Labels are added after all bars, so each can be found afterwards by its
			// RasterChLabel Tag.
			myPane.GraphObjList.AddRange( rLabels );

			// When channel labels do not fit, coarser row or column labels with separator ticks
			// are drawn instead.
			if( !displayChLabels )
				DisplayRowColLabels( myPane, orderedChCoords, rBarX );

			// Event markers are added last, after the channel labels.
			mrDeviceControl.GraphsHandler.PlotArtifactEvents( zedGraphCtrl );
			mrDeviceControl.GraphsHandler.PlotNetBurstEvents( zedGraphCtrl );

			zedGraphCtrl.AxisChange();
		}

		/// <summary>
		/// Draws one raster pane per visible cluster that contains selected channels, with the same
		/// row layout, labels and handlers as the single-pane raster, but bar heights computed per
		/// cluster.
		/// </summary>
		private void PresentChsClustersRaster()
		{
			ChCoord[][] groupedChCoords;

			// Checks whether any clusters are defined at all, before asking which ones are
			// visible.
			int nDefinedClusters					= mrDeviceControl.MeaResults.UserClusters.Length;
				
			if( nDefinedClusters == 0 )
			{
				BottomToolStripManager.Instance.ShowLabel( "No clusters have been defined. Please define channels lists in order to plot Per-Cluster data.", true );

				return;
			}

			// Only clusters currently visible in the clusters control are considered.
			UserCluster[] clusters				= ClustersControl.Instance.GetVisibleClusters();

			// Replaces clusters with the list returned alongside groupedChCoords; the loop below
			// indexes both arrays by the same position, so the two must stay parallel.
			if( UserSettings.Instance.rasSettings.rasterOrder == RasterOrder.Rows )
				ManageChCoords.GroupChCoords( clusters, mrChCoords, SortChsOrder.ByRows, out clusters, out groupedChCoords );
			else
				ManageChCoords.GroupChCoords( clusters, mrChCoords, SortChsOrder.ByColumns, out clusters, out groupedChCoords );

			// Nothing to draw when no selected channel falls in a visible cluster, so the panel is
			// hidden and a message is shown.
			if( clusters.Length == 0 )
			{
				BottomToolStripManager.Instance.ShowLabel( "No one of the selected channels belong to the defined clusters.", true );
				
				panel.Visible						= false;

				return;
			}
			else if( clusters.Length > AppPreferences.Instance.graphsSettings.maxNoOfPlots )
			{
				// Too many panes to build: an advisory message is shown and the panel stays
				// hidden, as Redraw left it.
				BottomToolStripManager.Instance.ShowLabel( mrDeviceControl.CreateAdvisorString( clusters.Length > AppPreferences.Instance.graphsSettings.maxNoOfPlots ), true );

				return;
			}
			// The panel is shown only once a layout has been chosen, so the early returns leave it
			// hidden.
			panel.Visible						= true;

			// One graph per cluster; the handler indexer then returns the control built for a
			// given cluster.
			mrDeviceControl.GraphsHandler.BuildGraphs( panel, AnalysisPage.RasterTabPage, clusters.Length, ManageClusters.ConvertToObjects( clusters ), new GraphAssets[0] );

			ZedGraphControl zedGraphCtrl;
			GraphPane myPane;

			for( int i = 0; i < clusters.Length; i++ )
			{
				// Each cluster pane gets its own handlers; they act on whichever pane raised the
				// event.
				zedGraphCtrl					= (ZedGraphControl)mrDeviceControl.GraphsHandler[clusters[i]];
				zedGraphCtrl.ZoomEvent			+= new ZedGraphControl.ZoomEventHandler( OnZedControlZoomEvent );
				zedGraphCtrl.MouseMove			+= new MouseEventHandler( OnZedControlMouseMove );
				zedGraphCtrl.MouseClick			+= new MouseEventHandler( OnZedControlMouseClick );
				zedGraphCtrl.PointValueEvent	+= new ZedGraphControl.PointValueHandler( OnPointValueEvent );
		
				myPane							= zedGraphCtrl.GraphPane;

				myPane.BaseDimension			= 10F;
				myPane.Border.IsVisible			= false;
				myPane.Legend.IsVisible			= false;
				myPane.XAxis.ScaleFormatEvent	+= new Axis.ScaleFormatHandler( mrDeviceControl.GraphsHandler.XAxis_ScaleFormatEvent );
				myPane.XAxis.ScaleTitleEvent	+= new Axis.ScaleTitleEventHandler( mrDeviceControl.GraphsHandler.XAxis_ScaleTitleEvent );
				myPane.XAxis.Title.Text			= mrDeviceControl.AxisConfig.GetXAxisUnitMeasureString();
				myPane.XAxis.Scale.Min			= mrDeviceControl.AxisConfig.XAxisLowVal;
				myPane.XAxis.Scale.Max			= mrDeviceControl.AxisConfig.XAxisHighVal;
				myPane.XAxis.MinorTic.IsInside	= false;
				myPane.XAxis.MajorTic.IsInside	= false;
				myPane.XAxis.Type				= AxisType.Linear;

				myPane.Margin.Left				= 12F;
			
				myPane.YAxis.Title.Text			= "Channels";
				myPane.YAxis.Title.IsOmitMag	= true;
				myPane.YAxis.Title.Gap			= 1F;
				myPane.YAxis.MinorTic.IsAllTics	= false;
				myPane.YAxis.MajorTic.IsAllTics	= false;
				myPane.YAxis.Scale.IsVisible	= false;
				myPane.YAxis.Scale.Min			= 0.0;
				myPane.YAxis.Scale.Max			= mrYHighVal;

				myPane.BarSettings.ClusterScaleWidth							= 0.0;
				myPane.BarSettings.MinClusterGap								= 0f;
				myPane.BarSettings.MinBarGap									= 0f;
				myPane.BarSettings.Type											= BarType.Overlay;

				mrDeviceControl.GraphsHandler.DefineXAxisMajorMinorSteps( myPane.XAxis.Scale );

				// The row count and bar height come from this cluster's channels, so a small
				// cluster gets taller rows than a large one.
				int nPlottedChs							= groupedChCoords[i].Length;

				// Measured per pane, since each pane's chart height can differ; the fields hold
				// the last pane's values afterwards.
				SetAxisMajorStepAndFontSize( myPane );

				// Same fit test as the single-pane raster, against this cluster's channel count.
				bool displayChLabels					= ( mrAxisHeight > mrAxisMajorStepSize * nPlottedChs );

				double[] rBarTimestamps					= new double[0];
				double[] rBarX							= new double[nPlottedChs];
				double[] rBarY							= new double[nPlottedChs];

				HiLowBarItem[] bars						= new HiLowBarItem[nPlottedChs];
				TextObj[] rLabels						= new TextObj[nPlottedChs];
				string rsValue;

				// Same formula as the single-pane raster with n equal to this cluster's channel
				// count.
				mrBarHeight								= UserSettings.Instance.rasSettings.allowOverlap ? ( mrYHighVal / ((nPlottedChs - 1.0) / AppPreferences.Instance.graphsSettings.rasterPlots.barHeightFactor + 1.0) ) : ( mrYHighVal / nPlottedChs );

				// Rows follow the order produced by GroupChCoords, by rows or by columns as the
				// setting chooses.
				for( int j = 0; j < groupedChCoords[i].Length; j++ )
				{
					ChCoord chCoord						= groupedChCoords[i][j];

					rBarTimestamps						= mrDeviceControl.MeaResults.GetSpikesTimeStampsAsDouble( chCoord );

					if( UserSettings.Instance.rasSettings.allowOverlap )
					{
						rBarX[j]						= j == 0 ? mrYHighVal : rBarX[j - 1] - ( mrBarHeight / AppPreferences.Instance.graphsSettings.rasterPlots.barHeightFactor );
						rBarY[j]						= rBarX[j] - mrBarHeight;
					}
					else
					{
						rBarX[j]						= mrBarHeight * ( nPlottedChs - j );
						rBarY[j]						= rBarX[j] - mrBarHeight;
					}

					if( rBarTimestamps.Length > 0 )
					{
						PointPairList points			= new PointPairList();
						for( int ti = 0; ti < rBarTimestamps.Length; ti++ )
						{
							points.Add( rBarTimestamps[ti], rBarX[j], rBarY[j] );
						}
						bars[j]							= myPane.AddHiLowBar( "", points, AppPreferences.Instance.graphsSettings.spikeEventsColor );
						if( AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor != 0 )
							bars[j].Bar.Border			= new Border( true, AppPreferences.Instance.graphsSettings.spikeEventsColor, (float)AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor );
					}
					else
						bars[j]							= myPane.AddHiLowBar( "", rBarTimestamps, new double[0], new double[0], AppPreferences.Instance.graphsSettings.spikeEventsColor );

					// Row and Col are 1-based indexes into the chip's label layout.
					rsValue								= mrDeviceControl.MeaRecInfo.MeaChip.LayoutChLabels[chCoord.Row - 1][chCoord.Col - 1];

					// Same Tag layout of top, bottom and label that the tooltip and point-value
					// handlers expect.
					bars[j].Tag							= new object[]{ rBarX[j], rBarY[j], rsValue };

					rLabels[j]							= new TextObj( rsValue, 0, rBarY[j] + ( rBarX[j] - rBarY[j] ) / 2 );
					rLabels[j].Location.CoordinateFrame	= CoordType.XChartFractionYScale;
					rLabels[j].FontSpec.Size			= mrFontSize;
					rLabels[j].FontSpec.FontColor		= Color.Black;
					rLabels[j].Location.AlignH			= AlignH.Right;
					rLabels[j].Location.AlignV			= AlignV.Center;
					rLabels[j].FontSpec.Border.IsVisible	= false;
					rLabels[j].FontSpec.Fill.IsVisible	= false;
					rLabels[j].IsVisible				= displayChLabels;
					rLabels[j].Tag						= GraphItemTypes.RasterChLabel;

				}
				// Labels are added per pane, after all of its bars.
				myPane.GraphObjList.AddRange( rLabels );

				// Row/column labels for this pane are built from this cluster's channels and row
				// tops.
				if( !displayChLabels )
					DisplayRowColLabels( myPane, groupedChCoords[i], rBarX );

				mrDeviceControl.GraphsHandler.PlotArtifactEvents( zedGraphCtrl );
				mrDeviceControl.GraphsHandler.PlotNetBurstEvents( zedGraphCtrl );

				zedGraphCtrl.AxisChange();
			}
		}

		/// <summary>
		/// Draws one pane per visible cluster, each holding a single row of full-height bars for
		/// all spikes of that cluster's selected channels.
		/// </summary>
		private void PresentChsClustersActivity()
		{
			ChCoord[][] groupedChCoords;

			int nDefinedClusters					= mrDeviceControl.MeaResults.UserClusters.Length;
				
			if( nDefinedClusters == 0 )
			{
				BottomToolStripManager.Instance.ShowLabel( "No clusters have been defined. Please define channels lists in order to plot Per-Cluster data.", true );

				return;
			}

			UserCluster[] clusters					= ClustersControl.Instance.GetVisibleClusters();

			if( UserSettings.Instance.rasSettings.rasterOrder == RasterOrder.Rows )
				ManageChCoords.GroupChCoords( clusters, mrChCoords, SortChsOrder.ByRows, out clusters, out groupedChCoords );
			else
				ManageChCoords.GroupChCoords( clusters, mrChCoords, SortChsOrder.ByColumns, out clusters, out groupedChCoords );

			if( clusters.Length == 0 )
			{
				BottomToolStripManager.Instance.ShowLabel( "No one of the selected channels belong to the defined clusters.", true );
				
				panel.Visible						= false;

				return;
			}
			else if( clusters.Length > AppPreferences.Instance.graphsSettings.maxNoOfPlots )
			{
				BottomToolStripManager.Instance.ShowLabel( mrDeviceControl.CreateAdvisorString( clusters.Length > AppPreferences.Instance.graphsSettings.maxNoOfPlots ), true );

				return;
			}
			panel.Visible						= true;

			mrDeviceControl.GraphsHandler.BuildGraphs( panel, AnalysisPage.RasterTabPage, clusters.Length, ManageClusters.ConvertToObjects( clusters ), new GraphAssets[0] );

			ZedGraphControl zedGraphCtrl;
			GraphPane myPane;

			for( int i = 0; i < clusters.Length; i++ )
			{
				zedGraphCtrl					= (ZedGraphControl)mrDeviceControl.GraphsHandler[clusters[i]];
				zedGraphCtrl.ZoomEvent			+= new ZedGraphControl.ZoomEventHandler( OnZedControlZoomEvent );
			
				myPane							= zedGraphCtrl.GraphPane;

				myPane.BaseDimension			= 10F;
				myPane.Border.IsVisible			= false;
				myPane.Legend.IsVisible			= false;
				myPane.XAxis.ScaleFormatEvent	+= new Axis.ScaleFormatHandler( mrDeviceControl.GraphsHandler.XAxis_ScaleFormatEvent );
				myPane.XAxis.ScaleTitleEvent	+= new Axis.ScaleTitleEventHandler( mrDeviceControl.GraphsHandler.XAxis_ScaleTitleEvent );
				myPane.XAxis.Title.Text			= mrDeviceControl.AxisConfig.GetXAxisUnitMeasureString();
				myPane.XAxis.Scale.Min			= mrDeviceControl.AxisConfig.XAxisLowVal;
				myPane.XAxis.Scale.Max			= mrDeviceControl.AxisConfig.XAxisHighVal;
				myPane.XAxis.MinorTic.IsInside	= false;
				myPane.XAxis.MajorTic.IsInside	= false;
				myPane.XAxis.Type				= AxisType.Linear;

				myPane.YAxis.Title.IsVisible	= false;
				myPane.YAxis.MinorTic.IsAllTics	= false;
				myPane.YAxis.MajorTic.IsAllTics	= false;
				myPane.YAxis.Scale.IsVisible	= false;
				myPane.YAxis.Scale.Max			= 1.0;
				myPane.YAxis.Scale.Min			= 0.0;

				myPane.BarSettings.ClusterScaleWidth												= 0.0;
				myPane.BarSettings.MinClusterGap													= 0f;
				myPane.BarSettings.MinBarGap														= 0f;
				myPane.BarSettings.Type																= BarType.Cluster;

				mrDeviceControl.GraphsHandler.DefineXAxisMajorMinorSteps( myPane.XAxis.Scale );

				// One timestamp array for the cluster's whole set of channels, drawn from 0 to 1
				// like the cumulative summed view.
				double[] rBarTimestamps												= mrDeviceControl.MeaResults.GetSpikesTimeStampsAsDouble( groupedChCoords[i], true, false );
				HiLowBarItem bars;
				// An empty array still creates an empty curve, so each pane always holds one bar
				// series.
				if( rBarTimestamps.Length > 0 )
				{
					PointPairList points											= new PointPairList();
					for( int ei = 0; ei < rBarTimestamps.Length; ei++ )
					{
						points.Add( rBarTimestamps[ei], 1, 0 );
					}
					bars															= myPane.AddHiLowBar( "", points, AppPreferences.Instance.graphsSettings.spikeEventsColor );
					if( AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor != 0 )
						bars.Bar.Border												= new Border( AppPreferences.Instance.graphsSettings.spikeEventsColor, (float)AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor );
				}
				else
				{
					bars															= myPane.AddHiLowBar( "", rBarTimestamps, new double[0], new double[0], AppPreferences.Instance.graphsSettings.spikeEventsColor );
				}

				mrDeviceControl.GraphsHandler.PlotArtifactEvents( zedGraphCtrl );
				mrDeviceControl.GraphsHandler.PlotNetBurstEvents( zedGraphCtrl );

				zedGraphCtrl.AxisChange();
			}
		}

		/// <summary>
		/// Draws separator ticks and a number label for each run of consecutive channels sharing a
		/// row or column; chCoords must be non-empty and ordered so each row or column is
		/// contiguous, and positions holds each channel's row top.
		/// </summary>
		private void DisplayRowColLabels( GraphPane myPane, ChCoord[] chCoords, double[] positions )
		{
			RasterOrder orderType				= UserSettings.Instance.rasSettings.rasterOrder;

			myPane.YAxis.Title.Text				= orderType == RasterOrder.Rows ? "Rows" : "Columns";

			// Arrays are sized by the chip's row or column count, which bounds the number of
			// groups; they are trimmed to the used length at the end.
			int nlabels							= ( orderType == RasterOrder.Rows ? mrDeviceControl.MeaRecInfo.MeaChip.LayoutNRows : mrDeviceControl.MeaRecInfo.MeaChip.LayoutNCols );

			TextObj[] rLabels					= new TextObj[nlabels];
			// One more tick than labels, because each label sits between two ticks.
			GraphObj[] lineLabels				= new GraphObj[nlabels + 1];
			
			// The first tick is at the top of the scale; X runs from -0.01 to 0 in chart fraction,
			// a short mark just left of the chart edge.
			lineLabels[0]						= new LineObj( Color.Black, -0.01, mrYHighVal, 0, mrYHighVal );
			lineLabels[0].Location.CoordinateFrame	= CoordType.XChartFractionYScale;
			lineLabels[0].Tag					= GraphItemTypes.RasterTics;

			// Counts labels created, starting at 1 for the last group written after the loop.
			int nlabel							= 1;

			// The group currently being walked; reading chCoords[0] needs at least one channel.
			int currRowCol						= orderType == RasterOrder.Rows ? chCoords[0].Row : chCoords[0].Col;

			int i1								= 0;
			// A new tick is placed at the top of the first channel of each new group; for rows
			// 1,1,2,2,3 the ticks fall at the tops of channels 2 and 4, and the final tick is at
			// 0.
			for( int i = 0; i < chCoords.Length; i++ )
			{
				// A change of row or column, as the ordering setting selects, closes the current
				// group.
				if( ( orderType == RasterOrder.Rows && chCoords[i].Row != currRowCol ) || ( orderType == RasterOrder.Columns && chCoords[i].Col != currRowCol ) )
				{
					lineLabels[i1 + 1]				= new LineObj( Color.Black, -0.01, positions[i], 0, positions[i] );
					lineLabels[i1 + 1].Location.CoordinateFrame	= CoordType.XChartFractionYScale;
					lineLabels[i1 + 1].Tag			= GraphItemTypes.RasterTics;

					// The label sits midway between the group's upper and lower ticks and shows
					// the number of the group just closed.
					rLabels[i1]						= new TextObj( currRowCol.ToString(), 0, ( lineLabels[i1].Location.Y + lineLabels[i1 + 1].Location.Y ) / 2 );
					rLabels[i1].Location.CoordinateFrame	= CoordType.XChartFractionYScale;
					rLabels[i1].FontSpec.Size		= mrFontSize;
					rLabels[i1].FontSpec.FontColor	= Color.Black;
					rLabels[i1].Location.AlignH		= AlignH.Right;
					rLabels[i1].Location.AlignV		= AlignV.Center;
					rLabels[i1].FontSpec.Border.IsVisible	= false;
					rLabels[i1].FontSpec.Fill.IsVisible		= false;
					// Hidden when the group's span between ticks is not larger than the text
					// height; the zoom handler recomputes this using the span stored in the Tag.
					rLabels[i1].IsVisible			= ( lineLabels[i1].Location.Y - lineLabels[i1 + 1].Location.Y > mrAxisMajorStepSize );
					// The Tag keeps the type marker plus the upper and lower tick positions, read
					// by the zoom handler.
					rLabels[i1].Tag					= new object[]{ GraphItemTypes.RasterChRowLabel, lineLabels[i1].Location.Y, lineLabels[i1 + 1].Location.Y };

					i1++;
					nlabel++;
				
					currRowCol						= orderType == RasterOrder.Rows ? chCoords[i].Row : chCoords[i].Col;
				}
			}
			// Closes the last group with a tick at 0, the bottom of the scale.
			lineLabels[i1 + 1]						= new LineObj( Color.Black, -0.01, 0, 0, 0 );
			lineLabels[i1 + 1].Location.CoordinateFrame	= CoordType.XChartFractionYScale;
			lineLabels[i1 + 1].Tag					= GraphItemTypes.RasterTics;

			// Label for the final group, built the same way as those inside the loop.
			rLabels[i1]								= new TextObj( currRowCol.ToString(), 0, ( lineLabels[i1].Location.Y + lineLabels[i1 + 1].Location.Y ) / 2 );
			rLabels[i1].Location.CoordinateFrame	= CoordType.XChartFractionYScale;
			rLabels[i1].FontSpec.Size				= mrFontSize;
			rLabels[i1].FontSpec.FontColor			= Color.Black;
			rLabels[i1].Location.AlignH				= AlignH.Right;
			rLabels[i1].Location.AlignV				= AlignV.Center;
			rLabels[i1].FontSpec.Border.IsVisible	= false;
			rLabels[i1].FontSpec.Fill.IsVisible		= false;
			rLabels[i1].IsVisible					= ( lineLabels[i1].Location.Y - lineLabels[i1 + 1].Location.Y > mrAxisMajorStepSize );
			rLabels[i1].Tag							= new object[]{ GraphItemTypes.RasterChRowLabel, lineLabels[i1].Location.Y, lineLabels[i1 + 1].Location.Y };

			// Drops the unused tail: nlabel labels and nlabel + 1 ticks were filled.
			lineLabels								= (GraphObj[])ManageArrays.TrimArray( lineLabels, nlabel + 1 );

			rLabels									= (TextObj[])ManageArrays.TrimArray( rLabels, nlabel );

			myPane.GraphObjList.AddRange( lineLabels );
			myPane.GraphObjList.AddRange( rLabels );
		}

		/// <summary>
		/// Builds one pane per selected channel, each a single row of full-height bars for that
		/// channel's spikes; only the time-zoom handling beyond the label pass is hooked.
		/// </summary>
		private void DisplayAllChannels()
		{
			// Refuses to draw more panes than the preference allows, showing an advisory message
			// and leaving the panel hidden.
			if( mrChCoords.Length > AppPreferences.Instance.graphsSettings.maxNoOfPlots )
			{
				BottomToolStripManager.Instance.ShowLabel( mrDeviceControl.CreateAdvisorString( mrChCoords.Length > AppPreferences.Instance.graphsSettings.maxNoOfPlots ), true );
				
				return;
			}

			panel.Visible							= true;

			// Graphs are keyed by channel coordinate, which the indexer below uses.
			mrDeviceControl.GraphsHandler.BuildGraphs( panel, AnalysisPage.RasterTabPage, mrChCoords.Length, ManageChCoords.ConvertToObjects( mrChCoords ), new GraphAssets[0] );

			ZedGraphControl zedGraphCtrl;
			GraphPane myPane;
			
			for( int i = 0; i < mrChCoords.Length; i++ )
			{
				// The control built for this channel.
				zedGraphCtrl						= mrDeviceControl.GraphsHandler[mrChCoords[i]];
				zedGraphCtrl.ZoomEvent				+= new ZedGraphControl.ZoomEventHandler( OnZedControlZoomEvent );

				myPane								= zedGraphCtrl.GraphPane;

				myPane.BaseDimension				= 10F;
				myPane.Border.IsVisible				= false;
				myPane.Legend.IsVisible				= false;
				myPane.XAxis.ScaleFormatEvent		+= new Axis.ScaleFormatHandler( mrDeviceControl.GraphsHandler.XAxis_ScaleFormatEvent );
				myPane.XAxis.ScaleTitleEvent		+= new Axis.ScaleTitleEventHandler( mrDeviceControl.GraphsHandler.XAxis_ScaleTitleEvent );
				myPane.XAxis.Title.Text				= mrDeviceControl.AxisConfig.GetXAxisUnitMeasureString();
				myPane.XAxis.Scale.Min				= mrDeviceControl.AxisConfig.XAxisLowVal;
				myPane.XAxis.Scale.Max				= mrDeviceControl.AxisConfig.XAxisHighVal;
				myPane.XAxis.MinorTic.IsInside		= false;
				myPane.XAxis.MajorTic.IsInside		= false;
				myPane.XAxis.Type					= AxisType.Linear;

				myPane.YAxis.Title.IsVisible		= false;
				myPane.YAxis.MinorTic.IsAllTics		= false;
				myPane.YAxis.MajorTic.IsAllTics		= false;
				myPane.YAxis.Scale.IsVisible		= false;
				myPane.YAxis.Scale.Min				= 0.0;
				myPane.YAxis.Scale.Max				= 1.0;
				
				myPane.BarSettings.ClusterScaleWidth	= 0.0;
				myPane.BarSettings.MinClusterGap		= 0f;
				myPane.BarSettings.MinBarGap			= 0f;
				myPane.BarSettings.Type					= BarType.Cluster;

				mrDeviceControl.GraphsHandler.DefineXAxisMajorMinorSteps( myPane.XAxis.Scale );

				// Timestamps for this channel alone, drawn as bars from 0 to 1.
				double[] rBarTimestamps				= mrDeviceControl.MeaResults.GetSpikesTimeStampsAsDouble( mrChCoords[i] );

				HiLowBarItem bars;
				if( rBarTimestamps.Length > 0 )
				{
					PointPairList points			= new PointPairList();
					for( int ei = 0; ei < rBarTimestamps.Length; ei++ )
					{
						points.Add( rBarTimestamps[ei], 1, 0 );
					}
					bars							= myPane.AddHiLowBar( "", points, AppPreferences.Instance.graphsSettings.spikeEventsColor );
					if( AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor != 0 )
						bars.Bar.Border				= new Border( AppPreferences.Instance.graphsSettings.spikeEventsColor, (float)AppPreferences.Instance.graphsSettings.rasterPlots.barWidthFactor );
				}
				else
					bars							= myPane.AddHiLowBar( "", rBarTimestamps, new double[0], new double[0], AppPreferences.Instance.graphsSettings.spikeEventsColor );

				mrDeviceControl.GraphsHandler.PlotArtifactEvents( zedGraphCtrl );
				mrDeviceControl.GraphsHandler.PlotNetBurstEvents( zedGraphCtrl );

				zedGraphCtrl.AxisChange();
			}
		}

		/// <summary>
		/// Stores the pane's chart height in pixels and the height of one label line; both feed
		/// every label-fit test in the drawing methods and the zoom handler.
		/// </summary>
		private void SetAxisMajorStepAndFontSize( GraphPane myPane )
		{
			// A graphics context from this control is used to lay out the pane at its current
			// scale factor without drawing it.
			RectangleF axisRect						= myPane.CalcChartRect( this.CreateGraphics(), myPane.CalcScaleFactor() );
			// Rounded to whole pixels.
			float axisHeight						= (float)Math.Round( axisRect.Height );
			mrAxisHeight							= axisHeight;

			TextObj axisMajorStepTextObj			= new TextObj( "0123456789", 0, 0 );
			axisMajorStepTextObj.FontSpec.Size		= mrFontSize;
			// Height of a line of digits at mrFontSize, taken as the room each label needs.
			mrAxisMajorStepSize						= axisMajorStepTextObj.FontSpec.GetHeight( myPane.CalcScaleFactor() );
		}

		/// <summary>
		/// Returns true when either snapshot is missing or differs from the live user settings.
		/// </summary>
		private bool SettingsChanged()
		{
			// Until both snapshots are taken this returns true, so every visibility change
			// redraws. The snapshots are taken by the settings handlers and on a redraw when shown.
			if( mrGenAnalysisSettings == null || !mrGenAnalysisSettings.SettingsEqual( UserSettings.Instance.genAnalysisSettings ) || mrRasSettings == null || !mrRasSettings.SettingsEqual( UserSettings.Instance.rasSettings ) )
				return true;
			else
				return false;
		}

		/// <summary>
		/// Redraws on becoming visible when marked invalidated or when settings moved on since the
		/// last snapshot, taking both snapshots first so the next check sees them as current.
		/// </summary>
		private void OnTabPageVisibleChanged( object sender, System.EventArgs e )
		{
			// Design mode is excluded because the device control and settings are not set up in
			// the designer.
			if( this.Visible && !this.DesignMode && ( invalidated || SettingsChanged() ) )
			{
				mrGenAnalysisSettings			= (GenAnalysisSettings)UserSettings.Instance.genAnalysisSettings.Clone();
				mrRasSettings					= (RasSettings)UserSettings.Instance.rasSettings.Clone();
				Redraw();
			}
		}

		/// <summary>
		/// Hooked on raster panes but does nothing.
		/// </summary>
		private void OnZedControlMouseClick( object sender, MouseEventArgs e )
		{
		}
		/// <summary>
		/// Shows a tooltip with the channel label of the raster row under the mouse, using the top,
		/// bottom and label stored in each curve's Tag.
		/// </summary>
		private void OnZedControlMouseMove( object sender, MouseEventArgs e )
		{
			try
			{
				ZedGraphControl zedGraphCtrl		= sender as ZedGraphControl;
				// When the context menu item named show_val is checked, point values are shown
				// through OnPointValueEvent, so this tooltip is skipped.
				ToolStripMenuItem miValueOption		= (ToolStripMenuItem)zedGraphCtrl.ContextMenuStrip.Items["show_val"];
				
				if( miValueOption != null && miValueOption.Checked )
					return;

				if( zedGraphCtrl != null )
				{
					double x;
					double y;
					// The current cursor position is read again rather than taken from the event
					// arguments.
					Point currPoint					= zedGraphCtrl.PointToClient( Control.MousePosition );

					// Converts pixels to scale units, so y can be compared with the row tops and
					// bottoms.
					zedGraphCtrl.GraphPane.ReverseTransform( currPoint, out x, out y );
					// Skips repeated events at the same point, avoiding a rescan of every curve.
					if( x == rPrevXCoordValue && y == rPrevYCoordValue )
					{
						return;
					}
					else
					{
						rPrevXCoordValue			= x;
						rPrevYCoordValue			= y;
					}
					// Pixel rectangle of the chart area; outside it the tooltip is hidden.
					RectangleF clientRect			=  zedGraphCtrl.GraphPane.Chart.Rect;

					if( clientRect.Contains( new PointF( currPoint.X, currPoint.Y ) ) )
					{
						CurveList curveList					= zedGraphCtrl.GraphPane.CurveList;
						object[] barTag;
						double barY;
						double barBottom;

						for( int i = 0; i < curveList.Count; i++ )
						{
							if( curveList[i] == null )
								continue;

							// Reads each curve's Tag as object[] of top, bottom and label; any
							// cast or unboxing failure ends in the catch below.
							barTag							= (object[])curveList[i].Tag;
							barY							= (double)barTag[0];
							barBottom						= (double)barTag[1];

							// The first curve whose span holds y wins; with overlap on, the upper
							// of two overlapping rows is found first because rows were added top
							// to bottom.
							if( y < barBottom )
								continue;

							if( y > barY )
								continue;

							mrToolTip.SetToolTip( zedGraphCtrl, (string)barTag[2] );
							return;
						}
					}
					else
					{
						// Hidden when the pointer leaves the chart area.
						mrToolTip.Hide( zedGraphCtrl );
					}
				}
			}
			catch( Exception ex )
			{
				// Errors are passed to the application messages manager rather than thrown from
				// the event handler.
				AppMessagesManager.Instance.AddException( ex );
			}
		}

		/// <summary>
		/// After syncing the time range, chooses between per-channel labels and row/column labels
		/// for the zoomed Y range, showing only those inside it.
		/// </summary>
		private void OnZedControlZoomEvent( ZedGraphControl sender, ZoomState oldState, ZoomState newState )
		{
			try
			{
				// Syncs the shared time axis first, as every pane does on zoom.
				OnZedControlTimeZoomEvent( sender, oldState, newState );

				// ZedGraph's GraphObjList derives from List<GraphObj>, so the cast gives access to
				// FindAll.
				IEnumerable<ZedGraph.GraphObj> graphObjListEnumerable	= sender.GraphPane.GraphObjList;

				System.Collections.Generic.List<ZedGraph.GraphObj> eventLabesList			= graphObjListEnumerable as System.Collections.Generic.List<ZedGraph.GraphObj>;

				// Labels and ticks are told apart by the Tags set in the drawing methods; a label
				// with an object[] Tag counts as a row/column label.
				System.Collections.Generic.List<ZedGraph.GraphObj> rowcolLabelsList			= eventLabesList.FindAll( GraphItemChecks.IsRasterChRowLabel );
				System.Collections.Generic.List<ZedGraph.GraphObj> rowcolLinesList			= eventLabesList.FindAll( GraphItemChecks.IsRasterTics );
				System.Collections.Generic.List<ZedGraph.GraphObj> channelLabelsList			= eventLabesList.FindAll( GraphItemChecks.IsRasterChLabel );

				// Measures again, since the pane's chart height can change with zoom.
				SetAxisMajorStepAndFontSize( sender.GraphPane );

				int visibleObjects										= 0;
				
				double highVal											= sender.GraphPane.YAxis.Scale.Max;
				double lowVal											= sender.GraphPane.YAxis.Scale.Min;

				// Counts channel labels whose extent overlaps the visible range from lowVal to
				// highVal.
				for( int i = 0; i < channelLabelsList.Count; i++ )
				{
					if( channelLabelsList[i].Location.TopLeft.Y > highVal || channelLabelsList[i].Location.BottomRight.Y < lowVal )
					    continue;
					visibleObjects++;
				}

				// If all visible channel labels fit in the chart height, channel labels are shown
				// and row/column labels and ticks are hidden.
				if( mrAxisMajorStepSize * visibleObjects < mrAxisHeight )
				{
					sender.GraphPane.YAxis.Title.Text	= "Channels";
					for( int i = 0; i < channelLabelsList.Count; i++ )
					{
						if( channelLabelsList[i].Location.TopLeft.Y > highVal || channelLabelsList[i].Location.BottomRight.Y < lowVal )
						{
							channelLabelsList[i].IsVisible	= false;
							continue;
						}

						channelLabelsList[i].IsVisible		= true;
					}
					rowcolLabelsList.ForEach( GraphItemVisibility.HideItem );
					rowcolLinesList.ForEach( GraphItemVisibility.HideItem );
				}
				else
				{
					// Otherwise the axis title names the grouping and row/column labels take over.
					sender.GraphPane.YAxis.Title.Text	= UserSettings.Instance.rasSettings.rasterOrder == RasterOrder.Rows ? "Rows" : "Columns";
					channelLabelsList.ForEach( GraphItemVisibility.HideItem );

					for( int i = 0; i < rowcolLabelsList.Count; i++ )
					{
						if( rowcolLabelsList[i].Location.TopLeft.Y > highVal || rowcolLabelsList[i].Location.BottomRight.Y < lowVal )
						{
							rowcolLabelsList[i].IsVisible	= false;
							continue;
						}

						// The Tag carries the group's upper and lower tick positions set in
						// DisplayRowColLabels.
						object[] tag					= (object[])rowcolLabelsList[i].Tag;
						double labelHight				= (double)tag[1];
						double labelBottom				= (double)tag[2];

						// The span is scaled by the zoom factor: at full view high minus low is
						// 10000 and the span is used as is, while zooming to a range of 2500
						// multiplies it by 4 before comparing with the label height.
						rowcolLabelsList[i].IsVisible	= ( ( ( labelHight - labelBottom ) * mrYHighVal ) / ( highVal - lowVal ) > mrAxisMajorStepSize );
					}

					// Ticks are shown whenever they fall in the visible range.
					for( int i = 0; i < rowcolLinesList.Count; i++ )
					{
						if( rowcolLinesList[i].Location.TopLeft.Y > highVal || rowcolLinesList[i].Location.BottomRight.Y < lowVal )
						{
							rowcolLinesList[i].IsVisible	= false;
							continue;
						}
						rowcolLinesList[i].IsVisible		= true;
					}
				}
			}
			catch( Exception ex )
			{
				AppMessagesManager.Instance.AddException( ex );
			}

		}

		/// <summary>
		/// Pushes the pane's time range into the shared axis configuration in seconds, then updates
		/// the stream track bar, the command components and the zoom state of the other graphs.
		/// </summary>
		private void OnZedControlTimeZoomEvent( ZedGraphControl sender, ZoomState oldState, ZoomState newState )
		{
			AxisConfiguration axisConfig		= mrDeviceControl.AxisConfig;
			// Scale Min and Max are passed as seconds.
			axisConfig.SetXAxisLowValDisp( sender.GraphPane.XAxis.Scale.Min, TimeUnitMeasures.Seconds );
			axisConfig.SetXAxisHighValDisp( sender.GraphPane.XAxis.Scale.Max, TimeUnitMeasures.Seconds );
			// Anything bound to the shared axis configuration is refreshed from the new range.
			mrDeviceControl.RecRepControl.UpdateStreamTrackBar();
			CommandsControl.Instance.UpdateComponents( mrDeviceControl.AxisConfig );

			// Applies the new range to the other graphs held by the handler.
			mrDeviceControl.GraphsHandler.UpdateGraphsZoomState( mrDeviceControl.AxisConfig, false, false );
		}

		/// <summary>
		/// Text for ZedGraph's point-value display: the channel label from the curve's Tag and the
		/// spike time formatted with the axis unit and sampling rate.
		/// </summary>
		private string OnPointValueEvent( ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt )
		{
			// Relies on every curve carrying the object[] Tag whose third item is the label, as
			// set in the per-row raster layouts.
			return "Ch " + (string)((object[])curve.Tag)[2] + "; " + GuiUtilities.CreateTimeValueString( curve.Points[iPt].X, mrDeviceControl.AxisConfig.XAxisUnitMeasure, mrDeviceControl.MeaRecInfo.SamplingRate );
		}

		/// <summary>
		/// Reacts only to spike-detection results; draws at once if visible, otherwise defers the
		/// draw until the control is shown.
		/// </summary>
		private void OnResultsChanged( object sender, MeaResults.ResultsChangedEventArgs e )
		{
			if( e.AnalysesType != AnalysesType.SpikeDetection )
				return;

			// When hidden, the flag makes OnTabPageVisibleChanged redraw on next show.
			if( this.Visible )
				Redraw();
			else
				invalidated = true;
		}

		/// <summary>
		/// Acts only while visible; when hidden the change is caught by SettingsChanged on next
		/// show.
		/// </summary>
		private void OnGeneralSettingsChanged( object sender, SettingsControl.GeneralSettingsChangedEventArgs e )
		{
			if( this.Visible && SettingsChanged() )
			{
				// Stores a copy of the event's settings so later edits to them do not change the
				// snapshot.
				mrGenAnalysisSettings			= (GenAnalysisSettings)e.GenAnalysisSettings.Clone();

				Redraw();
			}
		}
		/// <summary>
		/// Only raster settings events are handled; other analysis settings are ignored.
		/// </summary>
		private void OnSettingsChanged( object sender, SettingsControl.SettingsChangedEventArgs e )
		{
			if( ! (e.AnalysisSettingsBase is RasSettings) )
				return;

			if( this.Visible && SettingsChanged() )
			{
				// Copies the new raster settings as the snapshot before redrawing.
				mrRasSettings					= (RasSettings)e.AnalysisSettingsBase.Clone();

				Redraw();
			}
		}

		/// <summary>
		/// Redraws, or marks for redraw, only when the change is for this device and the plot type
		/// is per-cluster, since only those layouts depend on clusters.
		/// </summary>
		private void OnClustersChanged( object sender, ClustersControl.ClustersChangedEventArgs e )
		{
			BWGuid bwGuid							= e.BWGuid;
			BWGuid myBWGuid							= mrDeviceControl.BWGuid;
			
			if( bwGuid == myBWGuid && UserSettings.Instance.genAnalysisSettings.plotType == PlotType.PerCluster )
			{
				if( this.Visible )
					Redraw();
				else
					invalidated						= true;
			}
		}

		#endregion

		#region Control Methods

		/// <summary>
		/// Identifies this control as the raster tab page to the graphs handler and the base class.
		/// </summary>
		public override AnalysisPage AnalysisPage
		{
			get { return AnalysisPage.RasterTabPage; }
		}

		/// <summary>
		/// Returns true for every reason, so any invalidation marks this control for redraw.
		/// </summary>
		public override bool RequireInvalidation( InvalidationReason invalidationReason )
		{
			switch( invalidationReason )
			{
				case InvalidationReason.TimeAreaChanged:
					return true;

				default:
					return true;
			}
		}
		
		/// <summary>
		/// Clears the panel, refreshes the selected channels, checks that spike results and a
		/// selection exist, then dispatches to the layout chosen by plot type and the
		/// summed-activity setting.
		/// </summary>
		public override void Redraw()
		{
			try
			{
				// Hidden first, so any early return leaves no stale graphs on show; the layout
				// methods show it once they draw.
				panel.Visible							= false;

				// The channel selection is read once here and used by all layout methods.
				mrChCoords								= mrDeviceControl.SelectedChCoords;

				BottomToolStripManager.Instance.HideLabel( true );

				// The three checks run in order: detection not run, no spikes found, no channels
				// selected; each shows a message and leaves invalidated set.
				if( !mrDeviceControl.MeaResults.IsAnalysisPerformed( AnalysesType.SpikeDetection ) )
				{
					BottomToolStripManager.Instance.ShowLabel( "No available data to display. Please select \"Analysys\" to process spike detection.", true );

					return;
				}
				else if( !mrDeviceControl.MeaResults.ExistResultsOn( AnalysesType.SpikeDetection ) )
				{
					BottomToolStripManager.Instance.ShowLabel( "No spikes have been found. Please select \"Analysys\" to process spike detection.", true );

					return;
				}
				else if( mrChCoords.Length == 0 )
				{
					BottomToolStripManager.Instance.ShowLabel( "Please select channels in order to plot a raster.", true );

					return;
				}

				// The wait cursor is set only after the checks pass.
				Cursor.Current							= Cursors.WaitCursor;

				// Cumulative and per-cluster each pick summed activity or per-row raster;
				// per-channel always draws one pane per channel.
				switch( UserSettings.Instance.genAnalysisSettings.plotType )
				{
					case PlotType.Cumulative:
					
						if( UserSettings.Instance.rasSettings.summedActivity )
							PresentSelectedChsActivity();
						else
							PresentSelectedChsRaster();
						
						break;

					case PlotType.PerChannel:
				
							DisplayAllChannels();
						break;

					case PlotType.PerCluster:
				
						if( UserSettings.Instance.rasSettings.summedActivity )
							PresentChsClustersActivity();
						else
							PresentChsClustersRaster();

						break;

					default:
						break;
				}

				// Cleared once a layout method has returned, including when it returned early with
				// a message.
				invalidated						= false;

				Cursor.Current					= Cursors.Default;
			}
			catch( Exception ex )
			{
				AppMessagesManager.Instance.AddException( ex );
			}
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Standard designer disposal of the components container before the base class disposes.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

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
			// RasterPlotControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel);
			this.Name = "RasterPlotControl";
			this.Size = new System.Drawing.Size(451, 241);
			this.VisibleChanged += new System.EventHandler(this.OnTabPageVisibleChanged);
			this.ResumeLayout(false);

		}
		#endregion
		
	}
}
