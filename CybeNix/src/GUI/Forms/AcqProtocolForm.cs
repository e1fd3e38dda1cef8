using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.GUI.UserControls;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// Edits a recording protocol: one row per pause/recording pair with its repetitions (the
    /// first row adds rows, the others delete themselves), the streams recorded and whether a
    /// countdown precedes each recording. The bar below shows the protocol as it is edited.
    /// </summary>
    public class AcqProtocolForm : Form
    {
        #region Fields

        private AcqProtocol acqProtocol;

        private Label pauseLabel;
        private Label recordingLabel;
        private Label repetitionLabel;
        private FlowLayoutPanel phasesPanel;
        private AcqProtocolControl acqProtocolControl;
        private Label recModeLabel;
        private ComboBox recModeComboBox;
        private CheckBox countdownCheckBox;
        private Button okButton;
        private Button cancelButton;

        #endregion

        #region Constructors

        public AcqProtocolForm()
        {
            InitializeComponent();
            ComboBoxExtensions.SetDataSourceToEnumValues(recModeComboBox, typeof(RecMode));
            AcqProtocol = new AcqProtocol();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set: the rows show the protocol's phases, equal consecutive phases in one row with their
        /// repetitions. Get: the protocol given (or a new one) with the values now in the form.
        /// </summary>
        public AcqProtocol AcqProtocol
        {
            get
            {
                acqProtocol.Phases = phasesPanel.Controls.OfType<AcqProtocolSubControl>().SelectMany(row => row.Value).ToList();
                acqProtocol.RecMode = (RecMode)recModeComboBox.SelectedValue;
                acqProtocol.UseCountdown = countdownCheckBox.Checked;
                return acqProtocol;
            }
            set
            {
                acqProtocol = value;

                phasesPanel.SuspendLayout();
                foreach (Control row in phasesPanel.Controls.OfType<AcqProtocolSubControl>().ToArray())
                {
                    phasesPanel.Controls.Remove(row);
                    row.Dispose();
                }
                List<AcqProtocol.Phase> phases = value.Phases;
                for (int i = 0; i < phases.Count; )
                {
                    int repetitions = 1;
                    while (i + repetitions < phases.Count && phases[i + repetitions].Equals(phases[i]))
                        repetitions++;
                    AddRow(phases[i], repetitions);
                    i += repetitions;
                }
                // An empty protocol starts with one default pair.
                if (phases.Count == 0)
                    AddRow(AcqProtocol.Phase.Default, 1);
                phasesPanel.ResumeLayout();

                recModeComboBox.SelectedValue = value.RecMode;
                countdownCheckBox.Checked = value.UseCountdown;
                UpdatePreview();
            }
        }

        #endregion

        #region Methods

        private void AddRow(AcqProtocol.Phase phase, int repetitions)
        {
            AcqProtocolSubControl row = new AcqProtocolSubControl();
            row.ButtonType = phasesPanel.Controls.Count == 0 ? AcqProtocolSubControl.ButtonTypes.Add : AcqProtocolSubControl.ButtonTypes.Delete;
            row.PhaseValue = phase;
            row.RepetitionValue = repetitions;
            row.ValueChanged += row_ValueChanged;
            row.AddButtonClick += row_AddButtonClick;
            row.DeleteButtonClick += row_DeleteButtonClick;
            phasesPanel.Controls.Add(row);
        }

        private void UpdatePreview()
        {
            // The bar shows a copy, so drawing never sees a half-edited protocol.
            acqProtocolControl.Value = new AcqProtocol { Phases = phasesPanel.Controls.OfType<AcqProtocolSubControl>().SelectMany(row => row.Value).ToList() };
            okButton.Enabled = !acqProtocolControl.Value.IsEmpty;
        }

        private void row_ValueChanged(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        private void row_AddButtonClick(object sender, EventArgs e)
        {
            AddRow(AcqProtocol.Phase.Default, 1);
            UpdatePreview();
        }

        private void row_DeleteButtonClick(object sender, EventArgs e)
        {
            Control row = (Control)sender;
            phasesPanel.Controls.Remove(row);
            row.Dispose();
            UpdatePreview();
        }

        private void InitializeComponent()
        {
            pauseLabel = new Label();
            recordingLabel = new Label();
            repetitionLabel = new Label();
            phasesPanel = new FlowLayoutPanel();
            acqProtocolControl = new AcqProtocolControl();
            recModeLabel = new Label();
            recModeComboBox = new ComboBox();
            countdownCheckBox = new CheckBox();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // pauseLabel
            // 
            pauseLabel.AutoSize = true;
            pauseLabel.Location = new Point(15, 9);
            pauseLabel.Name = "pauseLabel";
            pauseLabel.Text = "Pause";
            // 
            // recordingLabel
            // 
            recordingLabel.AutoSize = true;
            recordingLabel.Location = new Point(141, 9);
            recordingLabel.Name = "recordingLabel";
            recordingLabel.Text = "Recording";
            // 
            // repetitionLabel
            // 
            repetitionLabel.AutoSize = true;
            repetitionLabel.Location = new Point(255, 9);
            repetitionLabel.Name = "repetitionLabel";
            repetitionLabel.Text = "Repeat";
            // 
            // phasesPanel
            // 
            phasesPanel.AutoScroll = true;
            phasesPanel.FlowDirection = FlowDirection.TopDown;
            phasesPanel.Location = new Point(12, 28);
            phasesPanel.Name = "phasesPanel";
            phasesPanel.Size = new Size(380, 200);
            phasesPanel.TabIndex = 0;
            phasesPanel.WrapContents = false;
            // 
            // acqProtocolControl
            // 
            acqProtocolControl.Location = new Point(12, 236);
            acqProtocolControl.Name = "acqProtocolControl";
            acqProtocolControl.Size = new Size(380, 25);
            // 
            // recModeLabel
            // 
            recModeLabel.AutoSize = true;
            recModeLabel.Location = new Point(12, 275);
            recModeLabel.Name = "recModeLabel";
            recModeLabel.Text = "Record:";
            // 
            // recModeComboBox
            // 
            recModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            recModeComboBox.Location = new Point(62, 271);
            recModeComboBox.Name = "recModeComboBox";
            recModeComboBox.Size = new Size(120, 21);
            recModeComboBox.TabIndex = 1;
            // 
            // countdownCheckBox
            // 
            countdownCheckBox.AutoSize = true;
            countdownCheckBox.Location = new Point(200, 273);
            countdownCheckBox.Name = "countdownCheckBox";
            countdownCheckBox.TabIndex = 2;
            countdownCheckBox.Text = "Countdown before recording";
            countdownCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(236, 306);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 3;
            okButton.Text = "Start";
            okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(317, 306);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 4;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // AcqProtocolForm
            // 
            AcceptButton = okButton;
            CancelButton = cancelButton;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(404, 341);
            Controls.Add(pauseLabel);
            Controls.Add(recordingLabel);
            Controls.Add(repetitionLabel);
            Controls.Add(phasesPanel);
            Controls.Add(acqProtocolControl);
            Controls.Add(recModeLabel);
            Controls.Add(recModeComboBox);
            Controls.Add(countdownCheckBox);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AcqProtocolForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Recording Protocol";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
