/*
 * Builds and runs the program's main window, which hosts one recording document and any number of
 * experiment documents in a docking manager, with three side panels around them. Documents open
 * from the menus, the startup path or the file dialog, and are tracked in fields that their
 * Disposed events clear. When the active document changes, the menus and side panels are
 * retargeted at it, and panel events are forwarded to that document or to the recording document.
 * Acquisition status events arrive from other threads and are marshalled to the UI thread before
 * they update the strips and possibly start an update check. Results are saved on a worker thread,
 * and the outcome comes back to the UI thread through BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CybeNix.Acquisition;
using CybeNix.Configurations;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.Diagnostic;
using CybeNix.GUI.UserControls;
using TD.SandDock;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// The program's main window: the menu, the standard and graph tool strips, the status strip,
    /// the commands, settings and clusters panels docked at the sides, and the recording and
    /// experiment documents in the centre.
    /// </summary>
    public class MainForm : Form
    {
        #region Enums

        /// <summary>
        /// Why the device control that the side panels show has changed.
        /// </summary>
        public enum SelectedDeviceControlChangeReason
        {
            /// <summary>
            /// Not passed by any code in this window; OnSelectedDeviceControlChanged does the same
            /// work whatever the reason.
            /// </summary>
            DeviceSelection,
            /// <summary>
            /// Passed by OnActiveTabbedDocumentChanged when an experiment document becomes active.
            /// </summary>
            DocumentActivation
        }

        #endregion

        #region Singleton

        /// <summary>
        /// Assigned in the constructor; a second MainForm would replace the first here.
        /// </summary>
        private static MainForm instance;

        /// <summary>
        /// The main window; set when it is created, before any document or panel asks for it.
        /// </summary>
        public static MainForm Instance
        {
            // Null until the constructor has run.
            get { return instance; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Width of the panels docked at the sides (the commands panel's own width).
        /// </summary>
        private const int SideWindowWidth = 332;

        private MenuStrip menuStrip;
        /// <summary>
        /// The save, export and spike detection items are kept as fields so that
        /// OnActiveTabbedDocumentChanged can enable them only while an experiment document is
        /// active.
        /// </summary>
        private ToolStripMenuItem saveResultsToolStripMenuItem;
        private ToolStripMenuItem saveResultsAsToolStripMenuItem;
        private ToolStripMenuItem saveAllResultsToolStripMenuItem;
        private ToolStripMenuItem exportResultsToolStripMenuItem;
        private ToolStripMenuItem exportRawDataToolStripMenuItem;
        private ToolStripMenuItem spikeDetectionToolStripMenuItem;
        /// <summary>
        /// Enabled by OnAcqStatusChanged only while a device is connected.
        /// </summary>
        private ToolStripMenuItem bioCamUpdatesToolStripMenuItem;
        private ToolStrip standardToolStrip;
        private ToolStrip graphToolStrip;
        private StatusStrip bottomStatusStrip;
        private Panel documentsPanel;
        /// <summary>
        /// Hosts the documents inside documentsPanel and the side windows, and raises the
        /// active-document and context-menu events this window handles.
        /// </summary>
        private SandDockManager sandDockManager;
        private DockableWindow commandsDockWindow;
        /// <summary>
        /// The settings and clusters windows are kept so OnShowControlContextMenu can tell which
        /// panel a context menu was asked for.
        /// </summary>
        private DockableWindow settingsDockWindow;
        private DockableWindow clustersDockWindow;

        /// <summary>
        /// At most one recording document exists; null when none is open, because its Disposed
        /// handler clears this field.
        /// </summary>
        private RecorderTabbedDocument recorderTabbedDocument;
        /// <summary>
        /// Documents are added when opened and removed by their Disposed handlers, so the list
        /// holds only live documents.
        /// </summary>
        private readonly List<ExperimentTabbedDocument> experimentTabbedDocuments = new List<ExperimentTabbedDocument>();
        private readonly string startupFilePath;
        private bool isExiting;
        /// <summary>
        /// The connection state from the previous status event; comparing it with the new state
        /// detects a fresh connection.
        /// </summary>
        private bool isBioCamConnected;

        #endregion

        #region Constructor

        /// <param name="startupFilePath">A recording or results file to open once the window is
        /// shown (the file association passes it), or null.</param>
        public MainForm(string startupFilePath)
        {
            // Set before anything else, so Instance is non-null from construction onward.
            instance = this;
            this.startupFilePath = startupFilePath;
            InitializeComponent();
        }

        #endregion

        #region Properties

        public ToolStrip StandardToolStrip
        {
            get { return standardToolStrip; }
        }

        public ToolStrip GraphToolStrip
        {
            get { return graphToolStrip; }
        }

        public StatusStrip BottomStatusStrip
        {
            get { return bottomStatusStrip; }
        }

        /// <summary>
        /// True once the user has asked to close the program, so the documents closing with it
        /// release the device too.
        /// </summary>
        public bool IsExiting
        {
            get { return isExiting; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows a message over the main window from any thread. The first form is the heading
        /// and the body of a plain information message.
        /// </summary>
        public void ShowMessageForm(string messageHeading, string messageBody)
        {
            // Uses an empty title and the Info icon, an OK button, no retained-choice box and no
            // callback.
            ShowMessageForm("", messageHeading, messageBody, BWMessageIcon.Info);
        }

        /// <summary>
        /// Shows a message over the main window from any thread; when it is closed, onClosed gets
        /// the button pressed and the user's choice about being asked again.
        /// </summary>
        public void ShowMessageForm(string title, string messageHeading, string messageBody, BWMessageIcon icon,
            BWMessageButtons buttons = BWMessageButtons.OK, bool askForRetainingUserChoice = false,
            Action<BaseMessageForm.DialogAdvResult> onClosed = null)
        {
            // The delegate captures every argument, so it can run later on the UI thread and still
            // pass the dialog result to onClosed there.
            MethodInvoker show = delegate
            {
                BaseMessageForm.DialogAdvResult result = MessageForm.Show(this, title, messageHeading, messageBody,
                    icon, buttons, askForRetainingUserChoice);
                if (onClosed != null)
                    onClosed(result);
            };
            // A message raised by a background thread must not wait for the user.
            if (InvokeRequired)
                BeginInvoke(show);
            else
                show();
        }

        /// <summary>
        /// Shows or hides a kind of event marker on the graphs of every opened experiment.
        /// </summary>
        public void SetGraphItemsChecked(GraphItemTypes graphItemType, bool isChecked)
        {
            // Only experiment documents are covered; the recording document's graphs are not
            // touched. Graph item types outside the four cases are ignored.
            foreach (DeviceControl deviceControl in GetDeviceControls())
            {
                switch (graphItemType)
                {
                    case GraphItemTypes.SpikeEvents:
                        deviceControl.HandleSpikeEvents(isChecked);
                        break;
                    case GraphItemTypes.BurstEvents:
                        deviceControl.HandleBurstEvents(isChecked);
                        break;
                    case GraphItemTypes.NetBurstEvents:
                        // Net bursts are switched through the graphs handler on all pages, while
                        // the other kinds go through the device control itself.
                        deviceControl.GraphsHandler.HandleNetBurstGraphItemsAllPages(isChecked);
                        break;
                    case GraphItemTypes.ArtifactEvents:
                        deviceControl.HandleArtifactEvents(isChecked);
                        break;
                }
            }
        }

        /// <summary>
        /// Redraws the graphs of every document with the arrangement and adornments the graph tool
        /// strip now sets, stopping any replay first.
        /// </summary>
        public void ResetDocumentsForStop()
        {
            ResetDocuments(true);
        }

        /// <summary>
        /// Redraws the graphs of every document with the arrangement and adornments the graph tool
        /// strip now sets; a replay goes on.
        /// </summary>
        public void ResetDocumentsForPause()
        {
            ResetDocuments(false);
        }

        /// <summary>
        /// Closes the recording document, from any thread (the acquisition board it used was
        /// unmounted).
        /// </summary>
        public void CloseRecorderTabbedDocument()
        {
            // From another thread the call is queued and the caller returns at once; the queued
            // call then re-enters on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(CloseRecorderTabbedDocument));
                return;
            }
            // Null when no recording is open, or when an earlier queued call has already closed it
            // and its Disposed handler has cleared the field.
            if (recorderTabbedDocument != null)
                recorderTabbedDocument.Close();
        }

        /// <summary>
        /// Points the side panels at the device control now selected in an experiment.
        /// </summary>
        public void OnSelectedDeviceControlChanged(SelectedDeviceControlChangeReason reason, DeviceControl[] deviceControls)
        {
            // Only the first device control is used; the others in the array are ignored.
            if (deviceControls == null || deviceControls.Length == 0 || deviceControls[0] == null)
                return;

            DeviceControl deviceControl = deviceControls[0];
            // The commands panel shows the selected device's settings in offline mode, so it
            // matches the experiment and not a live device.
            CommandsControl.Instance.SetComponentsOffline(deviceControl.BWGuid, deviceControl.Device, deviceControl.MeaRecInfo,
                deviceControl.AxisConfig, deviceControl.SelectableChCoords, deviceControl.SelectedChCoords);
            // The clusters panel is switched to this device's user clusters and channel mask.
            ClustersControl.Instance.Update(deviceControl.BWGuid, deviceControl.MeaResults.UserClusters, deviceControl.ApplyChsMask);
            // Refreshes commands and tab page after both panels point at this device.
            deviceControl.UpdateCommands();
            deviceControl.UpdateSelectedTabPage();
        }

        #endregion

        #region Menu Handlers

        internal void newRecordingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only one recording document may exist, so asking again only brings the open one to
            // the front.
            if (recorderTabbedDocument != null)
            {
                recorderTabbedDocument.Activate();
                return;
            }

            // The document is created first but kept only if Initialize succeeds; otherwise it is
            // disposed and the field stays null.
            RecorderTabbedDocument document = new RecorderTabbedDocument();
            document.Text = "New Recording";
            // Without a device the recording control tells the user why and refuses.
            if (!document.Initialize())
            {
                document.Dispose();
                return;
            }
            // The field is set only after a successful Initialize, and the Disposed handler clears
            // it, so the next New Recording builds a fresh document.
            recorderTabbedDocument = document;
            document.Disposed += delegate { recorderTabbedDocument = null; };
            OpenDocument(document);
        }

        internal void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // The first filter shows both recordings and results, and it is the one selected
                // when the dialog opens.
                dialog.Filter = "Recordings and results (*.brw;*.bxr)|*.brw;*.bxr|Recordings (*.brw)|*.brw|Results (*.bxr)|*.bxr";
                // The dialog starts in the recording folder kept in the user settings.
                dialog.InitialDirectory = UserSettings.Instance.rrdSettings.recordingFilePath;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OpenFile(dialog.FileName);
            }
        }

        internal void saveResultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With no active document, or with the recording document active, nothing is saved.
            ExperimentTabbedDocument document = sandDockManager.ActiveTabbedDocument as ExperimentTabbedDocument;
            if (document == null)
                return;
            // A document that already has a results path is overwritten there without asking;
            // otherwise the user picks a path through Save Results As.
            if (document.PhaseInfo.ContainsResultsFilePath)
                SaveResults(document, document.PhaseInfo.ResultsFilePath);
            else
                saveResultsAsToolStripMenuItem_Click(sender, e);
        }

        internal void saveResultsAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExperimentTabbedDocument document = sandDockManager.ActiveTabbedDocument as ExperimentTabbedDocument;
            if (document == null)
                return;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Results (*.bxr)|*.bxr";
                // The suggested name comes from the first source file: a source of exp1.brw in
                // some folder gives exp1.bxr in that same folder.
                dialog.FileName = Path.GetFileNameWithoutExtension(document.PhaseInfo.SourceFilesPaths[0]) + ".bxr";
                dialog.InitialDirectory = Path.GetDirectoryName(document.PhaseInfo.SourceFilesPaths[0]);
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    SaveResults(document, dialog.FileName);
            }
        }

        internal void saveAllResultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Loops over a copy, because a document closing during the loop would have its
            // Disposed handler remove it from the live list. Each document is activated so that
            // the save handler, which reads the active document, saves that one; one without a
            // results path opens its own Save As dialog. Saves run on worker threads, so the loop
            // does not wait for them.
            foreach (ExperimentTabbedDocument document in experimentTabbedDocuments.ToArray())
            {
                document.Activate();
                saveResultsToolStripMenuItem_Click(sender, e);
            }
        }

        private void exportResultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExperimentTabbedDocument document = sandDockManager.ActiveTabbedDocument as ExperimentTabbedDocument;
            // Exporting results needs a selected device control; it does not check for a device.
            if (document == null || document.SelectedDeviceControl == null)
                return;
            DeviceControl deviceControl = document.SelectedDeviceControl;
            using (ExportResultsForm form = new ExportResultsForm(document.PhaseInfo, deviceControl.MeaResults, deviceControl.MeaRecInfo, deviceControl.Device))
                form.ShowDialog(this);
        }

        private void exportRawDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExperimentTabbedDocument document = sandDockManager.ActiveTabbedDocument as ExperimentTabbedDocument;
            // Raw data export also needs the device of the selected control.
            if (document == null || document.SelectedDeviceControl == null || document.SelectedDeviceControl.Device == null)
                return;
            DeviceControl deviceControl = document.SelectedDeviceControl;
            using (ExportRawDataForm form = new ExportRawDataForm(deviceControl.MeaResults, deviceControl.MeaRecInfo, deviceControl.Device))
                form.ShowDialog(this);
        }

        private void spikeDetectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExperimentTabbedDocument document = sandDockManager.ActiveTabbedDocument as ExperimentTabbedDocument;
            // Like raw data export, spike detection needs a device on the selected control.
            if (document == null || document.SelectedDeviceControl == null || document.SelectedDeviceControl.Device == null)
                return;
            // The form hands its results to the device control itself. Not modal: the noise evaluation it opens hides it and shows it again.
            new PeakDetectionForm(document.SelectedDeviceControl).Show(this);
        }

        private void batchAnalysisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog starts in the remembered batch source folder.
            BatchSettings batchSettings = UserSettings.Instance.batchSettings;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Recordings (*.brw)|*.brw";
                dialog.Multiselect = true;
                dialog.InitialDirectory = batchSettings.sourceFolderPath;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // The folder of the first chosen file becomes the next starting folder. The
                // destination is passed empty when destSameAsSource is set. The naming string is
                // taken from the selected index only when fileNaming is on.
                UserSettings.Instance.batchSettings.sourceFolderPath = Path.GetDirectoryName(dialog.FileNames[0]);
                // Not modal: the form hides itself while the batch runs and closes itself at the end.
                new BatchForm(dialog.FileNames,
                    batchSettings.destSameAsSource ? "" : batchSettings.destfolderPath,
                    batchSettings.fileNaming ? batchSettings.fileNamingStrings[batchSettings.fileNamingStringSelectedIndex] : "",
                    batchSettings.nameFilesSerially).Show(this);
            }
        }

        private void bioCamUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Lets the user check whenever they choose, whatever the automatic-check preference
            // says.
            CheckForBioCamUpdates();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closing goes through OnFormClosing, which can still cancel it.
            Close();
        }

        private void acqBoardsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Modal, so the board choice is finished before the user goes back to the main window.
            using (AcqBoardSelect form = new AcqBoardSelect())
                form.ShowDialog(this);
        }

        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Not modal: the form hides itself on OK and Cancel, and under Mono a modal form that
            // hides leaves its owner disabled.
            PreferencesForm.Instance.Show(this);
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (AboutForm form = new AboutForm())
                form.ShowDialog(this);
        }

        #endregion

        #region Private Methods

        private void OpenFile(string path)
        {
            try
            {
                // The wait cursor is restored in the finally block, even when the file cannot be
                // opened.
                Cursor.Current = Cursors.WaitCursor;
                // The extension test ignores case, so .BXR counts as results. A .bxr file is
                // opened as saved results; any other file is read as a recording, and its devices
                // are read from the file.
                PhaseInfo phaseInfo = String.Equals(Path.GetExtension(path), ".bxr", StringComparison.OrdinalIgnoreCase) ?
                    new PhaseInfo(0, path) : new PhaseInfo(0, CybeNix.Utilities.GetDevicesForBrwFile(path));
                ExperimentTabbedDocument document = new ExperimentTabbedDocument(phaseInfo);
                document.Text = Path.GetFileName(path);
                // The document is listed before it opens, and its Disposed handler removes it
                // again, so GetDeviceControls sees it for as long as it lives.
                experimentTabbedDocuments.Add(document);
                document.Disposed += delegate { experimentTabbedDocuments.Remove(document); };
                OpenDocument(document);
            }
            catch (Exception ex)
            {
                // The exception is logged as well as shown, and no document is opened.
                AppMessagesManager.Instance.AddException(ex);
                ShowMessageForm("Error", "Unable to open the file", path + Environment.NewLine + ex.Message, BWMessageIcon.FatalError);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void OpenDocument(UserTabbedDocument document)
        {
            // The manager must be set before Open. Activating the document lets
            // OnActiveTabbedDocumentChanged update the menus and panels for it.
            document.Manager = sandDockManager;
            document.Open();
            document.Activate();
        }

        private void SaveResults(ExperimentTabbedDocument document, string path)
        {
            // One entry per device control; results and recording info are parallel arrays that
            // share the same index.
            DeviceControl[] deviceControls = document.PhaseControl.DeviceControls;
            MeaResults[] results = new MeaResults[deviceControls.Length];
            MeaRecInfo[] recInfos = new MeaRecInfo[deviceControls.Length];
            for (int i = 0; i < deviceControls.Length; i++)
            {
                results[i] = deviceControls[i].MeaResults;
                recInfos[i] = deviceControls[i].MeaRecInfo;
            }

            BxrFile bxrFile = new BxrFile(path, results, recInfos);
            // The path is checked before any thread starts, so a path that cannot be written only
            // shows the error.
            if (!bxrFile.CanWrite)
            {
                ShowMessageForm("Error", "Error while saving", "Unable to save results to the " + path + " path.", BWMessageIcon.FatalError);
                return;
            }
            // The event is raised on the saving thread, so its work is queued onto the UI thread
            // before it touches the document or the strips.
            bxrFile.FinishedToSave += delegate(BxrFile.FinishedToSaveEventArgs ev)
            {
                BeginInvoke(new MethodInvoker(delegate
                {
                    if (ev.SaveResult == ProcessResult.Successful)
                    {
                        // On success the path is stored, so a later Save Results overwrites this
                        // file without asking again.
                        document.PhaseInfo.UpdateResultsFilePath(path);
                        document.PhaseInfo.InfoSaved();
                        BottomToolStripManager.Instance.ShowLabel("Results saved to " + path, 5);
                    }
                    else
                        ShowMessageForm("Error", "Error while saving", "Unable to save results to the " + path + " path.", BWMessageIcon.FatalError);
                }));
            };
            // A foreground thread, so the process stays alive until the save finishes, even when
            // the window closes.
            new Thread(bxrFile.StartSaving) { Name = "Save Results" }.Start();
        }

        private IEnumerable<DeviceControl> GetDeviceControls()
        {
            // Evaluated lazily over the live list, so callers must not open or close documents
            // while they iterate.
            foreach (ExperimentTabbedDocument document in experimentTabbedDocuments)
                foreach (DeviceControl deviceControl in document.PhaseControl.DeviceControls)
                    yield return deviceControl;
        }

        private void ResetDocuments(bool stopReplaying)
        {
            // The arrangement and the adornment state are read once and applied to every document.
            GraphsArrangements arrangement = GraphicsToolStripManager.Instance.GetGraphArrangement();
            bool hideAdornments = GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.hideAdornments);

            // The recording document only has its arrangement updated; it never has a replay
            // stopped here.
            if (recorderTabbedDocument != null)
                recorderTabbedDocument.RecRepControl.UpdateGraphsArrangement();
            foreach (DeviceControl deviceControl in GetDeviceControls())
            {
                // The replay is stopped before the graphs are rebuilt with the new arrangement.
                if (stopReplaying)
                    deviceControl.RecRepControl.StopReplaying();
                deviceControl.GraphsHandler.UpdateGraphsAllPages(arrangement, hideAdornments);
            }
        }

        /// <summary>
        /// Looks on the firmware server for a newer firmware of the connected device and, when the
        /// user downloads one, starts the upgrade.
        /// </summary>
        private void CheckForBioCamUpdates()
        {
            // With no device connected nothing happens, and the last-check time stays as it was.
            IBioCam bioCam = AcqController.BioCam;
            if (bioCam == null)
                return;
            // The time is stamped before the dialog opens, so even a cancelled check counts toward
            // the automatic check frequency in OnAcqStatusChanged.
            AppPreferences.Instance.updates.bioCAMUpdates.lastCheck = DateTime.Now;
            using (FwUpgrade.CheckForm form = new FwUpgrade.CheckForm(BWApp.BioCAMUpdatesFtpAddress, BWApp.BioCAMUpdatesFtpUsername,
                BWApp.BioCAMUpdatesFtpPwd, bioCam.BioCamVersion.Hardware, bioCam.BioCamVersion.Firmware, BWApp.ProductVersionFull))
            {
                // The upgrade starts only when the dialog returns OK, using the firmware version
                // and firmware it chose.
                if (form.ShowDialog(this) == DialogResult.OK)
                    DeploymentUtils.LaunchBioCAMUpgradeInitialization(form.FirmwareVersion, form.Firmware);
            }
        }

        /// <summary>
        /// Every side window is as wide as SideWindowWidth and as tall as its content. It cannot be
        /// closed, and a window placed on the right cannot be docked on the left.
        /// </summary>
        private DockableWindow CreateDockableWindow(Control content, string text, bool dockRight)
        {
            DockableWindow window = new DockableWindow();
            window.Text = text;
            window.AllowClose = false;
            window.Size = new Size(SideWindowWidth, content.Height);
            window.DockingRules.AllowDockLeft = !dockRight;
            // The content fills the window, so resizing the window resizes the panel.
            content.Dock = DockStyle.Fill;
            window.Controls.Add(content);
            window.Manager = sandDockManager;
            window.Open();
            return window;
        }

        #endregion

        #region Event Handlers

        protected override void OnLoad(EventArgs e)
        {
            // The strip managers run after base.OnLoad, once the strips created in
            // InitializeComponent exist.
            base.OnLoad(e);

            // The strip managers read the strips of this window.
            StandardToolStripManager.Instance.Refresh();
            GraphicsToolStripManager.Instance.GetGraphArrangement();
            BottomToolStripManager.Instance.OnHandleReady();

            // The side panels are single instances, each wrapped in its own dockable window.
            commandsDockWindow = CreateDockableWindow(CommandsControl.Instance, "Commands", false);
            settingsDockWindow = CreateDockableWindow(SettingsControl.Instance, "Settings", true);
            clustersDockWindow = CreateDockableWindow(ClustersControl.Instance, "Clusters", true);
            // No document yet: no settings page shows.
            SettingsControl.Instance.ChangeSettings(AnalysisPage.None);

            // Panel and acquisition events are subscribed before AcqController.Initialize, so
            // status changes raised while it runs are handled.
            CommandsControl.Instance.AxisConfigurationChanged += OnAxisConfigurationChanged;
            CommandsControl.Instance.ExpFilePathChanged += OnExpFilePathChanged;
            CommandsControl.Instance.RecExpDurationChanged += OnRecExpDurationChanged;
            SettingsControl.Instance.ActionRequired += OnSettingsActionRequired;
            AcqController.AcqStatusChanged += OnAcqStatusChanged;

            // Looks for the acquisition boards and the device; with none the program goes on.
            AcqController.Initialize();
            // A status change event may never fire if the status stays the same, so the current
            // status is applied once by hand to set the strips and menus.
            OnAcqStatusChanged(this, new AcqController.AcqStatusChangedEventArgs(AcqController.AcqStatus));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The file opens only after the window is shown, so any error message appears over the
            // visible window.
            if (!String.IsNullOrEmpty(startupFilePath))
                OpenFile(startupFilePath);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Set before the documents close, so they can see the program is exiting through
            // IsExiting.
            isExiting = true;
            // Experiment documents are closed first, over a copy, because each one's Disposed
            // handler removes it from the list.
            foreach (ExperimentTabbedDocument document in experimentTabbedDocuments.ToArray())
                document.Close();
            if (recorderTabbedDocument != null)
            {
                // The user may refuse to stop an acquisition in progress.
                recorderTabbedDocument.Close();
                // If the recording document is still open after Close, the user chose to keep it;
                // closing is then cancelled and IsExiting goes back to false.
                if (recorderTabbedDocument != null && recorderTabbedDocument.IsOpen)
                {
                    isExiting = false;
                    e.Cancel = true;
                    return;
                }
            }
            // User settings are saved only when the close goes ahead.
            UserSettings.Instance.Save();
            base.OnFormClosing(e);
        }

        private void OnActiveTabbedDocumentChanged(object sender, EventArgs e)
        {
            UserTabbedDocument document = sandDockManager.ActiveTabbedDocument;
            bool isExperiment = document is ExperimentTabbedDocument;
            // Save, export and spike detection work only on an active experiment. Save All needs
            // at least one experiment open, whichever document is active.
            StandardToolStripManager.Instance.SetButtonEnabledState(StandardToolStripManager.Buttons.saveFile, isExperiment);
            StandardToolStripManager.Instance.SetButtonEnabledState(StandardToolStripManager.Buttons.saveFileAs, isExperiment);
            saveResultsToolStripMenuItem.Enabled = isExperiment;
            saveResultsAsToolStripMenuItem.Enabled = isExperiment;
            saveAllResultsToolStripMenuItem.Enabled = experimentTabbedDocuments.Count > 0;
            exportResultsToolStripMenuItem.Enabled = isExperiment;
            exportRawDataToolStripMenuItem.Enabled = isExperiment;
            spikeDetectionToolStripMenuItem.Enabled = isExperiment;

            // A recording document sets up its recording state and its own settings page.
            if (document is RecorderTabbedDocument)
            {
                RecorderTabbedDocument recorder = (RecorderTabbedDocument)document;
                recorder.ConfigureRecordingState();
                recorder.PrepareSettingsPanel();
            }
            else if (isExperiment)
                OnSelectedDeviceControlChanged(SelectedDeviceControlChangeReason.DocumentActivation,
                    new DeviceControl[] { ((ExperimentTabbedDocument)document).SelectedDeviceControl });
            else
                SettingsControl.Instance.ChangeSettings(AnalysisPage.None);
        }

        /// <summary>
        /// Axis changes go to whichever document is active: the recording document, or the selected
        /// device control of an experiment.
        /// </summary>
        private void OnAxisConfigurationChanged(object sender, CommandsControl.AxisConfigurationChangedEventArgs e)
        {
            UserTabbedDocument document = sandDockManager.ActiveTabbedDocument;
            if (document is RecorderTabbedDocument)
                ((RecorderTabbedDocument)document).RecRepControl.OnAxisConfigurationChanged(e);
            else if (document is ExperimentTabbedDocument && ((ExperimentTabbedDocument)document).SelectedDeviceControl != null)
                ((ExperimentTabbedDocument)document).SelectedDeviceControl.OnAxisConfigurationChanged(e);
        }

        private void OnExpFilePathChanged(object sender, CommandsControl.ExpFilePathChangedEventArgs e)
        {
            // The experiment file path goes to the recording document even when another document
            // is active.
            if (recorderTabbedDocument != null)
                recorderTabbedDocument.RecRepControl.OnExpFilePathChanged(e);
        }

        private void OnRecExpDurationChanged(object sender, int duration)
        {
            // The duration also goes only to the recording document, whichever document is active.
            if (recorderTabbedDocument != null)
                recorderTabbedDocument.RecRepControl.OnRecordingDurationChanged(duration);
        }

        private void OnSettingsActionRequired(object sender, SettingsControl.ActionRequiredEventArgs e)
        {
            ExperimentTabbedDocument document = sandDockManager.ActiveTabbedDocument as ExperimentTabbedDocument;
            // Settings actions apply only to the selected device of an active experiment;
            // otherwise they are dropped.
            if (document != null && document.SelectedDeviceControl != null)
                document.SelectedDeviceControl.HandleSettingsActionRequired(e);
        }

        private void OnShowControlContextMenu(object sender, ShowControlContextMenuEventArgs e)
        {
            // Only the settings and clusters windows have context menus; the commands window shows
            // none.
            if (e.DockControl == settingsDockWindow)
                SettingsControl.Instance.ShowContextMenu(e.DockControl, e.Position);
            else if (e.DockControl == clustersDockWindow)
                ClustersControl.Instance.ShowContextMenuStrip(e.DockControl, e.Position);
        }

        private void OnAcqStatusChanged(object sender, AcqController.AcqStatusChangedEventArgs e)
        {
            // Status events can come from acquisition threads; the handler queues itself onto the
            // UI thread with the same arguments.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { OnAcqStatusChanged(sender, e); }));
                return;
            }
            // The status is a set of flags, and a clear NoBioCam or NoBioChip bit means that part
            // is present.
            BottomToolStripManager.Instance.SetBioCamState((e.AcqStatus & AcqStatus.NoBioCam) == 0);
            BottomToolStripManager.Instance.SetBioChipState((e.AcqStatus & AcqStatus.NoBioChip) == 0);
            // New Recording is enabled only while no acquisition is running and at least one board
            // is mounted.
            StandardToolStripManager.Instance.SetButtonEnabledState(StandardToolStripManager.Buttons.newRecording,
                !e.AcqStatus.IsAcquiring() && BioCamDiscoverer.NMountedBoards > 0);

            bool wasBioCamConnected = isBioCamConnected;
            // Connected means the NoBioCam bit is clear and the controller also holds a device
            // object.
            isBioCamConnected = (e.AcqStatus & AcqStatus.NoBioCam) == 0 && AcqController.BioCam != null;
            bioCamUpdatesToolStripMenuItem.Enabled = isBioCamConnected;
            // A device just connected is checked for updates as often as the preferences say.
            Updates.BioCAMUpdates updates = AppPreferences.Instance.updates.bioCAMUpdates;
            // Checks only when the device has just connected, automatic checks are on, and enough
            // time has passed. For example, with a one-day frequency and a last check 30 hours
            // ago, 30 hours is at least 24, so the check runs. The check then stamps the time, so
            // a reconnect soon after does not check again.
            if (isBioCamConnected && !wasBioCamConnected && updates.automaticCheck && DateTime.Now - updates.lastCheck >= updates.checkFrequency)
                CheckForBioCamUpdates();
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the menus, strips and docking manager. The menu items tied to documents or to the
        /// device start disabled until the handlers enable them. Docked controls are laid out from
        /// the last one added to the first, so the menu strip takes the top, then the standard and
        /// graph strips under it, then the status strip at the bottom, and the documents panel,
        /// added first, fills what is left.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip = new MenuStrip();
            this.standardToolStrip = new ToolStrip();
            this.graphToolStrip = new ToolStrip();
            this.bottomStatusStrip = new StatusStrip();
            this.documentsPanel = new Panel();
            this.sandDockManager = new SandDockManager();
            this.SuspendLayout();

            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            this.saveResultsToolStripMenuItem = new ToolStripMenuItem("&Save Results", null, (s, e) => saveResultsToolStripMenuItem_Click(s, e), Keys.Control | Keys.S);
            this.saveResultsAsToolStripMenuItem = new ToolStripMenuItem("Save Results &As...", null, (s, e) => saveResultsAsToolStripMenuItem_Click(s, e));
            this.saveAllResultsToolStripMenuItem = new ToolStripMenuItem("Save A&ll Results", null, (s, e) => saveAllResultsToolStripMenuItem_Click(s, e));
            this.exportResultsToolStripMenuItem = new ToolStripMenuItem("Export &Results...", null, exportResultsToolStripMenuItem_Click);
            this.exportRawDataToolStripMenuItem = new ToolStripMenuItem("Export Ra&w Data...", null, exportRawDataToolStripMenuItem_Click);
            fileMenu.DropDownItems.AddRange(new ToolStripItem[] {
                new ToolStripMenuItem("&New Recording...", null, (s, e) => newRecordingToolStripMenuItem_Click(s, e), Keys.Control | Keys.N),
                new ToolStripMenuItem("&Open...", null, (s, e) => openToolStripMenuItem_Click(s, e), Keys.Control | Keys.O),
                new ToolStripSeparator(),
                this.saveResultsToolStripMenuItem,
                this.saveResultsAsToolStripMenuItem,
                this.saveAllResultsToolStripMenuItem,
                new ToolStripSeparator(),
                this.exportResultsToolStripMenuItem,
                this.exportRawDataToolStripMenuItem,
                new ToolStripSeparator(),
                new ToolStripMenuItem("E&xit", null, exitToolStripMenuItem_Click)
            });
            foreach (ToolStripItem item in new ToolStripItem[] { saveResultsToolStripMenuItem, saveResultsAsToolStripMenuItem,
                saveAllResultsToolStripMenuItem, exportResultsToolStripMenuItem, exportRawDataToolStripMenuItem })
                item.Enabled = false;
            ToolStripMenuItem analysisMenu = new ToolStripMenuItem("&Analysis");
            this.spikeDetectionToolStripMenuItem = new ToolStripMenuItem("&Spike Detection...", null, spikeDetectionToolStripMenuItem_Click);
            this.spikeDetectionToolStripMenuItem.Enabled = false;
            analysisMenu.DropDownItems.AddRange(new ToolStripItem[] {
                this.spikeDetectionToolStripMenuItem,
                new ToolStripMenuItem("&Batch Analysis...", null, batchAnalysisToolStripMenuItem_Click)
            });
            ToolStripMenuItem toolsMenu = new ToolStripMenuItem("&Tools");
            this.bioCamUpdatesToolStripMenuItem = new ToolStripMenuItem("Check for BioCAM &Updates...", null, bioCamUpdatesToolStripMenuItem_Click);
            this.bioCamUpdatesToolStripMenuItem.Enabled = false;
            toolsMenu.DropDownItems.AddRange(new ToolStripItem[] {
                new ToolStripMenuItem("Acquisition &Boards...", null, acqBoardsToolStripMenuItem_Click),
                this.bioCamUpdatesToolStripMenuItem,
                new ToolStripMenuItem("&Preferences...", null, preferencesToolStripMenuItem_Click)
            });
            ToolStripMenuItem helpMenu = new ToolStripMenuItem("&Help");
            helpMenu.DropDownItems.Add(new ToolStripMenuItem("&About...", null, aboutToolStripMenuItem_Click));
            this.menuStrip.Items.AddRange(new ToolStripItem[] { fileMenu, analysisMenu, toolsMenu, helpMenu });
            this.menuStrip.Dock = DockStyle.Top;

            this.documentsPanel.Dock = DockStyle.Fill;

            this.sandDockManager.OwnerForm = this;
            this.sandDockManager.DockSystemContainer = this.documentsPanel;
            this.sandDockManager.ActiveTabbedDocumentChanged += OnActiveTabbedDocumentChanged;
            this.sandDockManager.ShowControlContextMenu += OnShowControlContextMenu;

            this.Controls.Add(this.documentsPanel);
            this.Controls.Add(this.bottomStatusStrip);
            // One under the other: under Mono a ToolStripPanel keeps a strip at the width it had
            // when joined and moves the second strip back over the first.
            this.Controls.Add(this.graphToolStrip);
            this.Controls.Add(this.standardToolStrip);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.ClientSize = new Size(1280, 900);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.WindowState = FormWindowState.Maximized;
            this.Text = BWApp.ProductNameAndVersionShort;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
