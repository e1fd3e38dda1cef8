namespace CybeNix.GUI.Forms
{
    partial class ExportResultsForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.runButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.outputGroup = new System.Windows.Forms.GroupBox();
            this.intervalsCheck = new System.Windows.Forms.CheckBox();
            this.groupChsCheck = new System.Windows.Forms.CheckBox();
            this.defineIntervalsButton = new System.Windows.Forms.Button();
            this.folderLabel = new System.Windows.Forms.Label();
            this.formatCombo = new System.Windows.Forms.ComboBox();
            this.selectChsCheck = new System.Windows.Forms.CheckBox();
            this.selectChsButton = new System.Windows.Forms.Button();
            this.namingHintLabel = new System.Windows.Forms.Label();
            this.namingCombo2 = new System.Windows.Forms.ComboBox();
            this.namingCombo1 = new System.Windows.Forms.ComboBox();
            this.fileNamingLabel = new System.Windows.Forms.Label();
            this.examplePathLabel = new System.Windows.Forms.Label();
            this.browseButton = new System.Windows.Forms.Button();
            this.destLabel = new System.Windows.Forms.Label();
            this.destFolderBox = new System.Windows.Forms.TextBox();
            this.layoutGroup = new System.Windows.Forms.GroupBox();
            this.pathModeGroup = new System.Windows.Forms.GroupBox();
            this.locateButton = new System.Windows.Forms.Button();
            this.groupedHintLabel = new System.Windows.Forms.Label();
            this.namingLabel1 = new System.Windows.Forms.Label();
            this.flatRadio = new System.Windows.Forms.RadioButton();
            this.organizeRadio = new System.Windows.Forms.RadioButton();
            this.namingInsertButton = new System.Windows.Forms.Button();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.tsOptionsPanel = new System.Windows.Forms.Panel();
            this.tsMethodRadio1 = new System.Windows.Forms.RadioButton();
            this.tsMethodRadio2 = new System.Windows.Forms.RadioButton();
            this.chsLabel = new System.Windows.Forms.Label();
            this.removeAllButton = new System.Windows.Forms.Button();
            this.removeSelectedButton = new System.Windows.Forms.Button();
            this.addAllButton = new System.Windows.Forms.Button();
            this.addSelectedButton = new System.Windows.Forms.Button();
            this.selectedList = new System.Windows.Forms.ListBox();
            this.availableList = new System.Windows.Forms.ListBox();
            this.optionsPanel = new System.Windows.Forms.Panel();
            this.spikeLabel3 = new System.Windows.Forms.Label();
            this.spikeLabel2 = new System.Windows.Forms.Label();
            this.spikeLabel1 = new System.Windows.Forms.Label();
            this.spikeOptionsGroup = new System.Windows.Forms.GroupBox();
            this.insertMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.insertMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.insertMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.insertMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.insertMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.wfOptionsPanel = new System.Windows.Forms.Panel();
            this.spikeWaveformPanel = new System.Windows.Forms.Panel();
            this.channelModeLabel = new System.Windows.Forms.Label();
            this.wfMethodRadio1 = new System.Windows.Forms.RadioButton();
            this.wfMethodRadio2 = new System.Windows.Forms.RadioButton();
            this.wfLabel = new System.Windows.Forms.Label();
            this.preWidthBox = new System.Windows.Forms.NumericUpDown();
            this.postWidthLabel = new System.Windows.Forms.Label();
            this.widthLabel = new System.Windows.Forms.Label();
            this.postWidthBox = new System.Windows.Forms.NumericUpDown();
            this.postFramesLabel = new System.Windows.Forms.Label();
            this.preFramesLabel = new System.Windows.Forms.Label();
            this.preFramesBox = new System.Windows.Forms.TextBox();
            this.postFramesBox = new System.Windows.Forms.TextBox();
            this.preWidthLabel = new System.Windows.Forms.Label();
            this.outputGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.insertMenu.SuspendLayout();
            this.layoutGroup.SuspendLayout();
            this.pathModeGroup.SuspendLayout();
            this.tsOptionsPanel.SuspendLayout();
            this.spikeOptionsGroup.SuspendLayout();
            this.wfOptionsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.preWidthBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.postWidthBox)).BeginInit();
            this.spikeWaveformPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // runButton
            // 
            this.runButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.runButton.Location = new System.Drawing.Point(420, 495);
            this.runButton.Name = "cancelButton";
            this.runButton.Size = new System.Drawing.Size(75, 23);
            this.runButton.TabIndex = 20;
            this.runButton.Text = "Cancel";
            this.runButton.UseVisualStyleBackColor = true;
            this.runButton.Click += new System.EventHandler(this.OnCloseClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(501, 495);
            this.cancelButton.Name = "exportButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 19;
            this.cancelButton.Text = "Export";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.GoBtn_Click);
            // 
            // outputGroup
            // 
            this.outputGroup.Controls.Add(this.intervalsCheck);
            this.outputGroup.Controls.Add(this.groupChsCheck);
            this.outputGroup.Controls.Add(this.defineIntervalsButton);
            this.outputGroup.Controls.Add(this.folderLabel);
            this.outputGroup.Controls.Add(this.formatCombo);
            this.outputGroup.Controls.Add(this.selectChsCheck);
            this.outputGroup.Controls.Add(this.selectChsButton);
            this.outputGroup.Location = new System.Drawing.Point(12, 12);
            this.outputGroup.Name = "optionGroupBox";
            this.outputGroup.Size = new System.Drawing.Size(564, 77);
            this.outputGroup.TabIndex = 18;
            this.outputGroup.TabStop = false;
            this.outputGroup.Text = "Exporting Options";
            // 
            // intervalsCheck
            // 
            this.intervalsCheck.AutoSize = true;
            this.intervalsCheck.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.intervalsCheck.Location = new System.Drawing.Point(250, 53);
            this.intervalsCheck.Name = "limitToTimeIntervalsCheckBox";
            this.intervalsCheck.Size = new System.Drawing.Size(175, 17);
            this.intervalsCheck.TabIndex = 43;
            this.intervalsCheck.Text = "Export a subset of time intervals";
            this.intervalsCheck.UseVisualStyleBackColor = true;
            this.intervalsCheck.CheckedChanged += new System.EventHandler(this.OnIntervalsCheckChanged);
            // 
            // groupChsCheck
            // 
            this.groupChsCheck.AutoSize = true;
            this.groupChsCheck.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupChsCheck.Location = new System.Drawing.Point(10, 53);
            this.groupChsCheck.Name = "groupDataCheckBox";
            this.groupChsCheck.Size = new System.Drawing.Size(209, 17);
            this.groupChsCheck.TabIndex = 42;
            this.groupChsCheck.Text = "Group multi channel data in a single file";
            this.groupChsCheck.UseVisualStyleBackColor = true;
            this.groupChsCheck.CheckedChanged += new System.EventHandler(this.OnGroupChsChanged);
            // 
            // defineIntervalsButton
            // 
            this.defineIntervalsButton.Enabled = false;
            this.defineIntervalsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.defineIntervalsButton.Location = new System.Drawing.Point(431, 49);
            this.defineIntervalsButton.Name = "selectTimeIntervalsButton";
            this.defineIntervalsButton.Size = new System.Drawing.Size(127, 23);
            this.defineIntervalsButton.TabIndex = 12;
            this.defineIntervalsButton.Text = "Select Time Interval(s)...";
            this.defineIntervalsButton.UseVisualStyleBackColor = true;
            this.defineIntervalsButton.Click += new System.EventHandler(this.OpenTimeIntervalsDialog);
            // 
            // folderLabel
            // 
            this.folderLabel.AutoSize = true;
            this.folderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.folderLabel.Location = new System.Drawing.Point(6, 26);
            this.folderLabel.Name = "ExportAsLabel";
            this.folderLabel.Size = new System.Drawing.Size(42, 13);
            this.folderLabel.TabIndex = 4;
            this.folderLabel.Text = "Format:";
            // 
            // formatCombo
            // 
            this.formatCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.formatCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.formatCombo.Location = new System.Drawing.Point(54, 23);
            this.formatCombo.Name = "formatComboBox";
            this.formatCombo.Size = new System.Drawing.Size(160, 21);
            this.formatCombo.TabIndex = 2;
            this.formatCombo.SelectedIndexChanged += new System.EventHandler(this.OnFormatChanged);
            // 
            // selectChsCheck
            // 
            this.selectChsCheck.AutoSize = true;
            this.selectChsCheck.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.selectChsCheck.Location = new System.Drawing.Point(251, 25);
            this.selectChsCheck.Name = "limitToChsCheckBox";
            this.selectChsCheck.Size = new System.Drawing.Size(156, 17);
            this.selectChsCheck.TabIndex = 32;
            this.selectChsCheck.Text = "Export a subset of channels";
            this.selectChsCheck.UseVisualStyleBackColor = true;
            this.selectChsCheck.CheckedChanged += new System.EventHandler(this.OnSelectChsCheckChanged);
            // 
            // selectChsButton
            // 
            this.selectChsButton.Enabled = false;
            this.selectChsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.selectChsButton.Location = new System.Drawing.Point(431, 22);
            this.selectChsButton.Name = "selectChsButton";
            this.selectChsButton.Size = new System.Drawing.Size(127, 21);
            this.selectChsButton.TabIndex = 33;
            this.selectChsButton.Text = "Select Channels...";
            this.selectChsButton.UseVisualStyleBackColor = true;
            this.selectChsButton.Click += new System.EventHandler(this.OpenChsChoosing);
            // 
            // namingHintLabel
            // 
            this.namingHintLabel.AutoSize = true;
            this.namingHintLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.namingHintLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.namingHintLabel.Location = new System.Drawing.Point(434, 54);
            this.namingHintLabel.Name = "resultTagLabel";
            this.namingHintLabel.Size = new System.Drawing.Size(112, 13);
            this.namingHintLabel.TabIndex = 37;
            this.namingHintLabel.Text = "+ Result Short Name +";
            // 
            // namingCombo2
            // 
            this.namingCombo2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.namingCombo2.FormattingEnabled = true;
            this.namingCombo2.Location = new System.Drawing.Point(7, 77);
            this.namingCombo2.Name = "fileNamingPostComboBox";
            this.namingCombo2.Size = new System.Drawing.Size(400, 21);
            this.namingCombo2.TabIndex = 36;
            this.namingCombo2.TextChanged += new System.EventHandler(this.OnNamingTextChanged2);
            this.namingCombo2.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnNamingKeyUp2);
            this.namingCombo2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnNamingMouseUp2);
            // 
            // namingCombo1
            // 
            this.namingCombo1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.namingCombo1.FormattingEnabled = true;
            this.namingCombo1.Location = new System.Drawing.Point(7, 50);
            this.namingCombo1.Name = "fileNamingPreComboBox";
            this.namingCombo1.Size = new System.Drawing.Size(400, 21);
            this.namingCombo1.TabIndex = 35;
            this.namingCombo1.TextChanged += new System.EventHandler(this.OnNamingTextChanged1);
            this.namingCombo1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnNamingKeyUp1);
            this.namingCombo1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnNamingMouseUp1);
            // 
            // fileNamingLabel
            // 
            this.fileNamingLabel.AutoSize = true;
            this.fileNamingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fileNamingLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.fileNamingLabel.Location = new System.Drawing.Point(6, 101);
            this.fileNamingLabel.Name = "fileNameExampleLabel";
            this.fileNamingLabel.Size = new System.Drawing.Size(50, 13);
            this.fileNamingLabel.TabIndex = 16;
            this.fileNamingLabel.Text = "Example:";
            // 
            // examplePathLabel
            // 
            this.examplePathLabel.AutoSize = true;
            this.examplePathLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.examplePathLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.examplePathLabel.Location = new System.Drawing.Point(62, 101);
            this.examplePathLabel.Name = "fileNamingExampleLabel";
            this.examplePathLabel.Size = new System.Drawing.Size(76, 13);
            this.examplePathLabel.TabIndex = 17;
            this.examplePathLabel.Text = "Example Label";
            // 
            // chooseDestinationFolderButton
            // 
            this.browseButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.browseButton.Location = new System.Drawing.Point(527, 25);
            this.browseButton.Name = "chooseDestinationFolderButton";
            this.browseButton.Size = new System.Drawing.Size(29, 20);
            this.browseButton.TabIndex = 12;
            this.browseButton.Text = "...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.BrowseDestinationFolder);
            // 
            // destLabel
            // 
            this.destLabel.AutoSize = true;
            this.destLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.destLabel.Location = new System.Drawing.Point(6, 28);
            this.destLabel.Name = "destinationFolderLabel";
            this.destLabel.Size = new System.Drawing.Size(78, 13);
            this.destLabel.TabIndex = 13;
            this.destLabel.Text = "Choose Folder:";
            // 
            // destFolderBox
            // 
            this.destFolderBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.destFolderBox.Location = new System.Drawing.Point(100, 26);
            this.destFolderBox.Name = "destinationFolderPathTextBox";
            this.destFolderBox.Size = new System.Drawing.Size(415, 18);
            this.destFolderBox.TabIndex = 11;
            this.destFolderBox.DoubleClick += new System.EventHandler(this.OnBrowseClick);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // layoutGroup
            // 
            this.layoutGroup.Controls.Add(this.pathModeGroup);
            this.layoutGroup.Controls.Add(this.destFolderBox);
            this.layoutGroup.Controls.Add(this.browseButton);
            this.layoutGroup.Controls.Add(this.destLabel);
            this.layoutGroup.Location = new System.Drawing.Point(12, 313);
            this.layoutGroup.Name = "destinationGroupBox";
            this.layoutGroup.Size = new System.Drawing.Size(564, 176);
            this.layoutGroup.TabIndex = 34;
            this.layoutGroup.TabStop = false;
            this.layoutGroup.Text = "Destination";
            // 
            // pathModeGroup
            // 
            this.pathModeGroup.Controls.Add(this.locateButton);
            this.pathModeGroup.Controls.Add(this.groupedHintLabel);
            this.pathModeGroup.Controls.Add(this.namingLabel1);
            this.pathModeGroup.Controls.Add(this.flatRadio);
            this.pathModeGroup.Controls.Add(this.organizeRadio);
            this.pathModeGroup.Controls.Add(this.namingCombo1);
            this.pathModeGroup.Controls.Add(this.namingInsertButton);
            this.pathModeGroup.Controls.Add(this.fileNamingLabel);
            this.pathModeGroup.Controls.Add(this.namingHintLabel);
            this.pathModeGroup.Controls.Add(this.namingCombo2);
            this.pathModeGroup.Controls.Add(this.examplePathLabel);
            this.pathModeGroup.Location = new System.Drawing.Point(6, 51);
            this.pathModeGroup.Name = "fileNamingGroupBox";
            this.pathModeGroup.Size = new System.Drawing.Size(552, 120);
            this.pathModeGroup.TabIndex = 35;
            this.pathModeGroup.TabStop = false;
            this.pathModeGroup.Text = "File Naming";
            // 
            // locateButton
            // 
            this.locateButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.locateButton.Image = global::CybeNix.Properties.Resources.fwm;
            this.locateButton.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.locateButton.Location = new System.Drawing.Point(407, 76);
            this.locateButton.Name = "fileNamingPostSupportButton";
            this.locateButton.Size = new System.Drawing.Size(22, 22);
            this.locateButton.TabIndex = 42;
            this.locateButton.UseVisualStyleBackColor = true;
            this.locateButton.Click += new System.EventHandler(this.OnInsertMenuOpen);
            // 
            // groupedHintLabel
            // 
            this.groupedHintLabel.AutoSize = true;
            this.groupedHintLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupedHintLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupedHintLabel.Location = new System.Drawing.Point(434, 80);
            this.groupedHintLabel.Name = "chTagLabel";
            this.groupedHintLabel.Size = new System.Drawing.Size(98, 13);
            this.groupedHintLabel.TabIndex = 41;
            this.groupedHintLabel.Text = "+ Channel Identifier";
            // 
            // namingLabel1
            // 
            this.namingLabel1.AutoSize = true;
            this.namingLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.namingLabel1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.namingLabel1.Location = new System.Drawing.Point(6, 54);
            this.namingLabel1.Name = "resultFolderLabel";
            this.namingLabel1.Size = new System.Drawing.Size(90, 13);
            this.namingLabel1.TabIndex = 40;
            this.namingLabel1.Text = "...\\Result Name\\ +";
            // 
            // flatRadio
            // 
            this.flatRadio.AutoSize = true;
            this.flatRadio.Location = new System.Drawing.Point(264, 20);
            this.flatRadio.Name = "fileNamingUseTagsRadioButton";
            this.flatRadio.Size = new System.Drawing.Size(282, 17);
            this.flatRadio.TabIndex = 39;
            this.flatRadio.TabStop = true;
            this.flatRadio.Text = "Export different results using different tags in file names";
            this.flatRadio.UseVisualStyleBackColor = true;
            // 
            // organizeRadio
            // 
            this.organizeRadio.AutoSize = true;
            this.organizeRadio.Location = new System.Drawing.Point(7, 20);
            this.organizeRadio.Name = "fileNamingUseFoldersRadioButton";
            this.organizeRadio.Size = new System.Drawing.Size(224, 17);
            this.organizeRadio.TabIndex = 38;
            this.organizeRadio.TabStop = true;
            this.organizeRadio.Text = "Export different results in separeted folders";
            this.organizeRadio.UseVisualStyleBackColor = true;
            this.organizeRadio.CheckedChanged += new System.EventHandler(this.OnOrganizeFoldersChanged);
            // 
            // namingInsertButton
            // 
            this.namingInsertButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.namingInsertButton.Image = global::CybeNix.Properties.Resources.fwm;
            this.namingInsertButton.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.namingInsertButton.Location = new System.Drawing.Point(407, 49);
            this.namingInsertButton.Name = "fileNamingPreSupportButton";
            this.namingInsertButton.Size = new System.Drawing.Size(22, 22);
            this.namingInsertButton.TabIndex = 34;
            this.namingInsertButton.UseVisualStyleBackColor = true;
            this.namingInsertButton.Click += new System.EventHandler(this.OnInsertMenuOpen);
            // 
            // tsOptionsPanel
            // 
            this.tsOptionsPanel.Controls.Add(this.tsMethodRadio1);
            this.tsOptionsPanel.Controls.Add(this.tsMethodRadio2);
            this.tsOptionsPanel.Controls.Add(this.chsLabel);
            this.tsOptionsPanel.Location = new System.Drawing.Point(582, 133);
            this.tsOptionsPanel.Name = "spkTsMatOptionsPanel";
            this.tsOptionsPanel.Size = new System.Drawing.Size(213, 173);
            this.tsOptionsPanel.TabIndex = 39;
            // 
            // tsMethodRadio1
            // 
            this.tsMethodRadio1.AutoSize = true;
            this.tsMethodRadio1.Location = new System.Drawing.Point(51, 33);
            this.tsMethodRadio1.Name = "spkTsFullMatrixRadioButton";
            this.tsMethodRadio1.Size = new System.Drawing.Size(99, 17);
            this.tsMethodRadio1.TabIndex = 5;
            this.tsMethodRadio1.TabStop = true;
            this.tsMethodRadio1.Text = "Full 3-dim matrix";
            this.tsMethodRadio1.UseVisualStyleBackColor = true;
            // 
            // tsMethodRadio2
            // 
            this.tsMethodRadio2.AutoSize = true;
            this.tsMethodRadio2.Location = new System.Drawing.Point(51, 10);
            this.tsMethodRadio2.Name = "spkTsSparseArrayRadioButton";
            this.tsMethodRadio2.Size = new System.Drawing.Size(147, 17);
            this.tsMethodRadio2.TabIndex = 4;
            this.tsMethodRadio2.TabStop = true;
            this.tsMethodRadio2.Text = "Per-channel sparse arrays";
            this.tsMethodRadio2.UseVisualStyleBackColor = true;
            this.tsMethodRadio2.CheckedChanged += new System.EventHandler(this.OnTsMethodChanged);
            // 
            // chsLabel
            // 
            this.chsLabel.AutoSize = true;
            this.chsLabel.Location = new System.Drawing.Point(3, 12);
            this.chsLabel.Name = "spkTsOutputFormatLabel";
            this.chsLabel.Size = new System.Drawing.Size(42, 13);
            this.chsLabel.TabIndex = 0;
            this.chsLabel.Text = "Output:";
            // 
            // removeAllButton
            // 
            this.removeAllButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.removeAllButton.Location = new System.Drawing.Point(146, 103);
            this.removeAllButton.Name = "addAllItemsButton";
            this.removeAllButton.Size = new System.Drawing.Size(57, 23);
            this.removeAllButton.TabIndex = 8;
            this.removeAllButton.Text = "Add All";
            this.removeAllButton.UseVisualStyleBackColor = true;
            this.removeAllButton.Click += new System.EventHandler(this.OnAddAll);
            // 
            // removeSelectedButton
            // 
            this.removeSelectedButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.removeSelectedButton.Location = new System.Drawing.Point(146, 74);
            this.removeSelectedButton.Name = "addItemButton";
            this.removeSelectedButton.Size = new System.Drawing.Size(57, 23);
            this.removeSelectedButton.TabIndex = 7;
            this.removeSelectedButton.Text = "Add  >>";
            this.removeSelectedButton.UseVisualStyleBackColor = true;
            this.removeSelectedButton.Click += new System.EventHandler(this.OnAddSelected);
            // 
            // addAllButton
            // 
            this.addAllButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addAllButton.Location = new System.Drawing.Point(146, 161);
            this.addAllButton.Name = "removeAlleButton";
            this.addAllButton.Size = new System.Drawing.Size(57, 23);
            this.addAllButton.TabIndex = 10;
            this.addAllButton.Text = "Rem. All";
            this.addAllButton.UseVisualStyleBackColor = true;
            this.addAllButton.Click += new System.EventHandler(this.OnRemoveAll);
            // 
            // addSelectedButton
            // 
            this.addSelectedButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addSelectedButton.Location = new System.Drawing.Point(146, 132);
            this.addSelectedButton.Name = "removeItemButton";
            this.addSelectedButton.Size = new System.Drawing.Size(57, 23);
            this.addSelectedButton.TabIndex = 9;
            this.addSelectedButton.Text = "<<  Rem.";
            this.addSelectedButton.UseVisualStyleBackColor = true;
            this.addSelectedButton.Click += new System.EventHandler(this.OnRemoveSelected);
            // 
            // selectedList
            // 
            this.selectedList.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.selectedList.FormattingEnabled = true;
            this.selectedList.Location = new System.Drawing.Point(209, 38);
            this.selectedList.Name = "perChChoosedItemsListBox";
            this.selectedList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.selectedList.Size = new System.Drawing.Size(130, 173);
            this.selectedList.TabIndex = 6;
            this.selectedList.SelectedIndexChanged += new System.EventHandler(this.OnSelectionChanged);
            // 
            // availableList
            // 
            this.availableList.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.availableList.FormattingEnabled = true;
            this.availableList.Location = new System.Drawing.Point(10, 37);
            this.availableList.Name = "perChAvailableItemsListBox";
            this.availableList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.availableList.Size = new System.Drawing.Size(130, 173);
            this.availableList.TabIndex = 5;
            // 
            // optionsPanel
            // 
            this.optionsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.optionsPanel.Location = new System.Drawing.Point(345, 38);
            this.optionsPanel.Name = "resultOptionsPanel";
            this.optionsPanel.Size = new System.Drawing.Size(213, 173);
            this.optionsPanel.TabIndex = 38;
            // 
            // spikeLabel3
            // 
            this.spikeLabel3.AutoSize = true;
            this.spikeLabel3.Location = new System.Drawing.Point(41, 22);
            this.spikeLabel3.Name = "label3";
            this.spikeLabel3.Size = new System.Drawing.Size(88, 13);
            this.spikeLabel3.TabIndex = 39;
            this.spikeLabel3.Text = "Available Results";
            // 
            // spikeLabel2
            // 
            this.spikeLabel2.AutoSize = true;
            this.spikeLabel2.Location = new System.Drawing.Point(231, 22);
            this.spikeLabel2.Name = "label4";
            this.spikeLabel2.Size = new System.Drawing.Size(75, 13);
            this.spikeLabel2.TabIndex = 40;
            this.spikeLabel2.Text = "Export Results";
            // 
            // spikeLabel1
            // 
            this.spikeLabel1.AutoSize = true;
            this.spikeLabel1.Location = new System.Drawing.Point(391, 22);
            this.spikeLabel1.Name = "label5";
            this.spikeLabel1.Size = new System.Drawing.Size(121, 13);
            this.spikeLabel1.TabIndex = 41;
            this.spikeLabel1.Text = "Selected Result Options";
            // 
            // spikeOptionsGroup
            // 
            this.spikeOptionsGroup.Controls.Add(this.spikeLabel1);
            this.spikeOptionsGroup.Controls.Add(this.spikeLabel2);
            this.spikeOptionsGroup.Controls.Add(this.spikeLabel3);
            this.spikeOptionsGroup.Controls.Add(this.optionsPanel);
            this.spikeOptionsGroup.Controls.Add(this.availableList);
            this.spikeOptionsGroup.Controls.Add(this.selectedList);
            this.spikeOptionsGroup.Controls.Add(this.addSelectedButton);
            this.spikeOptionsGroup.Controls.Add(this.addAllButton);
            this.spikeOptionsGroup.Controls.Add(this.removeSelectedButton);
            this.spikeOptionsGroup.Controls.Add(this.removeAllButton);
            this.spikeOptionsGroup.Location = new System.Drawing.Point(12, 95);
            this.spikeOptionsGroup.Name = "perChannelResultsGroupBox";
            this.spikeOptionsGroup.Size = new System.Drawing.Size(564, 217);
            this.spikeOptionsGroup.TabIndex = 17;
            this.spikeOptionsGroup.TabStop = false;
            this.spikeOptionsGroup.Text = "Select Per-Channel Results";
            // 
            // insertMenu
            // 
            this.insertMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertMenuItem1,
            this.insertMenuItem2,
            this.insertMenuItem3,
            this.insertMenuItem4});
            this.insertMenu.Name = "fileNamingContextMenuStrip";
            this.insertMenu.Size = new System.Drawing.Size(179, 92);
            this.insertMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnInsertMenuItemClicked);
            // 
            // insertMenuItem1
            // 
            this.insertMenuItem1.Name = "filenameToolStripMenuItem";
            this.insertMenuItem1.Size = new System.Drawing.Size(178, 22);
            this.insertMenuItem1.Text = "filename";
            // 
            // insertMenuItem2
            // 
            this.insertMenuItem2.Name = "yyyymmdddateToolStripMenuItem";
            this.insertMenuItem2.Size = new System.Drawing.Size(178, 22);
            this.insertMenuItem2.Text = "yyyy-mm-dd (date)";
            // 
            // mmddyydateToolStripMenuItem
            // 
            this.insertMenuItem3.Name = "mmddyydateToolStripMenuItem";
            this.insertMenuItem3.Size = new System.Drawing.Size(178, 22);
            this.insertMenuItem3.Text = "mm-dd-yy (date)";
            // 
            // insertMenuItem4
            // 
            this.insertMenuItem4.Name = "ddmmyydateToolStripMenuItem";
            this.insertMenuItem4.Size = new System.Drawing.Size(178, 22);
            this.insertMenuItem4.Text = "dd-mm-yy (date)";
            // 
            // wfOptionsPanel
            // 
            this.wfOptionsPanel.Controls.Add(this.spikeWaveformPanel);
            this.wfOptionsPanel.Controls.Add(this.preWidthLabel);
            this.wfOptionsPanel.Controls.Add(this.postFramesBox);
            this.wfOptionsPanel.Controls.Add(this.preFramesLabel);
            this.wfOptionsPanel.Controls.Add(this.postFramesLabel);
            this.wfOptionsPanel.Controls.Add(this.preFramesBox);
            this.wfOptionsPanel.Controls.Add(this.widthLabel);
            this.wfOptionsPanel.Controls.Add(this.postWidthBox);
            this.wfOptionsPanel.Controls.Add(this.postWidthLabel);
            this.wfOptionsPanel.Controls.Add(this.preWidthBox);
            this.wfOptionsPanel.Location = new System.Drawing.Point(582, 316);
            this.wfOptionsPanel.Name = "spkWfOptionPanel";
            this.wfOptionsPanel.Size = new System.Drawing.Size(213, 173);
            this.wfOptionsPanel.TabIndex = 40;
            // 
            // spikeWaveformPanel
            // 
            this.spikeWaveformPanel.Controls.Add(this.channelModeLabel);
            this.spikeWaveformPanel.Controls.Add(this.wfLabel);
            this.spikeWaveformPanel.Controls.Add(this.wfMethodRadio2);
            this.spikeWaveformPanel.Controls.Add(this.wfMethodRadio1);
            this.spikeWaveformPanel.Location = new System.Drawing.Point(3, 93);
            this.spikeWaveformPanel.Name = "spkWfMatOptionPanel";
            this.spikeWaveformPanel.Size = new System.Drawing.Size(207, 75);
            this.spikeWaveformPanel.TabIndex = 40;
            // 
            // channelModeLabel
            // 
            this.channelModeLabel.AutoSize = true;
            this.channelModeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.channelModeLabel.Location = new System.Drawing.Point(46, 48);
            this.channelModeLabel.Name = "label1";
            this.channelModeLabel.Size = new System.Drawing.Size(161, 12);
            this.channelModeLabel.TabIndex = 6;
            this.channelModeLabel.Text = "(N = # of waveforms; M = # of frames)";
            // 
            // wfMethodRadio1
            // 
            this.wfMethodRadio1.AutoSize = true;
            this.wfMethodRadio1.Location = new System.Drawing.Point(49, 30);
            this.wfMethodRadio1.Name = "spkWfMatrixRadioButton";
            this.wfMethodRadio1.Size = new System.Drawing.Size(83, 17);
            this.wfMethodRadio1.TabIndex = 5;
            this.wfMethodRadio1.TabStop = true;
            this.wfMethodRadio1.Text = "N x M matrix";
            this.wfMethodRadio1.UseVisualStyleBackColor = true;
            // 
            // wfMethodRadio2
            // 
            this.wfMethodRadio2.AutoSize = true;
            this.wfMethodRadio2.Location = new System.Drawing.Point(48, 7);
            this.wfMethodRadio2.Name = "spkWfSparseArrayRadioButton";
            this.wfMethodRadio2.Size = new System.Drawing.Size(84, 17);
            this.wfMethodRadio2.TabIndex = 4;
            this.wfMethodRadio2.TabStop = true;
            this.wfMethodRadio2.Text = "Sparse array";
            this.wfMethodRadio2.UseVisualStyleBackColor = true;
            this.wfMethodRadio2.CheckedChanged += new System.EventHandler(this.OnWfMethodChanged);
            // 
            // wfLabel
            // 
            this.wfLabel.AutoSize = true;
            this.wfLabel.Location = new System.Drawing.Point(-1, 9);
            this.wfLabel.Name = "spkWfOutputFormatLabel";
            this.wfLabel.Size = new System.Drawing.Size(42, 13);
            this.wfLabel.TabIndex = 0;
            this.wfLabel.Text = "Output:";
            // 
            // preWidthBox
            // 
            this.preWidthBox.DecimalPlaces = 1;
            this.preWidthBox.Location = new System.Drawing.Point(51, 39);
            this.preWidthBox.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.preWidthBox.Name = "spkWfPreWidthMsNumericUpDown";
            this.preWidthBox.Size = new System.Drawing.Size(49, 20);
            this.preWidthBox.TabIndex = 6;
            this.preWidthBox.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.preWidthBox.ValueChanged += new System.EventHandler(this.OnPreWidthChanged);
            // 
            // postWidthLabel
            // 
            this.postWidthLabel.AutoSize = true;
            this.postWidthLabel.Location = new System.Drawing.Point(36, 13);
            this.postWidthLabel.Name = "spkWfPreWidthLabel";
            this.postWidthLabel.Size = new System.Drawing.Size(77, 13);
            this.postWidthLabel.TabIndex = 7;
            this.postWidthLabel.Text = "Pre-Timestamp";
            // 
            // widthLabel
            // 
            this.widthLabel.AutoSize = true;
            this.widthLabel.Location = new System.Drawing.Point(128, 13);
            this.widthLabel.Name = "spkWfPostWidthLabel";
            this.widthLabel.Size = new System.Drawing.Size(82, 13);
            this.widthLabel.TabIndex = 9;
            this.widthLabel.Text = "Post-Timestamp";
            // 
            // postWidthBox
            // 
            this.postWidthBox.DecimalPlaces = 1;
            this.postWidthBox.Location = new System.Drawing.Point(149, 39);
            this.postWidthBox.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.postWidthBox.Name = "spkWfPostWidthMsNumericUpDown";
            this.postWidthBox.Size = new System.Drawing.Size(49, 20);
            this.postWidthBox.TabIndex = 8;
            this.postWidthBox.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.postWidthBox.ValueChanged += new System.EventHandler(this.OnPostWidthChanged);
            // 
            // postFramesLabel
            // 
            this.postFramesLabel.AutoSize = true;
            this.postFramesLabel.Location = new System.Drawing.Point(4, 41);
            this.postFramesLabel.Name = "spkWfMsLabel";
            this.postFramesLabel.Size = new System.Drawing.Size(43, 13);
            this.postFramesLabel.TabIndex = 10;
            this.postFramesLabel.Text = "millisec:";
            // 
            // preFramesLabel
            // 
            this.preFramesLabel.AutoSize = true;
            this.preFramesLabel.Location = new System.Drawing.Point(4, 71);
            this.preFramesLabel.Name = "spkWfFramesLabel";
            this.preFramesLabel.Size = new System.Drawing.Size(41, 13);
            this.preFramesLabel.TabIndex = 11;
            this.preFramesLabel.Text = "frames:";
            // 
            // preFramesBox
            // 
            this.preFramesBox.Location = new System.Drawing.Point(51, 67);
            this.preFramesBox.Name = "spkWfPreWidthFramesTextBox";
            this.preFramesBox.ReadOnly = true;
            this.preFramesBox.Size = new System.Drawing.Size(49, 20);
            this.preFramesBox.TabIndex = 12;
            // 
            // postFramesBox
            // 
            this.postFramesBox.Location = new System.Drawing.Point(149, 68);
            this.postFramesBox.Name = "spkWfPostWidthFramesTextBox";
            this.postFramesBox.ReadOnly = true;
            this.postFramesBox.Size = new System.Drawing.Size(49, 20);
            this.postFramesBox.TabIndex = 13;
            // 
            // preWidthLabel
            // 
            this.preWidthLabel.AutoSize = true;
            this.preWidthLabel.Location = new System.Drawing.Point(102, 70);
            this.preWidthLabel.Name = "spkWfPlusOneLabel";
            this.preWidthLabel.Size = new System.Drawing.Size(43, 13);
            this.preWidthLabel.TabIndex = 41;
            this.preWidthLabel.Text = "+   1   +";
            // 
            // ExportResultsForm
            // 
            this.AcceptButton = this.cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.runButton;
            this.ClientSize = new System.Drawing.Size(1039, 529);
            this.Controls.Add(this.wfOptionsPanel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.tsOptionsPanel);
            this.Controls.Add(this.runButton);
            this.Controls.Add(this.layoutGroup);
            this.Controls.Add(this.outputGroup);
            this.Controls.Add(this.spikeOptionsGroup);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportResultsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Export Results";
            this.outputGroup.ResumeLayout(false);
            this.outputGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.insertMenu.ResumeLayout(false);
            this.layoutGroup.ResumeLayout(false);
            this.layoutGroup.PerformLayout();
            this.pathModeGroup.ResumeLayout(false);
            this.pathModeGroup.PerformLayout();
            this.tsOptionsPanel.ResumeLayout(false);
            this.tsOptionsPanel.PerformLayout();
            this.spikeOptionsGroup.ResumeLayout(false);
            this.spikeOptionsGroup.PerformLayout();
            this.wfOptionsPanel.ResumeLayout(false);
            this.wfOptionsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.preWidthBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.postWidthBox)).EndInit();
            this.spikeWaveformPanel.ResumeLayout(false);
            this.spikeWaveformPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
