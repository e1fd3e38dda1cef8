using System.Collections.Generic;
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
    }
}
