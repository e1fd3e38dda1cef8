// Stand-in for the AviFile library, which no registry serves: only the members CybeNix calls,
// written from the public description of the AVI (RIFF) file format.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AviFile
{
    /// <summary>The video stream of an AviManager: uncompressed bottom-up RGB frames of a fixed size.</summary>
    public class VideoStream
    {
        private readonly AviManager manager;

        internal VideoStream(AviManager manager, int frameRate, int width, int height, int bitCount)
        {
            this.manager = manager;
            FrameRate = frameRate;
            Width = width;
            Height = height;
            BitCount = bitCount;
        }

        internal int FrameRate { get; private set; }

        internal int Width { get; private set; }

        internal int Height { get; private set; }

        internal int BitCount { get; private set; }

        /// <summary>Bytes of one row of a frame, padded to 4 bytes.</summary>
        internal int RowSize
        {
            get { return (Width * BitCount + 31) / 32 * 4; }
        }

        /// <summary>Appends the bitmap, which must be at least the stream's size, as the next frame.</summary>
        public void AddFrame(Bitmap bitmap)
        {
            PixelFormat format = BitCount == 32 ? PixelFormat.Format32bppRgb : PixelFormat.Format24bppRgb;
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, format);
            try
            {
                byte[] frame = new byte[RowSize * Height];
                // A DIB with a positive height stores its bottom row first.
                for (int y = 0; y < Height; y++)
                    Marshal.Copy(bits.Scan0 + (Height - 1 - y) * bits.Stride, frame, y * RowSize, RowSize);
                manager.WriteFrame(frame);
            }
            finally
            {
                bitmap.UnlockBits(bits);
            }
        }
    }
}
