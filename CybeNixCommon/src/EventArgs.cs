using System;

namespace CybeNix.Common
{
    /// <summary>
    /// Event data carrying a single value.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public T Value { get; private set; }

        public EventArgs(T value)
        {
            Value = value;
        }
    }
}
