/*
 * Shows the inter-burst-interval plot settings and writes each edit back into
 * UserSettings.Instance.ibiSettings. LoadValues must be called once after construction. It fills
 * the type list, copies the stored values into the controls, and only then attaches the change
 * handlers. Every handler except the Y-axis one also calls OnSettingsChanged on the parent. That
 * call casts Parent to SettingsControl, so the panel must sit directly inside one.
 */
using System;
using System.Windows.Forms;

using CybeNix.Configurations;
using CybeNix.Common;

namespace CybeNix.GUI.UserControls
{
	public class IbiPanel : UserControl
	{
		public IbiPanel()
		{
			InitializeComponent();
		}

		public void LoadValues()
		{
			for(int i = 0; i < 2; i++)
			{
				ibiPlotTypeComboBox.Items.Add(InfoAttribute.GetText((Configurations.IeiTypes)i));
			}
			// NumericUpDown throws ArgumentOutOfRangeException for a stored value outside its
			// Minimum/Maximum. Bin size must be at least 0.1, and the Y-axis value must be between
			// 0.1 and 1.0.
			this.binSizeNumericUpDown.Value = (decimal)UserSettings.Instance.ibiSettings.binSize;
			// The handler is attached after the value is set, so loading does not write back or
			// send a notification; the other controls follow the same order.
			this.binSizeNumericUpDown.ValueChanged += new EventHandler(binSizeNumericUpDown_ValueChanged_1);
			this.maxNumericUpDown.Value = UserSettings.Instance.ibiSettings.maxIbi;
			this.maxNumericUpDown.ValueChanged += new EventHandler(maxNumericUpDown_ValueChanged);
			this.maxYNumericUpDown.Value = (decimal)UserSettings.Instance.ibiSettings.maxYAxisValue;
			this.maxYNumericUpDown.ValueChanged += new EventHandler(maxYNumericUpDown_ValueChanged);
			// Throws if the stored type is not 0 or 1, because only two entries exist.
			this.ibiPlotTypeComboBox.SelectedIndex = (int)UserSettings.Instance.ibiSettings.ibiType;
			this.ibiPlotTypeComboBox.SelectedIndexChanged += new EventHandler(ibiPlotTypeComboBox_SelectedIndexChanged);
			this.networkCheckBox.Checked = UserSettings.Instance.ibiSettings.networkIbi;
			this.networkCheckBox.CheckedChanged += new EventHandler(networkCheckBox_CheckedChanged);
			this.showValuesCheckBox.Checked = UserSettings.Instance.ibiSettings.showValues;
			this.showValuesCheckBox.CheckedChanged += new EventHandler(showValuesCheckBox_CheckedChanged);
		}

		private void binSizeNumericUpDown_ValueChanged_1(object sender, EventArgs e)
		{
			UserSettings.Instance.ibiSettings.binSize = (float) this.binSizeNumericUpDown.Value;
			((SettingsControl)this.Parent).OnSettingsChanged(sender, UserSettings.Instance.ibiSettings);
		}

		private void maxNumericUpDown_ValueChanged(object sender, EventArgs e)
		{
			// The control's range is 1–100 by default, so the value fits in a short.
			UserSettings.Instance.ibiSettings.maxIbi = (short) this.maxNumericUpDown.Value;
			((SettingsControl) this.Parent).OnSettingsChanged(sender, UserSettings.Instance.ibiSettings);
		}

		private void maxYNumericUpDown_ValueChanged(object sender, EventArgs e)
		{
			// Only stores the value; no change notification is sent to the parent.
			UserSettings.Instance.ibiSettings.maxYAxisValue = (float)this.maxYNumericUpDown.Value;
		}

		private void ibiPlotTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			UserSettings.Instance.ibiSettings.ibiType = (IeiTypes)this.ibiPlotTypeComboBox.SelectedIndex;
			((SettingsControl)this.Parent).OnSettingsChanged(sender, UserSettings.Instance.ibiSettings);
		}

