// Stand-in for the csmatio library, which no registry serves: only the members CybeNix calls,
// written from the public description of the MATLAB level 5 MAT-file format.
using System;
using System.Collections.Generic;
using System.IO;
using csmatio.types;

namespace csmatio.io
{
    /// <summary>
    /// Writes a .mat file block by block: the first arrays name the variables and give their data
    /// type, the dimensions give each variable's final size, and every later block appends its
    /// elements (column-major) to the variable at the same position. EndWrite adds whole arrays and
    /// closes the file. Elements never appended stay zero.
    /// </summary>
    public class MatFileBuilder
    {
        private readonly BinaryWriter writer;
        private readonly long[] nextOffsets;
        private readonly long[] endOffsets;
        private readonly long dataEnd;

        public MatFileBuilder(string fileName, List<MLArray> firstData, int[][] dimensions)
        {
            writer = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write));
            MatFileWriter.WriteHeader(writer);
            nextOffsets = new long[firstData.Count];
            endOffsets = new long[firstData.Count];
            for (int i = 0; i < firstData.Count; i++)
            {
                MLArray array = firstData[i];
                long length = array.elementSize;
                foreach (int d in dimensions[i])
                    length *= d;
                array.WriteHeader(writer, dimensions[i], MLArray.ElementSize(length));
                MLArray.WriteTag(writer, array.dataType, length);
                nextOffsets[i] = writer.BaseStream.Position;
                endOffsets[i] = nextOffsets[i] + length;
                writer.BaseStream.Position = nextOffsets[i] + MLArray.ElementSize(length) - 8;
            }
            dataEnd = writer.BaseStream.Position;
            writer.BaseStream.SetLength(dataEnd);
            AppendData(firstData);
        }

        /// <summary>Appends the elements of each array to the variable at the same position.</summary>
        public void AppendData(List<MLArray> data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                byte[] bytes = data[i].Data;
                if (nextOffsets[i] + bytes.Length > endOffsets[i])
                    throw new InvalidOperationException("More data than the dimensions of " + data[i].Name + " hold.");
                writer.BaseStream.Position = nextOffsets[i];
                writer.Write(bytes);
                nextOffsets[i] += bytes.Length;
            }
        }

        /// <summary>Writes the given whole arrays after the variables and closes the file.</summary>
        public void EndWrite(List<MLArray> data)
        {
            writer.BaseStream.Position = dataEnd;
            foreach (MLArray array in data)
                array.Write(writer, n => { });
            writer.Close();
        }
    }
}
