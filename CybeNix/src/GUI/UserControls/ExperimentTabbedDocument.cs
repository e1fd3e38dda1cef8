using System.Windows.Forms;
using CybeNix.DataStorage;
using TD.SandDock;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// The document that shows an opened experiment: one phase (a recording or its results) in a
    /// PhaseControl, with one DeviceControl per device.
    /// </summary>
    public class ExperimentTabbedDocument : UserTabbedDocument
    {
        private PhaseInfo phaseInfo;
        private PhaseControl phaseControl;
        private DeviceControl selectedDeviceControl;

        #region Constructor

        public ExperimentTabbedDocument(PhaseInfo phaseInfo)
        {
            this.phaseInfo = phaseInfo;
            this.phaseControl = new PhaseControl(phaseInfo, true);
            this.phaseControl.Dock = DockStyle.Fill;
            this.Controls.Add(this.phaseControl);
            // The PhaseControl keeps this up to date when the user picks another device tab.
            this.selectedDeviceControl = this.phaseControl.DeviceControls.Length > 0 ? this.phaseControl.DeviceControls[0] : null;
            this.Closing += new DockControlClosingEventHandler(this.ExperimentTabbedDocument_Closing);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The replayers stop before the document and its devices are disposed.
        /// </summary>
        private void ExperimentTabbedDocument_Closing(object sender, DockControlClosingEventArgs e)
        {
            foreach (DeviceControl deviceControl in this.phaseControl.DeviceControls)
                deviceControl.RecRepControl.StopReplaying();
        }

        #endregion

        #region Properties

        public PhaseInfo PhaseInfo
        {
            get { return phaseInfo; }
        }

        public PhaseControl PhaseControl
        {
            get { return phaseControl; }
        }

        public DeviceControl SelectedDeviceControl
        {
            get { return selectedDeviceControl; }
            set { selectedDeviceControl = value; }
        }

        #endregion
    }
}
