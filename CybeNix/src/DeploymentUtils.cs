/*
 * Gathers the static helpers the application uses around deployment: an elevation check, the
 * hand-off of a firmware upgrade to an elevated copy of the executable, prerequisite detection and
 * download-install, file type registration, and small registry-backed flags. The firmware path
 * runs in two stages: LaunchBioCAMUpgradeInitialization stops acquisition, starts the executable
 * with "/fwi" under the runas verb and streams the owner window handle, version and firmware bytes
 * to it through a named pipe, while LaunchBioCAMUpgrade shows the UpgradeForm dialog. Flags such
 * as the update status and the first-run marker are values under BWApp.RegistryBasePath in the
 * current user hive, read and written through the registry helpers at the end of the class. The
 * prerequisite and upgrade methods report failure by returning false or showing a message box.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Principal;
using CybeNix.Acquisition;
using System.Runtime.Serialization.Formatters.Binary;
using FwUpgrade;
using System.Net;
using CybeNix.GUI;
using CybeNix.GUI.Forms;
using System.IO;
using System.IO.Pipes;
using CybeNix.Configurations;

namespace CybeNix
{
	/// <summary>
	/// Utilities for deployment preparation and initialization
	/// </summary>
	public static class DeploymentUtils
	{
		//
		// Deployment
		// ==========
		//

		/// <summary>
		/// Check if the user has administrative priviliges
		/// </summary>
		public static bool IsUserAdministrator()
		{
			bool isAdmin;
			// Any exception while reading the current identity, not only an access denial, yields
			// false, so callers get a plain yes or no and never handle errors.
			try
			{
				WindowsIdentity user = WindowsIdentity.GetCurrent();
				WindowsPrincipal principal = new WindowsPrincipal(user);
				// The role check uses the token of the running process, so under UAC an
				// administrator account in a non-elevated process yields false.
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
		/// Launch the initialization procedure for BioCAM2 firmware upgrade
		/// </summary>
		public static void LaunchBioCAMUpgradeInitialization(Version firmwareVersion, byte[] firmware)
		{
			// In case the acquisition is in progress, it must be stopped
			if (AcqController.AcqStatus.IsAcquiring())
			{
				// Answering No returns with nothing changed; answering Yes terminates the
				// acquisition before any process is started.
				if (MessageBox.Show("The acquisition is in progress and you need to stop it in order to proceed. Do you want to stop the acquisition?", 
					"Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
					return;
				AcqController.Terminate(true);
			}

			// Start administrator privileged process, that can write to Program Files
			Process upgradeProcess = new Process();
			// The second instance started with "/fwi" is the init process that the pipe below
			// feeds.
			upgradeProcess.StartInfo.FileName = "CybeNix.exe";
			upgradeProcess.StartInfo.Arguments = "/fwi";
			// The runas verb takes effect only with shell execute, which raises the elevation
			// prompt; refusing it makes Start throw, which is handled below.
			upgradeProcess.StartInfo.UseShellExecute = true;
			upgradeProcess.StartInfo.Verb = "runas";
			// Without this the Exited handler is never raised, so neither the update info clearing
			// nor the driver reinitialization would run.
			upgradeProcess.EnableRaisingEvents = true;

			// Handle the process exit event
			upgradeProcess.Exited += new EventHandler((object sender, EventArgs e) =>
			{
				// If the BioCAM was upgraded during this process, remove the update info to prevent another
				// firmware upgrade licensing (just in case we'll need the license information in the future)
				if (upgradeProcess.ExitCode == 0)
					AppPreferences.Instance.updates.bioCAMUpdates.updateCheckInfo = null;

				// Reset the BioCAM device driver no matter what, since the device driver error could be the
				// exception from FwUpgrade
				AcqController.BioCam.Reinitialize();
			});

			// Create a named pipe to supply the init process with the data (the named pipe must be created
			// BEFORE the process is started, to guarantee that the init process can connect to it, when
			// it is ready)
			NamedPipeServerStream pipe = null;
			try
			{
				// Outbound only, so this side just writes. If the constructor throws, the
				// exception propagates and pipe stays null, so the finally skips disposal.
				pipe = new NamedPipeServerStream("CybeNixFwi", PipeDirection.Out);
				// Start throws when elevation is refused or the file cannot be launched; the
				// method then returns and the finally still disposes the pipe.
				try
				{
					// Start the initialization process
					upgradeProcess.Start();
				}
				catch (Exception)
				{
					MessageBox.Show("The procedure cannot proceed without administrative priviliges");
					return;
				}

				// Send the initialization data via pipe
				try
				{
					// Wait for a connection...
					pipe.WaitForConnection();
					// The reader must consume four items in this exact order: the main window
					// handle and the firmware version as BinaryFormatter graphs, then a 4-byte
					// length in this machine's byte order, then the raw firmware bytes.
					BinaryFormatter bf = new BinaryFormatter();
					bf.Serialize(pipe, MainForm.Instance.Handle);
					// WaitForPipeDrain blocks until the client has read everything written so far,
					// so each item is fully consumed before the next one is sent.
					pipe.WaitForPipeDrain();

					// Send the firmware version...
					bf.Serialize(pipe, firmwareVersion);
					pipe.WaitForPipeDrain();

					// Send the length of the firmware...
					pipe.Write(BitConverter.GetBytes(firmware.Length), 0, 4);
					// The length went out as the four bytes of an Int32; for example 131072 bytes
					// is sent as 00 00 02 00 on a little-endian machine, and the reader uses it to
					// size the firmware read.
					pipe.WaitForPipeDrain();

					// Send the firmware...
					pipe.Write(firmware, 0, firmware.Length);
					pipe.WaitForPipeDrain();
				}
				catch (IOException)
				{
					// If the init process aborts, kill it and show the error
					try
					{
						// Kill throws InvalidOperationException if the process has already exited
						// and Win32Exception if it cannot be terminated; both are ignored so the
						// error message is always shown.
						upgradeProcess.Kill();
					}
					catch (InvalidOperationException) { }
					catch (System.ComponentModel.Win32Exception) { }
					MessageBox.Show("An error occurred during the initialization procedure.");
				}
			}
			finally
			{
				// Runs on every path, including the early return after a failed Start, closing the
				// server end of the pipe.
				if (pipe != null)
					pipe.Dispose();
			}
		}

		/// <summary>
		/// Launch the BioCAM firmware upgrade dialog, considering platform capabilities
		/// </summary>
		/// <param name="ownerHandle">Owner handle (for UAC elevation)</param>
		/// <param name="firmwareVersion">Version of the firmware to be upgraded</param>
		/// <param name="firmware">Byte array of the firmware</param>
		/// <returns>True if the BioCAM was upgraded</returns>
		public static bool LaunchBioCAMUpgrade(IWin32Window ownerHandle, Version firmwareVersion, byte[] firmware)
		{
			// Only DialogResult.OK counts as an upgrade; any other result, including closing the
			// window, returns false, and the using disposes the form on both paths.
			using (UpgradeForm licForm = new UpgradeForm(firmware, firmwareVersion, BWApp.RegistryBasePath))
			{
				// Keeps the modal dialog out of the taskbar so it shows only under ownerHandle.
				licForm.ShowInTaskbar = false;
				if (licForm.ShowDialog(ownerHandle) == DialogResult.OK)
					return true;
			}
			return false;
		}

		//
		// Requirements
		// ============
		//

		/// <summary>
		/// Check if Visual C++ 2013 redistributables are installed
		/// </summary>
		public static bool IsVc2013Installed()
		{
			// Reads the Wow6432Node path for the x64 runtime entry; a missing key counts as not
			// installed.
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
				@"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\VC\Runtimes\x64"))
			{
				if (key == null)
					return false;
				Object o = key.GetValue("Installed");
				// The value must be a DWORD equal to 1; a string "1" or any other number returns
				// false.
				return ((o is Int32) && ((Int32)o == 1));
			}
		}

		/// <summary>
		/// Check if .NET Framework 4.5 is installed
		/// </summary>
		public static bool IsNet45Installed()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
				@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
			{
				if (key == null)
					return false;
				Object o = key.GetValue("Release");
				// Any Release DWORD at or above 378389 is accepted, so later framework releases
				// also pass; a missing key or a non-DWORD value reads as not installed.
				return ((o is Int32) && ((Int32)o >= 378389));
			}
		}

		/// <summary>
		/// Check if new CybeNix application is installed
		/// </summary>
		public static bool IsNewCybeNixInstalled()
		{
			// Same rule as the runtime check: the key must exist and hold an Installed DWORD equal
			// to 1.
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
				@"SOFTWARE\melreVan\CybeNix3.0"))
			{
				if (key == null)
					return false;
				Object o = key.GetValue("Installed");
				return ((o is Int32) && ((Int32)o == 1));
			}
		}

		/// <summary>
		/// Download and install a required vc_redist component
		/// </summary>
		/// <param name="url">URL to the component (.exe)</param>
		/// <param name="friendlyName">Friendly name of the component</param>
		/// <returns>True when success</returns>
		public static bool InstallComponent(string url, string friendlyName)
		{
			// The notice is modal, so the download starts only after the user dismisses it;
			// msgExit is appended to every fatal message below.
			MessageForm msgForm = new MessageForm("The current version of this application requires " + friendlyName + ", which is currently missing on this machine." +
				BWApp.NewLineSpaced + "The component will now be downloaded and installed.", BWMessageIcon.Info);
			msgForm.ShowInTaskbar = true;
			msgForm.StartPosition = FormStartPosition.CenterScreen;
			msgForm.ShowDialog();
			string msgExit = "The program cannot continue without the required component and will now exit." + Environment.NewLine +
				Environment.NewLine + "You may try to uninstall this program version and reinstal it from the melreVan's website.";
			// data, errorMsg and isComplete are written by the completion handler and read after
			// the polling loop; a non-null errorMsg marks failure, and on cancel it is empty so
			// the fatal message carries only msgExit.
			byte[] data = null; string errorMsg = null;
			bool isComplete = false;
			ProgressBarForm progForm = new ProgressBarForm("Dowloading " + friendlyName, 0, 100, "Please wait while downloading...", ProgressBarForm.Buttons.Cancel);
			ProgressBarForm.ProcessStatusChangedEventHandler progFormCb = null;
			using (WebClient client = new WebClient())
			{
				// Start the file download
				client.DownloadDataAsync(new Uri(url));

				// Show the progress form
				progForm.Show();

				// Update progress bar
				client.DownloadProgressChanged += new DownloadProgressChangedEventHandler((object sender, DownloadProgressChangedEventArgs e) =>
					progForm.UpdateOverallProgressBar(e.ProgressPercentage));

				// Handle the cancel request
				progForm.ProcessStatusChanged += progFormCb = new ProgressBarForm.ProcessStatusChangedEventHandler((object sender, ProgressBarForm.ProcessStatusChangedEventArgs e) =>
				{
					// The Cancel button's Aborted status reaches the client as CancelAsync, which
					// makes the completion handler run with Cancelled set.
					if (e.ProcessStatus == DataProcessing.ProcessStatus.Aborted)
						client.CancelAsync();
				});

				// Handle async. download completion
				client.DownloadDataCompleted += new DownloadDataCompletedEventHandler((object sender, DownloadDataCompletedEventArgs e) =>
				{
					// The progress form is closed on every outcome: success, error and cancel.
					progForm.Close();
					if (e.Cancelled)
						errorMsg = "";
					else if (e.Error != null)
						errorMsg = "An error occurred while downloading the file." + BWApp.NewLineSpaced; 
					else
						data = e.Result;
					// Set last, so when the loop sees it, data or errorMsg already holds the
					// outcome.
					isComplete = true;
				});
			}

			// Wait until the download is complete
			while (!isComplete)
			{
				// Pumping window messages every 100 ms keeps the progress form responsive and lets
				// the download events and the Cancel click run while this method blocks.
				Application.DoEvents();
				System.Threading.Thread.Sleep(100);
			}

			// Check if an error occurred
			if (errorMsg != null)
			{
				msgForm = new MessageForm(errorMsg + msgExit, BWMessageIcon.FatalError);
				msgForm.ShowInTaskbar = true;
				msgForm.StartPosition = FormStartPosition.CenterScreen;
				msgForm.ShowDialog();
				return false;
			}

			// Save data to file system
			string tempPath = BWApp.GenerateTempFilePath(".exe");
			// FileMode.CreateNew throws if the generated path already exists, so an existing file
			// is never overwritten.
			using (FileStream stream = new FileStream(tempPath, FileMode.CreateNew))
				stream.Write(data, 0, data.Length);

			// Run the downloaded file
			Process proc = new Process();
			proc.StartInfo.FileName = tempPath;
			proc.StartInfo.UseShellExecute = true;
			// The installer runs elevated; refusing the prompt makes Start throw, which shows the
			// fatal message.
			proc.StartInfo.Verb = "runas";
			try
			{
				proc.Start();
			}
			catch (Exception)
			{
				msgForm = new MessageForm("An error occurred while installing the required component. " + msgExit, BWMessageIcon.FatalError);
				msgForm.ShowInTaskbar = true;
				msgForm.StartPosition = FormStartPosition.CenterScreen;
				msgForm.ShowDialog();
				return false;
			}
			// Blocks until the installer exits; any non-zero exit code is treated as a failed
			// install.
			proc.WaitForExit();
			if (proc.ExitCode != 0)
			{
				msgForm = new MessageForm("An error occurred while installing the required component. " + msgExit, BWMessageIcon.FatalError);
				msgForm.ShowInTaskbar = true;
				msgForm.StartPosition = FormStartPosition.CenterScreen;
				msgForm.ShowDialog();
				return false;
			}

			return true;
		}

		//
		// File association
		// ================
		//

		/// <summary>
		/// Restore file association in registry
		/// </summary>
		public static void RestoreFileAssociation()
		{
			// Each extension gets two layers under ClassesRoot: the extension key, whose default
			// value (the empty value name) names a ProgID, and the ProgID key holding the
			// description, DefaultIcon and open command. The shell replaces "%1" with the opened
			// file's path, and both paths are quoted so spaces survive. Exceptions from
			// CreateSubKey, such as missing rights, propagate to the caller.
			CreateRegistryKeyCR(".brw", RegistryValueKind.String, "", "melreVan.CybeNix.BRWFile");
			CreateRegistryKeyCR("melreVan.CybeNix.BRWFile", RegistryValueKind.String, "", "CybeNix Raw Data File");
			CreateRegistryKeyCR("melreVan.CybeNix.BRWFile\\DefaultIcon", RegistryValueKind.String, "", BWApp.StartupPath + @"\Resources\brw.ico");
			CreateRegistryKeyCR("melreVan.CybeNix.BRWFile\\shell\\open\\command", RegistryValueKind.String, "", "\"" + BWApp.StartupFilePath + "\" \"%1\"");

			// Same four-entry layout for the .bxr result files, with their own ProgID and icon.
			CreateRegistryKeyCR(".bxr", RegistryValueKind.String, "", "melreVan.CybeNix.BXRFile");
			CreateRegistryKeyCR("melreVan.CybeNix.BXRFile", RegistryValueKind.String, "", "CybeNix Result Data File");
			CreateRegistryKeyCR("melreVan.CybeNix.BXRFile\\DefaultIcon", RegistryValueKind.String, "", BWApp.StartupPath + @"\Resources\bxr.ico");
			CreateRegistryKeyCR("melreVan.CybeNix.BXRFile\\shell\\open\\command", RegistryValueKind.String, "", "\"" + BWApp.StartupFilePath + "\" \"%1\"");
		}

		//
		// Application update
		// ==================
		//

		private static int UPDATE_STATUS_PENDING = 4085;
		/// <summary>
		/// The status is stored as one of these two DWORD markers; only an exact match with
		/// UPDATE_STATUS_PENDING means pending, and any other value reads as no pending update.
		/// </summary>
		private static int UPDATE_STATUS_NONE = 161;

		/// <summary>
		/// Enable/disable automatic update download on next update check
		/// </summary>
		public static void SetStatusRequiredUpdate(bool isPending)
		{
			// Writes only when the base key already exists, otherwise nothing is stored; the int
			// goes through a string and back, so it is written as a DWORD.
			string keyPath = BWApp.RegistryBasePath;
			string valueName = "Status";
			string valueData = (isPending ? DeploymentUtils.UPDATE_STATUS_PENDING : DeploymentUtils.UPDATE_STATUS_NONE).ToString();
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
			{
				if (key != null)
					key.SetValue(valueName, Convert.ToInt32(valueData));
			}
		}

		/// <summary>
		/// Check if automatic update download is pending
		/// </summary>
		public static bool IsRequiredUpdatePending()
		{
			string keyPath = BWApp.RegistryBasePath;
			string valueName = "Status";
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
			{
				if (key != null)
				{
					object val = key.GetValue(valueName);
					if (val != null)
					{
						if (val is Int32)
							return (((Int32)val) == DeploymentUtils.UPDATE_STATUS_PENDING);
					}
				}
				// Reached when the key or the value is missing or the value is not a DWORD; the
				// base key is created if needed and the value is reset to UPDATE_STATUS_NONE, so a
				// wrong-typed value is replaced.
				DeploymentUtils.CreateRegistryKeyCU(keyPath, valueName, DeploymentUtils.UPDATE_STATUS_NONE);
			}
			return false;
		}

		//
		// Miscellaneous
		// ===============
		//

		/// <summary>
		/// Check if it is the first CybeNix run
		/// </summary>
		public static bool IsFirstRun()
		{
			// Returns true while the stored DWORD is 1 and false for any other DWORD; a missing
			// key or value, or one of another type, is written as 1 and reported as a first run.
			string keyPath = BWApp.RegistryBasePath;
			string valueName = "IsFirstRun";
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
			{
				if (key != null)
				{
					object val = key.GetValue(valueName);
					if (val != null)
					{
						if (val is Int32)
							return ((Int32)val) == 1;	// Always return 1 until is not cleared
					}
				}
				// In case the registry value is not available (e.g. first time)
				DeploymentUtils.CreateRegistryKeyCU(keyPath, valueName, 1);
			}

			return true;
		}

		/// <summary>
		/// Clear the first run notification state in registry
		/// </summary>
		public static void ClearFirstRun()
		{
			string keyPath = BWApp.RegistryBasePath;
			string valueName = "IsFirstRun";
			int valueData = 0;
			// Writes 0 only if the base key exists; because IsFirstRun creates the key, calling it
			// first guarantees that the clear is stored.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
			{
				if (key != null)
					key.SetValue(valueName, valueData);
			}
		}

		/// <summary>
		/// Get current user's registry key value (Can be a subkey name)
		/// </summary>
		/// <param name="registryKey">path of the registry key without the main key (e.g. \\Software\\melreVan)</param>
		/// <param name="valueName">value key name</param>
		/// <returns>value</returns>
		public static Object GetRegistryKeyValueCU(string registryKey, string valueName)
		{
			// Returns null both for a missing key and for a missing value, so callers cannot tell
			// the two apart.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKey))
			{
				if (key == null)
					return null;
				return key.GetValue(valueName);
			}
		}

		/// <summary>
		/// Set current user's registry key value
		/// </summary>
		/// <param name="registryKey">path of the registry key without the main key (e.g. \\Software\\melreVan)</param>
		/// <param name="valueName">value key name</param>
		/// <param name="value">value</param>
		public static void SetRegistryKeyValueCU(string registryKey, string valueName, Object value)
		{
			// A missing key is not created; the write is skipped without notice.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKey, true))
			{
				if (key != null)
					key.SetValue(valueName, value);
			}
		}

		/// <summary>
		/// Create or delete a current user's registry key value (can be also a key, if valueName is null)
		/// </summary>
		/// <param name="subKey">path of the registry key without the main key (e.g. \\Software\\melreVan)</param>
		/// <param name="valueType">type of the value to be inserted</param>
		/// <param name="valueName">value name (leave null for subkey entry)</param>
		/// <param name="valueData">value</param>
		public static void CreateRegistryKeyCU(string subKey, RegistryValueKind valueType, string valueName = "", object valueData = null)
		{
			// CreateSubKey opens the key or creates the whole path; a null valueName leaves just
			// the key, while the default "" writes the key's default value with the given kind.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(subKey))
			{
				if (valueName != null)
					key.SetValue(valueName, valueData, valueType);
			}
		}

		/// <summary>
		/// Create or delete a local machine's registry key value (can be also a key, if valueName is null)
		/// </summary>
		/// <param name="subKey">path of the registry key without the main key (e.g. \\Software\\melreVan)</param>
		/// <param name="valueType">type of the value to be inserted</param>
		/// <param name="valueName">value name (leave null for subkey entry)</param>
		/// <param name="valueData">value</param>
		public static void CreateRegistryKeyLM(string subKey, RegistryValueKind valueType, string valueName = "", object valueData = null)
		{
			// Same as the current user variant but under LocalMachine, which needs write rights
			// there.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKey))
			{
				if (valueName != null)
					key.SetValue(valueName, valueData, valueType);
			}
		}

		/// <summary>
		/// Create or delete a classes root's registry key value (can be also a key, if valueName is null)
		/// </summary>
		/// <param name="subKey">path of the registry key without the main key (e.g. \\Software\\melreVan)</param>
		/// <param name="valueType">type of the value to be inserted</param>
		/// <param name="valueName">value name (leave null for subkey entry)</param>
		/// <param name="valueData">value</param>
		public static void CreateRegistryKeyCR(string subKey, RegistryValueKind valueType, string valueName = "", object valueData = null)
		{
			// Same pattern under ClassesRoot; RestoreFileAssociation relies on the "" default to
			// set each key's default value.
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(subKey))
			{
				if (valueName != null)
					key.SetValue(valueName, valueData, valueType);
			}
		}

		/// <summary>
		/// Create or delete a current user's registry key value (can be also a key, if valueName is null)
		/// </summary>
		/// <param name="subKey">path of the registry key without the main key (e.g. \\Software\\melreVan)</param>
		/// <param name="valueName">value name (leave null for subkey entry)</param>
		/// <param name="valueData">value</param>
		public static void CreateRegistryKeyCU(string subKey, string valueName = null, object valueData = null)
		{
			// Without a kind, SetValue infers it from the .NET type of valueData, e.g. an int
			// becomes a DWORD. Calls with a string second argument, such as (keyPath, valueName,
			// 1), bind to this overload.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(subKey))
			{
				if (valueName != null)
					key.SetValue(valueName, valueData);
			}
		}

		/// <summary>
		/// Create or delete a local machine's registry key value (can be also a key, if valueName is null)
		/// </summary>
		/// <param name="registryKey">path of the registry key without the main key (e.g. \\Software\\melreVan)</param>
		/// <param name="valueName">value name (leave null for subkey entry)</param>
		/// <param name="valueData">value</param>
		public static void CreateRegistryKeyLM(string registryKey, string valueName = null, object valueData = null)
		{
			// LocalMachine counterpart of the inferring overload; the kind again follows the type
			// of valueData.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(registryKey))
			{
				if (valueName != null)
					key.SetValue(valueName, valueData);
			}
		}

		/// <summary>
		/// Create or delete a local machine's registry key value (can be also a key, if valueName is null) without exceptions
		/// </summary>
		/// <param name="registryKey">path of the registry key without the main key (e.g. \\Software\\melreVan)</param>
		/// <param name="valueName">value name (leave null for subkey entry)</param>
		/// <param name="valueData">value</param>
		public static void TryCreateRegistryKeyLM(string registryKey, string valueName = null, string valueData = null)
		{
			// Any exception, such as lacking rights under LocalMachine, is swallowed, so the
			// caller cannot tell whether the write happened.
			try
			{
				DeploymentUtils.CreateRegistryKeyLM(registryKey, valueName, valueData);
			}
			catch { }
		}
	}
}
