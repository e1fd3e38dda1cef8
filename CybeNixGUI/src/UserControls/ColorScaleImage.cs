/*
 * Paints a color gradient bar, vertical or horizontal, by computing one color per row or column
 * with GetScaleColor, optionally through an exponential curve. A context menu, opened from a small
 * button strip or by right-click, picks a preset gradient, opens a dialog for a custom one,
 * toggles exponential mapping and edits its factor; dragging with a mouse button held also changes
 * the factor. The ColorScale and ColorGradient setters, the menu handlers and the factor editors
 * write their result to UserSettings and raise ColorScaleChanged with a ColorDef snapshot.
 * btnExpScale must recompute the button rectangle whenever size or orientation changes, because
 * painting and hit-testing both read it.
 */
#region --- Using Directives ---
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.GUI.Forms;
using System.Drawing.Imaging;
#endregion

namespace CybeNix.GUI.UserControls
{
    public partial class ColorScaleImage : UserControl
    {
        #region --- Delegates ---

        /// <summary>
        /// Handler signature for ColorScaleChanged; the arguments carry a ColorDef holding the
        /// gradient, the exp flag and the factor at the moment of the change.
        /// </summary>
        public delegate void ColorScaleChangedEventHandler(object sender, ColorScaleChangedEventArgs e);

        #endregion

        #region --- Constants ---

        /// <summary>
        /// Starting factor for the control and for a ColorDef built with the parameterless
        /// constructor.
        /// </summary>
        public const double DEFAULT_EXP_FACTOR = 25.0;
        /// <summary>
        /// MIN and MAX bound every factor path here: ExpFactor, ColorDef.ExpFactor, mouse dragging
        /// and the menu text box. MAX also scales dragging, so a drag across the full width or
        /// height adds 50.
        /// </summary>
        public const double MIN_EXP_FACTOR = 1.0;
        public const double MAX_EXP_FACTOR = 50.0;

        #endregion

        #region --- Variable Declarations ---

        /// <summary>
        /// Currately used Color Scale
        /// </summary>
        private ColorScales _colorScale;

        /// <summary>
        /// Custom Color Scale
        /// </summary>
        private ColorGradient _colorGradient;

        /// <summary>
        /// When true, GetScaleColor maps bar positions exponentially; the constructor resets it to
        /// false.
        /// </summary>
        private bool _isExpScale = true;

        /// <summary>
        /// Exp Scale Factor
        /// </summary>
        private double _expScaleFactor = DEFAULT_EXP_FACTOR;

        /// <summary>
        /// Minimum Scale Limit;
        /// </summary>
        private float _minimumScaleValue = 0F;

        /// <summary>
        /// Maximum Scale Limit;
        /// </summary>
        private float _maximumScaleValue;

        /// <summary>
        /// Orientation of the control, whether it is Horizontal or Vertical
        /// </summary>
        private Orientation _orientation;

        /// <summary>
        /// Size of the scale
        /// </summary>
        private int _thickness = 11;

        /// <summary>
        /// Customization Button shape
        /// </summary>
        private PointF[] _customizationButtonPolygon = new PointF[] 
        {
            new PointF(0,0),
            new PointF(8,0),
            new PointF(4,4)
        };

        /// <summary>
        /// The Color used to draw scale customization button
        /// </summary>
        private Color _colorBackButton = Color.White;
        /// <summary>
        /// Used for the button border and for the triangle drawn inside it.
        /// </summary>
        private Color _colorShapeButton = Color.Black;
        /// <summary>
        /// Mouse-down location; MouseMove measures drag distance from here.
        /// </summary>
        private Point _clickPoint;
        /// <summary>
        /// Button strip, used both for drawing and for hit-testing clicks and hover; btnExpScale
        /// recomputes it.
        /// </summary>
        private Rectangle _rectangle;

        /// <summary>
        /// True while the pointer is over the button strip or the menu; it picks an opaque rather
        /// than half-transparent button background.
        /// </summary>
        private bool _isMouseOn;
        /// <summary>
        /// True between MouseDown and MouseUp; while set, MouseMove turns pointer motion into a new
        /// factor and OnPaint hides the button.
        /// </summary>
        private bool _isExpScaleMouseOn;
        /// <summary>
        /// True while the pointer is over the control or its menu; the button is drawn only then.
        /// </summary>
        private bool _isExpScaleChanging;
        /// <summary>
        /// Factor captured at MouseDown; the drag offset is added to this value, not to the running
        /// factor.
        /// </summary>
        private double _oldExpScaleFactor;

