/*
 * Edits one ArtifactDetSettings and one SpikeDetSettings instance in place. Data flows two ways.
 * ShowSettings copies the settings into the controls while isLoading is set, so the change
 * handlers ignore those updates. User edits go through the handlers, which write the setting and
 * call OnSettingsChanged. Numeric parameters are rows built by AddParamRow, each with a getter, a
 * setter and the algorithms that use it, so adding a parameter takes one call. UpdateControls
 * derives every visibility and enabled state from the current algorithm, the mode flags, and
 * whether a recording and device were given. Channel choices open ChsChoosingForm, and reference
 * channels also open one threshold dialog per channel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.GUI.Forms;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// Edits the artifact and spike detection settings. Only the parameters the chosen spike
    /// detection algorithm uses are shown (the same ones SpikeDetSettings.Parameters compares).
    /// Every change raises SettingsChanged. Offline, with a recording given to Initialize, the
    /// spike detection channels and the manual artifact reference channels can be chosen.
    /// </summary>
    public class PeakDetectionSettingsControl : UserControl
    {
        #region Types

        /// <summary>
        /// Holds the control's live instances, not copies, so listeners see later edits too.
        /// </summary>
        public class SettingsChangedEventArgs : EventArgs
        {
            private ArtifactDetSettings artifactDetParams;
            private SpikeDetSettings spikeDetParams;

            public ArtifactDetSettings ArtifactDetParams { get { return artifactDetParams; } }
            public SpikeDetSettings SpikeDetParams { get { return spikeDetParams; } }

            public SettingsChangedEventArgs(ArtifactDetSettings artifactDetParams, SpikeDetSettings spikeDetParams)
            {
                this.artifactDetParams = artifactDetParams;
                this.spikeDetParams = spikeDetParams;
            }
        }

        public delegate void SettingsChangedDelegate(SettingsChangedEventArgs e);

        /// <summary>
        /// One numeric parameter: its row, how it is read and written, and the algorithms that use
        /// it.
        /// </summary>
        private class ParamRow
        {
            public Label Label;
            public NumericUpDown Box;
            public Func<SpikeDetSettings.Parameters, float> Get;
            public Action<SpikeDetSettings.Parameters, float> Set;
            public SpikeDetectionAlgorithm[] UsedBy;
        }

        #endregion

        #region Events

        [Category("Action"), Description("Occurs whenever a detection setting has been changed."), Browsable(true)]
        public event SettingsChangedDelegate SettingsChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Algorithms for which the assignment rule and the noise-update box are shown. The same
        /// four use the std dev factor row.
        /// </summary>
        private static readonly SpikeDetectionAlgorithm[] ThresholdAlgorithms =
            { SpikeDetectionAlgorithm.Ptsd, SpikeDetectionAlgorithm.Swdt, SpikeDetectionAlgorithm.HardThr, SpikeDetectionAlgorithm.SaturationDetection };

        /// <summary>
        /// Placeholders until Initialize replaces them with the caller's instances or fresh
        /// defaults.
        /// </summary>
        private ArtifactDetSettings artifactDetParams = new ArtifactDetSettings();
        private SpikeDetSettings spikeDetParams = new SpikeDetSettings();
        private MeaRecInfo meaRecInfo;
        private Device device;
        /// <summary>
        /// Set while controls are filled from the settings. Every change handler returns early
        /// then, so loading neither writes back nor raises SettingsChanged.
        /// </summary>
        private bool isLoading;
        private bool onlineMode;
        private bool noiseUpdateEnabled = true;
        private bool artDetManualEnabled = true;
        private bool spikeDetSubChsSelectionEnabled = true;

        /// <summary>
        /// Kept in the order added, which is also their order in the panel.
        /// </summary>
        private List<ParamRow> paramRows = new List<ParamRow>();
        private GroupBox artifactGroupBox;
        private CheckBox performArtifactCheckBox;
        private ComboBox artifactAlgorithmComboBox;
        private Button referenceChsButton;
        private GroupBox spikeGroupBox;
        private CheckBox performSpikeCheckBox;
        private ComboBox spikeAlgorithmComboBox;
        private Label assignmentRuleLabel;
        private ComboBox assignmentRuleComboBox;
        private CheckBox noiseUpdateCheckBox;
        private Button spikeChsButton;
        private TableLayoutPanel paramsPanel;

        #endregion

        #region Constructors

        public PeakDetectionSettingsControl()
        {
            InitializeComponent();
            // Set before binding, because binding a list selects its first item and fires
            // SelectedIndexChanged. Without it, the enums' first values would be written into the
            // settings.
            isLoading = true;
            ComboBoxExtensions.SetDataSourceToEnumValues(artifactAlgorithmComboBox, typeof(ArtifactDetectionAlgorithm));
            ComboBoxExtensions.SetDataSourceToEnumValues(spikeAlgorithmComboBox, typeof(SpikeDetectionAlgorithm));
            ComboBoxExtensions.SetDataSourceToEnumValues(assignmentRuleComboBox, typeof(SpikeAssignmentRule), SpikeAssignmentRule.none);
            // Starts from default settings with no recording or device, so both channel buttons
            // are disabled.
            Initialize(null, null);
        }

        #endregion

        #region Properties

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ArtifactDetSettings ArtifactDetParams
        {
            get { return artifactDetParams; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SpikeDetSettings SpikeDetParams
        {
            get { return spikeDetParams; }
        }

        /// <summary>
        /// Writes the setting and then the box. If the box value changes and nothing is loading,
        /// its handler writes the same value again and raises SettingsChanged.
        /// </summary>
        public bool PerformArifactDetection
        {
            get { return artifactDetParams.IsScheduled; }
            set
            {
                artifactDetParams.IsScheduled = value;
                performArtifactCheckBox.Checked = value;
            }
        }

        public bool PerformSpikeDetection
        {
            get { return spikeDetParams.IsScheduled; }
            set
            {
                spikeDetParams.IsScheduled = value;
                performSpikeCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Online the settings apply to the acquisition: spike detection always runs on the
        /// channels recorded as spikes, so the artifact part and the perform boxes are hidden.
        /// </summary>
        public bool OnlineMode
        {
            get { return onlineMode; }
            // Every mode flag reapplies UpdateControls at once, so flags can be set in any order
            // before or after Initialize.
            set
            {
                onlineMode = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// Whether the noise may be updated during detection (false when the noise values are set
        /// by hand).
        /// </summary>
        public bool NoiseUpdateEnabled
        {
            get { return noiseUpdateEnabled; }
            set
            {
                noiseUpdateEnabled = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// Read only by the artifact algorithm handler. When false, picking Manual falls back to
        /// Auto.
        /// </summary>
        public bool ArtDetManualEnabled
        {
            get { return artDetManualEnabled; }
            set
            {
                artDetManualEnabled = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// The channels button also needs recording info from the four-argument Initialize.
        /// </summary>
        public bool SpikeDetSubChsSelectionEnabled
        {
            get { return spikeDetSubChsSelectionEnabled; }
            set
            {
                spikeDetSubChsSelectionEnabled = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// Clusters offered when choosing channels.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UserCluster[] UserCluster { get; set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Shows the given settings (a null one is replaced by the defaults); the control edits
        /// these instances.
        /// </summary>
        public void Initialize(ArtifactDetSettings artifactDetParams, SpikeDetSettings spikeDetParams)
        {
            // Without a recording or device, the spike channels and reference channels buttons
            // stay disabled.
            Initialize(null, null, artifactDetParams, spikeDetParams);
        }

        public void Initialize(MeaRecInfo meaRecInfo, Device device, ArtifactDetSettings artifactDetParams, SpikeDetSettings spikeDetParams)
        {
            this.meaRecInfo = meaRecInfo;
            this.device = device;
            this.artifactDetParams = artifactDetParams ?? new ArtifactDetSettings();
            this.spikeDetParams = spikeDetParams ?? new SpikeDetSettings();
            // Every later read of Params assumes it is non-null.
            if (this.spikeDetParams.Params == null)
                this.spikeDetParams.Params = new SpikeDetSettings.Parameters();

            ShowSettings();
            // Raised even though nothing was edited, so listeners pick up the new instances.
            OnSettingsChanged();
        }

        /// <summary>
        /// The combo boxes take their lists (and select their first item) only once the control
        /// is on a form, so the settings are shown again then.
        /// </summary>
        protected override void OnBindingContextChanged(EventArgs e)
        {
            // Set before the base call, because rebinding can reselect combo items and fire their
            // handlers.
            isLoading = true;
            base.OnBindingContextChanged(e);
            // Under Mono the control makes its own binding context while the constructor binds the first list.
            if (assignmentRuleComboBox.DataSource != null)
                ShowSettings();
        }

        /// <summary>
        /// Shows the settings in the controls without writing them back.
        /// </summary>
        private void ShowSettings()
        {
            isLoading = true;
            performArtifactCheckBox.Checked = artifactDetParams.IsScheduled;
            artifactAlgorithmComboBox.SelectedValue = artifactDetParams.Algorithm;
            performSpikeCheckBox.Checked = spikeDetParams.IsScheduled;
            SpikeDetSettings.Parameters p = spikeDetParams.Params;
            spikeAlgorithmComboBox.SelectedValue = p.Algorithm;
            assignmentRuleComboBox.SelectedValue = p.AssignmentRule;
            noiseUpdateCheckBox.Checked = p.IsNoiseUpdated;
            foreach (ParamRow row in paramRows)
                row.Box.Value = Math.Max(row.Box.Minimum, Math.Min(row.Box.Maximum, (decimal)row.Get(p)));
            isLoading = false;

            // Called after isLoading is cleared, because visibility depends on the algorithm just
            // shown.
            UpdateControls();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the rows and buttons that apply to the chosen algorithms and the mode.
        /// </summary>
        private void UpdateControls()
        {
            // Example: Swdt shows the std dev factor and sliding window rows with the assignment
            // rule. Qbd shows its five rows and hides the assignment rule and noise update.
            SpikeDetectionAlgorithm algorithm = spikeDetParams.Params.Algorithm;
            bool usesThreshold = ThresholdAlgorithms.Contains(algorithm);

            artifactGroupBox.Visible = !onlineMode;
            performSpikeCheckBox.Visible = !onlineMode;
            // Reference channels can be picked only with a device to read signals from, and only
            // for Manual artifact detection.
            referenceChsButton.Enabled = device != null && artifactDetParams.Algorithm == ArtifactDetectionAlgorithm.Manual;
            spikeChsButton.Visible = !onlineMode;
            spikeChsButton.Enabled = spikeDetSubChsSelectionEnabled && meaRecInfo != null;

            assignmentRuleLabel.Visible = assignmentRuleComboBox.Visible = usesThreshold;
            noiseUpdateCheckBox.Visible = usesThreshold;
            noiseUpdateCheckBox.Enabled = noiseUpdateEnabled;
            // Layout is suspended so the panel reflows once after all rows are toggled.
            paramsPanel.SuspendLayout();
            foreach (ParamRow row in paramRows)
                row.Label.Visible = row.Box.Visible = row.UsedBy.Contains(algorithm);
            paramsPanel.ResumeLayout();
        }

        private void OnSettingsChanged()
        {
            // Visibility is refreshed first, so listeners see a consistent control.
            UpdateControls();
            SettingsChangedDelegate handler = SettingsChanged;
            if (handler != null)
                handler(new SettingsChangedEventArgs(artifactDetParams, spikeDetParams));
        }

        private void performArtifactCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (isLoading)
                return;

            artifactDetParams.IsScheduled = performArtifactCheckBox.Checked;
            OnSettingsChanged();
        }

        private void artifactAlgorithmComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isLoading || artifactAlgorithmComboBox.SelectedValue == null)
                return;

            ArtifactDetectionAlgorithm algorithm = (ArtifactDetectionAlgorithm)artifactAlgorithmComboBox.SelectedValue;
            // Manual detection needs reference channels picked on a recording.
            if (algorithm == ArtifactDetectionAlgorithm.Manual && !artDetManualEnabled)
            {
                // This reselection fires this handler again with Auto, which stores Auto and
                // raises SettingsChanged. The return stops Manual from also being stored.
                artifactAlgorithmComboBox.SelectedValue = ArtifactDetectionAlgorithm.Auto;
                return;
            }
            artifactDetParams.Algorithm = algorithm;
            OnSettingsChanged();
        }

        private void performSpikeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (isLoading)
                return;

            spikeDetParams.IsScheduled = performSpikeCheckBox.Checked;
            OnSettingsChanged();
        }

        private void spikeAlgorithmComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isLoading || spikeAlgorithmComboBox.SelectedValue == null)
                return;

            spikeDetParams.Params.Algorithm = (SpikeDetectionAlgorithm)spikeAlgorithmComboBox.SelectedValue;
            OnSettingsChanged();
        }

        private void assignmentRuleComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isLoading || assignmentRuleComboBox.SelectedValue == null)
                return;

            spikeDetParams.Params.AssignmentRule = (SpikeAssignmentRule)assignmentRuleComboBox.SelectedValue;
            OnSettingsChanged();
        }

        private void noiseUpdateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (isLoading)
                return;

            spikeDetParams.Params.IsNoiseUpdated = noiseUpdateCheckBox.Checked;
            OnSettingsChanged();
        }

        private void paramBox_ValueChanged(object sender, EventArgs e)
        {
            if (isLoading)
                return;

            ParamRow row = (ParamRow)((Control)sender).Tag;
            // Decimal box value converted to the float the settings hold.
            row.Set(spikeDetParams.Params, (float)row.Box.Value);
            OnSettingsChanged();
        }

        /// <summary>
        /// Limits spike detection to the channels chosen among the recorded raw channels; choosing
        /// all of them leaves no limit (an empty list).
        /// </summary>
        private void spikeChsButton_Click(object sender, EventArgs e)
        {
            ChCoord[] rawChs = meaRecInfo.RawRecChs;
            // An empty stored list means all channels, so all raw channels start out selected.
            ChCoord[] selected = spikeDetParams.Chs == null || spikeDetParams.Chs.Length == 0 ? rawChs : spikeDetParams.Chs;
            DeviceImage.ChannelStatus[,] chsStatus = Utilities.CreateDeviceImageChsStatus(meaRecInfo.MeaChip.LayoutNRows,
                meaRecInfo.MeaChip.LayoutNCols, rawChs, rawChs, selected, null, null);
            using (ChsChoosingForm chsChoosingForm = new ChsChoosingForm(ChsChoosingForm.Mode.SelectChs, true, chsStatus,
                meaRecInfo.MeaChip.ChLabelingConvention, UserCluster, "Choose the channels to detect spikes on."))
            {
                chsChoosingForm.StartPosition = FormStartPosition.CenterParent;
                if (chsChoosingForm.ShowDialog(this) != DialogResult.OK)
                    return;

                // Only the count is compared. Example: 64 raw channels with 64 chosen stores an
                // empty array (no limit), while 60 chosen stores those 60.
                spikeDetParams.Chs = chsChoosingForm.ChosenChCoords.Length == rawChs.Length ? new ChCoord[0] : chsChoosingForm.ChosenChCoords;
            }
            // Reached only after OK. Cancelling leaves the channel list unchanged.
            OnSettingsChanged();
        }

        /// <summary>
        /// Picks the reference channels of manual artifact detection, then the threshold of each
        /// on its signal. A channel whose threshold dialog is dismissed is left out.
        /// </summary>
        private void referenceChsButton_Click(object sender, EventArgs e)
        {
            // Reads channels from the device's MeaRecInfo, not from the meaRecInfo field.
            MeaRecInfo info = device.MeaRecInfo;
            ChCoord[] rawChs = info.RawRecChs;
            DeviceImage.ChannelStatus[,] chsStatus = Utilities.CreateDeviceImageChsStatus(info.MeaChip.LayoutNRows,
                info.MeaChip.LayoutNCols, rawChs, rawChs, artifactDetParams.ReferenceChs.Keys.ToArray(), null, null);
            ChCoord[] referenceChs;
            using (ChsChoosingForm chsChoosingForm = new ChsChoosingForm(ChsChoosingForm.Mode.SelectChs, true, chsStatus,
                info.MeaChip.ChLabelingConvention, UserCluster, "Choose the reference channels of the artifact detection."))
            {
                chsChoosingForm.StartPosition = FormStartPosition.CenterParent;
                if (chsChoosingForm.ShowDialog(this) != DialogResult.OK)
                    return;
                referenceChs = chsChoosingForm.ChosenChCoords;
            }

            Dictionary<ChCoord, float> thresholds = new Dictionary<ChCoord, float>();
            // Each chosen channel is asked again, since earlier thresholds are not reused.
            // Example: choosing A, B and C and dismissing B's dialog stores thresholds for A and
            // C.
            foreach (ChCoord ch in referenceChs)
            {
                using (SelArtThrForm selArtThrForm = new SelArtThrForm(device))
                {
                    selArtThrForm.Text = "Artifact threshold of channel " + ch.ToString();
                    selArtThrForm.ShowData(ch);
                    if (selArtThrForm.ShowDialog(this) == DialogResult.OK)
                        thresholds[ch] = selArtThrForm.Threshold;
                }
            }
            // Replaces the whole map. Cancelling the channel choice returns earlier and keeps the
            // old one.
            artifactDetParams.ReferenceChs = thresholds;
            OnSettingsChanged();
        }

        /// <summary>
        /// The label and box go into the four-column panel, so two parameters share each line.
        /// </summary>
        private void AddParamRow(string text, decimal minimum, decimal maximum, int decimals,
            Func<SpikeDetSettings.Parameters, float> get, Action<SpikeDetSettings.Parameters, float> set, params SpikeDetectionAlgorithm[] usedBy)
        {
            ParamRow row = new ParamRow { Get = get, Set = set, UsedBy = usedBy };
            row.Label = new Label { AutoSize = true, Anchor = AnchorStyles.Left, Text = text };
            row.Box = new NumericUpDown
            {
                DecimalPlaces = decimals,
                Increment = decimals == 0 ? 1 : 0.1m,
                Maximum = maximum,
                Minimum = minimum,
                Size = new Size(70, 20),
                Tag = row
            };
            row.Box.ValueChanged += paramBox_ValueChanged;
            paramsPanel.Controls.Add(row.Label);
            paramsPanel.Controls.Add(row.Box);
            paramRows.Add(row);
        }

        /// <summary>
        /// The Fill group is added before the Top group, so the artifact group takes the top edge
        /// and the spike group fills the rest. When the artifact group is hidden online, the spike
        /// group takes the whole control.
        /// </summary>
        private void InitializeComponent()
        {
            artifactGroupBox = new GroupBox();
            performArtifactCheckBox = new CheckBox();
            artifactAlgorithmComboBox = new ComboBox();
            referenceChsButton = new Button();
            spikeGroupBox = new GroupBox();
            performSpikeCheckBox = new CheckBox();
            spikeAlgorithmComboBox = new ComboBox();
            assignmentRuleLabel = new Label();
            assignmentRuleComboBox = new ComboBox();
            noiseUpdateCheckBox = new CheckBox();
            spikeChsButton = new Button();
            paramsPanel = new TableLayoutPanel();
            SuspendLayout();
            // 
            // artifactGroupBox
            // 
            artifactGroupBox.Controls.Add(performArtifactCheckBox);
            artifactGroupBox.Controls.Add(artifactAlgorithmComboBox);
            artifactGroupBox.Controls.Add(referenceChsButton);
            artifactGroupBox.Dock = DockStyle.Top;
            artifactGroupBox.Name = "artifactGroupBox";
            artifactGroupBox.Size = new Size(440, 48);
            artifactGroupBox.Text = "Artifact Detection";
            performArtifactCheckBox.AutoSize = true;
            performArtifactCheckBox.Location = new Point(8, 20);
            performArtifactCheckBox.Text = "Perform";
            performArtifactCheckBox.CheckedChanged += performArtifactCheckBox_CheckedChanged;
            artifactAlgorithmComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            artifactAlgorithmComboBox.Location = new Point(90, 18);
            artifactAlgorithmComboBox.Size = new Size(150, 21);
            artifactAlgorithmComboBox.SelectedIndexChanged += artifactAlgorithmComboBox_SelectedIndexChanged;
            referenceChsButton.Location = new Point(250, 17);
            referenceChsButton.Size = new Size(150, 23);
            referenceChsButton.Text = "Reference Channels...";
            referenceChsButton.UseVisualStyleBackColor = true;
            referenceChsButton.Click += referenceChsButton_Click;
            // 
            // spikeGroupBox
            // 
            spikeGroupBox.Controls.Add(paramsPanel);
            spikeGroupBox.Controls.Add(performSpikeCheckBox);
            spikeGroupBox.Controls.Add(spikeAlgorithmComboBox);
            spikeGroupBox.Controls.Add(spikeChsButton);
            spikeGroupBox.Controls.Add(assignmentRuleLabel);
            spikeGroupBox.Controls.Add(assignmentRuleComboBox);
            spikeGroupBox.Controls.Add(noiseUpdateCheckBox);
            spikeGroupBox.Dock = DockStyle.Fill;
            spikeGroupBox.Name = "spikeGroupBox";
            spikeGroupBox.Text = "Spike Detection";
            performSpikeCheckBox.AutoSize = true;
            performSpikeCheckBox.Location = new Point(8, 20);
            performSpikeCheckBox.Text = "Perform";
            performSpikeCheckBox.CheckedChanged += performSpikeCheckBox_CheckedChanged;
            spikeAlgorithmComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            spikeAlgorithmComboBox.Location = new Point(90, 18);
            spikeAlgorithmComboBox.Size = new Size(250, 21);
            spikeAlgorithmComboBox.SelectedIndexChanged += spikeAlgorithmComboBox_SelectedIndexChanged;
            spikeChsButton.Location = new Point(346, 17);
            spikeChsButton.Size = new Size(85, 23);
            spikeChsButton.Text = "Channels...";
            spikeChsButton.UseVisualStyleBackColor = true;
            spikeChsButton.Click += spikeChsButton_Click;
            assignmentRuleLabel.AutoSize = true;
            assignmentRuleLabel.Location = new Point(8, 48);
            assignmentRuleLabel.Text = "Assignment rule:";
            assignmentRuleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            assignmentRuleComboBox.Location = new Point(110, 45);
            assignmentRuleComboBox.Size = new Size(130, 21);
            assignmentRuleComboBox.SelectedIndexChanged += assignmentRuleComboBox_SelectedIndexChanged;
            noiseUpdateCheckBox.AutoSize = true;
            noiseUpdateCheckBox.Location = new Point(250, 47);
            noiseUpdateCheckBox.Text = "Update noise while detecting";
            noiseUpdateCheckBox.CheckedChanged += noiseUpdateCheckBox_CheckedChanged;
            paramsPanel.AutoScroll = true;
            paramsPanel.ColumnCount = 4;
            paramsPanel.Location = new Point(8, 72);
            paramsPanel.Size = new Size(424, 60);
            // 
            // parameter rows (units as the settings hold them)
            // 
            AddParamRow("Std dev factor", 0, 100, 1, p => p.StdDevFactor, (p, v) => p.StdDevFactor = v,
                SpikeDetectionAlgorithm.Ptsd, SpikeDetectionAlgorithm.Swdt, SpikeDetectionAlgorithm.HardThr, SpikeDetectionAlgorithm.SaturationDetection);
            AddParamRow("Refractory (ms)", 0, 100, 1, p => p.RefractoryPeriod, (p, v) => p.RefractoryPeriod = v,
                SpikeDetectionAlgorithm.Ptsd, SpikeDetectionAlgorithm.HardThr);
            AddParamRow("Peak lifetime (ms)", 0, 100, 1, p => p.PtsdPeakLifetimePeriod, (p, v) => p.PtsdPeakLifetimePeriod = v,
                SpikeDetectionAlgorithm.Ptsd);
            AddParamRow("Overshoot", 0, 10, 2, p => p.PtsdOvershoot, (p, v) => p.PtsdOvershoot = v,
                SpikeDetectionAlgorithm.Ptsd);
            AddParamRow("Sliding window (ms)", 0, 100, 1, p => p.SwdtSlidingWindowLength, (p, v) => p.SwdtSlidingWindowLength = v,
                SpikeDetectionAlgorithm.Swdt);
            AddParamRow("Inspection window (ms)", 0, 100, 1, p => p.HtInspectionWindowLength, (p, v) => p.HtInspectionWindowLength = v,
                SpikeDetectionAlgorithm.HardThr);
            AddParamRow("Threshold", 0, 1000, 1, p => p.QbdThreshold, (p, v) => p.QbdThreshold = v,
                SpikeDetectionAlgorithm.Qbd);
            AddParamRow("Min avg amplitude", 0, 1000, 1, p => p.QbdMinAvgAmp, (p, v) => p.QbdMinAvgAmp = v,
                SpikeDetectionAlgorithm.Qbd);
            AddParamRow("Min length (ms)", 0, 100, 2, p => p.QbdMinLenght, (p, v) => p.QbdMinLenght = v,
                SpikeDetectionAlgorithm.Qbd);
            AddParamRow("Max length (ms)", 0, 100, 2, p => p.QbdMaxLenght, (p, v) => p.QbdMaxLenght = v,
                SpikeDetectionAlgorithm.Qbd);
            AddParamRow("Repolarization thr", -1000, 1000, 1, p => p.QbdRepolarizationThreshold, (p, v) => p.QbdRepolarizationThreshold = v,
                SpikeDetectionAlgorithm.Qbd);
            // 
            // PeakDetectionSettingsControl
            // 
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(spikeGroupBox);
            Controls.Add(artifactGroupBox);
            Name = "PeakDetectionSettingsControl";
            Size = new Size(440, 190);
            ResumeLayout(false);
        }

        #endregion
    }
}
