/*
 * Draws an acquisition protocol as a horizontal bar of alternating pause and recording segments,
 * each sized by its share of the total duration, with a one-line caption over it. Setting Value,
 * OnlineMode or a colour stores the state and invalidates, so OnPaint rebuilds the whole picture
 * from the fields. In online mode the caller reports progress through UpdatePosition, which keeps
 * a phase index and the time inside that phase. GetCombinedCurrentPhaseTime turns these into time
 * from the protocol start, which places the cursor, shades the unreached part and feeds the
 * elapsed and remaining text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CybeNix.Acquisition;

namespace CybeNix.GUI.UserControls
{
    public class AcqProtocolControl : UserControl
    {
        private AcqProtocol _acquisitionProtocol;

        private bool _onlineMode;

        /// <summary>
        /// Time elapsed inside the current phase, never more than that phase's TotalTime because
        /// UpdatePosition clamps it.
        /// </summary>
        private TimeSpan _currentPhaseTime;

        /// <summary>
        /// -1 means no position has been reported; BuildPrintString then omits the countdown and
        /// shows phase 0 of N.
        /// </summary>
        private int _currentPhaseIdx = -1;

        /// <summary>
        /// Inset of the bar inside the control; the 7-pixel top leaves room for the cursor
        /// triangle, which DrawBarCursor draws up to 4 pixels above the bar.
        /// </summary>
        private readonly Padding m_dimensions = new Padding(5, 7, 5, 0);

        private IContainer Componentes;



        /// <summary>
        ///         Background --------------------------------------------
        /// </summary>
        private Color _backgroundColor = Color.Gray;

        /// <summary>
        ///         Bar ----------------------------------------------------
        /// </summary>
        private Color _barCursorColor = Color.Crimson;

        private Color _barPauseColor = Color.LightGray;

        private Color _barRecordingColor = Color.DeepSkyBlue;

        /// <summary>
        /// Double buffering avoids flicker, since every property change and position update
        /// repaints the whole bar.
        /// </summary>
        public AcqProtocolControl()
        {
            this.InitializeComponent();
            this.DoubleBuffered = true;
            this.Height = 25;
            this.MinimumSize = new Size(100, 25);
        }

        public Color BarCursorColor
        {
            get => _barCursorColor;
            set
            {
                this._barCursorColor = value;
                this.Invalidate();
            }
        }

        public Color PauseColor
        {
            get => _barPauseColor;
            set
            {
                this._barPauseColor = value;
                this.Invalidate();
            }
        }

        public Color RecordingColor
        {
            get => _barRecordingColor;
            set
            {
                this._barRecordingColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Bar height inside the inset; the default height of 25 gives 18 pixels.
        /// </summary>
        private int effectiveHeight => Height - m_dimensions.Top - m_dimensions.Bottom;

        /// <summary>
        /// Bar width inside the inset; a 200-pixel-wide control gives 190.
        /// </summary>
        private int effectiveWidth => Width - m_dimensions.Left - m_dimensions.Right;

        /// <summary>
        /// A null or empty protocol makes OnPaint draw only the background and a cursor at the left
        /// edge.
        /// </summary>
        public AcqProtocol Value
        {
            get => _acquisitionProtocol;
            set
            {
                _acquisitionProtocol = value;
                this.Invalidate();
            }
        }

        public bool OnlineMode
        {
            get => _onlineMode;
            set
            {
                _onlineMode = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Seconds become a TimeSpan, so 90 is treated as 1 min 30 s.
        /// </summary>
        public void UpdatePosition(int phaseIdx, int phaseSeconds)
        {
            UpdatePosition(phaseIdx, new TimeSpan(0, 0, phaseSeconds));
        }

        /// <summary>
        /// Rejects an index outside 0..NRecordingPhases-1 and negative times, and stores at most
        /// the phase's TotalTime, so a report of 70 s in a 60 s phase is kept as 60 s. Value must
        /// be set first, because the protocol is read before any check.
        /// </summary>
        public void UpdatePosition(int phaseIdx, TimeSpan phaseTime)
        {
            if (phaseIdx < 0 || phaseIdx >= _acquisitionProtocol.NRecordingPhases)
            {
                throw new IndexOutOfRangeException("phaseIdx");
            }
            if (phaseTime.TotalMilliseconds < 0)
            {
                throw new ArgumentException("Invalid phase time");
            }
            // Repeated identical reports return early, so frequent timer updates do not each force
            // a repaint.
            if (phaseIdx == _currentPhaseIdx && phaseTime == _currentPhaseTime)
            {
                return;
            }
            _currentPhaseIdx = phaseIdx;
            _currentPhaseTime = (phaseTime < _acquisitionProtocol.Phases[phaseIdx].TotalTime) ? phaseTime : _acquisitionProtocol.Phases[phaseIdx].TotalTime;
            this.Invalidate();
        }

        /// <summary>
        /// Returns to the no-position state; in online mode the next paint puts the cursor at the
        /// start.
        /// </summary>
        public void ResetPosition()
        {
            _currentPhaseTime = new TimeSpan(0, 0, 0);
            _currentPhaseIdx = -1;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (_acquisitionProtocol == null || _acquisitionProtocol.IsEmpty)
            {
                g.FillRectangle(new SolidBrush(_backgroundColor), m_dimensions.Left, m_dimensions.Top, effectiveWidth, effectiveHeight);
                DrawBarCursor(g, 0);
                return;
            }

            // Each segment is its seconds divided by the protocol total, times the bar width, so
            // with 190 px and a 120 s protocol a 30 s pause is 47.5 px wide; xPosition accumulates
            // so segments follow each other.
            float xPosition = m_dimensions.Left;
            float barCursorPercentage;

            //Populate area control with bars
            foreach (var phase in _acquisitionProtocol.Phases)
            {
                //Pause Bar
                barCursorPercentage = (float)(phase.PauseTotalSeconds / _acquisitionProtocol.DurationTotalSeconds * effectiveWidth);
                g.FillRectangle(new SolidBrush(_barPauseColor), xPosition, m_dimensions.Top, barCursorPercentage, effectiveHeight);
                xPosition += barCursorPercentage;

                //Recording Bar
                barCursorPercentage = (float)(phase.RecordingTotalSeconds / _acquisitionProtocol.DurationTotalSeconds * effectiveWidth);
                g.FillRectangle(new SolidBrush(_barRecordingColor), xPosition, m_dimensions.Top, barCursorPercentage, effectiveHeight);
                xPosition += barCursorPercentage;
            }

            //Adding in datetime pointer, if online mode is on
            if (OnlineMode)
            {
                // Cursor position as a fraction of the total, e.g. 90 s of 120 s gives 0.75;
                // clamped to 1 so a position past the end stays at the right edge.
                barCursorPercentage = (float)(GetCombinedCurrentPhaseTime().TotalSeconds / _acquisitionProtocol.DurationTotalSeconds);

                if (barCursorPercentage > 1.0f)
                {
                    barCursorPercentage = 1.0f;
                }

                // Fades the part not yet reached, from the cursor to the right end, with white at
                // alpha 150.
                g.FillRectangle(new SolidBrush(Color.FromArgb(150, Color.White)), m_dimensions.Left + barCursorPercentage * effectiveWidth, m_dimensions.Top, effectiveWidth * (1 - barCursorPercentage), effectiveHeight);
                DrawBarCursor(g, barCursorPercentage);
            }
            else
            {
                DrawBarCursor(g, 0);
            }

            //Draw printed string
            String toPrintString = BuildPrintString();
            StringFormat printStringFormat = new StringFormat();
            printStringFormat.Trimming = StringTrimming.EllipsisCharacter;
            printStringFormat.Alignment = StringAlignment.Far;
            printStringFormat.LineAlignment = StringAlignment.Center;
            g.MeasureString(toPrintString, this.Font);
            Brush toPrintStringBrush = new SolidBrush(Color.FromArgb(170, this.ForeColor));
            // The text area starts 5 pixels inside the bar; Far alignment puts the text at the
            // right end and EllipsisCharacter shortens it when the bar is too narrow.
            RectangleF printRectangle = new RectangleF(m_dimensions.Left + 5, m_dimensions.Top, effectiveWidth - 5, effectiveHeight);
            g.DrawString(toPrintString, this.Font, toPrintStringBrush, printRectangle, printStringFormat);
        }

        /// <summary>
        /// Refresh repaints at once, so segment widths, which depend on effectiveWidth, follow the
        /// new size while resizing.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.Refresh();
        }

        /// <summary>
        /// Online text: an optional countdown to the next recording, the phase k/N, elapsed and
        /// remaining time; offline text: phase count, total duration and recording time. The
        /// singular "Phase" is used only when there is exactly one recording phase.
        /// </summary>
        private String BuildPrintString()
        {
            String toPrintString = "";
            if (OnlineMode)
            {
                TimeSpan currentTimeSum = GetCombinedCurrentPhaseTime();

                //Build timer to next record phase
                if (_currentPhaseIdx != -1)
                {
                    // The countdown is shown only while the combined time is still before the
                    // offset GetTimeToRecord gives for the current phase.
                    TimeSpan timeToNextRecording = _acquisitionProtocol.GetTimeToRecord(_currentPhaseIdx);
                    if (currentTimeSum < timeToNextRecording)
                    {
                        TimeSpan timeToNextPause = _acquisitionProtocol.GetTimeToPhase(_currentPhaseIdx);
                        TimeSpan remainingTimeToNextRecording = timeToNextRecording.Subtract(currentTimeSum);
                        //Adding a second to pause time + rec time, something re-switching if there is a phase with rec time = 0
                        if (remainingTimeToNextRecording < timeToNextRecording.Subtract(timeToNextPause))
                        {
                            remainingTimeToNextRecording = remainingTimeToNextRecording.Add(new TimeSpan(0, 0, 1));
                        }
                        toPrintString += "Next Rec in: " + BuildSimpleTimeString(remainingTimeToNextRecording) + " -- ";
                    }
                }
                if (_acquisitionProtocol.NRecordingPhases == 1)
                {
                    toPrintString += (_currentPhaseIdx + 1) + "/" + _acquisitionProtocol.NRecordingPhases + " Phase";
                }
                else
                {
                    toPrintString += (_currentPhaseIdx + 1) + "/" + _acquisitionProtocol.NRecordingPhases + " Phases";
                }

                toPrintString += " -- Elpased " + BuildTimeString(currentTimeSum) +
                                 " -- Remaining " + BuildTimeString(_acquisitionProtocol.DurationTime.Subtract(currentTimeSum));
            }
            else
            {
                if (_acquisitionProtocol.NRecordingPhases == 1)
                {
                    toPrintString += _acquisitionProtocol.NRecordingPhases + " Phase";
                }
                else
                {
                    toPrintString += _acquisitionProtocol.NRecordingPhases + " Phases";
                }

                toPrintString += " -- Duration: " + BuildTimeString(_acquisitionProtocol.DurationTime) +
                                 " -- Recording: " + BuildTimeString(_acquisitionProtocol.RecordingTime);
            }
            return toPrintString;
        }

        /// <summary>
        /// Chooses the format by size: under 60 s shows "ss", under an hour "mm:ss", otherwise
        /// "hh:mm:ss", so 75 s gives "01:15". Every path in the loop returns, so it runs at most
        /// once.
        /// </summary>
        private String BuildSimpleTimeString(TimeSpan toConvert)
        {
            double totalSec = toConvert.TotalSeconds;
            double inSec = 60;
            while (totalSec >= inSec)
            {
                if (toConvert.TotalSeconds < 3600)
                {
                    return toConvert.ToString(@"mm\:ss");
                }
                return toConvert.ToString(@"hh\:mm\:ss");
            }
            return toConvert.ToString(@"ss");
        }

        /// <summary>
        /// One format for every caption time, chosen by the whole protocol's length: hours appear
        /// only when it exceeds 3600 s, so elapsed and remaining values line up.
        /// </summary>
        private String BuildTimeString(TimeSpan toConvert)
        {
            return _acquisitionProtocol.DurationTotalSeconds > 3600 ?
                    toConvert.ToString(@"hh\:mm\:ss") : toConvert.ToString(@"mm\:ss");
        }

        /// <summary>
        /// Adds the current phase's offset from GetTimeToPhase to the in-phase time to get time
        /// from the protocol start; for index 0 or -1 the in-phase time is returned unchanged.
        /// </summary>
        private TimeSpan GetCombinedCurrentPhaseTime()
        {
            if (_currentPhaseIdx > 0)
            {
                TimeSpan cumTime = _acquisitionProtocol.GetTimeToPhase(_currentPhaseIdx);
                return cumTime.Add(_currentPhaseTime);
            }
            else
            {
                return _currentPhaseTime;
            }
        }

        /// <summary>
        /// xPosition is a fraction of the bar width, 0 at the left edge and 1 at the right, not
        /// pixels. Moving the origin lets the triangle and line use fixed coordinates;
        /// ResetTransform returns to the identity transform so later drawing is unaffected.
        /// </summary>
        private void DrawBarCursor(Graphics g , float xPosition)
        {
            g.TranslateTransform((float)Math.Round((m_dimensions.Left + effectiveWidth * xPosition)), m_dimensions.Top);
            g.FillPolygon(new SolidBrush(_barCursorColor), new Point[]{
                new Point(0, 0),
                new Point(-3, -4),
                new Point(4, -4)
            });
            g.DrawLine(new Pen(_barCursorColor), new Point(0, 0), new Point(0, effectiveHeight));
            g.ResetTransform();
        }

        /// <summary>
        /// The component container is released only on explicit disposal, before the base class
        /// releases the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Componentes != null)
                {
                    Componentes.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases and sets font-based auto scaling.
        /// </summary>
        private void InitializeComponent()
        {
            this.Componentes = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
