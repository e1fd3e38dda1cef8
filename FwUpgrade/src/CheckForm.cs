/*
 * Runs a small dialog that asks the firmware server for a newer firmware, lets the user review it
 * and downloads it. Each constructor stores connection and version data, then InitializeMembers
 * connects through FirmwareMan. Load then either checks for an update or, when an UpdateCheckInfo
 * was handed in, goes straight to showing it. The status field drives UpdateAspect, which swaps
 * images, the progress bar and the button caption, and that caption in turn decides what
 * btnCancel_Click does. One CancellationTokenSource is shared by the check and the download.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FwFTPClient;
using FwUpgradeRes;

namespace FwUpgrade
{
    public class CheckForm : Form
    {
        // Enumerations

        private enum Status
        {
            /// <summary>
            /// Phases of the check and the download; each value selects one layout in UpdateAspect.
            /// </summary>
            CheckUpdate_Checking,
            CheckUpdate_Error,
            CheckUpdate_End,
            CheckUpdate_NotPossible,
            /// <summary>
            /// Set while the info dialog is open and this form is hidden, so UpdateAspect leaves
            /// the layout untouched.
            /// </summary>
            CheckUpdate_OK,

            Download_Progress,
            Download_Error,
            Download_OK
        }

        // Private Fields

        private FirmwareMan firmwareMan = null;
        private string ftpAddress = null;
        private string ftpUsername = null;
        private string ftpPwd = null;
        private Version biocamVersion = null;
        private Version fwVersion = null;
        private Version swVersion = null;

        /// <summary>
        /// Filled only after a successful download; until then the Firmware property returns null.
        /// </summary>
        private byte[] firmware = null;

        /// <summary>
        /// When true, a finished download is followed by the installation dialog before this form
        /// closes.
        /// </summary>
        private bool debugMode = false;
        private Status status = Status.CheckUpdate_Checking;

        /// <summary>
        /// Either given to the third constructor or taken from a successful check; null means no
        /// update is known yet, and Load then runs the check.
        /// </summary>
        private UpdateCheckInfo updateCheckInfo;

        /// <summary>
        /// Its token goes to both the update check and the download, so one Cancel stops whichever
        /// is running.
        /// </summary>
        private CancellationTokenSource cancelSource = new CancellationTokenSource();

        /// <summary>
        /// Looks up the background and status bitmaps by name in the resource assembly.
        /// </summary>
        private ResourceManager resMan = new ResourceManager("FwUpgradeRes.SharedResources",
                                                             Assembly.GetAssembly(typeof(FwUpgradeRes.Resources._ResClass)));


        // Constructors

        public CheckForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The parameterless form uses fixed server, credentials and versions and turns
            // debugMode on.
            ftpAddress = "ftp://www.melrevan.com/biocam_fws_debug/";
            ftpUsername = "guest";
            ftpPwd = "guest";
            biocamVersion = new Version(1, 2);
            fwVersion = new Version(0, 1, 0, 0);
            swVersion = new Version(1, 0, 0, 0);
            debugMode = true;

            // Inizialization of internal members.
            InitializeMembers();
        }


        public CheckForm(string ftpAddress, string ftpUsername, string ftpPwd, Version biocamVersion,
                         Version currentFirmwareVersion, Version currentSoftwareVersion)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.ftpAddress = ftpAddress;
            this.ftpUsername = ftpUsername;
            this.ftpPwd = ftpPwd;
            this.biocamVersion = biocamVersion;
            this.fwVersion = currentFirmwareVersion;
            this.swVersion = currentSoftwareVersion;

            this.debugMode = false;

            // Inizialization of internal members.
            InitializeMembers();
        }


        /// <summary>
        /// Skips the server check: InitializeMembers confirms the given update can still be
        /// downloaded and throws otherwise, so construction itself can fail.
        /// </summary>
        public CheckForm(string ftpAddress, string ftpUsername, string ftpPwd,
                         UpdateCheckInfo updateCheckInfo)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Inizialization of internal members.
            this.ftpAddress = ftpAddress;
            this.ftpUsername = ftpUsername;
            this.ftpPwd = ftpPwd;
            this.updateCheckInfo = updateCheckInfo;

            this.debugMode = false;

            // Inizialization of internal members.
            InitializeMembers();
        }


        // Properties

        public byte[] Firmware
        {
            get { return firmware; }
        }


        /// <summary>
        /// Reads from updateCheckInfo, so it has a value only once an update is known.
        /// </summary>
        public Version FirmwareVersion
        {
            get { return this.updateCheckInfo.AvailableVersion; }
        }


        // Private Methods

        private void InitializeMembers()
        {
            firmwareMan = new FirmwareMan();
            // A failed connection throws only when updateCheckInfo was given; otherwise Load finds
            // IsConnected false and shows the error layout.
            firmwareMan.ConnectTo(ftpAddress, ftpUsername, ftpPwd, 5000);
            if (updateCheckInfo != null)
            {
                // if the update info is not null we need to check if the given info is still valid now
                // i.e., if the connection and firmware info are still available and the update file exists

                if (!firmwareMan.IsConnected)
                    throw new ServerConnectionException("Connection is unavailable.");

                // A non-empty string from IsFwInfoLocked means the firmware information is locked.
                if (!String.IsNullOrEmpty(firmwareMan.IsFwInfoLocked()))
                    throw new ServerConnectionException("Firmware information is locked.");

                // The update file must still be on the server, otherwise a FileNotFoundException
                // leaves the constructor.
                if (!firmwareMan.ExistFTPFile(updateCheckInfo.UpdateName))
                    throw new System.IO.FileNotFoundException();
            }

            pnlBackGrnd.BackgroundImage = (Bitmap)(resMan.GetObject("Download_Background"));
        }


        // Controls handling methods

        private async void CheckForm_Load(object sender, EventArgs e)
        {
            // A failed connection is reported only here, with the error layout and a Close button.
            if (!firmwareMan.IsConnected)
            {
                status = Status.CheckUpdate_Error;
                UpdateAspect();
                return;
            }

            if (updateCheckInfo == null)
            {
                await CheckUpdateAsync();
            }
            else
            {
                await DisplayAvailableUpdateAsync();
            }
        }


        private void UpdateAspect()
        {
            // Besides the images, this sets the btnCancel caption that btnCancel_Click reads: the
            // error states give Close, End and NotPossible give Exit, and states that set none
            // keep the previous caption, initially Cancel.
            switch (status)
            {
                case Status.CheckUpdate_Checking:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Download_CheckUpdate_Progress"));
                    pctStatus.Image = (Bitmap)(resMan.GetObject("Checking"));
                                        
                    // Marquee, because the check reports no progress figures.
                    prgStatus.Style = ProgressBarStyle.Marquee;
                    break;

                case Status.CheckUpdate_Error:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Download_CheckUpdate_Error"));
                    pctStatus.Visible = false;

                    prgStatus.Visible = false;

                    btnCancel.Text = "Close";
                    break;

                case Status.CheckUpdate_End:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Download_CheckUpdate_End"));
                    pctStatus.Visible = false;

                    prgStatus.Visible = false;

                    btnCancel.Text = "Exit";
                    break;

                case Status.CheckUpdate_NotPossible:
                    pctOver.Image = (Bitmap)(resMan.GetObject("Download_CheckUpdate_NotPossible"));
                    pctStatus.Visible = false;

                    prgStatus.Visible = false;

                    btnCancel.Text = "Exit";
                    break;

                case Status.Download_Progress:
                    lblUpdateDetails.Visible = false;

                    pctOver.Image = (Bitmap)(resMan.GetObject("Download_Download_Progress"));
                    pctStatus.Visible = true;
                    pctStatus.Image = (Bitmap)(resMan.GetObject("Downloading"));

                    prgStatus.Visible = true;
                    prgStatus.Style = ProgressBarStyle.Continuous;
                    // Restarts the bar at zero; DownloadProgressChanged then moves it.
                    prgStatus.Value = 0;
                    break;

                case Status.Download_Error:
                    lblUpdateDetails.Visible = false;

                    pctOver.Image = (Bitmap)(resMan.GetObject("Download_Download_Error"));
                    pctStatus.Visible = false;

                    prgStatus.Visible = false;

                    btnCancel.Text = "Close";
                    break;

                case Status.Download_OK:
                    lblUpdateDetails.Visible = false;

                    pctOver.Image = (Bitmap)(resMan.GetObject("Download_Download_OK"));
                    pctStatus.Visible = false;

                    prgStatus.Visible = false;
                    break;

                case Status.CheckUpdate_OK:
                    break;

                default: break;
            }
        }


        private async Task CheckUpdateAsync()
        {
            // Updates the user interface showing the cheking update aspect.
            status = Status.CheckUpdate_Checking;
            this.UpdateAspect();

            Task<UpdateCheckInfo> checkTask = firmwareMan.CheckForUpdateAsync(biocamVersion, fwVersion, cancelSource.Token);

            // Exceptions are swallowed here and the task state is read afterwards, so faults and
            // cancellation take the same path.
            try
            {
                await checkTask;
            }
            catch
            {
            }

            if (checkTask.IsFaulted || checkTask.IsCanceled)
            {
                // GetBaseException unwraps the task's AggregateException; locked firmware
                // information is shown as the normal end with no update, any other fault or a
                // cancel as an error.
                status = checkTask.Exception != null && checkTask.Exception.GetBaseException() is FirmwareInfoLockedException ? 
                                                                   Status.CheckUpdate_End : Status.CheckUpdate_Error;
                this.UpdateAspect();
            }
            else
            {
                if (checkTask.Result.UpdateAvailable && checkTask.Result.MinSoftwareVersion <= swVersion)
                {
                    updateCheckInfo = checkTask.Result;
                    // Listeners learn of the update before the info dialog opens.
                    if (UpdateFound != null)
                        UpdateFound(this, new UpdateFoundEventArgs(updateCheckInfo));

                    await DisplayAvailableUpdateAsync();
                }
                else
                {
                    status = checkTask.Result.MinSoftwareVersion <= swVersion ? Status.CheckUpdate_End : Status.CheckUpdate_NotPossible;
                    this.UpdateAspect();
                }
            }
        }

        
        private async Task DisplayAvailableUpdateAsync()
        {
            status = Status.CheckUpdate_OK;
            // This form is hidden while the info dialog, owned by it, is shown modally.
            this.Visible = false;

            // Shows the firware info dialog
            DialogResult drInfo = System.Windows.Forms.DialogResult.None;
            using (DisplayInfoForm infoform = new DisplayInfoForm(updateCheckInfo))
            {
                drInfo = infoform.ShowDialog(this);
            }

            if (drInfo == System.Windows.Forms.DialogResult.OK)
            {
                // Starts the download task
                this.Visible = true;
                this.Text = "Downloading Updates";
                status = Status.Download_Progress;
                this.UpdateAspect();
                // The Progress object is created on the UI thread, so its reports are posted back
                // to that thread.
                IProgress<int> progress = new Progress<int>(p => { DownloadProgressChanged(p); });
                Task<byte[]> downloadTask = firmwareMan.DownloadFileAsync(updateCheckInfo.UpdateName, cancelSource.Token, progress);

                try
                {
                    await downloadTask;
                }
                catch
                {
                }

                // A faulted or cancelled download leaves firmware null and shows the download
                // error layout.
                if (!downloadTask.IsFaulted && !downloadTask.IsCanceled)
                {
                    firmware = downloadTask.Result;

                    status = Status.Download_OK;
                    this.UpdateAspect();

                    if (DownloadCompleted != null)
                        DownloadCompleted(this, new DownloadCompletedEventArgs(firmware));

                    if(debugMode)
                    {
                        // Shows the installation dialog
                        using (UpgradeForm updateForm = new UpgradeForm(firmware, updateCheckInfo.AvailableVersion,
                                                                        @"Software\melreVan\CybeNix"))
                        {
                            this.Visible = false;
                            updateForm.ShowDialog(this);
                        }
                    }

                    // Setting DialogResult closes a modal form; a form opened with Show has to be
                    // closed explicitly.
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    if (!Modal) Close();
                }
                else
                {
                    status = Status.Download_Error;
                    this.UpdateAspect();
                }
            }
            else
            {
                // Declining the update closes the form without setting a dialog result here.
                Close();
            }
        }


        /// <summary>
        /// Marshals to the UI thread when called from another one, then ignores values outside the
        /// bar's range, so 150 against the default 0 to 100 range changes nothing.
        /// </summary>
        private void DownloadProgressChanged(int progressPercentage)
        {
            if (this.InvokeRequired)
            {
                MethodInvoker labelChangedUpdateInvoker = new MethodInvoker(() => DownloadProgressChanged(progressPercentage));
                this.BeginInvoke(labelChangedUpdateInvoker);
            }
            else
            {
                if (progressPercentage >= prgStatus.Minimum &&
                    progressPercentage <= prgStatus.Maximum)
                    prgStatus.Value = progressPercentage;
            }
        }


        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The caption string selects the result, so changing a caption in UpdateAspect changes
            // this behaviour: Cancel cancels the token and gives Abort, Exit gives No, anything
            // else gives Cancel.
            if (btnCancel.Text.Equals("Cancel"))
            {
                this.cancelSource.Cancel();

                DialogResult = System.Windows.Forms.DialogResult.Abort;
                if (!Modal) Close();
            }
            else if (btnCancel.Text.Equals("Exit"))
            {
                DialogResult = System.Windows.Forms.DialogResult.No;
                if (!Modal) Close();
            }
            else
            {
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                if (!Modal) Close();
            }
        }


        // Public events

        public event EventHandler<UpdateFoundEventArgs> UpdateFound;

        /// <summary>
        /// Raised with the downloaded bytes before the optional installation dialog and before the
        /// form closes.
        /// </summary>
        public event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;


        // Private menbers

        private System.ComponentModel.IContainer components;

        private ProgressBar prgStatus;
        private Button btnCancel;
        
        private Panel pnlBackGrnd;
        private PictureBox pctStatus;
        private PictureBox pctOver;
        private Label lblUpdateDetails;


        /// <summary>
        /// Releases the designer component container, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Builds the fixed 400 by 140 layout; btnCancel is also the form's CancelButton, so
        /// pressing Esc runs the same click handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.prgStatus = new ProgressBar();
            this.btnCancel = new Button();
            this.pnlBackGrnd = new Panel();
            this.lblUpdateDetails = new Label();
            this.pctOver = new PictureBox();
            this.pctStatus = new PictureBox();
            this.pnlBackGrnd.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.pctOver).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.pctStatus).BeginInit();
            this.SuspendLayout();
            // 
            // prgStatus
            // 
            this.prgStatus.Location = new System.Drawing.Point(12, 104);
            this.prgStatus.Name = "prgStatus";
            this.prgStatus.Size = new System.Drawing.Size(295, 21);
            this.prgStatus.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(313, 103);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // pnlBackGrnd
            // 
            this.pnlBackGrnd.Controls.Add(this.lblUpdateDetails);
            this.pnlBackGrnd.Controls.Add(this.pctOver);
            this.pnlBackGrnd.Controls.Add(this.btnCancel);
            this.pnlBackGrnd.Controls.Add(this.pctStatus);
            this.pnlBackGrnd.Controls.Add(this.prgStatus);
            this.pnlBackGrnd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBackGrnd.Location = new System.Drawing.Point(0, 0);
            this.pnlBackGrnd.Name = "pnlBackGrnd";
            this.pnlBackGrnd.Size = new System.Drawing.Size(400, 140);
            this.pnlBackGrnd.TabIndex = 4;
            // 
            // lblUpdateDetails
            // 
            this.lblUpdateDetails.AutoSize = true;
            this.lblUpdateDetails.BackColor = Color.Transparent;
            this.lblUpdateDetails.Location = new System.Drawing.Point(94, 43);
            this.lblUpdateDetails.Name = "lblUpdateDetails";
            this.lblUpdateDetails.Size = new System.Drawing.Size(84, 13);
            this.lblUpdateDetails.TabIndex = 11;
            this.lblUpdateDetails.Text = "lblUpdateDetails";
            this.lblUpdateDetails.Visible = false;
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
            this.pctStatus.Location = new System.Drawing.Point(67, 77);
            this.pctStatus.Name = "pctStatus";
            this.pctStatus.Size = new System.Drawing.Size(200, 27);
            this.pctStatus.TabIndex = 9;
            this.pctStatus.TabStop = false;
            // 
            // CheckForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(400, 140);
            this.Controls.Add(this.pnlBackGrnd);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CheckForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Checking BioCAM Updates";
            this.Load += new EventHandler(this.CheckForm_Load);
            this.pnlBackGrnd.ResumeLayout(false);
            this.pnlBackGrnd.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.pctOver).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.pctStatus).EndInit();
            this.ResumeLayout(false);
        }
    }
}
