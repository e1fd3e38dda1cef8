/*
 * Event data that carries only whether the camera is connected, set once at construction.
 */
using System;

namespace CybeNix.Acquisition
{
    public class BioCamStatusChangedEventArgs : EventArgs
    {
        public readonly bool Connected;

        public BioCamStatusChangedEventArgs(bool connected)
        {
            Connected = connected;
        }
    }
}
