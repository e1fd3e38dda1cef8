/*
 * Lets the user measure per-channel noise standard deviations, compare them on a device image,
 * choose which values to keep, and hand the kept set back to the caller. It works online, where it
 * loads a short buffer through AcqController, or offline, where it follows a PeakDetectionForm's
 * data stream track bar. Two dictionaries hold the state: the latest evaluated values and the
 * values the user has saved. ComputeDispAndEval recomputes frame counts, track bar ranges and
 * button states; SyncPlottingPositionWithBufferPosition turns the track bar position into start
 * frames; UpdateView redraws the grid. Each constructor runs InitializeComponent, sets the mode
 * fields and dictionaries, then calls InitilizeAndUpdate, whose external subscriptions
 * OnFormClosed removes again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.DataStorage;
using CybeNix.GUI.UserControls;
using static CybeNix.Common.Utilities;
using static CybeNix.DataProcessing.ConstAlgorithms;
using CybeNix.DataProcessing;
using CybeNix.GUI.Controls;

namespace CybeNix.GUI.Forms{
    /// <summary>
    /// A tool window with two constructors, one per mode; _isOnline picks the branch in every
    /// method that differs between them.
    /// </summary>
    public class EvaluateNoiseForm : Form{
        /// <summary>Occurs whenever manually computed standard deviation values have been accepted.</summary>
        [Browsable(true)]
        [Description("Occurs whenever manually computed standard deviation values have been accepted.")]
        [Category("Action")]
        public event SDValuesAcceptedEventHandler SDValuesAccepted;

        /// <summary>
        /// Each value array holds the standard deviation in raw sample units at index 0; the form
        /// multiplies it by _campVoltRange to show µV. okButton_Click passes _comlpSavedSDs itself,
        /// not a copy.
        /// </summary>
        public delegate void SDValuesAcceptedEventHandler(object sender, Dictionary<ChCoord, float[]> stdMean);

        //Flag for online/offline
        private bool _isOnline;

        //Intput
        private MeaRecInfo _recInfo;
        /// <summary>
        /// Only these channels count: both dictionaries are filtered to these keys at construction,
        /// and "show in range" highlighting is intersected with them.
        /// </summary>
        private ChCoord[] _validChsForNoiseEval;
        /// <summary>
        /// Voltage per quantization step, (MaxVoltage − MinVoltage) / 2^BitDepth. Every conversion
        /// between raw values and the µV bounds and captions goes through it.
        /// </summary>
        private double _campVoltRange;
        /// <summary>
        /// Number of frames the track bar can span: online, the frames in 2000 ms; offline, the
        /// span of the peak detection track bar.
        /// </summary>
        private int _totNFramesReplayable;

        //Display frames value in frames
        private long _startFrameDeviceImage;
        /// <summary>
        /// Length in frames of the window refreshed on the device image; online it comes from the
        /// settings panel's variance bin.
        /// </summary>
        private int _nFramesBinDeviceImage;
        
        private long _startFrameGraphs;
        /// <summary>
        /// Start and length of the raw trace window; SyncPlottingPositionWithBufferPosition centres
        /// it inside the larger of the evaluation and device image windows.
        /// </summary>
        private int _nFramesGraphs;

        //Evaluation frames values
        private long _startFrameEvaluation;
        /// <summary>
        /// Window passed to the noise evaluation when Evaluate is clicked; its length comes from
        /// the bin size spin box in ms.
        /// </summary>
        private int _nFramesBinEvaluation;

        //Results maps
        private Dictionary<ChCoord, float[]> _latestManuallSDs;
        /// <summary>
        /// Never null after construction; the constructors either fill it from settings or create
        /// it empty.
        /// </summary>
        private Dictionary<ChCoord, float[]> _comlpSavedSDs;

        //Items referenced only offline
        private PeakDetectionForm _peakDetectionForm;

        private IContainer components;
        private DeviceImage deviceImage;
        private Button okButton;
        private Button cancelButton;
        private Button evaluateButton;
        private ColorScaleImage colorScaleImage;
        private TrackBar bufferPosTrackBar;
        private GroupBox grpNoiseManagement;
        private Label binSizeLabel;
        private ClampedNumericUpDown binSizeNumericUpDown;
        private GroupBox manageValuesGroupBox;
        private Label lowerBoundLabel;
        private NumericUpDown lowerBoundNumericUpDown;
        private Label upperBoundLabel;
        private NumericUpDown upperBoundNumericUpDown;
        private RadioButton displaySavedValuesradioButton;
        private Button clearAllButton;
        private RadioButton displayLatestValuesRadioButton;
        private Button saveInRangeButton;
        private ErrorProvider errorProvider;
        private Label label3;
        private Label infoLabel;
        private CheckBox showInRangeCheckBox;
        private CheckBox autoBoundsCheckBox;
        private Button saveSelectedButton;
        private Button clearSelectedButton;
        private GroupBox grpPlayerTool;
        private PictureBox waitPictureBox;
        private Panel panelOnlineButtons;
        private SplitButton nextBufferSplitButton;

        /// <summary> Online </summary>
        /// <param name="recInfo"></param>
        /// <param name="acqSettings"></param>
        public EvaluateNoiseForm(MeaRecInfo recInfo, AcqSettings acqSettings){
            // Online mode.
            InitializeComponent();
            _isOnline = true;
            _recInfo = recInfo;
            // SpikeRecChs is a jagged collection; flattening it gives one array used for every
            // membership test below.
            _validChsForNoiseEval = acqSettings.SpikeRecChs.SelectMany(e => e).ToArray();

            // Values already in the settings become the saved set, so only "saved" can be shown
            // and the "latest" button is disabled. ToDictionary builds a new dictionary, but the
            // float arrays are shared with the settings object.
            if (acqSettings.ManualNoiseValues != null){//pre existing noise values will be shown
                _latestManuallSDs = null;
                _comlpSavedSDs = new Dictionary<ChCoord, float[]>(acqSettings.ManualNoiseValues).Where(e => _validChsForNoiseEval.Contains(e.Key))
                    .ToDictionary(e => e.Key, e => e.Value);
                displayLatestValuesRadioButton.Enabled = false;
                displaySavedValuesradioButton.Checked = true;
            } else { //pre valutated noise values will be shown
                // With no manual values yet, the analyzer's current noise values seed the "latest"
                // view and nothing counts as saved.
                _latestManuallSDs =
                    AcqController.SignalAnalyzer.GetNoiseValues().Where(e => _validChsForNoiseEval.Contains(e.Key))
                        .ToDictionary(e => e.Key, e => e.Value);
                _comlpSavedSDs = new Dictionary<ChCoord, float[]>();
                displayLatestValuesRadioButton.Checked = true;
            }

            InitilizeAndUpdate();
        }

        /// <summary> Offline </summary>
        /// <param name="recInfo"></param>
        /// <param name="peakDetectionForm"></param>
        public EvaluateNoiseForm(MeaRecInfo recInfo, PeakDetectionForm peakDetectionForm){
            // Offline mode.
            InitializeComponent();
            _isOnline = false;
            _recInfo = recInfo;
            _peakDetectionForm = peakDetectionForm;
            _validChsForNoiseEval = peakDetectionForm.ValidChsForNoiseEval;
            // Seeds "latest" from the peak detection form's noise values, keeping only valid
            // channels.
            _latestManuallSDs = peakDetectionForm.GetNoiseValues().Where(e => _validChsForNoiseEval.Contains(e.Key)).ToDictionary(e => e.Key, e => e.Value);
            _comlpSavedSDs = new Dictionary<ChCoord, float[]>(); //Can only save one time.
            // The latest view is preselected only when there is something to show; otherwise
            // neither radio button starts checked.
            if(_latestManuallSDs.Count != 0) displayLatestValuesRadioButton.Checked = true;
            panelOnlineButtons.Visible = false;
            // Offline has no load button, so the track bar moves left and widens by 35 pixels into
            // the space of the hidden panel.
            bufferPosTrackBar.Left = 6;
            bufferPosTrackBar.Width += 35;
            InitilizeAndUpdate();
        }

        /// <summary>
        /// Shared set-up for both modes. It must run after the dictionaries are set, because it
        /// ends by computing button states and drawing them.
        /// </summary>
        private void InitilizeAndUpdate(){
            if (_isOnline){
                IBioCam bioCam = AcqController.BioCam;
                if (bioCam != null){
                    // Removing before adding keeps a single subscription even if this runs more
                    // than once.
                    bioCam.BioCAMStatusChanged -= new EventHandler<BioCamStatusChangedEventArgs>(BioCAMStatusChanged);
                    bioCam.BioCAMStatusChanged += new EventHandler<BioCamStatusChangedEventArgs>(BioCAMStatusChanged);
                }
                // Online browsing covers a 2000 ms buffer, the same amount
                // nextBufferSplitButton_Click asks AcqController to load.
                _totNFramesReplayable = (int)_recInfo.MsToFrames(2000);
            } else {
                // Offline the range follows the host track bar, and the two subscriptions below
                // keep it in step as the host changes.
                _totNFramesReplayable = _peakDetectionForm.RecRepControl.DataStreamTrackBar.Maximum - _peakDetectionForm.RecRepControl.DataStreamTrackBar.Minimum;
                _peakDetectionForm.RecRepControl.DataStreamTrackBarRangeChanged += new EventHandler<EventArgs>(DataStreamTrackBarRangeChanged);
                _peakDetectionForm.RecRepControl.DataStreamTrackBar.ValueChanged += new EventHandler(DataStreamTrackBarValueChanged);
            }

            _campVoltRange = (_recInfo.MaxVoltage - _recInfo.MinVoltage) / Math.Pow(2, _recInfo.BitDepth);

            // These three subscriptions are removed in OnFormClosed; forgetting one would leave
            // the closed form receiving events.
            SettingsControl.Instance.RrdPanel.RawTracesDisplayedInterval.ValueChanged += new EventHandler(TraceDisplIntervalValueChanged);
            SettingsControl.Instance.RrdPanel.BinSizeDeviceImage.ValueChanged += new EventHandler(BinSizeDeviceImageValueChanged);
            CommandsControl.Instance.SelectedChannelsChanged += new CommandsControl.SelectedChannelsChangedEventHandler(SelectedChsForLayoutChanged);

            // The grid takes the chip layout size; UpdateView later fills exactly LayoutNRows ×
            // LayoutNCols values.
            deviceImage.NumberOfRows = _recInfo.MeaChip.LayoutNRows;
            deviceImage.NumberOfColumns = _recInfo.MeaChip.LayoutNCols;
            deviceImage.UserMode = DeviceImage.UserModes.ChannelValuesDisplay;
            deviceImage.ChannelLabelingConvention = _recInfo.MeaChip.ChLabelingConvention;

            deviceImage.ColorGradient = colorScaleImage.ColorGradient;
            deviceImage.HighlightChColor = ColorScaleImage.GetContrastingColor(colorScaleImage.ColorGradient);
            // The color scale and the bound spin boxes share the same display range constants, so
            // colors and bounds stay comparable.
            deviceImage.MinimumDisplayedValue = StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_MIN;
            deviceImage.MaximumDisplayedValue = StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_MAX;
            deviceImage.ChannelsStatusChanged += new DeviceImage.ChannelsStatusChangedEventHandler(deviceImageChannelsStatusChanged);
            deviceImage.ShowingToolTip += new DeviceImage.ShowingToolTipEventHandler(DeviceImageShowingToolTip);

            colorScaleImage.MinimumScaleValue = StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_MIN;
            colorScaleImage.MaximumScaleValue = StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_MAX;

            // Online, nothing can be browsed or evaluated until a buffer has loaded;
            // BufferLoadingCompleted re-enables these controls.
            if (_isOnline){
                grpPlayerTool.Text = "Load and browse buffers of data";
                binSizeNumericUpDown.Minimum = 1;//1 ms
                binSizeNumericUpDown.Maximum = 2000;//ms
                bufferPosTrackBar.Enabled = false;
                binSizeLabel.Enabled = false;
                binSizeNumericUpDown.Enabled = false;
                evaluateButton.Enabled = false;
            } else {
                grpPlayerTool.Text = "Browse data";
                binSizeNumericUpDown.Minimum = 1;//1 ms
                binSizeNumericUpDown.Maximum = 1000;//1 s
                // Offline the data is already there, so scrolling drives the plots at once; online
                // this subscription is added only after a load.
                bufferPosTrackBar.Scroll -= new EventHandler(SyncCurrBufferPositionWithDataStreamTrackBarPosition);
                bufferPosTrackBar.Scroll += new EventHandler(SyncCurrBufferPositionWithDataStreamTrackBarPosition);
            }
            // Minimum and Maximum are set before Value so the assigned defaults fall inside the
            // range. Each Value assignment fires the ValueChanged handlers, which also narrow the
            // other box's Maximum or Minimum.
            lowerBoundNumericUpDown.Minimum = (decimal)StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_MIN;
            lowerBoundNumericUpDown.Maximum = (decimal)StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_MAX;
            upperBoundNumericUpDown.Minimum = (decimal)StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_MIN;
            upperBoundNumericUpDown.Maximum = (decimal)StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_MAX;
            lowerBoundNumericUpDown.Value = (decimal)StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_LOWER_BOUND;
            upperBoundNumericUpDown.Value = (decimal)StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_UPPER_BOUND;

            // The track bar range must be set before the offline Value assignment, or the host's
            // value could fall outside the old range.
            ComputeDispAndEval();
            if (!_isOnline)
                bufferPosTrackBar.Value = _peakDetectionForm.RecRepControl.DataStreamTrackBar.Value;

            UpdateView();
        }

        /// <summary>
        /// Host track bar moved: mirror it here. Because the two values are now equal, the sync
        /// call ends in PlotAllDataReplayer rather than setting the host again.
        /// </summary>
        private void DataStreamTrackBarValueChanged(object sender, EventArgs e){
            bufferPosTrackBar.Value = _peakDetectionForm.RecRepControl.DataStreamTrackBar.Value;
            SyncPlottingPositionWithBufferPosition();
        }

        /// <summary>
        /// The host's range changed, so the replayable span and the track bar limits are
        /// recomputed.
        /// </summary>
        private void DataStreamTrackBarRangeChanged(object sender, EventArgs e){
            _totNFramesReplayable = _peakDetectionForm.RecRepControl.DataStreamTrackBar.Maximum -
                _peakDetectionForm.RecRepControl.DataStreamTrackBar.Minimum;
            ComputeDispAndEval();
        }

        /// <summary> Visible and Redefinable property from the caller </summary>
        public long StartFrameGraphs{ get { return _startFrameGraphs; }}

        /// <summary> Visible and Redefinable property from the caller </summary>
        public int NFramesGraphs{ get { return _nFramesGraphs; } }

        /// <summary> Visible and Redefinable property from the caller </summary>
        public long StartFrameDeviceImage{ get { return _startFrameDeviceImage; } }

        /// <summary> Visible and Redefinable property from the caller </summary>
        public int NFramesBinDeviceImage{ get { return _nFramesBinDeviceImage; } }

        /// <summary> Real time noise evaluation </summary>
        public long StartFrameEvaluation{ get { return _startFrameEvaluation; } }

        /// <summary> Real time noise evaluation </summary>
        public int NFramesBinEvaluation{ get { return _nFramesBinEvaluation; } }

        
        #region Event Handlers

        // Synchrnoize with the current acquisition/replay status
        private void BioCAMStatusChanged(object sender, BioCamStatusChangedEventArgs e){
            // Online tools are usable only while the device reports a connection.
            grpNoiseManagement.Enabled = e.Connected;
        }
        /// <summary>
        /// The handler is detached while the selection is copied in, so these programmatic changes
        /// are not sent back to CommandsControl as if the user had clicked.
        /// </summary>
        private void SelectedChsForLayoutChanged(object sender, CommandsControl.SelectedChannelsChangedEventArgs e){
            deviceImage.ChannelsStatusChanged -= new DeviceImage.ChannelsStatusChangedEventHandler(deviceImageChannelsStatusChanged);
            deviceImage.DeselectAllChannels();
            deviceImage.SelectChannels(e.SelectedChCoords);
            
            deviceImage.ChannelsStatusChanged += new DeviceImage.ChannelsStatusChangedEventHandler(deviceImageChannelsStatusChanged);
        }

        // Change schedule
        private void deviceImageChannelsStatusChanged(object sender, DeviceImage.ChannelsStatusChangedEventArgs e){
            // Only Selected propagates a selection; any other new status deselects those channels
            // in CommandsControl.
            DeviceImage.ChannelStatus newChStatus = e.NewChannelsStatus;
            switch (newChStatus) {
                case DeviceImage.ChannelStatus.Selected:
                    CommandsControl.Instance.SelectChannels(e.ChannelsCoords, true);
                    break;
                default:
                    CommandsControl.Instance.DeselectChannels(e.ChannelsCoords, true);
                    break;            
            }

            // Save Selected acts on latest values and Clear Selected on saved ones, so each needs
            // its view active and at least one selected channel.
            saveSelectedButton.Enabled = displayLatestValuesRadioButton.Checked && deviceImage.GetSelectedChannelCoords().Length != 0;
            clearSelectedButton.Enabled = displaySavedValuesradioButton.Checked && deviceImage.GetSelectedChannelCoords().Length != 0;
        }

        // Preparing Tooltip to Show
        private void DeviceImageShowingToolTip(object sender, DeviceImage.ShowingToolTipEventArgs e){
            // ChCoord rows and columns are 1-based, while the label helper takes 0-based indices,
            // hence the −1. For example, a value of 3.5 with a step of 2.0 shows "7.0 µV".
            if (manageValuesGroupBox.Enabled){
                e.Title = ManageChCoords.GetChannelLabel(_recInfo.MeaChip.ChLabelingConvention, e.Ch.Row-1, e.Ch.Col - 1);
                if(displayLatestValuesRadioButton.Checked)
                    e.Caption = !_latestManuallSDs.ContainsKey(e.Ch) ? "" : "Latest value: " + (_latestManuallSDs[e.Ch][0] * _campVoltRange).ToString("0.0") + " µV";
                else
                    e.Caption = !_comlpSavedSDs.ContainsKey(e.Ch) ? "Not saved" : "Saved value: " + (_comlpSavedSDs[e.Ch][0] * _campVoltRange).ToString("0.0") + " µV";
            }
        }

        /// <summary>
        /// Keeps the highlight color readable against whatever gradient the user picks.
        /// </summary>
        private void colorScaleImage_ColorScaleChanged(object sender, ColorScaleImage.ColorScaleChangedEventArgs e){
            deviceImage.ColorDef = e.ColorDef;
            deviceImage.HighlightChColor = ColorScaleImage.GetContrastingColor(e.ColorDef.ColorGradient);
        }

        /// <summary>
        /// A change to the trace interval or the device image bin in settings changes the frame
        /// counts, so the ranges are recomputed.
        /// </summary>
        private void TraceDisplIntervalValueChanged(object sender, EventArgs e){
            ComputeDispAndEval();
        }

        private void BinSizeDeviceImageValueChanged(object sender, EventArgs e){
            ComputeDispAndEval();
        }

        /// <summary>
        /// Skipped until the window handle exists; for example, when InitializeComponent sets the
        /// initial value of 100, _recInfo is not yet assigned.
        /// </summary>
        private void binSizeNumericUpDown_ValueChanged(object sender, EventArgs e){
            if (IsHandleCreated){
                ComputeDispAndEval();
                SyncPlottingPositionWithBufferPosition();
            }
        }

        /// <summary>
        /// Loads the next buffer online. Navigation and closing are locked and a wait image is
        /// shown until AcqStopped arrives. The progress handler is removed, then added, to avoid
        /// duplicates, while the AcqStopped handler removes itself when it fires.
        /// </summary>
        private void nextBufferSplitButton_Click(object sender, SplitButton.ClickEventArgs e){
            Cursor.Current = Cursors.WaitCursor;
            nextBufferSplitButton.Visible = false;
            waitPictureBox.Visible = true;
            okButton.Enabled = false;
            cancelButton.Enabled = false;
            AcqController.MeaDevice.AcquisitionProgressChanged -= new EventHandler<LongProgressChangedEventArgs>(MeaDeviceAcquisitionProgressChanged);
            AcqController.MeaDevice.AcquisitionProgressChanged += new EventHandler<LongProgressChangedEventArgs>(MeaDeviceAcquisitionProgressChanged);
            AcqController.AcqStopped += new EventHandler<EventArgs>(AcqControllerAcqStopped);
            AcqController.Load(_totNFramesReplayable);
            bufferPosTrackBar.Scroll -= new EventHandler(SyncCurrBufferPositionWithDataStreamTrackBarPosition);
            bufferPosTrackBar.Scroll += new EventHandler(SyncCurrBufferPositionWithDataStreamTrackBarPosition);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Detaches itself so each load completes once. BeginInvoke queues BufferLoadingCompleted
        /// on the form's thread.
        /// </summary>
        private void AcqControllerAcqStopped(object sender, EventArgs e){
            AcqController.AcqStopped -= new EventHandler<EventArgs>(AcqControllerAcqStopped);
            BeginInvoke(new MethodInvoker(BufferLoadingCompleted));
        }

        /// <summary>
        /// The Created check avoids BeginInvoke on a form without a handle. Progress maps linearly
        /// onto the track bar range: with 40000 frames and a larger window of 2000, the range is
        /// 38000, and progress 20000 gives (int)(0.5 × 37999) = 18999.
        /// </summary>
        private void MeaDeviceAcquisitionProgressChanged(object sender, LongProgressChangedEventArgs e){
            if (Created){
                BeginInvoke(new MethodInvoker(() => {
                    int evalFrameRange = _nFramesBinEvaluation >= _nFramesBinDeviceImage
                        ? _totNFramesReplayable - _nFramesBinEvaluation
                        : _totNFramesReplayable - _nFramesBinDeviceImage;
                    bufferPosTrackBar.Value = (int)((double)e.Progress / _totNFramesReplayable * (evalFrameRange - 1));
                }));
            }
        }

        private void SyncCurrBufferPositionWithDataStreamTrackBarPosition(object sender, EventArgs e){
            SyncPlottingPositionWithBufferPosition();
        }

        /// <summary>
        /// Evaluates over the window last computed by SyncPlottingPositionWithBufferPosition and
        /// replaces the whole "latest" map with the result.
        /// </summary>
        private void evaluateButton_Click(object sender, EventArgs e){
            if (_isOnline){
                _latestManuallSDs = AcqController.SignalAnalyzer.ManualEvaluateNoise(_startFrameEvaluation, _nFramesBinEvaluation);
            }else {
                _latestManuallSDs = _peakDetectionForm.OfflineEvaluateManualNoise(_startFrameEvaluation, _nFramesBinEvaluation);
            }
            displayLatestValuesRadioButton.Enabled = true;
            // When neither view is active, for example offline with no initial values, the new
            // results are shown.
            if(!displayLatestValuesRadioButton.Checked && !displaySavedValuesradioButton.Checked)
                displayLatestValuesRadioButton.Checked = true;
            ComputeDispAndEval();
            UpdateView();
        }

        /// <summary>
        /// Enabling "latest" after the first evaluation also refreshes control states and the view.
        /// </summary>
        private void displayLatestValuesRadioButton_EnabledChanged(object sender, EventArgs e){
            View_CheckChanged(sender, e);
        }

        /// <summary>
        /// Wired only to the "latest" radio button. Both buttons share one group box, so switching
        /// either one changes this button's Checked state. The bound controls apply only to latest
        /// values.
        /// </summary>
        private void View_CheckChanged(object sender, EventArgs e) {
            lowerBoundLabel.Enabled = displayLatestValuesRadioButton.Checked;
            lowerBoundNumericUpDown.Enabled = displayLatestValuesRadioButton.Checked;
            upperBoundLabel.Enabled = displayLatestValuesRadioButton.Checked;
            upperBoundNumericUpDown.Enabled = displayLatestValuesRadioButton.Checked;
            showInRangeCheckBox.Enabled = displayLatestValuesRadioButton.Checked;
            autoBoundsCheckBox.Enabled = displayLatestValuesRadioButton.Checked;
            saveSelectedButton.Enabled = displayLatestValuesRadioButton.Checked && deviceImage.GetSelectedChannelCoords().Length != 0;
            clearSelectedButton.Enabled = displaySavedValuesradioButton.Checked && deviceImage.GetSelectedChannelCoords().Length != 0;
            UpdateView();
        }

        /// <summary>
        /// Each bound limits the other, so lower ≤ upper always holds in the spin boxes.
        /// </summary>
        private void lowerBoundNumericUpDown_ValueChanged(object sender, EventArgs e){
            upperBoundNumericUpDown.Minimum = lowerBoundNumericUpDown.Value; 
            ComputeDispAndEval();
        }

        private void upperBoundNumericUpDown_ValueChanged(object sender, EventArgs e){
            lowerBoundNumericUpDown.Maximum = upperBoundNumericUpDown.Value; 
            ComputeDispAndEval();
        }

        /// <summary>
        /// Derives bounds from the spread of latest values, ignoring non-positive ones. Bounds are
        /// mean ± ONLINE_OUTLIERS_THR × SD, converted to µV with _campVoltRange.
        /// </summary>
        private void autoBoundsCheckBox_CheckedChanged(object sender, EventArgs e){
            if (autoBoundsCheckBox.Checked){
                List<double> stdValues = new List<double>(_latestManuallSDs.Count);
                foreach (ChCoord ch in _latestManuallSDs.Keys)
                    if (_latestManuallSDs[ch][0] > 0) stdValues.Add(_latestManuallSDs[ch][0]);
                double stdDev, mean;
                Functions.StandardDeviationdAndMean(stdValues.ToArray(), out stdDev, out mean);
                double lowerBoundValue = (mean - StdAndMeanDefault.ONLINE_OUTLIERS_THR * stdDev) * _campVoltRange;
                // Upper is raised to its Maximum first. Its ValueChanged then lifts lower's
                // Maximum, so the new lower value is not rejected, and the later upper assignment
                // is checked against the new lower Minimum.
                upperBoundNumericUpDown.Value = upperBoundNumericUpDown.Maximum;
                // The lower bound is held at or above the display minimum, and the upper bound
                // below at or below the default upper bound.
                lowerBoundNumericUpDown.Value = lowerBoundValue >= StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_MIN
                    ? (decimal)lowerBoundValue
                    : (decimal)StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_MIN;
                double upperBoundValue = (mean + StdAndMeanDefault.ONLINE_OUTLIERS_THR * stdDev) * _campVoltRange;
                upperBoundNumericUpDown.Value = upperBoundValue <=
                        StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_UPPER_BOUND
                    ? (decimal)upperBoundValue
                    : (decimal)StdAndMeanDefault.ONLINE_MANUALNOISE_DISP_RANGE_STD_UPPER_BOUND;
                //Pause
                lowerBoundNumericUpDown.Enabled = false;
                // Manual edits are disabled while auto bounds is on; unchecking re-enables them.
                lowerBoundLabel.Enabled = false;
                upperBoundLabel.Enabled = false;
                upperBoundNumericUpDown.Enabled = false;
            }else{ // Resurrect
                lowerBoundNumericUpDown.Enabled = true;
                lowerBoundLabel.Enabled = true;
                upperBoundLabel.Enabled = true;
                upperBoundNumericUpDown.Enabled = true;
            }
        }

        private void showInRangeCheckBox_CheckedChanged(object sender, EventArgs e){
            ComputeDispAndEval();
        }

        /// <summary>
        /// Disabling the checkbox, for example by switching to the saved view, must also clear
        /// highlights, because ComputeDispAndEval checks Enabled.
        /// </summary>
        private void showInRangeCheckBox_EnabledChanged(object sender, EventArgs e){
            ComputeDispAndEval();
        }

        /// <summary>
        /// Copies every in-range latest value into the saved set, overwriting channels already
        /// saved.
        /// </summary>
        private void saveInRangeButton_Click(object sender, EventArgs e){
            Dictionary<ChCoord, float[]> currSelectedChValues = GetChannelsBelowAndOverThreshold();
            foreach (ChCoord ch in currSelectedChValues.Keys)
                _comlpSavedSDs[ch] = currSelectedChValues[ch];
            ComputeDispAndEval();
        }

        /// <summary>
        /// Only selected channels that have a latest value are saved; others are ignored.
        /// </summary>
        private void saveSelectedButton_Click(object sender, EventArgs e){
            if (_latestManuallSDs == null) return;
            
            foreach (ChCoord ch in deviceImage.GetSelectedChannelCoords()){
                if (_latestManuallSDs.ContainsKey(ch))
                    _comlpSavedSDs[ch] = _latestManuallSDs[ch];
            }
            ComputeDispAndEval();
        }

        /// <summary>
        /// When the last saved value is cleared, the view falls back to latest, since "saved" is
        /// about to be disabled.
        /// </summary>
        private void clearSelectedButton_Click(object sender, EventArgs e){
            foreach (ChCoord ch in deviceImage.GetSelectedChannelCoords()){
                if (_comlpSavedSDs.ContainsKey(ch))
                    _comlpSavedSDs.Remove(ch);
            }
            if (_comlpSavedSDs.Count == 0)
                displayLatestValuesRadioButton.Checked = true;
            ComputeDispAndEval();
            UpdateView();
        }

        /// <summary>
        /// Empties the saved set and returns to the latest view for the same reason.
        /// </summary>
        private void clearAllButton_Click(object sender, EventArgs e){
            _comlpSavedSDs.Clear();
            displayLatestValuesRadioButton.Checked = true;
            ComputeDispAndEval();
        }

        /// <summary>
        /// Hide runs before Close, and FormClosing also hides, so the window disappears before the
        /// close work runs.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e){
            Hide();
            Close();
        }

        /// <summary>
        /// Accept needs at least one saved channel; otherwise an error icon appears beside the
        /// Discard button and the form stays open.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e){
            if (_comlpSavedSDs.Count == 0){
                errorProvider.SetError(cancelButton, "No values has been saved.");
                errorProvider.SetIconAlignment(cancelButton, ErrorIconAlignment.MiddleLeft);
                return;
            }
            if(SDValuesAccepted != null)
                SDValuesAccepted(this, _comlpSavedSDs);
            Hide();
            Close();
        }

        /// <summary>
        /// Every closing path first hides the window.
        /// </summary>
        private void EvaluateNoiseForm_FormClosing(object sender, FormClosingEventArgs e){
            Hide();
        }
        #endregion

        /// <summary>
        /// Reverses the locking done in nextBufferSplitButton_Click, enables the browsing controls
        /// disabled at start-up, and draws the current position.
        /// </summary>
        private void BufferLoadingCompleted(){
            nextBufferSplitButton.Visible = true;
            waitPictureBox.Visible = false;
            okButton.Enabled = true;
            cancelButton.Enabled = true;
            bufferPosTrackBar.Enabled = true;
            binSizeLabel.Enabled = true;
            binSizeNumericUpDown.Enabled = true;
            evaluateButton.Enabled = true;
            SyncPlottingPositionWithBufferPosition();
        }

        /// <summary>
        /// Returns the latest values whose SD lies inside [lower, upper] µV, both ends included.
        /// The µV bounds are divided by _campVoltRange into raw units. With bounds 4 and 16 and a
        /// step of 2, raw 2 to 8 pass, so 8.0 is kept and 8.1 is dropped. Equal bounds or no latest
        /// values give an empty map.
        /// </summary>
        private Dictionary<ChCoord, float[]> GetChannelsBelowAndOverThreshold(){
            var chValues = new Dictionary<ChCoord, float[]>();
            if (lowerBoundNumericUpDown.Value == upperBoundNumericUpDown.Value || _latestManuallSDs == null)
                return chValues;
            foreach (ChCoord ch in _latestManuallSDs.Keys){
                float value = _latestManuallSDs[ch][0];
                float doubleLower = (float)((double)lowerBoundNumericUpDown.Value / _campVoltRange);
                if (value < doubleLower) continue;
                if (_latestManuallSDs[ch][0] > (float)((double)upperBoundNumericUpDown.Value / _campVoltRange)) continue;
                chValues[ch] = _latestManuallSDs[ch];
            }
            return chValues;
        }

        /// <summary>
        /// Whichever of the evaluation and device image windows is longer starts at the track bar
        /// position, and the shorter windows are centred in it. Example: evaluation 2000, device
        /// image 1000, graphs 500, buffer start 100000, track 300 give starts 100300, 100800 and
        /// 101050.
        /// </summary>
        private void SyncPlottingPositionWithBufferPosition(){
            if(_isOnline){
                // Online, the track bar value is an offset from the first frame of the raw buffer,
                // so absolute frames come from adding RawBufferFirstFrame.
                long firstRawBufferFrame = AcqController.MeaDevice.RawBufferFirstFrame;

                //Compute the plotting position because the param _startFrame is the start of the evaluation frame
                if (_nFramesBinEvaluation >= _nFramesBinDeviceImage){
                    _startFrameEvaluation = firstRawBufferFrame + bufferPosTrackBar.Value;
                    _startFrameDeviceImage = _startFrameEvaluation + (_nFramesBinEvaluation - _nFramesBinDeviceImage) / 2;
                    _startFrameGraphs = _startFrameEvaluation + (_nFramesBinEvaluation - _nFramesGraphs) / 2;
                }
                else{
                    _startFrameDeviceImage = firstRawBufferFrame + bufferPosTrackBar.Value;
                    _startFrameEvaluation = _startFrameDeviceImage + (_nFramesBinDeviceImage - _nFramesBinEvaluation) / 2;
                    _startFrameGraphs = _startFrameDeviceImage + (_nFramesBinDeviceImage - _nFramesGraphs) / 2;
                }
                AcqController.RecRepControl.DeviceImageRefreshOnce(_startFrameDeviceImage, _nFramesBinDeviceImage);
                AcqController.RecRepControl.GraphsRefreshOnce(_startFrameGraphs, _nFramesGraphs);
            }else {
                // Offline, the track bar holds absolute frame numbers, counted from 0.
                long firstRawBufferFrame = 0;
                //Compute the plotting position because the param _startFrame is the start of the evaluation frame
                if (_nFramesBinEvaluation >= _nFramesBinDeviceImage){
                    _startFrameEvaluation = firstRawBufferFrame + bufferPosTrackBar.Value;
                    _startFrameDeviceImage = _startFrameEvaluation + (_nFramesBinEvaluation - _nFramesBinDeviceImage) / 2;
                    _startFrameGraphs = _startFrameEvaluation + (_nFramesBinEvaluation - _nFramesGraphs) / 2;
                }
                else{
                    _startFrameDeviceImage = firstRawBufferFrame + bufferPosTrackBar.Value;
                    _startFrameEvaluation = _startFrameDeviceImage + (_nFramesBinDeviceImage - _nFramesBinEvaluation) / 2;
                    _startFrameGraphs = _startFrameDeviceImage + (_nFramesBinDeviceImage - _nFramesGraphs) / 2;
                }

                // Setting the host track bar fires its ValueChanged, which calls back here with
                // equal values and then plots. When they already match, plotting is triggered
                // directly.
                if (bufferPosTrackBar.Value != _peakDetectionForm.RecRepControl.DataStreamTrackBar.Value){
                    _peakDetectionForm.RecRepControl.DataStreamTrackBar.Value = bufferPosTrackBar.Value;
                }
                else{
                    _peakDetectionForm.RecRepControl.PlotAllDataReplayer();
                }

            }
        }

        /// <summary> Recomputes the total frames,number of frames, start frames according to the current settings.</summary>
        private void ComputeDispAndEval(){
            // Online, the span and window lengths give the track bar range, so that a window
            // starting at the last position still fits inside the buffer. Example: 40000 frames
            // and a 2000-frame evaluation window give range 38000, Maximum 37999 and LargeChange
            // 3800.
            int totNFramesReplayable = _totNFramesReplayable;//The value is fix and must not be changed
            if (_isOnline){
                // With no replayable frames, online frame counts and the track bar are left
                // unchanged.
                if (totNFramesReplayable > 0){
                    _nFramesBinEvaluation = (int)_recInfo.MsToFrames((double)binSizeNumericUpDown.Value);
                    _nFramesBinDeviceImage = (int)_recInfo.MsToFrames(SettingsControl.Instance.RrdPanel.RrdSettings.varianceBin);
                    _nFramesGraphs = (int)_recInfo.MsToFrames(SettingsControl.Instance.RrdPanel.RrdSettings.rawDisplayedInterval);

                    int evalFrameRange = _nFramesBinEvaluation >= _nFramesBinDeviceImage
                        ? totNFramesReplayable - _nFramesBinEvaluation
                        : totNFramesReplayable - _nFramesBinDeviceImage;

                    bufferPosTrackBar.Minimum = 0;
                    bufferPosTrackBar.Maximum = evalFrameRange - 1;
                    bufferPosTrackBar.SmallChange = 1;
                    bufferPosTrackBar.LargeChange = evalFrameRange / 10;
                    bufferPosTrackBar.TickFrequency = evalFrameRange / 10;
                }
            }else {
                // Offline, only the evaluation bin is derived here; the device image and graph
                // frame counts are not assigned in this branch.
                _nFramesBinEvaluation = (int)_recInfo.MsToFrames((double)binSizeNumericUpDown.Value);
                bufferPosTrackBar.Minimum = _peakDetectionForm.RecRepControl.DataStreamTrackBar.Minimum;
                bufferPosTrackBar.Maximum = _peakDetectionForm.RecRepControl.DataStreamTrackBar.Maximum;
                bufferPosTrackBar.SmallChange = 1;
                bufferPosTrackBar.LargeChange = totNFramesReplayable / 10;
                bufferPosTrackBar.TickFrequency = totNFramesReplayable / 10;
            }
            
            // && binds tighter than ||, so the group is enabled when latest values exist or
            // anything is saved.
            manageValuesGroupBox.Enabled = _latestManuallSDs != null && _latestManuallSDs.Count != 0 || _comlpSavedSDs.Count != 0;
            displaySavedValuesradioButton.Enabled = !(_comlpSavedSDs.Count == 0);
            saveInRangeButton.Enabled = !(GetChannelsBelowAndOverThreshold().Count == 0);
            clearAllButton.Enabled = !(_comlpSavedSDs.Count == 0);
            infoLabel.Text = _comlpSavedSDs.Count + " saved channels";
            // Highlighting is shown only while the checkbox is both checked and enabled, which
            // means the latest view; otherwise all highlights are cleared.
            if (showInRangeCheckBox.Enabled && showInRangeCheckBox.Checked){
                ChCoord[] channelsToShow = GetChannelsBelowAndOverThreshold().Keys.Intersect(_validChsForNoiseEval).ToArray();
                deviceImage.HighlightChannels(channelsToShow);
                infoLabel.Text += "; " + channelsToShow.Length + " channels within the given range";
            } else
                deviceImage.HighlightChannels(new ChCoord[0]);
        }

        /// <summary> Updates display </summary>
        private void UpdateView(){
            // Every cell starts at 0. Only channels with data get a value, converted to µV, with
            // 1-based coordinates shifted to array indices.
            double[][] deviceImageValues = new double[_recInfo.MeaChip.LayoutNRows][];
             for (int j = 0; j < deviceImageValues.Length; j++) {
                 deviceImageValues[j] = new double[_recInfo.MeaChip.LayoutNCols];
             }
            // In the latest view only channels with a positive SD are drawn; in the saved view
            // every saved channel is drawn.
            if (displayLatestValuesRadioButton.Checked && _latestManuallSDs != null){
                List<ChCoord> chsWithValues = new List<ChCoord>();
                foreach (ChCoord ch in _latestManuallSDs.Keys){
                    if (_latestManuallSDs[ch][0] > 0){
                        chsWithValues.Add(ch);
                        deviceImageValues[ch.Row - 1][ch.Col - 1] = _latestManuallSDs[ch][0] * _campVoltRange;
                    }
                }
                ChCoord[] channelsToShow = chsWithValues.ToArray();
                deviceImage.SetChannelsStatus(GUI.Utilities.CreateDeviceImageChsStatus(_recInfo.MeaChip.LayoutNRows,
                    _recInfo.MeaChip.LayoutNCols, channelsToShow, channelsToShow, null, null, null));
            }else {
                ChCoord[] channelsToShow = _comlpSavedSDs.Keys.ToArray();
                 for (int i = 0; i < channelsToShow.Length; i++)
                     deviceImageValues[channelsToShow[i].Row - 1][channelsToShow[i].Col - 1] = _comlpSavedSDs[channelsToShow[i]][0] * _campVoltRange;
                deviceImage.SetChannelsStatus(GUI.Utilities.CreateDeviceImageChsStatus(_recInfo.MeaChip.LayoutNRows,
                    _recInfo.MeaChip.LayoutNCols, channelsToShow, channelsToShow, null, null, null));
            }
            // Values are pushed after the channel status, so the grid and the shown channels
            // match.
            deviceImage.SetDisplayedValues(deviceImageValues);
            
        }

        #region events
        /// <summary>
        /// Removes the subscriptions made in InitilizeAndUpdate. Offline also removes the host
        /// track bar handlers and drops the form reference.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e){
            if(_isOnline){
                SettingsControl.Instance.RrdPanel.RawTracesDisplayedInterval.ValueChanged -= TraceDisplIntervalValueChanged;
                SettingsControl.Instance.RrdPanel.BinSizeDeviceImage.ValueChanged -= BinSizeDeviceImageValueChanged;
            } else {
                SettingsControl.Instance.RrdPanel.RawTracesDisplayedInterval.ValueChanged -= TraceDisplIntervalValueChanged;
                SettingsControl.Instance.RrdPanel.BinSizeDeviceImage.ValueChanged -= BinSizeDeviceImageValueChanged;
                _peakDetectionForm.RecRepControl.DataStreamTrackBar.ValueChanged -= DataStreamTrackBarValueChanged;
                _peakDetectionForm.RecRepControl.DataStreamTrackBarRangeChanged -= DataStreamTrackBarRangeChanged;
                _peakDetectionForm = null;
            }
            CommandsControl.Instance.SelectedChannelsChanged -= SelectedChsForLayoutChanged;
            base.OnFormClosed(e);
        }
        #endregion events

        /// <summary>
        /// components holds the ErrorProvider created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing){
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The bound spin boxes get temporary 1 to 2000 limits, and the device
        /// image gets a 64×64 grid; InitilizeAndUpdate replaces both.
        /// </summary>
        private void InitializeComponent(){
            components = new Container();
            SplitButton.SplitButtonItem splitButtonItem1 = new SplitButton.SplitButtonItem();
            ColorScaleImage.ColorDef colorDef1 = new ColorScaleImage.ColorDef();
            okButton = new Button();
            cancelButton = new Button();
            evaluateButton = new Button();
            bufferPosTrackBar = new TrackBar();
            grpNoiseManagement = new GroupBox();
            binSizeLabel = new Label();
            grpPlayerTool = new GroupBox();
            nextBufferSplitButton = new SplitButton();
            panelOnlineButtons = new Panel();
            waitPictureBox = new PictureBox();
            binSizeNumericUpDown = new ClampedNumericUpDown();
            manageValuesGroupBox = new GroupBox();
            clearSelectedButton = new Button();
            saveSelectedButton = new Button();
            autoBoundsCheckBox = new CheckBox();
            showInRangeCheckBox = new CheckBox();
            displaySavedValuesradioButton = new RadioButton();
            clearAllButton = new Button();
            displayLatestValuesRadioButton = new RadioButton();
            saveInRangeButton = new Button();
            upperBoundLabel = new Label();
            upperBoundNumericUpDown = new NumericUpDown();
            lowerBoundLabel = new Label();
            lowerBoundNumericUpDown = new NumericUpDown();
            errorProvider = new ErrorProvider(components);
            label3 = new Label();
            infoLabel = new Label();
            deviceImage = new DeviceImage();
            colorScaleImage = new ColorScaleImage();
            ((ISupportInitialize)bufferPosTrackBar).BeginInit();
            grpNoiseManagement.SuspendLayout();
            grpPlayerTool.SuspendLayout();
            panelOnlineButtons.SuspendLayout();
            ((ISupportInitialize)waitPictureBox).BeginInit();
            ((ISupportInitialize)binSizeNumericUpDown).BeginInit();
            manageValuesGroupBox.SuspendLayout();
            ((ISupportInitialize)upperBoundNumericUpDown).BeginInit();
            ((ISupportInitialize)lowerBoundNumericUpDown).BeginInit();
            ((ISupportInitialize)errorProvider).BeginInit();
            SuspendLayout();

            okButton.Location = new Point(610, 341);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 116;
            okButton.Text = "Accept";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(okButton_Click);

            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(529, 341);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 115;
            cancelButton.Text = "Discard";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new EventHandler(cancelButton_Click);

            evaluateButton.Location = new Point(252, 90);
            evaluateButton.Name = "evaluateButton";
            evaluateButton.Size = new Size(85, 23);
            evaluateButton.TabIndex = 117;
            evaluateButton.Text = "Evaluate";
            evaluateButton.UseVisualStyleBackColor = true;
            evaluateButton.Click += new EventHandler(evaluateButton_Click);

            bufferPosTrackBar.AutoSize = false;
            bufferPosTrackBar.Location = new Point(40, 17);
            bufferPosTrackBar.Name = "bufferPosTrackBar";
            bufferPosTrackBar.Size = new Size(282, 27);
            bufferPosTrackBar.TabIndex = 119;

            grpNoiseManagement.Controls.Add(binSizeLabel);
            grpNoiseManagement.Controls.Add(grpPlayerTool);
            grpNoiseManagement.Controls.Add(binSizeNumericUpDown);
            grpNoiseManagement.Controls.Add(evaluateButton);
            grpNoiseManagement.Location = new Point(339, 28);
            grpNoiseManagement.Name = "toolsGroupBox";
            grpNoiseManagement.Size = new Size(346, 127);
            grpNoiseManagement.TabIndex = 121;
            grpNoiseManagement.TabStop = false;
            grpNoiseManagement.Text = "Tools";

            binSizeLabel.AutoSize = true;
            binSizeLabel.Location = new Point(6, 95);
            binSizeLabel.Name = "binSizeLabel";
            binSizeLabel.Size = new Size(135, 13);
            binSizeLabel.TabIndex = 122;
            binSizeLabel.Text = "Bin size for evaluation [ms]:";

            grpPlayerTool.Controls.Add(panelOnlineButtons);
            grpPlayerTool.Controls.Add(bufferPosTrackBar);
            grpPlayerTool.Location = new Point(9, 22);
            grpPlayerTool.Name = "groupBox1";
            grpPlayerTool.Size = new Size(328, 57);
            grpPlayerTool.TabIndex = 125;
            grpPlayerTool.TabStop = false;
            grpPlayerTool.Text = "Load and Browse buffers of data";

            nextBufferSplitButton.ActAsComboBox = false;
            nextBufferSplitButton.ArrowColor = Color.DarkGray;
            nextBufferSplitButton.ArrowHoverColor = Color.DeepSkyBlue;
            nextBufferSplitButton.AutoCheck = false;
            nextBufferSplitButton.BackCheckedColor = Color.Gainsboro;
            nextBufferSplitButton.BackColor = Color.GhostWhite;
            nextBufferSplitButton.BackDownColor = Color.DeepSkyBlue;
            nextBufferSplitButton.BackHoverColor = Color.LightGray;
            nextBufferSplitButton.Checked = false;
            nextBufferSplitButton.CurrentButtonDisabledImage = null;
            nextBufferSplitButton.CurrentButtonEnabled = true;
            nextBufferSplitButton.CurrentButtonImage = CybeNix.Properties.Resources.fwh;
            nextBufferSplitButton.CurrentButtonText = "";
            nextBufferSplitButton.CurrentButtonToolTipText = "Stop acquisition";
            nextBufferSplitButton.Cursor = Cursors.Hand;
            nextBufferSplitButton.CustomContextMenuStrip = null;
            nextBufferSplitButton.ForeDisabledColor = Color.LightGray;
            nextBufferSplitButton.ForeDownColor = Color.White;
            splitButtonItem1.Enabled = true;
            splitButtonItem1.Id = "playback";
            splitButtonItem1.Image = CybeNix.Properties.Resources.fwh;
            splitButtonItem1.Text = "";
            splitButtonItem1.ToolTipText = "Stop acquisition";
            nextBufferSplitButton.Items.Add(splitButtonItem1);
            nextBufferSplitButton.Location = new Point(3, 3);
            nextBufferSplitButton.Name = "nextBufferSplitButton";
            nextBufferSplitButton.SelectedButtonId = "playback";
            nextBufferSplitButton.ShowSplit = true;
            nextBufferSplitButton.Size = new Size(29, 24);
            nextBufferSplitButton.TabIndex = 127;
            nextBufferSplitButton.UseCustomContextMenu = false;
            nextBufferSplitButton.Click += new EventHandler<SplitButton.ClickEventArgs>(nextBufferSplitButton_Click);

            panelOnlineButtons.Controls.Add(nextBufferSplitButton);
            panelOnlineButtons.Controls.Add(waitPictureBox);
            panelOnlineButtons.Location = new Point(6, 17);
            panelOnlineButtons.Name = "panelOnlineButtons";
            panelOnlineButtons.Size = new Size(32, 34);
            panelOnlineButtons.TabIndex = 126;

            waitPictureBox.Image = CybeNix.Properties.Resources.fyv;
            waitPictureBox.Location = new Point(3, 3);
            waitPictureBox.Name = "waitPictureBox";
            waitPictureBox.Size = new Size(24, 24);
            waitPictureBox.TabIndex = 125;
            waitPictureBox.TabStop = false;
            waitPictureBox.Visible = false;

            binSizeNumericUpDown.Location = new Point(147, 93);
            binSizeNumericUpDown.Name = "bwBinSizeNumericUpDown";
            binSizeNumericUpDown.Size = new Size(65, 20);
            binSizeNumericUpDown.TabIndex = 121;
            binSizeNumericUpDown.Value = new decimal(new int[] { 100, 0, 0, 0 });
            binSizeNumericUpDown.ValueChanged += new EventHandler(binSizeNumericUpDown_ValueChanged);

            manageValuesGroupBox.Controls.Add(clearSelectedButton);
            manageValuesGroupBox.Controls.Add(saveSelectedButton);
            manageValuesGroupBox.Controls.Add(autoBoundsCheckBox);
            manageValuesGroupBox.Controls.Add(showInRangeCheckBox);
            manageValuesGroupBox.Controls.Add(displaySavedValuesradioButton);
            manageValuesGroupBox.Controls.Add(clearAllButton);
            manageValuesGroupBox.Controls.Add(displayLatestValuesRadioButton);
            manageValuesGroupBox.Controls.Add(saveInRangeButton);
            manageValuesGroupBox.Controls.Add(upperBoundLabel);
            manageValuesGroupBox.Controls.Add(upperBoundNumericUpDown);
            manageValuesGroupBox.Controls.Add(lowerBoundLabel);
            manageValuesGroupBox.Controls.Add(lowerBoundNumericUpDown);
            manageValuesGroupBox.Location = new Point(339, 161);
            manageValuesGroupBox.Name = "manageValuesGroupBox";
            manageValuesGroupBox.Size = new Size(346, 155);
            manageValuesGroupBox.TabIndex = 122;
            manageValuesGroupBox.TabStop = false;
            manageValuesGroupBox.Text = "Manage Standard Deviation Values";

            clearSelectedButton.Enabled = false;
            clearSelectedButton.Location = new Point(190, 125);
            clearSelectedButton.Name = "clearSelectedButton";
            clearSelectedButton.Size = new Size(85, 23);
            clearSelectedButton.TabIndex = 139;
            clearSelectedButton.Text = "Clear Selected";
            clearSelectedButton.UseVisualStyleBackColor = true;
            clearSelectedButton.Click += new EventHandler(clearSelectedButton_Click);

            saveSelectedButton.Enabled = false;
            saveSelectedButton.Location = new Point(101, 125);
            saveSelectedButton.Name = "saveSelectedButton";
            saveSelectedButton.Size = new Size(85, 23);
            saveSelectedButton.TabIndex = 138;
            saveSelectedButton.Text = "Save Selected";
            saveSelectedButton.UseVisualStyleBackColor = true;
            saveSelectedButton.Click += new EventHandler(saveSelectedButton_Click);

            autoBoundsCheckBox.AutoSize = true;
            autoBoundsCheckBox.Location = new Point(190, 61);
            autoBoundsCheckBox.Name = "autoBoundsCheckBox";
            autoBoundsCheckBox.Size = new Size(86, 17);
            autoBoundsCheckBox.TabIndex = 137;
            autoBoundsCheckBox.Text = "Auto bounds";
            autoBoundsCheckBox.UseVisualStyleBackColor = true;
            autoBoundsCheckBox.CheckedChanged += new EventHandler(autoBoundsCheckBox_CheckedChanged);

            showInRangeCheckBox.AutoSize = true;
            showInRangeCheckBox.Location = new Point(190, 92);
            showInRangeCheckBox.Name = "showInRangeCheckBox";
            showInRangeCheckBox.Size = new Size(128, 17);
            showInRangeCheckBox.TabIndex = 136;
            showInRangeCheckBox.Text = "Show in range values";
            showInRangeCheckBox.UseVisualStyleBackColor = true;
            showInRangeCheckBox.CheckedChanged += new EventHandler(showInRangeCheckBox_CheckedChanged);
            showInRangeCheckBox.EnabledChanged += new EventHandler(showInRangeCheckBox_EnabledChanged);

            displaySavedValuesradioButton.AutoSize = true;
            displaySavedValuesradioButton.Location = new Point(190, 29);
            displaySavedValuesradioButton.Name = "displaySavedValuesradioButton";
            displaySavedValuesradioButton.Size = new Size(125, 17);
            displaySavedValuesradioButton.TabIndex = 135;
            displaySavedValuesradioButton.TabStop = true;
            displaySavedValuesradioButton.Text = "Display saved values";
            displaySavedValuesradioButton.UseVisualStyleBackColor = true;

            clearAllButton.Location = new Point(281, 125);
            clearAllButton.Name = "clearAllButton";
            clearAllButton.Size = new Size(56, 23);
            clearAllButton.TabIndex = 131;
            clearAllButton.Text = "Clear All";
            clearAllButton.UseVisualStyleBackColor = true;
            clearAllButton.Click += new EventHandler(clearAllButton_Click);

            displayLatestValuesRadioButton.AutoSize = true;
            displayLatestValuesRadioButton.Location = new Point(9, 29);
            displayLatestValuesRadioButton.Name = "displayLatestValuesRadioButton";
            displayLatestValuesRadioButton.Size = new Size(121, 17);
            displayLatestValuesRadioButton.TabIndex = 132;
            displayLatestValuesRadioButton.TabStop = true;
            displayLatestValuesRadioButton.Text = "Display latest values";
            displayLatestValuesRadioButton.UseVisualStyleBackColor = true;
            displayLatestValuesRadioButton.CheckedChanged += new EventHandler(View_CheckChanged);
            displayLatestValuesRadioButton.EnabledChanged += new EventHandler(displayLatestValuesRadioButton_EnabledChanged);

            saveInRangeButton.Location = new Point(9, 125);
            saveInRangeButton.Name = "saveInRangeButton";
            saveInRangeButton.Size = new Size(86, 23);
            saveInRangeButton.TabIndex = 133;
            saveInRangeButton.Text = "Save in Range";
            saveInRangeButton.UseVisualStyleBackColor = true;
            saveInRangeButton.Click += new EventHandler(saveInRangeButton_Click);

            upperBoundLabel.AutoSize = true;
            upperBoundLabel.Location = new Point(6, 93);
            upperBoundLabel.Name = "upperBoundLabel";
            upperBoundLabel.Size = new Size(91, 13);
            upperBoundLabel.TabIndex = 126;
            upperBoundLabel.Text = "Upper bound [µV]";

            upperBoundNumericUpDown.DecimalPlaces = 1;
            upperBoundNumericUpDown.Location = new Point(103, 91);
            upperBoundNumericUpDown.Maximum = new decimal(new int[] { 2000, 0, 0, 0 });
            upperBoundNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            upperBoundNumericUpDown.Name = "upperBoundNumericUpDown";
            upperBoundNumericUpDown.Size = new Size(48, 20);
            upperBoundNumericUpDown.TabIndex = 125;
            upperBoundNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            upperBoundNumericUpDown.ValueChanged += new EventHandler(upperBoundNumericUpDown_ValueChanged);

            lowerBoundLabel.AutoSize = true;
            lowerBoundLabel.Location = new Point(6, 62);
            lowerBoundLabel.Name = "lowerBoundLabel";
            lowerBoundLabel.Size = new Size(91, 13);
            lowerBoundLabel.TabIndex = 124;
            lowerBoundLabel.Text = "Lower bound [µV]";

            lowerBoundNumericUpDown.DecimalPlaces = 1;
            lowerBoundNumericUpDown.Location = new Point(103, 60);
            lowerBoundNumericUpDown.Maximum = new decimal(new int[] { 2000, 0, 0, 0 });
            lowerBoundNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            lowerBoundNumericUpDown.Name = "lowerBoundNumericUpDown";
            lowerBoundNumericUpDown.Size = new Size(48, 20);
            lowerBoundNumericUpDown.TabIndex = 123;
            lowerBoundNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            lowerBoundNumericUpDown.ValueChanged += new EventHandler(lowerBoundNumericUpDown_ValueChanged);

            errorProvider.ContainerControl = this;

            label3.AutoSize = true;
            label3.Location = new Point(12, 9);
            label3.Name = "label3";
            label3.Size = new Size(242, 13);
            label3.TabIndex = 123;
            label3.Text = "The standard deviation of the noise in false colour";

            infoLabel.AutoSize = true;
            infoLabel.ForeColor = SystemColors.GrayText;
            infoLabel.Location = new Point(339, 319);
            infoLabel.Name = "infoLabel";
            infoLabel.Size = new Size(24, 13);
            infoLabel.TabIndex = 124;
            infoLabel.Text = "info";

            deviceImage.ChannelsNumbersMapping = DeviceImage.ChannelsNumbersMappings.UserDefined;
            deviceImage.ChSelectionMode = DeviceImage.ChannelSelectionMode.Full;
            deviceImage.ChsSelectionCustomRank = 2;
            deviceImage.ClusterDefinitionMode = DeviceImage.ClusterDefinitionModes.Free;
            deviceImage.Clusters = new ICluster[0];
            colorDef1.ExpFactor = 50d;
            colorDef1.IsExp = false;
            deviceImage.ColorDef = colorDef1;
            deviceImage.Cursor = Cursors.Hand;
            deviceImage.Highlight2ChColor = Color.Yellow;
            deviceImage.HighlightChColor = Color.Yellow;
            deviceImage.HighlightZOrderAboveSelection = false;
            deviceImage.Location = new Point(12, 28);
            deviceImage.MaximumDisplayedValue = 0d;
            deviceImage.MinimumDisplayedValue = 0d;
            deviceImage.Name = "deviceImage";
            deviceImage.NumberOfColumns = 64;
            deviceImage.NumberOfRows = 64;
            deviceImage.Size = new Size(321, 322);
            deviceImage.TabIndex = 1;
            deviceImage.UserMode = DeviceImage.UserModes.DeviceLayoutDefinition;

            colorScaleImage.ColorScale = ColorScales.BlueGreenYellowRed;
            colorScaleImage.ExpFactor = 50d;
            colorScaleImage.IsExpScale = false;
            colorScaleImage.Location = new Point(12, 354);
            colorScaleImage.MaximumScaleValue = 0f;
            colorScaleImage.MinimumScaleValue = 0f;
            colorScaleImage.MinimumSize = new Size(22, 0);
            colorScaleImage.Name = "colorScaleImage";
            colorScaleImage.Orientation = Orientation.Horizontal;
            colorScaleImage.ShowCutomizationButton = true;
            colorScaleImage.Size = new Size(321, 10);
            colorScaleImage.TabIndex = 118;
            colorScaleImage.ColorScaleChanged += new ColorScaleImage.ColorScaleChangedEventHandler(colorScaleImage_ColorScaleChanged);

            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new Size(693, 372);
            Controls.Add(infoLabel);
            Controls.Add(label3);
            Controls.Add(manageValuesGroupBox);
            Controls.Add(grpNoiseManagement);
            Controls.Add(deviceImage);
            Controls.Add(colorScaleImage);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "EvaluateNoiseForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Evaluate Noise";
            FormClosing += new FormClosingEventHandler(EvaluateNoiseForm_FormClosing);
            ((ISupportInitialize)bufferPosTrackBar).EndInit();
            grpNoiseManagement.ResumeLayout(false);
            grpNoiseManagement.PerformLayout();
            grpPlayerTool.ResumeLayout(false);
            panelOnlineButtons.ResumeLayout(false);
            ((ISupportInitialize)waitPictureBox).EndInit();
            ((ISupportInitialize)binSizeNumericUpDown).EndInit();
            manageValuesGroupBox.ResumeLayout(false);
            manageValuesGroupBox.PerformLayout();
            ((ISupportInitialize)upperBoundNumericUpDown).EndInit();
            ((ISupportInitialize)lowerBoundNumericUpDown).EndInit();
            ((ISupportInitialize)errorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
