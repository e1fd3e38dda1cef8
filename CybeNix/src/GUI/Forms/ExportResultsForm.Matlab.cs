/*
 * Exports spike results to MATLAB .mat files, one export pass per selected time interval. Each
 * pass writes either one sparse column vector per channel or a single uint16 3D activity matrix
 * over the chip layout. ExportAsync picks the format and file paths from user settings. When
 * testExportParams is given it only does a dry run, recording files that would be overwritten and
 * intervals too long for the format. Otherwise it builds the arrays with ReadMatlabArraysAsync or
 * ReadMatlabArraysFromFileAsync, adds metadata and writes them with MatFileWriter. Paths are built
 * on the UI thread through Invoke, while the arrays are built on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CybeNix.GUI.Controls;
using CybeNix.Configurations;
using CybeNix.DataProcessing;
using csmatio.io;
using csmatio.types;
using CybeNix.DataStorage;
using CybeNix.Common;

namespace CybeNix.GUI.Forms
{
    public partial class ExportResultsForm : Form
    {
        /// <summary>
        /// Runs once per entry of timeIntervals. A non-null testExportParams turns the whole call
        /// into a check that writes nothing; a null one performs the real export.
        /// </summary>
        private async Task ExportAsync(ChCoord[] chs, TestExportParams testExportParams, CancellationToken cToken, IProgressNestable<double> progress)
        {
            // Splits the caller's progress into one nested share per interval, so each interval's
            // inner reports fill only its own slice.
            IProgressNestable<double> iterationsProgress = progress != null ? progress.GetNested((double)this.timeIntervals.Length) : null;
            // The format depends on the interval count, so the numeric suffixes added below have
            // the same width within one export.
            string numberFormat = IOUtilities.GetFileNumberFormat(this.timeIntervals.Length);
            string filePath = "";
            for (int j = 0; j < this.timeIntervals.Length; j++)
            {
                if (UserSettings.Instance.exportResultsSettings.expMatSpkTsOptions.exportMatSpikesMethod == ExportMatSpikesMethod.sparseArrays)
                {
                    // This id tags every dry-run message raised for this interval, so
                    // testExportParams can group them.
                    int testExportId = new Random().Next();
                    if (testExportParams != null)
                    {
                        string sparseErrStr = "The Matlab sparse array can't accept an array longer than " + int.MaxValue.ToString() + " frames (" +
                        meaRecInfo.FramesToSec(int.MaxValue).ToString("0.00") + " s).";
                        // The sparse vector's row count is an int, so a longer interval cannot be
                        // represented and is only reported here.
                        if (this.timeIntervals[j].Duration > int.MaxValue)
                        {
                            testExportParams.AddInvalidInterval(sparseErrStr, this.timeIntervals[j], testExportId);
                        }
                    }

                    if (UserSettings.Instance.exportResultsSettings.groupChsData)
                    {
                        // BuildFullPath is marshalled to the UI thread, presumably because it
                        // reads form state; the captured filePath is used right after Invoke
                        // returns.
                        Invoke(new MethodInvoker(delegate
                        {
                            filePath = BuildFullPath(ResultItem.SpikesTimeStamps, null, ".mat");
                        }));
                        // With several intervals the interval tag and index j are appended, so
                        // each interval gets its own file instead of overwriting the previous one.
                        if (this.timeIntervals.Length != 1)
                            filePath = IOUtilities.GetProgressiveFileNameFullPath(filePath, AppPreferences.Instance.exportSettings.timeIntervalTag, j, numberFormat);
                        if (testExportParams != null)
                        {
                            if (File.Exists(filePath))
                                testExportParams.AddExistingFile(filePath, testExportId);
                        }
                        else
                        {
                            // In grouped mode every channel becomes one named array inside a
                            // single file for this interval.
                            List<MLArray> array = await ReadMatlabArraysAsync(chs, timeIntervals[j], cToken, iterationsProgress);
                            AddExportMetadata(array, timeIntervals[j], false);
                            MatFileWriter writer = new MatFileWriter(filePath, array, false);
                            writer.Write();
                        }
                    }
                    else
                    {
                        // In per-channel mode each channel gets its own file per interval, so the
                        // number of files is the interval count times the channel count.
                        for (int i = 0; i < chs.Length; i++)
                        {
                            Invoke(new MethodInvoker(delegate
                            {
                                filePath = BuildFullPath(ResultItem.SpikesTimeStamps, chs[i], ".mat");
                            }));
                            if (this.timeIntervals.Length != 1)
                                filePath = IOUtilities.GetProgressiveFileNameFullPath(filePath, AppPreferences.Instance.exportSettings.timeIntervalTag, j, numberFormat);
                            if (testExportParams != null)
                            {
                                if (File.Exists(filePath))
                                    testExportParams.AddExistingFile(filePath, testExportId);
                            }
                            else
                            {
                                IProgressNestable<double> iterations = null;
                                if (iterationsProgress != null)
                                    iterations = iterationsProgress.GetNested(chs.Length);

                                List<MLArray> array = await ReadMatlabArraysAsync(new ChCoord[] { chs[i] }, timeIntervals[j], cToken, iterations);
                                if (array[0].IsEmpty && array[0].Name == "")
                                    break;

                                AddExportMetadata(array, timeIntervals[j], false);
                                MatFileWriter writer = new MatFileWriter(filePath, array, false);
                                writer.Write();

                                // Progress inside an interval advances by channel. For example,
                                // with 4 channels it reaches 0.25, 0.5, 0.75 and 1.
                                iterationsProgress?.Report((double)(i + 1) / chs.Length);
                            }
                        }
                    }
                }
                else
                {
                    Invoke(new MethodInvoker(delegate
                    {
                        filePath = BuildFullPath(ResultItem.SpikesTimeStamps, null, ".mat");
                    }));
                    if (this.timeIntervals.Length != 1)
                        filePath = IOUtilities.GetProgressiveFileNameFullPath(filePath, AppPreferences.Instance.exportSettings.timeIntervalTag, j, numberFormat);

                    if (testExportParams != null)
                    {
                        int id1 = new Random().Next();
                        if (File.Exists(filePath))
                        {
                            testExportParams.AddExistingFile(filePath, id1);
                        }

                        // This is the largest frame count whose uint16 matrix fits under the
                        // int-based limit. For a 64x64 layout, (2147483647 - 1024) / 64 / 64 / 2
                        // in integer steps gives 262143 frames.
                        int maxFrames = (int.MaxValue - 1024) / meaRecInfo.MeaChip.LayoutNRows / meaRecInfo.MeaChip.LayoutNCols / 2;
                        string errStr = "It is impossible to export a full 3D matrix of " + meaRecInfo.MeaChip.LayoutNRows.ToString() + "x" +
                        meaRecInfo.MeaChip.LayoutNCols.ToString() + " elements with more than " + maxFrames.ToString() + " frames (" + 
                        meaRecInfo.FramesToSec(maxFrames).ToString("0.00") + " s).";
                        if (this.timeIntervals[j].Duration > maxFrames)
                        {
                            testExportParams.AddInvalidInterval(errStr, this.timeIntervals[j], id1);
                        }
                    }
                    else
                    {
                        // calculate a temporary name for the matrix
                        string tmpFile = CybeNix.BWApp.TempPath + Guid.NewGuid().ToString() + ".tmp";
                        using (FileStream stream = new FileStream(tmpFile, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read, 4096, FileOptions.DeleteOnClose))
                        {
                            // Building the matrix is weighted as 75 of the interval's progress and
                            // writing it as the remaining 25.
                            iterationsProgress.SetNextShare(75);
                            List<MLArray> array = await ReadMatlabArraysFromFileAsync(chs, this.timeIntervals[j], stream, cToken, iterationsProgress);

                            iterationsProgress.SetNextShare(25);
                            AddExportMetadata(array, timeIntervals[j], false);
                            MatFileWriter writer = new MatFileWriter(filePath, array, false);
                            await writer.WriteAsync(cToken, iterationsProgress);
                        }
                    }                    
                }

                // Reports completion of interval j on the outer progress. For example, with 2
                // intervals it reports 0.5 and then 1.
                if (progress != null)
                    ((IProgress<double>)progress).Report((double)(j + 1) / this.timeIntervals.Length);
            }
        }

        /// <summary>
        /// Returns one array per channel, in the order of chs. A channel with no spikes in the
        /// interval yields an empty array; any other channel yields a sparse vector with a 1 at
        /// each spike frame.
        /// </summary>
        private async Task<List<MLArray>> ReadMatlabArraysAsync(ChCoord[] chs, TimeInterval ti, CancellationToken token, IProgressNestable<double> progress = null)
        {
            return await Task.Run(() =>
            {
                List<MLArray> arrays = new List<MLArray>(chs.Length);

                for (int i = 0; i < chs.Length; i++)
                {
                    // Cancellation is checked between channels; inside a channel, the Parallel.For
                    // below checks the same token.
                    token.ThrowIfCancellationRequested();

                    long[] ts = meaResults.GetSpikesTimeStamps(chs[i], ti);
                    if (ts.Length == 0)
                    {
                        MLArray emptyArray = new MLEmptyArray("Ch" + chs[i].ToString("_", "00"));
                        arrays.Add(emptyArray);
                        progress?.Report((double)(i + 1) / chs.Length);
                        continue;
                    }

                    // The vector has one row per frame of the interval and a single column. For
                    // example, a 1000-frame interval gives a 1000x1 sparse vector.
                    MLSparse sparse = new MLSparse("Ch" + chs[i].ToString("_", "00"), new int[] { (int)ti.Duration, 1 }, 0);
                    // Duplicate checks are disabled because each timestamp sets its own index.
                    // BeginConcurrentCreation must be paired with EndConcurrentCreation before the
                    // array is used.
                    sparse.BeginConcurrentCreation(MLSparse.DuplicateCheckMode.Disable);
                    ParallelOptions pOpt = new ParallelOptions();
                    // Keeps one core free, but never drops below one worker on a single-core
                    // machine.
                    pOpt.MaxDegreeOfParallelism = Math.Max(1, Environment.ProcessorCount - 1);
                    pOpt.CancellationToken = token;

                    Parallel.For(0, ts.Length, pOpt, (j) =>
                    {
                        // The index is the spike's offset from the interval begin, as in the 3D matrix. It is
                        // cast to int, which is why the dry run flags intervals longer than
                        // int.MaxValue frames. A spike at End (the search includes it) lies one
                        // past the last row.
                        if (ts[j] < ti.End)
                            sparse.SetRealConcurrently(1, (int)(ts[j] - ti.Begin), 1);
                    });
                    sparse.EndConcurrentCreation();

                    arrays.Add(sparse);
                    progress?.Report((double)(i + 1) / chs.Length);
                }

                return arrays;
            });
        }

        private async Task<List<MLArray>> ReadMatlabArraysFromFileAsync(ChCoord[] chs, TimeInterval ti, FileStream stream, CancellationToken token, IProgressNestable<double> progress = null)
        {
            return await Task.Run(() =>
            {
                List<MLArray> arrays = new List<MLArray>();

                // Copied to locals because the loop below uses them for every spike.
                int LayoutNRows = meaRecInfo.MeaChip.LayoutNRows;
                int LayoutNCols = meaRecInfo.MeaChip.LayoutNCols;
                // The matrix's third dimension is the interval length in frames.
                int nFrames = (int)(ti.End - ti.Begin);

                // Example: For converting a 64x64 array of unsigned shorts to a 3D matrix
                // each frame will occupy a space of 8192 bytes (64x64x2).
                byte[] value = BitConverter.GetBytes((UInt16)1);
                for (int k = 0; k < chs.Length; k++)
                {
                    token.ThrowIfCancellationRequested();
                    ChCoord ch = chs[k];

                    Spike[] spks = meaResults.SpikeTrains[ch];
                    for (int m = 0; m < spks.Length; m++)
                    {
                        // The loop skips spikes before the interval and stops at the first one
                        // after it, which relies on each channel's spike train being sorted by
                        // time.
                        if (spks[m].Time < ti.Begin)
                            continue;

                        if (spks[m].Time > ti.End)
                            break;

                        // The element offset is column-major, matching MATLAB: row, then column,
                        // then frame, with 1-based row and column. For a 64x64 layout, row 3,
                        // column 2 and a spike 10 frames after Begin give (2 + 64 + 10*4096) * 2 =
                        // 82052 bytes.
                        int position = ((ch.Row - 1) + (ch.Col - 1) * LayoutNRows + (int)(spks[m].Time - ti.Begin) * LayoutNRows * LayoutNCols) * sizeof(UInt16);

                        stream.Position = position;
                        // Only cells holding a spike are written, each as the two bytes of the
                        // value 1.
                        stream.Write(value, 0, value.Length);
                    }

                    progress?.Report((double)(k + 1) / (double)chs.Length);
                }

                // This is the byte size of the full matrix. For example, 64x64 with 1000 frames
                // gives 8192000.
                int position2 = 2 * LayoutNRows * LayoutNCols * nFrames;
                // If the last frames had no spikes the file is shorter than the matrix. Extending
                // it makes the stream cover every element MLUInt16 will read.
                if (stream.Length < position2 + 1)
                {
                    stream.SetLength(position2);
                    stream.Position = position2;
                }

                // The whole stream backs one array named ActivityMatrix, with dimensions rows by
                // columns by frames. The stream must stay open until MatFileWriter has finished
                // writing.
                MLUInt16 array = new MLUInt16("ActivityMatrix", stream, new int[] { LayoutNRows, LayoutNCols, nFrames });
                arrays.Add(array);

                return arrays;
            });
        }
    }
}
