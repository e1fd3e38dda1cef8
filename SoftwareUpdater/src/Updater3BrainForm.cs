using System;
using System.Windows.Forms;

namespace SoftwareUpdater
{
    /// <summary>
    /// Shows the progress and the log of the update, which it runs once shown; closes when the update is done,
    /// stays open after an error so that the log can be read.
    /// </summary>
    public partial class Updater3BrainForm : Form, IUpdaterForm
    {
        private bool failed = false;

        public Updater3BrainForm()
        {
            InitializeComponent();
        }

        private void Updater3BrainForm_Shown(object sender, EventArgs e)
        {
            Program.UpdateSoftware(this, "OnStart.bat", "OnFinish.bat");
            if (!failed)
                Close();
        }

        #region IUpdaterForm

        public void SetFileProgressMax(int max)
        {
            fileProgressBar.Maximum = max;
        }

        public void SetFileProgressValue(int value)
        {
            fileProgressBar.Value = value;
        }

        public void SetTotalProgressMax(int max)
        {
            totalProgressBar.Maximum = max;
        }

        public void SetTotalProgressValue(int value)
        {
            totalProgressBar.Value = value;
        }

        public void LogStart(string msg)
        {
            logTextBox.AppendText(msg + " ");
        }

        public void LogEnd(string msg)
        {
            logTextBox.AppendText(msg + Environment.NewLine);
        }

        public void LogSuccess(string msg)
        {
            logTextBox.AppendText(msg + Environment.NewLine);
        }

        public void LogError(string msg)
        {
            failed = true;
            logTextBox.AppendText(Environment.NewLine + msg + Environment.NewLine);
        }

        #endregion
    }
}
