/*
 * Event data reporting whether a chip is mounted and, optionally, whether its tag is valid.
 */
using System;

namespace CybeNix.Acquisition
{
    public class BioChipStatusChangedEventArgs : EventArgs
    {
        public readonly bool Mounted;
        public readonly bool IsChipTagValid;

        /// <summary>
        /// This constructor leaves IsChipTagValid false.
        /// </summary>
        public BioChipStatusChangedEventArgs(bool mounted)
        {
            Mounted = mounted;
        }

        public BioChipStatusChangedEventArgs(bool mounted, bool isChipTagValid)
        {
            Mounted = mounted;
            IsChipTagValid = isChipTagValid;
        }
    }
}
