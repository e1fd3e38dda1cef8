/*
 * Runs main window commands end to end: a batch spike analysis over several recordings, the
 * Preferences form's OK and Cancel, a clamped numeric box's typed text, and a colour scale given
 * no gradient. UI work goes through the shared main window fixture, through its Invoke when a
 * modal message ends the action and through its Run otherwise. Each instance writes into its own
 * temporary folder, which Dispose deletes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.Devices;
using CybeNix.GUI;
using CybeNix.GUI.Forms;
using Xunit;

namespace CybeNix.Tests
{
    [Collection("MainWindow")]
    public class MainWindowCommandsTests : IDisposable
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly ChCoord[] Chs = { new ChCoord(1, 1), new ChCoord(1, 2) };
        readonly MainWindowFixture window;
        readonly string dir = Path.Combine(Path.GetTempPath(), "cybenix-mw-" + Guid.NewGuid().ToString("N"));

        public MainWindowCommandsTests(MainWindowFixture window)
        {
            this.window = window;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// One second at 10 kHz: noise on both channels, a negative spike on the first at each of
        /// the frames given.
        /// </summary>
        static void WriteRecording(string path, int[] spikeFrames)
        {
            short[] samples = TestRecordings.Noise(10000, Chs.Length);
            foreach (int frame in spikeFrames)
                for (int k = 0; k < 10; k++)
                    samples[(frame + k) * Chs.Length] -= (short)(400 * Math.Sin(Math.PI * k / 10.0));
            TestRecordings.Write(path, Chs, samples);
        }

        [Fact]
        public void BatchAnalysis_WritesAResultsFileBesideEachRecordingWithItsSpikes()
        {
            // x gets one spike at 4000, a three and b four.
            int[][] spikeFrames = { new[] { 4000 }, new[] { 2000, 5000, 8000 }, new[] { 1500, 3500, 5500, 7500 } };
            string[] sources = { Path.Combine(dir, "x.brw"), Path.Combine(dir, "a.brw"), Path.Combine(dir, "b.brw") };
            for (int i = 0; i < sources.Length; i++)
                WriteRecording(sources[i], spikeFrames[i]);
            // The results of x cannot be written: a folder stands in their place.
            Directory.CreateDirectory(Path.Combine(dir, "x.bxr"));

            // Through Invoke alone: the fixture's Run lets the window process what is queued,
            // which could run the batch's end (and its modal message box) inside it.
            BatchForm form = null;
            window.Form.Invoke(new MethodInvoker(delegate
            {
                ProcessingParameters parameters = new ProcessingParameters();
                // Only spike detection is scheduled, so no artifact detection runs in the batch.
                parameters.ArtifactDetParams.IsScheduled = false;
                parameters.SpikeDetParams.IsScheduled = true;
                UserSettings.Instance.batchSettings.processingParameters = parameters;
                // As MainForm's Batch Analysis starts it with the default settings: results beside
                // the recordings, named after them.
                form = new BatchForm(sources, "", "", false);
                form.Show(window.Form);
                ((Button)typeof(BatchForm).GetField("okButton", Private).GetValue(form)).PerformClick();
            }));

            // The batch ends by telling the result in a message box over the main window.
            Form message = null;
            Stopwatch watch = Stopwatch.StartNew();
            while (message == null && watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                Thread.Sleep(200);
                // Any open form whose type name contains MessageBox counts, whatever its exact
                // class.
                window.Form.Invoke(new MethodInvoker(delegate { message = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains("MessageBox")); }));
            }
            Assert.NotNull(message);
            window.Form.Invoke(new MethodInvoker(message.Close));
            // Then the batch form closes itself.
            bool closed = false;
            // The batch form's disposal is checked on the UI thread every 100 ms for up to 10
            // seconds.
            for (watch.Restart(); !closed && watch.Elapsed < TimeSpan.FromSeconds(10); Thread.Sleep(100))
                window.Form.Invoke(new MethodInvoker(delegate { closed = form.IsDisposed; }));
            Assert.True(closed);

            // x is left out: its results path is a folder, and the check is that a and b were
            // still written.
            for (int i = 1; i < sources.Length; i++)
            {
                BxrFile bxr = new BxrFile(Path.ChangeExtension(sources[i], ".bxr"));
                Assert.Equal(ProcessResult.Successful, bxr.ReadExperimentResults());
                MeaResults results = bxr.DevResults[0];
                Assert.True(results.IsAnalysisPerformed(AnalysesType.SpikeDetection));
                long[] found = results.SpikeTrains[Chs[0]].Select(s => s.Time).ToArray();
                foreach (int frame in spikeFrames[i])
                    Assert.Contains(found, t => Math.Abs(t - frame) <= 20);
                Assert.All(found, t => Assert.Contains(spikeFrames[i], frame => Math.Abs(t - frame) <= 20));
                // The second channel has only noise, so it has no train or an empty one.
                Assert.True(!results.SpikeTrains.ContainsKey(Chs[1]) || results.SpikeTrains[Chs[1]].Length == 0);
            }
        }

        [Fact]
        public void Preferences_OkSavesTheRawTracesAndPlotsLineWidthsApart_AndNotACancelledEdit()
        {
            // Kept outside the try so the finally block can clear the singleton even when an
            // assertion fails.
            FieldInfo instanceField = typeof(AppPreferences).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                window.Run(delegate
                {
                    PreferencesForm form = PreferencesForm.Instance;
                    form.Show(window.Form);
                    ((NumericUpDown)typeof(PreferencesForm).GetField("_rawTracesWidthNumericUpDown", Private).GetValue(form)).Value = 3.5m;
                    ((NumericUpDown)typeof(PreferencesForm).GetField("_plotsLineWidthNumericUpDown", Private).GetValue(form)).Value = 1.5m;
                    ((Button)typeof(PreferencesForm).GetField("_okButton", Private).GetValue(form)).PerformClick();
                    // OK hides the form rather than disposing it, since the same instance is shown
                    // again below.
                    Assert.False(form.Visible);

                    // An edit cancelled is not saved by the next OK.
                    form.Show(window.Form);
                    ((NumericUpDown)typeof(PreferencesForm).GetField("_rawTracesWidthNumericUpDown", Private).GetValue(form)).Value = 4m;
                    ((Button)typeof(PreferencesForm).GetField("_cancelButton", Private).GetValue(form)).PerformClick();
                    // The reshown form must hold the saved 3.5, not the cancelled 4, or this OK
                    // would save 4.
                    form.Show(window.Form);
                    ((Button)typeof(PreferencesForm).GetField("_okButton", Private).GetValue(form)).PerformClick();
                });

                // Read back from the file, as at the next start.
                instanceField.SetValue(null, null);
                Assert.Equal(3.5f, AppPreferences.Instance.graphsSettings.rawTracesWidth);
                Assert.Equal(1.5f, AppPreferences.Instance.graphsSettings.plotsLineWidth);
            }
            finally
            {
                // The preferences file is deleted so the saved widths do not carry over to later
                // runs.
                File.Delete(BWApp.AppPreferencesFilePath);
                instanceField.SetValue(null, null);
            }
        }

        [Fact]
        public void ClampedNumericUpDown_TypedDigitsBelowTheMinimumStay_UntilValidated()
        {
            window.Run(delegate
            {
                // As the noise evaluation's bin size box, typed into.
                NumericUpDown box = (NumericUpDown)Activator.CreateInstance(typeof(MainForm).Assembly.GetType("ClampedNumericUpDown"), true);
                box.Minimum = 10;
                box.Maximum = 100;
                TextBox text = box.Controls.OfType<TextBox>().Single();
                Action<string> type = s =>
                {
                    // UserEdit is set before each change so the box treats the text as typed
                    // rather than set from code.
                    typeof(UpDownBase).GetProperty("UserEdit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(box, true);
                    text.Text = s;
                };
                // 5 is below the minimum of 10 but stays as typed, so a user can go on to type 50.
                type("5");
                Assert.Equal("5", box.Text);
                type("50");
                Assert.Equal(50, box.Value);
                type("500");
                // 500 is clamped to the maximum of 100 at once.
                Assert.Equal(100, box.Value);
                type("5");
                // Validation, as on leaving the box, raises the lone 5 to the minimum of 10.
                typeof(NumericUpDown).GetMethod("ValidateEditText", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, null);
                Assert.Equal(10, box.Value);
            });
        }

        [Fact]
        public void ColorScaleImage_GivenNoGradient_PaintsTheDefaultOne()
        {
            window.Run(delegate
            {
                // Renders a 10x40 scale off screen and reads its top-right pixel.
                Func<ColorGradient, int> corner = gradient =>
                {
                    using (var scale = new CybeNix.GUI.UserControls.ColorScaleImage { Size = new System.Drawing.Size(10, 40), ColorGradient = gradient })
                    using (var bitmap = new System.Drawing.Bitmap(10, 40))
                    {
                        scale.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, 10, 40));
                        return bitmap.GetPixel(9, 0).ToArgb();
                    }
                };
                // A null gradient must paint the same pixel as the default one.
                Assert.Equal(corner(ColorGradient.DefaultGradient), corner(null));
            });
        }
    }
}
