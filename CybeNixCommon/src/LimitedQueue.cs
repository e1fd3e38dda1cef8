/*
 * Keeps a FIFO queue that, when given a limit, drops its oldest item so that adding a new one
 * never grows it past that limit; -1 means unbounded.
 */
using System.Collections.Generic;

namespace CybeNix.Common
{
    public class LimitedQueue<T> : Queue<T>
    {
        private int qlimit = -1;
        public int Limit
        {
            get
            {
                return qlimit;
            }
            set
            {
                qlimit = value;
            }
        }

        /// <summary>
        /// A limit of -1 starts the base queue at zero capacity.
        /// </summary>
        public LimitedQueue(int limit) : base(limit == -1 ? 0 : limit)
        {
            Limit = limit;
        }

        /// <summary>
        /// This hides the base method rather than overriding it, so the limit only applies when
        /// called through a LimitedQueue&lt;T&gt; reference.
        /// </summary>
        public new void Enqueue(T item)
        {
            if (qlimit != -1)
            {
                // With Limit 3 and three items, adding a fourth dequeues the oldest first.
                if (Count >= Limit)
                {
                    Dequeue();
                }
            }
            base.Enqueue(item);
        }
    }
}
