/*
 * Drives the replay view of a recorded raw stream and prepares the same page for live recording. A
 * background loop calls MoveStream at a fixed delay while isReplaying is set, and it pauses
 * stepping while the isDraggingFrameSlider flag is set. The frame slider's mouse handlers map the
 * pointer to a frame, and PlotAllDataReplayer reads a window of raw samples centred on that frame,
 * fills the chip image with variance or potential values, and draws the traces.
 * ApplyVisualizationStatus switches the dock window and button states between the two replayer
 * states and the full view. InitializeForRecording must succeed before online use: it builds the
 * recording info, device, axes and graphs handler, hooks camera and acquisition-controller events,
 * and applies default acquisition settings.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Media;
using System.Threading;

using TD.SandDock;

using CybeNix.Common;
using CybeNix.Acquisition;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.Configurations;
using CybeNix.Diagnostic;
using CybeNix.GUI.Controls;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// Represents a control that can be used to control the <see cref="RecRepControl"/> page.
    /// Encapsulates all raw data recording and visualization functionality.
    /// </summary>
    public partial class RecRepControl : AnalysisControlBase, IDisposable
    {
        #region Private Members

        /// <summary>
        /// Permanent reader.
        /// </summary>
        private void ReplayLoop()
        {
            // isReplaying is only read once per pass, so clearing it elsewhere stops the loop
            // after the current step and at most one sleep.
            while (isReplaying)
            {
                // Stepping pauses while isDraggingFrameSlider is set, which happens while the frame slider is
                // being dragged. The loop keeps sleeping, so the pause does not busy-spin.
                if (!isDraggingFrameSlider)
                {
                    // The Shift state is polled on every pass, so pressing or releasing Shift
                    // changes MoveStream's second argument from the next step on; the first
                    // argument is false either way.
                    if (Keyboard.GetKeyState(System.Windows.Forms.Keys.ShiftKey).IsPressed)
                        this.MoveStream(false, true);
                    else
                        this.MoveStream(false, false);
                }

                // The fixed sleep sets the pace: with replayDelayMs at 20, there are at most about
                // 50 steps per second, fewer when MoveStream itself takes time.
                Thread.Sleep(replayDelayMs);
            }
        }

        /// <summary>
        /// Plots all recording data.
        /// </summary>
        public void PlotAllDataReplayer()
        {
            // Uses the control's own device and the slider's current value as the frame to centre
            // on.
            PlotAllDataReplayer(device, (long)frameTrackBar.Value);
        }

        /// <summary>
        /// Plots all recording data.
        /// </summary>
        public void PlotAllDataReplayer(Device device, long frameNumber)
        {
            // With no raw stream nothing is read or drawn, and lastFrameNumber, the time display
            // and the chip image keep their previous state.
            if (!device.ExistRawStream)
                return;

            ChCoord[] channels = this.DeviceImage.GetSelectedChannelCoords();
            double fs = device.MeaRecInfo.SamplingRate;
            long nFrames = device.MeaRecInfo.NRecFrames;

            // The window length in frames is the displayed interval in milliseconds converted with
            // the sampling rate, plus one, truncated by the cast; for example 10000 Hz and 100 ms
            // give 1000 + 1 = 1001 frames.
            long nFramesForward = (long)(fs *
                    UserSettings.Instance.rrdSettings.rawDisplayedInterval / 1000d) + 1;

            // A frame past the recording is moved to the last frame, so both the window and the
            // time display refer to an existing frame.
            if (frameNumber >= nFrames)
                frameNumber = nFrames - 1;

            // The clamped frame is stored, not the requested one.
            lastFrameNumber = frameNumber;

            // Half the window lies before the frame, using integer division (1001 / 2 = 500); near
            // the start the beginning is held at 0, so frame 200 gives a window starting at 0
            // instead of -300.
            long begNumFrames = frameNumber - nFramesForward / 2;
            if (begNumFrames < 0)
                begNumFrames = 0;

            // The end is the frame plus half a window, so frame 3000 with a 1001-frame window ends
            // at 3500.
            long endNumFrames = frameNumber + nFramesForward / 2;
            if (endNumFrames > nFrames + nFramesForward / 2)
                endNumFrames = nFrames + nFramesForward / 2;

            // The length is recomputed from the clamped bounds: frame 200 gives 0..700, so 701
            // frames, while frame 3000 gives 2500..3500, so 1001 frames.
            nFramesForward = endNumFrames - begNumFrames + 1;

            // This is the frame's offset inside the window, which DrawRawTrace receives: 200 for
            // frame 200 (window from 0) and 500 for frame 3000 (window from 2500).
            int actualFrameIndex = (int)(frameNumber - begNumFrames);
            if (frameNumber + actualFrameIndex > endNumFrames)
                actualFrameIndex = (int)(endNumFrames - frameNumber);

            // Get the raw data
            double[][] rawData = device.GetRawAnalogData(channels, begNumFrames, nFramesForward + 1);

            // Get the displayed data
            double[][] displayedData;
            // The chip image shows one value per channel, chosen by the user setting; only the two
            // cases below produce data.
            switch (UserSettings.Instance.rrdSettings.deviceImageDisplayedValue)
            {
                case DeviceImageDisplayedValue.Variation:
                    // The variance bin is set in milliseconds and converted to frames through
                    // recordingInfo; the gain and the lower Y-axis bound are passed along.
                    displayedData = device.GetVariance(
                        frameNumber,
                        (int)recordingInfo.MsToFrames(
                            UserSettings.Instance.rrdSettings.varianceBin),
                        UserSettings.Instance.rrdSettings.varianceGain,
                        axisConfiguration.YAxisLowVal, true);

                    // Both modes scale the chip image to the same Y-axis limits used for the
                    // traces.
                    DeviceImage.MinimumDisplayedValue = axisConfiguration.YAxisLowVal;
                    DeviceImage.MaximumDisplayedValue = axisConfiguration.YAxisHighVal;
                    break;

                case DeviceImageDisplayedValue.Potential:
                    // Potential uses the recomputed window length, so it covers fewer frames near
                    // the start of the recording.
                    displayedData = device.GetPotential(frameNumber, (int)nFramesForward);

                    DeviceImage.MinimumDisplayedValue = axisConfiguration.YAxisLowVal;
                    DeviceImage.MaximumDisplayedValue = axisConfiguration.YAxisHighVal;
                    break;

                // Any other setting passes null to SetDisplayedValues.
                default:
                    displayedData = null;
                    break;
            }

            // Holds the x and y arrays that DrawRawTrace plots.
            DisplayedData dd = new DisplayedData();

            // Assuming that all analog streams have the same length
            if (rawData.Length > 0)
            {
                // The x values are absolute frame numbers, beg + i (for a window from 2500: 2500,
                // 2501, ...), and their count comes from the first channel.
                dd.x = new double[rawData[0].Length];
                // Each y row is the same array reference returned for that channel, not a copy;
                // with no channels, x is empty and y is never assigned.
                dd.y = new double[rawData.Length][];

                // Setup the x axis
                for (int i = 0; i < rawData[0].Length; i++)
                    dd.x[i] = begNumFrames + i;

                // Setup the y axis
                for (int ch = 0; ch < rawData.Length; ch++)
                    dd.y[ch] = rawData[ch];
            }
            else
                dd.x = new double[0];

            // The time is the clamped frame divided by the sampling rate, so frame 25000 at 10000
            // Hz gives 2.5 s, and it is stored in currentTimeSeconds.
            currentTimeSeconds = (float)((frameNumber) / (device.MeaRecInfo.SamplingRate));
                
            // The time display and the chip image are updated before the traces are drawn.
            this.UpdateTimeDisplay(currentTimeSeconds);
            this.DeviceImage.SetDisplayedValues(displayedData);

            // Finally draw...
            this.DrawRawTrace(dd, channels, actualFrameIndex);
        }

        /// <summary>
        /// Sets the stored status, refreshes the command capabilities, and then sets the dock
        /// window and button states for that status.
        /// </summary>
        internal void ApplyVisualizationStatus(RawVisualizationStatus value)
        {
            rawVisualizationStatus = value;

            // The capabilities are pushed after the field is set and before the buttons change.
            CommandsControl.Instance.SetCapabilities(GetCapabilities());

            // Status values other than the three cases below only update the field and the
            // capabilities.
            switch (value)
            {
                // While replaying the stop and zoom-mode buttons are enabled, and play and
                // playback mode are disabled.
                case RawVisualizationStatus.ReplayerOn:
                {
                    this.recRepDockWindow.Open();
                    playButton.Enabled = false;
                    stopSplitButton.Enabled = true;
                    pauseButton.Enabled = false;
                    stopButton.Enabled = true;
                    // The settings panel is in rec/rep mode in both replayer states and leaves it
                    // only in the full view.
                    SettingsControl.Instance.RrdPanel.RecRepMode = true;
                }
                break;
                // Replayer open but not playing: play is enabled, the stop split button and pause
                // are disabled, and stop stays enabled.
                case RawVisualizationStatus.ReplayerOff:
                {
                    this.recRepDockWindow.Open();
                    playButton.Enabled = true;
                    stopSplitButton.Enabled = false;
                    pauseButton.Enabled = false;
                    stopButton.Enabled = true;
                    SettingsControl.Instance.RrdPanel.RecRepMode = true;
                }
                break;
                // The full view closes the replay window and disables every button except
                // playback mode.
                case RawVisualizationStatus.FullView:
                {
                    this.recRepDockWindow.Close();
                    playButton.Enabled = false;
                    stopSplitButton.Enabled = false;
                    pauseButton.Enabled = true;
                    stopButton.Enabled = false;
                    SettingsControl.Instance.RrdPanel.RecRepMode = false;
                }
                break;
            }
        }

        /// <summary>
        /// Switches the graphs handler to rec/rep mode and shows the replayer in its idle state;
        /// Tag must hold a DeviceControl, or the cast throws.
        /// </summary>
        private void OnPlaybackModeClicked(object sender, SplitButton.ClickEventArgs e)
        {
            graphsHandler.RecRepMode = true;
            ApplyVisualizationStatus(RawVisualizationStatus.ReplayerOff);

            ((DeviceControl)Tag).RecRepControl.Redraw();
        }

        /// <summary>
        /// Turning off rec/rep mode and stopping replay both happen before the status changes to
        /// the full view and the page is redrawn.
        /// </summary>
        private void OnZoomModeClicked(object sender, SplitButton.ClickEventArgs e)
        {
            graphsHandler.RecRepMode = false;
            // Replay is stopped before switching to the full view and redrawing.
            StopReplaying();
            ApplyVisualizationStatus(RawVisualizationStatus.FullView);
            
            ((DeviceControl)Tag).RecRepControl.Redraw();
        }

        /// <summary>
        /// The tooltip shows the slider's frame as time (for example, 15000 at 10000 Hz gives 1.5),
        /// then the plot is redrawn, and only after that is lastSliderValue stored.
        /// </summary>
        private void OnFrameSliderChanged(object sender, System.EventArgs e)
        {
            float time = frameTrackBar.Value / (float)device.MeaRecInfo.SamplingRate; // in seconds
            string text = Common.Utilities.GetValueString(time) + " s";

            toolTip.SetToolTip(this.frameTrackBar, text);

            PlotAllDataReplayer(this.device, (long)this.frameTrackBar.Value);

            lastSliderValue = this.frameTrackBar.Value;
        }

        /// <summary>
        /// toolTip is assigned in InitializeForRecording; the null check covers a leave event that
        /// comes before then.
        /// </summary>
        private void OnFrameSliderLeave(object sender, System.EventArgs e)
        {
            if (toolTip != null)
                toolTip.Hide(frameTrackBar);
        }

        /// <summary>
        /// The pressed point is applied at once, so a click jumps the slider straight to that
        /// position.
        /// </summary>
        private void OnFrameSliderMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Setting isDraggingFrameSlider pauses ReplayLoop's stepping while the user drags, and it lets
            // MouseMove keep following the pointer until MouseUp clears it.
            isDraggingFrameSlider = true;

            // The pointer x is mapped linearly onto Minimum..Maximum with a 12-pixel inset on each
            // side; for example, Minimum 0, Maximum 1000 and Width 224 give 200 usable pixels, and
            // e.X 112 maps to 500.
            int newValue = (int)((double)frameTrackBar.Minimum + (double)
                (e.X - 12) * ((double)frameTrackBar.Maximum - (double)frameTrackBar.Minimum) /
                (double)(frameTrackBar.Width - 2.0 * 12.0));

            // Clicks inside the insets map outside the range and are clamped, so e.X 5 gives
            // Minimum.
            if (newValue < frameTrackBar.Minimum) newValue = frameTrackBar.Minimum;
            if (newValue > frameTrackBar.Maximum) newValue = frameTrackBar.Maximum;

            frameTrackBar.Value = newValue;
        }

        private void OnFrameSliderMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Clearing the flag lets ReplayLoop step again and makes later mouse moves ignored.
            isDraggingFrameSlider = false;
        }

        private void OnFrameSliderMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Moves are ignored unless the press started on the slider, so hovering never changes
            // the frame.
            if (!isDraggingFrameSlider) return;

            // Uses the same 12-pixel inset mapping and clamping as the mouse-down handler.
            int newValue = (int)((double)frameTrackBar.Minimum + (double)
                (e.X - 12) * ((double)frameTrackBar.Maximum - (double)frameTrackBar.Minimum) /
                (double)(frameTrackBar.Width - 2.0 * 12.0));

            if (newValue < frameTrackBar.Minimum) newValue = frameTrackBar.Minimum;
            if (newValue > frameTrackBar.Maximum) newValue = frameTrackBar.Maximum;

            frameTrackBar.Value = newValue;
        }

        private void OnSpeedSliderChanged(object sender, EventArgs e)
        {
            UpdateSpeedTooltip();
        }

        /// <summary>
        /// Values strictly between -20 and 20 snap to 0: 15 and -19 become 0, while 20 and -20
        /// stay.
        /// </summary>
        private void SnapSpeedSlider(object sender, EventArgs e)
        {
            int snapRange = 20;

            if (speedTrackBar.Value > -snapRange && speedTrackBar.Value < snapRange)
                speedTrackBar.Value = 0;
        }

        private void OnSpeedSliderLeave(object sender, EventArgs e)
        {
            // Only hides the tooltip; it does not reset the value or the tooltip text.
            toolTip.Hide(speedTrackBar);
        }

        /// <summary>
        /// Builds a format string whose decimal count grows as the slider goes negative, then shows
        /// either the factor or the by-frames text.
        /// </summary>
        private void UpdateSpeedTooltip()
        {
            double baseValue = PlaybackSpeedFactor;
            string basePower = "0.";
            // The loop runs while i is less than 1 - value/100: value 0 gives one zero ("0.0"),
            // -100 gives "0.00", -150 gives "0.000", and 100 or more gives no zeros.
            for (int i = 0; i < 1 - speedTrackBar.Value / 100.0; i++)
            {
                basePower += "0";
            }
            // A factor of exactly -1 is shown as stepping by frames rather than as a multiplier.
            if (baseValue == -1d)
            {
                toolTip.SetToolTip(this.speedTrackBar, "by frames");
            }
            else
            {
                toolTip.SetToolTip(this.speedTrackBar, baseValue.ToString(basePower) + "x");
            }
        }

        /// <summary>
        /// Lays out the replay bar from the dock window width: under 200 px the sliders and check
        /// box are left as they are, from 200 to 499 px the speed slider takes a third of the free
        /// width, and from 500 px it is fixed at 100 px.
        /// </summary>
        private void LayoutControls(object sender, System.EventArgs e)
        {
            const int hdist = 6;

            if (recRepDockWindow.Width < 500)
            {
                if (recRepDockWindow.Width >= 200)
                {
                    // Free width is measured from the stop button's right edge minus two gaps; for
                    // example, width 400 and stop right edge 100 give 288, so the speed slider
                    // becomes 96 px wide.
                    int w = recRepDockWindow.Width - stopButton.Right - 2 * hdist;

                    speedTrackBar.Size = new Size(w / 3, 45);
                    speedLabel.Location = new Point(
                       speedTrackBar.Left + speedTrackBar.Width / 2 - speedLabel.Width / 2,
                       speedLabel.Top);

                    frameTrackBar.Location = new Point(speedTrackBar.Right + hdist, speedTrackBar.Top);
                    // The frame slider fills what remains after the speed slider, the loop check
                    // box and three 6-pixel gaps.
                    frameTrackBar.Size = new Size(recRepDockWindow.Width - speedTrackBar.Right - loopCheckBox.Width - 3 * hdist, 45);

                    loopCheckBox.Location = new Point(frameTrackBar.Right + hdist, frameTrackBar.Top + 12);
                }
            }
            else
            {
                // The speed slider and its label are only touched when the width is not already
                // 100 px.
                if (speedTrackBar.Width != 100)
                {
                    speedTrackBar.Size = new Size(100, 45);
                    speedLabel.Location = new Point(
                       speedTrackBar.Left + speedTrackBar.Width / 2 - speedLabel.Width / 2,
                       speedLabel.Top);
                }

                frameTrackBar.Location = new Point(speedTrackBar.Right + hdist, speedTrackBar.Top);
                frameTrackBar.Size = new Size(recRepDockWindow.Width - speedTrackBar.Right - loopCheckBox.Width - 3 * hdist, 45);

                loopCheckBox.Location = new Point(frameTrackBar.Right + hdist, frameTrackBar.Top + 12);
            }

            // The stream labels are placed at every width, even under 200 px: start is 6 px inside
            // the frame slider's left edge, end is 6 px inside its right edge, and position is
            // centred.
            dataStreamStartLabel.Location = new Point(
               frameTrackBar.Left + 6,
               dataStreamStartLabel.Top);

            dataStreamEndLabel.Location = new Point(
               frameTrackBar.Right - 6 - dataStreamEndLabel.Width,
               dataStreamEndLabel.Top);

            dataStreamPositionLabel.Location = new Point(
               frameTrackBar.Left + frameTrackBar.Width / 2 - dataStreamPositionLabel.Width / 2, dataStreamPositionLabel.Top);
        }

        #endregion

        #region GUI event Handlers

        /// <summary>
        /// Handles the BioCAM status change.
        /// </summary>
        /// <param name="sender">Object sending the method.</param>
        /// <param name="e">Arguments of the method.</param>
        private void OnBioCamStatusChanged(object sender, BioCamStatusChangedEventArgs e)
        {
            // The event arguments are not used; the current status is read from AcqController.
            InvokeAcqStatusUpdate(AcqController.AcqStatus);
        }

        /// <summary>
        /// Handles the closedLoopStatusChanged.
        /// </summary>
        /// <param name="sender">Object sending the method.</param>
        /// <param name="e">Arguments of the method.</param>
        private void OnClosedLoopStatusChanged(object sender, ClosedLoopStatusChangedEventArgs e)
        {
            InvokeClosedLoopStatusUpdate(e.Status);
        }

        /// <summary>
        /// Runs once the control's window handle exists, after the base handling.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // The current acquisition status is pushed only for online mode in a 64-bit process,
            // the same condition under which the camera is set up.
            if (userMode == UserControlModes.Online
                && Environment.Is64BitProcess)
                InvokeAcqStatusUpdate(AcqController.AcqStatus);
        }

        /// <summary>
        /// Creates and shows the progress bar for acquisition board update status.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUpdatingSettingsProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // The progress form is created on the first report and reused until a report of 100 or
            // more, which closes it and clears the field so the next update sequence makes a new
            // form.
            if (progressBarForm == null)
            {
                progressBarForm = new Forms.ProgressBarForm(
                    "Updating Acquisition Board. Please wait", 0, 100) { TopMost = true };

                progressBarForm.Show(Forms.MainForm.Instance);

                // DoEvents processes pending messages so the form can show and repaint during the
                // update.
                Application.DoEvents();
            }

            // A first report already at 100 creates the form and then closes it at once.
            if (e.ProgressPercentage >= 100)
            {
                progressBarForm.Close();
                progressBarForm = null;
            }
            else
            {
                progressBarForm.UpdateOverallProgressBar(e.ProgressPercentage);

                Application.DoEvents();
            }
        }

        private void OnAcqBufferCritical(object sender, EventArgs e)
        {
            // The critical-buffer warning is only shown while no acquisition loss has been
            // counted; after the first loss the error-count label is kept.
            if (acquisitionErrorCount == 0)
            {
                BottomToolStripManager.Instance.ShowLabel("Acquisition buffer level critical!",
                    true, false);
            }
        }

        private void OnDataAcquisitionLoss(object sender, EventArgs e)
        {
            // Losses are only counted and reported while one of the three play-and-record statuses
            // is active; at other times they are ignored.
            if (AcqController.AcqStatus == AcqStatus.PlayRecRawSpikes
                || AcqController.AcqStatus == AcqStatus.PlayRecRaw
                || AcqController.AcqStatus == AcqStatus.PlayRecSpikes)
            {
                SystemSounds.Hand.Play();
                // The pre-increment makes the first reported loss read 1; the count is never reset
                // here.
                BottomToolStripManager.Instance.ShowLabel("Acquisition errors: " +
                    ++acquisitionErrorCount, false);
            }
        }

        private void OnDataAcquisitionError(object sender, EventArgs e)
        {
            // Only shows a fatal message; acquisition state is not changed here.
            Forms.MainForm.Instance.ShowMessageForm("Error",
                "Acquisition error",
                "Unrecoverable acquisition error.",
                BWMessageIcon.FatalError);
        }

        #endregion

        #region Public members

        /// <summary>
        /// Returns false when no usable board is found, when applying the default acquisition
        /// settings fails, or when any step throws; only full success sets Instance and
        /// initialized.
        /// </summary>
        public bool InitializeForRecording()
        {
            try
            {
                // Starts from an uninitialized board state in online mode, with no selected
                // channel coordinates.
                this.acquisitionStatus = AcquisitionStatus.AcqBoardUninitialized;
                this.userMode = UserControlModes.Online;

                channelCoords = new ChCoord[0];

                // Without a license, the spike and raw-plus-spike recording items are disabled.
                if (!BWApp.IsLicensed)
                {
                    recSplitButton.Items["spikes"].Enabled = false;
                    recSplitButton.Items["rawspikes"].Enabled = false;
                }

                // A tooltip is shown at once and hidden after one second.
                toolTip = new ToolTip();
                toolTip.AutoPopDelay = 1000;
                toolTip.InitialDelay = 0;
                toolTip.ReshowDelay = 1000;

                this.pauseButton.Visible = false;
                this.stopButton.Visible = false;

                this.recRepDockWindow.Close();
                this.protocolDockWindow.Close();

                toolTip.SetToolTip(this.waitPictureBox, "Computing the standard deviation of the noise...");

                // The recording info covers the full channel array of the chip as a single group,
                // and the destination path and duration come from user settings.
                ChCoord[] chCoords = Devices.ApsMeaChipInfo.CreateFullChsArray();
                recordingInfo = new MeaRecInfo(0,
                    new Devices.ApsMeaChip(),
                    new ChCoord[][] { chCoords },
                    null);
                recordingInfo.OnRecordingSetDestPath(UserSettings.Instance.rrdSettings.
                    DefaultRecordingFullFilePath);
                recordingInfo.OnRecordingSetDuration(UserSettings.Instance.rrdSettings.
                    recordingDuration, TimeUnitMeasures.Seconds);

                experimentNotes = new ExpNotes();
                BuildNotes(experimentNotes, false);

                // bioCam stays null in a 32-bit process; it is only used again inside the same
                // 64-bit check.
                IBioCam bioCam = null;

                if (Environment.Is64BitProcess)
                {
                    bioCam = AcqController.BioCam;

                    if (bioCam == null)
                    {
                        // The message depends on how far discovery got: no board available, boards
                        // present but none mounted, or a mounted board with no camera. All three
                        // return false before the device is created or any event is hooked.
                        if (BioCamDiscoverer.NAvailableBoards == 0)
                        {
                            Forms.MainForm.Instance.ShowMessageForm("Error",
                                "Acquisition board missing",
                                "No acquisition board has been found on the system. " +
                                "If you have the acquisition board installed, this " +
                                "might indicate missing or corrupted driver files. " +
                                "Please contact technical support.",
                                BWMessageIcon.FatalError);
                        }
                        else if (BioCamDiscoverer.NMountedBoards == 0)
                        {
                            Forms.MainForm.Instance.ShowMessageForm("Warning",
                                "Acquisition board(s) unmounted!",
                                "No acquisition board is currently enabled. Please mount an " +
                                "acquisition board through the appropriate menu option",
                                BWMessageIcon.Warning);
                        }
                        else
                        {
                            Forms.MainForm.Instance.ShowMessageForm("Warning",
                                "BioCAM not found!",
                                "Please make sure that the BioCAM is 'ON' and properly connected.",
                                BWMessageIcon.Warning);
                        }

                        return false;
                    }

                    // In a 64-bit process the device is created only after a camera is found.
                    this.device = new Device(0, recordingInfo);

                    // Each handler is removed before it is added, so repeated initialization
                    // leaves one subscription per handler instead of several.
                    AcqController.BioCam.AcqBufferCritical -=
                        new EventHandler<EventArgs>(OnAcqBufferCritical);
                    AcqController.BioCam.AcqBufferCritical +=
                        new EventHandler<EventArgs>(OnAcqBufferCritical);

                    AcqController.BioCam.DataAcquisitionLoss -=
                        new EventHandler<EventArgs>(OnDataAcquisitionLoss);
                    AcqController.BioCam.DataAcquisitionLoss +=
                        new EventHandler<EventArgs>(OnDataAcquisitionLoss);

                    AcqController.BioCam.DataAcquisitionError -=
                        new EventHandler<EventArgs>(OnDataAcquisitionError);
                    AcqController.BioCam.DataAcquisitionError +=
                        new EventHandler<EventArgs>(OnDataAcquisitionError);

                    AcqController.BioCam.ClosedLoopStatusChanged -=
                        new EventHandler<ClosedLoopStatusChangedEventArgs>(OnClosedLoopStatusChanged);
                    AcqController.BioCam.ClosedLoopStatusChanged +=
                        new EventHandler<ClosedLoopStatusChangedEventArgs>(OnClosedLoopStatusChanged);

                    AcqController.BioCam.ReferenceOffsetCalibrationCompleted -=
                        new EventHandler<System.ComponentModel.RunWorkerCompletedEventArgs>(
                        OnReferenceOffsetCalibrationCompleted);
                    AcqController.BioCam.ReferenceOffsetCalibrationCompleted +=
                        new EventHandler<System.ComponentModel.RunWorkerCompletedEventArgs>(
                        OnReferenceOffsetCalibrationCompleted);

                    AcqController.BioCam.BioChipAvgSaturationChanged -=
                        new EventHandler<EventArgs<double>>(OnBioChipSaturationChanged);
                    AcqController.BioCam.BioChipAvgSaturationChanged +=
                        new EventHandler<EventArgs<double>>(OnBioChipSaturationChanged);

                    // Acquisition is started for this control and device after the camera handlers
                    // are attached.
                    AcqController.InitializeAcquisition(this, device);

                    // The chip type comes from preferences: the legacy aluminum flag selects "al"
                    // on the button, otherwise "pt".
                    acqSettingsOnline.IsAluminumChip = AppPreferences.Instance.recRepSettings.biochipIsLegacyAluminum;
                    biochipButton.SelectedButtonId =
                        AppPreferences.Instance.recRepSettings.biochipIsLegacyAluminum ? "al" : "pt";

                    // The controller-level status, recording, and settings-progress events use the
                    // same remove-then-add pairs.
                    AcqController.AcqStatusChanged -=
                        new EventHandler<AcqController.AcqStatusChangedEventArgs>(OnAcqStatusChanged);
                    AcqController.AcqStatusChanged +=
                        new EventHandler<AcqController.AcqStatusChangedEventArgs>(OnAcqStatusChanged);

                    AcqController.RecordingStarted -=
                        new EventHandler<EventArgs>(OnFileManagerReady);
                    AcqController.RecordingStarted +=
                        new EventHandler<EventArgs>(OnFileManagerReady);

                    AcqController.RecordingCompleted -=
                        new EventHandler<AcqController.RecordingCompletedEventArgs>(OnRecordingCompleted);
                    AcqController.RecordingCompleted +=
                        new EventHandler<AcqController.RecordingCompletedEventArgs>(OnRecordingCompleted);

                    AcqController.UpdatingSettings -=
                        new EventHandler<System.ComponentModel.ProgressChangedEventArgs>(OnUpdatingSettingsProgress);
                    AcqController.UpdatingSettings +=
                        new EventHandler<System.ComponentModel.ProgressChangedEventArgs>(OnUpdatingSettingsProgress);
                }

                // The device image takes its grid size and channel labels from the chip in the
                // recording info.
                deviceImage.NumberOfRows = recordingInfo.MeaChip.LayoutNRows;
                deviceImage.NumberOfColumns = recordingInfo.MeaChip.LayoutNCols;
                deviceImage.UserMode = DeviceImage.UserModes.ChannelValuesDisplay;
                deviceImage.ChannelLabelingConvention = recordingInfo.MeaChip.ChLabelingConvention;

                deviceImage.ColorDef = new ColorScaleImage.ColorDef(
                    UserSettings.Instance.rrdSettings.colorGradient,
                    UserSettings.Instance.rrdSettings.isColorExp,
                    UserSettings.Instance.rrdSettings.colorExpFactor);

                deviceImage.ChannelsStatusChanged +=
                    new DeviceImage.ChannelsStatusChangedEventHandler(OnChannelsStatusChanged);

                this.axisConfiguration = new AxisConfiguration(this.recordingInfo);

                this.axisConfiguration.YAxisUnitMeasure =
                    UserSettings.Instance.rrdSettings.displayedValueVoltageUnitMeasure;

                // The Y limits are passed in microvolts from settings; the color scale below reads
                // them back, so they must be set first.
                this.axisConfiguration.SetYAxisLowValDisp(
                    UserSettings.Instance.rrdSettings.minimumDisplayedVoltage,
                    VoltageUnitMeasures.MicroVolt);
                this.axisConfiguration.SetYAxisHighValDisp(
                    UserSettings.Instance.rrdSettings.maximumDisplayedVoltage,
                    VoltageUnitMeasures.MicroVolt);

                this.axisConfiguration.XAxisUnitMeasure = TimeUnitMeasures.Seconds;

                colorScaleImage.MinimumScaleValue = (float)axisConfiguration.YAxisLowVal;
                colorScaleImage.MaximumScaleValue = (float)axisConfiguration.YAxisHighVal;
                colorScaleImage.ColorGradient = UserSettings.Instance.rrdSettings.colorGradient;
                colorScaleImage.IsExpScale = UserSettings.Instance.rrdSettings.isColorExp;
                colorScaleImage.ExpFactor = UserSettings.Instance.rrdSettings.colorExpFactor;
                colorScaleImage.ColorScaleChanged +=
                    new ColorScaleImage.ColorScaleChangedEventHandler(OnColorScaleChanged);

                // The graphs handler is built after the axis configuration, and it receives the
                // sampling rate, graph arrangement, adornment state and labeling convention.
                this.graphsHandler = new GraphsHandler(null,
                    axisConfiguration,
                    recordingInfo.SamplingRate,
                    AnalysisPage.RecorderPage,
                    GraphicsToolStripManager.Instance.GetGraphArrangement(),
                    GraphicsToolStripManager.Instance.GetButtonCheckedState(
                        GraphicsToolStripManager.Buttons.hideAdornments),
                    this.deviceImage.ChannelLabelingConvention, MeaFamily.Idea);

                // The online statistics item and the debug label appear only in debug or beta
                // builds.
                onlineStatisticsToolStripMenuItem.Visible = BWApp.IsDebugVersion || BWApp.IsBetaVersion;
                debugLabel.Visible = BWApp.IsDebugVersion || BWApp.IsBetaVersion;

                this.onlineStatDockableWindow.Close();

                if (Environment.Is64BitProcess)
                {
                    if (BWApp.IsReleaseVersion)
                        debugTextBox.Visible = false;

                    dynamicPictureBox.ImageList = new ImageList();

                    dynamicPictureBox.ImageList.Images.Add("off",
                        CybeNix.Properties.Resources.fxk);
                    dynamicPictureBox.ImageList.Images.Add("on",
                        CybeNix.Properties.Resources.fwn);

                    dynamicPictureBox.DisabledImgKey = "off";
                    dynamicPictureBox.StaticImgKey = "on";

                    // The temperature input accepts 28 to 40.
                    TemperatureInput.Minimum = 28;
                    TemperatureInput.Maximum = 40;

                    tempOnOffCheckBox.Checked = true;

                    bioCam.BioCAMStatusChanged -=
                        new EventHandler<BioCamStatusChangedEventArgs>(OnBioCamStatusChanged);
                    bioCam.BioCAMStatusChanged +=
                        new EventHandler<BioCamStatusChangedEventArgs>(OnBioCamStatusChanged);

                    // The temperature control is set from the chip's current mount and tag state
                    // once the status handler is attached, so later changes reach the status
                    // handlers.
                    UpdateTemperatureControlState(bioCam.IsChipMounted, bioCam.IsChipTagValid);

                    bioCam.BioChipStatusChanged -=
                        new EventHandler<BioChipStatusChangedEventArgs>(OnBioChipStatusChanged);
                    bioCam.BioChipStatusChanged +=
                        new EventHandler<BioChipStatusChangedEventArgs>(OnBioChipStatusChanged);
                }

                SettingsControl.Instance.SettingsChanged +=
                    new SettingsControl.SettingsChangedEventHandler(OnSettingsChanged);

                // On failure this returns false before Instance and initialized are set.
                if (!this.ApplyAcqSettings(AcqSettings.Default, false))
                    return false;

                Instance = this;
            }
            catch (Exception ex)
            {
                // Any exception is logged, shown as a fatal message and turned into a false
                // return; Instance and initialized are not set.
                AppMessagesManager.Instance.AddEvent(LoggingEventType.Error,
                    "Error in setting the acquisition board: " + ex.Message);
                Forms.MainForm.Instance.ShowMessageForm("Warning",
                    "Acquisition board error",
                    "An error occurred while configuring the acquisition board." +
                    Environment.NewLine + "If this error persists you may try to restart" +
                    " the computer." + BWApp.NewLineSpaced + "Error details:" + Environment.NewLine +
                    ex.Message,
                    BWMessageIcon.FatalError);

                return false;
            }

            initialized = true;
            return true;
        }

        private void OnBioChipSaturationChanged(object sender, EventArgs<double> e)
        {
            // BeginInvoke posts the text update to the control's UI thread without waiting for it;
            // the value is shown with a per-mille sign.
            this.BeginInvoke((MethodInvoker)delegate()
            {
                this.valueTextBox.Text =
                    Common.Utilities.GetValueString(e.Value) + " ‰";
            });
        }

        private void OnReferenceOffsetCalibrationCompleted(
            object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread: the completion handler is applied first, then the debug label
            // is updated or an error is shown.
            this.BeginInvoke((MethodInvoker)delegate()
            {
                new ProcessCompletedHandler { OwnerControl = this, CompletedArgs = e }.ApplyCompletion();
                // Value is updated also in on recording mode to give feedback
                if (e.Error == null && e.Result is int[])
                {
                    // When in autocalibration mode,
                    // averaged values from chip are returned
                    if (AcqController.BioCam.IsAutocalibrating)
                    {
                        // While autocalibrating, the label shows the mean of all offsets; for {10,
                        // 20, 33} that is 63 / 3 = 21. The sum is a long so large totals do not
                        // overflow an int.
                        int[] offsets = (int[])e.Result;
                        long sum = 0;
                        int count = 0;

                        foreach (int offset in offsets)
                        {
                            sum += offset;
                            count++;
                        }

                        // An empty array gives 0 / 0, so the label reads NaN.
                        debugLabel.Text = ((double)sum / (double)count).ToString();
                    }
                    else
                    {
                        // Outside autocalibration only the first offset is shown; an empty array
                        // throws here.
                        debugLabel.Text = ((int[])e.Result)[0].ToString();
                    }
                }
                else if (e.Error == null && e.Result is double)
                {
                    // The calibrator reports the reference offset it has set.
                    debugLabel.Text = "Ampl. bias = " + ((double)e.Result).ToString("0.0");
                }
                else
                {
                    // This error is shown both when the worker failed and when its result is not
                    // an offset.
                    Forms.MainForm.Instance.ShowMessageForm("Error",
                        "Vref Calibration Error",
                        "Acquisition board reference offset calibration error." +
                        Environment.NewLine + "If the error persists, you can" +
                        " avoid analog reference calibration by setting a custom" +
                        " analog reference in settings menu.",
                        BWMessageIcon.FatalError);
                }
            });
        }

        #endregion
    }
}
