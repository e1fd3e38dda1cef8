/*
 * A borderless dark dialog shows a caption, a large countdown text and an Abort button. Callers
 * update Caption and CountDown, which read and write the label texts directly. Clicking the button
 * gives a modal showing the result Abort.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CybeNix.GUI.Forms
{
    public class CountdownForm : Form
    {
        #region Constructors

        public CountdownForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Caption is set only after InitializeComponent, because the property writes to
        /// captionLabel, which is null until then.
        /// </summary>
        public CountdownForm(string caption)
        {
            InitializeComponent();

            Caption = caption;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Runs after the button applies its own Cancel result, so a modal caller sees Abort
        /// instead.
        /// </summary>
        private void cancelButtonClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Abort;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_components != null)
                    _components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.captionLabel = new System.Windows.Forms.Label();
            this.countdownLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // captionLabel
            // 
            this.captionLabel.ForeColor = System.Drawing.Color.Firebrick;
            this.captionLabel.Location = new System.Drawing.Point(14, 21);
            this.captionLabel.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.captionLabel.Name = "captionLabel";
            this.captionLabel.Size = new System.Drawing.Size(357, 29);
            this.captionLabel.TabIndex = 0;
            this.captionLabel.Text = "Countdown";
            this.captionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // countdownLabel
            // 
            this.countdownLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 72F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.countdownLabel.ForeColor = System.Drawing.Color.Firebrick;
            this.countdownLabel.Location = new System.Drawing.Point(14, 55);
            this.countdownLabel.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.countdownLabel.Name = "countdownLabel";
            this.countdownLabel.Size = new System.Drawing.Size(357, 132);
            this.countdownLabel.TabIndex = 1;
            this.countdownLabel.Text = "00:00";
            this.countdownLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.FlatAppearance.BorderColor = System.Drawing.Color.Gainsboro;
            this.cancelButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Firebrick;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cancelButton.ForeColor = System.Drawing.Color.Gainsboro;
            this.cancelButton.Location = new System.Drawing.Point(128, 200);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(7);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(129, 39);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Abort";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButtonClick);
            // 
            // CountdownForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(14F, 29F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.ClientSize = new System.Drawing.Size(385, 250);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.countdownLabel);
            this.Controls.Add(this.captionLabel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(7);
            this.Name = "CountdownForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CountdownForm";
            this.ResumeLayout(false);
        }

        #endregion Methods

        #region Fields

        private System.ComponentModel.IContainer _components;
        private Label captionLabel;
        private Button cancelButton;
        private Label countdownLabel;

        #endregion Fields

        #region Properties

        public string Caption { get => captionLabel.Text; set => captionLabel.Text = value; }
        public string CountDown { get => countdownLabel.Text; set => countdownLabel.Text = value; }

        #endregion Properties
    }
}
