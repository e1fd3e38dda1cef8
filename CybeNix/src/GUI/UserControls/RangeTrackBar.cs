using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Threading;
using System.Globalization;
using CybeNix.Diagnostic;

namespace CybeNix.GUI.UserControls
{

    /// <summary>
    /// Extends the Windows TrackBar Control 
    /// TrackBar droppable to Form
    /// </summary>
	[ToolboxBitmap(typeof(TrackBar))]    
	[Description("Color Track Bar"), Designer(typeof(Design.RangeTrackBarDesigner))]
    public class RangeTrackBar : UserControl
    {
        #region Event interfaces

        /// <summary>
        /// ValuesChangedEventArgs : EventArgs -> 
        /// instance containing information about the event
        /// </summary>
        public class ValuesChangedEventArgs : System.EventArgs
        {
            /// <summary>
            /// These are set once in the constructor and have only getters, so every handler sees
            /// the same values.
            /// </summary>
            private double lowVal;
            private double highVal;
            private bool fullRange;

            /// <summary>
            /// Gets the low value of rangetrackbar
            /// </summary>
            public double LowVal
            {
                get { return lowVal; }
            }
            /// <summary>
            /// Gets the high value of rangetrackbar
            /// </summary>
            public double HighVal
            {
                get { return highVal; }
            }
            /// <summary>
            /// Tells wether the rangetrackbar is at his max and – 
            /// so – no interesting changes are occured
            /// </summary>
            public bool FullRange
            {
                get { return fullRange; }                               
            }

            /// <summary>
            /// initialize EventArgs data
            /// </summary>
            /// <param name="lowVal">Low value of rangetrackbar</param>
            /// <param name="highVal">High value of rangetrackbar</param>
            /// <param name="fullrange">Indicates wether the rangetrackbar is at his max and – so – no interesting changes are occured</param>
            public ValuesChangedEventArgs(double lowVal, double highVal, bool fullRange)
            {
                this.lowVal = lowVal;
                this.highVal = highVal;
                this.fullRange = fullRange;
            }
        }

        /// <summary>
        /// enum that describes the available output styles
        /// </summary>
        public enum Styles
        {
            /// <summary>
            /// Flat fills with a solid colour. WinXp and WinVista each fill with two vertical
            /// gradients and differ only in the lower one.
            /// </summary>
            Flat,
            WinXp,
            WinVista
        }

        /// <summary>
        /// enum that describes the places where TextBoxes can be placed
        /// </summary>
        public enum TextBoxesPlaces
        {
            /// <summary>
            /// This setting chooses both where the boxes go and how the tracker, bar and box sizes
            /// are capped.
            /// </summary>
            Sidelong,
            AboveBar,
            BelowBar
        }


        /// <summary>
        /// The Delegate that represent the event handler for ValuesChanged event
        /// </summary>
        /// <param name="sender">The class that rise the event</param>
        /// <param name="e">An istance of ValuesChangedEventArgs class</param>
        public delegate void ValuesChangedEventHandler(Object sender, ValuesChangedEventArgs e);


        #endregion


        #region Variables      

        // Windows messages handled by the control
        private const int WM_SETFOCUS = 0x0007;
        private const int WM_KILLFOCUS = 0x0008;
        private const int WM_KEYUP = 0x0101;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_LBUTTONDBLCLK = 0x0203;

        // designer components
        private System.ComponentModel.IContainer components = null;

        // the rectangle of the full trackbar
        private Rectangle componentRectangle = Rectangle.Empty;


        // States ------------------------------------

        // TRUE when mouse if over the low track bar position
        private bool lowOverTracker = false;
        // TRUE when mouse if over the high track bar position
        private bool highOverTracker = false;
        // TRUE when mouse is dragging the low track
        private bool lowTrackDrag = false;
        // TRUE when mouse is dragging the high track
        private bool highTrackDrag = false;
        // TRUE when mouse is dragging the whole range between the trackers
        private bool fullDoubleSlide = false;
        // TRUE when the whole range between the trackers is selected
        private bool rangeSelected = false;


        //------------------------
        // The rectangle of the low track
        private Rectangle lowRectangle = Rectangle.Empty;
        // The rectangle of the high track
        private Rectangle highRectangle = Rectangle.Empty;



        // information about the relative position (if drag) of the position when the mouse click has been captured  
        private int mouseDX = 0;
        // relative position of the mouse click to the right side of the low track when the whole range is dragged
        private int exMouseX = 0;



        //  --------------------
        // The TextBoxesPlace which indicate relative position of the text boxes to the bar (default Sidelong)
        private TextBoxesPlaces textBoxesPlace = TextBoxesPlaces.Sidelong;



        // Operations and data --------------------

        // Indicates wether the rangetrackbar is enabled (default True).
        private bool enabled = true;

        // indicator and operator of the width of both high and low trackers
        private int trackerWidth = 9;

        // indicator and operator of the height of both high and low trackers
        private int trackerHeight = 20;

        // indicator and operator of the height of the bar
        private int barHeight = 8;

        // the control where the low value is put.
        private TextBox lowValTxtBox = new TextBox();
        // the control where the high value is put.
        private TextBox highValTxtBox = new TextBox();
        // indicates the TextBoxes size
        private Size textBoxSize = new Size(34, 17);
        

        // operator of the drawing style
        private Styles style = Styles.WinVista;
        // operator of the color of  anything in the central range else the low and high trackers reside, while they are inactive
        private Color innerInactiveColor = Color.LightGray;
        // operator of the color of anything in the central range else the low and high trackers reside, while they are activated
        private Color innerActiveColor = Color.LightBlue;
        // operator of the color of anything in the band except the low and high trackers, even when any track is activated
        private Color outerColor = Color.FromArgb(242, 243, 248);
        // operator of the color of the bounds of anything in the band except the low and high trackers, even when any track is activated
        private Color borderInactiveColor = Color.DarkCyan;
        // operator of the color of the bounds of anything in the asctual range while they are activated
        private Color borderActiveColor = Color.White;


        // indicates the last moving speed
        private int pressure = 1;
        // indicator and operator of the factor of incrementing the barvalue if either high or low track is activated and keyboard input is from right or left arrows
        private double incrementRightLeft = 1;
        // indicator and operator of the factor of incrementing the barvalue if either high or low track is activated and keyboard input is from up or down arrows
        private double incrementUpDown = 10;
        // indictor and operator of the range within which the scroll values stay
        private double incrementFactor = 10000;

        // number of decimal places to display
        private int decimalPlaces;

        // indicators and operators of the minimum value for the bar, the low track and the rightBox  
        private double barMinimum = -10000;
        // indicators and operators of the maximum value for the bar, the high track and the leftBox  
        private double barMaximum = 10000;


        // used within property LowValue to manage the low track return value by mouse operations
        private double lowVal;
        // used within property HighValue to manage the high track return value by mouse operations
        private double highVal;
        // used within property LowValue to store the low track last value and check for it to flag the event MacrostructValuesChanged
        private double oldlowVal;
        // used within property HighValue to store the high track last value and check for it to flag the event MacrostructValuesChanged
        private double oldhighVal;
        // used within leftBox_Validated event handler and rightBox_Validated event handler to store the leftBox text when the former loses the focus and the latter gets it 
        private double lowBoxText;
        // used within leftBox_Validated event handler and rightBox_Validated event handler to store the rightBox text when the latter loses the focus and the former gets it 
        private double highBoxText;

        
        // the format information about culture
        private NumberFormatInfo nfi;
        #endregion


        #region Constructors

        /// <summary>
        /// Creates a new range trackbar with the default range.
        /// </summary>
        public RangeTrackBar()
        {
            InitializeComponent();
            this.Size = new Size(150, 25);
            // User painting with double buffering avoids flicker. ResizeRedraw repaints the whole
            // control after every resize.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            nfi = new NumberFormatInfo();
            nfi.NumberGroupSeparator = "";
            // All formatting and parsing in this control use nfi, never the thread culture: comma
            // for decimals and no group separator. Example: 1234.5 with DecimalPlaces 2 is shown
            // as "1234,50".
            nfi.NumberDecimalSeparator = ",";

            lowValTxtBox.Font = new Font("Microsoft Sans Serif", 6.5f);
            lowValTxtBox.TextAlign = HorizontalAlignment.Left;
            lowValTxtBox.LostFocus += new EventHandler(leftBox_LostFocus);
            lowValTxtBox.GotFocus += new EventHandler(leftBox_GotFocus);
            lowValTxtBox.TextChanged += new EventHandler(leftBox_TextChanged);
            lowValTxtBox.Validating += new CancelEventHandler(leftBox_Validating);
            lowValTxtBox.Validated += new EventHandler(leftBox_Validated);
            this.Controls.Add(lowValTxtBox);

            highValTxtBox.Font = new Font("Microsoft Sans Serif", 6.5f);
            highValTxtBox.TextAlign = HorizontalAlignment.Right;
            highValTxtBox.LostFocus += new EventHandler(rightBox_LostFocus);
            highValTxtBox.GotFocus += new EventHandler(rightBox_GotFocus);
            highValTxtBox.TextChanged += new EventHandler(rightBox_TextChanged);
            highValTxtBox.Validating += new CancelEventHandler(rightBox_Validating);
            highValTxtBox.Validated += new EventHandler(rightBox_Validated);
            this.Controls.Add(highValTxtBox);

            // The whole range is selected at first. The old and current values are equal, so
            // nothing is reported until the user changes something.
            lowVal = barMinimum;
            highVal = barMaximum;
            oldlowVal = lowVal;
            oldhighVal = highVal;
            // The layout is repeated now that lowVal and highVal hold the limits, so the boxes
            // show them.
            ResizeRangeRectangle();
        }

        /// <summary>
        /// Creates a new range trackbar with the given range.
        /// </summary>
        /// <param name="minimum">the min value</param>
        /// <param name="maximum">the max value</param>
        public RangeTrackBar(double minimum, double maximum)
            : this()
        {
            // The problem is reported rather than thrown, and the limits are still assigned.
            if (minimum >= maximum)
            {
                AppMessagesManager.Instance.AddException(new ArgumentException("Minimum value must be greater than maximum."));
            }
            barMinimum = minimum;
            barMaximum = maximum;
            lowVal = minimum;
            highVal = maximum;
            oldlowVal = lowVal;
            oldhighVal = highVal;
        }

        #endregion
            

