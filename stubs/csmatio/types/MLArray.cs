// Stand-in for the csmatio library, which no registry serves: only the members CybeNix calls,
// written from the public description of the MATLAB level 5 MAT-file format.
using System;
using System.IO;
using System.Text;

namespace csmatio.types
{
    /// <summary>
    /// A named MATLAB array, written to a .mat file as one miMATRIX data element: array flags,
    /// dimensions, name and data. Numeric data is held in memory or read from a stream when written.
    /// </summary>
    public abstract class MLArray
    {
        #region Constants

        internal const int miINT8 = 1;
        internal const int miINT16 = 3;
        internal const int miUINT16 = 4;
        internal const int miINT32 = 5;
        internal const int miUINT32 = 6;
        internal const int miDOUBLE = 9;
        internal const int miMATRIX = 14;

        internal const int mxCHAR_CLASS = 4;
        internal const int mxSPARSE_CLASS = 5;
        internal const int mxDOUBLE_CLASS = 6;
        internal const int mxINT16_CLASS = 10;
        internal const int mxUINT16_CLASS = 11;

        #endregion

        #region Fields

        private readonly string name;
        private readonly int[] dimensions;
        private readonly int arrayClass;
        private readonly int attributes;
        internal readonly int dataType;
        internal readonly int elementSize;
        private readonly byte[] data;
        private readonly Stream dataStream;

        #endregion

        #region Constructors

        /// <summary>
        /// An array whose data (column-major, little-endian) is either the given bytes or the first
        /// bytes of the given stream; a stream shorter than the array gives zeros for the rest.
        /// </summary>
        internal MLArray(string name, int[] dimensions, int arrayClass, int attributes, int dataType, int elementSize, byte[] data, Stream dataStream)
        {
            this.name = name;
            this.dimensions = (int[])dimensions.Clone();
            this.arrayClass = arrayClass;
            this.attributes = attributes;
            this.dataType = dataType;
            this.elementSize = elementSize;
            this.data = data;
            this.dataStream = dataStream;
        }

        #endregion

        #region Properties

        /// <summary>The variable name.</summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>True when the array has no element.</summary>
        public bool IsEmpty
        {
            get { return NumElements == 0; }
        }

        internal int[] Dimensions
        {
            get { return dimensions; }
        }

        internal long NumElements
        {
            get
            {
                long n = 1;
                foreach (int d in dimensions)
                    n *= d;
                return n;
            }
        }

        internal byte[] Data
        {
            get { return data; }
        }

        #endregion

        #region Writing

        /// <summary>Bytes of the data element(s) that follow the name, tags and padding included.</summary>
        internal virtual long DataElementsSize
        {
            get { return ElementSize(NumElements * elementSize); }
        }

        /// <summary>The value of the second word of the array flags (nzmax for sparse arrays).</summary>
        internal virtual int NzMax
        {
            get { return 0; }
        }

        /// <summary>Writes the whole miMATRIX element; onBytes is told of every block of data written.</summary>
        internal void Write(BinaryWriter writer, Action<long> onBytes)
        {
            WriteHeader(writer, dimensions, DataElementsSize);
            WriteDataElements(writer, onBytes);
        }

        /// <summary>
        /// Writes the miMATRIX tag, the array flags, the given dimensions and the name; the data
        /// elements that follow must take dataElementsSize bytes.
        /// </summary>
        internal void WriteHeader(BinaryWriter writer, int[] dims, long dataElementsSize)
        {
            byte[] nameBytes = Encoding.ASCII.GetBytes(name);
            long size = ElementSize(8) + ElementSize(4L * dims.Length) + ElementSize(nameBytes.Length) + dataElementsSize;
            if (size > uint.MaxValue)
                throw new InvalidOperationException("The array " + name + " is too large for a MAT-file data element.");
            WriteTag(writer, miMATRIX, size);
            WriteTag(writer, miUINT32, 8);
            writer.Write(arrayClass | attributes);
            writer.Write(NzMax);
            WriteTag(writer, miINT32, 4L * dims.Length);
            foreach (int d in dims)
                writer.Write(d);
            WritePadding(writer, 4L * dims.Length);
            WriteTag(writer, miINT8, nameBytes.Length);
            writer.Write(nameBytes);
            WritePadding(writer, nameBytes.Length);
        }

        /// <summary>Writes the real part: the data bytes, or the first bytes of the data stream.</summary>
        internal virtual void WriteDataElements(BinaryWriter writer, Action<long> onBytes)
        {
            long length = NumElements * elementSize;
            WriteTag(writer, dataType, length);
            if (dataStream == null)
            {
                writer.Write(data);
                onBytes(length);
            }
            else
            {
                byte[] buffer = new byte[1 << 20];
                long left = length;
                dataStream.Position = 0;
                while (left > 0)
                {
                    int n = dataStream.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                    if (n == 0)
                    {
                        // Past the end of the stream the array holds zeros.
                        n = (int)Math.Min(buffer.Length, left);
                        Array.Clear(buffer, 0, n);
                    }
                    writer.Write(buffer, 0, n);
                    left -= n;
                    onBytes(n);
                }
            }
            WritePadding(writer, length);
        }

        /// <summary>The bytes of an array of numbers, elementSize bytes each.</summary>
        internal static byte[] ToBytes(Array vals, int elementSize)
        {
            byte[] bytes = new byte[vals.Length * elementSize];
            Buffer.BlockCopy(vals, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>Size of a data element of the given data length: 8-byte tag, data, padding to 8 bytes.</summary>
        internal static long ElementSize(long length)
        {
            return 8 + (length + 7) / 8 * 8;
        }

        internal static void WriteTag(BinaryWriter writer, int type, long length)
        {
            writer.Write(type);
            writer.Write((uint)length);
        }

        internal static void WritePadding(BinaryWriter writer, long length)
        {
            int pad = (int)((8 - length % 8) % 8);
            if (pad > 0)
                writer.Write(new byte[pad]);
        }

        #endregion
    }
}
