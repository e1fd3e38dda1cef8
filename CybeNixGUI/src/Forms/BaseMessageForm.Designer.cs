using CybeNix.Common;
using CybeNix.GUI.Properties;
using CybeNix.GUI.UserControls;
using System.Windows.Forms;
namespace CybeNix.GUI.Forms
{
    partial class BaseMessageForm
    {
        private System.ComponentModel.IContainer components = null;

        #region Designer generated code
        private void InitializeComponent()
        {
            pictureBox = new System.Windows.Forms.PictureBox();
            btnFirst = new System.Windows.Forms.Button();
            btnSecond = new System.Windows.Forms.Button();
            pnlTop = new System.Windows.Forms.Panel();
            flpTopSubRight = new System.Windows.Forms.FlowLayoutPanel();
            btxtMessageHeading = new BWTextBox();
            btxtMessageBody = new BWTextBox();
            pnlTopSubLeft = new System.Windows.Forms.Panel();
            pnlBottom = new System.Windows.Forms.Panel();
            pnlBottonSubLeft = new System.Windows.Forms.Panel();
            flpBottomSubRight = new System.Windows.Forms.FlowLayoutPanel();
            btnThird = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
            pnlTop.SuspendLayout();
            flpTopSubRight.SuspendLayout();
            pnlTopSubLeft.SuspendLayout();
            pnlBottom.SuspendLayout();
            flpBottomSubRight.SuspendLayout();
            SuspendLayout();
            // 
            // pictureBox
            // 
            pictureBox.Image = Resources.Warning;
            pictureBox.Location = new System.Drawing.Point(7, 12);
            pictureBox.Name = "pictureBox";
            pictureBox.Size = new System.Drawing.Size(55, 49);
            pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            pictureBox.TabIndex = 1;
            pictureBox.TabStop = false;
            // 
            // btnFirst
            // 
            btnFirst.Anchor = AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.None;
            btnFirst.AutoSize = true;
            btnFirst.Location = new System.Drawing.Point(3, 3);
            btnFirst.Name = "btnFirst";
            btnFirst.Size = new System.Drawing.Size(55, 23);
            btnFirst.TabIndex = 0;
            btnFirst.Text = "Yes";
            btnFirst.UseVisualStyleBackColor = true;
            btnFirst.Click += btnFirst_Click;
            // 
            // btnSecond
            // 
            btnSecond.Anchor = AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.None;
            btnSecond.AutoSize = true;
            btnSecond.Location = new System.Drawing.Point(64, 3);
            btnSecond.Name = "btnSecond";
            btnSecond.Size = new System.Drawing.Size(55, 23);
            btnSecond.TabIndex = 1;
            btnSecond.Text = "No";
            btnSecond.UseVisualStyleBackColor = true;
            btnSecond.Click += btnSecond_Click;
            // 
            // pnlTop
            // 
            pnlTop.AutoSize = true;
            pnlTop.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            pnlTop.BackColor = System.Drawing.SystemColors.Window;
            pnlTop.Controls.Add(flpTopSubRight);
            pnlTop.Controls.Add(pnlTopSubLeft);
            pnlTop.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlTop.Location = new System.Drawing.Point(0, 0);
            pnlTop.Name = "pnlTop";
            pnlTop.Size = new System.Drawing.Size(392, 167);
            pnlTop.TabIndex = 6;
            // 
            // flpTopSubRight
            // 
            flpTopSubRight.AutoSize = true;
            flpTopSubRight.Controls.Add(btxtMessageHeading);
            flpTopSubRight.Controls.Add(btxtMessageBody);
            flpTopSubRight.Dock = System.Windows.Forms.DockStyle.Fill;
            flpTopSubRight.FlowDirection = FlowDirection.TopDown;
            flpTopSubRight.Location = new System.Drawing.Point(65, 0);
            flpTopSubRight.MinimumSize = new System.Drawing.Size(0, 70);
            flpTopSubRight.Name = "flpTopSubRight";
            flpTopSubRight.Size = new System.Drawing.Size(327, 167);
            flpTopSubRight.TabIndex = 6;
            flpTopSubRight.WrapContents = false;
            // 
            // btxtMessageHeading
            // 
            btxtMessageHeading.AutoSize = true;
            btxtMessageHeading.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            btxtMessageHeading.BorderColor = System.Drawing.Color.Transparent;
            btxtMessageHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btxtMessageHeading.ForeColor = System.Drawing.Color.DodgerBlue;
            btxtMessageHeading.Lines = new string[1] { "Heading"};
            btxtMessageHeading.Location = new System.Drawing.Point(4, 5);
            btxtMessageHeading.Margin = new Padding(4, 5, 4, 5);
            btxtMessageHeading.Multiline = true;
            btxtMessageHeading.Name = "btxtMessageHeading";
            btxtMessageHeading.Padding = new Padding(6);
            btxtMessageHeading.ReadOnly = true;
            btxtMessageHeading.Size = new System.Drawing.Size(330, 46);
            btxtMessageHeading.TabIndex = 3;
            btxtMessageHeading.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btxtMessageHeading.WordWrap = true;
            btxtMessageHeading.SizeChanged += pnlHeading_SizeChanged;
            // 
            // btxtMessageBody
            // 
            btxtMessageBody.AutoSize = true;
            btxtMessageBody.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            btxtMessageBody.BorderColor = System.Drawing.Color.Transparent;
            btxtMessageBody.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btxtMessageBody.ForeColor = System.Drawing.Color.FromArgb(63, 63, 63);
            btxtMessageBody.Lines = new string[1] { "Body"};
            btxtMessageBody.Location = new System.Drawing.Point(4, 61);
            btxtMessageBody.Margin = new Padding(4, 5, 4, 5);
            btxtMessageBody.Multiline = true;
            btxtMessageBody.Name = "btxtMessageBody";
            btxtMessageBody.ReadOnly = true;
            btxtMessageBody.Size = new System.Drawing.Size(330, 27);
            btxtMessageBody.TabIndex = 4;
            btxtMessageBody.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btxtMessageBody.WordWrap = true;
            // 
            // pnlTopSubLeft
            // 
            pnlTopSubLeft.AutoSize = true;
            pnlTopSubLeft.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            pnlTopSubLeft.Controls.Add(pictureBox);
            pnlTopSubLeft.Dock = System.Windows.Forms.DockStyle.Left;
            pnlTopSubLeft.Location = new System.Drawing.Point(0, 0);
            pnlTopSubLeft.Name = "pnlTopSubLeft";
            pnlTopSubLeft.Size = new System.Drawing.Size(65, 167);
            pnlTopSubLeft.TabIndex = 5;
            // 
            // pnlBottom
            // 
            pnlBottom.BackColor = System.Drawing.Color.Gainsboro;
            pnlBottom.Controls.Add(pnlBottonSubLeft);
            pnlBottom.Controls.Add(flpBottomSubRight);
            pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlBottom.Location = new System.Drawing.Point(0, 167);
            pnlBottom.Name = "pnlBottom";
            pnlBottom.Size = new System.Drawing.Size(392, 30);
            pnlBottom.TabIndex = 7;
            // 
            // pnlBottonSubLeft
            // 
            pnlBottonSubLeft.BackColor = System.Drawing.Color.FromArgb(146, 223, 255);
            pnlBottonSubLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlBottonSubLeft.Location = new System.Drawing.Point(0, 0);
            pnlBottonSubLeft.Name = "pnlBottonSubLeft";
            pnlBottonSubLeft.Size = new System.Drawing.Size(209, 30);
            pnlBottonSubLeft.TabIndex = 4;
            // 
            // flpBottomSubRight
            // 
            flpBottomSubRight.AutoSize = true;
            flpBottomSubRight.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            flpBottomSubRight.BackColor = System.Drawing.Color.FromArgb(146, 223, 255);
            flpBottomSubRight.Controls.Add(btnThird);
            flpBottomSubRight.Controls.Add(btnSecond);
            flpBottomSubRight.Controls.Add(btnFirst);
            flpBottomSubRight.Dock = System.Windows.Forms.DockStyle.Right;
            flpBottomSubRight.FlowDirection = FlowDirection.RightToLeft;
            flpBottomSubRight.Location = new System.Drawing.Point(209, 0);
            flpBottomSubRight.Name = "flpBottomSubRight";
            flpBottomSubRight.Size = new System.Drawing.Size(183, 30);
            flpBottomSubRight.TabIndex = 5;
            flpBottomSubRight.WrapContents = false;
            // 
            // btnThird
            // 
            btnThird.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnThird.AutoSize = true;
            btnThird.Location = new System.Drawing.Point(125, 3);
            btnThird.Name = "btnThird";
            btnThird.Size = new System.Drawing.Size(55, 23);
            btnThird.TabIndex = 2;
            btnThird.Text = "Cancel";
            btnThird.UseVisualStyleBackColor = true;
            btnThird.Click += btnThird_Click;
            // 
            // BaseMessageForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            ClientSize = new System.Drawing.Size(392, 197);
            Controls.Add(pnlTop);
            Controls.Add(pnlBottom);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BaseMessageForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
            pnlTop.ResumeLayout(false);
            pnlTop.PerformLayout();
            flpTopSubRight.ResumeLayout(false);
            flpTopSubRight.PerformLayout();
            pnlTopSubLeft.ResumeLayout(false);
            pnlBottom.ResumeLayout(false);
            pnlBottom.PerformLayout();
            flpBottomSubRight.ResumeLayout(false);
            flpBottomSubRight.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
        protected PictureBox pictureBox;
        protected Button btnFirst;
        protected Button btnSecond;
        protected Panel pnlTop;
        protected BWTextBox btxtMessageHeading;
        protected Panel pnlBottom;
        protected BWTextBox btxtMessageBody;
        protected Panel pnlTopSubLeft;
        protected Button btnThird;
        protected Panel pnlBottonSubLeft;
        protected FlowLayoutPanel flpBottomSubRight;
        protected FlowLayoutPanel flpTopSubRight;

        public class DialogAdvResult
        {
            public DialogResult DialogResult
            {
                get;
                private set;
            }

            public string DialogTextResult
            {
                get;
                private set;
            }

            public bool PromptNextTime { get; internal set; }

            public DialogAdvResult(DialogResult dialogResult, string dialogTextResult)
            {
                DialogResult = dialogResult;
                DialogTextResult = dialogTextResult;
            }
        }
    }
}
