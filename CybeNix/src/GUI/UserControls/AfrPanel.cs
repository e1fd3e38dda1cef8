/*
 * Edits a bin size and its time unit, both kept in the shared object
 * UserSettings.Instance.fraSettings. Initialize must run once after construction: it fills the
 * unit list in binSizeUnits order, then LoadDefaultValues copies the stored values into the
 * controls. Each change handler writes its control's value back into the shared object and passes
 * that object to the parent's OnSettingsChanged. LoadValues swaps in a clone and reloads the
 * controls.
 */
using System;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.Configurations;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// Settings panel of the average firing rate plot. Each edit goes straight into
    /// UserSettings.Instance.fraSettings and is reported to the parent SettingsControl.
    /// </summary>
    public class AfrPanel : UserControl
    {
        #region Fields
        private System.ComponentModel.IContainer components = null;
        private Label binSizeLabel;
        private NumericUpDown binSizeNumericUpDown;
        private ComboBox binSizeUnitComboBox;

        /// <summary>
        /// The units offered for the bin size, in combo box order.
        /// </summary>
        private static readonly TimeUnitMeasures[] binSizeUnits = new TimeUnitMeasures[] { TimeUnitMeasures.Milliseconds, TimeUnitMeasures.Seconds };
        #endregion

        #region Properties
        /// <summary>
        /// Reads UserSettings on each access, so it follows LoadValues replacing the object.
        /// </summary>
        public FraSettings FraSettings
        {
            get { return UserSettings.Instance.fraSettings; }
        }
        #endregion

        #region Constructor
        public AfrPanel()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Fills the unit combo box and loads the current settings.
        /// </summary>
        public void Initialize()
        {
            // Items go in binSizeUnits order, so a combo box index is also an index into that
            // array.
            foreach (TimeUnitMeasures unit in binSizeUnits)
                binSizeUnitComboBox.Items.Add(InfoAttribute.GetText(unit));
            LoadDefaultValues();
        }

        /// <summary>
        /// Assigning SelectedIndex or Value raises the change handlers when the value differs, so
        /// loading also writes the same values back and notifies the parent. The stored binSize
        /// must lie in the control's range of 1 to 32767, or NumericUpDown throws.
        /// </summary>
        public void LoadDefaultValues()
        {
            binSizeUnitComboBox.SelectedIndex = Array.IndexOf(binSizeUnits, UserSettings.Instance.fraSettings.binSizeUnitMeasure);
            binSizeNumericUpDown.Value = UserSettings.Instance.fraSettings.binSize;
        }

        public void LoadValues(FraSettings fraSettings)
        {
            // Stores a clone so later edits here do not change the caller's object.
            UserSettings.Instance.fraSettings = (FraSettings)fraSettings.Clone();
            LoadDefaultValues();
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// The panel must sit directly in a SettingsControl, or the cast throws. The parent gets
        /// the shared settings object itself.
        /// </summary>
        private void binSizeNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // The range of 1 to 32767 is the positive range of short, so the cast keeps the value.
            UserSettings.Instance.fraSettings.binSize = (short)binSizeNumericUpDown.Value;
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.fraSettings);
        }

        private void binSizeUnitComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index maps back through binSizeUnits: index 1 gives Seconds.
            UserSettings.Instance.fraSettings.binSizeUnitMeasure = binSizeUnits[binSizeUnitComboBox.SelectedIndex];
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.fraSettings);
        }
        #endregion

        #region Clean Up
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// ValueChanged is hooked only after Value is set to 1, so building the control does not
        /// run the handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.binSizeLabel = new System.Windows.Forms.Label();
            this.binSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.binSizeUnitComboBox = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.binSizeNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // binSizeLabel
            // 
            this.binSizeLabel.AutoSize = true;
            this.binSizeLabel.Location = new System.Drawing.Point(3, 9);
            this.binSizeLabel.Name = "binSizeLabel";
            this.binSizeLabel.Text = "Bin Size:";
            // 
            // binSizeNumericUpDown
            // 
            this.binSizeNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.binSizeNumericUpDown.Location = new System.Drawing.Point(150, 7);
            this.binSizeNumericUpDown.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.binSizeNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.binSizeNumericUpDown.Name = "binSizeNumericUpDown";
            this.binSizeNumericUpDown.Size = new System.Drawing.Size(63, 20);
            this.binSizeNumericUpDown.TabIndex = 0;
            this.binSizeNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.binSizeNumericUpDown.ValueChanged += new System.EventHandler(this.binSizeNumericUpDown_ValueChanged);
            // 
            // binSizeUnitComboBox
            // 
            this.binSizeUnitComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.binSizeUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.binSizeUnitComboBox.Location = new System.Drawing.Point(219, 6);
            this.binSizeUnitComboBox.Name = "binSizeUnitComboBox";
            this.binSizeUnitComboBox.Size = new System.Drawing.Size(56, 21);
            this.binSizeUnitComboBox.TabIndex = 1;
            this.binSizeUnitComboBox.SelectedIndexChanged += new System.EventHandler(this.binSizeUnitComboBox_SelectedIndexChanged);
            // 
            // AfrPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.binSizeLabel);
            this.Controls.Add(this.binSizeNumericUpDown);
            this.Controls.Add(this.binSizeUnitComboBox);
            this.Name = "AfrPanel";
            this.Size = new System.Drawing.Size(281, 36);
            ((System.ComponentModel.ISupportInitialize)(this.binSizeNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
