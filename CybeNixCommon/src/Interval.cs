using System;
using System.Collections.Generic;

namespace CybeNix.Common
{
    /// <summary>
    /// A range from Begin to End. Intervals with the same bounds are equal, and they sort by
    /// Begin, then by End.
    /// </summary>
    [Serializable]
    public class Interval<T> : IComparable where T : IComparable<T>
    {
        #region Constructors

        public Interval(T begin, T end)
        {
            Begin = begin;
            End = end;
        }

        public Interval(Interval<T> interval) : this(interval.Begin, interval.End)
        {
        }

        #endregion

        #region Properties

        public T Begin { get; set; }

        public T End { get; set; }

        #endregion

        #region Methods

        public int CompareTo(object obj)
        {
            Interval<T> other = (Interval<T>)obj;
            int result = Begin.CompareTo(other.Begin);
            return result != 0 ? result : End.CompareTo(other.End);
        }

        public override bool Equals(object obj)
        {
            Interval<T> other = obj as Interval<T>;
            return other != null
                && EqualityComparer<T>.Default.Equals(Begin, other.Begin)
                && EqualityComparer<T>.Default.Equals(End, other.End);
        }

        public override int GetHashCode()
        {
            return Begin.GetHashCode() ^ (End.GetHashCode() * 31);
        }

        #endregion
    }

    /// <summary>
    /// An interval of real values, e.g. a histogram bin.
    /// </summary>
    [Serializable]
    public class Interval : Interval<double>
    {
        public Interval(double begin, double end) : base(begin, end)
        {
        }
    }
}
