using System;
using ZedGraph;

namespace CybeNix.Common
{
	/// <summary>
	/// Summary description for FilteredPeakDetectedPointList.
	/// </summary>
    [Serializable]
    public class FilteredPeakDetectedPointList : IPointList, ICloneable
    {
        #region Fields

        /// <summary>
        /// private fields containing the arrays of double data values that will be exposed
        /// by the indexer property.
        /// </summary>
        private double[] _x;
        private double[] _y;
        private int _maxPts = -1;
        /// <summary>
        /// the index of the first point visible on the axis
        /// </summary>
        private int _minBoundIndex = -1;
        /// <summary>
        /// the index of the last point visible on the axis
        /// </summary>
        private int _maxBoundIndex = -1;

        /// <summary>
        /// Flipped on every filtered read so that consecutive indexes alternate between the earlier
        /// and later extreme. Because of this, reads change state and their results depend on call
        /// order.
        /// </summary>
        private bool _isSameInterval;

        #endregion

        #region Properties

        /// <summary>
        /// Indexer to access the specified point by index number.
        /// </summary>
        /// <param name="index">The zero-based index number of the
        /// <see cref="PointPair"/> item to be accessed.</param>
        /// <returns>A <see cref="PointPair"/> object.</returns>
        public PointPair this[int index]
        {
            get
            {
                // With bounds set, index counts points inside the window and is mapped to a raw
                // array index. Without bounds, it is used as a raw index.
                if (_minBoundIndex >= 0 && _maxBoundIndex >= 0 && _maxPts >= 0)
                {
                    // Inclusive span: bounds 100..1099 give cnt = 1000.
                    int cnt = _maxBoundIndex - _minBoundIndex + 1;
                    if (cnt > _maxPts)
                    {
                        // Worked example: minBound 0, cnt 1000, maxPts 100 give a step of 10.
                        // Index 5 maps to 50 + 10 = 60 normally, and to 40 + 10 = 50 when
                        // _isSameInterval is set.
                        if (index > 0 && _isApplyHighLowLogic && _isSameInterval)
                            index = _minBoundIndex +
                                (int)((double)(index - 1) * cnt / _maxPts) +
                                (int)((double)cnt / _maxPts);
                        else if (index > 0 && _isApplyHighLowLogic)
                            index = _minBoundIndex +
                                (int)((double)index * cnt / _maxPts) +
                                (int)((double)cnt / _maxPts);
                        else if (!_isApplyHighLowLogic)
                            index = _minBoundIndex +
                                (int)((double)index * cnt / _maxPts);
                        if (index > 0 && _isApplyHighLowLogic)
                        {
                            _isSameInterval = !_isSameInterval;
                            double maxy = double.MinValue;
                            double miny = double.MaxValue;
                            int maxIndex = index;
                            int minIndex = index;
                            // Scans back two steps. With step 10 and index 60 it scans 40..60.
                            // Indexes outside _y are skipped.
                            for (int i = index - cnt / _maxPts * 2; i <= index; ++i)
                            {
                                if (i >= 0 && i < _y.Length)
                                {
                                    if (_y[i] > maxy)
                                    {
                                        maxIndex = i;
                                        maxy = _y[i];
                                    }
                                    if (_y[i] < miny)
                                    {
                                        minIndex = i;
                                        miny = _y[i];
                                    }
                                }
                            }
                            // When set, returns the extreme that comes first in time, otherwise
                            // the later one. This way the plotted line passes through both the
                            // peak and the trough of a span in time order.
                            if (_isSameInterval)
                            {
                                if (maxIndex > minIndex)
                                    index = minIndex;
                                else
                                    index = maxIndex;
                            }
                            else
                            {
                                if (maxIndex > minIndex)
                                    index = maxIndex;
                                else
                                    index = minIndex;
                            }
                        }
                        else
                            _isSameInterval = false;
                    }
                    else
                        index += _minBoundIndex;
                }

                // Out-of-range indexes give double.MaxValue, which is ZedGraph's PointPair.Missing
                // value, instead of throwing.
                double dx =
                    (index >= 0 && index < _x.Length ? _x[index] : double.MaxValue);
                double dy = (index >= 0 && index < _y.Length ? _y[index] : double.MaxValue);
                return new PointPair(dx, dy, double.MaxValue);
            }
        }

