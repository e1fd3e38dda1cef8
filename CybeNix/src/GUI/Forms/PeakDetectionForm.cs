/*
 * Re-runs the detection analyses on a device control's recording and hands the results back to it.
 * The embedded settings control edits clones of the stored settings. Hand-set noise values arrive
 * through SetSDValues, and OfflineEvaluateManualNoise can compute them from a frame range. Detect
 * writes the settings into the results, then starts a ProcessingManager on a worker thread and
 * shows a modal progress dialog. The manager's events are posted back to the UI thread. They move
 * the progress bar, and they either close everything and raise PeakDetectionAccomplished or report
 * a failure. The Detect handler sets processingManager, progressBarForm and the step counters, and
 * the event handlers read them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.GUI.UserControls;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// Runs artifact and spike detection again on the recording of a device control, with the
    /// settings edited here. The noise (std and mean of each channel) is evaluated by the
    /// detection, or set by hand through the noise form, which browses the recording with the
    /// device control's replay. When the detection is done, PeakDetectionAccomplished carries the
    /// new results, and the device control shows them.
    /// </summary>
    public class PeakDetectionForm : Form
    {
        #region Types

        /// <summary>
        /// Carries the device control's own MeaResults instance, which now holds the new settings
        /// and results.
        /// </summary>
        public class PeakDetectionAccomplishedEventArgs : EventArgs
        {
            private MeaResults meaResults;

            public MeaResults MeaResults { get { return meaResults; } }

            public PeakDetectionAccomplishedEventArgs(MeaResults meaResults)
            {
                this.meaResults = meaResults;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised once, after all scheduled analyses succeed. The constructor subscribes the device
        /// control.
        /// </summary>
        public event EventHandler<PeakDetectionAccomplishedEventArgs> PeakDetectionAccomplished;

        #endregion

        #region Fields

        private DeviceControl deviceControl;
        /// <summary>
        /// Null means the detection evaluates the noise. Otherwise it maps each channel to {std,
        /// mean}.
        /// </summary>
        private Dictionary<ChCoord, float[]> manualNoiseValues;
        private bool isManualNoiseEvalOngoing;
        private ProcessingManager processingManager;
        private ProgressBarForm progressBarForm;
        /// <summary>
        /// Step total reported by CountAnalysisSteps. Zero turns progress updates off.
        /// </summary>
        private int totalSteps;
        /// <summary>
        /// Steps of the analyses already completed, added to the running analysis's count for the
        /// overall bar.
        /// </summary>
        private int doneSteps;
        /// <summary>
        /// Steps per analysis type, used to advance doneSteps when an analysis finishes.
        /// </summary>
        private Dictionary<AnalysesType, int> analysisSteps;

        private PeakDetectionSettingsControl peakDetectionSettingsControl;
        private Label noiseLabel;
        private Button evaluateNoiseButton;
        private Button detectButton;
        private Button closeButton;

        #endregion

        #region Constructors

        public PeakDetectionForm(DeviceControl deviceControl)
        {
            InitializeComponent();
            this.deviceControl = deviceControl;
            PeakDetectionAccomplished += deviceControl.OnPeakDetectionAccomplished;

            // The settings are edited on copies and stored in the results only by Detect.
            ProcessingParameters processingParams = deviceControl.MeaResults.ProcessingParams;
            // Assigned before Initialize, because Initialize raises SettingsChanged and shows the
            // settings.
            peakDetectionSettingsControl.UserCluster = deviceControl.MeaResults.UserClusters;
            peakDetectionSettingsControl.Initialize(deviceControl.MeaRecInfo, deviceControl.Device,
                processingParams.ArtifactDetParams.Clone(), processingParams.SpikeDetParams.Clone());
            // manualNoiseValues is still null here, so the label reads "evaluated" and the
            // noise-update box is enabled.
            ShowUpdatedForm();
        }

        #endregion

        #region Properties

        public RecRepControl RecRepControl
        {
            get { return deviceControl.RecRepControl; }
        }

        /// <summary>
        /// True while the noise form opened from here is shown (this form is hidden meanwhile).
        /// </summary>
        public bool IsManualNoiseEvalOngoing
        {
            get { return isManualNoiseEvalOngoing; }
        }

        /// <summary>
        /// The raw channels spike detection runs on: those chosen in the settings, or all of them.
        /// </summary>
        public ChCoord[] ValidChsForNoiseEval
        {
            get
            {
                ChCoord[] chs = peakDetectionSettingsControl.SpikeDetParams.Chs;
                // A null or empty channel list means no limit. The settings control stores an
                // empty array when every raw channel is chosen.
                return chs == null || chs.Length == 0 ? deviceControl.MeaRecInfo.RawRecChs : chs;
            }
        }

        #endregion

        #region Noise

        /// <summary>
        /// The noise values the detection will use: those set by hand, otherwise those of the
        /// last detection (std and mean in converter steps).
        /// </summary>
        public Dictionary<ChCoord, float[]> GetNoiseValues()
        {
            // Returns the stored dictionary itself, so changes by a caller also change the
            // hand-set values. The empty fallback is not stored.
            if (manualNoiseValues != null)
                return manualNoiseValues;
            return deviceControl.MeaResults.SignalStdAndMean ?? new Dictionary<ChCoord, float[]>();
        }

        /// <summary>
        /// Std and mean of each valid channel over the given frames; a channel whose signal reaches
        /// the converter limits gets zeros, as in the online evaluation.
        /// </summary>
        public Dictionary<ChCoord, float[]> OfflineEvaluateManualNoise(long startFrame, int nFrames)
        {
            ChCoord[] chs = ValidChsForNoiseEval;
            // Row i of data is read as channel chs[i].
            short[][] data = deviceControl.Device.GetRawDigitalData(chs, startFrame, nFrames);

            Dictionary<ChCoord, float[]> noiseValues = new Dictionary<ChCoord, float[]>();
            for (int i = 0; i < chs.Length; i++)
            {
                // Starting at zero means a channel skipped by the range check is stored as {0, 0}.
                double std = 0, mean = 0;
                if (!Functions.ExistOutOfRange(data[i], ConstAlgorithms.MeaRecording.CybeNixMinSignal, ConstAlgorithms.MeaRecording.CybeNixMaxSignal, false, false))
                    Functions.StandardDeviationdAndMean(data[i], out std, out mean);
                // Stored as float, like the values in MeaResults.SignalStdAndMean.
                noiseValues[chs[i]] = new float[] { (float)std, (float)mean };
            }
            return noiseValues;
        }

        /// <summary>
        /// Noise values set by hand: the detection uses them instead of evaluating the noise.
        /// </summary>
        public void SetSDValues(Dictionary<ChCoord, float[]> sdValues)
        {
            // Keeps the reference. Passing null returns to evaluation by the detection.
            manualNoiseValues = sdValues;
            ShowUpdatedForm();
        }

        /// <summary>
        /// Brings the controls in line with the settings and the noise values.
        /// </summary>
        public void ShowUpdatedForm()
        {
            // Example: with values for 12 channels, the update box is disabled and the label reads
            // "Noise: set by hand on 12 channel(s)".
            peakDetectionSettingsControl.NoiseUpdateEnabled = manualNoiseValues == null;
            noiseLabel.Text = manualNoiseValues == null
                ? "Noise: evaluated by the detection"
                : "Noise: set by hand on " + manualNoiseValues.Count + " channel(s)";
        }

        private void evaluateNoiseButton_Click(object sender, EventArgs e)
        {
            // The noise form shows this form again when it closes.
            isManualNoiseEvalOngoing = true;
            // Hiding raises VisibleChanged with Visible false, which leaves the flag set. Only
            // showing the form again clears it.
            Hide();
            RecRepControl.ShowEvaluateNoiseForm(this);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Clears the flag whenever the form becomes visible again, however the noise form
            // ended.
            if (Visible)
                isManualNoiseEvalOngoing = false;
            base.OnVisibleChanged(e);
        }

        #endregion

        #region Detection

        /// <summary>
        /// Builds the analysis list in this order: StdAndMean (only without hand-set noise),
        /// ArtifactDetection (if scheduled), then SpikeDetection. Example: automatic noise with
        /// artifacts on gives all three. Hand-set noise with artifacts off gives SpikeDetection
        /// alone.
        /// </summary>
        private void detectButton_Click(object sender, EventArgs e)
        {
            MeaResults meaResults = deviceControl.MeaResults;
            MeaRecInfo meaRecInfo = deviceControl.MeaRecInfo;
            // Cloned again so edits made in the control after Detect don't reach the stored
            // results.
            ArtifactDetSettings artifactDetParams = peakDetectionSettingsControl.ArtifactDetParams.Clone();
            SpikeDetSettings spikeDetParams = peakDetectionSettingsControl.SpikeDetParams.Clone();
            // Spike detection runs whatever the perform box shows.
            spikeDetParams.IsScheduled = true;
            meaResults.ProcessingParams.ArtifactDetParams = artifactDetParams;
            meaResults.ProcessingParams.SpikeDetParams = spikeDetParams;

            ChCoord[] chs = ValidChsForNoiseEval;
            // With the noise set by hand, the detection runs on the channels that have a value,
            // as the online detection does.
            if (manualNoiseValues != null)
                chs = chs.Where(manualNoiseValues.ContainsKey).ToArray();
            List<AnalysesType> analyses = new List<AnalysesType>();
            Dictionary<AnalysesType, ChCoord[]> chsToAnalyze = new Dictionary<AnalysesType, ChCoord[]>();
            // Automatic artifact detection picks its channels among these, also with manual noise.
            chsToAnalyze[AnalysesType.StdAndMean] = chs;
            if (manualNoiseValues != null)
            {
                // Copies the dictionary, but the float arrays inside are shared with
                // manualNoiseValues.
                meaResults.SignalStdAndMean = new Dictionary<ChCoord, float[]>(manualNoiseValues);
                meaResults.SignalStdAndMeanManual = true;
            }
            else
            {
                analyses.Add(AnalysesType.StdAndMean);
                meaResults.SignalStdAndMeanManual = false;
            }
            if (artifactDetParams.IsScheduled)
                analyses.Add(AnalysesType.ArtifactDetection);
            analyses.Add(AnalysesType.SpikeDetection);
            chsToAnalyze[AnalysesType.SpikeDetection] = chs;

            processingManager = new ProcessingManager(meaResults, meaRecInfo, deviceControl.Device, analyses, chsToAnalyze);
            Dictionary<AnalysesType, int>[] nTasks;
            totalSteps = processingManager.CountAnalysisSteps(out nTasks);
            // Only the first entry of the per-analysis step counts is used.
            analysisSteps = nTasks[0];
            doneSteps = 0;
            processingManager.StepForwardOnAnalysis += processingManager_StepForwardOnAnalysis;
            processingManager.AnalysisPerformed += processingManager_AnalysisPerformed;
            processingManager.AllScheduledAnalysesPerformed += processingManager_AllScheduledAnalysesPerformed;

            // The bar runs from 0 to 1000, so progress is in tenths of a percent.
            progressBarForm = new ProgressBarForm("Spike Detection", 0, 1000, processingManager.BuildAnalysisLabel(), ProgressBarForm.Buttons.Cancel);
            progressBarForm.ProcessStatusChanged += progressBarForm_ProcessStatusChanged;

            // Background thread, so it doesn't keep the process alive after the UI exits.
            Thread analysisThread = new Thread(processingManager.StartAnalysis) { Name = "Peak Detection", IsBackground = true };
            analysisThread.Start();
            // Blocks until the progress dialog closes. Delegates posted by BeginInvoke run in this
            // modal loop.
            progressBarForm.ShowDialog(this);
        }

        private void progressBarForm_ProcessStatusChanged(object sender, ProgressBarForm.ProcessStatusChangedEventArgs e)
        {
            processingManager.ProcessStatus = e.ProcessStatus;
        }

        private void processingManager_StepForwardOnAnalysis(ProcessingManager.StepForwardOnAnalysisEventArgs e)
        {
            // Example: totalSteps 200, doneSteps 50, StepsCompleted 30 gives 1000 × 80 / 200 =
            // 400. The long constant keeps 1000 × steps from overflowing int.
            if (totalSteps > 0)
                progressBarForm.UpdateOverallProgressBar((int)(1000L * (doneSteps + e.StepsCompleted) / totalSteps));
        }

        private void processingManager_AnalysisPerformed(ProcessingManager.AnalysisPerformedEventArgs e)
        {
            // Posted to the UI thread, where doneSteps and the dialog are touched.
            BeginInvoke(new MethodInvoker(delegate
            {
                if (e.AnalysisResult == ProcessResult.Successful)
                {
                    int steps;
                    if (analysisSteps.TryGetValue(e.AnalysisType, out steps))
                        doneSteps += steps;
                    progressBarForm.SetOverallProgressBarText(processingManager.BuildAnalysisLabel());
                    return;
                }

                // Cancelled or failed: the results keep what the finished analyses stored.
                progressBarForm.Close();
                // Closing the dialog returns Detect's ShowDialog call. This form stays open so
                // settings can be changed and Detect pressed again.
                if (e.AnalysisResult != ProcessResult.UserAborted)
                    MessageForm.Show(this, "The spike detection could not be accomplished.", BWMessageIcon.Warning, BWMessageButtons.OK);
            }));
        }

        private void processingManager_AllScheduledAnalysesPerformed(ProcessingManager.AllScheduledAnalysesPerformedEventArgs e)
        {
            // Posted to the UI thread. The handler is copied to a local so it can't become null
            // between the check and the call.
            BeginInvoke(new MethodInvoker(delegate
            {
                progressBarForm.CompleteOverallProgressBar();
                progressBarForm.Close();

                EventHandler<PeakDetectionAccomplishedEventArgs> handler = PeakDetectionAccomplished;
                if (handler != null)
                    handler(this, new PeakDetectionAccomplishedEventArgs(deviceControl.MeaResults));
                // Setting DialogResult closes a form shown as a dialog, and Close covers a form
                // shown modelessly.
                DialogResult = DialogResult.OK;
                Close();
            }));
        }

        #endregion

        #region Layout

        /// <summary>
        /// Detect is the AcceptButton and Close is the CancelButton, so Enter starts detection and
        /// Escape closes the form with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            peakDetectionSettingsControl = new PeakDetectionSettingsControl();
            noiseLabel = new Label();
            evaluateNoiseButton = new Button();
            detectButton = new Button();
            closeButton = new Button();
            SuspendLayout();
            // 
            // peakDetectionSettingsControl
            // 
            peakDetectionSettingsControl.ArtDetManualEnabled = true;
            peakDetectionSettingsControl.Location = new Point(6, 6);
            peakDetectionSettingsControl.Name = "peakDetectionSettingsControl";
            peakDetectionSettingsControl.OnlineMode = false;
            peakDetectionSettingsControl.Size = new Size(440, 200);
            peakDetectionSettingsControl.SpikeDetSubChsSelectionEnabled = true;
            peakDetectionSettingsControl.TabIndex = 0;
            // 
            // noiseLabel
            // 
            noiseLabel.Location = new Point(9, 216);
            noiseLabel.Name = "noiseLabel";
            noiseLabel.Size = new Size(280, 17);
            // 
            // evaluateNoiseButton
            // 
            evaluateNoiseButton.Location = new Point(321, 212);
            evaluateNoiseButton.Name = "evaluateNoiseButton";
            evaluateNoiseButton.Size = new Size(125, 23);
            evaluateNoiseButton.TabIndex = 1;
            evaluateNoiseButton.Text = "Evaluate Noise...";
            evaluateNoiseButton.UseVisualStyleBackColor = true;
            evaluateNoiseButton.Click += evaluateNoiseButton_Click;
            // 
            // detectButton
            // 
            detectButton.Location = new Point(290, 246);
            detectButton.Name = "detectButton";
            detectButton.Size = new Size(75, 23);
            detectButton.TabIndex = 2;
            detectButton.Text = "Detect";
            detectButton.UseVisualStyleBackColor = true;
            detectButton.Click += detectButton_Click;
            // 
            // closeButton
            // 
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Location = new Point(371, 246);
            closeButton.Name = "closeButton";
            closeButton.Size = new Size(75, 23);
            closeButton.TabIndex = 3;
            closeButton.Text = "Close";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // PeakDetectionForm
            // 
            AcceptButton = detectButton;
            CancelButton = closeButton;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(452, 281);
            Controls.Add(peakDetectionSettingsControl);
            Controls.Add(noiseLabel);
            Controls.Add(evaluateNoiseButton);
            Controls.Add(detectButton);
            Controls.Add(closeButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PeakDetectionForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Spike Detection";
            ResumeLayout(false);
        }

        #endregion
    }
}
