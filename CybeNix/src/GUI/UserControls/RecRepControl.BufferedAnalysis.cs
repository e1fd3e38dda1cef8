/*
 * Applies acquisition settings to the recording info, the acquisition controller, the graphs and
 * the device image, and then updates the closed-loop button on the UI thread.
 * DeviceImageRefreshCycle and GraphsRefreshCycle each register a worker with the raw buffer and
 * then loop until cancelled. On each pass they take a turn from the acquisition scheduler, read a
 * window of frames and hand the results to the UI, either through BeginInvoke or through the
 * shared channelStateHolder. Spike timestamps from the analyzer event are kept in per-channel
 * bounded lists, which BuildSpikeEvents turns into vertical lines and SetSpikeLowerBounds trims as
 * the graph window moves. Notes are rebuilt as label and textbox pairs, and graphs are built and
 * redrawn for each channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using CybeNix.GUI.Forms;
using CybeNix.Configurations;
using ZedGraph;
using CybeNix.DataProcessing;
using CybeNix.Diagnostic;
using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.DataStorage;
using static CybeNix.Acquisition.ClosedLoopServer;
using static CybeNix.Common.Utilities;
using Label = System.Windows.Forms.Label;

namespace CybeNix.GUI.UserControls
{
    public partial class RecRepControl : AnalysisControlBase
    {
        #region Parent's Events Handling
        /// <summary>
        /// Changes the settings object it is given, taking the closed-loop flag from the button and
        /// the buffer count from preferences, then pushes it to every consumer. Returns false only
        /// for AcqBoardException; any other exception type reaches the caller.
        /// </summary>
        public bool ApplyAcqSettings(AcqSettings acqSettings, bool discardApplyingNoiseSettings = false)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                {
                    // The button state overrides whatever closed-loop flag the caller put in the
                    // settings.
                    acqSettings.EnableClosedLoopMode = closedLoopButton.Checked;
                    acqSettings.ClosedLoopNBuffers = AppPreferences.Instance.recRepSettings.closedLoopNBuffers;
                    // The resource icon has black replaced by the acquisition color, and the
                    // disabled image is a grayscale copy of its 21x24 area.
                    colorButton.CurrentButtonImage = (Image)GuiUtilities.ChangeColor(
                        CybeNix.Properties.Resources.fyk, Color.Black, acqSettings.Color, 1);
                    colorButton.CurrentButtonDisabledImage = (Image)GuiUtilities.ToGrayScale(
                        colorButton.CurrentButtonImage, new Rectangle(0, 0, 21, 24), false);

                    // The stored reference is read later by InvokeAcqStatusUpdate when it decides
                    // whether closed loop can be enabled.
                    this.acqSettings = acqSettings;
                    recordingInfo.OnRecordingSetAcqBoardSettings(acqSettings);
                    recordingInfo.OnRecordingChangeSettings(acqSettings.AcqChs);
                    recordingInfo.SetRawStream(acqSettings.RawRecChs);
                    recordingInfo.SetSpikeStream(acqSettings.SpikeRecChs, acqSettings.SpikeDetParams);

                    // signal evaluation mode
                    if (!discardApplyingNoiseSettings)
                    {
                        // Manual evaluation without stored values opens the noise form instead of
                        // applying anything; otherwise the mode and values are passed on. With
                        // discardApplyingNoiseSettings set, this whole step is skipped and the
                        // current noise evaluation stays.
                        if (acqSettings.NoiseEvaluation == NoiseEvaluation.Manual &&
                            acqSettings.ManualNoiseValues == null)
                            ShowEvaluateNoiseForm(false, acqSettings);
                        else
                            recordingInfo.OnRecordingSetNoiseEvaluation(acqSettings.NoiseEvaluation,
                                                                   acqSettings.ManualNoiseValues);
                    }

                    recordingInfo.OnRecordingAllStreamsEnabledState(false);

                    // A configured system output channel becomes a one-element array; ChCoord.None
                    // gives an empty array.
                    recordingInfo.MeaChip.SystemChs = acqSettings.SystemChOutput != ChCoord.None
                       ? new[] { acqSettings.SystemChOutput }
                       : new ChCoord[0];

                    // The controller only receives the settings in a 64-bit process; in a 32-bit
                    // process this step is skipped.
                    if (Environment.Is64BitProcess)
                    {
                        AcqController.SetAcqSettings(recordingInfo);
                        AcqController.SetAcqSettingsOnline(acqSettingsOnline);
                    }

                    // The graph handler and the axis configuration get the same sampling rate, so
                    // their frame and time conversions agree.
                    graphsHandler.SamplingRate = recordingInfo.SamplingRate;
                    axisConfiguration.SamplingRate = recordingInfo.SamplingRate;

                    // Any selected channel that is no longer recorded is deselected before the
                    // channel statuses are rebuilt from the new set of recorded channels.
                    deviceImage.DeselectChannels(
                        deviceImage.GetSelectedChannelCoords().Except(recordingInfo.AllRecChs).ToArray());
                    deviceImage.SetChannelsStatus(Utilities.CreateDeviceImageChsStatus(
                        recordingInfo.MeaChip.LayoutNRows, recordingInfo.MeaChip.LayoutNCols,
                        recordingInfo.AllRecChs, recordingInfo.AllRecChs, null, null, null));

                    // The control must be hosted in a RecorderTabbedDocument, because this cast
                    // throws for any other parent.
                    CommandsControl.Instance.SetComponentsOnline(((RecorderTabbedDocument)this.Parent).BWGuid,
                        recordingInfo, AxisConfiguration, SelectableChCoords, SelectedChCoords);
                }
                // The status refresh is queued only after all settings are in place, so the
                // closed-loop check sees the new acqSettings.
                InvokeAcqStatusUpdate(AcqController.AcqStatus);
                Cursor.Current = Cursors.Default;
                return true;
            }
            catch (AcqBoardException ex)
            {
                // The error is reported to the user, and the false result tells the caller that
                // the settings were not applied.
                MainForm.Instance.ShowMessageForm("Error", "Acquisition settings error",
                                                  ex.Message, BWMessageIcon.FatalError);
                return false;
            }
        }

        /// <summary>
        /// Has an effect only in online mode, using the current graph arrangement and the
        /// hide-adornments toggle.
        /// </summary>
        internal void UpdateGraphsArrangement()
        {
            if (userMode == UserControlModes.Online)
                graphsHandler.UpdateGraphs(GraphicsToolStripManager.Instance.GetGraphArrangement(),
                                GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.hideAdornments));
        }

        /// <summary>
        /// Returns silently until the window handle exists, because BeginInvoke needs one. The
        /// update is posted to the UI thread and runs later, not immediately.
        /// </summary>
        private void InvokeAcqStatusUpdate(AcqStatus e)
        {
            if (!IsHandleCreated)
                return;
            this.BeginInvoke(new MethodInvoker(() =>
            {
                new AcqStatusNotifier { OwnerControl = this, Status = e }.UpdateControlsForStatus();
                switch (e)
                {
                    // When acquisition stops, closed loop is offered only if the button is checked
                    // and the stored settings, which copy that button in ApplyAcqSettings, also
                    // enable it.
                    case AcqStatus.Stop:
                        {
                            ClosedLoopEnable("Closed loop mode",
                                closedLoopButton.Checked && acqSettings != null && acqSettings.EnableClosedLoopMode);
                        }
                        break;
                    // The button is disabled while any closed-loop session state is reported.
                    case AcqStatus.ClosedLoopStopped:
                    case AcqStatus.ClosedLoopActive:
                    case AcqStatus.ClosedLoopPaused:
                        {
                            ClosedLoopEnable("Closed loop mode", false);
                        }
                        break;
                    // BufferMode leaves the button as it is, and so does any status not listed
                    // here.
                    case AcqStatus.BufferMode:
                        break;
                }
            }));
        }

        /// <summary>
        /// Enables or disables the closed-loop button and sets its tooltip.
        /// </summary>
        private void ClosedLoopEnable(string toolTipText, bool enabled)
        {
            closedLoopButton.CurrentButtonToolTipText = toolTipText;
            closedLoopButton.CurrentButtonEnabled = enabled;
        }
        #endregion


        #region Buffered Analysis

        #region DeviceImage Buffered Analysis
        /// <summary>
        /// Throws when the window [startFrame, startFrame + nIntFrames] is not inside the buffered
        /// range. Variation reads the whole window for the channel indices, while Potential reads
        /// one frame in the middle of it; for example, startFrame 1000 with nIntFrames 200 reads
        /// frame 1100. Per-channel values go into channelStateHolder.samples through Parallel.For
        /// and are then pushed to the device image. DeviceImageRefreshCycle must have set up
        /// channelStateHolder and parallelOptions first.
        /// </summary>
        public void DeviceImageRefreshOnce(long startFrame, int nIntFrames)
        {
            // For each required frame, the complete channels set is used
            if (startFrame < device.RawBufferFirstFrame ||
                startFrame + nIntFrames > device.RawBufferLastFrame)
                throw new IndexOutOfRangeException("The requested position is out of the range of available buffered data.");

            // The display bounds stay at 0 unless data was read without overflow.
            bool overflow = false;
            double dispMinBoundADu = 0.0;
            double dispMaxBoundADu = 0.0;
            switch (UserSettings.Instance.rrdSettings.deviceImageDisplayedValue)
            {
                case DeviceImageDisplayedValue.Variation:
                    {
                        var data = device.RawBuffer.GetValues(deviceImageRefreshWorker, startFrame,
                            nIntFrames, channelStateHolder.channelIndices, out overflow);
                        if (!overflow && data.Length > 0)
                        {
                            // The Y axis limits are converted to digital units so they match the
                            // raw samples; only Variation passes the lower bound on as MinScale.
                            device.AnalogToDigital(axisConfiguration.YAxisLowVal, out dispMinBoundADu);
                            device.AnalogToDigital(axisConfiguration.YAxisHighVal, out dispMaxBoundADu);
                            Parallel.For(0, channelStateHolder.channelCoords.Length,
                                parallelOptions, new DeviceImageRefreshState { OwnerControl = this,
                                Samples = data, MinScale = dispMinBoundADu }.ComputeVariance);
                        }
                    }
                    break;
                case DeviceImageDisplayedValue.Potential:
                    {
                        var data = device.RawBuffer.GetValues(deviceImageRefreshWorker, startFrame +
                            nIntFrames / 2, 1, out overflow);
                        if (!overflow && data.Length > 0)
                        {
                            device.AnalogToDigital(axisConfiguration.YAxisLowVal, out dispMinBoundADu);
                            device.AnalogToDigital(axisConfiguration.YAxisHighVal, out dispMaxBoundADu);
                            Parallel.For(0, channelStateHolder.channelCoords.Length,
                                parallelOptions, new DeviceImageRefreshState { OwnerControl = this,
                                Samples = data }.ComputePotential);
                        }
                    }
                    break;
                case DeviceImageDisplayedValue.None:
                    // Clearing the array makes the display block below be skipped.
                    channelStateHolder.samples = null; // Skip rendering cycle
                    break;
            }
            // This block runs unless the None case cleared the samples array.
            if (channelStateHolder.samples != null)
            {
                deviceImage.MinimumDisplayedValue = dispMinBoundADu;
                deviceImage.MaximumDisplayedValue = dispMaxBoundADu;
                deviceImage.SetDisplayedValues(channelStateHolder.samples);

                // Since we didn't refresh for the images with potential displayed, we must also ignore the spike events
                if (recordingInfo.IsSetSpikeStream && channelStateHolder.spikeChTags != null)
                {
                    // Refresh device image spike detection edges
                    deviceImage.SpikeDetectionEdgesUpdate(device.MeaRecInfo.MeaChip.CreateVirtualLayout(channelStateHolder.spikeChTags));
                    // spikeChTags is set by the spike-analysis handler and cleared here, so edges
                    // are updated once per reported spike batch.
                    channelStateHolder.spikeChTags = null;
                }
            }
        }

        /// <summary>
        /// Meant to run on a background thread until the token is cancelled. It fills
        /// channelStateHolder with the recorded channel coordinates, their raw-buffer indices and a
        /// rows-by-columns sample grid, then caps parallel work at 4 threads and registers its
        /// worker. Each pass asks the scheduler for a turn and refreshes from the newest
        /// varianceBin window. It always signals completion in the finally block so the scheduler
        /// is not left waiting. Exceptions are logged and the loop carries on.
        /// </summary>
        public void DeviceImageRefreshCycle(CancellationToken cancel)
        {
            // PREPARE RENDERING: free channels data
            var allTags = recordingInfo.AllRecChs; // extract virtual prop for speed in loop
            channelStateHolder.channelCoords = allTags;
            channelStateHolder.channelIndices =
                device.RawBufferChsToIndexes(recordingInfo.AllRecChs);
            channelStateHolder.samples = new double[device.MeaRecInfo.MeaChip.LayoutNRows][];
            for (int i = 0; i < channelStateHolder.samples.Length; i++)
                channelStateHolder.samples[i] = new double[device.MeaRecInfo.MeaChip.LayoutNCols];

            parallelOptions = new ParallelOptions();
            parallelOptions.MaxDegreeOfParallelism = 4;

            device.RawBuffer.Register(deviceImageRefreshWorker);

            // OPERATIONS
            BottomToolStripManager.Instance.InitializeProgressBar(0, 100);
            pendingStepCount = 0;
            while (!cancel.IsCancellationRequested)
            {
                // Wait for any buffer change
                AcqController.Scheduler.RequestToStart(deviceImageRefreshWorker);
                try
                {
                    // The variance bin in ms becomes a frame count. If that count is 200 and the
                    // buffer spans 1000..5000, the window is 4800..5000; the refresh needs more
                    // than one bin of data in the buffer.
                    int mSecInt = (int)recordingInfo.MsToFrames(UserSettings.Instance.rrdSettings.varianceBin);
                    if (device.RawBufferLastFrame - mSecInt > device.RawBufferFirstFrame)
                    {
                        DeviceImageRefreshOnce(device.RawBufferLastFrame - mSecInt, mSecInt);
                        // The worker's buffered values are dropped only after a successful
                        // refresh; when the window did not fit, they are kept for the next pass.
                        device.RawBuffer.RemoveAllValues(deviceImageRefreshWorker);
                    }
                }
                catch (Exception e) { AppMessagesManager.Instance.AddException(e); }
                finally
                {
                    AcqController.Scheduler.SignalCompletion(deviceImageRefreshWorker);
                }

            }
        }

        /// <summary>
        /// Statuses that are not enabled are ignored; enabled ones have their closed-loop refresh
        /// posted to the UI thread.
        /// </summary>
        private void InvokeClosedLoopStatusUpdate(Status e)
        {
            if (!e.Enabled)
                return;
            this.BeginInvoke(new MethodInvoker(new ClosedLoopStatusNotifier { OwnerControl = this, ReaderStatus = e }.RefreshClosedLoop));
        }
        #endregion

        #region Graphs Buffered Analysis
        /// <summary>
        /// Reads from a shallow copy of channelCoords, so a later change to the field's elements
        /// does not alter this read or the drawing posted from it.
        /// </summary>
        public void GraphsRefreshOnce(long reqStartFrame, int reqNFrames)
        {
            RefreshGraphData(((ChCoord[])channelCoords.Clone()),
                                reqStartFrame, reqNFrames);
        }

        /// <summary>
        /// Throws when the request does not overlap the buffer at all. A request fully inside the
        /// buffer is read directly. Otherwise the request is clipped to the buffered range and
        /// zero-padded back to reqNFrames. For a buffer of 1000..5000 and a request of 900 for 300,
        /// firstFrame is 1000 and nFrames is 200, copied at offset 100, which leaves the first 100
        /// samples at 0.
        /// </summary>
        private void RefreshGraphData(ChCoord[] chsToRead, long reqStartFrame, int reqNFrames)
        {
            // Unsafe: because RawBuffer might change inadvertently
            if (reqStartFrame + 1 > device.RawBufferLastFrame ||
                reqStartFrame + reqNFrames < device.RawBufferFirstFrame)
                throw new IndexOutOfRangeException("The requested range is out of the buffered available range.");
            bool overflow;

            // Normal condition, <<inside>> range.
            if (reqStartFrame >= device.RawBufferFirstFrame &&
                reqStartFrame + reqNFrames <= device.RawBufferLastFrame)
            {
                overflow = false;
                int[] indexes = device.RawBufferChsToIndexes(chsToRead);
                short[][] values = device.RawBuffer.GetValues(graphWorker,
                    reqStartFrame, reqNFrames, indexes, out overflow);
                if (!overflow && values.Length > 0)
                {
                    // Raw digital samples are converted to analog values for each channel.
                    double[][] valuable = device.DigitalToAnalog(values);
                    var displayedData = new DisplayedData();
                    displayedData.y = valuable;
                    // Spike events are built before the x loop below, because that loop advances
                    // reqStartFrame.
                    displayedData.spikeEvents =
                        BuildSpikeEvents(chsToRead,
                        reqStartFrame, reqStartFrame + reqNFrames);
                    // The x values are absolute frame numbers from the requested start, such as
                    // 900, 901 and so on.
                    displayedData.x = new double[reqNFrames];
                    for (int i = 0; i < reqNFrames; i++)
                        displayedData.x[i] = reqStartFrame++;

                    // Drawing is posted to the UI thread, and the middle sample index is the point
                    // DrawRawTrace centers the X axis on.
                    this.BeginInvoke(new MethodInvoker(delegate
                                                           {
                                DrawRawTrace(displayedData, chsToRead, displayedData.x.Length / 2);
                            }));
                }
                return;
            }

            long firstFrame = reqStartFrame;
            long nFrames = reqNFrames;
            if (reqStartFrame < device.RawBufferFirstFrame)
            {
                firstFrame = device.RawBufferFirstFrame;
                nFrames = reqNFrames - (long)(device.RawBufferFirstFrame - reqStartFrame);
            }
            // Clips the end as well. A request of 4900 for 300 against a last frame of 5000 gives
            // nFrames 100, copied at offset 0, which leaves the tail zero.
            if (firstFrame + nFrames > device.RawBufferLastFrame)
            {
                nFrames = (device.RawBufferLastFrame - firstFrame);
            }

            overflow = false;
            {
                int[] indexes = device.RawBufferChsToIndexes(chsToRead);
                short[][] values = device.RawBuffer.GetValues(graphWorker,
                    firstFrame, (int)nFrames, indexes, out overflow);
                if (!overflow && values.Length > 0)
                {
                    double[][] values2 = new double[chsToRead.Length][];
                    for (int i = 0; i < chsToRead.Length; i++)
                    {
                        // Each row is sized to the full request, so positions outside the copied
                        // range keep the default 0.0.
                        values2[i] = new double[reqNFrames];
                        Array.Copy(device.DigitalToAnalog(values[i]), 0, values2[i],
                             (firstFrame - reqStartFrame), nFrames);
                    }
                    var displayedData = new DisplayedData();
                    displayedData.y = values2;
                    displayedData.spikeEvents =
                        BuildSpikeEvents(chsToRead,
                        reqStartFrame, reqStartFrame + reqNFrames);
                    displayedData.x = new double[reqNFrames];
                    for (int i = 0; i < reqNFrames; i++)
                        displayedData.x[i] = reqStartFrame++;

                    this.BeginInvoke(new MethodInvoker(delegate
                                                           {
                                DrawRawTrace(displayedData, chsToRead, displayedData.x.Length / 2);
                            }));
                }
            }
        }

        /// <summary>
        /// Resets the read position and creates one empty bounded list per spike channel tag,
        /// replacing the previous dictionary, then registers the graph worker and unregisters it in
        /// the finally block. Reading happens only while the control is visible and the channel
        /// count is above 0 and below the raw trace limit. Exceptions inside a pass are discarded,
        /// completion is still signaled, and the loop continues.
        /// </summary>
        public void GraphsRefreshCycle(CancellationToken cancel)
        {
            try
            {
                lastFrameNumber = 0;

                ushort[] spikeTags = recordingInfo.MeaChip.ChsToTags(recordingInfo.SpikeRecChs);
                boundedListsByChannel = new Dictionary<ushort, BoundedList<double>>();

                foreach (var tag in spikeTags)
                {
                    boundedListsByChannel[tag] = new BoundedList<double>();
                }
                device.RawBuffer.Register(graphWorker);
                while (!cancel.IsCancellationRequested)
                {
                    if (Visible &&
                        channelCoords.Length > 0 &&
                        channelCoords.Length < AppPreferences.Instance.graphsSettings.maxNoOfRawTraces)
                    {
                        AcqController.Scheduler.RequestToStart(graphWorker);
                        try
                        {
                            // Get the acquired frames number
                            int msToInt = (int)recordingInfo.MsToFrames(UserSettings.Instance.rrdSettings.rawDisplayedInterval);
                            // isBusy is true only while the thread is blocked waiting for data.
                            isBusy = true;
                            // Wait until acquired frames number become >= reqFrame
                            device.RawBuffer.WaitForDataNumber(lastFrameNumber + msToInt - 1);
                            isBusy = false;
                            // Extract the values
                            RefreshGraphData(
                                ((ChCoord[])channelCoords.Clone()),
                                lastFrameNumber, msToInt);
                            // Cleanup previously acquired frames
                            device.RawBuffer.RemoveValues(graphWorker, lastFrameNumber);
                            // Spike events before the start of the window just read are trimmed,
                            // so the lists do not grow without limit.
                            SetSpikeLowerBounds(lastFrameNumber); // Cleanup events
                            // Consecutive windows share one frame; with msToInt 100 they cover
                            // 0..99, then 99..198.
                            lastFrameNumber += msToInt - 1; // -1! only once should the last frame be displayed
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            AcqController.Scheduler.SignalCompletion(graphWorker);
                        }
                    }
                    else
                    {
                        // While graphs are hidden or the channel count is out of range, the
                        // position follows the buffer total. Reading therefore resumes at current
                        // data and not at the backlog, and the buffer is cleared every 500 ms.
                        lastFrameNumber = device.RawBuffer.QueueTotalCount;
                        device.RawBuffer.RemoveAllValues(graphWorker);
                        Thread.Sleep(500);
                    }
                }
            }
            catch (Exception e) { AppMessagesManager.Instance.AddException(e); }
            finally
            {
                device.RawBuffer.Unregister(graphWorker);
            }
        }

        /// <summary>
        /// Returns one array of vertical lines per channel. The entry stays null for a channel with
        /// no spike list, and DrawRawTrace checks for that. Each line sits at the spike's X
        /// position and spans the lower to upper limits, which CoordType.XScaleYChartFraction reads
        /// as fractions of the chart height.
        /// </summary>
        private LineObj[][] BuildSpikeEvents(ChCoord[] chCoords, double distMin, double distMax)
        {
            LineObj[][] r = new LineObj[chCoords.Length][];
            for (int k = 0; k < chCoords.Length; k++)
            {
                var tag = recordingInfo.MeaChip.ChToTag(chCoords[k]);
                if (boundedListsByChannel.ContainsKey(tag))
                {
                    double[] spikes = boundedListsByChannel[tag].GetInRange(distMin, distMax);
                    r[k] = new LineObj[spikes.Length];
                    var spikeLowerLimit = AppPreferences.Instance.graphsSettings.spikeEventsLowerLimit;
                    var spikeUpperLimit = AppPreferences.Instance.graphsSettings.spikeEventsUpperLimit;
                    for (int i = 0; i < spikes.Length; i++)
                    {
                        r[k][i] = new LineObj(AppPreferences.Instance.graphsSettings.spikeEventsColor,
                            spikes[i], spikeLowerLimit, spikes[i], spikeUpperLimit);
                        r[k][i].Location.CoordinateFrame = CoordType.XScaleYChartFraction;
                        r[k][i].Line.Width = AppPreferences.Instance.graphsSettings.spikeEventsLineWidth;
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Applies the same lower bound to every channel's spike list.
        /// </summary>
        private void SetSpikeLowerBounds(double boundary)
        {
            foreach (var tag in boundedListsByChannel.Keys)
            {
                boundedListsByChannel[tag].SetLowerBound(boundary);
            }
        }

        /// <summary>
        /// Stores the reported tags so the device image updates its spike edges, then raises each
        /// channel's upper bound to the exclusive end of the analyzed stream and appends its
        /// timestamps. Every tag must be a key created by GraphsRefreshCycle, because the
        /// dictionary indexer throws for an unknown tag.
        /// </summary>
        public void SignalAnalyzer_SpikeAnalysisCycleCompleted(object sender, SignalAnalyzer.SpikeAnalysisCycleCompletedEventArgs e)
        {
            if (e.SpikesFound)
            {
                channelStateHolder.spikeChTags = e.ChTags;

                for (int i = 0; i < e.ChTags.Length; i++)
                {
                    var events = boundedListsByChannel[e.ChTags[i]];
                    double posUpper = e.ToMeaStreamPosExclusive;
                    events.SetUpperBound(posUpper);
                    for (int j = 0; j < e.ChSpikeTimeStamps[i].Count; j++)
                        events.AddUnsafe((double)e.ChSpikeTimeStamps[i][j]);
                }
            }
        }
        #endregion
        #endregion

        #region ExpNotes
        /// <summary>
        /// Builds notes from the last to the first. With DockStyle.Top, a control added later docks
        /// above earlier ones, so note 0 ends up at the top with each label above its textbox. With
        /// 3 notes, TabIndex is 3 for note 0 and 1 for note 2.
        /// </summary>
        private void BuildNotes(CybeNix.DataStorage.ExpNotes expNotes, bool readOnly)
        {
            for (int i = expNotes.Count - 1; i >= 0; i--)
            {
                Tuple<string, string> note = expNotes[i];
                Label newLabel = new Label();
                newLabel.AutoSize = true;
                newLabel.Dock = DockStyle.Top;
                newLabel.Location = new Point(0, 0);
                newLabel.Name = "noteLabel" + i;
                newLabel.Click += new EventHandler(OnNoteLabelClick);
                newLabel.Text = note.Item1;

                TextBox newTextbox = new TextBox();
                newTextbox.Dock = DockStyle.Top;
                newTextbox.AcceptsReturn = true;
                newTextbox.Multiline = true;
                newTextbox.Name = "noteTextBox" + i;
                newTextbox.ReadOnly = readOnly;
                // The label is stored in Tag so the textbox handlers can reach the label of their
                // own note.
                newTextbox.Tag = newLabel;
                newTextbox.Size = new Size(281, 17);
                newTextbox.TabIndex = expNotes.Count - i;
                newTextbox.TextChanged += new EventHandler(OnNoteTextChanged);
                newTextbox.Enter += new EventHandler(OnNoteTextBoxEnter);
                newTextbox.Leave += new EventHandler(OnNoteTextBoxLeave);
                newTextbox.Text = note.Item2;

                notesWindow.Controls.Add(newTextbox);
                notesWindow.Controls.Add(newLabel);
            }
        }

        /// <summary>
        /// Removes every control from the notes window before rebuilding it, so the notes are not
        /// added twice.
        /// </summary>
        private void ClearNotes(CybeNix.DataStorage.ExpNotes expNotes, bool readOnly)
        {
            notesWindow.Controls.Clear();
            BuildNotes(expNotes, readOnly);
        }

        #endregion


        #region Graphs Manipulation

        /// <summary>
        /// Chooses the recorder page online and the replay raw page otherwise, builds one graph per
        /// channel, then attaches zoom, mouse and axis formatting handlers. The indexer lookup
        /// relies on BuildGraphs having created a graph for each channel.
        /// </summary>
        private void SetupGraphs(ChCoord[] chsToRead)
        {
            AnalysisPage analysisPage = (userMode == UserControlModes.Online) ? AnalysisPage.RecorderPage : AnalysisPage.ReplayViewRawTabPage;
            graphsHandler.BuildGraphs(graphsPanel, analysisPage,
                                       chsToRead.Length, ManageChCoords.ConvertToObjects(chsToRead), new GraphAssets[0]);
            for (int i = 0; i < chsToRead.Length; i++)
            {
                ZedGraphControl zgc = graphsHandler[chsToRead[i]];
                zgc.ZoomEvent += new ZedGraphControl.ZoomEventHandler(UpdateZoomState);

                zgc.MouseEnter += new EventHandler(zgc_MouseEnter);
                zgc.MouseLeave += new EventHandler(zgc_MouseLeave);

                zgc.GraphPane.XAxis.ScaleFormatEvent += graphsHandler.XAxis_ScaleFormatEvent;
                zgc.GraphPane.XAxis.ScaleTitleEvent += graphsHandler.XAxis_ScaleTitleEvent;
                zgc.GraphPane.YAxis.ScaleFormatEvent += graphsHandler.YAxis_ScaleFormatEvent;
                zgc.GraphPane.YAxis.ScaleTitleEvent += graphsHandler.YAxis_ScaleTitleEvent;
            }
        }

        /// <summary>
        /// Runs on the UI thread. For each channel it replaces the curve and sets Y from the axis
        /// configuration and X as a window of displayedInterval frames centered on x[left]; for
        /// example, 1150 with an interval of 300 gives 1000..1300. Object overlays and cursors
        /// follow the mode and the display settings. Exceptions are logged, not rethrown.
        /// </summary>
        private void DrawRawTrace(DisplayedData displayedData, ChCoord[] chCoords, int left)
        {
            try
            {
                if (displayedData.x.Length == 0)
                    return;
                for (int ch = 0; ch < chCoords.Length; ch++)
                {
                    var zedGraph = graphsHandler[chCoords[ch]];

                    GraphPane myPane = zedGraph.GraphPane;
                    myPane.CurveList.Clear();

                    double displayedInterval = recordingInfo.MsToFrames(UserSettings.Instance.rrdSettings.rawDisplayedInterval);

                    myPane.YAxis.Scale.Min = axisConfiguration.YAxisLowVal;
                    myPane.YAxis.Scale.Max = axisConfiguration.YAxisHighVal;

                    myPane.XAxis.Scale.Min = displayedData.x[left] - displayedInterval / 2;
                    myPane.XAxis.Scale.Max = displayedData.x[left] + displayedInterval / 2;

                    graphsHandler.DefineXAxisMajorMinorSteps(myPane.XAxis.Scale);

                    FilteredPeakDetectedPointList rawData = new FilteredPeakDetectedPointList(displayedData.x, displayedData.y[ch]);
                    graphsHandler.AddFiltList(rawData, zedGraph);
                    // The point list is bounded to the data range at twice the control width in
                    // pixels.
                    rawData.SetBounds(displayedData.x[0],
                            displayedData.x[displayedData.x.Length - 1], zedGraph.Width * 2);

                    myPane.AddCurve("", rawData,
                              AppPreferences.Instance.graphsSettings.rawTracesColor, SymbolType.None);

                    // Offline, the overlays are replaced with every event for the channel, plus
                    // range borders while a manual noise evaluation is running.
                    if (userMode == UserControlModes.Offline)
                    {
                        // More expensive, not buffered graph, get the whole list of crossings
                        // Remove any old events drawn in previous cycle refresh
                        myPane.GraphObjList.Clear();
                        graphsHandler.PlotAllEvents(chCoords[ch], zedGraph);
                        if (peakDetectionForm != null && peakDetectionForm.IsManualNoiseEvalOngoing)
                        {
                            int frameIntervalLength = evaluateNoiseForm.NFramesBinEvaluation;
                            AddRangeBorderLines(zedGraph, displayedData.x[left] - frameIntervalLength / 2,
                                              displayedData.x[left] + frameIntervalLength / 2);
                        }

                    }
                    else
                    {
                        // Cheaper, but still "frame step"
                        myPane.GraphObjList.Clear();
                        // AcqStatus is tested as bit flags, so buffer mode is detected even when
                        // combined with other bits.
                        if ((AcqController.AcqStatus & AcqStatus.BufferMode) != 0)
                        {
                            int frameIntervalLength = evaluateNoiseForm.NFramesBinEvaluation;
                            // The integer division halves the bin around the center; a bin of 101
                            // frames gives borders 50 frames either side.
                            AddRangeBorderLines(zedGraph, displayedData.x[left] - frameIntervalLength / 2,
                                              displayedData.x[left] + frameIntervalLength / 2);
                        }
                        // Show spike detections for this buffered frames
                        if (displayedData.spikeEvents != null &&
                            displayedData.spikeEvents[ch] != null)
                            myPane.GraphObjList.AddRange(displayedData.spikeEvents[ch]);
                    }

                    // With adornments shown, Variation draws a bin box or cursor markers and
                    // Potential draws a vertical line. With adornments hidden, only the Variation
                    // bin box stays.
                    if (!GraphicsToolStripManager.Instance.GetButtonCheckedState(GraphicsToolStripManager.Buttons.hideAdornments))
                    {
                        if (UserSettings.Instance.rrdSettings.deviceImageDisplayedValue == DeviceImageDisplayedValue.Variation)
                        {
                            if (UserSettings.Instance.rrdSettings.showBin)
                            {
                                ReplaceCursorBox(zedGraph, displayedData.x[left] -
                                        recordingInfo.MsToFrames(UserSettings.Instance.rrdSettings.varianceBin) / 2, displayedData.x[left] +
                                        recordingInfo.MsToFrames(UserSettings.Instance.rrdSettings.varianceBin) / 2);
                            }
                            else DrawCursorMarkers(zedGraph, displayedData.x[left],
                                        displayedData.y[ch][left],
                                        (int)recordingInfo.MsToFrames(UserSettings.Instance.rrdSettings.varianceBin));
                        }
                        else
                        {
                            if (UserSettings.Instance.rrdSettings.deviceImageDisplayedValue == DeviceImageDisplayedValue.Potential)
                            {
                                DrawVerticalCursorLine(zedGraph, displayedData.x[left],
                                    displayedData.y[ch][left]);
                            }
                        }
                    }
                    else
                    {
                        if ((UserSettings.Instance.rrdSettings.deviceImageDisplayedValue == DeviceImageDisplayedValue.Variation
                          && UserSettings.Instance.rrdSettings.showBin))
                        {
                            ReplaceCursorBox(zedGraph, displayedData.x[left] -
                            recordingInfo.MsToFrames(UserSettings.Instance.rrdSettings.varianceBin) / 2, displayedData.x[left] +
                            recordingInfo.MsToFrames(UserSettings.Instance.rrdSettings.varianceBin) / 2);
                        }
                    }

                    // Axis layout is recalculated before the repaint so the new scales take
                    // effect.
                    zedGraph.AxisChange();
                    zedGraph.Refresh();
                }
            }

            catch (Exception e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
        }
        #endregion

    }
}
