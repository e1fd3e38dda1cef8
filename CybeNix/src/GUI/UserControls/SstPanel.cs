/*
 * Settings panel for spike-statistics thresholds. A combo box chooses between Fr thresholds in
 * spk/s and Isi thresholds, and two numeric boxes edit the low and high threshold for that choice.
 * Every edit is written straight into UserSettings.Instance.sstSettings and reported to the
 * hosting SettingsControl. Isi thresholds are stored in milliseconds and shown in seconds.
 * Separately, callers supply in-range and out-of-range channel coordinates, which the context menu
 * passes to ClustersControl to build or trim channel lists.
 */
using System;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.Configurations;

namespace CybeNix.GUI.UserControls
{
	public partial class SstPanel : UserControl
	{
        #region ---- Singleton constructors & props -------------
		/// <summary>
		/// Set by each constructor call, so Instance is the most recently created panel, and null
		/// before any exists.
		/// </summary>
		private static SstPanel instance = null;
		public static SstPanel Instance
		{
			get { return instance; }
        }

        /// <summary>
        /// Returns the shared settings object itself, so reads always see the panel's latest edits.
        /// </summary>
        public SstSettings SstSettings
        {
            get { return UserSettings.Instance.sstSettings; }
        }
    
		#endregion

		#region ---- Private fields
        /// <summary>
        /// Supplied through the write-only properties below and read only by the context menu. Null
        /// or empty disables the menu items that use them.
        /// </summary>
        private ChCoord[] inRangeChCoords = null;
        private ChCoord[] outRangeChCoords = null;
		#endregion

		#region ---- Constructor ----------------------
        public SstPanel()
		{
			InitializeComponent();
            instance = this;
		}
        #endregion

        #region --- Public properties -----

        public new ContextMenuStrip ContextMenuStrip
        {
            get { return contextMenuStrip; }
        }

        public ChCoord[] InRangeChCoords
        {
            set { inRangeChCoords = value; }
        }

        public ChCoord[] OutRangeChCoords
        {
            set { outRangeChCoords = value; }
        }

        #endregion

        #region ---- Public methods -------------------
        /// <summary>
        /// Fills the combo box with the texts of SpikeStatType values 0 and 1 in index order, which
        /// the index casts elsewhere rely on. It must run before LoadDefaultValues, whose
        /// SelectedIndex needs these items; a second call appends them again.
        /// </summary>
        public void Initialize()
        {
            for (int i = 0; i < 2; i++)
                lookForComboBox.Items.Add( InfoAttribute.GetText((SpikeStatType)i) );
            LoadDefaultValues();
        }

        public void LoadDefaultValues()
        {
            // If the index changes, SelectedIndexChanged runs first and already writes the type
            // back, updates the controls and notifies the parent.
            lookForComboBox.SelectedIndex = (int)UserSettings.Instance.sstSettings.spikeStatType;
            UpdateControls();
        }

        public void LoadValues(SstSettings sstSettings)
        {
            // A clone is stored so later edits in the panel do not change the caller's object.
            UserSettings.Instance.sstSettings = (SstSettings)sstSettings.Clone();
            LoadDefaultValues();
        }

        #endregion

        #region ---- Private methods ---------------
        /// <summary>
        /// Index 0 shows the Fr thresholds as they are. Any other index shows the Isi thresholds
        /// divided by 1000, so a stored 250 appears as 0.25. Assigning Value raises the
        /// ValueChanged handlers, which write the value back. A value outside a box's Minimum or
        /// Maximum makes NumericUpDown throw. Labels are always set to the long form here.
        /// </summary>
        private void UpdateControls()
        {
			switch ( this.lookForComboBox.SelectedIndex )
			{
				case 0:
					this.lowThrLabel.Text  = "Low Threshold [spk/s]:";
					this.lowThrNumericUpDown.Value  = (decimal)UserSettings.Instance.sstSettings.lowThrFr;
					this.highThrLabel.Text = "High Threshold [spk/s]:";
					this.highThrNumericUpDown.Value = (decimal)UserSettings.Instance.sstSettings.highThrFr;
					break;
				default:
					this.lowThrLabel.Text  = "Low Threshold [s]:";
					this.lowThrNumericUpDown.Value  = (decimal)UserSettings.Instance.sstSettings.lowThrIsi / 1000;
					this.highThrLabel.Text = "High Threshold [s]:";
					this.highThrNumericUpDown.Value = (decimal)UserSettings.Instance.sstSettings.highThrIsi / 1000;
					break;
			}
        }
        #endregion