        /// <summary>
        /// Backing delegate for the ColorScaleChanged accessors.
        /// </summary>
        private ColorScaleChangedEventHandler _colorScaleChangedHandler;

        #endregion

        #region --- Properties ---

        /// <summary>
        /// The setter mirrors the flag into the "Exp scale" menu check but does not repaint, save
        /// settings or raise the event.
        /// </summary>
        public bool IsExpScale
        {
            get { return _isExpScale; }
            set
            {
                _isExpScale = value;
                changeScaleToolStripMenuItem.Checked = value;
            }
        }

        /// <summary>
        /// The setter clamps into [1, 50], so 0.5 becomes 1 and 80 becomes 50. It neither repaints
        /// nor raises the event, and the menu text box shows the new value only the next time the
        /// menu opens.
        /// </summary>
        public double ExpFactor
        {
            get { return _expScaleFactor; }
            set
            {
                if (value < MIN_EXP_FACTOR)
                    value = MIN_EXP_FACTOR;
                else if (value > MAX_EXP_FACTOR)
                    value = MAX_EXP_FACTOR;

                _expScaleFactor = value;

            }
        }

        /// <summary>
        /// Gets or sets the current color scale into 
        /// Preset scales or Custom Scale. Customized from 
        /// Context-menu if ShowCutomizationButton is enabled
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CybeNix.Common.ColorGradient ColorGradient
        {
            get { return _colorGradient; }
            // A null gradient stands for the default one. The scale is derived from the
            // gradient, and the change is saved and announced.
            set
            {
                _colorGradient = value ?? CybeNix.Common.ColorGradient.DefaultGradient;
                _colorScale = _colorGradient.ToColorScale();
                ToggleRadioButtons();
            }
        }

        /// <summary>
        /// Gets or sets the current color scale into 
        /// Preset scales or Custom Scale. Customized from 
        /// Context-menu if ShowCutomizationButton is enabled
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Indicates the scale of Color used to display values")]
        public ColorScales ColorScale
        {
            get { return _colorScale; }
            set
            {
                // Custom is refused only inside the designer; at run time it is accepted.
                if (this.DesignMode && value == ColorScales.Custom)
                    throw new ArgumentException
                        ("Custom scale is not allowed during design mode.");

                // For Custom the current _colorGradient is kept as is, so a custom gradient must
                // be assigned before this setter runs, as user_Click does.
                _colorScale = value;
                if (_colorScale != ColorScales.Custom)
                    _colorGradient = ColorGradient.FromColorScale(value);

                // Runs on every assignment, even an unchanged value, so each set repaints, saves
                // and raises ColorScaleChanged.
                ToggleRadioButtons();
            }
        }

