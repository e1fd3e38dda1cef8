/*
 * Displays progress of a long operation and passes on the user's Pause, Resume and Cancel
 * requests. Every public update method can be called from any thread. Off the UI thread it
 * re-posts itself with BeginInvoke and returns at once, so form state, including subTasks, is only
 * touched on the UI thread. In batch mode a caller registers each file on a bar with SubTaskSet.
 * For each analysis it then calls SubTaskSetNextJobTotSteps and then SubTaskCompletedSteps, and
 * calls SubTaskFinished at the end; each call redraws the file's bar and the duration-weighted
 * overall bar. The buttons only change processStatus, cancel CancelSource and raise
 * ProcessStatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CybeNix.DataProcessing;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// Shows the progress of a long operation: one overall bar and, for a batch, one bar per
    /// worker slot. The buttons only report the user's request through ProcessStatusChanged (and
    /// CancelSource); the owner of the operation closes the form when it has stopped.
    /// </summary>
    public class ProgressBarForm : Form
    {
        #region Types

        /// <summary>
        /// Which buttons the bottom row shows.
        /// </summary>
        public enum Buttons
        {
            None,
            Cancel,
            /// <summary>
            /// Only changes the cancel button's caption to "Abort"; clicking it runs the same Abort
            /// as Cancel.
            /// </summary>
            AbortRetry
        }

        /// <summary>
        /// Carries the status as it is after the change that raised the event.
        /// </summary>
        public class ProcessStatusChangedEventArgs : EventArgs
        {
            private ProcessStatus processStatus;

            public ProcessStatus ProcessStatus { get { return processStatus; } }

            public ProcessStatusChangedEventArgs(ProcessStatus processStatus)
            {
                this.processStatus = processStatus;
            }
        }

        public delegate void ProcessStatusChangedEventHandler(object sender, ProcessStatusChangedEventArgs e);

        /// <summary>
        /// Progress of one file of a batch: the bar it runs on, the share of each analysis in the
        /// file's progress, and the job running now.
        /// </summary>
        private class SubTask
        {
            /// <summary>
            /// Index into subProgressBars; when it is past the last bar, UpdateSubTask skips the
            /// bar but still updates the overall bar.
            /// </summary>
            public byte BarIndex;
            public Dictionary<AnalysesType, double> Sharing;
            /// <summary>
            /// Fraction of the file reached before the current analysis began; the current job's
            /// progress is added on top of it.
            /// </summary>
            public double DoneFraction;
            /// <summary>
            /// Fraction of the file shown now; it is capped at 1 when drawn and when weighted, so
            /// shares summing above 1 cannot overfill a bar.
            /// </summary>
            public double Fraction;
            public AnalysesType JobType;
            public double JobShare;
            /// <summary>
            /// Steps of the current analysis; while it is zero or less, SubTaskCompletedSteps
            /// ignores step reports.
            /// </summary>
            public int JobTotSteps;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised on the UI thread from the button handlers, with Running, Paused or Aborted.
        /// </summary>
        public event ProcessStatusChangedEventHandler ProcessStatusChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Resolution of the sub bars and of the batch overall bar: a fraction of 0.65 becomes the
        /// bar value 650.
        /// </summary>
        private const int BarMaximum = 1000;

        private Label overallLabel;
        private ProgressBar overallProgressBar;
        private Label elapsedTimeLabel;
        private Label[] subFileLabels;
        private Label[] subAnalysisLabels;
        private ProgressBar[] subProgressBars;
        private Button pauseButton;
        private Button cancelButton;
        private System.Windows.Forms.Timer elapsedTimer;

        /// <summary>
        /// Weight of each file index in the overall bar; when it is null or empty, sub tasks leave
        /// the overall bar alone.
        /// </summary>
        private Dictionary<int, double> filesDuration;
        /// <summary>
        /// Keyed by file index; a file not yet set counts as zero progress in the overall bar.
        /// </summary>
        private Dictionary<int, SubTask> subTasks = new Dictionary<int, SubTask>();
        /// <summary>
        /// Running until the user pauses or aborts; once Aborted, the status never changes again.
        /// </summary>
        private ProcessStatus processStatus = ProcessStatus.Running;
        /// <summary>
        /// Set only when the elapsed time is shown, which is also the only case in which the timer
        /// runs.
        /// </summary>
        private DateTime startTime;

        #endregion

        #region Properties

        /// <summary>
        /// Cancelled when the user presses Cancel (or Abort).
        /// </summary>
        public CancellationTokenSource CancelSource { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Plain form with no buttons and no sub bars, and with an empty label.
        /// </summary>
        public ProgressBarForm(string title, int minimum, int maximum)
            : this(title, minimum, maximum, "", Buttons.None)
        {
        }

        public ProgressBarForm(string title, int minimum, int maximum, string text, Buttons buttons)
        {
            InitializeComponent(title, text, buttons, 0, false, false);
            // These override the BarMaximum set in InitializeComponent, so
            // UpdateOverallProgressBar works in the caller's range.
            overallProgressBar.Minimum = minimum;
            overallProgressBar.Maximum = maximum;
        }

        /// <summary>
        /// Batch form: the overall bar follows the files weighted by their duration
        /// (filesDuration, keyed by file index), and each of the nSubBars bars follows the file
        /// given to it with SubTaskSet.
        /// </summary>
        public ProgressBarForm(string title, string overallText, Buttons buttons, Dictionary<int, double> filesDuration,
            int nSubBars, bool pausable, bool showElapsedTime)
        {
            InitializeComponent(title, overallText, buttons, nSubBars, pausable, showElapsedTime);
            overallProgressBar.Maximum = BarMaximum;
            // Read again on every sub-task update to weight the files.
            this.filesDuration = filesDuration;
        }

        #endregion

        #region Overall Progress

        public void UpdateOverallProgressBar(int value)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { UpdateOverallProgressBar(value); }));
                return;
            }

            // Clamps to the bar's range because ProgressBar.Value throws outside it; for example,
            // 1200 on a 0..1000 bar shows 1000.
            overallProgressBar.Value = Math.Max(overallProgressBar.Minimum, Math.Min(overallProgressBar.Maximum, value));
        }

        public void CompleteOverallProgressBar()
        {
            // Reads the current Maximum, so the bar fills whether it uses the caller's range or
            // BarMaximum.
            UpdateOverallProgressBar(overallProgressBar.Maximum);
        }

        public void SetOverallProgressBarText(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { SetOverallProgressBarText(text); }));
                return;
            }

            overallLabel.Text = text;
        }

        #endregion

        #region Sub Progress

        /// <summary>
        /// Sets both labels of a sub bar: the file line and the analysis line.
        /// </summary>
        public void SetSubProgressBar(byte index, string fileText, string analysisText)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { SetSubProgressBar(index, fileText, analysisText); }));
                return;
            }

            // index must be below the number of sub bars the form was built with.
            subFileLabels[index].Text = fileText;
            subAnalysisLabels[index].Text = analysisText;
        }

        /// <summary>
        /// Sets the analysis line of a sub bar; the file line is kept when keepFileText is true and
        /// cleared otherwise.
        /// </summary>
        public void SetSubProgressBar(byte index, string analysisText, bool keepFileText)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { SetSubProgressBar(index, analysisText, keepFileText); }));
                return;
            }

            if (!keepFileText)
                subFileLabels[index].Text = "";
            subAnalysisLabels[index].Text = analysisText;
        }

        /// <summary>
        /// Starts following a file on the given bar. sharing gives the part of the file's progress
        /// each analysis takes; an analysis it lacks fills the bar on its own.
        /// </summary>
        public void SubTaskSet(int fileIndex, byte barIndex, Dictionary<AnalysesType, double> sharing)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { SubTaskSet(fileIndex, barIndex, sharing); }));
                return;
            }

            // Replaces any earlier entry for the file and starts it at fraction 0 with no job; a
            // null sharing means every analysis fills the bar alone.
            subTasks[fileIndex] = new SubTask { BarIndex = barIndex, Sharing = sharing ?? new Dictionary<AnalysesType, double>() };
            UpdateSubTask(fileIndex);
        }

        /// <summary>
        /// The file moves on to its next analysis, which takes totSteps steps.
        /// </summary>
        public void SubTaskSetNextJobTotSteps(int fileIndex, AnalysesType nextType, int totSteps)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { SubTaskSetNextJobTotSteps(fileIndex, nextType, totSteps); }));
                return;
            }

            SubTask subTask;
            if (!subTasks.TryGetValue(fileIndex, out subTask))
                return;

            double share;
            // With sharing {A: 0.3, B: 0.7}, once A has brought Fraction to 0.3, B starts from
            // DoneFraction 0.3. Half of B then gives 0.3 + 0.7 × 0.5 = 0.65.
            if (subTask.Sharing.TryGetValue(nextType, out share))
            {
                subTask.DoneFraction = subTask.Fraction;
            }
            else
            {
                // An analysis missing from sharing restarts the bar from 0 and spans all of it.
                subTask.DoneFraction = 0;
                share = 1;
            }
            subTask.JobType = nextType;
            subTask.JobShare = share;
            subTask.JobTotSteps = totSteps;
            // Resets the shown fraction to the start of the new job.
            subTask.Fraction = subTask.DoneFraction;
            UpdateSubTask(fileIndex);
        }

        public void SubTaskCompletedSteps(int fileIndex, AnalysesType analysisType, int stepsCompleted)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { SubTaskCompletedSteps(fileIndex, analysisType, stepsCompleted); }));
                return;
            }

            SubTask subTask;
            // Unknown files and jobs without a step count are ignored, which also avoids dividing
            // by zero.
            if (!subTasks.TryGetValue(fileIndex, out subTask) || subTask.JobTotSteps <= 0)
                return;

            // Capped so over-reported steps cannot pass the job's share; for example, 12 of 10
            // steps counts as 1.
            double jobFraction = Math.Min(1.0, (double)stepsCompleted / subTask.JobTotSteps);
            subTask.Fraction = subTask.DoneFraction + subTask.JobShare * jobFraction;
            UpdateSubTask(fileIndex);
        }

        public void SubTaskFinished(int fileIndex)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { SubTaskFinished(fileIndex); }));
                return;
            }

            SubTask subTask;
            if (!subTasks.TryGetValue(fileIndex, out subTask))
                return;

            // Forces the file to full, whatever the shares add up to.
            subTask.DoneFraction = 1;
            subTask.Fraction = 1;
            UpdateSubTask(fileIndex);
        }

        /// <summary>
        /// Shows the file's fraction on its bar and the duration-weighted fraction of all the files
        /// on the overall bar.
        /// </summary>
        private void UpdateSubTask(int fileIndex)
        {
            // Callers store the entry before calling, so the indexer finds it.
            SubTask subTask = subTasks[fileIndex];
            if (subTask.BarIndex < subProgressBars.Length)
                subProgressBars[subTask.BarIndex].Value = (int)Math.Min(BarMaximum, subTask.Fraction * BarMaximum);

            // Forms built without file durations leave the overall bar under the caller's control.
            if (filesDuration == null || filesDuration.Count == 0)
                return;

            double total = 0, done = 0;
            // With durations {0: 10, 1: 30}, file 0 at 1.0 and file 1 at 0.5 give done = 10 + 15 =
            // 25 of a total of 40, so the bar shows 625.
            foreach (KeyValuePair<int, double> file in filesDuration)
            {
                total += file.Value;
                SubTask fileTask;
                if (subTasks.TryGetValue(file.Key, out fileTask))
                    done += file.Value * Math.Min(1.0, fileTask.Fraction);
            }
            // All-zero durations leave the overall bar unchanged instead of dividing by zero.
            if (total > 0)
                UpdateOverallProgressBar((int)(done / total * BarMaximum));
        }

        #endregion

        #region Buttons

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Abort();
        }

        private void pauseButton_Click(object sender, EventArgs e)
        {
            // Pause is ignored after Abort, so the status cannot leave Aborted.
            if (processStatus == ProcessStatus.Aborted)
                return;

            processStatus = processStatus == ProcessStatus.Paused ? ProcessStatus.Running : ProcessStatus.Paused;
            pauseButton.Text = processStatus == ProcessStatus.Paused ? "Resume" : "Pause";
            OnProcessStatusChanged();
        }

        /// <summary>
        /// Acts at most once: later calls return early, and the disabled buttons block further
        /// clicks anyway.
        /// </summary>
        private void Abort()
        {
            if (processStatus == ProcessStatus.Aborted)
                return;

            processStatus = ProcessStatus.Aborted;
            cancelButton.Enabled = false;
            pauseButton.Enabled = false;
            cancelButton.Text = "Cancelling...";
            // Cancellation is requested before listeners are told, so a handler already sees the
            // token cancelled.
            if (CancelSource != null)
                CancelSource.Cancel();
            OnProcessStatusChanged();
        }

        private void OnProcessStatusChanged()
        {
            // Copied to a local so a handler removed in the meantime cannot turn it null between
            // the check and the call.
            ProcessStatusChangedEventHandler handler = ProcessStatusChanged;
            if (handler != null)
                handler(this, new ProcessStatusChangedEventArgs(processStatus));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The timer is created in every case, even when it was never started, so it needs no
            // check here.
            elapsedTimer.Stop();
            base.OnFormClosed(e);
        }

        private void elapsedTimer_Tick(object sender, EventArgs e)
        {
            // Time since startTime by the local clock, refreshed once a second.
            elapsedTimeLabel.Text = "Elapsed Time: " + GuiUtilities.GetDurationString(DateTime.Now - startTime);
        }

        #endregion

        #region Layout

        /// <summary>
        /// Stacks the controls top to bottom, advancing y by each control's height plus a gap, and
        /// sizes the client area to the final y. With no elapsed label, no sub bars and no buttons,
        /// y ends at 12 + 17 + 3 + 20 + 6 = 58. Each sub bar adds 17 + 17 + 3 + 14 + 8 = 59, and a
        /// visible button row adds 23 + 12 = 35. The elapsed label is added only when shown, while
        /// both buttons are always added, right-aligned with Pause to the left of Cancel.
        /// </summary>
        private void InitializeComponent(string title, string text, Buttons buttons, int nSubBars, bool pausable, bool showElapsedTime)
        {
            const int margin = 12, width = 400;
            int y = margin;

            SuspendLayout();

            overallLabel = new Label { AutoSize = false, Location = new Point(margin, y), Size = new Size(width, 17), Text = text };
            y += overallLabel.Height + 3;
            overallProgressBar = new ProgressBar { Location = new Point(margin, y), Size = new Size(width, 20), Maximum = BarMaximum };
            y += overallProgressBar.Height + 6;
            Controls.Add(overallLabel);
            Controls.Add(overallProgressBar);

            elapsedTimeLabel = new Label { AutoSize = false, Location = new Point(margin, y), Size = new Size(width, 17), Visible = showElapsedTime };
            elapsedTimer = new System.Windows.Forms.Timer { Interval = 1000 };
            elapsedTimer.Tick += elapsedTimer_Tick;
            if (showElapsedTime)
            {
                Controls.Add(elapsedTimeLabel);
                y += elapsedTimeLabel.Height + 6;
                startTime = DateTime.Now;
                elapsedTimer.Start();
            }

            subFileLabels = new Label[nSubBars];
            subAnalysisLabels = new Label[nSubBars];
            subProgressBars = new ProgressBar[nSubBars];
            for (int i = 0; i < nSubBars; i++)
            {
                subFileLabels[i] = new Label { AutoSize = false, AutoEllipsis = true, Location = new Point(margin, y), Size = new Size(width, 17) };
                y += subFileLabels[i].Height;
                subAnalysisLabels[i] = new Label { AutoSize = false, AutoEllipsis = true, Location = new Point(margin, y), Size = new Size(width, 17), ForeColor = Color.DimGray };
                y += subAnalysisLabels[i].Height + 3;
                subProgressBars[i] = new ProgressBar { Location = new Point(margin, y), Size = new Size(width, 14), Maximum = BarMaximum };
                y += subProgressBars[i].Height + 8;
                Controls.Add(subFileLabels[i]);
                Controls.Add(subAnalysisLabels[i]);
                Controls.Add(subProgressBars[i]);
            }

            cancelButton = new Button { Size = new Size(90, 23), Text = buttons == Buttons.AbortRetry ? "Abort" : "Cancel", Visible = buttons != Buttons.None };
            cancelButton.Location = new Point(margin + width - cancelButton.Width, y);
            cancelButton.Click += cancelButton_Click;
            pauseButton = new Button { Size = new Size(90, 23), Text = "Pause", Visible = pausable };
            pauseButton.Location = new Point(cancelButton.Left - pauseButton.Width - 6, y);
            pauseButton.Click += pauseButton_Click;
            Controls.Add(cancelButton);
            Controls.Add(pauseButton);
            if (cancelButton.Visible || pauseButton.Visible)
                y += cancelButton.Height + margin;

            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(width + 2 * margin, y);
            // The operation is stopped with the buttons only: the owner closes the form when it
            // has finished, cancelled or failed.
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProgressBarForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = title;
            ResumeLayout(false);
        }

        #endregion
    }
}
