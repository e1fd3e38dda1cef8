using System.Windows.Forms;
using CybeNix.GUI.Forms;
using CybeNix.GUI.UserControls;
using TD.SandDock;
using Xunit;

namespace CybeNix.Tests
{
    /// <summary>
    /// Tests in the MainWindow collection share one MainWindowFixture, and xUnit never runs tests
    /// of one collection in parallel.
    /// </summary>
    [Collection("MainWindow")]
    public class ProgramTests
    {
        private readonly MainWindowFixture window;

        public ProgramTests(MainWindowFixture window)
        {
            this.window = window;
        }

        [Fact]
        public void MainWindow_BuildsItsStripsAndDocksTheSidePanels()
        {
            window.Run(delegate
            {
                MainForm form = window.Form;
                Assert.Same(form, MainForm.Instance);
                Assert.Equal(5, form.StandardToolStrip.Items.Count);
                Assert.NotEmpty(form.GraphToolStrip.Items);
                Assert.NotEmpty(form.BottomStatusStrip.Items);
                foreach (Control panel in new Control[] { CommandsControl.Instance, SettingsControl.Instance, ClustersControl.Instance })
                {
                    // IsType needs the panel's direct parent to be a DockableWindow, so wrapping a
                    // panel in any other container fails here.
                    DockableWindow window = Assert.IsType<DockableWindow>(panel.Parent);
                    Assert.True(window.IsOpen);
                    Assert.True(panel.Visible);
                }
            });
        }
    }
}
