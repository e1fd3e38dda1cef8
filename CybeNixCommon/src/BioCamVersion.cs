using System;

namespace CybeNix.Common
{
    /// <summary>
    /// Stores the version of a BioCAM. A BioCAM version consists of a hardware and firmware version.
    /// </summary>
    public struct BioCamVersion : IEquatable<BioCamVersion>
    {
        /// <summary>
        /// The empty version, with hardware version 0.0 and firmware version 0.0.0.0
        /// </summary>
        public static BioCamVersion Empty = new BioCamVersion(new Version(0, 0), new Version(0, 0, 0, 0));

        private Version hardwareVersion;
        private Version firmwareVersion;

        /// <summary>
        /// Creates a new instance of a <see cref="BioCamVersion"/>
        /// </summary>
        /// <param name="hardware">The BioCAM hardware version</param>
        /// <param name="firmware">The BioCAM firmware version</param>
        public BioCamVersion(Version hardware, Version firmware)
        {
            // A struct constructor must assign every field before calling property setters on
            // this. Resetting to default first does that, leaving both versions null until the
            // setters run.
            this = default(BioCamVersion);
            Hardware = hardware;
            Firmware = firmware;
        }

        /// <summary>
        /// Returns true if the <see cref="BioCamVersion"/> is empty
        /// </summary>
        /// <param name="bioCamVersion">A <see cref="BioCamVersion"/></param>
        /// <returns></returns>
        public static bool IsEmpty(BioCamVersion bioCamVersion)
        {
            // This compares component counts as well as values. A default instance with null
            // versions is not empty, and neither is firmware 0.0, since it has fewer components
            // than 0.0.0.0.
            return bioCamVersion.Equals(Empty);
        }

        /// <summary>
        /// The hardware version of the BioCAM
        /// </summary>
        public Version Hardware { get => hardwareVersion; set => hardwareVersion = value; }

        /// <summary>
        /// The firmware version of the BioCAM
        /// </summary>
        public Version Firmware { get => firmwareVersion; set => firmwareVersion = value; }

        /// <summary>
        /// Returns true if the current <see cref="BioCamVersion"/> matches the other <see cref="BioCamVersion"/> version
        /// </summary>
        /// <param name="other">The other <see cref="BioCamVersion"/></param>
        /// <returns></returns>
        public bool Equals(BioCamVersion other) => Firmware == other.Firmware && Hardware == other.Hardware;

        /// <summary>
        /// Returns true if the specified biocam versions match
        /// </summary>
        /// <param name="x">Instance of a <see cref="BioCamVersion"/></param>
        /// <param name="y">An other instance of a <see cref="BioCamVersion"/></param>
        /// <returns></returns>
        public static bool operator ==(BioCamVersion x, BioCamVersion y) => x.Equals(y);

        /// <summary>
        /// Returns false if the specified biocam versions DO NOT match
        /// </summary>
        /// <param name="x">Instance of a <see cref="BioCamVersion"/></param>
        /// <param name="y">An other instance of a <see cref="BioCamVersion"/></param>
        /// <returns></returns>
        public static bool operator !=(BioCamVersion x, BioCamVersion y) => !x.Equals(y);

        /// <summary>
        /// Returns true if the <see cref="Firmware"/>, the <see cref="Hardware"/> and the type are equal to this instance
        /// </summary>
        /// <param name="obj">An object</param>
        /// <returns>boolean</returns>
        public override bool Equals(object obj)
        {
            // A null or any other type returns false before the unboxing cast is reached.
            if (!(obj is BioCamVersion))
                return false;
            return Equals((BioCamVersion)obj);
        }

        /// <summary>
        /// Gets the hash code from the <see cref="Firmware"/> and the <see cref="Hardware"/>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Null versions hash as 0, so a default instance gives 0. Weighting the hardware by 17
            // lets swapped versions usually hash differently. The arithmetic is unchecked and
            // wraps on overflow.
            return (Hardware?.GetHashCode() ?? 0) * 17 + (Firmware?.GetHashCode() ?? 0);
        }

        /// <summary>
        /// Stringifies this instance.
        /// </summary>
        /// <returns>A string.</returns>
        public override string ToString() => "BioCAM v." + Hardware.ToString(2) + "; Firmware v." + Firmware.ToString();
    }
}