        /// <summary>
        /// Gets or sets the orientation of the Scale. It can be 
        /// vertical for vertical presentation
        /// or horizontal for horizonatal presentation.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Indicates whether the control should be displayed in vertical orientation or horizontal")]
        public Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                // btnExpScale runs before Refresh so the repaint uses a button rectangle laid out
                // for the new orientation.
                _orientation = value;
                btnExpScale();
                Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the minimum scale limit.
        /// </summary>
        public float MinimumScaleValue
        {
            get { return _minimumScaleValue; }
            set
            {
                _minimumScaleValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum scale limit.
        /// </summary>
        public float MaximumScaleValue
        {
            get { return _maximumScaleValue; }
            set
            {
                _maximumScaleValue = value;
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether the Customization Button should 
        /// be shown with the Color Scale on the Left-Bottom Corner of a scale.
        /// </summary>
        public bool ShowCutomizationButton
        {
            // This flag affects painting only; MouseClick and MouseMove still test _rectangle
            // whether or not the button is drawn.
            get { return _showCutomizationButton; }
            set { _showCutomizationButton = value; Refresh(); }
        }

        #endregion

        /// <summary>
        /// The default orientation is Horizontal, the zero value of the enum, so the first
        /// rectangle is a strip at the left edge.
        /// </summary>
        public ColorScaleImage()
        {
            // Must come first, because the ColorScale assignment below sets Checked on the menu
            // items it creates.
            InitializeComponent();


            _isExpScale = false;
            // Goes through the setter, so it also writes the gradient to UserSettings and raises
            // ColorScaleChanged, before any handler can have subscribed.
            ColorScale = ColorScales.BlueGreenYellowRed;
            // Lays out the button for the size set by InitializeComponent.
            btnExpScale();
        }

        #region --- Customization Button ---------------------
        private bool _showCutomizationButton = true;
        #endregion
        #region --- Events ---------------------
        #region Customized Events
        /// <summary>
        /// Custom accessors store subscribers in _colorScaleChangedHandler, which
        /// OnColorScaleChanged invokes.
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [Description("Occurs when the Color scale changes")]
        public event ColorScaleChangedEventHandler ColorScaleChanged
        {
            add { _colorScaleChangedHandler += value; }
            remove { _colorScaleChangedHandler -= value; }
        }

        /// <summary>
        /// Calls subscribers synchronously on the calling thread; with no subscribers it does
        /// nothing.
        /// </summary>
        protected void OnColorScaleChanged(ColorScaleChangedEventArgs args)
        {
            if (_colorScaleChangedHandler != null)
            {
                _colorScaleChangedHandler(this, args);
            }
        }

        #endregion
        /// <summary>
        /// Clears all eight menu checks, then checks the item whose preset gradient equals
        /// _colorGradient by ==. Any gradient matching none of the seven listed presets checks the
        /// Custom item. It then repaints at once, saves the gradient to UserSettings and raises
        /// ColorScaleChanged with the current exp flag and factor. Both property setters rely on it
        /// for all three side effects.
        /// </summary>
        private void ToggleRadioButtons()
        {
            undecorated.Checked = false;
            whiteandblack.Checked = false;
            blueandred.Checked = false;
            user.Checked = false;
            blueandred2.Checked = false;
            bluenyellow.Checked = false;
            redandyellow.Checked = false;
            greenandred.Checked = false;
            
            // Field names differ from the menu texts: undecorated is "Grayscale", whiteandblack is
            // "Blue White Red", blueandred is "Black Red Yellow White", blueandred2 is "Light Blue
            // Violet" and redandyellow is "Yellow Red".
            if (_colorGradient == ColorGradient.WhiteBlack)
                undecorated.Checked = true;

            else if (_colorGradient == ColorGradient.BlueGreenYellowRed)
                bluenyellow.Checked = true;

            else if (_colorGradient == ColorGradient.BlueWhiteRed)
                whiteandblack.Checked = true;
            
            else if (_colorGradient == ColorGradient.BlackRedYellowWhite)
                blueandred.Checked = true;
            
            else if (_colorGradient == ColorGradient.LightBlueViolet)
                blueandred2.Checked = true;
            
            else if (_colorGradient == ColorGradient.YellowRed)
                redandyellow.Checked = true;

            else if (_colorGradient == ColorGradient.GreenYellowRed)
                greenandred.Checked = true;

            else
                user.Checked = true;

            // Invalidate followed by Update paints synchronously instead of waiting for the next
            // paint message.
            this.Invalidate();
            this.Update();

            // save to config file
            UserSettings.Instance.rrdSettings.colorGradient = _colorGradient;

            ColorScaleChangedEventArgs args = new ColorScaleChangedEventArgs(
                new ColorDef(_colorGradient, _isExpScale, _expScaleFactor) );
            OnColorScaleChanged(args);

        }

        /// <summary>
        /// Lays out the button strip and a minimum size of two strip thicknesses. Horizontal gives
        /// an 11-pixel-wide strip along the left edge at full height; vertical gives an
        /// 11-pixel-tall strip along the bottom at full width. Width or height is reduced by one
        /// because DrawRectangle draws one pixel beyond the rectangle size. Example: a vertical 225
        /// by 231 control gets (0, 220, 224, 11) and a minimum height of 22.
        /// </summary>
        private void btnExpScale()
        {
            if (_orientation == Orientation.Horizontal)
            {
                this.MinimumSize = new Size(2 * _thickness, this.MinimumSize.Height);
                _rectangle = new Rectangle(
                    0, 0, _thickness, this.Height - 1);
            }
            else
            {
                this.MinimumSize = new Size(this.MinimumSize.Width, 2 * _thickness);
                _rectangle = new Rectangle(
                    0, this.Height - _thickness, this.Width - 1, _thickness);
            }
        }
        #region Double to Color
        /// <summary>
        /// Maps x in [0, vMax] onto vMax·e^((x−vMax)/width), so x = vMax returns vMax and lower x
        /// shrinks exponentially. With width 25, x = 4000 gives 4095·e^(−3.8), about 91.6.
        /// </summary>
        private static double GetV3(double x, double width, double vMax = 4095.0)
        {
            double y = Math.Exp(x / width);
            return (y * vMax) / Math.Exp(vMax / width);
        }

        public static Color GetScaleColor(double value, ColorGradient colorGradient, bool isExp, double expRate)
        {
            return GetScaleColor(value,
                colorGradient.StartColor, colorGradient.EndColor,
                colorGradient.IntermediateColors,
                isExp, expRate);
        }

        /// <summary>
        /// Turns a 0..1 position into a color by linear RGB interpolation between neighboring
        /// gradient stops. Stops are start, each intermediate in order, then end, and they split
        /// [0, 1] into count equal frames. Example with two intermediates: count 3, rate 1/3; index
        /// 0.5 gives frame 1, from intermediates[0] to intermediates[1], at frameIndex 0.5, so the
        /// midpoint color. The result is always fully opaque.
        /// </summary>
        public static Color GetScaleColor(double value,
            Color start, Color end, List<Color> intermediates,
            bool isExp, double expRate)
        {
            // Both endpoints are required; Color.Empty for either throws.
            if (start == Color.Empty || end == Color.Empty)
                throw new Exception("Start and End color cannot be empty");

            // Only the upper bound is clamped; OnPaint passes values in (0, 1].
            if (value > 1)
                value = 1;

            double index = value;
            if (isExp)
                index = (Math.Exp(value * expRate) - 1) / (Math.Exp(expRate) - 1);

            // A null list counts as no intermediates, giving one frame from start to end.
            double count = 1 + (intermediates == null ? 0 : intermediates.Count);
            double rate = (1.0 / count);
            int frame = (int)Math.Floor(index / rate);
            // Index 1 gives floor(count), one past the last frame, so it is pulled back to the
            // last frame with frameIndex 1, which is exactly the end color.
            if (frame > count - 1) frame = (int)(count - 1);

            Color frameStart = frame == 0 ? start : intermediates[frame - 1];
            Color frameEnd = frame + 1 == count ? end : intermediates[frame];

            double frameIndex = (index - (rate * frame)) / rate;
            // Guards against floating rounding pushing the position past the frame end.
            if (frameIndex > 1) frameIndex = 1;

            // The int cast truncates toward zero, so channels never overshoot the frame end color.
            int r = frameStart.R + (int)((frameEnd.R - frameStart.R) * frameIndex);
            int g = frameStart.G + (int)((frameEnd.G - frameStart.G) * frameIndex);
            int b = frameStart.B + (int)((frameEnd.B - frameStart.B) * frameIndex);

            return Color.FromArgb(r, g, b);
        }
        #endregion

        #region Double to Contrasting/Dimmed charting color
        /// <summary>
        /// Gets the Contrasting Color for specified ColorGradient.
        /// </summary>
        public static Color GetContrastingColor(ColorGradient colorGradient)
        {
            return GetContrastingColor(colorGradient.ToColorScale());
        }

        /// <summary>
        /// Gets the Contrasting Color for specified ColorScale.
        /// </summary>
        public static Color GetContrastingColor(ColorScales colorScale)
        {
            // Fixed lookup per scale; Custom and any scale not listed get DeepSkyBlue. The
            // gradient overload converts to a scale first, so a custom gradient ends up here
            // through ToColorScale.
            switch (colorScale)
            {
                case ColorScales.BlackGreenWhite: return Color.DeepSkyBlue;
                case ColorScales.BlackRedYellowWhite: return Color.DeepSkyBlue;
                case ColorScales.BlueGreenYellowRed: return Color.Black;
                case ColorScales.BlueWhiteRed: return Color.Yellow;
                case ColorScales.WhiteBlack: return Color.Yellow;
                case ColorScales.LightBlueViolet: return Color.Yellow;
                case ColorScales.YellowRed: return Color.DeepSkyBlue;
                case ColorScales.GreenYellowRed: return Color.MidnightBlue;
                
                default: return Color.DeepSkyBlue;
            }
        }

        /// <summary>
        /// Gets the Color corresponding to the specified Factor (0..1) and 
        /// the Color Scale. Scale is based on RGB = (2^12 -1) = 4095
        /// </summary>
        public static Color GetInverseScaleColor(float value, ColorScales colorScale,
            bool isExp, double expRate)
        {
            // The value is scaled to 0..4095 and clamped; the optional exp step uses GetV3, which
            // stays in the same range, so the int cast below always yields 0..4095.
            double v = value * 4096f;
            if (v < 0) v = 0;
            if (v > 4095) v = 4095;

            if (isExp)
                v = GetV3(v, expRate);

            int frameIndex = (int)v;

            int r, g, b;
            switch (colorScale)
            {
                // Threshold at 2048: the lower half is white and the upper half black.
                case ColorScales.WhiteBlack:
                    if (frameIndex < 2048)
                        r = g = b = 255;
                    else
                        r = g = b = 0;
                    break;
                // This scale, and the later cases except BlueWhiteRed, return one fixed color
                // whatever the value.
                case ColorScales.BlueGreenYellowRed:
                    r = g = b = 0;
                    break;
                case ColorScales.BlueWhiteRed:
                    // Two ramps: r and g fall from 255 at index 0 to 0 at 2047, then g rises from
                    // 0 at 2048 to 255 at 4095. Example: 1024 gives r = g = 127; 3072 gives g =
                    // 128.
                    if (frameIndex < 2048)
                    {
                        r = g = (2047 - frameIndex) / 8;
                        b = 0;
                    }
                    else
                    {
                        r = 0;
                        b = 0;
                        g = frameIndex / 8 - 256;
                    }
                    break;
                case ColorScales.BlackRedYellowWhite:
                    r = 0;
                    g = 0xFF;
                    b = 0;
                    break;
                case ColorScales.LightBlueViolet:
                    r = 0xFF;
                    g = 0xFF;
                    b = 0;
                    break;
                case ColorScales.YellowRed:
                    r = 0;
                    g = 0;
                    b = 0;
                    break;
                case ColorScales.GreenYellowRed:
                    r = 0;
                    g = 0;
                    b = 0;
                    break;
                default:
                    r = g = b = 0;
                    break;
            }

            return Color.FromArgb(r, g, b);
        }
        #endregion
        #region --- Events ---

        /// <summary>
        /// Builds a fresh 32-bpp bitmap on every paint, fills it line by line through
        /// GraphicUtilities, draws it and disposes it. The button is overlaid only while the
        /// pointer is over the control or menu, no drag is in progress and ShowCutomizationButton
        /// is set.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;

            // A Bitmap cannot have a zero dimension, so a collapsed control is bumped to one pixel
            // before allocating.
            if (this.Width == 0) this.Width = 1;
            if (this.Height == 0) this.Height = 1;

            if (this.Orientation == System.Windows.Forms.Orientation.Vertical)
            {
                Bitmap bitmap = new Bitmap(this.Width, this.Height,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                BitmapData bitmapData = bitmap.LockBits(
                    new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

                // Row y gets v = (Height − y)/Height, so the top row has 1 (end color) and the
                // bottom row 1/Height. Example: Height 200 gives 1.0 at y = 0 and 0.005 at y =
                // 199.
                for (int y = 0; y < this.Height; y++)
                {
                    float v = (float)(this.Height - y) / (float)this.Height;
                    Color color = GetScaleColor(v, _colorGradient,
                                        _isExpScale,
                                        _expScaleFactor);
                    GraphicUtilities.DrawHorizontalLine(bitmapData,
                        0, bitmapData.Width - 1, y,
                        color);
                }
                // Bits must be unlocked before the bitmap can be drawn.
                bitmap.UnlockBits(bitmapData);
                graphics.DrawImage(bitmap, new Point(0, 0));
                bitmap.Dispose();

                if (!_isExpScaleMouseOn && _isExpScaleChanging
                 && _showCutomizationButton)
                {
                    // The field is rebuilt from its own RGB each time, so switching between opaque
                    // and alpha 125 never drifts the color.
                    _colorBackButton = _isMouseOn ? Color.FromArgb(
                        _colorBackButton.R,
                        _colorBackButton.G,
                        _colorBackButton.B) : Color.FromArgb(125,
                        _colorBackButton.R,
                        _colorBackButton.G,
                        _colorBackButton.B);

                    using (SolidBrush brush = new SolidBrush(_colorBackButton))
                        graphics.FillRectangle(brush, _rectangle);

                    using (Pen pen = new Pen(_colorShapeButton))
                        graphics.DrawRectangle(pen, _rectangle);

                    // Offset so the 8-pixel-wide triangle polygon is centered horizontally within
                    // the button rectangle.
                    Matrix matrix = new Matrix();
                    matrix.Translate(_rectangle.Left 
                        + ((_rectangle.Right - _rectangle.Left) - 8) / 2 + 1, 
                        (this.Height - 4) / 2);
                    graphics.Transform = matrix;
                    matrix.Dispose();

                    using (SolidBrush brush = new SolidBrush(_colorShapeButton))
                        graphics.FillPolygon(brush, _customizationButtonPolygon);
                }
            }
            else // Horizontal Scale ---
            {

                Bitmap bitmap = new Bitmap(this.Width, this.Height,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                BitmapData bitmapData = bitmap.LockBits(
                    new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);


                // Iteration runs from the right: x writes column Width − 1 − x with v = (Width −
                // x)/Width, so column c gets (c + 1)/Width. Example: Width 100 gives 0.01 at the
                // left edge and 1.0 at the right, so the start color is on the left.
                for (int x = 0; x < this.Width; x++)
                {
                    float v = (float)(this.Width - x) / (float)this.Width;
                    Color color = GetScaleColor(v, _colorGradient,
                                        _isExpScale,
                                        _expScaleFactor);

                    GraphicUtilities.DrawVerticalLine(bitmapData,
                        this.Width - 1 - x, 0, bitmapData.Height - 1,
                        color);
                }

                bitmap.UnlockBits(bitmapData);
                graphics.DrawImage(bitmap, new Point(0, 0));
                bitmap.Dispose();

                if (!_isExpScaleMouseOn && _isExpScaleChanging
                 && _showCutomizationButton)
                {
                    _colorBackButton = _isMouseOn ? Color.FromArgb(
                        _colorBackButton.R,
                        _colorBackButton.G,
                        _colorBackButton.B) : Color.FromArgb(125,
                        _colorBackButton.R,
                        _colorBackButton.G,
                        _colorBackButton.B);

                    using (SolidBrush brush = new SolidBrush(_colorBackButton))
                        graphics.FillRectangle(brush, _rectangle);

                    using (Pen pen = new Pen(_colorShapeButton))
                        graphics.DrawRectangle(pen, _rectangle);

                    // Centers the triangle in the left strip: Width 11 gives an x offset of 0 +
                    // (11 − 8)/2 + 1 = 2, and Height 231 gives a y offset of 113.
                    Matrix matrix = new Matrix();
                    matrix.Translate(_rectangle.Left
                        + ((_rectangle.Right - _rectangle.Left) - 8) / 2 + 1,
                        (this.Height - 4) / 2);
                    graphics.Transform = matrix;
                    matrix.Dispose();

                    using (SolidBrush brush = new SolidBrush(_colorShapeButton))
                        graphics.FillPolygon(brush, _customizationButtonPolygon);
                }
            }
        }
        #region -- Context-menu events



        /// <summary>
        /// The "Grayscale" item maps to WhiteBlack.
        /// </summary>
        private void gritScaleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ColorScale = ColorScales.WhiteBlack;
        }

        private void blackRedYellowWhiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ColorScale = ColorScales.BlackRedYellowWhite;
        }

        private void blueGreenYellowRedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ColorScale = ColorScales.BlueGreenYellowRed;
        }

        private void blueWhiteRedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ColorScale = ColorScales.BlueWhiteRed;
        }

        private void lightBlueVioletToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ColorScale = ColorScales.LightBlueViolet;
        }

        private void yellowAndRedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ColorScale = ColorScales.YellowRed;
        }

