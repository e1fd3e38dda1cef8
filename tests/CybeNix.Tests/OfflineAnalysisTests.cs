using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.Devices;
using CybeNix.GUI.Forms;
using CybeNix.GUI.UserControls;
using Xunit;

namespace CybeNix.Tests
{
    /// <summary>
    /// Offline analysis as the user runs it: open a recording, Analysis > Spike Detection, Save
    /// Results As, close, and open the results file; the spike statistics table and the clusters
    /// of an open recording.
    /// </summary>
    [Collection("MainWindow")]
    public class OfflineAnalysisTests : IDisposable
    {
        const int NFrames = 10000;
        static readonly int[] SpikeFrames = { 1000, 4000, 7000 };
        static readonly ChCoord[] Chs = Enumerable.Range(0, 16).Select(i => new ChCoord(1 + i / 4, 1 + i % 4)).ToArray();

        readonly MainWindowFixture window;
        readonly string dir = Path.Combine(Path.GetTempPath(), "cybenix-oa-" + Guid.NewGuid().ToString("N"));

        public OfflineAnalysisTests(MainWindowFixture window)
        {
            this.window = window;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            window.Run(delegate
            {
                foreach (ExperimentTabbedDocument document in window.Documents.ToArray())
                    document.Close();
            });
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A 4x4 recording of 1 s at 10 kHz: low noise on every channel, and on the channels of
        /// even index a one-frame negative spike at SpikeFrames shifted by 37 frames per channel.
        /// Returns the spike frames of each channel.
        /// </summary>
        Dictionary<ChCoord, long[]> WriteRecording(string path)
        {
            Dictionary<ChCoord, long[]> spikes = Chs.ToDictionary(ch => ch, ch => new long[0]);
            short[] samples = TestRecordings.Noise(NFrames, Chs.Length);
            for (int c = 0; c < Chs.Length; c += 2)
            {
                spikes[Chs[c]] = SpikeFrames.Select(f => (long)(f + 37 * c)).ToArray();
                // Stored samples are read back flipped (4095 - value): this reads as a dip.
                foreach (long frame in spikes[Chs[c]])
                    samples[frame * Chs.Length + c] += 400;
            }

            TestRecordings.Write(path, Chs, samples);
            return spikes;
        }

        [Fact]
        public void SpikeDetection_FindsTheRecordedSpikes_AndTheSavedResultsOpenWithThem()
        {
            string brw = Path.Combine(dir, "rec.brw");
            string bxr = Path.Combine(dir, "rec.bxr");
            Dictionary<ChCoord, long[]> expected = WriteRecording(brw);
            ExperimentTabbedDocument document = null;

            window.Run(delegate
            {
                window.Call("OpenFile", brw);
                document = window.Documents.Last();
                window.Call("spikeDetectionToolStripMenuItem_Click", null, EventArgs.Empty);
                PeakDetectionForm form = window.Form.OwnedForms.OfType<PeakDetectionForm>().Single();
                // Detect: runs the noise evaluation and the spike detection under a modal
                // progress form, then hands the results to the device control and closes.
                form.AcceptButton.PerformClick();
                Assert.True(form.IsDisposed);

                MeaResults results = document.SelectedDeviceControl.MeaResults;
                foreach (ChCoord ch in expected.Keys)
                    Assert.Equal(expected[ch], results.GetSpikesTimeStamps(ch));

                window.Call("SaveResults", document, bxr);
            });
            // The results are saved on a thread of their own; the document then names the file.
            for (int i = 0; i < 100 && document.PhaseInfo.ResultsFilePath != bxr; i++)
            {
                Thread.Sleep(100);
                window.Run(delegate { });
            }
            Assert.Equal(bxr, document.PhaseInfo.ResultsFilePath);

            window.Run(delegate
            {
                document.Close();
                window.Call("OpenFile", bxr);
                ExperimentTabbedDocument reopened = window.Documents.Single();
                Assert.NotSame(document, reopened);
                Assert.Equal(new[] { brw }, reopened.PhaseInfo.SourceFilesPaths);
                MeaResults results = reopened.SelectedDeviceControl.MeaResults;
                foreach (ChCoord ch in expected.Keys)
                    Assert.Equal(expected[ch], results.GetSpikesTimeStamps(ch));
            });
        }

        /// <summary>
        /// Noise set by hand (Evaluate Noise, then Accept) on the first two rows only: the
        /// detection runs on those channels and finds their spikes (it failed on the channels
        /// without a value).
        /// </summary>
        [Fact]
        public void SpikeDetection_WithTheNoiseSetByHand_FindsTheSpikesOfThoseChannels()
        {
            string brw = Path.Combine(dir, "rec.brw");
            Dictionary<ChCoord, long[]> expected = WriteRecording(brw);

            window.Run(delegate
            {
                window.Call("OpenFile", brw);
                MeaResults results = window.Documents.Last().SelectedDeviceControl.MeaResults;
                window.Call("spikeDetectionToolStripMenuItem_Click", null, EventArgs.Empty);
                PeakDetectionForm form = window.Form.OwnedForms.OfType<PeakDetectionForm>().Single();
                Dictionary<ChCoord, float[]> noise = form.OfflineEvaluateManualNoise(0, NFrames);
                form.SetSDValues(noise.Where(n => n.Key.Row <= 2).ToDictionary(n => n.Key, n => n.Value));
                form.AcceptButton.PerformClick();
                Assert.True(form.IsDisposed);

                Assert.Equal(Chs.Where(ch => ch.Row <= 2), Sorted(results.SpikeTrains.Keys.ToArray()));
                foreach (ChCoord ch in results.SpikeTrains.Keys)
                    Assert.Equal(expected[ch], results.GetSpikesTimeStamps(ch));
            });
        }

        /// <summary>
        /// A detection cancelled before its first cycle still finishes, with an empty train per
        /// channel (it threw and never raised SpikeDetectionFinished).
        /// </summary>
        [Fact]
        public void SpikeDetection_CancelledBeforeItsFirstCycle_FinishesWithEmptyTrains()
        {
            string brw = Path.Combine(dir, "rec.brw");
            WriteRecording(brw);
            using (ISrcMeaFile file = IOUtilities.LoadBrwSourceMeaDataFile(brw))
            {
                // As ProcessingManager runs it, with the noise of every channel given.
                var cancelled = new CancellationToken(true);
                var device = new Device(0, file);
                device.MountBuffer(new Queues.MultiCBufferSlim<short>(30720, Queues.Mode.BlockingAll, Chs.Length));
                device.StartFillingBuffer(Chs, 0, NFrames, cancelled);
                var noise = Chs.ToDictionary(ch => ch, ch => new[] { 5f, 2048f });
                var spikes = new Dictionary<ChCoord, Spike[]>();
                var analyzer = new SignalAnalyzer(device, new SpikeDetSettings { Chs = Chs }, ref noise, ref spikes, 10000);
                bool finished = false;
                analyzer.SpikeDetectionFinished += delegate { finished = true; };
                analyzer.StartDetectingSpikes(4096, cancelled);
                Assert.True(finished);
                Assert.Equal(Chs, spikes.Keys);
                Assert.All(spikes.Values, Assert.Empty);
            }
        }

        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// A count cell of a later row of the Spike Statistics table made current, as a click
        /// makes it, selects that row's channel (the table was refilled under the grid's current
        /// cell, which ended the program).
        /// </summary>
        [Fact]
        public void SpikeStatisticsTable_ACountCellMadeCurrent_SelectsTheRowsChannel()
        {
            string brw = Path.Combine(dir, "rec.brw");
            WriteRecording(brw);

            window.Run(delegate
            {
                window.Call("OpenFile", brw);
                DeviceControl deviceControl = window.Documents.Last().SelectedDeviceControl;
                TabControl tabs = Field<TabControl>(deviceControl, "analysisTabControl");
                // Before any detection, a setting of the shown table changed with the settings
                // linked has nothing to draw.
                ToolStripButton link = Field<ToolStripButton>(SettingsControl.Instance, "linkSettingsToolStripButton");
                tabs.SelectedIndex = 1;
                Application.DoEvents();
                link.Checked = true;
                try
                {
                    SettingsControl.Instance.OnSettingsChanged(null, UserSettings.Instance.sstSettings);
                }
                finally
                {
                    link.Checked = false;
                }
                tabs.SelectedIndex = 0;
                window.Call("spikeDetectionToolStripMenuItem_Click", null, EventArgs.Empty);
                window.Form.OwnedForms.OfType<PeakDetectionForm>().Single().AcceptButton.PerformClick();
                tabs.SelectedIndex = 1;
                Application.DoEvents();
                DataGridView grid = Field<DataGridView>(Field<SpikeStatisticsControl>(deviceControl, "spikeStatisticsControl"), "sstDataGridView");

                grid.CurrentCell = grid[1, 2];
                Assert.Equal(new[] { (ChCoord)grid[0, 2].Value }, deviceControl.SelectedChCoords);
            });
        }

        static ChCoord[] Sorted(ChCoord[] chs)
        {
            return chs.OrderBy(c => c.Row).ThenBy(c => c.Col).ToArray();
        }

        /// <summary>
        /// A (rows 1-2) above B (column 1), both selected: each operation keeps A, the top row,
        /// with the result, and the grid, its table, the stored clusters and the device image agree.
        /// </summary>
        [Fact]
        public void SetOperations_KeepTheTopSelectedClusterWithTheResult()
        {
            Tuple<string, Func<ChCoord, bool>>[] operations =
            {
                Tuple.Create<string, Func<ChCoord, bool>>("listsUnionToolStripItem_Click", c => c.Row <= 2 || c.Col == 1),
                Tuple.Create<string, Func<ChCoord, bool>>("listsIntersectionToolStripItem_Click", c => c.Row <= 2 && c.Col == 1),
                Tuple.Create<string, Func<ChCoord, bool>>("listsSubtractionToolStripItem_Click", c => c.Row <= 2 && c.Col != 1),
                Tuple.Create<string, Func<ChCoord, bool>>("listsExclusionToolStripItem_Click", c => (c.Row <= 2) != (c.Col == 1)),
            };
            string brw = Path.Combine(dir, "rec.brw");
            WriteRecording(brw);

            window.Run(delegate
            {
                window.Call("OpenFile", brw);
                MeaResults results = window.Documents.Last().SelectedDeviceControl.MeaResults;
                ClustersControl clusters = ClustersControl.Instance;
                DataGridView grid = Field<DataGridView>(clusters, "clusterDataGridView");
                foreach (Tuple<string, Func<ChCoord, bool>> operation in operations)
                {
                    clusters.AddCluster(new UserCluster("A", Color.Red, Chs.Where(c => c.Row <= 2).ToArray(), true), true);
                    clusters.AddCluster(new UserCluster("B", Color.Blue, Chs.Where(c => c.Col == 1).ToArray(), true), true);
                    // B, then A: the order a click on A and a shift-click on B leave them in.
                    grid.ClearSelection();
                    grid.Rows[1].Selected = true;
                    grid.Rows[0].Selected = true;

                    typeof(ClustersControl).GetMethod(operation.Item1, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(clusters, new object[] { null, EventArgs.Empty });

                    UserCluster kept = results.UserClusters.Single();
                    Assert.Equal("A", kept.Name);
                    Assert.Equal(Chs.Where(operation.Item2).ToArray(), Sorted(kept.Chs));
                    Assert.Equal("A", grid.Rows.Cast<DataGridViewRow>().Single().Cells["nameColumn"].Value);
                    Assert.Equal("A", ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Single()["nameColumn"]);
                    Assert.Equal("A", CommandsControl.Instance.DeviceImage.Clusters.Single().Name);
                    typeof(ClustersControl).GetMethod("ClearClusters", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(clusters, null);
                }
            });
        }

        [Fact]
        public void ClusterCreation_RefusesANameDifferingOnlyInCase()
        {
            window.Run(delegate
            {
                UserCluster cluster = new UserCluster();
                using (ClusterCreationForm form = new ClusterCreationForm(ref cluster, new[] { new UserCluster("A", Color.Red) }))
                {
                    TextBox name = Field<TextBox>(form, "nameTextBox");
                    Button ok = Field<Button>(form, "okButton");
                    name.Text = "a";
                    Assert.False(ok.Enabled);
                    name.Text = "b";
                    Assert.True(ok.Enabled);
                }
            });
        }
    }
}
