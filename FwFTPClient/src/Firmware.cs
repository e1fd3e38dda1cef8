using System;

namespace FwFTPClient
{
    /// <summary>
    /// Represents a firmware
    /// </summary>
    public class Firmware
    {
        /// <summary>
        /// Returns firmware description
        /// </summary>
        public override string ToString()
        {
            // Version may be null, as it is on Empty and on any
            // instance created without setting it; ReleaseDate then defaults to DateTime.MinValue.
            return "V. " + Version + " of " + ReleaseDate.ToShortDateString();
        }

        /// <summary>
        /// Gets or sets checksum
        /// </summary>
        public string Checksum { get; set; }
        
        /// <summary>
        /// Gets or sets version
        /// </summary>
        public Version Version { get; set; }
        
        /// <summary>
        /// Gets or sets firmware file name
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets min. software version
        /// </summary>
        public Version MinSwVersion { get; set; }
        
        /// <summary>
        /// Gets or sets min. is this mandatory flag
        /// </summary>
        public bool IsRequired { get; set; }
        
        /// <summary>
        /// Gets or sets release date
        /// </summary>
        public DateTime ReleaseDate { get; set; }
        
        /// <summary>
        /// Gets or sets firmware file size
        /// </summary>
        public int Size { get; set; }
        
        /// <summary>
        /// Gets or sets firmware file local path
        /// </summary>
        public string LocalPath { get; set; }
        
        /// <summary>
        /// Gets or sets firmware description
        /// </summary>
        public FirmwareDesc Description { get; set; }

        /// <summary>
        /// Represents an empty firmware
        /// </summary>
        public static Firmware Empty = new Firmware();
    }
}
