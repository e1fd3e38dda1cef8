/*
 * Shows the raster plot settings from UserSettings.Instance.rasSettings in an order combo box and
 * two check boxes, and writes each edit back to that object. Initialize fills the order list, then
 * LoadDefaultValues copies the stored values into the controls. LoadValues first swaps in a clone
 * of a given object. Each change handler updates one field and passes the whole settings object to
 * the parent SettingsControl.
 */
using System;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.Configurations;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// Settings panel of the raster plot. Each edit goes straight into
    /// UserSettings.Instance.rasSettings and is reported to the parent SettingsControl.
    /// </summary>
    public class RasPanel : UserControl
    {
        #region Fields
        private System.ComponentModel.IContainer components = null;
        private Label orderLabel;
        private ComboBox orderComboBox;
        private CheckBox summedActivityCheckBox;
        private CheckBox allowOverlapCheckBox;
        #endregion

        #region Properties
        /// <summary>
        /// Reads UserSettings on each access, so it follows LoadValues replacing the object.
        /// </summary>
        public RasSettings RasSettings
        {
            get { return UserSettings.Instance.rasSettings; }
        }
        #endregion

        #region Constructor
        public RasPanel()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Fills the order combo box (item index equals enum value) and loads the current settings.
        /// </summary>
        public void Initialize()
        {
            // Items must exist before LoadDefaultValues sets SelectedIndex. The loop stops before
            // RasterOrder.none, so item i is enum value i and none has no item.
            for (int i = 0; i < (int)RasterOrder.none; i++)
                orderComboBox.Items.Add(InfoAttribute.GetText((RasterOrder)i));
            LoadDefaultValues();
        }

        public void LoadDefaultValues()
        {
            // Setting a control to a different value fires its handler, which casts Parent to
            // SettingsControl, so loading needs the panel already placed in one. A control raises
            // no event when its value is unchanged.
            orderComboBox.SelectedIndex = (int)UserSettings.Instance.rasSettings.rasterOrder;
            summedActivityCheckBox.Checked = UserSettings.Instance.rasSettings.summedActivity;
            allowOverlapCheckBox.Checked = UserSettings.Instance.rasSettings.allowOverlap;
        }

        public void LoadValues(RasSettings rasSettings)
        {
            // Stores a clone so later edits here do not change the caller's object.
            UserSettings.Instance.rasSettings = (RasSettings)rasSettings.Clone();
            // Handlers fired while loading write into the clone that was just stored.
            LoadDefaultValues();
        }
        #endregion

        #region Event handlers
        private void orderComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex maps straight back to the enum because Initialize added the items in
            // enum order.
            UserSettings.Instance.rasSettings.rasterOrder = (RasterOrder)orderComboBox.SelectedIndex;
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.rasSettings);
        }

        private void summedActivityCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.rasSettings.summedActivity = summedActivityCheckBox.Checked;
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.rasSettings);
        }

        private void allowOverlapCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.rasSettings.allowOverlap = allowOverlapCheckBox.Checked;
            ((SettingsControl)Parent).OnSettingsChanged(sender, UserSettings.Instance.rasSettings);
        }
        #endregion

        #region Clean Up
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.orderLabel = new System.Windows.Forms.Label();
            this.orderComboBox = new System.Windows.Forms.ComboBox();
            this.summedActivityCheckBox = new System.Windows.Forms.CheckBox();
            this.allowOverlapCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // orderLabel
            // 
            this.orderLabel.AutoSize = true;
            this.orderLabel.Location = new System.Drawing.Point(3, 9);
            this.orderLabel.Name = "orderLabel";
            this.orderLabel.Text = "Order by:";
            // 
            // orderComboBox
            // 
            this.orderComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.orderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.orderComboBox.Location = new System.Drawing.Point(96, 6);
            this.orderComboBox.Name = "orderComboBox";
            this.orderComboBox.Size = new System.Drawing.Size(100, 21);
            this.orderComboBox.TabIndex = 0;
            this.orderComboBox.SelectedIndexChanged += new System.EventHandler(this.orderComboBox_SelectedIndexChanged);
            // 
            // summedActivityCheckBox
            // 
            this.summedActivityCheckBox.AutoSize = true;
            this.summedActivityCheckBox.Location = new System.Drawing.Point(6, 36);
            this.summedActivityCheckBox.Name = "summedActivityCheckBox";
            this.summedActivityCheckBox.TabIndex = 1;
            this.summedActivityCheckBox.Text = "Summed activity";
            this.summedActivityCheckBox.CheckedChanged += new System.EventHandler(this.summedActivityCheckBox_CheckedChanged);
            // 
            // allowOverlapCheckBox
            // 
            this.allowOverlapCheckBox.AutoSize = true;
            this.allowOverlapCheckBox.Location = new System.Drawing.Point(114, 36);
            this.allowOverlapCheckBox.Name = "allowOverlapCheckBox";
            this.allowOverlapCheckBox.TabIndex = 2;
            this.allowOverlapCheckBox.Text = "Overlap";
            this.allowOverlapCheckBox.CheckedChanged += new System.EventHandler(this.allowOverlapCheckBox_CheckedChanged);
            // 
            // RasPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.orderLabel);
            this.Controls.Add(this.orderComboBox);
            this.Controls.Add(this.summedActivityCheckBox);
            this.Controls.Add(this.allowOverlapCheckBox);
            this.Name = "RasPanel";
            this.Size = new System.Drawing.Size(200, 60);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
