using System;
using System.Collections.Generic;
using System.Linq;

namespace Queues
{
    /// <summary>
    /// Generic collection of items for creating a stack of items with a max capacity.
    /// </summary>
    /// <typeparam name="T">Kind of object to base this FixedStack upon</typeparam>
    public class FixedStack<T>
    {
        /// <summary>
        /// Push drops bottom items while Count is at or above a positive capacity, so a capacity
        /// lowered below Count takes effect on the next Push.
        /// </summary>
        private int maxCapacity;
        private TwoWayStack<T> items;

        /// <summary>
        /// Returns the number of items in the stack.
        /// </summary>
        public int Count { get { return items.Count; } }
        /// <summary>
        /// Returns or sets the maximum capacity of the FixedStack.
        /// If setted, must be greater than zero.
        /// </summary>
        public int MaxCapacity { get { return maxCapacity; } set { maxCapacity = value; } }

        /// <summary>
        /// Initializes a new instance of the FixedStack class with the max capacity.
        /// If setted, it must be greater than zero.
        /// </summary>
        /// <param name="maxCapacity">The initial number of items that the FixedStack can contain.</param>
        public FixedStack(int maxCapacity)
        {
            this.maxCapacity = maxCapacity;
            items = new TwoWayStack<T>();
        }

        /// <summary>
        /// Inserts an item at the top of the stack.
        /// If the stack reached the max capacity, the bottom item is removed before.
        /// </summary>
        /// <param name="item">The object to be inserted in the stack.</param>
        public void Push(T item)
        {
            // Dropping the bottom item before the push keeps Count at most maxCapacity; with
            // capacity 3 holding a,b,c, pushing d leaves b,c,d.
            if (Count == maxCapacity) { items.PopBottom(); }
            while (maxCapacity > 0 && Count >= maxCapacity) { items.PopBottom(); }
            items.PushTop(item);
        }

        /// <summary>
        /// Removes and returns the top object in the stack.
        /// When you push and pop an object in the stack, the sequence can be considered as LIFO.
        /// </summary>
        /// <returns>The item removed from the stack</returns>
        public T Pop()
        {
            // LIFO order: the most recently pushed item is returned first.
            return items.PopTop();
        }

        /// <summary>
        /// Returns the top object in the stack without removing it.
        /// </summary>
        /// <returns>The item at the top of the stack</returns>
        public T Peek()
        {
            return items.PeekTop();
        }

        /// <summary>
        /// Returns true if the item exists in the stack, otherwise false.
        /// </summary>
        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        /// <summary>
        /// Removes all the objects from the stack.
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// Copies the objects in the stack to a new array.
        /// </summary>
        /// <returns>An array containing copies of the elements of the stack</returns>
        public T[] ToArray()
        {
            return items.ToArray();
        }

        /// <summary>
        /// Copies the stack items to an existing one-dimensional Array, starting at the specified array index.
        /// </summary>
        /// <param name="array"> The one-dimensional array that is the destination of the elements copied from the buffer.</param>
        /// <param name="arrayIndex">The zero-based index in array at which the copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns a string representing the stack without modifying it
        /// </summary>
        /// <returns>A string containing all the element in the stack</returns>
        public override string ToString()
        {
            return items.ToString();
        }
    }
}
