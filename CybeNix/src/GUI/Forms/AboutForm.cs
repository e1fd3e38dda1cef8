/*
 * Shows the About window with the application name, version and build date, the version of the
 * device in AcqController.BioCam, and a link label. The device line is refreshed on each
 * BioCamDiscoverer.DeviceStatusChanged event and on clicks on that label. Each refresh is posted
 * to the synchronization context captured at construction. Clicking the borderless form closes it,
 * and closing unsubscribes from the static event.
 */
namespace CybeNix.GUI.Forms
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;
    using CybeNix.Acquisition;
    using CybeNix.Common;
    
    /// <summary>
    /// The Form displayed when the user requests to know more
    /// about CybeNix application.
    /// </summary>
    public class AboutForm : Form
    {
        private SynchronizationContext  m_syncContext;
        private IContainer components;
        private Label bioCAMVersionLabel;
        private LinkLabel apsMeaWebSiteLinkLabel;
        private Label cybeNixVersionLabel;
        private Label cybeNixDateLabel;
        private Panel panel1;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public AboutForm()
        {
            InitializeComponent();
            // Captured on the constructing thread so that DisplayAboutInfo can post label changes
            // back to it, whichever thread raises the device event.
            m_syncContext = SynchronizationContext.Current;
            this.cybeNixVersionLabel.Text = BWApp.ProductNameAndVersionFull;
            this.cybeNixDateLabel.Text = "Released: " + BWApp.ProductBuildDate;
            DisplayAboutInfo();
            // Removing the handler first keeps a single subscription for this instance. The static
            // event holds a reference to the form until AboutForm_FormClosed removes it.
            BioCamDiscoverer.DeviceStatusChanged -= this.DevAboutUpdated;
            BioCamDiscoverer.DeviceStatusChanged += this.DevAboutUpdated;
        }

        private void DevAboutUpdated(object s, BioCamDiscoverer.DeviceStatusChangedEventArgs e)
        {
            DisplayAboutInfo();
        }

        private void DisplayAboutInfo()
        {
            // The version is read on the calling thread and only the label update is posted. When
            // AcqController.BioCam is null, the version falls back to BioCamVersion.Empty and
            // shows as not present.
            var version = AcqController.BioCam?.BioCamVersion ?? BioCamVersion.Empty;
            this.m_syncContext.Post((o) =>
            {
                if (CybeNix.Common.BioCamVersion.IsEmpty(version))
                {
                    this.bioCAMVersionLabel.Text = "BioCAM: not present";
                    this.bioCAMVersionLabel.ForeColor = System.Drawing.Color.DarkGray;
                }
                else
                {
                    this.bioCAMVersionLabel.Text = version.ToString();
                    this.bioCAMVersionLabel.ForeColor = System.Drawing.Color.White;
                }
            }, null);
        }

        private void bioCAMVersionLabel_Click(object sender, EventArgs e)
        {
            DisplayAboutInfo();
        }

        // - Opens web link
        private void fmwWebSiteLinkLabel_LinkClicked(object sender,
            LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // A failure to open the link is shown in a message box instead of propagating.
                Process.Start("http://www.vendor.example");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        // - Closes form
        private void AboutForm_Click(object sender, EventArgs e)
        {
            // The form has no border or title bar, so a click on its background is the way to
            // close it.
            Close();
        }

        private void AboutForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            BioCamDiscoverer.DeviceStatusChanged -= DevAboutUpdated;
        }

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
            this.bioCAMVersionLabel = new System.Windows.Forms.Label();
            this.apsMeaWebSiteLinkLabel = new System.Windows.Forms.LinkLabel();
            this.cybeNixVersionLabel = new System.Windows.Forms.Label();
            this.cybeNixDateLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bioCAMVersionLabel
            // 
            this.bioCAMVersionLabel.AutoSize = true;
            this.bioCAMVersionLabel.BackColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.bioCAMVersionLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.bioCAMVersionLabel.ForeColor = System.Drawing.Color.White;
            this.bioCAMVersionLabel.Location = new System.Drawing.Point(7, 128);
            this.bioCAMVersionLabel.Name = "bioCAMVersionLabel";
            this.bioCAMVersionLabel.Size = new System.Drawing.Size(178, 13);
            this.bioCAMVersionLabel.TabIndex = 20;
            this.bioCAMVersionLabel.Text = "BioCAM: hw v. 1.2; fw v. 2.3.45.123";
            this.bioCAMVersionLabel.Click += new System.EventHandler(this.bioCAMVersionLabel_Click);
            // 
            // apsMeaWebSiteLinkLabel
            // 
            this.apsMeaWebSiteLinkLabel.ActiveLinkColor = System.Drawing.Color.Chartreuse;
            this.apsMeaWebSiteLinkLabel.AutoSize = true;
            this.apsMeaWebSiteLinkLabel.BackColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.apsMeaWebSiteLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.apsMeaWebSiteLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.apsMeaWebSiteLinkLabel.LinkColor = System.Drawing.Color.FromArgb(122, 201, 67);
            this.apsMeaWebSiteLinkLabel.Location = new System.Drawing.Point(285, 129);
            this.apsMeaWebSiteLinkLabel.Name = "apsMeaWebSiteLinkLabel";
            this.apsMeaWebSiteLinkLabel.Size = new System.Drawing.Size(103, 12);
            this.apsMeaWebSiteLinkLabel.TabIndex = 19;
            this.apsMeaWebSiteLinkLabel.TabStop = true;
            this.apsMeaWebSiteLinkLabel.Text = "http://www.vendor.example";
            this.apsMeaWebSiteLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.fmwWebSiteLinkLabel_LinkClicked);
            // 
            // cybeNixVersionLabel
            // 
            this.cybeNixVersionLabel.AutoSize = true;
            this.cybeNixVersionLabel.BackColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.cybeNixVersionLabel.ForeColor = System.Drawing.Color.White;
            this.cybeNixVersionLabel.Location = new System.Drawing.Point(7, 104);
            this.cybeNixVersionLabel.Name = "cybeNixVersionLabel";
            this.cybeNixVersionLabel.Size = new System.Drawing.Size(72, 13);
            this.cybeNixVersionLabel.TabIndex = 17;
            this.cybeNixVersionLabel.Text = "CybeNix v.";
            // 
            // cybeNixDateLabel
            // 
            this.cybeNixDateLabel.AutoSize = true;
            this.cybeNixDateLabel.BackColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.cybeNixDateLabel.Dock = System.Windows.Forms.DockStyle.Right;
            this.cybeNixDateLabel.ForeColor = System.Drawing.Color.White;
            this.cybeNixDateLabel.Location = new System.Drawing.Point(146, 0);
            this.cybeNixDateLabel.Name = "cybeNixDateLabel";
            this.cybeNixDateLabel.Size = new System.Drawing.Size(62, 13);
            this.cybeNixDateLabel.TabIndex = 18;
            this.cybeNixDateLabel.Text = "Month Year";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.panel1.Controls.Add(this.cybeNixDateLabel);
            this.panel1.Location = new System.Drawing.Point(180, 104);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(208, 15);
            this.panel1.TabIndex = 21;
            // 
            // AboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::CybeNix.Properties.Resources.fwg;
            this.ClientSize = new System.Drawing.Size(400, 150);
            this.Controls.Add(this.cybeNixVersionLabel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.bioCAMVersionLabel);
            this.Controls.Add(this.apsMeaWebSiteLinkLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AboutForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AboutForm";
            this.TopMost = true;
            this.Click += new System.EventHandler(this.AboutForm_Click);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AboutForm_FormClosed);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
