/*
 * Collects a sorted list of time intervals, held in frames, for the caller to read after the
 * dialog closes. Intervals arrive from the constructor, from the range track bar through
 * addButton_Click, or in batches from tryCalculateTimeIntervals, which pairs begin positions with
 * end positions. All three paths go through UpdateTimeIntervalsView, which drops duplicates and
 * zero-length intervals, sorts, and redraws. Values are converted to the selected unit only for
 * display and input. timeUnitComboBox.Tag holds the unit in force before the latest change, so
 * conversions know their source unit.
 */
using CybeNix.Common;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.GUI.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// Dialog form for the user definition of time intervals
    /// </summary>
    public partial class TimeIntervalsDefinitionForm : Form
    {
        #region Private Members

        /// <summary>
        /// May be null; the constructor then lists only the reference options whose Info is
        /// Unknown.
        /// </summary>
        private MeaResults meaResults;
        private MeaRecInfo meaRecInfo;
        /// <summary>
        /// Holds a DeepClone of the caller's configuration. timeUnitComboBox_SelectedIndexChanged
        /// writes the newly chosen unit into this field.
        /// </summary>
        private AxisConfiguration axisConfig;
        /// <summary>
        /// Interval bounds are in frames. UpdateTimeIntervalsView keeps the list sorted, and its
        /// positions match the ListView rows one to one.
        /// </summary>
        private List<TimeInterval> timeIntervals = new List<TimeInterval>();

        #endregion

        #region Public Members

        /// <summary>
        /// Calculated Time Intervals
        /// </summary>
        public TimeInterval[] TimeIntervals
        {
            // ToArray builds a new array on each read, so callers cannot change the internal list
            // through it.
            get { return timeIntervals.ToArray(); }
        }

        /// <summary>
        /// The selected Unit of Measure for the time intervals
        /// </summary>
        public TimeUnitMeasures TimeUnitMeasure
        {
            // The constructor adds the four unit names in enum order 0 to 3, so the selected index
            // casts straight to the unit.
            get { return (TimeUnitMeasures)timeUnitComboBox.SelectedIndex; }
        }

        /// <summary>
        /// Modes in how to calculate time intervals list 
        /// </summary>
        public enum ExportTimeIntervalsBeginRef
        {
            /// <summary>
            /// Info names the analysis whose results must exist for the option to be listed;
            /// Unknown means it is always listed.
            /// </summary>
            [InfoAttribute("Stream begin", Info = AnalysesType.Unknown)]
            StreamBegin,
            [InfoAttribute("Network Bursts Begin", Info = AnalysesType.NetBurstDetection)]
            NetworkBurstBegin,
            /// <summary>
            /// The constructor loops over only the first two values, so this one never appears in
            /// the combo box.
            /// </summary>
            none
        }

        /// <summary>
        /// Modes in how to calculate time intervals list 
        /// </summary>
        public enum ExportTimeIntervalsEndRef
        {
            /// <summary>
            /// Because options are added in declaration order and only the second can be skipped, a
            /// combo index always equals the enum value that tryCalculateTimeIntervals casts it to.
            /// </summary>
            [InfoAttribute("Begin positions", Info = AnalysesType.Unknown)]
            beginsPos,
            [InfoAttribute("Network Bursts End", Info = AnalysesType.NetBurstDetection)]
            networkBurstEnd,
            none
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeIntervalsDefinitionForm"/> class.
        /// </summary>
        public TimeIntervalsDefinitionForm(MeaResults meaResults, MeaRecInfo meaRecInfo, AxisConfiguration axisConfig, params TimeInterval[] prevTimeIntervals)
        {
            // Creates the controls, so it must run before any of them are touched below.
            InitializeComponent();

            this.meaResults = meaResults;
            this.meaRecInfo = meaRecInfo;
            this.axisConfig = axisConfig.DeepClone();

            // Because && binds tighter than ||, a null array or a single interval spanning the
            // whole recording (0 to NRecFrames) counts as "nothing defined", and the list starts
            // empty.
            if (prevTimeIntervals == null || prevTimeIntervals.Length == 1 && prevTimeIntervals[0].Begin == 0 && 
                prevTimeIntervals[0].End == meaRecInfo.NRecFrames)
            {
                prevTimeIntervals = new TimeInterval[0];
            }
            else
            {
                prevTimeIntervals = (TimeInterval[]) prevTimeIntervals.Clone();
            }

            // Fill in timeRangeTrackBar
            int decimals = (int)InfoAttribute.GetInfo(axisConfig.XAxisUnitMeasure);
            // The Info of the unit supplies the number of decimal places the track bar shows.
            timeRangeTrackBar.SetStatus(axisConfig.XAxisMinVal, axisConfig.XAxisMaxVal, axisConfig.XAxisLowValDisp, axisConfig.XAxisHighValDisp, decimals);

            // Adds exactly four unit names, relying on TimeUnitMeasures having at least four
            // values in this order.
            for (byte ptu = 0; ptu < 4; ptu++)
                timeUnitComboBox.Items.Add(InfoAttribute.GetText((TimeUnitMeasures)ptu));

            // Tag must be set before SelectedIndex. That assignment fires
            // timeUnitComboBox_SelectedIndexChanged, which reads Tag as the previous unit, so here
            // the conversion is from the unit to itself.
            timeUnitComboBox.Tag = axisConfig.XAxisUnitMeasure;
            // The handler this triggers reaches refreshViewAndReport before the ListView columns
            // exist, and that method's column-count check turns the call into a no-op.
            timeUnitComboBox.SelectedIndex = (int)axisConfig.XAxisUnitMeasure;

            // Fill in columns headers for ListView using choosed time unit
            timeIntervalsListView.Columns.Add("Begin (" + InfoAttribute.GetText((TimeUnitMeasures)timeUnitComboBox.SelectedIndex) + ")", 100, HorizontalAlignment.Left);
            timeIntervalsListView.Columns.Add("End (" + InfoAttribute.GetText((TimeUnitMeasures)timeUnitComboBox.SelectedIndex) + ")", 100, HorizontalAlignment.Right);

            // Add elements to timeIntervalsListView
            UpdateTimeIntervalsView(prevTimeIntervals);

            // StreamBegin is always offered. NetworkBurstBegin is offered only when meaResults is
            // non-null and holds net burst detection results.
            for (int i = 0; i < 2; i++)
            {
                AnalysesType tempAnalsRef = (AnalysesType)InfoAttribute.GetInfo(ExportTimeIntervalsBeginRef.StreamBegin + i);
                if (tempAnalsRef == AnalysesType.Unknown || meaResults != null && meaResults.ExistResultsOn(tempAnalsRef))
                    beginReferenceComboBox.Items.Add(InfoAttribute.GetText(ExportTimeIntervalsBeginRef.StreamBegin + i));
            }

            // Index 0 always exists because StreamBegin's Info is Unknown. The handler is attached
            // afterwards so that this initial selection does not trigger the coupling with the end
            // combo box.
            beginReferenceComboBox.SelectedIndex = 0;
            beginReferenceComboBox.SelectedIndexChanged += beginReferenceComboBox_SelectedIndexChanged;

            for (int i = 0; i < 2; i++)
            {
                AnalysesType tempAnalsRef = (AnalysesType)InfoAttribute.GetInfo(ExportTimeIntervalsEndRef.beginsPos + i);
                if (tempAnalsRef == AnalysesType.Unknown || meaResults != null && meaResults.ExistResultsOn(tempAnalsRef))
                    endReferenceComboBox.Items.Add(InfoAttribute.GetText(ExportTimeIntervalsEndRef.beginsPos + i));
            }

            // Both combo boxes are filled and set before either handler is attached, so neither
            // handler runs during setup.
            endReferenceComboBox.SelectedIndex = 0;
            endReferenceComboBox.SelectedIndexChanged += endReferenceComboBox_SelectedIndexChanged;

            // Every numeric input except the iterations count gets the recording length in the
            // current unit as its maximum. The iterations input is matched by its Name prefix and
            // keeps its designer limit of 1000.
            foreach (NumericUpDown nud in multipleIntervalsGroupBox.Controls.OfType<NumericUpDown>())
            {
                if (!nud.Name.StartsWith("beginIterations"))
                    nud.Maximum = (decimal)Common.Utilities.Converters.ConvertTimeValue((double)meaRecInfo.NRecFrames, TimeUnitMeasures.Frames, axisConfig.XAxisUnitMeasure, meaRecInfo.SamplingRate);
            }

            // "Not beyond" starts at the full recording length, so by default nothing is cut off.
            notBeyondNumericUpDown.Value = notBeyondNumericUpDown.Maximum;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Updates the time intervals view.
        /// </summary>
        /// <param name="prevTimeIntervals">The prev time intervals.</param>
        private void UpdateTimeIntervalsView(TimeInterval[] prevTimeIntervals)
        {
            // Each incoming interval is checked against the list as it grows, so duplicates within
            // the same batch are also caught.
            for (int i = 0; i < prevTimeIntervals.Length; i++)
            {
                // An interval equal to one already listed is skipped. The message swaps with the
                // count label, and a background task restores the count after four seconds; each
                // duplicate starts its own task.
                if (timeIntervals.Contains(prevTimeIntervals[i]))
                {
                    reportLabel.Visible = false;
                    errorLabel.Visible = true;
                    errorPictureBox.Visible = true;
                    
                    Task.Factory.StartNew(TakeCallback);
                    
                    continue;
                }
                // Zero-length intervals are dropped silently.
                if (prevTimeIntervals[i].Begin == prevTimeIntervals[i].End) continue;

                timeIntervals.Add(prevTimeIntervals[i]);
            }
            // Sorting relies on TimeInterval's own ordering. The ListView rows are rebuilt in this
            // order, which removeButton_Click depends on.
            timeIntervals.Sort();

            refreshViewAndReport();
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // Collects the selected row indices, which map directly to positions in timeIntervals.
            List <int> rmIndexes = new List<int>();
            foreach (int i in timeIntervalsListView.SelectedIndices) rmIndexes.Add(i);

            // Removes from the highest index down so that earlier removals do not shift later
            // ones. For example, with rows 1 and 3 selected, row 3 is removed first and then row
            // 1.
            rmIndexes.Sort();
            rmIndexes.Reverse();

            foreach (int idx in rmIndexes) timeIntervals.RemoveAt(idx);

            refreshViewAndReport();
        }

        private void removeAllButton_Click(object sender, EventArgs e)
        {
                timeIntervals.Clear();
                refreshViewAndReport();
        }

        /// <summary>
        /// Handles unit measure change
        /// </summary>
        private void timeUnitComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every value entered in the numeric inputs is re-expressed in the new unit. tmpTum is
            // the old unit taken from Tag.
            double tmpSamplingRate = meaRecInfo.SamplingRate;

            TimeUnitMeasures tmpTum = (TimeUnitMeasures)timeUnitComboBox.Tag;
            byte selIdx = (byte)timeUnitComboBox.SelectedIndex;

            // Reads the decimal count for the new unit, which is applied to the track bar and to
            // each numeric input.
            axisConfig.XAxisUnitMeasure = (TimeUnitMeasures) selIdx;
            int decimals = (int)InfoAttribute.GetInfo(axisConfig.XAxisUnitMeasure);

            timeRangeTrackBar.SetStatus(axisConfig.XAxisMinVal, axisConfig.XAxisMaxVal, axisConfig.XAxisLowValDisp, axisConfig.XAxisHighValDisp, decimals);
            foreach (NumericUpDown nud in multipleIntervalsGroupBox.Controls.OfType<NumericUpDown>())
            {
                if (!nud.Name.StartsWith("beginIterations"))
                {
                    // The new value is computed before Maximum changes, because lowering Maximum
                    // below the current Value makes NumericUpDown clamp Value.
                    double newValue = Common.Utilities.Converters.ConvertTimeValue((double)nud.Value, tmpTum, axisConfig.XAxisUnitMeasure, tmpSamplingRate);
                    nud.DecimalPlaces = decimals;
                    nud.Maximum = (decimal)(Common.Utilities.Converters.ConvertTimeValue((double)meaRecInfo.NRecFrames, TimeUnitMeasures.Frames, axisConfig.XAxisUnitMeasure, tmpSamplingRate));
                    // Clamps to the new maximum, since assigning a Value above Maximum throws
                    // ArgumentOutOfRangeException.
                    nud.Value = (decimal)(newValue) > nud.Maximum ? nud.Maximum : (decimal)(newValue);
                }
            }

            // The stored intervals stay in frames, so only the headers and the displayed numbers
            // change.
            refreshViewAndReport();

            // Tag is updated last so that the next change, and addButton_Click, read the unit now
            // in force.
            timeUnitComboBox.Tag = axisConfig.XAxisUnitMeasure;
        }

        /// <summary>
        /// disable/enable items between "Begin position" groupbox and "Beyond" groupbox,
        /// in order to allow the selection of "Stream Begin" together with "Network Bursts End"
        /// </summary>
        private void beginReferenceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 (stream begin) enables the period and iterations inputs. Any other begin
            // reference disables them and returns without touching the end reference.
            int newSelection = beginReferenceComboBox.SelectedIndex;

            switch (newSelection)
            {
                case 0:
                    beginPeriodLabel.Enabled = true;
                    beginPeriodNumericUpDown.Enabled = true;
                    beginIterationsLabel.Enabled = true;
                    beginIterationsNumericUpDown.Enabled = true;
                    break;
                default:
                    beginPeriodLabel.Enabled = false;
                    beginPeriodNumericUpDown.Enabled = false;
                    beginIterationsLabel.Enabled = false;
                    beginIterationsNumericUpDown.Enabled = false;
                    return;
            }

            // Forces the end reference back to begin positions. That assignment fires
            // endReferenceComboBox_SelectedIndexChanged, which finds the begin index already 0 and
            // stops.
            if (endReferenceComboBox.SelectedIndex != 0)
                endReferenceComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// disable/enable items between "Begin position" groupbox and "Beyond" groupbox,
        /// in order to allow the selection of "Stream Begin" together with "Network Bursts End"
        /// </summary>
        private void endReferenceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking begin positions as the end reference forces the begin reference back to
            // stream begin. The guard stops the two handlers from re-triggering each other.
            int newSelection = endReferenceComboBox.SelectedIndex;

            if (newSelection == 0 && (beginReferenceComboBox.SelectedIndex != 0))
                beginReferenceComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Selects the all text in numeric up down.
        /// </summary>
        private void selectAllTextInNumericUpDown(object sender, EventArgs e)
        {
            // Shared Enter handler: selecting the whole text lets typing replace the value.
            NumericUpDown numUD = sender as NumericUpDown;
            if (numUD != null) numUD.Select(0, numUD.Text.Length);
        }

        /// <summary>Refresh the view and report the new count of time intervals defined.</summary>
        private void refreshViewAndReport()
        {
            // The format string comes from the decimal count attached to the selected unit.
            TimeUnitMeasures selectedUnit = (TimeUnitMeasures)timeUnitComboBox.SelectedIndex;
            string numericFormat = Common.Utilities.GetFormatString((int)InfoAttribute.GetInfo(selectedUnit));

            // Refresh timeIntervalsListView
            if (timeIntervalsListView.Columns.Count > 0)
            {
                // Column headers are renamed on every refresh so they follow unit changes.
                timeIntervalsListView.Columns[0].Text = "Begin (" + InfoAttribute.GetText(selectedUnit) + ")";
                timeIntervalsListView.Columns[1].Text = "End (" + InfoAttribute.GetText(selectedUnit) + ")";

                // Rows are rebuilt from scratch each time. While the duplicate message is visible,
                // the count label stays hidden until EraseCallback restores it.
                timeIntervalsListView.Items.Clear();
                for (int i = 0; i < timeIntervals.Count; i++)
                {
                    double beginPos = Common.Utilities.Converters.ConvertTimeValue((double)timeIntervals[i].Begin, TimeUnitMeasures.Frames, selectedUnit, meaRecInfo.SamplingRate);
                    double endPos = Common.Utilities.Converters.ConvertTimeValue((double)timeIntervals[i].End, TimeUnitMeasures.Frames, selectedUnit, meaRecInfo.SamplingRate);
                    ListViewItem item = new ListViewItem(beginPos.ToString(numericFormat));
                    item.SubItems.Add(endPos.ToString(numericFormat));

                    timeIntervalsListView.Items.Add(item);
                }

                //update time intervals view count
                if (!errorLabel.Visible)
                    refreshTimeIntervalsViewCount();

                //enable/disable remove all button of time intervals view
                removeAllButton.Enabled = timeIntervals.Count != 0;
            }
        }

        /// <summary>
        /// Refresh the time intervals view count.
        /// </summary>
        private void refreshTimeIntervalsViewCount()
        {
            // Called by refreshViewAndReport when no message is showing, and by EraseCallback to
            // end the duplicate message.
            if (errorLabel.Visible)
            {
                errorLabel.Visible = false;
                errorPictureBox.Visible = false;
            }

            reportLabel.Visible = true;
            reportLabel.Text = "# of defined intervals: " + timeIntervals.Count;
        }

        /// <summary>
        /// Calculates a new list of periods
        /// </summary>
        private bool tryCalculateTimeIntervals(out TimeInterval[] resPeriods)
        {
            // On failure, callers receive an empty array rather than null.
            resPeriods = new TimeInterval[0];

            try
            {
                // Stream begin with zero delay, period and iterations is rejected before any
                // computation.
                if (beginReferenceComboBox.SelectedIndex == 0 && beginDelayNumericUpDown.Value == 0 &&
                     beginPeriodNumericUpDown.Value == 0 && beginIterationsNumericUpDown.Value == 0)
                {
                    errorProvider1.SetIconAlignment(calculateAndAddButton, ErrorIconAlignment.MiddleRight);
                    errorProvider1.SetError(calculateAndAddButton, "With current settings no time interval can be defined.");
                }
                else if (beginReferenceComboBox.SelectedIndex == 1 && meaResults.NetBursts.Length == 0)
                {
                    errorProvider1.SetIconAlignment(calculateAndAddButton, ErrorIconAlignment.MiddleRight);
                    errorProvider1.SetError(calculateAndAddButton, "No Network burst is present.");
                }
                else
                {
                    //remove error provider
                    errorProvider1.Clear();

                    // If neither begin branch fills newBegins, it stays empty and the method ends
                    // with the "no interval" error.
                    long[] newBegins = new long[] { }, newEnds = new long[] { };

                    TimeUnitMeasures timeUnit = (TimeUnitMeasures) timeUnitComboBox.SelectedIndex;
                    // Every begin and end must lie strictly below this limit, expressed in frames.
                    long maxMeaFrames = (long)Common.Utilities.Converters.ConvertTimeValue((double)notBeyondNumericUpDown.Value, timeUnit, TimeUnitMeasures.Frames, meaRecInfo.SamplingRate);

                    switch ((ExportTimeIntervalsBeginRef)beginReferenceComboBox.SelectedIndex)
                    {
                        case ExportTimeIntervalsBeginRef.StreamBegin:
                            // Stream begin produces iterations+1 begins at delay + period*i. For
                            // example, with a delay of 100 frames, a period of 200 frames and 3
                            // iterations, the begins are 100, 300, 500 and 700; with a limit of
                            // 600 the loop stops at i=3.
                            int nIterations = (int)beginIterationsNumericUpDown.Value;
                            newBegins = new long[nIterations + 1];
                            long spanLength= (long)Common.Utilities.Converters.ConvertTimeValue((double)beginPeriodNumericUpDown.Value, timeUnit, TimeUnitMeasures.Frames, meaRecInfo.SamplingRate);

                            for (int i = 0; i <= nIterations; i++)
                            {
                                long tempPos = (long)Common.Utilities.Converters.ConvertTimeValue((double)beginDelayNumericUpDown.Value, timeUnit, TimeUnitMeasures.Frames, meaRecInfo.SamplingRate)
                                    + spanLength * i;

                                if (tempPos < maxMeaFrames)
                                    newBegins[i] = tempPos;
                                else
                                {
                                    newBegins = (long[])Common.Utilities.ManageArrays.TrimArray(newBegins, i);
                                    //break proceeding on the for() cycle
                                    break;
                                }
                            }
                            break;

                        case ExportTimeIntervalsBeginRef.NetworkBurstBegin:
                            // Each network burst yields one begin: the burst's Start plus the
                            // begin delay.
                            newBegins = new long[meaResults.NetBursts.Length];

                            for (int i = 0; i < meaResults.NetBursts.Length; i++)
                            {
                                long tempPos = (long)Common.Utilities.Converters.ConvertTimeValue((double)beginDelayNumericUpDown.Value, timeUnit, TimeUnitMeasures.Frames, meaRecInfo.SamplingRate)
                                    + meaResults.NetBursts[i].Start;

                                if (tempPos < maxMeaFrames)
                                    newBegins[i] = tempPos;
                                else
                                {
                                    newBegins = (long[])Common.Utilities.ManageArrays.TrimArray(newBegins, i);
                                    //break proceeding on the for() cycle
                                    break;
                                }
                            }
                            break;

                        case ExportTimeIntervalsBeginRef.none:
                            break;
                        default:
                            break;
                    }

                    // The end delay is converted to frames once and applied to every end position.
                    long endDelay = (long)Common.Utilities.Converters.ConvertTimeValue((double)endDelayNumericUpDown.Value, timeUnit, TimeUnitMeasures.Frames, meaRecInfo.SamplingRate);

                    switch ((ExportTimeIntervalsEndRef)endReferenceComboBox.SelectedIndex)
                    {
                        // Each end is its begin plus the end delay. With an end delay of 0, every
                        // end equals its begin, so all pairs are dropped below and the "no
                        // interval" error is shown.
                        case ExportTimeIntervalsEndRef.beginsPos:
                            newEnds = new long[newBegins.Length];

                            for (int i = 0; i < newEnds.Length; i++)
                            {
                                long tempPos = newBegins[i] + endDelay;

                                if (tempPos < maxMeaFrames)
                                    newEnds[i] = tempPos;
                                else
                                {
                                    newBegins = (long[])Common.Utilities.ManageArrays.TrimArray(newBegins, i);
                                    newEnds = (long[])Common.Utilities.ManageArrays.TrimArray(newEnds, i);

                                    //break proceeding on the for() cycle
                                    break;
                                }
                            }
                            break;
                        // Burst i supplies end i, paired by index with begin i. When an end
                        // reaches the limit, both arrays are cut at that index.
                        case ExportTimeIntervalsEndRef.networkBurstEnd:
                            newEnds = new long[meaResults.NetBursts.Length];

                            for (int i = 0; i < meaResults.NetBursts.Length; i++)
                            {
                                long tempPos = meaResults.NetBursts[i].End + endDelay;

                                if (tempPos < maxMeaFrames)
                                    newEnds[i] = tempPos;
                                else
                                {
                                    newBegins = (long[])Common.Utilities.ManageArrays.TrimArray(newBegins, i);
                                    newEnds = (long[])Common.Utilities.ManageArrays.TrimArray(newEnds, i);

                                    //break proceeding on the for() cycle
                                    break;
                                }
                            }
                            break;
                        case ExportTimeIntervalsEndRef.none:
                            break;
                        default:
                            break;
                    }

                    // If there are more begins than ends, the begins are trimmed to match, and
                    // pairs whose begin equals their end are then removed.
                    if (newBegins.Length != 0)
                    {
                        var equalIdx = new List<int>();
                        if (newBegins.Length > newEnds.Length)
                            newBegins = (long[])Common.Utilities.ManageArrays.TrimArray(newBegins, newEnds.Length);
                        for (int i = 0; i < newBegins.Length; i++)
                            if (newBegins[i] == newEnds[i]) equalIdx.Add(i);

                        if (equalIdx.Count != 0)
                        {
                            // Both arrays are filtered by the same index set, so the pairs stay
                            // aligned.
                            newBegins = newBegins.Where((x, y) => !equalIdx.Contains(y)).ToArray();
                            newEnds = newEnds.Where((x, y) => !equalIdx.Contains(y)).ToArray();
                        }
                    }

                    if (newBegins.Length != 0)
                    {
                        resPeriods = new TimeInterval[newBegins.Length];
                        // Only newBegins.Length pairs are built, so any extra ends are ignored.
                        for (int i = 0; i < newBegins.Length; i++) resPeriods[i] = new TimeInterval(newBegins[i], newEnds[i]);

                        return true;
                    }
                    else
                    {
                        errorProvider1.SetIconAlignment(calculateAndAddButton, ErrorIconAlignment.MiddleLeft);
                        errorProvider1.SetError(calculateAndAddButton, "With current settings no time interval can be defined.");
                    }
                }
                return false;
            }
            catch (Exception)
            {
                errorProvider1.SetIconAlignment(calculateAndAddButton, ErrorIconAlignment.MiddleLeft);
                errorProvider1.SetError(calculateAndAddButton, "Check settings used to define time intervals.");
                return false;
            }
        }

        /// <summary>
        /// Handles the EnabledChanged event.
        /// </summary>
        private void timeIntervalsListView_EnabledChanged(object sender, EventArgs e)
        {
            // Disabling the view clears only its rows; timeIntervals is left intact.
            if (!timeIntervalsListView.Enabled)
                timeIntervalsListView.Items.Clear();
        }

        /// <summary>
        /// Handles the Click event of the calculateAndAddButton control.
        /// </summary>
        private void calculateAndAddButton_Click(object sender, EventArgs e)
        {
            TimeInterval[] newPeriods;

            // Computed intervals pass through the same path as manual ones, so duplicates and
            // zero-length intervals are filtered out there.
            if (tryCalculateTimeIntervals(out newPeriods))
                UpdateTimeIntervalsView(newPeriods);
        }

        /// <summary>
        /// Handles the Click event of the cancelButton control.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the form when it is shown modally.
            timeIntervals = null;
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Handles the Click event of the acceptButton control.
        /// </summary>
        private void acceptButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the timeIntervalsListView control.
        /// </summary>
        private void timeIntervalsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The Remove button is enabled only while at least one row is selected.
            removeButton.Enabled = timeIntervalsListView.SelectedIndices.Count > 0;
        }

        /// <summary>
        /// Handles the Click event of the addButton control.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            double tmpSamplingRate = meaRecInfo.SamplingRate;

            // The track bar shows values in the unit stored in Tag, which the unit handler updates
            // after each change.
            TimeUnitMeasures sourceTum = (TimeUnitMeasures)timeUnitComboBox.Tag;

            // Both track bar ends are converted to whole frames; the cast to long drops any
            // fraction.
            TimeInterval tiWorkingValue = new TimeInterval((long)Common.Utilities.Converters.ConvertTimeValue(timeRangeTrackBar.LowValue, sourceTum, TimeUnitMeasures.Frames, tmpSamplingRate),
                                                        (long)Common.Utilities.Converters.ConvertTimeValue(timeRangeTrackBar.HighValue, sourceTum, TimeUnitMeasures.Frames, tmpSamplingRate));
            UpdateTimeIntervalsView(new TimeInterval[] { tiWorkingValue });
        }

        /// <summary>
        /// Do any cleanup when the form is about to be closed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on a task thread: it waits four seconds, then uses BeginInvoke to run EraseCallback
        /// on the UI thread, since controls may only be touched from that thread.
        /// </summary>
        private void TakeCallback()
        {
            Thread.Sleep(4000);
            BeginInvoke(new MethodInvoker(EraseCallback));
        }

        private void EraseCallback()
        {
            refreshTimeIntervalsViewCount();
        }

        #endregion
    }
}
