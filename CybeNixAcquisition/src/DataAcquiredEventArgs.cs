/*
 * Passes one chunk of raw acquired bytes and its chunk index to event handlers. The array is
 * stored as given, without a copy.
 */
using System;

namespace CybeNix.Acquisition
{
    public class DataAcquiredEventArgs : EventArgs
    {
        public long DataChunkIndex { get; private set; }
        public byte[] Data { get; private set; }

        public DataAcquiredEventArgs(byte[] data, long dataChunkIndex)
        {
            Data = data;
            DataChunkIndex = dataChunkIndex;
        }
    }
}
