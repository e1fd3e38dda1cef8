/*
 * Shows the version, release date and categorised release notes of an available update, and
 * reports the choice through DialogResult: OK for Download, Cancel for Discard. The constructor
 * builds formatted text by setting the selection colour, font and bullet state before each append,
 * so each setting styles only the text appended after it. Every append raises TextChanged. Its
 * handler resizes the text box to fit its content and moves both buttons below the auto-sized
 * panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using System.Resources;
using FwFTPClient;
using FwUpgradeRes.Resources;

namespace FwUpgrade
{
    public class DisplayInfoForm : Form
    {
        #region Regular code

        /// <summary>
        /// CLs Constructor.
        /// </summary>
        public DisplayInfoForm(UpdateCheckInfo updateCheckInfo)
            : base()
        {
            InitializeComponent();

            // Resources are looked up in the assembly that contains _ResClass, not in this one.
            ResourceManager rm = new ResourceManager("FwUpgradeRes.SharedResources", Assembly.GetAssembly(typeof(_ResClass)));

            BackgroundImage = (Image)rm.GetObject("UpdateInfo_Background");

            Color normalColor = Color.Black;

            // Selection styles are set before AppendText, so only the version label comes out bold
            // and coloured.
            rtxDescription.SelectionColor = Color.LightSeaGreen;
            rtxDescription.SelectionFont = new Font("Verdana", 8, FontStyle.Bold);
            rtxDescription.AppendText("Version: " + updateCheckInfo.AvailableVersion);

            rtxDescription.SelectionColor = normalColor;
            rtxDescription.SelectionFont = new Font("Verdana", 8, FontStyle.Regular);
            rtxDescription.AppendText(" (released on " + updateCheckInfo.ReleaseDate.ToShortDateString() + ")");

            rtxDescription.AppendText("\n\n");

            FirmwareDesc des = updateCheckInfo.UpdateDescription;
            rtxDescription.BulletIndent = 10; 

            // Each category gets a bold, unbulleted heading, then its entries as bullets. Bullets
            // are switched off again afterwards so the next heading is not bulleted.
            foreach (string cat in des.Categories)
            {
                rtxDescription.AppendText("\n");

                rtxDescription.SelectionBullet = false;
                rtxDescription.SelectionFont = new Font("Verdana", 8, FontStyle.Bold);
                rtxDescription.AppendText(cat + "\n\n");

                rtxDescription.SelectionBullet = true;

                rtxDescription.SelectionFont = new Font("Verdana", 8, FontStyle.Regular);
                for (int i = 0; i < des[cat].Count; i++)
                {
                    rtxDescription.AppendText(des[cat][i].Text + "\n");
                }

                rtxDescription.SelectionBullet = false;
                rtxDescription.AppendText("\n");
            }
        }
        #endregion Regular code

        private void rtxDescription_TextChanged(object sender, EventArgs e)
        {
            // Height is the Y position of the last character plus two line heights. For example, a
            // last character at Y=300 with a 13 px font gives 326.
            rtxDescription.Height = rtxDescription.GetPositionFromCharIndex(rtxDescription.TextLength - 1).Y
                + rtxDescription.Font.Height * 2;

            // The cap stops long notes from growing the auto-sized panel and form without limit.
            if (rtxDescription.Height > 450)
                rtxDescription.Height = 450;

            // panelMod auto-sizes around the text box, so its Bottom follows the new height. The
            // buttons keep their X and sit 10 px below it.
            btnDownload.Location = new Point(btnDownload.Left, panelMod.Bottom + 10);
            btnDiscard.Location = new Point(btnDiscard.Left, panelMod.Bottom + 10);
        }

        private void btnDiscard_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        #region Designer section
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.btnDiscard = new Button();
            this.btnDownload = new Button();
            this.panelMod = new FwUpgrade.PanelMod();
            this.rtxDescription = new RichTextBox();
            this.panelMod.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Transparent;
            this.label1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.label1.ForeColor = Color.SteelBlue;
            this.label1.Location = new Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(341, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Updates for your BioCAM are available. Release Notes:";
            // 
            // btnDiscard
            // 
            this.btnDiscard.Location = new Point(278, 248);
            this.btnDiscard.Name = "btnDiscard";
            this.btnDiscard.Size = new Size(75, 23);
            this.btnDiscard.TabIndex = 2;
            this.btnDiscard.Text = "Discard";
            this.btnDiscard.UseVisualStyleBackColor = true;
            this.btnDiscard.Click += new EventHandler(this.btnDiscard_Click);
            // 
            // btnDownload
            // 
            this.btnDownload.Location = new Point(197, 248);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new Size(75, 23);
            this.btnDownload.TabIndex = 3;
            this.btnDownload.Text = "Download";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new EventHandler(this.btnDownload_Click);
            // 
            // panelMod
            // 
            this.panelMod.AutoSize = true;
            this.panelMod.BorderColor = Color.LightBlue;
            this.panelMod.Controls.Add(this.rtxDescription);
            this.panelMod.Location = new Point(12, 35);
            this.panelMod.Name = "panelMod";
            this.panelMod.Padding = new Padding(10);
            this.panelMod.Size = new Size(338, 207);
            this.panelMod.TabIndex = 4;
            // 
            // rtxDescription
            // 
            this.rtxDescription.BackColor = Color.White;
            this.rtxDescription.BorderStyle = BorderStyle.None;
            this.rtxDescription.Location = new Point(13, 12);
            this.rtxDescription.Name = "rtxDescription";
            this.rtxDescription.ReadOnly = true;
            this.rtxDescription.Size = new Size(312, 179);
            this.rtxDescription.TabIndex = 0;
            this.rtxDescription.Text = "";
            this.rtxDescription.TextChanged += new EventHandler(this.rtxDescription_TextChanged);
            // 
            // DisplayInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = Color.White;
            this.ClientSize = new Size(365, 282);
            this.Controls.Add(this.panelMod);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.btnDiscard);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "DisplayInfoForm";
            this.Padding = new Padding(0, 0, 0, 6);
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "New version available!";
            this.panelMod.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private IContainer components;
        private Label label1;
        private Button btnDiscard;
        private Button btnDownload;
        private PanelMod panelMod;
        private RichTextBox rtxDescription; 
        #endregion Designer section
    }
}
