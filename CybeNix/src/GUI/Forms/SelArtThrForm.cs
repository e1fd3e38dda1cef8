/*
 * A modal-style dialog that previews a channel's raw samples and lets the user pick an amplitude
 * threshold by clicking the plot or typing it. ShowData picks the channel and sets the interval
 * box, and each interval change calls Update. Update stops the shared chunk loader, rewires its
 * progress events and loads frames from 0. When loading finishes, the result goes through
 * BeginInvoke into RawDataReady, which plots the samples against their index and redraws the red
 * threshold line once a threshold exists. A plot click writes the rounded Y value into the
 * threshold box, whose ValueChanged stores it in threshold. Accept and Discard both hide the form
 * rather than close it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CybeNix.DataProcessing;
using ZedGraph;
using Label = System.Windows.Forms.Label;
using CybeNix.DataSupport;
using CybeNix.Common;
using CybeNix.GUI;

#endregion

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// Previews up to 30 s of one channel and lets the user set a threshold by clicking the plot or
    /// typing it. Threshold is meaningful to the caller only after DialogResult is OK.
    /// </summary>
    public class SelArtThrForm : Form
    {
        #region Attributes

        #region Controls & ZedGraph

        /// <summary>
        /// Owns the error provider, and Dispose releases it.
        /// </summary>
        private IContainer components;
        private NumericUpDown thresholdNumericUpDown;
        private Label infoLabel;
        private Button acceptButton;
        private Button discardButton;
        private Label thresholdLabel;
        private ErrorProvider errorProvider;
        private ZedGraphControl zgc;

        /// <summary>
        /// Kept so the next click or redraw can remove the previous red line from CurveList before
        /// adding a new one.
        /// </summary>
        private PointPairList artifactTHRPointsList;
        private LineItem artifactTHRLine;

        /// <summary>
        /// The Y of the last click in data units, as ReverseTransform gives it. The threshold box
        /// receives this value rounded.
        /// </summary>
        private double lineH;

        private Label showIntervalLabel;
        private NumericUpDown showIntervalNumericUpDown;

        #endregion

        #region Variables            

        /// <summary>
        /// Supplies the sampling rate, the recorded frame count and the chunk loader.
        /// </summary>
        private Device device;

        /// <summary>
        /// A float copy of the threshold box, written only by its ValueChanged handler and read by
        /// Threshold and DrawArtifactTHRLine.
        /// </summary>
        private float threshold;

        /// <summary>
        /// Set by a plot click or by leaving the threshold box. Cleared on entering the box and
        /// after DrawArtifactTHRLine.
        /// </summary>
        private bool isThresholdSelected = false;

        /// <summary>
        /// The previewed channel, used as the key into the loaded data and in the plot title.
        /// </summary>
        private ChCoord chCenter;

        /// <summary>
        /// ShowData sets this to the frame cap, and RawDataReady replaces it with the loaded array
        /// length. It is the x extent of both the curve and the threshold line.
        /// </summary>
        private long numberOfPoints;

        /// <summary>
        /// In Hz, and converts between seconds in the interval box and frame counts.
        /// </summary>
        private double samplingRate;

        /// <summary>
        /// Nothing in this class clears it again, so it stays set across later ShowData calls.
        /// </summary>
        private bool shouldResetZedGraph = false;

        /// <summary>
        /// One loader is reused for every preview.
        /// </summary>
        private ChunkLoader<double> refChunkLoader;

        /// <summary>
        /// True from Update until RawDataReady finishes. While it is set, Accept does nothing and
        /// Discard stops the loader.
        /// </summary>
        private bool isLoading;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Reads the sampling rate once, binds the loader to the device, styles the pane and hooks
        /// focus events. ShowData has to run before a load, because chCenter is unset until then.
        /// </summary>
        public SelArtThrForm(Device device)
        {
            InitializeComponent();
            this.device = device;
            this.samplingRate = device.MeaRecInfo.SamplingRate;

            refChunkLoader = new ChunkLoader<double>(device);

            zgc.GraphPane.BaseDimension = 6.0f;
            zgc.GraphPane.Legend.IsVisible = false;
            zgc.GraphPane.Border.Color = Color.DarkGray;
            zgc.GraphPane.Fill = new Fill(Color.LightGray);
            zgc.GraphPane.Chart.Border.Color = Color.Black;

            thresholdNumericUpDown.Enter += new EventHandler(thresholdNumericUpDown_Enter);
            thresholdNumericUpDown.Leave += new EventHandler(thresholdNumericUpDown_Leave);
        }

        #endregion

        #region Public

        public void ShowData(ChCoord chCoord)
        {
            chCenter = chCoord;
            // If the box held another value, this raises its ValueChanged, so threshold becomes 0.
            thresholdNumericUpDown.Value = 0;
            // RawDataReady makes the plot visible again once data arrive.
            zgc.Visible = false;
            // Caps the preview at 30 s of frames. At 10000 Hz that is 300000 frames, unless the
            // recording is shorter.
            numberOfPoints = Math.Min(device.MeaRecInfo.NRecFrames, (long)(samplingRate * ConstAlgorithms.ArtifactDetDefault.MAX_SECONDS_OF_RAW_PREVIEW));
            // The maximum is in seconds: 300000 / 10000 = 30.0.
            showIntervalNumericUpDown.Maximum = (decimal)(numberOfPoints / samplingRate);
            // Changing Value raises ValueChanged, which may already start a load. The Update call
            // below replaces that load, because Update stops any running one first.
            showIntervalNumericUpDown.Value = showIntervalNumericUpDown.Maximum;

            Update();
        }

        /// <summary>
        /// Returns the float last copied from the threshold box.
        /// </summary>
        public float Threshold
        {
            get { return this.threshold; }
        }

        #endregion

        #region Private

        /// <summary>
        /// This hides Control.Update, so Update() calls inside this form reach this method.
        /// </summary>
        private void Update()
        {
            // Only one load may run at a time, so the chunks of an earlier interval never reach
            // the plot.
            refChunkLoader.StopLoading();

            // Hiding and then showing the progress bar resets the bottom strip before the new load
            // reports progress.
            CybeNix.GUI.BottomToolStripManager.Instance.HideProgressBarItems();

            CybeNix.GUI.BottomToolStripManager.Instance.ShowProgressBar();

            // Removing before adding keeps exactly one subscription per handler, however often
            // Update runs. Removing a handler that was never added does nothing.
            refChunkLoader.LoadingStarts       -= new ChunkLoader<double>.LoadingStartsEventHandler(chunkLoader_LoadingStarts);
            refChunkLoader.LoadingStarts       += new ChunkLoader<double>.LoadingStartsEventHandler(chunkLoader_LoadingStarts);
            refChunkLoader.StepForwardOnLoading-= new ChunkLoader<double>.StepForwardOnLoadingEventHandler(chunkLoader_StepForwardOnLoading);
            refChunkLoader.StepForwardOnLoading+= new ChunkLoader<double>.StepForwardOnLoadingEventHandler(chunkLoader_StepForwardOnLoading);
            refChunkLoader.LoadingFinished     -= new ChunkLoader<double>.LoadingFinishedEventHandler(chunkLoader_LoadingFinished);
            refChunkLoader.LoadingFinished     += new ChunkLoader<double>.LoadingFinishedEventHandler(chunkLoader_LoadingFinished);

            // Frames are counted from 0: 2.5 s at 10000 Hz loads 25000 frames.
            refChunkLoader.StartLoading(new ChCoord[] {chCenter}, 0, (long)((double)showIntervalNumericUpDown.Value*samplingRate));

            // RawDataReady restores the default cursor.
            this.Cursor = Cursors.WaitCursor;
            // Accept is ignored until RawDataReady clears this flag.
            isLoading = true;
        }

        /// <summary>
        /// Sets the progress bar range to 0 through the loader's total step count.
        /// </summary>
        private void chunkLoader_LoadingStarts(ChunkLoader<double>.LoadingStartsEventArgs args)
        {
            CybeNix.GUI.BottomToolStripManager.Instance.InitializeProgressBar(0, args.TotalSteps);
        }

        /// <summary>
        /// Moves the bar to the number of completed steps.
        /// </summary>
        private void chunkLoader_StepForwardOnLoading(ChunkLoader<double>.StepForwardOnLoadingEventArgs args)
        {
            CybeNix.GUI.BottomToolStripManager.Instance.UpdateProgressBarValue(args.StepsCompleted);
        }

        private void chunkLoader_LoadingFinished(ChunkLoader<double>.LoadingFinishedEventArgs args)
        {
            CybeNix.GUI.BottomToolStripManager.Instance.HideProgressBarItems();

            // The result is marshalled to the UI thread. Without a window handle it is dropped and
            // isLoading stays true.
            if (this.IsHandleCreated)
                this.BeginInvoke(new MethodInvoker(delegate()
                {
                    RawDataReady(args.ChannelData);
                }) );
        }

        /// <summary>
        /// Scans the values once to build index x-coordinates and the min and max, sets both axes,
        /// replaces the curve, and then redraws or repaints.
        /// </summary>
        public void RawDataReady(Dictionary<ChCoord,double[]> data)
        {
            // Throws KeyNotFoundException if the loaded data lacks the previewed channel.
            double[] values     = data[chCenter];
            // Uses the loaded length, so the x extent matches what actually arrived.
            numberOfPoints      = values.Length;

            double[] timestampArray = new double[numberOfPoints];

            // Starting at zero keeps zero inside the range. With values between 20 and 80, min
            // stays 0.
            double min = 0.0f, max = 0.0f;
            // If the array is empty, min and max stay 0 and both Y limits become 0.
            for(int i = 0; i < numberOfPoints; i++)
            {
                timestampArray[i] = i;
                if (values[i] < min)
                {
                    min = values[i];
                }
                if (values[i] > max)
                {
                    max = values[i];
                }
            }

            zgc.Visible = true;
            GraphPane pane = zgc.GraphPane;
            // Clear also removes the red threshold line, so the line returns below only when a
            // threshold exists.
            pane.CurveList.Clear();

            // Set the titles and axis labels
            pane.Title.Text = "Preview for channel " + chCenter.ToString(",");  

            // Set scale
            pane.YAxis.Scale.Max = max + ((max - min) * 0.2);
            // Adds a 20% margin on each side: min -50, max 150 gives an axis from -90 to 190.
            pane.YAxis.Scale.Min = min - ((max - min) * 0.2);
            // Both handlers read the Y scale maximum to pick the unit power for the title and the
            // tick labels.
            pane.YAxis.ScaleTitleEvent += new Axis.ScaleTitleEventHandler(ScaleTitle);
            pane.YAxis.ScaleFormatEvent += new Axis.ScaleFormatHandler(YScaleScale);        
        
            // X tick labels are hidden because the x values are sample indices.
            pane.XAxis.Scale.IsVisible = false;
            // X is the sample index, not time. The duration appears only in the axis title.
            pane.XAxis.Scale.Max = numberOfPoints;     
            pane.XAxis.MajorTic.IsAllTics = false;
            pane.XAxis.MinorTic.IsAllTics = false;
            // For example, 25000 frames / 10000 Hz shows "Time (2.5 s)".
            pane.XAxis.Title.Text = "Time (" + (numberOfPoints / samplingRate).ToString("0.0") + " s)";
            // Stops ZedGraph from adding its own magnitude factor to the title.
            pane.XAxis.Title.IsOmitMag = true;

            // SetBounds receives the full index range and the control width in pixels.
            IPointList fpdl = new FilteredPeakDetectedPointList(timestampArray, values);
            ((FilteredPeakDetectedPointList)fpdl).IsApplyHighLowLogic = true;
            ((FilteredPeakDetectedPointList)fpdl).SetBounds(0, numberOfPoints, zgc.Width);

            // The label is empty and there are no symbols, since the legend is hidden.
            pane.AddCurve("", fpdl, Color.Blue, SymbolType.None);

            // set when to draw the line
            if (shouldResetZedGraph)
            {
                // Re-adds the red line at the stored threshold and refreshes the control.
                DrawArtifactTHRLine();
            }
            else
            {
                // Recalculates the axis layout for the new scale before repainting.
                zgc.AxisChange();
                zgc.Refresh();
            }

            this.Cursor = Cursors.Default;
            isLoading = false;
        }

        private void showIntervalNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // A zero interval would load no frames, so no load starts.
            if (showIntervalNumericUpDown.Value ==0)
            {
                return;
            }

            Update();
        }

        private string ScaleTitle(Axis axis)
        {
            // This must use the same limits as YScaleScale. With a maximum of 25000 the title
            // reads "uVolt (10^3)", and a tick at 12000 is shown as 12.
            int max = (int)zgc.GraphPane.YAxis.Scale.Max;

            // The int cast truncates and the tests are strict: a max of 1000.5 becomes 1000 and
            // stays "uVolt", while exactly 1000000 gives "uVolt (10^3)".
            if (max > 1000 * 1000)
                return "uVolt (10^6)";
            else if (max > 1000)
                return "uVolt (10^3)";
            else
                return "uVolt";
        }

        /// <summary>
        /// Divides each tick by the same power as ScaleTitle. With a max of 3000000, a tick at
        /// 2500000 shows "2.5".
        /// </summary>
        private string YScaleScale(GraphPane pane, Axis axis, double value, int index)
        {
            int max = (int)zgc.GraphPane.YAxis.Scale.Max;
            if (max > 1000 * 1000)
                return (value / (1000.0 * 1000.0)).ToString();
            else if (max > 1000)
                return (value / (1000.0)).ToString();
            else
                return value.ToString();
        }

        private void thresholdNumericUpDown_Enter(object sender, EventArgs e)
        {
            isThresholdSelected = false;
        }

        private void thresholdNumericUpDown_Leave(object sender, EventArgs e)
        {
            isThresholdSelected = true;
        }

        /// <summary>
        /// Only the Y coordinate of the click is used. The line spans the whole index range.
        /// </summary>
        private void zgc_MouseClick(object sender, MouseEventArgs e)
        {
            //remove line
            if (zgc.GraphPane.CurveList.Contains(artifactTHRLine))
            {
                // Only one red line stays on the pane.
                zgc.GraphPane.CurveList.Remove(artifactTHRLine);
            }

            //Get coordinates
            double x;
            PointF mousePt = new PointF(e.X, e.Y);
            // Converts the click pixel to data coordinates on the primary axes. The x result is
            // discarded.
            zgc.GraphPane.ReverseTransform(mousePt, out x, out lineH);            

            // The line runs from index 0 to the current numberOfPoints at the click height.
            artifactTHRPointsList = new PointPairList(new double[] { 0,numberOfPoints },new double[] { lineH,lineH });
            artifactTHRLine = zgc.GraphPane.AddCurve("User Selection",artifactTHRPointsList, Color.Red, SymbolType.None);
            // Queues a repaint instead of drawing now.
            zgc.Invalidate();

            // The box assignment below raises ValueChanged, which stores the rounded value: a
            // click at 123.6 gives 124, while the drawn line stays at 123.6. A value outside the
            // box range of ±1000000000 makes NumericUpDown throw ArgumentOutOfRangeException.
            isThresholdSelected = true;

            //set value in text box
            thresholdNumericUpDown.Value = (decimal)(Math.Round(lineH,0));
        }

        /// <summary>
        /// Both branches copy the box value into threshold.
        /// </summary>
        private void thresholdNumericUpDown_ValueChanged(object sender, EventArgs e)
        {

            if (isThresholdSelected)
            {
                // Decimal to float conversion: whole numbers above 16777216 may not convert
                // exactly.
                threshold = (float)thresholdNumericUpDown.Value;
            }
            else
            {
                threshold = (float)thresholdNumericUpDown.Value;
            }
            // Marks that a threshold exists. Accept requires it, and reloads redraw the line from
            // it.
            shouldResetZedGraph = true;
        }

        /// <summary>
        /// Replaces any earlier line with one at the stored, whole-number threshold.
        /// </summary>
        private void DrawArtifactTHRLine()
        {
            if (zgc.GraphPane.CurveList.Contains(artifactTHRLine))
            {
                zgc.GraphPane.CurveList.Remove(artifactTHRLine);
            }
            // Uses numberOfPoints from the latest load, so the line spans the current preview.
            artifactTHRPointsList = new PointPairList(new double[] { 0, numberOfPoints }, new double[] { threshold, threshold });
            artifactTHRLine = zgc.GraphPane.AddCurve("User Selection", artifactTHRPointsList, Color.Red, SymbolType.None);
            isThresholdSelected = false;
            // Refresh repaints right away, unlike Invalidate.
            zgc.Refresh();
        }

        /// <summary>
        /// Clicks during a load are ignored and show no error.
        /// </summary>
        private void acceptButton_Click(object sender, EventArgs e)
        {
            if (!isLoading)
            {
                // Removes any earlier "no threshold" icon.
                errorProvider.Clear();

                if (shouldResetZedGraph)
                {
                    DialogResult = DialogResult.OK;
                    // Hiding, not closing, keeps the form alive so the caller can read Threshold
                    // and show it again.
                    this.Hide();
                }
                else
                {
                    // The icon sits at the top left of the threshold box.
                    errorProvider.SetIconAlignment(thresholdNumericUpDown, ErrorIconAlignment.TopLeft);
                    errorProvider.SetError(thresholdNumericUpDown, "No threshold has been chosen.");
                }
            }

        }

        /// <summary>
        /// The button is also the form's CancelButton, so Esc runs this handler too.
        /// </summary>
        private void discardButton_Click(object sender, EventArgs e)
        {
            if (isLoading)
            {
                // Stops the loader so no result is plotted after the dialog is hidden.
                refChunkLoader.StopLoading();                
                CybeNix.GUI.BottomToolStripManager.Instance.HideProgressBarItems();
            }
            DialogResult = DialogResult.Cancel;
            this.Hide();
        }

        #endregion

        #region Initialization

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();

                if (zgc != null)
                {
                    // zgc is disposed here only when components is not null.
                    zgc.Dispose();
                }
            }

            // Runs whether or not disposing is true.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The threshold box accepts whole numbers from -1000000000 to 1000000000. The interval box
        /// has one decimal place and a minimum of 0.1 s.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.thresholdNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.infoLabel = new System.Windows.Forms.Label();
            this.acceptButton = new System.Windows.Forms.Button();
            this.discardButton = new System.Windows.Forms.Button();
            this.thresholdLabel = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.zgc = new ZedGraph.ZedGraphControl();
            this.showIntervalLabel = new System.Windows.Forms.Label();
            this.showIntervalNumericUpDown = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.thresholdNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.showIntervalNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // thresholdNumericUpDown
            // 
            this.thresholdNumericUpDown.Location = new System.Drawing.Point(489, 126);
            this.thresholdNumericUpDown.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.thresholdNumericUpDown.Minimum = new decimal(new int[] {
            1000000000,
            0,
            0,
            -2147483648});
            this.thresholdNumericUpDown.Name = "thresholdNumericUpDown";
            this.thresholdNumericUpDown.Size = new System.Drawing.Size(83, 20);
            this.thresholdNumericUpDown.TabIndex = 1;
            this.thresholdNumericUpDown.ValueChanged += new System.EventHandler(this.thresholdNumericUpDown_ValueChanged);
            // 
            // infoLabel
            // 
            this.infoLabel.AutoSize = true;
            this.infoLabel.Location = new System.Drawing.Point(9, 9);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(315, 13);
            this.infoLabel.TabIndex = 2;
            this.infoLabel.Text = "Select the artifact threshold by clicking the graph or using the box";
            // 
            // acceptButton
            // 
            this.acceptButton.Location = new System.Drawing.Point(489, 229);
            this.acceptButton.Name = "acceptButton";
            this.acceptButton.Size = new System.Drawing.Size(83, 23);
            this.acceptButton.TabIndex = 3;
            this.acceptButton.Text = "Accept";
            this.acceptButton.UseVisualStyleBackColor = true;
            this.acceptButton.Click += new System.EventHandler(this.acceptButton_Click);
            // 
            // discardButton
            // 
            this.discardButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.discardButton.Location = new System.Drawing.Point(489, 197);
            this.discardButton.Name = "discardButton";
            this.discardButton.Size = new System.Drawing.Size(83, 23);
            this.discardButton.TabIndex = 4;
            this.discardButton.Text = "Discard";
            this.discardButton.UseVisualStyleBackColor = true;
            this.discardButton.Click += new System.EventHandler(this.discardButton_Click);
            // 
            // thresholdLabel
            // 
            this.thresholdLabel.AutoSize = true;
            this.thresholdLabel.Location = new System.Drawing.Point(486, 110);
            this.thresholdLabel.Name = "thresholdLabel";
            this.thresholdLabel.Size = new System.Drawing.Size(76, 13);
            this.thresholdLabel.TabIndex = 5;
            this.thresholdLabel.Text = "Threshold [uV]";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // zgc
            // 
            this.zgc.ForeColor = System.Drawing.SystemColors.ControlText;
            this.zgc.IsEnableHEdit = true;
            this.zgc.IsEnableHPan = false;
            this.zgc.IsEnableHZoom = false;
            this.zgc.IsEnableSelection = true;
            this.zgc.IsEnableVEdit = true;
            this.zgc.IsEnableVPan = false;
            this.zgc.IsEnableVZoom = false;
            this.zgc.IsEnableWheelZoom = false;
            this.zgc.IsShowContextMenu = false;
            this.zgc.Location = new System.Drawing.Point(12, 25);
            this.zgc.Name = "zgc";
            this.zgc.ScrollGrace = 0;
            this.zgc.ScrollMaxX = 0;
            this.zgc.ScrollMaxY = 0;
            this.zgc.ScrollMaxY2 = 0;
            this.zgc.ScrollMinX = 0;
            this.zgc.ScrollMinY = 0;
            this.zgc.ScrollMinY2 = 0;
            this.zgc.Size = new System.Drawing.Size(471, 227);
            this.zgc.TabIndex = 6;
            this.zgc.MouseClick += new System.Windows.Forms.MouseEventHandler(this.zgc_MouseClick);
            // 
            // showIntervalLabel
            // 
            this.showIntervalLabel.AutoSize = true;
            this.showIntervalLabel.Location = new System.Drawing.Point(486, 25);
            this.showIntervalLabel.Name = "showIntervalLabel";
            this.showIntervalLabel.Size = new System.Drawing.Size(86, 13);
            this.showIntervalLabel.TabIndex = 8;
            this.showIntervalLabel.Text = "Show Interval [s]";
            // 
            // showIntervalNumericUpDown
            // 
            this.showIntervalNumericUpDown.DecimalPlaces = 1;
            this.showIntervalNumericUpDown.Location = new System.Drawing.Point(489, 41);
            this.showIntervalNumericUpDown.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.showIntervalNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.showIntervalNumericUpDown.Name = "showIntervalNumericUpDown";
            this.showIntervalNumericUpDown.Size = new System.Drawing.Size(83, 20);
            this.showIntervalNumericUpDown.TabIndex = 7;
            this.showIntervalNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.showIntervalNumericUpDown.ValueChanged += new System.EventHandler(this.showIntervalNumericUpDown_ValueChanged);
            // 
            // SelArtThrForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.discardButton;
            this.ClientSize = new System.Drawing.Size(584, 264);
            this.ControlBox = false;
            this.Controls.Add(this.showIntervalLabel);
            this.Controls.Add(this.showIntervalNumericUpDown);
            this.Controls.Add(this.zgc);
            this.Controls.Add(this.thresholdLabel);
            this.Controls.Add(this.discardButton);
            this.Controls.Add(this.acceptButton);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.thresholdNumericUpDown);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelArtThrForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.thresholdNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.showIntervalNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


    }
}
