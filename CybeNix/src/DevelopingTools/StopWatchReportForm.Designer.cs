namespace CybeNix.DevelopingTools
{
    partial class StopWatchReportForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.elapsedTimeLabel = new System.Windows.Forms.Label();
            this.splitTimesListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // elapsedTimeLabel
            // 
            this.elapsedTimeLabel.AutoSize = true;
            this.elapsedTimeLabel.Location = new System.Drawing.Point(12, 20);
            this.elapsedTimeLabel.Name = "elapsedTimeLabel";
            this.elapsedTimeLabel.Size = new System.Drawing.Size(85, 13);
            this.elapsedTimeLabel.TabIndex = 0;
            this.elapsedTimeLabel.Text = "Tot elapsed time";
            // 
            // splitTimesListBox
            // 
            this.splitTimesListBox.FormattingEnabled = true;
            this.splitTimesListBox.Location = new System.Drawing.Point(15, 57);
            this.splitTimesListBox.Name = "splitTimesListBox";
            this.splitTimesListBox.Size = new System.Drawing.Size(143, 355);
            this.splitTimesListBox.TabIndex = 1;
            // 
            // StopWatchReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(170, 426);
            this.Controls.Add(this.splitTimesListBox);
            this.Controls.Add(this.elapsedTimeLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "StopWatchReportForm";
            this.Text = "StopWatch Report";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label elapsedTimeLabel;
        private System.Windows.Forms.ListBox splitTimesListBox;
    }
}
