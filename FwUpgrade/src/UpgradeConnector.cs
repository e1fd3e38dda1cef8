/*
 * Defines two read-only event argument types, one wrapping an update-check result and one a
 * firmware byte array, built only within this assembly through internal constructors.
 */
using FwFTPClient;
using System;

namespace FwUpgrade
{    
    public class UpdateFoundEventArgs : EventArgs 
    {
        private UpdateCheckInfo updateCheckInfo;
        
        internal UpdateFoundEventArgs(UpdateCheckInfo updateCheckInfo)
        {
            this.updateCheckInfo = updateCheckInfo;
        }

        public UpdateCheckInfo UpdateCheckInfo
        {
            get { return updateCheckInfo; }
        }
    }

    public class DownloadCompletedEventArgs : EventArgs
    {
        private byte[] firmware;

        internal DownloadCompletedEventArgs(byte[] firmware)
        {
            this.firmware = firmware;
        }

        /// <summary>
        /// Returns the array passed to the constructor, not a copy, so all handlers share its
        /// contents.
        /// </summary>
        public byte[] Firmware
        {
            get { return firmware; }
        }
    }
}
