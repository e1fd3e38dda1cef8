/*
 * Checks the export form's choices, runs the export once as a dry run that only records problems
 * into a TestExportParams, and then, if CheckExportParams accepts them, runs it again for real on
 * a worker task behind a cancellable progress dialog. ExportTestAsync picks the writer for each
 * selected result item by format. ExportChannelsAsync writes spike time stamps into NEX files,
 * either one file per time interval or one per channel and interval. Both passes share the same
 * code: a non-null valParams means check and record, while a null one means read and write.
 * Progress flows from nested reporters down to ReportProgress, which drives the dialog's bar.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using CybeNix.Common;
using CybeNix.DataStorage;
using CybeNix.Configurations;
using CybeNix.Diagnostic;
using NeuroExplorer.Data;

namespace CybeNix.GUI.Forms
{
    public partial class ExportResultsForm : Form
    {
        /// <summary>
        /// Converts a fraction in 0..1 to the 0..1000 range the progress dialog is created with in
        /// GoBtn_Click; for example 0.25 becomes 250.
        /// </summary>
        private void ReportProgress (double progr)
        {
            progressBarForm.UpdateOverallProgressBar ((int)(1000 * progr));
        }


        /// <summary>
        /// Runs the whole export from the Go button. Each failed check puts an error icon on the
        /// control at fault and returns before anything is written, so only the first problem found
        /// is shown.
        /// </summary>
        private async void GoBtn_Click (object sender, EventArgs e)
        {
            TestExportParams validationParam = null;
            Action<double> progBarOperation = null;

            errorProvider.Clear ();

            if (this.selectedChCoords.Length == 0)
            {
                this.errorProvider.SetError (this.outputGroup, "No channels have been choosed to export.");
                this.errorProvider.SetIconAlignment (this.outputGroup, ErrorIconAlignment.BottomRight);
                return;
            }

            if (selectedList.Items.Count == 0)
            {
                this.errorProvider.SetError (this.selectedList, "No results have been choosed to export.");
                this.errorProvider.SetIconAlignment (this.selectedList, ErrorIconAlignment.TopLeft);
                return;
            }

            // Every result item exported below reads its data from GetPeakDetectedChs, so with
            // HasInvalidItems set and no spike-detected channels there would be nothing to export.
            if (HasInvalidItems && this.GetPeakDetectedChs ().Length == 0)
            {
                this.errorProvider.SetError (this.outputGroup, 
                    "You have selected to export spike data but no channels containing spike data has been chosen.");
                this.errorProvider.SetIconAlignment (this.outputGroup, ErrorIconAlignment.BottomRight);
                return;
            }

            if (!IOUtilities.CheckFileName (examplePathLabel.Text))
            {
                this.errorProvider.SetError (this.examplePathLabel, "Such file name is not valid.");
                this.errorProvider.SetIconAlignment (this.examplePathLabel, ErrorIconAlignment.BottomRight);
                return;
            }

            if (!IOUtilities.CheckFolderPath (destFolderBox.Text))
            {
                this.errorProvider.SetError (this.destFolderBox, "Check destination directory.");
                this.errorProvider.SetIconAlignment (this.destFolderBox, ErrorIconAlignment.TopLeft);
                return;
            }


            CancellationTokenSource cancelationSource;
            bool done;

            // With no intervals chosen, the whole recording is exported as one interval from frame
            // 0 to NRecFrames. A single interval also keeps interval numbering out of the file
            // names downstream.
            if (this.timeIntervals == null || this.timeIntervals.Length == 0)
                this.timeIntervals = new TimeInterval[] { new TimeInterval (0, this.meaRecInfo.NRecFrames) };

            // Validate the on going operation.
            validationParam = new TestExportParams ();
            // This is the dry run: a non-null TestExportParams makes the writers only record
            // existing files and out-of-range intervals, with no progress reporting or
            // cancellation.
            await ExportTestAsync (validationParam);


            // CheckExportParams decides whether to go on and assigns timeIntervals through its out
            // argument, so the real pass exports whatever intervals it hands back.
            if (! CheckExportParams (validationParam, this.timeIntervals, out this.timeIntervals))
                return;


			// Save this settings
			UserSettings.Instance.exportResultsSettings.destfolderPath = destFolderBox.Text;


            cancelationSource = new CancellationTokenSource ();

            // The bar's 0..1000 range matches the scaling in ReportProgress.
            progressBarForm = new ProgressBarForm ("Exporting...", 0, 1000, "", ProgressBarForm.Buttons.Cancel);
            progressBarForm.CancelSource = cancelationSource;
            progBarOperation = ReportProgress;
            // Root of the progress chain; the nested reporters handed down to the export methods
            // end up calling ReportProgress.
            IProgressNestable<double> progrOp = new ProgressNestable<double> (progBarOperation);
            done = false;

            // The real export runs on a thread pool thread so the UI stays responsive. The dialog
            // is queued to the UI thread with BeginInvoke because ShowDialog blocks until the form
            // closes, and the export must not wait for that.
            Task exportTask = Task.Run (async () =>
            {
                BeginInvoke(new MethodInvoker (() =>
                {
                    var dateTimeOpenForm = DateTime.Now;

                    // Stops the dialog from closing during the first 10 seconds of an unfinished
                    // export; for example a close at 4 s is cancelled and one at 12 s is allowed.
                    progressBarForm.FormClosing += (sendero, ee) =>
                    {
                        progressBarForm.Cursor = Cursors.WaitCursor;

                        // After 10 secs, allow to close the progBar form.
                        if (!done && DateTime.Now.Subtract (dateTimeOpenForm).TotalSeconds < 10)
                            ee.Cancel = true;
                    };

                    progressBarForm.ShowDialog (this);
                }));

                // A null valParams selects the writing pass.
                await ExportTestAsync (null, cancelationSource.Token, progrOp);
            });


            try
            {
                await exportTask;
            }
            catch (Exception ex)
            {
                // A cancelled export is not reported as an error.
                if (!(ex is OperationCanceledException))
                {
                    AppMessagesManager.Instance.AddException (ex);
                    ExceptionMessageForm.Show ("An error occurred during the export.",
                        "Please report this error to Lumex Labs and then try to change your exporting settings.",
                        "EXPORT EXCEPTION", ex);
                }
            }
            finally
            {
                // done is set before Close so the FormClosing handler lets the dialog close even
                // within its first 10 seconds.
                done = true;
                if (progressBarForm != null)
                    progressBarForm.Close ();
            }


            // Faults and cancellations were already handled above, so only a task that ran to
            // completion shows the success message.
            if (exportTask.IsCanceled)
                return;

            if (exportTask.IsFaulted)
                return;

            // Show the message form after export correctly completed.
            MainForm.Instance.ShowMessageForm ("Export completed!", "");
        }


        /// <summary>
        /// Walks the selected result items in list order. It sends each one to the writer for the
        /// chosen format and item kind, creating the item's output folder first. The same walk
        /// serves both passes, so the folders are created during the dry run as well. Items that
        /// parse to any other ResultItem are skipped.
        /// </summary>
        private async Task ExportTestAsync (TestExportParams valParams, 
            CancellationToken cancelOp = default (CancellationToken),
            IProgressNestable<double> progressOverall = null)
        {
            IProgressNestable<double> progrOp = null;


            // Only Mat and Nex are handled. Any other format index exports nothing.
            switch ((ExportResultsFormat)formatIndex)
            {
                case ExportResultsFormat.Mat:
                {
                    // One nested reporter, created with the number of selected items, is shared by
                    // every item's writer.
                    if (progressOverall != null)
                        progrOp = progressOverall.GetNested (this.selectedList.Items.Count);

                    for (int i = 0; i < this.selectedList.Items.Count; i++)
                    {
                        var result_i = ParseResultItem ((string)this.selectedList.Items[i]);

                        switch (result_i)
                        {
                            case ResultItem.SpikesTimeStamps:
                                if (!Directory.Exists (BuildOutputFolder (result_i, true)))
                                    Directory.CreateDirectory (BuildOutputFolder (result_i, true));

                                await ExportAsync (this.GetPeakDetectedChs (), valParams, cancelOp, progrOp);
                                break;

                            case ResultItem.SpikesWaveforms:
                                if (!Directory.Exists (BuildOutputFolder (result_i, true)))
                                    Directory.CreateDirectory (BuildOutputFolder (result_i, true));

                                await ExportMatFilesAsync (this.GetPeakDetectedChs (), valParams, cancelOp, progrOp);
                                break;
                        }
                    }
                    break;
                }

                case ExportResultsFormat.Nex:
                {
                    if (progressOverall != null)
                        progrOp = progressOverall.GetNested (this.selectedList.Items.Count);

                    for (int i = 0; i < this.selectedList.Items.Count; i++)
                    {
                        var result_i = ParseResultItem ((string)this.selectedList.Items[i]);

                        switch (result_i)
                        {
                            case ResultItem.SpikesTimeStamps:
                                if (!Directory.Exists (BuildOutputFolder (result_i, true)))
                                    Directory.CreateDirectory (BuildOutputFolder (result_i, true));

                                await ExportChannelsAsync (this.GetPeakDetectedChs (), valParams, cancelOp, progrOp);
                                break;

                            case ResultItem.SpikesWaveforms:
                                if (!Directory.Exists (BuildOutputFolder (result_i, true)))
                                    Directory.CreateDirectory (BuildOutputFolder (result_i, true));

                                await NexExportWaveformsAsync (this.GetPeakDetectedChs (), valParams, cancelOp, progrOp);
                                break;
                        }
                    }
                    break;
                }
            }
        }


        /// <summary>
        /// Writes the spike time stamps of the given channels to NEX files, one round per time
        /// interval. With grouping on, each interval gives one file for all channels; otherwise it
        /// gives one file per channel, so 2 intervals and 3 channels give 2 or 6 files. In the dry
        /// run it only records target files that already exist and intervals whose frames do not
        /// fit in an int.
        /// </summary>
        private async Task ExportChannelsAsync (ChCoord[] chs, 
            TestExportParams valParams,
            CancellationToken cancelToken = default (CancellationToken),
            IProgressNestable<double> progressOverall = null)
        {
            IProgressNestable<double> progCurrOp = null;
            if (progressOverall != null)
                progCurrOp = progressOverall.GetNested (this.timeIntervals.Length);

            // Format for the interval index in file names, derived from the interval count.
            string numberFormat = IOUtilities.GetFileNumberFormat (this.timeIntervals.Length);
            string saveFileName = string.Empty;

            for (int intervalInd = 0; intervalInd < this.timeIntervals.Length; intervalInd++)
            {
                // Random tag shared by every record that this interval adds to valParams.
                int fileTag = new Random ().Next ();

                if (valParams != null)
                {
                    string outOfRangeMsg = "The NEX file can't accept spike time stamps which exceed " +
                        int.MaxValue.ToString () + " frames (" +
                        this.meaRecInfo.FramesToSec (int.MaxValue).ToString ("0.00") + " s).";

                    // NEX time stamps are int frame counts, so an interval starting or ending past
                    // int.MaxValue is flagged in the dry run.
                    if (this.timeIntervals[intervalInd].Begin > int.MaxValue ||
                        this.timeIntervals[intervalInd].End > int.MaxValue)
                        valParams.AddInvalidInterval (outOfRangeMsg, this.timeIntervals[intervalInd], fileTag);
                }

                if (UserSettings.Instance.exportResultsSettings.groupChsData)
                {
                    // All the channels go in a single file.
                    Invoke (new MethodInvoker (() =>
                    {
                        // BuildFullPath runs on the UI thread through the synchronous Invoke, so
                        // saveFileName is set in the delegate and is ready on the next line.
                        saveFileName = this.BuildFullPath (ResultItem.SpikesTimeStamps, null, ".nex");
                    }));

                    // With several intervals, each file name gets the interval tag and its index
                    // so the intervals do not overwrite each other's files; a single interval
                    // keeps the plain name.
                    if (this.timeIntervals.Length != 1)
                        saveFileName = IOUtilities.GetProgressiveFileNameFullPath (saveFileName,
                            AppPreferences.Instance.exportSettings.timeIntervalTag, intervalInd, numberFormat);

                    if (valParams != null)
                    {
                        // In the dry run an existing target file is only recorded; nothing is read
                        // or written.
                        if (File.Exists (saveFileName))
                            valParams.AddExistingFile (saveFileName, fileTag);
                    }
                    else
                    {
                        // Reads the interval's events for all channels in one call, so they all
                        // land in the same file.
                        List<Event> events = await ReadSpikesTimestampsAsync (chs, this.timeIntervals[intervalInd],
                            cancelToken, progCurrOp);

                        var spikesFile = new FileData ();
                        spikesFile.Version = 100;
                        // The int casts depend on the dry run having flagged intervals that begin
                        // or end past int.MaxValue.
                        spikesFile.Beg = (int)this.timeIntervals[intervalInd].Begin;
                        spikesFile.End = (int)this.timeIntervals[intervalInd].End;
                        // The time stamps are frame counts, so the sampling rate is the frequency
                        // that turns them into seconds.
                        spikesFile.TimestampFrequency = this.meaRecInfo.SamplingRate;
                        spikesFile.Comment = "Created from " + BWApp.ProductNameAndVersionFull + " on " + DateTime.Now.ToString ("R");
                        spikesFile.EventVariables = events;
                        spikesFile.WriteDataToFile (saveFileName);
                    }
                }
                else
                {
                    // One file for each channel.
                    for (int chInd = 0; chInd < chs.Length; chInd++)
                    {
                        Invoke (new MethodInvoker (() =>
                        {
                            // Invoke is synchronous, so the delegate reads the current chInd
                            // before the loop moves on.
                            saveFileName = this.BuildFullPath (ResultItem.SpikesTimeStamps, chs[chInd], ".nex");
                        }));

                        if (this.timeIntervals.Length != 1)
                            saveFileName = IOUtilities.GetProgressiveFileNameFullPath (saveFileName,
                                AppPreferences.Instance.exportSettings.timeIntervalTag, intervalInd, numberFormat);

                        if (valParams != null)
                        {
                            if (File.Exists (saveFileName))
                                valParams.AddExistingFile (saveFileName, fileTag);
                            // In the dry run the per-channel loop only checks names and moves on
                            // to the next channel.
                            continue;
                        }

                        if (progressOverall != null)
                            progCurrOp.GetNested (chs.Length);

                        List<Event> chEvents = await ReadSpikesTimestampsAsync (new ChCoord[] { chs[chInd] },
                            this.timeIntervals[intervalInd], cancelToken, progCurrOp);

                        var chSpikesFile = new FileData ();
                        chSpikesFile.Version = 100;
                        chSpikesFile.Beg = (int)this.timeIntervals[intervalInd].Begin;
                        chSpikesFile.End = (int)this.timeIntervals[intervalInd].End;
                        chSpikesFile.TimestampFrequency = this.meaRecInfo.SamplingRate;
                        chSpikesFile.Comment = "Created from " + BWApp.ProductNameAndVersionFull + " on " + DateTime.Now.ToString ("R");
                        chSpikesFile.EventVariables = chEvents;
                        chSpikesFile.WriteDataToFile (saveFileName);

                        // Channel progress within the interval; for example, after the 2nd of 4
                        // channels it reports 0.5.
                        progCurrOp.Report ((double)(chInd + 1) / chs.Length);
                    }
                }

                // Interval progress; with 4 intervals, finishing index 2 reports 0.75.
                if (progressOverall != null)
                    progressOverall.Report ((double)(intervalInd + 1) / this.timeIntervals.Length);
            }
        }
    }
}
