using System;

namespace UpdateUtils
{
    /// <summary>
    /// Bytes received so far of the file being downloaded, out of its whole length.
    /// </summary>
    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public long BytesReceived { get; private set; }
        public long TotalBytesToReceive { get; private set; }

        public DownloadProgressChangedEventArgs(long bytesReceived, long totalBytesToReceive)
        {
            BytesReceived = bytesReceived;
            TotalBytesToReceive = totalBytesToReceive;
        }
    }
}
