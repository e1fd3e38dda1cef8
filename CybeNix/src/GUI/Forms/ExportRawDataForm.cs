/*
 * Shows a dialog that exports the raw samples of a recording, for the chosen channels and time
 * intervals, to .brw files, .mat files or .avi videos. The constructor loads every option control
 * from UserSettings. Most change handlers write the new choice straight back into UserSettings,
 * and the export methods read those settings later. Export validates the channels, the file name
 * and the folder. It then runs testExport once as a dry run that only collects existing files,
 * oversized intervals and the video codec choice, and ExportResultsForm.CheckExportParams decides
 * what, if anything, to export. A second testExport pass on a worker task does the writing behind
 * a modal progress form, with a cancellation token, and dispatches each interval to the writer for
 * the selected format.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.Diagnostic;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.GUI.UserControls;

using AviFile;
using AviFile.Avi;
using csmatio.types;
using csmatio.io;
using System.Threading.Tasks;
using System.Threading;
#endregion Using Directives

namespace CybeNix.GUI.Forms
{
	/// <summary>
	/// Providing support for the offline exporting of raw data
	///  -> Implementation of an asynchronous operation
	/// </summary>
	public class ExportRawDataForm : Form {
		#region Constant & Read Only Fields

		private const string matExtension = ".mat";

		#endregion Constant & Read Only Fields

		#region Fields

		/// <summary>
		/// Processing results of the recording. They supply values to the file naming parser, the
		/// reference channels shown in the channel picker, the user clusters and the time interval
		/// dialog.
		/// </summary>
		private MeaResults mea;
		/// <summary>
		/// Recording description: chip layout, frame count, sampling rate and recorded raw
		/// channels. Every path, frame limit, buffer offset and .mat description entry is computed
		/// from it.
		/// </summary>
		private MeaRecInfo info;
		/// <summary>
		/// Source of the raw samples. Each export method calls SeekFrameNumber with the interval
		/// start before it reads consecutive blocks through the GetRawNext methods.
		/// </summary>
		private Device device;
		/// <summary>
		/// Channels to export. It starts as every recorded raw channel, is replaced by the picker's
		/// choice, and is reset to all channels when the subset box is unchecked. An empty array
		/// blocks the export.
		/// </summary>
		private ChCoord[] rChCoords;
		/// <summary>
		/// Null until the user picks intervals, meaning the whole recording. Export turns null or
		/// empty into one interval from 0 to NRecFrames, then replaces it with the list returned by
		/// CheckExportParams.
		/// </summary>
		private TimeInterval[] timeIntervals;
		private TimeUnitMeasures xUnitMeasure;	// temporary store the measure unit of the XAxis
		/// <summary>
		/// Progress dialog of the running export. A new one is created on each Export click and
		/// closed in that click's finally block.
		/// </summary>
		private ProgressBarForm processForm;
		/// <summary>
		/// Index of the ExportRawDataFormat value. Only formatComboBox_SelectedIndexChanged writes
		/// it, and testExport switches on it.
		/// </summary>
		private volatile int selectedFormat = 0;
		/// <summary>
		/// Codec options chosen in the dry run's codec dialog. The real pass passes them to
		/// AddVideoStream for every interval, and each new dry run replaces them.
		/// </summary>
		private AviFile.Avi.AVICOMPRESSOPTIONS toAviOpts;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button exportButton;
		private System.Windows.Forms.GroupBox optionGroupBox;
		private System.Windows.Forms.ComboBox formatComboBox;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.Button selectTimeIntervalsButton;
		private System.Windows.Forms.TextBox destinationFolderPathTextBox;
		private System.Windows.Forms.Button chooseDestinationFolderButton;
		private System.Windows.Forms.Label destinationFolderLabel;
		private System.Windows.Forms.Label fileNameExampleLabel;
		private System.Windows.Forms.Label fileNamingExampleLabel;
		private System.Windows.Forms.Label ExportAsLabel;
		private System.Windows.Forms.Button selectChsButton;
		private System.Windows.Forms.CheckBox limitToChsCheckBox;
		private System.Windows.Forms.Button fileNamingSupportButton;
		private System.Windows.Forms.ComboBox fileNamingComboBox;
		private System.Windows.Forms.ContextMenuStrip fileNamingContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem filenameToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem yyyymmdddateToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mmddyydateToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem ddmmyydateToolStripMenuItem;
		private System.Windows.Forms.GroupBox destinationGroupBox;
		private System.Windows.Forms.GroupBox fileNamingGroupBox;
		private System.Windows.Forms.Panel matOptionsPanel;
		private System.Windows.Forms.Label chTagLabel;
		private System.Windows.Forms.CheckBox groupDataCheckBox;
		private System.Windows.Forms.Label codingTypeLabel;
		private System.Windows.Forms.ComboBox codingTypeComboBox;
		private System.Windows.Forms.Panel videoOptionsPanel;
		private System.Windows.Forms.ComboBox videoSizeComboBox;
		private System.Windows.Forms.Label videoSizeLabel;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TrackBar videoSpeedTrackBar;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox videoSpeedTextBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox rawOptionGroupBox;
		private System.Windows.Forms.Panel brwOptionsPanel;
		private System.Windows.Forms.ComboBox brwVersionComboBox;
		private System.Windows.Forms.Label rawExpFormatLabel;
		private System.Windows.Forms.ComboBox rawExpFormatComboBox;
		private FlowLayoutPanel flowLayoutPanel1;
		private CheckBox limitToTimeIntervalsCheckBox;
		private PictureBox pictureBox1;
		private NumericUpDown videoFpsNumericUpDown;
		private PictureBox pictureBox2;
		private Label label9;


		#endregion Fields

		#region Constructors

		// ------------------- CONSTRUCTOR ----------------------
		// ------------------------------------------------------
		public ExportRawDataForm(MeaResults meaResults, MeaRecInfo meaRecInfo, Device device) {
			// Creates every control the rest of the constructor fills. The option panels start
			// outside the group box, where the designer placed them.
			InitializeComponent();
			// The designer size includes the option panels parked to the right. This shrinks the
			// form after they are moved into rawOptionGroupBox.
			this.Size = new Size(605, 428);

			this.mea = meaResults;
			this.info = meaRecInfo;
			this.device = device;
			// The export starts with every recorded raw channel. The subset check box can narrow
			// this later.
			this.rChCoords = meaRecInfo.RawRecChs;

			// Put "empty" panels in place
			rawOptionGroupBox.Controls.Add(this.brwOptionsPanel);
			// All three option panels share this location. toggleOptionVisibility keeps exactly
			// one of them visible.
			brwOptionsPanel.Location = new Point(2, 15);
			brwOptionsPanel.Visible = false;
			rawOptionGroupBox.Controls.Add(this.matOptionsPanel);
			matOptionsPanel.Location = new Point(2, 15);
			matOptionsPanel.Visible = false;
			rawOptionGroupBox.Controls.Add(this.videoOptionsPanel);
			videoOptionsPanel.Location = new Point(2, 15);
			videoOptionsPanel.Visible = false;

			chTagLabel.Visible = false;

			// Fromat
			for(int i = 0; i != 3; i++) {
				// Items are added in enum order 0 to 2, so a combo box index equals its
				// ExportRawDataFormat value. toggleOptionVisibility, getFileNamingLabel,
				// displayFileNamePreview and the format handler all cast the index straight back
				// to the enum.
				formatComboBox.Items.Add(InfoAttribute.GetText((ExportRawDataFormat)i));
			}
			// Setting the index from -1 raises formatComboBox_SelectedIndexChanged. That handler
			// sets selectedFormat, lays out the naming controls and shows the matching option
			// panel.
			formatComboBox.SelectedIndex = (int)UserSettings.Instance.exportRawDataSettings.exportRawDataFormat;

			// Mat
			brwVersionComboBox.Items.AddRange(new object[] { "CybeNix 1", "Legacy CybeNix 0" });
			// exportToBrw reads this index through Invoke to pick the .brw writer.
			brwVersionComboBox.SelectedIndex = 0;
			for(int i = 0; i != 2; i++) {
				// Added in enum order, so index 1 is the value that
				// rawExpFormatComboBox_SelectedIndexChanged compares with
				// ExportMatRawMethod.fullMatrix.
				rawExpFormatComboBox.Items.Add(InfoAttribute.GetText((ExportMatRawMethod)i));
			}
			// Raises rawExpFormatComboBox_SelectedIndexChanged, which for the full matrix method
			// checks and locks the grouping box.
			rawExpFormatComboBox.SelectedIndex = (int)UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.exportMatRawMethod;

			for(int i = 0; i != 2; i++) {
				// Added in enum order, so codingTypeComboBox_SelectedIndexChanged can cast the
				// index straight to RawDataCodingType.
				codingTypeComboBox.Items.Add(InfoAttribute.GetText((RawDataCodingType)i));
			}
			codingTypeComboBox.SelectedIndex = (int)UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.rawDataCodingType;

			// A change raises groupDataCheckBox_CheckedChanged, which stores the value and
			// refreshes the file naming layout and preview.
			groupDataCheckBox.Checked = UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.groupChannels;

			// Avi
			videoSizeComboBox.DataSource = typeof(ExportCamShotSize).EnumToExtendedList<int>(
				m => ((int)(ExportCamShotSize)m * meaRecInfo.MeaChip.LayoutNCols).ToString() + "x" + ((int)(ExportCamShotSize)m * meaRecInfo.MeaChip.LayoutNRows).ToString());
			// The bound items show Item3 as text and use Item2 as the integer value, which is the
			// ExportCamShotSize factor stored in the settings.
			videoSizeComboBox.DisplayMember = "Item3";
			videoSizeComboBox.ValueMember = "Item2";
			// Ensure that the user settings ExpVideoSize is good:
			if(!Enum.IsDefined(typeof(ExportCamShotSize), UserSettings.Instance.exportRawDataSettings.expVideoOptions.expVideoSize))
				UserSettings.Instance.exportRawDataSettings.expVideoOptions.expVideoSize = ExportCamShotSize.Factor08;
			videoSizeComboBox.SelectedValue = (int)UserSettings.Instance.exportRawDataSettings.expVideoOptions.expVideoSize;
			// NumericUpDown throws if the stored frame rate is outside the designer range of 10 to
			// 30.
			videoFpsNumericUpDown.Value = UserSettings.Instance.exportRawDataSettings.expVideoOptions.frameRate;
			// TrackBar throws if the stored speed is outside -100 to 100. A value different from
			// the current one raises videoSpeedTrackBar_ValueChanged, which rewrites the text box
			// and the setting.
			videoSpeedTrackBar.Value = UserSettings.Instance.exportRawDataSettings.expVideoOptions.videoSpeed;
			videoSpeedTextBox.Text = UserSettings.Instance.exportRawDataSettings.expVideoOptions.videoSpeed.ToString();

			// Destination
			destinationFolderPathTextBox.Text = !string.IsNullOrEmpty(UserSettings.Instance.exportRawDataSettings.destfolderPath) ?
				UserSettings.Instance.exportRawDataSettings.destfolderPath : Path.GetDirectoryName(meaRecInfo.SourceFilePaths[0]);
			// Runs while the naming list is still empty. Selecting a saved naming below changes
			// the combo text, and TextChanged refreshes the preview again.
			updateFileNamingLayout();
			fileNamingComboBox.Items.AddRange(UserSettings.Instance.exportRawDataSettings.fileNamingStrings.ToArray());
			// Throws if the saved index is not -1 and not below the number of saved naming
			// strings.
			fileNamingComboBox.SelectedIndex = UserSettings.Instance.exportRawDataSettings.fileNamingStringSelectedIndex;

			// Starts from the main view's X axis unit. selectTimeIntervalsButton_Click replaces it
			// with the unit chosen in the interval dialog.
			this.xUnitMeasure = CommandsControl.Instance.GetXAxisUnitMeasure();
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Runs on every format change. It hides all three option panels, shows only the one for
		/// the selected format, and sets the channel subset controls for that format.
		/// </summary>
		private void toggleOptionVisibility() {
			brwOptionsPanel.Visible = false;
			matOptionsPanel.Visible = false;
			videoOptionsPanel.Visible = false;

			// Non-video formats allow a channel subset again. The select button is enabled only
			// while the subset box stays checked.
			limitToChsCheckBox.Enabled = true;
			selectChsButton.Enabled = limitToChsCheckBox.Checked;
			switch((ExportRawDataFormat)formatComboBox.SelectedIndex) {
			case ExportRawDataFormat.Brw:
				brwOptionsPanel.Visible = true;
				break;

			case ExportRawDataFormat.Mat:
				matOptionsPanel.Visible = true;
				break;

			case ExportRawDataFormat.Avi:
				videoOptionsPanel.Visible = true;
				// Video frames always render the whole chip, so the channel subset is disabled.
				limitToChsCheckBox.Enabled = false;
				selectChsButton.Enabled = false;
				break;
			}
			// Mono lays an auto-sized flow panel out in one row: the panel takes the size of its
			// contents wrapped at 574 pixels.
			flowLayoutPanel1.Size = flowLayoutPanel1.GetPreferredSize(new Size(574, 0));
		}


		/// <summary>
		/// Return true if the intervals selection includes the whole recording.
		/// </summary>
		/// <param name="intervals"></param>
		/// <returns></returns>
		private bool isAllRecordingSelected(TimeInterval[] intervals) {
			// A null or empty selection, or one interval covering [0, NRecFrames], both mean the
			// whole recording.
			if(intervals == null || intervals.Length == 0)		// Processes and exports the whole recording
				return true;
			else if((intervals.Length == 1) && intervals[0].Begin == 0 && intervals[0].End == info.NRecFrames)
				return true;
			else
				return false;
		}


		/// <summary>
		/// Returns the file name to export related to a single ch coord, or a *nd in case of more channel coordinates
		/// </summary>
		/// <param name="chCoord"></param>
		/// <returns></returns>
		private string getFileName(ChCoord chCoord, string ext) {
			// Collects the channel tag text and its value from getFileNamingLabel.
			// ParseFileNamingString then expands the tags in the naming string with recording and
			// result data and adds the extension.
			string[] chTags;
			string fileNaming = getFileNamingLabel(chCoord, out chTags);
			return CybeNix.Utilities.ParseFileNamingString(fileNaming, null, info, mea, ext, chTags);
		}
		private string getFilePath(ChCoord chCoord, string ext) {
			// The destination folder text is joined with a backslash as typed. No path
			// normalisation is done.
			return destinationFolderPathTextBox.Text + @"\" + getFileName(chCoord, ext);
		}

		private void displayFileNamePreview() {
			// The extension comes from the extra text of the format enum value, so the preview
			// shows the same extension that testExport passes to getFilePath. The Export button
			// later checks this preview text.
			string ext = InfoAttribute.GetExtraText((ExportRawDataFormat)formatComboBox.SelectedIndex);
			// Uses a sample coordinate, so with several channels only the first file name is
			// shown.
			this.fileNamingExampleLabel.Text = @"...\" + getFileName(new ChCoord(1, 2), ext);
		}

		// In case of more channels (and more output files), only the first is displayed in the preview
		private string getFileNamingLabel(ChCoord chCoord, out string[] chTags) {
			// The chosen tags are returned through chTags, and each tag is also written into the
			// naming string in angle brackets, the same form touchFileNaming uses, so
			// ParseFileNamingString can replace it.
			List<string> chTagsList = new List<string>();
			string fileNaming = "";
			fileNaming += fileNamingComboBox.Text;

			// The channel tag is added only when each channel gets its own .mat file. This
			// condition must agree with the per-channel branch in testExport, or the preview will
			// not match the files written.
			if((ExportRawDataFormat)formatComboBox.SelectedIndex == ExportRawDataFormat.Mat &&
				rawExpFormatComboBox.SelectedIndex != 1 && !groupDataCheckBox.Checked) {
				// For the preview's sample coordinate this yields the tag for channel (1, 2). In
				// testExport it yields each exported channel, so every file name differs.
				chTagsList.Add("_Ch" + chCoord);
				fileNaming += "<" + chTagsList[chTagsList.Count - 1] + ">";
			}
			chTags = chTagsList.ToArray();
			return fileNaming;
		}

		// Shows the channel identifier tag when each channel is exported in its own .mat file
		private void updateFileNamingLayout() {
			// Unlike getFileNamingLabel this does not test the .mat method. That makes no
			// difference, because the full matrix method forces the grouping box to be checked.
			if((ExportRawDataFormat)formatComboBox.SelectedIndex == ExportRawDataFormat.Mat && !groupDataCheckBox.Checked) {
				chTagLabel.Visible = true;
				// Narrows the naming box by 100 pixels and moves the tag button left, making room
				// for chTagLabel.
				fileNamingComboBox.Size = new Size(424, 21);
				fileNamingSupportButton.Location = new Point(430, 18);
			}
			else {
				chTagLabel.Visible = false;
				fileNamingComboBox.Size = new Size(524, 21);
				fileNamingSupportButton.Location = new Point(530, 18);
			}
			displayFileNamePreview();
		}

		// UI EVENTS ---------------------------------------------------------------------------------------------------
		private void formatComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			// The format is copied into a volatile field so that testExport, running off the UI
			// thread, can read it without touching the combo box.
			selectedFormat = formatComboBox.SelectedIndex;
			// Saved immediately, so the next opening of the dialog starts with this format.
			UserSettings.Instance.exportRawDataSettings.exportRawDataFormat = (ExportRawDataFormat)formatComboBox.SelectedIndex;

			// Runs before toggleOptionVisibility. Both read only the new combo index, so their
			// order does not affect the result.
			updateFileNamingLayout();

			toggleOptionVisibility();
		}

		private void limitToChsCheckBox_CheckedChanged(object sender, EventArgs e) {
			// Changes made before the form is created are ignored, so no selection dialog opens
			// during setup.
			if(!this.Created)
				return;

			// Checking the box opens the channel picker at once. If the picker ends up covering
			// all channels it unchecks the box, which reenters this handler and takes the else
			// branch.
			if(limitToChsCheckBox.Checked) {
				this.selectChsButton.Enabled = true;
				selectChsButton_Click(sender, e);
			}
			else {
				this.selectChsButton.Enabled = false;
				// Unchecking always returns to the full recorded channel set, dropping any earlier
				// selection.
				rChCoords = info.RawRecChs;
			}
		}

		private void selectChsButton_Click(object sender, EventArgs e) {

			// The picker starts from a chip grid built from the layout size, the recorded
			// channels, the current selection and the reference channels of artifact detection.
			DeviceImage.ChannelStatus[,] selChRecSeq = Utilities.CreateDeviceImageChsStatus(info.MeaChip.LayoutNRows, info.MeaChip.LayoutNCols, info.RawRecChs, info.RawRecChs,
																 rChCoords,
																 mea.ProcessingParams.ArtifactDetParams.ReferenceChs.Keys.ToArray(),
																 null);
			using(ChsChoosingForm chsChoosingForm = new ChsChoosingForm(ChsChoosingForm.Mode.SelectChs, true,
																 selChRecSeq, info.MeaChip.ChLabelingConvention, mea.UserClusters)) {
				chsChoosingForm.Owner = this;
				chsChoosingForm.StartPosition = FormStartPosition.Manual;
				// Places the picker relative to its owner, this dialog, rather than at the default
				// position.
				FormUtilities.LocateForm(chsChoosingForm, FormLocation.ParentOwnerBased, false, false);
				// Cancel leaves the previous selection in place.
				if(chsChoosingForm.ShowDialog() == DialogResult.OK) {	// At least 1 chs has been selected
					rChCoords = chsChoosingForm.ChosenChCoords;
				}
				// All the recording selected
				if(rChCoords.Length == info.RawNRecChs ||
				   chsChoosingForm.ChosenChCoords.Length == info.RawNRecChs) {
					limitToChsCheckBox.Checked = false;
				}
			}
		}
		private void limitToTimeIntervalsCheckBox_CheckedChanged(object sender, EventArgs e) {
			if(!this.Created)
				return;

			// Checking the box opens the interval dialog at once. If the dialog leaves the whole
			// recording selected, the box is unchecked again and the selection is cleared.
			if(limitToTimeIntervalsCheckBox.Checked) {
				this.selectTimeIntervalsButton.Enabled = true;
				selectTimeIntervalsButton_Click(sender, e);
			}
			else {
				this.selectTimeIntervalsButton.Enabled = false;
				// Null means the whole recording. exportButton_Click turns it into one interval
				// from 0 to NRecFrames.
				timeIntervals = null;
			}
		}

		private void selectTimeIntervalsButton_Click(object sender, EventArgs e) {

			// The current intervals are passed in, so the dialog reopens with the earlier
			// selection.
			using(TimeIntervalsDefinitionForm timeIntervalsDefForm = new TimeIntervalsDefinitionForm(mea, info, CommandsControl.Instance.AxisConfig, timeIntervals)) {
				timeIntervalsDefForm.Owner = this;
				if(timeIntervalsDefForm.ShowDialog() == DialogResult.OK) {
					timeIntervals = timeIntervalsDefForm.TimeIntervals;
					// The unit chosen in the dialog replaces the axis unit taken in the
					// constructor.
					xUnitMeasure = timeIntervalsDefForm.TimeUnitMeasure;
				}
				// All the recording selected
				if(isAllRecordingSelected(timeIntervals)) {
					// Unchecking runs limitToTimeIntervalsCheckBox_CheckedChanged, which sets
					// timeIntervals back to null.
					limitToTimeIntervalsCheckBox.Checked = false;
				}
			}
		}

		private void rawExpFormatComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			// This condition prevents, when combining multiple channels in a single .mat file,
			// the creation of a named struct where the data field is the plain uint16 array
			// plus other txt fields
			if(rawExpFormatComboBox.SelectedIndex == (int)ExportMatRawMethod.fullMatrix) {
				// Setting Checked raises groupDataCheckBox_CheckedChanged, which saves
				// groupChannels and removes the channel tag from the naming layout.
				groupDataCheckBox.Checked = true;
				groupDataCheckBox.Enabled = false;
			}
			else {
				groupDataCheckBox.Enabled = true;
			}
			UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.exportMatRawMethod = (ExportMatRawMethod)rawExpFormatComboBox.SelectedIndex;
		}


		private void codingTypeComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			// Read later by every .mat writer, by fillInTheDescription to add the ADC conversion
			// entries, and by the full matrix size check in testExport.
			UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.rawDataCodingType = (RawDataCodingType)codingTypeComboBox.SelectedIndex;
		}

		private void groupDataCheckBox_CheckedChanged(object sender, EventArgs e) {
			// testExport reads this setting, not the check box, to choose between one grouped .mat
			// file and one file per channel.
			UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.groupChannels = groupDataCheckBox.Checked;
			updateFileNamingLayout();
		}

		private void videoSizeComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			// The check skips any selected value that is not an int, so only a bound size factor
			// is stored.
			if(videoSizeComboBox.SelectedValue is int)
				UserSettings.Instance.exportRawDataSettings.expVideoOptions.expVideoSize = (ExportCamShotSize)(int)videoSizeComboBox.SelectedValue;
		}

		private void videoFpsNumericUpDown_ValueChanged(object sender, EventArgs e) {
			// The value is always within 10 to 30 because of the NumericUpDown limits.
			// exportToVideo reads it as the AVI frame rate.
			UserSettings.Instance.exportRawDataSettings.expVideoOptions.frameRate = (int)videoFpsNumericUpDown.Value;
		}

		private void videoSpeedTrackBar_ValueChanged(object sender, EventArgs e) {
			// The track bar covers -100..100, but 0 is shown and stored as 1.
			videoSpeedTextBox.Text = (videoSpeedTrackBar.Value == 0 ? 1 : videoSpeedTrackBar.Value).ToString();
			if(videoSpeedTrackBar.Value == 0)
				UserSettings.Instance.exportRawDataSettings.expVideoOptions.videoSpeed = 1;
			else
				UserSettings.Instance.exportRawDataSettings.expVideoOptions.videoSpeed = videoSpeedTrackBar.Value;
		}

		/// <summary>
		/// Selects all the text so a double click lets the user overwrite the speed in one go.
		/// </summary>
		private void videoSpeedTextBox_DoubleClick(object sender, EventArgs e) {
			videoSpeedTextBox.SelectAll();
		}

		private void videoSpeedTextBox_KeyPress(object sender, KeyPressEventArgs e) {
			// Control keys such as Backspace are let through so the user can still edit.
			if(char.IsControl(e.KeyChar))
				return;
			// Digits are always accepted. Range and sign are checked later in Validating and
			// TextChanged.
			if(char.IsDigit(e.KeyChar))
				return;
			if(e.KeyChar == '-') {
				// The minus sign
				// Only if the minus is the first character, not replacing any other selected text
				// and there is already no minus sign in the text
				if(videoSpeedTextBox.SelectionStart == 0 && (videoSpeedTextBox.Text.IndexOf('-') == -1 || videoSpeedTextBox.SelectedText.IndexOf('-') > -1))
					return;
			}
			// Any other key, and a rejected minus sign, is discarded before it reaches the text
			// box.
			e.Handled = true;
		}

		private void videoSpeedTextBox_Validating(object sender, CancelEventArgs e) {
			int value;
			// Cancelling keeps focus in the box until the value is an integer within the track bar
			// range.
			if(!int.TryParse(videoSpeedTextBox.Text, out value) || value < videoSpeedTrackBar.Minimum || value > videoSpeedTrackBar.Maximum)
				e.Cancel = true;
		}

		private void videoSpeedTextBox_TextChanged(object sender, EventArgs e) {
			int value;
			// Text that is not yet an integer, such as a lone "-", is left alone while the user is
			// still typing.
			if(!int.TryParse(videoSpeedTextBox.Text, out value))
				return;

			// Out-of-range values are left in the text box. The track bar keeps its previous
			// value.
			if(value >= videoSpeedTrackBar.Minimum && value <= videoSpeedTrackBar.Maximum)
				videoSpeedTrackBar.Value = value;
		}

		/// <summary>
		/// Leave fires before Validating, so an entry such as a lone "-" is replaced with the track
		/// bar value here and then passes validation.
		/// </summary>
		private void videoSpeedTextBox_Leave(object sender, EventArgs e) {
			int value;
			if(!int.TryParse(videoSpeedTextBox.Text, out value))
				videoSpeedTextBox.Text = videoSpeedTrackBar.Value.ToString();
		}






		// FILE NAMING UI EVENTS ---------------------------------------------------------------------------------------

		// To store the selected item and eventually insert  context menu items at it
		// global variable used by MenuItem_Click method
		// MouseClick & KeyUp to store at the end of each modifications
		private void fileNamingComboBox_MouseClick(object sender, MouseEventArgs e) {
			// Saves the caret position and selection length before the menu button takes focus, so
			// touchFileNaming knows where to insert the tag.
			fileNamingComboBox.Tag = new int[] { fileNamingComboBox.SelectionStart, fileNamingComboBox.SelectionLength };
		}
		/// <summary>
		/// Typing moves the caret, so the position is stored again after each key.
		/// </summary>
		private void fileNamingComboBox_KeyUp(object sender, KeyEventArgs e) {
			fileNamingComboBox.Tag = new int[] { fileNamingComboBox.SelectionStart, fileNamingComboBox.SelectionLength };
		}

		// BUTTON SHOWING CONTEXT USER TAG MENU
		private void fileNamingSupportButton_Click(object sender, EventArgs e) {
			// Opens the tag menu just below the button's bottom left corner, converted to screen
			// coordinates.
			Point leftDown = fileNamingSupportButton.PointToScreen(new Point(0, fileNamingSupportButton.Height));
			this.fileNamingContextMenuStrip.Show(leftDown);
		}
		private void fileNamingContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			string item_text = e.ClickedItem.Text;
			// The clicked item's visible text becomes the tag inserted into the naming string.
			touchFileNaming(item_text);
		}
		void touchFileNaming(string itemText) {
			string text = fileNamingComboBox.Text;
			// Until the user has clicked or typed in the box, there is no stored position and
			// nothing is inserted.
			if(fileNamingComboBox.Tag != null) {
				// A position stored before a shorter naming was picked from the list is kept
				// within the text.
				int start = Math.Min(((int[])fileNamingComboBox.Tag)[0], text.Length);
				// Removes the text that was selected when the position was stored. For example,
				// with text "abcd" and a stored {1, 2}, "bc" is removed and the tag is inserted at
				// index 1, giving "a<tag>d".
				text = text.Remove(start, Math.Min(((int[])fileNamingComboBox.Tag)[1], text.Length - start));
				text = text.Insert(start, "<" + IOUtilities.CleanString(itemText, "(", ")", true) + ">");
				// Setting Text raises TextChanged, which refreshes the preview. The stored
				// position is not moved past the new tag, so a second insert without clicking
				// again lands at the same place.
				fileNamingComboBox.Text = text;
			}
		}

		private void destinationFolderPathTextBox_DoubleClick(object sender, EventArgs e) {
			// A double click on the path box opens the same folder browser as the button.
			chooseDestinationFolderButton_Click(sender, e);
		}

		private void chooseDestinationFolderButton_Click(object sender, EventArgs e) {
			using(FolderBrowserDialog dlg = new FolderBrowserDialog()) {
				dlg.ShowNewFolderButton = true;
				dlg.Description = "Choose Destination Folder";
				dlg.RootFolder = Environment.SpecialFolder.Desktop;
				if(dlg.ShowDialog() == DialogResult.OK) {
					// The path changes only on OK. Cancel keeps the typed or saved folder.
					destinationFolderPathTextBox.Text = dlg.SelectedPath;
				}
			}
		}

		private void cancelButton_Click(object sender, EventArgs e) {
			this.Close();
		}

		/// <summary>
		/// Wired to the naming combo box's TextChanged, so the preview follows every edit, list
		/// pick or tag insert.
		/// </summary>
		private void fileNamingTextBox_TextChanged(object sender, EventArgs e) {
			displayFileNamePreview();
		}


		// Export Button ------------------------------------------------------------------------------------------------
		private async void exportButton_Click(object sender, EventArgs e) {
			// Check the selected options correctness
			// There is at least a channel selected
			errorProvider.Clear();
			// An empty channel set would produce no data, so the export stops here.
			if(this.rChCoords.Length == 0) {
				errorProvider.SetError(this.optionGroupBox, "No channels have been selected to export.");
				errorProvider.SetIconAlignment(this.optionGroupBox, ErrorIconAlignment.TopRight);
				return;
			}

			// Check if the user choosed an invalid file name
			// and gives him the possibilities to fix the problem

			if(!IOUtilities.CheckFileName(fileNamingExampleLabel.Text)) {
				errorProvider.SetError(fileNamingExampleLabel, "Invalid file name.");
				errorProvider.SetIconAlignment(fileNamingExampleLabel, ErrorIconAlignment.BottomRight);
				return;
			}

			// Check if the destination folder is valid
			if(!IOUtilities.CheckFolderPath(destinationFolderPathTextBox.Text)) {
				errorProvider.SetError(destinationFolderPathTextBox, "Check destination directory.");
				errorProvider.SetIconAlignment(destinationFolderPathTextBox, ErrorIconAlignment.TopLeft);
				return;
			}

			// Test exporting
			// Exporting with review
			if(this.timeIntervals == null || timeIntervals.Length == 0)
				this.timeIntervals = new TimeInterval[] { new TimeInterval(0, info.NRecFrames) };

			// Filled by the dry run below, then read by CheckExportParams and its Cancel flag.
			TestExportParams testExportParams = new TestExportParams();
			// The dry run writes no data. It only collects existing files, oversized intervals
			// and, for video, the codec choice, which can set Cancel.
			await testExport(testExportParams, CancellationToken.None, null);
			// timeIntervals is replaced by the out value, so the real pass exports whatever
			// CheckExportParams returns.
			if(testExportParams.Cancel || !ExportResultsForm.CheckExportParams(testExportParams, timeIntervals, out timeIntervals))
				return;

			// The folder is saved only after every check passes and the user has accepted the dry
			// run's results.
			UserSettings.Instance.exportRawDataSettings.destfolderPath = destinationFolderPathTextBox.Text;



			// Started the exporting job
			CancellationTokenSource cancelTS = new CancellationTokenSource();

			// The bar runs from 0 to 1000, matching the p * 1000 scaling in the progress callback
			// below.
			processForm = new ProgressBarForm("Exporting...", 0, 1000, "", ProgressBarForm.Buttons.Cancel);
			processForm.CancelSource = cancelTS;

			// Receives the overall fraction from 0 to 1. For example, 0.25 moves the bar to 250.
			var progressNestable = new ProgressNestable<double>(p => processForm.UpdateOverallProgressBar((int)(p * 1000)));
			// Captured by the FormClosing handler and set in the finally block, so the progress
			// window can close once the export ends.
			bool exportCompleted = false;

			// The worker first posts ShowDialog for the progress form to the UI thread without
			// waiting for it, then exports. The modal dialog keeps the UI responsive while this
			// handler awaits.
			Task exportTask = Task.Run(async () => {
				this.BeginInvoke(new MethodInvoker(() => {
					// The 10 second window is measured from the moment the UI thread shows the
					// progress form, not from when the task starts.
					DateTime startTime = DateTime.Now;
					// For the first 10 seconds the progress window refuses to close unless the
					// export has finished. Cancelling must therefore go through CancelSource, not
					// by closing the window.
					processForm.FormClosing += (s, args) => {
						processForm.Cursor = Cursors.WaitCursor;
						// The progress window cannot be closed during the first seconds of a running export
						if(!exportCompleted && DateTime.Now.Subtract(startTime).TotalSeconds < 10)
							args.Cancel = true;
					};
					// Shown modally over this dialog. Closing it, as the finally block does, makes
					// this call return.
					processForm.ShowDialog(this);
				}));

				// The real pass. A null testExportParams makes testExport write files, and the
				// token lets each writer stop between blocks.
				await testExport(null, cancelTS.Token, progressNestable);
			});

			try {
				await exportTask;
			}
			catch(Exception ex) {
				// Cancellation, including the one exportToVideo raises after showing its own
				// error, ends the export without the exception dialog.
				if(!(ex is OperationCanceledException)) {
					AppMessagesManager.Instance.AddException(ex);
					ExceptionMessageForm.Show("An error occurred during the export.", "Please report this error to melreVan and then try to change your exporting settings.", "EXPORT EXCEPTION", ex, null, ExceptionMessageForm.ContinuationMode.ContinueExecuting);
				}
			}
			finally {
				// This must be set before Close, otherwise the FormClosing guard above would block
				// the close during the first 10 seconds.
				exportCompleted = true;
				// Closing also runs the FormClosing handler, which no longer blocks because
				// exportCompleted is now true.
				if(processForm != null)
					processForm.Close();
			}

			// Runs only when the task neither faulted nor was cancelled. A cancellation thrown
			// with the token counts as cancelled, not faulted.
			if(!exportTask.IsCanceled && !exportTask.IsFaulted)
				MainForm.Instance.ShowMessageForm("Export completed!", "");

		}

		/// <summary>
		/// Runs in two modes. With testExportParams set, it only checks targets and then breaks.
		/// With it null, it writes the files. Both modes must build the same paths, so the checks
		/// match the real output.
		/// </summary>
		async Task testExport(TestExportParams testExportParams = null, CancellationToken token = default(CancellationToken), ProgressNestable<double> nestedProgress = null) {
			// Splits the child progress into one share per interval. It is null in the dry run,
			// while the real pass always supplies nestedProgress, so the full matrix branch can
			// call SetNextShare on it.
			IProgressNestable<double> childNestedProgress = null;
			if(nestedProgress != null)
				childNestedProgress = nestedProgress.GetNested(timeIntervals.Length);

			// Built once from the interval count, so every numbered name in one export uses the
			// same number format.
			string fileNumberFormat = IOUtilities.GetFileNumberFormat(this.timeIntervals.Length);

			// Shared across loop passes. Each branch assigns it before use, so a value from the
			// previous interval is never reused.
			string destinationWithPrefixedDirAndPostfixedNumber = string.Empty;

			for(int j = 0; j < timeIntervals.Length; j++) {
				// Reads the volatile field, not the combo box. In the dry run this method runs on
				// the UI thread, where Invoke calls the delegate directly. In the real pass it
				// runs on a worker thread.
				switch((ExportRawDataFormat)selectedFormat) {
				//
				case ExportRawDataFormat.Brw:
					// getFilePath reads form controls, so it must run on the UI thread. Invoke is
					// synchronous, so the path is set before the next line runs.
					this.Invoke(new MethodInvoker(() => destinationWithPrefixedDirAndPostfixedNumber = getFilePath(null, ".brw")));
					// Intervals are numbered only when there are several of them.
					if(timeIntervals.Length != 1)	// If only 1 interval -> same as the generic non batch exporting
						destinationWithPrefixedDirAndPostfixedNumber = IOUtilities.GetProgressiveFileNameFullPath(destinationWithPrefixedDirAndPostfixedNumber, AppPreferences.Instance.exportSettings.timeIntervalTag, j, fileNumberFormat);
					// The dry run records any existing target and skips writing. A random id
					// identifies each entry for CheckExportParams.
					if(testExportParams != null) {
						if(File.Exists(destinationWithPrefixedDirAndPostfixedNumber))
							testExportParams.AddExistingFile(destinationWithPrefixedDirAndPostfixedNumber, new Random().Next());
						break;
					}

					// Awaited, so the next interval starts only after this file is finished.
					await exportToBrw(device, rChCoords, destinationWithPrefixedDirAndPostfixedNumber, timeIntervals[j], token, progress: childNestedProgress);

					if(nestedProgress != null)
						nestedProgress.Report((double)(j + 1) / (double)timeIntervals.Length);
					break;

				case ExportRawDataFormat.Mat:
					// Reads the settings mirrors of the .mat controls, which their handlers keep
					// up to date, rather than the controls themselves.
					if(UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.exportMatRawMethod == ExportMatRawMethod.perChannelArrays) {
						if(UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.groupChannels) {
							Invoke((MethodInvoker)(() => destinationWithPrefixedDirAndPostfixedNumber = getFilePath(null, ".mat")));
							if(timeIntervals.Length != 1) {	//"single" tagged options
								destinationWithPrefixedDirAndPostfixedNumber = IOUtilities.GetProgressiveFileNameFullPath(destinationWithPrefixedDirAndPostfixedNumber, AppPreferences.Instance.exportSettings.timeIntervalTag, j, fileNumberFormat);
							}
							if(testExportParams != null) {
								if(File.Exists(destinationWithPrefixedDirAndPostfixedNumber))
									testExportParams.AddExistingFile(destinationWithPrefixedDirAndPostfixedNumber, new Random().Next());
								break;
							}
							// Runs synchronously on the current thread, which in the real pass is
							// the export worker task.
							writingToMat(device, rChCoords, destinationWithPrefixedDirAndPostfixedNumber, timeIntervals[j], token, childNestedProgress);
							break;
						}

						// One output file per channel. The names differ only by the channel tag
						// added in getFileNamingLabel.
						string[] destinationMatWithPrefixedDirAndPostfixedNumber = new string[rChCoords.Length];
						// All channel file names are built in one UI thread call, since
						// getFilePath reads the naming and folder controls.
						Invoke((MethodInvoker)(() => {
							for(int i = 0; i < rChCoords.Length; i++) {
								destinationMatWithPrefixedDirAndPostfixedNumber[i] = getFilePath(rChCoords[i], ".mat");
							}
						}));
						for(int i = 0; i < rChCoords.Length; i++) {
							// Each per-channel name gets the same interval number j, so files of
							// the same interval share the number and differ only by the channel
							// tag.
							if(timeIntervals.Length != 1) {	//"single" tagged options
								destinationMatWithPrefixedDirAndPostfixedNumber[i] = IOUtilities.GetProgressiveFileNameFullPath(
																		destinationMatWithPrefixedDirAndPostfixedNumber[i], AppPreferences.Instance.exportSettings.timeIntervalTag,
																		j, fileNumberFormat);
							}
							if(testExportParams != null && File.Exists(destinationMatWithPrefixedDirAndPostfixedNumber[i])) {
								testExportParams.AddExistingFile(destinationMatWithPrefixedDirAndPostfixedNumber[i], new Random().Next());
							}
						}
						// Leaves the dry run only after every channel's file has been checked.
						if(testExportParams != null)
							break;

						// One file per channel, all filled from the same block reads of the
						// device.
						writingChannelsToMatSeparately(device, rChCoords, destinationMatWithPrefixedDirAndPostfixedNumber, timeIntervals[j], token, childNestedProgress);
					}
					else {	// ExportMatRawMethod.fullMatrix: the whole matrix in a single file
						Invoke((MethodInvoker)(() => destinationWithPrefixedDirAndPostfixedNumber = getFilePath(null, ".mat")));
						if(timeIntervals.Length != 1) {	//"single" tagged options
							destinationWithPrefixedDirAndPostfixedNumber = IOUtilities.GetProgressiveFileNameFullPath(destinationWithPrefixedDirAndPostfixedNumber, AppPreferences.Instance.exportSettings.timeIntervalTag, j, fileNumberFormat);
						}
						if(testExportParams != null) {
							// The same id is used for the existing-file entry and the
							// invalid-interval entry, so both can be matched to the same output
							// file.
							int fileId = new Random().Next();
							if(File.Exists(destinationWithPrefixedDirAndPostfixedNumber)) {
								testExportParams.AddExistingFile(destinationWithPrefixedDirAndPostfixedNumber, fileId);
							}
							// Check if it exceedes the allowed limit for Matlab matrixes
							const int maxElementsInMat = 2147482623;
							int bytesPerElement = UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.rawDataCodingType == RawDataCodingType.MicroVolt ? 8 : 2;
							// Each integer division truncates. For example, a 64x64 chip gives
							// 2147482623/64/64/8 = 65535 frames for Voltage (8 bytes per element)
							// and 262143 frames for ADC (2 bytes per element). Intervals longer
							// than this are flagged below, not exported.
							int maximumFramesInMat = maxElementsInMat / info.MeaChip.LayoutNRows / info.MeaChip.LayoutNCols / bytesPerElement;
							string message = "It is impossible to export a full 3D matrix of " +
								info.MeaChip.LayoutNRows + "x" + info.MeaChip.LayoutNCols + " elements as " + UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.rawDataCodingType
								+ " with more than " + maximumFramesInMat + " frames (" + info.FramesToSec(maximumFramesInMat).ToString("0.00") + " s).";
							// Intervals are only flagged here. The decision to drop or abort is
							// made by CheckExportParams in exportButton_Click.
							if(timeIntervals[j].Duration > maximumFramesInMat)
								testExportParams.AddInvalidInterval(message, timeIntervals[j], fileId);
							break;
						}

						// The temporary file name is a new Guid under BWApp.TempPath, so parallel
						// exports never share a buffer file.
						string tempPath = BWApp.TempPath + Guid.NewGuid().ToString() + ".tmp";

						// CreateNew with a fresh Guid name means this never reuses an existing
						// file. The file acts as the backing buffer for the 3D matrix.
						using(FileStream fileBuffer = new FileStream(tempPath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read, 4096, FileOptions.DeleteOnClose)) {
							// Progress is split 95/5 between filling the buffer and writing the
							// .mat file.
							childNestedProgress.SetNextShare(95);
							// Fills the buffer with the 3D matrix and returns the list whose only
							// entry is the "RawMatrix" array backed by fileBuffer.
							List<MLArray> matInfo = await writingDataToStreamAsync(rChCoords, timeIntervals[j], fileBuffer, token, childNestedProgress);
							childNestedProgress.SetNextShare(5);
							// The sampling rate, frame range and, for ADC counts, the conversion
							// entries follow the matrix in the same file.
							fillInTheDescription(matInfo, timeIntervals[j]);
							MatFileWriter matFileWriter = new MatFileWriter(destinationWithPrefixedDirAndPostfixedNumber, matInfo, false);
							// Written inside the using block because the matrix array reads from
							// fileBuffer. DeleteOnClose removes the temporary file when the stream
							// is disposed.
							await matFileWriter.WriteAsync(token, childNestedProgress);
						}
					}
					break;

				case ExportRawDataFormat.Avi:
					// Video files use the same naming and interval numbering as the other formats.
					Invoke((MethodInvoker)(() => destinationWithPrefixedDirAndPostfixedNumber = getFilePath(null, ".avi")));
					if(timeIntervals.Length != 1) {	//"single" tagged options
						destinationWithPrefixedDirAndPostfixedNumber = IOUtilities.GetProgressiveFileNameFullPath(destinationWithPrefixedDirAndPostfixedNumber, AppPreferences.Instance.exportSettings.timeIntervalTag, j, fileNumberFormat);
					}
					if(testExportParams != null) {
						if(File.Exists(destinationWithPrefixedDirAndPostfixedNumber)) {
							testExportParams.AddExistingFile(destinationWithPrefixedDirAndPostfixedNumber, new Random().Next());
						}
						// Only the first interval opens the codec dialog. The options it stores in
						// toAviOpts are reused for every interval in the real pass.
						if(j != 0) break;
						await exportToVideo(testExportParams, device, destinationWithPrefixedDirAndPostfixedNumber, timeIntervals[j], token, childNestedProgress);
						break;
					}

					// The real pass renders frames with the codec options stored in toAviOpts by
					// the dry run.
					await exportToVideo(null, device, destinationWithPrefixedDirAndPostfixedNumber, timeIntervals[j], token, childNestedProgress);
					break;
				// Other format values write nothing but still report this interval's progress
				// below.
				default:
					break;
				}

				// Reports the finished fraction of intervals. For example, interval index 1 of 4
				// reports 0.5.
				if(nestedProgress != null)
					nestedProgress.Report((double)(j + 1) / (double)timeIntervals.Length);
			}
		}

		//-------------------------------------------
		// Exporting Methods
		//-------------------------------------------
		async Task exportToBrw(Device device, ChCoord[] selectedChsCoords, string destinationFile, TimeInterval timeInterval,
								CancellationToken cancellationToken, IProgressNestable<double> progress) {
			// Runs on the thread pool. Control values are read through Invoke.
			await Task.Run(() => {
				long from = timeInterval.Begin;
				// This is a length in frames, not an end frame.
				long to = timeInterval.End - timeInterval.Begin;
				// The recording info is cloned so that clearing streams and changing the frame
				// count does not alter the device's own info.
				MeaRecInfo copyInfo = device.MeaRecInfo.DeepClone();
				// The clone's streams are replaced by a raw stream of the selected channels, and
				// its frame count is set to the interval length, so the written header describes
				// only the exported data.
				copyInfo.ClearStreams();
				copyInfo.SetRawStream(selectedChsCoords);
				copyInfo.NRecFrames = to;

				IStorageBrwFile brwFile = null;
				int level = 0;
				this.Invoke(new MethodInvoker(delegate { level = brwVersionComboBox.SelectedIndex; }));
				switch(level) {
				case 0:
					brwFile = new BrwFileLevel0(destinationFile, copyInfo, device.ISourceMea.ExpNotes);
					break;
				case 1:
					brwFile = new BrwFileLevel0(destinationFile, copyInfo, device.ISourceMea.ExpNotes);
					break;
				}

				// Writing must be initialised before the notes and raw blocks are stored.
				// FinishWriting ends both the normal path and the cancelled path.
				brwFile.InitWriting();
				brwFile.StoreAdditionalInformation(device.ISourceMea.ExpNotes, -1, StreamType.Null);

				// Shortens the read if the interval runs past the end of the recording.
				if(from + to > device.MeaRecInfo.NRecFrames)
					to = device.MeaRecInfo.NRecFrames - from;
				// Up to 4096 frames per read. For example, an interval of 10000 frames is read as
				// 4096, 4096 and 1808.
				int bufferLength = 4096;
				// Positions the device at the interval start. The block reads then advance through
				// the interval in order.
				device.SeekFrameNumber(from);

				long exportedSamples = 0;
				while(to - exportedSamples > 0) {
					// A cancelled export closes the file with the frames written so far.
					if(cancellationToken.IsCancellationRequested) { brwFile.FinishWriting(); cancellationToken.ThrowIfCancellationRequested(); }
					// The cast is in range because blockLen never exceeds bufferLength.
					int blockLen = to - exportedSamples > bufferLength ? bufferLength : (int)(to - exportedSamples);
					byte[] data = device.GetRawNextDigitalDataBytes(selectedChsCoords, blockLen);
					// Each block of bytes for all selected channels is written as soon as it is
					// read, so memory use stays at one block.
					brwFile.WriteRawData(0, data, blockLen);
					exportedSamples += blockLen;

					// The fraction is taken over the possibly shortened length, so it reaches 1 on
					// the last block.
					if(progress != null)
						progress.Report((double)exportedSamples / to);
				}
				brwFile.FinishWriting();

			});
		}



		void fillInTheDescription(List<MLArray> matInfo, TimeInterval timeInterval) {
			// Adds scalar entries to the list that goes into the same .mat file as the data:
			// sampling rate, interval start and interval end in frames.
			MLDouble sampRate = new MLDouble("SamplingFrequency", new double[] { info.SamplingRate }, 1);
			MLDouble startFrame = new MLDouble("StartFrame", new double[] { timeInterval.Begin }, 1);
			MLDouble stopFrame = new MLDouble("StopFrame", new double[] { timeInterval.End }, 1);

			matInfo.Add(sampRate);
			matInfo.Add(startFrame);
			matInfo.Add(stopFrame);

			// ADC counts also need the conversion factor and offset. The two variables are reused
			// for these entries.
			if(UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.rawDataCodingType == RawDataCodingType.AdcCounts) {
				// Added only for ADC counts. The voltage coding stores samples that need no
				// conversion.
				sampRate = new MLDouble("ADCCountsToMV", new double[] { info.GetADCCountsToMV(false) }, 1);
				startFrame = new MLDouble("MVOffset", new double[] { info.GetMVOffset(false) }, 1);
				matInfo.Add(sampRate);
				matInfo.Add(startFrame);
			}
		}



		async Task exportToVideo(TestExportParams testExportParams = null, Device device = null, string toFile = null, TimeInterval timeInterval = null,
								  CancellationToken cancellationToken = default(CancellationToken), IProgressNestable<double> progress = null) {

			await Task.Run(() => {
				// The options are read once per call, so changes made during an export do not
				// affect it.
				ExportCamShotSize shotSize = UserSettings.Instance.exportRawDataSettings.expVideoOptions.expVideoSize;
				int frameRate = UserSettings.Instance.exportRawDataSettings.expVideoOptions.frameRate;
				int videoSpeed = UserSettings.Instance.exportRawDataSettings.expVideoOptions.videoSpeed;

				// The screenshot sets the frame size and pixel format of the AVI stream. It is
				// disposed in the finally block.
				Bitmap screenShot = CommandsControl.Instance.DeviceImage.GetDeviceImageScreenshotBitmap((int)shotSize, (int)shotSize, false);

				try {
					if(testExportParams != null) {
						// Cleared before the dialog, so a failed choice does not leave options
						// from an earlier export in place.
						toAviOpts = new AVICOMPRESSOPTIONS();
						bool success = true;
						this.Invoke(new MethodInvoker(() => {
							try {
								// The codec dialog needs a window handle, so it runs on the UI
								// thread. The screenshot serves as its preview frame, and a
								// temporary path and 25 fps are used for the trial.
								success = AviManager.ChooseAviCompressOptions(this.Handle, BWApp.GenerateTempFilePath(".avi"), 25, screenShot, out toAviOpts);
							}
							catch(AviWriteException ex) {
								success = false;
								string message = "An error occurred while trying to write the AVI file.";
								if(!string.IsNullOrEmpty(ex.FourCC))
									message = message + Environment.NewLine + "You may try to use a different codec than \"" + ex.FourCC + "\"";
								MessageForm.ShowInvoke(this, "AVI file open error", message);
							}
							catch(Exception) {
								success = false;
								MessageForm.ShowInvoke(this, "AVI file open error", "An error occurred while trying to write the AVI file.");
							}
						}));
						// A failed codec choice sets Cancel, and exportButton_Click then returns
						// without exporting.
						if(!success)
							testExportParams.Cancel = true;
						// The dry run writes no frames. The finally block still disposes the
						// screenshot.
						return;
					}

					AviManager aviManager;
					try {
						// Opens the destination AVI for writing. Any failure is reported below as
						// a location problem.
						aviManager = new AviManager(toFile, false);
					}
					catch(Exception) {
						MessageForm.ShowInvoke(this, "AVI file open error", "Impossible to write to the location: " + toFile + ".  The file might be in use or open in another program, or the file or folder might be read-only.");
						// The error has already been shown to the user. Turning it into a
						// cancellation makes exportButton_Click skip the generic exception dialog
						// and the "Export completed" message.
						throw new OperationCanceledException(cancellationToken);
					}

					// The bits are locked only to read the stride. cbSize is stride * height, the
					// byte size of one frame, and the bitmap is unlocked right away.
					BitmapData bmpData = screenShot.LockBits(new Rectangle(0, 0, screenShot.Width, screenShot.Height), ImageLockMode.ReadOnly, screenShot.PixelFormat);
					int cbSize = bmpData.Stride * bmpData.Height;
					int sw = screenShot.Width;
					int sh = screenShot.Height;
					screenShot.UnlockBits(bmpData);

					// The stream takes the codec options chosen in the dry run, the frame rate
					// setting, and the frame size and pixel format measured from the screenshot.
					VideoStream videoStream = aviManager.AddVideoStream(toAviOpts, frameRate, cbSize, sw, sh, bmpData.PixelFormat);

					// This is the number of recorded samples that each video frame advances. For
					// example, at 10000 Hz and 10 fps, speed 1 gives 1000 samples (real time),
					// speed 5 gives 5000 (faster) and speed -4 gives 250 (slower). Speed is never
					// 0 here, because the track bar handler stores 1 instead of 0.
					int skippedFrames = videoSpeed > 0 ? (int)Math.Floor(info.SamplingRate / frameRate * videoSpeed) : (int)Math.Floor(info.SamplingRate / frameRate / -videoSpeed);
					// Steps by skippedFrames samples per video frame. Each frame is computed from
					// the variance starting at startSample.
					for(long startSample = timeInterval.Begin; startSample < timeInterval.End; startSample += skippedFrames) {
						// A cancelled export closes the AVI with the frames written so far before
						// throwing.
						if(cancellationToken.IsCancellationRequested) {
							aviManager.Close();
							throw new OperationCanceledException(cancellationToken);
						}
						// The variance window length is converted from the varianceBin setting in
						// milliseconds to frames, and the display settings of the main view are
						// used.
						double[][] varianceResult = device.GetVariance(startSample,
							(int)info.MsToFrames(UserSettings.Instance.rrdSettings.varianceBin), UserSettings.Instance.rrdSettings.varianceGain,
						UserSettings.Instance.rrdSettings.minimumDisplayedVoltage, true);

						// The frame is drawn at the size factor times the chip layout, using the
						// colour settings of the main view, and is disposed once added to the
						// stream.
						using(Bitmap picture = DeviceImage.GetBitmapValues(
																		   (int)shotSize * info.MeaChip.LayoutNCols, (int)shotSize * info.MeaChip.LayoutNRows,
																		   varianceResult,
																		   UserSettings.Instance.rrdSettings.minimumDisplayedVoltage,
																		   UserSettings.Instance.rrdSettings.maximumDisplayedVoltage,
																		   UserSettings.Instance.rrdSettings.colorGradient,
																		   UserSettings.Instance.rrdSettings.isColorExp,
																		   UserSettings.Instance.rrdSettings.colorExpFactor))
						{
							videoStream.AddFrame(picture);
						}
						// Progress is the offset of this frame's start sample within the interval.
						if(progress != null)
							progress.Report((double)(startSample - timeInterval.Begin) / (double)timeInterval.Duration);
					}
					// Closing the manager completes the AVI file. The cancellation path above
					// closes it before throwing.
					aviManager.Close();
				}
				finally {
					if(screenShot != null)
						screenShot.Dispose();
				}

			});
		}

		private void writingToMat(Device device, ChCoord[] chsCoords, string destinationFile, TimeInterval timeInterval,
			CancellationToken cancellationToken, IProgressNestable<double> progress) {
			// Built first so that both the normal end and a cancelled end can close the file with
			// these entries.
			List<MLArray> resultsDescription = new List<MLArray>();
			fillInTheDescription(resultsDescription, timeInterval);

			long from = timeInterval.Begin;
			long to = (timeInterval.End - timeInterval.Begin);
			long exportedSamples = 0;
			List<MLArray> results;
			MatFileBuilder matOutput = null;
			// Up to 1024 frames per block. For example, 2500 frames are read as 1024, 1024 and
			// 452.
			int bufferLength = 1024;

			// Positions the device at the interval start. Each GetRawNext call then reads the
			// following block.
			device.SeekFrameNumber(from);

			switch(UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.rawDataCodingType) {
			case RawDataCodingType.MicroVolt:
				results = new List<MLArray>();
				// Reused across blocks. Each block builds new channel arrays with the same names
				// in the same channel order.
				MLDouble[] analogChs = new MLDouble[chsCoords.Length];
				while(to - exportedSamples > 0) {
					int blockLen = to - exportedSamples > bufferLength ? bufferLength : (int)(to - exportedSamples);
					// One array of samples per channel, in the order of chsCoords.
					double[][] data = device.GetRawNextAnalogData(chsCoords, blockLen);
					results.Clear();
					for(int i = 0; i < chsCoords.Length; i++) {
						analogChs[i] = new MLDouble("Ch" + chsCoords[i].ToString("_", "00"), data[i], 1);
						results.Add(analogChs[i]);
					}
					// A cancelled export closes the file it has begun.
					if(cancellationToken.IsCancellationRequested) { matOutput?.EndWrite(resultsDescription); cancellationToken.ThrowIfCancellationRequested(); }
					// Progress is reported halfway through each block before writing and at its
					// end after writing.
					if(progress != null)
						progress.Report((exportedSamples + blockLen * 0.5) / to);
					// The first block creates the builder with the full [1, to] size of each
					// channel, and later blocks are appended. For example, to = 2500 with a 1024
					// buffer gives blocks of 1024, 1024 and 452.
					if(exportedSamples == 0) { //if any writing has not been made
						var chsDimensions = new int[chsCoords.Length][];
						for(int i = 0; i < chsCoords.Length; i++) {
							chsDimensions[i] = new int[] { 1, (int)to };
						}
						// The first block creates the file with each channel's final [1, to] size.
						// Later blocks only append.
						matOutput = new MatFileBuilder(destinationFile, results, chsDimensions);
					}
					else {
						// Appends this block to each channel variable opened by the first block.
						matOutput.AppendData(results);
					}
					if(cancellationToken.IsCancellationRequested) { matOutput?.EndWrite(resultsDescription); cancellationToken.ThrowIfCancellationRequested(); }
					if(progress != null)
						progress.Report((exportedSamples + blockLen) / (double)to);
					// Advanced only after the block is written, so the exportedSamples == 0 test
					// marks only the first block.
					exportedSamples += blockLen;
				}
				// Closes the file and writes the description entries after the channel data.
				matOutput.EndWrite(resultsDescription);
				break;
			case RawDataCodingType.AdcCounts:
				// Same flow as the voltage branch, with 16-bit ADC samples stored as int16 channel
				// arrays.
				results = new List<MLArray>();
				MLInt16[] digitalChs = new MLInt16[chsCoords.Length];
				while(to - exportedSamples > 0) {
					int blockLen = to - exportedSamples > bufferLength ? bufferLength : (int)(to - exportedSamples);
					// One array of ADC counts per channel, in the order of chsCoords.
					short[][] data = device.GetRawNextDigitalData(chsCoords, blockLen);
					results.Clear();
					for(int i = 0; i < chsCoords.Length; i++) {
						digitalChs[i] = new MLInt16("Ch" + chsCoords[i].ToString("_", "00"), data[i], 1);
						results.Add(digitalChs[i]);
					}
					if(cancellationToken.IsCancellationRequested) { matOutput?.EndWrite(resultsDescription); cancellationToken.ThrowIfCancellationRequested(); }
					if(progress != null)
						progress.Report((exportedSamples + blockLen * 0.5) / to);
					if(exportedSamples == 0) { //if any writing has not been made
						var chsDimensions = new int[chsCoords.Length][];
						for(int i = 0; i < chsCoords.Length; i++) {
							chsDimensions[i] = new int[] { 1, (int)to };
						}
						matOutput = new MatFileBuilder(destinationFile, results, chsDimensions);
					}
					else {
						matOutput.AppendData(results);
					}
					if(cancellationToken.IsCancellationRequested) { matOutput?.EndWrite(resultsDescription); cancellationToken.ThrowIfCancellationRequested(); }
					if(progress != null)
						progress.Report((exportedSamples + blockLen) / (double)to);
					exportedSamples += blockLen;
				}
				// Closes the file and writes the description entries after the channel data.
				matOutput.EndWrite(resultsDescription);
				break;
			}
		}

		private void writingChannelsToMatSeparately(Device device, ChCoord[] chsCoords, string[] destinationFiles, TimeInterval timeInterval,
			CancellationToken cancellationToken, IProgressNestable<double> progress) {
			// Every per-channel file receives the same description entries.
			List<MLArray> resultsDescription = new List<MLArray>();
			fillInTheDescription(resultsDescription, timeInterval);

			long from = timeInterval.Begin;
			long to = (timeInterval.End - timeInterval.Begin);
			long exportedSamples = 0;
			// Blocks are up to 4096 frames here, against 1024 in writingToMat.
			int bufferLength = 4096;

			device.SeekFrameNumber(from);

			// One list per channel, so each file builder receives only its own channel's array.
			List<MLArray>[] results = new List<MLArray>[chsCoords.Length];
			for(int i = 0; i < chsCoords.Length; i++) {
				results[i] = new List<MLArray>();
			}

			// The builder for channel i writes to destinationFiles[i]. Both arrays follow the
			// order of chsCoords.
			MatFileBuilder[] matOutputs = new MatFileBuilder[chsCoords.Length];

			switch(UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.rawDataCodingType) {
			case RawDataCodingType.MicroVolt:
				while(to - exportedSamples > 0) {
					int blockLen = to - exportedSamples > bufferLength ? bufferLength : (int)(to - exportedSamples);
					double[][] data = device.GetRawNextAnalogData(chsCoords, blockLen);
					// The lists are emptied before each block, so a builder never receives an
					// earlier block again.
					Array.ForEach(results, l => l.Clear());
					for(int i = 0; i < chsCoords.Length; i++) {
						MLDouble current = new MLDouble("Ch" + chsCoords[i].ToString("_", "00"), data[i], 1);
						results[i].Add(current);
					}
					// A cancelled export closes the files it has begun.
					if(cancellationToken.IsCancellationRequested) { foreach(MatFileBuilder item in matOutputs) item?.EndWrite(resultsDescription); cancellationToken.ThrowIfCancellationRequested(); }
					if(progress != null)
						progress.Report((exportedSamples + blockLen * 0.5) / to);
					if(exportedSamples == 0) { //if any writing has not been made
						// A single dimension entry, because each file holds only one channel.
						var chsDimensions = new int[1][];
						chsDimensions[0] = new int[] { 1, (int)to };
						for(int i = 0; i < chsCoords.Length; i++) {
							// Every channel file is created on the first block with that channel's
							// final [1, to] size.
							matOutputs[i] = new MatFileBuilder(destinationFiles[i], results[i], chsDimensions);
						}
					}
					else {
						for(int i = 0; i < chsCoords.Length; i++) {
							// Appends each channel's new block to its own file.
							matOutputs[i].AppendData(results[i]);
						}
					}
					if(cancellationToken.IsCancellationRequested) { foreach(MatFileBuilder item in matOutputs) item?.EndWrite(resultsDescription); cancellationToken.ThrowIfCancellationRequested(); }
					if(progress != null)
						progress.Report((exportedSamples + blockLen) / (double)to);
					exportedSamples += blockLen;
				}
				// Closes every channel file and writes the description entries into each one.
				foreach(MatFileBuilder item in matOutputs)
					item.EndWrite(resultsDescription);
				break;
			case RawDataCodingType.AdcCounts:
				// Same flow as the voltage branch, with ADC counts stored as int16 arrays.
				while(to - exportedSamples > 0) {
					int blockLen = to - exportedSamples > bufferLength ? bufferLength : (int)(to - exportedSamples);
					short[][] data = device.GetRawNextDigitalData(chsCoords, blockLen);
					Array.ForEach(results, l => l.Clear());
					for(int i = 0; i < chsCoords.Length; i++) {
						MLInt16 current = new MLInt16("Ch" + chsCoords[i].ToString("_", "00"), data[i], 1);
						results[i].Add(current);
					}
					if(cancellationToken.IsCancellationRequested) { foreach(MatFileBuilder item in matOutputs) item?.EndWrite(resultsDescription); cancellationToken.ThrowIfCancellationRequested(); }
					if(progress != null)
						progress.Report((exportedSamples + blockLen * 0.5) / to);
					if(exportedSamples == 0) { //if any writing has not been made
						var chsDimensions = new int[1][];
						chsDimensions[0] = new int[] { 1, (int)to };
						for(int i = 0; i < chsCoords.Length; i++) {
							// Every channel file is created on the first block with that channel's
							// final [1, to] size.
							matOutputs[i] = new MatFileBuilder(destinationFiles[i], results[i], chsDimensions);
						}
					}
					else {
						for(int i = 0; i < chsCoords.Length; i++) {
							matOutputs[i].AppendData(results[i]);
						}
					}
					if(cancellationToken.IsCancellationRequested) { foreach(MatFileBuilder item in matOutputs) item?.EndWrite(resultsDescription); cancellationToken.ThrowIfCancellationRequested(); }
					if(progress != null)
						progress.Report((exportedSamples + blockLen) / (double)to);
					exportedSamples += blockLen;
				}
				// Closes every channel file and writes the description entries into each one.
				foreach(MatFileBuilder item in matOutputs)
					item.EndWrite(resultsDescription);
				break;
			}
		}

		async Task<List<MLArray>> writingDataToStreamAsync(ChCoord[] chsCoords, TimeInterval timeInterval, FileStream fileBuffer,
												 CancellationToken cancellationToken, IProgressNestable<double> progress) {
			// The frame count is cast to int below, so longer intervals are rejected here.
			if(timeInterval.End - timeInterval.Begin > int.MaxValue)
				throw new ArgumentException("Invalid time interval");

			return await Task.Run(() => {
				// Stops before the device is moved if cancellation was requested while the task
				// was queued.
				cancellationToken.ThrowIfCancellationRequested();

				long from = timeInterval.Begin;
				int to = (int)(timeInterval.End - timeInterval.Begin);
				int exportedSamples = 0;
				int bufferLength = 4096;

				// Positions the device at the interval start. The block reads then cover the
				// interval in order.
				device.SeekFrameNumber(from);

				List<MLArray> descriptions = new List<MLArray>();

				// The buffer layout uses the chip layout, not the number of selected channels, so
				// the matrix always spans the whole chip.
				int nRows = info.MeaChip.LayoutNRows;
				int nCols = info.MeaChip.LayoutNCols;

				if(UserSettings.Instance.exportRawDataSettings.expMatRawDataOptions.rawDataCodingType == RawDataCodingType.MicroVolt) {
					MLArray currentDescription;
					while(to - exportedSamples > 0) {
						cancellationToken.ThrowIfCancellationRequested();
						int blockLen = to - exportedSamples > bufferLength ? bufferLength : (int)(to - exportedSamples);
						double[][] data = device.GetRawNextAnalogData(chsCoords, blockLen);
						// Frames are the outer loop. Each sample is written at its own computed
						// offset, so the writes within a frame jump between electrode positions.
						for(int k = 0; k < blockLen; k++) {
							for(int i = 0; i < chsCoords.Length; i++) {
								// Lays the samples out in MATLAB column-major order for an nRows x
								// nCols x frames array: row varies fastest, then column, then
								// frame, and each Voltage element takes 8 bytes. For example, with
								// a 64x64 layout, the channel at Row 2, Col 3 in frame 5 is
								// element 1 + 2*64 + 5*4096 = 20609, which is byte offset 164872.
								// Electrodes not in chsCoords are never written.
								fileBuffer.Position =
									8 * ((chsCoords[i].Row - 1) + (chsCoords[i].Col - 1) * nRows + (exportedSamples + k) * nRows * nCols);
								// BitConverter gives the 8 bytes of the double in the machine's
								// byte order.
								byte[] tmp = BitConverter.GetBytes(data[i][k]);
								fileBuffer.Write(tmp, 0, tmp.Length);
							}
							// Reported once per frame, as the fraction of the interval already
							// written.
							if(progress != null)
								progress.Report((double)(exportedSamples + k) / to);
						}
						exportedSamples += blockLen;
					}
					// These dimensions must match the offset formula above, with rows first, then
					// columns, then frames. The array reads its data back from the temp stream
					// rather than from memory.
					currentDescription = new MLDouble("RawMatrix", fileBuffer, new int[] { nRows, nCols, to });
					descriptions.Add(currentDescription);
					return descriptions;
				}

				// ADC branch, reached only when the coding type is not voltage. The loop is the
				// same, with 2-byte samples.
				while(to - exportedSamples > 0) {
					cancellationToken.ThrowIfCancellationRequested();
					int blockLen = to - exportedSamples > bufferLength ? bufferLength : (int)(to - exportedSamples);
					short[][] data = device.GetRawNextDigitalData(chsCoords, blockLen);
					for(int k = 0; k < blockLen; k++) {
						for(int i = 0; i < chsCoords.Length; i++) {
							// Same column-major layout as the Voltage branch, with 2 bytes per ADC
							// sample. For example, element 20609 is at byte offset 41218.
							fileBuffer.Position =
								2 * ((chsCoords[i].Row - 1) + (chsCoords[i].Col - 1) * nRows + (exportedSamples + k) * nRows * nCols);
							// BitConverter gives the 2 bytes of the short in the machine's byte
							// order.
							byte[] tmp = BitConverter.GetBytes(data[i][k]);
							fileBuffer.Write(tmp, 0, tmp.Length);
						}
						if(progress != null)
							progress.Report((double)(exportedSamples + k) / to);
					}
					exportedSamples += blockLen;
				}
				// Same dimensions as the voltage matrix, stored as int16 and read back from the
				// same buffer stream.
				MLArray MLDescription = new MLInt16("RawMatrix", fileBuffer, new int[] { nRows, nCols, to });

				descriptions.Add(MLDescription);
				return descriptions;
			});
		}



		/// <summary>
		/// Override of Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			// The components container owns the ErrorProvider and the context menu created with
			// it, so disposing it releases both.
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>

		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.cancelButton = new System.Windows.Forms.Button();
			this.exportButton = new System.Windows.Forms.Button();
			this.optionGroupBox = new System.Windows.Forms.GroupBox();
			this.rawOptionGroupBox = new System.Windows.Forms.GroupBox();
			this.limitToChsCheckBox = new System.Windows.Forms.CheckBox();
			this.selectChsButton = new System.Windows.Forms.Button();
			this.ExportAsLabel = new System.Windows.Forms.Label();
			this.formatComboBox = new System.Windows.Forms.ComboBox();
			this.limitToTimeIntervalsCheckBox = new System.Windows.Forms.CheckBox();
			this.selectTimeIntervalsButton = new System.Windows.Forms.Button();
			this.groupDataCheckBox = new System.Windows.Forms.CheckBox();
			this.fileNamingComboBox = new System.Windows.Forms.ComboBox();
			this.fileNameExampleLabel = new System.Windows.Forms.Label();
			this.fileNamingExampleLabel = new System.Windows.Forms.Label();
			this.destinationFolderLabel = new System.Windows.Forms.Label();
			this.destinationFolderPathTextBox = new System.Windows.Forms.TextBox();
			this.chooseDestinationFolderButton = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.fileNamingContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.filenameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.yyyymmdddateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mmddyydateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ddmmyydateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.destinationGroupBox = new System.Windows.Forms.GroupBox();
			this.fileNamingGroupBox = new System.Windows.Forms.GroupBox();
			this.chTagLabel = new System.Windows.Forms.Label();
			this.fileNamingSupportButton = new System.Windows.Forms.Button();
			this.matOptionsPanel = new System.Windows.Forms.Panel();
			this.rawExpFormatComboBox = new System.Windows.Forms.ComboBox();
			this.rawExpFormatLabel = new System.Windows.Forms.Label();
			this.codingTypeLabel = new System.Windows.Forms.Label();
			this.codingTypeComboBox = new System.Windows.Forms.ComboBox();
			this.videoOptionsPanel = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.videoSpeedTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.videoFpsNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.videoSpeedTrackBar = new System.Windows.Forms.TrackBar();
			this.videoSizeLabel = new System.Windows.Forms.Label();
			this.videoSizeComboBox = new System.Windows.Forms.ComboBox();
			this.brwOptionsPanel = new System.Windows.Forms.Panel();
			this.brwVersionComboBox = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label9 = new System.Windows.Forms.Label();
			this.optionGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.fileNamingContextMenuStrip.SuspendLayout();
			this.destinationGroupBox.SuspendLayout();
			this.fileNamingGroupBox.SuspendLayout();
			this.matOptionsPanel.SuspendLayout();
			this.videoOptionsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.videoFpsNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.videoSpeedTrackBar)).BeginInit();
			this.brwOptionsPanel.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(415, 248);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 20;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// exportButton
			// 
			this.exportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.exportButton.Location = new System.Drawing.Point(496, 248);
			this.exportButton.Name = "exportButton";
			this.exportButton.Size = new System.Drawing.Size(75, 23);
			this.exportButton.TabIndex = 19;
			this.exportButton.Text = "Export";
			this.exportButton.UseVisualStyleBackColor = true;
			this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
			// 
			// optionGroupBox
			// 
			this.optionGroupBox.AutoSize = true;
			this.optionGroupBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.optionGroupBox.Controls.Add(this.rawOptionGroupBox);
			this.optionGroupBox.Controls.Add(this.limitToTimeIntervalsCheckBox);
			this.optionGroupBox.Controls.Add(this.selectTimeIntervalsButton);
			this.optionGroupBox.Controls.Add(this.ExportAsLabel);
			this.optionGroupBox.Controls.Add(this.formatComboBox);
			this.optionGroupBox.Controls.Add(this.limitToChsCheckBox);
			this.optionGroupBox.Controls.Add(this.selectChsButton);
			this.optionGroupBox.Location = new System.Drawing.Point(4, 3);
			this.optionGroupBox.Name = "optionGroupBox";
			this.optionGroupBox.Size = new System.Drawing.Size(567, 107);
			this.optionGroupBox.TabIndex = 18;
			this.optionGroupBox.TabStop = false;
			this.optionGroupBox.Text = "Exporting Options";
			// 
			// rawOptionGroupBox
			// 
			this.rawOptionGroupBox.AutoSize = true;
			this.rawOptionGroupBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.rawOptionGroupBox.Location = new System.Drawing.Point(6, 83);
			this.rawOptionGroupBox.MinimumSize = new System.Drawing.Size(555, 0);
			this.rawOptionGroupBox.Name = "rawOptionGroupBox";
			this.rawOptionGroupBox.Size = new System.Drawing.Size(555, 5);
			this.rawOptionGroupBox.TabIndex = 45;
			this.rawOptionGroupBox.TabStop = false;
			this.rawOptionGroupBox.Text = "Options";
			// 
			// limitToChsCheckBox
			// 
			this.limitToChsCheckBox.AutoSize = true;
			this.limitToChsCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.limitToChsCheckBox.Location = new System.Drawing.Point(234, 25);
			this.limitToChsCheckBox.Name = "limitToChsCheckBox";
			this.limitToChsCheckBox.Size = new System.Drawing.Size(156, 17);
			this.limitToChsCheckBox.TabIndex = 32;
			this.limitToChsCheckBox.Text = "Export a subset of channels";
			this.limitToChsCheckBox.UseVisualStyleBackColor = true;
			this.limitToChsCheckBox.CheckedChanged += new System.EventHandler(this.limitToChsCheckBox_CheckedChanged);
			// 
			// selectChsButton
			// 
			this.selectChsButton.Enabled = false;
			this.selectChsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.selectChsButton.Location = new System.Drawing.Point(434, 22);
			this.selectChsButton.Name = "selectChsButton";
			this.selectChsButton.Size = new System.Drawing.Size(127, 23);
			this.selectChsButton.TabIndex = 33;
			this.selectChsButton.Text = "Select Channels...";
			this.selectChsButton.UseVisualStyleBackColor = true;
			this.selectChsButton.Click += new System.EventHandler(this.selectChsButton_Click);
			// 
			// ExportAsLabel
			// 
			this.ExportAsLabel.AutoSize = true;
			this.ExportAsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ExportAsLabel.Location = new System.Drawing.Point(6, 26);
			this.ExportAsLabel.Name = "ExportAsLabel";
			this.ExportAsLabel.Size = new System.Drawing.Size(42, 13);
			this.ExportAsLabel.TabIndex = 4;
			this.ExportAsLabel.Text = "Format:";
			// 
			// formatComboBox
			// 
			this.formatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.formatComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.formatComboBox.Location = new System.Drawing.Point(54, 22);
			this.formatComboBox.Name = "formatComboBox";
			this.formatComboBox.Size = new System.Drawing.Size(149, 21);
			this.formatComboBox.TabIndex = 2;
			this.formatComboBox.SelectedIndexChanged += new System.EventHandler(this.formatComboBox_SelectedIndexChanged);
			// 
			// limitToTimeIntervalsCheckBox
			// 
			this.limitToTimeIntervalsCheckBox.AutoSize = true;
			this.limitToTimeIntervalsCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.limitToTimeIntervalsCheckBox.Location = new System.Drawing.Point(234, 53);
			this.limitToTimeIntervalsCheckBox.Name = "limitToTimeIntervalsCheckBox";
			this.limitToTimeIntervalsCheckBox.Size = new System.Drawing.Size(175, 17);
			this.limitToTimeIntervalsCheckBox.TabIndex = 44;
			this.limitToTimeIntervalsCheckBox.Text = "Export a subset of time intervals";
			this.limitToTimeIntervalsCheckBox.UseVisualStyleBackColor = true;
			this.limitToTimeIntervalsCheckBox.CheckedChanged += new System.EventHandler(this.limitToTimeIntervalsCheckBox_CheckedChanged);
			// 
			// selectTimeIntervalsButton
			// 
			this.selectTimeIntervalsButton.Enabled = false;
			this.selectTimeIntervalsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.selectTimeIntervalsButton.Location = new System.Drawing.Point(434, 49);
			this.selectTimeIntervalsButton.Name = "selectTimeIntervalsButton";
			this.selectTimeIntervalsButton.Size = new System.Drawing.Size(127, 23);
			this.selectTimeIntervalsButton.TabIndex = 12;
			this.selectTimeIntervalsButton.Text = "Select Time Interval(s)...";
			this.selectTimeIntervalsButton.UseVisualStyleBackColor = true;
			this.selectTimeIntervalsButton.Click += new System.EventHandler(this.selectTimeIntervalsButton_Click);
			// 
			// groupDataCheckBox
			// 
			this.groupDataCheckBox.AutoSize = true;
			this.groupDataCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.groupDataCheckBox.Location = new System.Drawing.Point(338, 10);
			this.groupDataCheckBox.Name = "groupDataCheckBox";
			this.groupDataCheckBox.Size = new System.Drawing.Size(209, 17);
			this.groupDataCheckBox.TabIndex = 42;
			this.groupDataCheckBox.Text = "Group multi channel data in a single file";
			this.groupDataCheckBox.UseVisualStyleBackColor = true;
			this.groupDataCheckBox.CheckedChanged += new System.EventHandler(this.groupDataCheckBox_CheckedChanged);
			// 
			// fileNamingComboBox
			// 
			this.fileNamingComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.fileNamingComboBox.FormattingEnabled = true;
			this.fileNamingComboBox.Location = new System.Drawing.Point(6, 19);
			this.fileNamingComboBox.Name = "fileNamingComboBox";
			this.fileNamingComboBox.Size = new System.Drawing.Size(424, 21);
			this.fileNamingComboBox.TabIndex = 35;
			this.fileNamingComboBox.TextChanged += new System.EventHandler(this.fileNamingTextBox_TextChanged);
			this.fileNamingComboBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.fileNamingComboBox_KeyUp);
			this.fileNamingComboBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.fileNamingComboBox_MouseClick);
			// 
			// fileNameExampleLabel
			// 
			this.fileNameExampleLabel.AutoSize = true;
			this.fileNameExampleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.fileNameExampleLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.fileNameExampleLabel.Location = new System.Drawing.Point(5, 43);
			this.fileNameExampleLabel.Name = "fileNameExampleLabel";
			this.fileNameExampleLabel.Size = new System.Drawing.Size(50, 13);
			this.fileNameExampleLabel.TabIndex = 16;
			this.fileNameExampleLabel.Text = "Example:";
			// 
			// fileNamingExampleLabel
			// 
			this.fileNamingExampleLabel.AutoSize = true;
			this.fileNamingExampleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.fileNamingExampleLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.fileNamingExampleLabel.Location = new System.Drawing.Point(61, 43);
			this.fileNamingExampleLabel.Name = "fileNamingExampleLabel";
			this.fileNamingExampleLabel.Size = new System.Drawing.Size(76, 13);
			this.fileNamingExampleLabel.TabIndex = 17;
			this.fileNamingExampleLabel.Text = "Example Label";
			// 
			// destinationFolderLabel
			// 
			this.destinationFolderLabel.AutoSize = true;
			this.destinationFolderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.destinationFolderLabel.Location = new System.Drawing.Point(6, 28);
			this.destinationFolderLabel.Name = "destinationFolderLabel";
			this.destinationFolderLabel.Size = new System.Drawing.Size(78, 13);
			this.destinationFolderLabel.TabIndex = 13;
			this.destinationFolderLabel.Text = "Choose Folder:";
			// 
			// destinationFolderPathTextBox
			// 
			this.destinationFolderPathTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.destinationFolderPathTextBox.Location = new System.Drawing.Point(100, 26);
			this.destinationFolderPathTextBox.Name = "destinationFolderPathTextBox";
			this.destinationFolderPathTextBox.Size = new System.Drawing.Size(415, 18);
			this.destinationFolderPathTextBox.TabIndex = 11;
			this.destinationFolderPathTextBox.DoubleClick += new System.EventHandler(this.destinationFolderPathTextBox_DoubleClick);
			// 
			// chooseDestinationFolderButton
			// 
			this.chooseDestinationFolderButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.chooseDestinationFolderButton.Location = new System.Drawing.Point(527, 25);
			this.chooseDestinationFolderButton.Name = "chooseDestinationFolderButton";
			this.chooseDestinationFolderButton.Size = new System.Drawing.Size(29, 20);
			this.chooseDestinationFolderButton.TabIndex = 12;
			this.chooseDestinationFolderButton.Text = "...";
			this.chooseDestinationFolderButton.UseVisualStyleBackColor = true;
			this.chooseDestinationFolderButton.Click += new System.EventHandler(this.chooseDestinationFolderButton_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// fileNamingContextMenuStrip
			// 
			this.fileNamingContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.filenameToolStripMenuItem,
            this.yyyymmdddateToolStripMenuItem,
            this.mmddyydateToolStripMenuItem,
            this.ddmmyydateToolStripMenuItem});
			this.fileNamingContextMenuStrip.Name = "fileNamingContextMenuStrip";
			this.fileNamingContextMenuStrip.Size = new System.Drawing.Size(179, 92);
			this.fileNamingContextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.fileNamingContextMenuStrip_ItemClicked);
			// 
			// filenameToolStripMenuItem
			// 
			this.filenameToolStripMenuItem.Name = "filenameToolStripMenuItem";
			this.filenameToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.filenameToolStripMenuItem.Text = "sourcename";
			// 
			// yyyymmdddateToolStripMenuItem
			// 
			this.yyyymmdddateToolStripMenuItem.Name = "yyyymmdddateToolStripMenuItem";
			this.yyyymmdddateToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.yyyymmdddateToolStripMenuItem.Text = "yyyy-mm-dd (date)";
			// 
			// mmddyydateToolStripMenuItem
			// 
			this.mmddyydateToolStripMenuItem.Name = "mmddyydateToolStripMenuItem";
			this.mmddyydateToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.mmddyydateToolStripMenuItem.Text = "mm-dd-yy (date)";
			// 
			// ddmmyydateToolStripMenuItem
			// 
			this.ddmmyydateToolStripMenuItem.Name = "ddmmyydateToolStripMenuItem";
			this.ddmmyydateToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.ddmmyydateToolStripMenuItem.Text = "dd-mm-yy (date)";
			// 
			// destinationGroupBox
			// 
			this.destinationGroupBox.Controls.Add(this.fileNamingGroupBox);
			this.destinationGroupBox.Controls.Add(this.destinationFolderPathTextBox);
			this.destinationGroupBox.Controls.Add(this.chooseDestinationFolderButton);
			this.destinationGroupBox.Controls.Add(this.destinationFolderLabel);
			this.destinationGroupBox.Location = new System.Drawing.Point(1, 116);
			this.destinationGroupBox.Name = "destinationGroupBox";
			this.destinationGroupBox.Size = new System.Drawing.Size(570, 126);
			this.destinationGroupBox.TabIndex = 34;
			this.destinationGroupBox.TabStop = false;
			this.destinationGroupBox.Text = "Destination";
			// 
			// fileNamingGroupBox
			// 
			this.fileNamingGroupBox.Controls.Add(this.chTagLabel);
			this.fileNamingGroupBox.Controls.Add(this.fileNamingComboBox);
			this.fileNamingGroupBox.Controls.Add(this.fileNamingSupportButton);
			this.fileNamingGroupBox.Controls.Add(this.fileNameExampleLabel);
			this.fileNamingGroupBox.Controls.Add(this.fileNamingExampleLabel);
			this.fileNamingGroupBox.Location = new System.Drawing.Point(6, 51);
			this.fileNamingGroupBox.Name = "fileNamingGroupBox";
			this.fileNamingGroupBox.Size = new System.Drawing.Size(558, 68);
			this.fileNamingGroupBox.TabIndex = 35;
			this.fileNamingGroupBox.TabStop = false;
			this.fileNamingGroupBox.Text = "File Naming";
			// 
			// chTagLabel
			// 
			this.chTagLabel.AutoSize = true;
			this.chTagLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.chTagLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.chTagLabel.Location = new System.Drawing.Point(454, 23);
			this.chTagLabel.Name = "chTagLabel";
			this.chTagLabel.Size = new System.Drawing.Size(98, 13);
			this.chTagLabel.TabIndex = 41;
			this.chTagLabel.Text = "+ Channel Identifier";
			// 
			// fileNamingSupportButton
			// 
			this.fileNamingSupportButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.fileNamingSupportButton.Image = global::CybeNix.Properties.Resources.fwm;
			this.fileNamingSupportButton.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.fileNamingSupportButton.Location = new System.Drawing.Point(430, 18);
			this.fileNamingSupportButton.Name = "fileNamingSupportButton";
			this.fileNamingSupportButton.Size = new System.Drawing.Size(22, 22);
			this.fileNamingSupportButton.TabIndex = 34;
			this.fileNamingSupportButton.UseVisualStyleBackColor = true;
			this.fileNamingSupportButton.Click += new System.EventHandler(this.fileNamingSupportButton_Click);
			// 
			// matOptionsPanel
			// 
			this.matOptionsPanel.AutoSize = true;
			this.matOptionsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.matOptionsPanel.Controls.Add(this.rawExpFormatComboBox);
			this.matOptionsPanel.Controls.Add(this.rawExpFormatLabel);
			this.matOptionsPanel.Controls.Add(this.codingTypeLabel);
			this.matOptionsPanel.Controls.Add(this.groupDataCheckBox);
			this.matOptionsPanel.Controls.Add(this.codingTypeComboBox);
			this.matOptionsPanel.Location = new System.Drawing.Point(595, 93);
			this.matOptionsPanel.MinimumSize = new System.Drawing.Size(550, 0);
			this.matOptionsPanel.Name = "matOptionsPanel";
			this.matOptionsPanel.Size = new System.Drawing.Size(550, 32);
			this.matOptionsPanel.TabIndex = 39;
			// 
			// rawExpFormatComboBox
			// 
			this.rawExpFormatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.rawExpFormatComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rawExpFormatComboBox.Location = new System.Drawing.Point(47, 8);
			this.rawExpFormatComboBox.Name = "rawExpFormatComboBox";
			this.rawExpFormatComboBox.Size = new System.Drawing.Size(114, 21);
			this.rawExpFormatComboBox.TabIndex = 44;
			this.rawExpFormatComboBox.SelectedIndexChanged += new System.EventHandler(this.rawExpFormatComboBox_SelectedIndexChanged);
			// 
			// rawExpFormatLabel
			// 
			this.rawExpFormatLabel.AutoSize = true;
			this.rawExpFormatLabel.Location = new System.Drawing.Point(3, 11);
			this.rawExpFormatLabel.Name = "rawExpFormatLabel";
			this.rawExpFormatLabel.Size = new System.Drawing.Size(42, 13);
			this.rawExpFormatLabel.TabIndex = 43;
			this.rawExpFormatLabel.Text = "Output:";
			// 
			// codingTypeLabel
			// 
			this.codingTypeLabel.AutoSize = true;
			this.codingTypeLabel.Location = new System.Drawing.Point(167, 11);
			this.codingTypeLabel.Name = "codingTypeLabel";
			this.codingTypeLabel.Size = new System.Drawing.Size(70, 13);
			this.codingTypeLabel.TabIndex = 23;
			this.codingTypeLabel.Text = "Coding Type:";
			// 
			// codingTypeComboBox
			// 
			this.codingTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.codingTypeComboBox.FormattingEnabled = true;
			this.codingTypeComboBox.Location = new System.Drawing.Point(243, 8);
			this.codingTypeComboBox.Name = "codingTypeComboBox";
			this.codingTypeComboBox.Size = new System.Drawing.Size(89, 21);
			this.codingTypeComboBox.TabIndex = 22;
			this.codingTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.codingTypeComboBox_SelectedIndexChanged);
			// 
			// videoOptionsPanel
			// 
			this.videoOptionsPanel.AutoSize = true;
			this.videoOptionsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.videoOptionsPanel.Controls.Add(this.label9);
			this.videoOptionsPanel.Controls.Add(this.pictureBox2);
			this.videoOptionsPanel.Controls.Add(this.pictureBox1);
			this.videoOptionsPanel.Controls.Add(this.label3);
			this.videoOptionsPanel.Controls.Add(this.videoSpeedTextBox);
			this.videoOptionsPanel.Controls.Add(this.label2);
			this.videoOptionsPanel.Controls.Add(this.label8);
			this.videoOptionsPanel.Controls.Add(this.label6);
			this.videoOptionsPanel.Controls.Add(this.videoFpsNumericUpDown);
			this.videoOptionsPanel.Controls.Add(this.label4);
			this.videoOptionsPanel.Controls.Add(this.label5);
			this.videoOptionsPanel.Controls.Add(this.label1);
			this.videoOptionsPanel.Controls.Add(this.videoSpeedTrackBar);
			this.videoOptionsPanel.Controls.Add(this.videoSizeLabel);
			this.videoOptionsPanel.Controls.Add(this.videoSizeComboBox);
			this.videoOptionsPanel.Location = new System.Drawing.Point(595, 159);
			this.videoOptionsPanel.MinimumSize = new System.Drawing.Size(550, 0);
			this.videoOptionsPanel.Name = "videoOptionsPanel";
			this.videoOptionsPanel.Size = new System.Drawing.Size(553, 95);
			this.videoOptionsPanel.TabIndex = 40;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::CybeNix.Properties.Resources.fxm;
			this.pictureBox1.Location = new System.Drawing.Point(173, 47);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(21, 21);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 39;
			this.pictureBox1.TabStop = false;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.ForeColor = System.Drawing.Color.LightSlateGray;
			this.label3.Location = new System.Drawing.Point(191, 52);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(356, 13);
			this.label3.TabIndex = 38;
			this.label3.Text = "The video will be exported according to your current Camera View settings";
			// 
			// videoSpeedTextBox
			// 
			this.videoSpeedTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.videoSpeedTextBox.Location = new System.Drawing.Point(501, 6);
			this.videoSpeedTextBox.Name = "videoSpeedTextBox";
			this.videoSpeedTextBox.Size = new System.Drawing.Size(29, 18);
			this.videoSpeedTextBox.TabIndex = 37;
			this.videoSpeedTextBox.Text = "-100";
			this.videoSpeedTextBox.TextChanged += new System.EventHandler(this.videoSpeedTextBox_TextChanged);
			this.videoSpeedTextBox.DoubleClick += new System.EventHandler(this.videoSpeedTextBox_DoubleClick);
			this.videoSpeedTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.videoSpeedTextBox_KeyPress);
			this.videoSpeedTextBox.Leave += new System.EventHandler(this.videoSpeedTextBox_Leave);
			this.videoSpeedTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.videoSpeedTextBox_Validating);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(536, 9);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(14, 13);
			this.label2.TabIndex = 36;
			this.label2.Text = "X";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(466, 29);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(33, 13);
			this.label8.TabIndex = 35;
			this.label8.Text = "faster";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(154, 9);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(27, 13);
			this.label6.TabIndex = 34;
			this.label6.Text = "Fps:";
			// 
			// videoFpsNumericUpDown
			// 
			this.videoFpsNumericUpDown.Location = new System.Drawing.Point(187, 7);
			this.videoFpsNumericUpDown.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
			this.videoFpsNumericUpDown.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.videoFpsNumericUpDown.Name = "videoFpsNumericUpDown";
			this.videoFpsNumericUpDown.Size = new System.Drawing.Size(48, 20);
			this.videoFpsNumericUpDown.TabIndex = 33;
			this.videoFpsNumericUpDown.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.videoFpsNumericUpDown.ValueChanged += new System.EventHandler(this.videoFpsNumericUpDown_ValueChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(382, 29);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(24, 13);
			this.label4.TabIndex = 32;
			this.label4.Text = "real";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(286, 29);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(37, 13);
			this.label5.TabIndex = 31;
			this.label5.Text = "slower";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(241, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(41, 13);
			this.label1.TabIndex = 28;
			this.label1.Text = "Speed:";
			// 
			// videoSpeedTrackBar
			// 
			this.videoSpeedTrackBar.Location = new System.Drawing.Point(288, 4);
			this.videoSpeedTrackBar.Maximum = 100;
			this.videoSpeedTrackBar.Minimum = -100;
			this.videoSpeedTrackBar.Name = "videoSpeedTrackBar";
			this.videoSpeedTrackBar.Size = new System.Drawing.Size(207, 45);
			this.videoSpeedTrackBar.TabIndex = 27;
			this.videoSpeedTrackBar.TickFrequency = 50;
			this.videoSpeedTrackBar.Value = 1;
			this.videoSpeedTrackBar.ValueChanged += new System.EventHandler(this.videoSpeedTrackBar_ValueChanged);
			// 
			// videoSizeLabel
			// 
			this.videoSizeLabel.AutoSize = true;
			this.videoSizeLabel.Location = new System.Drawing.Point(3, 9);
			this.videoSizeLabel.Name = "videoSizeLabel";
			this.videoSizeLabel.Size = new System.Drawing.Size(30, 13);
			this.videoSizeLabel.TabIndex = 25;
			this.videoSizeLabel.Text = "Size:";
			// 
			// videoSizeComboBox
			// 
			this.videoSizeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.videoSizeComboBox.FormattingEnabled = true;
			this.videoSizeComboBox.Location = new System.Drawing.Point(39, 6);
			this.videoSizeComboBox.Name = "videoSizeComboBox";
			this.videoSizeComboBox.Size = new System.Drawing.Size(109, 21);
			this.videoSizeComboBox.TabIndex = 23;
			this.videoSizeComboBox.SelectedIndexChanged += new System.EventHandler(this.videoSizeComboBox_SelectedIndexChanged);
			// 
			// brwOptionsPanel
			// 
			this.brwOptionsPanel.AutoSize = true;
			this.brwOptionsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.brwOptionsPanel.Controls.Add(this.brwVersionComboBox);
			this.brwOptionsPanel.Controls.Add(this.label7);
			this.brwOptionsPanel.Location = new System.Drawing.Point(595, 36);
			this.brwOptionsPanel.MinimumSize = new System.Drawing.Size(550, 0);
			this.brwOptionsPanel.Name = "brwOptionsPanel";
			this.brwOptionsPanel.Size = new System.Drawing.Size(550, 32);
			this.brwOptionsPanel.TabIndex = 45;
			// 
			// brwVersionComboBox
			// 
			this.brwVersionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.brwVersionComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.brwVersionComboBox.Location = new System.Drawing.Point(51, 8);
			this.brwVersionComboBox.Name = "brwVersionComboBox";
			this.brwVersionComboBox.Size = new System.Drawing.Size(128, 21);
			this.brwVersionComboBox.TabIndex = 44;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(3, 11);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(45, 13);
			this.label7.TabIndex = 43;
			this.label7.Text = "Version:";
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.AutoSize = false;
			this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.flowLayoutPanel1.Controls.Add(this.optionGroupBox);
			this.flowLayoutPanel1.Controls.Add(this.destinationGroupBox);
			this.flowLayoutPanel1.Controls.Add(this.exportButton);
			this.flowLayoutPanel1.Controls.Add(this.cancelButton);
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 7);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(574, 274);
			this.flowLayoutPanel1.TabIndex = 46;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = global::CybeNix.Properties.Resources.fyw;
			this.pictureBox2.Location = new System.Drawing.Point(173, 71);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(21, 21);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox2.TabIndex = 40;
			this.pictureBox2.TabStop = false;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label9.ForeColor = System.Drawing.Color.LightSlateGray;
			this.label9.Location = new System.Drawing.Point(194, 76);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(345, 13);
			this.label9.TabIndex = 41;
			this.label9.Text = "You may want to install third-party AVI encoders to improve performance";
			// 
			// ExportRawDataForm
			// 
			this.AcceptButton = this.exportButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(1157, 368);
			this.Controls.Add(this.matOptionsPanel);
			this.Controls.Add(this.flowLayoutPanel1);
			this.Controls.Add(this.brwOptionsPanel);
			this.Controls.Add(this.videoOptionsPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportRawDataForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Export Raw Data";
			this.optionGroupBox.ResumeLayout(false);
			this.optionGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.fileNamingContextMenuStrip.ResumeLayout(false);
			this.destinationGroupBox.ResumeLayout(false);
			this.destinationGroupBox.PerformLayout();
			this.fileNamingGroupBox.ResumeLayout(false);
			this.fileNamingGroupBox.PerformLayout();
			this.matOptionsPanel.ResumeLayout(false);
			this.matOptionsPanel.PerformLayout();
			this.videoOptionsPanel.ResumeLayout(false);
			this.videoOptionsPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.videoFpsNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.videoSpeedTrackBar)).EndInit();
			this.brwOptionsPanel.ResumeLayout(false);
			this.brwOptionsPanel.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion Windows Form Designer generated code

		#endregion Methods
	}

}
