namespace CybeNix.GUI.Controls
{
    partial class SplitButton
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.mainButton = new System.Windows.Forms.Button();
            this.arrowButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mainButton
            // 
            this.mainButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mainButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.mainButton.Location = new System.Drawing.Point(0, 0);
            this.mainButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mainButton.Name = "mainButton";
            this.mainButton.Size = new System.Drawing.Size(100, 31);
            this.mainButton.TabIndex = 0;
            this.mainButton.Text = "button1";
            this.mainButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.mainButton.UseVisualStyleBackColor = true;
            this.mainButton.Click += new System.EventHandler(this.Button_Click);
            this.mainButton.Paint += new System.Windows.Forms.PaintEventHandler(this.mainButton_PaintText);
            this.mainButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mainButton_MouseDown);
            this.mainButton.MouseEnter += new System.EventHandler(this.arrowButton_MouseEnter);
            this.mainButton.MouseLeave += new System.EventHandler(this.arrowButton_MouseLeave);
            this.mainButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mainButton_MouseUp);
            // 
            // arrowButton
            // 
            this.arrowButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.arrowButton.Location = new System.Drawing.Point(101, 0);
            this.arrowButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.arrowButton.Name = "arrowButton";
            this.arrowButton.Size = new System.Drawing.Size(15, 31);
            this.arrowButton.TabIndex = 1;
            this.arrowButton.UseVisualStyleBackColor = true;
            this.arrowButton.Click += new System.EventHandler(this.CheckBox_Click);
            this.arrowButton.Paint += new System.Windows.Forms.PaintEventHandler(this.arrowButton_Paint);
            this.arrowButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.arrowButton_MouseDown);
            this.arrowButton.MouseEnter += new System.EventHandler(this.arrowButton_MouseEnter);
            this.arrowButton.MouseLeave += new System.EventHandler(this.arrowButton_MouseLeave);
            this.arrowButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.arrowButton_MouseUp);
            // 
            // SplitButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.arrowButton);
            this.Controls.Add(this.mainButton);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "SplitButton";
            this.Size = new System.Drawing.Size(116, 31);
            this.EnabledChanged += new System.EventHandler(this.SplitButton_EnabledChanged);
            this.SizeChanged += new System.EventHandler(this.SplitButton_SizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.mainButton_Paint);
            this.MouseEnter += new System.EventHandler(this.SplitButton_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.SplitButton_MouseLeave);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button mainButton;
        private System.Windows.Forms.Button arrowButton;
    }
}
