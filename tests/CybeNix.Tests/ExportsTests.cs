/*
 * Drives the results and raw data export forms on a synthetic recording opened through the main
 * window, then reads the written files back with a small MAT-file reader of its own and compares
 * them with the recording and its detected spikes. Each test instance writes into its own
 * temporary folder, which Dispose removes after closing the open documents on the UI thread. Form
 * fields and private methods are reached by reflection, and UI work is marshalled through the
 * fixture form's Invoke. Export waits for the completion message before any file is read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataStorage;
using CybeNix.Devices;
using CybeNix.GUI.Forms;
using CybeNix.GUI.UserControls;
using Xunit;

namespace CybeNix.Tests
{
    /// <summary>
    /// File > Export Results and File > Export Raw Data on a recording opened as File > Open does,
    /// the written files read back apart from the program's writers.
    /// </summary>
    [Collection("MainWindow")]
    public class ExportsTests : IDisposable
    {
        /// <summary>
        /// Flags for the forms' private instance members reached by reflection.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        const int NFrames = 10000;
        static readonly ChCoord[] Chs = { new ChCoord(1, 2), new ChCoord(1, 3), new ChCoord(2, 1), new ChCoord(2, 2) };
        /// <summary>
        /// Spike onsets per channel index: the first array goes to Chs[0] and the second to Chs[1];
        /// Chs[2] and Chs[3] carry noise only.
        /// </summary>
        static readonly int[][] SpikeFrames = { new[] { 2000, 5000, 8000 }, new[] { 1500, 3500, 5500, 7500 } };

        readonly MainWindowFixture window;
        /// <summary>
        /// A folder unique to each test instance, so tests sharing the temp path do not collide.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "cybenix-exp-" + Guid.NewGuid().ToString("N"));

        public ExportsTests(MainWindowFixture window)
        {
            this.window = window;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Closing runs on the UI thread, over a copy of the list, so closing a document can
            // change the list without breaking the loop.
            window.Form.Invoke(new MethodInvoker(delegate
            {
                foreach (ExperimentTabbedDocument document in window.Documents.ToArray())
                    document.Close();
            }));
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// One second at 10 kHz on Chs: noise, and a negative spike on the first two channels at
        /// SpikeFrames.
        /// </summary>
        static string WriteRecording(string path)
        {
            short[] samples = TestRecordings.Noise(NFrames, Chs.Length);
            for (int c = 0; c < SpikeFrames.Length; c++)
                foreach (int frame in SpikeFrames[c])
                    for (int k = 0; k < 10; k++)
                        samples[(frame + k) * Chs.Length + c] -= (short)(400 * Math.Sin(Math.PI * k / 10.0));
            TestRecordings.Write(path, Chs, samples);
            return path;
        }

        /// <summary>Opens the file as File > Open does and gives its device control.</summary>
        DeviceControl Open(string path)
        {
            window.Call("OpenFile", path);
            // The opened recording becomes the last document, and its selected device control is
            // returned.
            return window.Documents.Last().SelectedDeviceControl;
        }

        static T Field<T>(object form, string name)
        {
            // GetField returns null for an unknown name, so a wrong name ends in a
            // NullReferenceException here.
            return (T)form.GetType().GetField(name, Private).GetValue(form);
        }

        /// <summary>The form's Export button lies inside the form (under Mono the controls grow with the font).</summary>
        static void AssertExportButtonShown(Form form)
        {
            Button button = (Button)form.AcceptButton;
            // The button's client area is mapped to screen and back into the form's client
            // coordinates, so panels nesting it do not matter.
            Rectangle bounds = form.RectangleToClient(button.RectangleToScreen(button.ClientRectangle));
            Assert.True(form.ClientRectangle.Contains(bounds), bounds + " outside " + form.ClientRectangle);
        }

        /// <summary>
        /// Presses Export (through Invoke alone: the export ends in a modal message over the main
        /// window) and closes the message, which must be the completion one.
        /// </summary>
        void Export(Form form)
        {
            window.Form.Invoke(new MethodInvoker(delegate { form.AcceptButton.PerformClick(); }));
            Form message = null;
            // Polls every 200 ms, for at most 60 seconds, for any BaseMessageForm; each look runs
            // through Invoke so that it happens on the UI thread.
            for (Stopwatch watch = Stopwatch.StartNew(); message == null && watch.Elapsed < TimeSpan.FromSeconds(60); Thread.Sleep(200))
                window.Form.Invoke(new MethodInvoker(delegate { message = Application.OpenForms.OfType<BaseMessageForm>().FirstOrDefault(); }));
            Assert.NotNull(message);
            // The message is closed before the type check, so a failed assertion does not leave a
            // modal message blocking later tests.
            window.Form.Invoke(new MethodInvoker(message.Close));
            Assert.IsType<MessageForm>(message);
        }

        /// <summary>
        /// The variables of a level 5 MAT-file (uncompressed): dimensions and real values in column
        /// order; a sparse array is given whole, zeros included.
        /// </summary>
        static Dictionary<string, Tuple<int[], double[]>> ReadMat(string path)
        {
            var variables = new Dictionary<string, Tuple<int[], double[]>>();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                // Skips the 128-byte header that starts every level 5 MAT-file: descriptive text,
                // subsystem offset, version and endian indicator.
                reader.BaseStream.Position = 128;
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    // Each top-level element must be miMATRIX (14); a compressed file, whose
                    // elements are miCOMPRESSED (15), fails here.
                    Assert.Equal(14, reader.ReadInt32());
                    long size = reader.ReadUInt32();
                    // The element's end is fixed before its subelements are read, so the jump at
                    // the bottom skips whatever is left unread, such as an imaginary part.
                    long end = reader.BaseStream.Position + size;
                    // Array flags subelement: its low byte is the array class, and 5 is the sparse
                    // class.
                    int flags = (int)Element(reader)[0];
                    int[] dims = Element(reader).Select(d => (int)d).ToArray();
                    string name = Encoding.ASCII.GetString(Element(reader).Select(b => (byte)b).ToArray());
                    // Product of the dimensions; for a 0x0 array this is 0, and no data subelement
                    // is read for it.
                    double[] values = new double[dims.Aggregate(1, (a, b) => a * b)];
                    if ((flags & 0xFF) == 5)
                    {
                        // Sparse data in compressed-column form: row indexes, column starts (one
                        // more than the columns), then the non-zero values. For dims {5, 1},
                        // column starts {0, 2} and rows {1, 3}, the two values land at indexes 1
                        // and 3 of a 5-long column.
                        double[] rows = Element(reader), columns = Element(reader), nonZeros = Element(reader);
                        for (int c = 0; c + 1 < columns.Length; c++)
                            for (int k = (int)columns[c]; k < columns[c + 1]; k++)
                                values[c * dims[0] + (int)rows[k]] = nonZeros[k];
                    }
                    else if (values.Length > 0)
                        values = Element(reader);
                    variables[name] = Tuple.Create(dims, values);
                    reader.BaseStream.Position = end;
                }
            }
            return variables;
        }

        /// <summary>One data element (tag, small or not, and its padding) as numbers.</summary>
        static double[] Element(BinaryReader reader)
        {
            // The type sits in the low half; a non-zero high half marks a small element whose byte
            // count (1 to 4) it holds, while a zero high half means the next 4 bytes give the
            // size.
            int type = reader.ReadInt32();
            int size = type >> 16;
            bool small = size != 0;
            if (small)
                type &= 0xFFFF;
            else
                size = reader.ReadInt32();
            byte[] bytes = reader.ReadBytes(size);
            // A small element fills 8 bytes in all, so its data is padded to 4; others are padded
            // to the next multiple of 8. For 10 bytes of data, (10 + 7) / 8 * 8 = 16, so 6 bytes
            // are skipped.
            reader.ReadBytes((small ? 4 : (size + 7) / 8 * 8) - size);
            switch (type)
            {
                // Type codes are 1 int8, 3 int16, 5 int32, 6 uint32 and 9 double; names arrive as
                // int8 bytes and are cast back to bytes, and any other type throws.
                case 1: return bytes.Select(b => (double)(sbyte)b).ToArray();
                case 3: return Enumerable.Range(0, size / 2).Select(i => (double)BitConverter.ToInt16(bytes, 2 * i)).ToArray();
                case 5: return Enumerable.Range(0, size / 4).Select(i => (double)BitConverter.ToInt32(bytes, 4 * i)).ToArray();
                case 6: return Enumerable.Range(0, size / 4).Select(i => (double)BitConverter.ToUInt32(bytes, 4 * i)).ToArray();
                case 9: return Enumerable.Range(0, size / 8).Select(i => BitConverter.ToDouble(bytes, 8 * i)).ToArray();
                default: throw new InvalidDataException("MAT data type " + type);
            }
        }

        [Fact]
        public void ExportResults_ToMat_TimeStampsAndWaveformsOfAnIntervalAsSparseColumns()
        {
            string brw = WriteRecording(Path.Combine(dir, "rec.brw"));
            DeviceControl deviceControl = null;
            ExportResultsForm form = null;
            TimeInterval interval = null;
            window.Form.Invoke(new MethodInvoker(delegate
            {
                deviceControl = Open(brw);
                // Detection runs through the menu handler and its form's default button, so the
                // spikes come from the program's own detector.
                window.Call("spikeDetectionToolStripMenuItem_Click", null, EventArgs.Empty);
                window.Form.OwnedForms.OfType<PeakDetectionForm>().Single().AcceptButton.PerformClick();
                long[] found = deviceControl.MeaResults.GetSpikesTimeStamps(Chs[0]);
                // The three dips planted on Chs[0] must each be found.
                Assert.Equal(SpikeFrames[0].Length, found.Length);
                // A waveform begins before the interval, and a spike lies at its end.
                interval = new TimeInterval(found[1] - 3, found[2]);

                // As File > Export Results makes it.
                ExperimentTabbedDocument document = window.Documents.Last();
                form = new ExportResultsForm(document.PhaseInfo, deviceControl.MeaResults, deviceControl.MeaRecInfo, deviceControl.Device);
                form.Show(window.Form);
                Field<ComboBox>(form, "formatCombo").SelectedIndex = (int)ExportResultsFormat.Mat;
                ListBox available = Field<ListBox>(form, "availableList");
                Assert.Equal(2, available.Items.Count);
                Field<Button>(form, "removeAllButton").PerformClick();  // Add All
                Field<RadioButton>(form, "tsMethodRadio2").Checked = true;  // sparse arrays
                Field<RadioButton>(form, "wfMethodRadio2").Checked = true;
                Field<NumericUpDown>(form, "preWidthBox").Value = 1;
                Field<NumericUpDown>(form, "postWidthBox").Value = 1;
                Field<CheckBox>(form, "groupChsCheck").Checked = true;
                Field<RadioButton>(form, "flatRadio").Checked = true;
                // With the second naming part empty, the files come out as rec_SpkTs.mat and
                // rec_SpkWf.mat, the names read below.
                Field<ComboBox>(form, "namingCombo1").Text = "rec";
                Field<ComboBox>(form, "namingCombo2").Text = "";
                Field<TextBox>(form, "destFolderBox").Text = dir;
                // The interval goes straight into the private field rather than through a picker.
                typeof(ExportResultsForm).GetField("timeIntervals", Private).SetValue(form, new[] { interval });
                AssertExportButtonShown(form);
            }));
            Export(form);
            // The NEX waveforms and time stamps of the interval, with no progress to report to.
            form.NexExportWaveformsAsync(new[] { Chs[0] }, null, CancellationToken.None, null).Wait();
            Assert.NotEmpty(Directory.GetFiles(dir, "*.nex"));
            Assert.Single(form.ReadSpikesTimestampsAsync(new[] { Chs[0] }, interval, CancellationToken.None, null).Result);

            Dictionary<string, Tuple<int[], double[]>> timeStamps = ReadMat(Path.Combine(dir, "rec_SpkTs.mat"));
            Dictionary<string, Tuple<int[], double[]>> waveforms = ReadMat(Path.Combine(dir, "rec_SpkWf.mat"));
            // The interval's begin and end are stored as the StartFrame and StopFrame variables.
            Assert.Equal(new double[] { interval.Begin }, timeStamps["StartFrame"].Item2);
            Assert.Equal(new double[] { interval.End }, waveforms["StopFrame"].Item2);
            window.Form.Invoke(new MethodInvoker(delegate
            {
                form.Close();
                MeaResults results = deviceControl.MeaResults;
                foreach (ChCoord ch in Chs)
                {
                    string name = "Ch" + ch.ToString("_", "00");
                    // Both ends are inclusive here; below, the time stamps drop a spike at End,
                    // while the waveforms keep it but stop at End.
                    long[] spikes = results.GetSpikesTimeStamps(ch).Where(t => t >= interval.Begin && t <= interval.End).ToArray();
                    if (spikes.Length == 0)
                    {
                        // A channel without spikes is there as an empty array.
                        Assert.Empty(timeStamps[name].Item2);
                        Assert.Empty(waveforms[name].Item2);
                        continue;
                    }
                    // Time stamps: a 1 at each spike's frame from the interval's begin, its end left out.
                    double[] expected = new double[interval.Duration];
                    foreach (long t in spikes.Where(t => t < interval.End))
                        expected[t - interval.Begin] = 1;
                    // A Duration x 1 column, so Item2 is that column dense, one slot per frame
                    // from Begin.
                    Assert.Equal(new[] { (int)interval.Duration, 1 }, timeStamps[name].Item1);
                    Assert.Equal(expected, timeStamps[name].Item2);
                    // Waveforms: the microvolts 10 frames before to 10 after each spike, at their
                    // frames from the interval's begin, as far as the interval reaches.
                    expected = new double[interval.Duration];
                    foreach (long t in spikes)
                    {
                        // For the spike at found[1], which is Begin + 3, only samples with k >= 7
                        // fall inside the interval and are expected.
                        double[] wave = deviceControl.Device.GetRawAnalogData(new[] { ch }, t - 10, 21)[0];
                        for (int k = 0; k < 21; k++)
                            if (t - 10 + k >= interval.Begin && t - 10 + k < interval.End)
                                expected[t - 10 + k - interval.Begin] = wave[k];
                    }
                    Assert.Equal(expected, waveforms[name].Item2);
                }
            }));
        }

        /// <summary>
        /// Cancels its source at the second report, which an export makes after its first block.
        /// </summary>
        class CancelAtSecondReport : IProgressNestable<double>
        {
            public readonly CancellationTokenSource Source = new CancellationTokenSource();
            int reports;

            public void Report(double value)
            {
                // The first report passes and the second cancels the token.
                if (++reports == 2)
                    Source.Cancel();
            }

            /// <summary>
            /// Nested progress hands back the same object, so reports from every level count toward
            /// the two.
            /// </summary>
            public IProgressNestable<double> GetNested(double factor) => this;
            public void ResetSharing() { }
            public void SetNextShare(int share) { }
        }

        [Fact]
        public void ExportRawData_AnIntervalOfSomeChannels_ToBrwThatOpensAndToMat()
        {
            string brw = WriteRecording(Path.Combine(dir, "rec.brw"));
            // Chs[1] carries spikes and Chs[3] only noise.
            ChCoord[] chs = { Chs[1], Chs[3] };
            // Holds Chs[1]'s spikes at 3500 and 5500.
            TimeInterval interval = new TimeInterval(2500, 6000);
            DeviceControl deviceControl = null;
            ExportRawDataForm form = null;
            window.Form.Invoke(new MethodInvoker(delegate
            {
                // As File > Export Raw Data makes it.
                deviceControl = Open(brw);
                form = new ExportRawDataForm(deviceControl.MeaResults, deviceControl.MeaRecInfo, deviceControl.Device);
                form.Show(window.Form);
                Field<ComboBox>(form, "formatComboBox").SelectedIndex = (int)ExportRawDataFormat.Brw;
                // A tag goes in at the caret stored in the naming box, kept within a shorter
                // naming picked after it was stored.
                Field<ComboBox>(form, "fileNamingComboBox").Tag = new[] { 12, 0 };
                Field<ComboBox>(form, "fileNamingComboBox").Text = "copy";
                // The stored caret 12 lies past the 4 characters of "copy", so the insertion point
                // becomes 4 and <Date> is appended.
                typeof(ExportRawDataForm).GetMethod("touchFileNaming", Private).Invoke(form, new object[] { "Date" });
                Assert.Equal("copy<Date>", Field<ComboBox>(form, "fileNamingComboBox").Text);
                // The naming is set back so the exports are written as copy.brw and copy.mat.
                Field<ComboBox>(form, "fileNamingComboBox").Text = "copy";
                Field<TextBox>(form, "destinationFolderPathTextBox").Text = dir;
                // Channels and interval go into private fields instead of through the pickers.
                typeof(ExportRawDataForm).GetField("rChCoords", Private).SetValue(form, chs);
                typeof(ExportRawDataForm).GetField("timeIntervals", Private).SetValue(form, new[] { interval });
                AssertExportButtonShown(form);
            }));
            Export(form);
            window.Form.Invoke(new MethodInvoker(delegate
            {
                Field<ComboBox>(form, "formatComboBox").SelectedIndex = (int)ExportRawDataFormat.Mat;
                // Per-channel arrays in ADC counts, so each channel is a row equal to the raw
                // digital samples compared below.
                Field<ComboBox>(form, "rawExpFormatComboBox").SelectedIndex = (int)ExportMatRawMethod.perChannelArrays;
                Field<ComboBox>(form, "codingTypeComboBox").SelectedIndex = (int)RawDataCodingType.AdcCounts;
                Field<CheckBox>(form, "groupDataCheckBox").Checked = true;
            }));
            Export(form);
            // A grouped .mat export cancelled after its first block closes the file it began.
            var cancelling = new CancelAtSecondReport();
            // The private writer is called directly; reflection wraps its
            // OperationCanceledException in a TargetInvocationException.
            var cancelled = Assert.Throws<TargetInvocationException>(() => typeof(ExportRawDataForm).GetMethod("writingToMat", Private)
                .Invoke(form, new object[] { deviceControl.Device, chs, Path.Combine(dir, "cut.mat"), interval, cancelling.Source.Token, cancelling }));
            Assert.IsType<OperationCanceledException>(cancelled.InnerException);
            // File.OpenRead would throw while the writer still held the file open for writing, and
            // the header must parse up to StartFrame.
            Assert.Equal(new double[] { interval.Begin }, ReadMat(Path.Combine(dir, "cut.mat"))["StartFrame"].Item2);

            window.Form.Invoke(new MethodInvoker(delegate
            {
                form.Close();
                // The interval's source samples are compared with the copy's frames from 0, since
                // the copy starts at the interval's begin.
                short[][] source = deviceControl.Device.GetRawDigitalData(chs, interval.Begin, interval.Duration);
                Dictionary<string, Tuple<int[], double[]>> mat = ReadMat(Path.Combine(dir, "copy.mat"));
                Assert.Equal(new double[] { interval.Begin }, mat["StartFrame"].Item2);
                DeviceControl copy = Open(Path.Combine(dir, "copy.brw"));
                // The copy holds only the interval's frames and only the chosen channels.
                Assert.Equal(interval.Duration, copy.MeaRecInfo.NRecFrames);
                Assert.Equal(chs, copy.MeaRecInfo.RawRecChs);
                short[][] copied = copy.Device.GetRawDigitalData(chs, 0, interval.Duration);
                for (int i = 0; i < chs.Length; i++)
                {
                    Assert.Equal(source[i], copied[i]);
                    Tuple<int[], double[]> channel = mat["Ch" + chs[i].ToString("_", "00")];
                    // 1 x Duration: one row per channel.
                    Assert.Equal(new[] { 1, (int)interval.Duration }, channel.Item1);
                    Assert.Equal(source[i].Select(s => (double)s), channel.Item2);
                }
            }));
        }
    }
}
