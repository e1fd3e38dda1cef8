using System;
using System.Security.AccessControl;
using System.Windows.Forms;
using System.Security.Principal;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;


namespace CybeNix
{
    public static class BWApp
    {        
        #region Attributes
        public static System.Windows.Forms.Form MainForm { get; set; }

        // Current version
        public const string AssemblyVersion = "2.0";
        public const string AssemblyVersionFull = "2.0.9.510";
        public const string AssemblyMinRequiredVersionFull = "2.0.8.510";
        public static readonly bool IsReleaseVersion = true;
        public static readonly bool IsBetaVersion = false;
        public static readonly bool IsDebugVersion = false;

        // Application name
        public static string ExeName = Application.ProductName;
        public static string AppId = "";
        public const string AppInfoDll = "BWInfo.dll";
        public static readonly string BioCAMUpdatesFtpAddress = (IsReleaseVersion || IsBetaVersion) ?
                "ftp://downloads.example/biocam_fws/" :
                "ftp://downloads.example/biocam_fws_debug/";
        public static readonly string BioCAMUpdatesFtpUsername = "guest";
        public static readonly string BioCAMUpdatesFtpPwd = "<ftp-password>";

        public static readonly string NewCybeNixURL = String.Format("http://downloads.example/cybenix/CybeNix-3.0_{0}_setup.exe",
                                                                      IsReleaseVersion ? "Release" : "Beta");

        // Registry base path
        public static readonly string RegistryBasePath = "Software\\melreVan\\CybeNix";
        #endregion


        #region Properties

        #region Parallel
        private static int maxParallelThreads = Environment.ProcessorCount;
        private static ParallelOptions po = new ParallelOptions();
        /// <summary>
        /// No range check: ParallelOptions rejects zero and values below -1, so such a value fails
        /// only when ParallelOptions is next read.
        /// </summary>
        public static int MaxParallelThreads
        {
            get {return maxParallelThreads;}
            set {maxParallelThreads = value;}

        }
        public static ParallelOptions ParallelOptions
        {
            get 
            {
                // The shared options object is updated on every read, so a MaxParallelThreads
                // change applies to all later callers that hold the same instance.
                po.MaxDegreeOfParallelism = MaxParallelThreads;
                return po;
            }
        }
        #endregion

        #region Versioning
        // Version numbers
        public static Version ProductVersionFull
        {
            // Throws if AssemblyVersionFull is not a valid version string.
            get { return new Version(AssemblyVersionFull); }
        }
        public static string ProductVersionFullString
        {
            get { return AssemblyVersionFull; }
        }
        public static string ProductVersionShortString
        {
            // Comes from the executable's version resource, so it can differ from the
            // AssemblyVersionFull constant.
            get { return System.Windows.Forms.Application.ProductVersion; }
        }

