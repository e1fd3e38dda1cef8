/*
 * Timestamp on a numbered channel for discrete-time signals: two events are equal when both
 * channel tag and time match, ordering compares time alone, and the class also serves as its own
 * equality comparer for hashed collections.
 */
using System;
using System.Collections.Generic;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Generic signal type for discrete-time communication.
    /// </summary>
    public class SignalEvent : EqualityComparer<SignalEvent>, IEquatable<SignalEvent>, IComparable<SignalEvent>
    {
        /// <summary>
        /// The default constructor sets -1 to mark an unset channel; the setter accepts any value.
        /// </summary>
        protected short chTag;
        protected long time;

        public short ChTag
        {
            get { return chTag; }
            set { chTag = value; }
        }

        public long Time
        {
            get { return time; }
            set
            {
                // Only this setter rejects negative times; both constructors store time directly,
                // which is how the default -1 gets in.
                if (value >= 0)
                    time = value;
                else
                    throw new ArgumentException("The spike time can't be negative");
            }
        }

        public SignalEvent()
        {
            chTag = -1;
            time = -1;
        }

        public SignalEvent(short chTag, long time)
        {
            this.chTag = chTag;
            this.time = time;
        }

        public override bool Equals(object obj)
        {
            var item = obj as SignalEvent;

            if (item == null)
            {
                return false;
            }

            return this.Equals(item);
        }

        public override int GetHashCode()
        {
            // Folds the 64-bit time to 32 bits and mixes in the tag. Example: time 0x100000002
            // with tag 3 gives 2 ^ 1 ^ 3 = 0.
            return (int)time ^ (int)(time >> 32) ^ chTag;
        }

        public static bool operator ==(SignalEvent x, SignalEvent y)
        {
            // The reference check comes first so two nulls are equal; a single null is unequal,
            // and Equals runs only with two non-null operands.
            if (Object.ReferenceEquals(x, y))
            {
                return true;
            }

            if (Object.ReferenceEquals(x, null))
            {
                return false;
            }
            if (Object.ReferenceEquals(y, null))
            {
                return false;
            }

            return x.Equals(y);
        }

        public static bool operator !=(SignalEvent x, SignalEvent y)
        {
            if (Object.ReferenceEquals(x, y))
            {
                return false;
            }

            if (Object.ReferenceEquals(x, null))
            {
                return true;
            }
            if (Object.ReferenceEquals(y, null))
            {
                return true;
            }

            return !x.Equals(y);
        }

        public static implicit operator long(SignalEvent sp)
        {
            return sp.time;
        }

        /// <summary>
        /// Let the type be passed where an IEqualityComparer&lt;SignalEvent&gt; is expected,
        /// delegating to operator == and the instance hash.
        /// </summary>
        public override bool Equals(SignalEvent x, SignalEvent y)
        {
            return x == y;
        }

        public override int GetHashCode(SignalEvent obj)
        {
            return obj.GetHashCode();
        }

        public bool Equals(SignalEvent other)
        {
            // Goes through operator ==, which settles a null or non-null other by reference checks
            // alone, so it does not recurse.
            if (other == null)
            {
                return false;
            }

            if (this.chTag == other.chTag)
            {
                return (this.time == other.time);
            }

            return false;
        }

        public int CompareTo(SignalEvent other)
        {
            // Orders by time only, so events on different channels at the same time compare 0
            // although Equals is false; a null other throws NullReferenceException.
            if (this.time < other.time)
                return -1;
            else
                if (this.time > other.time)
                return 1;
            else
                return 0;
        }
    }
}
