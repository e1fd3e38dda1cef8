using System;

namespace FwFTPClient
{
    /// <summary>
    /// Exception that is thrown
    /// when firmware checksum mismatches
    /// expected one.
    /// </summary>
    public class FirmwareBadChecksumException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="FirmwareBadChecksumException"/> class.
        /// </summary>
        public FirmwareBadChecksumException() : base() { }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="FirmwareBadChecksumException"/> class
        /// with the specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FirmwareBadChecksumException(string message) : base(message) { }
    }
}
