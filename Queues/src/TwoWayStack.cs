/*
 * Keeps items in a List with the last element as the top and index zero as the bottom, so items
 * can be pushed, popped or peeked at either end. Pops and peeks on an empty stack throw
 * InvalidOperationException. Bottom pushes and pops shift every other element, so they cost time
 * in proportion to Count.
 */
using System;
using System.Collections.Generic;

namespace Queues {
    /// <summary>
    /// A stack that offers the usual push / pop / peek methods but also allows access to the bottom. So arguably really a queue, but named stack for reasons.
    /// </summary>
    public class TwoWayStack<T> {
        private List<T> items = new List<T>();

        public int Count {
            get { return items.Count; }
        }

        public void PushTop(T item) {
            items.Add(item);
        }

        public void PushBottom(T item) {
            items.Insert(0, item);
        }

        public T PopTop() {
            if (items.Count > 0) {
                var i = items[items.Count - 1];
                items.RemoveAt(items.Count - 1);
                return i;
            }
            throw new InvalidOperationException("Empty stack");
        }

        public T PopBottom() {
            if (items.Count > 0) {
                var i = items[0];
                // RemoveAt(0) shifts the remaining items down, so the item that was at index one
                // becomes the new bottom.
                items.RemoveAt(0);
                return i;
            }
            throw new InvalidOperationException("Empty stack");
        }

        public T PeekTop() {
            if (items.Count > 0)
                return items[items.Count - 1];
            throw new InvalidOperationException("Empty stack");
        }

        public T PeekBottom() {
            if (items.Count > 0)
                return items[0];
            throw new InvalidOperationException("Empty stack");
        }

        public bool Contains(T item) {
            return items.Contains(item);
        }

        public void Clear() {
            items.Clear();
        }

        public T[] ToArray() {
            return items.ToArray();
        }

        /// <summary>
        /// Copies bottom first, so array[arrayIndex] receives the bottom item and the top item
        /// lands last.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex) {
            items.CopyTo(array, arrayIndex);
        }

        public override string ToString() {
            // List<T> does not override ToString, so this returns the list's type name rather than
            // its items.
            return items.ToString();
        }
    }
}