        /// <summary>
        /// Gets the total number of <see cref="PointPair" /> items in the
        /// <see cref="FilteredPeakDetectedPointList"/> 
        /// </summary>
        public int Count
        {
            get
            {
                int nMax;
                nMax = _x.Length;

                // Count is the smallest of array length, window span and maxPts. For example,
                // 10000 samples, bounds 0..999 and maxPts 100 give 100.
                if (_minBoundIndex >= 0 && _maxBoundIndex >= 0 && _maxPts > 0)
                {
                    int cnt = _maxBoundIndex - _minBoundIndex + 1;
                    if (cnt < nMax)
                        nMax = cnt;

                    if (nMax > _maxPts)
                        nMax = _maxPts;
                }

                return nMax;
            }
        }
        /// <summary>
        /// Gets the value of the maximum points in the window.
        /// </summary>
        public int MaxPts
        {
            get { return _maxPts; }
        }

        private bool _isApplyHighLowLogic = true;
        /// <summary>
        /// Gets or sets the value, which enables or disables advanced filterring of points (High/Low switcher).
        /// </summary>
        public bool IsApplyHighLowLogic
        {
            get { return _isApplyHighLowLogic; }
            set { _isApplyHighLowLogic = value; }
        }

        #endregion

        #region Construction

		/// <summary>
		/// Constructor for plotting X and Y arrays of type double.
		/// The arrays are used directly, so subsequent modifications to
		/// the original arrays affect the <see cref="FilteredPeakDetectedPointList"/>.
		/// </summary>
		public FilteredPeakDetectedPointList(double[] x, double[] y)
		{
			// The arrays are shared, not copied. SetBounds treats _x as ascending and roughly
			// evenly spaced.
			_x = x;
			_y = y;
		}

        /// <summary>
        /// The Copy Constructor
        /// </summary>
        /// <param name="rhs">The <see cref="FilteredPeakDetectedPointList"/> object from which to copy</param>
        public FilteredPeakDetectedPointList(FilteredPeakDetectedPointList rhs)
        {
            // Arrays are cloned here. _isSameInterval is not copied, so the copy starts at false.
            _x = (double[])rhs._x.Clone();
            _y = (double[])rhs._y.Clone();
            _minBoundIndex = rhs._minBoundIndex;
            _maxBoundIndex = rhs._maxBoundIndex;
            _maxPts = rhs._maxPts;
            _isApplyHighLowLogic = rhs._isApplyHighLowLogic;
        }
        
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of this <see cref="FilteredPeakDetectedPointList"/> object.
        /// </summary>
        public virtual object Clone()
        {
            return new FilteredPeakDetectedPointList(this);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Scales the _x domain to the specific range
        /// </summary>
        /// <param name="min">New minimum of the _x domain</param>
        /// <param name="max">New maximum of the _x domain</param>
        /// <param name="maxPts">Maximum visible count of points in window</param>
        public void SetBounds(double min, double max, int maxPts)
        {
            _maxPts = maxPts;

            // Average spacing, taken over Length rather than Length - 1. For x = 0..999 in steps
            // of 1, between = 0.999. An empty _x throws here.
            double between = (_x[_x.Length - 1] - _x[0]) / _x.Length;

            if (min < _x[0])
                min = _x[0];
            if (max > _x[_x.Length - 1])
                max = _x[_x.Length - 1];

            // Continuing the example, min = 100 gives minbound = (int)(100 / 0.999) = 100.
            int minbound = (int)((min - _x[0]) / between);
            int maxbound = (int)((max - min) / between + minbound);
            // Bounds are clamped to 0..Length. An index of Length reads as Missing in the indexer.
            minbound = Math.Max(Math.Min(minbound, _x.Length), 0);
            maxbound = Math.Max(Math.Min(maxbound, _x.Length), 0);

            _minBoundIndex = minbound;
            _maxBoundIndex = maxbound;
        }
        #endregion
    }


}
