// Stand-in for the csmatio library, which no registry serves: only the members CybeNix calls,
// written from the public description of the MATLAB level 5 MAT-file format.
using System.IO;

namespace csmatio.types
{
    /// <summary>A MATLAB int16 array (mxINT16_CLASS, data as miINT16).</summary>
    public class MLInt16 : MLArray
    {
        /// <summary>An m-row array of the values, taken column by column.</summary>
        public MLInt16(string name, short[] vals, int m)
            : base(name, new int[] { m, m == 0 ? 0 : vals.Length / m }, mxINT16_CLASS, 0, miINT16, 2, ToBytes(vals, 2), null)
        {
        }

        /// <summary>An array of the given dimensions whose little-endian int16 values are read from the stream when written.</summary>
        public MLInt16(string name, Stream stream, int[] dims)
            : base(name, dims, mxINT16_CLASS, 0, miINT16, 2, null, stream)
        {
        }
    }
}
