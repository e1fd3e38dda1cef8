// Stand-in for the csmatio library, which no registry serves: only the members CybeNix calls,
// written from the public description of the MATLAB level 5 MAT-file format.
namespace csmatio.types
{
    /// <summary>An empty (0x0) MATLAB double array.</summary>
    public class MLEmptyArray : MLArray
    {
        public MLEmptyArray(string name)
            : base(name, new int[] { 0, 0 }, mxDOUBLE_CLASS, 0, miDOUBLE, 8, new byte[0], null)
        {
        }
    }
}
