using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataStorage;
using CybeNix.Devices;
using CybeNix.GUI.Controls;
using CybeNix.GUI.Forms;
using CybeNix.GUI.UserControls;
using TD.SandDock;
using Xunit;
using ZedGraph;

namespace CybeNix.Tests
{
    [Collection("MainWindow")]
    public class ReplayTests : IDisposable
    {
        const int NFrames = 10000;
        static readonly ChCoord[] Chs = { new ChCoord(1, 1), new ChCoord(1, 2), new ChCoord(2, 1), new ChCoord(2, 2) };
        readonly MainWindowFixture window;
        readonly string dir = Path.Combine(Path.GetTempPath(), "cybenix-replay-" + Guid.NewGuid().ToString("N"));

        public ReplayTests(MainWindowFixture window)
        {
            this.window = window;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        static short Sample(int frame, int ch)
        {
            return (short)((frame * 7 + ch * 900) % 4096);
        }

        /// <summary>
        /// The recorded value in microvolts (inverted 12-bit range -4125..4125), the unit the graphs hold.
        /// </summary>
        static double MicroVolts(int frame, int ch)
        {
            return 4125 - Sample(frame, ch) * 8250d / 4096;
        }

        /// <summary>
        /// Every point the channel's trace shows is the recorded sample of its frame, from the first frame of the window on.
        /// </summary>
        static void AssertTraceHoldsRecording(ZedGraphControl zgc, int ch, long firstFrame)
        {
            IPointList points = zgc.GraphPane.CurveList[0].Points;
            Assert.Equal(firstFrame, points[0].X);
            // The filtered list picks its points as it is read: each point is read once.
            foreach (PointPair point in Enumerable.Range(0, points.Count).Select(i => points[i]).Where(p => p.X != PointPair.Missing))
                Assert.Equal(MicroVolts((int)point.X, ch), point.Y, 6);
        }

        static SplitButton Button(RecRepControl replayer, string field)
        {
            return (SplitButton)typeof(RecRepControl).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(replayer);
        }

        static void Click(SplitButton button, string id)
        {
            typeof(SplitButton).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SplitButton.ClickEventArgs) }, null)
                .Invoke(button, new object[] { new SplitButton.ClickEventArgs(id, button.Items[id]) });
        }

        void WaitUntil(Func<bool> condition)
        {
            bool met = false;
            for (int i = 0; i < 200 && !met; i++)
            {
                Thread.Sleep(50);
                window.Run(delegate { met = condition(); });
            }
            Assert.True(met);
        }

        [Fact]
        public void Replay_DrawsTheSelectedChannelsRecordedSamplesAndStopsAtTheEnd()
        {
            string path = Path.Combine(dir, "replay.brw");
            short[] samples = new short[NFrames * Chs.Length];
            for (int f = 0; f < NFrames; f++)
                for (int c = 0; c < Chs.Length; c++)
                    samples[f * Chs.Length + c] = Sample(f, c);
            TestRecordings.Write(path, Chs, samples);

            ExperimentTabbedDocument document = null;
            RecRepControl replayer = null;
            SplitButton playButton = null;
            long halfWindow = (long)(10000 * UserSettings.Instance.rrdSettings.rawDisplayedInterval / 1000d + 1) / 2;
            try
            {
                window.Run(delegate
                {
                    window.Call("OpenFile", path);
                    SandDockManager manager = ((DockableWindow)CommandsControl.Instance.Parent).Manager;
                    document = Assert.IsType<ExperimentTabbedDocument>(manager.ActiveTabbedDocument);
                    DeviceControl device = document.SelectedDeviceControl;
                    replayer = device.RecRepControl;

                    // The commands panel shows the recording's time range (1 s) in its own comma format.
                    Control xAxis = (Control)typeof(CommandsControl).GetField("xAxisRangeTrackBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CommandsControl.Instance);
                    Assert.Equal(new[] { "0,0", "1,0" }, xAxis.Controls.OfType<TextBox>().Select(t => t.Text));

                    // Selecting channels on the commands panel builds their graphs at the stream position.
                    CommandsControl.Instance.SelectChannels(new[] { Chs[1], Chs[3] }, true);
                    AssertTraceHoldsRecording(device.GraphsHandler[Chs[1]], 1, 0);
                    AssertTraceHoldsRecording(device.GraphsHandler[Chs[3]], 3, 0);

                    // Moving the stream redraws the window around the new frame.
                    replayer.DataStreamTrackBar.Value = 2500;
                    AssertTraceHoldsRecording(device.GraphsHandler[Chs[3]], 3, 2500 - halfWindow);

                    // The voltage axis switched to mV keeps its range: the graphs still hold microvolts.
                    double low = device.AxisConfig.YAxisLowVal;
                    ContextMenuStrip units = (ContextMenuStrip)typeof(CommandsControl).GetField("yAxisUMcontextMenuStrip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CommandsControl.Instance);
                    units.Items[(int)VoltageUnitMeasures.MilliVolt].PerformClick();
                    Assert.Equal(low / 1000, device.AxisConfig.YAxisLowValDisp, 6);
                    replayer.DataStreamTrackBar.Value = 3000;
                    Assert.Equal(low, device.GraphsHandler[Chs[3]].GraphPane.YAxis.Scale.Min, 6);
                    AssertTraceHoldsRecording(device.GraphsHandler[Chs[3]], 3, 3000 - halfWindow);

                    // The zoom mode loads the whole time range of the selected channels.
                    Click(Button(replayer, "stopButton"), "zoom");
                    Assert.Equal(RawVisualizationStatus.FullView, replayer.RawVisualizationStatus);
                });
                WaitUntil(() => replayer.RawPanel.Visible);
                window.Run(delegate
                {
                    ZedGraphControl zgc = document.SelectedDeviceControl.GraphsHandler[Chs[1]];
                    Assert.Equal(NFrames, zgc.GraphPane.XAxis.Scale.Max);
                    AssertTraceHoldsRecording(zgc, 1, 0);

                    // Back in playback mode, play steps the stream on the replayer's thread; play is disabled meanwhile.
                    Click(Button(replayer, "pauseButton"), "playback");
                    replayer.DataStreamTrackBar.Value = 9000;
                    playButton = Button(replayer, "playButton");
                    Click(playButton, "play");
                    Assert.True(replayer.IsPlaybackRunning);
                    Assert.False(playButton.Enabled);
                });

                // Without loop, replaying stops at the end of the range and play is offered again.
                WaitUntil(() => !replayer.IsPlaybackRunning);
                window.Run(delegate
                {
                    Assert.Equal(NFrames, replayer.DataStreamTrackBar.Value);
                    Assert.True(playButton.Enabled);
                    AssertTraceHoldsRecording(document.SelectedDeviceControl.GraphsHandler[Chs[1]], 1, NFrames - 1 - halfWindow);

                    // Closing the document stops a replay in progress.
                    Click(playButton, "play");
                    Assert.True(replayer.IsPlaybackRunning);
                    document.Close();
                    Assert.False(replayer.IsPlaybackRunning);
                });
            }
            finally
            {
                window.Run(delegate
                {
                    if (replayer != null)
                        replayer.StopReplaying();
                    if (document != null && document.IsOpen)
                        document.Close();
                });
            }
        }
    }
}
