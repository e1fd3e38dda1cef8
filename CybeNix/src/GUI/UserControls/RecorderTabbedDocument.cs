/*
 * Hosts a RecRepControl as a docked tab for live recording and ties it to the shared
 * CommandsControl, SettingsControl and GraphicsToolStripManager singletons. Initialize prepares
 * the inner control; ConfigureRecordingState and PrepareSettingsPanel then push its capabilities,
 * axes, channel selection and value limits into those shared panels. Channel selection is shared
 * with CommandsControl through its SelectedChannelsChanged event, filtered by this document's
 * BWGuid. On closing, the user may veto stopping a running acquisition; otherwise acquisition is
 * terminated and display settings are copied into UserSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CybeNix.Acquisition;
using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.Configurations;
using CybeNix.DataStorage;
using CybeNix.GUI.Forms;
using CybeNix.DataProcessing;
using CybeNix.Devices;
using TD.SandDock;

namespace CybeNix.GUI.UserControls
{
    public class RecorderTabbedDocument : UserTabbedDocument
    {
        /// <summary>
        /// Built with this document as its argument; CommandsControl events carry it back, so it
        /// tells this tab's events apart from other documents'.
        /// </summary>
        private BWGuid bwGuid;
        private bool active = false;
        /// <summary>
        /// Last selection known to this document, used to skip selection events that change
        /// nothing.
        /// </summary>
        private ChCoord[] selectedChCoords;

        #region Constructor
        public RecorderTabbedDocument()
        {
            InitializeComponent();

            bwGuid = new BWGuid(this);

            // Removing before adding keeps the handler attached once, so each event reaches this
            // document only one time.
            CommandsControl.Instance.SelectedChannelsChanged -= new CommandsControl.SelectedChannelsChangedEventHandler(OnSelectedChannelsChanged);
            CommandsControl.Instance.SelectedChannelsChanged += new CommandsControl.SelectedChannelsChangedEventHandler(OnSelectedChannelsChanged);
        }

        #endregion

        #region Properties

        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
            }
        }
        public RecRepControl RecRepControl
        {
            get
            {
                return recRepControl;
            }
        }

        public BWGuid BWGuid
        {
            get { return bwGuid; }
        }

        public ChCoord[] SelectableChCoords
        {
            get { return recRepControl.SelectableChCoords; }
        }
        /// <summary>
        /// The setter updates both the local copy and the inner control, whereas
        /// OnSelectedChannelsChanged writes only the local field and forwards the event.
        /// </summary>
        public ChCoord[] SelectedChCoords
        {
            get { return selectedChCoords; }
            set
            {
                selectedChCoords = value;
                recRepControl.SelectedChCoords = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes for recording
        /// </summary>
        public bool Initialize()
        {
            // Returns the inner control's result unchanged, so a false here means the control
            // could not be set up for recording.
            return recRepControl.InitializeForRecording();
        }
        /// <summary>
        /// Sets the current capabilities
        /// </summary>
        internal void ConfigureRecordingState()
        {
            // The order matters: capabilities first, then the components go online with the
            // current axis and channel selection, then the graph layout updates, and last the
            // toolbar state is set.
            var commandsControl = CommandsControl.Instance;

            // Setting documents capabilities
            commandsControl.SetCapabilities(recRepControl.GetCapabilities());

            // Setting components to OnLine
            CommandsControl.Instance.SetComponentsOnline(bwGuid, recRepControl.MeaRecInfo, recRepControl.AxisConfiguration, SelectableChCoords,SelectedChCoords);

            recRepControl.UpdateGraphsArrangement();

            // All four event-display buttons are mapped to false, so spike, burst, net-burst and
            // artifact overlays are switched off in recording state.
            var buttonsToEnable = new Dictionary<GraphicsToolStripManager.Buttons, bool>
            {
                {
                    GraphicsToolStripManager.Buttons.showSpikeEvents,
                    false
                },
                {
                    GraphicsToolStripManager.Buttons.showBurstEvents,
                    false
                },
                {
                    GraphicsToolStripManager.Buttons.showNetBurstEvents,
                    false
                },
                {
                    GraphicsToolStripManager.Buttons.showArtifactEvents,
                    false
                }
            };

            GraphicsToolStripManager.Instance.SetButtonsEnabledState(buttonsToEnable);
        }
        internal void PrepareSettingsPanel()
        {
            // Limits are recalculated only in online mode within a 64-bit process; otherwise the
            // panel keeps its existing limits.
            if (recRepControl.UserMode == UserControlModes.Online && Environment.Is64BitProcess)
            {
                // The minimum comes from the acquisition cycle length, floored before rounding,
                // and the following check then raises it to at least 100, so a computed 40 becomes
                // 100.
                SettingsControl.Instance.RrdPanel.RawTracesDisplayedInterval.Minimum =
                    Functions.NearestMultipleUp(10, (int)Math.Floor(AcqController.MsPerCycle));

// ReSharper disable once RedundantCheckBeforeAssignment
                if (SettingsControl.Instance.RrdPanel.RawTracesDisplayedInterval.Minimum < 100)
                    SettingsControl.Instance.RrdPanel.RawTracesDisplayedInterval.Minimum = 100;

                // One value caps both the raw-trace interval and the device-image bin size, both
                // tied to the per-channel capacity of the acquisition buffer.
                var val = Functions.NearestMultipleDown(500, (int)Math.Floor(AcqController.ChMsMaxCapacity));
                SettingsControl.Instance.RrdPanel.RawTracesDisplayedInterval.Maximum = val;
                SettingsControl.Instance.RrdPanel.BinSizeDeviceImage.Maximum = val;
            }
            SettingsControl.Instance.ChangeSettings(AnalysisPage.RecorderPage);

            // Set after ChangeSettings has switched the panel to the recorder page.
            SettingsControl.Instance.RrdPanel.RecRepMode = true;
        }
        private void RecorderTabbedDocument_Closing(object sender, DockControlClosingEventArgs e)
        {
            // Answering No cancels the close and returns before Terminate, so the acquisition
            // keeps running and nothing is saved.
            if (AcqController.AcqStatus.IsAcquiring())
            {
                DialogResult result = MessageBox.Show(@"The acquisition is in progress. Do you really want to stop it?", @"Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            var isExiting = MainForm.Instance.IsExiting;
            // Called on every close that isn't vetoed, even when no acquisition is running; the
            // flag passes on whether the whole application is exiting.
            AcqController.Terminate(isExiting);

            // Settings are stored only from an initialized control, so a tab that never set up its
            // axes or device image leaves the stored user settings unchanged.
            if (recRepControl.IsInitialized)
            {
                UserSettings.Instance.rrdSettings.minimumDisplayedVoltage = recRepControl.AxisConfiguration.YAxisLowVal;
                UserSettings.Instance.rrdSettings.maximumDisplayedVoltage = recRepControl.AxisConfiguration.YAxisHighVal;
                UserSettings.Instance.rrdSettings.displayedValueVoltageUnitMeasure = recRepControl.AxisConfiguration.YAxisUnitMeasure;
                UserSettings.Instance.rrdSettings.colorGradient =
                    recRepControl.DeviceImage.ColorDef.ColorGradient;

                UserSettings.Instance.rrdSettings.isColorExp =
                recRepControl.DeviceImage.ColorDef.IsExp;
                UserSettings.Instance.rrdSettings.colorExpFactor =
                    recRepControl.DeviceImage.ColorDef.ExpFactor;
                UserSettings.Instance.rrdSettings.rawDisplayedInterval =
                    (float)SettingsControl.Instance.RrdPanel.RawTracesDisplayedInterval.Value;

                UserSettings.Instance.rrdSettings.deviceImageDisplayedValue =
                    SettingsControl.Instance.RrdPanel.DeviceImageDisplayedValue;

                UserSettings.Instance.rrdSettings.varianceGain = (float)SettingsControl.Instance.RrdPanel.GainVariance.Value;
                UserSettings.Instance.rrdSettings.varianceBin = (float)SettingsControl.Instance.RrdPanel.BinSizeDeviceImage.Value;
                UserSettings.Instance.rrdSettings.showBin = SettingsControl.Instance.RrdPanel.ShowBin.Checked;
            }
        }

        /// <summary>
        /// Called on selected channels changed
        /// </summary>
        private void OnSelectedChannelsChanged(object sender, CommandsControl.SelectedChannelsChangedEventArgs e)
        {
            // The casts force a reference comparison, so only events raised with this exact BWGuid
            // instance are handled, whatever equality the type defines.
            if ((object)e.BwGuid == (object)bwGuid)
            {
                // A selection matching the stored one is ignored, so repeated or echoed events
                // don't redo work in the inner control.
                if (!ManageChCoords.ChCoordsMatch(e.SelectedChCoords, selectedChCoords))
                {
                    selectedChCoords = e.SelectedChCoords;
                    recRepControl.OnSelectedChannelsChanged(e);
                }
            }
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching here stops the CommandsControl singleton from holding and calling into
                // this document after it is disposed.
                CommandsControl.Instance.SelectedChannelsChanged -= new CommandsControl.SelectedChannelsChangedEventHandler(OnSelectedChannelsChanged);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides laying out the control, this attaches the Closing handler, so the acquisition
        /// check and settings saving depend on this call.
        /// </summary>
        private void InitializeComponent()
        {
            this.recRepControl = new CybeNix.GUI.UserControls.RecRepControl();
            this.SuspendLayout();
            // 
            // recRepControl
            // 
            this.recRepControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.recRepControl.Location = new System.Drawing.Point(0, 0);
            this.recRepControl.Name = "recRepControl";
            this.recRepControl.Size = new System.Drawing.Size(1038, 703);
            this.recRepControl.TabIndex = 0;
            // 
            // RecorderTabbedDocument
            // 
            this.Controls.Add(this.recRepControl);
            this.Name = "RecorderTabbedDocument";
            this.Size = new System.Drawing.Size(1038, 703);
            this.Closing += new TD.SandDock.DockControlClosingEventHandler(this.RecorderTabbedDocument_Closing);
            this.ResumeLayout(false);

        }

        #endregion

        private IContainer components;
        private RecRepControl recRepControl;
    }
}
