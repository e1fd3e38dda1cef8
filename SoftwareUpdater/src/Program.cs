/*
 * Runs as a two-stage updater. A first start without /launcher checks for administrator rights,
 * compiles the launcher source held in resources into launcher.exe beside the executable, and
 * starts it with the updater name and all arguments. A start with /launcher reads the options into
 * static fields and opens Updater3BrainForm. UpdateSoftware, which reports through an
 * IUpdaterForm, stops the target application and asks UpdateChecker for the file list. It then
 * downloads each file into the Download folder, copies them into the application folder and runs
 * optional scripts, checking that every path stays inside its base folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Security.Policy;
using System.Security.Principal;
using System.Reflection;
using UpdateUtils.UpdateServices;
using UpdateUtils;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.Linq;
using System.Threading;

namespace SoftwareUpdater
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // logInEn selects the English text in every message below, and it is set before the
            // admin check so that this first message is already English.
            logInEn = true; 

            // The check runs before either stage, so without administrator rights nothing is
            // compiled, started or updated.
            if (!IsUserAdministrator())
            {
                MessageBox.Show(logInEn
                    ? "You need admin rights to run the updater. The updater can not run and will exit."
                    : "Sono necessari diritti di amministratore per eseguire l'updater.");
                return;
            }

            // args.Contains compares whole arguments exactly, so /launcher must be passed as it
            // stands, in lower case.
            if (!args.Contains("/launcher"))
            {
                // A launcher.exe in the current directory is removed, but the compiled one is
                // written to the executable's folder; these are the same file only when the
                // working directory is that folder.
                if (File.Exists("launcher.exe"))
                    File.Delete("launcher.exe");

                string pathOut = Path.Combine(Path.GetDirectoryName(
                    System.Reflection.Assembly.GetEntryAssembly().Location), "launcher.exe");

                CompilerResults results = null;

                try
                {
                    // The launcher is compiled at run time by the v4.0 C# compiler from the
                    // Launcher resource text, referencing only mscorlib and System.Core.
                    CSharpCodeProvider cc = new CSharpCodeProvider(new Dictionary<string, string> { { "CompilerVersion", "v4.0" } });
                    CompilerParameters icc = new CompilerParameters(new[] { "mscorlib.dll", "System.Core.dll" }, "launcher.exe", false);
                    // GenerateExecutable produces an .exe and not a DLL, and OutputAssembly
                    // replaces the plain file name given to the constructor with the full path.
                    icc.GenerateExecutable = true;
                    icc.OutputAssembly = pathOut;
                    results = cc.CompileAssemblyFromSource(icc, Properties.Resources.Launcher);
                }
                catch (Exception ex)
                {
                    MessageBox.Show((logInEn
                        ? "An error occurred while launching the updater. Error: "
                        : "Errore durante il lancio dell'updater. Errore: ") + ex.ToString(), "Error");
                }

                if (!results.Errors.HasErrors)
                {
                    try
                    {
                        Process processStart;
                        // The launcher receives SoftwareUpdater.exe as its first argument,
                        // followed by the original arguments joined with spaces. It starts in the
                        // executable's folder without a window.
                        processStart = new Process
                        {
                            StartInfo =
                        {
                            FileName = pathOut,
                            Arguments = "SoftwareUpdater.exe " + string.Join(" ", args),
                            WorkingDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location),
                            CreateNoWindow = true,
                            WindowStyle = ProcessWindowStyle.Hidden
                        }
                        };
                        processStart.Start();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show((logInEn
                            ? "An error occurred while launching the updater. If you keep on experiencing this problem, please contact the customer support. Error: "
                            : "Errore durante il lancio dell'updater. ") + ex.Message, "Error");
                    }
                }
                else
                {                     
                    // The error count and the first compiler message are shown before the general
                    // error text.
                    MessageBox.Show(results.Errors.Count.ToString());
                    MessageBox.Show(results.Errors[0].ErrorText);
                    MessageBox.Show(logInEn
                        ? "An error occurred while launching the updater. Please contact the customer support. Error: COMPILE_ERROR"
                        : "Errore durante il lancio dell'updater. Errore: COMPILE_ERROR", "Error");
                }
            }
            else
            {
                // Options match by prefix, ignoring case. Valued options take the text between the
                // first and second '='. For example /ExeName=App sets exeName to App, and a later
                // repeat of the same option overwrites the earlier value.
                foreach (string param in args)
                {
                    if (param.ToLower().StartsWith("/exename="))
                        exeName = param.Split('=')[1];
                    else
                        if (param.ToLower().StartsWith("/codename="))
                            codeName = param.Split('=')[1];
                        else
                            if (param.ToLower().StartsWith("/serverfoldername="))
                                serverFolderName = param.Split('=')[1];
                            else
                                if (param.ToLower().StartsWith("/appid="))
                                    appId = param.Split('=')[1];
                                else
                                    if (param.ToLower().StartsWith("/updatefiles"))
                                        updateAll = true;
                                    else
                                        if (param.ToLower().StartsWith("/exactcopy"))
                                            exactCopy = true;
                                        else
                                            if (param.ToLower().StartsWith("/appinfodll"))
                                                appInfoDll = param.Split('=')[1];
                }

                // codeName and serverFolderName fall back to exeName, so /exeName=App alone gives
                // all three the value App.
                if (string.IsNullOrEmpty(codeName)) codeName = exeName;
                if (string.IsNullOrEmpty(serverFolderName)) serverFolderName = exeName;

                // exeName is the only required option; without it the form is never opened.
                if (string.IsNullOrEmpty(exeName))
                {
                    MessageBox.Show(logInEn
                        ? "Missing param /exeName=<PROJECT_NAME>"
                        : "Specificare /exeName=<NOME_PROGETTO> per eseguire l''aggiornamento"
                        , "Error");
                    return;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Updater3BrainForm());
            }            
        }

        /// <summary>
        /// Any failure to read the current identity counts as not administrator, so Main exits at
        /// once.
        /// </summary>
        public static bool IsUserAdministrator()
        {
            bool isAdmin;
            try
            {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException)
            {
                isAdmin = false;
            }
            catch (Exception)
            {
                isAdmin = false;
            }
            return isAdmin;
        }

        /// <summary>
        /// The value is read from the APPPATH data of the current AppDomain, which must be set
        /// before first use. A trailing backslash is added so that plain concatenation works; for
        /// example C:\App becomes C:\App\ and DownloadPath becomes C:\App\Download.
        /// </summary>
        public static string ApplicationPath
        {
            get
            {   
                String appPath = (String)AppDomain.CurrentDomain.GetData("APPPATH");
                if (!appPath.EndsWith(@"\")) appPath += @"\";
                return appPath;
            }
        }
        public static string DownloadPath
        {
            get
            {
                return ApplicationPath + "Download";
            }
        }
        

        #region Variabili globali SoftwareUpdater

        /// <summary>
        /// Set by /updatefiles and /exactcopy and passed to UpdateChecker.IsUpdateAvailable;
        /// exactCopy also makes UpdateSoftware delete every path in the returned delete list.
        /// </summary>
        public static bool updateAll = false;
        public static bool exactCopy = false;
        /// <summary>
        /// exeName is both the process name stopped before the update and the program that
        /// RestartCallingApp starts.
        /// </summary>
        public static string exeName = "";
        public static string codeName = "";

        /// <summary>
        /// Contiene il nome della cartella sul server per il download dei files
        /// </summary>
        public static string serverFolderName = "";

        /// <summary>
        /// Usato per il controllo di versione
        /// </summary>
        public static string appId = "";

        /// <summary>
        /// Usato per il controllo di versione
        /// </summary>
        public static string appInfoDll = "";

        #endregion
        public static bool logInEn = false;

        #region UpdateSoftware

        /// <summary>
        /// Holds the running total before the current file and that file's size. The download
        /// progress handler is registered once and always reads the entry for the file being
        /// fetched.
        /// </summary>
        private static int[] totalProgressHelpValues;

        /// <summary>
        /// One UpdateProgress instance serves the update check, every file download and the
        /// progress event.
        /// </summary>
        static UpdateProgress updater = new UpdateProgress();
        public static void UpdateSoftware(IUpdaterForm updaterForm, string onStartRunCommandFile = null, string onFinishRunCommandFile = null)
        {
            try
            {
                #region kill

                // Every process with that name is killed without waiting for it to exit;
                // GetProcessesByName expects the name without the .exe extension.
                foreach (var p in Process.GetProcessesByName(exeName))
                {
                    p.Kill();
                }

                #endregion kill

                updaterForm.LogStart(logInEn ? "Checking for updates..." : "Ricezione elenco file...");
                // DoEvents lets the form handle pending paint and input between the long steps of
                // this method.
                Application.DoEvents();

                #region get file list

                DataTable list;
                List<string> deleteList;
                bool serverFilesChanged;

                // It reports whether there is anything to update. It fills list with one row per
                // file, holding FileName, Path, Size, DateTime and Download, and fills deleteList
                // with the paths to remove.
                if (UpdateChecker.IsUpdateAvailable(updater, serverFolderName, appId, ApplicationPath, appInfoDll, updateAll, exactCopy, out serverFilesChanged, out list, out deleteList))
                {
                    updaterForm.LogEnd(logInEn ? "done" : "fatto");

                    #region Start

                    // Only rows marked Download count toward the byte total and the file count.
                    int totalSize = 0;
                    int numFiles = 0;
                    foreach (DataRow fileRow in list.Rows)
                    {
                        if ((bool)fileRow["Download"])
                        {
                            totalSize += (int)fileRow["Size"];
                            numFiles++;
                        }
                    }

                    // Reservation for time to copy files
                    int timeToCopy = (int)((double)totalSize * 0.01 / numFiles);

                    // The total bar spans the bytes to download plus timeToCopy for each copied
                    // file, where timeToCopy is 1% of the total size divided by the file count.
                    // For example, 3 files of 200000 bytes give totalSize 600000, timeToCopy 2000
                    // and a maximum of 606000.
                    updaterForm.SetFileProgressMax(100);
                    updaterForm.SetTotalProgressMax(totalSize + timeToCopy * numFiles);

                    int totalProgressValue = 0;
                    updaterForm.SetTotalProgressValue(totalProgressValue);
                    Application.DoEvents();

                    #endregion

                    // With exactCopy, the listed files are deleted before any download, and a file
                    // that cannot be deleted is skipped without a message.
                    if (exactCopy)
                    {
                        foreach (string path in deleteList)
                        {
                            try { File.Delete(path); }
                            catch { }
                        }
                    }

                    #region download

                    updaterForm.LogStart(logInEn
                        ? string.Format("Downloading {0} file(s) [{1} Kb]", numFiles, totalSize / 1024)
                        : string.Format("Download di {0} file(s) [{1} Kb]", numFiles, totalSize / 1024));

                    Thread.Sleep(500);

                    // Each report sets the file bar to the percentage received and the total bar
                    // to the running total plus the same share of the current file's size. For
                    // example, with 10000 bytes done before, a 4000-byte file and 1000 bytes
                    // received, the file bar shows 25 and the total 11000. Reports beyond the
                    // expected byte count are ignored.
                    updater.DownloadProgressChanged += new EventHandler<UpdateUtils.DownloadProgressChangedEventArgs>((o, e) =>
                        {
                            if (e.BytesReceived <= e.TotalBytesToReceive)
                            {
                                updaterForm.SetFileProgressValue((int)((double)e.BytesReceived * 100 / e.TotalBytesToReceive));
                                updaterForm.SetTotalProgressValue(totalProgressHelpValues[0] + (int)(totalProgressHelpValues[1] * (double)e.BytesReceived / e.TotalBytesToReceive));
                            }
                        });

                    // Only rows with Download true, sorted by file name; the same view drives both
                    // the download loop and the copy loop, so files are copied in the order they
                    // were fetched.
                    DataView dataView = new DataView(list, "Download=true", "FileName ASC", DataViewRowState.CurrentRows);
                    foreach (DataRowView dvFile in dataView)
                    {
                        totalProgressHelpValues = new int[] { totalProgressValue, (int)dvFile["Size"] };

                        string fileNameMsg = dvFile["FileName"].ToString();
                        // The DevExpress. prefix is dropped only from the name shown in the
                        // English message; the file keeps its name.
                        fileNameMsg = fileNameMsg.Replace("DevExpress.", "");
                        updaterForm.LogStart(logInEn
                            ? string.Format("Downloading {0} ...", Path.Combine(dvFile["Path"].ToString(), fileNameMsg))
                            : string.Format("Download del file {0} ...", Path.Combine(dvFile["Path"].ToString(), dvFile["FileName"].ToString())));

                        // A failed download ends the update before any file is copied or any
                        // script runs, and files already downloaded stay in the Download folder.
                        if (!DownloadFile(dvFile))
                        {
                            updaterForm.LogError(logInEn
                                ? string.Format("Error while downloading {0}", dvFile["FileName"].ToString())
                                : string.Format("Errore durante il download del file {0}", dvFile["FileName"].ToString()));
                            return;
                        }

                        updaterForm.LogEnd(logInEn ? "done" : "fatto");

                        //update progress
                        updaterForm.SetFileProgressValue(100);

                        // The total is rebuilt from the saved start plus the full file size, so it
                        // is exact whatever the last progress report was.
                        totalProgressValue = totalProgressHelpValues[0] + (int)dvFile["Size"];
                        updaterForm.SetTotalProgressValue(totalProgressValue);
                        Application.DoEvents();
                    }

                    #endregion

                    #region run script

                    // The start script runs after all downloads and before any file is copied.
                    if (onStartRunCommandFile != null)
                    {
                        updaterForm.LogStart(logInEn
                            ? string.Format("Running script {0} ...", onStartRunCommandFile)
                            : string.Format("Esecuzione script {0} ...", onStartRunCommandFile));
                        RunCommand(list, onStartRunCommandFile);
                    }

                    #endregion

                    #region update files

                    foreach (DataRowView dvFile in dataView)
                    {
                        updaterForm.LogStart(logInEn
                            ? string.Format("Updating file {0} ...", Path.Combine(dvFile["Path"].ToString(), dvFile["FileName"].ToString()))
                            : string.Format("Aggiornamento del file {0} ...", Path.Combine(dvFile["Path"].ToString(), dvFile["FileName"].ToString())));

                        // A copy failure stops the update here, so files earlier in name order are
                        // already replaced and later ones are not.
                        if (!UpdateFile(dvFile))
                        {
                            updaterForm.LogError(logInEn
                                ? string.Format("Error while updating {0}", dvFile["FileName"].ToString())
                                : string.Format("Errore durante l'aggiornamento del file {0}", dvFile["FileName"].ToString()));
                            return;
                        }

                        updaterForm.LogEnd(logInEn ? "done" : "fatto");

                        // Each copied file adds timeToCopy, so the bar reaches its maximum after
                        // the last file.
                        totalProgressValue += timeToCopy;
                        updaterForm.SetTotalProgressValue(totalProgressValue);
                        Application.DoEvents();
                    }

                    #endregion

                    // The Download folder is removed only after every copy succeeded, and a
                    // failure to delete it is ignored.
                    DeleteFolder(DownloadPath);

                    #region run script

                    if (onFinishRunCommandFile != null)
                    {
                        updaterForm.LogStart(logInEn
                            ? string.Format("Running script {0} ...", onFinishRunCommandFile)
                            : string.Format("Esecuzione script {0} ...", onFinishRunCommandFile));
                        RunCommand(list, onFinishRunCommandFile);
                    }

                    #endregion
                    updaterForm.LogSuccess(logInEn ? "Successfully Updated! Restarting..." : "Aggiornamento completato");
                }
                else
                {
                    updaterForm.LogSuccess(logInEn ? "No applicable updates were found. Exiting..." : "Nessun aggiornamento trovato");
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Any exception that escapes the steps above, including one from the update check
                // or a script, ends the update with its message in the log.
                updaterForm.LogError(logInEn
                    ? string.Format("Error while updating: {0}", ex.Message)
                    : string.Format("Errore durante l'aggiornamento: {0}", ex.Message));
            }
        }
        #endregion



        static void RunCommand(DataTable files, string filename)
        {
            // The script runs only if exactly one downloaded, non-empty row has that file name.
            // Single quotes are doubled so that a name containing ' does not break the DataView
            // filter expression.
            string filter = string.Format("FileName='{0}' AND Download=true AND Size > 0", filename.Replace("'", "''"));
            DataView view = new DataView(files, filter, "FileName ASC", DataViewRowState.CurrentRows);
            if (view.Count == 1)
            {
                string fileName = view[0]["FileName"].ToString();
                string tmpPath = view[0]["Path"].ToString();
                tmpPath = tmpPath == "." ? "" : tmpPath;
                string fromPath = Path.Combine(Program.DownloadPath, tmpPath);
                string fullFromPath = Path.Combine(fromPath, fileName);
                // The combined path must stay inside the Download folder, so a name or path
                // containing .. or a rooted path cannot run a file elsewhere.
                if (!IsUnderFolder(Program.DownloadPath, fullFromPath))
                    return;
                ProcessStartInfo psi = new ProcessStartInfo(fullFromPath);
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.RedirectStandardError = true;
                psi.RedirectStandardOutput = true;
                // The application folder is passed in quotes as the only argument, so a folder
                // name containing spaces stays a single argument.
                psi.Arguments = string.Format("\"{0}\"", ApplicationPath);
                Process p = Process.Start(psi);
                // Both streams are read asynchronously so a script with a lot of output cannot
                // block on a full pipe; no handler takes the lines, and the updater waits for the
                // script to exit.
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Copies one downloaded file from its place under DownloadPath to the same relative place
        /// under ApplicationPath. Any exception gives false, which UpdateSoftware treats as a
        /// failed update.
        /// </summary>
        static bool UpdateFile(DataRowView file)
        {
            string fileName = file["FileName"].ToString();
            string tmpPath = file["Path"].ToString();

            try
            {
                // A Path of "." means the base folder itself, so it becomes empty before
                // Path.Combine.
                tmpPath = tmpPath == "." ? "" : tmpPath;
                string fromPath = Path.Combine(Program.DownloadPath, tmpPath);
                string fullFromPath = Path.Combine(fromPath, fileName);
                string toPath = Path.Combine(Program.ApplicationPath, tmpPath);
                string fullToPath = Path.Combine(toPath, fileName);

                // Both the source and the target must stay inside their base folders, so a row
                // cannot make the copy read or write outside them.
                if (!IsUnderFolder(Program.DownloadPath, fullFromPath) || !IsUnderFolder(Program.ApplicationPath, fullToPath))
                    return false;

                CreateFolder(toPath);

                // File.Copy with overwrite fails on a read-only target, so only that attribute is
                // cleared and the others are kept.
                if (File.Exists(fullToPath))
                    File.SetAttributes(fullToPath, File.GetAttributes(fullToPath) & ~FileAttributes.ReadOnly);

                File.Copy(fullFromPath, fullToPath, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches one file from the update service, writes it under DownloadPath and sets its last
        /// write time to the row's DateTime; a non-ok result or any exception gives false.
        /// </summary>
        static bool DownloadFile(DataRowView file)
        {
            string fileName = file["FileName"].ToString();
            string tmpPath = file["Path"].ToString();

            try
            {
                // Here "." becomes ".\" instead of empty, so the relative path sent to GetFile
                // starts with ".\"; Path.GetFullPath still resolves the local file to the Download
                // folder.
                tmpPath = tmpPath == "." ? ".\\" : tmpPath;
                string fromPath = Path.Combine(Program.DownloadPath, tmpPath);
                string fullFromPath = Path.Combine(fromPath, fileName);
                if (!IsUnderFolder(Program.DownloadPath, fullFromPath))
                    return false;
                CreateFolder(fromPath);

                byte[] Buffer = null;
                // The service is asked by server folder, application id and relative path, and a
                // result other than ok means no data was received.
                WSResult result = updater.GetFile(serverFolderName, appId, Path.Combine(tmpPath, fileName));
                if (result.ResultCode != ServiceResultCode.ok)
                {
                    return false;
                }
                else
                {
                    Buffer = result.BufferData;
                }

                // FileMode.Create replaces any earlier copy of the file in the Download folder.
                FileStream stream = new FileStream(fullFromPath, FileMode.Create);
                stream.Write(Buffer, 0, Buffer.Length);
                stream.Close();
                stream.Dispose();
                stream = null;

                File.SetLastWriteTime(fullFromPath, (DateTime)file["DateTime"]);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool IsUnderFolder(string baseFolder, string path)
        {
            // Both paths are made absolute and the base gets a trailing separator before the
            // case-insensitive prefix test. So C:\App\Download\x passes, C:\App\Download2\x fails,
            // and C:\App\Download\..\x fails once the .. is resolved.
            string fullBase = Path.GetFullPath(baseFolder);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                fullBase += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        static void CreateFolder(string path)
        {
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        static void DeleteFolder(string path)
        {
            // Deletes the folder and everything in it; any failure leaves it in place without an
            // error.
            if (Directory.Exists(path))
            {
                try
                {
                    Directory.Delete(path, true);
                }
                catch { }
            }
        }

        public static void RestartCallingApp(string args = "")
        {
            // Starts the program named by exeName with the given arguments and does not wait for
            // it.
            Process process = new Process()
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = exeName,
                    Arguments = args
                }
            };
            process.Start();
        }
    }
}
