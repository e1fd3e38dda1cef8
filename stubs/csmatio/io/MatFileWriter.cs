// Stand-in for the csmatio library, which no registry serves: only the members CybeNix calls,
// written from the public description of the MATLAB level 5 MAT-file format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using csmatio.types;

namespace csmatio.io
{
    /// <summary>Writes a list of arrays to an uncompressed MATLAB level 5 .mat file.</summary>
    public class MatFileWriter
    {
        private readonly string fileName;
        private readonly List<MLArray> data;

        /// <summary>Prepares the file; Write or WriteAsync writes it. Only uncompressed files are written.</summary>
        public MatFileWriter(string fileName, List<MLArray> data, bool compress)
        {
            if (compress)
                throw new NotSupportedException("Compressed MAT-files are not written.");
            this.fileName = fileName;
            this.data = data;
        }

        /// <summary>Writes the file.</summary>
        public void Write()
        {
            Write(CancellationToken.None, null);
        }

        /// <summary>Writes the file on a worker thread, reporting the fraction of bytes written.</summary>
        public Task WriteAsync(CancellationToken cancellationToken, IProgress<double> progress)
        {
            return Task.Run(() => Write(cancellationToken, progress), cancellationToken);
        }

        private void Write(CancellationToken cancellationToken, IProgress<double> progress)
        {
            long total = 0;
            foreach (MLArray array in data)
                total += array.DataElementsSize;
            long written = 0;
            using (BinaryWriter writer = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write)))
            {
                WriteHeader(writer);
                foreach (MLArray array in data)
                {
                    array.Write(writer, n =>
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        written += n;
                        if (progress != null && total > 0)
                            progress.Report((double)written / total);
                    });
                }
            }
        }

        /// <summary>Writes the 128-byte header: descriptive text, subsystem offset, version 0x0100 and the 'IM' endian mark.</summary>
        internal static void WriteHeader(BinaryWriter writer)
        {
            string text = "MATLAB 5.0 MAT-file, Platform: " + Environment.OSVersion.Platform + ", Created on: " +
                DateTime.Now.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture);
            writer.Write(Encoding.ASCII.GetBytes(text.PadRight(116).Substring(0, 116)));
            writer.Write(new byte[8]);
            writer.Write((short)0x0100);
            writer.Write(Encoding.ASCII.GetBytes("IM"));
        }
    }
}
