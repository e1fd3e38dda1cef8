/*
 * Represents a detected spike as a SignalEvent with an optional channel tag and Isi, using -1 to
 * mark each as unset. Equality and hashing use tag and time only, while CompareTo orders by time
 * alone. Two static comparers give tag-then-time or time-then-tag orderings for sorting, and Size
 * counts only the fields that are set.
 */
using System;
using CybeNix.Common;

namespace CybeNix.DataProcessing
{
    // Spike

    [Serializable()]
    public class Spike : SignalEvent, IEquatable<Spike>, IComparable<Spike>
    {
        private float isi;

        // Size
        public int Size
        {
            get
            {
                // Example: chTag 3 with isi -1 gives 8 + 2 = 10 bytes, and with both set it gives
                // 8 + 2 + 4 = 14.
                int size = sizeof (long); // time
                if (chTag != -1)
                    size += sizeof (short); // chTag            

                // ISI
                if (isi != -1f)
                    size += sizeof (float); // isi

                return size;
            }
        }

        // Properties

        #region Properties

        public float Isi
        {
            get { return this.isi; }
            set { this.isi = value; }
        }

        #endregion

        // Constructory
        public Spike() : base()
        {
            this.chTag = -1;
            this.time = -1L;
            this.isi = -1f;
        }

        public Spike(long time) : this()
        {
            this.time = time;
        }

        public Spike(short chTag, long time) : this(time)
        {
            this.chTag = chTag;
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one, so isi keeps the float default
        /// 0 rather than -1, and Size then counts it.
        /// </summary>
        public Spike(SignalEvent se)
        {
            this.chTag = se.ChTag;
            this.time = se.Time;
        }

        // implement object comparison

        public override bool Equals(System.Object obj)
        {
            /*  If parameter is null return false.
             *  If parameter cannot be cast to Spike return false.  */
            var spObj = obj as Spike;
            if (spObj == null)
                return false;

            return Equals(spObj);
        }


        public override int GetHashCode()
        {
            // Folds the 64-bit time into 32 bits by XOR of its low and high halves, adding the tag
            // only when set; for example, time 0x100000002 gives 2 ^ 1 = 3.
            if (chTag == -1)
                return (int) this.time ^ (int) (this.time >> 32);
            return ((int) this.time ^ (int) (this.time >> 32) ^ (int) this.chTag);
        }


        public static bool operator ==(Spike x, Spike y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (ReferenceEquals(x, null))
                return false;

            if (ReferenceEquals(y, null))
                return false;

            return x.Equals(y);
        }

        public static bool operator !=(Spike x, Spike y)
        {
            if (ReferenceEquals(x, y))
                return false;

            if (ReferenceEquals(x, null))
                return true;

            if (ReferenceEquals(y, null))
                return true;

            return !x.Equals(y);
        }

        /// <summary>
        /// Lets a spike be used directly as its timestamp; a null spike throws
        /// NullReferenceException here.
        /// </summary>
        public static implicit operator long(Spike sp)
        {
            return sp.time;
        }

        #region IEquatable<Spike> and IComparable<Spike> Members

        public bool Equals(Spike other)
        {
            // This uses the overloaded ==, which settles null through ReferenceEquals before
            // calling Equals, so it does not recurse.
            if (other == null)
                return false;

            if (chTag == other.chTag)
                return time == other.time;

            return false;
        }

        /// <summary>
        /// Ignores chTag, so spikes on different channels at the same time compare as 0 even though
        /// Equals is false.
        /// </summary>
        public int CompareTo(Spike other)
        {
            if (this.time < other.time)
                return -1;
            if (this.time > other.time)
                return 1;
            return 0;
        }

        /// <summary>
        /// Fits the Comparison&lt;Spike&gt; signature, so it can be passed to a sort.
        /// </summary>
        public static int CompareFirstlyOnChTag(Spike x, Spike y)
        {
            if (x.chTag < y.chTag)
                return -1;
            if (x.chTag > y.chTag)
                return 1;
            if (x.time < y.time)
                return -1;
            if (x.time > y.time)
                return 1;
            return 0;
        }

        public static int CompareFirstlyOnTime(Spike x, Spike y)
        {
            if (x.time < y.time)
                return -1;
            if (x.time > y.time)
                return 1;
            if (x.chTag < y.chTag)
                return -1;
            if (x.chTag > y.chTag)
                return 1;
            return 0;
        }

        #endregion
    }
}