        private void greenandred_Click(object sender, EventArgs e)
        {
            ColorScale = ColorScales.GreenYellowRed;
        }
        /// <summary>
        /// Opens a modal dialog seeded with the current gradient; Cancel leaves everything
        /// unchanged.
        /// </summary>
        private void user_Click(object sender, EventArgs e)
        {
            using (CustomColorScaleForm csf = new CustomColorScaleForm())
            {
                csf.ColorGradient = _colorGradient;

                if (csf.ShowDialog(this.ParentForm) == DialogResult.OK)
                {
                    // The gradient is stored before ColorScale is set to Custom, because that
                    // setter keeps _colorGradient as is for Custom.
                    _colorGradient = csf.ColorGradient;
                    ColorScale = ColorScales.Custom;

                    this.Invalidate();
                    this.Update();

                    ColorScaleChangedEventArgs args = new ColorScaleChangedEventArgs(
                        new ColorDef(_colorGradient, _isExpScale, _expScaleFactor));
                    OnColorScaleChanged(args);
                }
            }
        }

        private void changeColorScaleContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The "Exp factor" submenu is usable only while the "Exp scale" item is checked.
            expScaleToolStripMenuItem.Enabled = changeScaleToolStripMenuItem.Checked;
            // Assigning Text raises TextChanged, which reparses it, saves the factor and raises
            // ColorScaleChanged.
            txtExpScaleValue.Text = _expScaleFactor.ToString();
        }

