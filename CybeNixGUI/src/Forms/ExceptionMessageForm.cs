/*
 * Shows an exception dialog on top of BaseMessageForm whose title, icon and buttons follow a
 * ContinuationMode, and can email a report of the exception, optionally with a JPEG screenshot,
 * before the chosen button's action runs. A button click with the send box checked goes through
 * SendReport, which puts the form into a sending state and sends asynchronously; the button's
 * action is passed along and runs only when SMTP reports completion. The Abort mode's OK button
 * and the Exit button end the process after the base handler runs. In debug versions the static
 * Show methods skip this form and show a plain MessageBox with the exception's source, message and
 * stack trace.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using System.Text;
using System.Net.Mail;
using System.Net.Mime;
using System.Diagnostics;
using CybeNix.Common;

namespace CybeNix.GUI.Forms
{
    public class ExceptionMessageForm : BaseMessageForm
    {
        private System.ComponentModel.IContainer components;
        CheckBox chkIncludeScreenshot = new CheckBox();
        CheckBox chkSendError = new CheckBox();
        Panel panel2 = new Panel();
        ProgressBar progressBar = new ProgressBar();

        /// <summary>
        /// Null until the first report is sent; btnFirst_Click uses a non-null value to cancel a
        /// send in progress.
        /// </summary>
        SmtpClient smtpClient;
        string subject;
        /// <summary>
        /// May be null, in which case the screenshot checkbox is hidden and keeps its default
        /// unchecked state.
        /// </summary>
        Bitmap screenshot;
        Exception exception;
        /// <summary>
        /// Set once in the constructor; it picks the title, icon and buttons, and whether OK ends
        /// the process.
        /// </summary>
        ContinuationMode continuationMode;

        public ExceptionMessageForm(string shownMessageHeading, string shownMessageBody, string mailSubject, Exception ex, Bitmap screenshot, ContinuationMode continuationMode)
            : base(shownMessageHeading, shownMessageBody)
        {
            InitializeComponent();
            // Adds the send and screenshot controls into the base form's flpTopSubRight panel.
            InitializeSendingUI();

            this.subject = mailSubject;
            this.exception = ex;
            this.screenshot = screenshot;
            chkIncludeScreenshot.Visible = screenshot != null;
            this.continuationMode = continuationMode;

            // A value outside these three leaves the base form's default Text, Icon and Buttons.
            if (continuationMode == ContinuationMode.ContinueExecuting)
            {
                this.Text = "Error";
                this.Icon = BWMessageIcon.Exception;
                this.Buttons = BWMessageButtons.OK;
            }
            else if (continuationMode == ContinuationMode.Abort)
            {
                this.Text = "Fatal error";
                this.Icon = BWMessageIcon.FatalError;
                this.Buttons = BWMessageButtons.OK;
            }
            else if (continuationMode == ContinuationMode.UserChoice)
            {
                this.Text = "App Crash";
                this.Icon = BWMessageIcon.Exception;
                this.Buttons = BWMessageButtons.ContinueExit;
            }
        }

        private void InitializeSendingUI()
        {
            this.chkSendError.SuspendLayout();
            this.chkIncludeScreenshot.SuspendLayout();
            this.panel2.SuspendLayout();
            this.progressBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkIncludeScreenshot
            // 
            this.chkIncludeScreenshot.AutoSize = true;
            this.chkIncludeScreenshot.Location = new System.Drawing.Point(205, 7);
            this.chkIncludeScreenshot.Name = "chkIncludeScreenshot";
            this.chkIncludeScreenshot.Size = new System.Drawing.Size(118, 17);
            this.chkIncludeScreenshot.TabIndex = 8;
            this.chkIncludeScreenshot.Text = "Include Screenshot";
            this.chkIncludeScreenshot.UseVisualStyleBackColor = true;
            // 
            // chkSendError
            // 
            this.chkSendError.AutoSize = true;
            // Reporting is on by default, so OK, Continue and Exit all email a report unless the
            // user unchecks this.
            this.chkSendError.Checked = true;
            this.chkSendError.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSendError.Location = new System.Drawing.Point(7, 7);
            this.chkSendError.Name = "chkSendError";
            this.chkSendError.Size = new System.Drawing.Size(127, 17);
            this.chkSendError.TabIndex = 0;
            this.chkSendError.Text = "Report error to melreVan";
            this.chkSendError.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.AutoSize = true;
            this.panel2.Controls.Add(this.chkSendError);
            this.panel2.Controls.Add(this.chkIncludeScreenshot);
            this.panel2.Controls.Add(this.progressBar);
            this.panel2.Location = new System.Drawing.Point(3, 113);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(303, 100);
            this.panel2.TabIndex = 2;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(100, 7);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(100, 15);
            // Marquee style because the send gives no progress amount; the bar only shows that a
            // send is running.
            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 9;
            // Hidden until SendReport shows it in place of the two checkboxes.
            this.progressBar.Visible = false;

            this.flpTopSubRight.Controls.Add(panel2);
            this.chkSendError.ResumeLayout(true);
            this.chkIncludeScreenshot.ResumeLayout(true);
            this.panel2.ResumeLayout(true);
            this.progressBar.ResumeLayout(true);
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Dispatches on the clicked button's caption: "Continue" runs the base handler, "OK" runs
        /// it and then exits when the mode is Abort, and any other caption, such as the "Cancel
        /// Sending" set by SendReport, cancels the send in progress. With sending checked, the
        /// chosen handler is deferred until the send completes.
        /// </summary>
        protected override void btnFirst_Click(object sender, EventArgs e)
        {
            Action defaultHandler = () => base.btnFirst_Click(sender, e);
            Action abortHandler = () =>
            {
                base.btnFirst_Click(sender, e);
                // Only Abort ends the process here; ContinueExecuting's OK just closes the dialog
                // through the base handler.
                if (continuationMode == ContinuationMode.Abort) {
                    Environment.Exit(-1);
                }
            };
            Action btnHandler = null;
            if (((Button)sender).Text.StartsWith("Continue"))
            {
                btnHandler = defaultHandler;
                if (chkSendError.Checked)
                    SendReport(btnHandler);
                else
                    btnHandler();
            }
            else if (((Button)sender).Text.StartsWith("OK"))
            {
                btnHandler = abortHandler;
                if (chkSendError.Checked)
                    SendReport(btnHandler);
                else
                    btnHandler();
            }
            else 
            {
                //if sending then cancel send
                if (smtpClient != null)
                    smtpClient.SendAsyncCancel();
            }
        }

        /// <summary>
        /// Acts only on the Exit button of the Continue/Exit pair; other captions are ignored. Exit
        /// always ends the process with code -1, after the report is sent when that box is checked.
        /// </summary>
        protected override void btnSecond_Click(object sender, EventArgs e)
        {
            Action handler = () => {
                base.btnSecond_Click(sender, e);
                Environment.Exit(-1);
            };
            
            if (((Button)sender).Text.StartsWith("Exit"))
            {
                if (chkSendError.Checked)
                    SendReport(handler);
                else // user chose not to send error
                    handler();
            }
        }

        /// <summary>
        /// Switches the form into a sending state, builds a UTF-8 mail whose body is the
        /// exception's report string, and sends it asynchronously; onCompleted is the button's
        /// deferred action.
        /// </summary>
        private void SendReport(Action onCompleted)
        {
            progressBar.Visible = true;
            chkSendError.Visible = false;
            chkIncludeScreenshot.Visible = false;
            // With this caption the next click on the first button takes the cancel branch of
            // btnFirst_Click; hiding the second button keeps Exit from starting another send.
            btnFirst.Text = "Cancel Sending";
            btnSecond.Visible = false;

            smtpClient = new SmtpClient("smtp.gmail.com", 587);
            smtpClient.EnableSsl = true;
            // Timeout is in milliseconds, so 30000 is 30 seconds.
            smtpClient.Timeout = 30000;
            smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtpClient.UseDefaultCredentials = false;
            smtpClient.Credentials = new NetworkCredential("error.sender@mail.example", "<SMTP_PASSWORD>"); 

            MailMessage message = new MailMessage("error.sender@mail.example", "error.reports@reports.example");
            message.Subject = string.IsNullOrEmpty(subject) ? "CybeNix crash info" : subject;
            message.SubjectEncoding = System.Text.Encoding.UTF8;
            message.Body = exception.ToReportString();
            message.BodyEncoding = System.Text.Encoding.UTF8;

            System.IO.MemoryStream stm = null;
            if (chkIncludeScreenshot.Checked)
            {
                stm = new System.IO.MemoryStream();
                // The stream stays open while the attachment reads it during the send; it is
                // rewound to position 0 so the attachment starts at the first byte.
                screenshot.Save(stm, System.Drawing.Imaging.ImageFormat.Jpeg);
                stm.Position = 0;
                message.Attachments.Add(new Attachment(stm, "screenshot.jpg"));
            }

            smtpClient.SendAsync(message, null);
            // The handler releases the screenshot stream and then runs the deferred button action,
            // so closing the dialog waits until the send finishes.
            smtpClient.SendCompleted += (s, args) => { if (stm != null) stm.Dispose(); onCompleted(); };
        }

        /// <summary>
        /// Shows this message form using the supplied parameters.
        /// In debug versions a generic Windows MessageBox is used instead to show exception details.
        /// </summary>
        /// <param name="ex">Specifies the exception to report.</param>
        public static DialogResult Show(string shownMessageHeading, string shownMessageBody, string mailSubject, Exception ex, Bitmap screenshot = null, ContinuationMode continuationMode = ContinuationMode.ContinueExecuting)
        {
            // The debug path never builds the form, so mailSubject, screenshot and
            // continuationMode are unused there.
            if (BWApp.IsDebugVersion) 
                return MessageBox.Show(
                    "APPLICATION CRASHED FOR THE FOLLOWING REASON" + Environment.NewLine + Environment.NewLine +
                    "------------------------------------------------------" + Environment.NewLine +
                    ex.Source + ": " + ex.Message + "." + Environment.NewLine +
                    Environment.NewLine + ex.StackTrace);

            // Shown modally with no owner set, so Windows chooses where the form appears.
            return new ExceptionMessageForm(shownMessageHeading, shownMessageBody, mailSubject, ex, screenshot, continuationMode).ShowDialog();
        }

        /// <summary>
        /// Shows this message form using the supplied parameters, centered on the supplied owner.
        /// In debug versions a generic Windows MessageBox is used instead to show exception details.
        /// </summary>
        /// <param name="owner">Specifies the owner of this dialog box.</param>
        /// <param name="ex">Specifies the exception to report.</param>
        public static DialogResult Show(Form owner, string shownMessageHeading, string shownMessageBody, string mailSubject, Exception ex, Bitmap screenshot, ContinuationMode continuationMode)
        {
            if (BWApp.IsDebugVersion)
                return MessageBox.Show(
                    "APPLICATION CRASHED FOR THE FOLLOWING REASON" + Environment.NewLine + Environment.NewLine +
                    "------------------------------------------------------" + Environment.NewLine +
                    ex.Source + ": " + ex.Message + "." + Environment.NewLine + Environment.NewLine + ex.StackTrace);

            var f = new ExceptionMessageForm(shownMessageHeading, shownMessageBody, mailSubject, ex, screenshot, continuationMode);
            f.Owner = owner;
            // CenterParent centres on the Owner assigned just above.
            f.StartPosition = FormStartPosition.CenterParent;

            return f.ShowDialog();
        }

        /// <summary>
        /// Releases the designer components container, if one was created, before the base form's
        /// own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.pnlTop.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.pnlTopSubLeft.SuspendLayout();
            this.SuspendLayout();
            // 
            // AppCrashMessageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(390, 140);
            this.Name = "AppCrashMessageForm";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.pnlTopSubLeft.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// ContinueExecuting shows an OK button that just closes, Abort shows an OK button that
        /// ends the process, and UserChoice shows Continue and Exit.
        /// </summary>
        public enum ContinuationMode
        {
            ContinueExecuting,
            Abort,
            UserChoice
        }
    }
}
