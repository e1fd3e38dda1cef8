// Stand-in for the csmatio library, which no registry serves: only the members CybeNix calls,
// written from the public description of the MATLAB level 5 MAT-file format.
using System.IO;

namespace csmatio.types
{
    /// <summary>A MATLAB uint16 array (mxUINT16_CLASS, data as miUINT16).</summary>
    public class MLUInt16 : MLArray
    {
        /// <summary>An array of the given dimensions whose little-endian uint16 values are read from the stream when written.</summary>
        public MLUInt16(string name, Stream stream, int[] dims)
            : base(name, dims, mxUINT16_CLASS, 0, miUINT16, 2, null, stream)
        {
        }
    }
}
