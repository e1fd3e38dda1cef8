/*
 * Builds the standard tool strip of the main window with new-recording, open, save, save-as and
 * save-all buttons. Each button forwards its click to the matching menu-item handler on MainForm,
 * so the toolbar and the menu share one code path. The single instance is created on first access
 * and reads MainForm.Instance.StandardToolStrip, so the main form must exist first. Other code
 * turns buttons on and off by Buttons key through SetButtonsEnabledState or SetButtonEnabledState,
 * and no checked state is kept, unlike the graph tool strip. The new-recording button's text
 * changes with its enabled state to say why it is unavailable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CybeNix.GUI.Forms;
using System.Drawing;


namespace CybeNix.GUI
{
    public class StandardToolStripManager
    {
        #region Singleton

        private static StandardToolStripManager _instance;
        /// <summary>
        /// Creation is deferred to the first read, and that is the moment the constructor reads the
        /// main form's standard tool strip.
        /// </summary>
        public static StandardToolStripManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new StandardToolStripManager();
                }
                return _instance;
            }
        }
        private StandardToolStripManager()
        {
            _toolStrip = MainForm.Instance.StandardToolStrip;
            _InitializeToolStripButtons();
        }

        #endregion

        #region Fields

        private ToolStrip _toolStrip;
        private ToolStripButton newToolStripButton;
        private ToolStripButton openToolStripButton;
        private ToolStripButton saveToolStripButton;
        private ToolStripButton saveAsToolStripButton;
        private ToolStripButton saveAllToolStripButton;
        /// <summary>
        /// Maps each Buttons key to its button so the enable methods can address buttons by enum
        /// value.
        /// </summary>
        private Dictionary<Buttons, ToolStripButton> _buttons;

        /// <summary>
        /// Keys for _buttons, one per toolbar button.
        /// </summary>
        public enum Buttons
        {
            newRecording,
            openFile,
            saveFile,
            saveFileAs,
            saveAll
        };

        #endregion

        internal void Refresh()
        {
        }

        /// <summary>
        /// Creates and configures the five buttons, adds them to the strip, registers them by key
        /// and wires their clicks. It must run once, from the constructor, before any enable call.
        /// </summary>
        private void _InitializeToolStripButtons()
        {
            //
            // newToolStripButton
            //
            this.newToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.newToolStripButton.CheckOnClick = true;
            this.newToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.newToolStripButton.Image = global::CybeNix.Properties.Resources.NEW;
            this.newToolStripButton.ImageScaling = ToolStripItemImageScaling.None;
            this.newToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.newToolStripButton.Name = "newRecordingToolStripButton";
            this.newToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.newToolStripButton.Text = "New Recording...";
            // CheckOnClick ends up false, so the button acts as a plain push button rather than a
            // toggle; the other four buttons end the same way.
            this.newToolStripButton.CheckOnClick = false;
            //
            // openToolStripButton
            //
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.openToolStripButton.CheckOnClick = true;
            this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openToolStripButton.Image = global::CybeNix.Properties.Resources.OPN;
            this.openToolStripButton.ImageScaling = ToolStripItemImageScaling.None;
            this.openToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openToolStripButton.Name = "openFileToolStripButton";
            this.openToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.openToolStripButton.Text = "Open File...";
            this.openToolStripButton.CheckOnClick = false;
            //
            // saveToolStripButton
            //
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton.CheckOnClick = true;
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.Image = global::CybeNix.Properties.Resources.SAV;
            this.saveToolStripButton.ImageScaling = ToolStripItemImageScaling.None;
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveFileToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveToolStripButton.Text = "Save Results File";
            this.saveToolStripButton.CheckOnClick = false;
            // Save buttons start disabled, and callers enable them through the enable methods.
            this.saveToolStripButton.Enabled = false;
            //
            // SaveAsToolStripButton
            //
            this.saveAsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveAsToolStripButton.CheckOnClick = true;
            this.saveAsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveAsToolStripButton.Image = CybeNix.Properties.Resources.SAS;
            this.saveAsToolStripButton.ImageScaling = ToolStripItemImageScaling.None;
            this.saveAsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveAsToolStripButton.Name = "saveFileToolStripButton";
            this.saveAsToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveAsToolStripButton.Text = "Save Results File as...";
            this.saveAsToolStripButton.CheckOnClick = false;
            this.saveAsToolStripButton.Enabled = false;
            //
            // SaveAllToolStripButton
            //
            this.saveAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveAllToolStripButton.CheckOnClick = true;
            this.saveAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveAllToolStripButton.Image = global::CybeNix.Properties.Resources.SAA;
            this.saveAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveAllToolStripButton.Name = "saveFileToolStripButton";
            this.saveAllToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveAllToolStripButton.Text = "Save All Results Files";
            this.saveAllToolStripButton.CheckOnClick = false;
            this.saveAllToolStripButton.Enabled = false;
            // Save-all is also hidden, and enabling it later does not make it visible, because the
            // enable methods set only Enabled.
            this.saveAllToolStripButton.Visible = false;


            //
            // fileManagerToolStrip
            //
            this._toolStrip.Visible = true;

            // Buttons appear left to right in this order.
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.newToolStripButton,
                this.openToolStripButton,
                this.saveToolStripButton,
                this.saveAsToolStripButton,
                this.saveAllToolStripButton
            });

            this._buttons = new Dictionary<Buttons, ToolStripButton>();
            this._buttons[Buttons.newRecording] = this.newToolStripButton;
            this._buttons[Buttons.openFile] = this.openToolStripButton;
            this._buttons[Buttons.saveFile] = this.saveToolStripButton;
            this._buttons[Buttons.saveFileAs] = this.saveAsToolStripButton;
            this._buttons[Buttons.saveAll] = this.saveAllToolStripButton;

            // Each click is forwarded to a MainForm menu-item handler with the same sender and
            // arguments.
            this.newToolStripButton.Click += new EventHandler(newToolStripButton_Click);

            this.openToolStripButton.Click += new EventHandler(openToolStripButton_Click);
            this.saveToolStripButton.Click += new EventHandler(saveToolStripButton_Click);
            this.saveAsToolStripButton.Click += new EventHandler(saveAsToolStripButton_Click);
            this.saveAllToolStripButton.Click += new EventHandler(saveAllToolStripButton_Click);
        }

        /// <summary>
        /// Sets Enabled for each listed button; buttons not in the dictionary keep their state. The
        /// new-recording button's text also changes, so its tooltip explains why it is unavailable.
        /// </summary>
        public void SetButtonsEnabledState(Dictionary<Buttons, bool> buttonsEnabledState)
        {
            foreach (Buttons button in buttonsEnabledState.Keys)
            {
                this._buttons[button].Enabled = buttonsEnabledState[button];

                if (button == Buttons.newRecording)
                {
                    // The enabled value picks between the normal label and a message that an
                    // acquisition is running or the board is not mounted.
                    this.newToolStripButton.Text = buttonsEnabledState[button] == true ? "New recording..." :
                    "The acquisition is already in progress or the acquisition board is not mounted";
                }
            }
        }

        /// <summary>
        /// Single-button form of SetButtonsEnabledState with the same new-recording text rule. An
        /// unknown key makes the dictionary lookup throw.
        /// </summary>
        public void SetButtonEnabledState(Buttons button, bool enabled)
        {
            ToolStripButton tsButton = this._buttons[button];
            tsButton.Enabled = enabled;

            if (button == Buttons.newRecording)
            {
                this.newToolStripButton.Text = enabled == true ? "New recording..." :
                    "The acquisition is already in progress or the acquisition board is not mounted";
            }
        }

        #region Button Events
        /// <summary>
        /// Toolbar clicks reuse the menu handlers, so behaviour stays identical whichever control
        /// the user uses.
        /// </summary>
        private void newToolStripButton_Click(object sender, EventArgs e) { MainForm.Instance.newRecordingToolStripMenuItem_Click(sender, e); }

        private void openToolStripButton_Click(object sender, EventArgs e) { MainForm.Instance.openToolStripMenuItem_Click(sender, e); }
        private void saveToolStripButton_Click(object sender, EventArgs e) { MainForm.Instance.saveResultsToolStripMenuItem_Click(sender, e); }
        private void saveAsToolStripButton_Click(object sender, EventArgs e) { MainForm.Instance.saveResultsAsToolStripMenuItem_Click(sender, e); }
        private void saveAllToolStripButton_Click(object sender, EventArgs e) { MainForm.Instance.saveAllResultsToolStripMenuItem_Click(sender, e); }
        #endregion
    }
}
