using System;
using System.Collections.Generic;

namespace FwFTPClient
{
    /// <summary>
    /// Exception that is thrown when firmware info file is corrupted
    /// </summary>
    public class FirmwareInfoCorruptedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of 
        /// the <see cref="FirmwareInfoCorruptedException"/> class.
        /// </summary>
        public FirmwareInfoCorruptedException() : base() { }


        /// <summary>
        /// Initializes a new instance of 
        /// the <see cref="FirmwareInfoCorruptedException"/> class with 
        /// a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FirmwareInfoCorruptedException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of 
        /// the <see cref="FirmwareInfoCorruptedException"/> class with 
        /// a specified error message, corrupted line number
        /// and value.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="xmlLine">Corrupted line number.</param>
        /// <param name="xmlValue">Corrupted value.</param>
        public FirmwareInfoCorruptedException(string message, int xmlLine, string xmlValue)
            : base(message)
        {
            // Only this constructor sets the line and value; the others keep the defaults of -1
            // and an empty string.
            this.xmlLine = xmlLine;
            this.xmlValue = xmlValue;
        }

        /// <summary>
        /// Defaults to an empty array so Reason and MissingFws work without a null check when
        /// another constructor is used.
        /// </summary>
        private string[] missingFws = new string[0];
        /// <summary>
        /// A value of -1 means no line number was supplied.
        /// </summary>
        private int xmlLine = -1;
        private string xmlValue = String.Empty;

        /// <summary>
        /// Initializes a new instance of 
        /// the <see cref="FirmwareInfoCorruptedException"/> class with 
        /// a list of the missing firmwares.
        /// </summary>
        /// <param name="missingFws">List of the missing firmwares</param>
        public FirmwareInfoCorruptedException(string[] missingFws)
        {
            // This constructor leaves the message as the base default. Passing null here makes
            // Reason throw, because it reads Length.
            this.missingFws = missingFws;
        }

        /// <summary>
        /// Reasons that caused a firmware file to corrupt.
        /// </summary>
        public enum Reasons
        {
            /// <summary>
            /// Bad xml formatting
            /// </summary>
            CorruptedXML,
            /// <summary>
            /// Some firmware files referenced in a firmware info files are missing
            /// </summary>
            MissingFirmwares
        }

        /// <summary>
        /// Gets a reaon of the corruption of a firmware info file.
        /// </summary>
        /// <value>The reason.</value>
        public Reasons Reason
        {
            get
            {
                // The reason is inferred, not stored: any non-empty missing list means
                // MissingFirmwares, and everything else, including the plain message constructors,
                // reports CorruptedXML.
                if (missingFws.Length > 0) return Reasons.MissingFirmwares;
                return Reasons.CorruptedXML;
            }
        }

        /// <summary>
        /// Gets the list of the missing firmwares.
        /// </summary>
        /// <value>The missing fws.</value>
        public string[] MissingFws { get { return missingFws; } }

        /// <summary>
        /// Gets the corrupted line number.
        /// </summary>
        /// <value>The line.</value>
        public int XmlLine { get { return xmlLine; } }

        /// <summary>
        /// Gets a corrupted value.
        /// </summary>
        /// <value>The value.</value>
        public string XmlValue { get { return xmlValue; } }
    }
}
