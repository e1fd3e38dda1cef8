/*
 * A Windows Forms test window hosts a split button with three drop-down items and two plain
 * buttons; button1 flips the split button's ReadOnly flag, and checking or unchecking the split
 * button swaps its current image.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using CybeNix.GUI.Controls;

namespace CybeNix.GUI.Forms
{
    public class TestForm : Form
    {
        private IContainer components = null;
        private Button button1;
        private CybeNix.GUI.Controls.SplitButton splitButton1;
        private Button button2;

        public TestForm()
        {
            InitializeComponent();
            // This runs after InitializeComponent because that method sets this image to null,
            // which would override an earlier assignment.
            this.splitButton1.CurrentButtonDisabledImage = CybeNix.Properties.Resources.fxb;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            splitButton1.ReadOnly = !splitButton1.ReadOnly;
        }

        private void splitButton1_CheckedChanged(object sender, EventArgs e)
        {
            // When checked it shows fxb, and when unchecked it shows fxa, which matches the
            // initial image set while Checked starts false.
            this.splitButton1.CurrentButtonImage = splitButton1.Checked ? CybeNix.Properties.Resources.fxb :
                    CybeNix.Properties.Resources.fxa;
        } 

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and this branch is
            // skipped.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem splitButtonItem1 = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem splitButtonItem2 = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();
            CybeNix.GUI.Controls.SplitButton.SplitButtonItem splitButtonItem3 = new CybeNix.GUI.Controls.SplitButton.SplitButtonItem();

            this.button1 = new System.Windows.Forms.Button();
            this.splitButton1 = new CybeNix.GUI.Controls.SplitButton();
            this.button2 = new System.Windows.Forms.Button();

            this.SuspendLayout();

            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(365, 115);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);

            // 
            // splitButton1
            // 
            this.splitButton1.ActAsComboBox = false;
            this.splitButton1.ArrowColor = System.Drawing.Color.DarkGray;
            this.splitButton1.ArrowHoverColor = System.Drawing.Color.DeepSkyBlue;
            this.splitButton1.AutoCheck = true;
            this.splitButton1.BackCheckedColor = System.Drawing.Color.Gainsboro;
            this.splitButton1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.splitButton1.BackDownColor = System.Drawing.Color.DeepSkyBlue;
            this.splitButton1.BackHoverColor = System.Drawing.Color.LightGray;
            this.splitButton1.BorderCheckedColor = System.Drawing.Color.DeepSkyBlue;
            this.splitButton1.Checked = false;
            this.splitButton1.CurrentButtonDisabledImage = null;
            this.splitButton1.CurrentButtonEnabled = true;
            this.splitButton1.CurrentButtonImage = global::CybeNix.Properties.Resources.fxa;
            this.splitButton1.CurrentButtonText = "splitButton1";
            this.splitButton1.CurrentButtonToolTipText = "";
            this.splitButton1.CustomContextMenuStrip = null;
            this.splitButton1.ForeDisabledColor = System.Drawing.Color.LightGray;
            this.splitButton1.ForeDownColor = System.Drawing.Color.White;

            splitButtonItem1.Enabled = true;
            splitButtonItem1.Id = "splitButton1";
            splitButtonItem1.Image = global::CybeNix.Properties.Resources.fxa;
            splitButtonItem1.Text = "splitButton1";
            splitButtonItem1.ToolTipText = null;
            splitButtonItem2.Enabled = true;
            splitButtonItem2.Id = "splitButton2";
            splitButtonItem2.Image = global::CybeNix.Properties.Resources.fws;
            splitButtonItem2.Text = "splitButton2";
            splitButtonItem2.ToolTipText = null;
            splitButtonItem3.Enabled = true;
            splitButtonItem3.Id = "splitButton3";
            splitButtonItem3.Image = global::CybeNix.Properties.Resources.fwl;
            splitButtonItem3.Text = "splitButton3";
            splitButtonItem3.ToolTipText = null;
            this.splitButton1.Items.Add(splitButtonItem1);
            this.splitButton1.Items.Add(splitButtonItem2);
            this.splitButton1.Items.Add(splitButtonItem3);
            this.splitButton1.Location = new System.Drawing.Point(122, 115);
            this.splitButton1.Name = "splitButton1";
            this.splitButton1.SelectedButtonId = "splitButton1";
            this.splitButton1.ShowSplit = true;
            this.splitButton1.Size = new System.Drawing.Size(98, 25);
            this.splitButton1.TabIndex = 2;
            this.splitButton1.UseCustomContextMenu = false;
            this.splitButton1.CheckedChanged += new EventHandler<EventArgs>(this.splitButton1_CheckedChanged); 
            
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(204, 159);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(482, 340);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.splitButton1);
            this.Controls.Add(this.button1);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "TestForm";
            this.Text = "TestForm";

            this.ResumeLayout(false);
        }
    } 
}
