/*
 * Part of the recorder/replayer control that draws red cursor and range marks on ZedGraph panes,
 * keeps the recording time, file size and disk space labels current, and answers the command bar
 * and the toolbar buttons. Most handlers branch on userMode: in Online mode they drive
 * AcqController and the BioCam (play, record, spikes, calibration, protocols), and in Offline mode
 * they drive the raw replayer and its visualization status. Shared fields such as channelCoords,
 * recordingInfo, acqProtocol and longProgressChanged link the steps, so a protocol started in
 * StartProtocolRecording can later be torn down by StopAllActivity. Callbacks that may come from
 * worker threads are marshalled onto the UI thread with BeginInvoke or Invoke before they touch
 * controls.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Reflection;
using ZedGraph;
using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataProcessing;
using CybeNix.GUI.Controls;
using CybeNix.GUI.Forms;
using CybeNix.Acquisition;

namespace CybeNix.GUI.UserControls
{
    public partial class RecRepControl : AnalysisControlBase, IDisposable
    {
        /// <summary>
        /// Function to display the borders of the interval between the given positions
        /// </summary>
        /// <param name="zgc"></param>
        /// <param name="xStart"></param>
        /// <param name="xEnd"></param>
        private void AddRangeBorderLines(ZedGraphControl zgc, double xStart, double xEnd)
        {
            // X positions are in axis scale units, while Y runs from 0.05 to 0.95 of the chart
            // height, so the red frame keeps its height whatever the Y zoom. The array holds the
            // two verticals at xStart and xEnd, then the bottom and top edges joining them.
            LineObj[] lines = new LineObj[]
                                  {
                                      new LineObj(Color.Red, xStart, 0.05, xStart, 0.95)
                                          {
                                              // Each line is drawn in front of the curves so the
                                              // frame stays visible over dense traces.
                                              ZOrder = ZOrder.A_InFront,
                                              Location = {CoordinateFrame = CoordType.XScaleYChartFraction}
                                          },
                                      new LineObj(Color.Red, xEnd, 0.05, xEnd, 0.95)
                                          {
                                              ZOrder = ZOrder.A_InFront,
                                              Location = {CoordinateFrame = CoordType.XScaleYChartFraction}
                                          },
                                      new LineObj(Color.Red, xStart, 0.05, xEnd, 0.05)
                                          {
                                              ZOrder = ZOrder.A_InFront,
                                              Location = {CoordinateFrame = CoordType.XScaleYChartFraction}
                                          },
                                      new LineObj(Color.Red, xStart, 0.95, xEnd, 0.95)
                                          {
                                              ZOrder = ZOrder.A_InFront,
                                              Location = {CoordinateFrame = CoordType.XScaleYChartFraction}
                                          }
                                  };
            // Nothing is removed first, so calling this again adds another frame on top of any
            // earlier one.
            zgc.GraphPane.GraphObjList.AddRange(lines);
        }

        /// <summary>
        /// Function to display a box showing the rec/replay area
        /// </summary>
        /// <param name="zgc"></param>
        /// <param name="xStart"></param>
        /// <param name="xEnd"></param>
        private void ReplaceCursorBox(ZedGraphControl zgc, double xStart, double xEnd)
        {
            // The box covers the whole chart height (0 to 1 in chart fraction) and xEnd - xStart
            // in scale units, filled with red at alpha 20 of 255 and no visible border. The
            // Cursors tag is what lets IsCursorItem find it again.
            BoxObj rectBox = new BoxObj(xStart, 0d, xEnd - xStart, 1d, Color.Transparent, Color.FromArgb(20, Color.Red))
                                 {
                                     Tag = new object[1] { GraphItemTypes.Cursors },
                                     ZOrder = ZOrder.A_InFront,
                                     Location = { CoordinateFrame = CoordType.XScaleYChartFraction }
                                 };
            // Every object tagged as a cursor is cleared before the new box is added, so at most
            // one box from this method stays on the pane; other cursor-tagged objects are removed
            // as well.
            zgc.GraphPane.GraphObjList.RemoveAll(IsCursorItem);
            zgc.GraphPane.GraphObjList.Add(rectBox);
        }

        /// <summary>
        /// Used as a RemoveAll predicate. Any object with a Tag must carry an object[] whose first
        /// element is a GraphItemTypes, or the casts throw; objects without a Tag are never treated
        /// as cursors.
        /// </summary>
        public static bool IsCursorItem(GraphObj graphObj)
        {
            if (graphObj.Tag != null &&
                (GraphItemTypes)((object[])graphObj.Tag)[0] == GraphItemTypes.Cursors)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Draws the cursor line with a marker at each side of it.
        /// </summary>
        private void DrawCursorMarkers(ZedGraphControl zgc, double xPosition, double yPosition, double width)
        {
            // The centre line and its plus marker are drawn first; the side markers below sit at
            // half the width on either side of xPosition.
            DrawVerticalCursorLine(zgc, xPosition, yPosition);

            double screenBottom = zgc.GraphPane.YAxis.Scale.Min;
            // Side ticks are 1/50 of the visible Y range, half the height of the centre line.
            // Example: Y from -100 to 100 gives a 4-unit tick starting at -100.
            double screenUpper = screenBottom + (zgc.GraphPane.YAxis.Scale.Max - screenBottom)/50.0;
            double xStart = xPosition - width/2.0;
            // Each side gets a VDash symbol at the cursor height plus a short vertical tick at the
            // bottom of the axis.
            zgc.GraphPane.AddCurve("", new double[] {xStart}, new[] {yPosition}, Color.Red, SymbolType.VDash);
            zgc.GraphPane.AddCurve("", new[] {xStart, xStart}, new[] {screenBottom, screenUpper}, Color.Red,
                                   SymbolType.None);

            xStart = xPosition + width/2.0;
            zgc.GraphPane.AddCurve("", new double[] {xStart}, new[] {yPosition}, Color.Red, SymbolType.VDash);
            zgc.GraphPane.AddCurve("", new[] {xStart, xStart}, new[] {screenBottom, screenUpper}, Color.Red,
                                   SymbolType.None);
        }

        /// <summary>
        /// Draws the cursor line.
        /// </summary>
        private void DrawVerticalCursorLine(ZedGraphControl zgc, double xPosition, double yPosition)
        {
            // Adds curves rather than graph objects, so these marks are drawn as unnamed curves
            // with an empty label.
            zgc.GraphPane.AddCurve("", new[] {xPosition}, new[] {yPosition}, Color.Red,
                                   SymbolType.Plus);
            double screenBottom = zgc.GraphPane.YAxis.Scale.Min;
            // The tick is 1/25 of the visible Y range. Example: Y from 0 to 50 gives a line from 0
            // to 2, drawn at the bottom of the axis.
            double screenUpper = screenBottom + (zgc.GraphPane.YAxis.Scale.Max - screenBottom)/25d;
            zgc.GraphPane.AddCurve("", new[] {xPosition, xPosition},
                                   new[] {screenBottom, screenUpper}, Color.Red, SymbolType.None);
        }

        /// <summary>
        /// Updates only the elapsed and remaining labels and the progress bar; the overload below
        /// also shows file size and disk space.
        /// </summary>
        public void UpdateTimeDisplay(double recordingTime)
        {
            if (InvokeRequired)
            {
                // Called off the UI thread, the call posts itself back to the UI thread with the
                // same argument and returns at once without waiting.
                BeginInvoke((MethodInvoker) (() => UpdateTimeDisplay(recordingTime)));
            }
            else
            {
                // Seconds are added to a fixed midnight and only the time of day is formatted,
                // which turns seconds into HH:mm:ss.f text.
                var elapsedTime = new DateTime(1978, 12, 7, 0, 0, 0).AddSeconds(recordingTime);
                var remainingTime = new DateTime(1978, 12, 7, 0, 0, 0).AddSeconds(recordingInfo.RecDurationSec - (recordingTime));

                elapsedTimeLabel.Text = "Elapsed: " + elapsedTime.ToString("HH:mm:ss.f");
                remainingTimeLabel.Text = "Remaining: " + remainingTime.ToString("HH:mm:ss.f");

                if (recordingTime <= recordingInfo.RecDurationSec)
                {
                    // Progress is scaled to 0–1000. Example: 30 s of a 120 s recording gives 250.
                    // Times past the set duration leave the bar unchanged.
                    loadProgressBar.Value = (int) (1000*recordingTime/recordingInfo.RecDurationSec);
                }
            }
        }

        public void UpdateTimeDisplay(double recordingTime, long fileLenght, long diskFreeSpace)
        {
            if (InvokeRequired)
            {
                // Posted back to the UI thread asynchronously with the same three values.
                BeginInvoke((MethodInvoker) (() => UpdateTimeDisplay(recordingTime, fileLenght, diskFreeSpace)));
            }
            else
            {
                var elapsedTime = new DateTime(1978, 12, 7, 0, 0, 0).AddSeconds(recordingTime);
                var remainingTime = new DateTime(1978, 12, 7, 0, 0, 0).AddSeconds(recordingInfo.RecDurationSec - recordingTime);

                elapsedTimeLabel.Text = "Elapsed: " + elapsedTime.ToString("HH:mm:ss.f");
                remainingTimeLabel.Text = "Remaining: " + remainingTime.ToString("HH:mm:ss.f");

                // Debug builds show a measured sampling rate in place of the file length.
                if (BWApp.IsDebugVersion)
                {
                    if (recordingTime < 1)
                    {
                        // Near the start (below 1 s) the start time is set again, set back by the
                        // recording time already reached, so the rate is measured from the start
                        // of the recording.
                        tstart = DateTime.Now.Subtract(new TimeSpan(0, 0, 0, 0, (int) (recordingTime*1000)));
                    }

                    // Samples expected over the recorded time divided by wall-clock seconds.
                    // Example: 10 s at a SamplingRate of 10000 over 10.5 real seconds shows
                    // 9523.81.
                    fileLengthLabel.Text = "Real Freq: " +
                                    (recordingTime*recordingInfo.SamplingRate/
                                     DateTime.Now.Subtract(tstart).TotalSeconds).ToString("#.00");
                }
                else
                {
                    fileLengthLabel.Text = String.Format(new FileSizeFormatProvider(), "File Length: {0:fs}", fileLenght);
                }

                diskFreeSpaceLabel.Text = String.Format(new FileSizeFormatProvider(), "Free Space: {0:fs}", diskFreeSpace);

                // The threshold is 1 GiB (1073741824 bytes); below it the free space label turns
                // red, otherwise black.
                if (diskFreeSpace < 1024*1024*1024L)
                {
                    diskFreeSpaceLabel.ForeColor = Color.Red;
                }
                else
                {
                    diskFreeSpaceLabel.ForeColor = Color.Black;
                }

                if (recordingTime <= recordingInfo.RecDurationSec)
                {
                    // Same 0–1000 scaling as the shorter overload.
                    loadProgressBar.Value = (int) (1000*recordingTime/recordingInfo.RecDurationSec);
                }
            }
        }

        /// <summary>
        /// Does nothing when no device is loaded, so channelCoords keeps its old value in that
        /// case.
        /// </summary>
        public void UpdateChannelsStatus(ChCoord[] selectableChCoords, ChCoord[] selectedChCoords)
        {
            if (device != null)
            {
                // Builds the status grid from the chip layout size and the recorded raw channels,
                // marking which channels may be selected and which are selected.
                deviceImage.SetChannelsStatus(Utilities.CreateDeviceImageChsStatus(device.MeaRecInfo.MeaChip.LayoutNRows,
                                                                                  device.MeaRecInfo.MeaChip.LayoutNCols,
                                                                                  device.MeaRecInfo.RawRecChs,
                                                                                  selectableChCoords, selectedChCoords,
                                                                                  null, null));
                channelCoords = selectedChCoords;
            }
        }

        #region ICommandSubscriber Members

        /// <summary>
        /// Builds the command bar flags from the AnalysisTabPageAttribute placed on an AnalysisPage
        /// enum member, found by reflection through the member's name.
        /// </summary>
        internal Dictionary<CommandsControl.Capabilities, bool> GetCapabilities()
        {
            var capabilitiesMap = new Dictionary<CommandsControl.Capabilities, bool>();

            switch (userMode)
            {
                case UserControlModes.Online:

                    // Online mode always reads the attribute of RecorderPage; every other mode
                    // reads that of ReplayViewRawTabPage.
                    AnalysisPage p = AnalysisPage.RecorderPage;
                    var fi = p.GetType().GetField(p.ToString());
                    var attr =
                        (AnalysisTabPageAttribute)
                        System.Attribute.GetCustomAttribute(fi, typeof (AnalysisTabPageAttribute));

                    // each analysis page defines globally whether they support the x and y axis commands
                    capabilitiesMap[CommandsControl.Capabilities.xAxisEnabled] = attr.XAxisCommandEnabled;
                    capabilitiesMap[CommandsControl.Capabilities.yAxisEnabled] = attr.YAxisCommandEnabled;

                    // Path and duration edits are allowed only while acquisition is stopped or
                    // only playing raw, never while a recording is running.
                    bool isNotRecordingRaw = AcqController.AcqStatus == AcqStatus.PlayRaw ||
                                             AcqController.AcqStatus == AcqStatus.Stop;
                    capabilitiesMap[CommandsControl.Capabilities.filePathModifiable] = attr.FilePathModifiable &&
                                                                                       isNotRecordingRaw;
                    capabilitiesMap[CommandsControl.Capabilities.filePathDoubleClicking] =
                        attr.FilePathDoubleClicking && isNotRecordingRaw;
                    capabilitiesMap[CommandsControl.Capabilities.durationModifiable] = attr.DurationModifiable &&
                                                                                       isNotRecordingRaw;

                    break;
                default:

                    // Replay mode: without a device the axis commands are off and double-clicking
                    // the file path is on, so a file can be picked.
                    p = AnalysisPage.ReplayViewRawTabPage;
                    fi = p.GetType().GetField(p.ToString());
                    attr = (AnalysisTabPageAttribute)System.Attribute.GetCustomAttribute(fi, typeof (AnalysisTabPageAttribute));

                    // each analysis page defines globally whether they support the x and y axis commands
                    capabilitiesMap[CommandsControl.Capabilities.xAxisEnabled] = rawVisualizationStatus !=
                                                                                 RawVisualizationStatus.ReplayerOn &&
                                                                                 attr.XAxisCommandEnabled &&
                                                                                 device != null;
                    // Unlike the X axis, the Y axis stays enabled while the replayer runs.
                    capabilitiesMap[CommandsControl.Capabilities.yAxisEnabled] = attr.YAxisCommandEnabled &&
                                                                                 device != null;

                    capabilitiesMap[CommandsControl.Capabilities.filePathModifiable] = attr.FilePathModifiable;
                    capabilitiesMap[CommandsControl.Capabilities.filePathDoubleClicking] =
                        attr.FilePathDoubleClicking && device == null;
                    capabilitiesMap[CommandsControl.Capabilities.durationModifiable] = attr.DurationModifiable;

                    break;
            }

            return capabilitiesMap;
        }

        /// <summary>
        /// Applies a selection made in the command bar to the device image, then in Online mode
        /// refreshes the raw graphs when the count fits.
        /// </summary>
        internal void OnSelectedChannelsChanged(CommandsControl.SelectedChannelsChangedEventArgs e)
        {
            channelCoords = e.SelectedChCoords;
            // The handler is detached while the image is changed from code, so these changes do
            // not raise ChannelsStatusChanged back into this control; it is attached again
            // straight after.
            deviceImage.ChannelsStatusChanged -= OnChannelsStatusChanged;

            deviceImage.DeselectAllChannels();
            deviceImage.SelectChannels(channelCoords);
            deviceImage.ChannelsStatusChanged += OnChannelsStatusChanged;

            // In Offline mode only the device image is updated.
            if (userMode != UserControlModes.Online) return;

            // Graphs stay hidden while the selection is empty or too large; each such case shows a
            // hint and stores the command bar status.
            graphsPanel.Visible = false;

            // show instructions to select channels for the first time
            if (SelectedChCoords.Length == 0)
            {
                BottomToolStripManager.Instance.ShowLabel(
                    "Select up to " + Convert.ToString(AppPreferences.Instance.graphsSettings.maxNoOfRawTraces) +
                    " channels to display raw data", true);
                CommandsControl.Instance.StoreStatus();
                return;
            }

            if (SelectedChCoords.Length > AppPreferences.Instance.graphsSettings.maxNoOfRawTraces)
            {
                BottomToolStripManager.Instance.ShowLabel(
                    "A maximum of " + Convert.ToString(AppPreferences.Instance.graphsSettings.maxNoOfRawTraces) +
                    " channels can be displayed", true);
                CommandsControl.Instance.StoreStatus();
                return;
            }

            graphsPanel.Visible = true;

            // When stopped, graphs are rebuilt for the new channels; in buffer mode they show the
            // frames chosen in the noise form.
            if (AcqController.AcqStatus == AcqStatus.Stop)
            {
                SetupGraphs(channelCoords);
                return;
            }

            if (AcqController.AcqStatus == AcqStatus.StopBufferMode)
            {
                RefreshGraphData(channelCoords, evaluateNoiseForm.StartFrameGraphs,
                                 evaluateNoiseForm.NFramesGraphs);
                return;
            }

            // While running, nothing is drawn unless the control is busy.
            if (!isBusy) return;

            var vectIndex = device.RawBuffer.GetFirstDataNumber(graphWorker);
            int displayIntervalNFrames = (int) recordingInfo.MsToFrames(UserSettings.Instance.rrdSettings.rawDisplayedInterval);

            // Only redraws when a full display window is already in the buffer. Example: first
            // frame 5000 with a 2000-frame window and last frame 6500 skips this refresh.
            if (vectIndex + displayIntervalNFrames > device.RawBufferLastFrame) return;

            RefreshGraphData(channelCoords, vectIndex, displayIntervalNFrames);
        }

        internal void OnAxisConfigurationChanged(CommandsControl.AxisConfigurationChangedEventArgs e)
        {
            // update the color scale limits
            colorScaleImage.MinimumScaleValue = (float) e.AxisConfig.YAxisLowVal;
            // The colour scale follows the Y axis limits, converted to float.
            colorScaleImage.MaximumScaleValue = (float) e.AxisConfig.YAxisHighVal;

            // Passes the new axis limits to the graphs; what the two false flags select is decided
            // inside graphsHandler.
            graphsHandler.UpdateGraphsZoomState(e.AxisConfig, false, false);
        }

        internal void OnExpFilePathChanged(CommandsControl.ExpFilePathChangedEventArgs e)
        {
            // Only Online mode reacts; in other modes the new path is ignored.
            switch (userMode)
            {
                case UserControlModes.Online:
                    // The directory is stored in user settings only when it exists; the
                    // destination path is set in both branches.
                    if (Directory.Exists(e.FilePath))
                    {
                        UserSettings.Instance.rrdSettings.recordingFilePath = e.FilePath;
                        recordingInfo.OnRecordingSetDestPath(e.FullFilePath);
                    }
                    else
                        recordingInfo.OnRecordingSetDestPath(e.FullFilePath);

                    // The overwrite choice from the event goes to the controller before the menu
                    // item is enabled and unchecked.
                    AcqController.CanOverwriteRecFile = e.CanOverwrite;

                    CheckableMenuItem.Enabled = true;
                    CheckableMenuItem.Checked = false;
                    break;
            }
        }

        /// <summary>
        /// The duration is given in seconds; it is ignored outside Online mode.
        /// </summary>
        internal void OnRecordingDurationChanged(int durationSec)
        {
            if (userMode == UserControlModes.Online)
            {
                recordingInfo.OnRecordingSetDuration(durationSec, TimeUnitMeasures.Seconds);
            }
        }

        #endregion

        #region Event Handlers

        private void OnSettingsChanged(object sender, SettingsControl.SettingsChangedEventArgs e)
        {
            // Only RrdSettings changes are handled; other settings types are ignored.
            var rrdSettings = e.AnalysisSettingsBase as RrdSettings;

            if (rrdSettings != null)
            {
                // Compares the stored settings with the current user settings, not with the
                // event's object, and acts only while the control is visible.
                if (Visible && (this.rrdSettings == null || !this.rrdSettings.SettingsEqual(UserSettings.Instance.rrdSettings)))
                {
                    // The event's settings are stored through Clone, and in Offline mode the
                    // replayer is redrawn at the frame the track bar points to.
                    this.rrdSettings = (RrdSettings) e.AnalysisSettingsBase.Clone();
                    if (userMode == UserControlModes.Offline)
                    {
                        PlotAllDataReplayer(device, frameTrackBar.Value);
                    }
                }
            }
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // A pending redraw runs only when the control becomes visible and the invalidated flag
            // is set; hiding or design mode does nothing.
            if (!Visible || DesignMode) return;

            if (invalidated)
            {
                Redraw();
            }
        }

        private void OnPlayButtonClicked(object sender, SplitButton.ClickEventArgs e)
        {
            // "play" starts acquisition or replay, "protocol" opens the protocol dialog; any other
            // id does nothing.
            bool isPlay = e.Id == "play";

            if (isPlay)
            {
                // Starting a plain play closes the protocol window first.
                protocolDockWindow.Close();

                Cursor.Current = Cursors.WaitCursor;

                if (userMode == UserControlModes.Online)
                {
                    //Start acqusitition
                    AcqController.Play();
                    // Spike detection is turned on together with play when the spikes button is
                    // already checked.
                    if (showSpkSplitButton.Checked)
                        AcqController.SpikesOn();
                }
                else if (userMode == UserControlModes.Offline)
                {
                    //Start raw player
                    StartReplaying();
                    // After the replayer starts, the view switches to its ReplayerOn state, which
                    // also turns off the X axis commands in GetCapabilities.
                    ApplyVisualizationStatus(RawVisualizationStatus.ReplayerOn);
                }

                Cursor.Current = Cursors.Default;
            }
            else if (e.Id == "protocol")
            {
                // Reference offset calibration is stopped before the protocol dialog opens.
                AcqController.BioCam.StopReferenceOffsetCalibration();

                protocolDockWindow.Open();
                acqProtocolControl.ResetPosition();

                var newAcqProtocolForm = new AcqProtocolForm();
                // The dialog is preloaded with the last protocol so earlier edits are kept.
                if (acqProtocol != null)
                    newAcqProtocolForm.AcqProtocol = acqProtocol;

                DialogResult dr = newAcqProtocolForm.ShowDialog(ParentForm);
                // The dialog's protocol is kept even when the dialog is cancelled; only OK starts
                // a recording.
                acqProtocol = newAcqProtocolForm.AcqProtocol;

                if (dr == DialogResult.OK)
                {
                    StartProtocolRecording(newAcqProtocolForm.AcqProtocol);
                }
            }
        }

        private void StartProtocolRecording(AcqProtocol acqProtocol)
        {
            // A protocol without recording phases starts nothing.
            var protocolContext = new ProtocolContext { Protocol = acqProtocol, OwnerControl = this };

            // Start with delay
            if (protocolContext.Protocol.NRecordingPhases > 0)
            {
                var progressHandler = new CountdownProgressHandler { Context = protocolContext };

                this.acqProtocol = protocolContext.Protocol;
                acqProtocolControl.Value = protocolContext.Protocol;
                acqProtocolControl.OnlineMode = true;

                // The record split button is set to match the protocol's recording mode; any mode
                // other than Raw or Spk shows "rawspikes".
                switch (protocolContext.Protocol.RecMode)
                {
                    case RecMode.Raw:
                        recSplitButton.SelectedButtonId = "raw";
                        break;
                    case RecMode.Spk:
                        recSplitButton.SelectedButtonId = "spikes";
                        break;
                    default:
                        recSplitButton.SelectedButtonId = "rawspikes";
                        break;
                }

                progressHandler.LastPhase = 0;
                // Phase 0 recording info is applied on the UI thread before the run starts.
                InvokeProtocolRun(protocolContext.Protocol, progressHandler.LastPhase);

                progressHandler.Countdown = new CountdownForm("Recording in:");
                // The countdown handler is kept in longProgressChanged so StopAllActivity can
                // detach it later; it must be attached before Run so no progress report is missed.
                longProgressChanged = progressHandler.OnProgress;
                AcqController.AcquisitionProgressChanged += longProgressChanged;
                AcqController.Run(protocolContext.Protocol);
            }
        }

        private void InvokeProtocolRun(AcqProtocol acqProtocol, int phaseIndex)
        {
            var runState = new ProtocolRunState { Protocol = acqProtocol, PhaseIndex = phaseIndex };
            // Invoke blocks until ApplyRecordingInfo has finished on the UI thread.
            Invoke(new MethodInvoker(runState.ApplyRecordingInfo));
        }

        private void OnStopButtonClicked(object sender, SplitButton.ClickEventArgs e)
        {
            StopAllActivity();
        }

        private void StopAllActivity()
        {
            Cursor.Current = Cursors.WaitCursor;

            if (userMode == UserControlModes.Online)
            {
                // Online stop: calibration is stopped, then acquisition, then any protocol
                // countdown handler is detached.
                IBioCam cam = AcqController.BioCam;
                cam.StopReferenceOffsetCalibration();

                AcqController.Stop();

                // kill the GUI delay rec or play start/stop event handler
                if (longProgressChanged != null)
                    AcqController.AcquisitionProgressChanged -= longProgressChanged;
            }
            else if (userMode == UserControlModes.Offline)
            {
                // Offline stop: the replayer stops and the view returns to FullView.
                StopReplaying();
                ApplyVisualizationStatus(RawVisualizationStatus.FullView);
            }
            // The closed-loop status is reset in every mode.
            closedLoopStatus = ClosedLoopServer.Status.Empty;

            Cursor.Current = Cursors.Default;
        }

        private void OnRecordButtonClicked(object sender, SplitButton.ClickEventArgs e)
        {
            // When recSplitButton is checked, a click turns recording off instead of starting it.
            if (recSplitButton.Checked)
            {
                // Turning recording off skips the calibration stop and the error reset below.
                AcqController.RecOff();
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            // The acquisition error count is cleared at each new recording start.
            acquisitionErrorCount = 0;

            AcqController.BioCam.StopReferenceOffsetCalibration();

            // The button id picks the recording mode: raw, spikes, or both. An unknown id starts
            // nothing.
            if (e.Id == "raw")
            {
                AcqController.RecOn(RecMode.Raw, -1);
            }
            else if (e.Id == "spikes")
            {
                AcqController.RecOn(RecMode.Spk, -1);
            }
            else if (e.Id == "rawspikes")
            {
                AcqController.RecOn(RecMode.RawSpk, -1);
            }

            Cursor.Current = Cursors.Default;
        }

        private void OnSpikesButtonClicked(object sender, SplitButton.ClickEventArgs e)
        {
            // Toggles spike display against the current acquisition status rather than the button
            // state.
            if (!AcqController.AcqStatus.IsShowingSpikes())
            {
                AcqController.SpikesOn();
            }
            else
            {
                AcqController.SpikesOff();
            }
        }

        private void OnChipTypeChanged(object sender, SplitButton.SelectedChangedEventArgs e)
        {
            // update global preferences
            ref RecRepSettings rrsettings = ref AppPreferences.Instance.recRepSettings;
            // Only the "al" id selects the aluminium chip; every other id clears the flag.
            bool newIsAluminium = (e.Id == "al");
            rrsettings.biochipIsLegacyAluminum = newIsAluminium;

            acqSettingsOnline.IsAluminumChip = AppPreferences.Instance.recRepSettings.biochipIsLegacyAluminum;

            // The updated online settings are sent to the controller at once.
            AcqController.SetAcqSettingsOnline(acqSettingsOnline);
        }

        private void OnCalibrationButtonClicked(object sender, SplitButton.ClickEventArgs e)
        {
            // Calibration controls are locked while the reference offset calibration runs.
            calibrationSplitButton.ReadOnly = true;
            calibrationTrackBar.Enabled = false;

            AcqController.BioCam.StartReferenceOffsetCalibration();
            calibrationSplitButton.CurrentButtonImage = CybeNix.Properties.Resources.ConnecAmpGO_22x22;
        }

        private void OnBiasScrollChanged(object sender, EventArgs e)
        {
            IBioCam cam = AcqController.BioCam;

            if (cam != null)
            {
                // The offset is set only when a BioCam is present and supports a programmable
                // reference offset.
                bool MCSupportsIt = AcqController.BioCam.DoesSupportFunc(BioCamFunc.ProgrammableReferenceOffset);
                if (MCSupportsIt)
                {
                    // Maps the track bar value onto an offset starting at -600. Example: value 50
                    // with Minimum 0 and Maximum 100 gives -300; the double cast keeps the
                    // division from being an integer one.
                    double newValue = -600d + (double) calibrationTrackBar.Value/(calibrationTrackBar.Maximum - calibrationTrackBar.Minimum)*600;
                    AcqController.BioCam.SetReferenceOffset( newValue );
                    debugLabel.Text = "Ampl. bias = " + newValue.ToString("0.0");
                }
            }
        }

        private void OnClosedLoopCheckedChanged(object sender, EventArgs e)
        {
            IBioCam cam = AcqController.BioCam;

            bool MCSupportsIt = cam != null && AcqController.BioCam.DoesSupportFunc(BioCamFunc.ClosedLoop);
            // Without a BioCam or closed-loop support, a message is shown and the check is
            // reverted.
            if (!MCSupportsIt)
            {
                MainForm.Instance.ShowMessageForm(String.Empty, "Missing Component",
                                                  "Impossible to activate the closed-loop mode. The required module for the Closed-Loop feature is either missing or not activated. Please contact the customer support.",
                                                  BWMessageIcon.Info);

                // restore the status of the button
                closedLoopButton.CheckedChanged -= OnClosedLoopCheckedChanged;
                // The handler is detached while the check is reverted so the change does not raise
                // this handler again and repeat the message.
                closedLoopButton.Checked = !closedLoopButton.Checked;
                closedLoopButton.CheckedChanged += OnClosedLoopCheckedChanged;

                return;
            }
            // With support present, the current acquisition settings are applied, passing false as
            // the second argument.
            ApplyAcqSettings(acqSettings, false);
        }
        #endregion
    }
}
