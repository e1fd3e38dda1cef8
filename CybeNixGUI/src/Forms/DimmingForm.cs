using System.Windows.Forms;
using System.Drawing;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// Borderless, taskbar-less form at 25% opacity, so whatever lies beneath shows through dimmed.
    /// </summary>
    class DimmingForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public DimmingForm()
        {
            this.InitializeComponent();
            // Set after InitializeComponent so no designer value can override the 0.25 opacity.
            this.Opacity = 0.25;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DimmingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DimmingForm";
            this.ShowInTaskbar = false;
            this.Text = "DimmingForm";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
