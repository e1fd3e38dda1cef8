/*
 * Shows stopwatch timings in a small fixed tool window. One constructor shows only a total elapsed
 * time, and the other shows a mean time plus one list entry per split time. Each duration is
 * formatted by GuiUtilities.GetDurationString.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using CybeNix.GUI;

namespace CybeNix.DevelopingTools
{
    public partial class StopWatchReportForm : Form
    {
        #region Constructors
        public StopWatchReportForm(TimeSpan totTime)
        {
            InitializeComponent();
            elapsedTimeLabel.Text = "Tot Elapsed Time: " + GuiUtilities.GetDurationString(totTime);

            // The width follows the label's right edge plus a margin, so a longer duration text
            // gives a wider window.
            this.Size = new Size(elapsedTimeLabel.Right + 12, 73);
        }

        public StopWatchReportForm(TimeSpan meanTime, TimeSpan[] splitTimes)
        {
            InitializeComponent();
            elapsedTimeLabel.Text = "Mean Elapsed Time: " + GuiUtilities.GetDurationString(meanTime);
            for(int i= 0; i < splitTimes.Length; i++) splitTimesListBox.Items.Add(GuiUtilities.GetDurationString(splitTimes[i]));
            // The list takes the label's width so both columns line up; its height stays as the
            // designer set it.
            splitTimesListBox.Size = new Size(elapsedTimeLabel.Width, splitTimesListBox.Height);

            this.Size = new Size(elapsedTimeLabel.Right + 16, 450);
        }
        #endregion
    }
}
