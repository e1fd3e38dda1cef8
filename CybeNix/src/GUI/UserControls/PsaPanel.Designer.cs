namespace CybeNix.GUI.UserControls
{
    partial class PsaPanel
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
            this.maxYLabel = new System.Windows.Forms.Label();
            this.maxYNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.clearRefArtButton = new System.Windows.Forms.Button();
            this.storeRefArtButton = new System.Windows.Forms.Button();
            this.tetanusFreqLabel = new System.Windows.Forms.Label();
            this.tetanusFreqNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.tetanusCheckBox = new System.Windows.Forms.CheckBox();
            this.plotTypeLabel = new System.Windows.Forms.Label();
            this.plotTypeCombo = new System.Windows.Forms.ComboBox();
            this.timeFrameLabel = new System.Windows.Forms.Label();
            this.blankingWinLabel = new System.Windows.Forms.Label();
            this.binSizeLabel = new System.Windows.Forms.Label();
            this.timeFrameNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.blankingWinNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.binSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.maxYNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tetanusFreqNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeFrameNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.blankingWinNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.binSizeNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // maxYLabel
            // 
            this.maxYLabel.AutoSize = true;
            this.maxYLabel.Location = new System.Drawing.Point(4, 92);
            this.maxYLabel.Name = "maxYLabel";
            this.maxYLabel.Size = new System.Drawing.Size(92, 13);
            this.maxYLabel.TabIndex = 54;
            this.maxYLabel.Text = "Max Y-Axis Value:";
            // 
            // maxYNumericUpDown
            // 
            this.maxYNumericUpDown.DecimalPlaces = 1;
            this.maxYNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.maxYNumericUpDown.Location = new System.Drawing.Point(218, 90);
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
            this.maxYNumericUpDown.TabIndex = 53;
            this.maxYNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            // 
            // clearRefArtButton
            // 
            this.clearRefArtButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.clearRefArtButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Gray;
            this.clearRefArtButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.clearRefArtButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.clearRefArtButton.Location = new System.Drawing.Point(87, 201);
            this.clearRefArtButton.Name = "clearRefArtButton";
            this.clearRefArtButton.Size = new System.Drawing.Size(75, 21);
            this.clearRefArtButton.TabIndex = 52;
            this.clearRefArtButton.Text = "Clear RAs";
            this.clearRefArtButton.UseVisualStyleBackColor = true;
            // 
            // storeRefArtButton
            // 
            this.storeRefArtButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.storeRefArtButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Gray;
            this.storeRefArtButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.storeRefArtButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.storeRefArtButton.Location = new System.Drawing.Point(6, 201);
            this.storeRefArtButton.Name = "storeRefArtButton";
            this.storeRefArtButton.Size = new System.Drawing.Size(75, 21);
            this.storeRefArtButton.TabIndex = 51;
            this.storeRefArtButton.Text = "Store RAs";
            this.storeRefArtButton.UseVisualStyleBackColor = true;
            // 
            // tetanusFreqLabel
            // 
            this.tetanusFreqLabel.AutoSize = true;
            this.tetanusFreqLabel.Location = new System.Drawing.Point(4, 180);
            this.tetanusFreqLabel.Name = "tetanusFreqLabel";
            this.tetanusFreqLabel.Size = new System.Drawing.Size(92, 13);
            this.tetanusFreqLabel.TabIndex = 50;
            this.tetanusFreqLabel.Text = "Tetanus freq. [Hz]";
            // 
            // tetanusFreqNumericUpDown
            // 
            this.tetanusFreqNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.tetanusFreqNumericUpDown.Location = new System.Drawing.Point(218, 178);
            this.tetanusFreqNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.tetanusFreqNumericUpDown.Name = "tetanusFreqNumericUpDown";
            this.tetanusFreqNumericUpDown.Size = new System.Drawing.Size(44, 20);
            this.tetanusFreqNumericUpDown.TabIndex = 49;
            this.tetanusFreqNumericUpDown.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            // 
            // tetanusCheckBox
            // 
            this.tetanusCheckBox.AutoSize = true;
            this.tetanusCheckBox.Location = new System.Drawing.Point(6, 155);
            this.tetanusCheckBox.Name = "tetanusCheckBox";
            this.tetanusCheckBox.Size = new System.Drawing.Size(262, 17);
            this.tetanusCheckBox.TabIndex = 48;
            this.tetanusCheckBox.Text = "During tetanus search for reference artifacts (RAs)";
            this.tetanusCheckBox.UseVisualStyleBackColor = true;
            // 
            // plotTypeLabel
            // 
            this.plotTypeLabel.AutoSize = true;
            this.plotTypeLabel.Location = new System.Drawing.Point(4, 119);
            this.plotTypeLabel.Name = "plotTypeLabel";
            this.plotTypeLabel.Size = new System.Drawing.Size(51, 13);
            this.plotTypeLabel.TabIndex = 47;
            this.plotTypeLabel.Text = "Plot type:";
            // 
            // plotTypeCombo
            // 
            this.plotTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.plotTypeCombo.FormattingEnabled = true;
            this.plotTypeCombo.Location = new System.Drawing.Point(111, 116);
            this.plotTypeCombo.Name = "plotTypeComboBox";
            this.plotTypeCombo.Size = new System.Drawing.Size(151, 21);
            this.plotTypeCombo.TabIndex = 46;
            // 
            // timeFrameLabel
            // 
            this.timeFrameLabel.AutoSize = true;
            this.timeFrameLabel.Location = new System.Drawing.Point(3, 64);
            this.timeFrameLabel.Name = "timeFrameLabel";
            this.timeFrameLabel.Size = new System.Drawing.Size(87, 13);
            this.timeFrameLabel.TabIndex = 45;
            this.timeFrameLabel.Text = "Time Frame [ms]:";
            // 
            // blankingWinLabel
            // 
            this.blankingWinLabel.AutoSize = true;
            this.blankingWinLabel.Location = new System.Drawing.Point(3, 38);
            this.blankingWinLabel.Name = "blankingWinLabel";
            this.blankingWinLabel.Size = new System.Drawing.Size(167, 13);
            this.blankingWinLabel.TabIndex = 44;
            this.blankingWinLabel.Text = "Blanking window for artifacts [ms]:";
            // 
            // binSizeLabel
            // 
            this.binSizeLabel.AutoSize = true;
            this.binSizeLabel.Location = new System.Drawing.Point(3, 12);
            this.binSizeLabel.Name = "binSizeLabel";
            this.binSizeLabel.Size = new System.Drawing.Size(70, 13);
            this.binSizeLabel.TabIndex = 43;
            this.binSizeLabel.Text = "Bin Size [ms]:";
            // 
            // timeFrameNumericUpDown
            // 
            this.timeFrameNumericUpDown.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.timeFrameNumericUpDown.Location = new System.Drawing.Point(218, 64);
            this.timeFrameNumericUpDown.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.timeFrameNumericUpDown.Name = "timeFrameNumericUpDown";
            this.timeFrameNumericUpDown.Size = new System.Drawing.Size(44, 20);
            this.timeFrameNumericUpDown.TabIndex = 42;
            // 
            // blankingWinNumericUpDown
            // 
            this.blankingWinNumericUpDown.DecimalPlaces = 1;
            this.blankingWinNumericUpDown.Location = new System.Drawing.Point(218, 38);
            this.blankingWinNumericUpDown.Name = "blankingWinNumericUpDown";
            this.blankingWinNumericUpDown.Size = new System.Drawing.Size(44, 20);
            this.blankingWinNumericUpDown.TabIndex = 41;
            // 
            // binSizeNumericUpDown
            // 
            this.binSizeNumericUpDown.DecimalPlaces = 1;
            this.binSizeNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.binSizeNumericUpDown.Location = new System.Drawing.Point(218, 12);
            this.binSizeNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.binSizeNumericUpDown.Name = "binSizeNumericUpDown";
            this.binSizeNumericUpDown.Size = new System.Drawing.Size(44, 20);
            this.binSizeNumericUpDown.TabIndex = 40;
            this.binSizeNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            // 
            // PsaPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.maxYLabel);
            this.Controls.Add(this.maxYNumericUpDown);
            this.Controls.Add(this.clearRefArtButton);
            this.Controls.Add(this.storeRefArtButton);
            this.Controls.Add(this.tetanusFreqLabel);
            this.Controls.Add(this.tetanusFreqNumericUpDown);
            this.Controls.Add(this.tetanusCheckBox);
            this.Controls.Add(this.plotTypeLabel);
            this.Controls.Add(this.plotTypeCombo);
            this.Controls.Add(this.timeFrameLabel);
            this.Controls.Add(this.blankingWinLabel);
            this.Controls.Add(this.binSizeLabel);
            this.Controls.Add(this.timeFrameNumericUpDown);
            this.Controls.Add(this.blankingWinNumericUpDown);
            this.Controls.Add(this.binSizeNumericUpDown);
            this.Name = "PsaPanel";
            this.Size = new System.Drawing.Size(278, 240);
            ((System.ComponentModel.ISupportInitialize)(this.maxYNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tetanusFreqNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeFrameNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.blankingWinNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.binSizeNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label maxYLabel;
        private System.Windows.Forms.NumericUpDown maxYNumericUpDown;
        private System.Windows.Forms.Button clearRefArtButton;
        private System.Windows.Forms.Button storeRefArtButton;
        private System.Windows.Forms.Label tetanusFreqLabel;
        private System.Windows.Forms.NumericUpDown tetanusFreqNumericUpDown;
        private System.Windows.Forms.CheckBox tetanusCheckBox;
        private System.Windows.Forms.Label plotTypeLabel;
        private System.Windows.Forms.ComboBox plotTypeCombo;
        private System.Windows.Forms.Label timeFrameLabel;
        private System.Windows.Forms.Label blankingWinLabel;
        private System.Windows.Forms.Label binSizeLabel;
        private System.Windows.Forms.NumericUpDown timeFrameNumericUpDown;
        private System.Windows.Forms.NumericUpDown blankingWinNumericUpDown;
        private System.Windows.Forms.NumericUpDown binSizeNumericUpDown;
    }
}
