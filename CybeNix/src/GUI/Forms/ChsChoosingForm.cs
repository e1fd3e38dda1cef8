using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.GUI.UserControls;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// Lets the user pick channels on a device image. The image starts from the given channel
    /// statuses (Selectable channels can be picked, Selected ones are picked already); the user
    /// clusters can be added to the choice at once. ChosenChCoords holds the starting choice until
    /// OK is pressed, and the new choice afterwards.
    /// </summary>
    public class ChsChoosingForm : Form
    {
        #region Types

        public enum Mode
        {
            SelectChs
        }

        #endregion

        #region Fields

        private Mode mode;
        private bool atLeastOneCh;
        private ChCoord[] selectableChCoords;
        private ChCoord[] chosenChCoords;
        private UserCluster[] userClusters;

        private DeviceImage deviceImage;
        private Label infoLabel;
        private Label clustersLabel;
        private ComboBox clustersComboBox;
        private Button addClusterButton;
        private Button selectAllButton;
        private Button deselectAllButton;
        private Label errorLabel;
        private Button okButton;
        private Button cancelButton;

        #endregion

        #region Constructors

        public ChsChoosingForm(Mode mode, bool atLeastOneCh, DeviceImage.ChannelStatus[,] chsStatus,
            ChLabelingConventions chLabelingConvention, UserCluster[] userClusters, string description = null)
        {
            InitializeComponent();
            this.mode = mode;
            this.atLeastOneCh = atLeastOneCh;
            this.userClusters = userClusters ?? new UserCluster[0];

            int nRows = chsStatus.GetLength(0), nCols = chsStatus.GetLength(1);
            List<ChCoord> selectable = new List<ChCoord>();
            List<ChCoord> selected = new List<ChCoord>();
            for (int i = 0; i < nRows; i++)
            {
                for (int j = 0; j < nCols; j++)
                {
                    if (chsStatus[i, j] == DeviceImage.ChannelStatus.Selectable || chsStatus[i, j] == DeviceImage.ChannelStatus.Selected)
                        selectable.Add(new ChCoord(i + 1, j + 1));
                    if (chsStatus[i, j] == DeviceImage.ChannelStatus.Selected)
                        selected.Add(new ChCoord(i + 1, j + 1));
                }
            }
            selectableChCoords = selectable.ToArray();
            chosenChCoords = selected.ToArray();

            deviceImage.NumberOfRows = nRows;
            deviceImage.NumberOfColumns = nCols;
            deviceImage.SetChannelsStatus(chsStatus);
            deviceImage.UserMode = DeviceImage.UserModes.RecordedChannelsSelection;
            deviceImage.ChannelLabelingConvention = chLabelingConvention;
            deviceImage.Clusters = this.userClusters.Where(c => c.Visible).ToArray();
            deviceImage.SelectedChannelsChanged += deviceImage_SelectedChannelsChanged;

            if (!string.IsNullOrEmpty(description))
                infoLabel.Text = description;

            clustersComboBox.Items.AddRange(this.userClusters.Select(c => c.Name).ToArray());
            if (clustersComboBox.Items.Count != 0)
                clustersComboBox.SelectedIndex = 0;
            clustersLabel.Enabled = clustersComboBox.Enabled = addClusterButton.Enabled = clustersComboBox.Items.Count != 0;

            UpdateOkButton();
        }

        #endregion

        #region Properties

        public ChCoord[] ChosenChCoords
        {
            get { return chosenChCoords; }
        }

        #endregion

        #region Methods

        private void UpdateOkButton()
        {
            int nSelected = deviceImage.GetSelectedChannelCoords().Length;
            errorLabel.Text = atLeastOneCh && nSelected == 0 ? "Choose at least one channel." : nSelected + " channel(s) chosen.";
            okButton.Enabled = !atLeastOneCh || nSelected != 0;
        }

        private void deviceImage_SelectedChannelsChanged(object sender, DeviceImage.SelectedChannelsChangedEventArgs e)
        {
            UpdateOkButton();
        }

        private void addClusterButton_Click(object sender, EventArgs e)
        {
            if (clustersComboBox.SelectedIndex < 0)
                return;

            // Only the cluster channels that can be chosen here are added.
            ChCoord[] clusterChs = userClusters[clustersComboBox.SelectedIndex].Chs ?? new ChCoord[0];
            deviceImage.SelectChannels(clusterChs.Intersect(selectableChCoords).ToArray());
            deviceImage.Refresh();
            UpdateOkButton();
        }

        private void selectAllButton_Click(object sender, EventArgs e)
        {
            deviceImage.SelectChannels(selectableChCoords);
            deviceImage.Refresh();
            UpdateOkButton();
        }

        private void deselectAllButton_Click(object sender, EventArgs e)
        {
            deviceImage.DeselectChannels(selectableChCoords);
            deviceImage.Refresh();
            UpdateOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            chosenChCoords = deviceImage.GetSelectedChannelCoords();
        }

        private void InitializeComponent()
        {
            deviceImage = new DeviceImage();
            infoLabel = new Label();
            clustersLabel = new Label();
            clustersComboBox = new ComboBox();
            addClusterButton = new Button();
            selectAllButton = new Button();
            deselectAllButton = new Button();
            errorLabel = new Label();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // infoLabel
            // 
            infoLabel.Location = new Point(12, 9);
            infoLabel.Name = "infoLabel";
            infoLabel.Size = new Size(384, 30);
            infoLabel.Text = "Select the channels by clicking or dragging on the device image.";
            // 
            // deviceImage
            // 
            deviceImage.Location = new Point(12, 42);
            deviceImage.Name = "deviceImage";
            deviceImage.Size = new Size(384, 384);
            deviceImage.TabIndex = 0;
            // 
            // clustersLabel
            // 
            clustersLabel.AutoSize = true;
            clustersLabel.Location = new Point(12, 439);
            clustersLabel.Name = "clustersLabel";
            clustersLabel.Text = "Cluster:";
            // 
            // clustersComboBox
            // 
            clustersComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            clustersComboBox.Location = new Point(62, 435);
            clustersComboBox.Name = "clustersComboBox";
            clustersComboBox.Size = new Size(180, 21);
            clustersComboBox.TabIndex = 1;
            // 
            // addClusterButton
            // 
            addClusterButton.Location = new Point(248, 434);
            addClusterButton.Name = "addClusterButton";
            addClusterButton.Size = new Size(148, 23);
            addClusterButton.TabIndex = 2;
            addClusterButton.Text = "Add Cluster Channels";
            addClusterButton.UseVisualStyleBackColor = true;
            addClusterButton.Click += addClusterButton_Click;
            // 
            // selectAllButton
            // 
            selectAllButton.Location = new Point(12, 464);
            selectAllButton.Name = "selectAllButton";
            selectAllButton.Size = new Size(90, 23);
            selectAllButton.TabIndex = 3;
            selectAllButton.Text = "Select All";
            selectAllButton.UseVisualStyleBackColor = true;
            selectAllButton.Click += selectAllButton_Click;
            // 
            // deselectAllButton
            // 
            deselectAllButton.Location = new Point(108, 464);
            deselectAllButton.Name = "deselectAllButton";
            deselectAllButton.Size = new Size(90, 23);
            deselectAllButton.TabIndex = 4;
            deselectAllButton.Text = "Deselect All";
            deselectAllButton.UseVisualStyleBackColor = true;
            deselectAllButton.Click += deselectAllButton_Click;
            // 
            // errorLabel
            // 
            errorLabel.Location = new Point(12, 497);
            errorLabel.Name = "errorLabel";
            errorLabel.Size = new Size(220, 17);
            // 
            // okButton
            // 
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(240, 493);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 5;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(321, 493);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 6;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // ChsChoosingForm
            // 
            AcceptButton = okButton;
            CancelButton = cancelButton;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(408, 528);
            Controls.Add(infoLabel);
            Controls.Add(deviceImage);
            Controls.Add(clustersLabel);
            Controls.Add(clustersComboBox);
            Controls.Add(addClusterButton);
            Controls.Add(selectAllButton);
            Controls.Add(deselectAllButton);
            Controls.Add(errorLabel);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ChsChoosingForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Choose Channels";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
