/*
 * Adds test-mode, diagnostic and note-editing behaviour to the replay/recording control. Toggling
 * test mode pushes updated online acquisition settings to the controller. It also swaps the device
 * image display to potential and back, keeping the previous display value in the menu item's Tag
 * between the two calls. A sampling-rate probe counts incoming frames against a stopwatch and
 * shows an average rate. Note deletion keeps the notes collection, its saved copy and the notes
 * window in step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataStorage;

using TD.SandDock;


namespace CybeNix.GUI.UserControls
{
    public partial class RecRepControl : AnalysisControlBase, IDisposable
    {
        #region ... Events       ...

        /// <summary>
        /// Occurs when the TrackBar range is changed.
        /// </summary>
        public event EventHandler<EventArgs> DataStreamTrackBarRangeChanged
        {
            // Subscribers are attached straight to the positionChanged delegate, so they are
            // raised wherever that delegate is invoked.
            add    { positionChanged += value; }
            remove { positionChanged -= value; }
        }

        public void DebugSamplingRate(int nReceivedBytes)
        {
            // Off the UI thread the call is re-posted asynchronously with the same byte count and
            // this invocation returns, so the label is only touched on the UI thread.
            if (InvokeRequired)
            {
                MethodInvoker d = delegate()
                {
                    DebugSamplingRate(nReceivedBytes);
                };
                this.BeginInvoke(d);
                return;
            }

            // Integer division drops any partial frame: with 100 bytes per frame, 250 bytes counts
            // as 2 frames.
            int nReceivedFramesN = nReceivedBytes / recordingInfo.OnRecordingGetNBytesPerAcqFrame();

            // The stopwatch restarts only while the running total is zero, i.e. on the first
            // batch, so timing starts when frames first arrive.
            if (debugNReceivedFrames == 0)
            {
                frameStopwatch.Restart();
            }
            debugNReceivedFrames += nReceivedFramesN;

            // The rate counts only frames received before this batch, in frames per millisecond:
            // after a first batch of 10 and a second of 10 arriving 50 ms later, it shows
            // (20-10)/50 = 0.2.
            elapsedTimeLabel.Text = "Av. Freq: " + ((debugNReceivedFrames - nReceivedFramesN) / (double)frameStopwatch.ElapsedMilliseconds).ToString("#.####");
        }


        #endregion
        #region ... Interfaces   ...

        #region .. IDisposable

        protected override void Dispose(bool disposing)
        {
            // Child components are released only on an explicit dispose, while the base class is
            // always called.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #endregion
        #region ... Properties   ...

        public override AnalysisPage AnalysisPage
        {
            get { return AnalysisPage.ReplayViewRawTabPage; }
        }

        #endregion
        #region ... Methods      ...

        #region .. Internal

        internal void GetSamplingDefaults(out double tickStart, out double tickEnd) 
        {
            // Both limits are always zero.
            tickStart = 0;
            tickEnd = 0;

            return;
        }

        #endregion
        #region .. Private

        //--- Event processing methods ------------------------------------
        // Remove note
        void OnDeleteNoteClicked(object sender, EventArgs e)
        {
            Label removeLabel = GetNoteLabel(selectedNoteIndex);        // i.e. "key"
            TextBox removeTextBx = GetNoteTextBox(selectedNoteIndex);   // i.e. "value"

            // With no label at the selected index there is nothing to delete, so no confirmation
            // is shown.
            if (removeLabel == null)
                return;

            string keyStr = removeLabel.Text;
            if (MessageBox.Show(this, "Are you sure you want to proceed to delete the selected note?", "Deleting note", 
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // The label text is the note's key, so the entry is removed and the notes saved
                // before the matching controls leave the window.
                experimentNotes.Remove(keyStr);
                SaveExperimentNotes(experimentNotes);
                notesWindow.Controls.Remove(removeLabel);
                notesWindow.Controls.Remove(removeTextBx);
            }
        }

        // Apply the test mode settings
        void OnTestModeToggled(object sender, EventArgs e)
        {
            ApplyTestModeSettings();
        }

        // show the online statistics window
        void OnOnlineStatisticsToggled(object sender, EventArgs e)
        {
            if (onlineStatisticsToolStripMenuItem.Checked)
            {
                onlineStatDockableWindow.Open();
            }
            else
            {
                onlineStatDockableWindow.Close();
            }
        }

        //--- Utility methods ---------------------------------------------

        private void ApplyTestModeSettings()
        {
            bool testMode = testModeToolStripMenuItem.Checked;
            if (testMode)
            {
                bool bHardwareTestMode = true;
                acqSettingsOnline.TestMode = bHardwareTestMode;
                AcqController.SetAcqSettingsOnline(acqSettingsOnline);
                // The current display value is kept in Tag so turning test mode off can restore
                // it; this branch returns before the restore code.
                testModeToolStripMenuItem.Tag = RrdPanel.Instance.DeviceImageDisplayedValue;
                RrdPanel.Instance.DeviceImageDisplayedValue = DeviceImageDisplayedValue.Potential;
                return;
            }
            else
            {
                acqSettingsOnline.TestMode = false;
            }
            AcqController.SetAcqSettingsOnline(acqSettingsOnline);

            // Restore happens only if Tag holds a saved value; Tag is not cleared, so the same
            // value is restored on later toggles off.
            if (testModeToolStripMenuItem.Tag is DeviceImageDisplayedValue)
            {
                RrdPanel.Instance.DeviceImageDisplayedValue = (DeviceImageDisplayedValue)testModeToolStripMenuItem.Tag;
            }
        }

        #endregion

        #endregion

    }
}
