/*
 * Base message dialog whose constructors fill in the heading, body, icon and buttons through
 * protected properties, each of which stores the choice and reshapes the designer-built controls.
 * Buttons come either from a BWMessageButtons preset or from a pipe-separated string of up to
 * three captions. A click on any button records its caption as the text result and, when the
 * caption names a DialogResult member, sets DialogResult as well; a modal form then hides itself.
 * DialogAdvancedResult packages both results for callers, and heading size changes move the icon
 * vertically.
 */
using System;
using System.Windows.Forms;
using CybeNix.Common;

namespace CybeNix.GUI.Forms
{
    public partial class BaseMessageForm : Form
    {
        /// <summary>
        /// Last value given to Icon; until Icon is set it holds the enum's default value.
        /// </summary>
        private BWMessageIcon messageIcon;
        private BWMessageButtons buttons;
        /// <summary>
        /// Caption string, set from InfoAttribute by Buttons or taken directly by ButtonsText.
        /// </summary>
        private string buttonsText;

        /// <summary>
        /// Only builds the controls; derived forms that use this constructor must set the
        /// properties themselves afterwards.
        /// </summary>
        protected BaseMessageForm()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// The title is the name of BWMessageIcon.Info, with the Info icon and a single OK button.
        /// </summary>
        protected BaseMessageForm(string messageHeading, string messageBody)
            : this(BWMessageIcon.Info.ToString(), messageHeading, messageBody, BWMessageIcon.Info, BWMessageButtons.OK)
        {
        }

        protected BaseMessageForm(string title, string messageHeading, string messageBody, BWMessageIcon icon, BWMessageButtons buttons)
            : this()
        {
            Text = title;
            MessageHeading = messageHeading;
            MessageBody = messageBody;
            Icon = icon;
            Buttons = buttons;
        }

        /// <summary>
        /// Same as the constructor above, except that the buttons come from a caption string
        /// instead of a preset.
        /// </summary>
        protected BaseMessageForm(string title, string messageHeading, string messageBody, BWMessageIcon icon, string buttons)
            : this()
        {
            Text = title;
            MessageHeading = messageHeading;
            MessageBody = messageBody;
            Icon = icon;
            ButtonsText = buttons;
        }

        #region Properties
        protected string MessageHeading
        {
            get
            {
                return btxtMessageHeading.Text;
            }
            set
            {
                // An empty value hides the box but leaves the designer placeholder "Heading" in
                // Text, so the getter still returns it; a later non-empty value sets Text but does
                // not make the box visible again.
                if (string.IsNullOrEmpty(value))
                {
                    btxtMessageHeading.Visible = false;
                }
                else
                {
                    btxtMessageHeading.Text = value;
                }
            }
        }

        protected string MessageBody
        {
            get
            {
                return btxtMessageBody.Text;
            }
            set
            {
                // Same rule as MessageHeading: empty hides the box and leaves the "Body"
                // placeholder in Text.
                if (string.IsNullOrEmpty(value))
                {
                    btxtMessageBody.Visible = false;
                }
                else
                {
                    btxtMessageBody.Text = value;
                }
            }
        }

        protected BWMessageIcon Icon
        {
            get
            {
                return messageIcon;
            }
            set
            {
                // The panel is made visible first so that each known icon shows; None and unknown
                // values hide the whole left panel.
                pnlTopSubLeft.Visible = true;
                messageIcon = value;
                switch (messageIcon)
                {
                    case BWMessageIcon.Info:
                        pictureBox.Image = Properties.Resources.Information;
                        break;
                    case BWMessageIcon.Warning:
                        pictureBox.Image = Properties.Resources.Warning;
                        break;
                    case BWMessageIcon.Exception:
                        pictureBox.Image = Properties.Resources.Exception;
                        break;
                    case BWMessageIcon.FatalError:
                        pictureBox.Image = Properties.Resources.Error;
                        break;
                    case BWMessageIcon.None:
                    default:
                        pnlTopSubLeft.Visible = false;
                        break;
                }

            }
        }

