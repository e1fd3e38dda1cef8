namespace CybeNix.GUI.UserControls
{
    partial class ColorScaleImage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.changeColorScaleContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.changeScaleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expScaleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.txtExpScaleValue = new System.Windows.Forms.ToolStripTextBox();
            this.colorScaleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undecorated = new System.Windows.Forms.ToolStripMenuItem();
            this.bluenyellow = new System.Windows.Forms.ToolStripMenuItem();
            this.whiteandblack = new System.Windows.Forms.ToolStripMenuItem();
            this.blueandred = new System.Windows.Forms.ToolStripMenuItem();
            this.blueandred2 = new System.Windows.Forms.ToolStripMenuItem();
            this.redandyellow = new System.Windows.Forms.ToolStripMenuItem();
            this.greenandred = new System.Windows.Forms.ToolStripMenuItem();
            this.user = new System.Windows.Forms.ToolStripMenuItem();
            this.changeColorScaleContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // changeColorScaleContextMenuStrip
            // 
            this.changeColorScaleContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.changeScaleToolStripMenuItem,
            this.expScaleToolStripMenuItem,
            this.colorScaleToolStripMenuItem});
            this.changeColorScaleContextMenuStrip.Name = "changeColorScaleContextMenuStrip";
            this.changeColorScaleContextMenuStrip.Size = new System.Drawing.Size(236, 94);
            this.changeColorScaleContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.changeColorScaleContextMenuStrip_Opening);
            this.changeColorScaleContextMenuStrip.MouseEnter += new System.EventHandler(this.changeColorScaleContextMenuStrip_MouseEnter);
            this.changeColorScaleContextMenuStrip.MouseLeave += new System.EventHandler(this.ColorScaleRepresenter_MouseLeave);
            // 
            // changeScaleToolStripMenuItem
            // 
            this.changeScaleToolStripMenuItem.Name = "changeScaleToolStripMenuItem";
            this.changeScaleToolStripMenuItem.Size = new System.Drawing.Size(235, 30);
            this.changeScaleToolStripMenuItem.Text = "Exp scale";
            this.changeScaleToolStripMenuItem.Click += new System.EventHandler(this.expScaleToolStripMenuItem_Click);
            // 
            // expScaleToolStripMenuItem
            // 
            this.expScaleToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.txtExpScaleValue});
            this.expScaleToolStripMenuItem.Name = "expFactorToolStripMenuItem";
            this.expScaleToolStripMenuItem.Size = new System.Drawing.Size(235, 30);
            this.expScaleToolStripMenuItem.Text = "Exp factor";
            // 
            // txtExpScaleValue
            // 
            this.txtExpScaleValue.Name = "expFactorToolStripTextBox";
            this.txtExpScaleValue.Size = new System.Drawing.Size(100, 31);
            this.txtExpScaleValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtExpScaleValue_KeyPress);
            this.txtExpScaleValue.TextChanged += new System.EventHandler(this.txtExpScaleValue_TextChanged);
            // 
            // colorScaleToolStripMenuItem
            // 
            this.colorScaleToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undecorated,
            this.bluenyellow,
            this.whiteandblack,
            this.blueandred,
            this.blueandred2,
            this.redandyellow,
            this.greenandred,
            this.user});
            this.colorScaleToolStripMenuItem.Name = "changeColorScaleToolStripMenuItem";
            this.colorScaleToolStripMenuItem.Size = new System.Drawing.Size(235, 30);
            this.colorScaleToolStripMenuItem.Text = "Change Color scale";
            // 
            // undecorated
            // 
            this.undecorated.Name = "grayScaleToolStripMenuItem";
            this.undecorated.Size = new System.Drawing.Size(267, 30);
            this.undecorated.Text = "Grayscale";
            this.undecorated.Click += new System.EventHandler(this.gritScaleToolStripMenuItem_Click);
            // 
            // bluenyellow
            // 
            this.bluenyellow.Name = "blueGreenYellowRedToolStripMenuItem";
            this.bluenyellow.Size = new System.Drawing.Size(267, 30);
            this.bluenyellow.Text = "Blue Green Yellow Red";
            this.bluenyellow.Click += new System.EventHandler(this.blueGreenYellowRedToolStripMenuItem_Click);
            // 
            // whiteandblack
            // 
            this.whiteandblack.Checked = true;
            this.whiteandblack.CheckState = System.Windows.Forms.CheckState.Checked;
            this.whiteandblack.Name = "blueWhiteRedToolStripMenuItem";
            this.whiteandblack.Size = new System.Drawing.Size(267, 30);
            this.whiteandblack.Text = "Blue White Red";
            this.whiteandblack.Click += new System.EventHandler(this.blueWhiteRedToolStripMenuItem_Click);
            // 
            // blueandred
            // 
            this.blueandred.Name = "blackRedYellowWhiteToolStripMenuItem";
            this.blueandred.Size = new System.Drawing.Size(267, 30);
            this.blueandred.Text = "Black Red Yellow White";
            this.blueandred.Click += new System.EventHandler(this.blackRedYellowWhiteToolStripMenuItem_Click);
            // 
            // blueandred2
            // 
            this.blueandred2.Name = "lightBlueVioletToolStripMenuItem";
            this.blueandred2.Size = new System.Drawing.Size(267, 30);
            this.blueandred2.Text = "Light Blue Violet";
            this.blueandred2.Click += new System.EventHandler(this.lightBlueVioletToolStripMenuItem_Click);
            // 
            // redandyellow
            // 
            this.redandyellow.Name = "yellowRedToolStripMenuItem";
            this.redandyellow.Size = new System.Drawing.Size(267, 30);
            this.redandyellow.Text = "Yellow Red";
            this.redandyellow.Click += new System.EventHandler(this.yellowAndRedToolStripMenuItem_Click);
            // 
            // greenandred
            // 
            this.greenandred.Name = "greenYellowRedToolStripMenuItem";
            this.greenandred.Size = new System.Drawing.Size(267, 30);
            this.greenandred.Text = "Green Yellow Red";
            this.greenandred.Click += new System.EventHandler(this.greenandred_Click);
            // 
            // user
            // 
            this.user.Name = "customToolStripMenuItem";
            this.user.Size = new System.Drawing.Size(267, 30);
            this.user.Text = "Custom...";
            this.user.Click += new System.EventHandler(this.user_Click);
            // 
            // ColorScaleImage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "ColorScaleImage";
            this.Size = new System.Drawing.Size(225, 231);
            this.SizeChanged += new System.EventHandler(this.ColorScaleRepresenter_SizeChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ColorScaleRepresenter_KeyDown);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ColorScaleRepresenter_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorScaleRepresenter_MouseDown);
            this.MouseEnter += new System.EventHandler(this.ColorScaleRepresenter_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.ColorScaleRepresenter_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ColorScaleRepresenter_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ColorScaleRepresenter_MouseUp);
            this.changeColorScaleContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.ContextMenuStrip changeColorScaleContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem colorScaleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem expScaleToolStripMenuItem;
        private System.Windows.Forms.ToolStripTextBox txtExpScaleValue;
        private System.Windows.Forms.ToolStripMenuItem undecorated;
        private System.Windows.Forms.ToolStripMenuItem bluenyellow;
        private System.Windows.Forms.ToolStripMenuItem whiteandblack;
        private System.Windows.Forms.ToolStripMenuItem blueandred;
        private System.Windows.Forms.ToolStripMenuItem blueandred2;
        private System.Windows.Forms.ToolStripMenuItem redandyellow;
        private System.Windows.Forms.ToolStripMenuItem greenandred;
        private System.Windows.Forms.ToolStripMenuItem changeScaleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem user;
    }
}
