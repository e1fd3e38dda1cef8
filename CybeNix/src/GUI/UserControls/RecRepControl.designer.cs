namespace CybeNix.GUI.UserControls
{
    partial class RecRepControl
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            TD.SandDock.DockingRules commandDockingRules = new TD.SandDock.DockingRules();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem calibrateItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem closedLoopItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem platinumItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem aluminumItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem settingsItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem showSpikesItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem rawItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem spikesItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem rawSpikesItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem stopItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem zoomItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem playbackItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem playItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem protocolItem = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            TD.SandDock.DockingRules imageDeviceDockingRules = new TD.SandDock.DockingRules();
            ColorScaleImage.ColorDef colorDef = new ColorScaleImage.ColorDef();
            TD.SandDock.DockingRules replayerDockingRules = new TD.SandDock.DockingRules();
            TD.SandDock.DockingRules protocolDockingRules = new TD.SandDock.DockingRules();
            this.sandDockManager = new TD.SandDock.SandDockManager();
            this.acqWindow = new TD.SandDock.DockableWindow();
            this.timingsGroupBox = new System.Windows.Forms.GroupBox();
            this.fileLengthLabel = new System.Windows.Forms.Label();
            this.diskFreeSpaceLabel = new System.Windows.Forms.Label();
            this.elapsedTimeLabel = new System.Windows.Forms.Label();
            this.loadProgressBar = new System.Windows.Forms.ProgressBar();
            this.remainingTimeLabel = new System.Windows.Forms.Label();
            this.controlsGroupBox = new System.Windows.Forms.GroupBox();
            this.calibrationSplitButton = new CybeNix.GUI.Controls.SplitButton();
            this.closedLoopButton = new CybeNix.GUI.Controls.SplitButton();
            this.biochipButton = new CybeNix.GUI.Controls.SplitButton();
            this.colorButton = new CybeNix.GUI.Controls.SplitButton();
            this.optionsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showSpkSplitButton = new CybeNix.GUI.Controls.SplitButton();
            this.waitPictureBox = new System.Windows.Forms.PictureBox();
            this.recSplitButton = new CybeNix.GUI.Controls.SplitButton();
            this.stopSplitButton = new CybeNix.GUI.Controls.SplitButton();
            this.stopButton = new CybeNix.GUI.Controls.SplitButton();
            this.pauseButton = new CybeNix.GUI.Controls.SplitButton();
            this.playButton = new CybeNix.GUI.Controls.SplitButton();
            this.dockContainer = new TD.SandDock.DockContainer();
            this.imageDeviceDockableWindow = new TD.SandDock.DockableWindow();
            this.colorScaleImage = new CybeNix.GUI.UserControls.ColorScaleImage();
            this.deviceImage = new CybeNix.GUI.UserControls.DeviceImage();
            this.onlineStatDockableWindow = new TD.SandDock.DockableWindow();
            this.calibrationTrackBar = new System.Windows.Forms.TrackBar();
            this.debugLabel = new System.Windows.Forms.Label();
            this.valueTextBox = new System.Windows.Forms.TextBox();
            this.onlineStatAgSatLabel = new System.Windows.Forms.Label();
            this.controlWindow = new TD.SandDock.DockableWindow();
            this.controlPanel = new System.Windows.Forms.Panel();
            this.dynamicPictureBox = new CybeNix.GUI.UserControls.DynamicPictureBox();
            this.debugTextBox = new System.Windows.Forms.TextBox();
            this.TemperatureInput = new System.Windows.Forms.NumericUpDown();
            this.tempLabel = new System.Windows.Forms.Label();
            this.tempOnOffCheckBox = new System.Windows.Forms.CheckBox();
            this.notesWindow = new TD.SandDock.DockableWindow();
            this.commentsContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CheckableMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addFieldToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameFieldToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.graphsPanel = new System.Windows.Forms.Panel();
            this.recRepDockWindow = new TD.SandDock.DockableWindow();
            this.loopCheckBox = new System.Windows.Forms.CheckBox();
            this.speedLabel = new System.Windows.Forms.Label();
            this.dataStreamPositionLabel = new System.Windows.Forms.Label();
            this.dataStreamEndLabel = new System.Windows.Forms.Label();
            this.dataStreamStartLabel = new System.Windows.Forms.Label();
            this.speedTrackBar = new System.Windows.Forms.TrackBar();
            this.frameTrackBar = new System.Windows.Forms.TrackBar();
            this.trackDockContainer = new TD.SandDock.DockContainer();
            this.protocolDockWindow = new TD.SandDock.DockableWindow();
            this.acqProtocolControl = new CybeNix.GUI.UserControls.AcqProtocolControl();
            this.settingsContextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.testModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.onlineStatisticsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.acqWindow.SuspendLayout();
            this.timingsGroupBox.SuspendLayout();
            this.controlsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.waitPictureBox)).BeginInit();
            this.dockContainer.SuspendLayout();
            this.imageDeviceDockableWindow.SuspendLayout();
            this.onlineStatDockableWindow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.calibrationTrackBar)).BeginInit();
            this.controlWindow.SuspendLayout();
            this.controlPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dynamicPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TemperatureInput)).BeginInit();
            this.commentsContextMenuStrip.SuspendLayout();
            this.recRepDockWindow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.speedTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.frameTrackBar)).BeginInit();
            this.trackDockContainer.SuspendLayout();
            this.protocolDockWindow.SuspendLayout();
            this.settingsContextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // sandDockManager
            // 
            this.sandDockManager.DockSystemContainer = this;
            this.sandDockManager.MaximumDockContainerSize = 1200;
            this.sandDockManager.MinimumDockContainerSize = 0;
            this.sandDockManager.OwnerForm = null;
            this.sandDockManager.ShowControlContextMenu += new TD.SandDock.ShowControlContextMenuEventHandler(this.OnShowControlContextMenu);
            // 
            // commandDockableWindow
            // 
            this.acqWindow.AllowClose = false;
            this.acqWindow.BackColor = System.Drawing.Color.GhostWhite;
            this.acqWindow.Controls.Add(this.timingsGroupBox);
            this.acqWindow.Controls.Add(this.controlsGroupBox);
            commandDockingRules.AllowDockBottom = false;
            commandDockingRules.AllowDockLeft = true;
            commandDockingRules.AllowDockRight = false;
            commandDockingRules.AllowDockTop = false;
            commandDockingRules.AllowFloat = false;
            commandDockingRules.AllowTab = false;
            this.acqWindow.DockingRules = commandDockingRules;
            acqWindow.Guid = new System.Guid("5c157064-080f-41c8-b83a-cc3486119fbf");
            this.acqWindow.Location = new System.Drawing.Point(0, 329);
            this.acqWindow.Name = "commandDockableWindow";
            this.acqWindow.Size = new System.Drawing.Size(328, 98);
            this.acqWindow.TabIndex = 1;
            this.acqWindow.Text = "Commands";
            // 
            // timingsGroupBox
            // 
            this.timingsGroupBox.Controls.Add(this.fileLengthLabel);
            this.timingsGroupBox.Controls.Add(this.diskFreeSpaceLabel);
            this.timingsGroupBox.Controls.Add(this.elapsedTimeLabel);
            this.timingsGroupBox.Controls.Add(this.loadProgressBar);
            this.timingsGroupBox.Controls.Add(this.remainingTimeLabel);
            this.timingsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.timingsGroupBox.Location = new System.Drawing.Point(0, 59);
            this.timingsGroupBox.Name = "timingsGroupBox";
            this.timingsGroupBox.Size = new System.Drawing.Size(328, 72);
            this.timingsGroupBox.TabIndex = 26;
            this.timingsGroupBox.TabStop = false;
            this.timingsGroupBox.Text = "Timings";
            // 
            // fileLengthLabel
            // 
            this.fileLengthLabel.AutoSize = true;
            this.fileLengthLabel.Location = new System.Drawing.Point(4, 34);
            this.fileLengthLabel.Name = "fileLengthLabel";
            this.fileLengthLabel.Size = new System.Drawing.Size(71, 13);
            this.fileLengthLabel.TabIndex = 5;
            this.fileLengthLabel.Text = "File Length: --";
            // 
            // diskFreeSpaceLabel
            // 
            this.diskFreeSpaceLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.diskFreeSpaceLabel.AutoSize = true;
            this.diskFreeSpaceLabel.Location = new System.Drawing.Point(211, 34);
            this.diskFreeSpaceLabel.Name = "diskFreeSpaceLabel";
            this.diskFreeSpaceLabel.Size = new System.Drawing.Size(86, 13);
            this.diskFreeSpaceLabel.TabIndex = 4;
            this.diskFreeSpaceLabel.Text = "Free Space: --    ";
            // 
            // elapsedTimeLabel
            // 
            this.elapsedTimeLabel.AutoSize = true;
            this.elapsedTimeLabel.Location = new System.Drawing.Point(3, 17);
            this.elapsedTimeLabel.Name = "elapsedTimeLabel";
            this.elapsedTimeLabel.Size = new System.Drawing.Size(81, 13);
            this.elapsedTimeLabel.TabIndex = 3;
            this.elapsedTimeLabel.Text = "Elapsed: --:--:--.-";
            // 
            // progressBar
            // 
            this.loadProgressBar.BackColor = System.Drawing.Color.White;
            this.loadProgressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.loadProgressBar.ForeColor = System.Drawing.Color.Lime;
            this.loadProgressBar.Location = new System.Drawing.Point(3, 53);
            this.loadProgressBar.Maximum = 1000;
            this.loadProgressBar.Name = "progressBar";
            this.loadProgressBar.Size = new System.Drawing.Size(322, 16);
            this.loadProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.loadProgressBar.TabIndex = 2;
            // 
            // remainingTimeLabel
            // 
            this.remainingTimeLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.remainingTimeLabel.AutoSize = true;
            this.remainingTimeLabel.Location = new System.Drawing.Point(211, 17);
            this.remainingTimeLabel.Name = "remainingTimeLabel";
            this.remainingTimeLabel.Size = new System.Drawing.Size(117, 13);
            this.remainingTimeLabel.TabIndex = 1;
            this.remainingTimeLabel.Text = "Remaining: --:--:--.-        ";
            // 
            // controlsGroupBox
            // 
            this.controlsGroupBox.Controls.Add(this.calibrationSplitButton);
            this.controlsGroupBox.Controls.Add(this.closedLoopButton);
            this.controlsGroupBox.Controls.Add(this.biochipButton);
            this.controlsGroupBox.Controls.Add(this.colorButton);
            this.controlsGroupBox.Controls.Add(this.showSpkSplitButton);
            this.controlsGroupBox.Controls.Add(this.waitPictureBox);
            this.controlsGroupBox.Controls.Add(this.recSplitButton);
            this.controlsGroupBox.Controls.Add(this.stopSplitButton);
            this.controlsGroupBox.Controls.Add(this.stopButton);
            this.controlsGroupBox.Controls.Add(this.pauseButton);
            this.controlsGroupBox.Controls.Add(this.playButton);
            this.controlsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.controlsGroupBox.Location = new System.Drawing.Point(0, 0);
            this.controlsGroupBox.Name = "controlsGroupBox";
            this.controlsGroupBox.Size = new System.Drawing.Size(328, 59);
            this.controlsGroupBox.TabIndex = 25;
            this.controlsGroupBox.TabStop = false;
            this.controlsGroupBox.Text = "Controls";
            // 
            // calibrationSplitButton
            // 
            this.calibrationSplitButton.ActAsComboBox = false;
            this.calibrationSplitButton.ArrowColor = System.Drawing.Color.DarkGray;
            this.calibrationSplitButton.ArrowHoverColor = System.Drawing.Color.DeepSkyBlue;
            this.calibrationSplitButton.AutoCheck = false;
            this.calibrationSplitButton.BackCheckedColor = System.Drawing.Color.Gainsboro;
            this.calibrationSplitButton.BackColor = System.Drawing.Color.GhostWhite;
            this.calibrationSplitButton.BackDownColor = System.Drawing.Color.DeepSkyBlue;
            this.calibrationSplitButton.BackHoverColor = System.Drawing.Color.LightGray;
            this.calibrationSplitButton.BorderCheckedColor = System.Drawing.Color.DeepSkyBlue;
            this.calibrationSplitButton.Checked = false;
            this.calibrationSplitButton.CurrentButtonDisabledImage = null;
            this.calibrationSplitButton.CurrentButtonEnabled = true;
            this.calibrationSplitButton.CurrentButtonImage = global::CybeNix.Properties.Resources.fwr;
            this.calibrationSplitButton.CurrentButtonText = "";
            this.calibrationSplitButton.CurrentButtonToolTipText = "Perform chip calibration";
            this.calibrationSplitButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.calibrationSplitButton.CustomContextMenuStrip = null;
            this.calibrationSplitButton.ForeDisabledColor = System.Drawing.Color.LightGray;
            this.calibrationSplitButton.ForeDownColor = System.Drawing.Color.White;
            calibrateItem.Enabled = true;
            calibrateItem.Id = "calibrate";
            calibrateItem.Image = global::CybeNix.Properties.Resources.fwr;
            calibrateItem.Text = "";
            calibrateItem.ToolTipText = "Perform chip calibration";
            this.calibrationSplitButton.Items.Add(calibrateItem);
            this.calibrationSplitButton.Location = new System.Drawing.Point(239, 21);
            this.calibrationSplitButton.Name = "calibrationSplitButton";
            this.calibrationSplitButton.ReadOnly = false;
            this.calibrationSplitButton.SelectedButtonId = "calibrate";
            this.calibrationSplitButton.ShowSplit = true;
            this.calibrationSplitButton.Size = new System.Drawing.Size(29, 24);
            this.calibrationSplitButton.TabIndex = 46;
            this.calibrationSplitButton.UseCustomContextMenu = false;
            this.calibrationSplitButton.Click += new System.EventHandler<CybeNix.GUI.Controls.SplitButton.ClickEventArgs>(this.OnCalibrationButtonClicked);
            // 
            // closedLoopSplitButton
            // 
            this.closedLoopButton.ActAsComboBox = false;
            this.closedLoopButton.ArrowColor = System.Drawing.Color.DarkGray;
            this.closedLoopButton.ArrowHoverColor = System.Drawing.Color.DeepSkyBlue;
            this.closedLoopButton.AutoCheck = true;
            this.closedLoopButton.BackCheckedColor = System.Drawing.Color.Gainsboro;
            this.closedLoopButton.BackColor = System.Drawing.Color.GhostWhite;
            this.closedLoopButton.BackDownColor = System.Drawing.Color.DeepSkyBlue;
            this.closedLoopButton.BackHoverColor = System.Drawing.Color.LightGray;
            this.closedLoopButton.BorderCheckedColor = System.Drawing.Color.DeepSkyBlue;
            this.closedLoopButton.Checked = false;
            this.closedLoopButton.CurrentButtonDisabledImage = null;
            this.closedLoopButton.CurrentButtonEnabled = true;
            this.closedLoopButton.CurrentButtonImage = global::CybeNix.Properties.Resources.fxa;
            this.closedLoopButton.CurrentButtonText = "";
            this.closedLoopButton.CurrentButtonToolTipText = "Enable/Disable closed-loop module";
            this.closedLoopButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.closedLoopButton.CustomContextMenuStrip = null;
            this.closedLoopButton.ForeDisabledColor = System.Drawing.Color.LightGray;
            this.closedLoopButton.ForeDownColor = System.Drawing.Color.White;
            closedLoopItem.Enabled = true;
            closedLoopItem.Id = "closedloop";
            closedLoopItem.Image = global::CybeNix.Properties.Resources.fxa;
            closedLoopItem.Text = "";
            closedLoopItem.ToolTipText = "Enable/Disable closed-loop module";
            this.closedLoopButton.Items.Add(closedLoopItem);
            this.closedLoopButton.Location = new System.Drawing.Point(280, 21);
            this.closedLoopButton.Name = "closedLoopSplitButton";
            this.closedLoopButton.ReadOnly = false;
            this.closedLoopButton.SelectedButtonId = "closedloop";
            this.closedLoopButton.ShowSplit = true;
            this.closedLoopButton.Size = new System.Drawing.Size(27, 24);
            this.closedLoopButton.TabIndex = 44;
            this.closedLoopButton.UseCustomContextMenu = false;
            this.closedLoopButton.CheckedChanged += new System.EventHandler<System.EventArgs>(this.OnClosedLoopCheckedChanged);
            // 
            // chipTypeSplitButton
            // 
            this.biochipButton.ActAsComboBox = true;
            this.biochipButton.ArrowColor = System.Drawing.Color.DarkGray;
            this.biochipButton.ArrowHoverColor = System.Drawing.Color.DeepSkyBlue;
            this.biochipButton.AutoCheck = false;
            this.biochipButton.BackCheckedColor = System.Drawing.Color.Gainsboro;
            this.biochipButton.BackColor = System.Drawing.Color.GhostWhite;
            this.biochipButton.BackDownColor = System.Drawing.Color.DeepSkyBlue;
            this.biochipButton.BackHoverColor = System.Drawing.Color.LightGray;
            this.biochipButton.BorderCheckedColor = System.Drawing.Color.DeepSkyBlue;
            this.biochipButton.Checked = false;
            this.biochipButton.CurrentButtonDisabledImage = null;
            this.biochipButton.CurrentButtonEnabled = true;
            this.biochipButton.CurrentButtonImage = global::CybeNix.Properties.Resources.fxy;
            this.biochipButton.CurrentButtonText = "";
            this.biochipButton.CurrentButtonToolTipText = "Chip with platinum electrodes";
            this.biochipButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.biochipButton.CustomContextMenuStrip = null;
            this.biochipButton.ForeDisabledColor = System.Drawing.Color.LightGray;
            this.biochipButton.ForeDownColor = System.Drawing.Color.White;
            platinumItem.Enabled = true;
            platinumItem.Id = "pt";
            platinumItem.Image = global::CybeNix.Properties.Resources.fxy;
            platinumItem.Text = "";
            platinumItem.ToolTipText = "Chip with platinum electrodes";
            aluminumItem.Enabled = true;
            aluminumItem.Id = "al";
            aluminumItem.Image = global::CybeNix.Properties.Resources.fwi;
            aluminumItem.Text = "";
            aluminumItem.ToolTipText = "Chip with aluminum electrodes";
            this.biochipButton.Items.Add(platinumItem);
            this.biochipButton.Items.Add(aluminumItem);
            this.biochipButton.Location = new System.Drawing.Point(239, 21);
            this.biochipButton.Name = "chipTypeSplitButton";
            this.biochipButton.ReadOnly = false;
            this.biochipButton.SelectedButtonId = "pt";
            this.biochipButton.ShowSplit = true;
            this.biochipButton.Size = new System.Drawing.Size(40, 24);
            this.biochipButton.TabIndex = 43;
            this.biochipButton.UseCustomContextMenu = false;
            this.biochipButton.SelectedChanged += new System.EventHandler<CybeNix.GUI.Controls.SplitButton.SelectedChangedEventArgs>(this.OnChipTypeChanged);
            // 
            // settingsSplitButton
            // 
            this.colorButton.ActAsComboBox = false;
            this.colorButton.ArrowColor = System.Drawing.Color.DarkGray;
            this.colorButton.ArrowHoverColor = System.Drawing.Color.DeepSkyBlue;
            this.colorButton.AutoCheck = false;
            this.colorButton.BackCheckedColor = System.Drawing.Color.Gainsboro;
            this.colorButton.BackColor = System.Drawing.Color.GhostWhite;
            this.colorButton.BackDownColor = System.Drawing.Color.DeepSkyBlue;
            this.colorButton.BackHoverColor = System.Drawing.Color.LightGray;
            this.colorButton.BorderCheckedColor = System.Drawing.Color.DeepSkyBlue;
            this.colorButton.Checked = false;
            this.colorButton.CurrentButtonDisabledImage = null;
            this.colorButton.CurrentButtonEnabled = true;
            this.colorButton.CurrentButtonImage = global::CybeNix.Properties.Resources.fyk;
            this.colorButton.CurrentButtonText = "";
            this.colorButton.CurrentButtonToolTipText = "Change settings...";
            this.colorButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButton.CustomContextMenuStrip = this.optionsContextMenu;
            this.colorButton.ForeDisabledColor = System.Drawing.Color.LightGray;
            this.colorButton.ForeDownColor = System.Drawing.Color.White;
            settingsItem.Enabled = true;
            settingsItem.Id = "settings";
            settingsItem.Image = global::CybeNix.Properties.Resources.fyk;
            settingsItem.Text = "";
            settingsItem.ToolTipText = "Change settings...";
            this.colorButton.Items.Add(settingsItem);
            this.colorButton.Location = new System.Drawing.Point(191, 21);
            this.colorButton.Name = "settingsSplitButton";
            this.colorButton.ReadOnly = false;
            this.colorButton.SelectedButtonId = "settings";
            this.colorButton.ShowSplit = true;
            this.colorButton.Size = new System.Drawing.Size(45, 24);
            this.colorButton.TabIndex = 42;
            this.colorButton.UseCustomContextMenu = true;
            this.colorButton.Click += new System.EventHandler<CybeNix.GUI.Controls.SplitButton.ClickEventArgs>(this.HandleSettingsButtonClick);
            // 
            // settingsContextMenuStrip
            // 
            this.optionsContextMenu.Name = "settingsContextMenuStrip";
            this.optionsContextMenu.Size = new System.Drawing.Size(61, 4);
            this.optionsContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.PopulateSettingsMenu);
            // 
            // showSpkSplitButton
            // 
            this.showSpkSplitButton.ActAsComboBox = false;
            this.showSpkSplitButton.ArrowColor = System.Drawing.Color.DarkGray;
            this.showSpkSplitButton.ArrowHoverColor = System.Drawing.Color.DeepSkyBlue;
            this.showSpkSplitButton.AutoCheck = true;
            this.showSpkSplitButton.BackCheckedColor = System.Drawing.Color.Gainsboro;
            this.showSpkSplitButton.BackColor = System.Drawing.Color.GhostWhite;
            this.showSpkSplitButton.BackDownColor = System.Drawing.Color.DeepSkyBlue;
            this.showSpkSplitButton.BackHoverColor = System.Drawing.Color.LightGray;
            this.showSpkSplitButton.BorderCheckedColor = System.Drawing.Color.DeepSkyBlue;
            this.showSpkSplitButton.Checked = false;
            this.showSpkSplitButton.CurrentButtonDisabledImage = null;
            this.showSpkSplitButton.CurrentButtonEnabled = true;
            this.showSpkSplitButton.CurrentButtonImage = global::CybeNix.Properties.Resources.fwj;
            this.showSpkSplitButton.CurrentButtonText = "";
            this.showSpkSplitButton.CurrentButtonToolTipText = "Show spikes";
            this.showSpkSplitButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.showSpkSplitButton.CustomContextMenuStrip = null;
            this.showSpkSplitButton.ForeDisabledColor = System.Drawing.Color.LightGray;
            this.showSpkSplitButton.ForeDownColor = System.Drawing.Color.White;
            showSpikesItem.Enabled = true;
            showSpikesItem.Id = "playback";
            showSpikesItem.Image = global::CybeNix.Properties.Resources.fwj;
            showSpikesItem.Text = "";
            showSpikesItem.ToolTipText = "Show spikes";
            this.showSpkSplitButton.Items.Add(showSpikesItem);
            this.showSpkSplitButton.Location = new System.Drawing.Point(159, 21);
            this.showSpkSplitButton.Name = "showSpkSplitButton";
            this.showSpkSplitButton.ReadOnly = false;
            this.showSpkSplitButton.SelectedButtonId = "playback";
            this.showSpkSplitButton.ShowSplit = true;
            this.showSpkSplitButton.Size = new System.Drawing.Size(29, 24);
            this.showSpkSplitButton.TabIndex = 39;
            this.showSpkSplitButton.UseCustomContextMenu = false;
            this.showSpkSplitButton.Click += new System.EventHandler<CybeNix.GUI.Controls.SplitButton.ClickEventArgs>(this.OnSpikesButtonClicked);
            // 
            // waitPictureBox
            // 
            this.waitPictureBox.Image = global::CybeNix.Properties.Resources.fyv;
            this.waitPictureBox.Location = new System.Drawing.Point(160, 21);
            this.waitPictureBox.Name = "waitPictureBox";
            this.waitPictureBox.Size = new System.Drawing.Size(39, 24);
            this.waitPictureBox.TabIndex = 41;
            this.waitPictureBox.TabStop = false;
            // 
            // recSplitButton
            // 
            this.recSplitButton.ActAsComboBox = false;
            this.recSplitButton.ArrowColor = System.Drawing.Color.DarkGray;
            this.recSplitButton.ArrowHoverColor = System.Drawing.Color.DeepSkyBlue;
            this.recSplitButton.AutoCheck = false;
            this.recSplitButton.BackCheckedColor = System.Drawing.Color.Gainsboro;
            this.recSplitButton.BackColor = System.Drawing.Color.GhostWhite;
            this.recSplitButton.BackDownColor = System.Drawing.Color.DeepSkyBlue;
            this.recSplitButton.BackHoverColor = System.Drawing.Color.LightGray;
            this.recSplitButton.BorderCheckedColor = System.Drawing.Color.DeepSkyBlue;
            this.recSplitButton.Checked = false;
            this.recSplitButton.CurrentButtonDisabledImage = null;
            this.recSplitButton.CurrentButtonEnabled = true;
            this.recSplitButton.CurrentButtonImage = global::CybeNix.Properties.Resources.fxz;
            this.recSplitButton.CurrentButtonText = "";
            this.recSplitButton.CurrentButtonToolTipText = "Record raw data";
            this.recSplitButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.recSplitButton.CustomContextMenuStrip = null;
            this.recSplitButton.ForeDisabledColor = System.Drawing.Color.LightGray;
            this.recSplitButton.ForeDownColor = System.Drawing.Color.White;
            rawItem.Enabled = true;
            rawItem.Id = "raw";
            rawItem.Image = global::CybeNix.Properties.Resources.fxz;
            rawItem.Text = "";
            rawItem.ToolTipText = "Record raw data";
            spikesItem.Enabled = true;
            spikesItem.Id = "spikes";
            spikesItem.Image = global::CybeNix.Properties.Resources.fyb;
            spikesItem.Text = "";
            spikesItem.ToolTipText = "Record spikes data";
            rawSpikesItem.Enabled = true;
            rawSpikesItem.Id = "rawspikes";
            rawSpikesItem.Image = global::CybeNix.Properties.Resources.fya;
            rawSpikesItem.Text = "";
            rawSpikesItem.ToolTipText = "Record both raw and spikes data (might depend on current ROI settings)";
            this.recSplitButton.Items.Add(rawItem);
            this.recSplitButton.Items.Add(spikesItem);
            this.recSplitButton.Items.Add(rawSpikesItem);
            this.recSplitButton.Location = new System.Drawing.Point(82, 21);
            this.recSplitButton.Name = "recSplitButton";
            this.recSplitButton.ReadOnly = false;
            this.recSplitButton.SelectedButtonId = "raw";
            this.recSplitButton.ShowSplit = true;
            this.recSplitButton.Size = new System.Drawing.Size(74, 24);
            this.recSplitButton.TabIndex = 40;
            this.recSplitButton.UseCustomContextMenu = false;
            this.recSplitButton.Click += new System.EventHandler<CybeNix.GUI.Controls.SplitButton.ClickEventArgs>(this.OnRecordButtonClicked);
            // 
            // stopSplitButton
            // 
            this.stopSplitButton.ActAsComboBox = false;
            this.stopSplitButton.ArrowColor = System.Drawing.Color.DarkGray;
            this.stopSplitButton.ArrowHoverColor = System.Drawing.Color.DeepSkyBlue;
            this.stopSplitButton.AutoCheck = false;
            this.stopSplitButton.BackCheckedColor = System.Drawing.Color.Gainsboro;
            this.stopSplitButton.BackColor = System.Drawing.Color.GhostWhite;
            this.stopSplitButton.BackDownColor = System.Drawing.Color.DeepSkyBlue;
            this.stopSplitButton.BackHoverColor = System.Drawing.Color.LightGray;
            this.stopSplitButton.BorderCheckedColor = System.Drawing.Color.DeepSkyBlue;
            this.stopSplitButton.Checked = false;
            this.stopSplitButton.CurrentButtonDisabledImage = null;
            this.stopSplitButton.CurrentButtonEnabled = true;
            this.stopSplitButton.CurrentButtonImage = global::CybeNix.Properties.Resources.fyr;
            this.stopSplitButton.CurrentButtonText = "";
            this.stopSplitButton.CurrentButtonToolTipText = "Stop acquisition";
            this.stopSplitButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.stopSplitButton.CustomContextMenuStrip = null;
            this.stopSplitButton.ForeDisabledColor = System.Drawing.Color.LightGray;
            this.stopSplitButton.ForeDownColor = System.Drawing.Color.White;
            stopItem.Enabled = true;
            stopItem.Id = "playback";
            stopItem.Image = global::CybeNix.Properties.Resources.fyr;
            stopItem.Text = "";
            stopItem.ToolTipText = "Stop acquisition";
            this.stopSplitButton.Items.Add(stopItem);
            this.stopSplitButton.Location = new System.Drawing.Point(50, 21);
            this.stopSplitButton.Name = "stopSplitButton";
            this.stopSplitButton.ReadOnly = false;
            this.stopSplitButton.SelectedButtonId = "playback";
            this.stopSplitButton.ShowSplit = true;
            this.stopSplitButton.Size = new System.Drawing.Size(29, 24);
            this.stopSplitButton.TabIndex = 38;
            this.stopSplitButton.UseCustomContextMenu = false;
            this.stopSplitButton.Click += new System.EventHandler<CybeNix.GUI.Controls.SplitButton.ClickEventArgs>(this.OnStopButtonClicked);
            // 
            // zoomModeSplitButton
            // 
            this.stopButton.ActAsComboBox = false;
            this.stopButton.ArrowColor = System.Drawing.Color.DarkGray;
            this.stopButton.ArrowHoverColor = System.Drawing.Color.DeepSkyBlue;
            this.stopButton.AutoCheck = false;
            this.stopButton.BackCheckedColor = System.Drawing.Color.Gainsboro;
            this.stopButton.BackColor = System.Drawing.Color.GhostWhite;
            this.stopButton.BackDownColor = System.Drawing.Color.DeepSkyBlue;
            this.stopButton.BackHoverColor = System.Drawing.Color.LightGray;
            this.stopButton.BorderCheckedColor = System.Drawing.Color.DeepSkyBlue;
            this.stopButton.Checked = false;
            this.stopButton.CurrentButtonDisabledImage = null;
            this.stopButton.CurrentButtonEnabled = true;
            this.stopButton.CurrentButtonImage = global::CybeNix.Properties.Resources.fyy;
            this.stopButton.CurrentButtonText = "";
            this.stopButton.CurrentButtonToolTipText = "Enable zoom mode";
            this.stopButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.stopButton.CustomContextMenuStrip = null;
            this.stopButton.ForeDisabledColor = System.Drawing.Color.LightGray;
            this.stopButton.ForeDownColor = System.Drawing.Color.White;
            zoomItem.Enabled = true;
            zoomItem.Id = "zoom";
            zoomItem.Image = global::CybeNix.Properties.Resources.fyy;
            zoomItem.Text = "";
            zoomItem.ToolTipText = "Enable zoom mode";
            this.stopButton.Items.Add(zoomItem);
            this.stopButton.Location = new System.Drawing.Point(127, 21);
            this.stopButton.Name = "zoomModeSplitButton";
            this.stopButton.ReadOnly = false;
            this.stopButton.SelectedButtonId = "zoom";
            this.stopButton.ShowSplit = true;
            this.stopButton.Size = new System.Drawing.Size(27, 24);
            this.stopButton.TabIndex = 37;
            this.stopButton.UseCustomContextMenu = false;
            this.stopButton.Click += new System.EventHandler<CybeNix.GUI.Controls.SplitButton.ClickEventArgs>(this.OnZoomModeClicked);
            // 
            // playBackSplitButton
            // 
            this.pauseButton.ActAsComboBox = false;
            this.pauseButton.ArrowColor = System.Drawing.Color.DarkGray;
            this.pauseButton.ArrowHoverColor = System.Drawing.Color.DeepSkyBlue;
            this.pauseButton.AutoCheck = false;
            this.pauseButton.BackCheckedColor = System.Drawing.Color.Gainsboro;
            this.pauseButton.BackColor = System.Drawing.Color.GhostWhite;
            this.pauseButton.BackDownColor = System.Drawing.Color.DeepSkyBlue;
            this.pauseButton.BackHoverColor = System.Drawing.Color.LightGray;
            this.pauseButton.BorderCheckedColor = System.Drawing.Color.DeepSkyBlue;
            this.pauseButton.Checked = false;
            this.pauseButton.CurrentButtonDisabledImage = null;
            this.pauseButton.CurrentButtonEnabled = true;
            this.pauseButton.CurrentButtonImage = global::CybeNix.Properties.Resources.fxw;
            this.pauseButton.CurrentButtonText = "";
            this.pauseButton.CurrentButtonToolTipText = "Enable playback mode";
            this.pauseButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pauseButton.CustomContextMenuStrip = null;
            this.pauseButton.ForeDisabledColor = System.Drawing.Color.LightGray;
            this.pauseButton.ForeDownColor = System.Drawing.Color.White;
            playbackItem.Enabled = true;
            playbackItem.Id = "playback";
            playbackItem.Image = global::CybeNix.Properties.Resources.fxw;
            playbackItem.Text = "";
            playbackItem.ToolTipText = "Enable playback mode";
            this.pauseButton.Items.Add(playbackItem);
            this.pauseButton.Location = new System.Drawing.Point(90, 21);
            this.pauseButton.Name = "playBackSplitButton";
            this.pauseButton.ReadOnly = false;
            this.pauseButton.SelectedButtonId = "playback";
            this.pauseButton.ShowSplit = true;
            this.pauseButton.Size = new System.Drawing.Size(27, 24);
            this.pauseButton.TabIndex = 36;
            this.pauseButton.UseCustomContextMenu = false;
            this.pauseButton.Click += new System.EventHandler<CybeNix.GUI.Controls.SplitButton.ClickEventArgs>(this.OnPlaybackModeClicked);
            // 
            // playSplitButton
            // 
            this.playButton.ActAsComboBox = false;
            this.playButton.ArrowColor = System.Drawing.Color.DarkGray;
            this.playButton.ArrowHoverColor = System.Drawing.Color.DeepSkyBlue;
            this.playButton.AutoCheck = false;
            this.playButton.BackCheckedColor = System.Drawing.Color.Gainsboro;
            this.playButton.BackColor = System.Drawing.Color.GhostWhite;
            this.playButton.BackDownColor = System.Drawing.Color.DeepSkyBlue;
            this.playButton.BackHoverColor = System.Drawing.Color.LightGray;
            this.playButton.BorderCheckedColor = System.Drawing.Color.DeepSkyBlue;
            this.playButton.Checked = false;
            this.playButton.CurrentButtonDisabledImage = null;
            this.playButton.CurrentButtonEnabled = true;
            this.playButton.CurrentButtonImage = global::CybeNix.Properties.Resources.fxv;
            this.playButton.CurrentButtonText = "";
            this.playButton.CurrentButtonToolTipText = "Start acquisition";
            this.playButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.playButton.CustomContextMenuStrip = null;
            this.playButton.ForeDisabledColor = System.Drawing.Color.LightGray;
            this.playButton.ForeDownColor = System.Drawing.Color.White;
            playItem.Enabled = true;
            playItem.Id = "play";
            playItem.Image = global::CybeNix.Properties.Resources.fxv;
            playItem.Text = "";
            playItem.ToolTipText = "Start acquisition";
            protocolItem.Enabled = true;
            protocolItem.Id = "protocol";
            protocolItem.Image = global::CybeNix.Properties.Resources.fys;
            protocolItem.Text = "";
            protocolItem.ToolTipText = "Launch an acquisition protocol...";
            this.playButton.Items.Add(playItem);
            this.playButton.Items.Add(protocolItem);
            this.playButton.Location = new System.Drawing.Point(7, 21);
            this.playButton.Margin = new System.Windows.Forms.Padding(4);
            this.playButton.Name = "playSplitButton";
            this.playButton.ReadOnly = false;
            this.playButton.SelectedButtonId = "play";
            this.playButton.ShowSplit = true;
            this.playButton.Size = new System.Drawing.Size(40, 24);
            this.playButton.TabIndex = 35;
            this.playButton.UseCustomContextMenu = false;
            this.playButton.Click += new System.EventHandler<CybeNix.GUI.Controls.SplitButton.ClickEventArgs>(this.OnPlayButtonClicked);
            // 
            // dockContainer
            // 
            this.dockContainer.ContentSize = 328;
            this.dockContainer.Controls.Add(this.imageDeviceDockableWindow);
            this.dockContainer.Controls.Add(this.acqWindow);
            this.dockContainer.Controls.Add(this.onlineStatDockableWindow);
            this.dockContainer.Controls.Add(this.controlWindow);
            this.dockContainer.Controls.Add(this.notesWindow);
            this.dockContainer.Dock = System.Windows.Forms.DockStyle.Left;
            this.dockContainer.LayoutSystem = new TD.SandDock.SplitLayoutSystem(new System.Drawing.SizeF(250F, 400F), System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
            new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(250F, 691.5756F), new TD.SandDock.DockControl[] {
                        this.imageDeviceDockableWindow}, this.imageDeviceDockableWindow),
            new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(250F, 331.4546F), new TD.SandDock.DockControl[] {
                        this.acqWindow}, this.acqWindow),
            new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(250F, 269.6866F), new TD.SandDock.DockControl[] {
                        this.onlineStatDockableWindow}, this.onlineStatDockableWindow),
            new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(250F, 228.5479F), new TD.SandDock.DockControl[] {
                        this.controlWindow}, this.controlWindow),
            new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(250F, 356.7206F), new TD.SandDock.DockControl[] {
                        this.notesWindow}, this.notesWindow)});
            this.dockContainer.Location = new System.Drawing.Point(0, 0);
            this.dockContainer.Manager = this.sandDockManager;
            this.dockContainer.Name = "dockContainer";
            this.dockContainer.Size = new System.Drawing.Size(332, 837);
            this.dockContainer.TabIndex = 2;
            // 
            // imageDeviceDockableWindow
            // 
            this.imageDeviceDockableWindow.AllowClose = false;
            this.imageDeviceDockableWindow.BackColor = System.Drawing.Color.GhostWhite;
            this.imageDeviceDockableWindow.Controls.Add(this.colorScaleImage);
            this.imageDeviceDockableWindow.Controls.Add(this.deviceImage);
            imageDeviceDockingRules.AllowDockBottom = false;
            imageDeviceDockingRules.AllowDockLeft = true;
            imageDeviceDockingRules.AllowDockRight = false;
            imageDeviceDockingRules.AllowDockTop = false;
            imageDeviceDockingRules.AllowFloat = false;
            imageDeviceDockingRules.AllowTab = false;
            this.imageDeviceDockableWindow.DockingRules = imageDeviceDockingRules;
            imageDeviceDockableWindow.Guid = new System.Guid("9821329f-ed68-4c52-86ee-1a6a5651100b");
            this.imageDeviceDockableWindow.Location = new System.Drawing.Point(0, 23);
            this.imageDeviceDockableWindow.Name = "imageDeviceDockableWindow";
            this.imageDeviceDockableWindow.ShowOptions = false;
            this.imageDeviceDockableWindow.Size = new System.Drawing.Size(328, 255);
            this.imageDeviceDockableWindow.TabIndex = 0;
            this.imageDeviceDockableWindow.Text = "Camera View";
            this.imageDeviceDockableWindow.SizeChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // colorScaleImage
            // 
            this.colorScaleImage.ColorScale = CybeNix.Common.ColorScales.BlueGreenYellowRed;
            this.colorScaleImage.ExpFactor = 50;
            this.colorScaleImage.IsExpScale = false;
            this.colorScaleImage.Location = new System.Drawing.Point(0, 360);
            this.colorScaleImage.Margin = new System.Windows.Forms.Padding(4);
            this.colorScaleImage.MaximumScaleValue = 0;
            this.colorScaleImage.MinimumScaleValue = 0;
            this.colorScaleImage.MinimumSize = new System.Drawing.Size(22, 0);
            this.colorScaleImage.Name = "colorScaleImage";
            this.colorScaleImage.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.colorScaleImage.ShowCutomizationButton = true;
            this.colorScaleImage.Size = new System.Drawing.Size(340, 8);
            this.colorScaleImage.TabIndex = 16;
            // 
            // deviceImage
            // 
            this.deviceImage.ChannelLabelingConvention = CybeNix.Common.ChLabelingConventions.None;
            this.deviceImage.ChannelsNumbersMapping = CybeNix.GUI.UserControls.DeviceImage.ChannelsNumbersMappings.UserDefined;
            this.deviceImage.ChSelectionMode = CybeNix.GUI.UserControls.DeviceImage.ChannelSelectionMode.Full;
            this.deviceImage.ChsSelectionCustomRank = 2;
            this.deviceImage.ClusterDefinitionMode = CybeNix.GUI.UserControls.DeviceImage.ClusterDefinitionModes.Free;
            this.deviceImage.Clusters = new CybeNix.Common.ICluster[0];
            colorDef.ExpFactor = 50;
            colorDef.IsExp = false;
            this.deviceImage.ColorDef = colorDef;
            this.deviceImage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.deviceImage.EdgesDrawn = false;
            this.deviceImage.Highlight2ChColor = System.Drawing.Color.Yellow;
            this.deviceImage.HighlightChColor = System.Drawing.Color.Yellow;
            this.deviceImage.HighlightZOrderAboveSelection = true;
            this.deviceImage.Location = new System.Drawing.Point(0, 0);
            this.deviceImage.Margin = new System.Windows.Forms.Padding(4);
            this.deviceImage.MaximumDisplayedValue = 0;
            this.deviceImage.MinimumDisplayedValue = 0;
            this.deviceImage.Name = "deviceImage";
            this.deviceImage.NumberOfColumns = 8;
            this.deviceImage.NumberOfRows = 8;
            this.deviceImage.Size = new System.Drawing.Size(377, 381);
            this.deviceImage.TabIndex = 15;
            this.deviceImage.UserMode = CybeNix.GUI.UserControls.DeviceImage.UserModes.ChannelValuesDisplay;
            // 
            // onlineStatDockableWindow
            // 
            this.onlineStatDockableWindow.AllowClose = false;
            this.onlineStatDockableWindow.Controls.Add(this.calibrationTrackBar);
            this.onlineStatDockableWindow.Controls.Add(this.debugLabel);
            this.onlineStatDockableWindow.Controls.Add(this.valueTextBox);
            this.onlineStatDockableWindow.Controls.Add(this.onlineStatAgSatLabel);
            onlineStatDockableWindow.Guid = new System.Guid("68e69ee0-fa0b-4a2b-a5ab-e4ffa80c7a82");
            this.onlineStatDockableWindow.Location = new System.Drawing.Point(0, 478);
            this.onlineStatDockableWindow.Name = "onlineStatDockableWindow";
            this.onlineStatDockableWindow.ShowOptions = false;
            this.onlineStatDockableWindow.Size = new System.Drawing.Size(328, 71);
            this.onlineStatDockableWindow.TabIndex = 0;
            this.onlineStatDockableWindow.Text = "Online Statistics";
            // 
            // calibrationTrackBar
            // 
            this.calibrationTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.calibrationTrackBar.AutoSize = false;
            this.calibrationTrackBar.Location = new System.Drawing.Point(7, 36);
            this.calibrationTrackBar.Maximum = 1000;
            this.calibrationTrackBar.Name = "calibrationTrackBar";
            this.calibrationTrackBar.Size = new System.Drawing.Size(318, 24);
            this.calibrationTrackBar.TabIndex = 9;
            this.calibrationTrackBar.TickFrequency = 10;
            this.calibrationTrackBar.Scroll += new System.EventHandler(this.OnBiasScrollChanged);
            // 
            // onlineStatOffsetLabel
            // 
            this.debugLabel.AutoSize = true;
            this.debugLabel.Location = new System.Drawing.Point(219, 13);
            this.debugLabel.Name = "onlineStatOffsetLabel";
            this.debugLabel.Size = new System.Drawing.Size(35, 13);
            this.debugLabel.TabIndex = 8;
            this.debugLabel.Text = "Offset";
            // 
            // onlineStatAvgSatTextBox
            // 
            this.valueTextBox.Location = new System.Drawing.Point(147, 10);
            this.valueTextBox.Name = "onlineStatAvgSatTextBox";
            this.valueTextBox.ReadOnly = true;
            this.valueTextBox.Size = new System.Drawing.Size(66, 20);
            this.valueTextBox.TabIndex = 7;
            // 
            // onlineStatAgSatLabel
            // 
            this.onlineStatAgSatLabel.AutoSize = true;
            this.onlineStatAgSatLabel.Location = new System.Drawing.Point(4, 13);
            this.onlineStatAgSatLabel.Name = "onlineStatAgSatLabel";
            this.onlineStatAgSatLabel.Size = new System.Drawing.Size(137, 13);
            this.onlineStatAgSatLabel.TabIndex = 4;
            this.onlineStatAgSatLabel.Text = "BioChip average saturation:";
            // 
            // tempControlDockableWindow
            // 
            this.controlWindow.AllowClose = false;
            this.controlWindow.Controls.Add(this.controlPanel);
            this.controlWindow.Controls.Add(this.tempOnOffCheckBox);
            this.controlWindow.FloatingSize = new System.Drawing.Size(270, 30);
            controlWindow.Guid = new System.Guid("8972fb60-1c31-4720-9437-a1a981f2750c");
            this.controlWindow.Location = new System.Drawing.Point(0, 600);
            this.controlWindow.Name = "tempControlDockableWindow";
            this.controlWindow.ShowOptions = false;
            this.controlWindow.Size = new System.Drawing.Size(328, 53);
            this.controlWindow.TabIndex = 0;
            this.controlWindow.Text = "Temperature Control";
            // 
            // tempPanel
            // 
            this.controlPanel.Controls.Add(this.dynamicPictureBox);
            this.controlPanel.Controls.Add(this.debugTextBox);
            this.controlPanel.Controls.Add(this.TemperatureInput);
            this.controlPanel.Controls.Add(this.tempLabel);
            this.controlPanel.Location = new System.Drawing.Point(70, 3);
            this.controlPanel.Name = "tempPanel";
            this.controlPanel.Size = new System.Drawing.Size(200, 27);
            this.controlPanel.TabIndex = 0;
            // 
            // tempStatusDynamicPictureBox
            // 
            this.dynamicPictureBox.Cycling = false;
            this.dynamicPictureBox.DisabledImgIdx = -1;
            this.dynamicPictureBox.DisabledImgKey = "";
            this.dynamicPictureBox.ImageList = null;
            this.dynamicPictureBox.Interval = 500;
            this.dynamicPictureBox.Location = new System.Drawing.Point(60, 4);
            this.dynamicPictureBox.Name = "tempStatusDynamicPictureBox";
            this.dynamicPictureBox.Size = new System.Drawing.Size(18, 18);
            this.dynamicPictureBox.StaticImgIdx = -1;
            this.dynamicPictureBox.StaticImgKey = "";
            this.dynamicPictureBox.TabIndex = 6;
            this.dynamicPictureBox.TabStop = false;
            // 
            // currentTempTextBox
            // 
            this.debugTextBox.Location = new System.Drawing.Point(3, 3);
            this.debugTextBox.Name = "currentTempTextBox";
            this.debugTextBox.ReadOnly = true;
            this.debugTextBox.Size = new System.Drawing.Size(41, 20);
            this.debugTextBox.TabIndex = 1;
            // 
            // setTempNumericUpDown
            // 
            this.TemperatureInput.DecimalPlaces = 1;
            this.TemperatureInput.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.TemperatureInput.Location = new System.Drawing.Point(135, 4);
            this.TemperatureInput.Maximum = new decimal(new int[] {
            40,
            0,
            0,
            0});
            this.TemperatureInput.Minimum = new decimal(new int[] {
            28,
            0,
            0,
            0});
            this.TemperatureInput.Name = "setTempNumericUpDown";
            this.TemperatureInput.Size = new System.Drawing.Size(53, 20);
            this.TemperatureInput.TabIndex = 2;
            this.TemperatureInput.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.TemperatureInput.ValueChanged += new System.EventHandler(this.StartBackgroundTask);
            // 
            // tempLabel
            // 
            this.tempLabel.AutoSize = true;
            this.tempLabel.Location = new System.Drawing.Point(83, 6);
            this.tempLabel.Name = "tempLabel";
            this.tempLabel.Size = new System.Drawing.Size(46, 13);
            this.tempLabel.TabIndex = 4;
            this.tempLabel.Text = "Set [°C]:";
            // 
            // tempOnOffCheckBox
            // 
            this.tempOnOffCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.tempOnOffCheckBox.Location = new System.Drawing.Point(3, 4);
            this.tempOnOffCheckBox.Name = "tempOnOffCheckBox";
            this.tempOnOffCheckBox.Size = new System.Drawing.Size(53, 23);
            this.tempOnOffCheckBox.TabIndex = 0;
            this.tempOnOffCheckBox.Text = "Off";
            this.tempOnOffCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tempOnOffCheckBox.UseVisualStyleBackColor = true;
            this.tempOnOffCheckBox.CheckedChanged += new System.EventHandler(this.OnTemperatureControlToggled);
            this.tempOnOffCheckBox.EnabledChanged += new System.EventHandler(this.OnTemperatureControlToggled);
            // 
            // notesDockableWindow
            // 
            this.notesWindow.AllowClose = false;
            notesWindow.Guid = new System.Guid("3684357b-28e9-4e16-98cb-cf2feb380415");
            this.notesWindow.Location = new System.Drawing.Point(0, 704);
            this.notesWindow.Name = "notesDockableWindow";
            this.notesWindow.Size = new System.Drawing.Size(328, 109);
            this.notesWindow.TabIndex = 0;
            this.notesWindow.Text = "Experiment Notes";
            // 
            // commentsContextMenuStrip
            // 
            this.commentsContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CheckableMenuItem,
            this.addFieldToolStripMenuItem,
            this.renameFieldToolStripMenuItem,
            this.removeMenuItem});
            this.commentsContextMenuStrip.Name = "commentsContextMenuStrip";
            this.commentsContextMenuStrip.Size = new System.Drawing.Size(155, 92);
            this.commentsContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.OnNotesMenuOpening);
            // 
            // lockedToolStripMenuItem
            // 
            this.CheckableMenuItem.CheckOnClick = true;
            this.CheckableMenuItem.Name = "lockedToolStripMenuItem";
            this.CheckableMenuItem.Size = new System.Drawing.Size(154, 22);
            this.CheckableMenuItem.Text = "Locked";
            this.CheckableMenuItem.CheckedChanged += new System.EventHandler(this.SetNotesReadOnly);
            // 
            // addFieldToolStripMenuItem
            // 
            this.addFieldToolStripMenuItem.Name = "addFieldToolStripMenuItem";
            this.addFieldToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.addFieldToolStripMenuItem.Text = "Add Field...";
            this.addFieldToolStripMenuItem.Click += new System.EventHandler(this.OnAddNoteFieldClick);
            // 
            // renameFieldToolStripMenuItem
            // 
            this.renameFieldToolStripMenuItem.Name = "renameFieldToolStripMenuItem";
            this.renameFieldToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.renameFieldToolStripMenuItem.Text = "Rename Field...";
            this.renameFieldToolStripMenuItem.Click += new System.EventHandler(this.OnRenameNoteFieldClick);
            // 
            // deleteFieldToolStripMenuItem
            // 
            this.removeMenuItem.Name = "deleteFieldToolStripMenuItem";
            this.removeMenuItem.Size = new System.Drawing.Size(154, 22);
            this.removeMenuItem.Text = "Delete Field...";
            this.removeMenuItem.Click += new System.EventHandler(this.OnDeleteNoteClicked);
            // 
            // rawPanel
            // 
            this.graphsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphsPanel.Location = new System.Drawing.Point(332, 87);
            this.graphsPanel.Name = "rawPanel";
            this.graphsPanel.Size = new System.Drawing.Size(881, 750);
            this.graphsPanel.TabIndex = 3;
            this.graphsPanel.SizeChanged += new System.EventHandler(this.OnGraphsResize);
            // 
            // replayerControlsDockableWindow
            // 
            this.recRepDockWindow.AllowClose = false;
            this.recRepDockWindow.BackColor = System.Drawing.Color.White;
            this.recRepDockWindow.Controls.Add(this.loopCheckBox);
            this.recRepDockWindow.Controls.Add(this.speedLabel);
            this.recRepDockWindow.Controls.Add(this.dataStreamPositionLabel);
            this.recRepDockWindow.Controls.Add(this.dataStreamEndLabel);
            this.recRepDockWindow.Controls.Add(this.dataStreamStartLabel);
            this.recRepDockWindow.Controls.Add(this.speedTrackBar);
            this.recRepDockWindow.Controls.Add(this.frameTrackBar);
            replayerDockingRules.AllowDockBottom = true;
            replayerDockingRules.AllowDockLeft = false;
            replayerDockingRules.AllowDockRight = false;
            replayerDockingRules.AllowDockTop = true;
            replayerDockingRules.AllowFloat = false;
            replayerDockingRules.AllowTab = false;
            this.recRepDockWindow.DockingRules = replayerDockingRules;
            recRepDockWindow.Guid = new System.Guid("1c921bbf-9195-4161-9f72-8522a266e497");
            this.recRepDockWindow.Location = new System.Drawing.Point(0, 0);
            this.recRepDockWindow.Name = "replayerControlsDockableWindow";
            this.recRepDockWindow.ShowOptions = false;
            this.recRepDockWindow.Size = new System.Drawing.Size(939, 56);
            this.recRepDockWindow.TabIndex = 0;
            this.recRepDockWindow.Text = "Replayer Controls";
            this.recRepDockWindow.SizeChanged += new System.EventHandler(this.LayoutControls);
            // 
            // loopCheckBox
            // 
            this.loopCheckBox.AutoSize = true;
            this.loopCheckBox.Location = new System.Drawing.Point(861, 15);
            this.loopCheckBox.Name = "loopCheckBox";
            this.loopCheckBox.Size = new System.Drawing.Size(50, 17);
            this.loopCheckBox.TabIndex = 13;
            this.loopCheckBox.Text = "Loop";
            this.loopCheckBox.UseVisualStyleBackColor = true;
            // 
            // speedLabel
            // 
            this.speedLabel.AutoSize = true;
            this.speedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.speedLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.speedLabel.Location = new System.Drawing.Point(36, 41);
            this.speedLabel.Name = "speedLabel";
            this.speedLabel.Size = new System.Drawing.Size(38, 13);
            this.speedLabel.TabIndex = 12;
            this.speedLabel.Text = "Speed";
            // 
            // dataStreamPositionLabel
            // 
            this.dataStreamPositionLabel.AutoSize = true;
            this.dataStreamPositionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataStreamPositionLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.dataStreamPositionLabel.Location = new System.Drawing.Point(428, 41);
            this.dataStreamPositionLabel.Name = "dataStreamPositionLabel";
            this.dataStreamPositionLabel.Size = new System.Drawing.Size(106, 13);
            this.dataStreamPositionLabel.TabIndex = 11;
            this.dataStreamPositionLabel.Text = "Data Stream Position";
            // 
            // dataStreamEndLabel
            // 
            this.dataStreamEndLabel.AutoSize = true;
            this.dataStreamEndLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataStreamEndLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.dataStreamEndLabel.Location = new System.Drawing.Point(834, 41);
            this.dataStreamEndLabel.Name = "dataStreamEndLabel";
            this.dataStreamEndLabel.Size = new System.Drawing.Size(13, 13);
            this.dataStreamEndLabel.TabIndex = 10;
            this.dataStreamEndLabel.Text = "0";
            // 
            // dataStreamStartLabel
            // 
            this.dataStreamStartLabel.AutoSize = true;
            this.dataStreamStartLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataStreamStartLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.dataStreamStartLabel.Location = new System.Drawing.Point(117, 41);
            this.dataStreamStartLabel.Name = "dataStreamStartLabel";
            this.dataStreamStartLabel.Size = new System.Drawing.Size(13, 13);
            this.dataStreamStartLabel.TabIndex = 9;
            this.dataStreamStartLabel.Text = "0";
            // 
            // speedTrackBar
            // 
            this.speedTrackBar.BackColor = System.Drawing.Color.White;
            this.speedTrackBar.Location = new System.Drawing.Point(4, 3);
            this.speedTrackBar.Maximum = 250;
            this.speedTrackBar.Minimum = -250;
            this.speedTrackBar.MinimumSize = new System.Drawing.Size(50, 0);
            this.speedTrackBar.Name = "speedTrackBar";
            this.speedTrackBar.Size = new System.Drawing.Size(100, 45);
            this.speedTrackBar.TabIndex = 8;
            this.speedTrackBar.TickFrequency = 50;
            this.speedTrackBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.speedTrackBar.Scroll += new System.EventHandler(this.SnapSpeedSlider);
            this.speedTrackBar.ValueChanged += new System.EventHandler(this.OnSpeedSliderChanged);
            this.speedTrackBar.MouseLeave += new System.EventHandler(this.OnSpeedSliderLeave);
            // 
            // dataStreamTrackBar
            // 
            this.frameTrackBar.BackColor = System.Drawing.Color.White;
            this.frameTrackBar.LargeChange = 1000;
            this.frameTrackBar.Location = new System.Drawing.Point(110, 3);
            this.frameTrackBar.Name = "dataStreamTrackBar";
            this.frameTrackBar.Size = new System.Drawing.Size(744, 45);
            this.frameTrackBar.SmallChange = 10;
            this.frameTrackBar.TabIndex = 7;
            this.frameTrackBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.frameTrackBar.ValueChanged += new System.EventHandler(this.OnFrameSliderChanged);
            this.frameTrackBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnFrameSliderMouseDown);
            this.frameTrackBar.MouseLeave += new System.EventHandler(this.OnFrameSliderLeave);
            this.frameTrackBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnFrameSliderMouseMove);
            this.frameTrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnFrameSliderMouseUp);
            // 
            // dockContainer1
            // 
            this.trackDockContainer.ContentSize = 83;
            this.trackDockContainer.Controls.Add(this.recRepDockWindow);
            this.trackDockContainer.Controls.Add(this.protocolDockWindow);
            this.trackDockContainer.Dock = System.Windows.Forms.DockStyle.Top;
            this.trackDockContainer.LayoutSystem = new TD.SandDock.SplitLayoutSystem(new System.Drawing.SizeF(250F, 400F), System.Windows.Forms.Orientation.Vertical, new TD.SandDock.LayoutSystemBase[] {
            new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(250F, 400F), new TD.SandDock.DockControl[] {
                        this.recRepDockWindow,
                        this.protocolDockWindow}, this.protocolDockWindow)});
            this.trackDockContainer.Location = new System.Drawing.Point(332, 0);
            this.trackDockContainer.Manager = this.sandDockManager;
            this.trackDockContainer.Name = "dockContainer1";
            this.trackDockContainer.Size = new System.Drawing.Size(881, 87);
            this.trackDockContainer.TabIndex = 4;
            // 
            // recordingProtocolDockableWindow
            // 
            this.protocolDockWindow.Controls.Add(this.acqProtocolControl);
            protocolDockingRules.AllowDockBottom = true;
            protocolDockingRules.AllowDockLeft = false;
            protocolDockingRules.AllowDockRight = false;
            protocolDockingRules.AllowDockTop = true;
            protocolDockingRules.AllowFloat = false;
            protocolDockingRules.AllowTab = false;
            this.protocolDockWindow.DockingRules = protocolDockingRules;
            protocolDockWindow.Guid = new System.Guid("add00d66-b36b-45bf-9bd1-40ed07f4f6ec");
            this.protocolDockWindow.Location = new System.Drawing.Point(0, 23);
            this.protocolDockWindow.Name = "recordingProtocolDockableWindow";
            this.protocolDockWindow.Size = new System.Drawing.Size(881, 36);
            this.protocolDockWindow.TabIndex = 0;
            this.protocolDockWindow.Text = "Recording Protocol";
            // 
            // acqProtocolControl
            // 
            this.acqProtocolControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.acqProtocolControl.BarCursorColor = System.Drawing.Color.Crimson;
            this.acqProtocolControl.Location = new System.Drawing.Point(6, 3);
            this.acqProtocolControl.MinimumSize = new System.Drawing.Size(100, 25);
            this.acqProtocolControl.Name = "acqProtocolControl";
            this.acqProtocolControl.OnlineMode = false;
            this.acqProtocolControl.PauseColor = System.Drawing.Color.LightGray;
            this.acqProtocolControl.RecordingColor = System.Drawing.Color.DeepSkyBlue;
            this.acqProtocolControl.Size = new System.Drawing.Size(872, 25);
            this.acqProtocolControl.TabIndex = 0;
            this.acqProtocolControl.Value = null;
            // 
            // settingsContextMenuStrip1
            // 
            this.settingsContextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.testModeToolStripMenuItem,
            this.onlineStatisticsToolStripMenuItem});
            this.settingsContextMenuStrip1.Name = "commentsContextMenuStrip";
            this.settingsContextMenuStrip1.Size = new System.Drawing.Size(159, 48);
            // 
            // testModeToolStripMenuItem
            // 
            this.testModeToolStripMenuItem.CheckOnClick = true;
            this.testModeToolStripMenuItem.Name = "testModeToolStripMenuItem";
            this.testModeToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.testModeToolStripMenuItem.Text = "Test Mode";
            this.testModeToolStripMenuItem.CheckedChanged += new System.EventHandler(this.OnTestModeToggled);
            // 
            // onlineStatisticsToolStripMenuItem
            // 
            this.onlineStatisticsToolStripMenuItem.CheckOnClick = true;
            this.onlineStatisticsToolStripMenuItem.Name = "onlineStatisticsToolStripMenuItem";
            this.onlineStatisticsToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.onlineStatisticsToolStripMenuItem.Text = "Online Statistics";
            this.onlineStatisticsToolStripMenuItem.CheckedChanged += new System.EventHandler(this.OnOnlineStatisticsToggled);
            // 
            // RecRepControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.graphsPanel);
            this.Controls.Add(this.trackDockContainer);
            this.Controls.Add(this.dockContainer);
            this.Name = "RecRepControl";
            this.Size = new System.Drawing.Size(1213, 837);
            this.VisibleChanged += new System.EventHandler(this.OnVisibleChanged);
            this.acqWindow.ResumeLayout(false);
            this.timingsGroupBox.ResumeLayout(false);
            this.timingsGroupBox.PerformLayout();
            this.controlsGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.waitPictureBox)).EndInit();
            this.dockContainer.ResumeLayout(false);
            this.imageDeviceDockableWindow.ResumeLayout(false);
            this.onlineStatDockableWindow.ResumeLayout(false);
            this.onlineStatDockableWindow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.calibrationTrackBar)).EndInit();
            this.controlWindow.ResumeLayout(false);
            this.controlPanel.ResumeLayout(false);
            this.controlPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dynamicPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TemperatureInput)).EndInit();
            this.commentsContextMenuStrip.ResumeLayout(false);
            this.recRepDockWindow.ResumeLayout(false);
            this.recRepDockWindow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.speedTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.frameTrackBar)).EndInit();
            this.trackDockContainer.ResumeLayout(false);
            this.protocolDockWindow.ResumeLayout(false);
            this.settingsContextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
