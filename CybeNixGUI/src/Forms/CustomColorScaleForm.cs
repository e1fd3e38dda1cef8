/*
 * Lets the user edit a color gradient made of a start color, an end color and up to three optional
 * intermediate colors, each held as the back color of a clickable picture box. Clicking a box
 * opens the single shared ColorDialog, and ticking a check box turns its intermediate box on or
 * off. Each change then rebuilds the gradient from the boxes and redraws the colorScaleImage
 * preview. The ColorGradient property is the only way in and out: setting it loads the boxes, and
 * reading it returns the edited gradient.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CybeNix.GUI.Properties;
using CybeNix.Common;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// A Form with a ColorScaleImage for customizing the Color Scale
    /// </summary>
    public class CustomColorScaleForm : Form
    {
        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CustomColorScaleForm()
        {
            // The intermediate boxes start unchecked and disabled, so they get the transparent
            // pattern here to match. CheckedChanged does not fire until a box actually changes
            // state, so nothing else sets the pattern at startup.
            InitializeComponent();
            int1ColorPictureBox.BackgroundImage = Resources.TransparentBackground;
            int2ColorPictureBox.BackgroundImage = Resources.TransparentBackground;
            int3ColorPictureBox.BackgroundImage = Resources.TransparentBackground;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter builds a new ColorGradient on each call from the current box colors, so the
        /// boxes are the only store of the edit. The setter copies start and end first and then the
        /// intermediate list. Toggling check boxes in between fires CheckedChanged, which redraws
        /// from partly loaded state. The final assignment then puts the given gradient on the
        /// preview. A null value throws.
        /// </summary>
        public ColorGradient ColorGradient
        {
            get
            {               
                return new ColorGradient(startColorPictureBox.BackColor, endColorPictureBox.BackColor, intermediateColors);
            }
            set
            {
                startColorPictureBox.BackColor = value.StartColor;
                endColorPictureBox.BackColor = value.EndColor;
                intermediateColors = value.IntermediateColors;
                colorScaleImage.ColorGradient = value;
            }
        }

        /// <summary>
        /// The getter takes the colors of the checked boxes in the order 1, 2, 3 and skips the
        /// unchecked ones, so with only boxes 2 and 3 checked it returns two colors. The setter
        /// fills from box 1 upward, so loading that list back checks boxes 1 and 2 instead.
        /// </summary>
        List<Color> intermediateColors
        {
            get
            {
                List<Color> colors = new List<Color>();
                if (int1CheckBox.Checked)
                    colors.Add(int1ColorPictureBox.BackColor);

                if (int2CheckBox.Checked)
                    colors.Add(int2ColorPictureBox.BackColor);

                if (int3CheckBox.Checked)
                    colors.Add(int3ColorPictureBox.BackColor);

                return colors;
            }
            set
            {
                // Clearing all three first means a shorter list leaves no box checked from before.
                // Colors past index 2 are ignored.
                int1CheckBox.Checked = int2CheckBox.Checked = int3CheckBox.Checked = false;

                if (value != null && value.Count > 0)
                {
                    // The box is checked before its color is set, so the redraw raised by
                    // CheckedChanged still shows the old color for this slot.
                    int1CheckBox.Checked = true;
                    int1ColorPictureBox.BackColor = value[0];

                    if (value.Count > 1)
                    {
                        int2CheckBox.Checked = true;                        
                        int2ColorPictureBox.BackColor = value[1];
                    }
                    if (value.Count > 2)
                    {
                        int3CheckBox.Checked = true;                      
                        int3ColorPictureBox.BackColor = value[2];
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every handler redraws through this method. It reads the gradient back out of the
        /// controls and repaints the preview at once.
        /// </summary>
        void SetColorScale()
        {
            colorScaleImage.ColorGradient = this.ColorGradient;
            colorScaleImage.Refresh();
        }

        #endregion 

        #region Event Handle

        void startColorPictureBox_Click(object sender, EventArgs e)
        {
            // Seeding the dialog with the current color makes it open on that color. Cancel leaves
            // the box and the preview unchanged.
            colorDialog.Color = startColorPictureBox.BackColor;
            if (colorDialog.ShowDialog(this) == DialogResult.OK)
            {
                startColorPictureBox.BackColor = colorDialog.Color;
                SetColorScale();
            }
        }

        /// <summary>
        /// This follows the same pattern as the start color. It can only be reached while
        /// int1CheckBox is checked, because the box is disabled otherwise.
        /// </summary>
        private void int1ColorPictureBox_Click(object sender, EventArgs e)
        {           
            colorDialog.Color = int1ColorPictureBox.BackColor;
            if (colorDialog.ShowDialog(this) == DialogResult.OK)
            {
                int1ColorPictureBox.BackColor = colorDialog.Color;
                SetColorScale();
            }
        }

        private void int2ColorPictureBox_Click(object sender, EventArgs e)
        {          
            colorDialog.Color = int2ColorPictureBox.BackColor;
            if (colorDialog.ShowDialog(this) == DialogResult.OK)
            {
                int2ColorPictureBox.BackColor = colorDialog.Color;
                SetColorScale();
            }
        }

        private void int3ColorPictureBox_Click(object sender, EventArgs e)
        {            
            colorDialog.Color = int3ColorPictureBox.BackColor;
            if (colorDialog.ShowDialog(this) == DialogResult.OK)
            {
                int3ColorPictureBox.BackColor = colorDialog.Color;
                SetColorScale();
            }
        }

        private void endColorPictureBox_Click(object sender, EventArgs e)
        {          
            colorDialog.Color = endColorPictureBox.BackColor;
            if (colorDialog.ShowDialog(this) == DialogResult.OK)
            {
                endColorPictureBox.BackColor = colorDialog.Color;
                SetColorScale();
            }
        }

        /// <summary>
        /// Unchecking disables the box so it can't be clicked and overlays the transparent pattern.
        /// Either way the preview is rebuilt, because the intermediateColors getter now includes or
        /// drops this color.
        /// </summary>
        private void int1CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (int1CheckBox.Checked)
            {
                int1ColorPictureBox.Enabled = true;
                int1ColorPictureBox.BackgroundImage = null;
            }
            else
            {
                int1ColorPictureBox.Enabled = false;
                int1ColorPictureBox.BackgroundImage = Resources.TransparentBackground;
            }
            SetColorScale();
        }

        private void int2CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (int2CheckBox.Checked)
            {
                int2ColorPictureBox.Enabled = true;
                int2ColorPictureBox.BackgroundImage = null;
            }
            else
            {
                int2ColorPictureBox.Enabled = false;
                int2ColorPictureBox.BackgroundImage = Resources.TransparentBackground;
            }
            SetColorScale();
        }

        private void int3CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (int3CheckBox.Checked)
            {
                int3ColorPictureBox.Enabled = true;
                int3ColorPictureBox.BackgroundImage = null;
            }
            else
            {
                int3ColorPictureBox.Enabled = false;
                int3ColorPictureBox.BackgroundImage = Resources.TransparentBackground;
            }
            SetColorScale();
        }

        #endregion

        #region Design Code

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomColorScaleForm));
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.startColorPictureBox = new System.Windows.Forms.PictureBox();
            this.int1ColorPictureBox = new System.Windows.Forms.PictureBox();
            this.int2ColorPictureBox = new System.Windows.Forms.PictureBox();
            this.endColorPictureBox = new System.Windows.Forms.PictureBox();
            this.int1CheckBox = new System.Windows.Forms.CheckBox();
            this.int2CheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.int3CheckBox = new System.Windows.Forms.CheckBox();
            this.int3ColorPictureBox = new System.Windows.Forms.PictureBox();
            this.colorScaleImage = new CybeNix.GUI.UserControls.ColorScaleImage();
            ((System.ComponentModel.ISupportInitialize)(this.startColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.int1ColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.int2ColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.endColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.int3ColorPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // startColorPictureBox
            // 
            this.startColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this.startColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.startColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.startColorPictureBox.Location = new System.Drawing.Point(25, 21);
            this.startColorPictureBox.Name = "startColorPictureBox";
            this.startColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this.startColorPictureBox.TabIndex = 142;
            this.startColorPictureBox.TabStop = false;
            this.startColorPictureBox.Click += new System.EventHandler(this.startColorPictureBox_Click);
            // 
            // int1ColorPictureBox
            // 
            this.int1ColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this.int1ColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.int1ColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.int1ColorPictureBox.Enabled = false;
            this.int1ColorPictureBox.Location = new System.Drawing.Point(83, 21);
            this.int1ColorPictureBox.Name = "int1ColorPictureBox";
            this.int1ColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this.int1ColorPictureBox.TabIndex = 144;
            this.int1ColorPictureBox.TabStop = false;
            this.int1ColorPictureBox.Click += new System.EventHandler(this.int1ColorPictureBox_Click);
            // 
            // int2ColorPictureBox
            // 
            this.int2ColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this.int2ColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.int2ColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.int2ColorPictureBox.Enabled = false;
            this.int2ColorPictureBox.Location = new System.Drawing.Point(140, 21);
            this.int2ColorPictureBox.Name = "int2ColorPictureBox";
            this.int2ColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this.int2ColorPictureBox.TabIndex = 145;
            this.int2ColorPictureBox.TabStop = false;
            this.int2ColorPictureBox.Click += new System.EventHandler(this.int2ColorPictureBox_Click);
            // 
            // endColorPictureBox
            // 
            this.endColorPictureBox.BackColor = System.Drawing.Color.Crimson;
            this.endColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.endColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.endColorPictureBox.Location = new System.Drawing.Point(255, 21);
            this.endColorPictureBox.Name = "endColorPictureBox";
            this.endColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this.endColorPictureBox.TabIndex = 146;
            this.endColorPictureBox.TabStop = false;
            this.endColorPictureBox.Click += new System.EventHandler(this.endColorPictureBox_Click);
            // 
            // int1CheckBox
            // 
            this.int1CheckBox.AutoSize = true;
            this.int1CheckBox.Location = new System.Drawing.Point(85, 5);
            this.int1CheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.int1CheckBox.Name = "int1CheckBox";
            this.int1CheckBox.Size = new System.Drawing.Size(15, 14);
            this.int1CheckBox.TabIndex = 147;
            this.int1CheckBox.UseVisualStyleBackColor = true;
            this.int1CheckBox.CheckedChanged += new System.EventHandler(this.int1CheckBox_CheckedChanged);
            // 
            // int2CheckBox
            // 
            this.int2CheckBox.AutoSize = true;
            this.int2CheckBox.Location = new System.Drawing.Point(143, 5);
            this.int2CheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.int2CheckBox.Name = "int2CheckBox";
            this.int2CheckBox.Size = new System.Drawing.Size(15, 14);
            this.int2CheckBox.TabIndex = 148;
            this.int2CheckBox.UseVisualStyleBackColor = true;
            this.int2CheckBox.CheckedChanged += new System.EventHandler(this.int2CheckBox_CheckedChanged);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(223, 83);
            this.okButton.Margin = new System.Windows.Forms.Padding(2);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(50, 23);
            this.okButton.TabIndex = 149;
            this.okButton.Text = "Ok";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(169, 83);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(2);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(50, 23);
            this.cancelButton.TabIndex = 150;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // int3CheckBox
            // 
            this.int3CheckBox.AutoSize = true;
            this.int3CheckBox.Location = new System.Drawing.Point(201, 5);
            this.int3CheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.int3CheckBox.Name = "int3CheckBox";
            this.int3CheckBox.Size = new System.Drawing.Size(15, 14);
            this.int3CheckBox.TabIndex = 152;
            this.int3CheckBox.UseVisualStyleBackColor = true;
            this.int3CheckBox.CheckedChanged += new System.EventHandler(this.int3CheckBox_CheckedChanged);
            // 
            // int3ColorPictureBox
            // 
            this.int3ColorPictureBox.BackColor = System.Drawing.Color.Blue;
            this.int3ColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.int3ColorPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.int3ColorPictureBox.Enabled = false;
            this.int3ColorPictureBox.Location = new System.Drawing.Point(199, 21);
            this.int3ColorPictureBox.Name = "int3ColorPictureBox";
            this.int3ColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this.int3ColorPictureBox.TabIndex = 151;
            this.int3ColorPictureBox.TabStop = false;
            this.int3ColorPictureBox.Click += new System.EventHandler(this.int3ColorPictureBox_Click);
            // 
            // colorScaleImage
            // 
            this.colorScaleImage.ColorGradient = ((CybeNix.Common.ColorGradient)(resources.GetObject("colorScaleImage.ColorGradient")));
            this.colorScaleImage.ColorScale = CybeNix.Common.ColorScales.Custom;
            this.colorScaleImage.ExpFactor = 25D;
            this.colorScaleImage.IsExpScale = false;
            this.colorScaleImage.Location = new System.Drawing.Point(25, 53);
            this.colorScaleImage.MaximumScaleValue = 0F;
            this.colorScaleImage.MinimumScaleValue = 0F;
            this.colorScaleImage.MinimumSize = new System.Drawing.Size(22, 0);
            this.colorScaleImage.Name = "colorScaleImage";
            this.colorScaleImage.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.colorScaleImage.ShowCutomizationButton = false;
            this.colorScaleImage.Size = new System.Drawing.Size(247, 18);
            this.colorScaleImage.TabIndex = 143;
            // 
            // CustomColorScale
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(295, 109);
            this.Controls.Add(this.int3CheckBox);
            this.Controls.Add(this.int3ColorPictureBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.int2CheckBox);
            this.Controls.Add(this.int1CheckBox);
            this.Controls.Add(this.endColorPictureBox);
            this.Controls.Add(this.int2ColorPictureBox);
            this.Controls.Add(this.int1ColorPictureBox);
            this.Controls.Add(this.colorScaleImage);
            this.Controls.Add(this.startColorPictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomColorScale";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Custom Color Scale";
            ((System.ComponentModel.ISupportInitialize)(this.startColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.int1ColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.int2ColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.endColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.int3ColorPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// One ColorDialog instance serves all five pickers, and each handler sets its Color before
        /// showing it.
        /// </summary>
        private System.Windows.Forms.ColorDialog colorDialog;
        private System.Windows.Forms.PictureBox startColorPictureBox;
        private CybeNix.GUI.UserControls.ColorScaleImage colorScaleImage;
        private System.Windows.Forms.PictureBox int1ColorPictureBox;
        private System.Windows.Forms.PictureBox int2ColorPictureBox;
        private System.Windows.Forms.PictureBox endColorPictureBox;
        private System.Windows.Forms.CheckBox int1CheckBox;
        private System.Windows.Forms.CheckBox int2CheckBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.CheckBox int3CheckBox;
        private System.Windows.Forms.PictureBox int3ColorPictureBox;

        #endregion
    }
}
