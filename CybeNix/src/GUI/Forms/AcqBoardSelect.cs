/*
 * Lets the user choose which boards listed in BioCamDiscoverer.AcqBoardInfo are mounted. OnShown
 * builds one toggle-style check box per board and tags it with the board's index in that array;
 * every later refresh reads the board's data through that tag. Ticking a box only changes the
 * display and enables OK. The real mount and unmount calls run in OnFormClosing when the dialog
 * closes with OK, comparing each box with the board's current IsMounted. Any failure or declined
 * confirmation cancels the close so the user can adjust and retry.
 */
namespace CybeNix.GUI.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class AcqBoardSelect : Form
    {
        private IContainer components;
        private FlowLayoutPanel flowLayoutPanel;
        private Button okButton;
        private Button cancelButton;
        private readonly List<bool> m_checkedStates = new List<bool>();

        public AcqBoardSelect()
        {
            this.InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Subscribing here ties the static event to the shown form; OnFormClosed removes it.
            CybeNix.Acquisition.BioCamDiscoverer.AcqBoardConfigurationChanged += this.AcqBoardConfigurationChanged;
            for(int i = 0; i < CybeNix.Acquisition.BioCamDiscoverer.AcqBoardInfo.Length; i++)
            {
                var cb = new CheckBox();
                cb.AutoEllipsis = true;
                cb.Appearance = System.Windows.Forms.Appearance.Button;
                cb.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                cb.Name = "checkBox" + i;
                cb.Size = new System.Drawing.Size(250, 24);
                cb.TabIndex = i;
                cb.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                cb.UseVisualStyleBackColor = true;
                this.flowLayoutPanel.Controls.Add(cb);
                cb.Tag = i;
                // Checked is set before CheckedChanged is attached, so the initial states neither
                // enable OK nor run the change handler.
                cb.Checked = CybeNix.Acquisition.BioCamDiscoverer.AcqBoardInfo[i].IsMounted;
                this.UpdateButtonText(cb);
                this.m_checkedStates.Add(cb.Checked);
                cb.CheckedChanged += this.CheckBoxCheckedChanged;
            }
        }

        private void UpdateButtonText(CheckBox btn)
        {
            // Text is "<Model> <Id> - Mounted" or "- Unmounted" based on the box's own Checked
            // state. " (BioCAM)" and crimson text are added when HasBioCam is true. The text
            // reflects the pending choice, not the board's current IsMounted.
            btn.Text = $"{CybeNix.Acquisition.BioCamDiscoverer.AcqBoardInfo[(int)btn.Tag].Model} {CybeNix.Acquisition.BioCamDiscoverer.AcqBoardInfo[(int)btn.Tag].Id}";
            btn.Text += btn.Checked ? " - Mounted" : " - Unmounted";
            if (CybeNix.Acquisition.BioCamDiscoverer.AcqBoardInfo[(int)btn.Tag].HasBioCam)
            {
                btn.Text += " (BioCAM)";
            }
            btn.ForeColor = CybeNix.Acquisition.BioCamDiscoverer.AcqBoardInfo[(int)btn.Tag].HasBioCam ? System.Drawing.Color.Crimson : System.Drawing.Color.Black;
        }

        /// <summary>
        /// Only labels and colours are recomputed; the boxes' Checked states, and so the user's
        /// pending choices, are left as they are.
        /// </summary>
        private void ShowStatuses()
        {
            foreach(Control c in this.flowLayoutPanel.Controls)
            {
                var check = c as CheckBox;
                if (check == null)
                {
                    continue;
                }
                this.UpdateButtonText(check);
            }
        }

        private void AcqBoardConfigurationChanged(Object s, CybeNix.Acquisition.BioCamDiscoverer.AcqBoardConfigurationChangeEventArgs e)
        {
            this.ShowStatuses();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Any DialogResult other than OK closes without touching board state.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                foreach(Control c in this.flowLayoutPanel.Controls)
                {
                    if (!(c is CheckBox))
                    {
                        continue;
                    }
                    var check = c as CheckBox;
                    int boardIndex = (int)check.Tag;
                    // Boxes that match IsMounted are skipped. After a cancelled close, a second OK
                    // retries only the boards that still differ, and boards changed earlier in the
                    // loop stay changed.
                    if (check.Checked != CybeNix.Acquisition.BioCamDiscoverer.AcqBoardInfo[boardIndex].IsMounted)
                    {
                        if (check.Checked)
                        {
                            if (!CybeNix.Acquisition.BioCamDiscoverer.MountBoard(CybeNix.Acquisition.BioCamDiscoverer.AcqBoardInfo[boardIndex].Id))
                            {
                                // Reverting the box raises CheckedChanged, which refreshes its
                                // text. Cancelling keeps the dialog open, and returning stops
                                // processing the remaining boards.
                                MainForm.Instance.ShowMessageForm("Impossible to mount the board", "The acquisition board might be either in use by another process or not supported.");
                                check.Checked = false;
                                e.Cancel = true;
                                return;
                            }
                        }
                        else
                        {
                            bool result = false;
                            // A board with HasBioCam needs confirmation. On Yes the acquisition
                            // controller is terminated before the unmount; on No the close is
                            // cancelled and the box stays unticked.
                            if (CybeNix.Acquisition.BioCamDiscoverer.AcqBoardInfo[boardIndex].HasBioCam)
                            {
                                if (DialogResult.Yes == MessageForm.Show("Attention!", "BioCAM found",
                                        "The acquisition board is currently in use. Are you sure you want to unmount it?",
                                            GUI.BWMessageIcon.Question, GUI.BWMessageButtons.YesNo))
                                {
                                    CybeNix.Acquisition.AcqController.Terminate(false);
                                    result = CybeNix.Acquisition.BioCamDiscoverer.UnmountBoard(CybeNix.Acquisition.BioCamDiscoverer.AcqBoardInfo[boardIndex].Id);
                                }
                                else
                                {
                                    e.Cancel = true;
                                    return;
                                }
                            }
                            else
                            {
                                result = CybeNix.Acquisition.BioCamDiscoverer.UnmountBoard(CybeNix.Acquisition.BioCamDiscoverer.AcqBoardInfo[boardIndex].Id);
                            }
                            if (!result)
                            {
                                MainForm.Instance.ShowMessageForm("Impossible to unmount the board", "A general error occurred while trying to unmount the board.");
                                // The box is ticked again to match the board, which stays mounted.
                                check.Checked = true;
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                }
            }
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Unsubscribing stops the static event from holding and updating this closed form.
            CybeNix.Acquisition.BioCamDiscoverer.AcqBoardConfigurationChanged -= this.AcqBoardConfigurationChanged;
            base.OnFormClosed(e);
        }

        private void CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // OK starts disabled in the designer and is enabled by the first user toggle, even if
            // that box is later toggled back.
            this.okButton.Enabled = true;
            this.UpdateButtonText((CheckBox)sender);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.AutoSize = true;
            this.flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel.Location = new System.Drawing.Point(10, 12);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(200, 59);
            this.flowLayoutPanel.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(56, 78);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(137, 78);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // AcqBoardSelect
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(218, 107);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.flowLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AcqBoardSelect";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Acquisition Boards";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
