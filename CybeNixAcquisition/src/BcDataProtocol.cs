using System;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// Constructs an acquisition's data protocol.
    /// </summary>
    public struct BcDataProtocol : IEquatable<BcDataProtocol>
    {
        bool _lineScan;
        bool _useDval;
        ushort _nChsPerFrame;
        ushort _nFramesPerBuffer;

        /// <summary>
        /// Determines whether the data collection mode is line scan.
        /// </summary>
        public bool LineScan
        {
            get
            {
                return _lineScan;
            }
        }

        /// <summary>
        /// Determines whether the data collection using discrete value signal.
        /// </summary>
        public bool UseDval
        {
            get
            {
                return _useDval;
            }
        }

        /// <summary>
        /// Determines how many channels are collected per frame.
        /// </summary>
        public ushort NChsPerFrame
        {
            get
            {
                return _nChsPerFrame;
            }
        }

        /// <summary>
        /// Determines how many frames are collected per buffer.
        /// </summary>
        public ushort NFramesPerBuffer
        {
            get
            {
                return _nFramesPerBuffer;
            }
        }
        
        /// <summary>
        /// Constructs a data protocol.
        /// </summary>
        /// <param name="lineScan">Whether the scan mode is line scan.</param>
        /// <param name="useDval">Whether the data is collected using a data valid signal.</param>
        /// <param name="nChsPerFrame">The number of the channels collected per frame.</param>
        /// <param name="nFramesPerBuffer">The number of the frames collected per buffer.</param>
        public BcDataProtocol(bool lineScan, bool useDval, ushort nChsPerFrame, ushort nFramesPerBuffer)
        {
            // Zero channels or zero frames are accepted here without checks.
            _lineScan = lineScan;
            _useDval = useDval;
            _nChsPerFrame = nChsPerFrame;
            _nFramesPerBuffer = nFramesPerBuffer;
        }

        /// <summary>
        /// Determines whether the this instance is equal to a specified object
        /// </summary>
        /// <param name="other">The specified object to compare</param>
        /// <returns><value>True</value> if all settings are the same. <value>False</value> otherwise.</returns>
        public bool Equals(BcDataProtocol other)
        {
            // Equality is value-based over all four settings and must cover the same fields as
            // GetHashCode.
            return (_lineScan == other._lineScan &&
                _useDval == other._useDval && 
                _nChsPerFrame == other._nChsPerFrame &&
                _nFramesPerBuffer == other._nFramesPerBuffer);                
        }

        /// <summary>
        /// Determines whether the this instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">Another object</param>
        /// <returns><value>True</value> if all settings are the same. <value>False</value> otherwise.</returns>
        public override bool Equals(object obj)
        {
            // A null reference or a boxed value of any other type is never equal, so this returns
            // false instead of throwing.
            if (!(obj is BcDataProtocol))
            {
                return false;
            }

            // The type test above guarantees this unboxing cast succeeds.
            return Equals((BcDataProtocol)obj);
        }

        /// <summary>
        /// Gets the .NET hash value for this instance.
        /// </summary>
        /// <returns>Hash value integer.</returns>
        public override int GetHashCode()
        {
            // Equal instances must hash equally, so this combines exactly the four fields Equals
            // compares; add any new field to both. With all fields false or zero (false and 0 each
            // hash to 0) the result is 17*31*31*31*31 = 15699857.
            int result = 17;

            // The multiply-and-add chain can exceed int range; unchecked lets it wrap instead of
            // throwing in a checked build.
            unchecked
            {
                result = result * 31 + this._lineScan.GetHashCode();
                result = result * 31 + this._useDval.GetHashCode();
                result = result * 31 + this._nChsPerFrame.GetHashCode();
                result = result * 31 + this._nFramesPerBuffer.GetHashCode();

                return result;
            }
        }

        /// <summary>
        /// The overload "==" operator.
        /// </summary>
        /// <param name="c1">The specified instance</param>
        /// <param name="c2">Another instance</param>
        /// <returns><value>True</value> if they are equal. <value>False</value> otherwise.</returns>
        public static bool operator == (BcDataProtocol c1, BcDataProtocol c2)
        {
            return c1.Equals(c2);
        }

        /// <summary>
        /// The overload "!=" operator.
        /// </summary>
        /// <param name="c1">The specified instance</param>
        /// <param name="c2">Another instance</param>
        /// <returns><value>True</value> if they are not equal. <value>False</value> otherwise.</returns>
        public static bool operator != (BcDataProtocol c1, BcDataProtocol c2)
        {
            return !c1.Equals(c2);
        }

        /// <summary>
        /// Gets a pre-set BcDataProtocol struct isntance.
        /// </summary>
        /// <remarks>Mainly used for method returning empty protocol.</remarks>
        public static BcDataProtocol Empty
        {
            get
            {
                // Every field here is false or zero, so Empty equals default(BcDataProtocol) under
                // == and Equals.
                return new BcDataProtocol(false, false, 0, 0);
            }
        }
    }
}
