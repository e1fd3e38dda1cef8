namespace CybeNix.GUI.Forms
{
    partial class BatchForm
    {
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.optionsGroupBox = new System.Windows.Forms.GroupBox();
            this.noOfThreadNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.skipErrorMessageCheckBox = new System.Windows.Forms.CheckBox();
            this.noOfThreadLabel = new System.Windows.Forms.Label();
            this.filestoAnalyzeGroupBox = new System.Windows.Forms.GroupBox();
            this.setParamsRadioButton = new System.Windows.Forms.RadioButton();
            this.useSameParamsRadioButton = new System.Windows.Forms.RadioButton();
            this.durationLabel = new System.Windows.Forms.Label();
            this.currentFileLabel = new System.Windows.Forms.Label();
            this.nextButton = new System.Windows.Forms.Button();
            this.prevButton = new System.Windows.Forms.Button();
            this.deviceListComboBox = new System.Windows.Forms.ComboBox();
            this.deviceNumberLabel = new System.Windows.Forms.Label();
            this.fileListComboBox = new System.Windows.Forms.ComboBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.selectAnalysesGroupBox = new System.Windows.Forms.GroupBox();
            this.deselectAllAnalysesButton = new System.Windows.Forms.Button();
            this.selectAllAnalysesButton = new System.Windows.Forms.Button();
            this.analysesTabControl = new System.Windows.Forms.TabControl();
            this.peakDetTabPage = new System.Windows.Forms.TabPage();
            this.peakDetectionSettingsControl = new CybeNix.GUI.UserControls.PeakDetectionSettingsControl();
            this.batchErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.backButton = new System.Windows.Forms.Button();
            this.optionsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.noOfThreadNumericUpDown)).BeginInit();
            this.filestoAnalyzeGroupBox.SuspendLayout();
            this.selectAnalysesGroupBox.SuspendLayout();
            this.analysesTabControl.SuspendLayout();
            this.peakDetTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.batchErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // optionsGroupBox
            // 
            this.optionsGroupBox.Controls.Add(this.noOfThreadNumericUpDown);
            this.optionsGroupBox.Controls.Add(this.skipErrorMessageCheckBox);
            this.optionsGroupBox.Controls.Add(this.noOfThreadLabel);
            this.optionsGroupBox.Location = new System.Drawing.Point(12, 425);
            this.optionsGroupBox.Name = "optionsGroupBox";
            this.optionsGroupBox.Size = new System.Drawing.Size(470, 51);
            this.optionsGroupBox.TabIndex = 55;
            this.optionsGroupBox.TabStop = false;
            this.optionsGroupBox.Text = "Options";
            // 
            // noOfThreadNumericUpDown
            // 
            this.noOfThreadNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.noOfThreadNumericUpDown.Location = new System.Drawing.Point(187, 22);
            this.noOfThreadNumericUpDown.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.noOfThreadNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.noOfThreadNumericUpDown.Name = "noOfThreadNumericUpDown";
            this.noOfThreadNumericUpDown.Size = new System.Drawing.Size(32, 18);
            this.noOfThreadNumericUpDown.TabIndex = 13;
            this.noOfThreadNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // skipErrorMessageCheckBox
            // 
            this.skipErrorMessageCheckBox.AutoSize = true;
            this.skipErrorMessageCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.skipErrorMessageCheckBox.Location = new System.Drawing.Point(341, 23);
            this.skipErrorMessageCheckBox.Name = "skipErrorMessageCheckBox";
            this.skipErrorMessageCheckBox.Size = new System.Drawing.Size(122, 17);
            this.skipErrorMessageCheckBox.TabIndex = 9;
            this.skipErrorMessageCheckBox.Text = "Skip Error Messages";
            this.skipErrorMessageCheckBox.UseVisualStyleBackColor = true;
            this.skipErrorMessageCheckBox.CheckedChanged += new System.EventHandler(this.skipErrorMessageCheckBox_CheckedChanged);
            // 
            // noOfThreadLabel
            // 
            this.noOfThreadLabel.AutoSize = true;
            this.noOfThreadLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.noOfThreadLabel.Location = new System.Drawing.Point(9, 24);
            this.noOfThreadLabel.Name = "noOfThreadLabel";
            this.noOfThreadLabel.Size = new System.Drawing.Size(172, 13);
            this.noOfThreadLabel.TabIndex = 12;
            this.noOfThreadLabel.Text = "No of Files to Analyze Concurrently:";
            // 
            // filestoAnalyzeGroupBox
            // 
            this.filestoAnalyzeGroupBox.Controls.Add(this.setParamsRadioButton);
            this.filestoAnalyzeGroupBox.Controls.Add(this.useSameParamsRadioButton);
            this.filestoAnalyzeGroupBox.Controls.Add(this.durationLabel);
            this.filestoAnalyzeGroupBox.Controls.Add(this.currentFileLabel);
            this.filestoAnalyzeGroupBox.Controls.Add(this.nextButton);
            this.filestoAnalyzeGroupBox.Controls.Add(this.prevButton);
            this.filestoAnalyzeGroupBox.Controls.Add(this.deviceListComboBox);
            this.filestoAnalyzeGroupBox.Controls.Add(this.deviceNumberLabel);
            this.filestoAnalyzeGroupBox.Controls.Add(this.fileListComboBox);
            this.filestoAnalyzeGroupBox.Location = new System.Drawing.Point(12, 12);
            this.filestoAnalyzeGroupBox.Name = "filestoAnalyzeGroupBox";
            this.filestoAnalyzeGroupBox.Size = new System.Drawing.Size(470, 100);
            this.filestoAnalyzeGroupBox.TabIndex = 54;
            this.filestoAnalyzeGroupBox.TabStop = false;
            this.filestoAnalyzeGroupBox.Text = "Files to Analyze";
            // 
            // setParamsRadioButton
            // 
            this.setParamsRadioButton.AutoSize = true;
            this.setParamsRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.setParamsRadioButton.Location = new System.Drawing.Point(194, 19);
            this.setParamsRadioButton.Name = "setParamsRadioButton";
            this.setParamsRadioButton.Size = new System.Drawing.Size(158, 17);
            this.setParamsRadioButton.TabIndex = 50;
            this.setParamsRadioButton.TabStop = true;
            this.setParamsRadioButton.Text = "Set Parameters for Each File";
            this.setParamsRadioButton.UseVisualStyleBackColor = true;
            // 
            // useSameParamsRadioButton
            // 
            this.useSameParamsRadioButton.AutoSize = true;
            this.useSameParamsRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.useSameParamsRadioButton.Location = new System.Drawing.Point(6, 20);
            this.useSameParamsRadioButton.Name = "useSameParamsRadioButton";
            this.useSameParamsRadioButton.Size = new System.Drawing.Size(182, 17);
            this.useSameParamsRadioButton.TabIndex = 49;
            this.useSameParamsRadioButton.TabStop = true;
            this.useSameParamsRadioButton.Text = "Use Same Parameters for All Files";
            this.useSameParamsRadioButton.UseVisualStyleBackColor = true;
            this.useSameParamsRadioButton.CheckedChanged += new System.EventHandler(this.useSameParamsRadioButton_CheckedChanged);
            // 
            // durationLabel
            // 
            this.durationLabel.AutoSize = true;
            this.durationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.durationLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.durationLabel.Location = new System.Drawing.Point(270, 74);
            this.durationLabel.Name = "durationLabel";
            this.durationLabel.Size = new System.Drawing.Size(50, 13);
            this.durationLabel.TabIndex = 46;
            this.durationLabel.Text = "Duration:";
            // 
            // currentFileLabel
            // 
            this.currentFileLabel.AutoEllipsis = true;
            this.currentFileLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.currentFileLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.currentFileLabel.Location = new System.Drawing.Point(3, 74);
            this.currentFileLabel.Name = "currentFileLabel";
            this.currentFileLabel.Size = new System.Drawing.Size(63, 13);
            this.currentFileLabel.TabIndex = 45;
            this.currentFileLabel.Text = "Current File:";
            // 
            // nextButton
            // 
            this.nextButton.Location = new System.Drawing.Point(425, 18);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(38, 21);
            this.nextButton.TabIndex = 48;
            this.nextButton.Text = "Next";
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // prevButton
            // 
            this.prevButton.Location = new System.Drawing.Point(381, 18);
            this.prevButton.Name = "prevButton";
            this.prevButton.Size = new System.Drawing.Size(38, 21);
            this.prevButton.TabIndex = 47;
            this.prevButton.Text = "Prev";
            this.prevButton.UseVisualStyleBackColor = true;
            this.prevButton.Click += new System.EventHandler(this.prevButton_Click);
            // 
            // deviceListComboBox
            // 
            this.deviceListComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.deviceListComboBox.FormattingEnabled = true;
            this.deviceListComboBox.Location = new System.Drawing.Point(416, 71);
            this.deviceListComboBox.Name = "deviceListComboBox";
            this.deviceListComboBox.Size = new System.Drawing.Size(47, 21);
            this.deviceListComboBox.TabIndex = 46;
            this.deviceListComboBox.SelectedIndexChanged += new System.EventHandler(this.deviceListComboBox_SelectedIndexChanged);
            // 
            // deviceNumberLabel
            // 
            this.deviceNumberLabel.AutoSize = true;
            this.deviceNumberLabel.Location = new System.Drawing.Point(349, 74);
            this.deviceNumberLabel.Name = "deviceNumberLabel";
            this.deviceNumberLabel.Size = new System.Drawing.Size(61, 13);
            this.deviceNumberLabel.TabIndex = 45;
            this.deviceNumberLabel.Text = "Device No:";
            // 
            // fileListComboBox
            // 
            this.fileListComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fileListComboBox.FormattingEnabled = true;
            this.fileListComboBox.Location = new System.Drawing.Point(6, 43);
            this.fileListComboBox.Name = "fileListComboBox";
            this.fileListComboBox.Size = new System.Drawing.Size(457, 21);
            this.fileListComboBox.TabIndex = 44;
            this.fileListComboBox.SelectedIndexChanged += new System.EventHandler(this.fileListComboBox_SelectedIndexChanged);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(488, 46);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 53;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(488, 17);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 52;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // selectAnalysesGroupBox
            // 
            this.selectAnalysesGroupBox.Controls.Add(this.deselectAllAnalysesButton);
            this.selectAnalysesGroupBox.Controls.Add(this.selectAllAnalysesButton);
            this.selectAnalysesGroupBox.Controls.Add(this.analysesTabControl);
            this.selectAnalysesGroupBox.Location = new System.Drawing.Point(12, 118);
            this.selectAnalysesGroupBox.Name = "selectAnalysesGroupBox";
            this.selectAnalysesGroupBox.Size = new System.Drawing.Size(470, 301);
            this.selectAnalysesGroupBox.TabIndex = 45;
            this.selectAnalysesGroupBox.TabStop = false;
            this.selectAnalysesGroupBox.Text = "Select Analyses To Perform";
            // 
            // deselectAllAnalysesButton
            // 
            this.deselectAllAnalysesButton.Location = new System.Drawing.Point(87, 23);
            this.deselectAllAnalysesButton.Name = "deselectAllAnalysesButton";
            this.deselectAllAnalysesButton.Size = new System.Drawing.Size(75, 23);
            this.deselectAllAnalysesButton.TabIndex = 46;
            this.deselectAllAnalysesButton.Text = "Deselect All";
            this.deselectAllAnalysesButton.UseVisualStyleBackColor = true;
            this.deselectAllAnalysesButton.Click += new System.EventHandler(this.deselectAllAnalysesButton_Click);
            // 
            // selectAllAnalysesButton
            // 
            this.selectAllAnalysesButton.Location = new System.Drawing.Point(6, 23);
            this.selectAllAnalysesButton.Name = "selectAllAnalysesButton";
            this.selectAllAnalysesButton.Size = new System.Drawing.Size(75, 23);
            this.selectAllAnalysesButton.TabIndex = 45;
            this.selectAllAnalysesButton.Text = "Select All";
            this.selectAllAnalysesButton.UseVisualStyleBackColor = true;
            this.selectAllAnalysesButton.Click += new System.EventHandler(this.selectAllAnalysesButton_Click);
            // 
            // analysesTabControl
            // 
            this.analysesTabControl.Controls.Add(this.peakDetTabPage);
            this.analysesTabControl.Location = new System.Drawing.Point(9, 59);
            this.analysesTabControl.Name = "analysesTabControl";
            this.analysesTabControl.SelectedIndex = 0;
            this.analysesTabControl.Size = new System.Drawing.Size(454, 235);
            this.analysesTabControl.TabIndex = 44;
            // 
            // peakDetTabPage
            // 
            this.peakDetTabPage.BackColor = System.Drawing.SystemColors.Control;
            this.peakDetTabPage.Controls.Add(this.peakDetectionSettingsControl);
            this.peakDetTabPage.Location = new System.Drawing.Point(4, 22);
            this.peakDetTabPage.Name = "peakDetTabPage";
            this.peakDetTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.peakDetTabPage.Size = new System.Drawing.Size(446, 209);
            this.peakDetTabPage.TabIndex = 0;
            this.peakDetTabPage.Text = "Peak Detection";
            // 
            // peakDetectionSettingsControl
            // 
            this.peakDetectionSettingsControl.ArtDetManualEnabled = true;
            this.peakDetectionSettingsControl.Location = new System.Drawing.Point(3, 6);
            this.peakDetectionSettingsControl.Name = "peakDetectionSettingsControl";
            this.peakDetectionSettingsControl.NoiseUpdateEnabled = true;
            this.peakDetectionSettingsControl.OnlineMode = false;
            this.peakDetectionSettingsControl.PerformArifactDetection = false;
            this.peakDetectionSettingsControl.PerformSpikeDetection = false;
            this.peakDetectionSettingsControl.Size = new System.Drawing.Size(439, 199);
            this.peakDetectionSettingsControl.SpikeDetSubChsSelectionEnabled = true;
            this.peakDetectionSettingsControl.TabIndex = 0;
            // 
            // batchErrorProvider
            // 
            this.batchErrorProvider.ContainerControl = this;
            // 
            // backButton
            // 
            this.backButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.backButton.Location = new System.Drawing.Point(488, 75);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(75, 23);
            this.backButton.TabIndex = 56;
            this.backButton.Text = "<< Back";
            this.backButton.UseVisualStyleBackColor = true;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // BatchForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(575, 486);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.selectAnalysesGroupBox);
            this.Controls.Add(this.optionsGroupBox);
            this.Controls.Add(this.filestoAnalyzeGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Name = "BatchForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Batch";
            this.optionsGroupBox.ResumeLayout(false);
            this.optionsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.noOfThreadNumericUpDown)).EndInit();
            this.filestoAnalyzeGroupBox.ResumeLayout(false);
            this.filestoAnalyzeGroupBox.PerformLayout();
            this.selectAnalysesGroupBox.ResumeLayout(false);
            this.analysesTabControl.ResumeLayout(false);
            this.peakDetTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.batchErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox optionsGroupBox;
        private System.Windows.Forms.NumericUpDown noOfThreadNumericUpDown;
        private System.Windows.Forms.CheckBox skipErrorMessageCheckBox;
        private System.Windows.Forms.Label noOfThreadLabel;
        private System.Windows.Forms.GroupBox filestoAnalyzeGroupBox;
        private System.Windows.Forms.Label durationLabel;
        private System.Windows.Forms.Label currentFileLabel;
        private System.Windows.Forms.Button nextButton;
        private System.Windows.Forms.Button prevButton;
        private System.Windows.Forms.ComboBox deviceListComboBox;
        private System.Windows.Forms.Label deviceNumberLabel;
        private System.Windows.Forms.ComboBox fileListComboBox;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.GroupBox selectAnalysesGroupBox;
        private System.Windows.Forms.Button deselectAllAnalysesButton;
        private System.Windows.Forms.Button selectAllAnalysesButton;
        private System.Windows.Forms.TabControl analysesTabControl;
        private System.Windows.Forms.TabPage peakDetTabPage;
        private CybeNix.GUI.UserControls.PeakDetectionSettingsControl peakDetectionSettingsControl;
        private System.Windows.Forms.RadioButton setParamsRadioButton;
        private System.Windows.Forms.RadioButton useSameParamsRadioButton;
        private System.Windows.Forms.ErrorProvider batchErrorProvider;
        private System.Windows.Forms.Button backButton;
    }
}
