/*
 * Shows the devices of one phase, building one DeviceControl per device either from data loaded
 * from a results file or from the phase's own device list. With one device, its control fills this
 * control directly; with several, each sits on its own tab page and the selected tab decides the
 * current device. Every device control is named "deviceControl", which is how the query and save
 * methods find them again, whether the single one in Controls or the one on each tab page.
 * Switching tabs stops replay on the old device and reports the new one to the parent document and
 * MainForm.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CybeNix.DataStorage;
using CybeNix.DataProcessing;
using CybeNix.GUI.Forms;

namespace CybeNix.GUI.UserControls
{
    public partial class PhaseControl : UserControl, IDisposable
    {
        #region Fields
        /// <summary>
        /// One entry per device, in the same order as the devices array the constructor received;
        /// it stays empty if loading fails.
        /// </summary>
        private List<DeviceControl> deviceControls;
        /// <summary>
        /// Created only when the phase has more than one device, and null otherwise.
        /// </summary>
        private TabControl tabControl;
        /// <summary>
        /// Tracks the device whose tab is showing; the designer part's Dispose disposes only this
        /// control's Device.
        /// </summary>
        private DeviceControl selectedDeviceControl;

        /// <summary>
        /// Chooses how the lookup methods find device controls: in this.Controls when true, on the
        /// tab pages when false.
        /// </summary>
        private bool singleDevice;
        private bool isSinglePhase;
        #endregion

        #region properties
        public bool IsSinglePhase
        {
            get { return isSinglePhase; }
        }

        public bool IsSingleDevice
        {
            get { return singleDevice; }
        }
        /// <summary>
        /// ToArray returns a new array, so callers cannot add to or remove from the internal list.
        /// </summary>
        public DeviceControl[] DeviceControls
        {
            get { return deviceControls.ToArray(); }
        }
        #endregion

        /// <summary>
        /// uniquePhase reaches a DeviceControl only in the one-device case; tabbed device controls
        /// always get false.
        /// </summary>
        public PhaseControl(PhaseInfo phaseInfo, bool uniquePhase)
        {
            InitializeComponent();
            deviceControls = new List<DeviceControl>();
            this.isSinglePhase = uniquePhase;

            if (phaseInfo.IsResultsFileLocated)
            {
                Device[] devices;
                MeaRecInfo[] recInfos;
                MeaResults[] results;

                // LoadPhaseData runs synchronously on the UI thread, so the wait cursor covers
                // only that call.
                Cursor.Current = Cursors.WaitCursor;
                ProcessResult pRes = phaseInfo.LoadPhaseData(out devices, out recInfos, out results);
                Cursor.Current = Cursors.Default;
                if (pRes != ProcessResult.Successful)
                {
                    // Returning here leaves deviceControls empty, which the Count checks in
                    // ContainsAnyResults and ContainsNewResults turn into false.
                    MessageBox.Show("unable to load data for the current phase.");
                    return;
                }

                if (devices.Length > 1)
                {
                    singleDevice = false;
                    createTabControl();
                    TabPage[] tabPages = new TabPage[devices.Length];

                    // The three arrays are parallel: index p of devices, recInfos and results all
                    // belong to the same device, and tab p shows it. For example, three devices
                    // give three tabs in array order.
                    for (short p = 0; p < devices.Length; p++)
                    {
                        tabPages[p] = new TabPage(recInfos[p].DeviceName);

                        DeviceControl deviceControl =
                            new DeviceControl(devices[p], recInfos[p], results[p], false);
                        // This fixed name is the key that SelectedTab.Controls["deviceControl"]
                        // and the other lookups use.
                        deviceControl.Name = "deviceControl";
                        deviceControl.Dock = DockStyle.Fill;

                        tabPages[p].Controls.Add(deviceControl);
                        this.tabControl.TabPages.Add(tabPages[p]);

                        deviceControls.Add(deviceControl);
                    }
                    // createTabControl set SelectedIndex to 0, so after the loop this is the first
                    // device's control.
                    selectedDeviceControl = (DeviceControl)tabControl.SelectedTab.Controls["deviceControl"];
                }
                else
                {
                    singleDevice = true;

                    DeviceControl deviceControl =
                        new DeviceControl(devices[0], recInfos[0], results[0],uniquePhase);
                    deviceControl.Dock = DockStyle.Fill;
                    deviceControl.Name = "deviceControl";
                    this.Controls.Add(deviceControl);

                    deviceControls.Add(deviceControl);
                    this.selectedDeviceControl = deviceControl;
                }
            }
            else
            {
                Device[] devices;

                // Without a results file, each device carries its own MeaRecInfo, whose DeviceName
                // gives the tab title.
                devices = phaseInfo.Devices;
                if (devices.Length > 1)
                {
                    singleDevice = false;
                    createTabControl();
                    TabPage[] tabPages = new TabPage[devices.Length];

                    for (short p = 0; p < devices.Length; p++)
                    {
                        tabPages[p] = new TabPage(devices[p].MeaRecInfo.DeviceName);

                        DeviceControl deviceControl = new DeviceControl(devices[p], false);
                        deviceControl.Name = "deviceControl";
                        deviceControl.Dock = DockStyle.Fill;

                        tabPages[p].Controls.Add(deviceControl);
                        this.tabControl.TabPages.Add(tabPages[p]);

                        deviceControls.Add(deviceControl);
                    }
                    this.selectedDeviceControl = (DeviceControl)tabControl.SelectedTab.Controls["deviceControl"];
                }
                else
                {
                    singleDevice = true;

                    DeviceControl deviceControl = new DeviceControl(devices[0],uniquePhase);
                    deviceControl.Dock = DockStyle.Fill;
                    deviceControl.Name = "deviceControl";
                    this.Controls.Add(deviceControl);

                    deviceControls.Add(deviceControl);
                    this.selectedDeviceControl = deviceControl;
                }
            }
        }
        /// <summary>
        /// Docks the new TabControl to fill this control and adds it to Controls. It attaches the
        /// tab-switch handler before any pages exist.
        /// </summary>
        private void createTabControl()
        {
            this.tabControl = new TabControl();
            this.tabControl.Dock = DockStyle.Fill;

            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "deviceTabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(759, 464);
            this.tabControl.TabIndex = 0;

            this.tabControl.SelectedIndexChanged +=
                new EventHandler(tabControl_SelectedIndexChanged);

            this.Controls.Add(tabControl);
        }

        /// <summary>
        /// The old selection is read before it is replaced, so its replay stops before the new
        /// device becomes active.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            RecRepControl recRepCtl = this.selectedDeviceControl.RecRepControl;
            recRepCtl.StopReplaying();

            this.selectedDeviceControl = (DeviceControl)tabControl.SelectedTab.Controls["deviceControl"];
            this.selectedDeviceControl.UpdateSelectedTabPage();

            (this.Parent as ExperimentTabbedDocument).SelectedDeviceControl = selectedDeviceControl;

            // The new selection is then reported to MainForm, as a one-element array with the
            // reason DeviceSelection.
            MainForm.Instance.OnSelectedDeviceControlChanged(
                MainForm.SelectedDeviceControlChangeReason.DeviceSelection,
                new DeviceControl[] { selectedDeviceControl });
        }

        /// <summary>
        /// Registers the same analysis page with every device control, tabbed or not.
        /// </summary>
        internal void ApplyAnalysisPage(AnalysisPage analysisPage)
        {
            for (int i = 0; i < deviceControls.Count; i++)
            {
                DeviceControl devCtl = deviceControls[i];
                devCtl.RegisterPageForUpdate(analysisPage);
            }
        }

        #region results & info management
        /// <summary>
        /// Returns true as soon as one device reports that any analysis was performed; the tabbed
        /// branch stops at the first such device.
        /// </summary>
        public bool ContainsAnyResults()
        {
            bool containsResults = false;
            if (deviceControls.Count == 0)
                return containsResults;
            if (singleDevice)
            {
                DeviceControl devCtl = (DeviceControl)this.Controls["deviceControl"];
                if (devCtl.MeaResults.IsAnyAnalysisPerformed())
                    containsResults = true;
            }
            else
            {
                DeviceControl devCtl;
                foreach (TabPage p in tabControl.TabPages)
                {
                    devCtl = (DeviceControl)p.Controls["deviceControl"];
                    if (devCtl.MeaResults.IsAnyAnalysisPerformed())
                    {
                        containsResults = true;
                        break;
                    }
                }
            }

            return containsResults;
        }
        /// <summary>
        /// Returns true if any device has new results or updated recording info. These are the
        /// flags that AllResultsAndInfoSaved clears through ResultsSaved and InfoSaved.
        /// </summary>
        public bool ContainsNewResults()
        {
            bool newResultsExist = false;
            if (deviceControls.Count == 0)
                return newResultsExist;
            if (singleDevice)
            {
                DeviceControl devCtl = (DeviceControl)this.Controls["deviceControl"];
                if (devCtl.MeaResults.NewResults)
                    newResultsExist = true;
                else
                    if (devCtl.MeaRecInfo.IsInfoUpdated)
                        newResultsExist = true;
            }
            else
            {
                DeviceControl devCtl;
                foreach (TabPage p in tabControl.TabPages)
                {
                    devCtl = (DeviceControl)p.Controls["deviceControl"];
                    if (devCtl.MeaResults.NewResults ||
                        devCtl.MeaRecInfo.IsInfoUpdated)
                    {
                        newResultsExist = true;
                        break;
                    }
                }
            }



            return newResultsExist;
        }

        /// <summary>
        /// The tabbed branch fills the array in tab order, which is construction order. Index i
        /// therefore matches index i of GetAllDeviceResults.
        /// </summary>
        public MeaRecInfo[] GetAllDeviceInfos()
        {
            MeaRecInfo[] recInfos;

            if (singleDevice)
            {
                DeviceControl devCtl = (DeviceControl)this.Controls["deviceControl"];
                recInfos = new MeaRecInfo[] { devCtl.MeaRecInfo };
            }
            else
            {
                recInfos = new MeaRecInfo[tabControl.TabPages.Count];

                DeviceControl devCtl;
                int i = 0;
                foreach (TabPage p in tabControl.TabPages)
                {
                    devCtl = (DeviceControl)p.Controls["deviceControl"];

                    recInfos[i++] = devCtl.MeaRecInfo;
                }
            }
            return recInfos;
        }

        /// <summary>
        /// Fills the array in the same order as GetAllDeviceInfos, so the two arrays can be paired
        /// by index.
        /// </summary>
        public MeaResults[] GetAllDeviceResults()
        {
            MeaResults[] results;

            if (singleDevice)
            {
                DeviceControl devCtl = (DeviceControl)this.Controls["deviceControl"];
                results = new MeaResults[] { devCtl.MeaResults };
            }
            else
            {
                results = new MeaResults[tabControl.TabPages.Count];

                DeviceControl devCtl;
                int i = 0;
                foreach (TabPage p in tabControl.TabPages)
                {
                    devCtl = (DeviceControl)p.Controls["deviceControl"];

                    results[i++] = devCtl.MeaResults;
                }
            }
            return results;
        }

        /// <summary>
        /// Every device gets the same channel coordinate types.
        /// </summary>
        internal void SetChannelCoords(Common.ChCoordsTypes[] chCoordsTypes)
        {
            if (singleDevice)
            {
                DeviceControl devCtl = (DeviceControl)this.Controls["deviceControl"];
                devCtl.UpdateChCoordsAndTabs(chCoordsTypes);
            }
            else
            {
                DeviceControl devCtl;
                foreach (TabPage p in tabControl.TabPages)
                {
                    devCtl = (DeviceControl)p.Controls["deviceControl"];
                    devCtl.UpdateChCoordsAndTabs(chCoordsTypes);
                }
            }
        }

        /// <summary>
        /// Calls ResultsSaved and InfoSaved on every device, on the same objects that
        /// ContainsNewResults checks.
        /// </summary>
        public void AllResultsAndInfoSaved()
        {
            if (singleDevice)
            {
                DeviceControl devCtl = (DeviceControl)this.Controls["deviceControl"];
                devCtl.MeaResults.ResultsSaved();
                devCtl.MeaRecInfo.InfoSaved();
            }
            else
            {
                DeviceControl devCtl;
                foreach (TabPage p in tabControl.TabPages)
                {
                    devCtl = (DeviceControl)p.Controls["deviceControl"];
                    devCtl.MeaResults.ResultsSaved();
                    devCtl.MeaRecInfo.InfoSaved();
                }
            }
        }
        #endregion
        /// <summary>
        /// The arrangement is read from the GraphicsToolStripManager singleton for each device, and
        /// every GraphsHandler gets the same value.
        /// </summary>
        internal void UpdateAllGraphsSize()
        {
            for (int i = 0; i < this.deviceControls.Count; i++)
            {
                CybeNix.GUI.GraphsHandler temp = this.deviceControls[i].GraphsHandler;
                GraphsArrangements graphArr = GraphicsToolStripManager.Instance.GetGraphArrangement();
                temp.UpdateGraphsSize(graphArr);
            }
        }

        /// <summary>
        /// Reads the hideAdornments toggle state from the toolbar and applies it to the graphs of
        /// every device.
        /// </summary>
        internal void UpdateAllGraphsProperties()
        {
            for (int i = 0; i < this.deviceControls.Count; i++)
            {
                CybeNix.GUI.GraphsHandler temp = this.deviceControls[i].GraphsHandler;
                bool hideAdornments = 
                    GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.hideAdornments);
                temp.UpdateGraphsProperties(hideAdornments);
            }
        }
    }
}
