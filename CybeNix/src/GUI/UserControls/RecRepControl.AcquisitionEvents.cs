/*
 * Handles the events of the recording/replay control: choosing acquisition settings from a split
 * button and its menu, running manual noise evaluation, driving BioCAM temperature control,
 * reacting to acquisition events, keeping graphs and the device image in step, and editing
 * experiment notes. Noise evaluation has two entry paths. From the settings dialog, a bool in the
 * EvaluateNoiseForm's Tag tells the handlers which path is active. From the peak detection form, a
 * null or true Tag on that form records whether values were accepted. Events raised off the UI
 * thread are passed on through BeginInvoke or SafeInvoke. The fields selectedNoteIndex and
 * experimentNotes are shared by all the note handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;
using System.Threading.Tasks;
using CybeNix;
using CybeNix.DataProcessing;
using CybeNix.Common;
using ZedGraph;
using CybeNix.GUI;
using CybeNix.GUI.Forms;
using CybeNix.DataStorage;
using CybeNix.Diagnostic;
using CybeNix.Acquisition;
using TD.SandDock;
using CybeNix.Configurations;
using CybeNix.GUI.UserControls;
using CybeNix.GUI.Controls;
using Label = System.Windows.Forms.Label;

namespace CybeNix.GUI.UserControls
{
	public partial class RecRepControl:AnalysisControlBase, IDisposable
	{
		#region Methods
		
		#region Noise forms
		
		/// <summary>
		/// Shows the settings dialog modally and applies its result on OK. On cancel it tints the
		/// button icon with the color of the saved entry matching the current settings, or with the
		/// unsaved color.
		/// </summary>
		void HandleSettingsButtonClick(object sender, SplitButton.ClickEventArgs e)
		{
			colorButton.CurrentButtonImage = GuiUtilities.ChangeColor(CybeNix.Properties.Resources.preferences_16x16_24, Color.Black, Color.Transparent);
			// Kept in a field because OnNoiseFormClosed shows this same dialog instance again
			// after a noise evaluation launched from it.
			acqSettingsForm = new AcqSettingsForm(this.recordingInfo, acqSettings);
			acqSettingsForm.StartPosition = FormStartPosition.CenterScreen;
			acqSettingsForm.Owner = MainForm.Instance;
			
			if( acqSettingsForm.ShowDialog() == DialogResult.OK)
			{
				ApplyAcqSettings(acqSettingsForm.GetAcqSettings());
				return;
			}
			
			// A result of -1 means the current settings match no saved configuration.
			int savedSettingsIndex = AcqSettingsConfig.Saved.IndexOf(acqSettings, true);
			
			if(savedSettingsIndex != -1)
				colorButton.CurrentButtonImage = GuiUtilities.ChangeColor(CybeNix.Properties.Resources.preferences_16x16_24, Color.Black, AcqSettingsConfig.Saved[savedSettingsIndex].Color);
			else
				colorButton.CurrentButtonImage = GuiUtilities.ChangeColor(CybeNix.Properties.Resources.preferences_16x16_24, Color.Black, ConfigConstants.UNSAVED_COLOR);
		}
		
		/// <summary>
		/// Rebuilds the menu every time it opens, so it always reflects AcqSettingsConfig.Saved.
		/// </summary>
		void PopulateSettingsMenu(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ToolStripItemCollection items = optionsContextMenu.Items;
			items.Clear();
			
			for(int i = 0;i < AcqSettingsConfig.Saved.Count;i++)
			{
				ToolStripMenuItem menuItem = new ToolStripMenuItem(
					AcqSettingsConfig.Saved[i].Name,
					GuiUtilities.CreateColorBitmap(16,16, AcqSettingsConfig.Saved[i].Color, Color.DarkGray),
					new EventHandler(this.OnSettingsMenuItemClick));
				
				// The match is by color, not by name, so every saved entry sharing the current
				// color is disabled and marked.
				if(this.acqSettings.Color == AcqSettingsConfig.Saved[i].Color)//is selected
				{
					menuItem.Enabled = false;
					menuItem.Text += " (selected)";
				}
				
				optionsContextMenu.Items.Add(menuItem);
			}
			
		}
		
		/// <summary>
		/// Finds the saved entry by the item's text. A marked item has " (selected)" appended, but
		/// it is disabled and cannot be clicked. An unknown name is ignored.
		/// </summary>
		void OnSettingsMenuItemClick(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
			
			int index =  AcqSettingsConfig.Saved.IndexOf(menuItem.Text);

			if(index == -1)
				return;
			
			ApplyAcqSettings(AcqSettingsConfig.Saved[index]);
		}	
		
		/// <summary>
		/// The form is modeless. The acquisition window and the controls group stay disabled until
		/// OnNoiseFormClosed enables them again.
		/// </summary>
		public void ShowEvaluateNoiseForm(bool launchedFromSettingsForm, AcqSettings acqSettings)
		{
			evaluateNoiseForm = new EvaluateNoiseForm(this.recordingInfo, acqSettings);
			
			evaluateNoiseForm.Tag = launchedFromSettingsForm; //the evaluate noise form in this case was opened from AcqSettingsForm and not PeakDetectionForm
			evaluateNoiseForm.SDValuesAccepted += new CybeNix.GUI.Forms.EvaluateNoiseForm.SDValuesAcceptedEventHandler(OnNoiseValuesAccepted);
			evaluateNoiseForm.FormClosed += OnNoiseFormClosed;
			evaluateNoiseForm.Owner = MainForm.Instance;			
			evaluateNoiseForm.StartPosition = FormStartPosition.Manual;
			// Centers the form over the main window: with the main window at X=100 and 1200 wide,
			// and the form 400 wide, X = 100 + (1200-400)/2 = 500.
			evaluateNoiseForm.Location = new Point(MainForm.Instance.Location.X + (MainForm.Instance.Width - evaluateNoiseForm.Width) / 2, MainForm.Instance.Location.Y + (MainForm.Instance.Height - evaluateNoiseForm.Height) / 2);
			this.acqWindow.Enabled = false;
			this.controlsGroupBox.Enabled = false;
			evaluateNoiseForm.Show();
		}

		/// <summary>
		/// When launched from the settings dialog, the values go into that dialog's current
		/// settings. Otherwise they become the manual noise values of the active settings.
		/// </summary>
		void OnNoiseValuesAccepted(object sender, Dictionary<ChCoord, float[]> manualNoiseValues )
		{
			if((bool)(((EvaluateNoiseForm)sender).Tag))
				this.acqSettingsForm.UpdateManualNoiseValuesForCurrentSettings(manualNoiseValues);
			else
				this.acqSettings.SetNoiseEvaluation(NoiseEvaluation.Manual, manualNoiseValues);
		}
		
		/// <summary>
		/// Re-enables the UI first, then picks one of four outcomes. It returns to the settings
		/// dialog, applies settings that already have manual values, reopens the evaluation if the
		/// user refuses to skip, or applies settings with noise evaluation turned off.
		/// </summary>
		void OnNoiseFormClosed(object sender, FormClosedEventArgs e)
		{	
			this.controlsGroupBox.Enabled = true;
			this.acqWindow.Enabled = true;
			
			if((bool)(((EvaluateNoiseForm)sender).Tag))//the evaluate noise form in this case was opened from AcqSettingsForm and not PeakDetectionForm
			{
				// The dialog is shown again modally, and its settings are applied only on OK.
				if(acqSettingsForm.ShowDialog() != DialogResult.OK)
					return;
				
				ApplyAcqSettings(acqSettingsForm.GetAcqSettings());
				return;
			}
				
			if(this.acqSettings.ManualNoiseValues != null)
			{
				ApplyAcqSettings(this.acqSettings);
				return;
			}
			
			if(Forms.MessageForm.Show("Warning", "Current acquisition settings configuration requires the noise to be evaluated manually. Are you sure you want to skip the manual noise evaluation?", BWMessageIcon.Warning, BWMessageButtons.YesNo) == DialogResult.No)
			{
				// Answering No loops back into the evaluation, which ends here again on the next
				// close.
				this.ShowEvaluateNoiseForm(false, this.acqSettings);
				return;
			}
				
			this.acqSettings = this.acqSettings.DeepClone();
			this.acqSettings.SetNoiseEvaluation(NoiseEvaluation.Disabled, null);
			
			// The placeholder name and the unsaved color below mark these settings as matching no
			// saved configuration in the menu and the button tint.
			this.acqSettings.Name = "User Defined [Type a different name to save]";//signal that this is an unsaved settings configuration
			this.acqSettings.Color = ConfigConstants.UNSAVED_COLOR;
				
			ApplyAcqSettings(this.acqSettings);
		}

		/// <summary>
		/// Unlike the other overload, this one leaves the main window enabled. The peak form's Tag
		/// is reset to null so that OnPeakFormClosed can tell whether any values were accepted.
		/// </summary>
		public void ShowEvaluateNoiseForm(PeakDetectionForm peakDetectionForm)
		{
			this.peakDetectionForm = peakDetectionForm;
			this.peakDetectionForm.Tag = null;
			evaluateNoiseForm = new EvaluateNoiseForm(this.recordingInfo, peakDetectionForm);
			evaluateNoiseForm.SDValuesAccepted += new CybeNix.GUI.Forms.EvaluateNoiseForm.SDValuesAcceptedEventHandler(OnPeakNoiseValuesAccepted);
			evaluateNoiseForm.FormClosed += new FormClosedEventHandler(OnPeakFormClosed);
			evaluateNoiseForm.Owner = MainForm.Instance;
			evaluateNoiseForm.StartPosition = FormStartPosition.Manual;
			evaluateNoiseForm.Location = new Point(MainForm.Instance.Location.X + (MainForm.Instance.Width - evaluateNoiseForm.Width) / 2, MainForm.Instance.Location.Y + (MainForm.Instance.Height - evaluateNoiseForm.Height) / 2);
			evaluateNoiseForm.Show();
		}
			
		/// <summary>
		/// Setting Tag to true records that values were accepted, so ShowUpdatedForm is not called
		/// when the evaluation closes.
		/// </summary>
		void OnPeakNoiseValuesAccepted(object sender, Dictionary<ChCoord, float[]> peakHystValues)
		{
			this.peakDetectionForm.Tag = true;
			this.peakDetectionForm.SetSDValues(peakHystValues);
		}
		
		/// <summary>
		/// Shows the peak detection form again and then drops both form references. ShowUpdatedForm
		/// runs first only when no values were accepted.
		/// </summary>
		void OnPeakFormClosed(object sender, FormClosedEventArgs e)
		{
			if(this.peakDetectionForm.Tag == null)
				this.peakDetectionForm.ShowUpdatedForm();
			
			this.peakDetectionForm.Show();
			
			this.peakDetectionForm = null;
			this.evaluateNoiseForm = null;
		}
		
		#endregion Noise forms
		
		#region BioCAM TC
		/// <summary>
		/// Turning the control on sets the target from TemperatureInput and subscribes to
		/// temperature updates. Turning it off disables control and unsubscribes. Any exception
		/// shows the communication-error icon and is logged.
		/// </summary>
		private void OnTemperatureControlToggled(object sender, EventArgs e)
		{
			// Under Mono a modal dialog disables the main window's controls (EnabledChanged), also
			// when no BioCAM has set up the temperature control.
			if(AcqController.BioCam == null)
				return;
			try
			{
				if(tempOnOffCheckBox.Enabled && tempOnOffCheckBox.Checked)
				{
					AcqController.BioCam.SetTemperature((double)TemperatureInput.Value);
					AcqController.BioCam.BioChipTemperatureChanged += this.OnBioChipTemperatureChanged;
					tempOnOffCheckBox.Text = "On";
					
					controlPanel.Enabled = true;
				}
				else
				{
					AcqController.BioCam.DisableTemperatureControl();
					AcqController.BioCam.BioChipTemperatureChanged -= this.OnBioChipTemperatureChanged;
					tempOnOffCheckBox.Text = "Off";
					controlPanel.Enabled = false;
				}
			}
			catch(Exception ex)
			{
				this.UpdateTemperatureStatusIcon(null);
				AppMessagesManager.Instance.AddException(ex);
			}
		}
		
		/// <summary>
		/// BeginInvoke needs a window handle, so updates arriving before the handle exists are
		/// dropped. EvaluateTemperature then runs on the UI thread.
		/// </summary>
		private void OnBioChipTemperatureChanged(object sender, BioChipTemperatureChangedEventArgs e)
		{
			TemperatureChangedContext context = new TemperatureChangedContext();
			context.TempArgs = e;
			context.OwnerControl = this;
			
			if (this.IsHandleCreated)
				this.BeginInvoke(new MethodInvoker(context.EvaluateTemperature));
		}
		
		/// <summary>
		/// Shows the "reaching the set temperature" state and then runs ApplyTemperature on the
		/// thread pool. The task is not awaited, so this catch only sees errors raised while
		/// starting it.
		/// </summary>
		private void StartBackgroundTask(object sender, System.EventArgs e)
		{
			try
			{
				this.UpdateTemperatureStatusIcon(false);
				Task.Run<bool>(new Func<bool>(this.ApplyTemperature));
			}
			catch(Exception ex)
			{
				this.UpdateTemperatureStatusIcon(null);
				AppMessagesManager.Instance.AddException(ex);
			}
		}
		
		private void OnBioChipStatusChanged(object sender, BioChipStatusChangedEventArgs e)
		{
			BioChipStatusHandler handler = new BioChipStatusHandler();
			handler.Status = e;
			handler.OwnerControl = this;
			
			// The status handler is built with the event arguments and run through SafeInvoke.
			this.SafeInvoke(new Action(handler.ApplyBioChipStatus), false);
		}
		
		/// <summary>
		/// Chip availability is checked first. An unavailable chip reports that reason even if
		/// temperature control is also unsupported.
		/// </summary>
		private void UpdateTemperatureControlState(bool chipAvailable, bool temperatureControlSupported)
		{
			if(!chipAvailable)
			{
				controlWindow.Enabled = false;
				controlWindow.Text = " Temperature Control (Chip not available)";
				return;
			}
			
			if(!temperatureControlSupported)
			{
				controlWindow.Enabled = false;
				controlWindow.Text = " Temperature Control (Chip error or not supporting TC)";
				return;
			}
			
			controlWindow.Enabled = true;
			controlWindow.Text = " Temperature Control";
		}
			
		/// <summary>
		/// Null means a communication error, true means stable, and false means still settling.
		/// </summary>
		private void UpdateTemperatureStatusIcon(bool? isStable)
		{
			if(!isStable.HasValue)
			{
				// The key check adds the warning image only once, so repeated errors do not add
				// duplicates.
				if(!dynamicPictureBox.ImageList.Images.ContainsKey("warning"))
				{
					dynamicPictureBox.ImageList.Images.Add("warning", CybeNix.Properties.Resources.error_indicator_16x16_150_24);
					dynamicPictureBox.StaticImgKey = "warning";
					dynamicPictureBox.Cycling = false;
					dynamicPictureBox.SetToolTip("BioCAM communication error - impossible to access the temperature control");
				}
				
				return;
			}
			
			// Leaving the error state removes the warning image and shows the "on" image again.
			if(dynamicPictureBox.ImageList.Images.ContainsKey("warning"))
			{
				dynamicPictureBox.ImageList.Images.RemoveByKey("warning");
				dynamicPictureBox.StaticImgKey = "on";
			}
			
			if(isStable.Value)
			{
				dynamicPictureBox.Cycling = false;
				dynamicPictureBox.SetToolTip("Temperature stable");
				return;
			}
				
			// A cycling image marks the period while the set temperature is being reached.
			dynamicPictureBox.Cycling = true;
			dynamicPictureBox.SetToolTip("Reaching the set temperature");							
		}
		
		#endregion BioCAM TC
		
		#region Acquisition events
		
		/// <summary>
		/// Hands the current notes to the new file manager and then unlocks the notes menu item.
		/// When called off the UI thread, that reset is left to ResetMenuItem through BeginInvoke.
		/// </summary>
		private void OnFileManagerReady(object sender, EventArgs e)
		{
			FileManager fm = AcqController.FileManager;
			ExpNotes noteCopy = experimentNotes;
			fm.SetExperimentNotes(noteCopy);
			
			if(this.InvokeRequired)
			{
				this.BeginInvoke(new MethodInvoker(this.ResetMenuItem));
				return;
			}
			
			CheckableMenuItem.Enabled = true;
			CheckableMenuItem.Checked = false;
		}
		
		private void OnAcqStatusChanged(object sender, AcqController.AcqStatusChangedEventArgs e)
		{
			this.InvokeAcqStatusUpdate(e.AcqStatus);
		}
		
		private void OnRecordingCompleted(object sender, AcqController.RecordingCompletedEventArgs e)
		{
			RecordingCompletedContext context = new RecordingCompletedContext();
			context.Args = e;
			context.OwnerControl = this;
			
			// Without a handle, BeginInvoke cannot be used, and the completion is not handled.
			if(!this.IsHandleCreated)
				return;
			
			this.BeginInvoke(new MethodInvoker(context.HandleCompletion));
		}
		
		/// <summary>
		/// Keeps the user's choice about being told again when a recording completes.
		/// </summary>
		private static void SetInformOnRecordingComplete(BaseMessageForm.DialogAdvResult result)
		{
			AppPreferences.Instance.warningPrompts.informOnRecordingComplete = result.PromptNextTime;
		}
		
		#endregion
		
		#region Graphs and device image display		
		
		/// <summary>
		/// With a 6 px margin, the image's maximum size leaves room for the color scale and three
		/// vertical margins. For a 400x300 window and a 20 px scale, that gives 388x262. The scale
		/// is then placed under the image's real height and given its real width.
		/// </summary>
		private void OnLayoutChanged(object sender, EventArgs e)
		{
			int margin = 6;
			deviceImage.Location = new Point(margin, margin);
			deviceImage.MaximumSize = new Size(imageDeviceDockableWindow.Width - 2 * margin, imageDeviceDockableWindow.Height - colorScaleImage.Height - 3 * margin);
			colorScaleImage.Location = new Point(deviceImage.Left, deviceImage.Top + deviceImage.RealHeight + margin);
			colorScaleImage.Width = deviceImage.RealWidth;
			colorScaleImage.Refresh();
		}
		
		private void OnGraphsResize(object sender, EventArgs e)
		{
			if(graphsHandler != null)
				graphsHandler.UpdateGraphsSize();
		}
		
		private void OnColorScaleChanged(object sender, ColorScaleImage.ColorScaleChangedEventArgs e)
		{
			deviceImage.ColorDef = e.ColorDef;
		}
		
		/// <summary>
		/// Copies the zoomed axis ranges into the shared axis configuration, with Y in microvolts.
		/// It also derives the displayed time span and recenters the frame track bar.
		/// </summary>
		void UpdateZoomState(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
		{
			try
			{
				double minY = sender.GraphPane.YAxis.Scale.Min;
				double maxY = sender.GraphPane.YAxis.Scale.Max;
				double minX = sender.GraphPane.XAxis.Scale.Min;
				double maxX = sender.GraphPane.XAxis.Scale.Max;
				axisConfiguration.SetYAxisLowValDisp(minY, VoltageUnitMeasures.MicroVolt);
				axisConfiguration.SetYAxisHighValDisp(maxY, VoltageUnitMeasures.MicroVolt);
				
				// The X axis is in samples. A span of 2000 samples at 10000 Hz gives
				// 2000/10000*1000 = 200 ms, and anything under 1 ms is raised to 1.
				decimal timeSpanUpdated = Convert.ToDecimal((maxX - minX) / device.MeaRecInfo.SamplingRate*1000);
				if(timeSpanUpdated < 1)
					timeSpanUpdated = 1;
				SettingsControl.Instance.RrdPanel.SetRawTracesDisplayedInterval(timeSpanUpdated);
				
				CommandsControl.Instance.UpdateComponents(this.axisConfiguration);
				// The track bar moves to the middle sample of the view. A value outside its range
				// throws and is logged by the catch below.
				frameTrackBar.Value = (int)(minX + ((maxX - minX)/2));
			}
			catch(Exception ex)
			{
				AppMessagesManager.Instance.AddException(ex);
			}
		}
		
		public void zgc_MouseEnter(object sender, System.EventArgs e)
		{
			try
			{
                // The graphs handler maps each graph control to its channel coordinate, which is
                // highlighted on the device image.
                ChCoord[] coords1 = new ChCoord[1] { (ChCoord)graphsHandler[(ZedGraphControl)sender] };
				deviceImage.HighlightChannels(coords1);
			}
			catch(Exception ex)
			{
				AppMessagesManager.Instance.AddException(ex);
			}
		}
		
		public void zgc_MouseLeave(object sender, System.EventArgs e)
		{
			// An empty array clears every highlight.
			ChCoord[] coords2 = new ChCoord[0];
			deviceImage.HighlightChannels(coords2);
		}
		
		/// <summary>
		/// Mirrors selection changes made on the device image into CommandsControl.
		/// </summary>
		void OnChannelsStatusChanged(object sender, DeviceImage.ChannelsStatusChangedEventArgs e)
		{
			if(e.NewChannelsStatus == DeviceImage.ChannelStatus.Selected)
				CommandsControl.Instance.SelectChannels(e.ChannelsCoords, true);
			else
				CommandsControl.Instance.DeselectChannels(e.ChannelsCoords, true);
		}
		
		#endregion
		
		#region Experiment Notes
		
		private void OnNoteLabelClick(object sender, EventArgs e)
		{
			TextBox tb = this.GetNoteTextBox(this.GetNoteIndexFromLabel((Label)sender));
			tb.Focus();
		}
		
		/// <summary>
		/// Each keystroke stores the text under its label's text and saves the notes. The box then
		/// grows in 17 px lines up to five lines, after which a scrollbar appears.
		/// </summary>
		private void OnNoteTextChanged(object sender, EventArgs e)
		{
			TextBox txtBox = (TextBox)sender;
			
			this.experimentNotes[((Label)txtBox.Tag).Text] = txtBox.Text;
			this.SaveExperimentNotes(this.experimentNotes);
			
			SizeF sizeF = txtBox.CreateGraphics().MeasureString(txtBox.Text, txtBox.Font);
			// Lines estimate the wrapping of one long run of text. For example, 450 px of text in
			// a 200 px box gives 450/200+1 = 3 lines, which is 51 px.
			int lines = (int)(sizeF.Width / txtBox.Width) + 1;

			if(lines <= 5)// + 1 for the last line
			{
				txtBox.Size = new Size(txtBox.Width, (((int)(sizeF.Width / txtBox.Width) + 1)*17));
				txtBox.ScrollBars = ScrollBars.None;
				return;
			}
			
			txtBox.Size = new Size(txtBox.Width, 85);//maximum of 5 lines -> (5*17==85)
			txtBox.ScrollBars = ScrollBars.Vertical;
				
		}
		
		/// <summary>
		/// When online, notes go to the acquisition file manager. Offline, they are saved only when
		/// the source is a BrwFileLevel0.
		/// </summary>
		private void SaveExperimentNotes(ExpNotes notes)
		{
			if(this.userMode == UserControlModes.Online)
			{
				AcqController.FileManager.SetExperimentNotes(notes);
				return;
			}
			
			BrwFileLevel0 brwFile = device.ISourceMea as BrwFileLevel0;
			
			if(brwFile != null)
			{
				brwFile.StoreAdditionalInformation(notes, -1, StreamType.Null);
				brwFile.SaveExperimentNotes();
			}
		}
		
		private int GetNoteIndexFromTextBox(TextBox txtBox)
		{
			// 11 is the length of "noteTextBox". A name without a numeric suffix makes Convert
			// throw.
			return Convert.ToInt32(txtBox.Name.Substring(11));//start of index: noteTextBox[index]
		}
		
		private int GetNoteIndexFromLabel(Label lbl)
		{
			// 9 is the length of "noteLabel", matching the names built by GetNoteLabel.
			return Convert.ToInt32(lbl.Name.Substring(9));//start of index: noteLabel[index]
		}
		
		private Label GetNoteLabel(int index)
		{
			string name = "noteLabel" + index.ToString();
			// The indexer returns null for a missing name, which is why the callers check for
			// null.
			return (Label)notesWindow.Controls[name];
		}
		
		private TextBox GetNoteTextBox(int index)
		{
			string name = "noteTextBox" + index.ToString();
			return (TextBox)notesWindow.Controls[name];
		}
		
		private void OnNoteTextBoxEnter(object sender, EventArgs e)
		{
			int index = this.GetNoteIndexFromTextBox((TextBox)sender);
			// The selected index drives where fields are added and which field can be renamed or
			// removed. -1 means none is selected.
			this.selectedNoteIndex = index;
			Label lbl = this.GetNoteLabel(index);
			
			if(lbl != null)
				lbl.ForeColor = SystemColors.Highlight;
		}
		
		private void OnNoteTextBoxLeave(object sender, EventArgs e)
		{
			int index = this.GetNoteIndexFromTextBox((TextBox)sender);
			this.selectedNoteIndex = -1;
			Label lbl = this.GetNoteLabel(index);
			
			if(lbl != null)
				lbl.ForeColor = SystemColors.ControlText;
		}
		
		private void OnShowControlContextMenu(object sender, TD.SandDock.ShowControlContextMenuEventArgs e)
		{
			DockControl dockControl = e.DockControl;
			
			if(dockControl == this.notesWindow)
				commentsContextMenuStrip.Show(this.notesWindow, e.Position);
				
			if(e.DockControl == acqWindow)
				settingsContextMenuStrip1.Show(this.acqWindow, e.Position);
		}
		
		/// <summary>
		/// A disabled lock item counts as locked. Otherwise, the item's checked state is the lock.
		/// </summary>
		private void OnNotesMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			bool userInputEnabled = this.CheckableMenuItem.Enabled;
			bool isLocked = userInputEnabled ? CheckableMenuItem.Checked : true;
			
			addFieldToolStripMenuItem.Enabled = !isLocked;
			// Rename and delete also need a selected note field.
			renameFieldToolStripMenuItem.Enabled = removeMenuItem.Enabled = !isLocked && !(selectedNoteIndex == -1);
		}
		
		/// <summary>
		/// Applies the same lock rule as OnNotesMenuOpening to every note text box.
		/// </summary>
		private void SetNotesReadOnly(object sender, System.EventArgs e)
		{
			bool userInputEnabled = this.CheckableMenuItem.Enabled;
			bool isLocked = userInputEnabled ? CheckableMenuItem.Checked : true;
			
			foreach(Control c in notesWindow.Controls)
			{
				if(c is TextBox)
					((TextBox)c).ReadOnly = isLocked;
			}
		}
		
		private void OnAddNoteFieldClick(object sender, System.EventArgs e)
		{
			using(StringInputForm sif = new StringInputForm("Add new note field"))
			{
				if(sif.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
					return;
					
				// The new field goes before the selected field, or at the end when none is
				// selected.
				int insertAt = selectedNoteIndex == -1 ? experimentNotes.Count : selectedNoteIndex;
				experimentNotes.Insert(insertAt, sif.NewString, "");
				
				this.ClearNotes(experimentNotes, false);
			}
		}
		
		private void OnRenameNoteFieldClick(object sender, System.EventArgs e)
		{
			// A missing label, including for index -1, ends the rename.
			Label lbl = GetNoteLabel(selectedNoteIndex);
			
			if(lbl == null)
				return;
			
			string oldTxt = lbl.Text;
			string txt = GetNoteTextBox(selectedNoteIndex).Text;
			
			using(StringInputForm sif = new StringInputForm("Rename note field", oldTxt))
			{
				if(sif.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
					return;
					
				// The old key is removed and the new one inserted at the same index, so the field
				// keeps its position and its current text.
				experimentNotes.Remove(oldTxt);
				experimentNotes.Insert(selectedNoteIndex, sif.NewString, txt);
				this.SaveExperimentNotes(experimentNotes);
				
				lbl.Text = sif.NewString;
			}
		}
		
		#endregion
		
		#endregion
	}
}
