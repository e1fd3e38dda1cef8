/*
 * Provides a time-of-day entry control built on one text box that holds the time as hh:mm:ss.mmm,
 * or hh:mm:ss when milliseconds are hidden. Key handling moves the selection between fields and
 * steps the selected field up or down. ValidateAndUpdateTime reparses the text, resets any
 * unparsable or out-of-range field to zero and rewrites it through UpdateText. UpdateText and
 * ValidateAndUpdateTime call each other, and isUpdating stops that loop after one nested pass. The
 * public time properties read and write the box text directly, so the text is the only place the
 * time is stored.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace TALTENIA.SchoolSoundSystem
{
    [System.ComponentModel.DefaultEvent("OnValueChanged")]
    public partial class TimePickerControl : UserControl
    {
        /// <summary>
        /// Re-entry guard: while true, UpdateText does not start another validation pass.
        /// isSettingText is set by KeyDown for non-digit keys and is consumed by the next
        /// TextChanged, which then validates.
        /// </summary>
        bool isUpdating;
        bool isSettingText;

        public TimePickerControl()
        {
            InitializeComponent();

            TheTimeBox.MinimumSize = new Size(50, TheTimeBox.Width);

            // Validation runs when either the inner box or the control itself loses focus.
            TheTimeBox.LostFocus += new EventHandler(ValidateEntries);
            this.LostFocus += new EventHandler(ValidateEntries);
        }

        /// <summary>
        /// Any exception from parsing is swallowed here, for example text without two colons, where
        /// indexing the split parts fails. This means a focus or click event never throws.
        /// </summary>
        private void ValidateEntries(object sender, EventArgs e)
        {
            try
            {
                ValidateAndUpdateTime();
            }
            catch { }
        }

        /// <summary>
        /// Out-of-range fields are reset to zero, not clamped. For example, "25:70:61.1500" becomes
        /// "00:00:00.000". When ShowMilliseconds is false, ms stays 0 and UpdateText drops it from
        /// the text.
        /// </summary>
        private void ValidateAndUpdateTime()
        {
            var s = TheTimeBox.Text.Trim().Split(":".ToCharArray());          // hh:mm:ss.mmm 

            int h = 0;
            if (!int.TryParse(s[0], out h))
            {
                h = 0;
            }
            if (h >= 24)
            {
                h = 0;
            }

            int m = 0;
            if (!int.TryParse(s[1], out m))
            {
                m = 0;
            }
            if (m >= 60)
            {
                m = 0;
            }

            int secs = 0;
            // The seconds part may carry ".mmm". Only the part before the dot is read as seconds.
            string[] ss = s[2].Split(".".ToCharArray());
            if (!int.TryParse(ss[0], out secs))
            {
                secs = 0;
            }
            if (secs >= 60)
            {
                secs = 0;
            }
            int ms = 0;
            if (ShowMilliseconds)
            {
                // A seconds part without a '.' gives 0 milliseconds.
                if (ss.Length < 2 || !int.TryParse(ss[1], out ms))
                {
                    ms = 0;
                }
                if (ms >= 1000)
                {
                    ms = 0;
                }
            }

            // When this call comes from outside UpdateText, it re-enters this method once through
            // UpdateText's guard. In that case OnValueChanged is raised by the nested pass and
            // again by this one.
            UpdateText(h.ToString("D2"), m.ToString("D2"), secs.ToString("D2"), ms.ToString("D3"));

            if (OnValueChanged != null)
            {
                // The event is raised with a null sender.
                OnValueChanged(null, new EventArgs());
            }
        }

        /// <summary>
        /// Rebuilds the text from already formatted parts, then restores the caret to the same
        /// field. Setting Text moves the caret, so its position is saved first.
        /// </summary>
        private void UpdateText(string hours, string mins, string secs, string ms = "")
        {
            int ss = TheTimeBox.SelectionStart;

            TheTimeBox.Text = ShowMilliseconds ? hours + ":" + mins + ":" + secs + "." + ms : hours + ":" + mins + ":" + secs;

            // The new text can be shorter than the old, for example 8 characters when milliseconds
            // are hidden, so the caret is clamped to the new length.
            if (ss > TheTimeBox.Text.Length)
            {
                ss = TheTimeBox.Text.Length;
            }

            SelectBoxPart(ss);

            // The outer call sets the flag and validates once. The validation's own call back into
            // here sees isUpdating and stops.
            if (!isUpdating)
            {
                isUpdating = true;
                ValidateAndUpdateTime();
                isUpdating = false;
            }
        }

        /// <summary>
        /// Caret position picks the field in "hh:mm:ss.mmm": positions 0 to 2 are hours, 3 to 5
        /// minutes, 6 to 8 seconds and 9 or more milliseconds. Up and Down rebuild the text with
        /// the field stepped, then validate it.
        /// </summary>
        private void TheTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                var tt = TheTimeBox.Text.Split(":".ToCharArray());
                var jj = tt[2].Split(".".ToCharArray());

                if (TheTimeBox.SelectionStart <= 2)
                {
                    int hh = 0;
                    if (int.TryParse(tt[0], out hh))
                    {
                        // Hours wrap at 100 here, but the validation that follows resets anything
                        // from 24 up to 0. For example, 23 goes up to 24, which is then written
                        // back as 00.
                        hh += 1;
                        if (hh >= 100)
                        {
                            hh = 0;
                        }
                        tt[0] = hh.ToString("D2");
                    }
                }
                else if (TheTimeBox.SelectionStart <= 5)
                {
                    int mm = 0;
                    if (int.TryParse(tt[1], out mm))
                    {
                        mm += 1;
                        if (mm >= 60)
                        {
                            mm = 0;
                        }
                        tt[1] = mm.ToString("D2");
                    }
                }
                else if (TheTimeBox.SelectionStart <= 8)
                {
                    int ss = 0;
                    if (int.TryParse(jj[0], out ss))
                    {
                        ss += 1;
                        if (ss >= 60)
                        {
                            ss = 0;
                        }
                        jj[0] = ss.ToString("D2");
                    }
                }
                else
                {
                    int ms = 0;
                    if (int.TryParse(jj[1], out ms))
                    {
                        ms += 1;
                        if (ms >= 1000)
                        {
                            ms = 0;
                        }
                        jj[1] = ms.ToString("D3");
                    }
                }

                UpdateText(tt[0], tt[1], jj[0], jj.Length > 1 ? jj[1] : "");
                ValidateAndUpdateTime();
                e.Handled = true;
            }
            else 
            
            if (e.KeyCode == Keys.Down)
            {
                var tt = TheTimeBox.Text.Split(":".ToCharArray());
                var jj = tt[2].Split(".".ToCharArray());

                if (TheTimeBox.SelectionStart <= 2)
                {
                    int hh = 0;
                    if (int.TryParse(tt[0], out hh))
                    {
                        // Going down from 00 wraps to 23, the highest hour the validation keeps.
                        hh -= 1;
                        if (hh < 0)
                        {
                            hh = 23;
                        }
                        tt[0] = hh.ToString("D2");
                    }
                }
                else if (TheTimeBox.SelectionStart <= 5)
                {
                    int mm = 0;
                    if (int.TryParse(tt[1], out mm))
                    {
                        mm -= 1;
                        if (mm < 0)
                        {
                            mm = 59;
                        }
                        tt[1] = mm.ToString("D2");
                    }
                }
                else if (TheTimeBox.SelectionStart <= 8)
                {
                    int ss = 0;
                    if (int.TryParse(jj[0], out ss))
                    {
                        ss -= 1;
                        if (ss < 0)
                        {
                            ss = 59;
                        }
                        jj[0] = ss.ToString("D2");
                    }
                }
                else
                {
                    int ms = 0;
                    if (int.TryParse(jj[1], out ms))
                    {
                        ms -= 1;
                        if (ms < 0)
                        {
                            ms = 999;
                        }
                        jj[1] = ms.ToString("D3");
                    }
                }

                UpdateText(tt[0], tt[1], jj[0], jj.Length > 1 ? jj[1] : "");
                ValidateAndUpdateTime();
                e.Handled = true; 

            }
            else if (e.KeyCode == Keys.Return)
            {
                ValidateAndUpdateTime();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Left)
            {
                ValidateAndUpdateTime();

                if (TheTimeBox.SelectionStart <= 2)
                {
                    // Left moves to the previous field and wraps from hours round to milliseconds.
                    TheTimeBox.Select(9, 3);
                }
                else if (TheTimeBox.SelectionStart <= 5)
                {
                    TheTimeBox.Select(0, 2);
                }
                else if (TheTimeBox.SelectionStart <= 8)
                {
                    TheTimeBox.Select(3, 2);
                }
                else
                {
                    TheTimeBox.Select(6, 2);
                }
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Right)
            {
                ValidateAndUpdateTime();

                if (TheTimeBox.SelectionStart <= 2)
                {
                    // Right moves to the next field and wraps from milliseconds back to hours.
                    TheTimeBox.Select(3, 2);
                }
                else if (TheTimeBox.SelectionStart <= 5)
                {
                    TheTimeBox.Select(6, 2);
                }
                else if (TheTimeBox.SelectionStart <= 8)
                {
                    TheTimeBox.Select(9, 3);
                }
                else
                {
                    TheTimeBox.Select(0, 2);
                }
                e.Handled = true;
            }
            else if ((e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) ||
                (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9))
            {
            }
            else 
            {
                // Any other key is marked handled. The flag makes the next text change run
                // validation.
                isSettingText = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Maps a caret index to the selection of its whole field. For example, index 7 selects (6,
        /// 2) for seconds, and index 0 to 2 selects hours. The loop body always returns on its
        /// first pass, so it acts only as a test of index &gt; 2.
        /// </summary>
        private void SelectBoxPart(int index)
        {
            int ii = index;

            int max = 2;

            while (ii > max)
            {
                if (index <= 5)
                {
                    TheTimeBox.Select(3, 2);
                    return;
                }
                else
                {
                    if (index <= 8)
                    {
                        TheTimeBox.Select(6, 2);
                        return;
                    }
                    else
                    {
                        TheTimeBox.Select(9, 3);
                        return;
                    }
                }
            }

            TheTimeBox.Select(0, 2);
            return;
        }

        #region textbox event handlers

        private void TheTimeBox_Clicked(object sender, EventArgs e)
        {
            ValidateEntries(sender, e);
        }

        /// <summary>
        /// Text changes from typing are ignored unless KeyDown set isSettingText. The flag is
        /// cleared before validating, so the text set during validation does not start another
        /// pass.
        /// </summary>
        private void TheTimeBox_TextChanged(object sender, EventArgs e)
        {
            if (isSettingText)
            {
                isSettingText = false;
                ValidateEntries(sender, e);
            }
        }

        #endregion

        protected override void OnSizeChanged(EventArgs e)
        {
            // Keeps the inner box filling the whole control.
            TheTimeBox.Size = this.Size;

            base.OnSizeChanged(e);

        }

        /// <summary>
        /// This is the control's default event for the designer. It fires after each validation
        /// pass.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public event EventHandler OnValueChanged;

        /// <summary>
        /// Getters parse their field from the current text. An unparsable field returns 0, because
        /// TryParse sets its out value to 0 on failure.
        /// </summary>
        public int Hours
        {
            get
            {
                string s = TheTimeBox.Text.Split(":".ToCharArray())[0];
                var i = 0;
                int.TryParse(s, out i);
                return i;
            }
            set
            {
                // Setters replace one field and pass the rest through unchanged. UpdateText then
                // runs validation, so an out-of-range value such as 25 hours is stored as 00.
                var vals = TheTimeBox.Text.Split(":".ToCharArray());
                var ssms = vals[2].Split(".".ToCharArray());

                vals[0] = value.ToString("D2");

                if (ShowMilliseconds)
                {
                    UpdateText(vals[0], vals[1], ssms[0], ssms.Length > 1 ? ssms[1] : "");
                }
                else
                {
                    UpdateText(vals[0], vals[1], ssms[0]);
                }
            }
        }

        public int Minutes
        {
            get
            {
                string s = TheTimeBox.Text.Split(":".ToCharArray())[1];
                var i = 0;
                int.TryParse(s, out i);
                return i;

            }
            set
            {
                var vals = TheTimeBox.Text.Split(":".ToCharArray());
                var ssms = vals[2].Split(".".ToCharArray());

                vals[1] = value.ToString("D2");

                if (ShowMilliseconds)
                {
                    UpdateText(vals[0], vals[1], ssms[0], ssms.Length > 1 ? ssms[1] : "");
                }
                else
                {
                    UpdateText(vals[0], vals[1], ssms[0]);
                }
            }
        }

        public int Seconds
        {
            get
            {
                string s = TheTimeBox.Text.Split(":".ToCharArray())[2].Split(".".ToCharArray())[0];
                var i = 0;
                int.TryParse(s, out i);
                return i;

            }
            set
            {
                var vals = TheTimeBox.Text.Split(":".ToCharArray());
                var ssms = vals[2].Split(".".ToCharArray());

                ssms[0] = value.ToString("D2");

                if (ShowMilliseconds)
                {
                    UpdateText(vals[0], vals[1], ssms[0], ssms.Length > 1 ? ssms[1] : "");
                }
                else
                {
                    UpdateText(vals[0], vals[1], ssms[0]);
                }
            }
        }

        public int Milliseconds
        {
            get
            {
                // With milliseconds hidden, the text has no ms field, so 0 is returned.
                if (ShowMilliseconds)
                {
                    string s = TheTimeBox.Text.Split(":".ToCharArray())[2].Split(".".ToCharArray())[1];
                    var i = 0;
                    int.TryParse(s, out i);
                    return i;
                }

                return 0;
            }
            set
            {
                // With milliseconds hidden, the value is ignored.
                if (ShowMilliseconds)
                {
                    var vals = TheTimeBox.Text.Split(":".ToCharArray());
                    var ssms = vals[2].Split(".".ToCharArray());

                    UpdateText(vals[0], vals[1], ssms[0], value.ToString("D3"));
                }

            }
        }

        bool showMs = true;
        public bool ShowMilliseconds
        {
            get
            {
                return showMs;
            }
            set
            {
                showMs = value;
                // Only repaints the control. The box text keeps its current form until the next
                // UpdateText call reformats it.
                Invalidate();
            }
        }

        public TimeSpan Value
        {
            get
            {
                // The day component is always 0, so this returns a time of day built from the four
                // fields.
                return new TimeSpan(0, Hours, Minutes, Seconds, Milliseconds);
            }
            set
            {
                // Each of the four setters goes through UpdateText and validation in turn, so
                // OnValueChanged is raised several times for one assignment.
                Hours = value.Hours;
                Minutes = value.Minutes;
                Seconds = value.Seconds;
                Milliseconds = value.Milliseconds;
            }
        }
    }
}
