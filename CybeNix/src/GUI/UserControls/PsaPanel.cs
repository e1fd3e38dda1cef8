/*
 * Edits the PSA section of the UserSettings singleton: LoadValues copies the stored values into
 * the controls, and each control's handler writes changes back. Binning, blanking, time frame and
 * plot type changes are also passed to the parent SettingsControl through OnSettingsChanged. The
 * max Y value and the tetanus frequency are only stored, without that notification.
 */
using System;
using System.Windows.Forms;
using CybeNix.Configurations;
using CybeNix.Common;

namespace CybeNix.GUI.UserControls
{
    public partial class PsaPanel : UserControl
    {
        public PsaPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Intended to be called once: each call appends three more combo items and attaches the
        /// handlers again. Most handlers are attached after their control receives its stored
        /// value, so loading does not write back or notify.
        /// </summary>
        public void LoadValues()
        {
            // Adds the texts of PsaTypes 0, 1 and 2. The combo index then equals the enum value,
            // which both the SelectedIndex assignment and the handler's cast depend on.
            for (int i = 0; i != 3; i++)
            {
                this.plotTypeCombo.Items.Add(InfoAttribute.GetText((PsaTypes)i));
            }

            this.binSizeNumericUpDown.Value = (decimal)UserSettings.Instance.psaSettings.binSize;
            this.binSizeNumericUpDown.ValueChanged += new EventHandler(binsizeNumericUpDown_ValueChanged);

            this.blankingWinNumericUpDown.Value = (decimal)UserSettings.Instance.psaSettings.blankingWindow;
            this.blankingWinNumericUpDown.ValueChanged += new EventHandler(blankingWinNumericUpDown_ValueChanged);

            this.timeFrameNumericUpDown.Value = UserSettings.Instance.psaSettings.timeFrame;
            this.timeFrameNumericUpDown.ValueChanged += new EventHandler(timeFrameNumericUpDown_ValueChanged);

            this.maxYNumericUpDown.Value = (decimal)UserSettings.Instance.psaSettings.maxYAxisValue;
            this.maxYNumericUpDown.ValueChanged += new EventHandler(maxYNumericUpDown_ValueChanged);

            this.plotTypeCombo.SelectedIndex = (int)UserSettings.Instance.psaSettings.plotType;
            this.plotTypeCombo.SelectedIndexChanged += new EventHandler(plotTypeCombo_SelectedIndexChanged);

            // This handler is attached before Checked is set, so a stored value of true raises it
            // and enables the tetanus frequency controls and the store button.
            this.tetanusCheckBox.CheckedChanged += new EventHandler(tetanusCheckBox_CheckedChanged);
            this.tetanusCheckBox.Checked = UserSettings.Instance.psaSettings.detectTetanus;
            this.tetanusFreqNumericUpDown.Value = UserSettings.Instance.psaSettings.tetanusFrequency;
            this.tetanusFreqNumericUpDown.ValueChanged += new EventHandler(tetanusFrequencyNumericUpDown_ValueChanged);
        }

        /// <summary>
        /// The decimal value is converted to float, for example 0.5 becomes 0.5f, and then the
        /// parent SettingsControl is notified.
        /// </summary>
        void binsizeNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.psaSettings.binSize = (float)this.binSizeNumericUpDown.Value;
            (this.Parent as SettingsControl).OnSettingsChanged(sender, UserSettings.Instance.psaSettings);
        }

        void blankingWinNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.psaSettings.blankingWindow = (float)this.blankingWinNumericUpDown.Value;
            (this.Parent as SettingsControl).OnSettingsChanged(sender, UserSettings.Instance.psaSettings);
        }

        /// <summary>
        /// The designer limits this to 0 through 5000, which fits in a short.
        /// </summary>
        void timeFrameNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.psaSettings.timeFrame = (short)this.timeFrameNumericUpDown.Value;
            (this.Parent as SettingsControl).OnSettingsChanged(sender, UserSettings.Instance.psaSettings);
        }

        /// <summary>
        /// The designer limits this to 0.1 through 1 in steps of 0.1; only the setting changes, and
        /// the parent is not notified.
        /// </summary>
        void maxYNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.psaSettings.maxYAxisValue = (float)this.maxYNumericUpDown.Value;
        }

        void plotTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.psaSettings.plotType = (PsaTypes)this.plotTypeCombo.SelectedIndex;
            (this.Parent as SettingsControl).OnSettingsChanged(sender, UserSettings.Instance.psaSettings);
        }

        /// <summary>
        /// Stores the flag and enables or disables the frequency label, the frequency input and the
        /// store button together.
        /// </summary>
        void tetanusCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool isDetectTetanus = this.tetanusCheckBox.Checked;
            UserSettings.Instance.psaSettings.detectTetanus = isDetectTetanus;
            if (isDetectTetanus)
            {
                this.tetanusFreqLabel.Enabled = true;
                this.tetanusFreqNumericUpDown.Enabled = true;
                this.storeRefArtButton.Enabled = true;
            }
            else
            {
                this.tetanusFreqLabel.Enabled = false;
                this.tetanusFreqNumericUpDown.Enabled = false;
                this.storeRefArtButton.Enabled = false;
            }
        }

        /// <summary>
        /// The designer minimum is 1 and NumericUpDown's default maximum is 100, so the byte cast
        /// keeps the value, for example 20 stays 20.
        /// </summary>
        void tetanusFrequencyNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.psaSettings.tetanusFrequency = (byte)this.tetanusFreqNumericUpDown.Value;
        }

        void storeRefArtButton_Click(object sender, EventArgs e)
        {
        }

        void clearRefArtButton_Click(object sender, EventArgs e)
        {
            this.clearRefArtButton.Enabled = false;
        }
    }
}
