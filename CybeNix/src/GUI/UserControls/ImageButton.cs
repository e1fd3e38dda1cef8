using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;

using CybeNix.GUI;

namespace CybeNix.GUI.UserControls
{
	/// <summary>
	/// Toggle button drawn entirely from the assigned images. Its look depends on Checked, on
	/// whether the mouse is pressed and on whether it hovers.
	/// </summary>
	public class ImageButton : UserControl
	{
		/// <summary>
		/// pressed is true only between mouse down and up, so the down image shows while pressing
		/// even an unchecked button.
		/// </summary>
		bool checked_ = false, hasMouse = false, pressed = false;
		/// <summary>
		/// With both true the button toggles. With AutoUncheck false a click can check it but never
		/// uncheck it.
		/// </summary>
		bool autoCheck=true, autoUncheck=true;
		Image up, down, overUp, overDown;
		private ToolTip tip;
		private System.ComponentModel.IContainer components;

		public ImageButton()
		{
			InitializeComponent();
			// Images are drawn at their own size from the top-left corner, not scaled to this
			// size.
			this.Size = new Size(20, 20);
			tip = new ToolTip();
			// Delays in milliseconds: half a second before showing, 0.2 s between tips, hidden
			// after 5 s.
			tip.InitialDelay = 500;
			tip.ReshowDelay = 200;
			tip.AutoPopDelay = 5000;
		}

		[Category("Behaviour"), Description("Causes the button to automatically change its state to checked when clicked."), Browsable(true)]
		public bool AutoCheck {
			get {
				return autoCheck;
			}
			set {
				autoCheck = value;
			}
		}

		[Category("Behaviour"), Description("Causes the button to automatically change its state to unchecked when clicked."), Browsable(true)]
		public bool AutoUncheck {
			get {
				return autoUncheck;
			}
			set {
				autoUncheck = value;
			}
		}

