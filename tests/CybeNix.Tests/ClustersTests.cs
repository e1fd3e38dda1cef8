using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.DataStorage;
using CybeNix.GUI.Forms;
using CybeNix.GUI.UserControls;
using Xunit;

namespace CybeNix.Tests
{
    /// <summary>
    /// The Clusters panel on an open recording: its set operations and the names it takes.
    /// </summary>
    [Collection("MainWindow")]
    public class ClustersTests : IDisposable
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly ChCoord[] Chs = Enumerable.Range(0, 16).Select(i => new ChCoord(1 + i / 4, 1 + i % 4)).ToArray();
        readonly MainWindowFixture window;
        readonly string dir = Path.Combine(Path.GetTempPath(), "cybenix-cl-" + Guid.NewGuid().ToString("N"));

        public ClustersTests(MainWindowFixture window)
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
            TestRecordings.Write(brw, Chs, TestRecordings.Noise(1000, Chs.Length));

            window.Run(delegate
            {
                window.Call("OpenFile", brw);
                MeaResults results = window.Documents.Last().SelectedDeviceControl.MeaResults;
                ClustersControl clusters = ClustersControl.Instance;
                DataGridView grid = (DataGridView)typeof(ClustersControl).GetField("clusterDataGridView", Private).GetValue(clusters);
                foreach (Tuple<string, Func<ChCoord, bool>> operation in operations)
                {
                    clusters.AddCluster(new UserCluster("A", Color.Red, Chs.Where(c => c.Row <= 2).ToArray(), true), true);
                    clusters.AddCluster(new UserCluster("B", Color.Blue, Chs.Where(c => c.Col == 1).ToArray(), true), true);
                    // B, then A: the order a click on A and a shift-click on B leave them in.
                    grid.ClearSelection();
                    grid.Rows[1].Selected = true;
                    grid.Rows[0].Selected = true;

                    typeof(ClustersControl).GetMethod(operation.Item1, Private).Invoke(clusters, new object[] { null, EventArgs.Empty });

                    UserCluster kept = results.UserClusters.Single();
                    Assert.Equal("A", kept.Name);
                    Assert.Equal(Chs.Where(operation.Item2).ToArray(), Sorted(kept.Chs));
                    Assert.Equal("A", grid.Rows.Cast<DataGridViewRow>().Single().Cells["nameColumn"].Value);
                    Assert.Equal("A", ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Single()["nameColumn"]);
                    Assert.Equal("A", CommandsControl.Instance.DeviceImage.Clusters.Single().Name);
                    typeof(ClustersControl).GetMethod("ClearClusters", Private).Invoke(clusters, null);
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
                    TextBox name = (TextBox)typeof(ClusterCreationForm).GetField("nameTextBox", Private).GetValue(form);
                    Button ok = (Button)typeof(ClusterCreationForm).GetField("okButton", Private).GetValue(form);
                    name.Text = "a";
                    Assert.False(ok.Enabled);
                    name.Text = "b";
                    Assert.True(ok.Enabled);
                }
            });
        }
    }
}
