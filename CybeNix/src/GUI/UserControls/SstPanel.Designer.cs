namespace CybeNix.GUI.UserControls
{
	partial class SstPanel
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lowThrLabel = new System.Windows.Forms.Label();
			this.highThrLabel = new System.Windows.Forms.Label();
			this.lowThrNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.highThrNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.lookForLabel = new System.Windows.Forms.Label();
			this.lookForComboBox = new System.Windows.Forms.ComboBox();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.newListFromInRangeChsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addInRangeChsToSelectedListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.remOutRangeChsFromSelectedListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.lowThrNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.highThrNumericUpDown)).BeginInit();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// lowThrLabel
			// 
			this.lowThrLabel.AutoSize = true;
			this.lowThrLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lowThrLabel.Location = new System.Drawing.Point(9, 36);
			this.lowThrLabel.Name = "lowThrLabel";
			this.lowThrLabel.Size = new System.Drawing.Size(111, 13);
			this.lowThrLabel.TabIndex = 32;
			this.lowThrLabel.Text = "Low Threshold [spk/s]:";
			// 
			// highThrLabel
			// 
			this.highThrLabel.AutoSize = true;
			this.highThrLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.highThrLabel.Location = new System.Drawing.Point(9, 62);
			this.highThrLabel.Name = "highThrLabel";
			this.highThrLabel.Size = new System.Drawing.Size(112, 13);
			this.highThrLabel.TabIndex = 35;
			this.highThrLabel.Text = "High Threshold [spk/s]:";
			// 
			// lowThrNumericUpDown
			// 
			this.lowThrNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lowThrNumericUpDown.DecimalPlaces = 3;
			this.lowThrNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lowThrNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.lowThrNumericUpDown.Location = new System.Drawing.Point(135, 34);
			this.lowThrNumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.lowThrNumericUpDown.Name = "lowThrNumericUpDown";
			this.lowThrNumericUpDown.Size = new System.Drawing.Size(69, 18);
			this.lowThrNumericUpDown.TabIndex = 30;
			this.lowThrNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.lowThrNumericUpDown.ValueChanged += new System.EventHandler(this.OnLowThrNumericUpDownValueChanged);
			// 
			// highThrNumericUpDown
			// 
			this.highThrNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.highThrNumericUpDown.DecimalPlaces = 3;
			this.highThrNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.highThrNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.highThrNumericUpDown.Location = new System.Drawing.Point(135, 60);
			this.highThrNumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.highThrNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
			this.highThrNumericUpDown.Name = "highThrNumericUpDown";
			this.highThrNumericUpDown.Size = new System.Drawing.Size(69, 18);
			this.highThrNumericUpDown.TabIndex = 34;
			this.highThrNumericUpDown.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.highThrNumericUpDown.ValueChanged += new System.EventHandler(this.OnHighThrNumericUpDownValueChanged);
			// 
			// lookForLabel
			// 
			this.lookForLabel.AutoSize = true;
			this.lookForLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lookForLabel.Location = new System.Drawing.Point(9, 10);
			this.lookForLabel.Name = "lookForLabel";
			this.lookForLabel.Size = new System.Drawing.Size(48, 13);
			this.lookForLabel.TabIndex = 36;
			this.lookForLabel.Text = "Look for:";
			// 
			// lookForComboBox
			// 
			this.lookForComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lookForComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lookForComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lookForComboBox.FormattingEnabled = true;
			this.lookForComboBox.Location = new System.Drawing.Point(86, 7);
			this.lookForComboBox.Name = "lookForComboBox";
			this.lookForComboBox.Size = new System.Drawing.Size(118, 21);
			this.lookForComboBox.TabIndex = 37;
			this.lookForComboBox.SelectedIndexChanged += new System.EventHandler(this.OnLookForComboBoxSelectedIndexChanged);
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newListFromInRangeChsToolStripMenuItem,
            this.addInRangeChsToSelectedListToolStripMenuItem,
            this.remOutRangeChsFromSelectedListToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(299, 70);
			this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip_Opening);
			// 
			// newListFromInRangeChsToolStripMenuItem
			// 
			this.newListFromInRangeChsToolStripMenuItem.Name = "newListFromInRangeChsToolStripMenuItem";
			this.newListFromInRangeChsToolStripMenuItem.Size = new System.Drawing.Size(298, 22);
			this.newListFromInRangeChsToolStripMenuItem.Text = "New List from In-Range Chs...";
			this.newListFromInRangeChsToolStripMenuItem.Click += new System.EventHandler(this.createNewListFromInRangeToolStripMenuItem_Click);
			// 
			// addInRangeChsToSelectedListToolStripMenuItem
			// 
			this.addInRangeChsToSelectedListToolStripMenuItem.Name = "addInRangeChsToSelectedListToolStripMenuItem";
			this.addInRangeChsToSelectedListToolStripMenuItem.Size = new System.Drawing.Size(298, 22);
			this.addInRangeChsToSelectedListToolStripMenuItem.Text = "Add In-Range Chs to Selected List";
			this.addInRangeChsToSelectedListToolStripMenuItem.Click += new System.EventHandler(this.addInRangeChsToolStripMenuItem_Click);
			// 
			// remOutRangeChsFromSelectedListToolStripMenuItem
			// 
			this.remOutRangeChsFromSelectedListToolStripMenuItem.Name = "remOutRangeChsFromSelectedListToolStripMenuItem";
			this.remOutRangeChsFromSelectedListToolStripMenuItem.Size = new System.Drawing.Size(298, 22);
			this.remOutRangeChsFromSelectedListToolStripMenuItem.Text = "Remove Out-Range Chs from Selected List";
			this.remOutRangeChsFromSelectedListToolStripMenuItem.Click += new System.EventHandler(this.remOutRangeChsToolStripMenuItem_Click);
			// 
			// SstPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lookForComboBox);
			this.Controls.Add(this.lowThrNumericUpDown);
			this.Controls.Add(this.highThrNumericUpDown);
			this.Controls.Add(this.lookForLabel);
			this.Controls.Add(this.lowThrLabel);
			this.Controls.Add(this.highThrLabel);
			this.Name = "SstPanel";
			this.Size = new System.Drawing.Size(215, 89);
			this.SizeChanged += new System.EventHandler(this.SstPanel_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.lowThrNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.highThrNumericUpDown)).EndInit();
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label lowThrLabel;
		private System.Windows.Forms.Label highThrLabel;
		private System.Windows.Forms.NumericUpDown lowThrNumericUpDown;
		private System.Windows.Forms.NumericUpDown highThrNumericUpDown;
		private System.Windows.Forms.Label lookForLabel;
		private System.Windows.Forms.ComboBox lookForComboBox;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem newListFromInRangeChsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addInRangeChsToSelectedListToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem remOutRangeChsFromSelectedListToolStripMenuItem;
	}
}
