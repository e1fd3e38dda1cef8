/*
 * Event data that wraps one ClosedLoopServer.Status value, set once in the constructor.
 */
using System;

namespace CybeNix.Acquisition
{
    public class ClosedLoopStatusChangedEventArgs : EventArgs
    {
        public readonly ClosedLoopServer.Status Status;

        public ClosedLoopStatusChangedEventArgs(ClosedLoopServer.Status status)
        {
            Status = status;
        }
    }
}
