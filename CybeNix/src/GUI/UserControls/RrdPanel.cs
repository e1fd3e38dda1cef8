/*
 * Edits the RecRep settings held in UserSettings.Instance.rrdSettings through a small WinForms
 * panel. Each control's change handler writes its value straight into that shared settings object
 * and then calls OnSettingsChanged on the parent, cast to SettingsControl. LoadDefaultValues
 * pushes the stored settings into the controls, and LoadValues first replaces the stored settings
 * with what Clone returns. EnableDisable greys out controls according to recRepMode and the
 * selected image value. The SizeChanged handler reflows the controls into one of three layouts and
 * sets the panel height to fit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CybeNix.Configurations;
using CybeNix.Common;

namespace CybeNix.GUI.UserControls
{
    public class RrdPanel : UserControl
    {
        #region << Fields >>

        /// <summary>
        /// Set by every constructor call, so it holds the most recently constructed panel.
        /// </summary>
        private static RrdPanel rrdPanelInstance;

        /// <summary>
        /// Changed only through RecRepMode so that EnableDisable runs after every change.
        /// </summary>
        private bool recRepMode;

        private IContainer components;
        private Label deviceImageDisplayedValueLabel;
        private ComboBox deviceImageDisplayedValueComboBox;
        private Label rawTracesDisplayedIntervalLabel;
        private Label varianceBinLabel;
        private NumericUpDown rawTracesDisplayedIntervalNumericUpDown;
        private NumericUpDown varianceBinNumericUpDown;
        private Label varianceGainLabel;
        private NumericUpDown varianceGainUpDown;
        private CheckBox showBinCheckBox;
        #endregion

        #region << Properties >>

        /// <summary>
        /// Returns null until a panel has been constructed.
        /// </summary>
        public static RrdPanel Instance
        {
            get { return rrdPanelInstance; }
        }

        /// <summary>
        /// Returns the shared settings object itself, so changes made through it do not show in the
        /// controls until LoadDefaultValues runs.
        /// </summary>
        public RrdSettings RrdSettings
        {
            get { return UserSettings.Instance.rrdSettings; }
        }

        public bool RecRepMode
        {
            get { return recRepMode; }
            set
            {
                recRepMode = value;
                EnableDisable();
            }
        }

        /// <summary>
        /// These properties expose the controls themselves, so callers can read values or subscribe
        /// to their events directly.
        /// </summary>
        public NumericUpDown RawTracesDisplayedInterval
        {
            get { return rawTracesDisplayedIntervalNumericUpDown; }
        }

        public NumericUpDown BinSizeDeviceImage
        {
            get { return varianceBinNumericUpDown; }
        }

        public NumericUpDown GainVariance
        {
            get { return varianceGainUpDown; }
        }

        /// <summary>
        /// SelectedIndex is -1 before an item is selected, which casts to an enum value outside the
        /// two items added by Initialize. Setting this raises SelectedIndexChanged, which updates
        /// the settings and notifies the parent.
        /// </summary>
        public DeviceImageDisplayedValue DeviceImageDisplayedValue
        {
            get { return (DeviceImageDisplayedValue)deviceImageDisplayedValueComboBox.SelectedIndex; }
            set { deviceImageDisplayedValueComboBox.SelectedIndex = (int)value; }
        }

        public CheckBox ShowBin
        {
            get { return showBinCheckBox; }
        }
        #endregion

        #region << Constuctor >>

        /// <summary>
        /// Object that allow modify RecRep settings
        /// </summary>
        public RrdPanel()
        {
            InitializeComponent();

            rrdPanelInstance = this;
        }
        #endregion

        #region << Methods >>
        /// <summary>
        /// Fills the device image displayed value combo box and loads the current settings
        /// </summary>
        public void Initialize()
        {
            // Adds exactly two items, so combo index 0 and 1 line up with enum values 0 and 1;
            // every SelectedIndex cast relies on this order. Calling Initialize again appends a
            // second pair.
            for (int val = 0; val < 2; val++)
            {
                deviceImageDisplayedValueComboBox.Items.Add(InfoAttribute.GetText((DeviceImageDisplayedValue)val));
            }

            // Must come after the items exist, since assigning SelectedIndex beyond the item count
            // throws.
            LoadDefaultValues();
        }

        /// <summary>
        /// Loads the values stored in the current RecRep settings
        /// </summary>
        public void LoadDefaultValues()
        {
            // Each assignment here that changes a control's value raises its change handler, which
            // writes the same value back and notifies the parent.
            deviceImageDisplayedValueComboBox.SelectedIndex = (int)UserSettings.Instance.rrdSettings.deviceImageDisplayedValue;

            // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum; for
            // example a stored varianceBin of 1 is below the minimum of 2.
            varianceBinNumericUpDown.Value = (decimal)UserSettings.Instance.rrdSettings.varianceBin;
            varianceGainUpDown.Value = (decimal)UserSettings.Instance.rrdSettings.varianceGain;
            rawTracesDisplayedIntervalNumericUpDown.Value = (decimal)UserSettings.Instance.rrdSettings.rawDisplayedInterval;
            showBinCheckBox.Checked = UserSettings.Instance.rrdSettings.showBin;

            // Needed because the selected image value may have changed while recRepMode did not.
            EnableDisable();
        }

        /// <summary>
        /// Loads the values that are in the rrdSettings parameter. Typically used when changing the 
        /// current user.  
        /// </summary>
        /// <param name="rrdSettings">The RrdSettings object to be loaded.</param>
        public void LoadValues(RrdSettings rrdSettings)
        {
            // Stores what Clone returns rather than the passed object, then pushes it into the
            // controls.
            UserSettings.Instance.rrdSettings = (RrdSettings)rrdSettings.Clone();

            LoadDefaultValues();
        }

        /// <summary>
        /// Setter for the raw traces displayed interval.
        /// </summary>
        /// <param name="val">Value to be set</param>
        public void SetRawTracesDisplayedInterval(decimal val)
        {
            // Values outside the control's range, such as 0 or 20000, are ignored and leave both
            // the control and the setting unchanged.
            if (val >= rawTracesDisplayedIntervalNumericUpDown.Minimum && val <= rawTracesDisplayedIntervalNumericUpDown.Maximum)
            {
                // The handler is detached so this programmatic change does not notify the parent,
                // and is reattached afterwards.
                rawTracesDisplayedIntervalNumericUpDown.ValueChanged -= rawTracesDisplayedIntervalNumericUpDown_ValueChanged;
                rawTracesDisplayedIntervalNumericUpDown.Value = val;
                // Written here because the detached handler will not do it.
                UserSettings.Instance.rrdSettings.rawDisplayedInterval = (float)val;
                rawTracesDisplayedIntervalNumericUpDown.ValueChanged += rawTracesDisplayedIntervalNumericUpDown_ValueChanged;
            }
        }

        private void EnableDisable()
        {
            rawTracesDisplayedIntervalLabel.Enabled = rawTracesDisplayedIntervalNumericUpDown.Enabled = deviceImageDisplayedValueLabel.Enabled = deviceImageDisplayedValueComboBox.Enabled = recRepMode;

            // The variance controls are enabled only in RecRep mode with image index 0 selected;
            // index 1 or -1 disables them.
            if (recRepMode && deviceImageDisplayedValueComboBox.SelectedIndex == 0)
            {
                varianceGainLabel.Enabled = true;
                varianceGainUpDown.Enabled = true;
                varianceBinLabel.Enabled = true;
                varianceBinNumericUpDown.Enabled = true;
                showBinCheckBox.Enabled = true;
            }
            else
            {
                varianceGainLabel.Enabled = false;
                varianceGainUpDown.Enabled = false;
                varianceBinLabel.Enabled = false;
                varianceBinNumericUpDown.Enabled = false;
                showBinCheckBox.Enabled = false;
            }
        }

        /// <summary>
        /// The change handlers throw if Parent is null or is not a SettingsControl.
        /// </summary>
        private void rawTracesDisplayedIntervalNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.rrdSettings.rawDisplayedInterval = (float)rawTracesDisplayedIntervalNumericUpDown.Value;
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.rrdSettings);
        }

        private void varianceGainUpDown_ValueChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.rrdSettings.varianceGain = (float)varianceGainUpDown.Value;
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.rrdSettings);
        }

        private void varianceBinNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // The cast truncates the one-decimal value, so 15.7 is stored as 15.
            UserSettings.Instance.rrdSettings.varianceBin = (int)varianceBinNumericUpDown.Value;
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.rrdSettings);
        }

        private void deviceImageDisplayedValueComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Enable state is updated before the parent is notified, so the parent sees the new
            // state.
            UserSettings.Instance.rrdSettings.deviceImageDisplayedValue = (DeviceImageDisplayedValue)deviceImageDisplayedValueComboBox.SelectedIndex;
            EnableDisable();
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.rrdSettings);
        }

        private void showBinCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.rrdSettings.showBin = showBinCheckBox.Checked;
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.rrdSettings);
        }

        /// <summary>
        /// Picks the widest layout that fits. With the designer sizes, the one-row variance layout
        /// needs 36+6+42+6+47+6+47+6 = 196, and the two-column layout needs 91+6+70+6 = 173, so the
        /// default width of 190 gives the middle layout.
        /// </summary>
        private void RrdPanel_SizeChanged(object sender, EventArgs e)
        {
            int border = 6;
            int gap = 3;
            int left = rawTracesDisplayedIntervalLabel.Left;
            int sec = gap + rawTracesDisplayedIntervalLabel.Left;

            // Widest layout: inputs are right-aligned on the rows of their labels, and gain and
            // bin share one row.
            if (Width >= (varianceGainLabel.Right + border + varianceGainUpDown.Width + border + varianceBinLabel.Width +
                border + varianceBinNumericUpDown.Width + border))
            {
                rawTracesDisplayedIntervalNumericUpDown.Location = new Point(Width - border - rawTracesDisplayedIntervalNumericUpDown.Width, rawTracesDisplayedIntervalLabel.Top - gap);
                deviceImageDisplayedValueLabel.Location = new Point(left, rawTracesDisplayedIntervalNumericUpDown.Bottom + border + gap);
                deviceImageDisplayedValueComboBox.Location = new Point(Width - border - deviceImageDisplayedValueComboBox.Width, rawTracesDisplayedIntervalNumericUpDown.Bottom + border);
                varianceGainLabel.Location = new Point(left, deviceImageDisplayedValueComboBox.Bottom + border + gap);
                varianceGainUpDown.Location = new Point(varianceGainLabel.Right + border, deviceImageDisplayedValueComboBox.Bottom + border);
                varianceBinNumericUpDown.Location = new Point(Width - border - varianceBinNumericUpDown.Width, varianceGainUpDown.Top);
                varianceBinLabel.Location = new Point(varianceBinNumericUpDown.Left - border - varianceBinLabel.Width, varianceBinNumericUpDown.Top + gap);
                showBinCheckBox.Location = new Point(left + gap, varianceBinNumericUpDown.Bottom + border);
            }
            else if(Width >= (deviceImageDisplayedValueLabel.Right + border + deviceImageDisplayedValueComboBox.Width + border)) 
            {
                // Middle layout: the interval and image inputs stay beside their labels, while
                // gain and bin take separate rows.
                rawTracesDisplayedIntervalNumericUpDown.Location = new Point(Width - border - rawTracesDisplayedIntervalNumericUpDown.Width, rawTracesDisplayedIntervalLabel.Top - gap);
                deviceImageDisplayedValueLabel.Location = new Point(left, rawTracesDisplayedIntervalNumericUpDown.Bottom + border + gap);
                deviceImageDisplayedValueComboBox.Location = new Point(Width - border - deviceImageDisplayedValueComboBox.Width, rawTracesDisplayedIntervalNumericUpDown.Bottom + border);
                varianceGainLabel.Location = new Point(left, deviceImageDisplayedValueComboBox.Bottom + border + gap);
                varianceGainUpDown.Location = new Point(varianceGainLabel.Right + border + 6, deviceImageDisplayedValueComboBox.Bottom + border);
                varianceBinLabel.Location = new Point(varianceGainLabel.Left, varianceGainUpDown.Bottom + border + gap);
                varianceBinNumericUpDown.Location = new Point(varianceBinLabel.Right + border, varianceGainUpDown.Bottom + border);
                showBinCheckBox.Location = new Point(left + gap, varianceBinNumericUpDown.Bottom + border);
            } 
            else
            {
                // Narrowest layout: every input sits below its label, indented by sec, which is 3
                // pixels right of the labels.
                rawTracesDisplayedIntervalNumericUpDown.Location = new Point(sec, rawTracesDisplayedIntervalLabel.Bottom + border);
                deviceImageDisplayedValueLabel.Location = new Point(left, rawTracesDisplayedIntervalNumericUpDown.Bottom + border);
                deviceImageDisplayedValueComboBox.Location = new Point(sec, deviceImageDisplayedValueLabel.Bottom + border);
                varianceGainLabel.Location = new Point(left, deviceImageDisplayedValueComboBox.Bottom + border);
                varianceGainUpDown.Location = new Point(sec, varianceGainLabel.Bottom + border);
                varianceBinLabel.Location = new Point(left, varianceGainUpDown.Bottom + border);
                varianceBinNumericUpDown.Location = new Point(sec, varianceBinLabel.Bottom + border);
                showBinCheckBox.Location = new Point(left + gap, varianceBinNumericUpDown.Bottom + border);
            }
            // Setting Size here raises SizeChanged again when the height changes, but the repeat
            // pass at the same width yields the same height, so it stops there.
            Size = new Size(Width, showBinCheckBox.Bottom + border);
        }


        /// <summary>
        /// Disposes components only when called with disposing set to true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region << Component Designer generated code >>

        /// <summary>
        /// Each change handler is attached after that control's initial value is set, so the
        /// designer defaults neither reach the settings nor notify the parent.
        /// </summary>
        private void InitializeComponent()
        {
            this.deviceImageDisplayedValueLabel = new System.Windows.Forms.Label();
            this.deviceImageDisplayedValueComboBox = new System.Windows.Forms.ComboBox();
            this.rawTracesDisplayedIntervalLabel = new System.Windows.Forms.Label();
            this.varianceBinLabel = new System.Windows.Forms.Label();
            this.rawTracesDisplayedIntervalNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.varianceBinNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.varianceGainLabel = new System.Windows.Forms.Label();
            this.varianceGainUpDown = new System.Windows.Forms.NumericUpDown();
            this.showBinCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.rawTracesDisplayedIntervalNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.varianceBinNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.varianceGainUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // deviceImageDisplayedValueLabel
            // 
            this.deviceImageDisplayedValueLabel.AutoSize = true;
            this.deviceImageDisplayedValueLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceImageDisplayedValueLabel.Location = new System.Drawing.Point(3, 32);
            this.deviceImageDisplayedValueLabel.Name = "deviceImageDisplayedValueLabel";
            this.deviceImageDisplayedValueLabel.Size = new System.Drawing.Size(88, 13);
            this.deviceImageDisplayedValueLabel.TabIndex = 38;
            this.deviceImageDisplayedValueLabel.Text = "Image displaying:";
            // 
            // deviceImageDisplayedValueComboBox
            // 
            this.deviceImageDisplayedValueComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.deviceImageDisplayedValueComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceImageDisplayedValueComboBox.FormattingEnabled = true;
            this.deviceImageDisplayedValueComboBox.Location = new System.Drawing.Point(117, 29);
            this.deviceImageDisplayedValueComboBox.Name = "deviceImageDisplayedValueComboBox";
            this.deviceImageDisplayedValueComboBox.Size = new System.Drawing.Size(70, 21);
            this.deviceImageDisplayedValueComboBox.TabIndex = 37;
            this.deviceImageDisplayedValueComboBox.SelectedIndexChanged += new System.EventHandler(this.deviceImageDisplayedValueComboBox_SelectedIndexChanged);
            // 
            // rawTracesDisplayedIntervalLabel
            // 
            this.rawTracesDisplayedIntervalLabel.AutoSize = true;
            this.rawTracesDisplayedIntervalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rawTracesDisplayedIntervalLabel.Location = new System.Drawing.Point(3, 5);
            this.rawTracesDisplayedIntervalLabel.Name = "rawTracesDisplayedIntervalLabel";
            this.rawTracesDisplayedIntervalLabel.Size = new System.Drawing.Size(90, 13);
            this.rawTracesDisplayedIntervalLabel.TabIndex = 32;
            this.rawTracesDisplayedIntervalLabel.Text = "Raw interval [ms]:";
            // 
            // varianceBinLabel
            // 
            this.varianceBinLabel.AutoSize = true;
            this.varianceBinLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.varianceBinLabel.Location = new System.Drawing.Point(87, 60);
            this.varianceBinLabel.Name = "varianceBinLabel";
            this.varianceBinLabel.Size = new System.Drawing.Size(47, 13);
            this.varianceBinLabel.TabIndex = 36;
            this.varianceBinLabel.Text = "Bin [ms]:";
            // 
            // rawTracesDisplayedIntervalNumericUpDown
            // 
            this.rawTracesDisplayedIntervalNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rawTracesDisplayedIntervalNumericUpDown.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.rawTracesDisplayedIntervalNumericUpDown.Location = new System.Drawing.Point(130, 5);
            this.rawTracesDisplayedIntervalNumericUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.rawTracesDisplayedIntervalNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.rawTracesDisplayedIntervalNumericUpDown.Name = "rawTracesDisplayedIntervalNumericUpDown";
            this.rawTracesDisplayedIntervalNumericUpDown.Size = new System.Drawing.Size(57, 18);
            this.rawTracesDisplayedIntervalNumericUpDown.TabIndex = 31;
            this.rawTracesDisplayedIntervalNumericUpDown.ThousandsSeparator = true;
            this.rawTracesDisplayedIntervalNumericUpDown.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            this.rawTracesDisplayedIntervalNumericUpDown.ValueChanged += new System.EventHandler(this.rawTracesDisplayedIntervalNumericUpDown_ValueChanged);
            // 
            // varianceBinNumericUpDown
            // 
            this.varianceBinNumericUpDown.DecimalPlaces = 1;
            this.varianceBinNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.varianceBinNumericUpDown.Location = new System.Drawing.Point(140, 58);
            this.varianceBinNumericUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.varianceBinNumericUpDown.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.varianceBinNumericUpDown.Name = "varianceBinNumericUpDown";
            this.varianceBinNumericUpDown.Size = new System.Drawing.Size(47, 18);
            this.varianceBinNumericUpDown.TabIndex = 35;
            this.varianceBinNumericUpDown.ThousandsSeparator = true;
            this.varianceBinNumericUpDown.Value = new decimal(new int[] { 1500, 0, 0, 65536 });
            this.varianceBinNumericUpDown.ValueChanged += new System.EventHandler(this.varianceBinNumericUpDown_ValueChanged);
            // 
            // varianceGainLabel
            // 
            this.varianceGainLabel.AutoSize = true;
            this.varianceGainLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.varianceGainLabel.Location = new System.Drawing.Point(4, 60);
            this.varianceGainLabel.Name = "varianceGainLabel";
            this.varianceGainLabel.Size = new System.Drawing.Size(32, 13);
            this.varianceGainLabel.TabIndex = 34;
            this.varianceGainLabel.Text = "Gain:";
            // 
            // varianceGainUpDown
            // 
            this.varianceGainUpDown.DecimalPlaces = 1;
            this.varianceGainUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.varianceGainUpDown.Location = new System.Drawing.Point(39, 58);
            this.varianceGainUpDown.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.varianceGainUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.varianceGainUpDown.Name = "varianceGainUpDown";
            this.varianceGainUpDown.Size = new System.Drawing.Size(42, 18);
            this.varianceGainUpDown.TabIndex = 33;
            this.varianceGainUpDown.ThousandsSeparator = true;
            this.varianceGainUpDown.Value = new decimal(new int[] { 10, 0, 0, 0 });
            this.varianceGainUpDown.ValueChanged += new System.EventHandler(this.varianceGainUpDown_ValueChanged);
            // 
            // showBinCheckBox
            // 
            this.showBinCheckBox.AutoSize = true;
            this.showBinCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            this.showBinCheckBox.Location = new System.Drawing.Point(7, 82);
            this.showBinCheckBox.Name = "showBinCheckBox";
            this.showBinCheckBox.Size = new System.Drawing.Size(70, 17);
            this.showBinCheckBox.TabIndex = 39;
            this.showBinCheckBox.Text = "Show bin";
            this.showBinCheckBox.UseVisualStyleBackColor = true;
            this.showBinCheckBox.CheckedChanged += new System.EventHandler(this.showBinCheckBox_CheckedChanged);
            // 
            // RrdPanel
            // 
            this.Controls.Add(this.showBinCheckBox);
            this.Controls.Add(this.deviceImageDisplayedValueComboBox);
            this.Controls.Add(this.deviceImageDisplayedValueLabel);
            this.Controls.Add(this.rawTracesDisplayedIntervalLabel);
            this.Controls.Add(this.rawTracesDisplayedIntervalNumericUpDown);
            this.Controls.Add(this.varianceGainLabel);
            this.Controls.Add(this.varianceGainUpDown);
            this.Controls.Add(this.varianceBinLabel);
            this.Controls.Add(this.varianceBinNumericUpDown);
            this.Name = "RrdPanel";
            this.Size = new System.Drawing.Size(190, 109);
            this.SizeChanged += new System.EventHandler(this.RrdPanel_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rawTracesDisplayedIntervalNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.varianceBinNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.varianceGainUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
