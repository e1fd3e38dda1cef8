/*
 * A dockable WinForms control that replays recorded multichannel raw data, either as a loaded time
 * window or at a moving stream position. InitializeForReplaying must run first: it stores the
 * device, recording info, axis configuration and graphs handler, and creates the chunk loader that
 * Redraw and the stream methods read. In full view, Redraw validates the channel selection,
 * StartRawLoading hooks the loader and status-bar events, and OnLoadingFinished hands the loaded
 * arrays to DrawRawGraphs on the UI thread. In replay mode, a background thread running ReplayLoop
 * and the public MoveStream overloads advance frameTrackBar by a step worked out from the sampling
 * rate, the speed slider and the time since the last step. Zooming any graph writes the new ranges
 * back into the shared AxisConfiguration, which then drives the slider range and every other
 * graph.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Diagnostics;
using ZedGraph;
using TD.SandDock;
using CybeNix.Diagnostic;
using CybeNix.Common;
using CybeNix.DataStorage;
using CybeNix.DataSupport;
using CybeNix.Acquisition;
using CybeNix.DataProcessing;
using CybeNix.DataProcessing.Scheduling;
using CybeNix.Configurations;
using CybeNix.GUI.Forms;
using CybeNix.GUI.Controls;
using static CybeNix.Common.Utilities;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// Recorder-Replayer that can be docked in the main panel of any window interface. 
    /// </summary>
    public partial class RecRepControl : AnalysisControlBase, IDisposable
    {
        //CONSTANTS
        private const int SpeedScaleMax = 200;

        //STATIC FIELDS
        private static RecRepControl Instance;


        //CLASS FIELDS
        //-Data members
        private object lockObject = new object();
        private CybeNix.Configurations.RrdSettings rrdSettings;
        private UserControlModes userMode;
        /// <summary>
        /// Null means the opened file has no raw data; Redraw then only shows a status message, and
        /// the device-dependent setup in InitializeForReplaying is skipped.
        /// </summary>
        private Device device;
        private MeaRecInfo recordingInfo;
        private int replayDelayMs = 50;
        private AcquisitionStatus acquisitionStatus;
        private RawVisualizationStatus rawVisualizationStatus;
        private AxisConfiguration axisConfiguration;
        private GraphsHandler graphsHandler;
        private AcqSettingsForm acqSettingsForm;
        private AcqSettings acqSettings;
        private AcqSettingsOnline acqSettingsOnline;
        private EvaluateNoiseForm evaluateNoiseForm;
        private bool initialized = false;
        private int acquisitionErrorCount;
        /// <summary>
        /// Channels plotted by ShowReplayTraces; set from InitializeForReplaying or the
        /// SelectedChCoords setter, not from the device image selection.
        /// </summary>
        private ChCoord[] channelCoords;
        /// <summary>
        /// Frame from which InitializeForReplaying draws the first replay plot; it is reset to 0
        /// there before that plot.
        /// </summary>
        private long lastFrameNumber;
        private float currentTimeSeconds;
        private int lastSliderValue;
        private ChunkLoader<double> rawDataLoader;
        /// <summary>
        /// Set by the AxisConfiguration setter while in full view and cleared by DrawRawGraphs once
        /// the rebuilt graphs have had the zoom state applied.
        /// </summary>
        private bool pendingGraphsUpdate;
        /// <summary>
        /// Passed to UpdateGraphsZoomState when a pending axis update is applied after loading.
        /// </summary>
        private bool preserveZoom;
        private ToolTip toolTip;
        /// <summary>
        /// Set by StartReplaying and cleared by StopReplaying; MoveStream reads it to decide
        /// whether reaching the end must stop playback.
        /// </summary>
        private bool isReplaying = false;
        private bool isDraggingFrameSlider = false;
        /// <summary>
        /// A new thread is created by every StartReplaying call and runs ReplayLoop at below-normal
        /// priority.
        /// </summary>
        private Thread replayerThread;
        private AcqProtocol acqProtocol;    //the currently used protocol
        private ExpNotes experimentNotes;
        private EventHandler<LongProgressChangedEventArgs> longProgressChanged;
        private ProgressBarForm progressBarForm;
        
        //Device images refresh
        private Stopwatch moveStopwatch = new Stopwatch();
        private DateTime lastRefreshTime = DateTime.MinValue;
        private SWorker deviceImageRefreshWorker = new SWorker("DeviceImageRefresh");
        private SWorker graphWorker = new SWorker("GraphsRefresh");

        private Dictionary<ushort, BoundedList<double>> boundedListsByChannel;
        private ChannelData channelStateHolder;
        public bool holdBufferedData = false;

        private int selectedNoteIndex = -1;

        private Stopwatch frameStopwatch = new Stopwatch();
        private DateTime tstart;
        private bool isBusy = false;
        private ParallelOptions parallelOptions;
        private ClosedLoopServer.Status closedLoopStatus;
        private int pendingStepCount;
        private PeakDetectionForm peakDetectionForm;
        /// <summary>
        /// Subscribers are notified through OnPositionChanged each time UpdateStreamTrackBar
        /// recomputes the slider.
        /// </summary>
        private EventHandler<EventArgs> positionChanged;

        public long debugNReceivedFrames;
        public long debugNInitDiffTicks;
        public bool debugMsgBeingShowed;

        //-Designer members
        private IContainer components;
        private SandDockManager sandDockManager;
        private DockableWindow imageDeviceDockableWindow;
        private DockableWindow acqWindow;
        private DockContainer dockContainer;
        private DeviceImage deviceImage;
        private GroupBox timingsGroupBox;
        private System.Windows.Forms.Label elapsedTimeLabel;
        private ProgressBar loadProgressBar;
        private System.Windows.Forms.Label remainingTimeLabel;
        private GroupBox controlsGroupBox;
        private ColorScaleImage colorScaleImage;
        private Panel graphsPanel;
        private DockableWindow recRepDockWindow;
        private System.Windows.Forms.Label dataStreamPositionLabel;
        private System.Windows.Forms.Label dataStreamEndLabel;
        private System.Windows.Forms.Label dataStreamStartLabel;
        private TrackBar speedTrackBar;
        private TrackBar frameTrackBar;
        private System.Windows.Forms.Label speedLabel;
        private DockContainer trackDockContainer;
        private DockableWindow notesWindow;
        private ContextMenuStrip commentsContextMenuStrip;
        private ToolStripMenuItem CheckableMenuItem;
        private ToolStripMenuItem addFieldToolStripMenuItem;
        private ToolStripMenuItem renameFieldToolStripMenuItem;
        private ToolStripMenuItem removeMenuItem;
        private DockableWindow controlWindow;
        private NumericUpDown TemperatureInput;
        private TextBox debugTextBox;
        private CheckBox tempOnOffCheckBox;
        private CheckBox loopCheckBox;
        private System.Windows.Forms.Label fileLengthLabel;
        private System.Windows.Forms.Label diskFreeSpaceLabel;
        private ContextMenuStrip settingsContextMenuStrip1;
        private ToolStripMenuItem testModeToolStripMenuItem;
        private ContextMenuStrip optionsContextMenu;
        private DockableWindow onlineStatDockableWindow;
        private ToolStripMenuItem onlineStatisticsToolStripMenuItem;
        private System.Windows.Forms.Label tempLabel;
        private DynamicPictureBox dynamicPictureBox;
        private Panel controlPanel;
        private DockableWindow protocolDockWindow;
        private AcqProtocolControl acqProtocolControl;
        private SplitButton playButton;
        private SplitButton pauseButton;
        private SplitButton stopButton;
        private SplitButton stopSplitButton;
        private SplitButton showSpkSplitButton;
        private SplitButton recSplitButton;
        private PictureBox waitPictureBox;
        private SplitButton colorButton;
        private SplitButton biochipButton;
        private SplitButton closedLoopButton;
        private SplitButton calibrationSplitButton;
        private TextBox valueTextBox;
        private System.Windows.Forms.Label onlineStatAgSatLabel;
        private System.Windows.Forms.Label debugLabel;
        private TrackBar calibrationTrackBar;

        //PUBLIC PROPERTIES
        public CybeNix.DataProcessing.Scheduling.SWorker DeviceImageRefreshSWorker
        {
            get { return deviceImageRefreshWorker; }
        }

        public CybeNix.DataProcessing.Scheduling.SWorker GraphsRefreshSWorker
        {
            get { return graphWorker; }
        }
        
        public static RecRepControl SIRec
        {
            get { return Instance; }
        }
        
        public DeviceImage DeviceImage
        {
            get { return deviceImage; }
        }
        
        public bool IsInitialized
        {
            get { return initialized; }
        }
        
        public CybeNix.Configurations.RrdSettings Settings
        {
            get { return rrdSettings; }
        }
        
        public AcquisitionStatus AcquisitionStatus
        {
            get { return acquisitionStatus; }
        }

        public MeaRecInfo MeaRecInfo
        {
            get { return recordingInfo; }
        }
        
        public AxisConfiguration AxisConfiguration
        {
            get { return axisConfiguration; }
            // Assigning null is stored but skips the slider update; in full view the graphs are
            // not redrawn here, only flagged so DrawRawGraphs applies the new zoom after the next
            // load completes.
            set
            {
                axisConfiguration = value;
                if (axisConfiguration != null) 
                    UpdateStreamTrackBar();

                //update graphs and markers if the raw data are visiualized
                if (rawVisualizationStatus == RawVisualizationStatus.FullView)
                    pendingGraphsUpdate = true;
            }
        }
        
        public ChCoord[] SelectableChCoords
        {
            get { return recordingInfo.AllRecChs; }
        }

        /// <summary>
        /// The getter asks deviceImage for its current selection, while the setter only stores
        /// channelCoords; assigning therefore changes what ShowReplayTraces plots, not what the
        /// getter returns.
        /// </summary>
        public ChCoord[] SelectedChCoords
        {
            get
            {
                return (deviceImage.GetSelectedChannelCoords());
            }
            set
            {
                channelCoords = value;
            }
        }

        public Panel RawPanel
        {
            get { return graphsPanel; }
        }

        public RawVisualizationStatus RawVisualizationStatus
        {
            get { return rawVisualizationStatus; }
        }
        
        public ChunkLoader<double> RawDataLoader
        {
            get { return rawDataLoader; }
        }
        
        public UserControlModes UserMode
        {
            get { return userMode; }
        }
        
        public TrackBar DataStreamTrackBar
        {
            get { return frameTrackBar; }
        }
        
        //PRIVATE PROPERTIES
        private double PlaybackSpeedFactor
        {
            // Maps slider value v to 10^(v/100): v = 200 gives 100x, v = 0 gives 1x, v = -200
            // gives 0.01x. The minimum (-201) returns -1, which MoveStream reads as single-frame
            // stepping.
            get
            {
                if (speedTrackBar.Value != speedTrackBar.Minimum)
                    return Math.Pow(10, (double)speedTrackBar.Value / (double)100);
                else
                    return -1;
            }
        }
        
        /// <summary>
        /// True when playback is in progress.
        /// </summary>
        public bool IsPlaybackRunning
        {
            get { return isReplaying; }
        }



        public RecRepControl()
        {
            initialized = false;
            InitializeComponent();
            // The range -201..200 leaves one position below -200 as the single-step setting; ticks
            // every 40 units mark every 0.4 decade of speed.
            speedTrackBar.Maximum = SpeedScaleMax;
            speedTrackBar.Minimum = -(SpeedScaleMax + 1);
            speedTrackBar.TickFrequency = 40;
        }

        public override void Redraw()
        {
            // The panel is hidden and any running load stopped before validation, so an early
            // return leaves no stale graphs or progress bar on screen.
            graphsPanel.Visible = false;
            rawDataLoader.StopLoading();
            BottomToolStripManager.Instance.HideProgressBarItems();

            // The three checks run in order: no device, no channel selected, then more channels
            // than maxNoOfRawTraces. Only the two selection checks store the command status before
            // returning.
            if (device == null)
            {
                BottomToolStripManager.Instance.ShowLabel("No raw data linked to the opened file; raw trace visualization and analysis are disabled", true);
                return;
            }
            else if (SelectedChCoords.Length == 0)
            {
                BottomToolStripManager.Instance.ShowLabel("Select up to " + Convert.ToString(AppPreferences.Instance.graphsSettings.maxNoOfRawTraces) + " channels to display raw data", true);
                CommandsControl.Instance.StoreStatus();
                return;
            }
            else if (SelectedChCoords.Length > AppPreferences.Instance.graphsSettings.maxNoOfRawTraces)
            {
                BottomToolStripManager.Instance.ShowLabel("A maximum of " + Convert.ToString(AppPreferences.Instance.graphsSettings.maxNoOfRawTraces) + " channels can be displayed", true);
                CommandsControl.Instance.StoreStatus();
                return;
            }

            // Full view loads the whole axis window from disk; any other status redraws the replay
            // traces at the slider position.
            if (rawVisualizationStatus == RawVisualizationStatus.FullView)
            {
                StartRawLoading();
            }
            else
            {
                //playback raw data
                ShowReplayTraces();
            }
        }

        private void StartRawLoading()
        {
            //read selected range
            try
            {
                // A zero-width X window has nothing to load, so loading is refused before the
                // progress bar is shown.
                if (axisConfiguration.XAxisInterval == 0)
                {
                    BottomToolStripManager.Instance.ShowLabel("No time interval is selected", true);
                    CommandsControl.Instance.StoreStatus();
                    return;
                }
                BottomToolStripManager.Instance.ShowProgressBarAndCancelButton("Please wait while loading...");

                // Each handler is removed before it is added, so repeated loads keep exactly one
                // subscription; removing a handler that is not attached does nothing.
                rawDataLoader.LoadingStarts -= OnLoadingStarts;
                rawDataLoader.LoadingStarts += OnLoadingStarts;
                rawDataLoader.StepForwardOnLoading -= OnStepForwardOnLoading;
                rawDataLoader.StepForwardOnLoading += OnStepForwardOnLoading;
                rawDataLoader.LoadingFinished -= OnLoadingFinished;
                rawDataLoader.LoadingFinished += OnLoadingFinished;
                BottomToolStripManager.Instance.ButtonClicked -= OnRawButtonClicked;
                BottomToolStripManager.Instance.ButtonClicked += OnRawButtonClicked;
                rawDataLoader.StartLoading(SelectedChCoords, axisConfiguration.XAxisLowVal, axisConfiguration.XAxisHighVal);
            }
            catch (Exception exception)
            {
                AppMessagesManager.Instance.AddException(exception);
            }
        }

        private void OnLoadingStarts(ChunkLoader<double>.LoadingStartsEventArgs e)
        {
            // The progress bar runs from 0 to the loader's total steps.
            BottomToolStripManager.Instance.InitializeProgressBar(0, e.TotalSteps);
        }

        /// <summary>
        /// The cancel button marks the loader as aborted, hides the progress items and restores the
        /// previous command status; DrawRawGraphs skips plotting when the loader reports
        /// RawDataLoadingAborted.
        /// </summary>
        private void OnRawButtonClicked(object sender, BottomToolStripManager.ButtonClickedEventArgs e)
        {
            rawDataLoader.ProcessStatus = ProcessStatus.Aborted;
            BottomToolStripManager.Instance.HideProgressBarItems();
            CommandsControl.Instance.RestorePreviousStatus();
        }

        private void OnStepForwardOnLoading(ChunkLoader<double>.StepForwardOnLoadingEventArgs e)
        {
            BottomToolStripManager.Instance.UpdateProgressBarValue(e.StepsCompleted);
        }

        /// <summary>
        /// The progress bar is hidden on the thread that raised the event; BeginInvoke then queues
        /// DrawRawGraphs on the thread that owns the control without making the loader wait for
        /// drawing.
        /// </summary>
        private void OnLoadingFinished(ChunkLoader<double>.LoadingFinishedEventArgs e)
        {
            BottomToolStripManager.Instance.HideProgressBarItems();
            //validate and show plot
            BeginInvoke(new MethodInvoker(() =>
            {
                DrawRawGraphs(e.ChannelData);
            }));
        }

        private void DrawRawGraphs(Dictionary<ChCoord, double[]> loadedData)
        {
            BottomToolStripManager.Instance.HideLabel(true);
            // Aborted loads and null results leave the panel hidden, as Redraw set it.
            if (!rawDataLoader.RawDataLoadingAborted && loadedData != null)
            {
                //create graphs
                ChCoord[] chCoords = loadedData.Keys.ToArray<ChCoord>();
                long lowVal = axisConfiguration.XAxisLowVal;
                // The first channel's array length sets one shared X array, one frame per sample
                // starting at XAxisLowVal: a low value of 1000 with 500 samples gives 1000..1499.
                // At least one channel must be present.
                double[] xVals = new double[loadedData[chCoords[0]].Length];
                for (int i = 0; i < xVals.Length; i++)
                    xVals[i] = lowVal + (i);

                //build graphs
                graphsHandler.BuildGraphs(graphsPanel, AnalysisPage.ReplayViewRawTabPage, chCoords.Length, ManageChCoords.ConvertToObjects(chCoords));

                //populate graphs
                for (int i = 0; i < chCoords.Length; i++)
                {
                    double[] yVals = loadedData[chCoords[i]];
                    ZedGraphControl zgc = graphsHandler[chCoords[i]];
                    
                    zgc.ZoomEvent += OnGraphZoom;
                    zgc.MouseEnter += zgc_MouseEnter;
                    zgc.MouseLeave += zgc_MouseLeave;
                    zgc.IsEnableSelection = true;
                    GraphPane gp = zgc.GraphPane;
                    gp.XAxis.ScaleFormatEvent += new Axis.ScaleFormatHandler(graphsHandler.XAxis_ScaleFormatEvent); //events for modifing axis labels and unit
                    gp.XAxis.ScaleTitleEvent += new Axis.ScaleTitleEventHandler(graphsHandler.XAxis_ScaleTitleEvent);
                    gp.YAxis.ScaleFormatEvent += new Axis.ScaleFormatHandler(graphsHandler.YAxis_ScaleFormatEvent);
                    gp.YAxis.ScaleTitleEvent += new Axis.ScaleTitleEventHandler(graphsHandler.YAxis_ScaleTitleEvent);
                    
                    //axises settings
                    gp.XAxis.Title.Text = axisConfiguration.GetXAxisUnitMeasureString();
                    gp.XAxis.Scale.Min = axisConfiguration.XAxisLowVal;
                    gp.XAxis.Scale.Max = axisConfiguration.XAxisHighVal;
                    graphsHandler.DefineXAxisMajorMinorSteps(gp.XAxis.Scale); //calculate and set an appropriate step for major and minor axis ticks
                    gp.YAxis.Title.Text = axisConfiguration.GetYAxisUnitMeasureString();
                    gp.YAxis.Scale.Min = axisConfiguration.YAxisLowVal;
                    gp.YAxis.Scale.Max = axisConfiguration.YAxisHighVal;
                    //create point list and add it to graph
                    FilteredPeakDetectedPointList fpdpl = new FilteredPeakDetectedPointList(xVals, yVals);
                    // The point list is bounded to the same frame window as the X scale and to
                    // twice the control width in pixels, and is registered with graphsHandler
                    // before the curve is added.
                    graphsHandler.AddFiltList(fpdpl, zgc);
                    fpdpl.IsApplyHighLowLogic = true;
                    fpdpl.SetBounds((long)axisConfiguration.XAxisLowVal, (long)axisConfiguration.XAxisHighVal, zgc.Width * 2);
                    LineItem myCurve = gp.AddCurve(String.Empty, fpdpl, AppPreferences.Instance.graphsSettings.rawTracesColor, SymbolType.None);
                    myCurve.Line.Width = AppPreferences.Instance.graphsSettings.rawTracesWidth;
                    graphsHandler.PlotAllEvents(chCoords[i], zgc);
                    zgc.AxisChange();
                }

                // The command status is stored only after every pane is populated.
                CommandsControl.Instance.StoreStatus();

                //update axis config
                if (pendingGraphsUpdate)
                {
                    // The deferred zoom is applied here, after the graphs exist, because the
                    // setter that raised the flag ran when the panes had not yet been rebuilt.
                    graphsHandler.UpdateGraphsZoomState(axisConfiguration, true, preserveZoom);
                    pendingGraphsUpdate = false;
                }

                graphsPanel.Visible = true;
            }
        }

        /// <summary>
        /// Event handler which updates the axis configuration and the other graphs after a zoom operation is undertaken.
        /// </summary>
        private void OnGraphZoom(ZedGraphControl zoomedZgc, ZoomState oldState, ZoomState newState)
        {
            // The new scale is read back in frames and microvolts from the zoomed pane; zooming X
            // to 2000..4000 thus becomes the slider range through UpdateStreamTrackBar and is
            // pushed to the command panel and to every other graph.
            axisConfiguration.SetXAxisLowValDisp(zoomedZgc.GraphPane.XAxis.Scale.Min, TimeUnitMeasures.Frames);
            axisConfiguration.SetXAxisHighValDisp(zoomedZgc.GraphPane.XAxis.Scale.Max, TimeUnitMeasures.Frames);
            axisConfiguration.SetYAxisLowValDisp(zoomedZgc.GraphPane.YAxis.Scale.Min, VoltageUnitMeasures.MicroVolt);
            axisConfiguration.SetYAxisHighValDisp(zoomedZgc.GraphPane.YAxis.Scale.Max, VoltageUnitMeasures.MicroVolt);
            UpdateStreamTrackBar();
            CommandsControl.Instance.UpdateComponents(axisConfiguration);

            graphsHandler.UpdateGraphsZoomState(axisConfiguration, false, false);
        }

        /// <summary>
        /// Initializes the Recorder-Replayer to replay acquired or saved data.
        /// </summary>
        /// <param name="device">The Device used to record the data to be replayed (can be null).</param>
        /// <param name="meaRecInfo">The MeaRecInfo of the acquired or saved data.</param>
        /// <param name="selChCoords">The acquired or saved channels to be replayed.</param>
        /// <returns>True if the initialization succeeded.</returns>
        public bool InitializeForReplaying(Device device, MeaRecInfo meaRecInfo, ChCoord[] selChCoords, AxisConfiguration axisConfig, GraphsHandler graphsHandler)
        {
            // The method either returns true or rethrows after logging, so it never returns false
            // and initialized is set only when all steps succeed.
            try
            {
                this.device = device;
                // The loader is created even for a null device, because Redraw calls StopLoading
                // on it before checking the device.
                rawDataLoader = new ChunkLoader<double>(device);
                recordingInfo = meaRecInfo;
                channelCoords = selChCoords;
                axisConfiguration = axisConfig;
                this.graphsHandler = graphsHandler;
                userMode = UserControlModes.Offline;
                rawVisualizationStatus = RawVisualizationStatus.ReplayerOff;
                protocolDockWindow.Close();
                controlWindow.Close();

                //set axis config
                axisConfig.YAxisUnitMeasure = UserSettings.Instance.rrdSettings.displayedValueVoltageUnitMeasure;
                // Y limits come from user settings in microvolts, so every later graph and the
                // color scale start from them.
                axisConfig.SetYAxisLowValDisp(UserSettings.Instance.rrdSettings.minimumDisplayedVoltage, VoltageUnitMeasures.MicroVolt);
                axisConfig.SetYAxisHighValDisp(UserSettings.Instance.rrdSettings.maximumDisplayedVoltage, VoltageUnitMeasures.MicroVolt);

                // All recording, calibration and closed-loop controls are hidden here; without a
                // device none of this panel setup, including the initial plot, takes place.
                if (device != null)
                {
                    recSplitButton.Visible = false;
                    showSpkSplitButton.Visible = false;
                    waitPictureBox.Visible = false;
                    biochipButton.Visible = false;
                    calibrationSplitButton.Visible = false;
                    closedLoopButton.Visible = false;
                    colorButton.Visible = false;
                    diskFreeSpaceLabel.Visible = false;
                    fileLengthLabel.Visible = false;
                    //status
                    timingsGroupBox.Size = new Size(timingsGroupBox.Width, 55);
                    //DeviceImage
                    deviceImage.ChangeLayoutDimensions(meaRecInfo.MeaChip.LayoutNRows, meaRecInfo.MeaChip.LayoutNCols);
                    //mark all recorded channels
                    deviceImage.SetChannelsStatus(meaRecInfo.RawRecChs, DeviceImage.ChannelStatus.Recorded);
                    //set the clusters if present
                    deviceImage.Clusters = meaRecInfo.MeaChip.Clusters;
                    //color map
                    deviceImage.ColorDef = new ColorScaleImage.ColorDef(UserSettings.Instance.rrdSettings.colorGradient, UserSettings.Instance.rrdSettings.isColorExp, UserSettings.Instance.rrdSettings.colorExpFactor);
                    deviceImage.ChannelsStatusChanged += OnChannelsStatusChanged;
                    //color scale
                    colorScaleImage.MinimumScaleValue = (float)axisConfig.YAxisLowVal;
                    colorScaleImage.MaximumScaleValue = (float)axisConfig.YAxisHighVal;
                    colorScaleImage.ColorGradient = UserSettings.Instance.rrdSettings.colorGradient;
                    colorScaleImage.IsExpScale = UserSettings.Instance.rrdSettings.isColorExp;
                    colorScaleImage.ExpFactor = UserSettings.Instance.rrdSettings.colorExpFactor;
                    colorScaleImage.ColorScaleChanged += OnColorScaleChanged;

                    lastFrameNumber = 0;
                    experimentNotes = device.ISourceMea.ExpNotes;
                    BuildNotes(device.ISourceMea.ExpNotes, true);

                    CheckableMenuItem.Checked = true;
                    // The checkable menu item is enabled only when the data source is a
                    // BrwFileLevel0.
                    CheckableMenuItem.Enabled = device.ISourceMea as BrwFileLevel0 == null ? false : true;

                    acqWindow.ShowOptions = false;
                    testModeToolStripMenuItem.Visible = false;
                    onlineStatisticsToolStripMenuItem.Visible = false;

                    onlineStatDockableWindow.Close();

                    //tooltip
                    toolTip = new ToolTip();
                    toolTip.AutoPopDelay = 1000;
                    toolTip.InitialDelay = 0;
                    toolTip.ReshowDelay = 1000;
                    // The second play-button item is removed on every call, so a second
                    // initialization would remove a further item.
                    playButton.Items.RemoveAt(1);
                    playButton.Width -= 12;

                    ApplyVisualizationStatus(RawVisualizationStatus.ReplayerOff);

                    UpdateStreamTrackBar();

                    // The first replay frame is drawn at frame 0, as just set in lastFrameNumber,
                    // after the slider has been sized from the axis window.
                    PlotAllDataReplayer(device, lastFrameNumber);
                }
                
                //subscribe to application settings changed
                SettingsControl.Instance.SettingsChanged += OnSettingsChanged;
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddEvent(LoggingEventType.Error, "Error in configuring the control in replayer mode: " + ex.Message);
                // The error is logged with its message and then rethrown to the caller.
                throw;
            }
            // Reached only when no exception occurred.
            initialized = true;
            return true;
        }
        
        /// <summary>
        /// The slider range is the X axis window cast to int, so callers must have set
        /// axisConfiguration beforehand.
        /// </summary>
        internal void UpdateStreamTrackBar()
        {
            frameTrackBar.Minimum = (int)axisConfiguration.XAxisLowVal;
            frameTrackBar.Maximum = (int)axisConfiguration.XAxisHighVal;
            frameTrackBar.SmallChange = 1;
            // Both steps are fractions of Maximum, not of the range, using integer division:
            // Maximum 20000 gives LargeChange 200 and ticks every 400. Below 100 the large change
            // becomes 0.
            frameTrackBar.LargeChange = frameTrackBar.Maximum / 100;
            frameTrackBar.TickFrequency = frameTrackBar.Maximum / 50;
            dataStreamPositionLabel.Text = "Data Stream Position [" + InfoAttribute.GetText(axisConfiguration.XAxisUnitMeasure) + "]";
            dataStreamStartLabel.Text = axisConfiguration.XAxisLowValDispText;
            dataStreamEndLabel.Text = axisConfiguration.XAxisHighValDispText;
            OnPositionChanged(EventArgs.Empty);
        }

        private void OnPositionChanged(EventArgs e)
        {
            // The handler is copied to a local first so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            EventHandler<EventArgs> handler = positionChanged; 
            if (handler != null)
                handler(this, e);
        }



        /// <summary>
        /// Moves the stream one step forward (faster if needed).
        /// </summary>
        public void MoveStream()
        {
            MoveStream(false, false);
        }

        /// <summary>
        /// Moves the stream one step forward or backward (faster if needed).
        /// </summary>
        public void MoveStream(bool backward, bool faster)
        {
            try
            {
                // Calls from other threads, such as the replayer thread, are marshalled
                // synchronously with Invoke, so the caller waits until the slider has moved.
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        MoveStream(backward, faster);
                    }));
                }
                else
                {
                    // The step is worked out in frames from the sampling rate, the speed factor
                    // and the time since the previous step.
                    int deltaPosition = 0;
                    double dp = PlaybackSpeedFactor;
                    // The -1 sentinel from the slider minimum means move exactly one frame per
                    // call.
                    if (dp == -1)
                        deltaPosition = 1;
                    else
                    {
                        // The elapsed time is capped at 0.05 s, and a stopwatch that has never run
                        // counts as 0.05 s. At 10000 Hz and 1x, a 0.05 s gap gives 500 frames and
                        // a 0.02 s gap at about 3.16x gives 632. Truncation to int can give 0 at
                        // low speeds, leaving the position unchanged.
                        if (moveStopwatch.Elapsed.TotalSeconds == 0 || moveStopwatch.Elapsed.TotalSeconds > 0.05)
                            deltaPosition = (int)((double)device.MeaRecInfo.SamplingRate * dp * 0.05);
                        else
                            deltaPosition = (int)((double)device.MeaRecInfo.SamplingRate * dp * moveStopwatch.Elapsed.TotalSeconds);
                    }
                    // Restarting here makes the next call measure only the time since this step.
                    moveStopwatch.Restart();
                    if (faster)
                        deltaPosition *= 10;
                    if (backward)
                        deltaPosition = -deltaPosition;

                    // Only a target strictly between Minimum and Maximum is applied directly;
                    // landing exactly on either end goes through the end-of-stream branch.
                    if (frameTrackBar.Value + deltaPosition < frameTrackBar.Maximum && frameTrackBar.Value + deltaPosition > frameTrackBar.Minimum) //OK
                    {
                        frameTrackBar.Value = frameTrackBar.Value + deltaPosition;
                    }
                    else //playback is ended
                    {
                        // Wrapping happens only when the slider already sits on an end, so looping
                        // takes two calls: first a clamp to Maximum, then a jump to Minimum;
                        // backward looping goes the other way.
                        if (loopCheckBox.Checked == true && (frameTrackBar.Value == frameTrackBar.Maximum || frameTrackBar.Value == frameTrackBar.Minimum)) //playback is set as loop
                        {
                            if (frameTrackBar.Value == frameTrackBar.Maximum)
                                frameTrackBar.Value = frameTrackBar.Minimum;
                            else
                                frameTrackBar.Value = frameTrackBar.Maximum;
                        }
                        else if (frameTrackBar.Value + deltaPosition >= frameTrackBar.Maximum)
                        {
                            frameTrackBar.Value = frameTrackBar.Maximum;
                            // Without looping, reaching the end during playback stops it; manual
                            // steps past the end just clamp.
                            if (loopCheckBox.Checked == false && isReplaying == true)
                                StopReplaying();
                        }
                        else if (frameTrackBar.Value + deltaPosition <= frameTrackBar.Minimum)
                        {
                            frameTrackBar.Value = frameTrackBar.Minimum;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                AppMessagesManager.Instance.AddException(exception);
            }
        }

        /// <summary>
        /// Rebuilds the graphs of the selected channels and plots the replayed data from the current stream position.
        /// </summary>
        internal void ShowReplayTraces()
        {
            graphsPanel.Visible = true;
            SetupGraphs(channelCoords);
            // The replay plot starts from the current slider position, using channelCoords rather
            // than the device image selection.
            PlotAllDataReplayer(device, frameTrackBar.Value);
        }

        internal void StartReplaying()
        {
            // Set before the thread starts so MoveStream treats the run as active from its first
            // step.
            isReplaying = true;
            // A slider left at Maximum is rewound first; otherwise MoveStream, finding it at the
            // end with loop off, would stop playback on the first step.
            if ((frameTrackBar.Value) == (frameTrackBar.Maximum))
            {
                frameTrackBar.Value = frameTrackBar.Minimum;
            }
            // Each call starts a new thread; nothing here waits for or ends a previous one.
            replayerThread = new Thread(ReplayLoop);
            replayerThread.Priority = ThreadPriority.BelowNormal;
            replayerThread.Name = "Replayer Thread";
            replayerThread.Start();
        }

        /// <summary>
        /// Stops the playback.
        /// </summary>
        public void StopReplaying()
        {
            // Repeated calls are ignored, so the visualization status is applied once per playback
            // run.
            if (isReplaying == false)
                return;
            // Only the flag is cleared and the status switched back; the replayer thread is not
            // joined here.
            isReplaying = false;
            ApplyVisualizationStatus(RawVisualizationStatus.ReplayerOff);
        }

        /// <summary>
        /// Changes the speed multiplier by a specified (positive) amount.
        /// </summary>
        /// <param name="amount">Speed increment.</param>
        public void IncreaseSpeed(int amount)
        {
            // Only the upper bound is clamped: 180 + 50 gives 200. The amount must not be
            // negative, because TrackBar.Value throws when set below Minimum.
            int d = speedTrackBar.Value + amount;
            int r = d > speedTrackBar.Maximum ? speedTrackBar.Maximum : d;
            speedTrackBar.Value = r;
        }

        /// <summary>
        /// Changes the speed multiplier by a specified (negative) amount.
        /// </summary>
        /// <param name="amount">Speed decrement.</param>
        public void DecreaseSpeed(int amount)
        {
            // Only the lower bound is clamped; going down to Minimum (-201) selects single-frame
            // stepping. The amount must not be negative, because TrackBar.Value throws when set
            // above Maximum.
            int d = speedTrackBar.Value - amount;
            int r = d < speedTrackBar.Minimum ? speedTrackBar.Minimum : d;
            speedTrackBar.Value = r;
        }
    }
}
