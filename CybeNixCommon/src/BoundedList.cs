using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CybeNix.Common
{
    /// <summary>
    /// A class for storing sorted elements bounded with lower and upper bounds
    /// </summary>
    /// <typeparam name="T">The type of the stored elements. It has to implement IComparable interface.</typeparam>
    public class BoundedList<T> where T : System.IComparable<T>
    {
        #region Properties
        /// <summary>
        /// Is the stored list empty
        /// </summary>
        public bool IsEmpty { get { return list.Count == 0; } }
        #endregion

        // Bounds of the list
        private T lowerBound;
        /// <summary>
        /// Upper bound is exclusive: a value equal to it is rejected by every add path.
        /// </summary>
        private T upperBound;
        // the actual list
        private List<T> list;

        #region Constructors
        /// <summary>
        /// Standard contructor.
        /// Initializes the lowerBound and upperBound with their default value.
        /// Initializes the internal list.
        /// </summary>
        public BoundedList()
        {
            // With both bounds at default(T), no value can satisfy lower <= v < upper, so nothing
            // is stored until SetBounds or SetUpperBound widens the range.
            lowerBound = default(T);
            upperBound = default(T);
            list = new List<T>();
        }
        #endregion

        #region Methods
        #region AddUnsafe
        /// <summary>
        /// Adds an element to the list without brakes
        /// </summary>
        /// <param name="val">The element to add</param>
        /// <remarks>If the list is not sorted then this result in unsortenes list. Use AddSafe instead.</remarks>
        public void AddUnsafe(T val)
        {
            // Bounds are checked here, but ordering is not; appending out of order leaves the list
            // unsorted and breaks the range searches.
            if (val.CompareTo(lowerBound) < 0)
                return;
            // Equal to the upper bound counts as outside, matching the exclusive upper bound.
            if (val.CompareTo(upperBound) >= 0)
                return;
            list.Add(val);
        }

        /// <summary>
        /// Adds an array to the list without brakes
        /// </summary>
        /// <param name="vals">The array to add</param>
        /// <remarks>If the list is not sorted then this result in unsortenes list. Use AddSafe instead.</remarks>
        public void AddUnsafe(T[] vals)
        {
            // Empty input returns early so vals[0] is never read on an empty array.
            if (vals.Length == 0)
                return;
            // Checking only the first and last element is enough only when vals is already sorted
            // ascending; for unsorted input an out-of-range middle element would slip through
            // AddRange.
            if (vals[0].CompareTo(lowerBound) >= 0 && vals[vals.Length - 1].CompareTo(upperBound) < 0)
                list.AddRange(vals);
            else
            {
                // Fallback filters element by element, so only in-range values are appended.
                for (int i = 0; i < vals.Length; i++)
                    AddUnsafe(vals[i]);
            }
        }

        /// <summary>
        /// Adds a list to the current list without brakes
        /// </summary>
        /// <param name="vals">The list to add</param>
        /// <remarks>If the list is not sorted then this result in unsortenes list. Use AddSafe instead.</remarks>
        public void AddUnsafe(List<T> vals)
        {
            // Empty input returns early so vals[0] is never read on an empty list.
            if (vals.Count == 0)
                return;
            // Same first/last shortcut as the array overload; it relies on vals being sorted.
            if (vals[0].CompareTo(lowerBound) >= 0 && vals[vals.Count - 1].CompareTo(upperBound) < 0)
                list.AddRange(vals);
            else
            {
                // Element-by-element fallback drops values outside [lowerBound, upperBound).
                for (int i = 0; i < vals.Count; i++)
                    AddUnsafe(vals[i]);
            }
        }
        #endregion
        #region AddSafe
        /// <summary>
        /// Safely adds an element to the list. This method causes the conteiner to resort it's data.
        /// </summary>
        /// <param name="val">The element to add</param>
        /// <remarks>If the value is lower then the lower bound of the list, it will be discarded.
        /// If the value is equal or above the upper bound it will be discarded too.</remarks>
        public void AddSafe(T val)
        {
            // Values below the inclusive lower bound are discarded.
            if (val.CompareTo(lowerBound) >= 0)
            {
                // Values at or above the exclusive upper bound are discarded.
                if (val.CompareTo(upperBound) < 0)
                {
                    list.Add(val);
                    // Sorting after each single add costs O(n log n) per element; prefer the list
                    // overload for many values.
                    list.Sort();
                }
            }
        }

        /// <summary>
        /// Safely adds an array to the list. This method causes the conteiner to resort it's data.
        /// </summary>
        /// <param name="vals">The array to add</param>
        /// <remarks>Only the elements of the array which doesn't break the conternier bounds will be added.</remarks>
        public void AddSafe(T[] vals)
        {
            // ToList copies the array, so the caller's array is not reordered by the sort inside
            // AddSafe(List).
            AddSafe(vals.ToList());
        }

        /// <summary>
        /// Safely adds a list to the list. This method causes the conteiner to resort it's data.
        /// </summary>
        /// <param name="vals">The list to add</param>
        /// <remarks>Only the elements of the added list which doesn't break the conternier bounds will be added.</remarks>
        public void AddSafe(List<T> vals)
        {
            // Sorting the input first makes the first/last bounds shortcut in AddUnsafe valid.
            // This reorders the caller's list in place.
            vals.Sort();
            AddUnsafe(vals);
            // Re-sort because the new values may interleave with the ones already stored.
            list.Sort();
        }
        #endregion

        #region Operations with range
        /// <summary>
        /// Gets a sub list contained within the range specified by the parameters
        /// </summary>
        /// <param name="lowerInclusive">Beginning of the range, matching included.</param>
        /// <param name="upperExclusive">End of the range, matching not included.</param>
        /// <returns>Array containing the elements matching the specified range.</returns>
        public T[] GetInRange(T lowerInclusive, T upperExclusive)
        {
            // Equal bounds are allowed and yield an empty result, since the upper bound is
            // exclusive.
            if (lowerInclusive.CompareTo(upperExclusive) > 0)
                throw new System.ArgumentException("Lower bound must be smaller then upper bound.");

            // -1 means every stored value is below lowerInclusive.
            int lowIndex = IndexOfFirstUpperEqualOrGreater(lowerInclusive);
            if (lowIndex == -1)
                return new T[0];
            // -1 means every stored value is at or above upperExclusive.
            int highIndex = IndexOfLastLowerThan(upperExclusive);
            if (highIndex == -1)
                return new T[0];
            
            // Example: list {1,3,5,7}, range [3,7) gives lowIndex 1, highIndex 2, so 2 elements
            // {3,5}.
            return list.GetRange(lowIndex, highIndex - lowIndex + 1).ToArray();
        }

        /// <summary>
        /// Sets the lower bound and upper bound of this list
        /// </summary>
        /// <param name="lowerInclusive">The lower bound value</param>
        /// <param name="upperExclusive">The upper bound value</param>
        public void SetBounds(T lowerInclusive, T upperExclusive)
        {
            // Equal bounds are accepted; they make the range empty and clear the list.
            if (lowerInclusive.CompareTo(upperExclusive) > 0)
                throw new System.ArgumentException("Lower bound must be smaller then upper bound.");

            // Both fields are assigned before trimming so SetLowerBound compares against the new
            // upper bound, not the old one.
            lowerBound = lowerInclusive;
            upperBound = upperExclusive;

            // Lower is trimmed before upper; each call also re-checks lower < upper and clears the
            // list when it fails.
            SetLowerBound(lowerBound);
            SetUpperBound(upperBound);
        }

        /// <summary>
        /// Sets the lower bound of this list
        /// </summary>
        /// <param name="lowerInclusive">The lower bound value</param>
        public void SetLowerBound(T lowerInclusive)
        {
            lowerBound = lowerInclusive;

            // A lower bound at or above the upper bound leaves no valid range, so both bounds
            // collapse to the same value and all data goes.
            if (lowerBound.CompareTo(upperBound) >= 0)
            {
                // low is above the high bounds -> just wipe everything
                upperBound = lowerBound;
                list.Clear();
                return;
            }
            else if (list.Count == 0)
            {
                // it's empty -> nothing to do
                return;
            }
            
            // Relies on the list being sorted; elements before index are all below the new lower
            // bound.
            int index = list.IndexOfFirstAbove(lowerBound);
            if(index == -1)
            {
                // -1 is treated as "no element qualifies", so the whole list is dropped.
                list.Clear();
                return;
            }
            // Removes the prefix below the new lower bound, keeping order intact.
            list.RemoveRange(0, index);
        }

        /// <summary>
        /// Sets the upper bound of this list
        /// </summary>
        /// <param name="upperExclusive">The upper bound value</param>
        public void SetUpperBound(T upperExclusive)
        {
            upperBound = upperExclusive;

            // An upper bound at or below the lower bound collapses the range to empty and clears
            // the list.
            if (lowerBound.CompareTo(upperBound) >= 0)
            {
                // upper is below the low bounds -> just wipe everything
                lowerBound = upperBound;
                list.Clear();
                return;
            }
            else if (list.Count == 0)
            {
                // it's empty -> nothing to do
                return;
            }

            // Relies on sorted order: everything from index onward is treated as outside the new
            // exclusive upper bound.
            int index = list.IndexOfFirstAbove(upperBound);
            if (index == -1)
            {
                // -1 is treated as "every element fits", so nothing is removed.
                return;
            }
            // Drops the tail from index to the end.
            list.RemoveRange(index, list.Count - index);
        }

        /// <summary>
        /// Returns the index of the first element &gt;= a, or -1 when none exists; requires sorted
        /// order.
        /// </summary>
        private int IndexOfFirstUpperEqualOrGreater(T a)
        {
            int count = list.Count;
            if (count == 0)
                return -1;
            // Quick exit: if the largest element is below a, no element can qualify.
            if (list[list.Count - 1].CompareTo(a) < 0)
                return -1;

            // Search for first element 'candidate': candidate >= a
            for (int i = 0; i < list.Count; i++)
                if (list[i].CompareTo(a) >= 0)
                    return i;
            // Nothing found
            return -1;
        }

        /// <summary>
        /// Returns the index of the last element &lt; a, or -1 when none exists; requires sorted
        /// order.
        /// </summary>
        private int IndexOfLastLowerThan(T a)
        {
            int count = list.Count;
            if (count == 0)
                return -1;
            // Quick exit: if the smallest element is already >= a, no element qualifies.
            if (list[0].CompareTo(a) >= 0)
                return -1;

            for (int i = list.Count - 1; i >= 0; i--)
            if (list[i].CompareTo(a) < 0)
                return i;
            return -1;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Warps a ManualResetEvent class and wraps it's set and reset functionality with slightly simpler semantic
    /// </summary>
    public class PauseTokenSource
    {
        #region Properties
        /// <summary>
        /// Getts a PauseToken instance that is pointing to this PauseTokenSource.
        /// This instance should be passed to the function that needs to be paused.
        /// </summary>
        public PauseToken Token { get { return new PauseToken(this); } }
        /// <summary>
        /// Getts a bool indicating whether the pause requested.
        /// This value can be retrieved by calling IsPaused of the Token getted from this PauseTokenSorce.
        /// </summary>
        public bool IsPauseRequested { get { return !mre.WaitOne(0); } }
        #endregion
        /// <summary>
        /// Starts signalled, so a new source is unpaused and waiters pass straight through.
        /// </summary>
        protected ManualResetEvent mre = new ManualResetEvent(true);
        /// <summary>
        /// Serialises Pause and UnPause against each other; waiting does not take this lock.
        /// </summary>
        private object lockObject = new object();
        #region Methods
        /// <summary>
        /// Pauses the process using this source.
        /// </summary>
        public void Pause()
        {
            // Reset makes the event unsignalled, which is what IsPauseRequested reports as a
            // pause.
            lock (lockObject)
            {
                mre.Reset();
            }
        }
        /// <summary>
        /// Resumes the paused process.
        /// </summary>
        public void UnPause()
        {
            lock (lockObject)
            {
                mre.Set();
            }
        }

        /// <summary>
        /// Blocks while a pause is requested and returns once the process is resumed.
        /// <remarks>To work this method need to be called from another Task.</remarks>
        /// </summary>
        public void WaitUntillPaused()
        {
            // Blocks the calling thread until UnPause signals; calling it on the thread that must
            // call UnPause would never return.
            mre.WaitOne();
        }
        #endregion
    }

    /// <summary>
    /// Provides ability to determine whether the processes needs to pause
    /// </summary>
    public class PauseToken
    {
        #region Properties
        /// <summary>
        /// Grants a bool indicating whether the process needs to pause.
        /// </summary>
        public bool IsPauseRequested { get { return source != null && source.IsPauseRequested; } }
        #endregion
        // The source of the pause request
        private PauseTokenSource source;
        #region Constructors
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="source">The source of the pause request</param>
        public PauseToken(PauseTokenSource source)
        {
            // A null source is allowed; such a token never reports a pause and never blocks.
            this.source = source;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Same as 'WaitUntillPaused' of the source
        /// </summary>
        public void WaitUntillPaused()
        {
            if (source != null)
                source.WaitUntillPaused();
        }
        #endregion
    }
}
