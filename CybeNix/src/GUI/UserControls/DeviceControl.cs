/*
 * Hosts the analysis tabs (replayer, spike statistics, raster, firing rate and ISI) for one device
 * or one set of loaded results, and keeps a per-type table of channel coordinates that decides
 * which channels each page can offer. It passes changes between the shared CommandsControl
 * singleton and its page controls: a channel selection, axis change or mask change is pushed into
 * RecRepControl and the analysis controls, and then the selected page is redrawn. Init must run
 * after InitializeComponent, because it uses the designer-built controls, and it builds the
 * GraphsHandler and the channel table that most members read. Pages registered as invalidated are
 * redrawn the next time they are updated while selected. On the replayer tab, the arrow keys start
 * a 50 ms timer that polls the keyboard to step the stream or change its speed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;

using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.GUI.Forms;
using CybeNix.Diagnostic;
using ZedGraph;
using System.Reflection;
using CybeNix.GUI;
using System.Data;
using CybeNix.Configurations;

namespace CybeNix.GUI.UserControls
{
    public partial class DeviceControl : UserControl
    {
        /// <summary>
        /// Identifies this control in channel-selection events;
        /// CommandsControl_SelectedChannelsChanged compares it by reference to ignore events meant
        /// for another DeviceControl.
        /// </summary>
        public BWGuid BWGuid { get { return this.bwGuid; } }

        #region Fields & Properties

        /// <summary>
        /// Created in Init from this control, so it is null until a constructor has run Init.
        /// </summary>
        private BWGuid bwGuid;

        private bool active = false;
      
        //This flag is true if this instance of control is the only one,
        //thus used in single device recording/replaying
        private bool uniqueDevice;

        public bool Active
        {

            get
            {
                return active;
            }
            set
            {
                this.active = value;
            }
        }

        /// <summary>
        /// Read from uniqueDevice; when it is true, leaving the replayer tab keeps the raw data
        /// buffer instead of clearing it.
        /// </summary>
        public bool IsSingleDevice
        { get { return this.uniqueDevice; } }

        /// <summary>
        /// Pages waiting for a redraw; RegisterPageForUpdate adds each page at most once, and
        /// UpdateTabPage removes a page when it redraws it.
        /// </summary>
        private List<AnalysisPage> invalidatedPages;

        public RecRepControl RecRepControl { get { return this.recRepControl; } }

        private Device device = null;
        /// <summary>
        /// Setting a device refreshes the commands, axes, raw channels and replayer; setting null
        /// only refreshes the command capabilities.
        /// </summary>
        public Device Device
        {
            get
            {
                return this.device;

            }
            set
            {
                // The field is assigned before the capabilities are computed, so
                // DetermineCapabilitiesForCommandsControl sees the new device; for example,
                // filePathDoubleClicking becomes false once a device is set.
                this.device = value;
                CommandsControl cmd = CommandsControl.Instance;
                Dictionary<CommandsControl.Capabilities, bool> capabilities = DetermineCapabilitiesForCommandsControl();
                cmd.SetCapabilities(capabilities);

                if (this.device != null)
                {
                    // The Y axis is taken from the device's own recording info, while the replayer
                    // below is given this control's meaRecInfo field.
                    this.axisConfig.SetYAxis(this.device.MeaRecInfo);
                    CommandsControl.Instance.UpdateComponents(this.axisConfig);

                    // Stores the device's raw channels; if the selected page uses raw coordinates,
                    // this also refreshes the commands and redraws that page.
                    this.UpdateChCoords(ChCoordsTypes.Raw, this.device.MeaRecInfo.RawRecChs);

                    this.recRepControl.InitializeForReplaying(this.device, this.meaRecInfo, this.SelectedChCoords, this.axisConfig, this.graphsHandler);
                    this.recRepControl.Visible = true;
                    // Index 0 is the replayer tab (the designer adds it first), so the replayer is
                    // redrawn only while it is the tab being shown.
                    if (this.analysisTabControl.SelectedIndex == 0)
                    {
                        this.recRepControl.Redraw();
                    }
                }
            }
        }

        /// <summary>
        /// Created by the first constructor or passed to the second, replaced by
        /// OnPeakDetectionAccomplished, and disposed in Dispose.
        /// </summary>
        private MeaResults meaResults = null;
        public MeaResults MeaResults { get { return this.meaResults; } }

        private MeaRecInfo meaRecInfo;
        public MeaRecInfo MeaRecInfo { get { return this.meaRecInfo; } }

        private ProcessingManager processingManager;

        private AxisConfiguration axisConfig;
        public AxisConfiguration AxisConfig
        {
            get
            {
                return this.axisConfig;
            }
            // The replayer receives the same configuration object, so it draws with the axes that
            // the commands control last reported.
            set
            {
                this.axisConfig = value;
                this.recRepControl.AxisConfiguration = this.axisConfig;
            }
        }

        /// <summary>
        /// Built in Init and also subscribed to tab changes; it is disposed together with this
        /// control.
        /// </summary>
        private GraphsHandler graphsHandler;
        public GraphsHandler GraphsHandler { get { return this.graphsHandler; } }

        private ToolTip toolTip;

        //Indicates whether the clusters mask needs to be applied by affecting
        //both the options in the comamnds control and the display of the channels.
        private bool applyChsMask = false;

        public bool ApplyChsMask
        {
            get
            {
                return this.applyChsMask;
            }
            // The mask is stored before SelectableChCoords is read, so the selectable list already
            // reflects the new state.
            set
            {
                this.applyChsMask = value;
                ChCoord[] selectableChCoords = this.SelectableChCoords;
                // Turning the mask on trims the selection to channels in visible clusters; for
                // example, selected {A,B,C} with selectable {B,C,D} becomes {B,C}. Turning it off
                // leaves the selection as it is.
                if (this.applyChsMask)
                    this.SelectedChCoords = selectableChCoords.Intersect(this.SelectedChCoords).ToArray();

                CommandsControl.Instance.UpdateComponents(this.AvailableChCoords, selectableChCoords, this.SelectedChCoords);

                this.recRepControl.UpdateChannelsStatus(selectableChCoords, this.SelectedChCoords);
                this.spikeStatisticsControl.UpdateChannelsStatus(selectableChCoords, this.SelectedChCoords);

                // Redraws the selected page only if it was registered as invalidated, not on every
                // mask change.
                this.UpdateSelectedTabPage();
            }
        }

        /// <summary>
        ///  - if applyChsMask is true returns the available channels that belong to the visible clusters;
        ///  - if false returns the available channels only.
        /// </summary>

        public ChCoord[] SelectableChCoords
        {
            get
            {
                // Intersect keeps the order of AvailableChCoords and drops duplicates; with the
                // mask off, the stored array itself is returned.
                return this.applyChsMask ? (AvailableChCoords.Intersect(ClustersControl.Instance.GetVisibleChCoords())).ToArray() : AvailableChCoords;
            }
        }

        /// <summary>
        /// Starts empty and is reset to empty in Init; the setter always forwards the array to the
        /// replayer too.
        /// </summary>
        private ChCoord[] selectedChCoords = new ChCoord[0];
        public ChCoord[] SelectedChCoords
        {
            get { return this.selectedChCoords; }
            set
            {
                this.selectedChCoords = value;
                this.recRepControl.SelectedChCoords = value;
            }
        }
        //The variable below holds the chCoords for each possible type of chCoord (Raw, Peaks, Bursts...)
        //rather than setting the chCoords application-wide. That's because for raw data processing
        //could affect (and so change) chCoords of previously performed analyses (peaks, bursts)
        //while instead should use recently defined chs. A temp solution.
        private Dictionary<ChCoordsTypes, ChCoord[]> chCoordsForAnalyses;

        public ChCoord[] AvailableChCoords
        {
            get
            {
                // Casting SelectedIndex to AnalysisPage relies on the tab order matching the
                // AnalysisPage values, as in every other member that does this cast.
                AnalysisPage page = (AnalysisPage)this.analysisTabControl.SelectedIndex;
                // Pages whose attribute says they need artifact information offer no channels
                // until artifact detection has run; otherwise they get the stored coordinates for
                // the page's type. meaResults must not be null here.
                return AnalysisTabPageAttribute.GetWhetherArtifactInfoNeeded(page) &&
                                   !this.meaResults.IsAnalysisPerformed(AnalysesType.ArtifactDetection) ?
                                        new ChCoord[0]
                                        :
                                        this.chCoordsForAnalyses[AnalysisTabPageAttribute.GetChCoordsType(page)];
            }
        }

        public AnalysisPage SelectedAnalysisTabPage
        {
            get
            {
                TabPage st = this.analysisTabControl.SelectedTab;
                // Unlike the SelectedIndex casts elsewhere, this maps by tab page reference, so it
                // does not depend on the tab order; no match (for example, no selected tab) gives
                // (AnalysisPage)(-1).
                AnalysisPage ap = (st == this.replayerRawViewTabPage) ? AnalysisPage.ReplayViewRawTabPage :
                                  (st == this.spikeStatisticsTabPage) ? AnalysisPage.SpikeStatisticsTabPage :
                                  (st == this.rasterTabPage) ? AnalysisPage.RasterTabPage :
                                  (st == this.fraTabPage) ? AnalysisPage.AfrTabPage :
                                  (st == this.isiTabPage) ? AnalysisPage.IsiTabPage : (AnalysisPage)(-1);

                return ap;
            }
        }

        public AnalysisSettingsBase SelectedTabPageSettings
        {
            get
            {
                // Stays null when the selected page is not one of the five known pages.
                AnalysisSettingsBase aSettings = null;
                switch (SelectedAnalysisTabPage)
                {
                    case AnalysisPage.ReplayViewRawTabPage:
                        aSettings = this.recRepControl.Settings;
                        break;
                    case AnalysisPage.SpikeStatisticsTabPage:
                        aSettings = this.spikeStatisticsControl.Settings;
                        break;
                    case AnalysisPage.RasterTabPage:
                        aSettings = this.rasterPlotControl.Settings;
                        break;
                    case AnalysisPage.AfrTabPage:
                        aSettings = this.afrPlotControl.Settings;
                        break;
                    case AnalysisPage.IsiTabPage:
                        aSettings = this.isiPlotControl.Settings;
                        break;
                }
                return aSettings;
            }
        }

        #endregion

        #region Constructor & Initialization

        /// <summary>
        /// When true, the three Handle...Events methods do nothing.
        /// </summary>
        public bool suspendLayout = false;
        /// <summary>
        /// Speed step passed to the replayer by the Up and Down keys; it grows while a key is held
        /// and goes back to 1 when neither key (or both keys) is pressed.
        /// </summary>
        private int stepLevel = 1;
        /// <summary>
        /// A Windows Forms timer, so its ticks and the key polling run on the UI thread; it is
        /// enabled by ProcessCmdKey and disabled by tab changes or Leave.
        /// </summary>
        private Timer keyPollTimer = new Timer();

        /// <summary>
        /// Needs a non-null device, because the recording info is read from it; a failure is logged
        /// and then rethrown to the caller.
        /// </summary>
        public DeviceControl(Device device, bool uniqueDevice)
        {
            InitializeComponent();
            try
            {
                keyPollTimer.Tick += (_, __) => OnTimer();
                // 50 ms means that held keys are polled about twenty times per second while the
                // timer is enabled.
                keyPollTimer.Interval = 50;
                this.uniqueDevice = uniqueDevice;
                this.device = device;
                // This constructor always starts with empty results and builds a ProcessingManager
                // over them and over the device's recording info.
                this.meaResults = new MeaResults();
                this.meaRecInfo = device.MeaRecInfo;
                processingManager = new ProcessingManager(meaResults, meaRecInfo);
                this.Init();
            }
            catch (Exception err)
            {
                AppMessagesManager.Instance.AddException(err);
                throw;
            }

        }

        
        /// <summary>
        /// Uses the given recording info and results. Unlike the first constructor, exceptions are
        /// only logged here, so the constructor returns normally even when Init fails part of the
        /// way through.
        /// </summary>
        public DeviceControl(Device device, MeaRecInfo meaRecInfo, MeaResults meaResults, bool uniqueDevice)
        {
            InitializeComponent();
            try
            {
                keyPollTimer.Tick += (_, __) => OnTimer();
                keyPollTimer.Interval = 50;

                this.uniqueDevice = uniqueDevice;
                this.device = device;
                this.meaRecInfo = meaRecInfo;
                this.meaResults = meaResults;

                this.processingManager = new ProcessingManager(meaResults, meaRecInfo);
               
                 this.Init();
            }
            catch (Exception err)
            {
                AppMessagesManager.Instance.AddException(err);
            }

        }

        /// <summary>
        /// Order matters: axisConfig is needed by GraphsHandler, and both the handler and the
        /// channel table must exist before the replayer and the page controls are initialized with
        /// this control.
        /// </summary>
        private void Init()
        {
            bwGuid = new BWGuid(this);

            // With a device, the axes follow the device's recording info; without one, they follow
            // the meaRecInfo given to the constructor.
            this.axisConfig = (device != null) ? new AxisConfiguration(device.MeaRecInfo) : new AxisConfiguration(this.meaRecInfo);

            // The singleton outlives this control, so Dispose removes this handler again; removing
            // a new delegate works because delegates compare by target and method.
            CommandsControl.Instance.SelectedChannelsChanged += new CommandsControl.SelectedChannelsChangedEventHandler(CommandsControl_SelectedChannelsChanged);

            //Initialize the graphs handler (to manage the displaying of graphs views) ...

            this.graphsHandler = new GraphsHandler(this.meaResults, this.axisConfig, this.meaRecInfo.SamplingRate,
                                                    this.SelectedAnalysisTabPage,
                                                    GraphicsToolStripManager.Instance.GetGraphArrangement(),
                                                    GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.hideAdornments),
                                                    ChLabelingConventions.Matrix, MeaFamily.Idea);

            // Added after the designer's handler, so on each tab change this control's own handler
            // runs first and the graphs handler runs second.
            this.analysisTabControl.SelectedIndexChanged += this.graphsHandler.analysisTabControl_SelectedIndexChanged;
            //create chCoords based on available analyses results.
            this.InitializeChCoordsForAnalyses();

            this.selectedChCoords = new ChCoord[0];
            // Gives the replayer a reference back to its owning DeviceControl through Tag.
            this.recRepControl.Tag = this;
            this.recRepControl.InitializeForReplaying(this.device, this.meaRecInfo, this.SelectedChCoords, this.axisConfig, this.graphsHandler);

            // Without a device there is no raw stream, so the replayer stays hidden until the
            // Device setter shows it.
            this.recRepControl.Visible = (this.device != null) ? true : false;

            this.spikeStatisticsControl.Initialize(this);
            this.rasterPlotControl.Initialize(this);
            this.afrPlotControl.Initialize(this);
            this.isiPlotControl.Initialize(this);

            invalidatedPages = new List<AnalysisPage>();

            this.toolTip = new ToolTip();
            // The delays are in milliseconds: half a second before a tooltip shows, and five
            // seconds before it hides.
            this.toolTip.InitialDelay = 500;
            this.toolTip.ReshowDelay = 500;
            this.toolTip.AutoPopDelay = 5000;
        }

        private void InitializeChCoordsForAnalyses() 
        {
            // All four types are always given an entry, so later lookups by any of these types
            // cannot miss a key; types with no data map to empty arrays.
            this.chCoordsForAnalyses = new Dictionary<ChCoordsTypes, ChCoord[]>();
            this.chCoordsForAnalyses[ChCoordsTypes.Raw] = (device != null) ? device.MeaRecInfo.RawRecChs : new ChCoord[0];
            this.chCoordsForAnalyses[ChCoordsTypes.PeakDetected] = (this.meaResults != null) ? this.meaResults.PeakDetPerformedChCoords : new ChCoord[0];
            this.chCoordsForAnalyses[ChCoordsTypes.BurstDetected] = (this.meaResults != null) ? this.meaResults.BurstDetPerformedChCoords : new ChCoord[0];
            this.chCoordsForAnalyses[ChCoordsTypes.WaveletDetected] = (this.meaResults != null) ? this.meaResults.WaveletDetPerformedChCoords : new ChCoord[0];
      }

        #endregion

        #region Methods & Events Handlers

        /// <summary>
        /// The selection handler is removed whatever the value of disposing, so the singleton stops
        /// calling this control; the results are disposed here even when a caller passed them in,
        /// so the caller must not keep using them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();

            CommandsControl.Instance.SelectedChannelsChanged -= new CommandsControl.SelectedChannelsChangedEventHandler(CommandsControl_SelectedChannelsChanged);

            base.Dispose(disposing);
            if (this.graphsHandler != null)
                this.graphsHandler.DisposeAll();

            if (this.meaResults != null)
                this.meaResults.Dispose();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The designer sets the size inside InitializeComponent, before Init has built
            // graphsHandler; the Created check skips resizing until the handle exists.
            if (base.Created)
                this.graphsHandler.UpdateGraphsSize();
        }

        #endregion

        #region GUI-related Methods and Events listenners

        //Method to handle the peakdetection form's event
        internal void OnPeakDetectionAccomplished(object sender, PeakDetectionForm.PeakDetectionAccomplishedEventArgs e)
        {
            // Replaces the results with the ones the form produced, then refreshes only
            // peak-related coordinates (the PeakDetected branch below also checks bursts).
            this.meaResults = e.MeaResults;
            
            //Call UpdateChCoordsAndTabs in order to redisplay only those analyses results
            //that contain chCoords the same as the channels that have just been re-detected
            UpdateChCoordsAndTabs(new ChCoordsTypes[] { ChCoordsTypes.PeakDetected });
        }

        //Refreshes the stored chCoords of the given types from the current results
        //and redraws the selected page if its chCoords type has changed
        internal void UpdateChCoordsAndTabs(ChCoordsTypes[] chCoordsTypes)
        {

            // For example, with stored peaks {A,B} and new peaks {A,B,C}, the peak entry is
            // replaced and PeakDetected is added to the list. Bursts are then compared as well,
            // because redetecting peaks can change the burst channels, and they are also compared
            // when the peaks did not change.
            List<ChCoordsTypes> chCoordTypesMatching = new List<ChCoordsTypes>();//holds the chCoordsTypes for which a re-display is required
            //loop sets the appropriate chCoords into the dict and adds the chCoords type to chCoordTypesMatching if peaks or bursts are the case
            for (int i = 0; i < chCoordsTypes.Length; i++)
            {
                switch (chCoordsTypes[i])
                {
                    case ChCoordsTypes.PeakDetected:
                        if (!ManageChCoords.ChCoordsMatch(chCoordsForAnalyses[ChCoordsTypes.PeakDetected], this.meaResults.PeakDetPerformedChCoords))
                        {
                            this.chCoordsForAnalyses[ChCoordsTypes.PeakDetected] = this.meaResults.PeakDetPerformedChCoords;
                            chCoordTypesMatching.Add(ChCoordsTypes.PeakDetected);
                            if (!ManageChCoords.ChCoordsMatch(chCoordsForAnalyses[ChCoordsTypes.BurstDetected], this.meaResults.BurstDetPerformedChCoords))
                            {
                                this.chCoordsForAnalyses[ChCoordsTypes.BurstDetected] = this.meaResults.BurstDetPerformedChCoords;
                                chCoordTypesMatching.Add(ChCoordsTypes.BurstDetected);
                            }
                        }
                        else if (!ManageChCoords.ChCoordsMatch(chCoordsForAnalyses[ChCoordsTypes.BurstDetected], this.meaResults.BurstDetPerformedChCoords))
                        {
                            this.chCoordsForAnalyses[ChCoordsTypes.BurstDetected] = this.meaResults.BurstDetPerformedChCoords;
                            chCoordTypesMatching.Add(ChCoordsTypes.BurstDetected);
                        }
                        break;

                    case ChCoordsTypes.BurstDetected:
                        if (!ManageChCoords.ChCoordsMatch(chCoordsForAnalyses[ChCoordsTypes.BurstDetected], this.meaResults.BurstDetPerformedChCoords))
                        {
                            this.chCoordsForAnalyses[ChCoordsTypes.BurstDetected] = this.meaResults.BurstDetPerformedChCoords;
                            chCoordTypesMatching.Add(ChCoordsTypes.BurstDetected);
                        }
                        break;

                    case ChCoordsTypes.WaveletDetected:
                        if (!ManageChCoords.ChCoordsMatch(chCoordsForAnalyses[ChCoordsTypes.WaveletDetected], this.meaResults.WaveletDetPerformedChCoords))
                        {
                            this.chCoordsForAnalyses[ChCoordsTypes.WaveletDetected] = this.meaResults.WaveletDetPerformedChCoords;
                            chCoordTypesMatching.Add(ChCoordsTypes.WaveletDetected);
                        }
                        break;

                    // Raw coordinates are set only through UpdateChCoords, so a Raw request
                    // changes nothing here.
                    case ChCoordsTypes.Raw:
                        break;
                }
            }
            // Redraws the selected page only if its coordinate type is among the ones that
            // changed; other pages keep their current drawing.
            UpdateTabPageConditionally(chCoordTypesMatching);
        }


        public string CreateAdvisorString(bool exceeding)
        {
            // With maxNoOfPlots set to 16, this gives "Select up to 16 channels to display data",
            // or the maximum-plot message when exceeding is true.
            return (!exceeding) ? "Select up to " + AppPreferences.Instance.graphsSettings.maxNoOfPlots + " channels to display data" :
                                    "A maximum of " + AppPreferences.Instance.graphsSettings.maxNoOfPlots + " plot can be displayed";
        }

        public bool AreChsAvailable(ChCoordsTypes chCoordsType)
        {
            switch (chCoordsType)
            {
                case ChCoordsTypes.Raw:
                    // Raw availability depends only on whether a device exists, not on the length
                    // of the stored raw array; the other types need a non-empty stored array.
                    return device != null ? true : false;
                case ChCoordsTypes.PeakDetected:
                    return this.chCoordsForAnalyses[ChCoordsTypes.PeakDetected].Length > 0;
                case ChCoordsTypes.BurstDetected:
                    return this.chCoordsForAnalyses[ChCoordsTypes.BurstDetected].Length > 0;
                case ChCoordsTypes.WaveletDetected:
                    return this.chCoordsForAnalyses[ChCoordsTypes.WaveletDetected].Length > 0;
            }
            return false;
        }

        internal bool AreSpikeResultsAvailable()
        {
            // meaResults must not be null; the two checks differ only in the analysis type they
            // ask about.
            return this.meaResults.ExistResultsOn(AnalysesType.SpikeDetection);
        }

        public bool AreArtifactsAvailable()
        {
            return this.meaResults.ExistResultsOn(AnalysesType.ArtifactDetection);
        }

        private void UpdateChCoords(ChCoordsTypes chCoordsType, ChCoord[] chCoords) 
        {
            this.chCoordsForAnalyses[chCoordsType] = chCoords;

            AnalysisPage page = (AnalysisPage)this.analysisTabControl.SelectedIndex;
            // Reads the AnalysisTabPageAttribute placed on the enum member of the selected page,
            // which gives that page's coordinate type and command options.
            FieldInfo fi = page.GetType().GetField(page.ToString());
            AnalysisTabPageAttribute atpa = (AnalysisTabPageAttribute)Attribute.GetCustomAttribute(fi, typeof(AnalysisTabPageAttribute));

            // Only the page that shows this coordinate type is refreshed and redrawn; a change to
            // another type is just stored for later.
            if (atpa.ChCoordsType == chCoordsType)
            {
                CommandsControl.Instance.UpdateComponents(this.AvailableChCoords, this.SelectableChCoords, this.SelectedChCoords);
                this.recRepControl.UpdateChannelsStatus(this.AvailableChCoords, this.SelectedChCoords);

                this.UpdateTabPage();
            }
        }

        internal void RegisterPageForUpdate(AnalysisPage analysisPage)
        {
            // Keeps the list free of duplicates, so a page registered several times is still
            // redrawn once.
            if (!this.invalidatedPages.Contains(analysisPage))
                this.invalidatedPages.Add(analysisPage);
        }

        private void assignAdornment(GraphPane g, BarItem ba, bool stackedGraph, int sum)
        {

            try
            {
                // The label offset is 2% of the visible Y range; for example, an axis from 0 to
                // 0.5 gives 0.01.
                float yOffset = (float)(g.YAxis.Scale.Max - g.YAxis.Scale.Min) * 0.02f;

                float yOffsetLoc = yOffset;
                int j = 0;
                double x, y, value;
                ValueHandler vh = new ValueHandler(g, true);
                IPointList points = ba.Points;
                for (int k = 0; k < points.Count; k++)
                {
                    vh.GetValues(ba, k, out x, out y, out value);
                    // k is passed as the cluster index and j, which stays 0, as the bar ordinal
                    // for computing the bar's centre.
                    float tL = (float)vh.BarCenterValue(ba, ba.GetBarWidth(g), k, x, j);

                    float tADOffset;
                    // Stacked bars get the label in the middle of the segment; other bars get it
                    // just above the bar top.
                    if (stackedGraph)
                        tADOffset = (float)(value + y) / 2;
                    else
                        tADOffset = (float)value + yOffsetLoc;

                    if (value != 0)
                    {
                        // Bar values are fractions, so the count is value times sum, rounded half
                        // to even: 0.125 with a sum of 20 gives 2.5, which is shown as "n = 2".
                        // Zero-height bars get no label.
                        TextObj adornment = new TextObj("n = " + Convert.ToString(Math.Round(value * sum)), tL, tADOffset);

                        adornment.Location.CoordinateFrame = CoordType.AxisXYScale;
                        adornment.FontSpec.Size = 12;
                        adornment.FontSpec.FontColor = Color.Black;
                        adornment.FontSpec.Angle = 90;

                        adornment.Location.AlignH = stackedGraph ? AlignH.Center : AlignH.Left;
                        adornment.Location.AlignV = AlignV.Center;
                        adornment.FontSpec.Border.IsVisible = false;
                        adornment.FontSpec.Fill.IsVisible = false;
                        g.GraphObjList.Add(adornment);
                    }
                }

                //the total count
                TextObj tot = new TextObj("Total count = " + Convert.ToString(sum), 1, -0.01);
                // The chart fraction (1, -0.01) with right and bottom alignment places the total
                // just below the bottom-right corner of the chart.
                tot.Location.CoordinateFrame = CoordType.ChartFraction;
                tot.FontSpec.Size = 12;
                tot.FontSpec.FontColor = Color.Black;
                tot.Location.AlignH = AlignH.Right;
                tot.Location.AlignV = AlignV.Bottom;
                tot.FontSpec.Fill.IsVisible = false;
                g.GraphObjList.Add(tot);
            }
            catch (Exception err)
            {
                // An error in drawing the labels is logged and does not stop the caller.
                AppMessagesManager.Instance.AddException(err);
            }
        }

        private AnalysisControlBase GetSelectedTabPage()
        {
            // Returns the first child of the selected tab that is an AnalysisControlBase, or null
            // if there is none.
            for (int i = 0; i < this.analysisTabControl.SelectedTab.Controls.Count; i++)
            {
                AnalysisControlBase analysisControl = this.analysisTabControl.SelectedTab.Controls[i] as AnalysisControlBase;
                if (analysisControl != null)
                {
                    return (AnalysisControlBase)this.analysisTabControl.SelectedTab.Controls[i];
                }
            }
            return null;
        }

        public void UpdateCommands()
        {
            // Called on every tab change, so it recomputes everything the commands control shows
            // for the page that is now selected.
            AnalysisPage page = (AnalysisPage)this.analysisTabControl.SelectedIndex;
            CommandsControl cmd = CommandsControl.Instance;
            Dictionary<CommandsControl.Capabilities, bool> capabilities = DetermineCapabilitiesForCommandsControl();
            cmd.SetCapabilities(capabilities);

            CommandsControl.Instance.UpdateComponents(this.AvailableChCoords, this.SelectableChCoords, this.SelectedChCoords);
            // The device image shows only the clusters that ClustersControl reports as visible.
            CommandsControl.Instance.DeviceImage.Clusters = ClustersControl.Instance.GetVisibleClusters();

            this.recRepControl.UpdateChannelsStatus(this.AvailableChCoords, this.SelectedChCoords);
            SettingsControl.Instance.ChangeSettings(page);
        }

        public void UpdateTabPage()
        {
            try
            {
                AnalysisPage page = (AnalysisPage)this.analysisTabControl.SelectedIndex;
                // The page is taken off the invalidated list before it is redrawn, so one
                // registration leads to one redraw.
                if (this.invalidatedPages.Contains(page))
                    this.invalidatedPages.Remove(page);

                switch (page)
                {
                    case AnalysisPage.ReplayViewRawTabPage:
                        this.recRepControl.Redraw();
                        break;
                    case AnalysisPage.SpikeStatisticsTabPage:
                        this.spikeStatisticsControl.Redraw();
                        break;
                    case AnalysisPage.RasterTabPage:
                        this.rasterPlotControl.Redraw();
                        break;
                    case AnalysisPage.AfrTabPage:
                        this.afrPlotControl.Redraw();
                        break;
                    case AnalysisPage.IsiTabPage:
                        this.isiPlotControl.Redraw();
                        break;
                }
            }
            catch (Exception err)
            {
                AppMessagesManager.Instance.AddException(err);
            }
        }

        internal void UpdateSelectedTabPage()
        {
            AnalysisPage page = (AnalysisPage)this.analysisTabControl.SelectedIndex;
            if (this.invalidatedPages.Contains(page))
                UpdateTabPage();
        }

        /// <summary>
        /// Used after coordinates change: the page is redrawn only if the selected page's attribute
        /// type is one of the changed types.
        /// </summary>
        public void UpdateTabPageConditionally(List<ChCoordsTypes> chCoordTypes)
        {
            try
            {
                ///check if changed chcoords matches chcoords for this page, if so, update the page
                AnalysisPage page = (AnalysisPage)this.analysisTabControl.SelectedIndex;
                FieldInfo fi = page.GetType().GetField(page.ToString());
                AnalysisTabPageAttribute atpa = (AnalysisTabPageAttribute)Attribute.GetCustomAttribute(fi, typeof(AnalysisTabPageAttribute));

                if (chCoordTypes.Contains(atpa.ChCoordsType))
                    UpdateTabPage();
            }
            catch (Exception err)
            {
                AppMessagesManager.Instance.AddException(err);
            }
        }


        /// <summary>
        /// Refreshes the commands before redrawing, so the page draws with the channel lists that
        /// were just pushed.
        /// </summary>
        private void UpdateCommandsAndTabPage()
        {
            try
            {
                UpdateCommands();
                UpdateTabPage();
            }
            catch (Exception err)
            {
                AppMessagesManager.Instance.AddException(err);
            }
        }

        /// <summary>
        /// Same attribute check as UpdateTabPageConditionally, but it also refreshes the commands
        /// when the type matches.
        /// </summary>
        private void UpdateCommandsAndTabPageConditionally(List<ChCoordsTypes> chCoordsTypes)
        {
            try
            {
                AnalysisPage page = (AnalysisPage)this.analysisTabControl.SelectedIndex;
                FieldInfo fi = page.GetType().GetField(page.ToString());
                AnalysisTabPageAttribute atpa = (AnalysisTabPageAttribute)Attribute.GetCustomAttribute(fi, typeof(AnalysisTabPageAttribute));

                if (chCoordsTypes.Contains(atpa.ChCoordsType))
                    UpdateCommandsAndTabPage();
            }
            catch (Exception err)
            {
                AppMessagesManager.Instance.AddException(err);
            }
        }

        internal void OnAxisConfigurationChanged(CommandsControl.AxisConfigurationChangedEventArgs e)
        {
            AxisConfiguration changedAxisConfig = e.AxisConfig;

            // Goes through the property, so the replayer receives the new configuration too.
            this.AxisConfig = changedAxisConfig;

            // The displayed voltage range is saved to the user settings even when no channel is
            // selected and nothing is redrawn.
            RrdSettings settings = UserSettings.Instance.rrdSettings;
            settings.minimumDisplayedVoltage = axisConfig.YAxisLowVal;
            settings.maximumDisplayedVoltage = axisConfig.YAxisHighVal;

            if (SelectedChCoords.Length > 0)
            {
                // A change of unit alone only relabels the graphs and skips the redraw and zoom
                // below.
                if (e.ChangedOnlyUnitMeasure) // if YAxis has been changed only because of unit of measure
                {
                    this.graphsHandler.UpdateGraphsUnitMeasure();
                    return;
                }

                if ((object)this.analysisTabControl.SelectedTab == (object)replayerRawViewTabPage)
                {
                    this.recRepControl.Redraw();
                }
                else
                {
                    // give each page the new axis configuration
                    this.graphsHandler.UpdateGraphsZoomState(this.AxisConfig, true, (e.XAxisFullRange && e.YAxisFullRange));
                }
            }
        }

        public void HandleArtifactEvents(bool show)
        {
            // While suspendLayout is true, show and hide requests are dropped rather than queued,
            // for all pages at once.
            if (!this.suspendLayout)
            {
                this.graphsHandler.HandleArtifactGraphItemsAllPages(show);
            }
        }

        public void HandleSpikeEvents(bool show)
        {
            if (!this.suspendLayout)
            {
                this.graphsHandler.HandleSpikeGraphItemsAllPages(show);
            }
        }

        public void HandleBurstEvents(bool show)
        {
            if (!this.suspendLayout)
            {
                this.graphsHandler.HandleBurstGraphItemsAllPages(show);
            }
        }

        private void analysisTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Leaving the replayer stops playback and loading and disables key polling, so arrow
            // keys cannot move a stream that is no longer shown.
            if ((AnalysisPage)this.analysisTabControl.SelectedIndex != AnalysisPage.ReplayViewRawTabPage)
            {
                this.recRepControl.StopReplaying();
                this.recRepControl.RawDataLoader.StopLoading();
                BottomToolStripManager.Instance.HideProgressBarItems();
                // A single device control keeps its raw buffer; with several device controls, the
                // buffer is cleared when leaving the replayer.
                if (this.uniqueDevice == false)
                {
                    this.recRepControl.RawDataLoader.ClearBuffer();
                }
                this.keyPollTimer.Enabled = false;
            }
            // Runs on every tab change, including a switch to the replayer.
            UpdateCommands();
        }

        private void analysisTabControl_Leave(object sender, EventArgs e)
        {
            // Losing focus stops the polling, so keys pressed elsewhere no longer step the
            // replayer.
            this.keyPollTimer.Enabled = false;
        }

        public Dictionary<CommandsControl.Capabilities, bool> DetermineCapabilitiesForCommandsControl()
        {
            Dictionary<CommandsControl.Capabilities, bool> capabilities = new Dictionary<CommandsControl.Capabilities, bool>();
            AnalysisPage page = (AnalysisPage)this.analysisTabControl.SelectedIndex;
            // The replayer reports its own capabilities; every other page takes them from its
            // AnalysisTabPageAttribute.
            switch (page)
            {
                default:
                    FieldInfo fi = page.GetType().GetField(page.ToString());
                    AnalysisTabPageAttribute atpa = (AnalysisTabPageAttribute)Attribute.GetCustomAttribute(fi, typeof(AnalysisTabPageAttribute));

                    capabilities[CommandsControl.Capabilities.xAxisEnabled] = atpa.XAxisCommandEnabled;
                    capabilities[CommandsControl.Capabilities.yAxisEnabled] = atpa.YAxisCommandEnabled;
                    capabilities[CommandsControl.Capabilities.filePathModifiable] = atpa.FilePathModifiable;
                    // This reads as (FilePathDoubleClicking && device == null), so double-clicking
                    // the file path is allowed only when the attribute permits it and no device is
                    // attached.
                    capabilities[CommandsControl.Capabilities.filePathDoubleClicking] = atpa.FilePathDoubleClicking && this.device == null ? true : false;
                    capabilities[CommandsControl.Capabilities.durationModifiable] = atpa.DurationModifiable;
                    break;

                case AnalysisPage.ReplayViewRawTabPage:
                    return this.recRepControl.GetCapabilities();
            }
            return capabilities;
        }


        internal void OnActionRequired(SettingsControl.ActionRequiredEventArgs e)
        {
        }

        /// <summary>
        /// Forwards the request only when the selected page is waiting for a redraw.
        /// </summary>
        internal void HandleSettingsActionRequired(SettingsControl.ActionRequiredEventArgs e)
        {
            AnalysisPage page = (AnalysisPage)this.analysisTabControl.SelectedIndex;
            if (this.invalidatedPages.Contains(page))
                OnActionRequired(e);
        }


        //Marks as non-reference each artifact that is followed by another one within
        //the refractory period and returns the channels where this happened
        private List<ChCoord> getFirstArtifactsInRefPeriod(short refPeriod)
        {
            List<ChCoord> chCoords = new List<ChCoord>();

            // The window is 1000 divided by refPeriod, widened by 5%; for example, refPeriod 10
            // gives 105 ms, which is then converted to frames with the recording's sampling rate.
            float refrPer = 1000f / refPeriod * 1.05f;
            int refrPerInFrames = (int)Converters.MsToFrames((double)refrPer, this.meaRecInfo.SamplingRate);

            foreach (ChCoord chCoord in this.meaResults.ArtifactTrains.Keys)
            {

                Artifact[] ai = this.meaResults.ArtifactTrains[chCoord];
                bool foundAtLeastOneArtifact = false;

                // Channels with one artifact or none are skipped, because there is no following
                // artifact to compare with.
                if (ai.Length > 1)
                {
                    // Each pass moves j forward by exactly one: an artifact is marked when the
                    // next one starts within the window, so the last artifact is never marked. For
                    // example, times 0, 500 and 2000 frames with a 1050-frame window mark only the
                    // first artifact.
                    for (int j = 0; j < ai.Length - 1; )
                    {
                        //if there are two repetitions of consecutive artifacts within a refr period, discard the first one.
                        if ((ai[j + 1].Actual - ai[j].Actual) <= refrPerInFrames)
                        {
                            // to mark the old one as a repetition
                            ai[j].IsReference = false;
                            foundAtLeastOneArtifact = true;
                            j++;
                            if (j < ai.Length - 1)
                                continue;
                        }
                        j++;
                    }
                    if (foundAtLeastOneArtifact)
                    {
                        chCoords.Add(chCoord);
                        // Flags the results as changed whenever at least one channel had an
                        // artifact marked.
                        this.meaResults.NewResults = true;
                    }
                }
            }

            return chCoords;

        }

        /// <summary>
        /// Selects (selected true) or deselects the rows of the given channels. When selecting,
        /// the grid scrolls to each selected row in turn, ending at the last one. dt.Rows.Contains
        /// needs a primary key on dt.
        /// </summary>
        private void SelectRowsInDataGridView(DataGridView dataGridView, DataTable dt, ChCoord[] chCoords, bool selected)
        {
            //selecting items that have to be selcted
            for (int ch = 0; ch < chCoords.Length; ch++) // all spiking channels...
            {

                bool rowExists = dt.Rows.Contains(chCoords[ch]); // not necessary, but avoid an exception when calling DataGridViewRow.Selected property if row does not exist

                if (rowExists)
                {
                    for (int rowIndex = 0; rowIndex < dataGridView.Rows.Count; rowIndex++)
                    {
                        // Cells[0] must hold the row's ChCoord; only the first matching row is
                        // changed, then the scan moves on to the next channel.
                        if ((ChCoord)dataGridView.Rows[rowIndex].Cells[0].Value == chCoords[ch])
                        {
                            dataGridView.Rows[rowIndex].Selected = selected; // selecting or deselecting
                            if (selected)
                                dataGridView.FirstDisplayedScrollingRowIndex = rowIndex;
                            break;
                        }
                    }
                }

            }
        }

        #endregion

        #region Interfaces Member Implementations

        public void ShowRecRepControl()
        {
            // Index 0 is the replayer tab; changing the index raises SelectedIndexChanged, which
            // refreshes the commands.
            this.analysisTabControl.SelectedIndex = 0;
        }

        /// <summary>
        /// Updates the controls affected by a change of the selected channels (RecRepControl, SpikeStatisticsControl
        /// and the other analysis controls). The change is ignored if it comes from another DeviceControl
        /// or if it leaves the current selection unchanged.
        /// </summary>
        private void CommandsControl_SelectedChannelsChanged(object sender, CommandsControl.SelectedChannelsChangedEventArgs e)
        {
            // Events tagged NotSpecif reach every DeviceControl; an event with another control's
            // guid is ignored. Both checks compare object identity, not Equals.
            if ((object)e.BwGuid != (object)BWGuid.NotSpecif && (object)e.BwGuid != (object)bwGuid)
                return;
            // A selection equal to the current one is ignored, so the redraw below runs only on an
            // actual change.
            if (ManageChCoords.ChCoordsMatch(e.SelectedChCoords, this.selectedChCoords))
                return;

            try
            {
                this.SelectedChCoords = e.SelectedChCoords;
                this.recRepControl.OnSelectedChannelsChanged(e);
                this.spikeStatisticsControl.SyncImageSelection(e.SelectedChCoords);
                // Invalidates each page control that depends on the selection, including the
                // selected one, so hidden pages rebuild their data when they are shown.
                for (int tp = 0; tp < this.analysisTabControl.TabPages.Count; tp++)
                {
                    for (int c = 0; c < analysisTabControl.TabPages[tp].Controls.Count; c++)
                    {
                        if (this.analysisTabControl.TabPages[tp].Controls[c] is AnalysisControlBase)
                        {
                            AnalysisControlBase ac = (AnalysisControlBase)analysisTabControl.TabPages[tp].Controls[c];
                            if (ac.RequireInvalidation(InvalidationReason.selChsChanged))
                            {
                                ac.InvalidateData();
                            }
                        }
                    }
                }
                //now the one current
                AnalysisControlBase selectedCtrl = GetSelectedTabPage();
                // Only the visible page is redrawn right away; the others were invalidated above.
                if (selectedCtrl.RequireInvalidation(InvalidationReason.selChsChanged))
                {
                    selectedCtrl.Redraw();
                }

            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }

        #endregion

        private void ProcessPressedKeys()
        {
            // Reads the live state of the keys through the Keyboard helper on each tick, rather
            // than relying on key events, so a held key keeps acting.
            KeyState spaceKey = Keyboard.GetKeyState(Keys.Space);
            bool spaceKeyHeld = spaceKey.IsPressed;

            KeyState keyStateRight = Keyboard.GetKeyState(Keys.Right);

            bool right = keyStateRight.IsPressed;
            bool left = Keyboard.GetKeyState(Keys.Left).IsPressed;


            bool up = Keyboard.GetKeyState(Keys.Up).IsPressed;
            bool down = Keyboard.GetKeyState(Keys.Down).IsPressed;

            // Stepping works only while playback is stopped; holding Left and Right together does
            // nothing. The first MoveStream argument is true for Left, and the second is true
            // while Space is held.
            if (recRepControl.IsPlaybackRunning == false)
            {
                if (right && !left)
                {
                 
                    if (spaceKeyHeld)
                    {
                        recRepControl.MoveStream(false, true);
                    }
                    else
                    {
                        recRepControl.MoveStream(false, false);
                    }
                }
                else if (left && !right)
                {
                    if (spaceKeyHeld)
                    {
                        recRepControl.MoveStream(true, true);
                    }
                    else
                    {
                        recRepControl.MoveStream(true, false);
                    }
                }

            }
            // Speed changes work during playback as well. Each tick uses the current step and then
            // raises it; holding Up for three ticks changes the speed by 1, 2 and 3, or by 1, 6
            // and 11 with Space held.
            if (up && !down) {
                recRepControl.IncreaseSpeed(stepLevel);
                if (spaceKeyHeld)
                    this.stepLevel = stepLevel +5;
                else
                    this.stepLevel = stepLevel +1;
            }
            else if (down && !up)
            {
                recRepControl.DecreaseSpeed(stepLevel);

                if (spaceKeyHeld)
                    this.stepLevel = stepLevel + 5;
                else
                    this.stepLevel = stepLevel + 1;
            }
            else
            {
                // No key (or both Up and Down) resets the step, so the next press starts again at
                // 1.
                this.stepLevel = 1;
            }
        }


        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Arrow keys are taken over only on the replayer tab while the replayer is not on;
            // elsewhere all keys go to base handling.
            if (this.SelectedAnalysisTabPage == AnalysisPage.ReplayViewRawTabPage && (this.RecRepControl.RawVisualizationStatus != RawVisualizationStatus.ReplayerOn))
            {
                if (keyData != Keys.Right && keyData != Keys.Left && keyData != Keys.Up && keyData != Keys.Down)
                    return base.ProcessCmdKey(ref msg, keyData);

                // Starts the polling and consumes the key, so it is not passed on to base
                // handling; the timer then keeps running until a tab change or Leave disables it.
                this.keyPollTimer.Enabled = true;
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);

        }


        private void OnTimer()
        {
            // Each tick polls the keyboard once; with no key held, this only resets the step
            // level.
            this.ProcessPressedKeys();
        }
    }
}
