using System;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Hands out the numbers of frames to request in turn: Next returns the current one and moves
    /// on; after the last it starts again from the one at Jump. With { 256, 256 + 40 } and Jump 1,
    /// the first request is 256 frames and every later one 296.
    /// </summary>
    public class Cycler
    {
        int[] values;
        int index;

        public Cycler(int[] values)
        {
            this.values = values;
        }

        /// <summary>
        /// Index the sequence starts again from after its last value (0 by default).
        /// </summary>
        public int Jump { get; set; }

        public int Next()
        {
            int value = values[index];
            index = index + 1 < values.Length ? index + 1 : Jump;
            return value;
        }

        /// <summary>
        /// Starts the sequence again from its first value.
        /// </summary>
        public void Reset()
        {
            index = 0;
        }

        /// <summary>
        /// The values of the sequence, in order.
        /// </summary>
        public int[] ToArray()
        {
            return (int[])values.Clone();
        }
    }
}
