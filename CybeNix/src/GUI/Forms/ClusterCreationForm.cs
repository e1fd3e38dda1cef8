using System;
using System.Drawing;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.GUI.UserControls;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// Edits the name, colour and visibility of a user cluster. The cluster is changed only when
    /// OK is pressed, and OK needs a name that none of the other clusters has (names compare
    /// case-insensitively, as ClustersControl and DeviceImage do).
    /// </summary>
    public class ClusterCreationForm : Form
    {
        #region Fields

        private UserCluster userCluster;
        private UserCluster[] otherClusters;
        private Color chosenColor;

        private Label nameLabel;
        private TextBox nameTextBox;
        private Label colorLabel;
        private Button colorButton;
        private CheckBox visibleCheckBox;
        private Label errorLabel;
        private Button okButton;
        private Button cancelButton;

        #endregion

        #region Constructors

        public ClusterCreationForm(ref UserCluster userCluster, UserCluster[] otherClusters)
        {
            InitializeComponent();
            this.userCluster = userCluster;
            this.otherClusters = otherClusters ?? new UserCluster[0];

            Text = string.IsNullOrEmpty(userCluster.Name) ? "New Cluster" : "Edit Cluster";
            nameTextBox.Text = userCluster.Name;
            // A cluster without colour starts with the program's highlight colour.
            chosenColor = userCluster.Color.IsEmpty ? Color.DeepSkyBlue : userCluster.Color;
            colorButton.BackColor = chosenColor;
            visibleCheckBox.Checked = userCluster.Visible;
            UpdateOkButton();
        }

        #endregion

        #region Methods

        private void UpdateOkButton()
        {
            string name = nameTextBox.Text.Trim();
            if (name.Length == 0)
                errorLabel.Text = "Type a name for the cluster.";
            else if (ClustersControl.ExistClusterName(otherClusters, name))
                errorLabel.Text = "Another cluster has this name.";
            else
                errorLabel.Text = "";
            okButton.Enabled = errorLabel.Text.Length == 0;
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateOkButton();
        }

        private void colorButton_Click(object sender, EventArgs e)
        {
            using (ColorDialog colorDialog = new ColorDialog { Color = chosenColor, FullOpen = true })
            {
                if (colorDialog.ShowDialog(this) == DialogResult.OK)
                {
                    chosenColor = colorDialog.Color;
                    colorButton.BackColor = chosenColor;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            userCluster.Name = nameTextBox.Text.Trim();
            userCluster.Color = chosenColor;
            userCluster.Visible = visibleCheckBox.Checked;
        }

        private void InitializeComponent()
        {
            nameLabel = new Label();
            nameTextBox = new TextBox();
            colorLabel = new Label();
            colorButton = new Button();
            visibleCheckBox = new CheckBox();
            errorLabel = new Label();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // nameLabel
            // 
            nameLabel.AutoSize = true;
            nameLabel.Location = new Point(12, 15);
            nameLabel.Name = "nameLabel";
            nameLabel.Text = "Name:";
            // 
            // nameTextBox
            // 
            nameTextBox.Location = new Point(60, 12);
            nameTextBox.Name = "nameTextBox";
            nameTextBox.Size = new Size(200, 20);
            nameTextBox.TabIndex = 0;
            nameTextBox.TextChanged += nameTextBox_TextChanged;
            // 
            // colorLabel
            // 
            colorLabel.AutoSize = true;
            colorLabel.Location = new Point(12, 45);
            colorLabel.Name = "colorLabel";
            colorLabel.Text = "Color:";
            // 
            // colorButton
            // 
            colorButton.FlatStyle = FlatStyle.Flat;
            colorButton.Location = new Point(60, 40);
            colorButton.Name = "colorButton";
            colorButton.Size = new Size(40, 23);
            colorButton.TabIndex = 1;
            colorButton.Click += colorButton_Click;
            // 
            // visibleCheckBox
            // 
            visibleCheckBox.AutoSize = true;
            visibleCheckBox.Location = new Point(120, 44);
            visibleCheckBox.Name = "visibleCheckBox";
            visibleCheckBox.TabIndex = 2;
            visibleCheckBox.Text = "Visible";
            visibleCheckBox.UseVisualStyleBackColor = true;
            // 
            // errorLabel
            // 
            errorLabel.ForeColor = Color.Firebrick;
            errorLabel.Location = new Point(12, 72);
            errorLabel.Name = "errorLabel";
            errorLabel.Size = new Size(248, 17);
            // 
            // okButton
            // 
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(104, 95);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 3;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(185, 95);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 4;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // ClusterCreationForm
            // 
            AcceptButton = okButton;
            CancelButton = cancelButton;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(272, 130);
            Controls.Add(nameLabel);
            Controls.Add(nameTextBox);
            Controls.Add(colorLabel);
            Controls.Add(colorButton);
            Controls.Add(visibleCheckBox);
            Controls.Add(errorLabel);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ClusterCreationForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
