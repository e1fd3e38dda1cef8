/*
 * Collects the choices for exporting analysis results: which result items, which channels, which
 * time intervals, the output format, the destination folder, the folder layout and a file-naming
 * pattern. The constructor lists each result item whose base analysis has results, and which has a
 * device if the item needs raw data, then loads earlier choices from
 * UserSettings.Instance.exportResultsSettings. Most handlers write each change straight back to
 * those settings. Items move between availableList and selectedList, and the single highlighted
 * item together with the format decides which option panel shows. Names come from the two naming
 * combos plus tags and are previewed in examplePathLabel with a sample channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.IO;

using CybeNix.Diagnostic;
using CybeNix.DataStorage;
using CybeNix.DataProcessing;
using CybeNix.Configurations;
using CybeNix.Common;
using CybeNix.GUI.UserControls;

namespace CybeNix.GUI.Forms
{
    public partial class ExportResultsForm : Form
    {
        #region Fields

        /// <summary>
        /// Constructor inputs: meaRecInfo gives the chip layout and frame counts, meaResults gives
        /// the analyses present and the peak-detected channels, and a null device hides items that
        /// need raw data.
        /// </summary>
        PhaseInfo phaseInfo;
        MeaResults meaResults;
        MeaRecInfo meaRecInfo;
        Device device;

        /// <summary>
        /// Channels to export. This starts as the layout channels minus the system channels and is
        /// replaced when the channel dialog returns OK.
        /// </summary>
        ChCoord[] selectedChCoords;
        /// <summary>
        /// Null means no intervals are chosen. The interval dialog sets it, and it goes back to
        /// null when intervalsCheck is cleared.
        /// </summary>
        TimeInterval[] timeIntervals;
        ProgressBarForm progressBarForm;
        /// <summary>
        /// Copy of the format combo's index, written in OnFormatChanged. It is volatile, so reads
        /// are not served from a cached value.
        /// </summary>
        volatile int formatIndex;
        /// <summary>
        /// Starts as the main X-axis unit and is replaced by the interval dialog's unit on OK.
        /// </summary>
        TimeUnitMeasures timeUnitMeasure;

        System.ComponentModel.IContainer components;
        Button runButton;
        Button cancelButton;
        GroupBox outputGroup;
        Label folderLabel;
        ComboBox formatCombo;
        ErrorProvider errorProvider;
        Button defineIntervalsButton;
        TextBox destFolderBox;
        Button browseButton;
        Label destLabel;
        Label fileNamingLabel;
        Label examplePathLabel;
        Button selectChsButton;
        CheckBox selectChsCheck;
        Button namingInsertButton;
        /// <summary>
        /// Its Tag holds {SelectionStart, SelectionLength} from the last mouse or key release, and
        /// InsertFieldPlaceholder reads it; namingCombo2 works the same way.
        /// </summary>
        ComboBox namingCombo1;
        /// <summary>
        /// Tag is 0 or 1, set in OnInsertMenuOpen, and picks which naming combo receives the next
        /// placeholder.
        /// </summary>
        ContextMenuStrip insertMenu;
        ToolStripMenuItem insertMenuItem1;
        ToolStripMenuItem insertMenuItem2;
        ToolStripMenuItem insertMenuItem3;
        ToolStripMenuItem insertMenuItem4;
        Label namingHintLabel;
        ComboBox namingCombo2;
        GroupBox layoutGroup;
        GroupBox pathModeGroup;
        RadioButton organizeRadio;
        RadioButton flatRadio;
        Label namingLabel1;
        /// <summary>
        /// The constructor moves this panel into optionsPanel at its origin, on top of
        /// wfOptionsPanel, so at most one of them is meant to show.
        /// </summary>
        Panel tsOptionsPanel;
        Label groupedHintLabel;
        CheckBox groupChsCheck;
        Label chsLabel;
        GroupBox spikeOptionsGroup;
        Label spikeLabel1;
        Label spikeLabel2;
        Label spikeLabel3;
        Panel optionsPanel;
        ListBox availableList;
        ListBox selectedList;
        Button addSelectedButton;
        Button addAllButton;
        Button removeSelectedButton;
        Button removeAllButton;
        CheckBox intervalsCheck;
        Button locateButton;
        RadioButton tsMethodRadio1;
        RadioButton tsMethodRadio2;
        Panel wfOptionsPanel;
        RadioButton wfMethodRadio1;
        RadioButton wfMethodRadio2;
        Label wfLabel;
        TextBox postFramesBox;
        TextBox preFramesBox;
        Label preFramesLabel;
        Label postFramesLabel;
        Label widthLabel;
        NumericUpDown postWidthBox;
        Label postWidthLabel;
        NumericUpDown preWidthBox;
        Label preWidthLabel;
        Panel spikeWaveformPanel;
        Label channelModeLabel;

        #endregion

        #region Properties

        /// <summary>
        /// True if any entry in selectedList, highlighted or not, parses to SpikesTimeStamps. An
        /// empty list gives false.
        /// </summary>
        bool HasInvalidItems
        {
            get
            {
                for (int i = 0; i < selectedList.Items.Count; ++i)
                {
                    if (ParseResultItem((string)selectedList.Items[i]) == ResultItem.SpikesTimeStamps)
                        return true;
                }
                return false;
            }
        }

        #endregion

        #region Initialization

        public ExportResultsForm(
            PhaseInfo phaseInfo, MeaResults meaResults, MeaRecInfo meaRecInfo, Device device)
        {
            this.InitializeComponent();

            // Size for design time.
            this.Size = new Size(605, 567);
            // Mono scales the controls to its font beyond that size: the form grows to hold them.
            this.AutoSize = true;

            // Args.
            this.phaseInfo = phaseInfo;
            this.meaResults = meaResults;
            this.meaRecInfo = meaRecInfo;
            this.device = device;
            // Default channel set. Enumerable.Except also drops duplicates, so each channel
            // appears once.
            selectedChCoords = meaRecInfo.MeaChip.LayoutChs.Except(
                meaRecInfo.MeaChip.SystemChs).ToArray();

            // Available analyses.
            for (int i = 0; i != (int)ResultItem.none; ++i)
            {
                AnalysesType baseAnalysis = ResultAttribute.GetBaseAnaysis((ResultItem)i);
                bool requiresRaw = ResultAttribute.GetWhetherRawIsNeeded((ResultItem)i);

                // The loop runs over every ResultItem value below none, so none serves as the
                // count. An item is listed only if its base analysis has results, and, when it
                // needs raw data, only if a device was passed in.
                if (meaResults.ExistResultsOn(baseAnalysis) && (!requiresRaw || device != null))
                    availableList.Items.Add(ResultAttribute.GetName((ResultItem)i));
            }

            // Panels.
            optionsPanel.Controls.Add(tsOptionsPanel);
            // Both option panels start hidden. UpdatePanelVisibility decides later which one, if
            // any, appears.
            tsOptionsPanel.Location = new Point(0, 0);
            tsOptionsPanel.Visible = false;
            optionsPanel.Controls.Add(wfOptionsPanel);
            wfOptionsPanel.Location = new Point(0, 0);
            wfOptionsPanel.Visible = false;

            groupedHintLabel.Visible = false;

            // Any saved method other than fullMatrix selects the second radio button.
            if (UserSettings.Instance.exportResultsSettings.expMatSpkTsOptions.exportMatSpikesMethod
                == ExportMatSpikesMethod.fullMatrix)
            {
                tsMethodRadio1.Checked = true;
            }
            else
            {
                tsMethodRadio2.Checked = true;
            }

            if (UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.exportMatSpikesMethod
                == ExportMatSpikesMethod.fullMatrix)
            {
                wfMethodRadio1.Checked = true;
            }
            else
            {
                wfMethodRadio2.Checked = true;
            }

            // NumericUpDown throws ArgumentOutOfRangeException if a saved width falls outside the
            // box's Minimum..Maximum range.
            preWidthBox.Value = (decimal)UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PreTsWidth;
            postWidthBox.Value = (decimal)UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PostTsWidth;

            // Export Results.
            groupChsCheck.Checked = UserSettings.Instance.exportResultsSettings.groupChsData;

            // Destination.
            string destFolder = "";
            // The destination is the saved folder if there is one, otherwise the results file's
            // folder, otherwise an empty string.
            if (!String.IsNullOrEmpty(UserSettings.Instance.exportResultsSettings.destfolderPath))
                destFolder = UserSettings.Instance.exportResultsSettings.destfolderPath;
            else if (!String.IsNullOrEmpty(phaseInfo.ResultsFilePath))
                destFolder = Path.GetDirectoryName(phaseInfo.ResultsFilePath);
            destFolderBox.Text = destFolder;
            if (UserSettings.Instance.exportResultsSettings.organizeInFolders)
                organizeRadio.Checked = true;
            else
                flatRadio.Checked = true;
            // selectedList is still empty at this point, so the preview refreshed by this call
            // shows "?".
            UpdateFileNamingLayout();

            // File naming.
            namingCombo1.Items.AddRange(
                UserSettings.Instance.exportResultsSettings.fileNaming1Strings.ToArray());
            // SelectedIndex must be -1 or a valid index, so a saved index past the loaded strings
            // throws ArgumentOutOfRangeException.
            namingCombo1.SelectedIndex =
                UserSettings.Instance.exportResultsSettings.fileNaming1StringSelectedIndex;
            namingCombo2.Items.AddRange(
                UserSettings.Instance.exportResultsSettings.fileNaming2Strings.ToArray());
            // The index is skipped on an empty list, because any value other than -1 would throw
            // there.
            if (namingCombo2.Items.Count != 0)
            {
                namingCombo2.SelectedIndex =
                    UserSettings.Instance.exportResultsSettings.fileNaming2StringSelectedIndex;
            }

            // ExportFormat.
            for (int ef = 0; ef != (int)ExportResultsFormat.None; ++ef)
            {
                // Formats are added in enum order up to None, so a combo index equals its
                // ExportResultsFormat value; the code casts between the two in several places.
                formatCombo.Items.Add(
                    InfoAttribute.GetText((ExportResultsFormat)ef));
            }
            formatCombo.SelectedIndex = (int)UserSettings.Instance.exportResultsSettings.exportResultsFormat;

            timeUnitMeasure = CommandsControl.Instance.GetXAxisUnitMeasure();
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Hides both panels, then shows one only when exactly one entry is highlighted. The
        /// time-stamp panel shows for SpikesTimeStamps only with the Mat format. The waveform panel
        /// shows for SpikesWaveforms with any format, and its inner spikeWaveformPanel shows only
        /// with Mat.
        /// </summary>
        void UpdatePanelVisibility()
        {
            tsOptionsPanel.Visible = false;
            wfOptionsPanel.Visible = false;

            ListBox.SelectedObjectCollection selectedItems = selectedList.SelectedItems;
            if (selectedItems.Count != 1)
                return;

            ResultItem item = ParseResultItem((string)selectedList.SelectedItems[0]);
            switch (item)
            {
                default:
                    break;
                case ResultItem.SpikesTimeStamps:
                    if (formatCombo.SelectedIndex == (int)ExportResultsFormat.Mat)
                        tsOptionsPanel.Visible = true;
                    break;
                case ResultItem.SpikesWaveforms:
                    wfOptionsPanel.Visible = true;
                    spikeWaveformPanel.Visible =
                        formatCombo.SelectedIndex == (int)ExportResultsFormat.Mat;
                    break;
            }
        }

        /// <summary>
        /// Null, empty, or one interval spanning 0..NRecFrames all mean the whole recording. For
        /// example, a single interval with Begin 0 and End equal to NRecFrames gives true, while
        /// any two or more intervals give false.
        /// </summary>
        bool AreIntervalsWholeRecording(TimeInterval[] tis)
        {
            if (tis is null)
            {
                return true;
            }
            else if (tis.Length == 0)
            {
                return true;
            }
            else if (tis.Length == 1)
            {
                if (tis[0].Begin == 0 && tis[0].End == meaRecInfo.NRecFrames)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns a display name back into its item by linear search over the same range as the
        /// constructor. A name that matches nothing gives none, and if two items shared a name the
        /// lower value would win.
        /// </summary>
        ResultItem ParseResultItem(string descriptiveString)
        {
            for (int i = 0; i != (int)ResultItem.none; ++i)
            {
                if (ResultAttribute.GetName((ResultItem)i) == descriptiveString)
                    return (ResultItem)i;
            }
            return ResultItem.none;
        }

        /// <summary>
        /// Intersect keeps the order of selectedChCoords, compares with ChCoord's default equality
        /// and drops duplicates.
        /// </summary>
        ChCoord[] GetPeakDetectedChs()
        {
            return selectedChCoords.Intersect(meaResults.PeakDetPerformedChCoords).ToArray();
        }

        /// <summary>
        /// Builds the tagged pattern, then passes it with the extra text and the list of tags it
        /// used to Utilities.ParseFileNamingString, which produces the final name.
        /// </summary>
        string BuildFileName(ResultItem item, ChCoord chCoord, string extraString)
        {
            string[] usedTags;
            string fileNamingStr = BuildFileNameParts(item, chCoord, out usedTags);
            return CybeNix.Utilities.ParseFileNamingString(fileNamingStr, phaseInfo, meaRecInfo, meaResults, extraString, usedTags);
        }

        /// <summary>
        /// Starts from the destination folder plus a backslash, or just a backslash for the
        /// preview. With organizeRadio checked, only SpikesTimeStamps adds a subfolder named after
        /// the item. For example, destination C:\out with that item gives C:\out\ plus the item
        /// name plus a backslash.
        /// </summary>
        string BuildOutputFolder(
            ResultItem item, bool includeDestFolder)
        {
            string folderPath = includeDestFolder ? destFolderBox.Text + @"\" : @"\";
            if (organizeRadio.Checked)
            {
                if (item == ResultItem.SpikesTimeStamps)
                {
                    folderPath = folderPath + ResultAttribute.GetName(item) + @"\";
                }
            }
            return folderPath;
        }

        string BuildFullPath(
            ResultItem item, ChCoord chCoord, string extraString)
        {
            return BuildOutputFolder(item, true) + BuildFileName(item, chCoord, extraString);
        }

        /// <summary>
        /// The preview uses the first entry of selectedList, not the highlighted one, and the
        /// sample channel ChCoord(1, 2). The extra text comes from the format whose enum value
        /// equals the combo index.
        /// </summary>
        void UpdateExamplePath()
        {
            if (selectedList.Items.Count == 0)
            {
                examplePathLabel.Text = "?";
            }
            else
            {
                var item = ParseResultItem((string)selectedList.Items[0]);
                string extra = InfoAttribute.GetExtraText((ExportResultsFormat)formatCombo.SelectedIndex);
                examplePathLabel.Text = "..." +
                    BuildOutputFolder(item, false) + BuildFileName(item, new ChCoord(1, 2), extra);
            }
        }

        /// <summary>
        /// Builds the pattern in this order: the naming1 text; in flat layout, the item's short
        /// name as a tag; the naming2 text, with "_" put in front when it ends in '&gt;'; and a
        /// channel tag when channels are not grouped and a channel is given. Example: naming1
        /// "Exp", flat, short name S, naming2 "&lt;Date&gt;", ungrouped channel c gives
        /// "Exp&lt;_S&gt;_&lt;Date&gt;&lt;_Ch" + c + "&gt;" with usedTags {"_S", "_Ch" + c}.
        /// </summary>
        string BuildFileNameParts(ResultItem item, ChCoord chCoord, out string[] usedTags)
        {
            List<string> tagsList = new List<string>();

            string fileNamingStr = "";
            fileNamingStr += namingCombo1.Text;
            if (flatRadio.Checked)
            {
                // The tag text keeps its leading underscore inside the angle brackets, and the
                // same string is recorded in usedTags.
                tagsList.Add("_" + ResultAttribute.GetShortName(item));
                fileNamingStr += "<" + tagsList[tagsList.Count - 1] + ">";
            }

            if (namingCombo2.Text.Length != 0)
            {
                fileNamingStr +=
                    (namingCombo2.Text[namingCombo2.Text.Length - 1] == '>')
                    ? "_" + namingCombo2.Text
                    : namingCombo2.Text;
            }
            // A null channel or grouped channels leave out the channel tag, so one name covers all
            // channels.
            if (!groupChsCheck.Checked && chCoord != null)
            {
                tagsList.Add("_Ch" + chCoord.ToString());
                fileNamingStr += "<" + tagsList[tagsList.Count - 1] + ">";
            }

            usedTags = tagsList.ToArray();
            return fileNamingStr;
        }

        #endregion

        #region Events

        /// <summary>
        /// The format affects which options apply, so after saving the index to the field and the
        /// settings, the panels are refreshed.
        /// </summary>
        void OnFormatChanged(object sender, EventArgs e)
        {
            formatIndex = formatCombo.SelectedIndex;
            UserSettings.Instance.exportResultsSettings.exportResultsFormat = (ExportResultsFormat)formatCombo.SelectedIndex;
            UpdatePanelVisibility();
        }

        /// <summary>
        /// The hint shows only when channels are not grouped. The preview refreshes because
        /// grouping decides whether the channel tag appears.
        /// </summary>
        void OnGroupChsChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.exportResultsSettings.groupChsData =
                groupChsCheck.Checked;
            groupedHintLabel.Visible = !groupChsCheck.Checked;
            UpdateExamplePath();
        }

        /// <summary>
        /// Does nothing until the form has been created, so changes made during setup don't open
        /// the dialog. Checking enables the button and opens the channel dialog. Unchecking
        /// disables the button and resets the channels to the default set.
        /// </summary>
        void OnSelectChsCheckChanged(object sender, EventArgs e)
        {
            if (this.Created)
            {
                if (selectChsCheck.Checked)
                {
                    selectChsButton.Enabled = true;
                    OpenChsChoosing(sender, e);
                    return;
                }
                else
                {
                    selectChsButton.Enabled = false;
                }
                selectedChCoords = meaRecInfo.MeaChip.LayoutChs.Except(
                    meaRecInfo.MeaChip.SystemChs).ToArray();
            }
        }

        /// <summary>
        /// Checking enables the button and opens the interval dialog. Unchecking disables the
        /// button and clears the intervals. Changes made before the form exists are ignored.
        /// </summary>
        void OnIntervalsCheckChanged(object sender, EventArgs e)
        {
            if (this.Created)
            {
                if (intervalsCheck.Checked)
                {
                    defineIntervalsButton.Enabled = true;
                    OpenTimeIntervalsDialog(sender, e);
                }
                else
                {
                    defineIntervalsButton.Enabled = false;
                    timeIntervals = null;
                }
            }
        }

        /// <summary>
        /// Shows every non-system channel with the current selection, reference channels and system
        /// channels marked. On OK the dialog's chosen channels replace the selection; on Cancel the
        /// selection stays.
        /// </summary>
        void OpenChsChoosing(object sender, EventArgs e)
        {
            ChCoord[] allChs = meaRecInfo.MeaChip.LayoutChs.Except(
                meaRecInfo.MeaChip.SystemChs).ToArray();

            DeviceImage.ChannelStatus[,] chsStatus = Utilities.CreateDeviceImageChsStatus(
                        meaRecInfo.MeaChip.LayoutNRows,
                        meaRecInfo.MeaChip.LayoutNCols,
                        allChs, allChs, selectedChCoords,
                        meaResults.ProcessingParams.ArtifactDetParams.ReferenceChs.Keys.ToArray(),
                        meaRecInfo.MeaChip.SystemChs);

            // The using block disposes the dialog after it closes, which ShowDialog does not do by
            // itself.
            using (var chsForm = new ChsChoosingForm(
                        ChsChoosingForm.Mode.SelectChs, true,
                        chsStatus, meaRecInfo.MeaChip.ChLabelingConvention, meaResults.UserClusters, null))
            {
                chsForm.Owner = this;
                chsForm.StartPosition = FormStartPosition.Manual;
                FormUtilities.LocateForm(chsForm, FormLocation.MainFormBased, false, true);
                if (chsForm.ShowDialog() == DialogResult.OK)
                    selectedChCoords = chsForm.ChosenChCoords;

                // Only counts are compared: if either the kept selection or the dialog's choice
                // has as many channels as the layout minus the system channels, it is treated as
                // "all" and the check box is cleared.
                if (selectedChCoords.Length == meaRecInfo.MeaChip.LayoutNChs -
                                               meaRecInfo.MeaChip.SystemChs.Length ||
                    chsForm.ChosenChCoords.Length == meaRecInfo.MeaChip.LayoutNChs -
                                                  meaRecInfo.MeaChip.SystemChs.Length)
                {
                    selectChsCheck.Checked = false;
                }
            }
        }

        /// <summary>
        /// The dialog opens with the current intervals. OK replaces both the intervals and the
        /// unit, while Cancel keeps the earlier ones. If the result covers the whole recording,
        /// null included, the check box is cleared; for example, cancelling the first time leaves
        /// null, so the box unchecks.
        /// </summary>
        void OpenTimeIntervalsDialog(object sender, EventArgs e)
        {
            using (var tie = new TimeIntervalsDefinitionForm(
                   meaResults, meaRecInfo, CommandsControl.Instance.AxisConfig, timeIntervals))
            {
                tie.Owner = this;
                if (tie.ShowDialog() == DialogResult.OK)
                {
                    timeIntervals = tie.TimeIntervals;
                    timeUnitMeasure = tie.TimeUnitMeasure;
                }
                if (AreIntervalsWholeRecording(timeIntervals))
                {
                    intervalsCheck.Checked = false;
                }
            }
        }

        void OnSelectionChanged(object sender, EventArgs e)
        {
            UpdatePanelVisibility();
        }

        /// <summary>
        /// The selection is copied into an ArrayList first, because removing items from the ListBox
        /// changes its live SelectedItems collection while the loop runs.
        /// </summary>
        void OnAddSelected(object sender, EventArgs e)
        {
            MoveItems(new ArrayList(availableList.SelectedItems), true);
            UpdateExamplePath();
        }

        void OnAddAll(object sender, EventArgs e)
        {
            MoveItems(new ArrayList(availableList.Items), true);
            UpdateExamplePath();
        }

        void OnRemoveSelected(object sender, EventArgs e)
        {
            MoveItems(new ArrayList(selectedList.SelectedItems), false);
            UpdateExamplePath();
        }

        void OnRemoveAll(object sender, EventArgs e)
        {
            MoveItems(new ArrayList(selectedList.Items), false);
            UpdateExamplePath();
        }

        /// <summary>
        /// Removes each item from the source list and appends them all to the target in the same
        /// order, then highlights the last item added. Any exception goes to AppMessagesManager
        /// instead of being thrown to the event handler. An empty list changes nothing.
        /// </summary>
        void MoveItems(ArrayList items, bool toSelected)
        {
            try
            {
                if (items.Count > 0)
                {
                    var refList = toSelected ? availableList : selectedList;
                    var otherList = toSelected ? selectedList : availableList;
                    for (int i = 0; i < items.Count; i++)
                    {
                        refList.Items.Remove(items[i]);
                    }
                    otherList.Items.AddRange(items.ToArray());
                    otherList.SelectedIndex = otherList.Items.Count - 1;
                }
            }
            catch (Exception exc)
            {
                AppMessagesManager.Instance.AddException(exc);
            }
        }

        /// <summary>
        /// In organize mode the label shows and the combo sits to its right, wider. In flat mode
        /// the hint shows and the combo moves left, narrower. The preview refreshes afterwards
        /// because flat mode adds an item tag.
        /// </summary>
        void UpdateFileNamingLayout()
        {
            bool _organizeInFolders = organizeRadio.Checked;

            if (_organizeInFolders)
            {
                namingLabel1.Visible = true;
                namingHintLabel.Visible = false;

                namingCombo1.Location = new Point(102, 50);
                namingCombo1.Size = new Size(422, 21);

                namingInsertButton.Location = new Point(524, 49);
            }
            else
            {
                namingLabel1.Visible = false;
                namingHintLabel.Visible = true;

                namingCombo1.Location = new Point(7, 50);
                namingCombo1.Size = new Size(400, 21);

                namingInsertButton.Location = new Point(407, 49);
            }

            UpdateExamplePath();
        }

        void OnBrowseClick(object sender, EventArgs e)
        {
            BrowseDestinationFolder(sender, e);
        }

        /// <summary>
        /// If the dialog is cancelled, the current destination text stays as it was.
        /// </summary>
        void BrowseDestinationFolder(object sender, EventArgs e)
        {
            using (var fbd = new FolderBrowserDialog())
            {
                fbd.ShowNewFolderButton = true;
                fbd.Description = "Choose Destination Folder";
                fbd.RootFolder = Environment.SpecialFolder.Desktop;
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    destFolderBox.Text = fbd.SelectedPath;
                }
            }
        }

        void OnOrganizeFoldersChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.exportResultsSettings.organizeInFolders =
                organizeRadio.Checked;
            UpdateFileNamingLayout();
        }

        void OnNamingTextChanged1(object sender, EventArgs e)
        {
            UpdateExamplePath();
        }

        void OnNamingTextChanged2(object sender, EventArgs e)
        {
            UpdateExamplePath();
        }

        /// <summary>
        /// Saves the caret position and selection length when the mouse is released, because the
        /// placeholder is inserted later, from the menu click.
        /// </summary>
        void OnNamingMouseUp1(object sender, MouseEventArgs e)
        {
            namingCombo1.Tag =
                new[] { namingCombo1.SelectionStart, namingCombo1.SelectionLength };
        }

        void OnNamingKeyUp1(object sender, KeyEventArgs e)
        {
            namingCombo1.Tag =
                new[] { namingCombo1.SelectionStart, namingCombo1.SelectionLength };
        }

        void OnNamingMouseUp2(object sender, MouseEventArgs e)
        {
            namingCombo2.Tag =
                new int[] { namingCombo2.SelectionStart, namingCombo2.SelectionLength };
        }

        void OnNamingKeyUp2(object sender, KeyEventArgs e)
        {
            namingCombo2.Tag =
                new int[] { namingCombo2.SelectionStart, namingCombo2.SelectionLength };
        }

        /// <summary>
        /// Opens the menu at the button's top-right corner in screen coordinates. A button whose
        /// Name contains "Pre" targets namingCombo1; any other button targets namingCombo2.
        /// </summary>
        void OnInsertMenuOpen(object sender, EventArgs e)
        {
            Point menuPos = (sender as Button).PointToScreen(
                new Point((sender as Button).Width, 0));
            insertMenu.Tag = (sender as Button).Name.Contains("Pre") ? 0 : 1;
            insertMenu.Show(menuPos);
        }

        void OnInsertMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            InsertFieldPlaceholder((int)insertMenu.Tag, e.ClickedItem.Text);
        }

        /// <summary>
        /// Replaces the saved selection, or appends at the end if nothing was saved, with the menu
        /// text passed through IOUtilities.CleanString and wrapped in angle brackets. For example,
        /// text "AB" with saved {1, 0} gives "A&lt;" + cleaned + "&gt;B".
        /// </summary>
        void InsertFieldPlaceholder(int num, string str)
        {
            ComboBox comboBox = (num == 0 ? namingCombo1 : namingCombo2);
            int start, length;
            if (comboBox.Tag != null)
            {
                start = ((int[])comboBox.Tag)[0];
                length = ((int[])comboBox.Tag)[1];
            }
            else
            {
                start = comboBox.Text.Length;
                length = 0;
            }
            string finalStr = comboBox.Text;
            finalStr = finalStr.Remove(start, length);
            finalStr = finalStr.Insert(start, ("<" + IOUtilities.CleanString(str, "(", ")", true) + ">"));
            comboBox.Text = finalStr;
        }

        /// <summary>
        /// The second radio stores sparseArrays and the first stores fullMatrix. The change is
        /// saved immediately.
        /// </summary>
        void OnTsMethodChanged(object sender, EventArgs e)
        {
            if (tsMethodRadio2.Checked)
            {
                UserSettings.Instance.exportResultsSettings.expMatSpkTsOptions.exportMatSpikesMethod =
                    ExportMatSpikesMethod.sparseArrays;
            }
            else
            {
                UserSettings.Instance.exportResultsSettings.expMatSpkTsOptions.exportMatSpikesMethod =
                    ExportMatSpikesMethod.fullMatrix;
            }
        }

        /// <summary>
        /// Same mapping as for time stamps, but stored in the waveform options.
        /// </summary>
        void OnWfMethodChanged(object sender, EventArgs e)
        {
            if (wfMethodRadio2.Checked)
            {
                UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.exportMatSpikesMethod =
                    ExportMatSpikesMethod.sparseArrays;
            }
            else
            {
                UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.exportMatSpikesMethod =
                    ExportMatSpikesMethod.fullMatrix;
            }
        }

        /// <summary>
        /// Saves the width in milliseconds, then shows the matching frame count from
        /// meaRecInfo.MsToFrames in the read-only frame box.
        /// </summary>
        void OnPreWidthChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PreTsWidth =
                (float)preWidthBox.Value;
            var sampsPre = meaRecInfo.MsToFrames(
                UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PreTsWidth);
            preFramesBox.Text = sampsPre.ToString();
        }

        /// <summary>
        /// Same as the pre-width handler, but for the width after the time stamp.
        /// </summary>
        void OnPostWidthChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PostTsWidth =
                (float)postWidthBox.Value;
            var sampsPost = meaRecInfo.MsToFrames(
                UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PostTsWidth);
            postFramesBox.Text = sampsPost.ToString();
        }

        /// <summary>
        /// Closes the form without exporting anything; changes already written to UserSettings
        /// remain.
        /// </summary>
        void OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }

        #endregion
    }
}
