using CybeNix.GUI.UserControls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CybeNix.GUI.Forms
{
    partial class TimeIntervalsDefinitionForm
    {
        private IContainer components;
        private Label reportLabel;
        private ListView timeIntervalsListView;
        private Label label5;
        private Label label3;
        private NumericUpDown notBeyondNumericUpDown;
        private Label notBeyondLabel;
        private ComboBox timeUnitComboBox;
        private Label beginIterationsLabel;
        private Label unitLabel;
        private ComboBox beginReferenceComboBox;
        private Label beginPeriodLabel;
        private Label label1;
        private Label label16;
        private Label beginRefLabel;
        private Label beginDelayLabel;
        private Button calculateAndAddButton;
        private NumericUpDown beginDelayNumericUpDown;
        private NumericUpDown beginPeriodNumericUpDown;
        private NumericUpDown beginIterationsNumericUpDown;
        private NumericUpDown endDelayNumericUpDown;
        private ComboBox endReferenceComboBox;
        private Label label14;
        private Label label13;
        private RangeTrackBar timeRangeTrackBar;
        private Button cancelButton;
        private Button acceptButton;
        private ErrorProvider errorProvider1;
        private Button addButton;
        private GroupBox multipleIntervalsGroupBox;
        private Label label2;
        private Button removeButton;
        private Button removeAllButton;
        private GroupBox manualIntervalGroupBox;
        private PictureBox errorPictureBox;
        private Label errorLabel;

        private void InitializeComponent()
        {
            this.components = new Container();
            this.reportLabel = new Label();
            this.timeIntervalsListView = new ListView();
            this.label5 = new Label();
            this.label3 = new Label();
            this.notBeyondNumericUpDown = new NumericUpDown();
            this.notBeyondLabel = new Label();
            this.timeUnitComboBox = new ComboBox();
            this.beginIterationsLabel = new Label();
            this.unitLabel = new Label();
            this.beginReferenceComboBox = new ComboBox();
            this.beginPeriodLabel = new Label();
            this.label1 = new Label();
            this.label16 = new Label();
            this.beginRefLabel = new Label();
            this.beginDelayLabel = new Label();
            this.calculateAndAddButton = new Button();
            this.beginDelayNumericUpDown = new NumericUpDown();
            this.beginPeriodNumericUpDown = new NumericUpDown();
            this.beginIterationsNumericUpDown = new NumericUpDown();
            this.endDelayNumericUpDown = new NumericUpDown();
            this.endReferenceComboBox = new ComboBox();
            this.label14 = new Label();
            this.label13 = new Label();
            this.cancelButton = new Button();
            this.acceptButton = new Button();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.addButton = new Button();
            this.label2 = new Label();
            this.multipleIntervalsGroupBox = new GroupBox();
            this.removeButton = new Button();
            this.removeAllButton = new Button();
            this.manualIntervalGroupBox = new GroupBox();
            this.timeRangeTrackBar = new RangeTrackBar();
            this.errorPictureBox = new PictureBox();
            this.errorLabel = new Label();
            ((ISupportInitialize)(this.notBeyondNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.beginDelayNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.beginPeriodNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.beginIterationsNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.endDelayNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.multipleIntervalsGroupBox.SuspendLayout();
            this.manualIntervalGroupBox.SuspendLayout();
            ((ISupportInitialize)(this.errorPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // reportLabel
            // 
            this.reportLabel.AutoSize = true;
            this.reportLabel.Location = new Point(11, 500);
            this.reportLabel.Name = "reportLabel";
            this.reportLabel.Size = new Size(118, 13);
            this.reportLabel.TabIndex = 81;
            this.reportLabel.Text = "No intervals defined yet";
            // 
            // timeIntervalsListView
            // 
            this.timeIntervalsListView.FullRowSelect = true;
            this.timeIntervalsListView.GridLines = true;
            this.timeIntervalsListView.Location = new Point(14, 45);
            this.timeIntervalsListView.Name = "timeIntervalsListView";
            this.timeIntervalsListView.ShowItemToolTips = true;
            this.timeIntervalsListView.Size = new Size(237, 452);
            this.timeIntervalsListView.TabIndex = 80;
            this.timeIntervalsListView.UseCompatibleStateImageBehavior = false;
            this.timeIntervalsListView.View = View.Details;
            this.timeIntervalsListView.SelectedIndexChanged += new System.EventHandler(this.timeIntervalsListView_SelectedIndexChanged);
            this.timeIntervalsListView.EnabledChanged += new System.EventHandler(this.timeIntervalsListView_EnabledChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ForeColor = SystemColors.ControlDark;
            this.label5.Location = new Point(9, 204);
            this.label5.Name = "label5";
            this.label5.Size = new Size(220, 13);
            this.label5.TabIndex = 79;
            this.label5.Text = "---------------------------------------------------------------------- ";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = SystemColors.ControlDark;
            this.label3.Location = new Point(9, 50);
            this.label3.Name = "label3";
            this.label3.Size = new Size(220, 13);
            this.label3.TabIndex = 78;
            this.label3.Text = "---------------------------------------------------------------------- ";
            // 
            // notBeyondNumericUpDown
            // 
            this.notBeyondNumericUpDown.DecimalPlaces = 3;
            this.notBeyondNumericUpDown.Location = new Point(127, 321);
            this.notBeyondNumericUpDown.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.notBeyondNumericUpDown.Name = "notBeyondNumericUpDown";
            this.notBeyondNumericUpDown.Size = new Size(96, 20);
            this.notBeyondNumericUpDown.TabIndex = 6;
            this.notBeyondNumericUpDown.Enter += new System.EventHandler(this.selectAllTextInNumericUpDown);
            // 
            // notBeyondLabel
            // 
            this.notBeyondLabel.AutoSize = true;
            this.notBeyondLabel.Location = new Point(9, 323);
            this.notBeyondLabel.Name = "notBeyondLabel";
            this.notBeyondLabel.Size = new Size(65, 13);
            this.notBeyondLabel.TabIndex = 75;
            this.notBeyondLabel.Text = "Not beyond:";
            // 
            // timeUnitComboBox
            // 
            this.timeUnitComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.timeUnitComboBox.FormattingEnabled = true;
            this.timeUnitComboBox.Location = new Point(377, 18);
            this.timeUnitComboBox.Name = "unitComboBox";
            this.timeUnitComboBox.Size = new Size(110, 21);
            this.timeUnitComboBox.TabIndex = 73;
            this.timeUnitComboBox.SelectedIndexChanged += new System.EventHandler(this.timeUnitComboBox_SelectedIndexChanged);
            // 
            // beginIterationsLabel
            // 
            this.beginIterationsLabel.AutoSize = true;
            this.beginIterationsLabel.Location = new Point(8, 175);
            this.beginIterationsLabel.Name = "beginIterationsLabel";
            this.beginIterationsLabel.Size = new Size(53, 13);
            this.beginIterationsLabel.TabIndex = 72;
            this.beginIterationsLabel.Text = "Iterations:";
            // 
            // unitLabel
            // 
            this.unitLabel.AutoSize = true;
            this.unitLabel.Location = new Point(258, 21);
            this.unitLabel.Name = "unitLabel";
            this.unitLabel.Size = new Size(111, 13);
            this.unitLabel.TabIndex = 71;
            this.unitLabel.Text = "Unit of Time Measure:";
            // 
            // beginReferenceComboBox
            // 
            this.beginReferenceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.beginReferenceComboBox.FormattingEnabled = true;
            this.beginReferenceComboBox.Location = new Point(74, 94);
            this.beginReferenceComboBox.Name = "beginRefComboBox";
            this.beginReferenceComboBox.Size = new Size(148, 21);
            this.beginReferenceComboBox.TabIndex = 57;
            // 
            // beginPeriodLabel
            // 
            this.beginPeriodLabel.AutoSize = true;
            this.beginPeriodLabel.Location = new Point(8, 149);
            this.beginPeriodLabel.Name = "beginPeriodLabel";
            this.beginPeriodLabel.Size = new Size(40, 13);
            this.beginPeriodLabel.TabIndex = 70;
            this.beginPeriodLabel.Text = "Period:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(8, 71);
            this.label1.Name = "label1";
            this.label1.Size = new Size(192, 13);
            this.label1.TabIndex = 58;
            this.label1.Text = "Choose \"Begin\" positions according to:";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new Point(8, 278);
            this.label16.Name = "label16";
            this.label16.Size = new Size(37, 13);
            this.label16.TabIndex = 69;
            this.label16.Text = "Delay:";
            // 
            // beginRefLabel
            // 
            this.beginRefLabel.AutoSize = true;
            this.beginRefLabel.Location = new Point(8, 97);
            this.beginRefLabel.Name = "beginRefLabel";
            this.beginRefLabel.Size = new Size(60, 13);
            this.beginRefLabel.TabIndex = 59;
            this.beginRefLabel.Text = "Reference:";
            // 
            // beginDelayLabel
            // 
            this.beginDelayLabel.AutoSize = true;
            this.beginDelayLabel.Location = new Point(8, 123);
            this.beginDelayLabel.Name = "beginDelayLabel";
            this.beginDelayLabel.Size = new Size(37, 13);
            this.beginDelayLabel.TabIndex = 68;
            this.beginDelayLabel.Text = "Delay:";
            // 
            // calculateAndAddButton
            // 
            this.calculateAndAddButton.Location = new Point(12, 24);
            this.calculateAndAddButton.Name = "calculateAndAddButton";
            this.calculateAndAddButton.Size = new Size(120, 23);
            this.calculateAndAddButton.TabIndex = 7;
            this.calculateAndAddButton.Text = "Calculate and Add";
            this.calculateAndAddButton.UseVisualStyleBackColor = true;
            this.calculateAndAddButton.Click += new System.EventHandler(this.calculateAndAddButton_Click);
            // 
            // beginDelayNumericUpDown
            // 
            this.beginDelayNumericUpDown.DecimalPlaces = 3;
            this.beginDelayNumericUpDown.Location = new Point(126, 121);
            this.beginDelayNumericUpDown.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.beginDelayNumericUpDown.Name = "beginDelayNumericUpDown";
            this.beginDelayNumericUpDown.Size = new Size(96, 20);
            this.beginDelayNumericUpDown.TabIndex = 2;
            this.beginDelayNumericUpDown.Enter += new System.EventHandler(this.selectAllTextInNumericUpDown);
            // 
            // beginPeriodNumericUpDown
            // 
            this.beginPeriodNumericUpDown.DecimalPlaces = 3;
            this.beginPeriodNumericUpDown.Location = new Point(126, 147);
            this.beginPeriodNumericUpDown.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.beginPeriodNumericUpDown.Name = "beginPeriodNumericUpDown";
            this.beginPeriodNumericUpDown.Size = new Size(96, 20);
            this.beginPeriodNumericUpDown.TabIndex = 3;
            this.beginPeriodNumericUpDown.Enter += new System.EventHandler(this.selectAllTextInNumericUpDown);
            // 
            // beginIterationsNumericUpDown
            // 
            this.beginIterationsNumericUpDown.Location = new Point(163, 173);
            this.beginIterationsNumericUpDown.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.beginIterationsNumericUpDown.Name = "beginIterationsNumericUpDown";
            this.beginIterationsNumericUpDown.Size = new Size(59, 20);
            this.beginIterationsNumericUpDown.TabIndex = 4;
            this.beginIterationsNumericUpDown.Enter += new System.EventHandler(this.selectAllTextInNumericUpDown);
            // 
            // endDelayNumericUpDown
            // 
            this.endDelayNumericUpDown.DecimalPlaces = 3;
            this.endDelayNumericUpDown.Location = new Point(126, 276);
            this.endDelayNumericUpDown.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.endDelayNumericUpDown.Name = "endDelayNumericUpDown";
            this.endDelayNumericUpDown.Size = new Size(96, 20);
            this.endDelayNumericUpDown.TabIndex = 5;
            this.endDelayNumericUpDown.Enter += new System.EventHandler(this.selectAllTextInNumericUpDown);
            // 
            // endReferenceComboBox
            // 
            this.endReferenceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.endReferenceComboBox.FormattingEnabled = true;
            this.endReferenceComboBox.Location = new Point(74, 249);
            this.endReferenceComboBox.Name = "endRefComboBox";
            this.endReferenceComboBox.Size = new Size(148, 21);
            this.endReferenceComboBox.TabIndex = 63;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new Point(8, 226);
            this.label14.Name = "label14";
            this.label14.Size = new Size(184, 13);
            this.label14.TabIndex = 64;
            this.label14.Text = "Choose \"End\" positions according to:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new Point(8, 252);
            this.label13.Name = "label13";
            this.label13.Size = new Size(60, 13);
            this.label13.TabIndex = 65;
            this.label13.Text = "Reference:";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(330, 503);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // acceptButton
            // 
            this.acceptButton.DialogResult = DialogResult.OK;
            this.acceptButton.Location = new Point(411, 503);
            this.acceptButton.Name = "acceptButton";
            this.acceptButton.Size = new Size(75, 23);
            this.acceptButton.TabIndex = 8;
            this.acceptButton.Text = "Accept";
            this.acceptButton.UseVisualStyleBackColor = true;
            this.acceptButton.Click += new System.EventHandler(this.acceptButton_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // addButton
            // 
            this.addButton.Location = new Point(92, 24);
            this.addButton.Name = "addButton";
            this.addButton.Size = new Size(54, 21);
            this.addButton.TabIndex = 1;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = SystemColors.ControlDark;
            this.label2.Location = new Point(9, 302);
            this.label2.Name = "label2";
            this.label2.Size = new Size(220, 13);
            this.label2.TabIndex = 81;
            this.label2.Text = "---------------------------------------------------------------------- ";
            // 
            // multipleIntervalsGroupBox
            // 
            this.multipleIntervalsGroupBox.Controls.Add(this.label2);
            this.multipleIntervalsGroupBox.Controls.Add(this.beginReferenceComboBox);
            this.multipleIntervalsGroupBox.Controls.Add(this.notBeyondLabel);
            this.multipleIntervalsGroupBox.Controls.Add(this.label13);
            this.multipleIntervalsGroupBox.Controls.Add(this.beginDelayNumericUpDown);
            this.multipleIntervalsGroupBox.Controls.Add(this.beginPeriodLabel);
            this.multipleIntervalsGroupBox.Controls.Add(this.notBeyondNumericUpDown);
            this.multipleIntervalsGroupBox.Controls.Add(this.beginPeriodNumericUpDown);
            this.multipleIntervalsGroupBox.Controls.Add(this.label14);
            this.multipleIntervalsGroupBox.Controls.Add(this.beginDelayLabel);
            this.multipleIntervalsGroupBox.Controls.Add(this.calculateAndAddButton);
            this.multipleIntervalsGroupBox.Controls.Add(this.label1);
            this.multipleIntervalsGroupBox.Controls.Add(this.beginIterationsNumericUpDown);
            this.multipleIntervalsGroupBox.Controls.Add(this.endReferenceComboBox);
            this.multipleIntervalsGroupBox.Controls.Add(this.beginRefLabel);
            this.multipleIntervalsGroupBox.Controls.Add(this.label5);
            this.multipleIntervalsGroupBox.Controls.Add(this.label3);
            this.multipleIntervalsGroupBox.Controls.Add(this.label16);
            this.multipleIntervalsGroupBox.Controls.Add(this.beginIterationsLabel);
            this.multipleIntervalsGroupBox.Controls.Add(this.endDelayNumericUpDown);
            this.multipleIntervalsGroupBox.Location = new Point(257, 137);
            this.multipleIntervalsGroupBox.Name = "multipleIntervalsGroupBox";
            this.multipleIntervalsGroupBox.Size = new Size(230, 360);
            this.multipleIntervalsGroupBox.TabIndex = 94;
            this.multipleIntervalsGroupBox.TabStop = false;
            this.multipleIntervalsGroupBox.Text = "Define Multiple Time Intervals";
            // 
            // removeButton
            // 
            this.removeButton.Enabled = false;
            this.removeButton.Location = new Point(12, 16);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new Size(110, 23);
            this.removeButton.TabIndex = 10;
            this.removeButton.Text = "Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // removeAllButton
            // 
            this.removeAllButton.Enabled = false;
            this.removeAllButton.Location = new Point(141, 16);
            this.removeAllButton.Name = "removeAllButton";
            this.removeAllButton.Size = new Size(110, 23);
            this.removeAllButton.TabIndex = 11;
            this.removeAllButton.Text = "Remove All";
            this.removeAllButton.UseVisualStyleBackColor = true;
            this.removeAllButton.Click += new System.EventHandler(this.removeAllButton_Click);
            // 
            // manualIntervalGroupBox
            // 
            this.manualIntervalGroupBox.Controls.Add(this.addButton);
            this.manualIntervalGroupBox.Controls.Add(this.timeRangeTrackBar);
            this.manualIntervalGroupBox.Location = new Point(257, 51);
            this.manualIntervalGroupBox.Name = "manualIntervalGroupBox";
            this.manualIntervalGroupBox.Size = new Size(230, 80);
            this.manualIntervalGroupBox.TabIndex = 98;
            this.manualIntervalGroupBox.TabStop = false;
            this.manualIntervalGroupBox.Text = "Manually Defined Interval";
            // 
            // timeRangeTrackBar
            // 
            this.timeRangeTrackBar.BarHeight = 7;
            this.timeRangeTrackBar.BorderActiveColor = Color.White;
            this.timeRangeTrackBar.BorderInactiveColor = Color.DarkCyan;
            this.timeRangeTrackBar.DecimalPlaces = 0;
            this.timeRangeTrackBar.IncrementFactor = 10000D;
            this.timeRangeTrackBar.IncrementRightLeft = 1D;
            this.timeRangeTrackBar.IncrementUpDown = 10D;
            this.timeRangeTrackBar.InnerActiveColor = Color.LightBlue;
            this.timeRangeTrackBar.InnerInactiveColor = Color.LightGray;
            this.timeRangeTrackBar.Location = new Point(8, 26);
            this.timeRangeTrackBar.Maximum = 10000D;
            this.timeRangeTrackBar.Minimum = -10000D;
            this.timeRangeTrackBar.MinimumSize = new Size(154, 0);
            this.timeRangeTrackBar.Name = "timeRangeTrackBar";
            this.timeRangeTrackBar.OuterColor = Color.FromArgb(242, 243, 248);
            this.timeRangeTrackBar.Size = new Size(218, 42);
            this.timeRangeTrackBar.Style = RangeTrackBar.Styles.WinVista;
            this.timeRangeTrackBar.TabIndex = 0;
            this.timeRangeTrackBar.TextBoxesPlace = RangeTrackBar.TextBoxesPlaces.AboveBar;
            this.timeRangeTrackBar.TextBoxSize = new Size(50, 17);
            this.timeRangeTrackBar.TrackerHeight = 18;
            this.timeRangeTrackBar.TrackerWidth = 7;
            // 
            // errorPictureBox
            // 
            this.errorPictureBox.Image = CybeNix.Properties.Resources.fyw;
            this.errorPictureBox.Location = new Point(14, 497);
            this.errorPictureBox.Name = "errorPictureBox";
            this.errorPictureBox.Size = new Size(21, 21);
            this.errorPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.errorPictureBox.TabIndex = 100;
            this.errorPictureBox.TabStop = false;
            this.errorPictureBox.Visible = false;
            // 
            // errorLabel
            // 
            this.errorLabel.AutoSize = true;
            this.errorLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.errorLabel.ForeColor = Color.LightSlateGray;
            this.errorLabel.Location = new Point(32, 502);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Size = new Size(197, 13);
            this.errorLabel.TabIndex = 99;
            this.errorLabel.Text = "You cannot redefine the same interval(s)";
            this.errorLabel.Visible = false;
            // 
            // TimeIntervalsDefinitionForm
            // 
            this.AcceptButton = this.acceptButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(496, 534);
            this.Controls.Add(this.errorPictureBox);
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.manualIntervalGroupBox);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.removeAllButton);
            this.Controls.Add(this.timeIntervalsListView);
            this.Controls.Add(this.multipleIntervalsGroupBox);
            this.Controls.Add(this.reportLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.unitLabel);
            this.Controls.Add(this.acceptButton);
            this.Controls.Add(this.timeUnitComboBox);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TimeIntervalsDefinitionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Time Intervals Definition";
            ((ISupportInitialize)(this.notBeyondNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.beginDelayNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.beginPeriodNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.beginIterationsNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.endDelayNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.errorProvider1)).EndInit();
            this.multipleIntervalsGroupBox.ResumeLayout(false);
            this.multipleIntervalsGroupBox.PerformLayout();
            this.manualIntervalGroupBox.ResumeLayout(false);
            ((ISupportInitialize)(this.errorPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
