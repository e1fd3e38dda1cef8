/*
 * Wraps a borderless TextBox in a UserControl so the control can draw its own one-pixel border in
 * BorderColor and place the text box at the top, middle or bottom of its area. Most properties
 * pass straight through to the inner text box. With Multiline on, each text change measures the
 * text and resizes the text box to fit, and also the control when AutoSize is set. That resize
 * feeds back through SizeChanged and OnResize into Align, which repositions the text box. Text
 * changes are re-raised through the control's own TextChanged event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace CybeNix.GUI.UserControls
{
    public class BWTextBox : UserControl
    {
        /// <summary>
        /// This is only read in the multiline path of textBox_TextChanged. The override never calls
        /// base, so the base class's automatic sizing is not engaged.
        /// </summary>
        bool autoSize = false;
        ContentAlignment textAlign = ContentAlignment.TopLeft;
        /// <summary>
        /// This is the backing delegate for the TextChanged event declared below. It is null while
        /// nobody has subscribed.
        /// </summary>
        EventHandler textChanged;
        /// <summary>
        /// The default is Transparent, so the border drawn in OnPaintBackground stays invisible
        /// until a color is set.
        /// </summary>
        Color borderColor = Color.Transparent;

        #region Public properties

        /// <summary>The text associated with the control.</summary>
        [Browsable(true)]
        [Description("The text associated with the control.")]
        [Category("Appearance")]
        public string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        /// <summary>Indicates if lines are automatically word-wrapped for multiline edit controls.</summary>
        [Browsable(true)]
        [Description("Indicates if lines are automatically word-wrapped for multiline edit controls.")]
        [Category("Behavior")]
        public bool WordWrap
        {
            get { return textBox.WordWrap; }
            set { textBox.WordWrap = value; }
        }

        /// <summary>Indicates whether text in the text box is read-only.</summary>
        [Browsable(true)]
        [Description("Indicates whether text in the text box is read-only.")]
        [Category("Behavior")]
        public bool ReadOnly
        {
            get { return textBox.ReadOnly; }
            set { textBox.ReadOnly = value; }
        }

        /// <summary>Controls whether the text of the edit control can span more than one line.</summary>
        [Browsable(true)]
        [Description("Controls whether the text of the edit control can span more than one line.")]
        [Category("Behavior")]
        public bool Multiline
        {
            get { return textBox.Multiline; }
            set { textBox.Multiline = value; }
        }

        /// <summary>The lines of text in a multi-line edit.</summary>
        [Browsable(true)]
        [Description("The lines of text in a multi-line edit.")]
        [Category("Appearance")]
        public string[] Lines
        {
            get { return textBox.Lines; }
            set { textBox.Lines = value; }
        }

        /// <summary>
        /// Align runs at once, so the change shows without waiting for a resize.
        /// </summary>
        [Browsable(true)]
        [Description("Determines the position of the text within the box.")]
        [Category("Appearance")]
        public ContentAlignment TextAlign
        {
            get { return this.textAlign; }
            set { textAlign = value; Align(); }
        }

        [Browsable(true)]
        [Description("Specifies whether the control will automatically size itself to fit its content.")]
        [Category("Appearance")]
        public override bool AutoSize
        {
            get { return autoSize; }
            set { autoSize = value; }
        }

        /// <summary>
        /// The color is stored on the inner text box only, and the designer's SystemColors.Window
        /// assignment lands there too. The control's own surface is painted in the parent's color
        /// instead.
        /// </summary>
        [Browsable(true)]
        [Description("Defines the background color of the control.")]
        [Category("Appearance")]
        public override Color BackColor
        {
            get { return textBox.BackColor; }
            set { textBox.BackColor = value; }
        }

        /// <summary>
        /// Refresh makes OnPaintBackground redraw the border in the new color.
        /// </summary>
        [Browsable(true)]
        [Description("Defines the color of the control border.")]
        [Category("Appearance")]
        public Color BorderColor
        {
            get { return borderColor; }
            set { this.borderColor = value; this.Refresh(); }
        }

        #endregion

        #region Event

        /// <summary>
        /// Occurs when the text property value changes.
        /// </summary>
        [Browsable(true), Description("Occurs when the text property value changes.")]
        [Category("Action")]
        public event EventHandler TextChanged
        {
            // Handlers are added to the private delegate that textBox_TextChanged invokes, not to
            // the base control's event.
            add { textChanged += value; }
            remove { textChanged -= value; }
        }

        #endregion

        #region Constructor

        public BWTextBox()
        {
            InitializeComponent();
            this.Margin = new Padding(0);
            textBox.BackColor = this.BackColor;
            textBox.TextChanged += textBox_TextChanged;
            textBox.SizeChanged += textBox_SizeChanged;
            this.ForeColorChanged += BWTextBox_ForeColorChanged;
        }

        #endregion

        #region Event

        /// <summary>
        /// Left and width follow the horizontal padding. For example, ClientSize.Width 120 with
        /// padding 3 on each side gives Left 3 and Width 114. Top padding is unused here, because
        /// Align sets Top.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // Resize the text box when the control changes:
            textBox.Left = Padding.Left;
            textBox.Width = ClientSize.Width - Padding.Left - Padding.Right;
            Align();

            base.OnResize(e);
        }

        //realign the text box when its size changes
        private void textBox_SizeChanged(object sender, EventArgs e)
        {
            this.Align();
        }

        //change ForeColor of Textbox when ForeColor is changed
        private void BWTextBox_ForeColorChanged(object sender, EventArgs e)
        {
            this.textBox.ForeColor = this.ForeColor;
        }

        /// <summary>
        /// Only a multiline box is resized. The text is measured at the current width with
        /// unlimited height and word breaking, and the non-client height is added back. The new
        /// height raises SizeChanged, which re-aligns the box. Single-line text just raises the
        /// event.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)//sets controls height based on contents of it
        {
            Size Size;
            if (this.textBox.Multiline)
            {
                int w = this.textBox.Width;
                int h = int.MaxValue;
                Size = new Size(w, h);
                Padding Padding = this.Padding;
                int ph = Padding.Top + Padding.Bottom;

                int th = this.textBox.Height;
                Size csize = this.textBox.ClientSize;
                // This is the difference between the outer and client heights, added back so the
                // client area fits the measured text.
                int ch = th - csize.Height;
                Size = TextRenderer.MeasureText(this.textBox.Text, this.textBox.Font,
                                                  Size, TextFormatFlags.WordBreak);

                this.textBox.Height = Size.Height + ch;
                // For example, measured height 39, ch 0 and padding 2 top and bottom give a text
                // box of 39 and, with autoSize, a control of 43.
                if (this.autoSize) this.Height = this.textBox.Height + ph;
            }

            // Raise the event:
            if (textChanged != null)
            {
                // The sender is the wrapper, not the inner TextBox.
                textChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets Top from the vertical part of the alignment and TextAlign from the horizontal part.
        /// With Height 40 and a text box of 13, Middle gives Top 13 (27/2 truncated) and Bottom
        /// gives 27. A taller text box makes Top negative, e.g. Height 10 with Middle gives -1.
        /// </summary>
        private void Align()
        {
            switch (this.textAlign)
            {
                // Align horizontally left:
                case ContentAlignment.TopLeft:
                    textBox.Top = 0;
                    textBox.TextAlign = HorizontalAlignment.Left;
                    break;
                case ContentAlignment.MiddleLeft:
                    textBox.Top = (Height - textBox.Height) / 2;
                    textBox.TextAlign = HorizontalAlignment.Left;
                    break;
                case ContentAlignment.BottomLeft:
                    textBox.Top = Height - textBox.Height;
                    textBox.TextAlign = HorizontalAlignment.Left;
                    break;

                // Align horizontally right:
                case ContentAlignment.TopRight:
                    textBox.Top = 0;
                    textBox.TextAlign = HorizontalAlignment.Right;
                    break;
                case ContentAlignment.MiddleRight:
                    textBox.Top = (Height - textBox.Height) / 2;
                    textBox.TextAlign = HorizontalAlignment.Right;
                    break;
                case ContentAlignment.BottomRight:
                    textBox.Top = Height - textBox.Height;
                    textBox.TextAlign = HorizontalAlignment.Right;
                    break;
                // Align horizontally center:
                case ContentAlignment.TopCenter:
                    textBox.Top = 0;
                    textBox.TextAlign = HorizontalAlignment.Center;
                    break;
                case ContentAlignment.MiddleCenter:
                    textBox.Top = (Height - textBox.Height) / 2;
                    textBox.TextAlign = HorizontalAlignment.Center;
                    break;
                case ContentAlignment.BottomCenter:
                    textBox.Top = Height - textBox.Height;
                    textBox.TextAlign = HorizontalAlignment.Center;
                    break;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The fill uses the parent's back color because BackColor belongs to the text box, so
            // Parent must be set at paint time.
            e.Graphics.FillRectangle(new SolidBrush(this.Parent.BackColor), e.ClipRectangle);     
            // The rectangle starts one pixel left of and above the text box. DrawRectangle spans
            // width+1 pixels, so it ends one pixel past the right and bottom edges and frames the
            // box exactly.
            e.Graphics.DrawRectangle(new Pen(borderColor), textBox.Left - 1, textBox.Top - 1, textBox.Width + 1, textBox.Height + 1);
        }

        #endregion

        #region Design Code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {            
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);            
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox.Location = new System.Drawing.Point(16, 64);
            this.textBox.Name = "textBox";
            this.textBox.Size = new System.Drawing.Size(100, 13);
            this.textBox.TabIndex = 0;
            // 
            // BWTextBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.textBox);
            this.Name = "BWTextBox";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// This inner control holds the text, and every pass-through property reads and writes it.
        /// </summary>
        private System.Windows.Forms.TextBox textBox;

        #endregion
    }
}
