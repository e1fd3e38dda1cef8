/*
 * Manages the bottom status strip of the main form. It builds the strip's labels, progress bar,
 * cancel button and two hardware indicators once, then lets any thread change them. The single
 * instance captures the SynchronizationContext current at construction. Every later UI change is
 * marshalled through it with Post, so callers do not wait, while GetLabel uses Send to read text
 * synchronously. Label methods first check that the main form's handle exists and otherwise drop
 * the request. Timed labels share _lastLeftLabelChange and _hideLabel with a background task that
 * clears the label after the time has passed, and the cancel button raises ButtonClicked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

namespace CybeNix.GUI
{
    /// <summary>
    /// Singleton class for manipulation with the bottom StatusStrip. This singleton has to be initiated during the creation of the MainForm. In the constructor the StatusStrip components are created and added to the Items collection of the StatusStrip.
    /// </summary>
    public class BottomToolStripManager
    {
        /// <summary>
        /// The class instance
        /// </summary>
        static BottomToolStripManager s_instance = null;
        /// <summary>
        /// Lazily creates the instance on first read. Because the constructor reads
        /// MainForm.Instance and SynchronizationContext.Current, the first read has to happen on
        /// the GUI thread after the main form exists; on a thread with no context, _context would
        /// be null and every later Post or Send would throw.
        /// </summary>
        public static BottomToolStripManager Instance
        {
            get
            {
                // if the member variable is empty create new instance of this class 
                if (s_instance == null)
                {
                    s_instance = new BottomToolStripManager();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// bottom StatusStrip of the existing MainForm instance
        /// </summary>
        StatusStrip _BottomStatusStrip;

        /// <summary>
        /// Label positioned on the left of the StatusStrip
        /// </summary>
        ToolStripStatusLabel _LeftToolStripStatusLabel;

        /// <summary>
        /// Label positioned on the right of the StatusStrip
        /// </summary>
        ToolStripStatusLabel _RightToolStripStatusLabel;

        /// <summary>
        /// The label positioned before the ProgressBar on the StatusStrip
        /// </summary>
        ToolStripLabel _ProgressBarLabel;

        /// <summary>
        /// ProgressBar showed on the right of the StatusStrip
        /// </summary>
        ToolStripProgressBar _ProgressBar;

        /// <summary>
        /// ToolStripButton placed on the right of the StatusStrip
        /// </summary>
        ToolStripButton _ToolStripButton;

        /// <summary>
        /// gui thread context
        /// </summary>
        SynchronizationContext _context;

        /// <summary>
        /// last time of setting LeftToolStripStatusLabel, use when setting label's temporary state
        /// </summary>
        DateTime _lastLeftLabelChange;

        /// <summary>
        /// it's used to hide label after time of _lastLeftLabelChange
        /// </summary>
        Task _hideLabel;

        /// <summary>
        /// Constructor - initializing the instance parameters and creating new subitems of the StatusStrip control
        /// </summary>
        private BottomToolStripManager()
        {
            // Takes the strip from the main form singleton, so that form must already be
            // constructed when the manager is first requested.
            _BottomStatusStrip = Forms.MainForm.Instance.BottomStatusStrip;
            // Every Post and Send in this class runs its delegate on the thread captured here,
            // which is what makes the public methods callable from worker threads.
            _context = SynchronizationContext.Current; 
            InitializeComponents();
        }

        /// <summary>
        /// Method for initialization of the Singleton
        /// </summary>
        internal void OnHandleReady()
        { }

        /// <summary>
        /// Method creates all the components and adds them to the StatusStrip control
        /// </summary>
        private void InitializeComponents()
        {
            this._LeftToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._LeftToolStripStatusLabel.Name = "leftToolStripStatusLabel";
            // With Spring set on both status labels, they share the strip's spare width between
            // them; the Size given here is only a starting size.
            this._LeftToolStripStatusLabel.Size = new System.Drawing.Size(1057, 17);
            this._LeftToolStripStatusLabel.Spring = true;
            this._LeftToolStripStatusLabel.Text = "";
            this._LeftToolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this._LeftToolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Flat;
            // The left label is laid out from the left edge and the right label from the right
            // edge, so their texts sit at opposite ends of the strip.
            this._LeftToolStripStatusLabel.Alignment = ToolStripItemAlignment.Left;
            this._LeftToolStripStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
            _LeftToolStripStatusLabel.TextDirection = ToolStripTextDirection.Horizontal;
            
            this._RightToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._RightToolStripStatusLabel.Name = "rightToolStripStatusLabel";
            this._RightToolStripStatusLabel.Size = new System.Drawing.Size(1057, 17);
            this._RightToolStripStatusLabel.Spring = true;
            this._RightToolStripStatusLabel.Text = "";
            this._RightToolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this._RightToolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Flat;
            this._RightToolStripStatusLabel.TextAlign = ContentAlignment.MiddleRight;
            this._RightToolStripStatusLabel.Alignment = ToolStripItemAlignment.Right;
            _RightToolStripStatusLabel.TextDirection = ToolStripTextDirection.Horizontal;
            
            _ProgressBarLabel = new System.Windows.Forms.ToolStripLabel();
            this._ProgressBarLabel.Name = "progressBarLabel";
            this._ProgressBarLabel.AutoSize = true;            
            this._ProgressBarLabel.Size = new System.Drawing.Size(150, 16);
            // The progress label and bar start hidden; ShowProgressBar, ShowProgressBarAndText and
            // ShowProgressBarAndCancelButton reveal them and HideProgressBarItems hides them
            // again.
            this._ProgressBarLabel.Visible = false;
            
            _ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this._ProgressBar.Name = "toolStripProgressBar1";
            this._ProgressBar.Size = new System.Drawing.Size(150, 16);
            this._ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this._ProgressBar.Visible = false;

            this._ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._ToolStripButton.Image = CybeNix.Properties.Resources.execution_remove;
            // Magenta pixels in the button image are drawn as transparent.
            this._ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._ToolStripButton.Name = "cancelToolStripButton";
            this._ToolStripButton.Size = new System.Drawing.Size(23, 22);
            this._ToolStripButton.Text = "toolStripButton1";
            this._ToolStripButton.Visible = false;
            // The button reacts to MouseDown rather than Click, and the handler filters for the
            // left mouse button.
            this._ToolStripButton.MouseDown += _ToolStripButton_MouseDown;

            // Items are added in this order, and the two hardware indicators are appended after
            // them by the second AddRange below.
            this._BottomStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._LeftToolStripStatusLabel,
            this._RightToolStripStatusLabel,
            this._ProgressBarLabel,
            this._ProgressBar,
            this._ToolStripButton});

            // The hardware indicator fields are declared further down but created here, so they
            // exist before any SetBioCamState, SetBioChipState or visibility call.
            _BioCamConnectionStatus = new ToolStripStatusLabel();
            _BioCamConnectionStatus.Image = CybeNix.Properties.Resources.greenUnpressed;
            _BioCamConnectionStatus.Name = "bioCamToolStripStatus";
            _BioCamConnectionStatus.Size = new System.Drawing.Size(67, 17);
            _BioCamConnectionStatus.Text = "BioCAM";
            _BioCamConnectionStatus.ToolTipText = "BioCAM connection is lost";

            _BioChipMountStatus = new ToolStripStatusLabel();
            _BioChipMountStatus.Image = CybeNix.Properties.Resources.greenUnpressed;
            _BioChipMountStatus.Name = "bioChipToolStripStatus";
            _BioChipMountStatus.Size = new System.Drawing.Size(67, 17);
            _BioChipMountStatus.Text = "BioChip";
            _BioChipMountStatus.ToolTipText = "BioChip is not properly mounted";
            // Only the BioChip indicator starts hidden; SetHardwareStateComponentsVisibility later
            // sets both indicators to the same visibility.
            _BioChipMountStatus.Visible = false;
            
            _BottomStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            _BioCamConnectionStatus,
            _BioChipMountStatus});
        }

        public void ShowLabel(string text, bool left = true)
        {
            // If the form handle does not exist yet, the text is silently dropped rather than
            // queued.
            if (Forms.MainForm.Instance.IsHandleCreated)
            {
                // Post returns at once; the label is updated later, when the GUI thread processes
                // its queue.
                _context.Post(delegate
                {
                     if (left)
                     {
                        _LeftToolStripStatusLabel.Text = text;
                        _LeftToolStripStatusLabel.Visible = true;
                     }
                     else
                     {
                        _RightToolStripStatusLabel.Text = text;
                        _RightToolStripStatusLabel.Visible = true;
                     }
                }, null);
            }        
        }
        /// <summary>
        /// Reads the current text of one label by blocking on Send until the GUI thread has run the
        /// delegate, so the value is read on the thread that owns the control.
        /// </summary>
        private string GetLabel(bool left = true)
        {
            string msg = "";
            _context.Send(delegate
                {
                    msg = left ? _LeftToolStripStatusLabel.Text : _RightToolStripStatusLabel.Text;
                }, null);

            return msg;
        }

        // set up Label at bottom strip which would be some time active and then would be hided// 
        public void ShowLabel(string text, int showTimeSeconds, bool left = true)
        {
            // Shows text for a limited time. If the text equals what the label already shows,
            // nothing happens and the hide timer is not restarted.
            if (Forms.MainForm.Instance.IsHandleCreated)
            {
                var currText = GetLabel(left);
                if (text != currText)
                {
                    ShowLabel(text, left);
                    // The timer is measured from this stamp. With showTimeSeconds 5, text set at
                    // t=0 and different text set at t=3, the label clears at about t=8, up to 250
                    // ms later because of the polling interval.
                    _lastLeftLabelChange = DateTime.Now;

                    // Only one hide task runs at a time; later calls only move the stamp. The
                    // running task keeps the showTimeSeconds and side captured by the call that
                    // started it.
                    if (_hideLabel == null)
                    {
                        _hideLabel = Task.Run(() =>
                        {
                            // Polls every 250 ms on a pool thread until showTimeSeconds have
                            // passed since the latest stamp.
                            while ((DateTime.Now - _lastLeftLabelChange).TotalSeconds < showTimeSeconds)
                            {
                                System.Threading.Thread.Sleep(250);
                            }

                            // Clears the label through a Post, then resets _hideLabel so that the
                            // next timed call starts a new task.
                            HideLabel(left);
                            _hideLabel = null;
                        });
                    }
                }
            }  
        }
        /// <summary>
        /// Shows the text at once. If highLight is true, it also starts a blink sequence on a pool
        /// thread, so the caller is not held for the two seconds it takes.
        /// </summary>
        public void ShowLabel(string text, bool highLight, bool left = true)
        {
            ShowLabel(text, left);
            if (highLight)
            {
                Task.Run(() => ShowLabelHighLight(text, left));
            }
        }
        private void ShowLabelHighLight(string text, bool left = true)
        {
            // Runs on a pool thread; each UI step is posted, so the Sleeps here never block the
            // GUI thread.
            if (Forms.MainForm.Instance.IsHandleCreated)
            {
                _context.Post(delegate
                {
                    if (left)
                    {
                        _LeftToolStripStatusLabel.ForeColor = Color.Red;
                    }
                    else
                    {
                        _RightToolStripStatusLabel.ForeColor = Color.Red;
                    }
                }, null);

                // Five cycles of 200 ms shown and 200 ms cleared make about two seconds of
                // blinking. The posts are queued in order, so the GUI sees the text alternate.
                for (int i = 0; i < 5; i++)
                {
                    ShowLabel(text, left);
                    System.Threading.Thread.Sleep(200);
                    HideLabel(left);
                    System.Threading.Thread.Sleep(200);
                }

                // Resets the colour to Black regardless of what it was before the blink.
                _context.Post(delegate
                {
                    if (left)
                    {
                        _LeftToolStripStatusLabel.ForeColor = Color.Black;
                    }
                    else
                    {
                        _RightToolStripStatusLabel.ForeColor = Color.Black;
                    }
                }, null);

                // The last loop step cleared the text, so it is shown once more, leaving the label
                // visible in its normal colour.
                ShowLabel(text, left);
            }
        }
        /// <summary>
        /// Only empties the text. Visible stays true, so a sprung label keeps its share of the
        /// strip.
        /// </summary>
        public void HideLabel(bool left = true)
        {
            if (Forms.MainForm.Instance.IsHandleCreated)
            {
                _context.Post(delegate
                {
                    if (left)
                    {
                        _LeftToolStripStatusLabel.Text = "";
                    }
                    else
                    {
                        _RightToolStripStatusLabel.Text = "";
                    }
                }, null);
            }  
        }

        /// <summary>
        /// Unlike the label methods, this posts without checking whether the form handle exists.
        /// Minimum is set before Maximum.
        /// </summary>
        public void InitializeProgressBar(int min, int max)
        {
            _context.Post(delegate
            {
                _ProgressBar.Minimum = min;
                _ProgressBar.Maximum = max;

            }, null);
        }

        public void UpdateProgressBarValue(int value)
        {
            // Checks the strip's Created state, not the main form handle as the label methods do.
            if(_BottomStatusStrip.Created)
            {
                _context.Post(delegate
                {
                    try
                    {
                        // ProgressBar.Value throws for values outside Minimum..Maximum, and the
                        // empty catch drops such values. With range 0..100, a value of 150 leaves
                        // the bar at its previous value.
                        _ProgressBar.Value = value;
                    }
                    catch
                    {
                    }


                }, null);
            }
        }

        public void ShowProgressBarAndCancelButton(string text)
        {
            _context.Post(delegate
            {
                // A null or empty text leaves the left label's existing text unchanged.
                if (text != null && text != "")
                {
                    _LeftToolStripStatusLabel.Text = text;
                    _LeftToolStripStatusLabel.Visible = true;
                }
                _ProgressBar.Visible = true;
                _ToolStripButton.Visible = true;
            }, null);
        }

        /// <summary>
        /// Runs on the GUI thread as a control event, and raises ButtonClicked only when there is a
        /// subscriber and the left mouse button was pressed.
        /// </summary>
        private void _ToolStripButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (ButtonClicked != null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    ButtonClicked(this, new ButtonClickedEventArgs(Buttons.cancel));
                }
            }
        }

        /// <summary>
        /// Shows only the bar, not its label or the cancel button.
        /// </summary>
        public void ShowProgressBar()
        {
            _context.Post(delegate
            {
                _ProgressBar.Visible = true;
            }, null);
        }

        public void ShowProgressBarAndText(string text)
        {
            _context.Post(delegate
            {
                _ProgressBarLabel.Visible = true;
                _ProgressBarLabel.Text = text;
                _ProgressBar.Visible = true;
            }, null);
        }

        /// <summary>
        /// Hides the progress label, bar and cancel button together; any exception while doing so
        /// is swallowed. The left status label's text is not touched.
        /// </summary>
        public void HideProgressBarItems()
        {
            _context.Post(delegate
            {
                try
                {
                    _ProgressBarLabel.Visible = false;
                    _ProgressBar.Visible = false;
                    _ToolStripButton.Visible = false;
                }
                catch (Exception)
                {
                }
            }, null);
        }

        ToolStripStatusLabel _BioCamConnectionStatus;
        ToolStripStatusLabel _BioChipMountStatus;

        /// <summary>
        /// Both hardware indicators always get the same visibility.
        /// </summary>
        public void SetHardwareStateComponentsVisibility(bool visible)
        {
            _context.Post(delegate
            {
                if (visible == true)
                {
                    _BioCamConnectionStatus.Visible = true;
                    _BioChipMountStatus.Visible = true;
                }
                else
                {
                    _BioCamConnectionStatus.Visible = false;
                    _BioChipMountStatus.Visible = false;
                }
            }, null);
        }

        /// <summary>
        /// Shows the connection state by swapping between the pressed and unpressed images and
        /// updating the tooltip.
        /// </summary>
        public void SetBioCamState(bool connected)
        {
            _context.Post(delegate
            {
                if (connected)
                {
                    _BioCamConnectionStatus.Image = CybeNix.Properties.Resources.greenPressed;
                    _BioCamConnectionStatus.ToolTipText = "BioCAM connection is on";
                }
                else
                {
                    _BioCamConnectionStatus.Image = CybeNix.Properties.Resources.greenUnpressed;
                    _BioCamConnectionStatus.ToolTipText = "BioCAM connection is lost";
                }
            }, null);
        }

        /// <summary>
        /// Shows the mount state with the same image pair as the BioCAM indicator.
        /// </summary>
        public void SetBioChipState(bool mounted)
        {
            _context.Post(delegate
            {
                if (mounted)
                {
                    _BioChipMountStatus.Image = CybeNix.Properties.Resources.greenPressed;
                    _BioChipMountStatus.ToolTipText = "BioCAM is mounted";
                }
                else
                {
                    _BioChipMountStatus.Image = CybeNix.Properties.Resources.greenUnpressed;
                    _BioChipMountStatus.ToolTipText = "BioChip is not properly mounted";
                }
            }, null);
        }

        //Events classes and declarations
        public enum Buttons
        {
            cancel,
        }

        /// <summary>
        /// Carries which strip button was pressed; the value is fixed at construction and read-only
        /// afterwards.
        /// </summary>
        public class ButtonClickedEventArgs : EventArgs
        {
            Buttons _Button;
            public Buttons Button
            {
                get { return _Button; }
            }

            public ButtonClickedEventArgs(Buttons button)
            {
                _Button = button;
            }
        }

        public delegate void ButtonClickedEventHandler(object sender, ButtonClickedEventArgs e);
        /// <summary>
        /// Raised from _ToolStripButton_MouseDown on the GUI thread, so handlers can touch controls
        /// directly but should not block.
        /// </summary>
        public event ButtonClickedEventHandler ButtonClicked;

    }
}