        // Version build date
        public static string ProductBuildDate
        {
            get
            {
                // Uses the assembly that called this getter, so the date reflects that caller's
                // file, not necessarily this one.
                string filePath = Assembly.GetCallingAssembly().Location;
                const int c_PeHeaderOffset = 60;
                const int c_LinkerTimestampOffset = 8;

                byte[] b = new byte[2048];
                Stream s = null;

                try
                {
                    s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    // A single Read may return fewer than 2048 bytes; unread bytes stay zero.
                    s.Read(b, 0, 2048);
                }
                finally
                {
                    if (s != null)
                    {
                        s.Close();
                    }
                }

                int i = System.BitConverter.ToInt32(b, c_PeHeaderOffset);
                // The PE header offset is read as a 32-bit value at byte 60; the linker timestamp
                // sits 8 bytes past that header start, as seconds since 1970 UTC. Both reads
                // assume the header lies within the first 2048 bytes read; a larger offset would
                // make ToInt32 throw.
                int secondsSince1970 = System.BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
                dt = dt.AddSeconds(secondsSince1970);
                // Only the whole-hour part of the local UTC offset is added, so zones with
                // half-hour offsets lose the minutes; e.g. +05:30 shifts the time by 5 hours.
                dt = dt.AddHours(System.TimeZone.CurrentTimeZone.GetUtcOffset(dt).Hours);
                return dt.ToLongDateString();
            }
        }
        #endregion

        
        public static string ProductName
        {
            get
            {
                string appName = System.Windows.Forms.Application.ProductName;
                return appName;
            }
        }
        public static string ProductNameAndVersionFull
        {
            get
            {
                string appName = System.Windows.Forms.Application.ProductName;
                appName += " v." + ProductVersionFullString;
                if(IsDebugVersion)
                    appName += " DEBUG";
                if(IsBetaVersion)
                    appName += " BETA";
                return appName;
            }
        }
        public static string ProductNameAndVersionShort
        {
            get
            {
                string appName = System.Windows.Forms.Application.ProductName;
                appName += " v." + ProductVersionShortString;
                if (IsDebugVersion)
                    appName += " DEBUG";
                if (IsBetaVersion)
                    appName += " BETA";
                return appName;
            }
        }
        public static string ProductNameVersionAndDateFull
        {
            get
            {
                return ProductNameAndVersionFull +
                       "\nRelease date: " +
                       ProductBuildDate;
            }
        }
        public static string StartupPath
        {
            get { return Application.StartupPath; }
        }
        public static string StartupFilePath
        {
            // Assumes the executable file name matches the product name.
            get { return Application.StartupPath + "\\" + Application.ProductName + ".exe"; }
        }
        public static string CommonAppDataPath
        {
            get { return Application.CommonAppDataPath; }
        }
        public static string AppPreferencesFileName
        {
            get { return "application.config"; }
        }
        public static string AppPreferencesFilePath
        {
            get { return CommonAppDataPath + "\\" + AppPreferencesFileName; }
        }
        public static string UserAppDataPath
        {
            get { return Application.UserAppDataPath; }
        }
        public static string TempPath
        {
            get { return Path.GetTempPath(); }
        }
        public static string UserSettingsFileName
        {
            get { return "user.config"; }
        }
        public static string UserSettingsFilePath
        {
            get { return UserAppDataPath + "\\" + UserSettingsFileName; }
        }
        public static string UserAcqSettingsFileName
        {
            get { return "acq.config"; }
        }
        public static string UserAcqSettingsFilePath
        {
            get { return UserAppDataPath + "\\" + UserAcqSettingsFileName; }
        }

        public static string LicenseFileName
        {
            get { return "license.licx"; }
        }
        public static string LicenseFilePath
        {
            get { return CommonAppDataPath + "\\" + LicenseFileName; }
        }
        private static bool? isLicensed = null;
        /// <summary>
        /// Returns true regardless of SetAsLicensed or the stored flag.
        /// </summary>
        public static bool IsLicensed
        {
            get { return true; }
        }
        public static string NewLineSpaced
        {
            get { return Environment.NewLine + Environment.NewLine; }
        }
        #endregion


        #region Utility methods
        /// <summary>
        /// Any failure while reading the current identity is reported as not administrator rather
        /// than thrown.
        /// </summary>
        public static bool IsUserAdministrator()
        {
            //bool value to hold our return value
            bool isAdmin;
            try
            {
                //get the currently logged in user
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
        public static void SetAsLicensed()
        {
            isLicensed = true;
        }
        /// <summary>
        /// Returns false when the access rule cannot be applied, but throws FileNotFoundException
        /// when the file does not exist.
        /// </summary>
        public static bool GrantAllUsersFullControl(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    FileSecurity fSecurity = File.GetAccessControl(filePath);
                    // The "Users" account name is resolved by name, so it depends on the system
                    // language using that group name.
                    fSecurity.AddAccessRule(new FileSystemAccessRule("Users", FileSystemRights.FullControl, AccessControlType.Allow));
                    File.SetAccessControl(filePath, fSecurity);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                throw new FileNotFoundException();
            }
        }
        public static string GenerateTempFilePath(string extension)
        {
            // Path.GetTempPath ends with a separator, and the extension must include its leading
            // dot.
            return TempPath + Guid.NewGuid().ToString() + extension; // ej.: 0f8fad5b-d9cb-469f-a165-70867728950e.jpg
        }
        public static bool IsInternetConnectionAvailable()
        {
            // Ping server
            System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
            string ipAddressStr = "203.0.113.10";
            
            try
            {
                // Waits at most 3000 ms; any exception, including a ping blocked by policy, counts
                // as no connection.
                System.Net.NetworkInformation.PingReply reply = pingSender.Send(System.Net.IPAddress.Parse(ipAddressStr), 3000 /* timeout */);
                return reply.Status == System.Net.NetworkInformation.IPStatus.Success;
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
