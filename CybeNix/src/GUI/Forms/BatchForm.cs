/*
 * Runs a batch of peak-detection analyses over several recording files and saves each file's
 * results as a .bxr file next to the source or in a chosen folder. At construction the form loads
 * the devices of every file and keeps per-file, per-device arrays of recording info and
 * parameters, edited either through one shared parameter set or file by file. OK validates the
 * choices, hides the form and starts up to noOfThreadsToUse slots, each running one file's
 * ProcessingManager on its own thread. A slot's end (save finished, save failed or analysis
 * failed) frees it through restToInitialState(byte), which calls RunNextAnalyses to take the next
 * file from the shared currentFileIndex cursor. The last slot to finish shows the summary, raises
 * MultipleAnalysesAccomplished and closes the form, disposing every device.
 */
namespace CybeNix.GUI.Forms
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using System.Drawing;

    using CybeNix.Common;
    using CybeNix.Configurations;
    using CybeNix.DataProcessing;
    using CybeNix.DataStorage;
    using CybeNix.GUI.UserControls;
    using GUI;

    #endregion

    /// <summary>Represents the batch form.</summary>
    public partial class BatchForm : Form
    {
        #region Private Members

        /// <summary>
        /// Captured in the constructor; Shown and Close post to it so that visibility changes and
        /// the final close run on the UI thread even when called from worker threads.
        /// </summary>
        private SynchronizationContext uiContext;

        private string[] sourceFileList;
        private string destinationFolderPath;
        private string fileNamingExpression;
        private bool nameFilesSerially;
        /// <summary>
        /// Set in Initialize when any file has more than one device; when it stays false the device
        /// selector is hidden, which makes currentDeviceIndex return 0.
        /// </summary>
        private bool hasMultipleDevices;

        /// <summary>
        /// Paths of files whose analysis or save failed, in the order the failures were reported; a
        /// non-empty list switches the final message to the error listing.
        /// </summary>
        private List<string> sourcePathsWithErrors = new List<string>();
        private object batchLocker = new object();

        /// <summary>
        /// Parameters applied to every file and device in "same parameters" mode; per-file settings
        /// are seeded from clones of it.
        /// </summary>
        private ProcessingParameters useSameParams;
        /// <summary>
        /// Indexed [file][device], matching devicesPerFile and recInfoPerFile; only read for
        /// analysis when the per-file radio button is selected.
        /// </summary>
        private ProcessingParameters[][] parametersSettings; 
        /// <summary>
        /// These three arrays are indexed by thread slot (0 to noOfThreadsToUse - 1) and are
        /// reallocated on each OK click.
        /// </summary>
        private ProcessingManager[] procMans;
        private Thread[] analysesThread;
        private Thread[] saveThreads;
        private ProgressBarForm pbForm;

        /// <summary>
        /// Indexed [file][device]; the devices are created in Initialize and disposed only by
        /// Close.
        /// </summary>
        private Device[][] devicesPerFile;
        private MeaResults[][] resultsPerFile;
        private MeaRecInfo[][] recInfoPerFile;

        /// <summary>
        /// Cursor over sourceFileList shared by all slots; RunNextAnalyses, which marshals itself
        /// to the UI thread, advances it, so slots take files one after another in list order.
        /// </summary>
        private int currentFileIndex;
        /// <summary>
        /// Maps a slot to the file it is processing; event handlers receive only a thread index and
        /// use this to find the file.
        /// </summary>
        private Dictionary<byte, int> fileIndexForThreadIndex;
        private byte noOfThreadsToUse;
        /// <summary>
        /// Last status reported by the progress form; restToInitialState(byte) checks it to decide
        /// whether a freed slot starts another file, stays paused or tears the batch down.
        /// </summary>
        private ProcessStatus curProcessStatus;

        /// <summary>
        /// Set when OK starts the batch; the final message reports the time elapsed since then.
        /// </summary>
        private DateTime startTime;

        #endregion
        #region Public Events

        /// <summary>Occurs whenever multiple analyses are completed.</summary>
        [Browsable(true)]
        [Category("Action")]
        [Description("Occurs whenever multiple analyses are completed.")]
        public event MultipleAnalysesAccomplishedEventHandler MultipleAnalysesAccomplished;
        /// <summary>
        /// Handler type of MultipleAnalysesAccomplished, which is raised once when the last slot
        /// finishes, whether or not some files failed.
        /// </summary>
        public delegate void MultipleAnalysesAccomplishedEventHandler(object sender, EventArgs e);

        public delegate void AllAnalysisPerformedDelegate(ProcessingManager.AllScheduledAnalysesPerformedEventArgs e);
        public delegate void AnalysisPerformedDelegate(ProcessingManager.AnalysisPerformedEventArgs e);

        #endregion
        #region Short Accessors

        /// <summary>
        /// Yields the device chosen in the selector only while it is both visible and enabled, so
        /// in shared mode (selector disabled) or for single-device batches (selector hidden) index
        /// 0 is used.
        /// </summary>
        private short currentDeviceIndex
        {
            get
            {
                if (deviceListComboBox.Visible && deviceListComboBox.Enabled)
                    return (short)deviceListComboBox.SelectedIndex;
                else
                    return 0;
            }
        }

        private bool Shown
        {
            get { return Visible; }
            // The change is posted rather than applied directly, so it happens later on the UI
            // thread and is dropped if the form has been disposed by then; the getter reads
            // Visible immediately and can lag a pending set.
            set
            {
                uiContext.Post(delegate
                {
                    if (!IsDisposed)
                        Visible = value;
                },
                null);
            }
        }

        #endregion
        #region Constructor

        /// <summary>Initializes a new instance of the <see cref="BatchForm"/> class.</summary>
        /// <param name="sourceFileList">List of source file to batch process.</param>
        /// <param name="destinationFolderPath">The destination folder path.</param>
        /// <param name="fileNamingExpression">The file naming expression.</param>
        /// <param name="nameFilesSerially">If set to <see langword="true"/> it name the results serially.</param>
        public BatchForm(string[] sourceFileList, string destinationFolderPath, string fileNamingExpression,
          bool nameFilesSerially)
        {
            // Controls must exist before Initialize runs, since it reads and sets them;
            // SynchronizationContext.Current is read next, so the form has to be built on the UI
            // thread for the later posts to reach it.
            InitializeComponent();

            // Get the UI context.
            this.uiContext = SynchronizationContext.Current;

            // File Related.
            this.sourceFileList = sourceFileList;
            this.destinationFolderPath = destinationFolderPath;
            this.fileNamingExpression = fileNamingExpression;
            this.nameFilesSerially = nameFilesSerially;

            Initialize();
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Loads every source file's devices and recording info, sizes the parameter arrays, seeds
        /// all per-file parameters from the shared set and puts the UI into shared-parameter mode
        /// before any settings-change handler is attached.
        /// </summary>
        private void Initialize()
        {
            sourcePathsWithErrors = new List<string>();
            currentFileIndex = 0;
            curProcessStatus = ProcessStatus.Running;

            // Caps concurrency at one file per three processors, rounded up, and never above the
            // file count; for example 8 processors and 2 files give min(ceil(2.67), 2) = 2.
            noOfThreadNumericUpDown.Maximum = (decimal)(Math.Min((int)Math.Ceiling(Environment.ProcessorCount / 3.0), sourceFileList.Length));

            // Initial value only; OK recomputes it from the control and the number of files that
            // actually need analysis.
            noOfThreadsToUse = (byte)noOfThreadNumericUpDown.Value;
            fileIndexForThreadIndex = new Dictionary<byte, int>();

            // Assign the params
            useSameParams = UserSettings.Instance.batchSettings.processingParameters;

            // Get info and devices
            devicesPerFile = new Device[sourceFileList.Length][];
            recInfoPerFile = new MeaRecInfo[sourceFileList.Length][];
            parametersSettings = new ProcessingParameters[sourceFileList.Length][];

            // Each file may hold several devices; every inner array is sized to that file's device
            // count so [file][device] lookups line up across devicesPerFile, recInfoPerFile and
            // parametersSettings.
            for (int fileIndex = 0; fileIndex < sourceFileList.Length; fileIndex++)
            {
                // devices
                devicesPerFile[fileIndex] = CybeNix.Utilities.GetDevicesForBrwFile(sourceFileList[fileIndex]);

                // info...remember when there is more than one device for the file
                recInfoPerFile[fileIndex] = new MeaRecInfo[devicesPerFile[fileIndex].Length];
                parametersSettings[fileIndex] = new ProcessingParameters[devicesPerFile[fileIndex].Length];
                if (devicesPerFile[fileIndex].Length > 1)
                    hasMultipleDevices = true;

                for (int deviceIndex = 0; deviceIndex < devicesPerFile[fileIndex].Length; deviceIndex++)
                {
                    recInfoPerFile[fileIndex][deviceIndex] = devicesPerFile[fileIndex][deviceIndex].MeaRecInfo;

                    // These per-device objects, with spike channels set to the raw recorded
                    // channels, are replaced right after the loop by
                    // RefreshPerFileParameterSettings with clones of the shared parameters.
                    parametersSettings[fileIndex][deviceIndex] = new ProcessingParameters();
                    parametersSettings[fileIndex][deviceIndex].SpikeDetParams.Chs = recInfoPerFile[fileIndex][deviceIndex].RawRecChs;
                }
            }

            // Refresh the parameters before showing (the same processing params chosen earlier in the batch would overwrite the previous setting)
            RefreshPerFileParameterSettings();

            if (!hasMultipleDevices)
            {
                deviceNumberLabel.Visible = false;
                deviceListComboBox.Visible = false;
            }

            // Fire selectedChanged event for use same param radio button
            useSameParamsRadioButton.Checked = true;

            fileListComboBox.Items.Clear();
            fileListComboBox.Items.AddRange(sourceFileList);
            // Lets the drop-down show every file plus one row of slack, up to 350 pixels; for
            // example a 21-pixel box and 5 files give min(350, 126) = 126.
            fileListComboBox.DropDownHeight = Math.Min(350, fileListComboBox.Height * (sourceFileList.Length + 1));
            // Selecting index 0 raises fileListComboBox_SelectedIndexChanged, which returns at
            // once because shared mode is already selected, so labels are not updated here.
            fileListComboBox.SelectedIndex = 0;

            RefreshParamsControls();

            // Setting the event handler
            peakDetectionSettingsControl.SpikeDetSubChsSelectionEnabled = false;

            // Attached only after the control has been initialized, so the Initialize calls above
            // do not write back into the parameter objects.
            peakDetectionSettingsControl.SettingsChanged += SettingsChangedEventHandler;

            skipErrorMessageCheckBox.Checked = UserSettings.Instance.batchSettings.skipErrorMessages;
        }          

        /// <summary>Releases the devices and closes the batch form.</summary>
        public new void Close()
        {
            // Dispose the devices to relese them from the sockets
            for (int fileIndex = 0; fileIndex < devicesPerFile.Length; fileIndex++)
            {
                for (int deviceIndex = 0; deviceIndex < devicesPerFile[fileIndex].Length; deviceIndex++)
                {
                    devicesPerFile[fileIndex][deviceIndex].Dispose();
                }
            }

            // Devices are disposed synchronously on the calling thread, while Form.Close is posted
            // to the UI thread and runs later. Because this method hides rather than overrides
            // Form.Close, a call through a Form-typed reference goes straight to Form.Close and
            // does not dispose the devices.
            uiContext.Post(delegate
                {
                    base.Close();
                },
                null);
        }

        #endregion
        #region Support Methods

        /// <summary>
        /// Copies the artifact- and spike-detection parameters currently shown in the settings
        /// control into the active parameter object, either the selected file/device entry or the
        /// shared set, and returns that same object.
        /// </summary>
        private ProcessingParameters GetParamsFromUI()
        {
            if (!useSameParamsRadioButton.Checked)
            {
                parametersSettings[fileListComboBox.SelectedIndex][currentDeviceIndex].ArtifactDetParams =
                    peakDetectionSettingsControl.ArtifactDetParams;

                parametersSettings[fileListComboBox.SelectedIndex][currentDeviceIndex].SpikeDetParams =
                    peakDetectionSettingsControl.SpikeDetParams;

                return parametersSettings[fileListComboBox.SelectedIndex][currentDeviceIndex];
            }
            else
            {
                useSameParams.ArtifactDetParams = peakDetectionSettingsControl.ArtifactDetParams;
                useSameParams.SpikeDetParams = peakDetectionSettingsControl.SpikeDetParams;

                return useSameParams;
            }
        }
        /// <summary>
        /// Loads the settings control from the active parameters; per-file mode also passes the
        /// selected device and its recording info, while shared mode passes only the parameters.
        /// </summary>
        private void RefreshParamsControls()
        {
            if (useSameParamsRadioButton.Checked)
                peakDetectionSettingsControl.Initialize(useSameParams.ArtifactDetParams, useSameParams.SpikeDetParams);
            else
            {
                // Get Current Device Info
                var info = recInfoPerFile[fileListComboBox.SelectedIndex][currentDeviceIndex];

                // Set Processing Params
                peakDetectionSettingsControl.Initialize(info,
                    devicesPerFile[fileListComboBox.SelectedIndex][currentDeviceIndex],
                    parametersSettings[fileListComboBox.SelectedIndex][currentDeviceIndex].ArtifactDetParams,
                    parametersSettings[fileListComboBox.SelectedIndex][currentDeviceIndex].SpikeDetParams);
            }
        }
        /// <summary>
        /// Shows the selected file's name and the selected device's recording duration, then
        /// resizes the name label so both labels fit within the file list's width.
        /// </summary>
        private void UpdateTimes()
        {
            string fName = (string)fileListComboBox.SelectedItem;
            int labelSpace = 20;

            // Setting Current file 
            currentFileLabel.Text = "Current File: " + IOUtilities.GetFileNameFromPath(fName, true);

            // Setting Duration
            durationLabel.Text = "Duration: " + GuiUtilities.GetDurationString(recInfoPerFile[fileListComboBox.SelectedIndex][currentDeviceIndex].RecDurationMs);

            // Getting Label Spaces
            int widthLableDuration = durationLabel.Size.Width;
            // The measured text width is padded by 10 percent and rounded up; a 200-pixel name
            // gives 220.
            float widthLabelCurFle = (float)Math.Ceiling(CreateGraphics().MeasureString(currentFileLabel.Text, currentFileLabel.Font).Width * 1.1);

            // With the 457-pixel file list, a 50-pixel duration label and the 20-pixel gap, a
            // 220-pixel name fits (290 <= 457) and keeps its width, while a 495-pixel one is cut
            // to 457 - 20 - 50 = 387, which AutoEllipsis then trims with an ellipsis.
            if ((widthLabelCurFle + labelSpace + widthLableDuration) <= fileListComboBox.Width)
                currentFileLabel.Size = new Size((int)widthLabelCurFle, currentFileLabel.Size.Height);
            else
                currentFileLabel.Size = new Size(fileListComboBox.Width - labelSpace - widthLableDuration, currentFileLabel.Size.Height);

            // Keeps the duration label exactly 20 pixels to the right of the name label's new
            // right edge.
            durationLabel.Location = new Point(currentFileLabel.Right + labelSpace, durationLabel.Location.Y);
        }
        /// <summary>
        /// Gives every file and device its own clone of the shared parameters, so editing one entry
        /// changes neither the shared set nor the others. Switching to per-file mode calls this
        /// too, replacing any earlier per-file edits with the current shared values.
        /// </summary>
        private void RefreshPerFileParameterSettings()
        {
            for (int i = 0; i < sourceFileList.Length; i++)
            {
                for (int j = 0; j < devicesPerFile[i].Length; j++)
                {
                    // Assign the params
                    parametersSettings[i][j] = ((ClonableEquatableSerializableClass<ProcessingParameters>)useSameParams).Clone();
                }
            }
        }
        /// <summary>
        /// A fileIndex of -1 asks about the shared parameters and ignores deviceIndex; otherwise
        /// the entry for that file and device is checked, and either analysis being scheduled is
        /// enough.
        /// </summary>
        private bool isAnalysisScheduledForCurrentFileDevice(int fileIndex, int deviceIndex)
        {
            if (fileIndex == -1)
                return useSameParams.ArtifactDetParams.IsScheduled || useSameParams.SpikeDetParams.IsScheduled;

            if (parametersSettings[fileIndex][deviceIndex].ArtifactDetParams.IsScheduled ||
                parametersSettings[fileIndex][deviceIndex].SpikeDetParams.IsScheduled)
                return true;

            return false;
        }
        /// <summary>
        /// Returns how many files will be analyzed and fills the per-file durations handed to the
        /// progress form; every file gets a duration entry even when it is not counted.
        /// </summary>
        private int getNoOfFilesToUse(out Dictionary<int, double> filesDuration)
        {
            filesDuration = new Dictionary<int, double>();

            int noOfFiles = 0;

            if (useSameParamsRadioButton.Checked)
            {
                noOfFiles = sourceFileList.Length;

                // Each file's duration is taken from its first device only, in both modes.
                for (int i = 0; i < sourceFileList.Length; i++)
                    filesDuration[i] = recInfoPerFile[i][0].RecDurationMs;
            }
            else
            {
                for (int fileIndex = 0; fileIndex < sourceFileList.Length; fileIndex++)
                {
                    filesDuration[fileIndex] = recInfoPerFile[fileIndex][0].RecDurationMs;

                    bool isAnalysisScheduled = false;
                    for (int deviceIndex = 0; deviceIndex < devicesPerFile[fileIndex].Length; deviceIndex++)
                    {
                        if (isAnalysisScheduledForCurrentFileDevice(fileIndex, deviceIndex))
                        {
                            isAnalysisScheduled = true;
                            break;
                        }
                    }

                    // A file counts once if any of its devices has an analysis scheduled; for
                    // example 3 files where only the second has anything scheduled return 1, with
                    // 3 duration entries.
                    if (isAnalysisScheduled)
                        noOfFiles++;
                }
            }

            return noOfFiles;
        }

        #endregion
        #region Start Batch

        /// <summary>Starts the batch analysis.</summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // Validation stops the click, shows an error icon on OK and leaves the form open;
            // shared mode only needs one scheduled analysis, while per-file mode needs at least
            // one scheduled file and no scheduled manual artifact detection without reference
            // channels.
            if (useSameParamsRadioButton.Checked)
            {
                if (!isAnalysisScheduledForCurrentFileDevice(-1, 0))
                {
                    batchErrorProvider.Clear();
                    batchErrorProvider.SetError(okButton, "Please check analysis you would lke to perform.");
                    batchErrorProvider.SetIconAlignment(okButton, ErrorIconAlignment.MiddleRight);

                    return;
                }
            }
            else
            {
                bool anyFileScheduled = false;

                for (int fileIndex = 0; fileIndex < sourceFileList.Length; fileIndex++)
                {
                    for (int deviceIndex = 0; deviceIndex < devicesPerFile[fileIndex].Length; deviceIndex++)
                    {
                        if (isAnalysisScheduledForCurrentFileDevice(fileIndex, deviceIndex))
                        {
                            anyFileScheduled = true;
                            break;
                        }
                    }
                    if (anyFileScheduled)
                        break;
                }

                if (anyFileScheduled)
                {
                    for (int fileIndex = 0; fileIndex < sourceFileList.Length; fileIndex++)
                    {
                        for (int deviceIndex = 0; deviceIndex < devicesPerFile[fileIndex].Length; deviceIndex++)
                        {
                            // Manual artifact detection with no reference channels is rejected for
                            // the first such scheduled entry found in file, then device order.
                            if (parametersSettings[fileIndex][deviceIndex].ArtifactDetParams.IsScheduled &&
                                parametersSettings[fileIndex][deviceIndex].ArtifactDetParams.Algorithm ==
                                ArtifactDetectionAlgorithm.Manual &&
                                parametersSettings[fileIndex][deviceIndex].ArtifactDetParams.ReferenceChs.Count == 0)
                            {
                                // Selecting the offending file and device loads its settings into
                                // the control so it can be corrected before the error is shown.
                                fileListComboBox.SelectedIndex = fileIndex;
                                deviceListComboBox.SelectedIndex = deviceIndex;

                                batchErrorProvider.Clear();
                                batchErrorProvider.SetError(okButton,
                                    "For the current listed file manual artifact detection is selected but no reference channels" +
                                    " have been choosed. Please choose any and assign them a threshold.");
                                batchErrorProvider.SetIconAlignment(okButton, ErrorIconAlignment.MiddleRight);

                                return;
                            }
                        }
                    }
                }
                else
                {
                    batchErrorProvider.Clear();
                    batchErrorProvider.SetError(okButton, "No analysis has been scheduled for any of the listed files.");
                    batchErrorProvider.SetIconAlignment(okButton, ErrorIconAlignment.TopRight);

                    return;
                }
            }

            // Clean the old errors
            batchErrorProvider.Clear();

            // Stores whichever object GetParamsFromUI returns, which in per-file mode is the
            // selected file/device entry rather than the shared set.
            UserSettings.Instance.batchSettings.processingParameters = GetParamsFromUI();

            currentFileIndex = 0;
            // Hides the form through a post to the UI thread; restToInitialState() shows it again
            // when the batch is aborted.
            Shown = false;

            Dictionary<int, double> filesTotalDuration;
            // The slot count becomes the smaller of the chosen value and the number of files to
            // analyze, so with 3 chosen and 2 scheduled files only 2 slots are created and no slot
            // starts idle.
            int noOfFilesToUse = getNoOfFilesToUse(out filesTotalDuration);

            // Overwriting if lesser number of files has to be analyzed
            noOfThreadsToUse = (byte)Math.Min((byte)noOfThreadNumericUpDown.Value, noOfFilesToUse);

            // Initialize Variables
            analysesThread = new Thread[noOfThreadsToUse];
            saveThreads = new Thread[noOfThreadsToUse];
            procMans = new ProcessingManager[noOfThreadsToUse];
            resultsPerFile = new MeaResults[sourceFileList.Length][];
            startTime = DateTime.Now;

            // pbform
            pbForm = new ProgressBarForm(" Perform Analysis", "Overall Progress (0/" + noOfFilesToUse + " completed)",
              ProgressBarForm.Buttons.Cancel, filesTotalDuration, noOfThreadsToUse, true, true);

            // Removing before adding keeps at most one subscription of this handler on the
            // progress form.
            pbForm.ProcessStatusChanged -= ProcessStatusChangedEventHandler;
            pbForm.ProcessStatusChanged += ProcessStatusChangedEventHandler;

            // Each call claims the next file for one slot and starts its thread, so this loop
            // fills all slots before the progress form is shown.
            for (byte threadIndex = 0; threadIndex < noOfThreadsToUse; threadIndex++)
            {
                RunNextAnalyses(threadIndex);
            }

            pbForm.Owner = Owner;
            pbForm.Show();
        }

        /// <summary>Starts the analysis of the next scheduled file on the given thread, or finishes the batch.</summary>
        private void RunNextAnalyses(byte threadIndex)
        {
            // Invoke blocks the calling worker thread until this runs on the UI thread, so
            // currentFileIndex and the slot arrays are only changed there.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate { RunNextAnalyses(threadIndex); }));
                return;
            }

            // The loop either starts one file and breaks, or skips files with nothing scheduled
            // until the list ends; it begins at the cursor's current value, so no file is handed
            // out twice.
            for (; currentFileIndex < sourceFileList.Length; currentFileIndex++)
            {
                int currentDeviceIndex = 0;

                // get the results
                resultsPerFile[currentFileIndex] = new MeaResults[devicesPerFile[currentFileIndex].Length];
                // A fresh MeaResults per device of this file; restToInitialState(byte) disposes
                // them once the slot is done with the file.
                for (int deviceIndex = 0; deviceIndex < devicesPerFile[currentFileIndex].Length; deviceIndex++)
                    resultsPerFile[currentFileIndex][deviceIndex] = new MeaResults();

                // Variables to hold the anlysis in this run
                var analysesToPerform = new List<AnalysesType>[devicesPerFile[currentFileIndex].Length];
                var subchs = new Dictionary<AnalysesType, ChCoord[]>[devicesPerFile[currentFileIndex].Length];

                // In shared mode every file is analyzed, since OK has already checked that the
                // shared set schedules something.
                if (useSameParamsRadioButton.Checked)
                {
                    for (currentDeviceIndex = 0; currentDeviceIndex < devicesPerFile[currentFileIndex].Length; currentDeviceIndex++)
                    {
                        analysesToPerform[currentDeviceIndex] = new List<AnalysesType>();
                        subchs[currentDeviceIndex] = new Dictionary<AnalysesType, ChCoord[]>();

                        // StdAndMean always comes first, followed by ArtifactDetection and then
                        // SpikeDetection, each only when scheduled. SpikeDetection uses all raw channels.
                        analysesToPerform[currentDeviceIndex].Add(AnalysesType.StdAndMean);
                        subchs[currentDeviceIndex][AnalysesType.StdAndMean] = recInfoPerFile[currentFileIndex][currentDeviceIndex].RawRecChs;

                        if (useSameParams.ArtifactDetParams.IsScheduled)
                            analysesToPerform[currentDeviceIndex].Add(AnalysesType.ArtifactDetection);

                        if (useSameParams.SpikeDetParams.IsScheduled)
                        {
                            analysesToPerform[currentDeviceIndex].Add(AnalysesType.SpikeDetection);
                            subchs[currentDeviceIndex][AnalysesType.SpikeDetection] = recInfoPerFile[currentFileIndex][currentDeviceIndex].RawRecChs;
                        }

                        // Each device's results keep their own clone of the shared parameters,
                        // unlike per-file mode, which stores the entry itself.
                        resultsPerFile[currentFileIndex][currentDeviceIndex].ProcessingParams = ((ClonableEquatableSerializableClass<ProcessingParameters>)useSameParams).Clone();
                    }
                }
                else
                {
                    // checking if the current file needs analysis
                    bool isAnalysisScheduledForCurFile = false;
                    for (currentDeviceIndex = 0; currentDeviceIndex < devicesPerFile[currentFileIndex].Length; currentDeviceIndex++)
                    {
                        if (isAnalysisScheduledForCurrentFileDevice(currentFileIndex, currentDeviceIndex))
                        {
                            isAnalysisScheduledForCurFile = true;
                            break;
                        }
                    }

                    if (isAnalysisScheduledForCurFile)
                    {
                        // Devices of a scheduled file that have nothing scheduled still get empty
                        // lists and channel maps, so the manager receives one entry per device.
                        for (currentDeviceIndex = 0; currentDeviceIndex < devicesPerFile[currentFileIndex].Length; currentDeviceIndex++)
                        {
                            analysesToPerform[currentDeviceIndex] = new List<AnalysesType>();
                            subchs[currentDeviceIndex] = new Dictionary<AnalysesType, ChCoord[]>();

                            if (isAnalysisScheduledForCurrentFileDevice(currentFileIndex, currentDeviceIndex))
                            {
                                analysesToPerform[currentDeviceIndex].Add(AnalysesType.StdAndMean);
                                subchs[currentDeviceIndex][AnalysesType.StdAndMean] = recInfoPerFile[currentFileIndex][currentDeviceIndex].RawRecChs;

                                if (parametersSettings[currentFileIndex][currentDeviceIndex].ArtifactDetParams.IsScheduled)
                                    analysesToPerform[currentDeviceIndex].Add(AnalysesType.ArtifactDetection);

                                if (parametersSettings[currentFileIndex][currentDeviceIndex].SpikeDetParams.IsScheduled)
                                {
                                    analysesToPerform[currentDeviceIndex].Add(AnalysesType.SpikeDetection);
                                    subchs[currentDeviceIndex][AnalysesType.SpikeDetection] = recInfoPerFile[currentFileIndex][currentDeviceIndex].RawRecChs;
                                }
                            }

                            resultsPerFile[currentFileIndex][currentDeviceIndex].ProcessingParams = parametersSettings[currentFileIndex][currentDeviceIndex];
                        }
                    }
                    else
                        continue;
                }

                // Setting the processing manager
                procMans[threadIndex] = new ProcessingManager(resultsPerFile[currentFileIndex], recInfoPerFile[currentFileIndex],
                  devicesPerFile[currentFileIndex], analysesToPerform, subchs, skipErrorMessageCheckBox.Checked);

                // Save the thread index to get the file index
                fileIndexForThreadIndex[threadIndex] = currentFileIndex;

                // Setting the thread index in processing manager
                procMans[threadIndex].ThreadIndex = threadIndex;

                // Wiering Events
                procMans[threadIndex].StepForwardOnAnalysis += delegate(ProcessingManager.StepForwardOnAnalysisEventArgs e)
                {
                    // The file is looked up through the event's thread index at the time the step
                    // is reported, not captured when the handler was attached.
                    pbForm.SubTaskCompletedSteps(fileIndexForThreadIndex[e.ThreadIndex], e.AnalysisType, e.StepsCompleted);
                };
                procMans[threadIndex].AnalysisPerformed += delegate(ProcessingManager.AnalysisPerformedEventArgs e)
                {
                    // If the form is disposed, which means user canceled it
                    if (IsDisposed)
                        return;
                    AnalysisPerformed(e);
                };
                procMans[threadIndex].AllScheduledAnalysesPerformed += delegate(ProcessingManager.AllScheduledAnalysesPerformedEventArgs e)
                {
                    // If the form is disposed, which means user canceled it
                    if (IsDisposed)
                        return;

                    AllScheduledAnalysesPerformed(e);
                };

                // Setting up the progress bar
                pbForm.SubTaskSet(currentFileIndex, threadIndex, FormUtilities.CalculateProgressBarSharing(analysesToPerform[0]));
                pbForm.SetSubProgressBar(threadIndex, "Processing File: " + sourceFileList[currentFileIndex], procMans[threadIndex].BuildAnalysisLabel());
                pbForm.SubTaskSetNextJobTotSteps(currentFileIndex, procMans[threadIndex].GetNextAnalysisType(),
                    procMans[threadIndex].GetNextAnalysisSteps());

                // Perform Analysis
                analysesThread[threadIndex] = new Thread(procMans[threadIndex].StartAnalysis);
                // Names such as "Task N.0" tell the slots' threads apart; the slot also owns a
                // matching save thread named in AllScheduledAnalysesPerformed.
                analysesThread[threadIndex].Name = "Task N." + threadIndex.ToString();
                analysesThread[threadIndex].Start();

                // Break making one thread running
                break;
            }

            // The batch ends only when the cursor has passed the last file and no other slot's
            // analysis thread is alive; the calling slot is excluded because it is the one
            // reporting its end.
            if (currentFileIndex == sourceFileList.Length && checkIfAllThreadsDone(threadIndex))
            {
                pbForm.CompleteOverallProgressBar();
                pbForm.Close();

                if (sourcePathsWithErrors.Count == 0) // Displaying message
                {
                    // Elapsed time is measured from startTime; a batch taking 95 seconds reports a
                    // 95-second TimeSpan to GetDurationString.
                    string msg = "Successfully Accomplished\n\n[Total Time: " +
                        GuiUtilities.GetDurationString(new TimeSpan(DateTime.Now.Ticks - startTime.Ticks)) + "]";

                    MessageBox.Show(MainForm.Instance, msg, "Result", MessageBoxButtons.OK);
                }
                else
                {
                    string errorMsg = "Unable to accomplish analysis for the following file(s):";
                    for (int i = 0; i < sourcePathsWithErrors.Count; i++)
                        errorMsg += "\n" + sourcePathsWithErrors[i];

                    errorMsg += "\n\n[Total Time: " + GuiUtilities.GetDurationString(new TimeSpan(DateTime.Now.Ticks - startTime.Ticks)) + "]";

                    MessageBox.Show(MainForm.Instance, errorMsg, "Result", MessageBoxButtons.OK);
                }

                // Raise the MultipleAnalysesAccomplished
                if (MultipleAnalysesAccomplished != null)
                    MultipleAnalysesAccomplished(this, new EventArgs());

                // Flushing
                (Tag as Form)?.Close();
                // Calls this class's Close, which disposes every device and posts the actual form
                // close.
                Close();

                // Runs a full garbage collection once all results of the batch have been disposed
                // and the form has been closed.
                GC.Collect();
                return;
            }

            // After a break the cursor still points at the file just started, so it is moved on
            // here. With 3 files and 2 slots, slot 0 takes file 0 (cursor 1), slot 1 takes file 1
            // (cursor 2), and the first slot to finish takes file 2 (cursor 3).
            if (currentFileIndex != sourceFileList.Length)
                currentFileIndex++;
        }

        /// <summary>Analysis performed event invocator.</summary>
        private void AnalysisPerformed(ProcessingManager.AnalysisPerformedEventArgs e)
        {
            // get the thread
            byte threadIndex = e.ThreadIndex;

            // Reads the file this slot is working on, as recorded by RunNextAnalyses.
            int fileIndex = fileIndexForThreadIndex[threadIndex];

            // A successful step only updates the progress display, and sets up the next step total
            // when another analysis is queued; saving and freeing the slot are left to
            // AllScheduledAnalysesPerformed.
            if (e.AnalysisResult == ProcessResult.Successful)
            {
                // Update the progress bar
                pbForm.SetSubProgressBar(threadIndex, procMans[threadIndex].BuildAnalysisLabel(), true);

                // No step total is set up when no analysis is left (Unknown).
                if (procMans[threadIndex].GetNextAnalysisType() == AnalysesType.Unknown)
                    return;

                pbForm.SubTaskSetNextJobTotSteps(fileIndex, procMans[threadIndex].GetNextAnalysisType(), procMans[threadIndex].GetNextAnalysisSteps());
                return;
            }

            if (e.AnalysisResult == ProcessResult.UserAborted)
            {
                pbForm.Cursor = Cursors.WaitCursor;
                // Polls every 200 ms until no slot's save thread is alive, so the progress form is
                // closed and this form shown again only after pending writes end.
                while (checkIfAnySaveThreadInProgress()) { Thread.Sleep(200); }
                restToInitialState();
                return;
            }

            // Results other than Successful, UserAborted and UnableToAccomplish are ignored.
            if (e.AnalysisResult != ProcessResult.UnableToAccomplish)
                return;

            sourcePathsWithErrors.Add(sourceFileList[fileIndex]);
            pbForm.SetSubProgressBar(threadIndex, "Error", true);

            pbForm.SubTaskFinished(fileIndex);

            // A failed file frees its slot straight away, skipping the save and the results
            // disposal done in restToInitialState(byte).
            RunNextAnalyses(threadIndex);
        }

        /// <summary>
        /// Builds the output path for the slot's file and starts saving its results on the slot's
        /// save thread; the slot is freed only once the save reports back through saveResult.
        /// </summary>
        private void AllScheduledAnalysesPerformed(ProcessingManager.AllScheduledAnalysesPerformedEventArgs e)
        {
            // get the thread
            byte threadIndex = e.ThreadIndex;

            // Get current file index
            int fileIndex = fileIndexForThreadIndex[threadIndex];

            // We only want to save the results for the last analysis
            if (!e.IsLastAnalysis)
                return;

            var savePath = "";

            // Update the progress bar
            pbForm.SetSubProgressBar(threadIndex, "", "Saving Results...");
            // An empty naming expression reuses the source file name with ".bxr"; otherwise the
            // expression is expanded using the first device's recording info and results.
            string fileNameString =
                this.fileNamingExpression == "" ?
                IOUtilities.GetFileNameFromPath(sourceFileList[fileIndex], false) + ".bxr" :
                CybeNix.Utilities.ParseFileNamingString(this.fileNamingExpression, null, recInfoPerFile[fileIndex][0],
                resultsPerFile[fileIndex][0], ".bxr", new string[0]);

            // Save the file
            savePath =
                this.destinationFolderPath == "" ?
                Path.GetDirectoryName(sourceFileList[fileIndex]) + @"\" + fileNameString :
                this.destinationFolderPath + @"\" + fileNameString;

            // Serial naming passes the path and "000" to GetFirstAvailableNewFileName to choose
            // the name actually written.
            if (this.nameFilesSerially)
                savePath = IOUtilities.GetFirstAvailableNewFileName(savePath, "000");

            // Creating instance
            BxrFile bxrFile = new BxrFile(savePath, resultsPerFile[fileIndex], recInfoPerFile[fileIndex]);

            // Check if we can write to the file
            if (!bxrFile.CanWrite)
            {
                // The message is skipped when "Skip Error Messages" is checked; the failure is
                // still recorded and shows in the final summary.
                if (!skipErrorMessageCheckBox.Checked)
                    MainForm.Instance.ShowMessageForm("Error", "Error while saving",
                        "Unable to save results to the " + savePath + " path.",
                        BWMessageIcon.FatalError);

                // Treated like a failed save, so the file is listed as an error and the slot moves
                // on to the next file.
                saveResult(threadIndex, ProcessResult.UnableToAccomplish);
                return;
            }

            // Handeling the result
            bxrFile.ThreadIndex = threadIndex;
            // The save thread raises this; Invoke moves saveResult onto the UI thread, and nothing
            // happens if the form has already been disposed.
            bxrFile.FinishedToSave += delegate(BxrFile.FinishedToSaveEventArgs ev)
            {
                if (!IsDisposed)
                    Invoke(new MethodInvoker(delegate { saveResult(ev.ThreadIndex, ev.SaveResult); }));
            };

            // Save to BXR
            saveThreads[threadIndex] = new Thread(bxrFile.StartSaving);
            saveThreads[threadIndex].Name = "Save Thread No " + threadIndex;
            saveThreads[threadIndex].Start();
        }

        #endregion
        #region Save Results

        /// <summary>
        /// True while any slot's save thread is still alive; slots that have not saved yet hold
        /// null and count as idle.
        /// </summary>
        private bool checkIfAnySaveThreadInProgress()
        {
            bool isInProgress = false;
            foreach (Thread th in saveThreads)
            {
                if (th != null && th.IsAlive)
                {
                    isInProgress = true;
                    break;
                }
            }

            return isInProgress;
        }

        /// <summary>
        /// Records a failed save against the slot's current file, then frees the slot whatever the
        /// result.
        /// </summary>
        private void saveResult(byte threadIndex, ProcessResult result)
        {
            if (result == ProcessResult.UnableToAccomplish)
                sourcePathsWithErrors.Add(sourceFileList[fileIndexForThreadIndex[threadIndex]]);

            restToInitialState(threadIndex);
        }
        /// <summary>
        /// Frees a slot after its file is done: drops its manager, disposes that file's results,
        /// updates the progress texts and then acts on curProcessStatus.
        /// </summary>
        private void restToInitialState(byte threadIndex)
        {
            procMans[threadIndex] = null;
            int fileIndex = fileIndexForThreadIndex[threadIndex];

            for (int i = 0; i < devicesPerFile[fileIndex].Length; i++)
            {
                MeaResults result = resultsPerFile[fileIndex][i];
                result.Dispose();
            }

            // Set Progress bars
            pbForm.SetSubProgressBar(threadIndex, "Finished", true);
            // The completed count is derived from the cursor and the slot count; with 5 files and
            // 2 slots, the first slot to finish (cursor 2) shows 2 - 2 + 1 = 1, and the next one,
            // after file 2 started (cursor 3), shows 2.
            string overAllMsg = "Overall Progress (" + (currentFileIndex - noOfThreadsToUse + 1) + "/" +
                sourceFileList.Length + " completed" + (sourcePathsWithErrors.Count == 0 ? ")" : "; " +
                sourcePathsWithErrors.Count + "errors)");

            pbForm.SetOverallProgressBarText(overAllMsg);
            pbForm.SubTaskFinished(fileIndex);

            // Running reuses the slot for the next file. Aborted tears the whole batch down.
            // Paused leaves the slot idle; ProcessStatusChangedEventHandler restarts it when the
            // status returns to Running.
            if (curProcessStatus == ProcessStatus.Running)
            {
                RunNextAnalyses(threadIndex);
            }
            else if (curProcessStatus == ProcessStatus.Aborted)
            {
                // If cancled clearup
                restToInitialState();
            }
            else if (curProcessStatus == ProcessStatus.Paused)
            {
                pbForm.SetSubProgressBar(threadIndex, "Paused", true);
            }
        }
        /// <summary>
        /// True when no slot other than threadIndex has a live analysis thread; slots whose thread
        /// is still null count as done.
        /// </summary>
        private bool checkIfAllThreadsDone(byte threadIndex)
        {
            bool allThreadsDone = true;
            for (byte i = 0; i < analysesThread.Length; i++)
            {
                if (i == threadIndex)
                    continue;

                if (analysesThread[i] != null && analysesThread[i].IsAlive)
                {
                    allThreadsDone = false;
                    break;
                }
            }

            return allThreadsDone;
        }
        /// <summary>
        /// Abandons the whole batch: resets the cursor shape, drops all managers, closes the
        /// progress form and shows this form again through the posted Shown setter.
        /// </summary>
        private void restToInitialState()
        {
            Cursor.Current = Cursors.Default;
            procMans = null;
            pbForm.Close();
            Shown = true;
        }

        #endregion
        #region Control Event Handler

        /// <summary>
        /// Closes the form held in Tag, if any, along with this one; Close also disposes all loaded
        /// devices.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            (Tag as Form)?.Close();
            Close();
        }
        /// <summary>
        /// Returns to the form held in Tag; this form is closed and its devices disposed, so a new
        /// BatchForm would have to be built to come back.
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            Close();
            (Tag as Form)?.Show();
        }

        /// <summary>
        /// In shared mode the file list is disabled and has no per-file settings to load, so the
        /// change is ignored.
        /// </summary>
        private void fileListComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // if we are not handling multiple file parmamters
            if (useSameParamsRadioButton.Checked)
                return;

            UpdateTimes();
            RefreshParamsControls();

        }
        /// <summary>
        /// Reloads labels and settings for the newly selected device of the current file.
        /// </summary>
        private void deviceListComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateTimes();
            RefreshParamsControls();
        }

        /// <summary>
        /// Leaving shared mode re-seeds every per-file entry from the shared set and enables
        /// navigation; entering it disables navigation and hides the file labels. Either way the
        /// settings control is reloaded from the newly active parameters.
        /// </summary>
        private void useSameParamsRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!useSameParamsRadioButton.Checked)
            {
                fileListComboBox.Enabled = true;
                currentFileLabel.Visible = true;
                durationLabel.Visible = true;
                deviceNumberLabel.Enabled = true;
                deviceListComboBox.Enabled = true;
                prevButton.Enabled = true;
                nextButton.Enabled = true;

                RefreshPerFileParameterSettings();
                UpdateTimes();
            }
            else
            // All files use the same parameters
            {
                fileListComboBox.Enabled = false;
                currentFileLabel.Visible = false;
                durationLabel.Visible = false;
                deviceNumberLabel.Enabled = false;
                deviceListComboBox.Enabled = false;
                prevButton.Enabled = false;
                nextButton.Enabled = false;
            }

            RefreshParamsControls();
        }

        /// <summary>
        /// Wraps around: with 4 files, Prev on the first selects the last; the selection change
        /// then reloads that file's settings.
        /// </summary>
        private void prevButton_Click(object sender, System.EventArgs e)
        {
            if (fileListComboBox.SelectedIndex == 0)
                fileListComboBox.SelectedIndex = fileListComboBox.Items.Count - 1;
            else
                fileListComboBox.SelectedIndex--;
        }
        /// <summary>
        /// Wraps around: Next on the last file selects the first.
        /// </summary>
        private void nextButton_Click(object sender, System.EventArgs e)
        {
            if (fileListComboBox.SelectedIndex == fileListComboBox.Items.Count - 1)
                fileListComboBox.SelectedIndex = 0;
            else
                fileListComboBox.SelectedIndex++;
        }

        /// <summary>
        /// Sets both perform flags on the settings control; the other parameters keep their current
        /// values.
        /// </summary>
        private void selectAllAnalysesButton_Click(object sender, EventArgs e)
        {
            peakDetectionSettingsControl.PerformArifactDetection = true;
            peakDetectionSettingsControl.PerformSpikeDetection = true;
        }
        private void deselectAllAnalysesButton_Click(object sender, EventArgs e)
        {
            peakDetectionSettingsControl.PerformArifactDetection = false;
            peakDetectionSettingsControl.PerformSpikeDetection = false;
        }

        #endregion

        #region Settings

        /// <summary>
        /// Writes every settings change back into the active parameter object at once, so switching
        /// file, device or mode keeps the edits; the returned object is not needed here.
        /// </summary>
        private void SettingsChangedEventHandler(PeakDetectionSettingsControl.SettingsChangedEventArgs e)
        {
            GetParamsFromUI();
        }
        /// <summary>
        /// Saved straight into user settings, so the choice persists for later batches;
        /// RunNextAnalyses passes the checkbox value to each new ProcessingManager.
        /// </summary>
        private void skipErrorMessageCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UserSettings.Instance.batchSettings.skipErrorMessages = skipErrorMessageCheckBox.Checked;
        }

        #endregion

        /// <summary>
        /// Relays a Running, Paused or Aborted change from the progress form to the managers of all
        /// live analysis threads and records it for slots that finish later.
        /// </summary>
        private void ProcessStatusChangedEventHandler(object sender, ProgressBarForm.ProcessStatusChangedEventArgs e)
        {
            for (byte i = 0; i < analysesThread.Length; i++)
            {
                if (analysesThread[i] == null)
                    continue;

                if (!analysesThread[i].IsAlive)
                    continue;

                var procMan = this.procMans[i];
                var procStatus = e.ProcessStatus;

                // Only slots with a live thread are updated; slots already finished read
                // curProcessStatus in restToInitialState(byte) instead.
                procMan.ProcessStatus = procStatus;
            }

            // Reseting Threads
            curProcessStatus = e.ProcessStatus;

            // On resuming, each slot whose thread has already ended is handed the next file,
            // restarting slots left idle while paused.
            if (curProcessStatus == ProcessStatus.Running)
            {
                for (byte i = 0; i < analysesThread.Length; i++)
                {
                    if (analysesThread[i] == null)
                        continue;

                    // Find dead threads with finished result and start them again
                    if (!analysesThread[i].IsAlive)
                    {
                        RunNextAnalyses(i);
                        continue;
                    }
                }
            }
        }
    }
}
