using CybeNix.Common;
using CybeNix.Devices;

namespace CybeNix.DataStorage
{
    /// <summary>
    /// A MEA stream is a collection of one or more channels sharing the same sampling rate and belonging to the same MEA-chip.
    /// </summary>
    [System.Serializable]
    public class MeaStream
    {
        /// <summary>
        /// The channel array and parameters object are stored as given, not copied, so later
        /// changes by the caller show through this stream.
        /// </summary>
        public MeaStream(StreamType streamType, ChCoord[] recChs, object recParams = null)
        {
            this.iStreamType = streamType;
            this.iRecChs = recChs;
            this.iRecParams = recParams;
        }


        public StreamType StreamType
        {
            get { return iStreamType; }
            set { iStreamType = value; }
        }

        public ChCoord[] RecChs
        {
            get { return iRecChs; }
            set { iRecChs = value; }
        }

        /// <summary>
        /// Held as a plain object, so the reader decides what type it holds; the constructor leaves
        /// it null when omitted.
        /// </summary>
        public object RecParams
        {
            get { return iRecParams; }
            set { iRecParams = value; }
        }


        StreamType iStreamType;
        ChCoord[] iRecChs;
        object iRecParams;

    }
}
