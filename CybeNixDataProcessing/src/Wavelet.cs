/*
 * Serializable value type pairing a time with a short value and an Isi float. Only the Time setter
 * checks its input.
 */
using System;

namespace CybeNix.DataProcessing
{
    // Wavelet

    [Serializable()]
    public struct Wavelet
    {
        private long time;
        private short value;
        private float isi;

        // Properties

        #region Properties

        public long Time
        {
            get { return time; }
            set
            {
                // The constructor writes the field directly, so it accepts a negative time that
                // this setter would reject.
                if (value >= 0)
                    this.time = value;
                else
                    throw new ArgumentException("The wavelet time can't be negative");
            }
        }

        public short Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public float Isi
        {
            get { return isi; }
            set { isi = value; }
        }

        #endregion

        // Constructor

        public Wavelet(long time, short value)
        {
            this.time = time;
            this.value = value;
            // Isi starts at 0 here, whereas Spike uses -1 to mark it unset.
            this.isi = 0;
        }
    }
}
