/*
 * A single shared panel that shows one experiment's source folder, file name, recording length and
 * sampling rate, plus two range track bars for the time (x) and voltage (y) axes and a channel
 * grid for picking channels. SetComponentsOnline or SetComponentsOffline loads it from a
 * MeaRecInfo and an AxisConfiguration and sets the mode field. The mode then decides what the
 * handlers do: online, the user picks a save path and a duration; offline, the user can locate a
 * missing source file and build a Device. User edits are passed on through five events, each with
 * its own argument type. A two-slot ring of snapshots holds the axis and selection state, and it
 * is reset at the end of each SetComponents call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.Diagnostic;


namespace CybeNix.GUI.UserControls
{
	/// <summary>
	/// This user control provides a set of controls useful for managing the data analysis. The controls can manage
	/// the selection of the MEA layout channels and can manage the present of the x-axis (time) and y-axis (voltage).
	/// </summary>
	public class CommandsControl : UserControl
	{
		#region Markers

		/// <summary>
		/// Keys for SetCapability and SetCapabilities. Each member switches on or off one group of
		/// controls: an axis track bar with its unit button, the channel grid, file path editing,
		/// the duration picker, or the link button.
		/// </summary>
		public enum Capabilities
		{
			xAxisEnabled,
			yAxisEnabled,
			deviceImageEnabled,
			filePathModifiable,
			filePathDoubleClicking,
			durationModifiable,
			linkChsSelAmongExpAvailable
		}

		#endregion


		#region Structs

		/// <summary>
		/// One snapshot of both track bar states and the grid's selected channels. StoreStatus
		/// fills it and RestorePreviousStatus reads it, through the two-element statusStack array.
		/// </summary>
		protected struct StatusStack
		{
			public RangeTrackBarStatus xAxisRangeTrackBarStatus;
			public RangeTrackBarStatus yAxisRangeTrackBarStatus;
			public ChCoord[] selectedChCoords;
		}

		#endregion


		#region Singleton

		/// <summary>
		/// Gets the singleton instance of the CommandsControl
		/// </summary>
		public static CommandsControl Instance
		{
			// Builds the control on first access. The constructor is private, so this property is
			// the only way to get an instance.
			get
			{
				if (singleInstance == null)
					singleInstance = new CommandsControl();
				return singleInstance;
			}
		}

		#endregion


		#region Properties

		/// <summary>
		/// Gets the AxisConfiguration used for the data acquisition in online mode and for the experiment plots in offline mode.
		/// </summary>
		public AxisConfiguration AxisConfig
		{
			get { return axisConfig; }
		}

		/// <summary>
		/// Gets the DeviceImageGraphicControl
		/// </summary>
		public DeviceImage DeviceImage
		{
			get { return deviceImage; }
		}

		public bool IsInitialized
		{
			get { return isInitialized; }
			set { isInitialized = value; }
		}

		public string FileName
		{
			get { return fileNameTextBox.Text; }
			// The name passes through AddFileExtensionIfNecessary with ".brw" before it is shown.
			// Writing Text raises TextChanged, so if FilePathOrFileNameTextBox_TextChanged is
			// attached and the mode is Online, this setter can run validation and raise
			// ExpFilePathChanged.
			set { fileNameTextBox.Text = IOUtilities.AddFileExtensionIfNecessary(value, ".brw"); }
		}

		public string FilePath
		{
			get { return filePathTextBox.Text; }
			set { filePathTextBox.Text = value; }
		}

		/// <summary>
		/// Gets the recording duration that the user has set
		/// </summary>
		public TimeSpan RecDuration
		{
			// The picker shows only the time of day (see its custom format), so its date part is
			// fixed to defaultTime and the duration is the offset from that date. For example,
			// 00h:07m:00s on the anchor date reads as 7 minutes.
			get { return durationDateTimePicker.Value.Subtract(defaultTime); }
			set { durationDateTimePicker.Value = defaultTime.Add(value); }
		}

		#endregion


		#region Static Fields

		/// <summary>
		/// The singleton instance.
		/// </summary>
		protected static CommandsControl singleInstance = null;

		#endregion


		#region Private Fields

		/// <summary>
		/// A fixed anchor date. Each duration is stored in the picker as this date plus a time
		/// span, and it is read back by subtracting the date again.
		/// </summary>
		private readonly DateTime defaultTime = new DateTime(1978, 12, 7);
		/// <summary>
		/// The experiment id sent with SelectedChannelsChanged when channel linking is off.
		/// </summary>
		private BWGuid guid;
		/// <summary>
		/// Set by SetComponentsOnline or SetComponentsOffline. Most handlers check it to decide
		/// whether they act at all.
		/// </summary>
		private Common.UserControlModes mode;
		private Device device;
		private MeaRecInfo meaRecInfo;
		private AxisConfiguration axisConfig;
		/// <summary>
		/// A two-slot ring of snapshots. statusInd is the slot the next StoreStatus will write, so
		/// the other slot always holds the latest snapshot.
		/// </summary>
		private StatusStack[] statusStack;
		private int statusInd;
		private bool isInitialized;
		/// <summary>
		/// The last custom sparse rank accepted from the tool strip text box. It starts at 2, which
		/// matches the designer's ChsSelectionCustomRank of 2.
		/// </summary>
		private int numCustomSelChs = 2;

		#endregion


		#region Private Event Fields

		private RecExpDurationChangedEventHandler recExpDurationChanged;
		private ExpFilePathChangedEventHandler expFilePathChanged;
		private MeaDeviceChangedEventHandler meaDeviceChanged;
		private AxisConfigurationChangedEventHandler axisConfigChanged;
        private SelectedChannelsChangedEventHandler selectedChannelsChanged;

		#endregion


		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		private CommandsControl()
		{
			// InitializeComponent must run first, because InitControlContent reads the track bars
			// and the grid through StoreStatus.
			InitializeComponent();
			InitControlContent();
			// Checks the Full item so the menu matches the grid, which the designer sets to
			// ChannelSelectionMode.Full.
			selFullToolStripMenuItem.Checked = true;
		}

		#endregion

		
		#region Public Methods
		
		/// <summary>
		/// Sets components for online use using passed meaRecInfo, MeaChip and allRecChCoords. In turn the passed
		/// deviceImageData sets the highlighted channels.
		/// 
		/// The device is reset and the declared MEA chip is used.
		/// 
		/// All the all/selCoords (and all/selLabels, if not null) pairs should cointain the same number of coordinates and labels!
		/// </summary>
		public void SetComponentsOnline(BWGuid bwGuid, MeaRecInfo meaRecInfo, AxisConfiguration axisConfig, ChCoord[] selectableChCoords, ChCoord[] selectedChCoords)
		{
			// The mode is set first because the duration picker's ValueChanged handler and
			// UpdateUnitMeasures, both reached below, branch on it.
			mode = Common.UserControlModes.Online;
			guid = bwGuid;
			this.meaRecInfo = meaRecInfo;
			this.axisConfig = axisConfig;

			// Update text boxes of the opened experiment
			this.filePathTextBox.TextChanged -= new EventHandler(FilePathOrFileNameTextBox_TextChanged);
			// The text change handler is detached while the boxes are filled from code. Otherwise
			// each assignment would be validated and could raise ExpFilePathChanged before both
			// boxes hold their final values.
			this.fileNameTextBox.TextChanged -= new EventHandler(FilePathOrFileNameTextBox_TextChanged);

			// Set experiment name (if a filename is not available the fileName is set to an empty string)
			filePathTextBox.Text = IOUtilities.GetParentDirectory(this.meaRecInfo.SourceFilePaths[0]);
			filePathToolTip.SetToolTip(this.filePathTextBox, this.filePathTextBox.Text);
			if (System.IO.Directory.Exists(filePathTextBox.Text))
				this.filePathTextBox.BackColor = Color.White;
			else
				this.filePathTextBox.BackColor = Color.PeachPuff;

			fileNameTextBox.Text = IOUtilities.GetFileNameFromPath(this.meaRecInfo.SourceFilePaths[0], true);
			fileNameTextBox.BackColor = Color.White;
			// Measures the file name in the box's font so that MaximumSize can hold a long name.
			// The width is never below 200 px: a name measured at 150 px gives 200, and one at 320
			// px gives 320.
			int widthByFileNameLength = (int)fileNameTextBox.CreateGraphics().MeasureString(this.fileNameTextBox.Text, this.fileNameTextBox.Font).Width;
			int newWidth = widthByFileNameLength > 200 ? widthByFileNameLength : 200;
			fileNameTextBox.MaximumSize = new Size(newWidth, this.fileNameTextBox.Height);

			// The handler is attached again only after both boxes hold their final text, so later
			// typing by the user is validated.
			this.filePathTextBox.TextChanged += new EventHandler(FilePathOrFileNameTextBox_TextChanged);
			this.fileNameTextBox.TextChanged += new EventHandler(FilePathOrFileNameTextBox_TextChanged);


			// Set sampling frequency
			samplingFreqLabel.Text = "@ " + this.meaRecInfo.SamplingRate.ToString("#.0") + " Hz";

			// Set recording duration
			DateTime newValue = defaultTime.AddSeconds(this.meaRecInfo.RecDurationMs / 1000.0);
			// For example, 90500 ms becomes 90.5 s and the picker shows 00h:01m:30s. If the value
			// changes, ValueChanged runs; since the mode is already Online, that stores the
			// seconds in UserSettings and raises RecExpDurationChanged. A zero length is pushed up
			// to 1 s by that handler.
			this.durationDateTimePicker.Value = newValue;

			// Update other UI components
			this.UpdateComponents(axisConfig);

			// Update deviceImage
			deviceImage.NumberOfRows = meaRecInfo.MeaChip.LayoutNRows;
			deviceImage.NumberOfColumns = meaRecInfo.MeaChip.LayoutNCols;
			// Every recorded channel is passed as available. The selectable and selected lists
			// mark which of them can be picked and which are already highlighted.
			deviceImage.SetChannelsStatus(CybeNix.GUI.Utilities.CreateDeviceImageChsStatus(meaRecInfo.MeaChip.LayoutNRows, meaRecInfo.MeaChip.LayoutNCols, meaRecInfo.AllRecChs, selectableChCoords, selectedChCoords, null, null));
			deviceImage.UserMode = CybeNix.GUI.UserControls.DeviceImage.UserModes.RecordedChannelsSelection;
			deviceImage.Name = "deviceImage";
			deviceImage.TabIndex = 0;
			
			deviceImage.ChannelLabelingConvention = meaRecInfo.MeaChip.ChLabelingConvention;
			
			deviceImage.Refresh();

			// Runs last, so the ring restarts and its first snapshot holds the axes and selection
			// just applied.
			InitControlContent();
		}

		/// <summary>
		/// Sets components for offline use using passed device, meaRecInfo, MeaChip (this parameter is superfluous) and allRecChCoords. In turn the passed
		/// deviceImageData sets the highlighted channels. The bwGuid is optional.
		/// 
		/// The device is used, thus the MEA chip is that declared in the device MeaRecInfo.
		/// 
		/// All the all/selCoords (and all/selLabels, if not null) pairs should cointain the same number of coordinates and labels!
		/// </summary>
		public void SetComponentsOffline(BWGuid bwGuid, Device device, MeaRecInfo meaRecInfo,
			AxisConfiguration axisConfig, ChCoord[] selectableChCoords, ChCoord[] selectedChCoords)
		{
			// Offline mode is set before any text box is written, so
			// FilePathOrFileNameTextBox_TextChanged returns at once and raises nothing during this
			// setup.
			mode = Common.UserControlModes.Offline;
			guid = bwGuid;
			this.device = device;
			this.meaRecInfo = meaRecInfo;
			this.axisConfig = axisConfig;

			// Set file name
			fileNameTextBox.ReadOnly = true;

			// Update text boxes of the loaded experiment
			if (this.device == null)
			{
				// With no device, the source could not be opened. LightPink marks both boxes, and
				// the enabled button lets the user locate the file through filePathButton_Click.
				filePathTextBox.Text = "[Click button to locate experiment source file]";
				filePathTextBox.BackColor = Color.LightPink;
				fileNameTextBox.Text = IOUtilities.GetFileNameFromPath(meaRecInfo.SourceFilePaths[0], true);
				fileNameTextBox.BackColor = Color.LightPink;
				filePathButton.Enabled = true;
			}
			else
			{
				// With a device, the path comes from the device's own MeaRecInfo, not from the
				// meaRecInfo argument. The boxes take the Control colour and the button is
				// disabled because nothing needs locating.
				string filePath = device.MeaRecInfo.SourceFilePaths[0];
				filePathTextBox.BackColor = Color.FromKnownColor(KnownColor.Control);
				fileNameTextBox.BackColor = Color.FromKnownColor(KnownColor.Control);
				filePathButton.Enabled = false;

				filePathTextBox.Text = System.IO.Directory.GetParent(filePath).ToString();
				filePathToolTip.SetToolTip(this.filePathTextBox, this.filePathTextBox.Text);
				fileNameTextBox.Text = IOUtilities.GetFileNameFromPath(filePath, true);
			}

			// Same width rule as online: the measured name width, but never less than 200 px.
			int widthByFileNameLength = (int)fileNameTextBox.CreateGraphics().MeasureString(fileNameTextBox.Text, this.fileNameTextBox.Font).Width;
			int newWidth = widthByFileNameLength > 200 ? widthByFileNameLength : 200;
			fileNameTextBox.MaximumSize = new Size(newWidth, this.fileNameTextBox.Height);

			// Set sampling frequency
			samplingFreqLabel.Text = "@ " + meaRecInfo.SamplingRate.ToString("#.0") + " Hz";

			// Set recording duration
			DateTime newValue = defaultTime.AddSeconds(meaRecInfo.RecDurationMs / 1000.0);
			// Offline, the ValueChanged handler only enforces the 1-second minimum; it raises no
			// event and writes no setting.
			durationDateTimePicker.Value = newValue;

			// Update other UI components
			this.UpdateComponents(axisConfig);

			// Update deviceImage
			deviceImage.NumberOfRows = meaRecInfo.MeaChip.LayoutNRows;
			deviceImage.NumberOfColumns = meaRecInfo.MeaChip.LayoutNCols;
			deviceImage.SetChannelsStatus(CybeNix.GUI.Utilities.CreateDeviceImageChsStatus(meaRecInfo.MeaChip.LayoutNRows, meaRecInfo.MeaChip.LayoutNCols, meaRecInfo.AllRecChs, selectableChCoords, selectedChCoords, null, null));
			deviceImage.UserMode = CybeNix.GUI.UserControls.DeviceImage.UserModes.RecordedChannelsSelection;
			deviceImage.Name = "deviceImage";
			deviceImage.TabIndex = 0;
			
			deviceImage.ChannelLabelingConvention = meaRecInfo.MeaChip.ChLabelingConvention;
			
			deviceImage.Refresh();

			// Resets the snapshot ring so it starts from the offline state just applied.
			InitControlContent();
		}

		/// <summary>
		/// Update the AxisConfiguration used when acquiring/displaying data
		/// </summary>
		public void UpdateComponents(AxisConfiguration axisConfig)
		{
			// Only the unit and range display is refreshed; the axisConfig field itself is not
			// replaced here.
			UpdateUnitMeasures(axisConfig);
		}

		/// <summary>
		/// Update the data of device image
		/// </summary>
		public void UpdateComponents(ChCoord[] availableChCoords, ChCoord[] selectableChCoords, ChCoord[] selectedChCoords)
		{
			// Needs meaRecInfo from an earlier SetComponentsOnline or SetComponentsOffline call,
			// because the grid size is read from its MeaChip.
			if (mode == Common.UserControlModes.Online)
				deviceImage.SetChannelsStatus(CybeNix.GUI.Utilities.CreateDeviceImageChsStatus(meaRecInfo.MeaChip.LayoutNRows, 
					meaRecInfo.MeaChip.LayoutNCols, availableChCoords, selectableChCoords, selectedChCoords, null, null));
			else
				deviceImage.SetChannelsStatus(CybeNix.GUI.Utilities.CreateDeviceImageChsStatus(meaRecInfo.MeaChip.LayoutNRows, 
					meaRecInfo.MeaChip.LayoutNCols, availableChCoords, selectableChCoords, selectedChCoords, null, null));
		}

		/// <summary>
		/// Saves the current status.
		/// <pre>
		/// Pay attention a status consists of:
		///		- x-axis range track bar
		///		- y-axis range track bar
		///		- channels highlighted into the DeviceImage
		/// </pre>
		/// </summary>
		public void StoreStatus()
		{
			// Save current status
			statusStack[statusInd].xAxisRangeTrackBarStatus = xAxisRangeTrackBar.GetStatus();
			// Saves both track bar states and the grid's current selection into the slot at
			// statusInd.
			statusStack[statusInd].yAxisRangeTrackBarStatus = yAxisRangeTrackBar.GetStatus();
			statusStack[statusInd].selectedChCoords = deviceImage.GetSelectedChannelCoords();
			// Adding 1 and masking with 0x1 flips the index between 0 and 1, so only the last two
			// snapshots are kept. Example: after InitControlContent, slot 0 is filled and
			// statusInd is 1; the next call fills slot 1 and sets statusInd back to 0.
			statusInd++;
			statusInd &= 0x1;
		}

		/// <summary>
		/// Recovers the previously stored status.
		/// <pre>
		/// Pay attention a status consists of:
		///		- x-axis range track bar
		///		- y-axis range track bar
		///		- channels highlighted into the DeviceImage
		/// </pre>
		/// </summary>
		public void RestorePreviousStatus()
		{
			// Point to the last but one status
			int oldStatInd = statusInd;
			// (statusInd + 1) & 1 is the slot written most recently. Example: after
			// InitControlContent, statusInd is 1, so slot 0 is read. statusInd is not changed
			// here, so calling this again restores the same snapshot.
			int previousStatInd = oldStatInd + 1;
			previousStatInd &= 0x1;
			ChCoord[] chCoords = statusStack[previousStatInd].selectedChCoords;
			// Clears the selection first, so the restored channels replace the current selection
			// instead of being added to it.
			deviceImage.DeselectAllChannels();
			deviceImage.SelectChannels(chCoords);
			// Both track bars are set from the same snapshot as the channels, so axes and
			// selection come back together.
			xAxisRangeTrackBar.SetStatus(statusStack[previousStatInd].xAxisRangeTrackBarStatus);
			this.yAxisRangeTrackBar.SetStatus(statusStack[previousStatInd].yAxisRangeTrackBarStatus);
		}


		/// <summary>
		/// Resets the status stack and stores the current status as its first one.
		/// </summary>
		private void InitControlContent()
		{
			// A new two-slot array and index 0 throw away any earlier snapshots. StoreStatus then
			// fills slot 0 and moves the index to 1.
			statusStack = new StatusStack[2];
			statusInd = 0;
			StoreStatus();
		}


		/// <summary>
		/// Only updates all the compoents but inidices and the axisConfiguration itself
		/// </summary>
		private void UpdateUnitMeasures(AxisConfiguration axisConfig)
		{
			try
			{
				// Online, only the voltage axis is set. Offline, the time axis is set, and the
				// voltage axis is added when a raw stream exists.
				switch (mode)
				{
					case Common.UserControlModes.Online:
						UpdateOnlineUnitMeasures(axisConfig);
						break;
					case Common.UserControlModes.Offline:
						UpdateOfflineUnitMeasures(axisConfig);

						// Set y-axis unit measure
						if (this.meaRecInfo.IsSetRawStream)
							UpdateOnlineUnitMeasures(axisConfig);
						break;
				}
			}
			catch (Exception ex)
			{
				// Any exception is logged and not thrown again. So SetComponentsOnline and
				// SetComponentsOffline still go on to set up the channel grid after an axis update
				// fails.
				AppMessagesManager.Instance.AddException(ex);
			}
		}


		/// <summary>
		/// Only updates the y-axis and stores its displayed range in the user settings
		/// </summary>
		private void UpdateOnlineUnitMeasures(AxisConfiguration axisConfig)
		{
			// Set y-axis measures
			int yAxisUnitMeasureInt = (int)InfoAttribute.GetInfo(axisConfig.YAxisUnitMeasure);
			this.yAxisRangeTrackBar.SetStatus(axisConfig.YAxisMinVal, axisConfig.YAxisMaxVal, axisConfig.YAxisLowValDisp, axisConfig.YAxisHighValDisp, yAxisUnitMeasureInt);
			this.yAxisUnitMeasureTextBox.Text = axisConfig.GetYAxisUnitMeasureString();
			// The item for the current unit is disabled so it cannot be chosen again. This relies
			// on the menu item at index i standing for the unit whose enum value is i, so the menu
			// order must follow the enum order.
			for (int i = 0; i < this.yAxisUMcontextMenuStrip.Items.Count; i++)
				this.yAxisUMcontextMenuStrip.Items[i].Enabled = (i != (int)axisConfig.YAxisUnitMeasure);

			// Store in the settings
			UserSettings.Instance.rrdSettings.minimumDisplayedVoltage = axisConfig.YAxisLowVal;
			UserSettings.Instance.rrdSettings.maximumDisplayedVoltage = axisConfig.YAxisHighVal;
		}

		/// <summary>
		/// Only updates the x-axis
		/// </summary>
		private void UpdateOfflineUnitMeasures(AxisConfiguration axisConfig)
		{
			// Set time unit measure
			int xAxisUnitMeasureInt = (int)InfoAttribute.GetInfo(axisConfig.XAxisUnitMeasure);
			// Same pattern as the y-axis: the track bar gets the full range, the displayed range
			// and the unit integer, and the current unit's menu item is disabled by its index.
			this.xAxisRangeTrackBar.SetStatus(axisConfig.XAxisMinVal, axisConfig.XAxisMaxVal, axisConfig.XAxisLowValDisp, axisConfig.XAxisHighValDisp, xAxisUnitMeasureInt);
			this.xAxisUnitMeasureTextBox.Text = axisConfig.GetXAxisUnitMeasureString();
			for (int i = 0; i < this.xAxisUnitMeasureContextMenu.Items.Count; i++)
				this.xAxisUnitMeasureContextMenu.Items[i].Enabled = (i != (int)axisConfig.XAxisUnitMeasure);
		}

		/// <summary>
		/// Gets the selected ChCoordinates
		/// </summary>
		public ChCoord[] GetSelectedChannels()
		{
			// Reads the selection live from the grid, not from the snapshot ring.
			return deviceImage.GetSelectedChannelCoords();
		}
		
		/// <summary>
		/// Gets the recorded ChCoordinates
		/// </summary>
		public ChCoord[] GetRecordedChannels()
		{
			return deviceImage.GetRecordedChannelCoords();
		}

		/// <summary>
		/// Gets the x-axis range track bar settings
		/// </summary>
		public RangeTrackBarStatus GetXAxisSettings()
		{
			return this.xAxisRangeTrackBar.GetStatus();
		}

		/// <summary>
		/// Gets the x-axis unit measure
		/// </summary>
		public TimeUnitMeasures GetXAxisUnitMeasure()
		{
			// Returns the unit held in axisConfig, which HandleXAxisUnitMeasureChange keeps up to
			// date.
			return this.axisConfig.XAxisUnitMeasure;
		}

		/// <summary>
		/// Gets the y-axis range track bar settings
		/// </summary>
		public RangeTrackBarStatus GetYAxisSettings()
		{
			return this.yAxisRangeTrackBar.GetStatus();
		}

		/// <summary>
		/// Gets the y-axis unit measure
		/// </summary>
		public VoltageUnitMeasures GetYAxisUnitMeasure()
		{
			return this.axisConfig.YAxisUnitMeasure;
		}

		/// <summary>
		/// Deselect channels and optionally raises SelectedChannelsChanged events.
		///
		/// Prevents handling multiple events when multiple channels should be deselected.
		/// </summary>
		public void DeselectChannels(ChCoord[] chCoords, bool raiseEvent)
		{
			// With raiseEvent false, this class's handler is detached around the call, so
			// SelectedChannelsChanged listeners are not told about the change. Removing a new
			// delegate for the same method on the same instance detaches the handler that is
			// attached.
			if (!raiseEvent)
				deviceImage.SelectedChannelsChanged -= new DeviceImage.SelectedChannelsChangedEventHandler(deviceImage_SelectedChannelsChanged);
			deviceImage.DeselectChannels(chCoords);
			if (!raiseEvent)
				deviceImage.SelectedChannelsChanged += new DeviceImage.SelectedChannelsChangedEventHandler(deviceImage_SelectedChannelsChanged);
		}

		/// <summary>
		/// Deselect all the channels and optionally raises SelectedChannelsChanged events.
		///
		/// Prevents handling multiple events when multiple channels should be deselected.
		/// </summary>
		public void DeselectAllChannels(bool raiseEvent)
		{
			// Same detach and reattach pattern as DeselectChannels, applied to clearing the whole
			// grid.
			if (!raiseEvent)
				deviceImage.SelectedChannelsChanged -= new DeviceImage.SelectedChannelsChangedEventHandler(deviceImage_SelectedChannelsChanged);
			deviceImage.DeselectAllChannels();
			if (!raiseEvent)
				deviceImage.SelectedChannelsChanged += new DeviceImage.SelectedChannelsChangedEventHandler(deviceImage_SelectedChannelsChanged);
		}

		/// <summary>
		/// Select channels and optionally raises SelectedChannelsChanged events.
		///
		/// Prevents handling multiple events when multiple channels should be selected
		/// </summary>
		public void SelectChannels(ChCoord[] chCoords, bool raiseEvent)
		{
			// Same detach and reattach pattern. It lets a caller change many channels without each
			// change reaching SelectedChannelsChanged listeners.
			if (!raiseEvent)
				deviceImage.SelectedChannelsChanged -= new DeviceImage.SelectedChannelsChangedEventHandler(deviceImage_SelectedChannelsChanged);
			deviceImage.SelectChannels(chCoords);
			if (!raiseEvent)
				deviceImage.SelectedChannelsChanged += new DeviceImage.SelectedChannelsChangedEventHandler(deviceImage_SelectedChannelsChanged);
		}
		
		/// <summary>
		/// Select all the channels and optionally raises SelectedChannelsChanged events.
		///
		/// Prevents handling multiple events when multiple channels should be selected
		/// </summary>
		public void SelectAllChannels(bool raiseEvent)
		{
			// Same pattern, applied to selecting every channel in the grid.
			if (!raiseEvent)
				deviceImage.SelectedChannelsChanged -= new DeviceImage.SelectedChannelsChangedEventHandler(deviceImage_SelectedChannelsChanged);
			deviceImage.SelectAllChannels();
			if (!raiseEvent)
				deviceImage.SelectedChannelsChanged += new DeviceImage.SelectedChannelsChangedEventHandler(deviceImage_SelectedChannelsChanged);
		}


		/// <summary>
		/// Sets the capability of this UserControl (here 'capability' means "which user can do").
		/// </summary>
		public void SetCapabilities(Dictionary<Capabilities, bool> capabilities)
		{
			// Applies the entries in dictionary order; each one goes through SetCapability and its
			// thread check.
			foreach (Capabilities capability in capabilities.Keys)
				SetCapability(capability, capabilities[capability]);
		}


		/// <summary>
		/// Sets the individual capability of this UserControl (here 'capability' means "which user can do").
		/// </summary>
		public void SetCapability(Capabilities capability, bool enabled)
		{
			// When the call comes from a thread other than the UI thread, the same call is queued
			// on the UI thread with BeginInvoke. So the change happens after this method returns.
			if (this.InvokeRequired)
			{
				MethodInvoker method = delegate() { SetCapability(capability, enabled); };
				BeginInvoke(method);
			}
			else
			{
				switch (capability)
				{
					case Capabilities.xAxisEnabled:
						xAxisRangeTrackBar.Enabled = enabled;
						xAxisUnitMeasureButton.Enabled = enabled;
						break;
					case Capabilities.yAxisEnabled:
						yAxisRangeTrackBar.Enabled = enabled;
						yAxisUnitMeasureButton.Enabled = enabled;
						break;
					case Capabilities.deviceImageEnabled:
						deviceImage.Enabled = enabled;
						break;
					// When enabled, each handler is removed and then added again. Removing one
					// that is not attached does nothing, so this leaves exactly one handler
					// attached whatever the state was before.
					case Capabilities.filePathModifiable:
						if (enabled)
						{
							filePathButton.Enabled = true;
							filePathTextBox.ReadOnly = false;
							filePathTextBox.TextChanged -= new EventHandler(FilePathOrFileNameTextBox_TextChanged);
							filePathTextBox.TextChanged += new EventHandler(FilePathOrFileNameTextBox_TextChanged);
							fileNameTextBox.TextChanged -= new EventHandler(FilePathOrFileNameTextBox_TextChanged);
							fileNameTextBox.TextChanged += new EventHandler(FilePathOrFileNameTextBox_TextChanged);
						}
						else if (this.filePathTextBox.BackColor == Color.LightPink)
						{
							filePathButton.Enabled = true;
							filePathTextBox.ReadOnly = true;
							filePathTextBox.TextChanged -= new EventHandler(FilePathOrFileNameTextBox_TextChanged);
							fileNameTextBox.TextChanged -= new EventHandler(FilePathOrFileNameTextBox_TextChanged);
						}
						break;
					case Capabilities.durationModifiable:
						durationDateTimePicker.Enabled = enabled;
						break;
					case Capabilities.linkChsSelAmongExpAvailable:
						linkSelChsAmongExpsToolStripButton.Enabled = enabled;
						break;
					case Capabilities.filePathDoubleClicking:
						break;
				}
			}
		}


		/// <summary>
		/// Gets the index of the first context menu item that is disabled (i.e. the one with Enabled=false), or 0 if there is none
		/// </summary>
		int GetContextMenuFirstDisabledItem(ContextMenuStrip contextMenu)
		{
			// Returns the index of the first disabled item. The result is 0 both when item 0 is
			// disabled and when no item is disabled.
			int firstIndex = 0;
			for (int i = 0; i < contextMenu.Items.Count; i++)
			{
				ToolStripItem item = contextMenu.Items[i];
				if (!item.Enabled)
				{
					firstIndex = i;
					break;
				}
			}
			return firstIndex;
		}


		#endregion


		#region Private Event Handlers

		private void ParentSizeChanged(object sender, System.EventArgs e)
		{
			// xSpacing is also used for some vertical gaps below; ySpacing only adds extra height.
			int ySpacing = 3;
			int xSpacing = 6;

			// The name box is first given the same width as the path box, so every layout below
			// measures from the same right edge.
			fileNameTextBox.Width = filePathTextBox.Width;

			// Updating experimentGroupBox
			// ..with big enough width to full-display all of its object...
			if (experimentInfoGroupBox.Width >= fileNameTextBox.Right + durationLabel.Width + durationDateTimePicker.Width + samplingFreqLabel.Width +
				4 * xSpacing)
			{
				this.durationLabel.Location = new Point(fileNameTextBox.Right + xSpacing, fileNameLabel.Top);
				this.durationDateTimePicker.Location = new Point(durationLabel.Right + xSpacing, fileNameTextBox.Top);
				this.samplingFreqLabel.Location = new Point(durationDateTimePicker.Right + xSpacing, durationLabel.Top);
				experimentInfoGroupBox.Height = durationDateTimePicker.Bottom + xSpacing;
			}
			// ..with big enough width to display only part of objects...
			else if (experimentInfoGroupBox.Width >= fileNameTextBox.Right + durationLabel.Width + durationDateTimePicker.Width + 3 * xSpacing)
			{
				this.durationLabel.Location = new Point(fileNameTextBox.Right + xSpacing, fileNameLabel.Top);
				this.durationDateTimePicker.Location = new Point(durationLabel.Right + xSpacing, fileNameTextBox.Top);
				this.samplingFreqLabel.Location = new Point(fileNameLabel.Left, durationLabel.Bottom + xSpacing + ySpacing);
				experimentInfoGroupBox.Height = samplingFreqLabel.Bottom + xSpacing + ySpacing;
			}
			// ..with small width...
			else if (experimentInfoGroupBox.Width >= durationLabel.Width + durationDateTimePicker.Width + samplingFreqLabel.Width + 3 * xSpacing)
			{
				this.durationLabel.Location = new Point(fileNameLabel.Left, fileNameTextBox.Bottom + xSpacing + ySpacing);
				this.durationDateTimePicker.Location = new Point(fileNameTextBox.Left, fileNameTextBox.Bottom + xSpacing);
				this.samplingFreqLabel.Location = new Point(durationDateTimePicker.Right + xSpacing, durationLabel.Top);
				experimentInfoGroupBox.Height = samplingFreqLabel.Bottom + xSpacing + ySpacing;
			}
			// ..with very small width
			else
			{
				// Narrowest tier: every control is stacked on its own line under the name box.
				this.durationLabel.Location = new Point(fileNameLabel.Left, fileNameTextBox.Bottom + xSpacing + ySpacing);
				this.durationDateTimePicker.Location = new Point(fileNameTextBox.Left, fileNameTextBox.Bottom + xSpacing);
				this.samplingFreqLabel.Location = new Point(fileNameLabel.Left, durationLabel.Bottom + xSpacing + ySpacing);
				experimentInfoGroupBox.Height = samplingFreqLabel.Bottom + xSpacing + ySpacing;
			}

			// Updating graphsManagingGroupBox
			int unitMeasuresWidth = this.xAxisUnitMeasureTextBox.Width + this.xAxisUnitMeasureButton.Width;
			// Centres the unit text box and button over the track bar. Example: track bar 262 px,
			// text box 45 + button 11 = 56, so the offset is (262 − 56) / 2 = 103. The same offset
			// is used for the y-axis pair.
			int graph_xPos = (xAxisRangeTrackBar.Width - unitMeasuresWidth) / 2;

			this.xAxisUnitMeasureTextBox.Location = new Point(xAxisRangeTrackBar.Left + graph_xPos, xAxisRangeTrackBar.Location.Y);
			// The button starts one pixel to the left of the text box's right edge, so the two
			// overlap and look joined.
			this.xAxisUnitMeasureButton.Location = new Point(xAxisRangeTrackBar.Left + graph_xPos + xAxisUnitMeasureTextBox.Width - 1,
				this.xAxisUnitMeasureTextBox.Location.Y);
			this.xAxisUnitMeasureButton.Size = new Size(this.xAxisUnitMeasureButton.Width, this.xAxisUnitMeasureTextBox.Height);
			this.yAxisUnitMeasureTextBox.Location = new Point(yAxisRangeTrackBar.Left + graph_xPos, yAxisRangeTrackBar.Location.Y);
			this.yAxisUnitMeasureButton.Location = new Point(yAxisRangeTrackBar.Left + graph_xPos + yAxisUnitMeasureTextBox.Width - 1,
				this.yAxisUnitMeasureTextBox.Location.Y);
			this.yAxisUnitMeasureButton.Size = new Size(this.yAxisUnitMeasureButton.Width, this.yAxisUnitMeasureTextBox.Height);

			// ..small enough in height to prevent forms to exceed
			if (graphsManagingGroupBox.Bottom >= this.horizontalSplitContainer.Panel1MinSize &&
				graphsManagingGroupBox.Bottom <= this.horizontalSplitContainer.Height - this.horizontalSplitContainer.Panel2MinSize)
			{
				horizontalSplitContainer.SplitterDistance = graphsManagingGroupBox.Bottom + 3;
			}
		}

		private void deviceImageGraphic_SizeChanged(object sender, EventArgs e)
		{
			int spacing = 6;
			// Keeps a 6 px margin on every side of the grid, then centres it using its real drawn
			// size. Example: panel width 271 and RealWidth 259 give x = 6.
			deviceImage.MaximumSize = new Size(horizontalSplitContainer.Panel2.Width - 2 * spacing,
				horizontalSplitContainer.Panel2.Height - 2 * spacing);
			deviceImage.Location = new Point((horizontalSplitContainer.Panel2.Width - deviceImage.RealWidth) / 2,
				(horizontalSplitContainer.Panel2.Height - deviceImage.RealHeight) / 2);
		}

		private void horizontalSplitContainer_Click(object sender, System.EventArgs e)
		{
			// A click on the empty area around the grid clears the whole selection.
			deviceImage.DeselectAllChannels();
		}

        private void filePathTextBox_Leave(object sender, EventArgs e)
        {
			// reset to the default value (parent directory of source file name)
            switch (mode)
            {
                case Common.UserControlModes.Online:
                    // Online, a LightPink (invalid) path is replaced on leave by the source file's
                    // folder. PeachPuff then shows that the folder does not exist. A path the user
                    // typed that is valid is kept.
                    if (this.filePathTextBox.BackColor == Color.LightPink)
                    {
                        filePathTextBox.Text = IOUtilities.GetParentDirectory(meaRecInfo.SourceFilePaths[0]);
                        filePathToolTip.SetToolTip(this.filePathTextBox, this.filePathTextBox.Text);
                        if (System.IO.Directory.Exists(filePathTextBox.Text))
                            this.filePathTextBox.BackColor = Color.White;
                        else
                            this.filePathTextBox.BackColor = Color.PeachPuff;
                    }
                    // else => user modifiable so nothing is changed
                    break;
            }
        }

        private void fileNameTextBox_Leave(object sender, EventArgs e)
        {
			// reset to the default value (source file name)
            switch (mode)
            {
                case Common.UserControlModes.Online:
                    // Online, a LightPink name is replaced by the source file's name. Every name
                    // then passes through AddFileExtensionIfNecessary with ".brw" when focus
                    // leaves the box.
                    if (this.fileNameTextBox.BackColor == Color.LightPink)
                    {
                        fileNameTextBox.Text = IOUtilities.GetFileNameFromPath(meaRecInfo.SourceFilePaths[0], 
							true);
                        fileNameTextBox.BackColor = Color.White;
                    }
                    // else => user modifiable so nothing is changed
                    fileNameTextBox.Text = IOUtilities.AddFileExtensionIfNecessary(fileNameTextBox.Text, ".brw");
                    break;
            }
        }


        private void FilePathOrFileNameTextBox_TextChanged(object sender, System.EventArgs e)
        {
			// Only online mode validates the text. Offline, the boxes show a loaded source file,
			// so the method returns without doing anything.
			switch (mode)
			{
				case Common.UserControlModes.Online:
					break;
				case Common.UserControlModes.Offline:
					// Experiment is not existing since loaded from a source file
					return;
				default:
					return;
			}

			// Update line color for file name and file path proper TextBox
			bool isEmpty;
			// Only the file name is checked for emptiness; an empty path box is not counted as
			// empty here.
			if (fileNameTextBox.Text.Length == 0)
				isEmpty = true;
			else
				isEmpty = false;

			
			// Test if path or name are valid and detect overwriting of the original file
			string filePath;
			// The folder and name are joined with a backslash, the same way
			// ExpFilePathChangedEventArgs.FullFilePath joins them.
			filePath = filePathTextBox.Text + @"\" + fileNameTextBox.Text;
            bool isInvalid = isEmpty;
			try
			{
                // The FileInfo object is made only so that its constructor checks the path syntax.
                // A path it rejects throws and is treated as invalid.
                new FileInfo(filePath);
				// Notify the event of a possible change
				if (!isInvalid && expFilePathChanged != null)
					expFilePathChanged.Invoke(this, new ExpFilePathChangedEventArgs(fileNameTextBox.Text, 
						filePathTextBox.Text, false));

				// Proper status colors
				filePathTextBox.BackColor = Directory.Exists(filePathTextBox.Text) ? Color.White : Color.PeachPuff;
				fileNameTextBox.BackColor = File.Exists(filePath) ? Color.PeachPuff : Color.White;
			}
			catch (Exception)
			{
				isInvalid = true;
			}

			// Set red color if the sender text box contains a wrong or empty name
			if (isInvalid)
			{
				// Pay attention that offline mode *must* return before
				if (sender == filePathTextBox)
					filePathTextBox.BackColor = Color.LightPink;
				if (sender == fileNameTextBox)
					fileNameTextBox.BackColor = Color.LightPink;
			}
		}

		private void filePathButton_Click(object sender, EventArgs e)
		{
			switch (mode)
			{
				case Common.UserControlModes.Online:
					// Online, the chosen save target is split into folder and name, and both boxes
					// are filled.
					using (SaveFileDialog saveFileDialog = new SaveFileDialog())
					{
						saveFileDialog.DefaultExt = ".brw";
						saveFileDialog.Filter = "BRW files (*.brw)|*.brw";
						saveFileDialog.Title = "Select file to save data";
						saveFileDialog.FileName = AppPreferences.Instance.recRepSettings.DefaultRecordingFileName;
						DialogResult rslt = saveFileDialog.ShowDialog();

						// If the user has pushed OK then update the path
						if (rslt == DialogResult.OK)
						{
							// Validation is detached while the boxes are filled, so no event with
							// canOverwrite false goes out in between. A single event with
							// canOverwrite true is raised afterwards.
							this.filePathTextBox.TextChanged -= new EventHandler(FilePathOrFileNameTextBox_TextChanged);
							this.fileNameTextBox.TextChanged -= new EventHandler(FilePathOrFileNameTextBox_TextChanged);
							filePathTextBox.Text = IOUtilities.GetParentDirectory(saveFileDialog.FileName);
							filePathToolTip.SetToolTip(this.filePathTextBox, this.filePathTextBox.Text);
							filePathTextBox.BackColor = Color.White;
							fileNameTextBox.Text = IOUtilities.GetFileNameFromPath(saveFileDialog.FileName, true);
							fileNameTextBox.BackColor = Color.White;
							this.filePathTextBox.TextChanged += new EventHandler(FilePathOrFileNameTextBox_TextChanged);
							this.fileNameTextBox.TextChanged += new EventHandler(FilePathOrFileNameTextBox_TextChanged);

							// Notify the event
							if (expFilePathChanged != null)
								expFilePathChanged.Invoke(this, new ExpFilePathChangedEventArgs(fileNameTextBox.Text, 
									filePathTextBox.Text, true));
						}
					}
					break;

				case Common.UserControlModes.Offline:
					// If there is no connection to the proper device file then try to lead this one
					if (device == null)
					{
                        // Asks the user to locate the raw data for this one recording. Any result
                        // other than Successful leaves the control unchanged.
                        ProcessResult rslt = BxrFile.RelocateRawData(new MeaRecInfo[1] { meaRecInfo });
						if (rslt != ProcessResult.Successful)
							return;

						ISrcMeaFile sourceMeaFile = null;

						// Only Brw opens a source file here. For any other format the
						// Device is built with a null sourceMeaFile.
						switch (meaRecInfo.SourceFileFormat)
						{
							case DataFileFormat.Brw:
								sourceMeaFile = IOUtilities.LoadBrwSourceMeaDataFile(meaRecInfo.SourceFilePaths[0]);
								break;
						}

						// A Device is always built. For formats other than Brw its source file is
						// null.
						device = new Device(meaRecInfo.DeviceNumber, sourceMeaFile);
						
						// Now that a device exists, this fills the boxes with the Control colour
						// and disables the button. Listeners then get the new device through
						// MeaDeviceChanged.
						SetupOfflineDeviceFileDisplayInfo(this.device, meaRecInfo);
						
						// Notify the event of a possible change
						if (meaDeviceChanged != null)
							this.meaDeviceChanged.Invoke(this, device);
					}
					break;
			}
		}


		/// <summary>
		/// Sets up offline devies file and display infos 
		/// </summary>
		void SetupOfflineDeviceFileDisplayInfo(Device device, MeaRecInfo meaRecInfo)
		{
			// Refreshes only the experiment fields: path, name, colours, button state, sampling
			// rate and duration. Unlike SetComponentsOffline, it does not touch the name box
			// width, the axes or the channel grid.
			this.device = device;
			this.meaRecInfo = meaRecInfo;

			// Set experiment name (if a filename is not available the fileName is set to an empty string)
			if (device == null)
			{
				filePathTextBox.Text = "[Click button to locate experiment source file]";
				filePathTextBox.BackColor = Color.LightPink;
				fileNameTextBox.Text = IOUtilities.GetFileNameFromPath(meaRecInfo.SourceFilePaths[0], true);
				fileNameTextBox.BackColor = Color.LightPink;
				filePathButton.Enabled = true;
			}
			else
			{
				string filePath = device.MeaRecInfo.SourceFilePaths[0];
				filePathTextBox.BackColor = Color.FromKnownColor(KnownColor.Control);
				fileNameTextBox.BackColor = Color.FromKnownColor(KnownColor.Control);
				filePathButton.Enabled = false;

				filePathTextBox.Text = System.IO.Directory.GetParent(filePath).ToString();
				filePathToolTip.SetToolTip(this.filePathTextBox, this.filePathTextBox.Text);
				fileNameTextBox.Text = IOUtilities.GetFileNameFromPath(filePath, true);
			}
			// Set sampling frequency
			samplingFreqLabel.Text = "@ " + meaRecInfo.SamplingRate.ToString("#.0") + " Hz";

			DateTime newValue = defaultTime.AddSeconds(meaRecInfo.RecDurationMs / 1000.0);

			// Set recording duration
			durationDateTimePicker.Value = newValue;
		}


		private void durationDateTimePicker_ValueChanged(object sender, EventArgs e)
		{
			// Only the time of day counts, so the date part of the picker value plays no role
			// here.
			DateTime dateTimeChanged = durationDateTimePicker.Value;
			// A null duration is not allowed: the minimum one (1 sec) is set instead
			if (dateTimeChanged.TimeOfDay.TotalSeconds == 0)
			{
				// A zero length is replaced by 1 s. Setting Value runs this handler again with 1
				// s, and that second pass stores and announces the value online.
				durationDateTimePicker.Value = defaultTime.AddSeconds(1);
				return;
			}
			// Whole seconds, at most 86399 (23h:59m:59s), because the picker shows only a time of
			// day.
			int durationSec = (int)durationDateTimePicker.Value.TimeOfDay.TotalSeconds;

			if (mode == Common.UserControlModes.Online)
			{
				// Online only, the new length is saved to the user settings and sent to listeners
				// in seconds.
				UserSettings.Instance.rrdSettings.recordingDuration = durationSec;

				// Notify the change to the listeners
				if (recExpDurationChanged != null)
					recExpDurationChanged.Invoke(this, durationSec);
			}
		}

		private void deviceImage_SelectedChannelsChanged(object sender, DeviceImage.SelectedChannelsChangedEventArgs e)
		{
			SelectedChannelsChangedEventHandler selChsChanged = selectedChannelsChanged;
			if (selChsChanged != null)
			{
				// When the link button is checked, the event carries BWGuid.NotSpecif instead of
				// this experiment's guid.
				if (linkSelChsAmongExpsToolStripButton.Checked)
				{
					selectedChannelsChanged.Invoke(this, new SelectedChannelsChangedEventArgs(e.SelChannelsCoords, BWGuid.NotSpecif));
					return;
				}			
				selectedChannelsChanged.Invoke(this, new SelectedChannelsChangedEventArgs(e.SelChannelsCoords, guid));
			}
		}

		#region XaxisUnitMeasure Handlers

		/// <summary>
		/// Listen for change of the x-axis RangeTrackBar thresholds and notify the same change to 
		/// the listeners.
		/// </summary>
		private void xAxisRangeTrackBar_ValuesChanged(object sender, RangeTrackBar.ValuesChangedEventArgs e)
		{
			// set the whole view
			axisConfig.XAxisLowValDisp = e.LowVal;
			// The new displayed x range from the event is copied into the shared axisConfig.
			axisConfig.XAxisHighValDisp = e.HighVal;

			// ..and keep the y-axis in line with its track bar
			this.axisConfig.YAxisLowValDisp = yAxisRangeTrackBar.LowValue;
			// The y range is read back from its track bar, so the configuration sent out holds the
			// current state of both axes. changedOnlyUnitMeasure is false because a range moved.
			this.axisConfig.YAxisHighValDisp = yAxisRangeTrackBar.HighValue;

			if (this.axisConfigChanged != null)
			{
				AxisConfigurationChangedEventArgs ea = new AxisConfigurationChangedEventArgs(axisConfig, false,
					e.FullRange, yAxisRangeTrackBar.FullRange);
				axisConfigChanged.Invoke(this, ea);
			}
		}

		private void xAxisUnitMeasureButton_Click(object sender, EventArgs e)
		{
			System.Drawing.Rectangle location = xAxisUnitMeasureButton.RectangleToScreen(xAxisUnitMeasureButton.ClientRectangle);
			// Opens the menu in screen coordinates, just right of the button and level with its
			// top edge.
			xAxisUnitMeasureContextMenu.Show(location.Location.X + location.Size.Width, location.Location.Y);
		}


		private void framesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			TimeUnitMeasures previousUMeasure = axisConfig.XAxisUnitMeasure;
			TimeUnitMeasures newUMeasure = TimeUnitMeasures.Frames;
			// Each unit menu handler passes the current unit and its own unit to one shared
			// routine.
			this.HandleXAxisUnitMeasureChange(previousUMeasure, newUMeasure);
		}
		private void msToolStripMenuItem_Click(object sender, EventArgs e)
		{
			TimeUnitMeasures previousUMeasure = axisConfig.XAxisUnitMeasure;
			TimeUnitMeasures newUMeasure = TimeUnitMeasures.Milliseconds;
			this.HandleXAxisUnitMeasureChange(previousUMeasure, newUMeasure);
		}
		private void secToolStripMenuItem_Click(object sender, EventArgs e)
		{
			TimeUnitMeasures previousUMeasure = axisConfig.XAxisUnitMeasure;
			TimeUnitMeasures newUMeasure = TimeUnitMeasures.Seconds;
			this.HandleXAxisUnitMeasureChange(previousUMeasure, newUMeasure);
		}

		private void minToolStripMenuItem_Click(object sender, EventArgs e)
		{
			TimeUnitMeasures previousUMeasure = axisConfig.XAxisUnitMeasure;
			TimeUnitMeasures newUMeasure = TimeUnitMeasures.Minutes;
			this.HandleXAxisUnitMeasureChange(previousUMeasure, newUMeasure);
		}

		/// <summary>
		/// Redraws all the controls involved in representation of the x-axis unit measure
		/// </summary>
		private void HandleXAxisUnitMeasureChange(TimeUnitMeasures previousUMeasure, TimeUnitMeasures newUMeasure)
		{
			// Use this value to update current axisConfig
			axisConfig.XAxisUnitMeasure = newUMeasure;

			// For update the proper TextBox
			this.xAxisUnitMeasureTextBox.Text = axisConfig.GetXAxisUnitMeasureString();

			// (re-) Check the correct item in the context menu
			this.xAxisUnitMeasureContextMenu.Items[(int)previousUMeasure].Enabled = true;
			// Enables the previous unit's item again and disables the new one, both found by enum
			// value. Only enabled items can be clicked, so the two normally differ; if they were
			// equal, the item would end up disabled because false is written last.
			this.xAxisUnitMeasureContextMenu.Items[(int)newUMeasure].Enabled = false;

			// Recompute the x-axis in terms of by tick related to new axis unit measure used
			int xAxisUnitMeasureInt = (int)InfoAttribute.GetInfo(newUMeasure);
			// The displayed range stays the same and only the unit integer changes, so the track
			// bar shows the same span in the new unit. Listeners get changedOnlyUnitMeasure true.
			this.xAxisRangeTrackBar.SetStatus(axisConfig.XAxisMinVal, axisConfig.XAxisMaxVal, axisConfig.XAxisLowValDisp,
				axisConfig.XAxisHighValDisp, xAxisUnitMeasureInt);

			// Finally notify the change to the subscribers
			if (this.axisConfigChanged != null)
			{
				AxisConfigurationChangedEventArgs ea = new AxisConfigurationChangedEventArgs(axisConfig, true,
					xAxisRangeTrackBar.FullRange, yAxisRangeTrackBar.FullRange);
				axisConfigChanged.Invoke(this, ea);
			}
		}

		#endregion


		#region YAxisUnitMeasure

		/// <summary>
		/// Listen for change of the y-axis RangeTrackBar thresholds and notify the same change to 
		/// the listeners.
		/// </summary>
		private void yAxisRangeTrackBar_ValuesChanged(object sender, RangeTrackBar.ValuesChangedEventArgs e)
		{
			// set the whole view
			axisConfig.YAxisLowValDisp = e.LowVal;
			// The new displayed y range from the event is copied into axisConfig.
			axisConfig.YAxisHighValDisp = e.HighVal;

			// ..and keep the x-axis in line with its track bar
			this.axisConfig.XAxisLowValDisp = xAxisRangeTrackBar.LowValue;
			// The x range is read back from its track bar, so the configuration sent out holds
			// both axes.
			this.axisConfig.XAxisHighValDisp = xAxisRangeTrackBar.HighValue;

			if (this.axisConfigChanged != null)
			{
				AxisConfigurationChangedEventArgs ea = new AxisConfigurationChangedEventArgs(axisConfig, false,
					xAxisRangeTrackBar.FullRange, e.FullRange);
				axisConfigChanged.Invoke(this, ea);
			}
		}

		private void yAxisUnitMeasureButton_Click(object sender, EventArgs e)
		{
			System.Drawing.Rectangle location = yAxisUnitMeasureButton.RectangleToScreen(yAxisUnitMeasureButton.ClientRectangle);
			// Opens the voltage unit menu just right of its button, in screen coordinates.
			yAxisUMcontextMenuStrip.Show(location.Location.X + location.Size.Width, location.Location.Y);
		}

		private void uVoltToolStripMenuItem_Click(object sender, EventArgs e)
		{
			VoltageUnitMeasures previousUMeasure = axisConfig.YAxisUnitMeasure;
			VoltageUnitMeasures newUMeasure = VoltageUnitMeasures.MicroVolt;
			this.HandleYAxisUnitMeasureChange(previousUMeasure, newUMeasure);
		}

		private void mVoltToolStripMenuItem_Click(object sender, EventArgs e)
		{
			VoltageUnitMeasures previousUMeasure = axisConfig.YAxisUnitMeasure;
			VoltageUnitMeasures newUMeasure = VoltageUnitMeasures.MilliVolt;
			this.HandleYAxisUnitMeasureChange(previousUMeasure, newUMeasure);
		}

		private void fsToolStripMenuItem_Click(object sender, EventArgs e)
		{

		}


		/// <summary>
		/// Redraws all the controls involved in representation of the y-axis unit measure
		/// </summary>
		private void HandleYAxisUnitMeasureChange(VoltageUnitMeasures previousUMeasure, VoltageUnitMeasures newUMeasure)
		{
			// Use this value to update current axisConfig
			axisConfig.YAxisUnitMeasure = newUMeasure;

			// For update the proper TextBox
			this.yAxisUnitMeasureTextBox.Text = axisConfig.GetYAxisUnitMeasureString();

			// Set the new unit measure (and the new scaling factor)
			this.yAxisUMcontextMenuStrip.Items[(int)previousUMeasure].Enabled = true;
			// Same index rule as the x-axis: the item order in yAxisUMcontextMenuStrip (μVolt,
			// then mVolt) must follow the VoltageUnitMeasures values.
			this.yAxisUMcontextMenuStrip.Items[(int)newUMeasure].Enabled = false;
						
			// Compute integer version of new axis unit measure
			int yAxisUnitMeasureInt = (int)InfoAttribute.GetInfo(newUMeasure);
			// Keeps the displayed voltage range and applies only the new unit integer, then
			// notifies listeners with changedOnlyUnitMeasure true.
			this.yAxisRangeTrackBar.SetStatus(axisConfig.YAxisMinVal, axisConfig.YAxisMaxVal, axisConfig.YAxisLowValDisp,
				axisConfig.YAxisHighValDisp, yAxisUnitMeasureInt);

			// Finally notify the change to the subscribers
			if (this.axisConfigChanged != null)
			{
				AxisConfigurationChangedEventArgs ea = new AxisConfigurationChangedEventArgs(axisConfig, true,
					xAxisRangeTrackBar.FullRange, yAxisRangeTrackBar.FullRange);
				axisConfigChanged.Invoke(this, ea);
			}
		}

		#endregion


		private void deviceImage_MouseEnter(object sender, EventArgs e)
		{
			// Shows usage help in the bottom tool strip while the mouse is over the grid;
			// MouseLeave hides it again.
			BottomToolStripManager.Instance.ShowLabel("Click to select/deselect channels. Use Shift key to add channels to the selection. Drag an area to select multiple channels. Drag + Alt to deselect multiple channels.", true);
		}

		private void deviceImage_MouseLeave(object sender, EventArgs e)
		{
			BottomToolStripManager.Instance.HideLabel(true);
		}

		private void linkSelChsAmongExpsToolStripButton_CheckedChanged(object sender, EventArgs e)
		{
			// When linking is switched on, the current selection is sent at once with
			// BWGuid.NotSpecif. Switching it off sends nothing.
			if (linkSelChsAmongExpsToolStripButton.Checked)
			{
				if (selectedChannelsChanged != null)
					selectedChannelsChanged.Invoke(this,
						new SelectedChannelsChangedEventArgs(deviceImage.GetSelectedChannelCoords(),
							CybeNix.Common.BWGuid.NotSpecif));
			}
		}

		#region selectionOptionToolStripSplitButton

		private void singleToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Every selection mode handler clears all checks before checking its own item, so the
			// menu works like a group of radio buttons.
			ClearCheckedChannelSelectionMode();
			this.selSingleToolStripMenuItem.Checked = true;
			this.deviceImage.ChSelectionMode = DeviceImage.ChannelSelectionMode.Single;
		}

		private void fullToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ClearCheckedChannelSelectionMode();
			this.selFullToolStripMenuItem.Checked = true;
			this.deviceImage.ChSelectionMode = DeviceImage.ChannelSelectionMode.Full;
		}

		private void sparseRank2ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ClearCheckedChannelSelectionMode();
			this.selSparseRank2ToolStripMenuItem.Checked = true;
			this.deviceImage.ChSelectionMode = DeviceImage.ChannelSelectionMode.Sparse2;
		}

		private void sparseRank4ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ClearCheckedChannelSelectionMode();
			this.selSparseRank4ToolStripMenuItem.Checked = true;
			this.deviceImage.ChSelectionMode = DeviceImage.ChannelSelectionMode.Sparse4;
		}


		private void sparseRank8ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ClearCheckedChannelSelectionMode();
			this.selSparseRank8ToolStripMenuItem.Checked = true;
			this.deviceImage.ChSelectionMode = DeviceImage.ChannelSelectionMode.Sparse8;
		}


		private void sparseCustomRankToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.ClearCheckedChannelSelectionMode();
			this.selSparseCustomToolStripMenuItem.Checked = true;
			// Writing the rank into the text box raises its TextChanged handler when the text
			// actually changes. That handler also sets the custom mode and rank.
			this.selSparseCustomToolStripTextBox.Text = numCustomSelChs.ToString();
            this.deviceImage.ChSelectionMode = DeviceImage.ChannelSelectionMode.SparseCustom;
            this.deviceImage.ChsSelectionCustomRank = this.numCustomSelChs;
		}

		private void selChToolStripTextBox_TextChanged(object sender, EventArgs e)
        {
            ClearCheckedChannelSelectionMode();
            this.selSparseCustomToolStripMenuItem.Checked = true;

            int customSelChs = numCustomSelChs;

			// update the number of sel channels
			try
			{
				customSelChs = System.Convert.ToInt32(selSparseCustomToolStripTextBox.Text);
				// set the new rank to DeviceImageUserControl
                numCustomSelChs = customSelChs;
				if (customSelChs < 2)
				{
					selSparseCustomToolStripTextBox.Text = "2";
				}
				else if (customSelChs > 64)
				{
					selSparseCustomToolStripTextBox.Text = "64";
				}
			}
			catch (Exception)
			{
				// default value
                selSparseCustomToolStripTextBox.Text = this.numCustomSelChs.ToString();
			}

            // enable the sparse custom option
			this.deviceImage.ChSelectionMode = DeviceImage.ChannelSelectionMode.SparseCustom;
            // Reads the field again, so any value set by a nested run of this handler, such as 2
            // or 64, is the one that reaches the grid.
            this.deviceImage.ChsSelectionCustomRank = numCustomSelChs;
		}

		/// <summary>
		/// Clear all the CheckedChannelSelectionMode
		/// </summary>
		private void ClearCheckedChannelSelectionMode()
        {
			// Clears every check in the selection mode menu, custom rank included.
			this.selSingleToolStripMenuItem.Checked = false;
			this.selFullToolStripMenuItem.Checked = false;
			this.selSparseRank2ToolStripMenuItem.Checked = false;
			this.selSparseRank4ToolStripMenuItem.Checked = false;
			this.selSparseRank8ToolStripMenuItem.Checked = false;
			this.selSparseCustomToolStripMenuItem.Checked = false;
		}

        #endregion
		
		#endregion


		#region Reimplemented Methods
		
		/// <summary>
		/// <see cref="Control.Dispose"/>
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer's component container, which owns the tooltip and both context
			// menus.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		#endregion


		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ToolTip filePathToolTip;
		/// <summary>
		/// Items are μVolt and then mVolt. Their indices are used as VoltageUnitMeasures values.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip yAxisUMcontextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem uVoltToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mVoltToolStripMenuItem;
		/// <summary>
		/// Items are frames, ms, sec and min. Their indices are used as TimeUnitMeasures values.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip xAxisUnitMeasureContextMenu;
		private System.Windows.Forms.ToolStripMenuItem framesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem msToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem secToolStripMenuItem;
		private System.Windows.Forms.SplitContainer horizontalSplitContainer;
		private System.Windows.Forms.GroupBox graphsManagingGroupBox;
		private System.Windows.Forms.Button yAxisUnitMeasureButton;
		private System.Windows.Forms.TextBox yAxisUnitMeasureTextBox;
		private System.Windows.Forms.Button xAxisUnitMeasureButton;
		private System.Windows.Forms.TextBox xAxisUnitMeasureTextBox;
		private RangeTrackBar yAxisRangeTrackBar;
		private RangeTrackBar xAxisRangeTrackBar;
		private System.Windows.Forms.GroupBox experimentInfoGroupBox;
		private System.Windows.Forms.Label durationLabel;
		private System.Windows.Forms.Label samplingFreqLabel;
		private System.Windows.Forms.Label filePathLabel;
		private System.Windows.Forms.TextBox filePathTextBox;
		private DeviceImage deviceImage;
		private System.Windows.Forms.ToolStripMenuItem minToolStripMenuItem;
		private System.Windows.Forms.ToolStrip lowerToolStrip;
		private System.Windows.Forms.ToolStripButton linkSelChsAmongExpsToolStripButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripSplitButton selectionOptionToolStripSplitButton;
		private System.Windows.Forms.ToolStripMenuItem selSingleToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selFullToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selSparseRank2ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selSparseRank4ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selSparseRank8ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selSparseCustomToolStripMenuItem;
		/// <summary>
		/// The designer caps the text at two characters (MaxLength 2), so ranks above 99 cannot be
		/// typed.
		/// </summary>
		private System.Windows.Forms.ToolStripTextBox selSparseCustomToolStripTextBox;
		/// <summary>
		/// Uses a custom HH'h:'mm'm:'ss's' format with up-down arrows. Only the time of day is
		/// shown, so lengths stay below 24 hours.
		/// </summary>
		private System.Windows.Forms.DateTimePicker durationDateTimePicker;
		private System.Windows.Forms.Button filePathButton;
		private System.Windows.Forms.TextBox fileNameTextBox;
		private System.Windows.Forms.Label fileNameLabel;

		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandsControl));
			ColorScaleImage.ColorDef colorDef1 = new ColorScaleImage.ColorDef();
			this.filePathToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.yAxisUMcontextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.uVoltToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mVoltToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.xAxisUnitMeasureContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.framesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.msToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.secToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.minToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.horizontalSplitContainer = new System.Windows.Forms.SplitContainer();
			this.graphsManagingGroupBox = new System.Windows.Forms.GroupBox();
			this.yAxisUnitMeasureButton = new System.Windows.Forms.Button();
			this.yAxisUnitMeasureTextBox = new System.Windows.Forms.TextBox();
			this.xAxisUnitMeasureButton = new System.Windows.Forms.Button();
			this.xAxisUnitMeasureTextBox = new System.Windows.Forms.TextBox();
			this.experimentInfoGroupBox = new System.Windows.Forms.GroupBox();
			this.fileNameTextBox = new System.Windows.Forms.TextBox();
			this.fileNameLabel = new System.Windows.Forms.Label();
			this.filePathButton = new System.Windows.Forms.Button();
			this.durationDateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.durationLabel = new System.Windows.Forms.Label();
			this.samplingFreqLabel = new System.Windows.Forms.Label();
			this.filePathLabel = new System.Windows.Forms.Label();
			this.filePathTextBox = new System.Windows.Forms.TextBox();
			this.lowerToolStrip = new System.Windows.Forms.ToolStrip();
			this.linkSelChsAmongExpsToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.selectionOptionToolStripSplitButton = new System.Windows.Forms.ToolStripSplitButton();
			this.selSingleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selFullToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selSparseRank2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selSparseRank4ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selSparseRank8ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selSparseCustomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selSparseCustomToolStripTextBox = new System.Windows.Forms.ToolStripTextBox();
			this.xAxisRangeTrackBar = new RangeTrackBar();
			this.yAxisRangeTrackBar = new RangeTrackBar();
			this.deviceImage = new DeviceImage();
			this.yAxisUMcontextMenuStrip.SuspendLayout();
			this.xAxisUnitMeasureContextMenu.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.horizontalSplitContainer)).BeginInit();
			this.horizontalSplitContainer.Panel1.SuspendLayout();
			this.horizontalSplitContainer.Panel2.SuspendLayout();
			this.horizontalSplitContainer.SuspendLayout();
			this.graphsManagingGroupBox.SuspendLayout();
			this.experimentInfoGroupBox.SuspendLayout();
			this.lowerToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// filePathToolTip
			// 
			this.filePathToolTip.AutoPopDelay = 1000;
			this.filePathToolTip.InitialDelay = 500;
			this.filePathToolTip.ReshowDelay = 100;
			// 
			// yAxisUMcontextMenuStrip
			// 
			this.yAxisUMcontextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.uVoltToolStripMenuItem,
				this.mVoltToolStripMenuItem});
			this.yAxisUMcontextMenuStrip.Name = "yAxisUnitMeasurecontextMenuStrip";
			this.yAxisUMcontextMenuStrip.ShowImageMargin = false;
			this.yAxisUMcontextMenuStrip.Size = new System.Drawing.Size(82, 48);
			// 
			// uVoltToolStripMenuItem
			// 
			this.uVoltToolStripMenuItem.Name = "uVoltToolStripMenuItem";
			this.uVoltToolStripMenuItem.Size = new System.Drawing.Size(81, 22);
			this.uVoltToolStripMenuItem.Text = "μVolt";
			this.uVoltToolStripMenuItem.Click += new System.EventHandler(this.uVoltToolStripMenuItem_Click);
			// 
			// mVoltToolStripMenuItem
			// 
			this.mVoltToolStripMenuItem.Name = "mVoltToolStripMenuItem";
			this.mVoltToolStripMenuItem.Size = new System.Drawing.Size(81, 22);
			this.mVoltToolStripMenuItem.Text = "mVolt";
			this.mVoltToolStripMenuItem.Click += new System.EventHandler(this.mVoltToolStripMenuItem_Click);
			// 
			// xAxisUnitMeasureContextMenu
			// 
			this.xAxisUnitMeasureContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.framesToolStripMenuItem,
				this.msToolStripMenuItem,
				this.secToolStripMenuItem,
				this.minToolStripMenuItem});
			this.xAxisUnitMeasureContextMenu.Name = "xAxisUnitMeasureContextMenuStrip";
			this.xAxisUnitMeasureContextMenu.ShowImageMargin = false;
			this.xAxisUnitMeasureContextMenu.Size = new System.Drawing.Size(86, 92);
			// 
			// framesToolStripMenuItem
			// 
			this.framesToolStripMenuItem.Name = "framesToolStripMenuItem";
			this.framesToolStripMenuItem.Size = new System.Drawing.Size(85, 22);
			this.framesToolStripMenuItem.Text = "frames";
			this.framesToolStripMenuItem.Click += new System.EventHandler(this.framesToolStripMenuItem_Click);
			// 
			// msToolStripMenuItem
			// 
			this.msToolStripMenuItem.Name = "msToolStripMenuItem";
			this.msToolStripMenuItem.Size = new System.Drawing.Size(85, 22);
			this.msToolStripMenuItem.Text = "ms";
			this.msToolStripMenuItem.Click += new System.EventHandler(this.msToolStripMenuItem_Click);
			// 
			// secToolStripMenuItem
			// 
			this.secToolStripMenuItem.Name = "secToolStripMenuItem";
			this.secToolStripMenuItem.Size = new System.Drawing.Size(85, 22);
			this.secToolStripMenuItem.Text = "sec";
			this.secToolStripMenuItem.Click += new System.EventHandler(this.secToolStripMenuItem_Click);
			// 
			// minToolStripMenuItem
			// 
			this.minToolStripMenuItem.Name = "minToolStripMenuItem";
			this.minToolStripMenuItem.Size = new System.Drawing.Size(85, 22);
			this.minToolStripMenuItem.Text = "min";
			this.minToolStripMenuItem.Click += new System.EventHandler(this.minToolStripMenuItem_Click);
			// 
			// horizontalSplitContainer
			// 
			this.horizontalSplitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.horizontalSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.horizontalSplitContainer.ForeColor = System.Drawing.SystemColors.ControlText;
			this.horizontalSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.horizontalSplitContainer.Margin = new System.Windows.Forms.Padding(4);
			this.horizontalSplitContainer.Name = "horizontalSplitContainer";
			this.horizontalSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// horizontalSplitContainer.Panel1
			// 
			this.horizontalSplitContainer.Panel1.Controls.Add(this.graphsManagingGroupBox);
			this.horizontalSplitContainer.Panel1.Controls.Add(this.experimentInfoGroupBox);
			this.horizontalSplitContainer.Panel1.ForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// horizontalSplitContainer.Panel2
			// 
			this.horizontalSplitContainer.Panel2.Controls.Add(this.deviceImage);
			this.horizontalSplitContainer.Panel2.SizeChanged += new System.EventHandler(this.deviceImageGraphic_SizeChanged);
			this.horizontalSplitContainer.Panel2.Click += new System.EventHandler(this.horizontalSplitContainer_Click);
			this.horizontalSplitContainer.Size = new System.Drawing.Size(273, 621);
			this.horizontalSplitContainer.SplitterDistance = 248;
			this.horizontalSplitContainer.SplitterWidth = 5;
			this.horizontalSplitContainer.TabIndex = 15;
			// 
			// graphsManagingGroupBox
			// 
			this.graphsManagingGroupBox.Controls.Add(this.yAxisUnitMeasureButton);
			this.graphsManagingGroupBox.Controls.Add(this.yAxisUnitMeasureTextBox);
			this.graphsManagingGroupBox.Controls.Add(this.xAxisUnitMeasureButton);
			this.graphsManagingGroupBox.Controls.Add(this.xAxisUnitMeasureTextBox);
			this.graphsManagingGroupBox.Controls.Add(this.xAxisRangeTrackBar);
			this.graphsManagingGroupBox.Controls.Add(this.yAxisRangeTrackBar);
			this.graphsManagingGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.graphsManagingGroupBox.Location = new System.Drawing.Point(0, 121);
			this.graphsManagingGroupBox.Margin = new System.Windows.Forms.Padding(4);
			this.graphsManagingGroupBox.Name = "graphsManagingGroupBox";
			this.graphsManagingGroupBox.Padding = new System.Windows.Forms.Padding(4);
			this.graphsManagingGroupBox.Size = new System.Drawing.Size(271, 130);
			this.graphsManagingGroupBox.TabIndex = 14;
			this.graphsManagingGroupBox.TabStop = false;
			this.graphsManagingGroupBox.Text = "Graphs Managing";
			// 
			// yAxisUnitMeasureButton
			// 
			this.yAxisUnitMeasureButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.yAxisUnitMeasureButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.yAxisUnitMeasureButton.Image = ((System.Drawing.Image)(resources.GetObject("yAxisUnitMeasureButton.Image")));
			this.yAxisUnitMeasureButton.Location = new System.Drawing.Point(206, 71);
			this.yAxisUnitMeasureButton.Margin = new System.Windows.Forms.Padding(4);
			this.yAxisUnitMeasureButton.Name = "yAxisUnitMeasureButton";
			this.yAxisUnitMeasureButton.Size = new System.Drawing.Size(11, 20);
			this.yAxisUnitMeasureButton.TabIndex = 10;
			this.yAxisUnitMeasureButton.UseVisualStyleBackColor = true;
			this.yAxisUnitMeasureButton.Click += new System.EventHandler(this.yAxisUnitMeasureButton_Click);
			// 
			// yAxisUnitMeasureTextBox
			// 
			this.yAxisUnitMeasureTextBox.Enabled = false;
			this.yAxisUnitMeasureTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.yAxisUnitMeasureTextBox.Location = new System.Drawing.Point(162, 71);
			this.yAxisUnitMeasureTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.yAxisUnitMeasureTextBox.Name = "yAxisUnitMeasureTextBox";
			this.yAxisUnitMeasureTextBox.ReadOnly = true;
			this.yAxisUnitMeasureTextBox.Size = new System.Drawing.Size(45, 17);
			this.yAxisUnitMeasureTextBox.TabIndex = 9;
			// 
			// xAxisUnitMeasureButton
			// 
			this.xAxisUnitMeasureButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.xAxisUnitMeasureButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.xAxisUnitMeasureButton.Image = ((System.Drawing.Image)(resources.GetObject("xAxisUnitMeasureButton.Image")));
			this.xAxisUnitMeasureButton.Location = new System.Drawing.Point(206, 25);
			this.xAxisUnitMeasureButton.Margin = new System.Windows.Forms.Padding(4);
			this.xAxisUnitMeasureButton.Name = "xAxisUnitMeasureButton";
			this.xAxisUnitMeasureButton.Size = new System.Drawing.Size(11, 20);
			this.xAxisUnitMeasureButton.TabIndex = 3;
			this.xAxisUnitMeasureButton.UseVisualStyleBackColor = true;
			this.xAxisUnitMeasureButton.Click += new System.EventHandler(this.xAxisUnitMeasureButton_Click);
			// 
			// xAxisUnitMeasureTextBox
			// 
			this.xAxisUnitMeasureTextBox.Enabled = false;
			this.xAxisUnitMeasureTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xAxisUnitMeasureTextBox.Location = new System.Drawing.Point(162, 25);
			this.xAxisUnitMeasureTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.xAxisUnitMeasureTextBox.Name = "xAxisUnitMeasureTextBox";
			this.xAxisUnitMeasureTextBox.ReadOnly = true;
			this.xAxisUnitMeasureTextBox.Size = new System.Drawing.Size(45, 17);
			this.xAxisUnitMeasureTextBox.TabIndex = 1;
			// 
			// experimentInfoGroupBox
			// 
			this.experimentInfoGroupBox.Controls.Add(this.fileNameTextBox);
			this.experimentInfoGroupBox.Controls.Add(this.fileNameLabel);
			this.experimentInfoGroupBox.Controls.Add(this.filePathButton);
			this.experimentInfoGroupBox.Controls.Add(this.durationDateTimePicker);
			this.experimentInfoGroupBox.Controls.Add(this.durationLabel);
			this.experimentInfoGroupBox.Controls.Add(this.samplingFreqLabel);
			this.experimentInfoGroupBox.Controls.Add(this.filePathLabel);
			this.experimentInfoGroupBox.Controls.Add(this.filePathTextBox);
			this.experimentInfoGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.experimentInfoGroupBox.Location = new System.Drawing.Point(0, 0);
			this.experimentInfoGroupBox.Margin = new System.Windows.Forms.Padding(4);
			this.experimentInfoGroupBox.Name = "experimentInfoGroupBox";
			this.experimentInfoGroupBox.Padding = new System.Windows.Forms.Padding(4);
			this.experimentInfoGroupBox.Size = new System.Drawing.Size(271, 121);
			this.experimentInfoGroupBox.TabIndex = 15;
			this.experimentInfoGroupBox.TabStop = false;
			this.experimentInfoGroupBox.Text = "Experiment Info";
			// 
			// fileNameTextBox
			// 
			this.fileNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.fileNameTextBox.Location = new System.Drawing.Point(64, 55);
			this.fileNameTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.fileNameTextBox.MaximumSize = new System.Drawing.Size(332, 20);
			this.fileNameTextBox.MinimumSize = new System.Drawing.Size(109, 20);
			this.fileNameTextBox.Name = "fileNameTextBox";
			this.fileNameTextBox.Size = new System.Drawing.Size(109, 20);
			this.fileNameTextBox.TabIndex = 33;
			this.fileNameTextBox.Text = "Missing";
			this.fileNameTextBox.Leave += new System.EventHandler(this.fileNameTextBox_Leave);
			// 
			// fileNameLabel
			// 
			this.fileNameLabel.AutoSize = true;
			this.fileNameLabel.Location = new System.Drawing.Point(11, 59);
			this.fileNameLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.fileNameLabel.Name = "fileNameLabel";
			this.fileNameLabel.Size = new System.Drawing.Size(38, 13);
			this.fileNameLabel.TabIndex = 32;
			this.fileNameLabel.Text = "Name:";
			// 
			// filePathButton
			// 
			this.filePathButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.filePathButton.Location = new System.Drawing.Point(234, 22);
			this.filePathButton.Margin = new System.Windows.Forms.Padding(4);
			this.filePathButton.Name = "filePathButton";
			this.filePathButton.Size = new System.Drawing.Size(32, 21);
			this.filePathButton.TabIndex = 31;
			this.filePathButton.Text = "...";
			this.filePathButton.UseVisualStyleBackColor = true;
			this.filePathButton.Click += new System.EventHandler(this.filePathButton_Click);
			// 
			// durationDateTimePicker
			// 
			this.durationDateTimePicker.CustomFormat = "HH\'h:\'mm\'m:\'ss\'s\'";
			this.durationDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.durationDateTimePicker.Location = new System.Drawing.Point(64, 87);
			this.durationDateTimePicker.Margin = new System.Windows.Forms.Padding(4);
			this.durationDateTimePicker.Name = "durationDateTimePicker";
			this.durationDateTimePicker.ShowUpDown = true;
			this.durationDateTimePicker.Size = new System.Drawing.Size(109, 20);
			this.durationDateTimePicker.TabIndex = 30;
			this.durationDateTimePicker.Value = new System.DateTime(2011, 5, 14, 0, 7, 0, 0);
			this.durationDateTimePicker.ValueChanged += new System.EventHandler(this.durationDateTimePicker_ValueChanged);
			// 
			// durationLabel
			// 
			this.durationLabel.AutoSize = true;
			this.durationLabel.Location = new System.Drawing.Point(8, 91);
			this.durationLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.durationLabel.Name = "durationLabel";
			this.durationLabel.Size = new System.Drawing.Size(46, 13);
			this.durationLabel.TabIndex = 28;
			this.durationLabel.Text = "Length: ";
			// 
			// samplingFreqLabel
			// 
			this.samplingFreqLabel.AutoSize = true;
			this.samplingFreqLabel.Location = new System.Drawing.Point(183, 91);
			this.samplingFreqLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.samplingFreqLabel.Name = "samplingFreqLabel";
			this.samplingFreqLabel.Size = new System.Drawing.Size(82, 13);
			this.samplingFreqLabel.TabIndex = 27;
			this.samplingFreqLabel.Text = "Sampling Rate: ";
			// 
			// filePathLabel
			// 
			this.filePathLabel.AutoSize = true;
			this.filePathLabel.Location = new System.Drawing.Point(11, 27);
			this.filePathLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.filePathLabel.Name = "filePathLabel";
			this.filePathLabel.Size = new System.Drawing.Size(32, 13);
			this.filePathLabel.TabIndex = 26;
			this.filePathLabel.Text = "Path:";
			// 
			// filePathTextBox
			// 
			this.filePathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.filePathTextBox.Location = new System.Drawing.Point(64, 23);
			this.filePathTextBox.Margin = new System.Windows.Forms.Padding(4);
			this.filePathTextBox.Name = "filePathTextBox";
			this.filePathTextBox.Size = new System.Drawing.Size(163, 20);
			this.filePathTextBox.TabIndex = 5;
			this.filePathTextBox.Text = "Missing";
			this.filePathTextBox.Leave += new System.EventHandler(this.filePathTextBox_Leave);
			// 
			// lowerToolStrip
			// 
			this.lowerToolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lowerToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.lowerToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.linkSelChsAmongExpsToolStripButton,
				this.toolStripSeparator1,
				this.selectionOptionToolStripSplitButton});
			this.lowerToolStrip.Location = new System.Drawing.Point(0, 621);
			this.lowerToolStrip.Name = "lowerToolStrip";
			this.lowerToolStrip.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
			this.lowerToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.lowerToolStrip.Size = new System.Drawing.Size(273, 25);
			this.lowerToolStrip.TabIndex = 16;
			this.lowerToolStrip.Text = "toolStrip1";
			// 
			// linkSelChsAmongExpsToolStripButton
			// 
			this.linkSelChsAmongExpsToolStripButton.CheckOnClick = true;
			this.linkSelChsAmongExpsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.linkSelChsAmongExpsToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("linkSelChsAmongExpsToolStripButton.Image")));
			this.linkSelChsAmongExpsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.linkSelChsAmongExpsToolStripButton.Name = "linkSelChsAmongExpsToolStripButton";
			this.linkSelChsAmongExpsToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.linkSelChsAmongExpsToolStripButton.Text = "toolStripButton1";
			this.linkSelChsAmongExpsToolStripButton.ToolTipText = "Link selected channels among all experiments";
			this.linkSelChsAmongExpsToolStripButton.CheckedChanged += new System.EventHandler(this.linkSelChsAmongExpsToolStripButton_CheckedChanged);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// selectionOptionToolStripSplitButton
			// 
			this.selectionOptionToolStripSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.selectionOptionToolStripSplitButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.selSingleToolStripMenuItem,
				this.selFullToolStripMenuItem,
				this.selSparseRank2ToolStripMenuItem,
				this.selSparseRank4ToolStripMenuItem,
				this.selSparseRank8ToolStripMenuItem,
				this.selSparseCustomToolStripMenuItem});
			this.selectionOptionToolStripSplitButton.Image = CybeNix.Properties.Resources.fyj;
			this.selectionOptionToolStripSplitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.selectionOptionToolStripSplitButton.Name = "selectionOptionToolStripSplitButton";
			this.selectionOptionToolStripSplitButton.Size = new System.Drawing.Size(32, 22);
			this.selectionOptionToolStripSplitButton.Text = "toolStripSplitButton1";
			// 
			// selSingleToolStripMenuItem
			// 
			this.selSingleToolStripMenuItem.Name = "selectionSingleToolStripMenuItem";
			this.selSingleToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
			this.selSingleToolStripMenuItem.Text = "Single";
			this.selSingleToolStripMenuItem.Click += new System.EventHandler(this.singleToolStripMenuItem_Click);
			// 
			// selFullToolStripMenuItem
			// 
			this.selFullToolStripMenuItem.Name = "selectionFullToolStripMenuItem";
			this.selFullToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
			this.selFullToolStripMenuItem.Text = "Full";
			this.selFullToolStripMenuItem.Click += new System.EventHandler(this.fullToolStripMenuItem_Click);
			// 
			// selSparseRank2ToolStripMenuItem
			// 
			this.selSparseRank2ToolStripMenuItem.Name = "selectionSparseRank2ToolStripMenuItem";
			this.selSparseRank2ToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
			this.selSparseRank2ToolStripMenuItem.Text = "Sparse Rank 2";
			this.selSparseRank2ToolStripMenuItem.Click += new System.EventHandler(this.sparseRank2ToolStripMenuItem_Click);
			// 
			// selSparseRank4ToolStripMenuItem
			// 
			this.selSparseRank4ToolStripMenuItem.Name = "selectionSparseRank4ToolStripMenuItem";
			this.selSparseRank4ToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
			this.selSparseRank4ToolStripMenuItem.Text = "Sparse Rank 4";
			this.selSparseRank4ToolStripMenuItem.Click += new System.EventHandler(this.sparseRank4ToolStripMenuItem_Click);
			// 
			// selSparseRank8ToolStripMenuItem
			// 
			this.selSparseRank8ToolStripMenuItem.Name = "selectionSparseRank8ToolStripMenuItem";
			this.selSparseRank8ToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
			this.selSparseRank8ToolStripMenuItem.Text = "Sparse Rank 8";
			this.selSparseRank8ToolStripMenuItem.Click += new System.EventHandler(this.sparseRank8ToolStripMenuItem_Click);
			// 
			// selSparseCustomToolStripMenuItem
			// 
			this.selSparseCustomToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.selSparseCustomToolStripTextBox});
			this.selSparseCustomToolStripMenuItem.Name = "selectionSparseCustomRankToolStripMenuItem";
			this.selSparseCustomToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
			this.selSparseCustomToolStripMenuItem.Text = "Sparse Custom Rank";
			this.selSparseCustomToolStripMenuItem.Click += new System.EventHandler(this.sparseCustomRankToolStripMenuItem_Click);
			// 
			// selSparseCustomToolStripTextBox
			// 
			this.selSparseCustomToolStripTextBox.AcceptsReturn = true;
			this.selSparseCustomToolStripTextBox.MaxLength = 2;
			this.selSparseCustomToolStripTextBox.Name = "selectionSparseCustomToolStripTextBox";
			this.selSparseCustomToolStripTextBox.Size = new System.Drawing.Size(20, 23);
			this.selSparseCustomToolStripTextBox.TextChanged += new System.EventHandler(this.selChToolStripTextBox_TextChanged);
			// 
			// xAxisRangeTrackBar
			// 
			this.xAxisRangeTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.xAxisRangeTrackBar.BarHeight = 7;
			this.xAxisRangeTrackBar.BorderActiveColor = System.Drawing.Color.White;
			this.xAxisRangeTrackBar.BorderInactiveColor = System.Drawing.Color.DarkCyan;
			this.xAxisRangeTrackBar.DecimalPlaces = 0;
			this.xAxisRangeTrackBar.IncrementFactor = 10000D;
			this.xAxisRangeTrackBar.IncrementRightLeft = 1D;
			this.xAxisRangeTrackBar.IncrementUpDown = 10D;
			this.xAxisRangeTrackBar.InnerActiveColor = System.Drawing.Color.LightBlue;
			this.xAxisRangeTrackBar.InnerInactiveColor = System.Drawing.Color.WhiteSmoke;
			this.xAxisRangeTrackBar.Location = new System.Drawing.Point(4, 57);
			this.xAxisRangeTrackBar.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
			this.xAxisRangeTrackBar.Maximum = 10000D;
			this.xAxisRangeTrackBar.Minimum = -10000D;
			this.xAxisRangeTrackBar.MinimumSize = new System.Drawing.Size(141, 0);
			this.xAxisRangeTrackBar.Name = "xAxisRangeTrackBar";
			this.xAxisRangeTrackBar.OuterColor = System.Drawing.Color.FromArgb(242, 243, 248);
			this.xAxisRangeTrackBar.Size = new System.Drawing.Size(262, 48);
			this.xAxisRangeTrackBar.Style = RangeTrackBar.Styles.WinVista;
			this.xAxisRangeTrackBar.TabIndex = 12;
			this.xAxisRangeTrackBar.TextBoxesPlace = RangeTrackBar.TextBoxesPlaces.AboveBar;
			this.xAxisRangeTrackBar.TextBoxSize = new System.Drawing.Size(50, 17);
			this.xAxisRangeTrackBar.TrackerHeight = 15;
			this.xAxisRangeTrackBar.TrackerWidth = 7;
			this.xAxisRangeTrackBar.ValuesChanged += new RangeTrackBar.ValuesChangedEventHandler(this.xAxisRangeTrackBar_ValuesChanged);
			// 
			// yAxisRangeTrackBar
			// 
			this.yAxisRangeTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.yAxisRangeTrackBar.BarHeight = 7;
			this.yAxisRangeTrackBar.BorderActiveColor = System.Drawing.Color.White;
			this.yAxisRangeTrackBar.BorderInactiveColor = System.Drawing.Color.DarkCyan;
			this.yAxisRangeTrackBar.DecimalPlaces = 0;
			this.yAxisRangeTrackBar.IncrementFactor = 10000D;
			this.yAxisRangeTrackBar.IncrementRightLeft = 1D;
			this.yAxisRangeTrackBar.IncrementUpDown = 10D;
			this.yAxisRangeTrackBar.InnerActiveColor = System.Drawing.Color.LightBlue;
			this.yAxisRangeTrackBar.InnerInactiveColor = System.Drawing.Color.WhiteSmoke;
			this.yAxisRangeTrackBar.Location = new System.Drawing.Point(4, 16);
			this.yAxisRangeTrackBar.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
			this.yAxisRangeTrackBar.Maximum = 10000D;
			this.yAxisRangeTrackBar.Minimum = -10000D;
			this.yAxisRangeTrackBar.MinimumSize = new System.Drawing.Size(106, 0);
			this.yAxisRangeTrackBar.Name = "yAxisRangeTrackBar";
			this.yAxisRangeTrackBar.OuterColor = System.Drawing.Color.FromArgb(242, 243, 248);
			this.yAxisRangeTrackBar.Size = new System.Drawing.Size(262, 46);
			this.yAxisRangeTrackBar.Style = RangeTrackBar.Styles.WinVista;
			this.yAxisRangeTrackBar.TabIndex = 11;
			this.yAxisRangeTrackBar.TextBoxesPlace = RangeTrackBar.TextBoxesPlaces.AboveBar;
			this.yAxisRangeTrackBar.TextBoxSize = new System.Drawing.Size(50, 17);
			this.yAxisRangeTrackBar.TrackerHeight = 15;
			this.yAxisRangeTrackBar.TrackerWidth = 7;
			this.yAxisRangeTrackBar.ValuesChanged += new RangeTrackBar.ValuesChangedEventHandler(this.yAxisRangeTrackBar_ValuesChanged);
			// 
			// deviceImage
			// 
			this.deviceImage.ChannelsNumbersMapping = CybeNix.GUI.UserControls.DeviceImage.ChannelsNumbersMappings.UserDefined;
			this.deviceImage.ChSelectionMode = CybeNix.GUI.UserControls.DeviceImage.ChannelSelectionMode.Full;
			this.deviceImage.ChsSelectionCustomRank = 2;
			this.deviceImage.ClusterDefinitionMode = CybeNix.GUI.UserControls.DeviceImage.ClusterDefinitionModes.Free;
			this.deviceImage.Clusters = new ICluster[0];
			colorDef1.ExpFactor = 25D;
			colorDef1.IsExp = false;
			this.deviceImage.ColorDef = colorDef1;
			this.deviceImage.Cursor = System.Windows.Forms.Cursors.Hand;
			this.deviceImage.Highlight2ChColor = System.Drawing.Color.Yellow;
			this.deviceImage.HighlightChColor = System.Drawing.Color.Yellow;
			this.deviceImage.HighlightZOrderAboveSelection = true;
			this.deviceImage.Location = new System.Drawing.Point(4, 4);
			this.deviceImage.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
			this.deviceImage.MaximumDisplayedValue = 0D;
			this.deviceImage.MinimumDisplayedValue = 0D;
			this.deviceImage.Name = "deviceImage";
			this.deviceImage.NumberOfColumns = 8;
			this.deviceImage.NumberOfRows = 8;
			this.deviceImage.Size = new System.Drawing.Size(297, 297);
			this.deviceImage.TabIndex = 15;
			this.deviceImage.UserMode = CybeNix.GUI.UserControls.DeviceImage.UserModes.DeviceLayoutDefinition;
			this.deviceImage.SelectedChannelsChanged += new DeviceImage.SelectedChannelsChangedEventHandler(this.deviceImage_SelectedChannelsChanged);
			this.deviceImage.MouseEnter += new System.EventHandler(this.deviceImage_MouseEnter);
			this.deviceImage.MouseLeave += new System.EventHandler(this.deviceImage_MouseLeave);
			// 
			// CommandsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.horizontalSplitContainer);
			this.Controls.Add(this.lowerToolStrip);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "CommandsControl";
			this.Size = new System.Drawing.Size(273, 646);
			this.SizeChanged += new System.EventHandler(this.ParentSizeChanged);
			this.yAxisUMcontextMenuStrip.ResumeLayout(false);
			this.xAxisUnitMeasureContextMenu.ResumeLayout(false);
			this.horizontalSplitContainer.Panel1.ResumeLayout(false);
			this.horizontalSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.horizontalSplitContainer)).EndInit();
			this.horizontalSplitContainer.ResumeLayout(false);
			this.graphsManagingGroupBox.ResumeLayout(false);
			this.graphsManagingGroupBox.PerformLayout();
			this.experimentInfoGroupBox.ResumeLayout(false);
			this.experimentInfoGroupBox.PerformLayout();
			this.lowerToolStrip.ResumeLayout(false);
			this.lowerToolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion


		#region Overridden Events

		/// <summary>
		/// Occurs online whenever the chosen experiment duration changed.
		/// </summary>
		[Category("Action"), Description("Occurs online whenever the chosen experiment duration changed."), Browsable(true)]
		public event RecExpDurationChangedEventHandler RecExpDurationChanged
		{
			// Explicit add and remove accessors keep the handlers in private fields, which this
			// class invokes directly. The duration argument is whole seconds.
			add { recExpDurationChanged += value; }
			remove { recExpDurationChanged -= value; }
		}

		/// <summary>
		/// Occurs online whenever the chosen experiment file path changed.
		/// </summary>
		[Category("Action"), Description("Occurs online whenever the chosen experiment file path changed."), Browsable(true)]
		public event ExpFilePathChangedEventHandler ExpFilePathChanged
		{
			// Raised from typing with canOverwrite false, and from the save dialog with
			// canOverwrite true.
			add { expFilePathChanged += value; }
			remove { expFilePathChanged -= value; }
		}

		/// <summary>
		/// Occurs offline whenever the device actually loaded changed.
		/// </summary>
		[Category("Action"), Description("Occurs offline whenever the device actually loaded changed."), Browsable(true)]
		public event MeaDeviceChangedEventHandler MeaDeviceChanged
		{
			// Raised only offline, after the user locates a missing source file and a Device has
			// been built.
			add { meaDeviceChanged += value; }
			remove { meaDeviceChanged -= value; }
		}

		/// <summary>
		/// Occurs whenever axis configuration change.
		/// </summary>
		[Category("Action"), Description("Occurs whenever axis configuration change."), Browsable(true)]
		public event AxisConfigurationChangedEventHandler AxisConfigurationChanged
		{
			// Raised by track bar moves (changedOnlyUnitMeasure false) and by unit menu choices
			// (true).
			add { axisConfigChanged += value; }
			remove { axisConfigChanged -= value; }
		}

        /// <summary>
        /// Occurs whenever the selection of DeviceImage channels change.
        /// </summary>
		[Category("Action"), Description("Occurs whenever the selection of DeviceImage channels change."), Browsable(true)]
		public event SelectedChannelsChangedEventHandler SelectedChannelsChanged
		{
			// The arguments carry BWGuid.NotSpecif while the link button is checked, and this
			// control's guid otherwise.
			add { selectedChannelsChanged += value; }
			remove { selectedChannelsChanged -= value; }
		}

		//
		// Event Handlers subdefinition
		//		
		public delegate void RecExpDurationChangedEventHandler(object sender, int duration);
		public delegate void ExpFilePathChangedEventHandler(object sender, ExpFilePathChangedEventArgs e);
		public delegate void MeaDeviceChangedEventHandler(object sender, Device device);
		public delegate void AxisConfigurationChangedEventHandler(object sender, AxisConfigurationChangedEventArgs e);
        public delegate void SelectedChannelsChangedEventHandler(object sender, SelectedChannelsChangedEventArgs e);

		#endregion


		#region Events

		/// <summary>
		/// Event arguments for ExpFilePathChangedEventHandler
		/// </summary>
		public class ExpFilePathChangedEventArgs : EventArgs
		{
			string fileName = null;


			string filePath = null;
			bool canOverwrite = false;

			public string FileName
			{
				get { return fileName; }
			}

			public string FilePath
			{
				get { return filePath; }
			}

			/// <summary>
			/// Joins folder and name with a backslash. For example, "dir" and "a.brw" give
			/// "dir\a.brw".
			/// </summary>
			public string FullFilePath
			{
				get { return filePath + @"\" + fileName; }
			}

			/// <summary>
			/// True only when the path came from the save dialog; typed paths give false.
			/// </summary>
			public bool CanOverwrite
			{
				get { return canOverwrite; }
			}

			public ExpFilePathChangedEventArgs(string fileName, string filePath, bool canOverwrite)
			{
				this.fileName = fileName;
				this.filePath = filePath;
				this.canOverwrite = canOverwrite;
			}
		}

		/// <summary>
		/// Event arguments for axisConfigChanged
		/// </summary>
		public class AxisConfigurationChangedEventArgs : EventArgs
		{
			AxisConfiguration axisConfig;

			/// <summary>
			/// True when a unit menu item was chosen, false when a track bar range moved.
			/// </summary>
			bool changedOnlyUnitMeasure = false;

			/// <summary>
			/// Copied from the track bars' FullRange flags when the event is raised.
			/// </summary>
			bool xAxisFullRange;
			bool yAxisFullRange;

			/// <summary>
			/// Get the AxisConfiguration (i.e. proper values for TimeUnitMeasures and VoltageUnitMeasure)
			/// </summary>
			public AxisConfiguration AxisConfig
			{
				get { return axisConfig; }
			}

			/// <summary>
			/// Returns true if and only if only the unit measure changed
			/// </summary>
			public bool ChangedOnlyUnitMeasure
			{
				get { return changedOnlyUnitMeasure; }
			}

			/// <summary>
			/// True if the range is set to the current full x-axis
			/// </summary>
			public bool XAxisFullRange
			{
				get { return xAxisFullRange; }
			}

			/// <summary>
			/// True if the range is set to the current full y-axis
			/// </summary>
			public bool YAxisFullRange
			{
				get { return yAxisFullRange; }
			}

			public AxisConfigurationChangedEventArgs(AxisConfiguration axisConfig, bool changedOnlyUnitMeasure, bool xAxisFullRange, bool yAxisFullRange)
			{
				this.axisConfig = axisConfig;
				this.changedOnlyUnitMeasure = changedOnlyUnitMeasure;
                this.xAxisFullRange = xAxisFullRange;
                this.yAxisFullRange = yAxisFullRange;
			}
		}

        /// <summary>
        /// Event arguments for selectedChannelsChanged
        /// </summary>
        public class SelectedChannelsChangedEventArgs : EventArgs
        {
            ChCoord[] selChCoords = null;
            /// <summary>
            /// BWGuid.NotSpecif when the selection is linked across experiments; otherwise the guid
            /// given to SetComponentsOnline or SetComponentsOffline.
            /// </summary>
            BWGuid guid;

            /// <summary>
            /// Get the ChCoords that are currently selected 
            /// </summary>
            public ChCoord[] SelectedChCoords
            {
                get { return selChCoords; }
            }

            /// <summary>
            /// Get the currently owne BWGuid
            /// </summary>
            public BWGuid BwGuid
            {
                get { return guid; }
            }

            public SelectedChannelsChangedEventArgs(ChCoord[] selectedChCoords, BWGuid bwGuid)
            {
                this.selChCoords = selectedChCoords;
                this.guid = bwGuid;
            }
        }

		#endregion
	}
}
