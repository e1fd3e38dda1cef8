/*
 * Edits one protocol phase, a pause length and a recording length, plus how many times it repeats.
 * Durations live in DateTimePickers as a fixed base date plus the duration and are read back by
 * subtracting that base. Picker handlers enforce minimums, copy the durations into _phase and
 * raise ValueChanged, as does the repetition box. The side button raises AddButtonClick or
 * DeleteButtonClick according to ButtonType, and the owner reads the result through Value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CybeNix.Acquisition;
using CybeNix.Properties;

namespace CybeNix.GUI.UserControls
{
    public class AcqProtocolSubControl : UserControl
    {
        public enum ButtonTypes
        {
            Add,
            Delete,
            None
        }

        /// <summary>
        /// Base date the pickers count from; a picker showing 00h:01m:30s holds this date plus 90
        /// s.
        /// </summary>
        private readonly DateTime minimumTime = new DateTime(2000, 1, 1);

        /// <summary>
        /// Phase kept in step with the pickers: their handlers write into it and
        /// UpdateDateTimePickersState writes it back into them.
        /// </summary>
        private AcqProtocol.Phase _phase;

        private ButtonTypes _buttonTypes;

        private EventHandler<EventArgs> valueChangedHandler;

        private EventHandler<EventArgs> deleteButtonClickHandler;

        private EventHandler<EventArgs> addButtonClickHandler;

        private System.ComponentModel.IContainer components;

        private DateTimePicker pauseDateTimePicker;

        private DateTimePicker recordingDateTimePicker;

        private NumericUpDown repetitionNumericUpDown;

        private Label label1;

        private Button button;

        private Label label2;

        private ToolTip toolTip;

        /// <summary>
        /// The pickers are reset before _phase is assigned, so whatever their handlers store during
        /// the reset is replaced by Phase.Default, which UpdateDateTimePickersState then pushes
        /// into the pickers.
        /// </summary>
        public AcqProtocolSubControl()
        {
            this.InitializeComponent();
            this.DoubleBuffered = true;
            this.ForeColor = Color.DeepSkyBlue;

            pauseDateTimePicker.Value = this.minimumTime;
            recordingDateTimePicker.Value = this.minimumTime;
            ButtonType = ButtonTypes.Add;
            _phase = AcqProtocol.Phase.Default;

            UpdateDateTimePickersState();
        }

        /// <summary>
        /// Add and Delete keep a width of 350, so the button at x=323 stays visible; None narrows
        /// the control to 310, which puts the button outside the visible area. Image and tooltip
        /// change only for Add and Delete.
        /// </summary>
        public ButtonTypes ButtonType
        {
            get => _buttonTypes;
            set
            {
                switch (_buttonTypes = value)
                {
                    case ButtonTypes.Add:
                        this.Size = new Size(350, this.Height);
                        this.button.Image = Resources.fxx;
                        this.toolTip.SetToolTip(this.button, "Add another pair of 'Pause-Recording' time.");
                        break;
                    case ButtonTypes.Delete:
                        this.Size = new Size(350, this.Height);
                        this.button.Image = Resources.fxe;
                        this.toolTip.SetToolTip(this.button, "Remove current pair(s) of 'Pause-Recording' time.");
                        break;
                    default:
                        this.Size = new Size(310, this.Height);
                        break;
                }
            }
        }

        /// <summary>
        /// One entry per repetition, each from a separate PhaseValue read; a repetition count of 0
        /// gives an empty list.
        /// </summary>
        public List<AcqProtocol.Phase> Value
        {
            get
            {
                List<AcqProtocol.Phase> toReturn = new List<AcqProtocol.Phase>();
                for (int i = 0; i < RepetitionValue; i++)
                {
                    toReturn.Add(PhaseValue);
                }

                return toReturn;
            }
        }

        /// <summary>
        /// Hidden from designer serialization, so the form designer writes no phase value into
        /// generated code.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public AcqProtocol.Phase PhaseValue
        {
            // Read from the pickers rather than from _phase, so it matches what is displayed.
            get
            {
                DateTime currentTime = this.pauseDateTimePicker.Value;
                return new AcqProtocol.Phase(currentTime.Subtract(this.minimumTime), this.recordingDateTimePicker.Value.Subtract(this.minimumTime));
            }
            // Setting the pickers fires their ValueChanged handlers, which write back into _phase
            // and raise ValueChanged; UpdateUIState then raises it once more.
            set
            {
                this._phase = value;
                UpdateDateTimePickersState();
                UpdateUIState();
            }
        }

        /// <summary>
        /// No Minimum or Maximum is set on the box, so the NumericUpDown defaults of 0 and 100
        /// apply and values outside them throw.
        /// </summary>
        public int RepetitionValue
        {
            get => (int)this.repetitionNumericUpDown.Value;
            set
            {
                this.repetitionNumericUpDown.Value = value;
                UpdateUIState();
            }
        }

        /// <summary>
        /// The custom format shows only hours, minutes and seconds of the date, so a duration is
        /// displayed fully only while it is under 24 hours.
        /// </summary>
        private void UpdateDateTimePickersState()
        {
            DateTime currentDate = minimumTime;
            currentDate = currentDate.Add(this._phase.PauseTime);
            this.pauseDateTimePicker.Value = currentDate;

            currentDate = this.minimumTime;
            currentDate = currentDate.Add(this._phase.RecordingTime);
            this.recordingDateTimePicker.Value = currentDate;
        }

        /// <summary>
        /// A pause under 5 s is raised to 5 s; that assignment fires this handler again, which
        /// stores 5 s in _phase. Dialling 00h:00m:03s therefore ends with 5 s stored, and both runs
        /// raise ValueChanged.
        /// </summary>
        private void pauseDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            DateTime currentValue = pauseDateTimePicker.Value;
            TimeSpan elapsedTimeSpan = currentValue.Subtract(this.minimumTime);
            if (elapsedTimeSpan.TotalSeconds < 5)
            {
                this.pauseDateTimePicker.Value = minimumTime.Add(new TimeSpan(0, 0, 5));
            }
            else
            {
                this._phase.PauseTime = this.pauseDateTimePicker.Value.Subtract(this.minimumTime);
            }
            UpdateUIState();
        }

        /// <summary>
        /// Once the window handle exists, a zero recording is raised by one second; the
        /// reassignment re-enters this handler, which stores 1 s and raises ValueChanged, so the
        /// outer run returns without raising it again. Before the handle exists, as during
        /// construction, zero is stored as is.
        /// </summary>
        private void recordingDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            DateTime currentValue = this.recordingDateTimePicker.Value;
            TimeSpan elapsedTimeSpan = currentValue.Subtract(this.minimumTime);
            if (this.IsHandleCreated && elapsedTimeSpan.TotalSeconds == 0)
            {
                ((DateTimePicker)sender).Value = ((DateTimePicker)sender).Value.AddSeconds(1);
                return;
            }
            else
            {
                this._phase.RecordingTime = elapsedTimeSpan;
            }

            UpdateUIState();
        }

        private void repetitionNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateUIState();
        }

        /// <summary>
        /// The delegate is copied to a local first, so an unsubscribe on another thread between the
        /// null check and the call cannot leave a null to invoke.
        /// </summary>
        private void UpdateUIState()
        {
            var tmp = this.valueChangedHandler;
            if (tmp != null)
            {
                tmp(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Lock-free subscribe and unsubscribe: a combined delegate is built from the current one
        /// and stored only if the field still holds that same delegate, otherwise the loop retries
        /// with the newer value. The two button events below use the same pattern.
        /// </summary>
        public event EventHandler<EventArgs> ValueChanged
        {
            add
            {
                EventHandler<EventArgs> handler;
                EventHandler<EventArgs> current = this.valueChangedHandler;
                do
                {
                    handler = current;
                    EventHandler<EventArgs> combine = (EventHandler<EventArgs>)Delegate.Combine(handler, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.valueChangedHandler, combine, handler);
                } while (current != handler);
            }
            remove
            {
                EventHandler<EventArgs> handler;
                EventHandler<EventArgs> current = this.valueChangedHandler;
                do
                {
                    handler = current;
                    EventHandler<EventArgs> remove = (EventHandler<EventArgs>)Delegate.Remove(handler, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.valueChangedHandler, remove, handler);
                } while (current != handler);
            }
        }

        /// <summary>
        /// Delete is handled by the default branch; with None a click raises nothing.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            switch (_buttonTypes)
            {
                case ButtonTypes.None:
                    break;
                case ButtonTypes.Add:
                    var handler = this.addButtonClickHandler;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }

                    break;
                default:
                    var deleteButtonHandler = this.deleteButtonClickHandler;
                    if (deleteButtonHandler != null)
                    {
                        deleteButtonHandler(this, EventArgs.Empty);
                    }

                    break;
            }
        }

        public event EventHandler<EventArgs> DeleteButtonClick
        {
            add
            {
                EventHandler<EventArgs> handler;
                EventHandler<EventArgs> current = this.deleteButtonClickHandler;
                do
                {
                    handler = current;
                    EventHandler<EventArgs> combine = (EventHandler<EventArgs>)Delegate.Combine(handler, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.deleteButtonClickHandler, combine, handler);
                } while (current != handler);
            }
            remove
            {
                EventHandler<EventArgs> handler;
                EventHandler<EventArgs> current = this.deleteButtonClickHandler;
                do
                {
                    handler = current;
                    EventHandler<EventArgs> remove = (EventHandler<EventArgs>)Delegate.Remove(handler, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.deleteButtonClickHandler, remove, handler);
                } while (current != handler);
            }
        }

        public event EventHandler<EventArgs> AddButtonClick
        {
            add
            {
                EventHandler<EventArgs> handler;
                EventHandler<EventArgs> current = this.addButtonClickHandler;
                do
                {
                    handler = current;
                    EventHandler<EventArgs> combine = (EventHandler<EventArgs>)Delegate.Combine(handler, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.addButtonClickHandler, combine, handler);
                } while (current != handler);
            }
            remove
            {
                EventHandler<EventArgs> handler;
                EventHandler<EventArgs> current = this.addButtonClickHandler;
                do
                {
                    handler = current;
                    EventHandler<EventArgs> remove = (EventHandler<EventArgs>)Delegate.Remove(handler, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.addButtonClickHandler, remove, handler);
                } while (current != handler);
            }
        }

        /// <summary>
        /// The container owns the tooltip, so disposing it also releases the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls and wires their handlers; the picker values set here are
        /// replaced in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pauseDateTimePicker = new DateTimePicker();
            this.recordingDateTimePicker = new DateTimePicker();
            this.repetitionNumericUpDown = new NumericUpDown();
            this.label1 = new Label();
            this.button = new Button();
            this.label2 = new Label();
            this.toolTip = new ToolTip(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.repetitionNumericUpDown)).BeginInit();
            this.SuspendLayout();

            //pauseDateTimePicker
            //
            this.pauseDateTimePicker.CustomFormat = "HH'h:'mm'm:'ss's'";
            this.pauseDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.pauseDateTimePicker.Location = new System.Drawing.Point(4, 4);
            this.pauseDateTimePicker.Margin = new System.Windows.Forms.Padding(4);
            this.pauseDateTimePicker.Name = "pauseDateTimePicker";
            this.pauseDateTimePicker.ShowUpDown = true;
            this.pauseDateTimePicker.Size = new System.Drawing.Size(90, 20);
            this.pauseDateTimePicker.TabIndex = 31;
            this.pauseDateTimePicker.Value = new System.DateTime(2011, 5, 14, 0, 7, 0, 0);
            this.pauseDateTimePicker.ValueChanged += new System.EventHandler(this.pauseDateTimePicker_ValueChanged);

            //recordingDateTimePicker
            //
            this.recordingDateTimePicker.CustomFormat = "HH'h:'mm'm:'ss's'";
            this.recordingDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.recordingDateTimePicker.Location = new System.Drawing.Point(130, 4);
            this.recordingDateTimePicker.Margin = new System.Windows.Forms.Padding(4);
            this.recordingDateTimePicker.Name = "recordingDateTimePicker";
            this.recordingDateTimePicker.ShowUpDown = true;
            this.recordingDateTimePicker.Size = new System.Drawing.Size(90, 20);
            this.recordingDateTimePicker.TabIndex = 32;
            this.recordingDateTimePicker.Value = new System.DateTime(2011, 5, 14, 0, 7, 0, 0);
            this.recordingDateTimePicker.ValueChanged += new System.EventHandler(this.recordingDateTimePicker_ValueChanged);

            //repetitionNumericUpDown
            //
            this.repetitionNumericUpDown.Location = new System.Drawing.Point(258, 4);
            this.repetitionNumericUpDown.Name = "repetitionNumericUpDown";
            this.repetitionNumericUpDown.Size = new System.Drawing.Size(48, 20);
            this.repetitionNumericUpDown.TabIndex = 33;
            this.repetitionNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.repetitionNumericUpDown.ValueChanged += new System.EventHandler(this.repetitionNumericUpDown_ValueChanged);

            //label1
            //
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(106, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(15, 16);
            this.label1.TabIndex = 34;
            this.label1.Text = "_";

            //button
            //
            this.button.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button.Image = global::CybeNix.Properties.Resources.fxe;
            this.button.Location = new System.Drawing.Point(323, 3);
            this.button.Name = "button";
            this.button.Size = new System.Drawing.Size(24, 23);
            this.button.TabIndex = 36;
            this.button.UseVisualStyleBackColor = true;
            this.button.Click += new System.EventHandler(this.Button_Click);

            //label2
            //
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(231, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(15, 16);
            this.label2.TabIndex = 37;
            this.label2.Text = "_";

            //AcqProtocolSubControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.repetitionNumericUpDown);
            this.Controls.Add(this.recordingDateTimePicker);
            this.Controls.Add(this.pauseDateTimePicker);
            this.Name = "AcqProtocolSubControl";
            this.Size = new System.Drawing.Size(351, 28);
            ((System.ComponentModel.ISupportInitialize)(this.repetitionNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
