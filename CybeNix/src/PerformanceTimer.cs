/*
 * Times intervals with DateTime.Now in static state shared by all callers. Each Lap call records
 * the time since the previous mark. When LapsPerReport is nonzero and the lap count reaches it,
 * the recorded laps are reported automatically. ShowReport either shows the time since Start, when
 * no laps exist, or shows their mean; it then resets the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CybeNix.DevelopingTools;

static class PerformanceTimer
{
    /// <summary>
    /// DateTime.MinValue means "not started"; Lap and ShowReport test for it.
    /// </summary>
    static DateTime instant=DateTime.MinValue;
    static List<TimeSpan> spans = new List<TimeSpan>();
    static int counter=0;
    /// <summary>
    /// Zero turns off automatic reports from Lap.
    /// </summary>
    static int targetOccs=0;
    static public int LapsPerReport
    {
        get { return PerformanceTimer.targetOccs; }
        set { PerformanceTimer.targetOccs = value; }
    }
    static StopWatchReportForm spanReportForm;

    static public void Reset()
    {
        PerformanceTimer.instant = DateTime.MinValue;
        PerformanceTimer.spans = new List<TimeSpan>();
        PerformanceTimer.counter = 0;
    }

    static public void Start()
    {
        PerformanceTimer.instant = System.DateTime.Now;
    }

    static public void Lap()
    {
        if (PerformanceTimer.instant == DateTime.MinValue)
            Start();
        PerformanceTimer.spans.Add(System.DateTime.Now.Subtract(PerformanceTimer.instant));
        PerformanceTimer.instant = DateTime.Now;
        PerformanceTimer.counter++;
        if (PerformanceTimer.LapsPerReport == 0)
            return;
        // Reset in ShowReport sets counter back to zero, so a report comes every LapsPerReport
        // laps.
        if (PerformanceTimer.counter == PerformanceTimer.LapsPerReport)
            ShowReport();
    }

    static public void ShowReport()
    {
        if (spans.Count == 0)
        {
            if (PerformanceTimer.instant == DateTime.MinValue)
                throw new InvalidOperationException("stop must be called after start");
            TimeSpan span = DateTime.Now.Subtract(PerformanceTimer.instant);
            StopWatchReportForm swrf = new StopWatchReportForm(span);
            swrf.Show();
        }
        else
        {
            long meanTicks = 0;
            for (int j = 0; j < spans.Count; j++)
                meanTicks += spans[j].Ticks;
            // Integer tick mean: spans of 10 and 31 ticks give 41 / 2 = 20 ticks.
            TimeSpan meanSpan = new TimeSpan(meanTicks / spans.Count);
            // A form is built only while the field is null, and ShowDialog blocks until it closes.
            if (spanReportForm == null)
            {
                spanReportForm = new StopWatchReportForm(meanSpan, spans.ToArray());
                spanReportForm.ShowDialog();
            }
        }
        Reset();
    }
}
