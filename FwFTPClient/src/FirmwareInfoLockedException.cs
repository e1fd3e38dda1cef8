using System;

namespace FwFTPClient
{
    /// <summary>
    /// Represents an error that is thrown when 
    /// file lock cannot be obtained.
    /// </summary>
    public class FirmwareInfoLockedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="FirmwareInfoLockedException"/> class.
        /// </summary>        
        public FirmwareInfoLockedException() : base() { }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="FirmwareInfoLockedException"/> class
        /// with the specified error message.
        /// </summary>  
        /// <param name="message">The message that describes the error.</param>
        public FirmwareInfoLockedException(string message) : base(message) { }
    }
}
