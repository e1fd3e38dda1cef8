using System;
using System.Collections.Generic;
using System.Linq;
using CybeNix.Common;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// STRUCTS AND CLASSES AS USED IN THE ACQUISITION SERVER.
    /// </summary>

    public class MeaAcqMask
    {
        #region Public fields

        public bool NoMaskNeeded;
        public int NBytesAcqFrame;
        public MaskSection[] MaskSections;
        // MaskSections contains the indices of the start of masks and their lengths.
        public Dictionary<ChCoord, int> ChLookup;  // lookup dictionary will go in
        /// <summary>
        /// Counts the channels in the lookup, so it throws while ChLookup is still null.
        /// </summary>
        public int NChsMask { get { return ChLookup.Count; } }

        /// <summary>
        /// Each section is a run of LengthBytes bytes starting at StartBytesOffset within a frame
        /// of NBytesAcqFrame bytes.
        /// </summary>
        public struct MaskSection
        {
            public int StartBytesOffset;
            public int LengthBytes;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Takes the masked bytes of nFrames frames from startFrame on: the mask sections of each
        /// frame in turn, or the whole frames when no mask is needed.
        /// </summary>
        public byte[] GetMaskedBytes(byte[] data, int startFrame, int nFrames)
        {
            if (NoMaskNeeded)
            {
                var frames = new byte[nFrames * NBytesAcqFrame];
                Buffer.BlockCopy(data, startFrame * NBytesAcqFrame, frames, 0, frames.Length);
                return frames;
            }
            int nBytesMaskedFrame = MaskSections.Sum(e => e.LengthBytes);
            var masked = new byte[nFrames * nBytesMaskedFrame];
            int pos = 0;
            for (int frame = startFrame; frame < startFrame + nFrames; frame++)
            {
                foreach (var section in MaskSections)
                {
                    Buffer.BlockCopy(data, frame * NBytesAcqFrame + section.StartBytesOffset, masked, pos, section.LengthBytes);
                    pos += section.LengthBytes;
                }
            }
            return masked;
        }

        /// <summary>
        /// Same as <see cref="GetMaskedBytes"/>, as 16-bit samples.
        /// </summary>
        public short[] GetMaskedInt16(byte[] data, int startFrame, int nFrames)
        {
            var masked = GetMaskedBytes(data, startFrame, nFrames);
            var samples = new short[masked.Length / 2];
            Buffer.BlockCopy(masked, 0, samples, 0, samples.Length * 2);
            return samples;
        }
        #endregion
    }
}
