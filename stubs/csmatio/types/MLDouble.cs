// Stand-in for the csmatio library, which no registry serves: only the members CybeNix calls,
// written from the public description of the MATLAB level 5 MAT-file format.
using System.IO;

namespace csmatio.types
{
    /// <summary>A MATLAB double array (mxDOUBLE_CLASS, data as miDOUBLE).</summary>
    public class MLDouble : MLArray
    {
        /// <summary>An m-row array of the values, taken column by column.</summary>
        public MLDouble(string name, double[] vals, int m)
            : base(name, new int[] { m, m == 0 ? 0 : vals.Length / m }, mxDOUBLE_CLASS, 0, miDOUBLE, 8, ToBytes(vals, 8), null)
        {
        }

        /// <summary>An array with one row per element of vals, each as long as the first.</summary>
        public MLDouble(string name, double[][] vals)
            : this(name, ColumnMajor(vals), vals.Length)
        {
        }

        /// <summary>An array of the given dimensions whose little-endian doubles are read from the stream when written.</summary>
        public MLDouble(string name, Stream stream, int[] dims)
            : base(name, dims, mxDOUBLE_CLASS, 0, miDOUBLE, 8, null, stream)
        {
        }

        private static double[] ColumnMajor(double[][] vals)
        {
            int m = vals.Length;
            int n = m == 0 ? 0 : vals[0].Length;
            double[] result = new double[m * n];
            for (int i = 0; i < m; i++)
                for (int j = 0; j < n; j++)
                    result[i + j * m] = vals[i][j];
            return result;
        }
    }
}
