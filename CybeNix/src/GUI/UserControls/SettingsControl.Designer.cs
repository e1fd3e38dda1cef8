using System.Windows.Forms;

namespace CybeNix.GUI.UserControls
{
    partial class SettingsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private RrdPanel rrdPanel;
        private SstPanel sstPanel;
        private AfrPanel fraPanel;
        private IsiPanel isiPanel;
        private System.Windows.Forms.ToolStrip upperToolStrip;
        private System.Windows.Forms.ToolStripLabel plotToolStripLabel;
        private System.Windows.Forms.ToolStripComboBox plotTypeToolStripComboBox;
        private System.Windows.Forms.ToolStrip lowerToolStrip;
        private System.Windows.Forms.ToolStripButton linkSettingsToolStripButton;
        private RasPanel rasPanel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.upperToolStrip = new System.Windows.Forms.ToolStrip();
            this.plotToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.plotTypeToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.lowerToolStrip = new System.Windows.Forms.ToolStrip();
            this.linkSettingsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.rasPanel = new CybeNix.GUI.UserControls.RasPanel();
            this.isiPanel = new CybeNix.GUI.UserControls.IsiPanel();
            this.fraPanel = new CybeNix.GUI.UserControls.AfrPanel();
            this.sstPanel = new CybeNix.GUI.UserControls.SstPanel();
            this.rrdPanel = new CybeNix.GUI.UserControls.RrdPanel();
            this.upperToolStrip.SuspendLayout();
            this.lowerToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // upperToolStrip
            // 
            this.upperToolStrip.Enabled = false;
            this.upperToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.upperToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.plotToolStripLabel,
            this.plotTypeToolStripComboBox});
            this.upperToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.upperToolStrip.Location = new System.Drawing.Point(0, 0);
            this.upperToolStrip.Name = "upperToolStrip";
            this.upperToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.upperToolStrip.Size = new System.Drawing.Size(623, 25);
            this.upperToolStrip.TabIndex = 107;
            this.upperToolStrip.Text = "toolStrip1";
            // 
            // plotToolStripLabel
            // 
            this.plotToolStripLabel.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.plotToolStripLabel.Name = "plotToolStripLabel";
            this.plotToolStripLabel.Size = new System.Drawing.Size(30, 22);
            this.plotToolStripLabel.Text = "Plot:";
            // 
            // plotTypeToolStripComboBox
            // 
            this.plotTypeToolStripComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.plotTypeToolStripComboBox.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.plotTypeToolStripComboBox.Name = "plotTypeToolStripComboBox";
            this.plotTypeToolStripComboBox.Size = new System.Drawing.Size(121, 25);
            this.plotTypeToolStripComboBox.SelectedIndexChanged += new System.EventHandler(this.plotTypeToolStripComboBox_SelectedIndexChanged);
            // 
            // lowerToolStrip
            // 
            this.lowerToolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lowerToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.lowerToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.linkSettingsToolStripButton});
            this.lowerToolStrip.Location = new System.Drawing.Point(0, 441);
            this.lowerToolStrip.Name = "lowerToolStrip";
            this.lowerToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.lowerToolStrip.Size = new System.Drawing.Size(623, 25);
            this.lowerToolStrip.TabIndex = 108;
            this.lowerToolStrip.Text = "toolStrip1";
            // 
            // linkSettingsToolStripButton
            // 
            this.linkSettingsToolStripButton.CheckOnClick = true;
            this.linkSettingsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.linkSettingsToolStripButton.Image = global::CybeNix.Properties.Resources.link;
            this.linkSettingsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.linkSettingsToolStripButton.Name = "linkSettingsToolStripButton";
            this.linkSettingsToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.linkSettingsToolStripButton.Text = "Link settings among all experiments";
            this.linkSettingsToolStripButton.CheckedChanged += new System.EventHandler(this.linkSettingsToolStripButton_CheckedChanged);
            // 
            // rasPanel
            // 
            this.rasPanel.Location = new System.Drawing.Point(328, 68);
            this.rasPanel.Name = "rasPanel";
            this.rasPanel.Size = new System.Drawing.Size(200, 60);
            this.rasPanel.TabIndex = 109;
            // 
            // isiPanel
            // 
            this.isiPanel.Location = new System.Drawing.Point(49, 268);
            this.isiPanel.Name = "isiPanel";
            this.isiPanel.Size = new System.Drawing.Size(274, 166);
            this.isiPanel.TabIndex = 102;
            // 
            // fraPanel
            // 
            this.fraPanel.Location = new System.Drawing.Point(313, 296);
            this.fraPanel.Name = "fraPanel";
            this.fraPanel.Size = new System.Drawing.Size(281, 94);
            this.fraPanel.TabIndex = 101;
            // 
            // sstPanel
            // 
            this.sstPanel.Location = new System.Drawing.Point(296, 144);
            this.sstPanel.Name = "sstPanel";
            this.sstPanel.Size = new System.Drawing.Size(270, 110);
            this.sstPanel.TabIndex = 100;
            // 
            // rrdPanel
            // 
            this.rrdPanel.Location = new System.Drawing.Point(49, 144);
            this.rrdPanel.Name = "rrdPanel";
            this.rrdPanel.RecRepMode = false;
            this.rrdPanel.Size = new System.Drawing.Size(200, 77);
            this.rrdPanel.TabIndex = 99;
            // 
            // SettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Controls.Add(this.rasPanel);
            this.Controls.Add(this.lowerToolStrip);
            this.Controls.Add(this.upperToolStrip);
            this.Controls.Add(this.isiPanel);
            this.Controls.Add(this.fraPanel);
            this.Controls.Add(this.sstPanel);
            this.Controls.Add(this.rrdPanel);
            this.Name = "SettingsControl";
            this.Size = new System.Drawing.Size(623, 466);
            this.SizeChanged += new System.EventHandler(this.SettingsControl_SizeChanged);
            this.upperToolStrip.ResumeLayout(false);
            this.upperToolStrip.PerformLayout();
            this.lowerToolStrip.ResumeLayout(false);
            this.lowerToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
