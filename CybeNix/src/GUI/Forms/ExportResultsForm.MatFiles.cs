/*
 * Exports detected spike waveforms to MATLAB .mat files in one of two layouts: a Duration-by-1
 * sparse array per channel, with each spike's samples placed at their frame offset in the
 * interval, or a dense matrix of the cut-out waveforms per channel. ExportMatFilesAsync walks the
 * form's time intervals and, as the user settings choose, writes one file per interval holding all
 * channels or one file per channel per interval. It calls one of the two readers, which build the
 * arrays on a worker thread. When exportParams is non-null nothing is written: the method only
 * records existing target files and oversize intervals, so a check pass can run before the real
 * export. Progress is split into nested reporters, intervals first, then channels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using CybeNix.Configurations;
using CybeNix.DataStorage;
using CybeNix.Common;
using csmatio.types;
using csmatio.io;
using System.Threading.Tasks;
using CybeNix.DataProcessing;

namespace CybeNix.GUI.Forms
{
    public partial class ExportResultsForm : Form
    {
        /// <summary>
        /// Builds one MATLAB array per channel, in channel order, for the sparse layout. The result
        /// spans the whole interval, and frames that no spike window covers stay zero.
        /// </summary>
        private async Task<List<MLArray>> ReadSignalArraysAsync(ChCoord[] channels, TimeInterval interval, CancellationToken cancellationToken, IProgressNestable<double> progress)
        {
            return await Task.Run(() => {
                // The pre- and post-spike widths are set in milliseconds and converted to frames
                // here, truncated by the int cast; they are read once for all channels.
                int preFrames = (int)meaRecInfo.MsToFrames((double)UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PreTsWidth);
                int postFrames = (int)meaRecInfo.MsToFrames((double)UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PostTsWidth);
                List<MLArray> matArrays = new List<MLArray>(channels.Length);
                for (int n = 0; n < channels.Length; ++n)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // readInterval only narrows the range searched for spikes. The row offsets and
                    // the sparse length below still use interval.
                    TimeInterval readInterval = new TimeInterval(interval);
                    // A spike whose window would start before frame 0 or end past the recording is
                    // left out. With preFrames 10 and Begin 5, Begin becomes 15, so spikes at
                    // frames 5 to 14 are skipped. With NRecFrames 1000, postFrames 20 and End 990,
                    // End becomes 970.
                    if (readInterval.Begin - preFrames < 0) readInterval.Begin += preFrames;
                    if (readInterval.End + postFrames > meaRecInfo.NRecFrames) readInterval.End -= postFrames;
                    long[] timestamps = meaResults.GetSpikesTimeStamps(channels[n], readInterval);
                    // A channel with no spikes still gets a named empty array, so the list keeps
                    // one entry per channel.
                    if (timestamps.Length == 0)
                    {
                        MLArray emptyArray = new MLEmptyArray("Ch" + channels[n].ToString("_", "00"));
                        matArrays.Add(emptyArray);
                    }
                    else
                    {
                        double[][] waveforms = ProcessingManager.WaveformExtractionAnalog(channels[n], timestamps, device, preFrames, postFrames);
                        // Duration is cast to int for the array size. Intervals longer than
                        // Int32.MaxValue frames are the ones the check pass in ExportMatFilesAsync
                        // reports as invalid.
                        var sparse = new MLSparse("Ch" + channels[n].ToString("_", "00"), new int[] { (int)interval.Duration, 1 }, 0);
                        sparse.BeginConcurrentCreation(MLSparse.DuplicateCheckMode.InsertOnlyNonZeros);
                        var options = new ParallelOptions();
                        // Leaves one core free, but never drops below one; 8 processors give 7
                        // workers and 1 processor gives 1. The token lets Parallel.For stop early
                        // with an OperationCanceledException.
                        options.MaxDegreeOfParallelism = Math.Max(1, Environment.ProcessorCount - 1);
                        options.CancellationToken = cancellationToken;
                        // Each spike is handled on its own worker and writes only through
                        // SetRealConcurrently, between the Begin and End concurrent-creation
                        // calls.
                        Parallel.For(0, waveforms.Length, options, (int spike) => {
                            for (int sample = 0; sample < waveforms[spike].Length; ++sample)
                            {
                                // Row = timestamp - interval.Begin - preFrames + sample. With
                                // Begin 1000, preFrames 10 and a spike at 1500, sample 0 goes to
                                // row 490. A window reaching past either end of the interval
                                // keeps only its samples inside the array.
                                long row = timestamps[spike] - interval.Begin - preFrames + sample;
                                if (row >= 0 && row < interval.Duration)
                                    sparse.SetRealConcurrently(waveforms[spike][sample], (int)row, 1);
                            }
                        });
                        // Runs only after Parallel.For has returned, so every spike's samples are
                        // set before the array is finished and added.
                        sparse.EndConcurrentCreation();
                        matArrays.Add(sparse);
                    }
                    // Reports the share of channels done; with 4 channels the values are 0.25,
                    // 0.5, 0.75 and 1.
                    if (progress != null) progress.Report((double)(n + 1) / channels.Length);
                }
                return matArrays;
            });
        }

        /// <summary>
        /// Same spike selection as ReadSignalArraysAsync, but it stores only the cut-out waveforms
        /// as a dense double matrix built from the jagged array, not their positions in the
        /// interval.
        /// </summary>
        private async Task<List<MLArray>> ReadIntervalArraysAsync(ChCoord[] channels, TimeInterval interval, CancellationToken cancellationToken, IProgressNestable<double> progress)
        {
            return await Task.Run(() => {
                int preFrames = (int)meaRecInfo.MsToFrames((double)UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PreTsWidth);
                int postFrames = (int)meaRecInfo.MsToFrames((double)UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PostTsWidth);
                List<MLArray> matArrays = new List<MLArray>(channels.Length);
                for (int n = 0; n < channels.Length; ++n)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    TimeInterval readInterval = new TimeInterval(interval);
                    if (readInterval.Begin - preFrames < 0) readInterval.Begin += preFrames;
                    if (readInterval.End + postFrames > meaRecInfo.NRecFrames) readInterval.End -= postFrames;
                    long[] timestamps = meaResults.GetSpikesTimeStamps(channels[n], readInterval);
                    if (timestamps.Length == 0)
                    {
                        MLArray emptyArray = new MLEmptyArray("Ch" + channels[n].ToString("_", "00"));
                        matArrays.Add(emptyArray);
                    }
                    else
                    {
                        double[][] waveforms = ProcessingManager.WaveformExtractionAnalog(channels[n], timestamps, device, preFrames, postFrames);
                        // The matrix has no size tied to interval.Duration, so this layout needs
                        // no Int32.MaxValue check.
                        MLDouble matWaveforms = new MLDouble("Ch" + channels[n].ToString("_", "00"), waveforms);
                        matArrays.Add(matWaveforms);
                    }
                    if (progress != null) progress.Report((double)(n + 1) / channels.Length);
                }
                return matArrays;
            });
        }

        /// <summary>
        /// Called with exportParams set as a check pass and with null to write; both passes build
        /// the same paths, so the files checked are the files later written.
        /// </summary>
        private async Task ExportMatFilesAsync(ChCoord[] channels, TestExportParams exportParams, CancellationToken cancellationToken, IProgressNestable<double> progress)
        {
            IProgressNestable<double> intervalsProgress;
            string fileNumberFormat, spikesPath;
            intervalsProgress = null;
            // The interval reporter exists only when a parent reporter was given; every later use
            // of intervalsProgress depends on this.
            if ((object)progress != null)
            {
                intervalsProgress = progress.GetNested(timeIntervals.Length);
            }
            // The number format is chosen from the interval count, so all interval tags in one
            // export share the same width.
            fileNumberFormat = IOUtilities.GetFileNumberFormat(timeIntervals.Length);
            spikesPath = string.Empty;
            for (int k = 0; k < timeIntervals.Length; ++k)
            {
                if (UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.exportMatSpikesMethod == ExportMatSpikesMethod.sparseArrays)
                {
                    int fileId;
                    // One random id is drawn per interval and tags every entry that interval adds
                    // to exportParams.
                    fileId = new Random().Next();
                    if (exportParams != null)
                    {
                        // Only the sparse layout has this limit, because its length is an int. The
                        // message gives the limit in frames and in seconds.
                        string message = "The Matlab sparse array can't accept an array longer than " + Int32.MaxValue.ToString() + " frames (" +
                           meaRecInfo.FramesToSec(Int32.MaxValue).ToString("0.00") + " s).";
                        // An interval that is too long is only recorded here. In the write pass
                        // (exportParams null) no check is made.
                        if (timeIntervals[k].Duration > Int32.MaxValue) exportParams.AddInvalidInterval(message, timeIntervals[k], fileId);
                    }

                    if (UserSettings.Instance.exportResultsSettings.groupChsData)
                    {
                        // Runs on the form's UI thread through Invoke, and the worker code waits
                        // for it before spikesPath is used.
                        Invoke(new MethodInvoker(() => {
                            spikesPath = BuildFullPath(ResultItem.SpikesWaveforms, null, ".mat");
                        }));

                        // With several intervals, the interval tag and number k are added to the
                        // file name so each interval gets its own file. A single interval keeps
                        // the plain name.
                        if (timeIntervals.Length != 1) spikesPath = IOUtilities.GetProgressiveFileNameFullPath(spikesPath, AppPreferences.Instance.exportSettings.timeIntervalTag, k, fileNumberFormat);

                        // Check pass: records the target if it already exists and reads no data.
                        if (exportParams != null)
                        {
                            if (File.Exists(spikesPath)) exportParams.AddExistingFile(spikesPath, fileId);
                        }
                        else
                        {
                            List<MLArray> matArrays;
                            matArrays = await ReadSignalArraysAsync(channels, timeIntervals[k], cancellationToken, intervalsProgress);
                            AddExportMetadata(matArrays, timeIntervals[k], false);
                            var writer = new MatFileWriter(spikesPath, matArrays, false);
                            writer.Write();
                        }
                    }
                    else
                    {
                        // One file per channel: each channel is read on its own, so its array is
                        // the only one in its file.
                        for (int i = 0; i < channels.Length; i++)
                        {
                            Invoke(new MethodInvoker(() => {
                                spikesPath = BuildFullPath(ResultItem.SpikesWaveforms, channels[i], ".mat");
                            }));
                            if (timeIntervals.Length != 1) spikesPath = IOUtilities.GetProgressiveFileNameFullPath(spikesPath, AppPreferences.Instance.exportSettings.timeIntervalTag, k, fileNumberFormat);
                            if (exportParams != null)
                            {
                                if (File.Exists(spikesPath)) exportParams.AddExistingFile(spikesPath, fileId);
                            }
                            else
                            {
                                IProgressNestable<double> channelProgress;
                                channelProgress = null;
                                // A new nested reporter is made for each channel file. Its
                                // progress sits inside the current interval's share.
                                if ((object)progress != null)
                                {
                                    channelProgress = intervalsProgress.GetNested(channels.Length);
                                }

                                List<MLArray> matArrays = await ReadSignalArraysAsync(new ChCoord[] { channels[i] }, timeIntervals[k], cancellationToken, channelProgress);
                                if (matArrays[0].IsEmpty && matArrays[0].Name == "") break;
                                AddExportMetadata(matArrays, timeIntervals[k], false);
                                var writer = new MatFileWriter(spikesPath, matArrays, false);
                                writer.Write();
                                // Reports the channels written so far in this interval, e.g. 2 of
                                // 4 channels gives 0.5.
                                if (intervalsProgress != null) intervalsProgress.Report((double)(i + 1) / channels.Length);
                            }
                        }
                    }
                }
                else
                {
                    // Dense-waveform layout: same file naming and check-pass logic as the sparse
                    // branch, with no length limit to record.
                    int fileId;
                    fileId = new Random().Next();
                    if (UserSettings.Instance.exportResultsSettings.groupChsData)
                    {
                        Invoke(new MethodInvoker(() => {
                            spikesPath = BuildFullPath(ResultItem.SpikesWaveforms, null, ".mat");
                        }));

                        if (timeIntervals.Length != 1)
                            spikesPath = IOUtilities.GetProgressiveFileNameFullPath(spikesPath, AppPreferences.Instance.exportSettings.timeIntervalTag, k, fileNumberFormat);

                        if (exportParams != null)
                        {
                            if (File.Exists(spikesPath)) exportParams.AddExistingFile(spikesPath, fileId);
                        }
                        else
                        {
                            List<MLArray> matArrays;
                            matArrays = await ReadIntervalArraysAsync(channels, timeIntervals[k], cancellationToken, intervalsProgress);
                            AddExportMetadata(matArrays, timeIntervals[k], false);
                            var writer = new MatFileWriter(spikesPath, matArrays, false);
                            writer.Write();
                        }
                    }
                    else
                    {
                        for (int i = 0; i < channels.Length; i++)
                        {
                            Invoke(new MethodInvoker(() => {
                                spikesPath = BuildFullPath(ResultItem.SpikesWaveforms, channels[i], ".mat");
                            }));
                            if (timeIntervals.Length != 1) spikesPath = IOUtilities.GetProgressiveFileNameFullPath(spikesPath, AppPreferences.Instance.exportSettings.timeIntervalTag, k, fileNumberFormat);
                            if (exportParams != null)
                            {
                                if (File.Exists(spikesPath)) exportParams.AddExistingFile(spikesPath, fileId);
                            }
                            else
                            {
                                IProgressNestable<double> channelProgress;
                                channelProgress = null;
                                if ((object)progress != null)
                                {
                                    channelProgress = intervalsProgress.GetNested(channels.Length);
                                }

                                List<MLArray> matArrays = await ReadIntervalArraysAsync(new ChCoord[] { channels[i] }, timeIntervals[k], cancellationToken, channelProgress);
                                if (matArrays[0].IsEmpty && matArrays[0].Name == "") break;
                                AddExportMetadata(matArrays, timeIntervals[k], false);
                                var writer = new MatFileWriter(spikesPath, matArrays, false);
                                writer.Write();
                                if (intervalsProgress != null) intervalsProgress.Report((double)(i + 1) / channels.Length);
                            }
                        }
                    }
                }

                // Reports the share of intervals done after each one; with 4 intervals the values
                // run 0.25, 0.5, 0.75, 1.
                if ((object)progress != null) progress.Report((double)(k + 1) / timeIntervals.Length);
            }
        }
    }
}