        /// <summary>
        /// Opening the menu makes the control raise MouseLeave, so this restores the button's
        /// highlighted state while the pointer is over the menu; the menu's MouseLeave is wired to
        /// the control's MouseLeave handler.
        /// </summary>
        private void changeColorScaleContextMenuStrip_MouseEnter(object sender, EventArgs e)
        {
            _isExpScaleChanging = true;
            _isMouseOn = true;
            this.Refresh();
        }

        #endregion
        /// <summary>
        /// A click inside the button strip, or a right-click anywhere, shows the menu just below
        /// the strip.
        /// </summary>
        private void ColorScaleRepresenter_MouseClick(object sender, MouseEventArgs e)
        {
            if (_rectangle.Contains(e.X, e.Y) || e.Button == MouseButtons.Right)
                changeColorScaleContextMenuStrip.Show(this,
                    _rectangle.Left,
                    _rectangle.Bottom);
        }

        /// <summary>
        /// Hovering the strip without dragging shows the default cursor and returns without raising
        /// the event. Otherwise, with exp scaling on, the cursor becomes a resize arrow, and during
        /// a drag the factor is round(delta/size·50) plus the factor at mouse-down, clamped to [1,
        /// 50] and saved. Example: horizontal Width 225, start factor 25, drag 45 px right adds 10,
        /// giving 35; drag 180 px left gives −15, clamped to 1. ColorScaleChanged is raised on
        /// every such move, dragging or not.
        /// </summary>
        private void ColorScaleRepresenter_MouseMove(object sender, MouseEventArgs e)
        {
            _isMouseOn = false;
            if (_rectangle.Contains(e.X, e.Y))
            {
                _isMouseOn = true;
                if (!_isExpScaleMouseOn)
                {
                    Cursor = Cursors.Default;
                    this.Refresh();
                    return;
                }
            }

            if (_isExpScale)
            {
                this.Cursor = _orientation == Orientation.Horizontal ?
                    Cursors.SizeWE : Cursors.SizeNS;
                if (_isExpScaleMouseOn)
                {
                    _expScaleFactor = _orientation == Orientation.Horizontal ?
                        ((double)(e.X - _clickPoint.X)) / this.Width * MAX_EXP_FACTOR :
                        ((double)(e.Y - _clickPoint.Y)) / this.Height * MAX_EXP_FACTOR;

                    _expScaleFactor = Math.Round(_expScaleFactor);
                    _expScaleFactor += _oldExpScaleFactor;

                    if (_expScaleFactor > MAX_EXP_FACTOR)
                        _expScaleFactor = MAX_EXP_FACTOR;
                    else if (_expScaleFactor < MIN_EXP_FACTOR)
                        _expScaleFactor = MIN_EXP_FACTOR;

                    // update user settings
                    UserSettings.Instance.rrdSettings.colorExpFactor = _expScaleFactor;
                }

                // raise event
                OnColorScaleChanged(
                    new ColorScaleChangedEventArgs(
                    new ColorDef(_colorGradient, _isExpScale, _expScaleFactor)));
            }

            this.Refresh();

        }

