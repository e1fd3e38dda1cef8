/*
 * Lets the user pick three bias levels and sends them to the acquisition device as one four-byte
 * command. The constructor subscribes to the static AcqController start and stop events, so the
 * trimming controls can only be used while an acquisition is running. A Trim click turns the three
 * combo box choices into bit strings, Trim_Debug parses them into bytes behind a fixed command
 * byte, and SendFPGAMessage passes that frame to the current AcqController.BioCam.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// Small tool window. Its trimming group can be used only while an acquisition is running.
    /// </summary>
    public class AdvSettingsForm : Form
    {
        public AdvSettingsForm()
        {
            // Must run before the lines below, because the handlers and SelectedIndex calls use
            // controls that this call creates.
            InitializeComponent();

            // The designer starts the group disabled, so these two handlers are what enable and
            // disable it around an acquisition.
            Acquisition.AcqController.AcqStarted += delegate { groupBoxTrimSet.Enabled = true; };
            Acquisition.AcqController.AcqStopped += delegate { groupBoxTrimSet.Enabled = false; };

            // Index 4 is "1.00" in each list, so all three biases start at 1.00.
            PixBiasText.SelectedIndex  = 4;
            ColAmpBiasText.SelectedIndex  = 4;
            OutAmpBiasText.SelectedIndex  = 4;
        }

        /// <summary>
        /// Create FPGA message according to the selected bias, send COMMAND to start the trimimg process.
        /// </summary>
        private void TrimButton_Click(object sender, EventArgs e)
        {
            // The switches below replace param1 with 3 output-amp bits, then 3 column-amp bits,
            // then 2 pixel bits, most significant first.
            string param1 = "00000000";
            // Nothing in this method changes param3, so the last byte of the frame is 0x00 on
            // every Trim click.
            string param3 = "00000000";
            // Every branch of the pixel switch, including default, assigns param2, so it is
            // definitely assigned by the time Trim_Debug is called.
            string param2;

            // With DropDownList style, Text is the text of the selected item, so these cases match
            // the designer's item strings exactly. If no case matches, param1 keeps its eight
            // zeros and the later appends make it longer than a byte.
            switch (OutAmpBiasText.Text)
            {
                case "2.00": param1 = "111"; break;
                case "1.75": param1 = "011"; break;
                case "1.50": param1 = "101"; break;
                case "1.25": param1 = "001"; break;
                case "1.00": param1 = "110"; break;
                case "0.75": param1 = "010"; break;
                case "0.50": param1 = "100"; break;
                case "0.25": param1 = "000"; break;
            }
            // Appended after the output-amp bits, so reordering the switches changes the byte
            // layout.
            switch (ColAmpBiasText.Text)
            {
                // Example: output-amp 2.00 gives "111", and column-amp 0.75 then makes param1
                // "111010".
                case "2.00": param1 = param1 + "111"; break;
                case "1.75": param1 = param1 + "011"; break;
                case "1.50": param1 = param1 + "101"; break;
                case "1.25": param1 = param1 + "001"; break;
                case "1.00": param1 = param1 + "110"; break;
                case "0.75": param1 = param1 + "010"; break;
                case "0.50": param1 = param1 + "100"; break;
                case "0.25": param1 = param1 + "000"; break;
            }
            // 2.00–1.25 and 1.00–0.25 reuse the same two low codes, and bit 7 of param2 (0x80)
            // selects the upper range. Example: 1.00 on all three gives param1 "11011011" (0xDB)
            // and param2 0x00.
            switch (PixBiasText.Text)
            {
                // 2.00 and 1.00 share the low bits "11". Example: pixel 2.00 with both amps at
                // 1.00 gives param1 "11011011" (0xDB) and param2 "10000000" (0x80).
                case "2.00":
                    param2 = "10000000";

                    param1 = param1 + "11";
                    break;
                case "1.75":
                    param2 = "10000000";

                    param1 = param1 + "01";
                    break;
                case "1.50":
                    param2 = "10000000";

                    param1 = param1 + "10";
                    break;
                case "1.25":
                    param2 = "10000000";

                    param1 = param1 + "00";
                    break;
                case "1.00":
                    param2 = "00000000";

                    param1 = param1 + "11";
                    break;
                case "0.75":
                    param2 = "00000000";

                    param1 = param1 + "01";
                    break;
                case "0.50":
                    param2 = "00000000";

                    param1 = param1 + "10";
                    break;
                case "0.25":
                    param2 = "00000000";

                    param1 = param1 + "00";
                    break;
                // Not reached while the box keeps DropDownList style and has a selection. If
                // reached, param1 would hold only six digits.
                default:
                    param2 = "00000000";
                    break;
            }
            // The returned bool is not used here; when no device is attached, SendFPGAMessage
            // reports it in a message box.
            Trim_Debug(param1, param2, param3);
        }

        /// <summary>
        /// Each string is parsed as base 2. Digits other than 0 and 1 throw FormatException, and
        /// more than eight digits overflow a byte. Command "01100010" is 0x62.
        /// </summary>
        public bool Trim_Debug(string param1, string param2, string param3)
        {
            string command = "01100010";
            bool retVal;
            // The arguments are evaluated left to right, so a malformed string throws before
            // SendFPGAMessage is called and nothing is sent.
            retVal = SendFPGAMessage(Convert.ToByte(command, 2), Convert.ToByte(param1, 2), Convert.ToByte(param2, 2), Convert.ToByte(param3, 2));
            return retVal;
        }

        /// <summary>
        /// Sends a four-byte frame in the order command, message0, message1, message2. Shows an
        /// error and returns false when no device is attached; otherwise returns the device's
        /// SendCommand result.
        /// </summary>
        public bool SendFPGAMessage(byte command, byte message0, byte message1, byte message2)
        {
            {
                Acquisition.IBioCam biocam = Acquisition.AcqController.BioCam;
                if (biocam == null)
                {
                    MainForm.Instance.ShowMessageForm("No BioCam found!", "", "", BWMessageIcon.FatalError);
                    return false;
                }

                // SendCommand receives the bytes in the order of the parameters, and its boolean
                // result becomes this method's return value.
                if (Acquisition.AcqController.BioCam.SendCommand(new Byte[] { command, message0, message1, message2 }))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// _components is never assigned in InitializeComponent, so the null check keeps this from
        /// throwing. base.Dispose then disposes the form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_components != null)
                    _components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer _components;
        private System.Windows.Forms.GroupBox groupBoxTrimSet;
        private System.Windows.Forms.ComboBox OutAmpBiasText;
        private System.Windows.Forms.ComboBox ColAmpBiasText;
        private System.Windows.Forms.ComboBox PixBiasText;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button TrimButton;

        /// <summary>
        /// All three combo boxes get the same eight items in the same order. The constructor's
        /// SelectedIndex 4 and the string cases in TrimButton_Click both depend on that list. The
        /// group starts disabled and the Click handler is attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxTrimSet = new System.Windows.Forms.GroupBox();
            this.OutAmpBiasText = new System.Windows.Forms.ComboBox();
            this.ColAmpBiasText = new System.Windows.Forms.ComboBox();
            this.PixBiasText = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.TrimButton = new System.Windows.Forms.Button();
            this.groupBoxTrimSet.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxTrimSet
            // 
            this.groupBoxTrimSet.Controls.Add(this.OutAmpBiasText);
            this.groupBoxTrimSet.Controls.Add(this.ColAmpBiasText);
            this.groupBoxTrimSet.Controls.Add(this.PixBiasText);
            this.groupBoxTrimSet.Controls.Add(this.label8);
            this.groupBoxTrimSet.Controls.Add(this.label2);
            this.groupBoxTrimSet.Controls.Add(this.label4);
            this.groupBoxTrimSet.Controls.Add(this.TrimButton);
            this.groupBoxTrimSet.Cursor = System.Windows.Forms.Cursors.Default;
            this.groupBoxTrimSet.Enabled = false;
            this.groupBoxTrimSet.Location = new System.Drawing.Point(12, 12);
            this.groupBoxTrimSet.Name = "groupBoxTrimSet";
            this.groupBoxTrimSet.Size = new System.Drawing.Size(156, 125);
            this.groupBoxTrimSet.TabIndex = 81;
            this.groupBoxTrimSet.TabStop = false;
            this.groupBoxTrimSet.Text = "Trimming APS-MEA";
            // 
            // OutAmpBiasText
            // 
            this.OutAmpBiasText.AllowDrop = true;
            this.OutAmpBiasText.Cursor = System.Windows.Forms.Cursors.Default;
            this.OutAmpBiasText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.OutAmpBiasText.FormattingEnabled = true;
            this.OutAmpBiasText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.OutAmpBiasText.Items.AddRange(new object[] {
            "2.00",
            "1.75",
            "1.50",
            "1.25",
            "1.00",
            "0.75",
            "0.50",
            "0.25"});
            this.OutAmpBiasText.Location = new System.Drawing.Point(88, 67);
            this.OutAmpBiasText.Name = "OutAmpBiasText";
            this.OutAmpBiasText.Size = new System.Drawing.Size(56, 21);
            this.OutAmpBiasText.TabIndex = 63;
            this.OutAmpBiasText.Tag = "";
            // 
            // ColAmpBiasText
            // 
            this.ColAmpBiasText.AllowDrop = true;
            this.ColAmpBiasText.Cursor = System.Windows.Forms.Cursors.Default;
            this.ColAmpBiasText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ColAmpBiasText.FormattingEnabled = true;
            this.ColAmpBiasText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ColAmpBiasText.Items.AddRange(new object[] {
            "2.00",
            "1.75",
            "1.50",
            "1.25",
            "1.00",
            "0.75",
            "0.50",
            "0.25"});
            this.ColAmpBiasText.Location = new System.Drawing.Point(88, 42);
            this.ColAmpBiasText.Name = "ColAmpBiasText";
            this.ColAmpBiasText.Size = new System.Drawing.Size(56, 21);
            this.ColAmpBiasText.TabIndex = 62;
            this.ColAmpBiasText.Tag = "";
            // 
            // PixBiasText
            // 
            this.PixBiasText.AllowDrop = true;
            this.PixBiasText.Cursor = System.Windows.Forms.Cursors.Default;
            this.PixBiasText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PixBiasText.FormattingEnabled = true;
            this.PixBiasText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.PixBiasText.Items.AddRange(new object[] {
            "2.00",
            "1.75",
            "1.50",
            "1.25",
            "1.00",
            "0.75",
            "0.50",
            "0.25"});
            this.PixBiasText.Location = new System.Drawing.Point(88, 18);
            this.PixBiasText.Name = "PixBiasText";
            this.PixBiasText.Size = new System.Drawing.Size(56, 21);
            this.PixBiasText.TabIndex = 61;
            this.PixBiasText.Tag = "";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 68);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(74, 13);
            this.label8.TabIndex = 60;
            this.label8.Text = "OutAmp Bias I";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 13);
            this.label2.TabIndex = 58;
            this.label2.Text = "ColAmp Bias I";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(24, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(58, 13);
            this.label4.TabIndex = 56;
            this.label4.Text = "Pixel Bias I";
            // 
            // TrimButton
            // 
            this.TrimButton.Location = new System.Drawing.Point(85, 94);
            this.TrimButton.Name = "TrimButton";
            this.TrimButton.Size = new System.Drawing.Size(59, 19);
            this.TrimButton.TabIndex = 4;
            this.TrimButton.Text = "Trim";
            this.TrimButton.UseVisualStyleBackColor = true;
            this.TrimButton.Click += new System.EventHandler(this.TrimButton_Click);
            // 
            // AdvSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(179, 144);
            this.Controls.Add(this.groupBoxTrimSet);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AdvSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Advanced Settings";
            this.groupBoxTrimSet.ResumeLayout(false);
            this.groupBoxTrimSet.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