		private void networkCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			UserSettings.Instance.ibiSettings.networkIbi = this.networkCheckBox.Checked;
			((SettingsControl) this.Parent).OnSettingsChanged(sender, UserSettings.Instance.ibiSettings);
		}

		private void showValuesCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			UserSettings.Instance.ibiSettings.showValues = this.showValuesCheckBox.Checked;
			((SettingsControl) this.Parent).OnSettingsChanged(sender, UserSettings.Instance.ibiSettings);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.maxYLabel = new System.Windows.Forms.Label();
			this.maxYNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.showValuesCheckBox = new System.Windows.Forms.CheckBox();
			this.networkCheckBox = new System.Windows.Forms.CheckBox();
			this.plotTypeLabel = new System.Windows.Forms.Label();
			this.ibiPlotTypeComboBox = new System.Windows.Forms.ComboBox();
			this.maxLabel = new System.Windows.Forms.Label();
			this.binSizeLabel = new System.Windows.Forms.Label();
			this.maxNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.binSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.maxYNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.maxNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.binSizeNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// maxYLabel
			// 
			this.maxYLabel.AutoSize = true;
			this.maxYLabel.Location = new System.Drawing.Point(14, 61);
			this.maxYLabel.Name = "maxYLabel";
			this.maxYLabel.Size = new System.Drawing.Size(89, 13);
			this.maxYLabel.TabIndex = 41;
			this.maxYLabel.Text = "Max Y-Axis Value";
			// 
			// maxYNumericUpDown
			// 
			this.maxYNumericUpDown.DecimalPlaces = 1;
			this.maxYNumericUpDown.Increment = new decimal(new int[] {
																		 1,
																		 0,
																		 0,
																		 65536});
			this.maxYNumericUpDown.Location = new System.Drawing.Point(228, 59);
			this.maxYNumericUpDown.Maximum = new decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   0});
			this.maxYNumericUpDown.Minimum = new decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   65536});
			this.maxYNumericUpDown.Name = "maxYNumericUpDown";
			this.maxYNumericUpDown.Size = new System.Drawing.Size(44, 20);
			this.maxYNumericUpDown.TabIndex = 40;
			this.maxYNumericUpDown.Value = new decimal(new int[] {
																	 1,
																	 0,
																	 0,
																	 65536});
			// 
			// showValuesCheckBox
			// 
			this.showValuesCheckBox.AutoSize = true;
			this.showValuesCheckBox.Location = new System.Drawing.Point(184, 113);
			this.showValuesCheckBox.Name = "showValuesCheckBox";
			this.showValuesCheckBox.Size = new System.Drawing.Size(88, 17);
			this.showValuesCheckBox.TabIndex = 39;
			this.showValuesCheckBox.Text = "Show Values";
			this.showValuesCheckBox.UseVisualStyleBackColor = true;
			// 
			// networkCheckBox
			// 
			this.networkCheckBox.AutoSize = true;
			this.networkCheckBox.Location = new System.Drawing.Point(17, 113);
			this.networkCheckBox.Name = "networkCheckBox";
			this.networkCheckBox.Size = new System.Drawing.Size(82, 17);
			this.networkCheckBox.TabIndex = 38;
			this.networkCheckBox.Text = "Network IBI";
			this.networkCheckBox.UseVisualStyleBackColor = true;
			// 
			// plotTypeLabel
			// 
			this.plotTypeLabel.AutoSize = true;
			this.plotTypeLabel.Location = new System.Drawing.Point(14, 88);
			this.plotTypeLabel.Name = "plotTypeLabel";
			this.plotTypeLabel.Size = new System.Drawing.Size(46, 13);
			this.plotTypeLabel.TabIndex = 37;
			this.plotTypeLabel.Text = "IBI type:";
			// 
			// ibiPlotTypeComboBox
			// 
			this.ibiPlotTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ibiPlotTypeComboBox.FormattingEnabled = true;
			this.ibiPlotTypeComboBox.Location = new System.Drawing.Point(151, 85);
			this.ibiPlotTypeComboBox.Name = "plotTypeComboBox";
			this.ibiPlotTypeComboBox.Size = new System.Drawing.Size(121, 21);
			this.ibiPlotTypeComboBox.TabIndex = 36;
			// 
			// maxLabel
			// 
			this.maxLabel.AutoSize = true;
			this.maxLabel.Location = new System.Drawing.Point(14, 35);
			this.maxLabel.Name = "maxLabel";
			this.maxLabel.Size = new System.Drawing.Size(69, 13);
			this.maxLabel.TabIndex = 35;
			this.maxLabel.Text = "Max IBI [sec]";
			// 
			// binSizeLabel
			// 
			this.binSizeLabel.AutoSize = true;
			this.binSizeLabel.Location = new System.Drawing.Point(14, 9);
			this.binSizeLabel.Name = "binSizeLabel";
			this.binSizeLabel.Size = new System.Drawing.Size(71, 13);
			this.binSizeLabel.TabIndex = 34;
			this.binSizeLabel.Text = "Bin Size [sec]";
			// 
			// maxNumericUpDown
			// 
			this.maxNumericUpDown.Increment = new decimal(new int[] {
																		5,
																		0,
																		0,
																		0});
			this.maxNumericUpDown.Location = new System.Drawing.Point(228, 33);
			this.maxNumericUpDown.Minimum = new decimal(new int[] {
																	  1,
																	  0,
																	  0,
																	  0});
			this.maxNumericUpDown.Name = "maxNumericUpDown";
			this.maxNumericUpDown.Size = new System.Drawing.Size(44, 20);
			this.maxNumericUpDown.TabIndex = 33;
			this.maxNumericUpDown.Value = new decimal(new int[] {
																	1,
																	0,
																	0,
																	0});
			// 
			// binSizeNumericUpDown
			// 
			this.binSizeNumericUpDown.DecimalPlaces = 1;
			this.binSizeNumericUpDown.Increment = new decimal(new int[] {
																			5,
																			0,
																			0,
																			65536});
			this.binSizeNumericUpDown.Location = new System.Drawing.Point(228, 7);
			this.binSizeNumericUpDown.Minimum = new decimal(new int[] {
																		  1,
																		  0,
																		  0,
																		  65536});
			this.binSizeNumericUpDown.Name = "binSizeNumericUpDown";
			this.binSizeNumericUpDown.Size = new System.Drawing.Size(44, 20);
			this.binSizeNumericUpDown.TabIndex = 32;
			this.binSizeNumericUpDown.Value = new decimal(new int[] {
																		1,
																		0,
																		0,
																		65536});
			// 
			// IbiPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.maxYLabel);
			this.Controls.Add(this.maxYNumericUpDown);
			this.Controls.Add(this.showValuesCheckBox);
			this.Controls.Add(this.networkCheckBox);
			this.Controls.Add(this.plotTypeLabel);
			this.Controls.Add(this.ibiPlotTypeComboBox);
			this.Controls.Add(this.maxLabel);
			this.Controls.Add(this.binSizeLabel);
			this.Controls.Add(this.maxNumericUpDown);
			this.Controls.Add(this.binSizeNumericUpDown);
			this.Name = "IbiPanel";
			this.Size = new System.Drawing.Size(283, 140);
			((System.ComponentModel.ISupportInitialize)(this.maxYNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.maxNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.binSizeNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label maxYLabel;
		private System.Windows.Forms.NumericUpDown maxYNumericUpDown;
		private System.Windows.Forms.CheckBox showValuesCheckBox;
		private System.Windows.Forms.CheckBox networkCheckBox;
		private System.Windows.Forms.Label plotTypeLabel;
		private System.Windows.Forms.ComboBox ibiPlotTypeComboBox;
		private System.Windows.Forms.Label maxLabel;
		private System.Windows.Forms.Label binSizeLabel;
		private System.Windows.Forms.NumericUpDown maxNumericUpDown;
		private System.Windows.Forms.NumericUpDown binSizeNumericUpDown;
	}
}
