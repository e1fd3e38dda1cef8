/*
 * Edits two burst-rate thresholds, the non-active and the visual one, shown in bursts/min. It
 * writes each change straight into the shared burst settings and notifies the parent
 * SettingsControl. LoadValues must be called once after construction to fill both boxes and attach
 * the change handlers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// Summary description for BstPanel.
    /// </summary>
    public class BstPanel : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label visibleThrLabel;
        private System.Windows.Forms.Label nonActiveThrLabel;
        private System.Windows.Forms.NumericUpDown visibleThrNumericUpDown;
        private System.Windows.Forms.NumericUpDown nonActiveThrNumericUpDown;
    
        public BstPanel()
        {
            // This call is required by the Windows.Forms designer.
            InitializeComponent();
        }

        #region Utils

        /// <summary>
        /// Assigns each value before subscribing its handler, so loading does not report a change
        /// back. Calling this again would subscribe the handlers a second time.
        /// </summary>
        public void LoadValues()
        {
            // Converting a float to decimal throws if the value is out of decimal's range.
            // Assigning a value outside the control's Minimum or Maximum throws as well.
            nonActiveThrNumericUpDown.Value = (decimal)Configurations.UserSettings.Instance.bstSettings.nonActiveFRThr;
            nonActiveThrNumericUpDown.ValueChanged += new System.EventHandler(this.nonActiveThrNumericUpDown_ValueChanged);
            visibleThrNumericUpDown.Value = (decimal)Configurations.UserSettings.Instance.bstSettings.visualFRThr;
            visibleThrNumericUpDown.ValueChanged += new System.EventHandler(this.visibleThrNumericUpDown_ValueChanged);
        }

        #endregion Utils

        #region Event Handlers

        private void nonActiveThrNumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // The parent must be a SettingsControl, or this cast throws. Listeners such as
            // analysis plots receive the shared settings object itself.
            Configurations.UserSettings.Instance.bstSettings.nonActiveFRThr = (float)nonActiveThrNumericUpDown.Value;
            ((SettingsControl)Parent).OnSettingsChanged(sender, Configurations.UserSettings.Instance.bstSettings);
        }

        private void visibleThrNumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            Configurations.UserSettings.Instance.bstSettings.visualFRThr = (float)visibleThrNumericUpDown.Value;
            ((SettingsControl)Parent).OnSettingsChanged(sender, Configurations.UserSettings.Instance.bstSettings);
        }
        #endregion Event Handlers

        #region Clean Up
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion Clean Up 

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.visibleThrLabel = new System.Windows.Forms.Label();
            this.nonActiveThrLabel = new System.Windows.Forms.Label();
            this.visibleThrNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.nonActiveThrNumericUpDown = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.visibleThrNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nonActiveThrNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // visibleThrLabel
            // 
            this.visibleThrLabel.AutoSize = true;
            this.visibleThrLabel.Location = new System.Drawing.Point(3, 35);
            this.visibleThrLabel.Name = "visualBRThrLabel";
            this.visibleThrLabel.Size = new System.Drawing.Size(133, 13);
            this.visibleThrLabel.TabIndex = 27;
            this.visibleThrLabel.Text = "Visual BR Thr [bursts/min]:";
            // 
            // nonActiveThrLabel
            // 
            this.nonActiveThrLabel.AutoSize = true;
            this.nonActiveThrLabel.Location = new System.Drawing.Point(3, 11);
            this.nonActiveThrLabel.Name = "nonActiveBRThrLabel";
            this.nonActiveThrLabel.Size = new System.Drawing.Size(158, 13);
            this.nonActiveThrLabel.TabIndex = 26;
            this.nonActiveThrLabel.Text = "Non-Active BR Thr [bursts/min]:";
            // 
            // visibleThrNumericUpDown
            // 
            this.visibleThrNumericUpDown.DecimalPlaces = 1;
            this.visibleThrNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.visibleThrNumericUpDown.Location = new System.Drawing.Point(212, 35);
            this.visibleThrNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.visibleThrNumericUpDown.Name = "visualBRThrNumericUpDown";
            this.visibleThrNumericUpDown.Size = new System.Drawing.Size(49, 20);
            this.visibleThrNumericUpDown.TabIndex = 25;
            this.visibleThrNumericUpDown.Value = new decimal(new int[] {
            1000,
            0,
            0,
            65536});
            // 
            // nonActiveThrNumericUpDown
            // 
            this.nonActiveThrNumericUpDown.DecimalPlaces = 2;
            this.nonActiveThrNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.nonActiveThrNumericUpDown.Location = new System.Drawing.Point(217, 9);
            this.nonActiveThrNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.nonActiveThrNumericUpDown.Name = "nonActiveBRThrNumericUpDown";
            this.nonActiveThrNumericUpDown.Size = new System.Drawing.Size(44, 20);
            this.nonActiveThrNumericUpDown.TabIndex = 24;
            this.nonActiveThrNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            // 
            // BstPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.visibleThrLabel);
            this.Controls.Add(this.nonActiveThrLabel);
            this.Controls.Add(this.visibleThrNumericUpDown);
            this.Controls.Add(this.nonActiveThrNumericUpDown);
            this.Name = "BstPanel";
            this.Size = new System.Drawing.Size(267, 65);
            ((System.ComponentModel.ISupportInitialize)(this.visibleThrNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nonActiveThrNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Component Designer generated code
    }
}