		/// <summary>
		/// Indicates whether the component is in the checked state.
		/// </summary>
		[Category("Behaviour"), Description("Indicates whether the component is in the checked state."), Browsable(true)]
		public bool Checked {
			get {
				return checked_;
			}
			set {
				// Assigning the current value does nothing, so CheckedChanged fires only on a real
				// change.
				if(checked_ != value)
				{
					checked_ = value;
					Invalidate();
					OnCheckedChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The image displayed when the button is up (unchecked state).
		/// </summary>
		[Category("Appearance"), Description("The image displayed when the button is up (unchecked state)."), Browsable(true)]
		public Image ImageUp {
			get {
				return up;
			}
			set {
				up = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The image displayed when the button is down (checked state).
		/// </summary>
		[Category("Appearance"), Description("The image displayed when the button is down (checked state)."), Browsable(true)]
		public Image ImageDown {
			get {
				return down;
			}
			set {
				down = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The image to eventually display over the existing button image when the mouse is over the button and the button is up.
		/// </summary>
		[Category("Appearance"), Description("The image to eventually display over the existing button image when the mouse is over the button and the button is up."), Browsable(true)]
		public Image ImageOverUp {
			get {
				return overUp;
			}
			set {
				overUp = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The image to eventually display over the existing button image when the mouse is over the button and the button is down.
		/// </summary>
		[Category("Appearance"), Description("The image to eventually display over the existing button image when the mouse is over the button and the button is down."), Browsable(true)]
		public Image ImageOverDown {
			get {
				return overDown;
			}
			set {
				overDown = value;
				Invalidate();
			}
		}


		/// <summary>
		/// The text to diplay when the mouse stays over the button.
		/// </summary>
		[Category("Behaviour"), Description("The text to diplay when the mouse stays over the button."), Browsable(true)]
		public string ToolTipText {
			get {
				return tip.GetToolTip(this);
			}
			set {
				tip.SetToolTip(this, value);
			}
		}

		/// <summary>
		/// Raised when the Checked value of the button changes.
		/// </summary>
		static readonly object EVENT_CHECKEDCHANGED = new object();
		/// <summary>
		/// Handlers live in the control's Events list under a static key instead of a delegate
		/// field.
		/// </summary>
		public event EventHandler CheckedChanged {
			add {
				Events.AddHandler(EVENT_CHECKEDCHANGED, value);
			}
			remove {
				Events.RemoveHandler(EVENT_CHECKEDCHANGED, value);
			}
		}

		/// <summary>
		/// Raises the CheckedChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected void OnCheckedChanged(EventArgs e) {
			EventHandler eh = (EventHandler) Events[EVENT_CHECKEDCHANGED];
			// The entry is null when nobody has subscribed.
			if(eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Standard override, deals with Enabled/Disabled painting states.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnEnabledChanged(EventArgs e)
		{
			Invalidate();
			base.OnEnabledChanged (e);
		}

		/// <summary>
		/// Provides custom mouse state handling code for the control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			pressed = true;
			Invalidate();
			base.OnMouseDown (e);
		}

		/// <summary>
		/// Provides custom mouse state handling code for the control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			pressed = false;
			Invalidate();
			base.OnMouseUp (e);
		}

		/// <summary>
		/// Provides custom mouse state handling code for the control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClick(EventArgs e)
		{
			// If the button is not checked and auto-check is true, check
			if(!checked_ && autoCheck)
				Checked = true;
			// If the button is checked and auto-unchect is true, uncheck
			else if(checked_ && autoUncheck)
				Checked = false;

			// Checked is updated before base.OnClick, so CheckedChanged fires first and Click
			// handlers already see the new state.
			base.OnClick (e);
		}

		/// <summary>
		/// Provides custom mouse state handling code for the control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseEnter(EventArgs e)
		{
			hasMouse = true;
			// No hand cursor when checked with AutoUncheck off, because a click would then change
			// nothing.
			if(Enabled && (!checked_ || autoUncheck))
				Cursor = Cursors.Hand;
			Invalidate();

			base.OnMouseEnter (e);
		}

		/// <summary>
		/// Provides custom mouse state handling code for the control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeave(EventArgs e)
		{
			hasMouse = false;
			// Reset unconditionally, since OnMouseEnter may have set the hand cursor.
			Cursor = Cursors.Default;
			Invalidate();

			base.OnMouseLeave (e);
		}

		// <summary>
		/// Rendering routine, draws the button manually.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			Image component;

			// Pressing shows the down image before the click actually checks the button.
			if(checked_ || pressed)
				component = down;
			else
				component = up;

			// With no image for the current state, a red "?" is drawn near the centre instead.
			if(component != null)
			{
				// A disabled button draws its image through ToBWAttributes and ignores hover and
				// press.
				if(Enabled)
				{
					// Without hover the image is drawn plainly. Hover lightens an unchecked image
					// or darkens a checked one, then draws the matching overlay on top.
					if(!hasMouse)
										e.Graphics.DrawImage(component, new Rectangle(0, 0, component.Width, component.Height));
					else if(checked_)
					{
						// A checked button that cannot be unchecked gets no hover feedback.
						if(!autoUncheck)
												e.Graphics.DrawImage(component, new Rectangle(0, 0, component.Width, component.Height), 0, 0, component.Width, component.Height, GraphicsUnit.Pixel);
						else
						{
													e.Graphics.DrawImage(component, new Rectangle(0, 0, component.Width, component.Height), 0, 0, component.Width, component.Height, GraphicsUnit.Pixel, GuiUtilities.ToDarkerImageAttributes);
													if(overDown != null)
																	e.Graphics.DrawImage(overDown, new Rectangle(0, 0, overDown.Width, overDown.Height));
						}
					}
					else
					{
						// While pressed, the hover lightening and overlay are dropped so the press
						// is visible.
						if(pressed)
												e.Graphics.DrawImage(component, new Rectangle(0, 0, component.Width, component.Height), 0, 0, component.Width, component.Height, GraphicsUnit.Pixel);
						else
						{
													e.Graphics.DrawImage(component, new Rectangle(0, 0, component.Width, component.Height), 0, 0, component.Width, component.Height, GraphicsUnit.Pixel, GuiUtilities.ToLighterImageAttributes);
													if(overUp != null)
																	e.Graphics.DrawImage(overUp, new Rectangle(0, 0, overUp.Width, overUp.Height), 0, 0, component.Width, component.Height, GraphicsUnit.Pixel);
						}
					}
				}
				else
					e.Graphics.DrawImage(component, new Rectangle(0, 0, component.Width, component.Height), 0, 0, component.Width, component.Height, GraphicsUnit.Pixel, GuiUtilities.ToBWAttributes);
			}
			else
				e.Graphics.DrawString("?", new Font(new FontFamily(GenericFontFamilies.SansSerif), 12, FontStyle.Bold), new SolidBrush(Color.Red), new PointF(this.Width/2-10, this.Height/2-10));
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
