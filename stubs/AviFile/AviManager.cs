// Stand-in for the AviFile library, which no registry serves: only the members CybeNix calls,
// written from the public description of the AVI (RIFF) file format.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using AviFile.Avi;

namespace AviFile
{
    /// <summary>
    /// Writes an AVI file with one uncompressed video stream: RIFF 'AVI ' with the 'hdrl' list
    /// ('avih', and 'strl' with 'strh' and a BITMAPINFOHEADER 'strf'), the 'movi' list of '00db'
    /// frame chunks and the 'idx1' index.
    /// </summary>
    public class AviManager
    {
        private const string uncompressed = "DIB ";
        private const int AVIF_HASINDEX = 0x10;
        private const int AVIIF_KEYFRAME = 0x10;

        private readonly BinaryWriter writer;
        private readonly List<long> frameOffsets = new List<long>();
        private readonly List<int> frameSizes = new List<int>();
        private VideoStream stream;
        private long totalFramesPosition;
        private long lengthPosition;
        private long moviPosition;

        /// <summary>Creates the file; open (appending to an existing file) is not supported.</summary>
        public AviManager(string fileName, bool open)
        {
            if (open)
                throw new NotSupportedException("Existing AVI files are not opened.");
            writer = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite));
        }

        /// <summary>
        /// Shows no dialog: frames are always written uncompressed. The choice is tried by writing
        /// the preview bitmap as a one-frame file at fileName, which is then deleted.
        /// </summary>
        public static bool ChooseAviCompressOptions(IntPtr owner, string fileName, int frameRate, Bitmap preview, out AVICOMPRESSOPTIONS options)
        {
            options = new AVICOMPRESSOPTIONS();
            options.fccHandler = uncompressed;
            try
            {
                AviManager trial = new AviManager(fileName, false);
                trial.AddVideoStream(options, frameRate, 0, preview.Width, preview.Height, preview.PixelFormat).AddFrame(preview);
                trial.Close();
                File.Delete(fileName);
            }
            catch (Exception ex)
            {
                throw new AviWriteException("The AVI file " + fileName + " could not be written.", options.fccHandler, ex);
            }
            return true;
        }

        /// <summary>
        /// Adds the video stream and writes the headers. Frames are 24-bit RGB, or 32-bit when the
        /// pixel format has 32 bits; frameSize (the caller's bytes per frame) is not needed, since
        /// width, height and format give it.
        /// </summary>
        public VideoStream AddVideoStream(AVICOMPRESSOPTIONS options, int frameRate, int frameSize, int width, int height, PixelFormat format)
        {
            if (stream != null)
                throw new InvalidOperationException("Only one video stream is written.");
            stream = new VideoStream(this, frameRate, width, height, Image.GetPixelFormatSize(format) == 32 ? 32 : 24);
            int bufferSize = stream.RowSize * height;

            WriteFourCC("RIFF");
            writer.Write(0);                        // file size, set by Close
            WriteFourCC("AVI ");
            WriteFourCC("LIST");
            writer.Write(4 + 64 + 8 + 116);
            WriteFourCC("hdrl");

            WriteFourCC("avih");
            writer.Write(56);
            writer.Write(1000000 / frameRate);      // microseconds per frame
            writer.Write(bufferSize * frameRate);   // max bytes per second
            writer.Write(0);                        // padding granularity
            writer.Write(AVIF_HASINDEX);
            totalFramesPosition = writer.BaseStream.Position;
            writer.Write(0);                        // total frames, set by Close
            writer.Write(0);                        // initial frames
            writer.Write(1);                        // streams
            writer.Write(bufferSize);
            writer.Write(width);
            writer.Write(height);
            writer.Write(new byte[16]);             // reserved

            WriteFourCC("LIST");
            writer.Write(116);
            WriteFourCC("strl");
            WriteFourCC("strh");
            writer.Write(56);
            WriteFourCC("vids");
            WriteFourCC(uncompressed);
            writer.Write(0);                        // flags
            writer.Write((short)0);                 // priority
            writer.Write((short)0);                 // language
            writer.Write(0);                        // initial frames
            writer.Write(1);                        // scale
            writer.Write(frameRate);                // rate: frames per second = rate / scale
            writer.Write(0);                        // start
            lengthPosition = writer.BaseStream.Position;
            writer.Write(0);                        // length in frames, set by Close
            writer.Write(bufferSize);
            writer.Write(-1);                       // quality: default
            writer.Write(0);                        // sample size: varies
            writer.Write((short)0);                 // frame rectangle
            writer.Write((short)0);
            writer.Write((short)width);
            writer.Write((short)height);

            WriteFourCC("strf");
            writer.Write(40);
            writer.Write(40);                       // BITMAPINFOHEADER size
            writer.Write(width);
            writer.Write(height);                   // positive: bottom-up rows
            writer.Write((short)1);                 // planes
            writer.Write((short)stream.BitCount);
            writer.Write(0);                        // BI_RGB
            writer.Write(bufferSize);
            writer.Write(0);                        // pixels per meter, x and y
            writer.Write(0);
            writer.Write(0);                        // colours used, important
            writer.Write(0);

            WriteFourCC("LIST");
            writer.Write(0);                        // 'movi' list size, set by Close
            moviPosition = writer.BaseStream.Position;
            WriteFourCC("movi");
            return stream;
        }

        /// <summary>Writes the index, sets the sizes and counts left open, and closes the file.</summary>
        public void Close()
        {
            if (stream != null)
            {
                long moviEnd = writer.BaseStream.Position;
                WriteFourCC("idx1");
                writer.Write(16 * frameOffsets.Count);
                for (int i = 0; i < frameOffsets.Count; i++)
                {
                    WriteFourCC("00db");
                    writer.Write(AVIIF_KEYFRAME);
                    writer.Write((int)(frameOffsets[i] - moviPosition));
                    writer.Write(frameSizes[i]);
                }
                long end = writer.BaseStream.Position;
                writer.BaseStream.Position = 4;
                writer.Write((int)(end - 8));
                writer.BaseStream.Position = moviPosition - 4;
                writer.Write((int)(moviEnd - moviPosition));
                writer.BaseStream.Position = totalFramesPosition;
                writer.Write(frameOffsets.Count);
                writer.BaseStream.Position = lengthPosition;
                writer.Write(frameOffsets.Count);
            }
            writer.Close();
        }

        /// <summary>Appends one '00db' chunk holding the frame.</summary>
        internal void WriteFrame(byte[] frame)
        {
            frameOffsets.Add(writer.BaseStream.Position);
            frameSizes.Add(frame.Length);
            WriteFourCC("00db");
            writer.Write(frame.Length);
            writer.Write(frame);
            if (frame.Length % 2 == 1)
                writer.Write((byte)0);
        }

        private void WriteFourCC(string code)
        {
            writer.Write(Encoding.ASCII.GetBytes(code));
        }
    }
}
