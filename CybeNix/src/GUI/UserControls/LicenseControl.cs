/*
 * Edits a code of up to 24 characters split across six four-character text boxes, with dash labels
 * between them. The nested TextBox subclass catches the paste message and raises an event instead
 * of pasting. The control accepts that text only if every character is numeric, then spreads it
 * over the boxes through the License setter. Key handlers block non-digit typing, and focus moves
 * on when a box reaches four characters. Boxes are zero-padded on leave, and every handler finds
 * its box through the shared textBoxes array.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CybeNix.GUI.UserControls
{
	public class LicenseControl : UserControl
	{
		private class PasteAwareTextBox : TextBox
		{
			private const int WM_PASTE = 770;

			public event PasteAwareTextBox.PasteEventHandler Pasted;

			/// <summary>
			/// Paste messages never reach base.WndProc, so the box never inserts clipboard text
			/// itself. If the clipboard has no text or no handler is attached, the paste does
			/// nothing.
			/// </summary>
			protected override void WndProc(ref Message m)
			{
				if (m.Msg == WM_PASTE)
				{
					string text = Clipboard.GetText();
					if (text.Length != 0 && this.Pasted != null)
					{
						this.Pasted(this, new PasteAwareTextBox.PasteEventArgs(text));
					}
				}
				else
				{
					base.WndProc(ref m);
				}
			}

			public PasteAwareTextBox()
			{
			}

			public class PasteEventArgs : EventArgs
			{
				private string pastedText;

				public string PastedText
				{
					get
					{
						return this.pastedText;
					}
					private set
					{
						this.pastedText = value;
					}
				}

				public PasteEventArgs(string text)
				{
					this.PastedText = text;
				}
			}

			public delegate void PasteEventHandler(object sender, PasteAwareTextBox.PasteEventArgs e);
		}

		/// <summary>
		/// Set by KeyDown on Ctrl+V so that the following KeyPress skips digit filtering once.
		/// </summary>
		private bool pasteFlag;

		private PasteAwareTextBox[] textBoxes;

		private IContainer components;

		private PasteAwareTextBox textBox1;

		private PasteAwareTextBox textBox2;

		private Label label1;

		private Label label2;

		private PasteAwareTextBox textBox3;

		private Label label3;

		private PasteAwareTextBox textBox4;

		private Label label4;

		private PasteAwareTextBox textBox5;

		private Label label5;

		private PasteAwareTextBox textBox6;

		/// <summary>
		/// One flag per box, indexed like textBoxes. It is true once that box has had its text
		/// selected since gaining focus, and Leave clears it.
		/// </summary>
		private bool[] curetFlags = new bool[6];

		public string License
		{
			get
			{
				// Box texts are joined as they stand, with no padding here; Leave is what pads
				// short boxes.
				return this.textBox1.Text + this.textBox2.Text + this.textBox3.Text + this.textBox4.Text + this.textBox5.Text + this.textBox6.Text;
			}
			set
			{
				if (value.Length > 24)
				{
					value = value.Substring(0, 24);
				}
				// Every box is first reset to zeros, so boxes past the end of the value keep
				// "0000".
				this.textBox1.Text = (this.textBox2.Text = (this.textBox3.Text = (this.textBox4.Text = (this.textBox5.Text = (this.textBox6.Text = "0000")))));
				int num = 0;
				int num2 = 0;
				// The value is cut into four-character chunks in box order. For example
				// "1234567890" gives "1234", "5678" and then a short "90" in the third box, with
				// the rest left at "0000".
				for (int i = 0; i < value.Length; i += num)
				{
					num = value.Length - i;
					if (num > 4)
					{
						num = 4;
					}
					else if (num == 0)
					{
						return;
					}
					this.textBoxes[num2++].Text = value.Substring(i, num);
				}
			}
		}

		/// <summary>
		/// The getter reads only the first box, and the setter applies the value to all six.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return this.textBox1.ReadOnly;
			}
			set
			{
				PasteAwareTextBox[] array = this.textBoxes;
				for (int i = 0; i < array.Length; i++)
				{
					PasteAwareTextBox textBox = array[i];
					textBox.ReadOnly = value;
				}
			}
		}

		public LicenseControl()
		{
			this.InitializeComponent();
			// This runs after InitializeComponent, because the box fields are null before it. Its
			// order sets the indices that getNumer and License rely on.
			this.textBoxes = new LicenseControl.PasteAwareTextBox[]
			{
				this.textBox1,
				this.textBox2,
				this.textBox3,
				this.textBox4,
				this.textBox5,
				this.textBox6
			};
			this.textBoxes[0].Pasted += new LicenseControl.PasteAwareTextBox.PasteEventHandler(this.t_Paste);
			this.textBoxes[1].Pasted += new LicenseControl.PasteAwareTextBox.PasteEventHandler(this.t_Paste);
			this.textBoxes[2].Pasted += new LicenseControl.PasteAwareTextBox.PasteEventHandler(this.t_Paste);
			this.textBoxes[3].Pasted += new LicenseControl.PasteAwareTextBox.PasteEventHandler(this.t_Paste);
			this.textBoxes[4].Pasted += new LicenseControl.PasteAwareTextBox.PasteEventHandler(this.t_Paste);
			this.textBoxes[5].Pasted += new LicenseControl.PasteAwareTextBox.PasteEventHandler(this.t_Paste);
		}

		/// <summary>
		/// One non-numeric character rejects the whole paste. An accepted paste replaces the entire
		/// code, whichever box received it.
		/// </summary>
		private void t_Paste(object sender, LicenseControl.PasteAwareTextBox.PasteEventArgs e)
		{
			for (int i = 0; i < e.PastedText.Length; i++)
			{
				bool flag = !char.IsNumber(e.PastedText, i);
				if (flag)
				{
					return;
				}
			}
			this.License = e.PastedText;
		}

		private void textboxes_KeyPress(object sender, KeyPressEventArgs e)
		{
            if (this.pasteFlag)
            {
                this.pasteFlag = false;
            }
            else
            {
                int num;
                // Only backspace and characters that int.TryParse reads as a number, meaning
                // single digits, pass.
                e.Handled = (e.KeyChar != '\b' && !int.TryParse(e.KeyChar.ToString(), out num));
            }
		}

		private void textboxes_KeyDown(object sender, KeyEventArgs e)
		{
			Keys modifiers = e.Modifiers;
			// Modifiers must be exactly Control, so Ctrl+Shift+V does not set the flag.
			if (modifiers == Keys.Control && e.KeyCode == Keys.V)
			{
				this.pasteFlag = true;
			}
		}

		private void textboxes_TextChanged(object sender, EventArgs e)
		{
			TextBox textBox = (TextBox)sender;
			// textBox6 has no next box, so filling it leaves focus where it is.
			if (textBox.Text.Length == 4)
			{
				if (textBox.Name == "textBox1")
				{
					this.textBox2.Focus();
					return;
				}
				if (textBox.Name == "textBox2")
				{
					this.textBox3.Focus();
					return;
				}
				if (textBox.Name == "textBox3")
				{
					this.textBox4.Focus();
					return;
				}
				if (textBox.Name == "textBox4")
				{
					this.textBox5.Focus();
					return;
				}
				if (textBox.Name == "textBox5")
				{
					this.textBox6.Focus();
					return;
				}
			}
		}

		private void textboxes_Entered(object sender, EventArgs e)
		{
			int numer = this.getNumer((TextBox)sender);
			// Selecting all on entry happens only without a mouse button down, such as when
			// tabbing in. A click is handled by MouseUp instead.
			if (Control.MouseButtons == MouseButtons.None)
			{
				this.textBoxes[numer].SelectAll();
				this.curetFlags[numer] = true;
			}
		}

		private void textboxes_MouseUp(object sender, MouseEventArgs e)
		{
			int numer = this.getNumer((TextBox)sender);
			// The first click into a box selects everything, unless the user dragged a selection.
			// Later clicks place the caret normally until Leave resets the flag.
			if (!this.curetFlags[numer] && this.textBoxes[numer].SelectionLength == 0)
			{
				this.curetFlags[numer] = true;
				this.textBoxes[numer].SelectAll();
			}
		}

		private void textboxes_Leave(object sender, EventArgs e)
		{
			int numer = this.getNumer((TextBox)sender);
			this.curetFlags[numer] = false;
			// Pads on the right to four characters, so "12" becomes "1200" and an empty box
			// becomes "0000".
			if (this.textBoxes[numer].Text.Length < 4)
			{
				int num = 4 - this.textBoxes[numer].Text.Length;
				if (num == 1)
				{
					this.textBoxes[numer].Text += "0";
					return;
				}
				if (num == 2)
				{
					this.textBoxes[numer].Text += "00";
					return;
				}
				if (num == 3)
				{
					this.textBoxes[numer].Text += "000";
					return;
				}
				this.textBoxes[numer].Text += "0000";
			}
		}

		/// <summary>
		/// Matches by reference and returns -1 for a box not in textBoxes. Callers index the arrays
		/// with the result directly.
		/// </summary>
		private int getNumer(TextBox tb)
		{
			for (int i = 0; i < this.textBoxes.Length; i++)
			{
				PasteAwareTextBox pasteAwareTextBox = this.textBoxes[i];
				TextBox textBox = tb;
				if ((object)pasteAwareTextBox == (object)textBox)
				{
					return i;
				}
			}
			return -1;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Places six 30-pixel boxes 42 pixels apart with dash labels in the gaps. Every box is
		/// wired to the same handlers, which tell boxes apart by sender.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox1 = new LicenseControl.PasteAwareTextBox();
			this.textBox2 = new LicenseControl.PasteAwareTextBox();
			this.label1 = new Label();
			this.label2 = new Label();
			this.textBox3 = new LicenseControl.PasteAwareTextBox();
			this.label3 = new Label();
			this.textBox4 = new LicenseControl.PasteAwareTextBox();
			this.label4 = new Label();
			this.textBox5 = new LicenseControl.PasteAwareTextBox();
			this.label5 = new Label();
			this.textBox6 = new LicenseControl.PasteAwareTextBox();
			this.SuspendLayout();
			this.textBox1.Location = new Point(0, 0);
			this.textBox1.MaxLength = 4;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new Size(30, 20);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "0000";
			this.textBox1.TextChanged += new EventHandler(this.textboxes_TextChanged);
			this.textBox1.Enter += new EventHandler(this.textboxes_Entered);
			this.textBox1.KeyDown += new KeyEventHandler(this.textboxes_KeyDown);
			this.textBox1.KeyPress += new KeyPressEventHandler(this.textboxes_KeyPress);
			this.textBox1.Leave += new EventHandler(this.textboxes_Leave);
			this.textBox1.MouseUp += new MouseEventHandler(this.textboxes_MouseUp);
			this.textBox2.Location = new Point(42, 0);
			this.textBox2.MaxLength = 4;
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new Size(30, 20);
			this.textBox2.TabIndex = 1;
			this.textBox2.Text = "000000";
			this.textBox2.TextChanged += new EventHandler(this.textboxes_TextChanged);
			this.textBox2.Enter += new EventHandler(this.textboxes_Entered);
			this.textBox2.KeyDown += new KeyEventHandler(this.textboxes_KeyDown);
			this.textBox2.KeyPress += new KeyPressEventHandler(this.textboxes_KeyPress);
			this.textBox2.Leave += new EventHandler(this.textboxes_Leave);
			this.textBox2.MouseUp += new MouseEventHandler(this.textboxes_MouseUp);
			this.label1.AutoSize = true;
			this.label1.Location = new Point(31, 3);
			this.label1.Name = "label1";
			this.label1.Size = new Size(10, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "-";
			this.label2.AutoSize = true;
			this.label2.Location = new Point(73, 3);
			this.label2.Name = "label2";
			this.label2.Size = new Size(10, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "-";
			this.textBox3.Location = new Point(84, 0);
			this.textBox3.MaxLength = 4;
			this.textBox3.Name = "textBox3";
			this.textBox3.Size = new Size(30, 20);
			this.textBox3.TabIndex = 3;
			this.textBox3.Text = "000000";
			this.textBox3.TextChanged += new EventHandler(this.textboxes_TextChanged);
			this.textBox3.Enter += new EventHandler(this.textboxes_Entered);
			this.textBox3.KeyDown += new KeyEventHandler(this.textboxes_KeyDown);
			this.textBox3.KeyPress += new KeyPressEventHandler(this.textboxes_KeyPress);
			this.textBox3.Leave += new EventHandler(this.textboxes_Leave);
			this.textBox3.MouseUp += new MouseEventHandler(this.textboxes_MouseUp);
			this.label3.AutoSize = true;
			this.label3.Location = new Point(115, 3);
			this.label3.Name = "label3";
			this.label3.Size = new Size(10, 13);
			this.label3.TabIndex = 6;
			this.label3.Text = "-";
			this.textBox4.Location = new Point(126, 0);
			this.textBox4.MaxLength = 4;
			this.textBox4.Name = "textBox4";
			this.textBox4.Size = new Size(30, 20);
			this.textBox4.TabIndex = 5;
			this.textBox4.Text = "000000";
			this.textBox4.TextChanged += new EventHandler(this.textboxes_TextChanged);
			this.textBox4.Enter += new EventHandler(this.textboxes_Entered);
			this.textBox4.KeyDown += new KeyEventHandler(this.textboxes_KeyDown);
			this.textBox4.KeyPress += new KeyPressEventHandler(this.textboxes_KeyPress);
			this.textBox4.Leave += new EventHandler(this.textboxes_Leave);
			this.textBox4.MouseUp += new MouseEventHandler(this.textboxes_MouseUp);
			this.label4.AutoSize = true;
			this.label4.Location = new Point(157, 3);
			this.label4.Name = "label4";
			this.label4.Size = new Size(10, 13);
			this.label4.TabIndex = 8;
			this.label4.Text = "-";
			this.textBox5.Location = new Point(168, 0);
			this.textBox5.MaxLength = 4;
			this.textBox5.Name = "textBox5";
			this.textBox5.Size = new Size(30, 20);
			this.textBox5.TabIndex = 7;
			this.textBox5.Text = "000000";
			this.textBox5.TextChanged += new EventHandler(this.textboxes_TextChanged);
			this.textBox5.Enter += new EventHandler(this.textboxes_Entered);
			this.textBox5.KeyDown += new KeyEventHandler(this.textboxes_KeyDown);
			this.textBox5.KeyPress += new KeyPressEventHandler(this.textboxes_KeyPress);
			this.textBox5.Leave += new EventHandler(this.textboxes_Leave);
			this.textBox5.MouseUp += new MouseEventHandler(this.textboxes_MouseUp);
			this.label5.AutoSize = true;
			this.label5.Location = new Point(199, 3);
			this.label5.Name = "label5";
			this.label5.Size = new Size(10, 13);
			this.label5.TabIndex = 10;
			this.label5.Text = "-";
			this.textBox6.Location = new Point(210, 0);
			this.textBox6.MaxLength = 4;
			this.textBox6.Name = "textBox6";
			this.textBox6.Size = new Size(30, 20);
			this.textBox6.TabIndex = 9;
			this.textBox6.Text = "000000";
			this.textBox6.TextChanged += new EventHandler(this.textboxes_TextChanged);
			this.textBox6.Enter += new EventHandler(this.textboxes_Entered);
			this.textBox6.KeyDown += new KeyEventHandler(this.textboxes_KeyDown);
			this.textBox6.KeyPress += new KeyPressEventHandler(this.textboxes_KeyPress);
			this.textBox6.Leave += new EventHandler(this.textboxes_Leave);
			this.textBox6.MouseUp += new MouseEventHandler(this.textboxes_MouseUp);
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.label5);
			this.Controls.Add(this.textBox6);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBox5);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBox4);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBox3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.textBox1);
			this.Name = "LicenseControl";
			this.Size = new Size(241, 20);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