        #region ---- Event handlers -------------------------
		/// <summary>
		/// Each handler requires the panel to sit directly in a SettingsControl; any other parent
		/// makes the as-cast null and the notification throw.
		/// </summary>
		void OnLookForComboBoxSelectedIndexChanged( object sender, EventArgs e )
        {
            UserSettings.Instance.sstSettings.spikeStatType = (SpikeStatType)this.lookForComboBox.SelectedIndex;
            this.UpdateControls();
            (this.Parent as SettingsControl).OnSettingsChanged(sender, UserSettings.Instance.sstSettings);
        }

		void OnLowThrNumericUpDownValueChanged( object sender, EventArgs e )
        {
            switch (this.lookForComboBox.SelectedIndex)
			{
				case 0:
                    UserSettings.Instance.sstSettings.lowThrFr = (float)lowThrNumericUpDown.Value;
					break;
				default:
                    // The box shows seconds, so 0.25 is stored as 250.
                    UserSettings.Instance.sstSettings.lowThrIsi = (float)lowThrNumericUpDown.Value * 1000;
					break;
			}
            (this.Parent as SettingsControl).OnSettingsChanged(sender, UserSettings.Instance.sstSettings);
        }

		void OnHighThrNumericUpDownValueChanged( object sender, EventArgs e )
        {
			switch ( this.lookForComboBox.SelectedIndex )
			{
				case 0:
                    UserSettings.Instance.sstSettings.highThrFr = (float)highThrNumericUpDown.Value;
					break;
				default:
                    UserSettings.Instance.sstSettings.highThrIsi = (float)highThrNumericUpDown.Value * 1000;
					break;
			}
            (this.Parent as SettingsControl).OnSettingsChanged(sender, UserSettings.Instance.sstSettings);
		}

        /// <summary>
        /// Every item starts disabled. The new-list item needs in-range channels, and adding them
        /// also needs a selected list in ClustersControl. Removing needs out-of-range channels plus
        /// a selected list.
        /// </summary>
        void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            newListFromInRangeChsToolStripMenuItem.Enabled = false;
            addInRangeChsToSelectedListToolStripMenuItem.Enabled = false;
            remOutRangeChsFromSelectedListToolStripMenuItem.Enabled = false;
            if (this.inRangeChCoords != null && this.inRangeChCoords.Length > 0)
            {
                this.newListFromInRangeChsToolStripMenuItem.Enabled = true;
                if (ClustersControl.Instance.IsAnyListSelected)
                    this.addInRangeChsToSelectedListToolStripMenuItem.Enabled = true;
            }
            if (this.outRangeChCoords != null && this.outRangeChCoords.Length > 0 && ClustersControl.Instance.IsAnyListSelected)
                this.remOutRangeChsFromSelectedListToolStripMenuItem.Enabled = true;
        }

		void createNewListFromInRangeToolStripMenuItem_Click( object sender, EventArgs e )
		{
            ClustersControl.Instance.CreateNewCluster("In-Range Chs", this.inRangeChCoords);
		}

		void addInRangeChsToolStripMenuItem_Click( object sender, EventArgs e )
		{
            ClustersControl.Instance.AddChsToSelectedLists(this.inRangeChCoords);
		}

		void remOutRangeChsToolStripMenuItem_Click( object sender, EventArgs e )
		{
            ClustersControl.Instance.RemoveChsToSelectedLists(this.outRangeChCoords);
		}

		void SstPanel_SizeChanged( object sender, EventArgs e )
        {
            // Widths up to 215, the designed width, get the short labels.
            if (this.Width <= 215)
				switch ( this.lookForComboBox.SelectedIndex )
				{
					case 0:
						this.lowThrLabel.Text = "Low Thr. [spk/s]:";
						this.highThrLabel.Text = "High Thr. [spk/s]:";
						break;
					default:
						this.lowThrLabel.Text = "Low Thr. [s]:";
						this.highThrLabel.Text = "High Thr. [s]:";
						break;
				}
            else
				switch ( this.lookForComboBox.SelectedIndex )
				{
					case 0:
						this.lowThrLabel.Text = "Low Threshold [spk/s]:";
						this.highThrLabel.Text = "High Threshold [spk/s]:";
						break;
					default:
						this.lowThrLabel.Text = "Low Threshold [s]:";
						this.highThrLabel.Text = "High Threshold [s]:";
						break;
				}
			// Fits the height to the high-threshold box: a Bottom of 78 in the designer layout
			// gives 84. This can raise SizeChanged again, but that second pass sets the same size
			// and stops.
			this.Size = new System.Drawing.Size( this.Width, this.highThrNumericUpDown.Bottom + 6 );
		}
        #endregion
    }
}
