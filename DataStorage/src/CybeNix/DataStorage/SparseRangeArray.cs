using System;
using System.Collections.Generic;

namespace CybeNix.DataStorage
{
    /// <summary>
    /// Stores ordered, non-overlapping sample ranges with their values, with begin, end and values
    /// kept at the same index in three parallel lists.
    /// </summary>
    public class SparseRangeArray<T>
    {
        List<long> beforeRanges;
        List<long> afterRanges;
        List<T[]> values;

        public SparseRangeArray()
        {
            beforeRanges = new List<long>();
            afterRanges = new List<long>();
            values = new List<T[]>();
        }

        public int Count { get { return beforeRanges.Count; } }

		/// <summary>
		/// Adds a new range. The range must be greater than the last range and zero-length ranges are not allowed
		/// </summary>
		/// <param name="fromInclusive"></param>
		/// <param name="toExclusive"></param>
		/// <param name="values"></param>
        public void Add(long fromInclusive, long toExclusive, T[] values)
        {
			if (toExclusive <= fromInclusive)
				throw new ArgumentException("The end of the range must be strictly greater than the begin.");
			if (toExclusive - fromInclusive != values.Length)
				throw new ArgumentException("The range length and the number of values missmatch.");

			// A new range whose begin equals the last end is merged into the last range rather
			// than added, so adjacent chunks form one contiguous block.
			if (Count == 0 || fromInclusive > afterRanges[Count - 1])
			{
                beforeRanges.Add(fromInclusive);
                afterRanges.Add(toExclusive);
                this.values.Add(values);
			}
			else
			{
				//Enlarge the existing range with the given values at the end

				//Do not allow too big ranges => no long memory support when enlarging a range
				if (toExclusive - beforeRanges[Count - 1] > int.MaxValue)
				{
					throw new OverflowException();
				}

				// Only ranges starting inside or after the last range can be merged; earlier
				// starts are rejected.
				if (fromInclusive < beforeRanges[Count - 1])
					throw new NotImplementedException();

				afterRanges[Count - 1] = toExclusive;
				int idxInLastArr = (int)(fromInclusive - beforeRanges[Count - 1]);

				T[] lastAdded = this.values[Count - 1];
				// Resizing to the offset plus the new length truncates old values past the new
				// start, e.g. last range 10..20 plus 15..18 keeps indices 0..4 and copies the
				// three new values to 5..7.
				Array.Resize(ref lastAdded, idxInLastArr + values.Length);
				Array.Copy(values, 0, lastAdded, idxInLastArr, values.Length);

				this.values[Count - 1] = lastAdded;
			}
        }

        public long GetBeginFor(int rangeIndex)
        {
            return beforeRanges[rangeIndex];
        }

        public long GetEndFor(int rangeIndex)
        {
            return afterRanges[rangeIndex];
        }

        public T[] GetValuesFor(int rangeIndex)
        {
            return values[rangeIndex];
        }

        public void Clear()
        {
            beforeRanges.Clear(); afterRanges.Clear(); values.Clear();
        }

    }
}
