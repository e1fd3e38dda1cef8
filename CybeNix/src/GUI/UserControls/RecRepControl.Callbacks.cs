/*
 * Nested helper classes that each capture the owning RecRepControl and the values of one event,
 * then expose a parameterless method that applies them to the control's UI. That shape lets a call
 * be passed as a MethodInvoker; CountdownProgressHandler does this itself by queuing a new
 * CountdownTickHandler through BeginInvoke for every progress event. The helpers read and write
 * state kept on the owner, such as recordingInfo, closedLoopStatus and pendingStepCount. Every
 * field must be assigned before the method runs, since none of them is null-checked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using CybeNix;
using CybeNix.Acquisition;
using CybeNix.GUI;
using CybeNix.GUI.Forms;
using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.Configurations;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.DataSupport;
using CybeNix.Diagnostic;

namespace CybeNix.GUI.UserControls
{
    public partial class RecRepControl
    {
        /// <summary>
        /// Keeps the owner and the loader's finished-event args so that drawing the loaded chunk
        /// can be run later as one parameterless call.
        /// </summary>
        private sealed class ChunkLoadedHandler
        {
            public RecRepControl OwnerControl;
            public ChunkLoader<double>.LoadingFinishedEventArgs LoadedArgs;

            public void OnChunkLoaded()
            {
                // Only the channel data in the args is used; nothing else in the event is read
                // here.
                OwnerControl.DrawRawGraphs(LoadedArgs.ChannelData);
            }
        }

        /// <summary>
        /// Captures the direction and speed flags so the MoveStream call can run later without
        /// arguments.
        /// </summary>
        private sealed class MoveStreamClosure
        {
            public RecRepControl OwnerControl;
            public bool Backward;
            public bool Faster;

            public void MoveStreamNow()
            {
                OwnerControl.MoveStream(Backward, Faster);
            }
        }

        /// <summary>
        /// Shows the bias value from an event and mirrors the device's current reference offset in
        /// the debug label and the calibration track bar.
        /// </summary>
        private sealed class AmplitudeBiasUpdater
        {
            public RecRepControl OwnerControl;
            public EventArgs<double> BiasArgs;

            public void ApplyAmplitudeBias()
            {
                // The bias readout is updated only while the online statistics menu item is checked.
                // Otherwise the event is dropped.
                if (!OwnerControl.onlineStatisticsToolStripMenuItem.Checked)
                    return;

                // The readout comes from the event value, written with one decimal and a per-mille
                // sign, so 12.34 is shown as "12.3 ‰".
                OwnerControl.valueTextBox.Text = BiasArgs.Value.ToString("0.0") + " ‰";
                // The offset is read from the device at this moment, not taken from the event, and
                // AcqController.BioCam must not be null here.
                double offset = AcqController.BioCam.ReferenceOffset;
                OwnerControl.debugLabel.Text = "Ampl. bias = " + offset.ToString("0.0");

                TrackBar trackBar = OwnerControl.calibrationTrackBar;
                // Maps the offset to a bar position as (offset + 600) × range / 600. With Minimum
                // 0 and Maximum 600, an offset of -150 gives 450, -600 gives 0, and +100 gives
                // 700, which the next steps clip to 600.
                int position = (int)Math.Round((offset + 600d) * (trackBar.Maximum - trackBar.Minimum) / 600d);
                // Clipping to both ends keeps the TrackBar.Value setter from throwing
                // ArgumentOutOfRangeException.
                if (position < trackBar.Minimum)
                    position = trackBar.Minimum;
                if (position > trackBar.Maximum)
                    position = trackBar.Maximum;
                trackBar.Value = position;
            }
        }

        /// <summary>
        /// Runs when a BackgroundWorker finishes: it unlocks the calibration button and track bar
        /// and restores the button image.
        /// </summary>
        private sealed class ProcessCompletedHandler
        {
            public RecRepControl OwnerControl;
            public System.ComponentModel.RunWorkerCompletedEventArgs CompletedArgs;

            public void ApplyCompletion()
            {
                OwnerControl.calibrationSplitButton.ReadOnly = false;
                OwnerControl.calibrationTrackBar.Enabled = true;
                OwnerControl.calibrationSplitButton.CurrentButtonImage = CybeNix.Properties.Resources.fwr;
                // The controls are unlocked before this check, so they become usable again even
                // when the work failed; only the error message is added in that case.
                if (CompletedArgs.Error != null)
                    BottomToolStripManager.Instance.ShowLabel(CompletedArgs.Error.Message, true);
            }
        }

        /// <summary>
        /// Sets the enabled, visible and checked state of the toolbar buttons to match one
        /// AcqStatus value.
        /// </summary>
        private sealed class AcqStatusNotifier
        {
            public RecRepControl OwnerControl;
            public AcqStatus Status;

            public void UpdateControlsForStatus()
            {
                RecRepControl owner = OwnerControl;

                // Capabilities are pushed and the whole control is enabled before any per-status
                // settings, whatever the status is.
                CommandsControl.Instance.SetCapabilities(owner.GetCapabilities());
                owner.controlsGroupBox.Enabled = true;
                owner.Enabled = true;

                // When no device is connected, this block is skipped and the two buttons keep
                // their current visibility.
                if (AcqController.BioCam != null)
                {
                    // Calibration is checked first, so a chip that supports both calibration and
                    // chip type gets the calibration button. If it supports neither, visibility is left
                    // as it was.
                    if (AcqController.BioCam.DoesSupportFunc(BioCamFunc.ProgrammableReferenceOffset))
                    {
                        ((Control)owner.calibrationSplitButton).Visible = true;
                        ((Control)owner.biochipButton).Visible = false;
                    }
                    else if (AcqController.BioCam.DoesSupportFunc(BioCamFunc.FixedReferenceOffsetOnOff))
                    {
                        ((Control)owner.calibrationSplitButton).Visible = false;
                        ((Control)owner.biochipButton).Visible = true;
                    }
                }

                // The status branches are tested in this order. A status that matches none of them
                // leaves the play, record and spike buttons as they were. When stopped, play is
                // offered, stop is disabled and each record option is enabled only if its stream
                // is configured.
                if (Status.IsStopped())
                {
                    ((Control)owner.playButton).Enabled = true;
                    owner.playButton.Checked = false;
                    ((Control)owner.stopSplitButton).Enabled = false;
                    ((Control)owner.recSplitButton).Enabled = true;
                    owner.recSplitButton.Checked = false;
                    // The raw option depends only on the raw stream being set in recordingInfo.
                    owner.recSplitButton.Items["raw"].Enabled = owner.recordingInfo.IsSetRawStream;
                    // Whether signal analysis is available decides whether any spike-related
                    // record option can be offered.
                    if (AcqController.CanPerformSignalnalysis)
                    {
                        owner.waitPictureBox.Visible = false;
                        owner.recSplitButton.Items["spikes"].Enabled = owner.recordingInfo.IsSetSpikeStream;
                        // The combined option needs both the raw and the spike stream set.
                        owner.recSplitButton.Items["rawspikes"].Enabled = owner.recordingInfo.IsSetRawStream && owner.recordingInfo.IsSetSpikeStream;
                        ((Control)owner.showSpkSplitButton).Enabled = owner.recordingInfo.IsSetSpikeStream;
                    }
                    else
                    {
                        // Without signal analysis, both spike options are disabled and the spike
                        // button is shown unchecked and unusable.
                        owner.waitPictureBox.Visible = false;
                        owner.recSplitButton.Checked = false;
                        owner.recSplitButton.Items["spikes"].Enabled = false;
                        owner.recSplitButton.Items["rawspikes"].Enabled = false;
                        ((Control)owner.showSpkSplitButton).Visible = true;
                        owner.showSpkSplitButton.Checked = false;
                        ((Control)owner.showSpkSplitButton).Enabled = false;
                    }
                    ((Control)owner.biochipButton).Enabled = true;
                    ((Control)owner.calibrationSplitButton).Enabled = false;
                    ((Control)owner.colorButton).Enabled = true;
                    // The stopped state is the only branch that unlocks the closed-loop button;
                    // every other listed branch locks it through LockClosedLoopButton.
                    owner.closedLoopButton.CurrentButtonImage = CybeNix.Properties.Resources.fxa;
                    owner.closedLoopButton.ReadOnly = false;
                    owner.closedLoopButton.Cursor = Cursors.Hand;
                }
                else if (Status.IsRunningProtocol())
                {
                    // During a protocol, play is shown checked but cannot be pressed, and manual
                    // recording is disabled.
                    owner.playButton.Checked = true;
                    ((Control)owner.playButton).Enabled = false;
                    ((Control)owner.stopSplitButton).Enabled = true;
                    ((Control)owner.recSplitButton).Enabled = false;
                    // While a protocol runs, the record button mirrors whether recording is in
                    // progress.
                    owner.recSplitButton.Checked = Status.IsRecording();
                    // There are three cases. With no spike stream recorded, the spike button is
                    // visible, disabled and unchecked. With spikes recorded but no analysis, the
                    // wait picture replaces the button. With both, the button is shown checked but
                    // cannot be pressed.
                    if (!owner.recordingInfo.IsRecSpikeStream)
                    {
                        owner.waitPictureBox.Visible = false;
                        ((Control)owner.showSpkSplitButton).Visible = true;
                        ((Control)owner.showSpkSplitButton).Enabled = false;
                        owner.showSpkSplitButton.Checked = false;
                    }
                    else if (!AcqController.CanPerformSignalnalysis)
                    {
                        // The wait picture takes the place of the hidden spike button.
                        owner.waitPictureBox.Visible = true;
                        ((Control)owner.showSpkSplitButton).Visible = false;
                    }
                    else
                    {
                        owner.waitPictureBox.Visible = false;
                        ((Control)owner.showSpkSplitButton).Visible = true;
                        ((Control)owner.showSpkSplitButton).Enabled = false;
                        owner.showSpkSplitButton.Checked = true;
                    }
                    ((Control)owner.biochipButton).Enabled = false;
                    ((Control)owner.calibrationSplitButton).Enabled = false;
                    ((Control)owner.colorButton).Enabled = false;
                    LockClosedLoopButton();
                }
                else if (Status.IsPlayingButRecording())
                {
                    // Playback without recording: recording can be started, and the record options
                    // follow the configured streams in the same way as when stopped.
                    owner.playButton.Checked = false;
                    ((Control)owner.playButton).Enabled = false;
                    ((Control)owner.stopSplitButton).Enabled = true;
                    ((Control)owner.recSplitButton).Enabled = true;
                    owner.recSplitButton.Checked = false;
                    owner.recSplitButton.Items["raw"].Enabled = owner.recordingInfo.IsSetRawStream;
                    if (AcqController.CanPerformSignalnalysis)
                    {
                        // With analysis available, the spike button is both visible and usable.
                        owner.waitPictureBox.Visible = false;
                        owner.recSplitButton.Items["rawspikes"].Enabled = owner.recordingInfo.IsSetRawStream && owner.recordingInfo.IsSetSpikeStream;
                        owner.recSplitButton.Items["spikes"].Enabled = owner.recordingInfo.IsSetSpikeStream;
                        ((Control)owner.showSpkSplitButton).Visible = true;
                        ((Control)owner.showSpkSplitButton).Enabled = true;
                    }
                    else if (owner.recordingInfo.IsSetSpikeStream)
                    {
                        // A spike stream is configured but analysis is unavailable, so the spike
                        // options are disabled and the wait picture is shown.
                        owner.waitPictureBox.Visible = true;
                        owner.recSplitButton.Items["rawspikes"].Enabled = false;
                        owner.recSplitButton.Items["spikes"].Enabled = false;
                        ((Control)owner.showSpkSplitButton).Visible = false;
                        owner.showSpkSplitButton.Checked = false;
                        ((Control)owner.showSpkSplitButton).Enabled = false;
                    }
                    else
                    {
                        // With no spike stream and no analysis, the spike button stays visible but
                        // unusable.
                        owner.waitPictureBox.Visible = false;
                        owner.recSplitButton.Items["rawspikes"].Enabled = false;
                        owner.recSplitButton.Items["spikes"].Enabled = false;
                        ((Control)owner.showSpkSplitButton).Visible = true;
                        owner.showSpkSplitButton.Checked = false;
                        ((Control)owner.showSpkSplitButton).Enabled = false;
                    }
                    ((Control)owner.biochipButton).Enabled = true;
                    ((Control)owner.calibrationSplitButton).Enabled = true;
                    ((Control)owner.colorButton).Enabled = false;
                    LockClosedLoopButton();
                }
                else if (Status == AcqStatus.PlayRecRaw)
                {
                    // While recording raw data, record is shown checked, and the spike button can
                    // be used only if signal analysis is available.
                    owner.playButton.Checked = false;
                    ((Control)owner.playButton).Enabled = false;
                    ((Control)owner.stopSplitButton).Enabled = true;
                    ((Control)owner.recSplitButton).Enabled = true;
                    owner.recSplitButton.Checked = true;
                    owner.waitPictureBox.Visible = false;
                    ((Control)owner.showSpkSplitButton).Visible = true;
                    owner.showSpkSplitButton.Checked = false;
                    ((Control)owner.showSpkSplitButton).Enabled = AcqController.CanPerformSignalnalysis;
                    ((Control)owner.biochipButton).Enabled = false;
                    ((Control)owner.calibrationSplitButton).Enabled = false;
                    ((Control)owner.colorButton).Enabled = false;
                    LockClosedLoopButton();
                }
                else if (Status == AcqStatus.PlayRecSpikes || Status == AcqStatus.PlayRecRawSpikes)
                {
                    // While recording spikes, the spike button is checked and locked.
                    // waitPictureBox is not set in this branch, so it keeps the state left by an
                    // earlier status.
                    owner.playButton.Checked = false;
                    ((Control)owner.playButton).Enabled = false;
                    ((Control)owner.stopSplitButton).Enabled = true;
                    ((Control)owner.recSplitButton).Enabled = true;
                    owner.recSplitButton.Checked = true;
                    ((Control)owner.showSpkSplitButton).Visible = true;
                    owner.showSpkSplitButton.Checked = true;
                    ((Control)owner.showSpkSplitButton).Enabled = false;
                    ((Control)owner.biochipButton).Enabled = false;
                    ((Control)owner.calibrationSplitButton).Enabled = false;
                    ((Control)owner.colorButton).Enabled = false;
                    LockClosedLoopButton();
                }
            }

            /// <summary>
            /// Locks the closed-loop button so it cannot be toggled during activity. When checked,
            /// it shows fxb if the reader is on and fxa if not; when unchecked, it shows fxc.
            /// </summary>
            private void LockClosedLoopButton()
            {
                RecRepControl owner = OwnerControl;
                owner.closedLoopButton.CurrentButtonImage = owner.closedLoopButton.Checked
                    ? (owner.closedLoopStatus.IsReaderOn ? CybeNix.Properties.Resources.fxb : CybeNix.Properties.Resources.fxa)
                    : CybeNix.Properties.Resources.fxc;
                owner.closedLoopButton.ReadOnly = true;
                owner.closedLoopButton.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Per-channel work that takes a channel index. Each method writes one cell of the owner's
        /// samples grid at Row - 1, Col - 1, so the coordinates are 1-based: a channel at row 3,
        /// column 5 goes to samples[2][4].
        /// </summary>
        private sealed class DeviceImageRefreshState
        {
            public double MinScale;
            public short[][] Samples;
            public RecRepControl OwnerControl;

            public void ComputeVariance(int index)
            {
                // The cell gets the variance of the channel's whole sample array, using the gain
                // from user settings and MinScale.
                OwnerControl.channelStateHolder.samples[OwnerControl.channelStateHolder.channelCoords[index].Row - 1][OwnerControl.channelStateHolder.channelCoords[index].Col - 1] =
                    Functions.SimpleVariance(Samples[index], (double)UserSettings.Instance.rrdSettings.varianceGain, MinScale, true, 0d);
            }

            public void ComputePotential(int index)
            {
                // Only the first sample of the channel is used for the potential value.
                OwnerControl.channelStateHolder.samples[OwnerControl.channelStateHolder.channelCoords[index].Row - 1][OwnerControl.channelStateHolder.channelCoords[index].Col - 1] =
                    Functions.Potential(Samples[index][0], true);
            }
        }

        /// <summary>
        /// Keeps the owner's cached reader state and buffer level in step with the closed-loop
        /// server and drives the bottom progress bar.
        /// </summary>
        private sealed class ClosedLoopStatusNotifier
        {
            public RecRepControl OwnerControl;
            public ClosedLoopServer.Status ReaderStatus;

            public void RefreshClosedLoop()
            {
                // The progress bar and button image change only when the reader's on/off state
                // differs from the cached one; repeated equal states repaint nothing here.
                if (OwnerControl.closedLoopStatus.IsReaderOn != ReaderStatus.IsReaderOn)
                {
                    OwnerControl.closedLoopStatus.IsReaderOn = ReaderStatus.IsReaderOn;
                    if (ReaderStatus.IsReaderOn)
                    {
                        BottomToolStripManager.Instance.ShowProgressBarAndText("Closed-Loop Buffer's level: ");
                        OwnerControl.closedLoopButton.CurrentButtonImage = CybeNix.Properties.Resources.fxb;
                    }
                    else
                    {
                        BottomToolStripManager.Instance.HideProgressBarItems();
                        OwnerControl.closedLoopButton.CurrentButtonImage = CybeNix.Properties.Resources.fxa;
                    }
                }

                // The buffer level is tracked only while the reader is on.
                if (!OwnerControl.closedLoopStatus.IsReaderOn)
                    return;

                // Above 0.85, updates are throttled: a reading is shown if it is higher than the
                // cached level, or once more than 20 calls have passed without that. For example,
                // with 0.90 cached and repeated readings of 0.88, the counter climbs to 21 and 88
                // is then shown. A rising level short-circuits the test, so the counter is not
                // incremented in that case.
                if (OwnerControl.closedLoopStatus.BufferLevel > 0.85)
                {
                    if (ReaderStatus.BufferLevel > OwnerControl.closedLoopStatus.BufferLevel || ++OwnerControl.pendingStepCount > 20)
                    {
                        OwnerControl.pendingStepCount = 0;
                        OwnerControl.closedLoopStatus.BufferLevel = ReaderStatus.BufferLevel;
                        // The cast truncates, so a level of 0.876 is shown as 87.
                        BottomToolStripManager.Instance.UpdateProgressBarValue((int)(ReaderStatus.BufferLevel * 100d));
                    }
                }
                else
                {
                    // At or below 0.85, each reading is shown at once and the throttle counter is
                    // cleared.
                    OwnerControl.pendingStepCount = 0;
                    OwnerControl.closedLoopStatus.BufferLevel = ReaderStatus.BufferLevel;
                    BottomToolStripManager.Instance.UpdateProgressBarValue((int)(ReaderStatus.BufferLevel * 100d));
                }
            }
        }

        /// <summary>
        /// Holds the owner and the coordinate set shared by the two trace-drawing helpers below.
        /// </summary>
        private sealed class ChCoordState
        {
            public RecRepControl OwnerControl;
            public ChCoord[] Coords;
        }

        private sealed class FirstCoordsSync
        {
            public ChCoordState CoordsState;
            public DisplayedData DisplayData;

            public void SyncCoords()
            {
                RecRepControl owner = CoordsState.OwnerControl;
                // Rebuilds the graphs only when the coordinates now linked to them differ from the
                // captured set, so an unchanged channel selection is not set up again on every
                // draw.
                if (!ManageArrays.ArrayEquals<ChCoord>(ManageChCoords.ConvertFromObjects(owner.graphsHandler.GetLinkedObjs()), CoordsState.Coords))
                    owner.SetupGraphs(CoordsState.Coords);
                // The third argument is half the length of x; with 1000 entries, 500 is passed.
                owner.DrawRawTrace(DisplayData, CoordsState.Coords, DisplayData.x.Length / 2);
            }
        }

        private sealed class BufferedTraceUpdate
        {
            public ChCoordState CoordsState;
            public DisplayedData DisplayData;

            public void SyncCoordsAgain()
            {
                RecRepControl owner = CoordsState.OwnerControl;
                // Same check and draw as FirstCoordsSync, run from a separate entry point.
                if (!ManageArrays.ArrayEquals<ChCoord>(ManageChCoords.ConvertFromObjects(owner.graphsHandler.GetLinkedObjs()), CoordsState.Coords))
                    owner.SetupGraphs(CoordsState.Coords);
                owner.DrawRawTrace(DisplayData, CoordsState.Coords, DisplayData.x.Length / 2);
            }
        }

        private sealed class TimeDisplayState
        {
            public RecRepControl OwnerControl;
            public double Time;

            public void RefreshTime()
            {
                OwnerControl.UpdateTimeDisplay(Time);
            }
        }

        /// <summary>
        /// Carries the time together with file length and free disk space for the detailed overload
        /// of UpdateTimeDisplay.
        /// </summary>
        private sealed class FileDisplayState
        {
            public RecRepControl OwnerControl;
            public double Time;
            public long FileLength;
            public long DiskFreeSpace;

            public void RefreshTimeDetail()
            {
                OwnerControl.UpdateTimeDisplay(Time, FileLength, DiskFreeSpace);
            }
        }

        private sealed class ProtocolContext
        {
            public RecRepControl OwnerControl;
            public AcqProtocol Protocol;
        }

        /// <summary>
        /// Handles acquisition progress during a protocol. It converts frames to milliseconds,
        /// finds the phase for that time and starts that phase when it changes, then queues the
        /// display update on the UI thread. LastPhase holds the phase last started, and Countdown
        /// is the dialog shared by all ticks.
        /// </summary>
        private sealed class CountdownProgressHandler
        {
            public ProtocolContext Context;
            public int LastPhase;
            public CountdownForm Countdown;

            public void OnProgress(object sender, LongProgressChangedEventArgs e)
            {
                // A new tick object is made for each event, so queued ticks keep their own values
                // and are not overwritten by later events.
                CountdownTickHandler tick = new CountdownTickHandler();
                tick.Parent = this;
                tick.Context = Context;
                // Progress arrives as a frame count and is converted to milliseconds by
                // recordingInfo.
                tick.Timestamp = Context.OwnerControl.recordingInfo.FramesToMs(e.Progress);
                tick.PhaseIndex = Context.Protocol.GetPhaseIndexOnTime(tick.Timestamp);
                if (tick.PhaseIndex != LastPhase)
                {
                    LastPhase = tick.PhaseIndex;
                    // The phase is started on this handler's thread before the tick is queued.
                    Context.OwnerControl.InvokeProtocolRun(Context.Protocol, LastPhase);
                }

                // GetTimeToPhase is used only for the position shown in the protocol control.
                // GetTimeToRecord becomes ToPhase, which Tick compares with the timestamp for the
                // countdown.
                TimeSpan timeToPhase = Context.Protocol.GetTimeToPhase(tick.PhaseIndex);
                tick.ToPhase = Context.Protocol.GetTimeToRecord(tick.PhaseIndex);

                int hours, minutes, seconds, milliseconds;
                Converters.SplitMilliseconds(tick.Timestamp, out hours, out minutes, out seconds, out milliseconds);
                // Integer division cuts the millisecond part to whole hundreds (567 becomes 500),
                // and the phase start is then subtracted from the time.
                tick.ToRecord = new TimeSpan(0, hours, minutes, seconds, milliseconds / 100 * 100).Subtract(timeToPhase);

                // BeginInvoke queues Tick on the control's UI thread and returns without waiting.
                Context.OwnerControl.BeginInvoke(new MethodInvoker(tick.Tick));
            }

            internal sealed class CountdownTickHandler
            {
                public CountdownProgressHandler Parent;
                public ProtocolContext Context;
                public double Timestamp;
                public int PhaseIndex;
                public TimeSpan ToPhase;
                public TimeSpan ToRecord;

                public void Tick()
                {
                    // The protocol position is updated on every tick, before any countdown check.
                    Context.OwnerControl.acqProtocolControl.UpdatePosition(PhaseIndex, ToRecord);

                    // There is no countdown if the protocol does not use one, or while the
                    // dialog's result is Abort.
                    if (!Context.Protocol.UseCountdown || Parent.Countdown.DialogResult == DialogResult.Abort)
                        return;

                    // The countdown shows only within CountdownSec of ToPhase. With CountdownSec
                    // 10, ToPhase 60000 ms and a timestamp of 52300 ms, 7700 ms remain, so the
                    // countdown is shown.
                    double remaining = ToPhase.TotalMilliseconds - Timestamp;
                    if (remaining >= 0d && remaining <= Context.Protocol.CountdownSec * 1000)
                    {
                        // The dialog is opened only when it is not already visible; if it returns
                        // Abort, all activity stops.
                        if (!Parent.Countdown.Visible && Parent.Countdown.ShowDialogAndDimOwner(Context.OwnerControl.ParentForm) == DialogResult.Abort)
                            Context.OwnerControl.StopAllActivity();

                        // Adding one second makes the display end at 1" rather than 0": 7700 ms
                        // becomes 8700 and is shown as 8".
                        remaining += 1000d;
                        int hours, minutes, seconds, milliseconds;
                        Converters.SplitMilliseconds(remaining, out hours, out minutes, out seconds, out milliseconds);
                        // Minutes are shown only when non-zero: 75 s appears as 1' : 15", and 8 s
                        // as 8".
                        Parent.Countdown.CountDown = minutes == 0
                            ? seconds + "\""
                            : minutes + "' : " + seconds + "\"";
                    }
                    else if (Parent.Countdown.Visible)
                    {
                        // Outside the window, a visible countdown is hidden.
                        Parent.Countdown.Hide();
                    }
                }
            }
        }

        private sealed class ProtocolRunState
        {
            public AcqProtocol Protocol;
            public int PhaseIndex;

            /// <summary>
            /// Pushes the phase's folder, file name and recording time to CommandsControl;
            /// PhaseIndex must be a valid index into Phases.
            /// </summary>
            public void ApplyRecordingInfo()
            {
                CommandsControl.Instance.FilePath = Protocol.FolderPath;
                CommandsControl.Instance.FileName = Protocol.GetRecordingPhaseName(PhaseIndex);
                CommandsControl.Instance.RecDuration = Protocol.Phases[PhaseIndex].RecordingTime;
            }
        }

        private sealed class TemperatureChangedContext
        {
            public RecRepControl OwnerControl;
            public BioChipTemperatureChangedEventArgs TempArgs;

            public void EvaluateTemperature()
            {
                // Takes up to five readings and the differences between neighbours. If every
                // difference has the same sign, or all are zero, the icon gets false; otherwise it
                // gets true. Readings 36.0, 36.2, 36.1 give +0.2 and -0.1, which is mixed, so
                // true. With fewer than two readings there are no differences, All returns true
                // and the icon gets false.
                double[] differences = Functions.DiffBetweenAdjacentElements(TempArgs.TempHistory.Take(5).ToArray());
                if (differences.All(IsNonNegative) || differences.All(IsNonPositive))
                    OwnerControl.UpdateTemperatureStatusIcon(false);
                else
                    OwnerControl.UpdateTemperatureStatusIcon(true);

                // The numeric readout below is shown only in the debug version.
                if (!BWApp.IsDebugVersion)
                    return;

                OwnerControl.debugTextBox.Text = TempArgs.Temp.ToString("0.0");
                OwnerControl.debugTextBox.ForeColor = Color.Black;
                // Orange marks more than 2 degrees from the setpoint. With a setpoint of 37, a
                // reading of 39.5 turns orange.
                if (TempArgs.Temp > (double)(OwnerControl.TemperatureInput.Value + 2m) || TempArgs.Temp < (double)(OwnerControl.TemperatureInput.Value - 2m))
                    OwnerControl.debugTextBox.ForeColor = Color.Orange;

                // Checked after the orange test so red wins: a reading of 41 is red whatever the
                // setpoint.
                if (TempArgs.Temp < 28d || TempArgs.Temp > 40d)
                    OwnerControl.debugTextBox.ForeColor = Color.Red;
            }

            private static bool IsNonNegative(double value)
            {
                return value >= 0d;
            }

            private static bool IsNonPositive(double value)
            {
                return value <= 0d;
            }
        }

        private sealed class BioChipStatusHandler
        {
            public RecRepControl OwnerControl;
            public BioChipStatusChangedEventArgs Status;

            public void ApplyBioChipStatus()
            {
                // Passes whether a chip is mounted and whether its tag is valid to the temperature
                // controls.
                OwnerControl.UpdateTemperatureControlState(Status.Mounted, Status.IsChipTagValid);
            }
        }

        private sealed partial class RecordingCompletedContext
        {
            public RecRepControl OwnerControl;
            public AcqController.RecordingCompletedEventArgs Args;

            /// <summary>
            /// Finishes a recording or protocol: it reports success or failure, then resets the
            /// file name, labels and notes for the next run.
            /// </summary>
            public void HandleCompletion()
            {
                // For protocols, the progress handler is detached so no further events reach it;
                // the null check avoids removing a handler that was never kept.
                if (Args.IsProtocol && OwnerControl.longProgressChanged != null)
                    AcqController.AcquisitionProgressChanged -= OwnerControl.longProgressChanged;

                if (Args.Successfull)
                {
                    if (Args.IsProtocol)
                    {
                        AppMessagesManager.Instance.AddEvent(LoggingEventType.Information, "Protocol completed", new string[0]);
                        BottomToolStripManager.Instance.ShowLabel("Protocol completed", true);
                        MainForm.Instance.ShowMessageForm("", "Protocol completed!", "", BWMessageIcon.Info);
                    }
                    else
                    {
                        AppMessagesManager.Instance.AddEvent(LoggingEventType.Information, "Recording completed", new string[0]);
                        BottomToolStripManager.Instance.ShowLabel("Recording completed", true);
                        // The info dialog appears only when the protocol dock window is closed and
                        // the preference asks for it; the dialog's advanced result is passed to
                        // SetInformOnRecordingComplete.
                        if (!OwnerControl.protocolDockWindow.IsOpen && AppPreferences.Instance.warningPrompts.informOnRecordingComplete)
                        {
                            MainForm.Instance.ShowMessageForm("", "Recording completed!", "", BWMessageIcon.Info, BWMessageButtons.OK, true,
                                new Action<BaseMessageForm.DialogAdvResult>(SetInformOnRecordingComplete));
                        }
                    }
                }
                else
                {
                    // On failure the error text is shown and acquisition is stopped.
                    string title = Args.IsProtocol ? "Protocol Error!" : "Recording Error!";
                    MainForm.Instance.ShowMessageForm("", title, Args.Error, BWMessageIcon.FatalError);
                    AcqController.Stop();
                }

                // The reset below runs after success and after failure alike.
                AcqController.CanOverwriteRecFile = false;
                // The next file name is derived from the first source path, so SourceFilePaths
                // must have at least one entry.
                CommandsControl.Instance.FileName = IOUtilities.GetNextRecProgressiveFileName(IOUtilities.GetFileNameFromPath(OwnerControl.recordingInfo.SourceFilePaths[0], false));
                OwnerControl.loadProgressBar.Value = 0;
                OwnerControl.elapsedTimeLabel.Text = "Elapsed: --:--:--.-";
                OwnerControl.remainingTimeLabel.Text = "Remaining: --:--:--.-";
                OwnerControl.fileLengthLabel.Text = "File Length : --";
                OwnerControl.diskFreeSpaceLabel.Text = "Free Space: --";
                OwnerControl.diskFreeSpaceLabel.ForeColor = Color.Black;
                ((OrderedDictionary<string, string>)OwnerControl.experimentNotes).ResetValues();
                OwnerControl.ClearNotes(OwnerControl.experimentNotes, false);
            }
        }
    }
}