        private void ColorScaleRepresenter_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys flag names joined by ToString; this matches Ctrl+Alt+M and selects
            // BlackGreenWhite, a scale with no menu item of its own.
            if (e.KeyData.ToString() == "M, Control, Alt")
                ColorScale = ColorScales.BlackGreenWhite;
        }

        /// <summary>
        /// Lets OnPaint draw the button while the pointer is inside the control.
        /// </summary>
        private void ColorScaleRepresenter_MouseEnter(object sender, EventArgs e)
        {
            _isExpScaleChanging = true;
            this.Refresh();
        }

        /// <summary>
        /// Also handles the menu's MouseLeave, so the button hides once the pointer leaves both.
        /// </summary>
        private void ColorScaleRepresenter_MouseLeave(object sender, EventArgs e)
        {
            _isMouseOn = false;
            _isExpScaleChanging = false;
            this.Refresh();
        }

        /// <summary>
        /// Any mouse button starts a drag; the start point and factor are the baseline MouseMove
        /// uses.
        /// </summary>
        private void ColorScaleRepresenter_MouseDown(object sender, MouseEventArgs e)
        {
            _isExpScaleMouseOn = true;
            _clickPoint = e.Location;
            _oldExpScaleFactor = _expScaleFactor;
        }

        /// <summary>
        /// Ends the drag; the factor reached while dragging stays in effect.
        /// </summary>
        private void ColorScaleRepresenter_MouseUp(object sender, MouseEventArgs e)
        {
            _isExpScaleMouseOn = false;
        }


        #region --- Size Events ---
        /// <summary>
        /// The button rectangle depends on Width and Height, so it is recomputed on each resize.
        /// </summary>
        private void ColorScaleRepresenter_SizeChanged(object sender, EventArgs e)
        {
            btnExpScale();
        }
        #endregion

        /// <summary>
        /// Wired to the "Exp scale" item (changeScaleToolStripMenuItem), not to the "Exp factor"
        /// submenu its name suggests. It flips the check and _isExpScale together, saves the flag,
        /// repaints at once and raises ColorScaleChanged.
        /// </summary>
        private void expScaleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!changeScaleToolStripMenuItem.Checked)
            {

                changeScaleToolStripMenuItem.Checked = true;
                _isExpScale = true;
            }
            else
            {
                changeScaleToolStripMenuItem.Checked = false;
                _isExpScale = false;
            }

            // update user settings
            UserSettings.Instance.rrdSettings.isColorExp = _isExpScale;

            this.Invalidate();
            this.Update();

            ColorScaleChangedEventArgs args = new ColorScaleChangedEventArgs(
                        new ColorDef(_colorGradient, _isExpScale, _expScaleFactor));
            OnColorScaleChanged(args);
        }

        /// <summary>
        /// Suppresses every character except digits, Backspace and Enter; pasted text still reaches
        /// TextChanged, which rejects anything non-integer.
        /// </summary>
        private void txtExpScaleValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            // numbers and return and back allowed.
            if (!(char.IsDigit(e.KeyChar) || e.KeyChar == Convert.ToChar(Keys.Back) ||
                e.KeyChar == Convert.ToChar(Keys.Return)))
                e.Handled = true;
        }

        /// <summary>
        /// Non-integer text, including an empty box, is rolled back with Undo. An out-of-range
        /// integer is replaced with the bound, and that assignment re-enters this handler with the
        /// bound text before the outer call continues. Example: typing 70 sets the text to "50",
        /// and the factor becomes 50. The factor is saved and announced even when exp scaling is
        /// off.
        /// </summary>
        private void txtExpScaleValue_TextChanged(object sender, EventArgs e)
        {
            int value = 0;
            if (!int.TryParse(txtExpScaleValue.Text, out value))
            {
                this.txtExpScaleValue.Undo();
                return;
            }

            if (value > MAX_EXP_FACTOR)
                txtExpScaleValue.Text = MAX_EXP_FACTOR.ToString();
            else if (value < MIN_EXP_FACTOR)
                txtExpScaleValue.Text = MIN_EXP_FACTOR.ToString();

            _expScaleFactor = int.Parse(txtExpScaleValue.Text);

            // update user settings
            UserSettings.Instance.rrdSettings.colorExpFactor = _expScaleFactor;

            OnColorScaleChanged(
                new ColorScaleChangedEventArgs(
                    new ColorDef(_colorGradient, _isExpScale, _expScaleFactor)));

            this.Invalidate();
            this.Update();
        }

        #endregion
        #endregion

        #region --- Nested Types ---

        /// <summary>
        /// Arguments for ColorScaleChanged; the ColorDef is fixed at construction.
        /// </summary>
        public class ColorScaleChangedEventArgs : EventArgs
        {
            public ColorDef ColorDef { get; private set; }

            public ColorScaleChangedEventArgs(ColorDef colorDef)
            {
                this.ColorDef = colorDef;
            }
        }

        /// <summary>
        /// Snapshot of how values map to colors: gradient, exp flag and factor. The factor is
        /// clamped to [1, 50] on every assignment, including in the constructors.
        /// </summary>
        public class ColorDef
        {
            private double _expFactor;

            /// <summary>
            /// Hidden from the property grid and from designer serialization.
            /// </summary>
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Browsable(false)]
            public CybeNix.Common.ColorGradient ColorGradient { get; set; }

            public bool IsExp { get; set; }

            public double ExpFactor
            {
                get { return _expFactor; }
                set
                {
                    if (value < MIN_EXP_FACTOR)
                        _expFactor = MIN_EXP_FACTOR;
                    else if (value > MAX_EXP_FACTOR)
                        _expFactor = MAX_EXP_FACTOR;
                    else
                        _expFactor = value;
                }
            }

            /// <summary>
            /// Default gradient, linear mapping, factor 25.
            /// </summary>
            public ColorDef()
            {
                ColorGradient = CybeNix.Common.ColorGradient.DefaultGradient;
                IsExp = false;
                ExpFactor = DEFAULT_EXP_FACTOR;
            }

            public ColorDef(CybeNix.Common.ColorGradient colorGradient, bool isExp, double expFactor)
            {
                ColorGradient = colorGradient;
                IsExp = isExp;
                ExpFactor = expFactor;
            }

            /// <summary>
            /// A new instance on every read. It differs from the parameterless constructor:
            /// BlueGreenYellowRed, exp mapping on and factor 10.
            /// </summary>
            public static ColorDef Default
            {
                get
                {
                    return new ColorDef(CybeNix.Common.ColorGradient.BlueGreenYellowRed, true, 10.0);
                }
            }
        }

        #endregion
    }


}
