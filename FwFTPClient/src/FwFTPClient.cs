using System;
using System.Linq;
using System.IO.Compression;
using System.Xml.Schema;
using System.Xml.XPath;

namespace FwFTPClient
{
    /// <summary>
    /// Exception class to report that an FTP transaction or similar comms failed
    /// </summary>
    public class UnavailableConnectionException : System.Exception
    {
        /// <summary>
        /// Has no message or inner exception, so callers can tell only that the connection failed,
        /// not why.
        /// </summary>
        public UnavailableConnectionException() : base() { }
    }

    /// <summary>
    /// Holds information that relates to the current state of available updates - to
    /// what extent updates are available, and what type of updates are available
    /// </summary>
    [Serializable()]
    public class UpdateCheckInfo
    {
        /// <summary>
        /// Only minSoftwareVersion is given a value by the constructor; this field,
        /// availableVersion, updateName and updateDescription stay null until assembled, and
        /// releaseDate stays DateTime.MinValue.
        /// </summary>
        Version appliesToHwVersion;
        Version availableVersion;

        Version minSoftwareVersion;
        bool isUpdateRequired;

        bool updateAvailable;
        string updateName;
        DateTime releaseDate;
        /// <summary>
        /// An int caps the reported size at int.MaxValue bytes, roughly 2 GB.
        /// </summary>
        int updateSizeBytes;

        /// <summary>
        /// [Serializable] only succeeds if FirmwareDesc and every other field type is serializable
        /// too.
        /// </summary>
        FirmwareDesc updateDescription;


        /// <summary>
        /// The constructor and every setter are internal, so only this assembly can fill in a
        /// result; other callers see a read-only snapshot.
        /// </summary>
        internal UpdateCheckInfo()
        {
            // Version() is 0.0, so an info that never had a minimum set reports 0.0 rather than
            // null; any software version compares as meeting it.
            minSoftwareVersion = new Version();
            // A fresh instance means "no update found" until the check proves otherwise.
            updateAvailable = false;
            // Required is only meaningful alongside UpdateAvailable; defaulting both to false
            // keeps a failed or empty check from demanding an install.
            isUpdateRequired = false;
        }

        ///
        /// <value>
        /// Hardware version to which the currently available version of firmware is intended to apply to
        /// </value>
        /// 
        public Version AppliesToHardwareVersion
        {
            get { return appliesToHwVersion; }
            internal set { appliesToHwVersion = value; }
        }

        ///
        /// <value>
        /// Version number of Firmware available if <see cref="UpdateAvailable"/> is true; if UpdateAvailable is false, this version number will be the same as what was last requested to be updated to
        /// </value>
        /// 
        public Version AvailableVersion
        {
            get { return availableVersion; }
            internal set { availableVersion = value; }
        }

        ///
        /// <value>Lowest software version number that can make use of this firmware update.</value>
        /// 
        public Version MinSoftwareVersion
        {
            get { return minSoftwareVersion; }
            internal set { minSoftwareVersion = value; }
        }

        ///
        /// <value>
        /// If UpdateAvailable is true, this flag is used to indicate if the update is required to be installed for the firmware system to be useful
        /// </value>
        /// 
        public bool IsUpdateRequired
        {
            get { return isUpdateRequired; }
            internal set { isUpdateRequired = value; }
        }

        ///
        /// <value>Whether the check was able to discover that updates are available</value>
        /// 
        public bool UpdateAvailable
        {
            get { return updateAvailable; }
            internal set { updateAvailable = value; }
        }

        ///
        /// <value>Identifier of the update that is available</value>
        /// 
        public string UpdateName
        {
            get { return updateName; }
            internal set { updateName = value; }
        }

        ///
        /// <value>Date and time that the available update was released (note: this information may be obtained from the FTP file system)</value>
        /// 
        public DateTime ReleaseDate
        {
            get { return releaseDate; }
            internal set { releaseDate = value; }
        }

        ///
        /// <value>Size in bytes that the update takes to transfer</value>
        /// 
        public int UpdateSizeBytes
        {
            get { return updateSizeBytes; }
            internal set { updateSizeBytes = value; }
        }

        ///
        /// <value>Description of the available update</value>
        /// 
        public FirmwareDesc UpdateDescription
        {
            get { return updateDescription; }
            internal set { updateDescription = value; }
        }
    }
}
