/*
 * Edits the acquisition settings of a recording in one dialog, and manages the named presets kept
 * in AcqSettingsConfig.Saved. The settings are the calibration interval, full-array or ROI
 * recording drawn on a device image, the system channel output, the analog I/O mode and channels,
 * noise evaluation and spike detection parameters. The constructor fills every list, loads the
 * requested settings through LoadSettingsIntoForm and only then sets _areSettingsLoaded; from then
 * on, control handlers call ChangeSaveName to mark the shown preset name as unsaved.
 * GetAcqSettings reads the controls back into an AcqSettings and returns the stored preset instead
 * when one matches by content. Channel lists and the sampling rate are rebuilt by
 * UpdatePanelFromSelectedClustersAndSameRoiSettings whenever the ROIs, the mode or a channel
 * choice changes, and _noiseIsUpdated tells EvaluateNoise to apply the current settings before it
 * opens the noise dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.Devices;
using CybeNix.GUI.UserControls;
using static CybeNix.GUI.UserControls.ColorScaleImage;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// The public getters read the controls at the moment they are called, so they reflect whatever
    /// the form shows then, saved or not. The OK button validates, raises SettingsChanged and sets
    /// DialogResult to OK.
    /// </summary>
    public class AcqSettingsForm : Form
    {
        #region ---Private Members---

        /// <summary>
        /// Supplies the chip layout used to size the device image and label its channels. It also
        /// gives the channel lists offered when no ROI has channels, and the chip's system channels
        /// used as the default output selection.
        /// </summary>
        private MeaRecInfo _meaRecInfo;
        /// <summary>
        /// False only while the constructor runs. While it is false, LoadSettingsIntoForm ignores
        /// the lock boxes and the change handlers neither mark the preset unsaved nor set
        /// _noiseIsUpdated.
        /// </summary>
        private bool _areSettingsLoaded = false;
        /// <summary>
        /// True for the whole of LoadSettingsIntoForm. ChangeSaveName returns at once while it is
        /// set, so the many control events raised by loading leave the preset name untouched.
        /// </summary>
        private bool _isLoadingSettings = false;
        /// <summary>
        /// Backing field for ColoredClustersColorsPalette; null until the palette is first read.
        /// </summary>
        private Color[] _coloredClustersColorsPalette;
        /// <summary>
        /// Per-channel noise arrays passed with NoiseEvaluation.Manual. It is null unless a manual
        /// preset was loaded or UpdateManualNoiseValuesForCurrentSettings supplied values, and
        /// GetAcqSettings passes it on as it is, null included.
        /// </summary>
        private Dictionary<ChCoord, float[]> _manualNoiseValues;
        /// <summary>
        /// Set by the handlers of settings that affect noise. EvaluateNoise applies the current
        /// settings only when it is set, and then clears it, so an unchanged form opens the noise
        /// dialog without reapplying anything.
        /// </summary>
        private bool _noiseIsUpdated = false;

        #endregion

        /// <summary>
        /// The order matters. The lists get their data sources before LoadSettingsIntoForm assigns
        /// SelectedValue, because a value can only be selected once it is in the list, and
        /// _areSettingsLoaded is raised only after that load.
        /// </summary>
        public AcqSettingsForm(MeaRecInfo meaRecInfo, AcqSettings acqSettings)
        {
            InitializeComponent();
            _meaRecInfo = meaRecInfo;

            // SelectedValue is Item1 of each tuple in the list, which later code casts to
            // CalibrationInterval; Item3 is the text shown.
            calibrationComboBox.DataSource = EnumExtensions.EnumToExtendedList<int>(typeof(CalibrationInterval));
            calibrationComboBox.DisplayMember = "Item3";
            calibrationComboBox.ValueMember = "Item1";

            // The designer also starts both controls hidden, so this only matters if something
            // else shows them.
            if (BWApp.IsReleaseVersion || BWApp.IsBetaVersion)
            {
                hpCutOffFreqLabel.Visible = false;
                hpCutOffFreqNumericUpDown.Visible = false;
            }

            // The full-array recording type is chosen from every RecMode value.
            ComboBoxExtensions.SetDataSourceToEnumValues(fullArrayRecTypeComboBox, typeof(RecMode));

            // The grid is sized to the chip's layout before any cluster is assigned, so the ROIs
            // drawn later fit the chip.
            deviceImage.NumberOfRows = meaRecInfo.MeaChip.LayoutNRows;
            deviceImage.NumberOfColumns = meaRecInfo.MeaChip.LayoutNCols;
            deviceImage.SetChannelsStatus(Utilities.CreateDeviceImageChsStatus(meaRecInfo.MeaChip.LayoutNRows,
                meaRecInfo.MeaChip.LayoutNCols, meaRecInfo.MeaChip.LayoutChs, meaRecInfo.MeaChip.LayoutChs, null, null, null));
            // This replaces the designer values: ROIs are single squares that may not overlap.
            deviceImage.UserMode = DeviceImage.UserModes.ClustersDefinition;
            deviceImage.ChSelectionMode = DeviceImage.ChannelSelectionMode.SingleSquaredArea;
            deviceImage.ClusterDefinitionMode = DeviceImage.ClusterDefinitionModes.AvoidOverlappingAndUnsquaredArea;
            deviceImage.ChannelLabelingConvention = meaRecInfo.MeaChip.ChLabelingConvention;
            // ClustersChanged rebuilds the ROI controls and channel lists after the user edits a
            // cluster. LoadingNewClusters can reject a cluster set or pad it to four before the
            // device image takes it.
            deviceImage.ClustersChanged += markAreaAfterSwichingToFullArray;
            deviceImage.LoadingNewClusters += DeviceImageLoadingNewClusters;

            // ROI2–4 stay disabled until the ROI before them has channels.
            roi2RadioButton.Enabled = false;
            roi3RadioButton.Enabled = false;
            roi4RadioButton.Enabled = false;

            // All four ROI recording type lists offer every RecMode, so any cluster's UserRecType
            // can be selected.
            ComboBoxExtensions.SetDataSourceToEnumValues(roi1RecTypeComboBox, typeof(RecMode));
            ComboBoxExtensions.SetDataSourceToEnumValues(roi2RecTypeComboBox, typeof(RecMode));
            ComboBoxExtensions.SetDataSourceToEnumValues(roi3RecTypeComboBox, typeof(RecMode));
            ComboBoxExtensions.SetDataSourceToEnumValues(roi4RecTypeComboBox, typeof(RecMode));

            // Null when no camera is present. The checks below treat a null camera as supporting
            // nothing.
            var bioCam = AcqController.BioCam;
            // Debug builds keep the analog I/O panel even without support or a camera, which then
            // counts as supporting none of its functions. The form is shortened by the panel's
            // height when the panel is hidden.
            if ((bioCam == null || !bioCam.DoesSupportFunc(BioCamFunc.AnalogIO)) && !BWApp.IsDebugVersion)
            {
                analogIOSettingsPanel.Visible = false;
                // Only the height is reduced; the width stays as designed.
                Size = new Size(Width, Height - analogIOSettingsPanel.Height);
            }
            else
            {
                var excludedModes = new List<object>();
                // RawTrigger is offered only when the camera supports it. DigitalOutputDev is left
                // out of release builds.
                if (bioCam != null && bioCam.DoesSupportFunc(BioCamFunc.AnalogIOWithSimpleAnalogInput))
                {
                    if (BWApp.IsReleaseVersion)
                        excludedModes.Add(AnalogIOMode.ChannelOutput);
                }
                else
                {
                    // Without simple analog input support, AnalogInput is never offered, whatever
                    // the build.
                    excludedModes.Add(AnalogIOMode.AnalogInput);
                    if (BWApp.IsReleaseVersion)
                        excludedModes.Add(AnalogIOMode.ChannelOutput);
                }
                // The excluded modes are left out of the list, so SelectedValue can never hold one
                // of them.
                ComboBoxExtensions.SetDataSourceToEnumValues(analogIOModeComboBox, typeof(AnalogIOMode), excludedModes.ToArray());

                // Without a dedicated system channel output, the output channel picker is hidden.
                // GetAcqSettings still reads that combo box's Enabled state, not its visibility.
                if (bioCam == null || !bioCam.DoesSupportFunc(BioCamFunc.AnalogIOWithDedicatedSysChannelOutput))
                    analogIOChannelOutputPanel.Visible = false;
            }

            // Without a license, only full-array recording can be chosen. A control's Enabled
            // property reads false while its parent is disabled, so noiseEvalGroupBox then reads
            // as disabled and GetAcqSettings stores NoiseEvaluation.Disabled.
            if (!BWApp.IsLicensed)
            {
                ShowHideNewRecordingSetting(false);
                noiseEvalPanel.Enabled = false;
                peakDetectionSettingsPanel.Enabled = false;
            }

            // Tooltips for the three preset management controls, which have images but no text.
            toolTip1.SetToolTip(saveButton, "Save/overwrite the current settings configuration.");
            toolTip1.SetToolTip(colorPictureBox, "Click to choose the color associated to the current settings configuration.");
            toolTip1.SetToolTip(deleteButton, "Permanently delete current settings configuration.");

            // Filling the list already loads the first preset, before the requested settings are
            // loaded below.
            RefreshAcqSettingsComboBox();

            // The placeholder name is not among the stored names, so it is added as an item before
            // it is selected.
            if (acqSettings.Name.Equals("User Defined [Type a different name to save]", StringComparison.InvariantCultureIgnoreCase))
            {
                // The placeholder is added to the list so that it can be selected. ChangeSaveName
                // and LoadSettingsToForm later add it or remove it again.
                acqSettingsComboBox.Items.Add(acqSettings.Name);
                acqSettingsComboBox.SelectedItem = "User Defined [Type a different name to save]";
                colorPictureBox.BackColor = ConfigConstants.UNSAVED_COLOR;
            }
            else
            {
                // Settings are matched to a stored preset by content. If none matches, the
                // selected name is marked unsaved.
                var existingIndex = AcqSettingsConfig.Saved.IndexOf(acqSettings, true);
                // Selecting an entry raises SelectedIndexChanged, which loads that stored preset
                // into the form. The load at the end of the constructor then writes the requested
                // settings over it.
                if (existingIndex != -1)
                    acqSettingsComboBox.SelectedIndex = existingIndex;
                else
                    ChangeSaveName();
            }

            // Because _areSettingsLoaded is still false, every section is filled from acqSettings,
            // whatever the lock boxes show.
            LoadSettingsIntoForm(acqSettings);
            // Handlers check this flag so that the initial load does not mark the preset as
            // unsaved or request a noise update.
            _areSettingsLoaded = true;
        }

        #region ---Public Properties And Methods---

        /// <summary>
        /// Built on first use from 200 ordered system colors, then reused.
        /// </summary>
        private Color[] ColoredClustersColorsPalette
        {
            get
            {
                if (_coloredClustersColorsPalette == null)
                {
                    _coloredClustersColorsPalette = GuiUtilities.RetrieveOrderedSystemColors(200,
                                                                                                true, true);
                }
                return _coloredClustersColorsPalette;
            }
        }

        /// <summary>
        /// True when the recording group is disabled. The analog I/O and spike detection sections
        /// stay editable either way.
        /// </summary>
        public bool OnlyOnTheFlyParams
        {
            get { return !recSettingsGroupBox.Enabled; }
            // Disables the recording group and the noise controls. The noise group itself stays
            // as it is, since its Enabled tells GetAcqSettings whether noise evaluation is on.
            set
            {
                recSettingsGroupBox.Enabled = !value;
            		noiseAutoEvalRadioButton.Enabled = noiseManualEvalRadioButton.Enabled = !value;
            		// Adjust is usable only when the form allows more than on-the-fly changes and
            		// manual noise evaluation is selected.
            		noiseAdjustButton.Enabled = !value && noiseManualEvalRadioButton.Checked;
            }
        }

        /// <summary>
        /// Returns selected channels in ROI, sorted by the name of the ROI
        /// </summary>
        public Roi[] GetRois()
        {
            // In ROI mode, NotEmptyClusters leaves out ROIs without channels, so the result can
            // hold zero to four entries. SaveBtnClick and ValidateNewSettings reject ROI mode when
            // it is empty.
            Roi[] retRois;
            // In ROI mode, clusters are wrapped as Roi unless all of them already are. The result
            // is ordered by name, so ROI1 comes first.
            if (recRoisRadioButton.Checked)
            {
                var rois = deviceImage.NotEmptyClusters;
                // When every cluster is already a Roi, the objects are reused as they are.
                // Otherwise each one is wrapped in a new Roi.
                if (rois.All(r => r.ClusterType == ClusterType.Roi))
                    retRois = rois.Cast<Roi>().ToArray();
                else
                    retRois = rois.Select(r => new Roi(r)).ToArray();
                // Sorting by name puts ROI1 before ROI2, so the order follows the ROI numbers and
                // not the slot order of the device image.
                retRois = retRois.OrderBy(r => r.Name).ToArray();
            }
            else
                retRois = ApsMeaChipInfo.RoiFullArray((RecMode)fullArrayRecTypeComboBox.SelectedValue);

            return retRois;
        }

        public float CalibrationIntervalMs
        {
            get
            {
                // Ideal is 40 ms and Strong is 150 ms. Any other value is 400 ms.
                switch ((CalibrationInterval)calibrationComboBox.SelectedValue)
                {
                    case CalibrationInterval.Short:
                        return ApsMeaChipInfo.DEFAULT_SHORT_CALIBRATION_INTERVAL_MS;
                    case CalibrationInterval.Normal:
                        return ApsMeaChipInfo.DEFAULT_NORMAL_CALIBRATION_INTERVAL_MS;
                    // Any interval other than Short and Normal maps to the long default.
                    default:
                        return ApsMeaChipInfo.DEFAULT_LONG_CALIBRATION_INTERVAL_MS;
                }
            }
        }

        public ChCoord SystemChOutput
        {
            get
            {
                // The cast with "as" gives null when nothing is selected, which is returned as no
                // channel.
                var s = systemChComboBox.SelectedItem as string;
                if (s == null)
                    return null;

                // The literal "None" entry means no channel, as does an empty selection.
                switch (s)
                {
                    case "None":
                        return null;
                    default:
                        return ChCoord.FromString(s);
                }
            }
        }

        public ChCoord StimCh
        {
            get
            {
                // A stim channel is returned only in StimTrigger mode, otherwise null.
                return (AnalogIOMode)analogIOModeComboBox.SelectedValue ==
                       AnalogIOMode.Stimulation
                           ? ChCoord.FromString((string)analogIOChannelComboBox.SelectedItem)
                           : null;
            }
        }

        public float HpCutOffFrequency
        {
            // The decimal shown in the box is converted to float with no range check here; the
            // box's own Minimum and Maximum bound it.
            get { return (float)hpCutOffFreqNumericUpDown.Value; }
        }

        public SpikeDetSettings.Parameters SpikeDetParams
        {
            get
            {
                // Read live from the peak detection control, so edits made there appear without
                // any extra step.
                return peakDetectionSettingsControl.SpikeDetParams.Params;
            }
        }

        public AnalogIOMode AnalogIOMode
        {
            get
            {
                // The list holds only AnalogIOMode values, since its data source is that enum
                // minus the excluded modes, so this cast can always be made.
                return (AnalogIOMode)analogIOModeComboBox.SelectedValue;
            }
        }

        /// <summary>
        /// Returns the stored settings matching the form content, or new unsaved settings 
        /// when no stored settings match.
        /// </summary>
        public AcqSettings GetAcqSettings()
        {
            // Reads the whole form into a new AcqSettings. If a stored preset matches it, that
            // stored instance is returned instead, keeping its name and color.
            var ret = new AcqSettings
            {
                CalibrationInterval = (CalibrationInterval)calibrationComboBox.SelectedValue,
                HpCutOffFrequency = (float?)hpCutOffFreqNumericUpDown.Value,
                SystemChOutput = ChCoord.FromString(systemChComboBox.SelectedItem as string),
                Roi = GetRois(),
                AnalogIOMode = (AnalogIOMode)analogIOModeComboBox.SelectedValue
            };

            // One combo box holds the stim channel in StimTrigger mode and the output channel in
            // DigitalOutputDev mode.
            if (ret.AnalogIOMode == AnalogIOMode.Stimulation)
                ret.AnalogIOChStim = ChCoord.FromString((string)analogIOChannelComboBox.SelectedItem);
            else if (ret.AnalogIOMode == AnalogIOMode.ChannelOutput)
                ret.AnalogIOChOutput = ChCoord.FromString((string)analogIOChannelComboBox.SelectedItem);

            // The trigger delay is stored in every mode, not only when the trigger panel is shown.
            ret.AnalogIOTriggerDelay = (float)analogIOTriggerDealyNumericUpDown.Value;
            // ChCoord.None is used when the output combo box is disabled or has no string
            // selected.
            ret.AnalogIOSystemChOutput = analogIOChannelOutputComboBox.Enabled
                     && analogIOChannelOutputComboBox.SelectedItem is string
             ? ChCoord.FromString((string)analogIOChannelOutputComboBox.SelectedItem)
             : ChCoord.None;
            // The noise section disabled means NoiseEvaluation.Disabled. Enabled means manual or automatic,
            // following the radio buttons.
            if (noiseEvalGroupBox.Enabled)
            {
                if (noiseManualEvalRadioButton.Checked)
                {
                    // Passes the values currently held, which may be null if no manual values were
                    // loaded or adjusted yet.
                    ret.SetNoiseEvaluation(NoiseEvaluation.Manual, _manualNoiseValues);
                }
                else
                {
                    ret.SetNoiseEvaluation(NoiseEvaluation.Auto, null);
                }
            }
            else
            {
                ret.SetNoiseEvaluation(NoiseEvaluation.Disabled, null);
            }

            // Spike detection parameters come from the control, which LoadSettingsIntoForm gave a
            // clone of the preset's parameters.
            ret.SpikeDetParams = peakDetectionSettingsControl.SpikeDetParams.Params;

            // check whether the current settings exists among the stored ones
            var existingIndex = AcqSettingsConfig.Saved.IndexOf(ret, true);
            // A match by content means the form shows a stored preset exactly, so that preset's
            // own name and color come back instead of the placeholder.
            if (existingIndex != -1)
            {
                // The current manual noise values are written onto the matched preset before it is
                // returned.
                if (noiseEvalGroupBox.Enabled && noiseManualEvalRadioButton.Checked)
                    AcqSettingsConfig.Saved[existingIndex].SetNoiseEvaluation(NoiseEvaluation.Manual, _manualNoiseValues);
                return AcqSettingsConfig.Saved[existingIndex];
            }
            // otherwise it's a new settings form:

            // set name and color
            ret.Name = "User Defined [Type a different name to save]";
            ret.Color = ConfigConstants.UNSAVED_COLOR;

            return ret;
        }

        public void UpdateManualNoiseValuesForCurrentSettings(Dictionary<ChCoord, float[]> manualNoiseValues)
        {
            // The values are stored on the preset with the selected name, if it exists, and are
            // always kept locally.
            var ind = AcqSettingsConfig.Saved.IndexOf(SelectedName);
            // SelectedName drops the unsaved suffix. Example: with "Mine [New unsaved settings]"
            // in the name box, the stored preset "Mine" receives the values.
            if (ind != -1)
                AcqSettingsConfig.Saved[ind].SetNoiseEvaluation(NoiseEvaluation.Manual,
                                                                manualNoiseValues);
            _manualNoiseValues = manualNoiseValues;
        }

        /// <summary>
        /// Raised by ValidateNewSettings, only after the ROI check has passed and before
        /// DialogResult is set to OK.
        /// </summary>
        public event EventHandler SettingsChanged;

        #endregion

        #region ---Private Methods---

        /// <summary>
        /// Copies a preset into the controls. After the constructor, any section whose lock box is
        /// checked keeps its current values. While this runs, ChangeSaveName does nothing, so the
        /// many control events raised here do not mark the preset as unsaved.
        /// </summary>
        private void LoadSettingsIntoForm(AcqSettings settings)
        {
            // Set before any control is touched, so that every event raised while loading finds
            // ChangeSaveName disabled.
            _isLoadingSettings = true;

            // _areSettingsLoaded is false only during construction. The first load therefore fills
            // every section whatever the lock boxes show.
            if (!_areSettingsLoaded || !lockRecSettingsCheckBox.Checked)
            {
                calibrationComboBox.SelectedValue = settings.CalibrationInterval;
                // HpCutOffFrequency must have a value, or Value throws. The number must also lie
                // within the box's range, whose maximum
                // UpdatePanelFromSelectedClustersAndSameRoiSettings lowers to half the sampling
                // rate, or NumericUpDown throws.
                hpCutOffFreqNumericUpDown.Value = (decimal)settings.HpCutOffFrequency.Value;

                Roi[] rois;
                if (settings.IsRoiFullArray())
                {
                    // Full-array recording shows four empty ROIs on the device image. The
                    // full-array recording type is taken from the first stored ROI.
                    rois = (Roi[])GetAndSyncRois();
                    // This needs at least one stored ROI; a full-array preset keeps its recording
                    // type on the first entry.
                    fullArrayRecTypeComboBox.SelectedValue = settings.Roi[0].UserRecType;
                    recFullArrayRadioButton.Checked = true;
                }
                else
                {
                    // GetAndSyncRois renames the ROIs it receives, and the device image later
                    // edits them. They are therefore given a clone rather than the stored preset's
                    // own array.
                    var clonedRois = GenericExtensions.DeepClone(settings.Roi);
                    rois = (Roi[])GetAndSyncRois(clonedRois);
                    recRoisRadioButton.Checked = true;
                }

                // The device image now holds all four slots, empty ones included, so ROI1 to ROI4
                // can be found by name later.
                deviceImage.Clusters = rois;

                // GetAndSyncRois puts ROI1 in slot 3 and ROI4 in slot 0, so the ROI1 controls read
                // rois[3] and so on in reverse.
                roi1RecTypeComboBox.SelectedValue = rois[3].UserRecType;
                removeRoi1ChsButton.Enabled = rois[3].Chs.Length != 0;
                roi1ColorPictureBox.BackColor = rois[3].Color;

                roi2RecTypeComboBox.SelectedValue = rois[2].UserRecType;
                removeRoi2ChsButton.Enabled = rois[2].Chs.Length != 0;
                roi2ColorPictureBox.BackColor = rois[2].Color;

                roi3RecTypeComboBox.SelectedValue = rois[1].UserRecType;
                removeRoi3ChsButton.Enabled = rois[1].Chs.Length != 0;
                roi3ColorPictureBox.BackColor = rois[1].Color;

                roi4RecTypeComboBox.SelectedValue = rois[0].UserRecType;
                removeRoi4ChsButton.Enabled = rois[0].Chs.Length != 0;
                roi4ColorPictureBox.BackColor = rois[0].Color;

                // Checking ROI1 raises roiRadioButtonChanged when the check state changes, which
                // moves ROI1 to the top cluster position.
                roi1RadioButton.Checked = true;

                // The text uses the same "_" separator and "00" padding as the system channel
                // list, so the string can match an item.
                systemChComboBox.SelectedItem = settings.SystemChOutput.ToLongString("_", "00");
            }

            if (!_areSettingsLoaded || !lockAnalogIOSettingsCheckBox.Checked)
            {
                // When the value changes, this raises analogIOModeComboBox_SelectedIndexChanged,
                // which refills the channel list for the new mode. That is why the mode is set
                // before the channel string below is looked up.
                analogIOModeComboBox.SelectedValue = settings.AnalogIOMode;
                // The stim list is built without zero padding and the output list with "00"
                // padding. The strings written here must use the same format, or SelectedItem
                // finds no match.
                analogIOChannelComboBox.SelectedItem = settings.AnalogIOMode == AnalogIOMode.Stimulation
                    ? settings.AnalogIOChStim.ToLongString("_")
                    : settings.AnalogIOChOutput.ToLongString("_", "00");
                // The stored delay must lie within the box's range, which is set in
                // InitializeComponent.
                analogIOTriggerDealyNumericUpDown.Value = (decimal)settings.AnalogIOTriggerDelay;
                // Uses the padded format of the output channel list filled in
                // UpdatePanelFromSelectedClustersAndSameRoiSettings.
                analogIOChannelOutputComboBox.SelectedItem = settings.AnalogIOSystemChOutput.ToLongString("_", "00");
            }

            // Cleared even when the noise section is locked. Only a preset using manual evaluation
            // sets it again below.
            _manualNoiseValues = null;
            if (!_areSettingsLoaded || !lockNoiseSettingsCheckBox.Checked)
            {
                // A preset without noise evaluation disables the whole group, which GetAcqSettings
                // reads as NoiseEvaluation.Disabled.
                noiseEvalGroupBox.Enabled = settings.IsNoiseEvaluationEnabled;
                // Detached while loading so that checking the manual button cannot run
                // EvaluateNoise. EvaluateNoise would hide this form and open the noise dialog.
                noiseAutoEvalRadioButton.CheckedChanged -= noiseAutoEvalRadioButton_CheckedChanged;
                if (settings.NoiseEvaluation == NoiseEvaluation.Auto)
                {
                    noiseAutoEvalRadioButton.Checked = true;
                    noiseAdjustButton.Enabled = false;
                }
                else if (settings.NoiseEvaluation == NoiseEvaluation.Manual)
                {
                    noiseManualEvalRadioButton.Checked = true;
                    noiseAdjustButton.Enabled = true;
                    // Only a manual preset restores stored values. The Auto branch leaves the
                    // field null, as cleared above.
                    _manualNoiseValues = settings.ManualNoiseValues;
                }
                noiseAutoEvalRadioButton.CheckedChanged += noiseAutoEvalRadioButton_CheckedChanged;
            }

            if (!_areSettingsLoaded || !lockPeakDetectionSettingsCheckBox.Checked)
            {
                var spikeDetSettings = new SpikeDetSettings { Params = settings.SpikeDetParams };
                // The control is given a clone rather than the SpikeDetSettings built above.
                peakDetectionSettingsControl.Initialize(null, spikeDetSettings.Clone());
                // The control updates noise on its own only while automatic evaluation is
                // selected.
                peakDetectionSettingsControl.NoiseUpdateEnabled = noiseAutoEvalRadioButton.Checked;
            }

            if (LockAnyTheCheckboxesChecked)
                ChangeSaveName();

            _isLoadingSettings = false;
        }

        /// <summary>
        /// Picks a random palette color that no saved preset uses, removing used colors until one
        /// is found. When every color is in use, the last color tried is returned even though a
        /// preset already has it.
        /// </summary>
        private Color RetrieveBestCompatibleColor()
        {
            // Only the start value; because the palette is not empty, the loop below replaces it
            // at least once.
            var newColor = ColoredClustersColorsPalette[0];

            var random = new Random();

            var compatibleColorsSources = ColoredClustersColorsPalette.ToList();

            // Each pass either stops on an unused color or removes one used color, so the loop
            // ends after at most as many passes as there are palette colors.
            while (compatibleColorsSources.Count > 0)
            {
                newColor = compatibleColorsSources[random.Next(compatibleColorsSources.Count - 1)];

                if (AcqSettingsConfig.Saved.ExistingColors.Any(e => e == newColor)) compatibleColorsSources.Remove(newColor);
                else break;
            }
            return newColor;
        }

        /// <summary>
        /// Saves the form under the typed name. An existing preset with different content is
        /// overwritten. The overwrite needs confirmation unless the name carries the unsaved
        /// suffix. Identical content only updates the color.
        /// </summary>
        private void SaveBtnClick(object sender, EventArgs e)
        {
            // Saving ROI mode with no channel in any ROI is refused before anything is stored.
            if (recRoisRadioButton.Checked && GetRois().Length == 0)
            {
                MessageForm.Show("You have selected to record by ROI but no ROI has been defined", BWMessageIcon.Warning, BWMessageButtons.OK);
                return;
            }

            // SelectedName without the unsaved suffix becomes the name under which the preset is
            // stored.
            var name = SelectedName;
            // A copy, so the name and color below leave a stored preset that matches the form as
            // it is.
            var current = GetAcqSettings();
            var settings = current.DeepClone();
            settings.SetNoiseEvaluation(current.NoiseEvaluation, current.ManualNoiseValues);
            settings.Name = name;
            settings.Color = colorPictureBox.BackColor;

            // The match here is by name only. The content check follows inside, to choose between
            // overwriting and just recoloring.
            var existingIndex = AcqSettingsConfig.Saved.IndexOf(name);
            if (existingIndex != -1)
            {
                if (!AcqSettingsConfig.Saved.Exist(settings, true))
                {
                    if (acqSettingsComboBox.Text.Contains(" [New unsaved settings]"))
                    {
                        AcqSettingsConfig.Saved[name] = settings;
                    }
                    else
                    {
                        using (var f = new MessageForm("Overwriting Stored Settings", "Are you sure you want to overwrite?", "Acquisition settings named \"" + name + "\" will be overwritten with current settings.", BWMessageIcon.Warning, BWMessageButtons.YesNo, false))
                        {
                            if (f.ShowDialog() == DialogResult.Yes)
                                AcqSettingsConfig.Saved[name] = settings;
                        }
                    }
                }
                else
                {
                    AcqSettingsConfig.Saved.ChangeColor(name, colorPictureBox.BackColor);
                }

                acqSettingsComboBox.Text = settings.Name;
                acqSettingsComboBox.BackColor = SystemColors.Window;
            }
            else
            {
                // A new preset may not keep the unsaved color, the default color or a color
                // another preset already uses, so an unused palette color is chosen.
                if (settings.Color == ConfigConstants.UNSAVED_COLOR || settings.Color == ConfigConstants.DEFAULT_COLOR ||
                    AcqSettingsConfig.Saved.ExistingColors.Contains(settings.Color))
                {
                    colorPictureBox.BackColor = RetrieveBestCompatibleColor();
                    settings.Color = colorPictureBox.BackColor;
                }

                // Refreshing the list keeps the new name selected, which raises
                // SelectedIndexChanged and loads the new preset back into the form, subject to the
                // lock boxes.
                AcqSettingsConfig.Saved.Add(settings);
                RefreshAcqSettingsComboBox();
            }

            // Save has just stored a preset under this name, so it can now be deleted.
            deleteButton.Enabled = true;
        }

        /// <summary>
        /// Offers only palette colors that no saved preset uses.
        /// </summary>
        private void ColorPictureBoxClick(object sender, EventArgs e)
        {
            // The menu is rebuilt on each click, so colors taken by presets since the last click
            // are no longer offered.
            colorContextMenuStrip.Items.Clear();
            foreach (var t in ColoredClustersColorsPalette
                .Where(t => AcqSettingsConfig.Saved.ExistingColors
                    .All(c => c != t)))
            {
                var toolStripMenuItem = new ToolStripMenuItem();
                toolStripMenuItem.Image = GuiUtilities.CreateColorBitmap(16, 16, t, Color.DimGray);
                // ColorToolStripMenuItemClick rebuilds the color from this text with
                // Color.FromName, so the text must be the color's name.
                toolStripMenuItem.Text = t.Name;
                toolStripMenuItem.Click += ColorToolStripMenuItemClick;

                colorContextMenuStrip.Items.Add(toolStripMenuItem);
            }

            var p = PointToScreen(new Point(colorPictureBox.Left, colorPictureBox.Bottom));
            var r = Screen.FromControl(colorPictureBox).WorkingArea;
            // The menu is limited to the space below the color box, less 10 px, with a floor of
            // 150 px. Example: working area height 1040 and box bottom at 900 give 130, so 150 is
            // used.
            var cmsHeight = r.Height - p.Y - 10;
            
            // A MaximumSize width of 0 leaves the width unlimited and caps only the height.
            colorContextMenuStrip.MaximumSize = cmsHeight > 150 ? new Size(0, cmsHeight) : new Size(0, 150);

            colorContextMenuStrip.Show(colorPictureBox, 0, colorPictureBox.Height);
        }

        private void ColorToolStripMenuItemClick(object sender, EventArgs e)
        {
            // The color is recovered from the item text, so the menu text must stay the color's
            // name.
            var chosenColor = Color.FromName(((ToolStripMenuItem)sender).Text);
            var currentPictureBox = colorPictureBox;
            currentPictureBox.BackColor = chosenColor;
            var existingIndex = AcqSettingsConfig.Saved.IndexOf(SelectedName);
            // For a name that is not stored, only the box changes. The color is used at the next
            // save.
            if (existingIndex == -1) return;
            // A stored preset is recolored at once, with no need to save.
            AcqSettingsConfig.Saved.ChangeColor(existingIndex, colorPictureBox.BackColor);
        }

        private void DeleteBtnClick(object sender, EventArgs e)
        {
            var name = SelectedName;
            var existingIndex = AcqSettingsConfig.Saved.IndexOf(name);
            // Nothing happens for a name that is not stored, such as the placeholder.
            if (existingIndex == -1)
                return;

            using (var f = new MessageForm("Deleting Stored Settings", "Are you sure?", "Acquisition settings named \"" + name + "\" will be permanently deleted.", BWMessageIcon.Warning, BWMessageButtons.YesNo, false))
            {
                f.StartPosition = FormStartPosition.CenterParent;
                f.Owner = this;
                if (f.ShowDialog() != DialogResult.Yes) return;
                // After removal, the refresh no longer finds the name and selects the first entry,
                // which loads it into the form.
                AcqSettingsConfig.Saved.RemoveAt(existingIndex);
                RefreshAcqSettingsComboBox();
            }
        }

        private void DeleteAllBtnClick(object sender, EventArgs e)
        {
            using (var f = new MessageForm("Are you sure?", "All the stored acquisition settings will be permanently deleted.", BWMessageIcon.Warning, BWMessageButtons.YesNo))
            {
                f.StartPosition = FormStartPosition.CenterParent;
                f.Owner = this;
                if (f.ShowDialog() != DialogResult.Yes)
                    return;

                // The refresh that follows selects the kept name if it still exists, or else the
                // first entry.
                AcqSettingsConfig.Saved.RestoreDefault();
                RefreshAcqSettingsComboBox();
            }
        }

        /// <summary>
        /// Refills the names and keeps the selection if the name still exists, otherwise selects
        /// the first entry. Setting the selection raises SelectedIndexChanged, which reloads that
        /// preset into the form, subject to the lock boxes.
        /// </summary>
        private void RefreshAcqSettingsComboBox()
        {
            // Read before the list is cleared, since clearing drops the current selection.
            var itemName = SelectedName;
           
            acqSettingsComboBox.Items.Clear();
            acqSettingsComboBox.Items.AddRange(AcqSettingsConfig.Saved.ExistingNames.ToArray());

            if (itemName != null && acqSettingsComboBox.Items.Contains(itemName))
                acqSettingsComboBox.SelectedItem = itemName;
            else
                acqSettingsComboBox.SelectedIndex = 0;

            // Deleting all is offered only while more than one preset exists.
            deleteAllButton.Enabled = AcqSettingsConfig.Saved.Count > 1;
        }

        private void acqSettingsComboBox_TextChanged(object sender, EventArgs e)
        {
            // Runs on every keystroke as well as on each change of Text made in code, so the
            // buttons always match the name shown.
            var name = SelectedName;

            // Neither "Default" nor the placeholder can be saved or deleted, and the color of
            // "Default" cannot be changed. Names are compared without regard to case.
            saveButton.Enabled = !(name.Equals("Default", StringComparison.InvariantCultureIgnoreCase) ||
                name.Equals("User Defined [Type a different name to save]", StringComparison.InvariantCultureIgnoreCase));

            colorPictureBox.Enabled = !(name.Equals("Default", StringComparison.InvariantCultureIgnoreCase));

            // Delete also needs the name to be stored.
            deleteButton.Enabled = saveButton.Enabled &&
                !(AcqSettingsConfig.Saved.IndexOf(name) == -1);
        }

        private void acqSettingsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A name with no stored preset, such as the placeholder, gives -1, and
            // LoadSettingsToForm then loads nothing.
            var index = AcqSettingsConfig.Saved.IndexOf(acqSettingsComboBox.Items[acqSettingsComboBox.SelectedIndex].ToString());
            LoadSettingsToForm(index);
        }

        private void acqSettingsComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Raised only for a choice the user makes, and handled the same way as
            // SelectedIndexChanged.
            var index = AcqSettingsConfig.Saved.IndexOf(acqSettingsComboBox.Items[acqSettingsComboBox.SelectedIndex].ToString());
            LoadSettingsToForm(index);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var activecontrol = ActiveControl;
            // Enter loads the preset whose name was typed. Returning true stops any further
            // handling of the key.
            if (activecontrol == acqSettingsComboBox && keyData == Keys.Enter)
            {
                // The suffix is dropped first. Example: Enter on "Mine [New unsaved settings]"
                // reloads the stored "Mine", replacing edits in every unlocked section.
                var index = AcqSettingsConfig.Saved.IndexOf(SelectedName);
                LoadSettingsToForm(index);

                // Selects the whole name, so the next keystrokes replace it.
                acqSettingsComboBox.SelectAll();

                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData); // default
        }

        /// <summary>
        /// Does nothing for index -1. Once construction is done, any call also removes the
        /// placeholder entry from the list.
        /// </summary>
        private void LoadSettingsToForm(int index)
        {
            if (index != -1)
            {
                var existingSettings = AcqSettingsConfig.Saved[index];
                
                // The color box is set from the preset before the name, since the text change
                // re-evaluates which buttons are enabled.
                colorPictureBox.BackColor = existingSettings.Color;

                acqSettingsComboBox.Text = existingSettings.Name; //e.g. to trigger the name check       
                // Clears the tint that ChangeSaveName uses for unsaved content.
                acqSettingsComboBox.BackColor = System.Drawing.SystemColors.Window;

                // Lock boxes apply here, because _areSettingsLoaded is true for any call made
                // after construction.
                LoadSettingsIntoForm(existingSettings);
            }

            if (_areSettingsLoaded && acqSettingsComboBox.Items.Contains("User Defined [Type a different name to save]"))
            {
                acqSettingsComboBox.Items.Remove("User Defined [Type a different name to save]");
            }
        }

        private void LockAllCheckBoxClicked(object sender, EventArgs e)
        {
            // AutoCheck is off, so a click is handled here: unchecked or indeterminate goes to
            // checked, and checked goes to unchecked.
            if (lockAllSettingsCheckBox.CheckState == CheckState.Indeterminate || lockAllSettingsCheckBox.CheckState == CheckState.Unchecked)
            {
                lockAllSettingsCheckBox.CheckState = CheckState.Checked;
            }
            else
            {
                lockAllSettingsCheckBox.CheckState = CheckState.Unchecked;
            }   
        }

        private void CheckAllCheckBoxes(object sender, EventArgs e)
        {
            // Indeterminate has no case. The partial states that appear while the four boxes are
            // set one by one therefore do not feed back into them.
            switch (lockAllSettingsCheckBox.CheckState)
            {
                case CheckState.Checked:
                    // Setting each box raises LockAnyCheckBoxChanged, which sets this box to
                    // Indeterminate until the fourth box is set and then back to Checked.
                    lockRecSettingsCheckBox.Checked = true;
                    lockAnalogIOSettingsCheckBox.Checked = true;
                    lockNoiseSettingsCheckBox.Checked = true;
                    lockPeakDetectionSettingsCheckBox.Checked = true;
                    break;
                case CheckState.Unchecked:
                    lockRecSettingsCheckBox.Checked = false;
                    lockAnalogIOSettingsCheckBox.Checked = false;
                    lockNoiseSettingsCheckBox.Checked = false;
                    lockPeakDetectionSettingsCheckBox.Checked = false;
                    break;
            }
        }

        private void LockAnyCheckBoxChanged(object sender, EventArgs e)
        {
            // Example: only the noise box checked gives Indeterminate, all four give Checked, and
            // none gives Unchecked.
            lockAllSettingsCheckBox.CheckState = (LockAllCheckboxesChecked) ? CheckState.Checked: (LockAnyTheCheckboxesChecked) ? CheckState.Indeterminate : CheckState.Unchecked;
        }

        private bool LockAnyTheCheckboxesChecked
        {
            get
            {
                // True if at least one section is locked.
                return lockRecSettingsCheckBox.Checked || lockAnalogIOSettingsCheckBox.Checked || lockNoiseSettingsCheckBox.Checked || lockPeakDetectionSettingsCheckBox.Checked;
            }
        }

        private bool LockAllCheckboxesChecked
        {
            get
            {
                // True only when all four sections are locked.
                return lockRecSettingsCheckBox.Checked && lockAnalogIOSettingsCheckBox.Checked && lockNoiseSettingsCheckBox.Checked && lockPeakDetectionSettingsCheckBox.Checked;
            }
        }

        /// <summary>
        /// Marks the form content as no longer matching the selected preset. From "Default" the
        /// form switches to the user-defined placeholder entry. Any other name gets the unsaved
        /// suffix, added once, and a tinted background.
        /// </summary>
        private void ChangeSaveName()
        {
            if (_isLoadingSettings)
                return;

            // This is an exact, case-sensitive comparison, unlike the case-insensitive name checks
            // in acqSettingsComboBox_TextChanged.
            if (acqSettingsComboBox.Text == "Default")
            {
                if (!acqSettingsComboBox.Items.Contains("User Defined [Type a different name to save]"))
                    acqSettingsComboBox.Items.Add("User Defined [Type a different name to save]");
                acqSettingsComboBox.SelectedItem = "User Defined [Type a different name to save]";
                // The placeholder always shows the unsaved color until it is saved under another
                // name.
                colorPictureBox.BackColor = ConfigConstants.UNSAVED_COLOR;
                return;
            }

            // The placeholder name never gets the suffix, and a name that already has it is not
            // extended.
            if (acqSettingsComboBox.Text != "User Defined [Type a different name to save]" &&
                !acqSettingsComboBox.Text.Contains(" [New unsaved settings]"))
            {
                // Example: "Mine" becomes "Mine [New unsaved settings]". SelectedName strips the
                // suffix again, so saving overwrites "Mine".
                acqSettingsComboBox.Text += " [New unsaved settings]";
                // LoadSettingsToForm and SaveBtnClick reset this tint to the window color.
                acqSettingsComboBox.BackColor = Color.MistyRose;
            }
        }

        private string SelectedName
        {
            get
            {
                // Example: "Mine [New unsaved settings]" gives "Mine".
                var index = acqSettingsComboBox.Text.IndexOf(" [New unsaved settings]");
                if (index != -1)
                    return acqSettingsComboBox.Text.Remove(index, " [New unsaved settings]".Length);
                return acqSettingsComboBox.Text;
            }
        }

        private void AcqSettingsForm_Shown(object sender, EventArgs e)
        {
            // Keeps the form within the screen working area
            var wa = Screen.GetWorkingArea(this);
            // Example: a working area 900 high and a form 1000 high give a form height of 850 and
            // the fixed width of 506. A form that already fits is left as it is.
            if (wa.Height - 50 < Height)
            {
                Height = Screen.GetWorkingArea(this).Height - 50;
                Width = 506;
            }
        }

        private void fullArrayRecTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped during construction, when LoadSettingsIntoForm sets this list.
            if (_areSettingsLoaded)
                ChangeSaveName();
        }

        private void recFullArrayRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Attached only to the full-array button, but it runs when either button of the pair
            // changes, because checking one unchecks the other.
            fullArrayRecTypeComboBox.Enabled = recFullArrayRadioButton.Checked;
            roiPanel.Enabled = recRoisRadioButton.Checked;

            if (_areSettingsLoaded)
            {
                // Recording layout, calibration, high-pass cutoff and ROI recording types all set
                // this flag, because they affect noise. Trigger delay and channel choices do not.
                _noiseIsUpdated = true;
                ChangeSaveName();
            }

            // Runs even while loading, so the sampling rate and channel lists always follow the
            // current recording mode.
            UpdatePanelFromSelectedClustersAndSameRoiSettings();
        }

        private void markAreaAfterSwichingToFullArray(object sender, DeviceImage.ClustersChangedEventArgs e)
        {
            try
            {
                // If rebuilding the panels from the new clusters throws, the device image falls
                // back to four empty ROIs.
                UpdatePanelFromSelectedClustersAndSameRoiSettings();
                // Receives the device image's clusters after an edit. Their names must be ROI1 to
                // ROIn, as GetAndSyncRois set them.
                UpdateRoiControlsFromClusters(e.Clusters);
            }
            catch (Exception)
            {
                // reset to empty rois
                deviceImage.ClearClusters();
                // Four empty placeholders replace whatever cluster set failed to rebuild.
                deviceImage.AddClusters(GetAndSyncRois());
            }
            
            // update acqsettings if necessary
            if (_areSettingsLoaded)
            {
                _noiseIsUpdated = true;
                ChangeSaveName();
            }            
        }

        private void DeviceImageLoadingNewClusters(object sender, DeviceImage.LoadingNewClustersEventArgs e)
        {
            // More than four clusters are rejected. Any accepted set is padded to exactly four so
            // that ROI1..ROI4 always exist for GetClusterIndex.
            if (e.Clusters.Length > 4)
            {
                MessageBox.Show("You cannot define more than 4 ROI's.");
                e.Cancel = true;
                return;
            }

            // Replacing the event's clusters means the device image stores the padded and renamed
            // set, not the one the user drew.
            e.Clusters = GetAndSyncRois(e.Clusters);
        }

        /// <summary>
        /// Always returns exactly four ROIs. Empty placeholders fill the first slots, named
        /// downward from ROI4. The given clusters fill the rest, sorted by name in descending order
        /// and renamed to continue the count. Example: clusters "A" and "B" give [ROI4 empty, ROI3
        /// empty, ROI2 = B, ROI1 = A]. So slot 3 always holds ROI1 and slot 0 holds ROI4.
        /// </summary>
        private ICluster[] GetAndSyncRois(params ICluster[] clusters)
        {
            ICluster[] allRois = new Roi[4];
            var roiNum = 4;
            var index = 0;

            // With no clusters this loop makes all four placeholders. Each placeholder gets the
            // fixed default color for its number and records Raw.
            for (var i = 0; i < 4 - clusters.Length; i++)
            {
                allRois[index] = new Roi("ROI" + roiNum, GetRoiColor(roiNum), RecMode.Raw);
                index++;
                roiNum--;
            }

            // Descending order means the cluster with the lowest name ends up in slot 3 and is
            // named ROI1.
            clusters = clusters.OrderByDescending(r => r.Name).ToArray();

            for (var i = 0; i < clusters.Length; i++)
            { 
                // The array's runtime type is Roi[], so storing any other ICluster would throw
                // ArrayTypeMismatchException; non-Roi clusters are wrapped first.
                allRois[index] = (clusters[i] is Roi) ? clusters[i] : new Roi(clusters[i]);
                // The name is set on the object passed in, not on a copy. Callers that must keep
                // their ROIs unchanged pass a clone.
                allRois[index].Name = "ROI" + roiNum;
                // Keeps the ROI color box in the panel equal to the color the cluster actually
                // carries.
                SetRoiColor(roiNum, allRois[index].Color);
                index++;
                roiNum--;
            }
            return allRois;
        }

        private void ShowHideNewRecordingSetting(bool feature)
        {
            // Grows or shrinks the form and its side line by the ROI panel's height, so the layout
            // closes up around the hidden panel.
            if (feature)
            {
                roiPanel.Visible = true;
                recRoisRadioButton.Enabled = true;
                // The side line on the recording section must stay as tall as the section, so it
                // changes by the same height as the form.
                recSettingsBluLineColoredArea.Size = new Size(recSettingsBluLineColoredArea.Width, recSettingsBluLineColoredArea.Height + roiPanel.Height);
                Size = new Size(Width, Height + roiPanel.Height);
            }
            else
            {
                roiPanel.Visible = false;
                recRoisRadioButton.Enabled = false;
                recSettingsBluLineColoredArea.Size = new Size(recSettingsBluLineColoredArea.Width, recSettingsBluLineColoredArea.Height - roiPanel.Height);
                Size = new Size(Width, Height - roiPanel.Height);
            }
        }

        /// <summary>
        /// Reorders the clusters by the digit in their name, then enables controls in sequence. ROI
        /// n+1 can be selected only once ROI n has channels. Only the highest non-empty ROI can be
        /// cleared. This relies on the clusters being named ROI1..ROIn, as GetAndSyncRois names
        /// them.
        /// </summary>
        private void UpdateRoiControlsFromClusters(ICluster[] clusters)
        {
            var sortedClusters = new ICluster[clusters.Length];
            for (var i = 0; i < clusters.Length; i++)
                sortedClusters[Roinum(clusters[i].Name) - 1] = clusters[i];

            var lastNotEmptyIndex = -1;
            for (var i = 0; i < sortedClusters.Length; i++)
            {
                // Each ROI's recording type list is set from its cluster. The cast requires every
                // cluster to be a Roi, which GetAndSyncRois ensures.
                SetRoiSettings(i + 1, ((Roi)sortedClusters[i]).UserRecType);
                if (sortedClusters[i].Chs.Length != 0)
                    lastNotEmptyIndex = i;
            }

            // -1 means every ROI is empty, so only ROI1 stays available.
            switch (lastNotEmptyIndex)
            {
                case -1:
                    roi2RadioButton.Enabled = false;
                    roi3RadioButton.Enabled = false;
                    roi4RadioButton.Enabled = false;
                    removeRoi1ChsButton.Enabled = false;
                    removeRoi2ChsButton.Enabled = false;
                    removeRoi3ChsButton.Enabled = false;
                    removeRoi4ChsButton.Enabled = false;
                    break;
                // Example: only ROI1 has channels, so ROI2 becomes selectable and only ROI1 can be
                // cleared.
                case 0:
                    roi2RadioButton.Enabled = true;
                    roi3RadioButton.Enabled = false;
                    roi4RadioButton.Enabled = false;
                    removeRoi1ChsButton.Enabled = true;
                    removeRoi2ChsButton.Enabled = false;
                    removeRoi3ChsButton.Enabled = false;
                    removeRoi4ChsButton.Enabled = false;
                    break;
                case 1:
                    roi2RadioButton.Enabled = true;
                    roi3RadioButton.Enabled = true;
                    roi4RadioButton.Enabled = false;
                    removeRoi1ChsButton.Enabled = false;
                    removeRoi2ChsButton.Enabled = true;
                    removeRoi3ChsButton.Enabled = false;
                    removeRoi4ChsButton.Enabled = false;
                    break;
                case 2:
                    roi2RadioButton.Enabled = true;
                    roi3RadioButton.Enabled = true;
                    roi4RadioButton.Enabled = true;
                    removeRoi1ChsButton.Enabled = false;
                    removeRoi2ChsButton.Enabled = false;
                    removeRoi3ChsButton.Enabled = true;
                    removeRoi4ChsButton.Enabled = false;
                    break;
                case 3:
                    roi2RadioButton.Enabled = true;
                    roi3RadioButton.Enabled = true;
                    roi4RadioButton.Enabled = true;
                    removeRoi1ChsButton.Enabled = false;
                    removeRoi2ChsButton.Enabled = false;
                    removeRoi3ChsButton.Enabled = false;
                    removeRoi4ChsButton.Enabled = true;
                    break;
            }
        }

        private Color GetRoiColor(int roiNum)
        {
            // Numbers outside 1 to 4 give Color.Empty.
            var ans = Color.Empty; 
            switch (roiNum)
            {
                case 1:
                    ans = Color.Orange;
                    break;
                case 2:
                    ans = Color.PaleVioletRed;
                    break;
                case 3:
                    ans = Color.LimeGreen;
                    break;
                case 4:
                    ans = Color.DeepSkyBlue;
                    break;
            }
            return ans;
        }

        private void SetRoiColor(int roiNum, Color color)
        {
            // Numbers outside 1 to 4 change no box.
            switch (roiNum)
            {
                case 1:
                    roi1ColorPictureBox.BackColor = color;
                    break;
                case 2:
                    roi2ColorPictureBox.BackColor = color;
                    break;
                case 3:
                    roi3ColorPictureBox.BackColor = color;
                    break;
                case 4:
                    roi4ColorPictureBox.BackColor = color;
                    break;
            }
        }

        private void SetRoiSettings(int roiNum, RecMode reckMode)
        { 
            // Setting SelectedValue raises that ROI's recording type handler, which writes the
            // value back to the cluster.
            switch (roiNum)
            {
                case 1:
                    roi1RecTypeComboBox.SelectedValue = reckMode; 
                    break;
                case 2:
                    roi2RecTypeComboBox.SelectedValue = reckMode;
                    break;
                case 3:
                    roi3RecTypeComboBox.SelectedValue = reckMode;
                    break;
                case 4:
                    roi4RecTypeComboBox.SelectedValue = reckMode;
                    break;
            }
        }

        private int Roinum(string name)
        {
            // Reads the single character after "ROI". Example: "ROI3" gives 3. Names with more
            // than one digit or a different prefix would not parse.
            return int.Parse(name.Substring(3, 1));
        }

        private void roiRadioButtonChanged(object sender, EventArgs e)
        {
            // Moves the chosen ROI's cluster to position 3, the last of the four cluster slots.
            if (roi1RadioButton.Checked)
                deviceImage.ChangeClusterZOrder(deviceImage.GetClusterIndex("ROI1"), 3);

            else if (roi2RadioButton.Checked)
                deviceImage.ChangeClusterZOrder(deviceImage.GetClusterIndex("ROI2"), 3);

            else if (roi3RadioButton.Checked)
                deviceImage.ChangeClusterZOrder(deviceImage.GetClusterIndex("ROI3"), 3);

            else if (roi4RadioButton.Checked)
                deviceImage.ChangeClusterZOrder(deviceImage.GetClusterIndex("ROI4"), 3);
        }

        /// <summary>
        /// The four remove handlers differ only in the ROI name they look up; each finds its
        /// cluster's current slot by name.
        /// </summary>
        private void removeRoi1ChsButton_Click(object sender, EventArgs e)
        {
            deviceImage.RemoveAllChannelsFromCluster(deviceImage.GetClusterIndex("ROI1"));
        }

        private void removeRoi2ChsButton_Click(object sender, EventArgs e)
        {
            deviceImage.RemoveAllChannelsFromCluster(deviceImage.GetClusterIndex("ROI2"));
        }

        private void removeRoi3ChsButton_Click(object sender, EventArgs e)
        {
            deviceImage.RemoveAllChannelsFromCluster(deviceImage.GetClusterIndex("ROI3"));
        }

        private void removeRoi4ChsButton_Click(object sender, EventArgs e)
        {
            deviceImage.RemoveAllChannelsFromCluster(deviceImage.GetClusterIndex("ROI4"));
        }

        private void roiRadioButtonEnabledChanged(object sender, EventArgs e)
        {
            // A ROI's recording type and color can be edited only while its radio button is
            // enabled.
            roi2RecTypeComboBox.Enabled = roi2RadioButton.Enabled;
            roi2ColorPictureBox.Enabled = roi2RadioButton.Enabled;
            // If ROI2 is disabled while selected, the selection moves down to ROI1. The handlers
            // for ROI3 and ROI4 step down in the same way.
            if (!roi2RadioButton.Enabled && roi2RadioButton.Checked)
                roi1RadioButton.Checked = true;
        }

        private void roiRadioButtonEnabledChanged1(object sender, EventArgs e)
        {
            roi3RecTypeComboBox.Enabled = roi3RadioButton.Enabled;
            roi3ColorPictureBox.Enabled = roi3RadioButton.Enabled;
            if (!roi3RadioButton.Enabled && roi3RadioButton.Checked)
                roi2RadioButton.Checked = true;
        }

        private void roiRadioButtonEnabledChanged2(object sender, EventArgs e)
        {
            roi4RecTypeComboBox.Enabled = roi4RadioButton.Enabled;
            roi4ColorPictureBox.Enabled = roi4RadioButton.Enabled;
            if (!roi4RadioButton.Enabled && roi4RadioButton.Checked)
                roi3RadioButton.Checked = true;
        }

        private void roi1RecTypeComboBoxChanged(object sender, EventArgs e)
        {
            // Ignored before the first load and while no clusters exist, because the lookup by
            // name below needs the clusters to be present.
            if (deviceImage.Clusters.Length == 0 || !_areSettingsLoaded)
                return;

            ((Roi)deviceImage.Clusters[deviceImage.GetClusterIndex("ROI1")]).UserRecType = (RecMode)roi1RecTypeComboBox.SelectedValue;
            // Unlike ROI2 to ROI4, ROI1 marks the preset unsaved even when it has no channels.
            ChangeSaveName();
            // Recording types decide which channels record spikes, so a change requires noise to
            // be evaluated again.
            _noiseIsUpdated = true;
        }

        private void roi2RecTypeComboBoxChanged(object sender, EventArgs e)
        {
            if (deviceImage.Clusters.Length == 0 || !_areSettingsLoaded)
                return;

            ((Roi)deviceImage.Clusters[deviceImage.GetClusterIndex("ROI2")]).UserRecType = (RecMode)roi2RecTypeComboBox.SelectedValue;

            // For ROI2–4, changing the recording type of an empty ROI does not change what is
            // recorded, so the preset is not marked unsaved. ROI1 is marked unsaved in every case.
            if (deviceImage.Clusters[deviceImage.GetClusterIndex("ROI2")].Chs.Length != 0)
                ChangeSaveName();

            _noiseIsUpdated = true;
        }

        private void roi3RecTypeComboBoxChanged(object sender, EventArgs e)
        {
            if (deviceImage.Clusters.Length == 0 || !_areSettingsLoaded)
                return;

            ((Roi)deviceImage.Clusters[deviceImage.GetClusterIndex("ROI3")]).UserRecType = (RecMode)roi3RecTypeComboBox.SelectedValue;
            
            if (deviceImage.Clusters[deviceImage.GetClusterIndex("ROI3")].Chs.Length != 0)
                ChangeSaveName();

            _noiseIsUpdated = true;
        }

        private void roi4RecTypeComboBoxChanged(object sender, EventArgs e)
        {
            if (deviceImage.Clusters.Length == 0 || !_areSettingsLoaded)
                return;

            ((Roi)deviceImage.Clusters[deviceImage.GetClusterIndex("ROI4")]).UserRecType = (RecMode)roi4RecTypeComboBox.SelectedValue;
            
            if (deviceImage.Clusters[deviceImage.GetClusterIndex("ROI4")].Chs.Length != 0)
                ChangeSaveName();

            _noiseIsUpdated = true;
        }

        private void ChangeColor_Click(object sender, EventArgs e)
        {
            // Each of the four color handlers passes its own ROI name and the clicked box.
            ChangeColorInternal("ROI1", (PictureBox)sender);
        }

        private void ChangeColor2_Click(object sender, EventArgs e)
        {
            ChangeColorInternal("ROI2", (PictureBox)sender);
        }

        private void ChangeColor3_Click(object sender, EventArgs e)
        {
            ChangeColorInternal("ROI3", (PictureBox)sender);
        }

        private void ChangeColor4_Click(object sender, EventArgs e)
        {
            ChangeColorInternal("ROI4", (PictureBox)sender);
        }

        private void ChangeColorInternal(string name, PictureBox colorBox)
        {
            var previosColor = colorBox.BackColor;
            var newColor = previosColor;

            // The dialog starts from the box's current color, so OK with nothing changed counts as
            // no change.
            using (ColorDialog colorDialog = new ColorDialog() { Color = previosColor })
            {
                if (colorDialog.ShowDialog() == DialogResult.OK)
                    newColor = colorDialog.Color;
            }

            // A cancelled dialog or an unchanged color leaves both the cluster and the preset
            // untouched.
            if (newColor == previosColor) return;
            colorBox.BackColor = newColor;
            // The new color is applied to the cluster found by name, so the ROI on the device
            // image matches its box.
            deviceImage.ModifyCluster(deviceImage.GetClusterIndex(name), newColor);

            ChangeSaveName();
        }

        private void EnabledChangedItems(object sender, EventArgs e)
        {
            // Attached to the four ROI color boxes; any other sender is ignored.
            var button = sender as PictureBox;
            // Disabled color boxes are overlaid with a background image.
            if(button != null)
                button.BackgroundImage = button.Enabled ? null : CybeNix.GUI.Properties.Resources.TransparentBackground;
        }

        /// <summary>
        /// Returns the selected system channel and analog IO output channel
        /// </summary>
        private ChCoord[] GetSelectedChannels()
        {
            var retList = new List<ChCoord>();

            // Only enabled combo boxes count, and None is skipped.
            if (systemChComboBox.Enabled)
            {
                var item = systemChComboBox.SelectedItem as string;
                if (item != null)
                {
                    var ch = ChCoord.FromString(item);
                    // A None selection is parsed too, but it is not highlighted.
                    if (ch != ChCoord.None)
                        retList.Add(ch);
                }
            }

            if (analogIOChannelOutputComboBox.Enabled)
            {
                var item = analogIOChannelOutputComboBox.SelectedItem as string;
                if (item != null)
                {
                    var ch = ChCoord.FromString(item);
                    if (ch != ChCoord.None)
                        retList.Add(ch);
                }
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Recomputes the sampling rate and rebuilds the channel lists from the current ROIs. Each
        /// selection is kept when the channel is still offered. The system channel list and the
        /// output channel list each leave out the channel chosen in the other, so one channel
        /// cannot be picked twice.
        /// </summary>
        private void UpdatePanelFromSelectedClustersAndSameRoiSettings()
        {
            // Update sampling frequency and system ch according to selected ROI
            var rois = GetRois();
            
            // In full-array mode this list is never empty. In ROI mode it is empty only when no
            // ROI has channels, and the rate then shows "-".
            if (rois.Length != 0)
            {
                // The frame rate is computed only in a 64-bit process with a camera. Otherwise the
                // rate box and the high-pass limit keep their earlier values.
                if (Environment.Is64BitProcess && AcqController.BioCam != null)
                {
                    var acqSettings = new AcqSettings();
                    var calibrInterval = (CalibrationInterval)calibrationComboBox.SelectedValue;
                    acqSettings.CalibrationInterval = calibrInterval;
                    acqSettings.Roi = rois;

                    // The computed rate is read back from acqSettings.SamplingRate on the next
                    // line.
                    AcqController.BioCam.ComputeAcqFrameRate(acqSettings);
                    // Prints with invariant digit grouping, for example 17856 shows as "17,856".
                    // The limit set below is then floor(17856 / 2) = 8928 Hz, half the sampling
                    // rate.
                    samplingRateTextBox.Text = acqSettings.SamplingRate.ToString("0,0", System.Globalization.CultureInfo.InvariantCulture);

                    // update hp cut off freq allowed values
                    hpCutOffFreqNumericUpDown.Maximum = Math.Floor((decimal)acqSettings.SamplingRate / 2);
                }
            }
            else
            {
                samplingRateTextBox.Text = "-";
            }
             
            // Fill and keep current system ch selection
            var currSystemCh = systemChComboBox.SelectedItem;
            systemChComboBox.Items.Clear();
            systemChComboBox.Items.Add(ChCoord.None.ToString());
            var selChList = new List<ChCoord>();
            // The output channel's current choice is left out of the system channel list.
            if (analogIOChannelOutputComboBox.Enabled && !string.IsNullOrEmpty(analogIOChannelOutputComboBox.SelectedItem as string))
                selChList.Add(ChCoord.FromString(analogIOChannelOutputComboBox.SelectedItem as string));       
            if (rois.Length == 0) // this means the array without rois
            {
                // With no ROI channels, every channel of the chip layout is offered.
                systemChComboBox.Items.AddRange(_meaRecInfo.MeaChip.LayoutChs.Except(selChList).Select(e => e.ToLongString("_", "00")).ToArray());
            }
            else
            {
                // The ROI channels are sorted first. Except also yields each element once under
                // ChCoord's default equality, so a channel in two ROIs is listed once.
                systemChComboBox.Items.AddRange(rois.SelectMany(r => r.Chs).OrderBy(e=>e).Except(selChList).Select(e => e.ToLongString("_", "00")).ToArray());
            }
            
            // On the first fill, the selection defaults to the chip's first system channel, or to
            // the None entry if the chip lists none.
            if (currSystemCh == null)
            {
                var sysChs = _meaRecInfo.MeaChip.SystemChs;
                systemChComboBox.SelectedItem = (sysChs.Length > 0) ? sysChs[0].ToLongString("_", "00") : ChCoord.None.ToString();
            }
            else
            {
                if (systemChComboBox.Items.Contains(currSystemCh))
                {
                    // The handler is detached so that restoring the selection does not call back
                    // into this method. A fallback to index 0 still raises it once.
                    systemChComboBox.SelectedIndexChanged -= SystemChSelectionChanged;
                    systemChComboBox.SelectedItem = currSystemCh;
                    systemChComboBox.SelectedIndexChanged += SystemChSelectionChanged;
                }
                else
                    systemChComboBox.SelectedIndex = 0;
            }

            // Fill and keep current analog IO channel selection
            if ((AnalogIOMode)analogIOModeComboBox.SelectedValue == AnalogIOMode.ChannelOutput)
            {
                currSystemCh = analogIOChannelComboBox.SelectedItem;
                analogIOChannelComboBox.Items.Clear();
                if (rois.Length == 0)
                {
                    // This list has no None entry and nothing excluded, so index 0 is always a
                    // real channel.
                    analogIOChannelComboBox.Items.AddRange(_meaRecInfo.MeaChip.LayoutChs.Select(e => e.ToLongString("_", "00")).ToArray());
                }
                else
                {
                    analogIOChannelComboBox.Items.AddRange(
                        rois.SelectMany(r => r.Chs).OrderBy(e => e).Select(e => e.ToLongString("_", "00")).ToArray());
                }

                if (currSystemCh != null && analogIOChannelComboBox.Items.Contains(currSystemCh))
                {
                    // Detached so that restoring the selection does not highlight the channel
                    // again or mark the preset as unsaved.
                    analogIOChannelComboBox.SelectedIndexChanged -= HightlightStimChannel;
                    analogIOChannelComboBox.SelectedItem = currSystemCh;
                    analogIOChannelComboBox.SelectedIndexChanged += HightlightStimChannel;
                }
                else
                    analogIOChannelComboBox.SelectedIndex = 0;
            }
        
            // Fill and keep current analog IO system ch selection
            currSystemCh = analogIOChannelOutputComboBox.SelectedItem;
            analogIOChannelOutputComboBox.Items.Clear();
            analogIOChannelOutputComboBox.Items.Add(ChCoord.None.ToString());
            selChList = new List<ChCoord>();
            // Mirrors the system channel list: the system channel's current choice is left out
            // here.
            if (!string.IsNullOrEmpty(systemChComboBox.SelectedItem as string))
                selChList.Add(ChCoord.FromString(systemChComboBox.SelectedItem as string));
            // An empty ROI list again means the whole chip layout.
            if (rois.Length == 0)
            {
                analogIOChannelOutputComboBox.Items.AddRange(_meaRecInfo.MeaChip.LayoutChs.Except(selChList).Select(e => e.ToLongString("_", "00")).ToArray());
            }
            else
            {
                analogIOChannelOutputComboBox.Items.AddRange(
                    rois.SelectMany(r => r.Chs).OrderBy(e => e).Except(selChList).Select(e => e.ToLongString("_", "00")).ToArray());
            }

            if (currSystemCh == null)
            {
                var sysChs = _meaRecInfo.MeaChip.SystemChs;
                analogIOChannelOutputComboBox.SelectedItem = (sysChs.Length > 0) ? sysChs[0].ToLongString("_", "00") : ChCoord.None.ToString();   
            }
            else
            {
                if (analogIOChannelOutputComboBox.Items.Contains(currSystemCh))
                {
                    // The handler is detached because it calls this method again.
                    analogIOChannelOutputComboBox.SelectedIndexChanged -= analogIOChannelOutputComboBox_SelectedIndexChanged;
                    analogIOChannelOutputComboBox.SelectedItem = currSystemCh;
                    analogIOChannelOutputComboBox.SelectedIndexChanged += analogIOChannelOutputComboBox_SelectedIndexChanged;
                }
                else
                    analogIOChannelOutputComboBox.SelectedIndex = 0;
            }  
        }
        
        private void HightlightStimChannel(object sender, EventArgs e)
        {
            // Modes other than ChannelOutput and Stimulation draw nothing here, but they still
            // mark the preset unsaved.
            var mode = (AnalogIOMode)analogIOModeComboBox.SelectedValue;
            switch (mode)
            {
                case AnalogIOMode.ChannelOutput:
                {
                    var item = ChCoord.FromString((string)analogIOChannelComboBox.SelectedItem);
                    // A single channel is drawn in the second highlight color, which the designer
                    // sets to yellow.
                    deviceImage.Highlight2Channels(new[] { item });
                    break;
                }
                
                case AnalogIOMode.Stimulation:
                {
                    var item = ChCoord.FromString((string)analogIOChannelComboBox.SelectedItem);
                    // Draws a red edge around the channels that surround the stim channel.
                    var stimSurrChs = ApsMeaChipInfo.NeighborsOfStimChs(item);
                    var rect = ChCoordExtension.SurroundingRect(stimSurrChs);
                    var highlightedArea = Utilities.MeaRectagleToArea(rect,
                                                                  DeviceImage.AreaDrawType.Edge,
                                                                  Color.Red);
                    deviceImage.HighlightArea(new DeviceImage.Area[] { highlightedArea });
                    break;
                }
            }

            if (_areSettingsLoaded)
            {
                ChangeSaveName();
            }
        }

    	/// <summary>
    	/// Handles changes of analog I/O mode.
    	/// </summary>
    	private void analogIOModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    	{
            // Everything is re-enabled and all highlights are cleared first, so nothing from the
            // previous mode remains.
            analogIOChannelPanel.Enabled = true;
            // Re-enables both panels before the switch below, so the mode-specific cases only have
            // to disable what they do not use.
            analogIOTriggerPanel.Enabled = true;
            deviceImage.Highlight2Channels(new ChCoord[0]);
            deviceImage.HighlightArea(new DeviceImage.Area[0]);

    		//Disables analog IO section interaction if "None" selected as AnalogIOMode.
    		switch((AnalogIOMode)analogIOModeComboBox.SelectedValue) {
                    case AnalogIOMode.Off:
                            analogIOChannelPanel.Enabled = false;
                            analogIOTriggerPanel.Enabled = false;
                            analogIOChannelOutputPanel.Enabled = false;
                            break;
                    case AnalogIOMode.AnalogInput:
                            analogIOChannelPanel.Enabled = false;
                            analogIOTriggerPanel.Enabled = false;
                            analogIOChannelOutputPanel.Enabled = true;
                            break;
                    case AnalogIOMode.Stimulation:
                            // The channel panel and the trigger panel share one position.
                            // StimTrigger, CalibrationTrigger and DigitalOutputDev show one of
                            // them by Visible. None and RawTrigger only disable them.
                            analogIOChannelPanel.Visible = true;
                            analogIOTriggerPanel.Visible = false;
                            analogIOChannelComboBox.Items.Clear();
                            // A stim channel is picked from a fixed 4 x 4 grid, not from the chip
                            // layout.
                            analogIOChannelComboBox.Items.AddRange(MeaChip.CreateChsArray(4, 4).Select(c => c.ToLongString("_")).ToArray());
                            // The mode handler cleared all highlights above. Selecting index 0
                            // raises HightlightStimChannel, which then draws the new stim area.
                            analogIOChannelComboBox.SelectedIndex = 0;
                            analogIOChannelOutputPanel.Enabled = true;
                            analogIOChannelLabel.Text = "Stim channel:";
                            break;
                    // Shows only the trigger delay; the channel list keeps whatever items it held
                    // before.
                    case AnalogIOMode.CalibrationTrigger:
                            analogIOChannelPanel.Visible = false;
                            analogIOTriggerPanel.Visible = true;
                            analogIOChannelOutputPanel.Enabled = true;
                            break;
                    case AnalogIOMode.ChannelOutput:
                            analogIOChannelPanel.Visible = true;
                            analogIOTriggerPanel.Visible = false;
                            analogIOChannelOutputPanel.Enabled = false;
                            // The list is filled from the recorded channels before index 0 is
                            // selected. Otherwise the list would be empty or still hold the stim
                            // grid.
                            UpdatePanelFromSelectedClustersAndSameRoiSettings();
                            analogIOChannelComboBox.SelectedIndex = 0;
                            analogIOChannelLabel.Text = "Select Channel:";
                            break;
               }
            
            // Refilling the lists after the mode change restores the channel selections that are
            // still valid.
            if (_areSettingsLoaded)
            {
                UpdatePanelFromSelectedClustersAndSameRoiSettings();
                ChangeSaveName();
            }		
    	}

    	private void hpCutoffFreqNumericUpDown_ValueChanged(object sender, EventArgs e)
    	{
    		// The high-pass cutoff affects noise, so a change here requires noise to be evaluated
    		// again.
    		if (_areSettingsLoaded)
            {
                _noiseIsUpdated = true;
                ChangeSaveName();
            }
    	}

        private void calibrationComboBox_SelectedIndexChanged(object sender, EventArgs e)
    	{
    		// The calibration interval affects noise and the sampling rate.
    		if (_areSettingsLoaded)
            {
                _noiseIsUpdated = true;
                ChangeSaveName();
            }
    	}

    	private void analogIOTriggerDealyNumericUpDown_ValueChanged(object sender, EventArgs e)
    	{
            // The trigger delay marks the preset unsaved but does not set _noiseIsUpdated.
            if (_areSettingsLoaded)
            {
                ChangeSaveName();
            }
    	}

        private void analogIOChannelOutputComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Highlight HP channel
            var val = analogIOChannelOutputComboBox.SelectedItem as string;
            switch (val)
            {
                // A null selection appears while the list is being cleared and refilled, and is
                // ignored.
                case null:
                    break;
                default:
                    // Both the system channel and the analog output channel are highlighted
                    // together.
                    deviceImage.HighlightChannels(GetSelectedChannels());
                    // Rebuilding removes this choice from the system channel list, so the two
                    // lists cannot offer the same channel.
                    UpdatePanelFromSelectedClustersAndSameRoiSettings();
                    if (_areSettingsLoaded)
                        ChangeSaveName();
                    break;
            }
        }

        private void SystemChSelectionChanged(object sender, EventArgs e)
        {
            var val = systemChComboBox.SelectedItem as string;
            switch (val)
            {
                case null:
                    break;
                default:
                    // Highlights the system channel together with the analog output channel.
                    deviceImage.HighlightChannels(GetSelectedChannels());
                    // Rebuilds the lists so that this choice is removed from the analog output
                    // list.
                    UpdatePanelFromSelectedClustersAndSameRoiSettings();
                    if (_areSettingsLoaded)
                        ChangeSaveName();
                    break;
            }
        }

        /// <summary>
        /// This handler is attached only to the auto button. It runs on both transitions of the
        /// pair of buttons.
        /// </summary>
        private void noiseAutoEvalRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (noiseAutoEvalRadioButton.Checked)
            {
                noiseAdjustButton.Enabled = false;
                // While automatic evaluation is on, the peak detection control keeps noise updated
                // itself.
                peakDetectionSettingsControl.NoiseUpdateEnabled = true;
            }
            else
            {
                noiseAdjustButton.Enabled = true;
                peakDetectionSettingsControl.NoiseUpdateEnabled = false;

                // Skipped until the form handle exists, so that selecting manual evaluation during
                // construction opens no dialog.
                if (Created)
                    EvaluateNoise();
            }

            if (_areSettingsLoaded)
            {
                ChangeSaveName();
            }
        }

        private void AdjustNoiseEvaluationClicked(object sender, EventArgs e)
        {
            // Opens the noise dialog again with the settings currently shown.
            EvaluateNoise();
        }

        /// <summary>
        /// Opens the noise dialog with this form hidden. If any noise-relevant setting changed
        /// since the last time, the current settings are applied first.
        /// </summary>
        private void EvaluateNoise()
        {
            // Noise can only be evaluated when at least one ROI records spikes (Spk or RawSpk).
            var rois = GetRois();

            // check that some channels are selected: if not show pop-up and move on
            if (rois.Any(r => r.UserRecType == RecMode.RawSpk || r.UserRecType == RecMode.Spk))
            {
                if (_noiseIsUpdated)
                {
                    // GetAcqSettings is read here and again below, because applying may happen
                    // only when something relevant changed.
                    RecRepControl.SIRec.ApplyAcqSettings(GetAcqSettings(), true);
                    _noiseIsUpdated = false;
                }

                // The form is only hidden, not closed, before the noise dialog opens.
                Hide();

                RecRepControl.SIRec.ShowEvaluateNoiseForm(true, GetAcqSettings());
            }
            else
            {
                MessageForm.Show("No channel is selected for recording spike data!");
                // Falls back to automatic evaluation. This raises the auto button's handler, which
                // disables the Adjust button again.
                noiseAutoEvalRadioButton.Checked = true;
            }
        }

        private void SpikeSettingsChanged(PeakDetectionSettingsControl.SettingsChangedEventArgs e)
        {
        		switch (e.SpikeDetParams.Params.Algorithm)
    			{
    				// No noise evaluation is needed for these algorithms. With the group disabled,
    				// GetAcqSettings stores Disabled.
    				case SpikeDetectionAlgorithm.SaturationDetection:
    				case SpikeDetectionAlgorithm.HardThr:
    					// A disabled group also disables the noise radio buttons and the Adjust
    					// button.
    					noiseEvalGroupBox.Enabled = false;
    					break;
    				default:
    					noiseEvalGroupBox.Enabled = true;
    					break;
    			}

            if (_areSettingsLoaded)
            {
                ChangeSaveName();  
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Closes with Cancel and without raising SettingsChanged.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
            ValidateNewSettings();
            
            // Applies without the first check; the false flag is the one EvaluateNoise does not
            // use.
            RecRepControl.SIRec.ApplyAcqSettings(
                this.GetAcqSettings(), false);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // A failed check leaves the form open, with the warning shown.
            if (ValidateNewSettings())
            {
                Close();
            }
        }

        private bool ValidateNewSettings()
        {
            // Rejects ROI mode with no ROI. Otherwise raises SettingsChanged and sets the dialog
            // result to OK.
            if (recRoisRadioButton.Checked && GetRois().Length == 0)
            {
                MessageForm.Show("You have selected to record by ROI but no ROI has been defined",BWMessageIcon.Warning, BWMessageButtons.OK);
              
                return false;
            }


            // The null test skips raising the event when nothing is subscribed.
            if (SettingsChanged != null)
            {
                SettingsChanged(this, EventArgs.Empty);
            }

            // On a form shown with ShowDialog, setting DialogResult alone closes it.
            DialogResult = DialogResult.OK;
            

            return true;
        }

        #endregion

        /// <summary>
        /// components owns the color menu and the tooltip, which are disposed here together with
        /// the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and attaches their handlers. Handlers can therefore fire during
        /// construction, which is why most of them test _areSettingsLoaded. Several device image
        /// modes set here are replaced in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var colorDef = new ColorDef();
            cancelButton = new Button();
            okButton = new Button();
            noiseEvalGroupBox = new GroupBox();
            noiseAdjustButton = new Button();
            noiseManualEvalRadioButton = new RadioButton();
            noiseAutoEvalRadioButton = new RadioButton();
            applyButton = new Button();
            recSettingsGroupBox = new GroupBox();
            recRoisRadioButton = new RadioButton();
            recFullArrayRadioButton = new RadioButton();
            fullArrayRecTypeComboBox = new ComboBox();
            hpCutOffFreqNumericUpDown = new NumericUpDown();
            hpCutOffFreqLabel = new Label();
            systemChLabel = new Label();
            roiPanel = new Panel();
            deviceImage = new DeviceImage();
            samplingRateLabel = new Label();
            roi4ColorPictureBox = new PictureBox();
            roi3ColorPictureBox = new PictureBox();
            roi2RecTypeComboBox = new ComboBox();
            roi2ColorPictureBox = new PictureBox();
            roi1RadioButton = new RadioButton();
            roi1ColorPictureBox = new PictureBox();
            removeRoi2ChsButton = new Button();
            removeRoi1ChsButton = new Button();
            roi4RecTypeComboBox = new ComboBox();
            roi4RadioButton = new RadioButton();
            roi2RadioButton = new RadioButton();
            roi1RecTypeComboBox = new ComboBox();
            removeRoi4ChsButton = new Button();
            label1 = new Label();
            roi3RecTypeComboBox = new ComboBox();
            removeRoi3ChsButton = new Button();
            samplingRateTextBox = new TextBox();
            roi3RadioButton = new RadioButton();
            systemChComboBox = new ComboBox();
            lightConditionLabel = new Label();
            calibrationComboBox = new ComboBox();
            settingsFlowLayoutPanel = new FlowLayoutPanel();
            recSettingsPanel = new Panel();
            recSettingsBluLineColoredArea = new ColoredArea();
            lockRecSettingsCheckBox = new CheckBox();
            analogIOSettingsPanel = new Panel();
            coloredArea6 = new ColoredArea();
            lockAnalogIOSettingsCheckBox = new CheckBox();
            analogIOSettingsGroupBox = new GroupBox();
            analogIOChannelOutputPanel = new Panel();
            analogIOChannelOutputComboBox = new ComboBox();
            analogIOChannelOutputLabel = new Label();
            analogIOModeComboBox = new ComboBox();
            analogIOModeLabel = new Label();
            analogIOChannelPanel = new Panel();
            analogIOChannelComboBox = new ComboBox();
            analogIOChannelLabel = new Label();
            analogIOTriggerPanel = new Panel();
            analogIOTriggerDealyNumericUpDown = new NumericUpDown();
            analogIOTriggerDelayLabel = new Label();
            noiseEvalPanel = new Panel();
            coloredArea4 = new ColoredArea();
            lockNoiseSettingsCheckBox = new CheckBox();
            peakDetectionSettingsPanel = new Panel();
            lockPeakDetectionSettingsCheckBox = new CheckBox();
            peakDetectionSettingsControl = new PeakDetectionSettingsControl();
            buttonPanel = new Panel();
            lockAllSettingsCheckBox = new CheckBox();
            deleteButton = new Button();
            manageSettingsGroupBox = new GroupBox();
            deleteAllButton = new Button();
            acqSettingsComboBox = new ComboBox();
            lockSelectedLabel = new Label();
            colorPictureBox = new PictureBox();
            saveButton = new Button();
            tableLayoutPanel = new TableLayoutPanel();
            manageSettingsPanel = new Panel();
            coloredArea5 = new ColoredArea();
            coloredArea1 = new ColoredArea();
            colorContextMenuStrip = new ContextMenuStrip(components);
            toolTip1 = new ToolTip(components);
            noiseEvalGroupBox.SuspendLayout();
            recSettingsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(hpCutOffFreqNumericUpDown)).BeginInit();
            roiPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(roi4ColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(roi3ColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(roi2ColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(roi1ColorPictureBox)).BeginInit();
            settingsFlowLayoutPanel.SuspendLayout();
            recSettingsPanel.SuspendLayout();
            analogIOSettingsPanel.SuspendLayout();
            analogIOSettingsGroupBox.SuspendLayout();
            analogIOChannelOutputPanel.SuspendLayout();
            analogIOChannelPanel.SuspendLayout();
            analogIOTriggerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(analogIOTriggerDealyNumericUpDown)).BeginInit();
            noiseEvalPanel.SuspendLayout();
            peakDetectionSettingsPanel.SuspendLayout();
            buttonPanel.SuspendLayout();
            manageSettingsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(colorPictureBox)).BeginInit();
            tableLayoutPanel.SuspendLayout();
            manageSettingsPanel.SuspendLayout();
            SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(305, 3);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 0;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += cancelButton_Click;
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            okButton.Location = new Point(386, 3);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 1;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // noiseEvalGroupBox
            // 
            noiseEvalGroupBox.AutoSize = true;
            noiseEvalGroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            noiseEvalGroupBox.Controls.Add(noiseAdjustButton);
            noiseEvalGroupBox.Controls.Add(noiseManualEvalRadioButton);
            noiseEvalGroupBox.Controls.Add(noiseAutoEvalRadioButton);
            noiseEvalGroupBox.Location = new Point(3, 2);
            noiseEvalGroupBox.Name = "noiseEvalGroupBox";
            noiseEvalGroupBox.Size = new Size(436, 60);
            noiseEvalGroupBox.TabIndex = 43;
            noiseEvalGroupBox.TabStop = false;
            noiseEvalGroupBox.Text = "Noise Evaluation";
            // 
            // noiseAdjustButton
            // 
            noiseAdjustButton.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            noiseAdjustButton.Location = new Point(374, 20);
            noiseAdjustButton.Name = "noiseAdjustButton";
            noiseAdjustButton.Size = new Size(56, 21);
            noiseAdjustButton.TabIndex = 44;
            noiseAdjustButton.Text = "Adjust...";
            noiseAdjustButton.UseVisualStyleBackColor = true;
            noiseAdjustButton.Click += AdjustNoiseEvaluationClicked;
            // 
            // noiseManualEvalRadioButton
            // 
            noiseManualEvalRadioButton.AutoSize = true;
            noiseManualEvalRadioButton.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            noiseManualEvalRadioButton.Location = new Point(188, 22);
            noiseManualEvalRadioButton.Name = "noiseManualEvalRadioButton";
            noiseManualEvalRadioButton.Size = new Size(113, 17);
            noiseManualEvalRadioButton.TabIndex = 36;
            noiseManualEvalRadioButton.TabStop = true;
            noiseManualEvalRadioButton.Text = "Manual Evaluation";
            noiseManualEvalRadioButton.UseVisualStyleBackColor = true;
            // 
            // noiseAutoEvalRadioButton
            // 
            noiseAutoEvalRadioButton.AutoSize = true;
            noiseAutoEvalRadioButton.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            noiseAutoEvalRadioButton.Location = new Point(6, 22);
            noiseAutoEvalRadioButton.Name = "noiseAutoEvalRadioButton";
            noiseAutoEvalRadioButton.Size = new Size(100, 17);
            noiseAutoEvalRadioButton.TabIndex = 35;
            noiseAutoEvalRadioButton.TabStop = true;
            noiseAutoEvalRadioButton.Text = "Auto Evaluation";
            noiseAutoEvalRadioButton.UseVisualStyleBackColor = true;
            noiseAutoEvalRadioButton.CheckedChanged += noiseAutoEvalRadioButton_CheckedChanged;
            // 
            // applyButton
            // 
            applyButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            applyButton.Location = new Point(224, 3);
            applyButton.Name = "applyButton";
            applyButton.Size = new Size(75, 23);
            applyButton.TabIndex = 44;
            applyButton.Text = "Apply";
            applyButton.UseVisualStyleBackColor = true;
            applyButton.Visible = false;
            applyButton.Click += applyButton_Click;
            // 
            // recSettingsGroupBox
            // 
            recSettingsGroupBox.AutoSize = true;
            recSettingsGroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            recSettingsGroupBox.Controls.Add(recRoisRadioButton);
            recSettingsGroupBox.Controls.Add(recFullArrayRadioButton);
            recSettingsGroupBox.Controls.Add(fullArrayRecTypeComboBox);
            recSettingsGroupBox.Controls.Add(hpCutOffFreqNumericUpDown);
            recSettingsGroupBox.Controls.Add(hpCutOffFreqLabel);
            recSettingsGroupBox.Controls.Add(systemChLabel);
            recSettingsGroupBox.Controls.Add(roiPanel);
            recSettingsGroupBox.Controls.Add(systemChComboBox);
            recSettingsGroupBox.Controls.Add(lightConditionLabel);
            recSettingsGroupBox.Controls.Add(calibrationComboBox);
            recSettingsGroupBox.Location = new Point(3, 2);
            recSettingsGroupBox.Name = "recSettingsGroupBox";
            recSettingsGroupBox.Size = new Size(436, 380);
            recSettingsGroupBox.TabIndex = 45;
            recSettingsGroupBox.TabStop = false;
            recSettingsGroupBox.Text = "Recording Settings";
            // 
            // recRoisRadioButton
            // 
            recRoisRadioButton.AutoSize = true;
            recRoisRadioButton.Location = new Point(243, 74);
            recRoisRadioButton.Name = "recRoisRadioButton";
            recRoisRadioButton.Size = new Size(187, 17);
            recRoisRadioButton.TabIndex = 150;
            recRoisRadioButton.TabStop = true;
            recRoisRadioButton.Text = "Record Regions of Interest (ROI's)";
            recRoisRadioButton.UseVisualStyleBackColor = true;
            // 
            // recFullArrayRadioButton
            // 
            recFullArrayRadioButton.AutoSize = true;
            recFullArrayRadioButton.Location = new Point(9, 74);
            recFullArrayRadioButton.Name = "recFullArrayRadioButton";
            recFullArrayRadioButton.Size = new Size(120, 17);
            recFullArrayRadioButton.TabIndex = 149;
            recFullArrayRadioButton.TabStop = true;
            recFullArrayRadioButton.Text = "Record the full array";
            recFullArrayRadioButton.UseVisualStyleBackColor = true;
            recFullArrayRadioButton.CheckedChanged += recFullArrayRadioButton_CheckedChanged;
            // 
            // fullArrayRecTypeComboBox
            // 
            fullArrayRecTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            fullArrayRecTypeComboBox.Font = new Font("Microsoft Sans Serif", 7.25F);
            fullArrayRecTypeComboBox.FormattingEnabled = true;
            fullArrayRecTypeComboBox.Location = new Point(129, 73);
            fullArrayRecTypeComboBox.Name = "fullArrayRecTypeComboBox";
            fullArrayRecTypeComboBox.Size = new Size(98, 21);
            fullArrayRecTypeComboBox.TabIndex = 145;
            fullArrayRecTypeComboBox.SelectedIndexChanged += fullArrayRecTypeComboBox_SelectedIndexChanged;
            // 
            // hpCutOffFreqNumericUpDown
            // 
            hpCutOffFreqNumericUpDown.DecimalPlaces = 1;
            hpCutOffFreqNumericUpDown.Location = new Point(170, 47);
            hpCutOffFreqNumericUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            hpCutOffFreqNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            hpCutOffFreqNumericUpDown.Name = "hpCutOffFreqNumericUpDown";
            hpCutOffFreqNumericUpDown.Size = new Size(57, 20);
            hpCutOffFreqNumericUpDown.TabIndex = 148;
            hpCutOffFreqNumericUpDown.Value = new decimal(new int[] { 5, 0, 0, 65536 });
            hpCutOffFreqNumericUpDown.Visible = false;
            hpCutOffFreqNumericUpDown.ValueChanged += hpCutoffFreqNumericUpDown_ValueChanged;
            // 
            // hpCutOffFreqLabel
            // 
            hpCutOffFreqLabel.AutoSize = true;
            hpCutOffFreqLabel.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            hpCutOffFreqLabel.Location = new Point(6, 49);
            hpCutOffFreqLabel.Name = "hpCutOffFreqLabel";
            hpCutOffFreqLabel.Size = new Size(158, 13);
            hpCutOffFreqLabel.TabIndex = 147;
            hpCutOffFreqLabel.Text = "High-pass filter (cut-off freq.) [Hz]";
            hpCutOffFreqLabel.Visible = false;
            // 
            // systemChLabel
            // 
            systemChLabel.AutoSize = true;
            systemChLabel.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            systemChLabel.Location = new Point(233, 24);
            systemChLabel.Name = "systemChLabel";
            systemChLabel.Size = new Size(117, 13);
            systemChLabel.TabIndex = 146;
            systemChLabel.Text = "System channel output:";
            // 
            // roiPanel
            // 
            roiPanel.Controls.Add(deviceImage);
            roiPanel.Controls.Add(samplingRateLabel);
            roiPanel.Controls.Add(roi4ColorPictureBox);
            roiPanel.Controls.Add(roi3ColorPictureBox);
            roiPanel.Controls.Add(roi2RecTypeComboBox);
            roiPanel.Controls.Add(roi2ColorPictureBox);
            roiPanel.Controls.Add(roi1RadioButton);
            roiPanel.Controls.Add(roi1ColorPictureBox);
            roiPanel.Controls.Add(removeRoi2ChsButton);
            roiPanel.Controls.Add(removeRoi1ChsButton);
            roiPanel.Controls.Add(roi4RecTypeComboBox);
            roiPanel.Controls.Add(roi4RadioButton);
            roiPanel.Controls.Add(roi2RadioButton);
            roiPanel.Controls.Add(roi1RecTypeComboBox);
            roiPanel.Controls.Add(removeRoi4ChsButton);
            roiPanel.Controls.Add(label1);
            roiPanel.Controls.Add(roi3RecTypeComboBox);
            roiPanel.Controls.Add(removeRoi3ChsButton);
            roiPanel.Controls.Add(samplingRateTextBox);
            roiPanel.Controls.Add(roi3RadioButton);
            roiPanel.Location = new Point(6, 101);
            roiPanel.Name = "roiPanel";
            roiPanel.Size = new Size(420, 260);
            roiPanel.TabIndex = 46;
            // 
            // deviceImage
            // 
            deviceImage.ChannelsNumbersMapping = DeviceImage.ChannelsNumbersMappings.UserDefined;
            deviceImage.ChSelectionMode = DeviceImage.ChannelSelectionMode.Full;
            deviceImage.ChsSelectionCustomRank = 2;
            deviceImage.ClusterDefinitionMode = DeviceImage.ClusterDefinitionModes.Free;
            deviceImage.Clusters = new ICluster[0];
            colorDef.ExpFactor = 50D;
            colorDef.IsExp = false;
            deviceImage.ColorDef = colorDef;
            deviceImage.Cursor = Cursors.Hand;
            deviceImage.Highlight2ChColor = Color.Yellow;
            deviceImage.HighlightChColor = Color.Yellow;
            deviceImage.HighlightZOrderAboveSelection = true;
            deviceImage.Location = new Point(0, 2);
            deviceImage.Margin = new Padding(4, 5, 4, 5);
            deviceImage.MaximumDisplayedValue = 0D;
            deviceImage.MinimumDisplayedValue = 0D;
            deviceImage.Name = "deviceImage";
            deviceImage.NumberOfColumns = 64;
            deviceImage.NumberOfRows = 64;
            deviceImage.Size = new Size(257, 257);
            deviceImage.TabIndex = 145;
            deviceImage.UserMode = DeviceImage.UserModes.DeviceLayoutDefinition;
            // 
            // samplingRateLabel
            // 
            samplingRateLabel.AutoSize = true;
            samplingRateLabel.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            samplingRateLabel.Location = new Point(265, 230);
            samplingRateLabel.Name = "samplingRateLabel";
            samplingRateLabel.Size = new Size(80, 13);
            samplingRateLabel.TabIndex = 35;
            samplingRateLabel.Text = "Sampling Freq.:";
            // 
            // roi4ColorPictureBox
            // 
            roi4ColorPictureBox.BackColor = Color.Blue;
            roi4ColorPictureBox.BorderStyle = BorderStyle.FixedSingle;
            roi4ColorPictureBox.Cursor = Cursors.Hand;
            roi4ColorPictureBox.Location = new Point(401, 177);
            roi4ColorPictureBox.Name = "roi4ColorPictureBox";
            roi4ColorPictureBox.Size = new Size(18, 18);
            roi4ColorPictureBox.TabIndex = 144;
            roi4ColorPictureBox.TabStop = false;
            roi4ColorPictureBox.EnabledChanged += EnabledChangedItems;
            roi4ColorPictureBox.Click += ChangeColor4_Click;
            // 
            // roi3ColorPictureBox
            // 
            roi3ColorPictureBox.BackColor = Color.Blue;
            roi3ColorPictureBox.BorderStyle = BorderStyle.FixedSingle;
            roi3ColorPictureBox.Cursor = Cursors.Hand;
            roi3ColorPictureBox.Location = new Point(401, 127);
            roi3ColorPictureBox.Name = "roi3ColorPictureBox";
            roi3ColorPictureBox.Size = new Size(18, 18);
            roi3ColorPictureBox.TabIndex = 143;
            roi3ColorPictureBox.TabStop = false;
            roi3ColorPictureBox.EnabledChanged += EnabledChangedItems;
            roi3ColorPictureBox.Click += ChangeColor3_Click;
            // 
            // roi2RecTypeComboBox
            // 
            roi2RecTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            roi2RecTypeComboBox.Font = new Font("Microsoft Sans Serif", 7.25F);
            roi2RecTypeComboBox.FormattingEnabled = true;
            roi2RecTypeComboBox.Location = new Point(297, 75);
            roi2RecTypeComboBox.Name = "roi2RecTypeComboBox";
            roi2RecTypeComboBox.Size = new Size(98, 21);
            roi2RecTypeComboBox.TabIndex = 130;
            roi2RecTypeComboBox.SelectedIndexChanged += roi2RecTypeComboBoxChanged;
            // 
            // roi2ColorPictureBox
            // 
            roi2ColorPictureBox.BackColor = Color.Blue;
            roi2ColorPictureBox.BorderStyle = BorderStyle.FixedSingle;
            roi2ColorPictureBox.Cursor = Cursors.Hand;
            roi2ColorPictureBox.Location = new Point(401, 77);
            roi2ColorPictureBox.Name = "roi2ColorPictureBox";
            roi2ColorPictureBox.Size = new Size(18, 18);
            roi2ColorPictureBox.TabIndex = 142;
            roi2ColorPictureBox.TabStop = false;
            roi2ColorPictureBox.EnabledChanged += EnabledChangedItems;
            roi2ColorPictureBox.Click += ChangeColor2_Click;
            // 
            // roi1RadioButton
            // 
            roi1RadioButton.AutoSize = true;
            roi1RadioButton.Font = new Font("Microsoft Sans Serif", 7.25F);
            roi1RadioButton.Location = new Point(269, 1);
            roi1RadioButton.Name = "roi1RadioButton";
            roi1RadioButton.Size = new Size(52, 17);
            roi1RadioButton.TabIndex = 128;
            roi1RadioButton.TabStop = true;
            roi1RadioButton.Text = "ROI 1";
            roi1RadioButton.UseVisualStyleBackColor = true;
            roi1RadioButton.CheckedChanged += roiRadioButtonChanged;
            // 
            // roi1ColorPictureBox
            // 
            roi1ColorPictureBox.BackColor = Color.Blue;
            roi1ColorPictureBox.BorderStyle = BorderStyle.FixedSingle;
            roi1ColorPictureBox.Cursor = Cursors.AppStarting;
            roi1ColorPictureBox.Location = new Point(401, 23);
            roi1ColorPictureBox.Name = "roi1ColorPictureBox";
            roi1ColorPictureBox.Size = new Size(18, 18);
            roi1ColorPictureBox.TabIndex = 141;
            roi1ColorPictureBox.TabStop = false;
            roi1ColorPictureBox.EnabledChanged += EnabledChangedItems;
            roi1ColorPictureBox.Click += ChangeColor_Click;
            // 
            // removeRoi2ChsButton
            // 
            removeRoi2ChsButton.Font = new Font("Microsoft Sans Serif", 7.25F);
            removeRoi2ChsButton.Image = CybeNix.Properties.Resources.fxe;
            removeRoi2ChsButton.Location = new Point(268, 74);
            removeRoi2ChsButton.Name = "roi2RemoveButton";
            removeRoi2ChsButton.Size = new Size(23, 23);
            removeRoi2ChsButton.TabIndex = 131;
            removeRoi2ChsButton.UseVisualStyleBackColor = true;
            removeRoi2ChsButton.Click += removeRoi2ChsButton_Click;
            // 
            // removeRoi1ChsButton
            // 
            removeRoi1ChsButton.Font = new Font("Microsoft Sans Serif", 7.25F);
            removeRoi1ChsButton.Image = CybeNix.Properties.Resources.fxe;
            removeRoi1ChsButton.Location = new Point(268, 21);
            removeRoi1ChsButton.Name = "roi1RemoveButton";
            removeRoi1ChsButton.Size = new Size(23, 23);
            removeRoi1ChsButton.TabIndex = 127;
            removeRoi1ChsButton.UseVisualStyleBackColor = true;
            removeRoi1ChsButton.Click += removeRoi1ChsButton_Click;
            // 
            // roi4RecTypeComboBox
            // 
            roi4RecTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            roi4RecTypeComboBox.Font = new Font("Microsoft Sans Serif", 7.25F);
            roi4RecTypeComboBox.FormattingEnabled = true;
            roi4RecTypeComboBox.Location = new Point(297, 176);
            roi4RecTypeComboBox.Name = "roi4RecTypeComboBox";
            roi4RecTypeComboBox.Size = new Size(98, 21);
            roi4RecTypeComboBox.TabIndex = 138;
            roi4RecTypeComboBox.SelectedIndexChanged += roi4RecTypeComboBoxChanged;
            // 
            // roi4RadioButton
            // 
            roi4RadioButton.AutoSize = true;
            roi4RadioButton.Font = new Font("Microsoft Sans Serif", 7.25F);
            roi4RadioButton.Location = new Point(269, 154);
            roi4RadioButton.Name = "roi4RadioButton";
            roi4RadioButton.Size = new Size(52, 17);
            roi4RadioButton.TabIndex = 140;
            roi4RadioButton.TabStop = true;
            roi4RadioButton.Text = "ROI 4";
            roi4RadioButton.UseVisualStyleBackColor = true;
            roi4RadioButton.CheckedChanged += roiRadioButtonChanged;
            roi4RadioButton.EnabledChanged += roiRadioButtonEnabledChanged2;
            // 
            // roi2RadioButton
            // 
            roi2RadioButton.AutoSize = true;
            roi2RadioButton.Font = new Font("Microsoft Sans Serif", 7.25F);
            roi2RadioButton.Location = new Point(269, 54);
            roi2RadioButton.Name = "roi2RadioButton";
            roi2RadioButton.Size = new Size(52, 17);
            roi2RadioButton.TabIndex = 132;
            roi2RadioButton.TabStop = true;
            roi2RadioButton.Text = "ROI 2";
            roi2RadioButton.UseVisualStyleBackColor = true;
            roi2RadioButton.CheckedChanged += roiRadioButtonChanged;
            roi2RadioButton.EnabledChanged += roiRadioButtonEnabledChanged;
            // 
            // roi1RecTypeComboBox
            // 
            roi1RecTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            roi1RecTypeComboBox.Font = new Font("Microsoft Sans Serif", 7.25F);
            roi1RecTypeComboBox.FormattingEnabled = true;
            roi1RecTypeComboBox.Location = new Point(297, 22);
            roi1RecTypeComboBox.Name = "roi1RecTypeComboBox";
            roi1RecTypeComboBox.Size = new Size(98, 21);
            roi1RecTypeComboBox.TabIndex = 126;
            roi1RecTypeComboBox.SelectedIndexChanged += roi1RecTypeComboBoxChanged;
            // 
            // removeRoi4ChsButton
            // 
            removeRoi4ChsButton.Font = new Font("Microsoft Sans Serif", 7.25F);
            removeRoi4ChsButton.Image = CybeNix.Properties.Resources.fxe;
            removeRoi4ChsButton.Location = new Point(268, 174);
            removeRoi4ChsButton.Name = "roi4RemoveButton";
            removeRoi4ChsButton.Size = new Size(23, 23);
            removeRoi4ChsButton.TabIndex = 139;
            removeRoi4ChsButton.UseVisualStyleBackColor = true;
            removeRoi4ChsButton.Click += removeRoi4ChsButton_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            label1.Location = new Point(402, 230);
            label1.Name = "label1";
            label1.Size = new Size(19, 13);
            label1.TabIndex = 40;
            label1.Text = "Hz";
            // 
            // roi3RecTypeComboBox
            // 
            roi3RecTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            roi3RecTypeComboBox.Font = new Font("Microsoft Sans Serif", 7.25F);
            roi3RecTypeComboBox.FormattingEnabled = true;
            roi3RecTypeComboBox.Location = new Point(297, 125);
            roi3RecTypeComboBox.Name = "roi3RecTypeComboBox";
            roi3RecTypeComboBox.Size = new Size(98, 21);
            roi3RecTypeComboBox.TabIndex = 134;
            roi3RecTypeComboBox.SelectedIndexChanged += roi3RecTypeComboBoxChanged;
            // 
            // removeRoi3ChsButton
            // 
            removeRoi3ChsButton.Font = new Font("Microsoft Sans Serif", 7.25F);
            removeRoi3ChsButton.Image = CybeNix.Properties.Resources.fxe;
            removeRoi3ChsButton.Location = new Point(268, 124);
            removeRoi3ChsButton.Name = "roi3RemoveButton";
            removeRoi3ChsButton.Size = new Size(23, 23);
            removeRoi3ChsButton.TabIndex = 135;
            removeRoi3ChsButton.UseVisualStyleBackColor = true;
            removeRoi3ChsButton.Click += removeRoi3ChsButton_Click;
            // 
            // samplingRateTextBox
            // 
            samplingRateTextBox.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            samplingRateTextBox.Location = new Point(349, 229);
            samplingRateTextBox.Name = "samplingRateTextBox";
            samplingRateTextBox.ReadOnly = true;
            samplingRateTextBox.Size = new Size(53, 18);
            samplingRateTextBox.TabIndex = 37;
            // 
            // roi3RadioButton
            // 
            roi3RadioButton.AutoSize = true;
            roi3RadioButton.Font = new Font("Microsoft Sans Serif", 7.25F);
            roi3RadioButton.Location = new Point(269, 104);
            roi3RadioButton.Name = "roi3RadioButton";
            roi3RadioButton.Size = new Size(52, 17);
            roi3RadioButton.TabIndex = 136;
            roi3RadioButton.TabStop = true;
            roi3RadioButton.Text = "ROI 3";
            roi3RadioButton.UseVisualStyleBackColor = true;
            roi3RadioButton.CheckedChanged += roiRadioButtonChanged;
            roi3RadioButton.EnabledChanged += roiRadioButtonEnabledChanged1;
            // 
            // systemChComboBox
            // 
            systemChComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            systemChComboBox.Font = new Font("Microsoft Sans Serif", 7.25F);
            systemChComboBox.FormattingEnabled = true;
            systemChComboBox.Location = new Point(356, 21);
            systemChComboBox.Name = "systemChComboBox";
            systemChComboBox.Size = new Size(73, 21);
            systemChComboBox.TabIndex = 145;
            systemChComboBox.SelectedIndexChanged += SystemChSelectionChanged;
            // 
            // lightConditionLabel
            // 
            lightConditionLabel.AutoSize = true;
            lightConditionLabel.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            lightConditionLabel.Location = new Point(6, 25);
            lightConditionLabel.Name = "lightConditionLabel";
            lightConditionLabel.Size = new Size(83, 13);
            lightConditionLabel.TabIndex = 44;
            lightConditionLabel.Text = "Light conditions:";
            // 
            // calibrationComboBox
            // 
            calibrationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            calibrationComboBox.FormattingEnabled = true;
            calibrationComboBox.Location = new Point(95, 21);
            calibrationComboBox.Name = "calibrationComboBox";
            calibrationComboBox.Size = new Size(132, 21);
            calibrationComboBox.TabIndex = 43;
            calibrationComboBox.SelectedIndexChanged += calibrationComboBox_SelectedIndexChanged;
            // 
            // settingsFlowLayoutPanel
            // 
            settingsFlowLayoutPanel.AutoScroll = true;
            settingsFlowLayoutPanel.AutoScrollMinSize = new Size(0, 300);
            settingsFlowLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            settingsFlowLayoutPanel.Controls.Add(recSettingsPanel);
            settingsFlowLayoutPanel.Controls.Add(analogIOSettingsPanel);
            settingsFlowLayoutPanel.Controls.Add(noiseEvalPanel);
            settingsFlowLayoutPanel.Controls.Add(peakDetectionSettingsPanel);
            settingsFlowLayoutPanel.Dock = DockStyle.Fill;
            settingsFlowLayoutPanel.FlowDirection = FlowDirection.TopDown;
            settingsFlowLayoutPanel.Location = new Point(3, 63);
            settingsFlowLayoutPanel.Name = "settingsFlowLayoutPanel";
            settingsFlowLayoutPanel.Size = new Size(483, 656);
            settingsFlowLayoutPanel.TabIndex = 46;
            settingsFlowLayoutPanel.WrapContents = false;
            // 
            // recSettingsPanel
            // 
            recSettingsPanel.AutoSize = true;
            recSettingsPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            recSettingsPanel.Controls.Add(recSettingsBluLineColoredArea);
            recSettingsPanel.Controls.Add(lockRecSettingsCheckBox);
            recSettingsPanel.Controls.Add(recSettingsGroupBox);
            recSettingsPanel.Location = new Point(3, 3);
            recSettingsPanel.Name = "recSettingsPanel";
            recSettingsPanel.Size = new Size(458, 386);
            recSettingsPanel.TabIndex = 48;
            // 
            // recSettingsBluLineColoredArea
            // 
            recSettingsBluLineColoredArea.BackColor = Color.DeepSkyBlue;
            recSettingsBluLineColoredArea.Location = new Point(448, 20);
            recSettingsBluLineColoredArea.Margin = new Padding(4, 5, 4, 5);
            recSettingsBluLineColoredArea.Name = "recSettingsBluLineColoredArea";
            recSettingsBluLineColoredArea.Size = new Size(1, 361);
            recSettingsBluLineColoredArea.TabIndex = 157;
            // 
            // lockRecSettingsCheckBox
            // 
            lockRecSettingsCheckBox.AutoSize = true;
            lockRecSettingsCheckBox.FlatStyle = FlatStyle.Flat;
            lockRecSettingsCheckBox.ForeColor = Color.DeepSkyBlue;
            lockRecSettingsCheckBox.Location = new Point(443, 3);
            lockRecSettingsCheckBox.Name = "lockRecSettingsCheckBox";
            lockRecSettingsCheckBox.Size = new Size(12, 11);
            lockRecSettingsCheckBox.TabIndex = 49;
            lockRecSettingsCheckBox.UseVisualStyleBackColor = true;
            lockRecSettingsCheckBox.CheckedChanged += LockAnyCheckBoxChanged;
            // 
            // analogIOSettingsPanel
            // 
            analogIOSettingsPanel.AutoSize = true;
            analogIOSettingsPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            analogIOSettingsPanel.Controls.Add(coloredArea6);
            analogIOSettingsPanel.Controls.Add(lockAnalogIOSettingsCheckBox);
            analogIOSettingsPanel.Controls.Add(analogIOSettingsGroupBox);
            analogIOSettingsPanel.Location = new Point(3, 395);
            analogIOSettingsPanel.Name = "analogIOSettingsPanel";
            analogIOSettingsPanel.Size = new Size(458, 103);
            analogIOSettingsPanel.TabIndex = 48;
            // 
            // coloredArea6
            // 
            coloredArea6.BackColor = Color.DeepSkyBlue;
            coloredArea6.Location = new Point(448, 21);
            coloredArea6.Margin = new Padding(4, 5, 4, 5);
            coloredArea6.Name = "coloredArea6";
            coloredArea6.Size = new Size(1, 53);
            coloredArea6.TabIndex = 156;
            // 
            // lockAnalogIOSettingsCheckBox
            // 
            lockAnalogIOSettingsCheckBox.AutoSize = true;
            lockAnalogIOSettingsCheckBox.FlatStyle = FlatStyle.Flat;
            lockAnalogIOSettingsCheckBox.ForeColor = Color.DeepSkyBlue;
            lockAnalogIOSettingsCheckBox.Location = new Point(443, 3);
            lockAnalogIOSettingsCheckBox.Name = "lockAnalogIOSettingsCheckBox";
            lockAnalogIOSettingsCheckBox.Size = new Size(12, 11);
            lockAnalogIOSettingsCheckBox.TabIndex = 50;
            lockAnalogIOSettingsCheckBox.UseVisualStyleBackColor = true;
            lockAnalogIOSettingsCheckBox.CheckedChanged += LockAnyCheckBoxChanged;
            // 
            // analogIOSettingsGroupBox
            // 
            analogIOSettingsGroupBox.AutoSize = true;
            analogIOSettingsGroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            analogIOSettingsGroupBox.Controls.Add(analogIOChannelOutputPanel);
            analogIOSettingsGroupBox.Controls.Add(analogIOModeComboBox);
            analogIOSettingsGroupBox.Controls.Add(analogIOModeLabel);
            analogIOSettingsGroupBox.Controls.Add(analogIOChannelPanel);
            analogIOSettingsGroupBox.Controls.Add(analogIOTriggerPanel);
            analogIOSettingsGroupBox.Location = new Point(3, 2);
            analogIOSettingsGroupBox.Name = "analogIOSettingsGroupBox";
            analogIOSettingsGroupBox.Size = new Size(435, 98);
            analogIOSettingsGroupBox.TabIndex = 47;
            analogIOSettingsGroupBox.TabStop = false;
            analogIOSettingsGroupBox.Text = "Analog I/O";
            // 
            // analogIOChannelOutputPanel
            // 
            analogIOChannelOutputPanel.Controls.Add(analogIOChannelOutputComboBox);
            analogIOChannelOutputPanel.Controls.Add(analogIOChannelOutputLabel);
            analogIOChannelOutputPanel.Location = new Point(258, 51);
            analogIOChannelOutputPanel.Name = "analogIOChannelOutputPanel";
            analogIOChannelOutputPanel.Size = new Size(171, 28);
            analogIOChannelOutputPanel.TabIndex = 153;
            // 
            // analogIOChannelOutputComboBox
            // 
            analogIOChannelOutputComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            analogIOChannelOutputComboBox.Font = new Font("Microsoft Sans Serif", 7.25F);
            analogIOChannelOutputComboBox.FormattingEnabled = true;
            analogIOChannelOutputComboBox.Location = new Point(98, 6);
            analogIOChannelOutputComboBox.Name = "analogIOChannelOutputComboBox";
            analogIOChannelOutputComboBox.Size = new Size(73, 21);
            analogIOChannelOutputComboBox.TabIndex = 151;
            analogIOChannelOutputComboBox.SelectedIndexChanged += analogIOChannelOutputComboBox_SelectedIndexChanged;
            // 
            // analogIOChannelOutputLabel
            // 
            analogIOChannelOutputLabel.AutoSize = true;
            analogIOChannelOutputLabel.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            analogIOChannelOutputLabel.Location = new Point(11, 9);
            analogIOChannelOutputLabel.Name = "analogIOChannelOutputLabel";
            analogIOChannelOutputLabel.Size = new Size(82, 13);
            analogIOChannelOutputLabel.TabIndex = 152;
            analogIOChannelOutputLabel.Text = "Channel output:";
            // 
            // analogIOModeComboBox
            // 
            analogIOModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            analogIOModeComboBox.FormattingEnabled = true;
            analogIOModeComboBox.Location = new Point(49, 30);
            analogIOModeComboBox.Name = "analogIOModeComboBox";
            analogIOModeComboBox.Size = new Size(201, 21);
            analogIOModeComboBox.TabIndex = 0;
            analogIOModeComboBox.SelectedIndexChanged += analogIOModeComboBox_SelectedIndexChanged;
            // 
            // analogIOModeLabel
            // 
            analogIOModeLabel.AutoSize = true;
            analogIOModeLabel.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            analogIOModeLabel.Location = new Point(6, 33);
            analogIOModeLabel.Name = "analogIOModeLabel";
            analogIOModeLabel.Size = new Size(37, 13);
            analogIOModeLabel.TabIndex = 45;
            analogIOModeLabel.Text = "Mode:";
            // 
            // analogIOChannelPanel
            // 
            analogIOChannelPanel.Controls.Add(analogIOChannelComboBox);
            analogIOChannelPanel.Controls.Add(analogIOChannelLabel);
            analogIOChannelPanel.Location = new Point(258, 19);
            analogIOChannelPanel.Name = "analogIOChannelPanel";
            analogIOChannelPanel.Size = new Size(171, 33);
            analogIOChannelPanel.TabIndex = 48;
            // 
            // analogIOChannelComboBox
            // 
            analogIOChannelComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            analogIOChannelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            analogIOChannelComboBox.Font = new Font("Microsoft Sans Serif", 7.25F);
            analogIOChannelComboBox.FormattingEnabled = true;
            analogIOChannelComboBox.Location = new Point(97, 11);
            analogIOChannelComboBox.Name = "analogIOChannelComboBox";
            analogIOChannelComboBox.Size = new Size(73, 21);
            analogIOChannelComboBox.TabIndex = 146;
            analogIOChannelComboBox.SelectedIndexChanged += HightlightStimChannel;
            // 
            // analogIOChannelLabel
            // 
            analogIOChannelLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            analogIOChannelLabel.AutoSize = true;
            analogIOChannelLabel.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            analogIOChannelLabel.Location = new Point(10, 14);
            analogIOChannelLabel.Name = "analogIOChannelLabel";
            analogIOChannelLabel.Size = new Size(81, 13);
            analogIOChannelLabel.TabIndex = 46;
            analogIOChannelLabel.Text = "Select Channel:";
            // 
            // analogIOTriggerPanel
            // 
            analogIOTriggerPanel.Controls.Add(analogIOTriggerDealyNumericUpDown);
            analogIOTriggerPanel.Controls.Add(analogIOTriggerDelayLabel);
            analogIOTriggerPanel.Location = new Point(256, 19);
            analogIOTriggerPanel.Name = "analogIOTriggerPanel";
            analogIOTriggerPanel.Size = new Size(173, 33);
            analogIOTriggerPanel.TabIndex = 49;
            // 
            // analogIOTriggerDealyNumericUpDown
            // 
            analogIOTriggerDealyNumericUpDown.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            analogIOTriggerDealyNumericUpDown.DecimalPlaces = 1;
            analogIOTriggerDealyNumericUpDown.Location = new Point(116, 11);
            analogIOTriggerDealyNumericUpDown.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            analogIOTriggerDealyNumericUpDown.Name = "analogIOTriggerDealyNumericUpDown";
            analogIOTriggerDealyNumericUpDown.Size = new Size(57, 20);
            analogIOTriggerDealyNumericUpDown.TabIndex = 149;
            analogIOTriggerDealyNumericUpDown.Value = new decimal(new int[] { 5, 0, 0, 65536 });
            analogIOTriggerDealyNumericUpDown.ValueChanged += analogIOTriggerDealyNumericUpDown_ValueChanged;
            // 
            // analogIOTriggerDelayLabel
            // 
            analogIOTriggerDelayLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            analogIOTriggerDelayLabel.AutoSize = true;
            analogIOTriggerDelayLabel.Font = new Font("Microsoft Sans Serif", 7.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            analogIOTriggerDelayLabel.Location = new Point(-1, 14);
            analogIOTriggerDelayLabel.Name = "analogIOTriggerDelayLabel";
            analogIOTriggerDelayLabel.Size = new Size(111, 13);
            analogIOTriggerDelayLabel.TabIndex = 46;
            analogIOTriggerDelayLabel.Text = "Calibration Delay [ms]:";
            // 
            // noiseEvalPanel
            // 
            noiseEvalPanel.AutoSize = true;
            noiseEvalPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            noiseEvalPanel.Controls.Add(coloredArea4);
            noiseEvalPanel.Controls.Add(lockNoiseSettingsCheckBox);
            noiseEvalPanel.Controls.Add(noiseEvalGroupBox);
            noiseEvalPanel.Location = new Point(3, 504);
            noiseEvalPanel.Name = "noiseEvalPanel";
            noiseEvalPanel.Size = new Size(458, 67);
            noiseEvalPanel.TabIndex = 48;
            // 
            // coloredArea4
            // 
            coloredArea4.BackColor = Color.DeepSkyBlue;
            coloredArea4.Location = new Point(448, 20);
            coloredArea4.Margin = new Padding(4, 5, 4, 5);
            coloredArea4.Name = "coloredArea4";
            coloredArea4.Size = new Size(1, 42);
            coloredArea4.TabIndex = 155;
            // 
            // lockNoiseSettingsCheckBox
            // 
            lockNoiseSettingsCheckBox.AutoSize = true;
            lockNoiseSettingsCheckBox.FlatStyle = FlatStyle.Flat;
            lockNoiseSettingsCheckBox.ForeColor = Color.DeepSkyBlue;
            lockNoiseSettingsCheckBox.Location = new Point(443, 3);
            lockNoiseSettingsCheckBox.Name = "lockNoiseSettingsCheckBox";
            lockNoiseSettingsCheckBox.Size = new Size(12, 11);
            lockNoiseSettingsCheckBox.TabIndex = 51;
            lockNoiseSettingsCheckBox.UseVisualStyleBackColor = true;
            lockNoiseSettingsCheckBox.CheckedChanged += LockAnyCheckBoxChanged;
            // 
            // peakDetectionSettingsPanel
            // 
            peakDetectionSettingsPanel.Controls.Add(lockPeakDetectionSettingsCheckBox);
            peakDetectionSettingsPanel.Controls.Add(peakDetectionSettingsControl);
            peakDetectionSettingsPanel.Location = new Point(3, 577);
            peakDetectionSettingsPanel.Name = "peakDetectionSettingsPanel";
            peakDetectionSettingsPanel.Size = new Size(460, 147);
            peakDetectionSettingsPanel.TabIndex = 48;
            // 
            // lockPeakDetectionSettingsCheckBox
            // 
            lockPeakDetectionSettingsCheckBox.AutoSize = true;
            lockPeakDetectionSettingsCheckBox.FlatStyle = FlatStyle.Flat;
            lockPeakDetectionSettingsCheckBox.ForeColor = Color.DeepSkyBlue;
            lockPeakDetectionSettingsCheckBox.Location = new Point(443, 3);
            lockPeakDetectionSettingsCheckBox.Name = "lockPeakDetectionSettingsCheckBox";
            lockPeakDetectionSettingsCheckBox.Size = new Size(12, 11);
            lockPeakDetectionSettingsCheckBox.TabIndex = 51;
            lockPeakDetectionSettingsCheckBox.UseVisualStyleBackColor = true;
            lockPeakDetectionSettingsCheckBox.CheckedChanged += LockAnyCheckBoxChanged;
            // 
            // peakDetectionSettingsControl
            // 
            peakDetectionSettingsControl.ArtDetManualEnabled = false;
            peakDetectionSettingsControl.AutoSize = true;
            peakDetectionSettingsControl.Location = new Point(3, -1);
            peakDetectionSettingsControl.Margin = new Padding(4, 5, 4, 5);
            peakDetectionSettingsControl.Name = "peakDetectionSettingsControl";
            peakDetectionSettingsControl.NoiseUpdateEnabled = true;
            peakDetectionSettingsControl.OnlineMode = true;
            peakDetectionSettingsControl.PerformArifactDetection = false;
            peakDetectionSettingsControl.PerformSpikeDetection = false;
            peakDetectionSettingsControl.Size = new Size(440, 149);
            peakDetectionSettingsControl.SpikeDetSubChsSelectionEnabled = true;
            peakDetectionSettingsControl.TabIndex = 8;
            peakDetectionSettingsControl.UserCluster = null;
            peakDetectionSettingsControl.SettingsChanged += new PeakDetectionSettingsControl.SettingsChangedDelegate(SpikeSettingsChanged);
            // 
            // buttonPanel
            // 
            buttonPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonPanel.AutoSize = true;
            buttonPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonPanel.Controls.Add(okButton);
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Controls.Add(applyButton);
            buttonPanel.Location = new Point(3, 725);
            buttonPanel.Name = "buttonPanel";
            buttonPanel.Size = new Size(463, 29);
            buttonPanel.TabIndex = 47;
            // 
            // lockAllSettingsCheckBox
            // 
            lockAllSettingsCheckBox.AutoCheck = false;
            lockAllSettingsCheckBox.AutoSize = true;
            lockAllSettingsCheckBox.FlatStyle = FlatStyle.Flat;
            lockAllSettingsCheckBox.ForeColor = Color.DeepSkyBlue;
            lockAllSettingsCheckBox.Location = new Point(446, 28);
            lockAllSettingsCheckBox.Name = "lockAllSettingsCheckBox";
            lockAllSettingsCheckBox.Size = new Size(12, 11);
            lockAllSettingsCheckBox.TabIndex = 150;
            lockAllSettingsCheckBox.ThreeState = true;
            lockAllSettingsCheckBox.UseVisualStyleBackColor = true;
            lockAllSettingsCheckBox.CheckStateChanged += CheckAllCheckBoxes;
            lockAllSettingsCheckBox.Click += LockAllCheckBoxClicked;
            // 
            // deleteButton
            // 
            deleteButton.AutoSize = true;
            deleteButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            deleteButton.Enabled = false;
            deleteButton.Font = new Font("Microsoft Sans Serif", 7.25F);
            deleteButton.ForeColor = SystemColors.ControlText;
            deleteButton.Image = CybeNix.Properties.Resources.fxe;
            deleteButton.Location = new Point(311, 19);
            deleteButton.Name = "deleteButton";
            deleteButton.Size = new Size(23, 22);
            deleteButton.TabIndex = 151;
            deleteButton.UseVisualStyleBackColor = true;
            deleteButton.Click += DeleteBtnClick;
            // 
            // manageSettingsGroupBox
            // 
            manageSettingsGroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            manageSettingsGroupBox.Controls.Add(deleteAllButton);
            manageSettingsGroupBox.Controls.Add(acqSettingsComboBox);
            manageSettingsGroupBox.Controls.Add(lockSelectedLabel);
            manageSettingsGroupBox.Controls.Add(colorPictureBox);
            manageSettingsGroupBox.Controls.Add(saveButton);
            manageSettingsGroupBox.Controls.Add(deleteButton);
            manageSettingsGroupBox.ForeColor = SystemColors.ControlText;
            manageSettingsGroupBox.Location = new Point(6, 2);
            manageSettingsGroupBox.Name = "manageSettingsGroupBox";
            manageSettingsGroupBox.Size = new Size(435, 51);
            manageSettingsGroupBox.TabIndex = 152;
            manageSettingsGroupBox.TabStop = false;
            manageSettingsGroupBox.Text = "Manage saved Acquisition Settings";
            // 
            // deleteAllButton
            // 
            deleteAllButton.AutoSize = true;
            deleteAllButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            deleteAllButton.Enabled = false;
            deleteAllButton.Font = new Font("Microsoft Sans Serif", 7.25F);
            deleteAllButton.ForeColor = SystemColors.ControlText;
            deleteAllButton.Image = CybeNix.Properties.Resources.fxf;
            deleteAllButton.Location = new Point(335, 19);
            deleteAllButton.Name = "deleteAllButton";
            deleteAllButton.Size = new Size(31, 22);
            deleteAllButton.TabIndex = 159;
            deleteAllButton.UseVisualStyleBackColor = true;
            deleteAllButton.Click += DeleteAllBtnClick;
            // 
            // acqSettingsComboBox
            // 
            acqSettingsComboBox.AutoCompleteMode = AutoCompleteMode.Append;
            acqSettingsComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            acqSettingsComboBox.CausesValidation = false;
            acqSettingsComboBox.FormattingEnabled = true;
            acqSettingsComboBox.Location = new Point(54, 20);
            acqSettingsComboBox.Name = "acqSettingsComboBox";
            acqSettingsComboBox.Size = new Size(253, 21);
            acqSettingsComboBox.TabIndex = 158;
            acqSettingsComboBox.SelectedIndexChanged += acqSettingsComboBox_SelectedIndexChanged;
            acqSettingsComboBox.SelectionChangeCommitted += acqSettingsComboBox_SelectionChangeCommitted;
            acqSettingsComboBox.TextChanged += acqSettingsComboBox_TextChanged;
            // 
            // lockSelectedLabel
            // 
            lockSelectedLabel.AutoSize = true;
            lockSelectedLabel.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            lockSelectedLabel.Location = new Point(368, 24);
            lockSelectedLabel.Name = "lockSelectedLabel";
            lockSelectedLabel.Size = new Size(62, 12);
            lockSelectedLabel.TabIndex = 157;
            lockSelectedLabel.Text = "Lock selected";
            // 
            // colorPictureBox
            // 
            colorPictureBox.BackColor = Color.Blue;
            colorPictureBox.BorderStyle = BorderStyle.FixedSingle;
            colorPictureBox.Cursor = Cursors.Hand;
            colorPictureBox.Location = new Point(32, 21);
            colorPictureBox.Name = "colorPictureBox";
            colorPictureBox.Size = new Size(18, 18);
            colorPictureBox.TabIndex = 155;
            colorPictureBox.TabStop = false;
            colorPictureBox.Click += ColorPictureBoxClick;
            // 
            // saveButton
            // 
            saveButton.AutoSize = true;
            saveButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            saveButton.Enabled = false;
            saveButton.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            saveButton.ForeColor = SystemColors.ControlText;
            saveButton.Image = CybeNix.Properties.Resources.fye;
            saveButton.Location = new Point(6, 18);
            saveButton.Name = "saveButton";
            saveButton.Size = new Size(23, 22);
            saveButton.TabIndex = 153;
            saveButton.UseVisualStyleBackColor = true;
            saveButton.Click += SaveBtnClick;
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.ColumnCount = 1;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel.Controls.Add(manageSettingsPanel, 0, 0);
            tableLayoutPanel.Controls.Add(settingsFlowLayoutPanel, 0, 1);
            tableLayoutPanel.Controls.Add(buttonPanel, 0, 2);
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Location = new Point(0, 0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 3;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
            tableLayoutPanel.Size = new Size(489, 757);
            tableLayoutPanel.TabIndex = 153;
            // 
            // manageSettingsPanel
            // 
            manageSettingsPanel.Controls.Add(coloredArea5);
            manageSettingsPanel.Controls.Add(coloredArea1);
            manageSettingsPanel.Controls.Add(manageSettingsGroupBox);
            manageSettingsPanel.Controls.Add(lockAllSettingsCheckBox);
            manageSettingsPanel.Location = new Point(3, 3);
            manageSettingsPanel.MinimumSize = new Size(464, 60);
            manageSettingsPanel.Name = "manageSettingsPanel";
            manageSettingsPanel.Size = new Size(464, 60);
            manageSettingsPanel.TabIndex = 154;
            // 
            // coloredArea5
            // 
            coloredArea5.BackColor = Color.DeepSkyBlue;
            coloredArea5.Location = new Point(451, 44);
            coloredArea5.Margin = new Padding(4, 5, 4, 5);
            coloredArea5.Name = "coloredArea5";
            coloredArea5.Size = new Size(1, 15);
            coloredArea5.TabIndex = 155;
            // 
            // coloredArea1
            // 
            coloredArea1.BackColor = Color.DeepSkyBlue;
            coloredArea1.Location = new Point(434, 33);
            coloredArea1.Margin = new Padding(4, 5, 4, 5);
            coloredArea1.Name = "coloredArea1";
            coloredArea1.Size = new Size(8, 1);
            coloredArea1.TabIndex = 151;
            // 
            // colorContextMenuStrip
            // 
            colorContextMenuStrip.Name = "contextMenuStrip";
            colorContextMenuStrip.Size = new Size(61, 4);
            // 
            // AcqSettingsForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new Size(489, 757);
            Controls.Add(tableLayoutPanel);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AcqSettingsForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Settings";
            Shown += AcqSettingsForm_Shown;
            noiseEvalGroupBox.ResumeLayout(false);
            noiseEvalGroupBox.PerformLayout();
            recSettingsGroupBox.ResumeLayout(false);
            recSettingsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(hpCutOffFreqNumericUpDown)).EndInit();
            roiPanel.ResumeLayout(false);
            roiPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(roi4ColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(roi3ColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(roi2ColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(roi1ColorPictureBox)).EndInit();
            settingsFlowLayoutPanel.ResumeLayout(false);
            settingsFlowLayoutPanel.PerformLayout();
            recSettingsPanel.ResumeLayout(false);
            recSettingsPanel.PerformLayout();
            analogIOSettingsPanel.ResumeLayout(false);
            analogIOSettingsPanel.PerformLayout();
            analogIOSettingsGroupBox.ResumeLayout(false);
            analogIOSettingsGroupBox.PerformLayout();
            analogIOChannelOutputPanel.ResumeLayout(false);
            analogIOChannelOutputPanel.PerformLayout();
            analogIOChannelPanel.ResumeLayout(false);
            analogIOChannelPanel.PerformLayout();
            analogIOTriggerPanel.ResumeLayout(false);
            analogIOTriggerPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(analogIOTriggerDealyNumericUpDown)).EndInit();
            noiseEvalPanel.ResumeLayout(false);
            noiseEvalPanel.PerformLayout();
            peakDetectionSettingsPanel.ResumeLayout(false);
            peakDetectionSettingsPanel.PerformLayout();
            buttonPanel.ResumeLayout(false);
            manageSettingsGroupBox.ResumeLayout(false);
            manageSettingsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(colorPictureBox)).EndInit();
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            manageSettingsPanel.ResumeLayout(false);
            manageSettingsPanel.PerformLayout();
            ResumeLayout(false);
        }

        #region --- Controls Declaration---

        /// <summary>
        /// Holds the components that need disposing: colorContextMenuStrip and toolTip1.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button cancelButton;
        private Button okButton;
        private PeakDetectionSettingsControl peakDetectionSettingsControl;
        private GroupBox noiseEvalGroupBox;
        private RadioButton noiseManualEvalRadioButton;
        private RadioButton noiseAutoEvalRadioButton;
        private Button applyButton;
        private Button noiseAdjustButton;
        private GroupBox recSettingsGroupBox;
        private ComboBox fullArrayRecTypeComboBox;
        private Label hpCutOffFreqLabel;
        /// <summary>
        /// The maximum is lowered to half the sampling rate each time the rate is computed.
        /// </summary>
        private NumericUpDown hpCutOffFreqNumericUpDown;
        private Label systemChLabel;
        private Label lightConditionLabel;
        private ComboBox calibrationComboBox;
        private FlowLayoutPanel settingsFlowLayoutPanel;
        private Panel recSettingsPanel;
        private Panel noiseEvalPanel;
        private CheckBox lockRecSettingsCheckBox;
        private Panel peakDetectionSettingsPanel;
        private CheckBox lockNoiseSettingsCheckBox;
        private Panel buttonPanel;
        /// <summary>
        /// Three-state with AutoCheck off, so clicks go through LockAllCheckBoxClicked and never
        /// land on Indeterminate directly.
        /// </summary>
        private CheckBox lockAllSettingsCheckBox;
        private Button deleteButton;
        private GroupBox manageSettingsGroupBox;
        private Button deleteAllButton;
        /// <summary>
        /// An editable list, so its Text can hold a name not in the list, the unsaved suffix or the
        /// placeholder. SelectedName and ChangeSaveName work on that text.
        /// </summary>
        private ComboBox acqSettingsComboBox;
        private Label lockSelectedLabel;
        private PictureBox colorPictureBox;
        private Button saveButton;
        private TableLayoutPanel tableLayoutPanel;
        private Panel manageSettingsPanel;
        private ContextMenuStrip colorContextMenuStrip;
        private ToolTip toolTip1;
        /// <summary>
        /// Items are strings: the None entry first, then padded channel names built by
        /// UpdatePanelFromSelectedClustersAndSameRoiSettings.
        /// </summary>
        private ComboBox systemChComboBox;
        private ComboBox analogIOModeComboBox;
        private RadioButton recFullArrayRadioButton;
        private RadioButton recRoisRadioButton;
        private ColoredArea coloredArea1;
        private ColoredArea coloredArea4;
        private ColoredArea coloredArea5;
        private Panel analogIOSettingsPanel;
        private CheckBox lockAnalogIOSettingsCheckBox;
        private GroupBox analogIOSettingsGroupBox;
        /// <summary>
        /// Shared by two modes. In Stimulation it holds the unpadded names of the 4 x 4 grid; in
        /// ChannelOutput it holds padded layout or ROI channel names.
        /// </summary>
        private ComboBox analogIOChannelComboBox;
        private Panel analogIOChannelPanel;
        /// <summary>
        /// Its items mirror systemChComboBox, leaving out the system channel choice.
        /// </summary>
        private ComboBox analogIOChannelOutputComboBox;
        private Label analogIOChannelLabel;
        private Label analogIOModeLabel;
        private Panel analogIOTriggerPanel;
        /// <summary>
        /// One decimal place, with range limits set in InitializeComponent; any value is stored as
        /// the trigger delay.
        /// </summary>
        private NumericUpDown analogIOTriggerDealyNumericUpDown;
        private Label analogIOTriggerDelayLabel;
        private ColoredArea coloredArea6;
        private CheckBox lockPeakDetectionSettingsCheckBox;
        private PictureBox roi1ColorPictureBox;
        private PictureBox roi3ColorPictureBox;
        private ComboBox roi2RecTypeComboBox;
        private PictureBox roi2ColorPictureBox;
        private RadioButton roi1RadioButton;
        private Button removeRoi2ChsButton;
        private Button removeRoi1ChsButton;
        private ComboBox roi4RecTypeComboBox;
        private RadioButton roi4RadioButton;
        private RadioButton roi2RadioButton;
        private Button removeRoi4ChsButton;
        private Label label1;
        private ComboBox roi3RecTypeComboBox;
        private Button removeRoi3ChsButton;
        private TextBox samplingRateTextBox;
        private RadioButton roi3RadioButton;
        private PictureBox roi4ColorPictureBox;
        private ComboBox roi1RecTypeComboBox;
        private Panel roiPanel;
        private Label samplingRateLabel;
        /// <summary>
        /// After GetAndSyncRois it holds exactly four ROI clusters named ROI1 to ROI4, which the
        /// handlers look up by name.
        /// </summary>
        private DeviceImage deviceImage;
        private ColoredArea recSettingsBluLineColoredArea;
        private Label analogIOChannelOutputLabel;
        private Panel analogIOChannelOutputPanel;
        #endregion
    }
}
