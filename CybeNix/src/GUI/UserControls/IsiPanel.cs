/*
 * Shows the inter spike interval histogram settings from UserSettings.Instance.isiSettings in four
 * controls and writes each edit back to that object. Initialize fills the plot type list, then
 * LoadDefaultValues copies the stored values into the controls. LoadValues first swaps in a clone
 * of a given object. Each change handler updates one field and passes the whole settings object to
 * the parent SettingsControl. Loading values fires those same handlers for every control whose
 * value changes.
 */
using System;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.Configurations;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// Settings panel of the inter spike interval histograms. Each edit goes straight into
    /// UserSettings.Instance.isiSettings and is reported to the parent SettingsControl.
    /// </summary>
    public class IsiPanel : UserControl
    {
        #region Fields
        private System.ComponentModel.IContainer components = null;
        private Label plotTypeLabel;
        private ComboBox plotTypeComboBox;
        private Label binSizeLabel;
        private NumericUpDown binSizeNumericUpDown;
        private Label maxIsiLabel;
        private NumericUpDown maxIsiNumericUpDown;
        private Label maxYAxisLabel;
        private NumericUpDown maxYAxisNumericUpDown;
        #endregion

        #region Properties
        /// <summary>
        /// Reads UserSettings on each access, so it follows LoadValues replacing the object.
        /// </summary>
        public IsiSettings IsiSettings
        {
            get { return UserSettings.Instance.isiSettings; }
        }
        #endregion

        #region Constructor
        public IsiPanel()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Fills the plot type combo box (item index equals enum value) and loads the current settings.
        /// </summary>
        public void Initialize()
        {
            // Items must exist before LoadDefaultValues runs, because setting SelectedIndex past
            // the item count throws. The loop stops before IsiPlotType.none, so that value has no
            // item and item i is enum value i.
            for (int i = 0; i < (int)IsiPlotType.none; i++)
                plotTypeComboBox.Items.Add(InfoAttribute.GetText((IsiPlotType)i));
            LoadDefaultValues();
        }

        public void LoadDefaultValues()
        {
            // Each assignment that changes a control's value fires its handler, which casts Parent
            // to SettingsControl, so the panel must already sit in one. NumericUpDown throws if a
            // stored value lies outside its Minimum and Maximum.
            plotTypeComboBox.SelectedIndex = (int)UserSettings.Instance.isiSettings.plotType;
            binSizeNumericUpDown.Value = (decimal)UserSettings.Instance.isiSettings.binSize;
            maxIsiNumericUpDown.Value = UserSettings.Instance.isiSettings.maxIsiValue;
            maxYAxisNumericUpDown.Value = (decimal)UserSettings.Instance.isiSettings.maxYAxisValue;
            // Runs last so the enabled state matches the loaded plot type even when SelectedIndex
            // did not change and its handler did not run.
            EnableDisable();
        }

        public void LoadValues(IsiSettings isiSettings)
        {
            // Stores a clone so later edits here do not change the caller's object.
            UserSettings.Instance.isiSettings = (IsiSettings)isiSettings.Clone();
            // Handlers fired while loading write into the new clone, not into the caller's object.
            LoadDefaultValues();
        }

        /// <summary>
        /// The semi-logarithmic plot takes its bins from the preferences, so bin size and maximum
        /// interval apply only to the linear plot.
        /// </summary>
        private void EnableDisable()
        {
            // The chained assignment gives all four Enabled properties one result; an index of -1
            // (nothing selected) counts as not linear.
            binSizeLabel.Enabled = binSizeNumericUpDown.Enabled = maxIsiLabel.Enabled = maxIsiNumericUpDown.Enabled =
                plotTypeComboBox.SelectedIndex == (int)IsiPlotType.Linear;
        }
        #endregion

        #region Event handlers
        private void plotTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.isiSettings.plotType = (IsiPlotType)plotTypeComboBox.SelectedIndex;
            EnableDisable();
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.isiSettings);
        }

        private void binSizeNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.isiSettings.binSize = (float)binSizeNumericUpDown.Value;
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.isiSettings);
        }

        private void maxIsiNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Each handler converts the decimal Value to the field's type: float for bin size and
            // y axis maximum, short here.
            UserSettings.Instance.isiSettings.maxIsiValue = (short)maxIsiNumericUpDown.Value;
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.isiSettings);
        }

        private void maxYAxisNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.isiSettings.maxYAxisValue = (float)maxYAxisNumericUpDown.Value;
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.isiSettings);
        }
        #endregion

        #region Clean Up
        /// <summary>
        /// Only the designer container is released here; the base class disposes the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.plotTypeLabel = new System.Windows.Forms.Label();
            this.plotTypeComboBox = new System.Windows.Forms.ComboBox();
            this.binSizeLabel = new System.Windows.Forms.Label();
            this.binSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.maxIsiLabel = new System.Windows.Forms.Label();
            this.maxIsiNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.maxYAxisLabel = new System.Windows.Forms.Label();
            this.maxYAxisNumericUpDown = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.binSizeNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIsiNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxYAxisNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // plotTypeLabel
            // 
            this.plotTypeLabel.AutoSize = true;
            this.plotTypeLabel.Location = new System.Drawing.Point(3, 9);
            this.plotTypeLabel.Name = "plotTypeLabel";
            this.plotTypeLabel.Text = "Plot Type:";
            // 
            // plotTypeComboBox
            // 
            this.plotTypeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.plotTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.plotTypeComboBox.Location = new System.Drawing.Point(150, 6);
            this.plotTypeComboBox.Name = "plotTypeComboBox";
            this.plotTypeComboBox.Size = new System.Drawing.Size(118, 21);
            this.plotTypeComboBox.TabIndex = 0;
            this.plotTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.plotTypeComboBox_SelectedIndexChanged);
            // 
            // binSizeLabel
            // 
            this.binSizeLabel.AutoSize = true;
            this.binSizeLabel.Location = new System.Drawing.Point(3, 36);
            this.binSizeLabel.Name = "binSizeLabel";
            this.binSizeLabel.Text = "Bin Size [ms]:";
            // 
            // binSizeNumericUpDown
            // 
            this.binSizeNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.binSizeNumericUpDown.DecimalPlaces = 1;
            this.binSizeNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.binSizeNumericUpDown.Location = new System.Drawing.Point(198, 34);
            this.binSizeNumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.binSizeNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.binSizeNumericUpDown.Name = "binSizeNumericUpDown";
            this.binSizeNumericUpDown.Size = new System.Drawing.Size(70, 20);
            this.binSizeNumericUpDown.TabIndex = 1;
            this.binSizeNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.binSizeNumericUpDown.ValueChanged += new System.EventHandler(this.binSizeNumericUpDown_ValueChanged);
            // 
            // maxIsiLabel
            // 
            this.maxIsiLabel.AutoSize = true;
            this.maxIsiLabel.Location = new System.Drawing.Point(3, 62);
            this.maxIsiLabel.Name = "maxIsiLabel";
            this.maxIsiLabel.Text = "Max ISI [ms]:";
            // 
            // maxIsiNumericUpDown
            // 
            this.maxIsiNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.maxIsiNumericUpDown.Location = new System.Drawing.Point(198, 60);
            this.maxIsiNumericUpDown.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.maxIsiNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.maxIsiNumericUpDown.Name = "maxIsiNumericUpDown";
            this.maxIsiNumericUpDown.Size = new System.Drawing.Size(70, 20);
            this.maxIsiNumericUpDown.TabIndex = 2;
            this.maxIsiNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.maxIsiNumericUpDown.ValueChanged += new System.EventHandler(this.maxIsiNumericUpDown_ValueChanged);
            // 
            // maxYAxisLabel
            // 
            this.maxYAxisLabel.AutoSize = true;
            this.maxYAxisLabel.Location = new System.Drawing.Point(3, 88);
            this.maxYAxisLabel.Name = "maxYAxisLabel";
            this.maxYAxisLabel.Text = "Max Probability per bin:";
            // 
            // maxYAxisNumericUpDown
            // 
            this.maxYAxisNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.maxYAxisNumericUpDown.DecimalPlaces = 2;
            this.maxYAxisNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.maxYAxisNumericUpDown.Location = new System.Drawing.Point(198, 86);
            this.maxYAxisNumericUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.maxYAxisNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.maxYAxisNumericUpDown.Name = "maxYAxisNumericUpDown";
            this.maxYAxisNumericUpDown.Size = new System.Drawing.Size(70, 20);
            this.maxYAxisNumericUpDown.TabIndex = 3;
            this.maxYAxisNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.maxYAxisNumericUpDown.ValueChanged += new System.EventHandler(this.maxYAxisNumericUpDown_ValueChanged);
            // 
            // IsiPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.plotTypeLabel);
            this.Controls.Add(this.plotTypeComboBox);
            this.Controls.Add(this.binSizeLabel);
            this.Controls.Add(this.binSizeNumericUpDown);
            this.Controls.Add(this.maxIsiLabel);
            this.Controls.Add(this.maxIsiNumericUpDown);
            this.Controls.Add(this.maxYAxisLabel);
            this.Controls.Add(this.maxYAxisNumericUpDown);
            this.Name = "IsiPanel";
            this.Size = new System.Drawing.Size(274, 114);
            ((System.ComponentModel.ISupportInitialize)(this.binSizeNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIsiNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxYAxisNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