        protected BWMessageButtons Buttons
        {
            get
            {
                return buttons;
            }
            set
            {
                buttons = value;
                buttonsText = InfoAttribute.GetText(buttons);
                switch (buttons)
                {
                    case BWMessageButtons.YesNo:
                        btnFirst.Text = "Yes";
                        btnSecond.Text = "No";
                        btnSecond.Visible = true;
                        btnThird.Visible = false;
                        // Two-button presets give focus to the second button, which is the No,
                        // Cancel or Exit choice.
                        btnSecond.Select();
                        break;
                    case BWMessageButtons.SendCancel:
                        btnFirst.Text = "Send";
                        btnSecond.Text = "Cancel";
                        btnSecond.Visible = true;
                        btnThird.Visible = false;
                        btnSecond.Select();
                        break;
                    case BWMessageButtons.ContinueExit:
                        btnFirst.Text = "Continue";
                        btnSecond.Text = "Exit";
                        btnSecond.Visible = true;
                        btnThird.Visible = false;
                        btnSecond.Select();
                        break;
                    case BWMessageButtons.ContinueCancel:
                        btnFirst.Text = "Continue";
                        btnSecond.Text = "Cancel";
                        btnSecond.Visible = true;
                        btnThird.Visible = false;
                        btnSecond.Select();
                        break;
                    case BWMessageButtons.OK:
                    default:
                        btnFirst.Text = "OK";
                        btnSecond.Visible = false;
                        btnThird.Visible = false;
                        btnFirst.Select();
                        break;
                }

            }
        }

        protected string ButtonsText
        {
            get
            {
                return buttonsText;
            }
            set
            {
                buttonsText = value;

                // If the string names a BWMessageButtons member, Buttons reports that member;
                // otherwise it reports -1, which matches no preset. The Buttons setter is not run
                // either way, so the captions always come from the split string.
                if (!Enum.TryParse(value, out buttons))
                {
                    buttons = (BWMessageButtons)(-1);
                }

                // The value must not be null, because Split is called on it. For example,
                // "Retry|Ignore|Abort" gives btnFirst "Retry", btnSecond "Ignore" and btnThird
                // "Abort", shown left to right. Any segment after the third is ignored.
                var buttonsStr = buttonsText.Split('|');
                btnFirst.Text = buttonsStr[0];
                // Both extra buttons are hidden on every set, so a shorter string also hides
                // buttons left visible by an earlier set.
                btnSecond.Visible = false;
                btnThird.Visible = false;
                btnFirst.Select();

                if (buttonsStr.Length > 1)
                {
                    btnSecond.Text = buttonsStr[1];
                    btnSecond.Visible = true;
                }

                if (buttonsStr.Length > 2)
                {
                    btnThird.Text = buttonsStr[2];
                    btnThird.Visible = true;
                }
            }

        }

        private string dialogTextResult;
        protected string DialogTextResult
        {
            get
            {
                return dialogTextResult;
            }
            private set
            {
                dialogTextResult = value;
            }
        }

        /// <summary>
        /// PromptNextTime is never set here, so it stays false unless an override sets it.
        /// </summary>
        protected virtual DialogAdvResult DialogAdvancedResult
        {
            get
            {
                return new DialogAdvResult(DialogResult, DialogTextResult);
            }
        }
        #endregion

        #region Events

        protected virtual void btnFirst_Click(object sender, EventArgs e)
        {
            AssignDialogResult((Button)sender);
        }

        protected virtual void btnSecond_Click(object sender, EventArgs e)
        {
            AssignDialogResult((Button)sender);
        }

        protected void btnThird_Click(object sender, EventArgs e)
        {
            AssignDialogResult((Button)sender);
        }

        private void AssignDialogResult(Button button)
        {
            DialogResult dr;
            // The parse ignores case, so "Yes", "no" or "Cancel" map to DialogResult members.
            // "Send" and "Continue" do not parse, so DialogResult keeps its previous value and
            // callers must read DialogTextResult instead.
            if (Enum.TryParse(button.Text, true, out dr))
            {
                DialogResult = dr;
            }

            // The text result is recorded for every button, whether or not the parse succeeded.
            DialogTextResult = button.Text;

            if (Modal)
            {
                Hide();
            }
        }

        /// <summary>
        /// Centres the icon in the space above the body text, with 12 as the lowest Top it may
        /// take. With the designer sizes, body Top 61 and icon height 49 give (61 - 49) / 2 = 6,
        /// which is raised to 12.
        /// </summary>
        private void pnlHeading_SizeChanged(object sender, EventArgs e)
        {
            if (pnlTopSubLeft.Visible)
            {
                pictureBox.Top = (btxtMessageBody.Top - pictureBox.Height) / 2;
                if (pictureBox.Top < 12)
                {
                    pictureBox.Top = 12;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
