/*
 * Drives a firmware upgrade dialog through a single Status value. Each handler checks the current
 * status, sets a new one and calls UpdateAspect, which redraws the images, text, progress bar and
 * buttons for that status. Next moves the dialog from Intro to watching USB devices, and from
 * Firmware_Ready to the transfer. Device events are posted to the UI thread with BeginInvoke, so
 * every status change happens there. A single cancellation source, used by both the Cancel button
 * and form closing, stops a transfer in progress.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BioCAMUSB;
using FwUpgradeRes;
using FwUpgradeRes.Resources;

namespace FwUpgrade
{
    /// <summary>
    /// Dialog that writes a firmware to the BioCAM over USB. It waits for the BioCAM, installs the
    /// USB driver of 014's resources when a BioCAM without it is attached, and sends the firmware.
    /// The dialog result is OK once the BioCAM has been upgraded.
    /// </summary>
    public class UpgradeForm : Form
    {
        // Enumerations

        private enum Status
        {
            Intro,

            /// <summary>
            /// The Driver states form a side path entered only from Firmware_Connect. Driver_Error,
            /// Firmware_Error, Firmware_Cancel and Firmware_OK are final, because no handler moves
            /// the status out of them.
            /// </summary>
            Driver_Progress,
            Driver_Error,
            Driver_OK,

            Firmware_Connect,
            Firmware_Ready,
            Firmware_Progress,
            Firmware_Error,
            Firmware_Cancel,
            Firmware_OK
        }

        // Private Fields

        private byte[] firmware = null;
        private Version version = null;
        private string registryPath = null;

        private BioCAMDeviceList deviceList = null;
        private BioCAM bioCAM = null;
        private Status status = Status.Intro;

        /// <summary>
        /// It is cancelled by Cancel during a transfer and on closing, and it is never replaced; no
        /// status leads back to a transfer after that.
        /// </summary>
        private CancellationTokenSource cancelSource = new CancellationTokenSource();

        private ResourceManager resMan = new ResourceManager("FwUpgradeRes.SharedResources",
                                                             Assembly.GetAssembly(typeof(_ResClass)));


        // Constructors

        /// <param name="firmware">The firmware to write.</param>
        /// <param name="version">Its version.</param>
        /// <param name="registryPath">Registry key (under HKLM) where the driver installation is recorded.</param>
        public UpgradeForm(byte[] firmware, Version version, string registryPath)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.firmware = firmware;
            this.version = version;
            this.registryPath = registryPath;

            // The fields are set before UpdateAspect runs, because the Intro text shows the
            // version.
            pnlBackGrnd.BackgroundImage = (Bitmap)(resMan.GetObject("Download_Background"));
            UpdateAspect();
        }


        // Private Methods

        private void UpdateAspect()
        {
            // Every status starts with the status picture, progress bar and Next hidden, and each
            // case shows only what it needs. btnCancel.Text is never set back, so once a final
            // status renames it to Close it stays Close.
            pctStatus.Visible = false;
            prgStatus.Visible = false;
            btnNext.Visible = false;

            switch (status)
            {
                case Status.Intro:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Upgrade_Intro"));
                    lblDetails.Text = "The firmware " + version + " will be written to the BioCAM.";
                    btnNext.Visible = true;
                    break;

                case Status.Firmware_Connect:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Upgrade_FirmwareStep1_Connect"));
                    pctStatus.Image = (Bitmap)(resMan.GetObject("Detecting"));
                    pctStatus.Visible = true;
                    lblDetails.Text = "Connect the BioCAM to a USB port.";

                    prgStatus.Visible = true;
                    prgStatus.Style = ProgressBarStyle.Marquee;
                    break;

                case Status.Driver_Progress:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Upgrade_DriverStep2_Progress"));
                    pctStatus.Image = (Bitmap)(resMan.GetObject("Installing"));
                    pctStatus.Visible = true;
                    lblDetails.Text = "Installing the USB driver of the BioCAM.";

                    prgStatus.Visible = true;
                    prgStatus.Style = ProgressBarStyle.Marquee;
                    break;

                // This case leaves lblDetails alone, so the error message written by
                // InstallDriver's catch is what the user sees.
                case Status.Driver_Error:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Upgrade_DriverStep2_Error"));

                    btnCancel.Text = "Close";
                    break;

                case Status.Driver_OK:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Upgrade_DriverStep2_OK"));
                    pctStatus.Image = (Bitmap)(resMan.GetObject("Detecting"));
                    pctStatus.Visible = true;
                    lblDetails.Text = "Driver installed. Waiting for the BioCAM.";

                    prgStatus.Visible = true;
                    prgStatus.Style = ProgressBarStyle.Marquee;
                    break;

                case Status.Firmware_Ready:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Upgrade_FirmwareStep2"));
                    lblDetails.Text = "BioCAM found. Do not disconnect it while upgrading.";

                    // Next is relabelled Upgrade, and pressing it in this status starts the
                    // transfer instead of the device watch.
                    btnNext.Text = "Upgrade";
                    btnNext.Visible = true;
                    break;

                case Status.Firmware_Progress:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Upgrade_FirmwareStep3_Progress"));
                    pctStatus.Image = (Bitmap)(resMan.GetObject("Upgrading"));
                    pctStatus.Visible = true;
                    lblDetails.Text = "Writing the firmware " + version + ".";

                    prgStatus.Visible = true;
                    prgStatus.Style = ProgressBarStyle.Continuous;
                    // The bar restarts at 0 in Continuous style and is then moved by the progress
                    // callback in UpgradeAsync.
                    prgStatus.Value = 0;
                    break;

                case Status.Firmware_Error:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Upgrade_FirmwareStep3_Error"));
                    lblDetails.Text = "The firmware could not be written.";

                    btnCancel.Text = "Close";
                    break;

                case Status.Firmware_Cancel:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Upgrade_FirmwareStep3_Cancel"));
                    lblDetails.Text = "The upgrade has been cancelled.";

                    btnCancel.Text = "Close";
                    break;

                case Status.Firmware_OK:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Upgrade_FirmwareStep3_OK"));
                    lblDetails.Text = "The BioCAM has been upgraded to the firmware " + version + ".";

                    btnCancel.Text = "Close";
                    break;

                default: break;
            }
        }


        /// <summary>
        /// Watches the USB devices; a BioCAM already attached is reported at once.
        /// </summary>
        private void WaitForBioCAM()
        {
            // The handlers are queued with BeginInvoke, so even a report raised during Initialize
            // runs after this method returns and finds Firmware_Connect.
            status = Status.Firmware_Connect;
            UpdateAspect();

            deviceList = new BioCAMDeviceList();
            // Each event is posted to the UI thread, so the handlers can touch controls and status
            // without locks.
            deviceList.BioCAMAttached += (s, e) => BeginInvoke(new Action<BioCAM>(BioCAMAttached), e.BioCAM);
            deviceList.BioCAMRemoved += (s, e) => BeginInvoke(new Action<BioCAM>(BioCAMRemoved), e.BioCAM);
            // A device without the driver is reported by its hardware ID, which InstallDriver
            // passes on to DriverManager.UpdateDriver.
            deviceList.UnrecognizedBioCAMAttached += (s, e) => BeginInvoke(new Action<string>(InstallDriver), e.HardwareID);
            deviceList.Initialize();
        }


        private void BioCAMAttached(BioCAM bioCAM)
        {
            // A device is accepted only while the dialog is waiting, either at first or after a
            // driver install. During and after a transfer a new attach is ignored, so the BioCAM
            // being written is not replaced.
            if (status != Status.Firmware_Connect && status != Status.Driver_OK)
                return;

            this.bioCAM = bioCAM;
            status = Status.Firmware_Ready;
            UpdateAspect();
        }


        private void BioCAMRemoved(BioCAM bioCAM)
        {
            // Only the remembered device going away before the transfer starts sends the dialog
            // back to waiting; a removal in any other status changes nothing here.
            if (bioCAM != this.bioCAM || status != Status.Firmware_Ready)
                return;

            this.bioCAM = null;
            status = Status.Firmware_Connect;
            UpdateAspect();
        }


        /// <summary>
        /// Writes the driver files to a temporary folder, adds the driver to the driver store and
        /// installs it for the BioCAM of the given hardware ID.
        /// </summary>
        private async void InstallDriver(string hardwareID)
        {
            // Only one install can start, and only while the dialog is waiting. Once status leaves
            // Firmware_Connect, further unrecognized devices are ignored, and after Driver_OK the
            // dialog waits for BioCAMAttached.
            if (status != Status.Firmware_Connect)
                return;

            status = Status.Driver_Progress;
            UpdateAspect();

            try
            {
                // The file writing and the install run on a thread-pool thread so the dialog keeps
                // repainting. The continuation after await returns to the UI thread, where status
                // and labels are set.
                await Task.Run(() =>
                {
                    // The files go to a fixed BioCAMDriver folder under the temp path and
                    // overwrite any earlier copy. The inf is written as text, and the catalog and
                    // the sys file as bytes.
                    string folder = Path.Combine(Path.GetTempPath(), "BioCAMDriver");
                    Directory.CreateDirectory(folder);
                    string infPath = Path.Combine(folder, "biocamusb.inf");
                    File.WriteAllText(infPath, SharedResources.biocamusbInf);
                    File.WriteAllBytes(Path.Combine(folder, "biocamusb.cat"), SharedResources.biocamusbCat);
                    File.WriteAllBytes(Path.Combine(folder, "biocamusb.sys"), SharedResources.biocamusbSys);

                    using (DriverManager driverManager = new DriverManager(registryPath))
                    {
                        // Both steps must succeed: the driver is first added to the store and then
                        // applied to the device, and a failed pre-install skips UpdateDriver. The
                        // exception carries the last Win32 error text to lblDetails through the
                        // catch below.
                        if (!driverManager.PreInstallDriver(infPath) || !DriverManager.UpdateDriver(hardwareID, infPath, true))
                            throw new BioCAMDriverException("The USB driver of the BioCAM could not be installed. " + DriverManager.GetLastWin32Error());
                    }
                });
                status = Status.Driver_OK;
            }
            catch (Exception ex)
            {
                status = Status.Driver_Error;
                // The message is set before UpdateAspect, because the Driver_Error case does not
                // overwrite it.
                lblDetails.Text = ex.Message;
            }
            UpdateAspect();
        }


        private async Task UpgradeAsync()
        {
            status = Status.Firmware_Progress;
            UpdateAspect();

            // A Progress<int> created on the UI thread posts each report back to that thread.
            // Values outside the bar's range, which is 0 to 100 because the designer leaves the
            // defaults, are skipped; assigning them to Value would throw.
            IProgress<int> progress = new Progress<int>(p =>
            {
                if (p >= prgStatus.Minimum && p <= prgStatus.Maximum)
                    prgStatus.Value = p;
            });

            try
            {
                // The whole firmware goes to EndPoint2. Cancellation shows up as
                // OperationCanceledException, which is caught before the general catch, so it
                // leads to Firmware_Cancel and not to Firmware_Error.
                await bioCAM.TransferDataAsync(firmware, BioCAM.EndPoint.EndPoint2, cancelSource.Token, progress);
                status = Status.Firmware_OK;
            }
            catch (OperationCanceledException)
            {
                status = Status.Firmware_Cancel;
            }
            catch (Exception)
            {
                status = Status.Firmware_Error;
            }
            UpdateAspect();
        }


        // Controls handling methods

        private async void btnNext_Click(object sender, EventArgs e)
        {
            // Next is hidden in every other status, so these two cases are the only ones that act.
            if (status == Status.Intro)
                WaitForBioCAM();
            else if (status == Status.Firmware_Ready)
                await UpgradeAsync();
        }


        private void btnCancel_Click(object sender, EventArgs e)
        {
            // During a transfer, Cancel only asks for cancellation and keeps the dialog open;
            // UpgradeAsync then shows Firmware_Cancel, and the button turns into Close.
            if (status == Status.Firmware_Progress)
            {
                cancelSource.Cancel();
                return;
            }

            // Only a finished upgrade gives OK. Setting DialogResult closes a modal dialog, and a
            // modeless one is closed explicitly.
            DialogResult = status == Status.Firmware_OK ? DialogResult.OK : DialogResult.Cancel;
            if (!Modal) Close();
        }


        private void UpgradeForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing in any status cancels the token, so a transfer still running is stopped when
            // the window goes away.
            cancelSource.Cancel();
        }


        // Private menbers

        private System.ComponentModel.IContainer components;

        private ProgressBar prgStatus;
        private Button btnNext;
        private Button btnCancel;

        private Panel pnlBackGrnd;
        private PictureBox pctStatus;
        private PictureBox pctOver;
        private Label lblDetails;


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // deviceList is created only by WaitForBioCAM, so it is still null if the dialog
                // closes at Intro.
                if (deviceList != null)
                    deviceList.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            this.prgStatus = new ProgressBar();
            this.btnNext = new Button();
            this.btnCancel = new Button();
            this.pnlBackGrnd = new Panel();
            this.lblDetails = new Label();
            this.pctOver = new PictureBox();
            this.pctStatus = new PictureBox();
            this.pnlBackGrnd.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.pctOver).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.pctStatus).BeginInit();
            this.SuspendLayout();
            // 
            // prgStatus
            // 
            this.prgStatus.Location = new System.Drawing.Point(12, 134);
            this.prgStatus.Name = "prgStatus";
            this.prgStatus.Size = new System.Drawing.Size(214, 21);
            this.prgStatus.TabIndex = 0;
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(232, 133);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 1;
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(313, 133);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // pnlBackGrnd
            // 
            this.pnlBackGrnd.Controls.Add(this.lblDetails);
            this.pnlBackGrnd.Controls.Add(this.pctOver);
            this.pnlBackGrnd.Controls.Add(this.btnNext);
            this.pnlBackGrnd.Controls.Add(this.btnCancel);
            this.pnlBackGrnd.Controls.Add(this.pctStatus);
            this.pnlBackGrnd.Controls.Add(this.prgStatus);
            this.pnlBackGrnd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBackGrnd.Location = new System.Drawing.Point(0, 0);
            this.pnlBackGrnd.Name = "pnlBackGrnd";
            this.pnlBackGrnd.Size = new System.Drawing.Size(400, 170);
            this.pnlBackGrnd.TabIndex = 4;
            // 
            // lblDetails
            // 
            this.lblDetails.BackColor = Color.Transparent;
            this.lblDetails.Location = new System.Drawing.Point(12, 84);
            this.lblDetails.Name = "lblDetails";
            this.lblDetails.Size = new System.Drawing.Size(376, 20);
            this.lblDetails.TabIndex = 11;
            // 
            // pctOver
            // 
            this.pctOver.BackColor = Color.Transparent;
            this.pctOver.Location = new System.Drawing.Point(34, 24);
            this.pctOver.Name = "pctOver";
            this.pctOver.Size = new System.Drawing.Size(332, 55);
            this.pctOver.TabIndex = 10;
            this.pctOver.TabStop = false;
            // 
            // pctStatus
            // 
            this.pctStatus.BackColor = Color.Transparent;
            this.pctStatus.Location = new System.Drawing.Point(12, 104);
            this.pctStatus.Name = "pctStatus";
            this.pctStatus.Size = new System.Drawing.Size(200, 27);
            this.pctStatus.TabIndex = 9;
            this.pctStatus.TabStop = false;
            // 
            // UpgradeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new System.Drawing.Size(400, 170);
            this.Controls.Add(this.pnlBackGrnd);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpgradeForm";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "BioCAM Firmware Upgrade";
            this.FormClosing += new FormClosingEventHandler(this.UpgradeForm_FormClosing);
            this.pnlBackGrnd.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.pctOver).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.pctStatus).EndInit();
            this.ResumeLayout(false);
        }
    }
}