        #region Events
        /// <summary>
        /// Indicates whether the control is enabled.
        /// </summary>
        [DescriptionAttribute("Indicates whether the control is enabled."),
        CategoryAttribute("Behaviour"), BrowsableAttribute(true)]
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // This hides Control.Enabled rather than overriding it, so the base control stays
                // enabled. Only WndProc and DrawToolBar read this field, and the text boxes are
                // switched here separately.
                enabled = value;
                lowValTxtBox.Enabled = value;
                highValTxtBox.Enabled = value;
                // Only the bar zone is repainted, to show the disabled or enabled colours.
                this.Invalidate(componentRectangle);
            }
        }

        /// <summary>
        /// Gets or sets component's minimum size
        /// </summary>
        public override Size MinimumSize
        {
            get
            {
                return base.MinimumSize;
            }

            set
            {
                switch (textBoxesPlace)
                {
                    case TextBoxesPlaces.AboveBar:
                        // Above the bar, the two boxes sit side by side with a 2-pixel gap.
                        // Example: a 34 px box needs at least 70 px.
                        if (value.Width < 2 * (lowValTxtBox.Width) + 2)
                        {
                            base.MinimumSize = new Size(2 * (lowValTxtBox.Width) + 2, value.Height);
                        }
                        else
                        {
                            base.MinimumSize = value;
                        }
                        break;

                    case TextBoxesPlaces.BelowBar:
                        if (this.Width < (lowValTxtBox.Width) * 2 + 2)
                        {
                            base.MinimumSize = new Size(2 * (lowValTxtBox.Width) + 2, value.Height);
                        }
                        else
                        {
                            base.MinimumSize = value;
                        }
                        break;

                    case TextBoxesPlaces.Sidelong:
                        // Side by side, the two boxes plus 4 px of gaps plus at least one box
                        // width of bar are needed. Example: a 34 px box needs at least 106 px.
                        if (value.Width < 3 * (lowValTxtBox.Width) + 4)
                        {                                                       
                            base.MinimumSize = new Size(3 * (lowValTxtBox.Width) + 4, value.Height);
                        }
                        else
                        {
                            base.MinimumSize = value;
                        }
                        break;                    
                }
                ResizeRangeRectangle();
            }
        }



        /// <summary>
        /// Gets or sets the width of both sliders.
        /// The default value is 9.
        /// </summary>
        [Category("Appearance"), BrowsableAttribute(true),
        Description("Specifies the width of both trackers. The width is limited at a quarter of the bar width.")]
        public int TrackerWidth
        {
            get
            {
                return trackerWidth;
            }

            set
            {
                if (value <= 0)
                    throw new ArgumentException("Value must be greater than zero");
                    
                // The width is capped at a quarter of the current bar zone. Example: a zone of 82
                // px allows at most 20.
                if (value > componentRectangle.Width / 4)
                    trackerWidth = componentRectangle.Width / 4;
                else
                    trackerWidth = value;
                // Emptying the rectangles makes DrawState rebuild them at the new width on the
                // next paint.
                lowRectangle = Rectangle.Empty;
                highRectangle = Rectangle.Empty;
                this.Invalidate(componentRectangle);
            }
        }

        /// <summary>
        /// Gets or sets the height of both sliders.
        /// If you set a value greater then the control height, it will be changed automatically to the control height.
        /// If you change Size of the TrackBar, the height of the trackers will be changed automatically.
        /// The default value is 20
        /// </summary>
        [Category("Appearance"), BrowsableAttribute(true), 
        Description("Specifies the height of both trackers. The height can't be greater than the control height.")]
        public int TrackerHeight        
        {
            get
            {
                return trackerHeight;
            }

            set
            {
                if (value <= 0)
                    throw new ArgumentException("Value must be greater than zero");
                switch (textBoxesPlace)
                {
                    case TextBoxesPlaces.Sidelong:
                        // Side by side, the tracker may be as tall as the control.
                        if (value > this.Height)
                        {
                            value = this.Height;
                        }
                         break;                 
                    case TextBoxesPlaces.AboveBar:                   
                    case TextBoxesPlaces.BelowBar:
                    default:
                        // Above or below, the tracker may take at most half the height minus 1,
                        // leaving the rest to the boxes. Example: Height 25 allows 11.
                        if (value > (this.Height / 2 - 1))
                        {
                            value = this.Height / 2 - 1;
                        }
                        break;
                }               
            
                // trackerHeight is also the height of the whole bar zone in ResizeRangeRectangle.
                trackerHeight = value;                
                ResizeRangeRectangle();
            }
            
        }
        
        /// <summary>
        /// Gets or sets the bar height.
        /// There are three possibilities to use its value while the location is changed.
        /// - TextBoxesPlace = Sidelong, the elevation is respect to itself from its 
        ///   location + [(TrackerHeight - BarHeight) / 2]
        /// - TextBoxesPlace = AboveBar, the elevation is respect to X-TrackerHeight-2 of itself.
        /// - TextBoxesPlace = BelowBar, the elevation is respect to X of itself.
        /// where X = ((textBoxSize.Height + 2) + ((TrackerHeight - BarHeight) / 2))
        /// If you set a value greater then the control height, it will be changed automatically to the control height.
        /// The default value is 8
        /// </summary>
        [Browsable(true), Description("Specifies the bar relative position where text boxes take place."), Category("Appearance")]
        public int BarHeight        
        {
            get
            {
                return barHeight;
            }

            set
            {
                if (value <= 0)
                    throw new ArgumentException("Value must be greater than zero");
                switch (textBoxesPlace)
                {
                    case TextBoxesPlaces.Sidelong:
                        if (value > this.Height)
                        {
                            value = this.Height;
                        }
                        break;
                    case TextBoxesPlaces.AboveBar:
                    case TextBoxesPlaces.BelowBar:
                    default:
                        // The same caps as TrackerHeight apply. The bar is drawn vertically
                        // centred in the bar zone.
                        if (value > (this.Height / 2 - 1))
                        {
                            value = this.Height / 2 - 1;
                        }
                        break;
                }         
                barHeight = value;
                ResizeRangeRectangle();                
            }
        }
        
        /// <summary>
        /// Gets or sets where the text boxes are placed relative to the bar.
        /// The default value is Sidelong
        /// </summary>
        [Category("Appearance"), BrowsableAttribute(true),
        Description("Specifies the bar height.The height can't be greater than the control height.")]
        public TextBoxesPlaces TextBoxesPlace
        {
            get
            {
                return textBoxesPlace;
            }
            set
            {
                textBoxesPlace = value;
                ResizeRangeRectangle();
            }
        }

        /// <summary>
        /// Gets or sets the size of Text boxes
        /// This size influences the size of the region where the track bar will be drawed.
        /// The default value is 34;17.
        /// </summary>
        [Description("The size of both TextBoxes. This value influences the size of the region where will be drawed the trackbar."), Category("Appearance"), BrowsableAttribute(true)]
        public Size TextBoxSize
        {
            get
            {
                return textBoxSize;
            }
            set
            {
                if (value.Height <= 0)
                    throw new ArgumentException("Value must be greater than zero");
                if (value.Width <= 0)
                    throw new ArgumentException("Value must be greater than zero");
                switch (textBoxesPlace)
                {


                    case TextBoxesPlaces.AboveBar:
                        // Above or below, each box may take half the height minus 1 and half the
                        // width minus 1, so two boxes fit side by side.
                        if (value.Height > this.Height / 2 - 1)
                        {
                            value.Height = (this.Height / 2 - 1);
                        }
                        if (value.Width > (this.Width / 2 - 1))
                        {
                            value.Width = (this.Width / 2 - 1);
                        }
                        break;

                    case TextBoxesPlaces.BelowBar:
                        if (value.Height > this.Height / 2 - 1)
                        {
                            value.Height = (this.Height / 2 - 1);
                        }
                        if (value.Width > (this.Width / 2 - 1))
                        {
                            value.Width = (this.Width / 2 - 1);
                        }
                        break;

                    case TextBoxesPlaces.Sidelong:
                        if (value.Height > this.Height)
                        {
                            value.Height = this.Height;
                        }
                        // Side by side, a box may be at most a third of the width plus 4. Example:
                        // Width 150 allows 54.
                        if (value.Width > (Math.Round(((double)this.Width / 3)) + 4))
                        {
                            value.Width = (int)(Math.Round(((double)this.Width / 3)) + 4);
                        }
                        break;
                }

                // ResizeRangeRectangle may adjust the height again to what the TextBox accepts.
                textBoxSize = value;
                ResizeRangeRectangle();
            }
        }


        /// <summary>
        /// Gets or sets the RandeTrackBar style. <see cref="Styles"/>
        /// The default value is WinVista.
        /// </summary>
        [Category("Appearance"), BrowsableAttribute(true), 
        Description("Defines the style used to draw the trackbar.")]
        public Styles Style
        {
            get
            { 
                return style;
            }
            set
            {                
                // The style and colour setters request no repaint. A change shows on the next
                // paint.
                style = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of trackbar components reside from the range the low and high trackbar 
        /// are placed within, while both are inactive.
        /// The default color is the LightGray.
        /// </summary>
        [Category("Appearance"), BrowsableAttribute(true), 
        Description("The Color used for drawing components of the trackbar that are inside of the actual range and while they are in the inactive state.")]
        public Color InnerInactiveColor
        {
            get
            { 
                return innerInactiveColor;
            }
            set
            {               
                innerInactiveColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of trackbar components reside from the range the low and high trackbar 
        /// are placed within, while one of either of them is active.
        /// The default color is the LightBlue.
        /// </summary>
        [Category("Appearance"), BrowsableAttribute(true), 
        Description("The Color used for drawing components of the trackbar that are inside of the actual range and while they are in the active state.")]
        public Color InnerActiveColor
        {
            get
            { 
                return innerActiveColor;
            }
            set
            {                
                innerActiveColor = value;               
            }
        }

        /// <summary>
        /// Gets or sets the color while either of the high or low track bar is contained by the track bar.
        /// The default color is FromARGB(242, 243, 248).
        /// </summary>
        [Category("Appearance"), BrowsableAttribute(true), 
        Description("The Color used for drawing components of the trackbar that are uotside of the actual range and while they are in the active state.")]
        public Color OuterColor
        {
            get
            {             
                return outerColor;
            }
            set
            {                
                outerColor = value;               
            }
        }

        /// <summary>
        /// Gets or sets the color used for drawing a border while
        /// the component is relative to the actual range of the trackbar,
        /// while it is inactive.
        /// The default color is Darkcyan.
        /// </summary>
        [Category("Appearance"),BrowsableAttribute(true),
        Description("The Color used for drawing borders while the corresponding trackbar component is inactive.")]
        public Color BorderInactiveColor
        {
            get
            {              
                return borderInactiveColor;
            }
            set
            {                
                borderInactiveColor = value;                
            }
        }

        /// <summary>
        /// Gets or sets the color used for drawing a border while
        /// the component is relative to the actual range of the trackbar,
        /// while it is active.
        /// The default color is White.
        /// </summary>
        [Category("Appearance"), BrowsableAttribute(true), 
        Description("The Color used for drawing borders while the corresponding trackbar component is active.")]
        public Color BorderActiveColor
        {
            get
            {            
                return borderActiveColor;
            }
            set
            {                
                borderActiveColor = value;               
            }
        }

        /// <summary>
        /// Gets or sets the factor used by the currentbarvalue as a multiplier.
        /// The default value is 10000.
        /// </summary>
        [Category("Data"), BrowsableAttribute(true),
        Description("A value that define the number of steps in the range [maximum minimum] that are taken into account whenever arrow keys are used.")]
        public double IncrementFactor
        {
            get
            {                
                return incrementFactor;
            }
            set
            {
                // The factor may not fall below either increment, so one step at normal speed
                // never exceeds the whole range. Example: range 20000, factor 10000, increment 10
                // gives a step of 20.
                if (value < incrementRightLeft || value < incrementUpDown)
                    throw new ArgumentException("Value must be greater than IncremetRightLeft and IncrementUpDown");
                incrementFactor = value;
            }
        }


        /// <summary>
        /// Gets or sets the value which is multiplied by the value of IncrementFactor property 
        /// below which the up arrow or the down one must be pressed 
        /// and determines the result incrementing the currentbarvalue for one up arrow or down arrow key press
        /// The default value is 10.
        /// 
        /// </summary>
        [Category("Data"), BrowsableAttribute(true),
        Description("The amount to increment or decrement with respect to the IncrementFactor on each pressure of up arrow key or down arrow key rispectively.")]
        public double IncrementUpDown
        {
            get
            {            
                return incrementUpDown;
            }
            set
            {
                // This is checked against the current IncrementFactor, so when raising both, raise
                // the factor first.
                if (value <= 0)
                    throw new ArgumentException("Value must be strictly greater than zero");
                        
                if (value > incrementFactor)
                    throw new ArgumentException("Value must be lower than the IncrementFactor");
                incrementUpDown = value;
            }
        }

        /// <summary>
        /// Gets or sets the value by which is multiplied IncrementFactor property 
        /// below which the right arrow key or left arrow key must be pressed 
        /// and determines the result incrementing of minimum and maximum barvalues for one right or left arrow key press.
        /// The default value is 1.
        /// </summary>
        [Description("The amount to increment or decrement with respect to the IncrementFactor on each pressure of right arrow key or left arrow key rispectively."), Category("Data"), BrowsableAttribute(true)]
        public double IncrementRightLeft
        {
            get
            {                
                return incrementRightLeft;
            }
            set
            {
                if (value <= 0)
                    throw new ArgumentException("Value must be strictly greater than zero");

                if (value > incrementFactor)
                    throw new ArgumentException("Value must be lower than the IncrementFactor");
                incrementRightLeft = value;
            }
        }


        /// <summary>
        /// Gets or sets a value that specifies the number of decimal places to display in the up-down control.
        /// The default is 0 and maximum 6.
        /// </summary>
        [DescriptionAttribute("Indicates the number of decimal places to display."), CategoryAttribute("Data"),
        BrowsableAttribute(true)]        
        public int DecimalPlaces
		{
			get 
			{
                return decimalPlaces;
			}
			set
			{
				if ( value < 0 || value > 6 )
					throw new System.ArgumentException("Value should be between 0 and 6");
				// The value is only stored. Existing values are not rounded, and the boxes pick up
				// the new format the next time they are written.
				decimalPlaces = value;
			}
		}
               

        /// <summary>
        /// Gets or sets the minimum value that the control can attain.
        /// the default value is -10000.
        /// </summary>
        [Description("Indicates the minimum value that the control can attain."), Category("Data"),
        BrowsableAttribute(true)]
        public double Minimum
        {
            get
            {
                return barMinimum;
            }
            set
            {
                if (value >= barMaximum)
                    throw new ArgumentException("\'"+value+"\'"+" is not a valid value for 'BarMinimum'.\n'BarMinimum' must be less than 'BarMaximum'.");
                // The limit is rounded to the current DecimalPlaces.
                barMinimum = Math.Round(value, decimalPlaces);
                // The low end resets to the new minimum. highVal is kept and no ValuesChanged is
                // raised.
                oldlowVal = barMinimum;
                lowVal = oldlowVal;
                ResizeRangeRectangle();
            }
        }

        /// <summary>
        /// Gets or sets the maximum value that the control can reach.
        /// The default value is 10000.
        /// </summary>
        [Browsable(true), Category("Data"), 
        Description("Indicates the maximum value that the control can attain.")]
        public double Maximum
        {
            get
            {
                return barMaximum;
            }
            set
            {
                if (value <= barMinimum)
                    throw new ArgumentException("\'"+value+"\'" + " is not a valid value for 'BarMaximum'.\n'BarMaximum' must be greater than 'BarMinimum'.");
                barMaximum = Math.Round(value, decimalPlaces);
                // The high end resets to the new maximum. lowVal is kept and no ValuesChanged is
                // raised.
                oldhighVal = barMaximum;
                highVal = oldhighVal;
                ResizeRangeRectangle();
            }
        }

        /// <summary>
        /// Gets the last notified low value.
        /// </summary>
        public double LowValue
        {
            get
            {
                // This returns the last reported value. During a drag or an arrow-key repeat the
                // tracker already shows a newer one.
                return oldlowVal;
            }
        }

        /// <summary>
        /// Gets the last notified high value.
        /// </summary>
        public double HighValue
        {
            get
            {
                return oldhighVal;
            }
        }

        /// <summary>
        /// Tells whether the selected range covers the whole range of the trackbar.
        /// </summary>
        public bool FullRange
        {
            get
            {
                // This uses exact double equality with the limits, and the snapping code assigns
                // the limits directly.
                return oldlowVal == barMinimum && oldhighVal == barMaximum;
            }
        }

        /// <summary>
        /// Occurs when either the low value or the high one or both, change.
        /// </summary>
        [Browsable(true), Description("Occurs when either the low value or the high one or both, change."), Category("Action")]
        public event ValuesChangedEventHandler ValuesChanged;

        // regular expression used to check the text typed in the text boxes, with the comma
        // separator nfi formats and parses them with, whatever the current culture
        private string regexExpression
        {
            get
            {
                return "^-?(0|0,[0-9]*?|[1-9][0-9]*\\,?[0-9]*)$";
            }
        }
        #endregion


        #region Public procedures 

        /// <summary>
        /// Sets the low and high trackbar values.
        /// </summary>
        /// <param name="lowValue">the new low value</param>
        /// <param name="highValue">the new high value</param>
        public void SetValues(double lowValue, double highValue)
        {            
            // Problems are reported rather than thrown. A low value above the high value is still
            // applied.
            if (lowValue > highValue)
            {
                AppMessagesManager.Instance.AddException(new ArgumentException("High value must be greater than low value."));
            }
            // Each end is checked on its own. A low value below Minimum leaves the low end
            // unchanged, but the high end is still set.
            if (lowValue < barMinimum)                            
            {
                AppMessagesManager.Instance.AddException(new ArgumentException("Low value must be greater than minimum."));
            }
            else
            {
                // The old and current values are set together, so no ValuesChanged is raised and
                // the next user change is compared against this value.
                oldlowVal = lowValue;
                lowVal = lowValue;
                lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                // Pixel mapping used throughout: the low tracker's left edge sits at Left +
                // (lowVal - Minimum) * travel / (Maximum - Minimum), where travel is the bar width
                // less two tracker widths, so both trackers always fit side by side. delta is the
                // move from where the tracker is now, and the tracker is repainted only when it
                // actually moves. Example: bar 100 px, trackerWidth 9, travel 82, range -10000 to
                // 10000, lowVal 0, so the left edge lands 41 px into the bar.
                int delta = (int)Math.Round(((lowVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - lowRectangle.X + componentRectangle.Left));
                if (delta != 0)
                {
                    lowRectangle.Offset(delta, 0);
                    Invalidate(componentRectangle);
                }
            }
            if (highValue > barMaximum)
            {
                AppMessagesManager.Instance.AddException(new ArgumentException("High value must be lower than maximum."));
            }
            else
            {
                oldhighVal = highValue;
                highVal = highValue;
                highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                // The high tracker's left edge is one tracker width further right than the low
                // tracker's would be at the same value, so when lowVal equals highVal the two
                // touch without overlapping. Example, with the numbers above and highVal 0: the
                // left edge is 9 + 41 = 50 px into the bar.
                int delta = (int)Math.Round(((highVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum)) - highRectangle.X + componentRectangle.Left + trackerWidth);
                if (delta != 0)
                {
                    highRectangle.Offset(delta, 0);
                    Invalidate(componentRectangle);
                }
            }           
        }


        /// <summary>
        /// Sets the minimum and the maximum optional values.
        /// </summary>
        /// <param name="minimum">the min value</param>
        /// <param name="maximum">the max value</param>
        public void SetRange(double minimum, double maximum, int decimalPlaces)
        {
            // The problem is reported, and the new limits are still applied.
            if (minimum >= maximum)
            {
                AppMessagesManager.Instance.AddException(new ArgumentException("Maximum must be greater than minimum."));
            }
            // The parameter hides the field, so rounding uses the new precision, and the field has
            // to be written through this.
            barMinimum = Math.Round(minimum, decimalPlaces);
            barMaximum = Math.Round(maximum, decimalPlaces);
            // The selection resets to the full new range without an event.
            lowVal = barMinimum;
            highVal = barMaximum;
            oldlowVal = lowVal;
            oldhighVal = highVal;
            this.decimalPlaces = decimalPlaces;
            // The layout refreshes the boxes and moves the trackers to the ends.
            ResizeRangeRectangle();
        }

        /// <summary>
        /// Change minimum, maximum, low value and high value with a given factor and round them
        /// to the given number of decimal places.
        /// </summary>
        /// <param name="factor">factor to use to scale the current trackbar</param>
        /// <param name="decimalPlaces">number of decimal places</param>
        public void ChangeRange(double factor, int decimalPlaces)
        {
            try
            {
                // All four values are scaled by the same factor. For a positive factor, each value
                // keeps its place within the range apart from rounding, so the trackers are not
                // moved.
                barMinimum = Math.Round(barMinimum * factor, decimalPlaces);
                barMaximum = Math.Round(barMaximum * factor, decimalPlaces);
                lowVal = Math.Round(lowVal * factor, decimalPlaces);
                highVal = Math.Round(highVal * factor, decimalPlaces);
                // The scaled values count as already reported, so no ValuesChanged is raised.
                oldlowVal = lowVal;
                oldhighVal = highVal;
                this.decimalPlaces = decimalPlaces;
                lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }
        /// <summary>
        /// Gets min, max, low and high value and decimalPlaces in class RangeTrackBarStatus
        /// </summary>
        /// <param name="rangeTrackBarStatus">RangeTrackBarStatus from which get the values</param>
        public void SetStatus(RangeTrackBarStatus rangeTrackBarStatus)
        {
            SetStatus(rangeTrackBarStatus.Minimum,
                rangeTrackBarStatus.Maximum,
                rangeTrackBarStatus.LowValue,
                rangeTrackBarStatus.HighValue,
                rangeTrackBarStatus.DecimalPlaces);
        }

        /// <summary>
        /// Set the status of component: set the range and the values and set decimalPlaces
        /// </summary>
        /// <param name="minimum">Minimum value of the range of trackbar</param>
        /// <param name="maximum">Maximum value of the rangte of the trackbar</param>
        /// <param name="lowValue">Low value of the trackbar</param>
        /// <param name="highValue">High value of the trackbar</param>
        /// <param name="decimalPlaces">Decimal places</param>
        public void SetStatus(double minimum, double maximum, double lowValue,
                double highValue, int decimalPlaces)
        {
            // The range is set first so that SetValues checks against the new limits and the new
            // precision.
            SetRange(minimum, maximum, decimalPlaces);
            SetValues(Math.Round(lowValue, decimalPlaces), Math.Round(highValue, decimalPlaces));
        }
        /// <summary>
        /// Returns object of class RangeTrackBarStatus, from which we can get min, max, low and high value and decimalPlaces
        /// </summary>
        /// <returns>An object of class RangeTrackBarStatus</returns>
        public RangeTrackBarStatus GetStatus()
        {
            // The snapshot holds the last reported values, not a drag still in progress.
            return new RangeTrackBarStatus(decimalPlaces, barMinimum, barMaximum, oldlowVal, oldhighVal);
        } 
        #endregion


       
        #region Raise Events

        /// <summary>
        /// Raises the ValuesChanged event
        /// </summary>
        /// <param name="args">An istance of ValuesChangedEventArgs</param>
        protected void OnValuesChanged(ValuesChangedEventArgs args)
        {
            // ValuesChanged is null when there are no subscribers.
            if (ValuesChanged != null)
            {
                ValuesChanged(this, args);                
            }
        }
        #endregion


        #region Utilities Messages
        // Takes a uint and return the lower word (ushort)
        private ushort LoWord(uint number)
        {
            // Example: 0x00140032 gives 0x0032, which is 50.
            return (ushort)(number & ((uint)0xFFFF));
        }

        // Takes a uint and return the higher word (ushort)
        private ushort HiWord(uint number)
        {
            return (ushort)(number >> 16);
        }




        #endregion







        #region Events
        // Event handler for TextChanged event of leftBox
        private void leftBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // An empty box or a lone minus sign is left alone as partial input. Validating
                // deals with them when the box loses focus.
                if (lowValTxtBox.Text != "")
                    if (lowValTxtBox.Text != "-")
                    {
                        Regex r = new Regex(regexExpression);
                        // Text the pattern rejects is replaced with the last accepted value, which
                        // raises TextChanged again with the formatted text. Until a valid entry
                        // has been made, that value is 0.
                        if (r.IsMatch(lowValTxtBox.Text))
                            lowBoxText = Convert.ToDouble(lowValTxtBox.Text, nfi);
                        //If the given input is wrong we reset the value
                        else
                            lowValTxtBox.Text = lowBoxText.ToString("F" + decimalPlaces.ToString(), nfi);
                    }
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }

        // Event handler for Validating event of leftBox
        private void leftBox_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                //We check for even if the CancelEventArgument is true
                if (lowValTxtBox.Text == "")
                {
                    //If it is empty then we undo the operation
                    if (lowValTxtBox.CanUndo)
                    {
                        // An empty box is restored by undoing the last edit. ClearUndo stops a
                        // second Validating from undoing further. lowVal is left unchanged.
                        lowValTxtBox.Undo();
                        lowValTxtBox.ClearUndo();
                    }
                    return;
                }
                if (lowValTxtBox.Text == "-")
                {
                    //If it is empty then we undo the operation
                    if (lowValTxtBox.CanUndo)
                    {
                        lowValTxtBox.Undo();
                        lowValTxtBox.ClearUndo();
                    }
                    return;
                }
                // Parsing uses nfi, so the box text must use nfi's separators whatever the thread
                // culture.
                double tmp = Convert.ToDouble(lowValTxtBox.Text, nfi);
                lowVal = Math.Round(tmp, decimalPlaces);
                // The limit checks use the typed value before rounding. The low value is clamped
                // to the range from Minimum to highVal. Example: highVal 50 and "75" typed give
                // 50.
                if (tmp < barMinimum)
                {
                    lowVal = barMinimum;
                }
                if (tmp > highVal)
                {
                    lowVal = highVal;
                }

                // The box is rewritten in the canonical format, which raises TextChanged with a
                // valid value.
                lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                // With no rectangle yet, DrawState places the tracker from the value on the next
                // paint.
                if (lowRectangle != Rectangle.Empty)
                {
                    int delta = (int)Math.Round(((lowVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - lowRectangle.X + componentRectangle.Left));
                    if (delta != 0)
                    {
                        lowRectangle.Offset(delta, 0);
                        Invalidate(componentRectangle);
                    }
                }
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }


        // Event handler for validated event of leftBox
        private void leftBox_Validated(object sender, EventArgs e)
        {
            try
            {
                //When the changed value is within the limits of range
                //	and changes the LowValue property	
                //  then the LowValue change event will occur
                if ((oldlowVal != lowVal) || (oldhighVal != highVal))
                {
                    // The stored pair is updated before the event, so handlers reading LowValue
                    // see the committed value and a nested commit finds no change.
                    oldlowVal = lowVal;
                    oldhighVal = highVal;
                    bool fullRange;
                    if (oldlowVal == barMinimum && oldhighVal == barMaximum)
                        fullRange = true;
                    else fullRange = false;
                    ValuesChangedEventArgs valuesChangedArgs = new ValuesChangedEventArgs(lowVal, highVal, fullRange);
                    OnValuesChanged(valuesChangedArgs);
                }
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }


        // Event handler for GotFocus event of leftBox
        private void leftBox_GotFocus(object sender, EventArgs e)
        {
            //Force the left box GotFocus property to be true
            //and the Right box GotFocus property to be false
            lowOverTracker = true;
            highOverTracker = false;
            // Clearing rangeSelected makes arrows act on this end only.
            rangeSelected = false;
            Invalidate(componentRectangle);
        }


        // Event handler for LostFocus event of leftBox
        private void leftBox_LostFocus(object sender, EventArgs e)
        {

            // Only this box's highlight is cleared. The other box's GotFocus sets its own.
            lowOverTracker = false;
            Invalidate(componentRectangle);
        }

        // Event handler for TextChanged event of rightBox
        private void rightBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (highValTxtBox.Text != "")
                    if (highValTxtBox.Text != "-")
                    {
                        Regex r = new Regex(regexExpression);
                        if (r.IsMatch(highValTxtBox.Text))
                            highBoxText = Convert.ToDouble(highValTxtBox.Text, nfi);
                        //If the given input is wrong we reset the value
                        else
                            highValTxtBox.Text = highBoxText.ToString("F" + decimalPlaces.ToString(), nfi);
                    }
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }

        // Event handler for Validating event of rightBox
        private void rightBox_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                //We check for even if the CancelEventArgument is true
                if (highValTxtBox.Text == "")
                {
                    //If it is empty then we undo the operation
                    if (highValTxtBox.CanUndo)
                    {
                        highValTxtBox.Undo();
                        highValTxtBox.ClearUndo();
                    }
                    return;
                }
                if (highValTxtBox.Text == "-")
                {
                    //If it is empty then we undo the operation
                    if (highValTxtBox.CanUndo)
                    {
                        highValTxtBox.Undo();
                        highValTxtBox.ClearUndo();
                    }
                    return;
                }
                double tmp = Convert.ToDouble(highValTxtBox.Text, nfi);
                highVal = Math.Round(tmp, decimalPlaces);
                // The high value is clamped to the range from lowVal to Maximum, using the typed
                // value before rounding.
                if (tmp < lowVal)
                {
                    highVal = lowVal;
                }
                if (tmp > barMaximum)
                {
                    highVal = barMaximum;
                }

                highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                if (highRectangle != Rectangle.Empty)
                {
                    int delta = (int)Math.Round(((highVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - highRectangle.X + componentRectangle.Left + trackerWidth));
                    if (delta != 0)
                    {
                        highRectangle.Offset(delta, 0);
                        Invalidate(componentRectangle);
                    }
                }
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }

        // Event handler for validated event of rightBox
        private void rightBox_Validated(object sender, EventArgs e)
        {
            try
            {
                //When the changed value is within the limits of range
                //and changes the HighValue property
                //then the HighValue change event will occur

                if ((oldlowVal != lowVal) || (oldhighVal != highVal))
                {
                    oldlowVal = lowVal;
                    oldhighVal = highVal;
                    bool fullRange;
                    if ((oldlowVal == barMinimum) && (oldhighVal == barMaximum))
                        fullRange = true;
                    else
                        fullRange = false;
                    ValuesChangedEventArgs valuesChangedArgs = new ValuesChangedEventArgs(lowVal, highVal, fullRange);
                    OnValuesChanged(valuesChangedArgs);
                }
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }

        // Event handler for GotFocus event of rightBox
        private void rightBox_GotFocus(object sender, EventArgs e)
        {
            //Force the right box GotFocus property to be true
            //and the Left box GotFocus property to be false
            highOverTracker = true;
            lowOverTracker = false;
            rangeSelected = false;
            Invalidate(componentRectangle);
        }


        // Event handler for LostFocus event of rightBox
        private void rightBox_LostFocus(object sender, EventArgs e)
        {
            highOverTracker = false;
            Invalidate(componentRectangle);
        }

        #endregion






        #region Handle Paint and WinProc override

        /// <summary>
        /// Handles OnSize event
        /// This member overrides System.Windows.Forms.UserControl.OnSize(EventArgs).
        /// </summary>
        /// <param name="e">a value that indicates new height and new width and euqal values of Left and Top</param>
        protected override void OnSizeChanged(System.EventArgs e)
        {            
            // The layout is redone before the base raises SizeChanged, so its handlers see the new
            // trackers and boxes.
            ResizeRangeRectangle();
            base.OnSizeChanged(e);
        }


        /// <summary>
        /// This member overrides System.Windows.Forms.Control.OnPaint(PaintEventArgs).
        /// </summary>
        /// <param name="e">A System.Windows.Forms.PaintEventArgs that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {            
            // The bar is drawn before the base raises Paint, so Paint handlers can draw on top of
            // it.
            DrawState(e.Graphics);
            base.OnPaint(e);
        }


        /// <summary>
        /// This member overrides System.Windows.Forms.Control.WndProc(Message).
        /// </summary>
        /// <param name="m">A System.Windows.Forms.Message, passed by reference.</param>
        protected override void WndProc(ref Message m)
        {
            // While disabled, all messages go straight to the base window procedure, so the bar
            // ignores mouse and focus handling.
            if (enabled)
            {
                try
                {
                    // handle focus lost Message -----------
                    if (m.Msg == WM_KILLFOCUS)
                    {
                        // When focus leaves the control because a text box was clicked, focus is
                        // passed to that box. Otherwise all highlights are cleared.
                        Point point = Control.MousePosition;
                        Rectangle rectTmp = lowValTxtBox.RectangleToScreen(lowValTxtBox.ClientRectangle);
                        Rectangle rectTmp1 = highValTxtBox.RectangleToScreen(highValTxtBox.ClientRectangle);
                        if (rectTmp.Contains(point))
                        {
                            lowValTxtBox.Focus();
                        }
                        else if (rectTmp1.Contains(point))
                        {
                            highValTxtBox.Focus();
                        }
                        else
                        {
                            rangeSelected = false;
                            lowOverTracker = false;
                            highOverTracker = false;
                            Invalidate(componentRectangle);
                        }
                    }

                    // handle Left mouse button down Message -----------
                    if (m.Msg == WM_LBUTTONDOWN)
                    {
                        // The low word of LParam is the client x and the high word is the client
                        // y. Example: 0x00140032 is x 50, y 20.
                        Point click = new Point(LoWord((uint)m.LParam), HiWord((uint)m.LParam));
                        // These are the three clickable strips of the bar, each vertically centred
                        // in the bar zone: between the trackers, right of the high tracker, and
                        // left of the low tracker.
                        Rectangle middleRect = new Rectangle(lowRectangle.Right, componentRectangle.Top + (componentRectangle.Height - barHeight) / 2, highRectangle.Left - lowRectangle.Right, barHeight);
                        Rectangle outerRect2 = new Rectangle(highRectangle.Right, componentRectangle.Top + (componentRectangle.Height - barHeight) / 2, componentRectangle.Right - highRectangle.Right, barHeight);
                        Rectangle outerRect1 = new Rectangle(componentRectangle.Left, componentRectangle.Top + (componentRectangle.Height - barHeight) / 2, lowRectangle.Left - componentRectangle.Left, barHeight);
                        // Only Shift held alone starts a whole-range drag. Shift combined with
                        // another modifier falls through to the single-tracker handling.
                        Keys Mod = ModifierKeys;
                        bool rangeClicked = false;
                        if (Mod == Keys.Shift)
                        {
                            if (lowRectangle.Contains(click) || middleRect.Contains(click) || highRectangle.Contains(click))
                            {
                                Focus();
                                fullDoubleSlide = true;
                                rangeSelected = true;
                                lowOverTracker = true;
                                highOverTracker = true;
                                // exMouseX is the distance from the low tracker's right edge to
                                // the pointer. It stays fixed for the whole shift-drag, so the
                                // range moves with the pointer and never jumps to it.
                                exMouseX = click.X - lowRectangle.Right;
                                Invalidate();
                                // rangeClicked stops the single-tracker branches below from also
                                // acting on this same click.
                                rangeClicked = true;
                            }
                        }

                        // Focusing the low box also sets the highlight flags through its GotFocus
                        // handler. The flags are then set again here explicitly.
                        if (!rangeClicked && lowRectangle.Contains(click) && !lowTrackDrag)
                        {
                            lowValTxtBox.Focus();
                            lowTrackDrag = true;
                            lowOverTracker = true;
                            highOverTracker = false;
                            rangeSelected = false;
                            // mouseDX is where inside the tracker it was grabbed. Example: tracker
                            // at X 40 and click at 44 give mouseDX 4, so moving the pointer to 60
                            // puts the tracker's left edge at 56.
                            mouseDX = click.X - lowRectangle.X;
                            Invalidate();
                        }

                        if (!rangeClicked && highRectangle.Contains(click) && !highTrackDrag)
                        {
                            highValTxtBox.Focus();
                            highTrackDrag = true;
                            highOverTracker = true;
                            rangeSelected = false;
                            lowOverTracker = false;
                            mouseDX = click.X - highRectangle.X;
                            Invalidate();
                        }

                        // handle click on the bar between the trackers -----------
                        if (!rangeClicked && middleRect.Contains(click))
                        {
                            // A click between the trackers moves the tracker that is currently
                            // highlighted. When neither or both are highlighted, the nearer one
                            // moves (see the last branch).
                            if (lowOverTracker && !highOverTracker)
                            {
                                lowTrackDrag = true;
                                lowOverTracker = true;
                                highOverTracker = false;
                                rangeSelected = false;

                                int newOffset = 0;
                                double realDelta = 0.0;

                                try
                                {
                                    int mouseX = click.X;
                                    // The limit test uses screen coordinates, from
                                    // Control.MousePosition and RectangleToScreen. The move itself
                                    // uses the client x from the message.
                                    int prexMouseX = Control.MousePosition.X;
                                    Rectangle rect = RectangleToScreen(componentRectangle);
                                    // This is the screen x of the high tracker's left edge: the
                                    // screen right of the bar, stepped back by the bar's client
                                    // distance from that edge to the high tracker.
                                    int limitMaxX = rect.Right - (componentRectangle.Right - highRectangle.X);

                                    if (prexMouseX + trackerWidth / 2 - limitMaxX >= 0)
                                    {
                                        // If centring the low tracker on the click would reach the
                                        // high tracker, it stops touching the high tracker and
                                        // takes highVal exactly.
                                        newOffset = highRectangle.X - lowRectangle.X - trackerWidth;
                                        realDelta = highVal - lowVal;
                                    }
                                    else
                                    {
                                        // This centres the low tracker on the click. Example:
                                        // lowRectangle.X 20, tracker 9 and a click at 60 give an
                                        // offset of 60 - 20 - 4 = 36 px.
                                        newOffset = mouseX - lowRectangle.X - trackerWidth / 2;
                                        // Pixels are turned into value units at (Maximum -
                                        // Minimum) / travel per pixel. Example: 36 px with range
                                        // 20000 and travel 82 gives about 8780.49, and the next
                                        // line rounds it to DecimalPlaces.
                                        realDelta = newOffset * (barMaximum - barMinimum) / (componentRectangle.Width - 2 * trackerWidth);
                                    }
                                    lowRectangle.Offset(newOffset, 0);
                                    lowVal = Math.Round(lowVal + realDelta, decimalPlaces);
                                    lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                                }
                                catch (Exception ex)
                                {
                                    AppMessagesManager.Instance.AddException(new Exception("Scrolling Error: " + ex.Message));
                                }
                                finally
                                {
                                    Invalidate();
                                }
                            }
                            else if (!lowOverTracker && highOverTracker)
                            {
                                highTrackDrag = true;
                                highOverTracker = true;
                                lowOverTracker = false;
                                rangeSelected = false;

                                int newOffset = 0;
                                double realDelta = 0.0;

                                try
                                {
                                    int mouseX = click.X;
                                    int prexMouseX = Control.MousePosition.X;
                                    Rectangle rect = RectangleToScreen(componentRectangle);
                                    // This is the screen x of the low tracker's right edge, which
                                    // the high tracker may not pass.
                                    int limitMinX = rect.Left + lowRectangle.X - componentRectangle.Left + trackerWidth;

                                    if (prexMouseX - limitMinX - trackerWidth / 2 <= 0)
                                    {
                                        // Past that limit, the high tracker is placed touching the
                                        // low tracker and takes lowVal exactly.
                                        newOffset = -highRectangle.X + lowRectangle.X + trackerWidth;
                                        realDelta = lowVal - highVal;
                                    }
                                    else
                                    {
                                        newOffset = mouseX - highRectangle.X - trackerWidth / 2;
                                        realDelta = newOffset * (barMaximum - barMinimum) / (componentRectangle.Width - 2 * trackerWidth);
                                    }
                                    highRectangle.Offset(newOffset, 0);
                                    highVal = Math.Round(highVal + realDelta, decimalPlaces);
                                    highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                                }
                                catch (Exception ex)
                                {
                                    AppMessagesManager.Instance.AddException(new Exception("Scrolling Error: " + ex.Message));
                                }
                                finally
                                {
                                    Invalidate();
                                }
                            }
                            else
                            {
                                int mouseX1 = click.X;
                                int newOffset1 = 0;
                                double realD = 0.0;

                                // The distance from the low tracker's right edge is compared with
                                // the distance to the high tracker's left edge. A tie moves the
                                // low tracker.
                                if (mouseX1 - lowRectangle.Right <= highRectangle.Left - mouseX1)
                                {
                                    // The drag flag is set as well, so holding the button and
                                    // moving continues to drag the tracker that jumped.
                                    lowTrackDrag = true;
                                    lowOverTracker = true;
                                    highOverTracker = false;
                                    rangeSelected = false;

                                    try
                                    {
                                        newOffset1 = mouseX1 - lowRectangle.X - trackerWidth / 2;
                                        realD = newOffset1 * (barMaximum - barMinimum) / (componentRectangle.Width - 2 * trackerWidth);
                                        lowRectangle.Offset(newOffset1, 0);
                                        lowVal = Math.Round(lowVal + realD, decimalPlaces);
                                        lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                                    }
                                    catch (Exception ex)
                                    {
                                        AppMessagesManager.Instance.AddException(new Exception("Scrolling Error: " + ex.Message));
                                    }
                                    finally
                                    {
                                        Invalidate();
                                    }
                                }
                                else
                                {


                                    highTrackDrag = true;
                                    highOverTracker = true;
                                    lowOverTracker = false;
                                    rangeSelected = false;

                                    try
                                    {
                                        newOffset1 = mouseX1 - highRectangle.X - trackerWidth / 2;
                                        realD = newOffset1 * (barMaximum - barMinimum) / (componentRectangle.Width - 2 * trackerWidth);
                                        highRectangle.Offset(newOffset1, 0);
                                        highVal = Math.Round(highVal + realD, decimalPlaces);
                                        highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                                    }
                                    catch (Exception ex)
                                    {
                                        AppMessagesManager.Instance.AddException(new Exception("Scrolling Error: " + ex.Message));
                                    }
                                    finally
                                    {
                                        Invalidate();
                                    }
                                }
                            }
                        }

                        if (outerRect1.Contains(click))
                        {
                            lowTrackDrag = true;
                            lowOverTracker = true;
                            highOverTracker = false;
                            rangeSelected = false;

                            int newOffset = 0;
                            double realDelta = 0.0;

                            try
                            {
                                int mouseX = click.X;
                                int prexMouseX = Control.MousePosition.X;
                                Rectangle rect = RectangleToScreen(componentRectangle);
                                int limitMinX = rect.Left;

                                if (prexMouseX - limitMinX - trackerWidth / 2 <= 0)
                                {
                                    // A click within half a tracker width of the bar's left end
                                    // snaps the low tracker to the end and the value to Minimum
                                    // exactly.
                                    newOffset = componentRectangle.Left - lowRectangle.X;
                                    realDelta = -lowVal + barMinimum;
                                }
                                else
                                {
                                    newOffset = mouseX - lowRectangle.X - trackerWidth / 2;
                                    realDelta = newOffset * (barMaximum - barMinimum) / (componentRectangle.Width - 2 * trackerWidth);
                                }
                                lowRectangle.Offset(newOffset, 0);
                                lowVal = Math.Round(lowVal + realDelta, decimalPlaces);
                                lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            }
                            catch (Exception ex)
                            {
                                AppMessagesManager.Instance.AddException(new Exception("Scrolling Error: " + ex.Message));
                            }
                            finally
                            {
                                Invalidate();
                            }
                        }

                        if (outerRect2.Contains(click))
                        {
                            highTrackDrag = true;
                            highOverTracker = true;
                            lowOverTracker = false;
                            rangeSelected = false;

                            int newOffset = 0;
                            double realDelta = 0.0;

                            try
                            {
                                int mouseX = click.X;
                                int prexMouseX = Control.MousePosition.X;
                                Rectangle rect = RectangleToScreen(componentRectangle);
                                int limitMaxX = rect.Right;

                                if (prexMouseX + trackerWidth / 2 - limitMaxX >= 0)
                                {
                                    // A click within half a tracker width of the bar's right end
                                    // snaps the high tracker to the end and the value to Maximum
                                    // exactly.
                                    newOffset = componentRectangle.Right - highRectangle.Right;
                                    realDelta = barMaximum - highVal;
                                }
                                else
                                {
                                    newOffset = mouseX - highRectangle.X - trackerWidth / 2;
                                    realDelta = newOffset * (barMaximum - barMinimum) / (componentRectangle.Width - 2 * trackerWidth);
                                }
                                highRectangle.Offset(newOffset, 0);
                                highVal = Math.Round(highVal + realDelta, decimalPlaces);
                                highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            }
                            catch (Exception ex)
                            {
                                AppMessagesManager.Instance.AddException(new Exception("Scrolling Error: " + ex.Message));
                            }
                            finally
                            {
                                Invalidate();
                            }
                        }
                    }

                    // handle Mouse Move Message -----------
                    if (m.Msg == WM_MOUSEMOVE)
                    {
                        Point pt = new Point(LoWord((uint)m.LParam), HiWord((uint)m.LParam));
                        Rectangle barRect = new Rectangle(componentRectangle.Left, componentRectangle.Top + (componentRectangle.Height - barHeight) / 2, componentRectangle.Width, barHeight);

                        // The hand cursor stays on during any drag, even when the pointer has left
                        // the bar.
                        if (lowRectangle.Contains(pt) || highRectangle.Contains(pt) || barRect.Contains(pt) || lowTrackDrag || highTrackDrag || fullDoubleSlide)
                            Cursor = Cursors.Hand;
                        else
                            Cursor = Cursors.Default;


                        if (lowTrackDrag)
                        {
                            int newOffset = 0;
                            double realDelta = 0.0;

                            try
                            {
                                Point pt1 = new Point(LoWord((uint)m.LParam), HiWord((uint)m.LParam));
                                int mouseX = pt1.X;
                                int prexMouseX = Control.MousePosition.X;
                                Rectangle rect = RectangleToScreen(componentRectangle);
                                int limitMinX = rect.Left;
                                int limitMaxX = rect.Right - (componentRectangle.Right - highRectangle.X);

                                // The pointer minus the grab offset is where the low tracker's
                                // left edge would go, in screen coordinates. At or before the
                                // bar's start, it snaps to the start and to Minimum.
                                if (prexMouseX - mouseDX - limitMinX <= 0)
                                {
                                    newOffset = componentRectangle.Left - lowRectangle.X;
                                    realDelta = -lowVal + barMinimum;
                                }
                                else if (prexMouseX + (trackerWidth - mouseDX) - limitMaxX >= 0)
                                {
                                    // The tracker's right edge would reach the high tracker, so it
                                    // stops touching it and takes highVal.
                                    newOffset = highRectangle.X - lowRectangle.X - trackerWidth;
                                    realDelta = highVal - lowVal;
                                }
                                else
                                {
                                    // The tracker follows the pointer and keeps the original grab
                                    // offset. The value moves by the same number of pixels
                                    // converted to units.
                                    newOffset = mouseX - (mouseDX + lowRectangle.X);
                                    realDelta = newOffset * (barMaximum - barMinimum) / (componentRectangle.Width - 2 * trackerWidth);
                                }
                                lowRectangle.Offset(newOffset, 0);
                                // During a drag the value is kept to 9 decimals and only the text
                                // box is formatted to DecimalPlaces. The value reported at
                                // button-up carries this finer precision.
                                lowVal = Math.Round(lowVal + realDelta, 9);
                                lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            }
                            catch (Exception ex)
                            {
                                AppMessagesManager.Instance.AddException(new Exception("Scrolling Error: " + ex.Message));
                            }
                            finally
                            {
                                Invalidate();
                            }
                        }

                        if (highTrackDrag)
                        {
                            int newOffset = 0;
                            double realDelta = 0.0;

                            try
                            {
                                Point pt1 = new Point(LoWord((uint)m.LParam), HiWord((uint)m.LParam));
                                int mouseX = pt1.X;
                                int prexMouseX = Control.MousePosition.X;
                                Rectangle rect = RectangleToScreen(componentRectangle);
                                int limitMinX = rect.Left + lowRectangle.X - componentRectangle.Left + trackerWidth;
                                int limitMaxX = rect.Right;

                                // The high tracker may not pass the low tracker's right edge. If
                                // it would, it takes lowVal.
                                if (prexMouseX - mouseDX - limitMinX <= 0)
                                {
                                    newOffset = -highRectangle.X + lowRectangle.X + trackerWidth;
                                    realDelta = lowVal - highVal;
                                }
                                else if (prexMouseX + (trackerWidth - mouseDX) - limitMaxX >= 0)
                                {
                                    // Reaching the bar's right end snaps the high tracker to
                                    // Maximum.
                                    newOffset = componentRectangle.Right - highRectangle.Right;
                                    realDelta = barMaximum - highVal;
                                }
                                else
                                {
                                    newOffset = mouseX - (mouseDX + highRectangle.X);
                                    realDelta = newOffset * (barMaximum - barMinimum) / (componentRectangle.Width - 2 * trackerWidth);
                                }
                                highRectangle.Offset(newOffset, 0);
                                highVal = Math.Round(highVal + realDelta, 9);
                                highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            }
                            catch (Exception ex)
                            {
                                AppMessagesManager.Instance.AddException(new Exception("Scrolling Error: " + ex.Message));
                            }
                            finally
                            {
                                Invalidate();
                            }
                        }

                        if (fullDoubleSlide)
                        {
                            int newOffset = 0;
                            double realDelta = 0.0;

                            try
                            {
                                Point pt1 = new Point(LoWord((uint)m.LParam), HiWord((uint)m.LParam));
                                int mouseX = pt1.X;
                                int prexMouseX = Control.MousePosition.X;
                                Rectangle rect = RectangleToScreen(componentRectangle);
                                int limitMinX = rect.Left;
                                int limitMaxX = rect.Right;

                                // The pointer minus exMouseX minus trackerWidth is the low
                                // tracker's left edge in screen coordinates, so the whole range
                                // stops at the bar's left end.
                                if (prexMouseX - exMouseX - trackerWidth - limitMinX <= 0)
                                {
                                    newOffset = componentRectangle.Left - lowRectangle.X;
                                    realDelta = -lowVal + barMinimum;
                                }
                                else if (prexMouseX + (highRectangle.Left - lowRectangle.Right - exMouseX) + trackerWidth - limitMaxX >= 0)
                                {
                                    // The right-hand test is on the high tracker's right edge: the
                                    // pointer, plus the gap between the trackers, minus exMouseX,
                                    // plus trackerWidth.
                                    newOffset = componentRectangle.Right - highRectangle.Right;
                                    realDelta = barMaximum - highVal;
                                }
                                else
                                {
                                    newOffset = mouseX - (lowRectangle.Right + exMouseX);
                                    realDelta = newOffset * (barMaximum - barMinimum) / (componentRectangle.Width - 2 * trackerWidth);
                                }
                                // Both trackers get the same pixel offset and both values the same
                                // delta, so the width of the range is kept. Example: Minimum
                                // -10000, low 100 and high 300 snapping left gives a delta of
                                // -10100, so low becomes -10000 and high -9800.
                                lowRectangle.Offset(newOffset, 0);
                                lowVal = Math.Round(lowVal + realDelta, 9);
                                lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);

                                highRectangle.Offset(newOffset, 0);
                                highVal = Math.Round(highVal + realDelta, 9);
                                highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);

                            }
                            catch (Exception ex)
                            {
                                AppMessagesManager.Instance.AddException(new Exception("Scrolling Error: " + ex.Message));
                            }
                            finally
                            {
                                Invalidate();
                            }
                        }
                    }

                    // handle Left mouse button up Message -----------
                    if (m.Msg == WM_LBUTTONUP)
                    {
                        // Button-up ends every kind of drag. It is the only point where mouse
                        // changes are reported.
                        lowTrackDrag = false;
                        highTrackDrag = false;
                        fullDoubleSlide = false;

                        // ValuesChanged fires only when the pair differs from the last one
                        // reported. The stored pair is updated before the handlers run, so
                        // LowValue and HighValue already return the new values inside them.
                        if ((oldlowVal != lowVal) || (oldhighVal != highVal))
                        {
                            oldlowVal = lowVal;
                            oldhighVal = highVal;
                            bool fullRange;
                            if ((oldlowVal == barMinimum) && (oldhighVal == barMaximum))
                                fullRange = true;
                            else
                                fullRange = false;
                            ValuesChangedEventArgs valuesChangedArgs = new ValuesChangedEventArgs(lowVal, highVal, fullRange);
                            OnValuesChanged(valuesChangedArgs);
                        }
                    }
                    // handle left mouse double click message -----
                    if (m.Msg == WM_LBUTTONDBLCLK)
                    {
                        // A double click resets to the full range only if a tracker is away from
                        // its end. No event is raised here; in a Win32 double-click sequence the
                        // button-up that follows reports the reset.
                        if (lowRectangle.X - componentRectangle.Left > 0 || componentRectangle.Right - highRectangle.Right > 0)
                        {
                            lowRectangle.X = componentRectangle.X;
                            lowVal = barMinimum;
                            lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            highRectangle.X = componentRectangle.Right - trackerWidth;
                            highVal = barMaximum;
                            highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            Invalidate(componentRectangle);
                        }
                    }


                    // handle generical windows messages
                    // handle Move focus when another control gets focus
                    if (m.Msg != WM_SETFOCUS && m.Msg != WM_KILLFOCUS)
                        base.WndProc(ref m);
                    // end generical windows messages
                }
                catch (Exception ex)
                {
                    // An exception here is reported and skips base.WndProc for that message.
                    AppMessagesManager.Instance.AddException(ex);
                }
            }
            else
                base.WndProc(ref m);
        }
        #endregion

        #region Handle key messages


        /// <summary>
        /// Overrides UserControl.ProcessCmdKey
        /// </summary>
        /// <param name="msg">A System.Windows.Forms.Message, passed by reference, that represents the Win32 message to process</param>
        /// <param name="keyData">One of the System.Windows.Forms.Keys values that represents the key to process</param>
        /// <returns>true if the character was processed; otherwise, false</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            try
            {
                // WParam 0x0D is the Enter key. It commits the focused box at once by running its
                // Validating and Validated handlers directly, without waiting for focus to leave.
                if ((int)msg.WParam == 0x0D)
                {
                    if (lowValTxtBox.Focused)
                    {
                        leftBox_Validating(this, new CancelEventArgs());
                        leftBox_Validated(this, new EventArgs());

                    }
                    if (highValTxtBox.Focused)
                    {
                        rightBox_Validating(this, new CancelEventArgs());
                        rightBox_Validated(this, new EventArgs());
                    }
                    // Enter is consumed even when neither box has focus, so it is never passed on.
                    return true;
                }
                // Catch Left Arrows
                if ((int)msg.WParam == 0x25)
                {
                    // 0x25 is the Left arrow. Focusing a box sets its highlight flag, so arrows
                    // pressed in a box step the value and do not move the caret.
                    if (lowOverTracker && !rangeSelected)
                    {
                        if (lowVal - barMinimum > 0)
                        {
                            // Bit 30 of LParam is the previous key state, which is 1 on
                            // auto-repeat. Each repeat increases pressure, so holding a key speeds
                            // up the steps until key-up resets pressure to 1.
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            // Step = pressure * IncrementRightLeft * (Maximum - Minimum) /
                            // IncrementFactor. Example with the defaults: 1 * 1 * 20000 / 10000 =
                            // 2 units per press, and 8 once pressure reaches 4.
                            lowVal -= pressure * incrementRightLeft * (barMaximum - barMinimum) / incrementFactor;
                            if (lowVal < barMinimum)
                                lowVal = barMinimum;
                            lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            int delta = (int)Math.Round(((lowVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - lowRectangle.X + componentRectangle.Left));
                            if (delta != 0)
                            {
                                lowRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }

                        }
                        // true is returned even when the value is already at its limit, so the
                        // arrow is always consumed while this end is highlighted.
                        return true;

                    }

                    if (highOverTracker && !rangeSelected)
                    {
                        // Moving the high end left is bounded by lowVal, not by Minimum.
                        if (highVal - lowVal > 0)
                        {
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            highVal -= pressure * incrementRightLeft * (barMaximum - barMinimum) / incrementFactor;
                            if (highVal < lowVal)
                                highVal = lowVal;
                            highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            int delta = (int)Math.Round(((highVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - highRectangle.X + componentRectangle.Left + trackerWidth));
                            if (delta != 0)
                            {
                                highRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }
                        }
                        return true;
                    }
                    if (rangeSelected)
                    {
                        if (lowVal - barMinimum > 0)
                        {
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            // With the range selected, both ends move by the same step.
                            lowVal -= pressure * incrementRightLeft * (barMaximum - barMinimum) / incrementFactor;
                            highVal -= pressure * incrementRightLeft * (barMaximum - barMinimum) / incrementFactor;

                            // Any overshoot past Minimum is given back to the high end, so the
                            // width is kept. Example: Minimum -10000, low -9999, high -9000 and
                            // step 2 give low -10000 and high -9001, still 999 apart.
                            if (lowVal < barMinimum)
                            {
                                double remainder = barMinimum - lowVal;
                                lowVal = barMinimum;
                                highVal = highVal + remainder;
                            }

                            lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            // The pixel delta is worked out from the low tracker and applied to
                            // both trackers.
                            int delta = (int)Math.Round(((lowVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - lowRectangle.X + componentRectangle.Left));
                            if (delta != 0)
                            {
                                lowRectangle.Offset(delta, 0);
                                highRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }
                        }
                        return true;
                    }
                }
                // Catch Right Arrows
                if ((int)msg.WParam == 0x27)
                {
                    if (lowOverTracker && !rangeSelected)
                    {
                        // Moving the low end right is bounded by highVal.
                        if (highVal - lowVal > 0)
                        {
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            lowVal += pressure * incrementRightLeft * (barMaximum - barMinimum) / incrementFactor;
                            if (lowVal > highVal)
                                lowVal = highVal;
                            lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            int delta = (int)Math.Round(((lowVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - lowRectangle.X + componentRectangle.Left));
                            if (delta != 0)
                            {
                                lowRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }
                        }
                        return true;
                    }

                    if (highOverTracker && !rangeSelected)
                    {
                        if (barMaximum - highVal > 0)
                        {
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            highVal += pressure * incrementRightLeft * (barMaximum - barMinimum) / incrementFactor;
                            if (highVal > barMaximum)
                                highVal = barMaximum;
                            highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            int delta = (int)Math.Round(((highVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - highRectangle.X + componentRectangle.Left + trackerWidth));
                            if (delta != 0)
                            {
                                highRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }
                        }
                        return true;
                    }
                    if (rangeSelected)
                    {
                        if (barMaximum - highVal > 0)
                        {
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            lowVal += pressure * incrementRightLeft * (barMaximum - barMinimum) / incrementFactor;
                            highVal += pressure * incrementRightLeft * (barMaximum - barMinimum) / incrementFactor;

                            // Overshoot past Maximum is taken back from the low end, mirroring the
                            // left-arrow case.
                            if (highVal > barMaximum)
                            {
                                double remainder = highVal - barMaximum;
                                highVal = barMaximum;
                                lowVal = lowVal - remainder;
                            }

                            lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            // Here the shared pixel delta comes from the high tracker.
                            int delta = (int)Math.Round(((highVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - highRectangle.X + componentRectangle.Left + trackerWidth));
                            if (delta != 0)
                            {
                                lowRectangle.Offset(delta, 0);
                                highRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }
                        }
                        return true;
                    }
                }
                // Catch Down Arrows
                if ((int)msg.WParam == 0x28)
                {
                    // 0x28 is the Down arrow. It acts like Left but uses IncrementUpDown: with the
                    // defaults, 10 * 20000 / 10000 = 20 units per press.
                    if (lowOverTracker && !rangeSelected)
                    {
                        if (lowVal - barMinimum > 0)
                        {
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            lowVal -= pressure * incrementUpDown * (barMaximum - barMinimum) / incrementFactor;
                            if (lowVal < barMinimum)
                                lowVal = barMinimum;
                            lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            int delta = (int)Math.Round(((lowVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - lowRectangle.X + componentRectangle.Left));
                            if (delta != 0)
                            {
                                lowRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }
                        }
                        return true;
                    }
                    if (highOverTracker && !rangeSelected)
                    {
                        if (highVal - lowVal > 0)
                        {
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            highVal -= pressure * incrementUpDown * (barMaximum - barMinimum) / incrementFactor;
                            if (highVal < lowVal)
                                highVal = lowVal;
                            highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            int delta = (int)Math.Round(((highVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - highRectangle.X + componentRectangle.Left + trackerWidth));
                            if (delta != 0)
                            {
                                highRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }
                        }
                        return true;
                    }
                    if (rangeSelected)
                    {
                        if (lowVal - barMinimum > 0)
                        {
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            lowVal -= pressure * incrementUpDown * (barMaximum - barMinimum) / incrementFactor;
                            highVal -= pressure * incrementUpDown * (barMaximum - barMinimum) / incrementFactor;

                            if (lowVal < barMinimum)
                            {
                                double remainder = barMinimum - lowVal;
                                lowVal = barMinimum;
                                highVal = highVal + remainder;
                            }

                            lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            int delta = (int)Math.Round(((lowVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - lowRectangle.X + componentRectangle.Left));
                            if (delta != 0)
                            {
                                lowRectangle.Offset(delta, 0);
                                highRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }
                        }
                        return true;
                    }
                }
                // Catch Up Arrows
                if ((int)msg.WParam == 0x26)
                {
                    // 0x26 is the Up arrow. It acts like Right with the IncrementUpDown step.
                    if (lowOverTracker && !rangeSelected)
                    {
                        if (highVal - lowVal > 0)
                        {
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            lowVal += pressure * incrementUpDown * (barMaximum - barMinimum) / incrementFactor;
                            if (lowVal > highVal)
                                lowVal = highVal;
                            lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            int delta = (int)Math.Round(((lowVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - lowRectangle.X + componentRectangle.Left));
                            if (delta != 0)
                            {
                                lowRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }
                        }
                        return true;
                    }

                    if (highOverTracker && !rangeSelected)
                    {
                        if (barMaximum - highVal > 0)
                        {
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            highVal += pressure * incrementUpDown * (barMaximum - barMinimum) / incrementFactor;
                            if (highVal > barMaximum)
                                highVal = barMaximum;
                            highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            int delta = (int)Math.Round(((highVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - highRectangle.X + componentRectangle.Left + trackerWidth));
                            if (delta != 0)
                            {
                                highRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }
                        }
                        return true;
                    }
                    if (rangeSelected)
                    {
                        if (barMaximum - highVal > 0)
                        {
                            uint status = (uint)(msg.LParam) >> 30;
                            if (status == 1)
                            {// incrementing the pressure or changing the sense of arrow key
                                pressure++;
                            }

                            lowVal += pressure * incrementUpDown * (barMaximum - barMinimum) / incrementFactor;
                            highVal += pressure * incrementUpDown * (barMaximum - barMinimum) / incrementFactor;

                            if (highVal > barMaximum)
                            {
                                double remainder = highVal - barMaximum;
                                highVal = barMaximum;
                                lowVal = lowVal - remainder;
                            }

                            lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);
                            int delta = (int)Math.Round(((highVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum) - highRectangle.X + componentRectangle.Left + trackerWidth));
                            if (delta != 0)
                            {
                                lowRectangle.Offset(delta, 0);
                                highRectangle.Offset(delta, 0);
                                Invalidate(componentRectangle);
                            }
                        }
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
            // Keys not handled above, and arrows when nothing is highlighted, go on to the base
            // processing.
            return base.ProcessCmdKey(ref msg, keyData);
        }


        /// <summary>
        /// Overrides UserControl.PreProcessMessage
        /// </summary>
        /// <param name="msg">A System.Windows.Forms.Message, passed by reference, that represents the window message to process</param>
        /// <returns>true if the message was processed by the control; otherwise, false</returns>
        public override bool PreProcessMessage(ref Message msg)
        {
            try
            {
                // Arrow presses are not reported one by one. The key-up of an arrow resets the
                // repeat speed-up and raises ValuesChanged once for the whole series of steps.
                if (msg.Msg == WM_KEYUP)
                {
                    if ((int)msg.WParam == 0x25 || (int)msg.WParam == 0x27 ||
                (int)msg.WParam == 0x28 || (int)msg.WParam == 0x26)
                    {
                        pressure = 1;
                        if (!(oldlowVal == lowVal && oldhighVal == highVal))
                        {

                            oldlowVal = lowVal;
                            oldhighVal = highVal;
                            bool fullRange;
                            if (oldlowVal == barMinimum && oldhighVal == barMaximum)
                                fullRange = true;
                            else
                                fullRange = false;

                            ValuesChangedEventArgs valuesChangedArgs = new ValuesChangedEventArgs(lowVal, highVal, fullRange);
                            OnValuesChanged(valuesChangedArgs);
                        }
                        // The key-up is marked as handled even when nothing changed.
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
            return base.PreProcessMessage(ref msg);
        }


        /// <summary>
        /// Overrides UserControl.ProcessKeyPreview
        /// </summary>
        /// <param name="m">A System.Windows.Forms.Message, passed by reference, that represents the window message to process</param>
        /// <returns>true if the message was processed by the control; otherwise, false</returns>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            try
            {
                // Any key message with 13 in WParam is taken as Enter here, whatever its type.
                // Repeated runs raise ValuesChanged at most once, because the second run finds no
                // change.
                if ((int)m.WParam == 0x0D)
                {
                    if (lowValTxtBox.Focused)
                    {
                        leftBox_Validating(this, new CancelEventArgs());
                        leftBox_Validated(this, new EventArgs());
                    }
                    if (highValTxtBox.Focused)
                    {
                        rightBox_Validating(this, new CancelEventArgs());
                        rightBox_Validated(this, new EventArgs());
                    }
                    return true;
                }
                // This repeats the arrow key-up handling for key messages that reach the control
                // through its text boxes.
                if (m.Msg == WM_KEYUP)
                {
                    switch ((uint)m.WParam.ToInt32())
                    {
                        case 0x25:
                        case 0x27:
                        case 0x28:
                        case 0x26:
                            pressure = 1;

                            if (!(oldlowVal == lowVal && oldhighVal == highVal))
                            {
                                oldlowVal = lowVal;
                                oldhighVal = highVal;
                                bool fullRange;
                                if (oldlowVal == barMinimum && oldhighVal == barMaximum)
                                    fullRange = true;
                                else
                                    fullRange = false;
                                ValuesChangedEventArgs valuesChangedArgs = new ValuesChangedEventArgs(lowVal, highVal, fullRange);
                                OnValuesChanged(valuesChangedArgs);
                            }
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
            return base.ProcessKeyPreview(ref m);
        }
        #endregion

        #region Drawing functions
        /// <summary>
        /// Draw trackbar according to track values and Style
        /// </summary>
        /// <param name="g">The System.Drawing.Graphics on which this method will draw trackbar</param>
        private void DrawState(Graphics g)
        {
            try
            {
                // Rectangles are Empty only after TrackerWidth has changed. They are rebuilt from
                // the values using Width - trackerWidth as travel, so Minimum is flush left and
                // Maximum is flush right.
                if (lowRectangle == Rectangle.Empty)
                {
                    int lowOffset = (int)(((lowVal - barMinimum) * (componentRectangle.Width - trackerWidth)) / (barMaximum - barMinimum));
                    lowRectangle = new Rectangle(componentRectangle.Left + lowOffset, componentRectangle.Top, trackerWidth, componentRectangle.Height);
                }

                if (highRectangle == Rectangle.Empty)
                {
                    int highOffset = (int)(((highVal - barMinimum) * (componentRectangle.Width - trackerWidth)) / (barMaximum - barMinimum));
                    highRectangle = new Rectangle(componentRectangle.Left + highOffset, componentRectangle.Top, trackerWidth, componentRectangle.Height);
                }

                // The left outer strip is drawn only when the low tracker is away from the bar's
                // start. The +1 width overlaps the tracker by one pixel so the borders join.
                if (lowRectangle.X > componentRectangle.Left)
                    DrawToolBar(
                        new Rectangle(
                        componentRectangle.Left,
                        componentRectangle.Top + (componentRectangle.Height - barHeight) / 2,
                        lowRectangle.X - componentRectangle.Left + 1,
                        barHeight), outerColor,
                      borderInactiveColor, g);

                if (highRectangle.Right < componentRectangle.Right)
                    DrawToolBar(new Rectangle(
                      highRectangle.Right - 1,
                      componentRectangle.Top + (componentRectangle.Height - barHeight) / 2,
                      componentRectangle.Right - highRectangle.Right + 1,
                      barHeight), outerColor,
                      borderInactiveColor, g);

                // The middle strip runs from one pixel inside the low tracker to one pixel inside
                // the high tracker. It uses the active colours only while the whole range is
                // selected.
                if (rangeSelected)
                {
                    DrawToolBar(new Rectangle(
                        lowRectangle.Right - 1,
                        componentRectangle.Top + (componentRectangle.Height - barHeight) / 2,
                        highRectangle.Left - lowRectangle.Right + 2,
                        barHeight),
                        innerActiveColor, borderActiveColor, g);
                }
                else
                    DrawToolBar(new Rectangle(
                        lowRectangle.Right - 1,
                        componentRectangle.Top + (componentRectangle.Height - barHeight) / 2,
                        highRectangle.Left - lowRectangle.Right + 2,
                        barHeight),
                        innerInactiveColor, borderInactiveColor, g);

                // The trackers are drawn last so they cover the ends of the strips.
                if (lowOverTracker)
                    DrawToolBar(lowRectangle, innerActiveColor, borderActiveColor, g);
                else
                    DrawToolBar(lowRectangle, innerInactiveColor, borderInactiveColor, g);

                if (highOverTracker)
                    DrawToolBar(highRectangle, innerActiveColor, borderActiveColor, g);
                else
                    DrawToolBar(highRectangle, innerInactiveColor, borderInactiveColor, g);
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }


        /// <summary>
        /// Draw trackbar according to the position of the track bar component
        /// </summary>
        /// <param name="r">A rectangle in which this method will draw trackbar</param>
        /// <param name="Dark">The main color of its surface</param>
        /// <param name="Light">The color of its border</param>
        /// <param name="g">The System.Drawing.Graphics on which this method will draw trackbar</param>
        private void DrawToolBar(Rectangle r, Color Dark, Color Light, Graphics g)
        {
            // when disabled, the colors are changed
            if (!enabled)
            {
                Dark = Color.LightGray;
                Light = Color.FromArgb(165, 172, 178);
            }
            Rectangle rTop;
            Rectangle rBottom;
            Brush topBrush = null;
            Brush bottomBrush = null;
            Pen p = new Pen(Light);
            // The top band is about a fifth of the height. Example: height 20 gives smallHeight 5,
            // so rTop is 6 px tall and rBottom starts 4 px down and is 16 px tall, overlapping the
            // top band by 2 px. For a bar of height 8, smallHeight is 3.
            int smallHeight = (int)Math.Ceiling(((double)r.Height / 5) + 1);
            rTop = new Rectangle(r.X, r.Y, r.Width, smallHeight + 1);
            rBottom = new Rectangle(r.X, r.Y + smallHeight - 1, r.Width, r.Height - smallHeight + 1);

            switch (style)
            {
                case Styles.Flat:
                    SolidBrush sb = new SolidBrush(Dark);
                    // The fill is inset 1 px inside the border. A part 2 px wide or less has no
                    // inside, so only its border is drawn.
                    if (r.Width > 2)
                        g.FillRectangle(sb, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
                    break;
                case Styles.WinXp:
                    // A 90-degree LinearGradientBrush runs from top to bottom.
                    topBrush = new LinearGradientBrush(rTop, ControlPaint.Light(Dark, 0.2f), Dark, 90);
                    bottomBrush = new LinearGradientBrush(rBottom, Dark, ControlPaint.Dark(Dark, .01f), 90);
                    if (r.Width > 2)
                    {
                        g.FillRectangle(topBrush, rTop.X + 1, rTop.Y + 1, rTop.Width - 2, rTop.Height - 2);
                        g.FillRectangle(bottomBrush, rBottom.X + 1, rBottom.Y + 1, rBottom.Width - 2, rBottom.Height - 2);
                    }
                    break;
                case Styles.WinVista:
                    topBrush = new LinearGradientBrush(rTop, ControlPaint.Light(Dark, 0.2f), Dark, 90);
                    bottomBrush = new LinearGradientBrush(rBottom, ControlPaint.Dark(Dark, .001f), Dark, 90);
                    if (r.Width > 2)
                    {
                        g.FillRectangle(topBrush, rTop.X + 1, rTop.Y + 1, rTop.Width - 2, rTop.Height - 2);
                        g.FillRectangle(bottomBrush, rBottom.X + 1, rBottom.Y + 1, rBottom.Width - 2, rBottom.Height - 2);
                    }
                    break;
            }
            // The border is drawn after the fill so no gradient covers it.
            g.DrawLine(p, r.X, r.Y, r.Right - 1, r.Y);
            g.DrawLine(p, r.X, r.Y + 1, r.X, r.Bottom - 1);
            g.DrawLine(p, r.X + 1, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
            g.DrawLine(p, r.Right - 1, r.Y, r.Right - 1, r.Bottom - 1);
        }


        #endregion

        #region Back end procedures


        /// <summary>
        /// Manages the creation of the lower part of the trackbar which consists in 
        /// textboxes positions and textbox size.
        /// And manages the creation of the barzone which consists in the bar and the trackers.
        /// </summary>
        private void ResizeRangeRectangle()
        {
            try
            {
                lowValTxtBox.Size = textBoxSize;
                // The size is read back from the text box because a single-line TextBox can apply
                // a height other than the one requested. This keeps textBoxSize equal to what the
                // boxes really use for the layout below.
                textBoxSize = lowValTxtBox.Size;
                lowValTxtBox.Text = lowVal.ToString("F" + decimalPlaces.ToString(), nfi);
                highValTxtBox.Size = textBoxSize;
                highValTxtBox.Text = highVal.ToString("F" + decimalPlaces.ToString(), nfi);

                Size barZoneSize;
                int width = this.Width;
                switch (textBoxesPlace)
                {
                    case TextBoxesPlaces.Sidelong:
                        lowValTxtBox.Location = new Point(0, this.Height / 2 - textBoxSize.Height / 2);
                        highValTxtBox.Location = new Point(width - textBoxSize.Width, this.Height / 2 - textBoxSize.Height / 2);
                        // In Sidelong mode the bar zone is the width left between the boxes, less
                        // a 2-pixel gap on each side. Example: Width 150 and box width 34 give a
                        // zone 150 - 68 - 4 = 78 px wide that starts at x 36.
                        barZoneSize = new Size(width - 2 * textBoxSize.Width - 4, trackerHeight);
                        componentRectangle = new Rectangle(new Point(textBoxSize.Width + 2, this.Height / 2 - barZoneSize.Height / 2), barZoneSize);
                        break;

                    case TextBoxesPlaces.AboveBar:
                        lowValTxtBox.Location = new Point(0, 0);
                        highValTxtBox.Location = new Point(width - textBoxSize.Width, 0);
                        barZoneSize = new Size(width, trackerHeight);
                        // In AboveBar mode the bar zone spans the full width and starts 2 px below
                        // the text boxes.
                        componentRectangle = new Rectangle(new Point(0, textBoxSize.Height + 2), barZoneSize);
                        break;

                    case TextBoxesPlaces.BelowBar:
                        // In BelowBar mode the boxes sit 2 px under the bar zone, which starts at
                        // the top. The zone height is trackerHeight in every mode.
                        lowValTxtBox.Location = new Point(0, trackerHeight + 2);
                        highValTxtBox.Location = new Point(width - textBoxSize.Width, trackerHeight + 2);
                        barZoneSize = new Size(width, trackerHeight);
                        componentRectangle = new Rectangle(new Point(0, 0), barZoneSize);
                        break;
                }

                // Both trackers are first placed at the ends of the bar zone, and the offsets
                // below move them inward from there.
                lowRectangle = new Rectangle(componentRectangle.Left, componentRectangle.Top, trackerWidth, componentRectangle.Height);
                highRectangle = new Rectangle(componentRectangle.Right - trackerWidth, componentRectangle.Top, trackerWidth, componentRectangle.Height);

                // The value-based offsets are applied only once the control has been created.
                // Before that, both trackers stay at the two ends of the bar.
                if (Created)
                {
                    // tmp1 is the low tracker's pixel offset from the left end, and tmp2 is the
                    // high tracker's offset back from the right end, both on the same travel as
                    // the keyboard and mouse code. Example: bar zone 78 px, tracker 9, travel 60,
                    // range -10000 to 10000, lowVal -5000 and highVal 5000, so tmp1 = tmp2 = 5000
                    // * 60 / 20000 = 15.
                    int tmp1 = (int)Math.Round(((double)(lowVal - barMinimum) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum)));
                    int tmp2 = (int)Math.Round(((double)(barMaximum - highVal) * (componentRectangle.Width - 2 * trackerWidth) / (barMaximum - barMinimum)));

                    lowRectangle.Offset(tmp1, 0);
                    highRectangle.Offset(-tmp2, 0);
                }

                Invalidate();
            }
            catch (Exception ex)
            {
                AppMessagesManager.Instance.AddException(ex);
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "RangeTrackBar";
            this.Size = new System.Drawing.Size(200, 185);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
