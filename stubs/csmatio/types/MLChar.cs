// Stand-in for the csmatio library, which no registry serves: only the members CybeNix calls,
// written from the public description of the MATLAB level 5 MAT-file format.
using System.Text;

namespace csmatio.types
{
    /// <summary>A MATLAB char row vector (mxCHAR_CLASS, 16-bit characters as miUINT16).</summary>
    public class MLChar : MLArray
    {
        public MLChar(string name, string value)
            : base(name, new int[] { 1, value.Length }, mxCHAR_CLASS, 0, miUINT16, 2, Encoding.Unicode.GetBytes(value), null)
        {
        }
    }
}
