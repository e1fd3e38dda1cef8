/*
 * Manages Windows driver packages and device driver installs for a USB device. An instance holds
 * an open HKLM registry key in which PreInstallDriver records, per INF base name, the driver-store
 * path and the DriverVer text of each preinstalled package. SearchPreinstalledDriverInfo and
 * UninstallDriverByName read those values back, and the uninstall falls back to scanning the
 * driver store. Static helpers read fields out of INF text, find present devices by hardware ID
 * through SetupAPI, and check, update or install a device's driver. Failing static calls leave a
 * message in one shared static field, which GetLastWin32Error returns.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.ComponentModel;
using System.Text;
using System.Security.Policy;
using System.Security.Principal;
using System.IO;
using System.Threading.Tasks;
using System.Globalization;

namespace BioCAMUSB
{

    /// <summary>
    /// Each instance must be disposed to close the registry key. Value names are built from the INF
    /// file name without extension plus a suffix constant, so "device.inf" maps to "deviceInfPath"
    /// and "deviceDriverVer".
    /// </summary>
    public class DriverManager : IDisposable
    {

        /// <summary>
        /// Driver constants
        /// </summary>
        public const string REG_KEY_PATH = "InfPath";
        /// <summary>
        /// Used both as the keyword the INF scanners look for and as the suffix of the registry
        /// value that holds the version text.
        /// </summary>
        public const string REG_KEY_DRIVERVER = "DriverVer";
        public const string DRIVER_DEVICE_DESC = "melreVan BioCAM";

        /// <summary>
        /// Opened once in the constructor and read or written by every instance method; null only
        /// if the constructor threw.
        /// </summary>
        RegistryKey keyPath;

        public DriverManager(string regSubKeyName)
        {
            // CreateSubKey opens the key if it exists or creates it, with write access; under
            // LocalMachine this needs administrative rights or it throws.
            keyPath = Registry.LocalMachine.CreateSubKey(regSubKeyName);
        }

        /// <summary>
        /// Returns the DriverVer directive's value text, or empty on any failure. Example:
        /// "DriverVer = 07/31/2017, 4.5.3.10383" loses its spaces, then the first 10 characters
        /// (the 9-letter key plus the character after it) are cut, leaving
        /// "07/31/2017,4.5.3.10383".
        /// </summary>
        private string GetInfDriverVerDirective(string infFullPath)
        {
            try
            {
                using (FileStream fs = File.Open(infFullPath, FileMode.Open))
                {
                    var sr = new StreamReader(fs);
                    var lineValue = string.Empty;
                    var driverVerKey = REG_KEY_DRIVERVER;
                    // Stops at the first line that contains the keyword, case-sensitively, or at
                    // end of stream. If no line matches, the last line read goes through the same
                    // steps, and any throw from there ends in the empty result.
                    while (sr.Peek() != -1 && !lineValue.Contains(driverVerKey))
                    {
                        lineValue = sr.ReadLine();
                    }
                    //clean up directive
                    lineValue = lineValue.Replace(" ", "");
                    //Remove "DriverVer" key
                    lineValue = lineValue.Substring(driverVerKey.Length + 1, lineValue.Length - driverVerKey.Length - 1);

                    //validate
                    DriverVer.Parse(lineValue);
                    // Reached only if the Parse call above did not throw, so malformed text never
                    // gets stored in the registry as a version.
                    return lineValue;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs dpinst to install driver.
        /// </summary>
        public bool PreInstallDriver(string infFullPath)
        {
            // Checked before any registry or driver-store change, so a bad path leaves everything
            // untouched.
            if (!File.Exists(infFullPath))
            {
                throw new FileNotFoundException();
            }

            string backupKeyPath = Path.GetFileNameWithoutExtension(infFullPath) + REG_KEY_PATH;
            string backupKeyDriverVer = Path.GetFileNameWithoutExtension(infFullPath) + REG_KEY_DRIVERVER;
            // Read from the source INF before anything is uninstalled; an empty result means only
            // the path value gets recorded below.
            string driverVerInf = GetInfDriverVerDirective(infFullPath);

            // Removes any package already recorded or found in the store for this INF file name,
            // together with its registry values. The result is ignored, so a failed removal does
            // not stop the preinstall.
            UninstallDriverByName(Path.GetFileName(infFullPath));

            // Flags 0. A package already in the store counts the same as a fresh preinstall.
            var errorCode = (Win32API.WinErrors)Win32API.DriverPackagePreinstall(infFullPath, 0);
            if (errorCode == Win32API.WinErrors.ERROR_SUCCESS || errorCode == Win32API.WinErrors.ERROR_ALREADY_EXISTS)
            {
                string infPath = null;
                int requiredLen = 0;
                // The first call passes no buffer and only reports the needed length; the second
                // call fills a string sized from that length.
                errorCode = (Win32API.WinErrors)Win32API.DriverPackageGetPath(infFullPath, infPath, out requiredLen);
                if (errorCode == Win32API.WinErrors.ERROR_INSUFFICIENT_BUFFER)
                {
                    infPath = new string(' ', requiredLen - 1);
                    errorCode = (Win32API.WinErrors)Win32API.DriverPackageGetPath(infFullPath, infPath, out requiredLen);
                    if (errorCode == Win32API.WinErrors.ERROR_SUCCESS)
                    {
                        // From here on the INF base name maps to the driver-store copy;
                        // SearchPreinstalledDriverInfo and UninstallDriverByName read this value.
                        keyPath.SetValue(backupKeyPath, infPath);
                        if (!string.IsNullOrEmpty(driverVerInf))
                        {
                            keyPath.SetValue(backupKeyDriverVer, driverVerInf);
                        }
                    }
                }
                // Returns true once the preinstall succeeded, even when the path lookup failed and
                // nothing was written to the registry.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if required driver is preinstalled.
        /// </summary>
        public bool IsDriverPreinstalled(string infName, out DriverVer driverVer)
        {
            // True only when a recorded path exists and the file is still on disk; the path itself
            // is discarded.
            string infPath;
            return SearchPreinstalledDriverInfo(infName, out infPath, out driverVer);
        }

        /// <summary>
        /// If the last install has been carried out without this tool, searches sequentially in the registry for the info file.
        /// </summary>
        private string SearchDeeperPreinstalledDriverPath(string infName)
        {
            // The registry value written by PreInstallDriver is tried first; the driver-store scan
            // runs only when it is missing or empty.
            var backupKeyPath = Path.GetFileNameWithoutExtension(infName) + REG_KEY_PATH;
            var infPath = string.Empty;
            object val = keyPath.GetValue(backupKeyPath);
            if (val != null)
            {
                infPath = (string)val;
            }

            if (string.IsNullOrEmpty(infPath))
            {
                //check in the file repository!
                //This could hang for infinite amount of time, so better call within a thread and wait for data.
                string searchPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                // Matches are searched recursively by exact file name under
                // System32\DriverStore\FileRepository.
                searchPath += @"\DriverStore\FileRepository";

                Task<string[]> search = new Task<string[]>(() => Directory.GetFiles(searchPath, infName, SearchOption.AllDirectories));
                search.Start();
                try
                {
                    // Wait returns false after 3000 ms and the scan keeps running on its own, its
                    // result unused. Errors from the scan, such as denied folders, come out of
                    // Result as an exception that the empty catch swallows, so the method returns
                    // empty. The first file listed wins.
                    if (search.Wait(3000) && search.Result.Length > 0)//wait 3000ms for any driver
                    {
                        infPath = search.Result[0];
                    }
                }
                catch (Exception)
                {

                }
            }

            return infPath;
        }

        /// <summary>
        /// Returns true and inf path if preinstalled driver is found.
        /// </summary>
        public bool SearchPreinstalledDriverInfo(string infName, out string infPath, out DriverVer driverVer)
        {
            // Both outputs are set first, so callers get an empty path and DriverVer.Empty on
            // every false return.
            infPath = string.Empty;
            driverVer = DriverVer.Empty;
            var backupKeyPath = Path.GetFileNameWithoutExtension(infName) + REG_KEY_PATH;
            var backupKeyDriverVer = Path.GetFileNameWithoutExtension(infName) + REG_KEY_DRIVERVER;
            var val = keyPath.GetValue(backupKeyPath);
            if (val != null)
            {
                infPath = (string)val;
            }
            // The version is read only when a path was recorded. If TryParse fails, driverVer
            // stays Empty, because TryParse resets it.
            val = keyPath.GetValue(backupKeyDriverVer);
            if (!string.IsNullOrEmpty(infPath) && val != null)
            {
                DriverVer.TryParse((string)val, out driverVer);
            }

            // The result depends only on the path, so true can come with an Empty version.
            return !string.IsNullOrEmpty(infPath) && File.Exists(infPath);
        }

        /// <summary>
        /// Uninstall driver by name.
        /// </summary>
        public bool UninstallDriverByName(string driverName)
        {
            // driverName is a file name such as "device.inf"; the path comes from the registry or
            // from the driver-store scan.
            var infPath = SearchDeeperPreinstalledDriverPath(driverName);
            if (!string.IsNullOrEmpty(infPath))
            {
                bool rebootNeeded;
                var errorCode = (Win32API.WinErrors)Win32API.DriverPackageUninstall(infPath, 0, IntPtr.Zero, out rebootNeeded);
                // ERROR_PATH_NOT_FOUND still clears the registry values, so a stale record is
                // dropped, but the check below still reports false.
                if (errorCode == Win32API.WinErrors.ERROR_SUCCESS || errorCode == Win32API.WinErrors.ERROR_PATH_NOT_FOUND)//In case the driver have been removed manually.
                {
                    var backupKeyPath = Path.GetFileNameWithoutExtension(driverName) + REG_KEY_PATH;
                    if (!object.ReferenceEquals(keyPath.GetValue(backupKeyPath), null))
                    {
                        keyPath.DeleteValue(backupKeyPath);
                    }

                    backupKeyPath = Path.GetFileNameWithoutExtension(driverName) + REG_KEY_DRIVERVER;
                    if (!object.ReferenceEquals(keyPath.GetValue(backupKeyPath), null))
                    {
                        keyPath.DeleteValue(backupKeyPath);
                    }
                }
                if (errorCode != Win32API.WinErrors.ERROR_SUCCESS)
                {
                    return false;
                }
                return true;
            }

            // Finding nothing to remove counts as success.
            return true;
        }

        public void Dispose()
        {
            // The key stays referenced after Close, so a second Dispose calls Close again.
            if (keyPath != null)
            {
              keyPath.Close();  
            }

        }

        /// <summary>
        /// Scans the INF the same way as GetInfDriverVerDirective but returns the parsed value,
        /// e.g. July 31 2017 with Version 4.5.3.10383. Any failure gives DriverVer.Empty.
        /// </summary>
        public static DriverVer GetInfDriverVer(string infFullPath)
        {
            try
            {
                using (FileStream fs = File.Open(infFullPath, FileMode.Open))
                {
                    var sr = new StreamReader(fs);
                    var lineValue = string.Empty;
                    var driverVerKey = REG_KEY_DRIVERVER;
                    while (sr.Peek() != -1 && !lineValue.Contains(driverVerKey))
                    {
                        lineValue = sr.ReadLine();
                    }
                    //clean up directive
                    lineValue = lineValue.Replace(" ", "");
                    //Remove "DriverVer" key
                    lineValue = lineValue.Substring(driverVerKey.Length + 1, lineValue.Length - driverVerKey.Length - 1);

                    //extract info
                    return DriverVer.Parse(lineValue);
                }
            }
            catch (Exception)
            {
                return DriverVer.Empty;
            }
        }

        public static bool GetInfVidPid(string infFullPath, out int vid, out int pid)
        {
            // If the vid parses but the pid does not, the method returns false with vid already
            // set and pid still -1.
            vid = -1;
            pid = -1;
            try
            {
                using (FileStream fs = File.Open(infFullPath, FileMode.Open))
                {
                    var sr = new StreamReader(fs);
                    var lineValue = string.Empty;
                    var VID_PID = "VID_";
                    // Case-sensitive: only the first line containing uppercase "VID_" is read, and
                    // its PID is expected five characters after the VID digits ("&PID_").
                    while (sr.Peek() != -1 && !lineValue.Contains(VID_PID))
                    {
                        lineValue = sr.ReadLine();
                    }

                    //parse VID and PID
                    var vidIdx = lineValue.IndexOf(VID_PID, StringComparison.Ordinal);
                    vid = Convert.ToInt32(lineValue.Substring(vidIdx + VID_PID.Length, 4), 16);
                    // The hex digits are read at fixed offsets from where "VID_" was found: the
                    // four after it give the vid and the four after the following "&PID_" the pid.
                    // "VID_04D8&PID_0053" yields vid
                    // 0x04D8 = 1240 and pid 0x0053 = 83. A shorter line or non-hex text throws,
                    // and the method returns false.
                    pid = Convert.ToInt32(lineValue.Substring(vidIdx + VID_PID.Length + 4 + 5, 4), 16);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// On success guid holds the bare GUID text without braces or quotes. If validation fails
        /// the method returns false, but guid keeps the cut text.
        /// </summary>
        public static bool GetInfGuid(string infFullPath, out string guid)
        {
            guid = string.Empty;
            try
            {
                using (FileStream fs = File.Open(infFullPath, FileMode.Open))
                {
                    var sr = new StreamReader(fs);
                    var lineValue = string.Empty;
                    var GUIDkey = ".GUID=";
                    while (sr.Peek() != -1 && !lineValue.Contains(GUIDkey))
                    {
                        lineValue = sr.ReadLine();
                    }

                    //parse GUID
                    var keyIdx = lineValue.IndexOf(GUIDkey);
                    // Skips the two characters after the key and drops two at the end. For
                    // Dev.GUID="{AAAAAAAA-BBBB-CCCC-DDDD-EEEEEEEEEEEE}", 40 characters follow the
                    // key; cutting 2 in front and 4 in total leaves the 36-character GUID.
                    guid = lineValue.Substring(keyIdx + GUIDkey.Length + 2, lineValue.Length - keyIdx - GUIDkey.Length - 4);
                    Guid.Parse(guid);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Passes the given path straight to the uninstall call with no registry lookup or cleanup.
        /// It returns true only on ERROR_SUCCESS and throws when the file does not exist.
        /// </summary>
        public static bool UninstallDriverByInf(string infFullPath)
        {
            if (File.Exists(infFullPath))
            {
                bool rebootNeeded;
                var errorCode = (Win32API.WinErrors)Win32API.DriverPackageUninstall(infFullPath, 0, IntPtr.Zero, out rebootNeeded);
                if (errorCode != Win32API.WinErrors.ERROR_SUCCESS)
                {
                    return false;
                }
                return true;
            }

            throw new FileNotFoundException("Driver not found.");
        }

        /// <summary>
        /// Enumerates every present device of every class. strSearch must already be lowercase,
        /// because only the device's hardware ID is lowered before the comparison. The first
        /// matching device ends the search.
        /// </summary>
        private static bool FindDevice(string strSearch, out string hardwareID, out string deviceID)
        {
            hardwareID = deviceID = string.Empty;
            IntPtr pdevData = Marshal.AllocHGlobal(1024);


            IntPtr handle = Win32API.SetupDiGetClassDevs(IntPtr.Zero,
                    null,
                    IntPtr.Zero,
                (uint)Win32API.DIGCF.DIGCF_ALLCLASSES |
                (uint)Win32API.DIGCF.DIGCF_PRESENT);
            if (handle.ToInt64() != Win32API.INVALID_HANDLE_VALUE)
            {
                try
                {
                    uint requiredSize = 0;
                    uint regDataType = 0;
                    Win32API.SP_DEVINFO_DATA devInfoData = new Win32API.SP_DEVINFO_DATA();
                    devInfoData.cbSize = Marshal.SizeOf(devInfoData);
                    uint i;
                    for (i = 0; Win32API.SetupDiEnumDeviceInfo(handle, i, ref devInfoData); i++)
                    {
                        // Called with no buffer only to get requiredSize; the expected outcome is
                        // ERROR_INSUFFICIENT_BUFFER, read right after.
                        Win32API.SetupDiGetDeviceRegistryProperty(handle, ref devInfoData, (uint)Win32API.SPDRP.SPDRP_HARDWAREID, ref regDataType, IntPtr.Zero, 0, ref requiredSize);
                        Win32API.WinErrors err = (Win32API.WinErrors)Marshal.GetLastWin32Error();
                        // Devices whose hardware ID property needs more than the 1024-byte buffer
                        // are skipped.
                        if (err == Win32API.WinErrors.ERROR_INSUFFICIENT_BUFFER && requiredSize <= 1024)//1024 buffer initially allocated
                        {
                            if (Win32API.SetupDiGetDeviceRegistryProperty(handle, ref devInfoData, (uint)Win32API.SPDRP.SPDRP_HARDWAREID, ref regDataType, pdevData, 1024, ref requiredSize))
                            {
                                // The property is a multi-string, and reading stops at the first
                                // null, so only the first hardware ID of each device is compared.
                                var hwd = Marshal.PtrToStringAuto(pdevData);
                                if (hwd.ToLowerInvariant().Contains(strSearch))
                                {
                                    hardwareID = hwd;
                                    StringBuilder deviceBuffer = new StringBuilder(1024);
                                    // Gives the device instance ID that IsDriverInstalled and
                                    // InstallDriver expect. If this fails, the method returns
                                    // false without trying later devices.
                                    if (Win32API.SetupDiGetDeviceInstanceId(handle, ref devInfoData, deviceBuffer, deviceBuffer.Capacity, out requiredSize))
                                    {
                                        deviceID = deviceBuffer.ToString();
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }

                }
                finally
                {
                    // Runs on every exit once the list was opened, including the early returns
                    // inside the loop.
                    Win32API.SetupDiDestroyDeviceInfoList(handle);
                }
            }
            return false;
        }

        /// <summary>
        /// x4 gives lowercase hex, matching the lowered hardware ID. vid 0x04D8 gives
        /// "vid_04d8&amp;pid_", which matches any PID.
        /// </summary>
        public static bool FindDevice(int vid, out string hardwareID, out string deviceID)
        {
            //hardware id is a string like: "USB\VID_04D8&PID_0053"
            return FindDevice(string.Format("vid_{0:x4}&pid_", vid), out hardwareID, out deviceID);
        }
        public static bool FindDevice(int vid, int pid, out string hardwareID, out string deviceID)
        {
            //hardware id is a string like: "USB\VID_04D8&PID_0053"
            return FindDevice(string.Format("vid_{0:x4}&pid_{1:x4}", vid, pid), out hardwareID, out deviceID);
        }

        /// <summary>
        /// Opens one device by instance ID in a fresh list and rejects devices outside the USB
        /// class. It then lists compatible drivers and returns the version of the first one whose
        /// text contains strSearch, ignoring case.
        /// </summary>
        public static bool IsDriverInstalled(string deviceID, string strSearch, out Version driverVersion)
        {
            driverVersion = null;

            IntPtr handle = Win32API.SetupDiCreateDeviceInfoList(IntPtr.Zero, IntPtr.Zero);
            if (handle.ToInt64() == Win32API.INVALID_HANDLE_VALUE)
            {
                // Each failure stores its message in the shared static field; the class-GUID
                // rejection below returns false without setting it.
                lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                return false;
            }
            try
            {
                Win32API.SP_DEVINFO_DATA devInfoData = new Win32API.SP_DEVINFO_DATA();
                devInfoData.cbSize = Marshal.SizeOf(devInfoData);

                if (!Win32API.SetupDiOpenDeviceInfo(handle, deviceID, IntPtr.Zero, 0, ref devInfoData))
                {
                    lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                    return false;
                }

                //Check device is an USB device - class code USB
                if (!devInfoData.ClassGuid.Equals(new Guid("36FC9E60-C465-11CF-8056-444553540000")))
                {
                    return false;
                }


                if (!Win32API.SetupDiSetSelectedDevice(handle, ref devInfoData))
                {
                    lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                    return false;
                }

                Win32API.SP_DRVINFO_DATA driverInfo = new Win32API.SP_DRVINFO_DATA();
                driverInfo.cbSize = Marshal.SizeOf(driverInfo);

                // Builds the compatible-driver list that SetupDiEnumDriverInfo walks below;
                // enumeration ends when that call returns false.
                if (!Win32API.SetupDiBuildDriverInfoList(handle, ref devInfoData, (uint)Win32API.SPDIT.SPDIT_COMPATDRIVER))
                {
                    lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                    return false;
                }

                uint i;
                for (i = 0; Win32API.SetupDiEnumDriverInfo(handle, ref devInfoData, (uint)Win32API.SPDIT.SPDIT_COMPATDRIVER, i, ref driverInfo); i++)
                {
                    if (driverInfo.ToString().ToLowerInvariant().Contains(strSearch.ToLowerInvariant()))
                    {
                        driverVersion = driverInfo.GetVersion();
                        return true;
                    }
                }

                Win32API.SetupDiDestroyDriverInfoList(handle, ref devInfoData, (uint)Win32API.SPDIT.SPDIT_COMPATDRIVER);

            }
            finally
            {
                if (handle.ToInt64() != Win32API.INVALID_HANDLE_VALUE)
                {
                    Win32API.SetupDiDestroyDeviceInfoList(handle);
                }
            }

            return false;
        }

        /// <summary>
        /// Passes force as INSTALLFLAG_FORCE, otherwise no flags. hardwareID should be a full
        /// hardware ID, such as the one FindDevice returns. The reboot flag is discarded.
        /// </summary>
        public static bool UpdateDriver(string hardwareID, string driverPath, bool force)
        {
            Win32API.InstallFlags installFlags =
                force ?
                  Win32API.InstallFlags.INSTALLFLAG_FORCE :
                  0;

            bool pReboot = false;

            if (!Win32API.UpdateDriverForPlugAndPlayDevices(IntPtr.Zero, hardwareID, driverPath, (uint)(installFlags), out pReboot))
            {
                lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the device by instance ID and limits the driver search to the single INF at
        /// driverPath. It then lets the class installer pick the best compatible driver and
        /// installs the selected one, in that order, since each step relies on the previous one.
        /// Any failing step stores its message and returns false.
        /// </summary>
        public static bool InstallDriver(string deviceID, string driverPath)
        {

            IntPtr devInfoHandle = Win32API.SetupDiCreateDeviceInfoList(IntPtr.Zero, IntPtr.Zero);
            if (devInfoHandle.ToInt64() == Win32API.INVALID_HANDLE_VALUE)
            {
                lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                return false;
            }

            try
            {

                Win32API.SP_DEVINFO_DATA devInfo = new Win32API.SP_DEVINFO_DATA();
                devInfo.cbSize = Marshal.SizeOf(devInfo);

                if (!Win32API.SetupDiOpenDeviceInfo(devInfoHandle, deviceID, IntPtr.Zero, 0, ref devInfo))
                {
                    lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                    return false;
                }

                if (!Win32API.SetupDiSetSelectedDevice(devInfoHandle, ref devInfo))
                {
                    lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                    return false;
                }

                Win32API.SP_DEVINSTALL_PARAMS devInstallParams = new Win32API.SP_DEVINSTALL_PARAMS();
                devInstallParams.cbSize = Marshal.SizeOf(devInstallParams);
                if (!Win32API.SetupDiGetDeviceInstallParams(devInfoHandle, ref devInfo, ref devInstallParams))
                {
                    lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                    return false;
                }
                // Assignment replaces every flag read back by the call above with DI_ENUMSINGLEINF
                // alone. Together with DriverPath, this makes the driver list built next come only
                // from driverPath.
                devInstallParams.Flags = Win32API.DI.DI_ENUMSINGLEINF;
                devInstallParams.DriverPath = driverPath;

                if (!Win32API.SetupDiSetDeviceInstallParams(devInfoHandle, ref devInfo, ref devInstallParams))
                {
                    lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                    return false;
                }

                if (!Win32API.SetupDiBuildDriverInfoList(devInfoHandle, ref devInfo, (uint)Win32API.SPDIT.SPDIT_COMPATDRIVER))
                {
                    lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                    return false;
                }

                if (!Win32API.SetupDiCallClassInstaller(Win32API.DIF.DIF_SELECTBESTCOMPATDRV, devInfoHandle, ref devInfo))
                {
                    lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                    return false;
                }

                Win32API.SP_DRVINFO_DATA driver = new Win32API.SP_DRVINFO_DATA();
                driver.cbSize = Marshal.SizeOf(driver);
                // Confirms that the class installer selected a driver before InstallSelectedDriver
                // is called; the returned data is not used further.
                if (!Win32API.SetupDiGetSelectedDriver(devInfoHandle, ref devInfo, ref driver))
                {
                    lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                    return false;
                }

                uint InstallResult;

                // Installs whatever driver is selected for the selected device in the list. The
                // reserved argument is empty, and the value returned in InstallResult is not used.
                if (!Win32API.InstallSelectedDriver(IntPtr.Zero, devInfoHandle, "", true, out InstallResult))
                {
                    lastWin32Error = (new Win32Exception(Marshal.GetLastWin32Error())).Message;
                    return false;
                }
            }
            finally
            {
                if (devInfoHandle.ToInt64() != Win32API.INVALID_HANDLE_VALUE)
                {
                    Win32API.SetupDiDestroyDeviceInfoList(devInfoHandle);
                }
            }
            return true;
        }

        /// <summary>
        /// Shared by all static calls and threads and written only on failure, so a successful call
        /// leaves an earlier message in place.
        /// </summary>
        static string lastWin32Error = string.Empty;
        public static string GetLastWin32Error()
        {
            return lastWin32Error;
        }
    }


    /// <summary>
    /// Date and version from an INF DriverVer directive. Empty has DateTime.MinValue and Version
    /// 0.0, while default(DriverVer) has a null Version, so the two are not equal.
    /// </summary>
    public struct DriverVer
    {
        public static readonly DriverVer Empty = new DriverVer(DateTime.MinValue, new Version());
        public DateTime DateTime { get; set; }
        public Version Version { get; set; }
        private DriverVer(DateTime dateTime, Version version)
            : this()
        {
            this.DateTime = dateTime;
            this.Version = version;
        }
        /// <summary>
        /// Throws FormatException in every case where TryParse returns false, including null input.
        /// </summary>
        public static DriverVer Parse(string driverVerDirective)
        {
            DriverVer driverVer;
            if (TryParse(driverVerDirective, out driverVer))
            {
                return driverVer;
            }
            else
            {
                throw new System.FormatException();
            }
        }
        /// <summary>
        /// The date is the first 10 characters, read with en-US rules as month/day/year. The
        /// version is everything after the first comma, so "07/31/2017,4.5.3.10383" gives July 31
        /// 2017 and 4.5.3.10383. With no comma, IndexOf gives -1, the whole text goes to
        /// Version.Parse, it throws, and the result is false.
        /// </summary>
        public static bool TryParse(string driverVerDirective, out DriverVer driverVer)
        {
            driverVer = DriverVer.Empty;
            try
            {
                //examples: 07/31/2017,4.5.3.10383
                DateTime dateTime = DateTime.Parse(driverVerDirective.Substring(0, 10), new CultureInfo("en-US"));
                Version version = Version.Parse(driverVerDirective.Substring(driverVerDirective.IndexOf(",") + 1, driverVerDirective.Length - driverVerDirective.IndexOf(",") - 1));
                // DriverVer is a struct, so setting properties on this copy leaves the static
                // Empty unchanged.
                driverVer.DateTime = dateTime;
                driverVer.Version = version;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
