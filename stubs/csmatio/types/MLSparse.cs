// Stand-in for the csmatio library, which no registry serves: only the members CybeNix calls,
// written from the public description of the MATLAB level 5 MAT-file format.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;

namespace csmatio.types
{
    /// <summary>
    /// A MATLAB sparse double array (mxSPARSE_CLASS), written as row indices (ir), column starts (jc)
    /// and values (pr). Its elements are set from several threads between BeginConcurrentCreation
    /// and EndConcurrentCreation.
    /// </summary>
    public class MLSparse : MLArray
    {
        /// <summary>How SetRealConcurrently treats the values it is given.</summary>
        public enum DuplicateCheckMode
        {
            /// <summary>Every value is stored; a later value for the same element replaces the earlier.</summary>
            Disable,
            /// <summary>As Disable, but zeros are not stored (nor replace a stored value).</summary>
            InsertOnlyNonZeros
        }

        private ConcurrentDictionary<long, double> pending;
        private DuplicateCheckMode checkMode;
        private int[] ir = new int[0];
        private int[] jc;
        private double[] pr = new double[0];

        /// <summary>An all-zero sparse array of the given (two) dimensions; attributes are array-flag bits (0 for none).</summary>
        public MLSparse(string name, int[] dims, int attributes)
            : base(name, dims, mxSPARSE_CLASS, attributes, miDOUBLE, 8, null, null)
        {
            jc = new int[dims[1] + 1];
        }

        /// <summary>Opens the array to SetRealConcurrently calls from any thread.</summary>
        public void BeginConcurrentCreation(DuplicateCheckMode mode)
        {
            checkMode = mode;
            pending = new ConcurrentDictionary<long, double>();
        }

        /// <summary>
        /// Sets count elements to value, from the column-major element index on (counted from 0;
        /// in a column vector it is the row). Thread-safe.
        /// </summary>
        public void SetRealConcurrently(double value, int index, int count)
        {
            if (index < 0 || (long)index + count > NumElements)
                throw new ArgumentOutOfRangeException("index", "Element " + index + " is outside the sparse array " + Name + ".");
            if (value == 0 && checkMode == DuplicateCheckMode.InsertOnlyNonZeros)
                return;
            for (int k = 0; k < count; k++)
                pending[index + k] = value;
        }

        /// <summary>Closes concurrent creation and builds the array from the values set.</summary>
        public void EndConcurrentCreation()
        {
            int m = Dimensions[0];
            long[] indices = pending.Keys.OrderBy(k => k).ToArray();
            ir = new int[indices.Length];
            pr = new double[indices.Length];
            jc = new int[Dimensions[1] + 1];
            for (int i = 0; i < indices.Length; i++)
            {
                ir[i] = (int)(indices[i] % m);
                pr[i] = pending[indices[i]];
                jc[indices[i] / m + 1]++;
            }
            for (int j = 1; j < jc.Length; j++)
                jc[j] += jc[j - 1];
            pending = null;
        }

        internal override int NzMax
        {
            get { return Math.Max(1, ir.Length); }
        }

        internal override long DataElementsSize
        {
            get { return ElementSize(4L * ir.Length) + ElementSize(4L * jc.Length) + ElementSize(8L * pr.Length); }
        }

        internal override void WriteDataElements(BinaryWriter writer, Action<long> onBytes)
        {
            WriteTag(writer, miINT32, 4L * ir.Length);
            foreach (int i in ir)
                writer.Write(i);
            WritePadding(writer, 4L * ir.Length);
            WriteTag(writer, miINT32, 4L * jc.Length);
            foreach (int j in jc)
                writer.Write(j);
            WritePadding(writer, 4L * jc.Length);
            WriteTag(writer, miDOUBLE, 8L * pr.Length);
            foreach (double v in pr)
                writer.Write(v);
            WritePadding(writer, 8L * pr.Length);
            onBytes(DataElementsSize);
        }
    }
}
