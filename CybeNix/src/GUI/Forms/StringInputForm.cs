/*
 * Prompts for one line of text in a modal dialog. The constructor fills and selects the starting
 * text and sets the state of OK, and each text change checks that state again. Callers read
 * NewString after ShowDialog returns OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// Asks for one line of text. OK is enabled only while the text is not blank, and NewString
    /// holds the trimmed text.
    /// </summary>
    public class StringInputForm : Form
    {
        #region Fields

        private TextBox inputTextBox;
        private Button okButton;
        private Button cancelButton;

        #endregion

        #region Constructors

        public StringInputForm(string title)
            : this(title, "")
        {
        }

        public StringInputForm(string title, string initialString)
        {
            InitializeComponent();
            Text = title;
            // A null initial text shows an empty box.
            inputTextBox.Text = initialString ?? "";
            // Selected so that typing replaces the initial text.
            inputTextBox.SelectAll();
            // Needed because leaving an empty box empty does not raise TextChanged, so OK would
            // otherwise stay enabled.
            UpdateOkButton();
        }

        #endregion

        #region Properties

        public string NewString
        {
            // Leading and trailing spaces are never returned; "  a  " yields "a".
            get { return inputTextBox.Text.Trim(); }
        }

        #endregion

        #region Methods

        private void UpdateOkButton()
        {
            // Whitespace-only text trims to length 0, so "   " disables OK.
            okButton.Enabled = NewString.Length != 0;
        }

        private void inputTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateOkButton();
        }

        /// <summary>
        /// OK and Cancel close the dialog through their DialogResult, and AcceptButton and
        /// CancelButton bind them to Enter and Escape.
        /// </summary>
        private void InitializeComponent()
        {
            inputTextBox = new TextBox();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // inputTextBox
            // 
            inputTextBox.Location = new Point(12, 12);
            inputTextBox.Name = "inputTextBox";
            inputTextBox.Size = new Size(280, 20);
            inputTextBox.TabIndex = 0;
            inputTextBox.TextChanged += inputTextBox_TextChanged;
            // 
            // okButton
            // 
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(136, 42);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 1;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(217, 42);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // StringInputForm
            // 
            AcceptButton = okButton;
            CancelButton = cancelButton;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(304, 77);
            Controls.Add(inputTextBox);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "StringInputForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
