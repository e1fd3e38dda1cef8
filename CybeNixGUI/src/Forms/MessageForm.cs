/*
 * Shows a modal message dialog built on BaseMessageForm, adding a "Do not show again" checkbox
 * along the bottom. The constructors all chain into the two six-argument constructors, which pass
 * the text, icon and buttons to the base form, build the checkbox and set whether it is visible.
 * The static Show overloads create a form, optionally set an owner and centre on it, then block in
 * ShowDialog. Overloads taking askForRetainingUserChoice return DialogAdvancedResult, read after
 * the dialog closes. The ShowInvoke overloads run the matching Show on the owner's UI thread when
 * called from another thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using CybeNix.Common;

namespace CybeNix.GUI.Forms
{
	public class MessageForm : BaseMessageForm
	{
		#region Control Variables

		/// <summary>
		/// Placed inside pnlBottonSubLeft by InitializeComponent and read by DialogAdvancedResult
		/// once the dialog has closed.
		/// </summary>
		protected System.Windows.Forms.CheckBox chkRetainChoice;

		/// <summary>
		/// Holds the askForRetainingUserChoice flag given to the six-argument constructors.
		/// </summary>
		private bool mbCheckBoxVisible;
		
		/// <summary>
		/// Dispose checks this for null before disposing it.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#endregion

        #region Properties

        /// <summary>
        /// Declared with new, so it hides the base property: a caller holding a BaseMessageForm
        /// reference gets the base result without the checkbox applied.
        /// </summary>
        public new DialogAdvResult DialogAdvancedResult
        {
            get 
			{
                DialogAdvResult result = base.DialogAdvancedResult;

                // Inverts the checkbox: ticking "Do not show again" gives PromptNextTime false. A
                // hidden checkbox stays unchecked, so PromptNextTime is true.
                result.PromptNextTime = !this.chkRetainChoice.Checked;

                return result;
            }
		}
        #endregion

        #region Construtors

        /// <summary>
        /// Leaves the heading null and takes the Info icon and OK button from the two-string
        /// constructor.
        /// </summary>
        public MessageForm(string messageBody)
            : this(null, messageBody)
        {
        }

        public MessageForm(string messageHeading, string messageBody)
            : this(messageHeading,
            messageBody,
            BWMessageIcon.Info,
            BWMessageButtons.OK)
        {
        }

        /// <summary>
        /// Same as the four-argument constructor with a null heading; buttons default to OK.
        /// </summary>
        public MessageForm(string messageBody, 
			BWMessageIcon icon,
			BWMessageButtons buttons = BWMessageButtons.OK)
            : this(null,
            messageBody,
            icon,
            buttons)
        {

        }

        /// <summary>
        /// Passes an empty title and no checkbox.
        /// </summary>
        public MessageForm(string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			BWMessageButtons buttons)
            : this("",
            messageHeading,
            messageBody,
            icon,
            buttons,
            false)
        {
            // Runs after the chained constructor, so the icon's enum name replaces the window
            // text; for example, Info gives the caption "Info". With None, the text stays as the
            // base form set it.
            if (icon != BWMessageIcon.None)
            {
                Text = icon.ToString();
            }

        }

        /// <summary>
        /// Base constructor runs first, so the inherited panels and pictureBox exist before
        /// InitializeComponent adjusts them.
        /// </summary>
        public MessageForm(string title,
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			BWMessageButtons buttons,
			bool askForRetainingUserChoice)
            : base(title,
			messageHeading,
			messageBody,
            icon,
            buttons)
        {
            // Must precede the next lines, because chkRetainChoice is created here and would
            // otherwise be null.
            InitializeComponent();

            mbCheckBoxVisible = askForRetainingUserChoice;

            this.chkRetainChoice.Visible = askForRetainingUserChoice;

        }

        /// <summary>
        /// Same as the constructor above, except that the buttons are given as a string and handed
        /// to the base form's string overload.
        /// </summary>
        public MessageForm(string title,
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			string buttons,
			bool askForRetainingUserChoice)
            : base(title,
			messageHeading,
			messageBody,
            icon,
            buttons)
        {
            InitializeComponent();

            mbCheckBoxVisible = askForRetainingUserChoice;
            this.chkRetainChoice.Visible = askForRetainingUserChoice;

        }

		#endregion

		#region Show Methods

		/// <summary>
		/// No owner is set, so the default start position applies.
		/// </summary>
		public static DialogResult Show(string messageBody)
		{
			return new MessageForm(messageBody).ShowDialog();
		}

		public static DialogResult Show(Form owner, 
			string messageBody)
		{
			MessageForm formMessage = new MessageForm(messageBody);

			formMessage.Owner = owner;

			// CenterParent only has an effect because Owner was set just before.
			formMessage.StartPosition = FormStartPosition.CenterParent;

			return formMessage.ShowDialog();
		}

		/// <summary>
		/// Owner must not be null, since InvokeRequired is read from it directly.
		/// </summary>
		public static DialogResult ShowInvoke(Form owner,
			string messageBody)
		{
			// The placeholder is overwritten on both branches unless the call throws.
			DialogResult dialogResult = DialogResult.None;

			if (owner.InvokeRequired)
			{
				// Control.Invoke is synchronous, so the delegate has finished and assigned
				// dialogResult before Invoke returns.
				owner.Invoke(
					new MethodInvoker(delegate
					{
						dialogResult = MessageForm.Show(owner, messageBody);
					}));
			}
			else
			{
				
				dialogResult = Show(owner, messageBody);
			}

			return dialogResult;
		}

		public static DialogResult Show(string messageHeading, 
			string messageBody)
		{
			return new MessageForm(messageHeading, messageBody).ShowDialog();
		}

		public static DialogResult Show(Form owner,
			string messageHeading,
			string messageBody)
		{
			MessageForm formMessage = new MessageForm(messageHeading, messageBody);

			formMessage.Owner = owner;

			formMessage.StartPosition = FormStartPosition.CenterParent;

			return formMessage.ShowDialog();
		}

		/// <summary>
		/// Same thread marshalling as the body-only ShowInvoke, for heading and body.
		/// </summary>
		public static DialogResult ShowInvoke(Form owner,
			string messageHeading,
			string messageBody)
		{
			DialogResult dialogResult = DialogResult.None;

			if (owner.InvokeRequired)
			{
				owner.Invoke(
					new MethodInvoker(delegate
					{
						dialogResult = MessageForm.Show(owner, messageHeading, messageBody);
					}));
			}
			else
			{
				
				dialogResult = Show(owner, messageHeading, messageBody);
			}

			return dialogResult;
		}

		public static DialogResult Show(string messageBody, 
			BWMessageIcon icon,
			BWMessageButtons buttons)
		{
			return new MessageForm(messageBody, icon, buttons).ShowDialog();
		}

		public static DialogResult Show(Form owner,
			string messageBody,
			BWMessageIcon icon,
			BWMessageButtons buttons)
		{
			MessageForm formMessage = new MessageForm(messageBody, icon, buttons);

			formMessage.Owner = owner;

			formMessage.StartPosition = FormStartPosition.CenterParent;

			return formMessage.ShowDialog();
		}

		/// <summary>
		/// Same thread marshalling, forwarding the icon and buttons as well.
		/// </summary>
		public static DialogResult ShowInvoke(Form owner,
			string messageBody,
			BWMessageIcon icon,
			BWMessageButtons buttons)
		{
			DialogResult dialogResult = DialogResult.None;

			if (owner.InvokeRequired)
			{
				owner.Invoke(
					new MethodInvoker(delegate
					{
						dialogResult = MessageForm.Show(owner, messageBody, icon, buttons);
					}));
			}
			else
			{

				dialogResult = Show(owner, messageBody, icon, buttons);
			}

			return dialogResult;
		}

		public static DialogResult Show(string messageHeading, 
			string messageBody,
			 BWMessageIcon icon,
			BWMessageButtons buttons)
		{
			return new MessageForm(messageHeading, messageBody, icon, buttons).ShowDialog();
		}

		public static DialogResult Show(Form owner, 
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			BWMessageButtons buttons)
		{
			MessageForm formMessage = new MessageForm(messageHeading, messageBody, icon, buttons);

			formMessage.Owner = owner;

			formMessage.StartPosition = FormStartPosition.CenterParent;

			return formMessage.ShowDialog();
		}

		/// <summary>
		/// Same thread marshalling, for heading, body, icon and buttons.
		/// </summary>
		public static DialogResult ShowInvoke(Form owner,
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			BWMessageButtons buttons)
		{
			DialogResult dialogResult = DialogResult.None;

			if (owner.InvokeRequired)
			{
				owner.Invoke(
					new MethodInvoker(delegate
					{
						dialogResult = MessageForm.Show(owner, messageHeading, messageBody, icon, buttons);
					}));
			}
			else
			{

				dialogResult = Show(owner, messageHeading, messageBody, icon, buttons);
			}

			return dialogResult;
		}

		/// <summary>
		/// This goes straight to the six-argument constructor, so the given title is kept and the
		/// icon name does not replace it.
		/// </summary>
		public static DialogResult Show(string title, 
			string messageHeading,
			string messageBody, 
			BWMessageIcon icon,
			BWMessageButtons buttons)
		{
			return new MessageForm(title, 
				messageHeading, 
				messageBody, 
				icon, 
				buttons, 
				false).ShowDialog();
		}

		public static DialogResult Show(Form owner,
			string title,
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			BWMessageButtons buttons)
		{
			MessageForm formMessage = new MessageForm(title, 
				messageHeading, 
				messageBody, 
				icon, 
				buttons, 
				false);

			formMessage.Owner = owner;

			formMessage.StartPosition = FormStartPosition.CenterParent;

			return formMessage.ShowDialog();
		}

		/// <summary>
		/// Same thread marshalling, with an explicit title and no checkbox.
		/// </summary>
		public static DialogResult ShowInvoke(Form owner,
			string title,
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			BWMessageButtons buttons)
		{
			DialogResult dialogResult = DialogResult.None;

			if (owner.InvokeRequired)
			{
				owner.Invoke(
					new MethodInvoker(delegate
					{
						dialogResult = MessageForm.Show(owner, title, messageHeading, messageBody, icon, buttons);
					}));
			}
			else
			{

				dialogResult = Show(owner, title, messageHeading, messageBody, icon, buttons);
			}

			return dialogResult;
		}

        public static DialogAdvResult Show(string title,
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			BWMessageButtons buttons,
			bool askForRetainingUserChoice)
        {
            MessageForm formMessage = new MessageForm(title,
				messageHeading,
				messageBody,
				icon,
				buttons,
				askForRetainingUserChoice);

            // The DialogResult is ignored here; the caller gets the advanced result built from the
            // base value and the checkbox.
            formMessage.ShowDialog();

            // Closing a modal form does not dispose it, so the checkbox state is still readable at
            // this point.
            return formMessage.DialogAdvancedResult;
        }

        public static DialogAdvResult Show(Form owner,
			string title,
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			BWMessageButtons buttons,
			bool askForRetainingUserChoice)
        {
            MessageForm formMessage = new MessageForm(title,
				messageHeading,
				messageBody,
				icon,
				buttons,
				askForRetainingUserChoice);

            formMessage.Owner = owner;
            formMessage.StartPosition = FormStartPosition.CenterParent;
            // Blocks until the user closes the dialog, then the result is read below.
            formMessage.ShowDialog();

            return formMessage.DialogAdvancedResult;
        }

		public static DialogAdvResult ShowInvoke(Form owner,
			string title,
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			BWMessageButtons buttons,
			bool askForRetainingUserChoice)
		{
			// Starts as null because DialogAdvResult is a reference type; either branch replaces
			// it unless the call throws.
			DialogAdvResult dialogResult = null;

			if (owner.InvokeRequired)
			{
				owner.Invoke(
					new MethodInvoker(delegate
					{
						// Runs on the owner's thread; because Invoke waits, the captured variable
						// holds the result before the method returns.
						dialogResult = MessageForm.Show(owner, title, messageHeading, messageBody, icon, buttons, askForRetainingUserChoice);
					}));
			}
			else
			{

				dialogResult = Show(owner, title, messageHeading, messageBody, icon, buttons, askForRetainingUserChoice);
			}

			return dialogResult;
		}

        /// <summary>
        /// Same flow as the enum-button overload above, with the buttons given as a string.
        /// </summary>
        public static DialogAdvResult Show(string title,
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			string buttons,
			bool askForRetainingUserChoice)
        {
            MessageForm formMessage = new MessageForm(title,
				messageHeading,
				messageBody,
				icon,
				buttons,
				askForRetainingUserChoice);

            // Waits for the dialog to close before the checkbox is read.
            formMessage.ShowDialog();
            
            return formMessage.DialogAdvancedResult;
        }

        public static DialogAdvResult Show(Form owner,
			string title,
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			string buttons,
			bool askForRetainingUserChoice)
        {
            MessageForm formMessage = new MessageForm(title,
				messageHeading,
				messageBody,
				icon,
				buttons,
				askForRetainingUserChoice);

            formMessage.Owner = owner;
            formMessage.StartPosition = FormStartPosition.CenterParent;
            formMessage.ShowDialog();

            return formMessage.DialogAdvancedResult;
        }

		/// <summary>
		/// Same marshalling as the enum-button ShowInvoke, using the string-button Show.
		/// </summary>
		public static DialogAdvResult ShowInvoke(Form owner,
			string title,
			string messageHeading,
			string messageBody,
			BWMessageIcon icon,
			string buttons,
			bool askForRetainingUserChoice)
		{
			DialogAdvResult dialogResult = null;

			if (owner.InvokeRequired)
			{
				owner.Invoke(
					new MethodInvoker(delegate
					{
						dialogResult = MessageForm.Show(owner, title, messageHeading, messageBody, icon, buttons, askForRetainingUserChoice);
					}));
			}
			else
			{

				dialogResult = Show(owner, title, messageHeading, messageBody, icon, buttons, askForRetainingUserChoice);
			}

			return dialogResult;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit Dispose call releases the components container; the base form's
			// cleanup runs in both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		

		/// <summary>
		/// Resizes the inherited pictureBox and panels and adds the checkbox to the bottom-left
		/// panel. The Suspend/Resume layout pairs stop the panels from laying out repeatedly while
		/// their sizes change.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkRetainChoice = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.pnlTop.SuspendLayout();
			this.pnlBottom.SuspendLayout();
			this.pnlTopSubLeft.SuspendLayout();
			this.pnlBottonSubLeft.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.Size = new System.Drawing.Size(53, 50);
			// 
			// pnlTop
			// 
			this.pnlTop.Size = new System.Drawing.Size(401, 93);
			// 
			// pnlBottom
			// 
			this.pnlBottom.Size = new System.Drawing.Size(401, 30);
			// 
			// pnlTopSubLeft
			// 
			this.pnlTopSubLeft.Size = new System.Drawing.Size(63, 93);
			// 
			// pnlBottonSubLeft
			// 
			this.pnlBottonSubLeft.Controls.Add(this.chkRetainChoice);
			this.pnlBottonSubLeft.Size = new System.Drawing.Size(218, 30);
			// 
			// chkRetainChoice
			// 
			this.chkRetainChoice.AutoSize = true;
			this.chkRetainChoice.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(63)), ((System.Byte)(63)), ((System.Byte)(63)));
			this.chkRetainChoice.Location = new System.Drawing.Point(13, 7);
			this.chkRetainChoice.Name = "chkRetainChoice";
			this.chkRetainChoice.Size = new System.Drawing.Size(115, 17);
			this.chkRetainChoice.TabIndex = 0;
			this.chkRetainChoice.Text = "Do not show again";
			this.chkRetainChoice.UseVisualStyleBackColor = true;
			// 
			// MessageForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(401, 123);
			this.Name = "MessageForm";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.pnlTop.ResumeLayout(false);
			this.pnlTop.PerformLayout();
			this.pnlBottom.ResumeLayout(false);
			this.pnlBottom.PerformLayout();
			this.pnlTopSubLeft.ResumeLayout(false);
			this.pnlBottonSubLeft.ResumeLayout(false);
			this.pnlBottonSubLeft.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
