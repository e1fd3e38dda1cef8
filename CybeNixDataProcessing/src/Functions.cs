using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CybeNix.Common;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Biomedical functions for processing data
    /// </summary>
    public static class Functions
    {

        /// <summary>
        /// Calculates the area under the curve of the given 1D matrix
        /// </summary>
        /// <param name="y">Matrix to integrate</param>
        /// <returns>The area under the curve</returns>
        public static double AreaUnderCurve(double[] y)
        {
            double area = 0;
            for (int i = 1; i < y.Length; i++)
            {
                // This is the trapezoid rule with unit spacing between samples. For {1,3,2}:
                // (1+3)/2 + (3+2)/2 = 4.5. Fewer than two samples give 0.
                area += (y[i - 1] + y[i]) / 2;
            }
            return area;
        }
        
        /// <summary>
        /// Calulates the area under the curve with respect to time. Each component of the
        /// matrix has the area until its position as value.
        /// </summary>
        /// <param name="y">Matrix to integrate</param>
        /// <returns>Cumulative area under the curve</returns>
        public static double[] AreaUnderCurveCumulative(double[] y)
        {
            double[] returnValue = new double[y.Length];
            double tmp = 0;
            // At least one element is needed. The area up to the first sample is 0 by definition.
            returnValue[0] = 0;
            for (int i = 1; i < y.Length; i++)
            {
                // Each entry adds one trapezoid to the previous total. For {1,3,2} the result is
                // {0, 2, 4.5}.
                returnValue[i] = (y[i - 1] + y[i]) / 2 + tmp;
                tmp = returnValue[i];
            }

            return returnValue;
        }

        /// <summary>
        /// Calculates the difference between each element and its successor
        /// </summary>
        /// <param name="data">The data with which the method performs.</param>
        /// <returns>
        /// An array with the size of the original array, minus 1, which contains
        /// the differences between all but the first elements of the original array and
        /// their predecessors.
        /// </returns>
        public static double[] DiffBetweenAdjacentElements(double[] data)
        {
            double[] tmp = new double[0];

            // An input with fewer than two elements returns an empty array.
            if (data.Length > 1)
            {
                tmp = new double[data.Length - 1];
                for (int i = 1; i < data.Length; i++)
                {
                    // The integer overloads wrap on overflow in the default unchecked context.
                    tmp[i - 1] = data[i] - data[i - 1];
                }
            }
            return tmp;
        }

        /// <summary>
        /// Calculates the difference between each element and its successor
        /// </summary>
        /// <param name="data">The data with which the method performs.</param>
        /// <returns>
        /// An array with the size of the original array, minus 1, which contains
        /// the differences between all but the first elements of the original array and
        /// their predecessors.
        /// </returns>
        public static int[] DiffBetweenAdjacentElements(int[] data)
        {
            int[] tmp = new int[0];

            if (data.Length > 1)
            {
                tmp = new int[data.Length - 1];
                for (int i = 1; i < data.Length; i++)
                {
                    tmp[i - 1] = data[i] - data[i - 1];
                }
            }
            return tmp;
        }

        /// <summary>
        /// Calculates the difference between each element and its successor
        /// </summary>
        /// <param name="data">The data with which the method performs.</param>
        /// <returns>
        /// An array with the size of the original array, minus 1, which contains
        /// the differences between all but the first elements of the original array and
        /// their predecessors.
        /// </returns>
        public static long[] DiffBetweenAdjacentElements(long[] data)
        {
            long[] tmp = new long[0];

            if (data.Length > 1)
            {
                tmp = new long[data.Length - 1];
                for (int i = 1; i < data.Length; i++)
                {
                    tmp[i - 1] = data[i] - data[i - 1];
                }
            }
            return tmp;
        }
        
        /// <summary>
        /// Calculates whether the given domain array contains any values outside the 
        /// given domain range.
        /// </summary>
        /// <param name="data">Array of values to check</param>
        /// <param name="numberOfElements">Number of elements in the array</param>
        /// <param name="domainLow">Lower limit of the working domain</param>
        /// <param name="domainUp">Upper limit of the working domain</param>
        /// <param name="closeDomainLow">A parameter indicating whether the domain is closed on the lower end</param>
        /// <param name="closeDomainUp">A parameter indicating whether the domain is closed on the upper end</param>
        /// <returns>True if there exist out of domain values, otherwise false.</returns>
        public static unsafe bool ExistOutOfRange(double* data, long numberOfElements, double domainLow, double domainUp, bool closeDomainLow, bool closeDomainUp)
        {
            // A closed bound counts a value equal to it as inside, and an open bound counts it as
            // outside. NaN fails every comparison, so it is never reported as out of range.
            if (
                (closeDomainLow && closeDomainUp)
                )
            {
                for (long i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] > domainUp || data[i] < domainLow)
                        return true;
                }
                return false;
            }

            if (
                (!closeDomainLow) && closeDomainUp
                )
            {
                for (long i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] > domainUp || data[i] <= domainLow)
                        return true;
                }
                return false;
            }
            if (
                (!closeDomainLow) && (!closeDomainUp)
                )
            {
                for (long i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] >= domainUp || data[i] <= domainLow)
                        return true;
                }
                return false;
            }

            if (
                closeDomainLow && !closeDomainUp
                )
            {
                for (long i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] >= domainUp || data[i] < domainLow)
                        return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Calculates whether the given domain array contains any values outside of the 
        /// given domain range.
        /// </summary>
        /// <param name="data">Array of care</param>
        /// <param name="domainLow">Lower limit of the working domain</param>
        /// <param name="domainUp">Upper limit of the working domain</param>
        /// <param name="closeDomainLow">A parameter indicating whether the domain is closed on the lower end</param>
        /// <param name="closeDomainUp">A parameter indicating whether the domain is closed on the upper end</param>
        /// <returns>True if there exist out of domain values, otherwise false.</returns>
        public static bool ExistOutOfRange(double[] data, double domainLow, double domainUp, bool closeDomainLow, bool closeDomainUp)
        {
            // This is the same rule as the pointer overload: an equal value is out only on an open
            // side.
            if (closeDomainLow)
            {
                if (closeDomainUp)
                {
                    for (long i = 0; i < data.Length; ++i)
                    {
                        if (data[i] > domainUp || data[i] < domainLow)
                            return true;
                    }
                    return false;
                }

                if (!closeDomainUp)
                {
                    for (long i = 0; i < data.Length; ++i)
                    {
                        if (data[i] >= domainUp || data[i] < domainLow)
                            return true;
                    }
                    return false;
                }
            }
            else //close domain low == false
            {
                if (closeDomainUp)
                {
                    for (long i = 0; i < data.Length; ++i)
                    {
                        if (data[i] > domainUp || data[i] <= domainLow)
                            return true;
                    }
                    return false;
                }

                if (!closeDomainUp)
                {
                    for (long i = 0; i < data.Length; ++i)
                    {
                        if (data[i] >= domainUp || data[i] <= domainLow)
                            return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Calculates whether the given domain array contains any values outside of the 
        /// given domain range.
        /// </summary>
        /// <param name="data">Array of care</param>
        /// <param name="domainLow">Lower limit of the working domain</param>
        /// <param name="domainUp">Upper limit of the working domain</param>
        /// <param name="closeDomainLow">A parameter indicating whether the domain is closed on the lower end</param>
        /// <param name="closeDomainUp">A parameter indicating whether the domain is closed on the upper end</param>
        /// <returns>True if there exist out of domain values, otherwise false.</returns>
        public static bool ExistOutOfRange(Int16[] data, Int16 domainLow, Int16 domainUp, bool closeDomainLow, bool closeDomainUp)
        {
            // This follows the same bound rules as the double overloads, applied to Int16 values.
            if (closeDomainLow)
            {
                if (closeDomainUp)
                {
                    for (long i = 0; i < data.Length; ++i)
                    {
                        if (data[i] > domainUp || data[i] < domainLow)
                            return true;
                    }
                    return false;
                }

                if (!closeDomainUp)
                {
                    for (long i = 0; i < data.Length; ++i)
                    {
                        if (data[i] >= domainUp || data[i] < domainLow)
                            return true;
                    }
                    return false;
                }
            }
            else //close domain low == false
            {
                if (closeDomainUp)
                {
                    for (long i = 0; i < data.Length; ++i)
                    {
                        if (data[i] > domainUp || data[i] <= domainLow)
                            return true;
                    }
                    return false;
                }

                if (!closeDomainUp)
                {
                    for (long i = 0; i < data.Length; ++i)
                    {
                        if (data[i] >= domainUp || data[i] <= domainLow)
                            return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks all datapoints in the given array of data whether they are higher or lower
        /// than a given threshold (value), depending on type of comparison.
        /// </summary>
        /// <param name="data">Array of values to check</param>
        /// <param name="numberOfElements">Number of elements in the array to check</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="strictlyHigher">When set to true, only values, which are strictly higher than the threshold are counted
        /// pass. when set to false only those values which are equal to or higher exceed the threshold.</param>
        /// <returns>Returns true if the values exceed the threshold, otherwise false.</returns>
        public static unsafe bool ExistOverThreshold(double* data, int numberOfElements, double threshold, bool strictlyHigher)
        {
            // With strictlyHigher, a value equal to the threshold does not count. Otherwise it
            // does. An empty input returns false.
            if (strictlyHigher)
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] > threshold)
                        return true;
                }
                return false;
            }
            else
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] >= threshold)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Checks all datapoints in the given array of data whether they are higher or lower
        /// than a given threshold (value), depending on type of comparison.
        /// </summary>
        /// <param name="data">Array of values to check</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="strictlyHigher">When set to true, only values, which are strictly higher than the threshold are counted
        /// pass. when set to false only those values which are equal to or higher exceed the threshold.</param>
        /// <returns>Returns true if the values exceed the threshold, otherwise false.</returns>
        public static bool ExistOverThreshold(Double[] data, double threshold, bool strictlyHigher)
        {
            if(strictlyHigher)
            {
                for(int i = 0; i < data.Length; ++i)
                {
                    if(data[i] > threshold)
                        return true;
                }
                return false;
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] >= threshold)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Checks all datapoints in the given array of data whether they are higher or lower
        /// than a given threshold (value), depending on type of comparison.
        /// </summary>
        /// <param name="data">Array of values to check</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="strictlyHigher">When set to true, only values, which are strictly higher than the threshold are counted
        /// pass. when set to false only those values which are equal to or higher exceed the threshold.</param>
        /// <returns>Returns true if the values exceed the threshold, otherwise false.</returns>
        public static bool ExistOverThreshold(int[] data, int threshold, bool strictlyHigher)
        {
            if (strictlyHigher)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] > threshold)
                        return true;
                }
                return false;
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] >= threshold)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Checks all datapoints in the given array of data whether they are higher or lower
        /// than a given threshold (value), depending on type of comparison.
        /// </summary>
        /// <param name="data">Array of values to check</param>
        /// <param name="numberOfElements">Number of elements in the array to check</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="strictlyHigher">When set to true, only values, which are strictly higher than the threshold are counted
        /// pass. when set to false only those values which are equal to or higher exceed the threshold.</param>
        /// <returns>Returns true if the values exceed the threshold, otherwise false.</returns>
        public static unsafe bool ExistUnderThreshold(double* data, int numberOfElements, double threshold, bool strictlyHigher)
        {
            // Despite the flag name, true here means strictly below the threshold, and false
            // includes equality.
            if (strictlyHigher)
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] < threshold)
                        return true;
                }
                return false;
            }
            else
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] <= threshold)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Checks all datapoints in the given array of data whether they are higher or lower
        /// than a given threshold (value), depending on type of comparison.
        /// </summary>
        /// <param name="data">Array of values to check</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="strictlyHigher">When set to true, only values, which are strictly higher than the threshold are counted
        /// pass. when set to false only those values which are equal to or higher exceed the threshold.</param>
        /// <returns>Returns true if the values exceed the threshold, otherwise false.</returns>
        public static bool ExistUnderThreshold(Double[] data, double threshold, bool strictlyHigher)
        {
            if (strictlyHigher)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] < threshold)
                        return true;
                }
                return false;
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] <= threshold)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true if the given data array has all its values higher that the 
        /// given threshold.
        /// </summary>
        /// <param name="data">Array of values to check</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="strictlyHigher">When set to true, only values, which are strictly higher than the threshold are counted
        /// pass. when set to false only those values which are equal to or higher exceed the threshold.</param>
        /// <returns>Returns true if the values exceed the threshold, otherwise false.</returns>
        public static bool ExistUnderThreshold(Int32[] data, int threshold, bool strictlyHigher)
        {
            // true means strictly below the threshold, and false includes equality. An empty array
            // returns false.
            if (strictlyHigher)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] < threshold)
                        return true;
                }
                return false;
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] <= threshold)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Skips the elements lower than the lower limit and counts the following elements
        /// which are lower than the upper limit.
        /// </summary>
        private static double CountElementsInRange(double[] a, int idx, double lowerLimit, double upperLimit)
        {
            double count = 0;
            // The first loop skips values below lowerLimit, and the second counts values up to
            // upperLimit. This only matches a range count when a is sorted ascending from idx.
            while (idx < a.Length && a[idx] < lowerLimit)
            {
                idx++;
            }
            while (idx < a.Length && a[idx] < upperLimit)
            {
                count++;
                idx++;
            }
            return count;
        }

        /// <summary>
        /// Counts the elements from the start index on which are lower than the limit.
        /// </summary>
        private static double CountElementsBelow(double[] a, int startIndex, double limit)
        {
            double count = 0;
            // Counting stops at the first value not below the limit, so it only counts the whole
            // range when a is sorted.
            while (startIndex < a.Length && a[startIndex] < limit)
            {
                count++;
                startIndex++;
            }
            return count;
        }

        /// <summary>
        /// Counts the elements from the start index on which are lower than the limit and returns
        /// the index of the first element which is not.
        /// </summary>
        private static double CountElementsBelow(double[] a, int startIndex, double limit, out int nextIndex)
        {
            double count = 0;
            while (startIndex < a.Length && a[startIndex] < limit)
            {
                count++;
                startIndex++;
            }
            // The index of the first value not counted is returned so that the caller can resume
            // from there.
            nextIndex = startIndex;
            return count;
        }

        /// <summary>
        /// Skips the elements lower than the lower limit and counts the following elements
        /// which are lower than the upper limit.
        /// </summary>
        private static double CountElementsInRange(long[] a, int idx, long lowerLimit, long upperLimit)
        {
            double count = 0;
            while (idx < a.Length && a[idx] < lowerLimit)
            {
                idx++;
            }
            while (idx < a.Length && a[idx] < upperLimit)
            {
                count++;
                idx++;
            }
            return count;
        }

        /// <summary>
        /// Counts the elements from the start index on which are lower than the limit.
        /// </summary>
        private static double CountElementsBelow(long[] a, int startIndex, long limit)
        {
            double count = 0;
            while (startIndex < a.Length && a[startIndex] < limit)
            {
                count++;
                startIndex++;
            }
            return count;
        }

        /// <summary>
        /// Counts the elements from the start index on which are lower than the limit and returns
        /// the index of the first element which is not.
        /// </summary>
        private static double CountElementsBelow(long[] a, int startIndex, long limit, out int nextIndex)
        {
            double count = 0;
            while (startIndex < a.Length && a[startIndex] < limit)
            {
                count++;
                startIndex++;
            }
            nextIndex = startIndex;
            return count;
        }

        /// <summary>
        /// Returns an array containing the indices of all local maxima in the given array
        /// </summary>
        /// <param name="data">Array of values in which to search</param>
        /// <returns>A list of indices.</returns>
        public static int[] FindLocalMaxima(double[] data, bool onlyStrict)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();

            if (onlyStrict)
            {
                for (int i = 1; i < data.Length - 1; ++i)
                {
                    // Both branches need a strict rise from the left neighbour. Only the right
                    // side is relaxed in the non-strict mode. For {1,3,3,1}, index 1 is reported
                    // and index 2 is not. The first and last elements are never reported, and
                    // arrays shorter than 3 give an empty result.
                    if (data[i] > data[i - 1])
                    {
                        if (data[i] > data[i + 1])
                            indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 1; i < data.Length - 1; ++i)
                {
                    if (data[i] > data[i - 1])
                    {
                        if (data[i] >= data[i + 1])
                            indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns an array containing the indices of all local minima in the given array
        /// </summary>
        /// <param name="data">Array of values in which to search</param>
        /// <returns>A list of indices.</returns>
        public static int[] FindLocalMinima(double[] data, bool onlyStrict)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();

            if (onlyStrict)
            {
                for(int i = 1; i < data.Length - 1; ++i)
                {
                    // Both branches need a strict fall from the left neighbour. In the non-strict
                    // mode, the first element of a flat bottom is reported and the rest are not.
                    if(data[i] < data[i-1])
                    {
                        if(data[i] < data[i+1])
                            indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 1; i < data.Length - 1; ++i)
                {
                    if (data[i] < data[i - 1])
                    {
                        if (data[i] <= data[i + 1])
                            indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of all maxima (maximal values of the whole array) in the given array. This method finds all maxima,
        /// therefore if there are more than one maxima at the same value, the method returns the indices of all maximal points.
        /// </summary>
        /// <param name="data">A list of values to search through</param>
        /// <returns>Indices of all maxima of the given array</returns>
        public static int[] FindMaxima(double[] data)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            double max = data[0];

            // Index 0 is seeded as the first candidate. An empty array throws on the read of
            // data[0] above.
            indices.Add(0);
            for (int i = 1; i < data.Length; ++i)
            {
                // A value equal to the current maximum is added to the list. A larger value first
                // clears the list, so the list only ever holds indices of the current maximum.
                if (data[i] >= max)
                {
                    if(data[i] != max)
                    {
                        indices.Clear();
                        max = data[i];
                    }
                    indices.Add(i);
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the index of the first occurence of the maximal point
        /// </summary>
        /// <param name="data">Input data</param>
        /// <returns>Index of the first occurence of the maximal element</returns>
        public static int FindMaximum(double[] data)
        {
            // On ties, the first occurrence wins. An empty array throws on data[0].
            int index = 0;
            double max = data[0];
            for (int i = 1; i < data.Length; ++i)
            {
                if (data[i] > max)
                {
                    index = i;
                    max = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Finds the index of occurence of the maximal element in the given array with the additional
        /// length parameter.
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="length">Number of elements in the input array to check for maximum</param>
        /// <returns>Index of the first occurence of the maximal element</returns>
        public static unsafe int FindMaximum(double* data, int length)
        {
            // length counts elements from data[0]. The caller must guarantee that many readable
            // values.
            int index = 0;
            double max = data[0];
            for (int i = 1; i < length; ++i)
            {
                if (data[i] > max)
                {
                    index = i;
                    max = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the index of the first occurence of the maximal point inside the given index range inside the given array
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="fromInclusive">Inclusive lower index on which the search is performed</param>
        /// <param name="toExclusive">Exclusive upper bound on which the search is performed</param>
        /// <returns>Index of the first occurence of the maximal element</returns>
        public static int FindMaximum(double[] data, int fromInclusive, int toExclusive)
        {
            // The first index wins on ties. fromInclusive is read even if the range is empty, in
            // which case it is returned as is.
            int index = fromInclusive;
            double max = data[fromInclusive];
            for (int i = fromInclusive + 1; i < toExclusive; ++i)
            {
                if (data[i] > max)
                {
                    index = i;
                    max = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the index of the first occurence of the maximal point inside the given index range inside the given array
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="fromInclusive">Inclusive lower index on which the search is performed</param>
        /// <param name="toExclusive">Exclusive upper bound on which the search is performed</param>
        /// <returns>Index of the first occurence of the maximal element</returns>
        public static int FindMaximum(Int16[] data, int fromInclusive, int toExclusive)
        {
            int index = fromInclusive;
            Int16 max = data[fromInclusive];
            for (int i = fromInclusive + 1; i < toExclusive; ++i)
            {
                if (data[i] > max)
                {
                    index = i;
                    max = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the index of the first occurence of the maximal point inside the given index range inside the given array
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="fromInclusive">Inclusive lower index on which the search is performed</param>
        /// <param name="toExclusive">Exclusive upper bound on which the search is performed</param>
        /// <returns>Index of the first occurence of the maximal element</returns>
        public static unsafe int FindMaximum(double* data, int fromInclusive, int toExclusive)
        {
            int index = fromInclusive;
            double max = data[fromInclusive];
            for (int i = fromInclusive + 1; i < toExclusive; ++i)
            {
                if (data[i] > max)
                {
                    index = i;
                    max = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the index of the first occurence of the maximal point inside the given index range inside the given array
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="interval">Index range on which the search is performed</param>
        /// <returns>Index of the first occurence of the maximal element</returns>
        public static int FindMaximum(double[] data, TimeInterval interval)
        {
            int index = (int)interval.Begin;
            // Begin is inclusive and End is exclusive. Begin must index a valid element.
            double max = data[interval.Begin];
            for (int i = (int)interval.Begin + 1; i < interval.End; ++i)
            {
                if (data[i] > max)
                {
                    index = i;
                    max = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the index of the first occurence of the maximal point inside the given index range inside the given array
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="interval">Index range on which the search is performed</param>
        /// <returns>Index of the first occurence of the maximal element</returns>
        public static unsafe int FindMaximum(double* data, TimeInterval interval)
        {
            int index = (int)interval.Begin;
            double max = data[interval.Begin];
            for (int i = (int)interval.Begin + 1; i < interval.End; ++i)
            {
                if (data[i] > max)
                {
                    index = i;
                    max = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns an array of indices of first occurences of the maximal point
        /// inside the given index ranges of the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="intervals">Index ranges on which the search is performed</param>
        /// <returns>An array of indices of the maximal elements in the given ranges</returns>
        public static int[] FindMaximum(Int16[] data, TimeInterval[] intervals)
        {
            int[] retVal = new int[intervals.Length];
            for (int i = 0; i < intervals.Length; ++i)
            {
                // The result for each interval is its own first maximum. The long position is
                // narrowed to int on return.
                long t = intervals[i].Begin;
                Int16 max = data[intervals[i].Begin];
                for (int j = (int)intervals[i].Begin + 1; j < intervals[i].End; ++j)
                {
                    if (data[j] > max)
                    {
                        t = j;
                        max = data[j];
                    }
                }
                retVal[i] = (int)(t);
            }
            return retVal;
        }

        /// <summary>
        /// Returns an array of indices of first occurences of the maximal point
        /// inside the given index ranges of the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="intervals">Index ranges on which the search is performed</param>
        /// <returns>An array of indices of the maximal elements in the given ranges</returns>
        public static int[] FindMaximum(double[] data, TimeInterval[] intervals)
        {
            int[] retVal = new int[intervals.Length];
            for (int i = 0; i < intervals.Length; i++)
            {
                long t = intervals[i].Begin;
                double max = data[intervals[i].Begin];
                for (int j = (int) intervals[i].Begin + 1; j < intervals[i].End; j++)
                {
                    if (data[j] > max)
                    {
                        t = j;
                        max = data[j];
                    }
                }
                retVal[i] = (int)(t);
            }
            return retVal;
        }

        /// <summary>
        /// Returns an array of indices of first occurences of the maximal point
        /// inside the given index ranges of the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="intervals">Index ranges on which the search is performed</param>
        /// <returns>An array of indices of the maximal elements in the given ranges</returns>
        public static unsafe int[] FindMaximum(double* data, TimeInterval[] intervals)
        {
            int[] retVal = new int[intervals.Length];
            for (int i = 0; i < intervals.Length; i++)
            {
                long t = intervals[i].Begin;
                double max = data[intervals[i].Begin];
                for (int j = (int)intervals[i].Begin + 1; j < intervals[i].End; j++)
                {
                    if (data[j] > max)
                    {
                        t = j;
                        max = data[j];
                    }
                }
                retVal[i] = (int)(t);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the indices of all minima (minimal values of the whole array) in the given array. This method finds all minima,
        /// therefore if there are more than one minima at the same value, the method returns the indices of all minimal points.
        /// </summary>
        /// <param name="data">A list of values to search through</param>
        /// <returns>Indices of all minima of the given array</returns>
        public static int[] FindMinima(double[] data)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            double min = data[0];

            indices.Add(0);
            for (int i = 1; i < data.Length; ++i)
            {
                // This mirrors FindMaxima: ties are collected, and a strictly smaller value
                // restarts the list.
                if (data[i] <= min)
                {
                    if (data[i] != min)
                    {
                        indices.Clear();
                        min = data[i];
                    }
                    indices.Add(i);
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the index of the first occurence of the minimal point
        /// </summary>
        /// <param name="data">Input data</param>
        /// <returns>Index of the first occurence of the minimal element</returns>
        public static int FindMinimum(double[] data)
        {
            int index = 0;
            double min = data[0];
            for (int i = 1; i < data.Length; ++i)
            {
                if (data[i] < min)
                {
                    index = i;
                    min = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Finds the index of occurence of the minimal element in the given array with the additional
        /// length parameter.
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="length">Number of elements in the input array to check for minimum</param>
        /// <returns>Index of the first occurence of the minimal element</returns>
        public static unsafe int FindMinimum(double* data, int length)
        {
            int index = 0;
            double min = data[0];
            for (int i = 1; i < length; ++i)
            {
                if (data[i] < min)
                {
                    index = i;
                    min = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the index of the first occurence of the minimal point inside the given index range inside the given array
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="fromInclusive">Inclusive lower index on which the search is performed</param>
        /// <param name="toExclusive">Exclusive upper bound on which the search is performed</param>
        /// <returns>Index of the first occurence of the minimal element</returns>
        public static int FindMinimum(double[] data, int fromInclusive, int toExclusive)
        {
            int index = fromInclusive;
            double min = data[fromInclusive];
            for (int i = fromInclusive + 1; i < toExclusive; ++i)
            {
                if (data[i] < min)
                {
                    index = i;
                    min = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the index of the first occurence of the minimal point inside the given index range inside the given array
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="fromInclusive">Inclusive lower index on which the search is performed</param>
        /// <param name="toExclusive">Exclusive upper bound on which the search is performed</param>
        /// <returns>Index of the first occurence of the minimal element</returns>
        public static int FindMinimum(Int16[] data, int fromInclusive, int toExclusive)
        {
            int index = fromInclusive;
            Int16 min = data[fromInclusive];
            for (int i = fromInclusive + 1; i < toExclusive; ++i)
            {
                if (data[i] < min)
                {
                    index = i;
                    min = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the index of the first occurence of the minimal point inside the given index range inside the given array
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="fromInclusive">Inclusive lower index on which the search is performed</param>
        /// <param name="toExclusive">Exclusive upper bound on which the search is performed</param>
        /// <returns>Index of the first occurence of the minimal element</returns>
        public static unsafe int FindMinimum(double* data, int fromInclusive, int toExclusive)
        {
            int index = fromInclusive;
            double min = data[fromInclusive];
            for (int i = fromInclusive + 1; i < toExclusive; ++i)
            {
                if (data[i] < min)
                {
                    index = i;
                    min = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the index of the first occurence of the minimal point inside the given index range inside the given array
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="interval">Index range on which the search is performed</param>
        /// <returns>Index of the first occurence of the minimal element</returns>
        public static int FindMinimum(double[] data, TimeInterval interval)
        {
            int index = (int)interval.Begin;
            double min = data[interval.Begin];
            for (int i = (int)interval.Begin + 1; i < interval.End; ++i)
            {
                if (data[i] < min)
                {
                    index = i;
                    min = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the index of the first occurence of the minimal point inside the given index range inside the given array
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="interval">Index range on which the search is performed</param>
        /// <returns>Index of the first occurence of the minimal element</returns>
        public static unsafe int FindMinimum(double* data, TimeInterval interval)
        {
            int index = (int)interval.Begin;
            double min = data[interval.Begin];
            for (int i = (int)interval.Begin + 1; i < interval.End; ++i)
            {
                if (data[i] < min)
                {
                    index = i;
                    min = data[i];
                }
            }
            return index;
        }

        /// <summary>
        /// Returns an array of indices of first occurences of the minimal point
        /// inside the given index ranges of the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="intervals">Index ranges on which the search is performed</param>
        /// <returns>An array of indices of the minimal elements in the given ranges</returns>
        public static int[] FindMinimum(Int16[] data, TimeInterval[] intervals)
        {
            int[] retVal = new int[intervals.Length];
            for (int i = 0; i < intervals.Length; i++)
            {
                // This mirrors the maximum search: strict comparison, so the first minimum in each
                // interval wins.
                long t = intervals[i].Begin;
                Int16 min = data[intervals[i].Begin];
                for (int j = (int)intervals[i].Begin + 1; j < intervals[i].End; ++j)
                {
                    if (data[j] < min)
                    {
                        t = j;
                        min = data[j];
                    }
                }
                retVal[i] = (int)(t);
            }
            return retVal;
        }

        /// <summary>
        /// Returns an array of indices of first occurences of the minimal point
        /// inside the given index ranges of the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="intervals">Index ranges on which the search is performed</param>
        /// <returns>An array of indices of the minimal elements in the given ranges</returns>
        public static int[] FindMinimum(double[] data, TimeInterval[] intervals)
        {
            int[] retVal = new int[intervals.Length];
            for(int i = 0; i < intervals.Length; i++)
            {
                long t = intervals[i].Begin;
                double min = data[intervals[i].Begin];
                for(int j = (int)intervals[i].Begin + 1; j < intervals[i].End; ++j)
                {
                    if(data[j] < min)
                    {
                        t = j;
                        min = data[j];
                    }                    
                }
                retVal[i] = (int) t;
            }
            return retVal;
        }

        /// <summary>
        /// Returns an array of indices of first occurences of the minimal point
        /// inside the given index ranges of the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="intervals">Index ranges on which the search is performed</param>
        /// <returns>An array of indices of the minimal elements in the given ranges</returns>
        public static unsafe int[] FindMinimum(double* data, TimeInterval[] intervals)
        {
            int[] retVal = new int[intervals.Length];
            for (int i = 0; i < intervals.Length; i++)
            {
                long t = intervals[i].Begin;
                double min = data[intervals[i].Begin];
                for (int j = (int)intervals[i].Begin + 1; j < intervals[i].End; ++j)
                {
                    if (data[j] < min)
                    {
                        t = j;
                        min = data[j];
                    }
                }
                retVal[i] = (int)t;
            }
            return retVal;
        }

        /// <summary>
        /// Finds the indices of minima and maxima in the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="minimumIndex">Minimum index</param>
        /// <param name="maximumIndex">Maximum index</param>
        public static void FindExtrema(double[] data, out int minimumIndex, out int maximumIndex)
        {
            // On ties the first occurrence is kept for both indices because the comparisons are
            // strict. An empty array throws on data[0].
            minimumIndex = maximumIndex = 0;
            double min = data[0];
            double max = data[0];
            for (int i = 1; i < data.Length; ++i)
            {
                if (data[i] < min)
                {
                    minimumIndex = i;
                    min = data[i];
                }
                if (data[i] > max)
                {
                    maximumIndex = i;
                    max = data[i];
                }
            }
        }

        /// <summary>
        /// Finds the indices of minima and maxima in the range from the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="rangeLowerBound">Lower bound for the extrema</param>
        /// <param name="rangeUpperBount">Upper bound for the extrema</param>
        /// <param name="minimumIndex">Minimum index</param>
        /// <param name="maximumIndex">Maximum index</param>
        public static void FindExtrema(double[] data, double rangeLowerBound, double rangeUpperBount, out int minimumIndex, out int maximumIndex)
        {
            // -1 means no value lay strictly inside the bounds. Callers must check for it before
            // indexing.
            minimumIndex = maximumIndex = -1;
            double min = double.MaxValue;
            double max = double.MinValue;
     
            for (int i = 0; i < data.Length; ++i)
            {
                // Both bounds are exclusive, and the minimum and maximum are filtered
                // independently. One index can be -1 while the other is valid.
                if (data[i] < min && data[i] > rangeLowerBound)
                {
                    minimumIndex = i;
                    min = data[i];
                }
                if (data[i] > max && data[i] < rangeUpperBount)
                {
                    maximumIndex = i;
                    max = data[i];
                }
            }
        }

        /// <summary>
        /// Finds the indices of minima and maxima in the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="minimumIndex">Minimum index</param>
        /// <param name="maximumIndex">Maximum index</param>
        public static void FindExtrema(int[] data, out int minimumIndex, out int maximumIndex)
        {
            minimumIndex = maximumIndex = 0;
            int min = data[0];
            int max = data[0];
            for (int i = 1; i < data.Length; ++i)
            {
                if (data[i] < min)
                {
                    minimumIndex = i;
                    min = data[i];
                }
                if (data[i] > max)
                {
                    maximumIndex = i;
                    max = data[i];
                }
            }
        }

        /// <summary>
        /// Finds the indices of minima and maxima in the range from the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="rangeLowerBound">Lower bound for the extrema</param>
        /// <param name="rangeUpperBount">Upper bound for the extrema</param>
        /// <param name="minimumIndex">Minimum index</param>
        /// <param name="maximumIndex">Maximum index</param>
        public static void FindExtrema(int[] data, int rangeLowerBound, int rangeUpperBount, out int minimumIndex, out int maximumIndex)
        {
            // This works the same way as the double overload: exclusive bounds and -1 when no
            // value qualifies.
            minimumIndex = maximumIndex = -1;
            int min = int.MaxValue;
            int max = int.MinValue;

            for (int i = 0; i < data.Length; ++i)
            {
                if (data[i] < min && data[i] > rangeLowerBound)
                {
                    minimumIndex = i;
                    min = data[i];
                }
                if (data[i] > max && data[i] < rangeUpperBount)
                {
                    maximumIndex = i;
                    max = data[i];
                }
            }
        }

        /// <summary>
        /// Finds the indices of minima and maxima in the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="minimumIndex">Minimum index</param>
        /// <param name="maximumIndex">Maximum index</param>
        public static void FindExtrema(Int16[] data, out int minimumIndex, out int maximumIndex)
        {
            minimumIndex = maximumIndex = 0;
            Int16 min = data[0];
            Int16 max = data[0];
            for (int i = 1; i < data.Length; ++i)
            {
                if (data[i] < min)
                {
                    minimumIndex = i;
                    min = data[i];
                }
                if (data[i] > max)
                {
                    maximumIndex = i;
                    max = data[i];
                }
            }
        }

        /// <summary>
        /// Finds the indices of minima and maxima in the range from the given array
        /// </summary>
        /// <param name="data">Input data array</param>
        /// <param name="rangeLowerBound">Lower bound for the extrema</param>
        /// <param name="rangeUpperBount">Upper bound for the extrema</param>
        /// <param name="minimumIndex">Minimum index</param>
        /// <param name="maximumIndex">Maximum index</param>
        public static void FindExtrema(Int16[] data, Int16 rangeLowerBound, Int16 rangeUpperBount, out int minimumIndex, out int maximumIndex)
        {
            // This works the same way as the double overload. Int16 sentinels are used because a
            // sentinel must be representable in the element type.
            minimumIndex = maximumIndex = -1;
            Int16 min = Int16.MaxValue;
            Int16 max = Int16.MinValue;

            for (int i = 0; i < data.Length; ++i)
            {
                if (data[i] < min && data[i] > rangeLowerBound)
                {
                    minimumIndex = i;
                    min = data[i];
                }
                if (data[i] > max && data[i] < rangeUpperBount)
                {
                    maximumIndex = i;
                    max = data[i];
                }
            }
        }

        /// <summary>
        /// Returns the indices of values exceeding the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to exceed</param>
        /// <param name="strictlyHigher">A parameter indicating weather the values need to be strictly higher then the threshold</param>
        /// <param name="mean">Mean value of the input signal</param>
        /// <returns>An array of indices of the values which exceed the treshold</returns>
        public static int[] FindOverThreshold(Int16[] data, double mean, double threshold, bool strictlyHigher)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyHigher)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    // The comparison uses the deviation from the mean, not the raw value. With
                    // mean 100 and threshold 20, the sample 121 qualifies and 120 qualifies only
                    // in the non-strict mode.
                    if (data[i] - mean > threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] - mean >= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            indices.Clear();
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values exceeding the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to exceed</param>
        /// <param name="strictlyHigher">A parameter indicating weather the values need to be strictly higher then the threshold</param>
        /// <returns>An array of indices of the values which exceed the treshold</returns>
        public static int[] FindOverThreshold(double[] data, double threshold, bool strictlyHigher)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if(strictlyHigher)
            {
                for(int i = 0; i < data.Length; ++i)
                {
                    if(data[i] > threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] >= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values exceeding the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to exceed</param>
        /// <param name="strictlyHigher">A parameter indicating weather the values need to be strictly higher then the threshold</param>
        /// <returns>An array of indices of the values which exceed the treshold</returns>
        public static int[] FindOverThreshold(float[] data, float threshold, bool strictlyHigher)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyHigher)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] > threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] >= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values exceeding the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to exceed</param>
        /// <param name="strictlyHigher">A parameter indicating weather the values need to be strictly higher then the threshold</param>
        /// <returns>An array of indices of the values which exceed the treshold</returns>
        public static int[] FindOverThreshold(int[] data, int threshold, bool strictlyHigher)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyHigher)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] > threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] >= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values exceeding the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to exceed</param>
        /// <param name="strictlyHigher">A parameter indicating weather the values need to be strictly higher then the threshold</param>
        /// <returns>An array of indices of the values which exceed the treshold</returns>
        public static int[] FindOverThreshold(long[] data, int threshold, bool strictlyHigher)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyHigher)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    // The int threshold is widened to long for the comparison.
                    if (data[i] > threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] >= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values exceeding the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="numberOfElements">Number of elements in data array</param>
        /// <param name="threshold">Threshold to exceed</param>
        /// <param name="strictlyHigher">A parameter indicating weather the values need to be strictly higher then the threshold</param>
        /// <returns>An array of indices of the values which exceed the treshold</returns>
        public static unsafe int[] FindOverThreshold(double* data, int numberOfElements, double threshold, bool strictlyHigher)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyHigher)
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] > threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] >= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values exceeding the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="mean">Mean value of the input signal</param>
        /// <param name="threshold">Threshold to exceed</param>
        /// <param name="strictlyHigher">A parameter indicating weather the values need to be strictly higher then the threshold</param>
        /// <returns>An array of indices of the values which exceed the treshold</returns>
        public static int[] FindOverThreshold(double[] data, double mean, double threshold, bool strictlyHigher)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyHigher)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    // This uses the deviation from the given mean, as in the Int16 overload.
                    if (data[i] - mean > threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] - mean >= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            indices.Clear();
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values exceeding the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="numberOfElements">Number of elements in data array</param>
        /// <param name="threshold">Threshold to exceed</param>
        /// <param name="mean">Mean value for the elements of data array</param>
        /// <param name="strictlyHigher">A parameter indicating weather the values need to be strictly higher then the threshold</param>
        /// <returns>An array of indices of the values which exceed the treshold</returns>
        public static unsafe int[] FindOverThreshold(double* data, double mean, int numberOfElements, double threshold, bool strictlyHigher)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyHigher)
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    // This uses the deviation from mean over the first numberOfElements values
                    // only.
                    if (data[i] - mean > threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] - mean >= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values under the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="mean">Mean value of the input signal</param>
        /// <param name="strictlyLower">Flag whether to search for the values strictly lower than the threshold or not.</param>
        /// <returns>An array of indices of the values which are under the treshold</returns>
        public static int[] FindUnderThreshold(Int16[] data, double mean, double threshold, bool strictlyLower)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyLower)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    // A sample qualifies when its deviation from the mean is below the threshold.
                    // A negative threshold selects values below the mean by at least that amount.
                    if (data[i] - mean < threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] - mean <= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            indices.Clear();
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values under the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="strictlyLower">Flag whether to search for the values strictly lower than the threshold or not.</param>
        /// <returns>An array of indices of the values which are under the treshold</returns>
        public static int[] FindUnderThreshold(double[] data, double threshold, bool strictlyLower)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyLower)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] < threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] <= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values under the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="strictlyLower">Flag whether to search for the values strictly lower than the threshold or not.</param>
        /// <returns>An array of indices of the values which are under the treshold</returns>
        public static int[] FindUnderThreshold(float[] data, float threshold, bool strictlyLower)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyLower)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] < threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] <= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values under the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="strictlyLower">Flag whether to search for the values strictly lower than the threshold or not.</param>
        /// <returns>An array of indices of the values which are under the treshold</returns>
        public static int[] FindUnderThreshold(int[] data, int threshold, bool strictlyLower)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyLower)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] < threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] <= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values under the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="strictlyLower">Flag whether to search for the values strictly lower than the threshold or not.</param>
        /// <returns>An array of indices of the values which are under the treshold</returns>
        public static int[] FindUnderThreshold(long[] data, int threshold, bool strictlyLower)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyLower)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] < threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] <= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values under the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="numberOfElements">Number of elements in data array</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="strictlyLower">Flag whether to search for the values strictly lower than the threshold or not.</param>
        /// <returns>An array of indices of the values which are under the treshold</returns>
        public static unsafe int[] FindUnderThreshold(double* data, int numberOfElements, double threshold, bool strictlyLower)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyLower)
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] < threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] <= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values under the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="mean">Mean value of the input signal</param>
        /// <param name="strictlyLower">Flag whether to search for the values strictly lower than the threshold or not.</param>
        /// <returns>An array of indices of the values which are under the treshold</returns>
        public static int[] FindUnderThreshold(double[] data, double mean, double threshold, bool strictlyLower)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyLower)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    // This uses the deviation from the given mean, as in the Int16 overload.
                    if (data[i] - mean < threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i] - mean <= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the indices of values under the threshold given
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="threshold">Threshold to compare to</param>
        /// <param name="mean">Mean value of the input signal</param>
        /// <param name="numberOfElements">Number of elements in the data array</param>
        /// <param name="strictlyLower">Flag whether to search for the values strictly lower than the threshold or not.</param>
        /// <returns>An array of indices of the values which are under the treshold</returns>
        public static unsafe int[] FindUnderThreshold(double* data, double mean, int numberOfElements, double threshold, bool strictlyLower)
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            if (strictlyLower)
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    // This uses the deviation from mean over the first numberOfElements values.
                    if (data[i] - mean < threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < numberOfElements; ++i)
                {
                    if (data[i] - mean <= threshold)
                    {
                        indices.Add(i);
                    }
                }
            }
            int[] retVal = new int[indices.Count];
            indices.CopyTo(retVal);
            return retVal;
        }
        
        /// <summary>
        /// Generates intervals starting from the inclusive point index to the exclusive point index and
        /// based on the sampling and the length of the interval.
        /// </summary>
        /// <param name="begin">Inclusive index</param>
        /// <param name="end">Exclusive index</param>
        /// <param name="length">Length of the interval</param>
        public static TimeInterval[] GenerateIntervals(long begin, long end, long length, params long[] minLenght)
        {
            // At most one minimum length may be passed, and end must not come before begin.
            if (end < begin || minLenght.Length > 1)
                throw new ArgumentException("Invalid parameters for interval calculations.");

            long overflow;
            // DivRem gives the number of whole intervals and the leftover. For 0 to 25 with length
            // 10, this is 2 intervals and a leftover of 5.
            long numberOfIntervals = Math.DivRem(end - begin, length, out overflow);

            // Without a minimum length any leftover adds one more interval; a leftover of 0 adds
            // none. With a minimum of 6, the leftover of 5 is dropped.
            if (overflow > 0 && (minLenght.Length == 0 || overflow >= minLenght[0]))
                numberOfIntervals++;

            TimeInterval[] intervals = new TimeInterval[numberOfIntervals];

            for (long i = 0; i < numberOfIntervals; ++i)
            {
                intervals[i] = new TimeInterval(begin + i * length, begin + i * length + length);
            }

            // The last interval is clipped to end. In the example, [20, 30) becomes [20, 25).
            if (numberOfIntervals > 0 && intervals[numberOfIntervals - 1].End > end)
            {
                intervals[numberOfIntervals - 1].End = end;
            }

            return intervals;
        }

        /// <summary>
        /// Generates intervals starting from the inclusive point index to the exclusive point index and
        /// based on the sampling and the length of the interval.
        /// </summary>
        /// <param name="begin">Inclusive index</param>
        /// <param name="end">Exclusive index</param>
        /// <param name="length">Length of the interval</param>
        public static Interval[] GenerateIntervals(double begin, double end, double length, params double[] minLenght)
        {
            if (end < begin || minLenght.Length > 1)
                throw new ArgumentException("Invalid parameters for interval calculations.");

            // The floor of the ratio gives the number of whole intervals. Length must be non-zero.
            int numberOfIntervals = (int)Math.Floor((end - begin) / length);

            // atFront is the leftover span after the whole intervals, and it plays the role of the
            // remainder in the long overload.
            double atFront = end - (begin + numberOfIntervals * length);

            if (atFront > 0 && (minLenght.Length == 0 || atFront >= minLenght[0]))
                numberOfIntervals++;

            Interval[] intervals = new Interval[numberOfIntervals];

            for (long i = 0; i < numberOfIntervals; ++i)
            {
                intervals[i] = new Interval(begin + i * length, begin + i * length + length);
            }

            if (numberOfIntervals > 0 && intervals[numberOfIntervals - 1].End > end)
            {
                intervals[numberOfIntervals - 1].End = end;
            }

            return intervals;
        }

        /// <summary>
        /// Generates the given number of evenly spread intervals of the given length between the
        /// inclusive begin and the exclusive end.
        /// </summary>
        /// <param name="begin">Inclusive index</param>
        /// <param name="end">Exclusive index</param>
        /// <param name="length">Length of the interval</param>
        /// <param name="nIntervals">Number of intervals to generate</param>
        public static Interval[] GenerateIntervalsDisconnected(double begin, double end, double length, int nIntervals)
        {
            // The span must fit at least one interval, and zero intervals are rejected.
            if (end - length < begin || nIntervals == 0)
                throw new ArgumentException("Invalid parameters for interval calculations.");

            Interval[] intervals = new Interval[nIntervals];
            // Starts are spread so that the first interval begins at begin and the last ends
            // exactly at end. For 0 to 10 with length 2 and 3 intervals, the step is 4: [0,2),
            // [4,6), [8,10).
            double diff = (end - length - begin) / (nIntervals - 1);
            for (int i = 0; i < nIntervals; i++)
                intervals[i] = new Interval(begin + i * diff, begin + i * diff + length);
            return intervals;
        }

        /// <summary>
        /// Generates intervals based on the data given. The data has to be an array of increasing values.
        /// </summary>
        /// <param name="data">Increasing value addapted array of data to segment by.</param>
        /// <param name="intervalsOnValues">Boolean value which represents nature of interval limits. True for intervals based on
        /// values from data array, false for intervals based on indices in the array.</param>
        /// <returns>An array of time intervals.</returns>
        public static TimeInterval[] GenerateIntervalsBasedOnAdjacentElements(int[] data, bool intervalsOnValues)
        {
            int[] diffs = DiffBetweenAdjacentElements(data);
            // A difference greater than 1 marks a gap. The index i of such a difference is the
            // last element before the gap.
            int[] indices = FindOverThreshold(diffs, 1, true);
            // Union keeps the first-seen order and drops duplicates, so the final index is added
            // only once. The result stays ascending because the gap indices are ascending and all
            // smaller than data.Length - 1.
            int[] joined = indices.Union(new int[] {data.Length-1}).ToArray(); //Explicitly include the last element that overflows 
            TimeInterval[] intervals = new TimeInterval[joined.Length];
            if (intervalsOnValues)
            {
                // data must have at least one element, which is read here.
                int start = data[0];
                for (int i = 0; i < intervals.Length; i++)
                {
                    // With data {1,2,3,7,8,10}, the gap indices are {2,4,5}. Value intervals are
                    // [1,3], [7,8] and [10,10], and both ends hold values from the data.
                    intervals[i] = new TimeInterval(start, data[joined[i]]);
                    // After the last run there is no following element to start another interval.
                    if (joined[i] + 1 >= data.Length)
                        break;
                    start = data[joined[i] + 1];
                }
            }
            else
            {
                int start = 0;
                for (int i = 0; i < intervals.Length; i++)
                {
                    // Index intervals for the same data are [0,2], [3,4] and [5,5]. Here End is an
                    // inclusive index.
                    intervals[i] = new TimeInterval(start, joined[i]);
                    start = joined[i] + 1;
                }    
            }
            return intervals;
        }

        /// <summary>
        /// Calculate the greatest common divisor of two integers
        /// </summary> 
        public static int GreatestCommonDivisor(int a, int b)
        {
            while(b!=0)
            {
                // This is Euclid's algorithm. GCD(12, 18): (18, 12), then (12, 6), then (6, 0),
                // which gives 6. The sign of the result follows C#'s % on negatives.
                int t = a % b;
                a = b;
                b = t;
            }
            return a;
        }

        /// <summary>
        /// Calculates a histogram from the given 1D array of data from data. Creates bins in the range from min 
        /// to max of size binSize.
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="minVal">Lower range</param>
        /// <param name="maxVal">Upper range</param>
        /// <param name="binSize">To what values is the range broken into.</param>
        /// <param name="normalized">A switch whether to normalize the histogram.</param>
        /// <param name="count">Number of values counted into the histogram.</param>
        /// <returns>A 1D array of the calculated histogram</returns>
        public static double[] Histogram(int[] data, int minVal, int maxVal, int binSize, bool normalized, out int count)
        {
            int remainder;
            int tmpVal = maxVal - minVal;
            // The quotient is the number of full bins and the remainder is the leftover span. With
            // minVal 0, maxVal 23 and binSize 5, this gives 4 bins and a remainder of 3.
            int maxBinIdx = Math.DivRem(tmpVal, binSize, out remainder);
            maxVal = minVal + maxBinIdx * binSize;
            double[] hist = new double[maxBinIdx];

            count = 0;

            int idx;
            // The counted range is [minVal, maxVal). In the example above maxVal
            // becomes 20, so 19 goes into bin 3 and 20 to 23 are not counted.
            int cMax = maxVal;
            for (int i = 0; i < data.Length; ++i)
            {
                if (data[i] >= minVal && data[i] < cMax)
                {
                    idx = data[i] - minVal;
                    // Integer division maps an offset to its bin. An offset of 12 with binSize 5
                    // gives bin 2.
                    hist[idx / binSize]++;
                    ++count;
                }
            }
            //if we want to normalize the histogram - the value of the bin divided by the total number of measurments
            if (normalized)
            {
                hist = Normalize(hist, count);
            }
            return hist;
        }

        /// <summary>
        /// Calculates a histogram from the given 1D array of data from data. Creates bins in the range from min 
        /// to max of size binSize.
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="minVal">Lower range</param>
        /// <param name="maxVal">Upper range</param>
        /// <param name="binSize">To what values is the range broken into.</param>
        /// <param name="normalized">A switch whether to normalize the histogram.</param>
        /// <param name="count">Number of values counted into the histogram.</param>
        /// <returns>A 1D array of the calculated histogram</returns>
        public static double[] Histogram(double[] data, double minVal, double maxVal, double binSize, bool normalized, out int count)
        {
            // Truncation gives the number of full bins. Range 0 to 2.3 with binSize 0.5 gives 4
            // bins and a leftover of 0.3.
            int maxBinIdx = (int)((maxVal - minVal) / binSize);
            maxVal = minVal + (maxBinIdx * binSize);
            double[] hist = new double[maxBinIdx];

            count = 0;

            double idx;
            // Values below maxVal are counted, and anything at or above it is
            // ignored.
            double cMax = maxVal;
            for (int i = 0; i < data.Length; ++i)
            {
                if (data[i] >= minVal && data[i] < cMax)
                {
                    idx = data[i] - minVal;
                    hist[(int)(idx / binSize)]++;
                    ++count;
                }
            }
            //if we want to normalize theh istogram - the value of the bin divded by the total number of measurments
            if (normalized)
            {
                hist = Normalize(hist, count);
            }
            return hist;
        }

        /// <summary>
        /// Calculates a histogram from the given 2D array of data from data. Creates bins in the range from min 
        /// to max of size binSize.
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="minVal">Lower range</param>
        /// <param name="maxVal">Upper range</param>
        /// <param name="binSize">To what values is the range broken into.</param>
        /// <param name="normalized">A switch whether to normalize the histogram.</param>
        /// <param name="count">Number of values counted into the histogram.</param>
        /// <returns>A 1D array of the calculated histogram</returns>
        public static double[] Histogram(double[][] data, double minVal, double maxVal, double binSize, bool normalized, out int count)
        {
            // Reversed limits throw before any allocation.
            if (minVal > maxVal)
                throw new ArgumentException("The minimum value of the range has to be larger than the maximum");

            // The bin count and the cut are computed in the same way as in the 1D double overload.
            // All rows of the jagged array share one histogram and one count.
            int maxBinIdx = (int)((maxVal - minVal) / binSize);
            maxVal = minVal + (maxBinIdx * binSize);
            double[] hist = new double[maxBinIdx];

            count = 0;

            double idx;
            double cMax = maxVal;
            for (int j = 0; j < data.Length; j++)
            {
                for (int i = 0; i < data[j].Length; ++i)
                {
                    if (data[j][i] >= minVal && data[j][i] < cMax)
                    {
                        idx = data[j][i] - minVal;
                        hist[(int)(idx / binSize)]++;
                        ++count;
                    }
                }
            }
            //if we want to normalize theh istogram - the value of the bin divded by the total number of measurments
            if (normalized)
            {
                hist = Normalize(hist, count);
            }
            return hist;
        }

        /// <summary>
        /// Calculates a histogram from the given 1D array of data from data. Creates bins in the range from min 
        /// to max of size binSize.
        /// </summary>
        /// <param name="data">Input data</param>
        /// <param name="minVal">Lower range</param>
        /// <param name="maxVal">Upper range</param>
        /// <param name="binSize">To what values is the range broken into.</param>
        /// <param name="normalized">A switch whether to normalize the histogram.</param>
        /// <param name="count">This variable corresponds to the number of occurances of a certain bin in the data.</param>
        /// <param name="maxBinVal">Value of the highest bin in the histogram (frequency)</param>
        /// <returns>A 1D array of the calculated histogram</returns>
        public static double[] Histogram(double[] data, double minVal, double maxVal, double binSize, bool normalized, out int count, out double maxBinVal)
        {
            // The histogram is built unnormalized first so that the maximum bin can be taken
            // either from raw counts or during normalization. Normalize changes the array in
            // place, so its return value is not needed.
            double[] returnValue = Histogram(data, minVal, maxVal, binSize, false, out count);
            if (normalized)
                Normalize(returnValue, count, out maxBinVal);
            else
                maxBinVal = Max(returnValue);
            return returnValue;
        }

        /// <summary>
        /// Faster algorithm for computing a histogram for an array of values.
        /// </summary>
        public static double[] HistogramFast(double[] sortedData, double offset, double minVal, double maxVal, double binSize, bool normalized, out int count)
        {
            // Bins are anchored at 0 in the offset-shifted space, not at minVal. maxVal is
            // recomputed as a width from zero, and the counter amount starts at 0.
            int maxBinIdx = (int)((maxVal - minVal) / binSize);
            maxVal = maxBinIdx * binSize;
            double[] hist = new double[maxBinIdx];

            count = 0;

            double cData;
            double amount = 0.0;

            //idx is an index in the histogram
            int idx = 0;
            int sortedIdx = 0;

            //find where to start
            while (sortedIdx < sortedData.Length && sortedData[sortedIdx] - offset < minVal)
                ++sortedIdx;

            //for all data up to the max value of the domain
            while (sortedIdx < sortedData.Length)
            {
                cData = sortedData[sortedIdx] - offset;
                // The scan stops at the first value at or above maxVal. Because the data is sorted, no
                // later value can fall into a bin.
                if (cData >= maxVal)
                    break;
                //if the data is in the right range
                if (cData < amount + binSize)
                {
                    hist[idx]++;
                    ++sortedIdx;
                    count++;
                }
                else
                {
                    amount += binSize;
                    idx++;
                }
            }

            //if we want to normalize the histogram - the value of the bin divided by the total number of measurments
            if (normalized)
            {
                hist = Normalize(hist, count);
            }
            return hist;
        }

        /// <summary>
        /// Calculates a histogram from the given 1D array of data from data. Creates bins in the range from min 
        /// to max of size binSize.
        /// </summary>
        /// <param name="sortedData">Sorted input data</param>
        /// <param name="offset">Offset subtracted from each value</param>
        /// <param name="minVal">Lower range</param>
        /// <param name="maxVal">Upper range</param>
        /// <param name="binSize">To what values is the range broken into.</param>
        /// <param name="normalized">A switch whether to normalize the histogram.</param>
        /// <param name="count">This variable corresponds to the number of occurances of a certain bin in the data.</param>
        /// <param name="maxBinVal">Value of the highest bin in the histogram (frequency)</param>
        /// <returns>A 1D array of the calculated histogram</returns>
        public static double[] HistogramFast(double[] sortedData, double offset, double minVal, double maxVal, double binSize, bool normalized, out int count, out double maxBinVal)
        {
            // This works the same way as the overload above. Normalize divides returnValue in
            // place.
            double[] returnValue = HistogramFast(sortedData, offset, minVal, maxVal, binSize, false, out count);
            if (normalized)
                Normalize(returnValue, count, out maxBinVal);
            else
                maxBinVal = Max(returnValue);
            return returnValue;
        }

        /// <summary>
        /// A fast method for calculating histograms. 
        /// </summary>
        public static double[] HistogramFast(double[] sortedData, Interval<double>[] intervals, bool intervalsOverlap, bool normalized, out int count)
        {
            double[] returnValue = new double[intervals.Length];
            count = 0;
            // Zero intervals give an empty result with a count of 0. Normalizing then touches no
            // element.
            if (intervals.Length != 0)
            {
                //index for the intervals (histogram bins)
                int intervalIdx = 0;

                //index variable for the data array
                int dataIdx;

                // Non-overlapping mode expects sortedData ascending and intervals ascending and
                // disjoint. Data and interval positions only move forward, so each value lands in
                // at most one bin.
                if (!intervalsOverlap)
                {
                    dataIdx = 0;

                    // Values below the first interval's Begin are skipped once here, so the main
                    // loop starts inside or after the first bin.
                    while (dataIdx < sortedData.Length && sortedData[dataIdx] < intervals[intervalIdx].Begin)
                        ++dataIdx;

                    while (dataIdx < sortedData.Length && intervalIdx < intervals.Length)
                    {
                        if (sortedData[dataIdx] >= intervals[intervalIdx].Begin && sortedData[dataIdx] < intervals[intervalIdx].End)
                        {
                            returnValue[intervalIdx]++;
                            ++dataIdx;
                            count++;
                            continue;
                        }

                        // A value in the gap before the current interval belongs to no bin and is
                        // skipped.
                        if (sortedData[dataIdx] < intervals[intervalIdx].Begin)
                        {
                            ++dataIdx;
                            continue;
                        }

                        // When the current value lies at or after the current interval's End, the
                        // next interval is tried, and the same value is tested again.
                        intervalIdx++;
                    }
                }
                else
                {
                    // Overlapping mode assumes the interval starts are evenly spaced by the
                    // distance between the first two starts, and that all intervals have the first
                    // interval's width.
                    int cIdx = 0;
                    for (; cIdx < sortedData.Length && sortedData[cIdx] < intervals[intervalIdx].Begin; ++cIdx) ;
                    dataIdx = cIdx;
                    // With a single interval there is no step to derive, so its count is taken
                    // directly from the first value at or after its Begin.
                    if (intervals.Length == 1)
                    {
                        returnValue[0] = CountElementsBelow(sortedData, dataIdx, intervals[0].End);
                    }
                    else
                    {
                        int idx = cIdx;
                        double diff = intervals[1].Begin - intervals[0].Begin;
                        // i is the number of start steps that span one interval width. With width
                        // 4 and step 1, i = 4, so interval k*i begins at or after the end of
                        // interval (k-1)*i.
                        int i = (int)Math.Ceiling((intervals[0].End - intervals[0].Begin) / diff);
                        int j = 0;
                        while (intervalIdx < intervals.Length && idx < sortedData.Length)
                        {
                            // Only the first interval of each group of i scans from the new
                            // position and reports where its count stopped, through idx. That stop
                            // position becomes the starting point for the next group.
                            if (j == i || j == 0)
                            {
                                dataIdx = idx;
                                returnValue[intervalIdx] = CountElementsBelow(sortedData, dataIdx, intervals[intervalIdx].End, out idx);
                                j = 0;
                            }
                            else
                            {
                                // The intervals between group starts count from the group's
                                // starting position up to their own End. They do not move the
                                // shared position.
                                returnValue[intervalIdx] = CountElementsBelow(sortedData, dataIdx, intervals[intervalIdx].End);
                            }
                            // In overlapping mode the count is the sum of all bin counts. A value
                            // covered by several intervals is counted once per interval.
                            count += (int)returnValue[intervalIdx];
                            j++;
                            intervalIdx++;
                        }
                    }
                }
            }
            //if we want to normalize the histogram - the value of the bin divided by the total number of measurments
            if (normalized)
            {
                returnValue = Normalize(returnValue, count);
            }
            return returnValue;
        }

        /// <summary>
        /// A fast method for calculating a histogram from the given array of values (presumably the same data for
        /// each interval).
        /// </summary>
        public static double[] HistogramFast(double[] sortedData, Interval<double>[] intervals, bool intervalsOverlap, bool normalized, out int count, out double maxBinVal)
        {
            // The intervals are built unnormalized, then normalized in place, or their maximum is
            // taken from raw counts.
            double[] returnValue = HistogramFast(sortedData, intervals, intervalsOverlap, false, out count);
            if (normalized)
                Normalize(returnValue, count, out maxBinVal);
            else
                maxBinVal = Max(returnValue);
            return returnValue;
        }

        /// <summary>
        /// Calculates the LOG tranformed histogram of the given dataset.
        /// </summary>
        /// <param name="data">The raw data from which the histogram is calculated</param>
        /// <param name="noOfBins">The number of bins in the given histogram</param>
        /// <param name="normalize">Wheather or not do normalize the histogram values to the number of examples in the data</param>
        /// <param name="x">The middle of the bins for the histogram, used as the x axis</param>
        /// <param name="y">The yaxis of the histogram</param>
        /// <returns>The value of the biggest bin in the histogram</returns>
        public static double HistogramLog(double[] data, int noOfBins, bool normalize, out double[] x, out double[] y)
        {
            x = new double[0];
            y = new double[0];
            // Empty data returns 0 with empty x and y, before FindMaximum would read data[0].
            if (data.Length == 0) return 0;

            int maxBinIndex = FindMaximum(data);
            double maxValue = data[maxBinIndex];

            short firstPower = 0;
            // The log bins span from 10^0 up to the power of ten at or above the largest value. A
            // maximum of 350 gives powers 0 to 3.
            short secondPower = (short)Math.Ceiling(Math.Log10(maxValue));
            double logBin;
            // The call asks for noOfBins + 1 edges so that each bin has both a lower and an upper
            // edge for its midpoint.
            double[] bins = LogSpacedPoints(firstPower, secondPower, noOfBins + 1, out logBin);

            x = new double[noOfBins];
            for (int i = 0; i < x.Length; i++)
                x[i] = bins[i] + (bins[i + 1] - bins[i]) / 2;

            return HistogramLog(data, noOfBins, logBin, normalize, out y);
        }

        /// <summary>
        /// Calculates the LOG tranformed histogram of the given dataset.
        /// </summary>
        /// <param name="data">The raw data from which the histogram is calculated</param>
        /// <param name="noOfBins">The number of bins in the given histogram</param>
        /// <param name="normalized">Wheather or not do normalize the histogram values to the number of examples in the data</param>
        /// <param name="y">The yaxis of the histogram</param>
        /// <returns>Max value in the histogram</returns>
        public static double HistogramLog(double[] data, int noOfBins, double binLength /*logBin*/, bool normalized, out double[] y)
        {
            double[] hist = new double[noOfBins];

            int count = 0;

            for (int i = 0; i < data.Length; i++)
            {
                // Values at or below 1 are skipped. Their log is 0 or negative and maps to no bin.
                if (data[i] <= 1)
                    continue; 
                // An index outside the histogram throws here, and the catch drops that value
                // without counting it.
                try
                {
                    // The bin is ceil(log10(v) / binLength) - 1. With binLength 0.5 and v = 5:
                    // 0.699 / 0.5 = 1.40, ceil gives 2, so the value goes to bin 1.
                    hist[(int)(Math.Ceiling((Math.Log10(data[i])) / binLength)) - 1]++;
                    count++;
                }
                catch (Exception)
                {
                }
            }
            double maxVal = 0;

            if (normalized)
            {
                for (int i = 0; i < hist.Length; i++)
                {
                    // The division is by the count of values that were placed into bins, not by
                    // data.Length.
                    hist[i] /= count;
                    maxVal = Math.Max(maxVal, hist[i]);
                }
            }
            else
                for (int i = 0; i < hist.Length; i++)
                    maxVal = Math.Max(maxVal, hist[i]);

            y = hist;
            return maxVal;
        }

        /// <summary>
        /// Calulcates the least common multiple of two ints.
        /// </summary>
        public static long LeastCommonMultiple(int a, int b)
        {
            // b is widened to long before the multiply, so a*b cannot overflow int. If both
            // arguments are 0, the divisor is 0 and the long division throws.
            return a * (long)b / GreatestCommonDivisor(a, b);
        }

        /// <summary>
        /// Generates a an array of log spaced points on a loagaritmic scale with base 10.
        /// </summary>
        /// <param name="firstPower">The lower boundary on the logaritmic scale (inclusive)</param>
        /// <param name="secondPower">The upper boundary on the logarimic scale (inclusive)</param>
        /// <param name="noOfPoints">The number of points into which the interval between firstPower and secondPower
        /// is divided</param>
        /// <returns>An array of log spaced points in ob the interval given</returns>
        public static double[] LogSpacedPoints(short firstPower, short secondPower, int noOfPoints, out double logBin)
        {
            double[] retVal = new double[noOfPoints];
            // The step is in log10 units. Powers 0 to 2 with 5 points give 0.5, so the points are
            // 1, 3.16, 10, 31.6 and 100.
            logBin = (secondPower - firstPower) / (double)(noOfPoints - 1);
            retVal[0] = Math.Pow(10, firstPower);
            for (int i = 1; i < noOfPoints; i++)
                retVal[i] = retVal[i - 1] * Math.Pow(10, logBin);

            return retVal;
        }

        /// <summary>
        /// Locates the maximum in the given array
        /// </summary>
        public static double Max(double[] data)
        {
            // An empty array returns double.MinValue, not an error.
            double maxVal = double.MinValue;

            for (int i = 0; i < data.Length; i++)
                if (data[i] > maxVal)
                    maxVal = data[i];

            return maxVal;
        }

        /// <summary>
        /// Locates the maximum in the given array
        /// </summary>
        public static long Max(long[] data)
        {
            long maxVal = long.MinValue;

            for (int i = 0; i < data.Length; i++)
                if (data[i] > maxVal)
                    maxVal = data[i];

            return maxVal;
        }

        /// <summary>
        /// Locates the maximum in the given array
        /// </summary>
        public static int Max(int[] data)
        {
            int maxVal = int.MinValue;

            for (int i = 0; i < data.Length; i++)
                if (data[i] > maxVal)
                    maxVal = data[i];

            return maxVal;
        }

        /// <summary>
        /// Locates the maximum in the given array
        /// </summary>
        public static Int16 Max(Int16[] data)
        {
            // The running maximum is an Int32 that starts at Int16.MinValue. An empty array
            // returns Int16.MinValue after the narrowing cast.
            Int32 maxVal = Int16.MinValue;

            for (int i = 0; i < data.Length; i++)
                if (data[i] > maxVal)
                    maxVal = data[i];

            return (Int16)maxVal;
        }

        /// <summary>
        /// Locates the maximum in the given array
        /// </summary>
        public static double Max(double[] data, out int index)
        {
            double maxVal = double.MinValue;
            // The index stays -1 for an empty array. On ties, the first occurrence wins.
            index = -1;

            for (int i = 0; i < data.Length; i++)
                if (data[i] > maxVal)
                {
                    index = i;
                    maxVal = data[i];
                }

            return maxVal;
        }

        /// <summary>
        /// Locates the maximum in the given array
        /// </summary>
        public static int Max(int[] data, out int index)
        {
            int maxVal = int.MinValue;
            index = -1;

            for (int i = 0; i < data.Length; i++)
                if (data[i] > maxVal)
                {
                    index = i;
                    maxVal = data[i];
                }

            return maxVal;
        }

        /// <summary>
        /// Locates the maximum in the given array
        /// </summary>
        public static Int16 Max(Int16[] data, out int index)
        {
            Int32 maxVal = Int16.MinValue;
            index = -1;

            for (int i = 0; i < data.Length; i++)
                if (data[i] > maxVal)
                {
                    index = i;
                    maxVal = data[i];
                }

            return (Int16)maxVal;
        }

        /// <summary>
        /// Calculates a mean value of the given dataset.
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The mean value as 64-bit floating point</returns>
        public static double Mean(double[] data)
        {
            double retVal = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                retVal += data[i];
            }
            // An empty array gives 0/0, which is NaN. The sum is kept in double, so integer inputs
            // do not wrap.
            return retVal / data.Length;
        }

        /// <summary>
        /// Calculates a mean value of the given dataset.
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The mean value as 64-bit floating point</returns>
        private static double Mean(short[] data)
        {
            double retVal = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                retVal += data[i];
            }
            return retVal / data.Length;
        }

        /// <summary>
        /// Calculates a mean value of the given dataset.
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The mean value as 64-bit floating point</returns>
        public static double Mean(short[] data, short lowerInclusiveLimit, short upperExclusiveLimit)
        {
            if (data.Length == 0)
                return 0;

            double num = 0;
            int cnt = 0;

            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] >= lowerInclusiveLimit && data[i] < upperExclusiveLimit)
                {
                    num += data[i];
                    cnt++;
                }
            }
            // If no value falls in [lower, upper), the result is 0/0, which is NaN. Only an empty
            // array returns 0.
            return num / cnt;
        }

        /// <summary>
        /// Calculates a mean value of the given dataset.
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The mean value as 64-bit floating point</returns>
        public static double Mean(int[] data)
        {
            double retVal = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                retVal += data[i];
            }
            return retVal / data.Length;
        }

        /// <summary>
        /// Calculates a mean value of the given dataset.
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The mean value as 64-bit floating point</returns>
        public static double Mean(long[] data)
        {
            double retVal = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                retVal += data[i];
            }
            return retVal / data.Length;
        }

        /// <summary>
        /// Locates the minimal value in the given array
        /// </summary>
        /// <param name="data">Input array</param>
        public static double Min(double[] data)
        {
            // An empty array returns double.MaxValue.
            double minVal = double.MaxValue;

            for (int i = 0; i < data.Length; ++i)
                if (data[i] < minVal)
                    minVal = data[i];

            return minVal;
        }

        /// <summary>
        /// Locates the minimal value in the given array.
        /// </summary>
        public static long Min(long[] data)
        {
            long minVal = long.MaxValue;

            for (int i = 0; i < data.Length; ++i)
                if (data[i] < minVal)
                    minVal = data[i];

            return minVal;
        }

        /// <summary>
        /// Locates the minimal value in the given array
        /// </summary>
        /// <param name="data">Input array</param>
        public static int Min(int[] data)
        {
            int minVal = int.MaxValue;

            for (int i = 0; i < data.Length; ++i)
                if (data[i] < minVal)
                    minVal = data[i];

            return minVal;
        }

        /// <summary>
        /// Locates the minimal value in the given array.
        /// </summary>
        public static Int16 Min(Int16[] data)
        {
            // This mirrors Max(Int16[]). An empty array returns Int16.MaxValue.
            Int32 minVal = Int16.MaxValue;

            for (int i = 0; i < data.Length; ++i)
                if (data[i] < minVal)
                    minVal = data[i];

            return (Int16)minVal;
        }

        /// <summary>
        /// Locates the minimal value in the given array
        /// </summary>
        /// <param name="data">Input array</param>
        public static double Min(double[] data, out int index)
        {
            double minVal = double.MaxValue;
            // The index stays -1 for an empty array. On ties, the first occurrence wins.
            index = -1;

            for (int i = 0; i < data.Length; ++i)
                if (data[i] < minVal)
                {
                    index = i;
                    minVal = data[i];
                }

            return minVal;
        }

        /// <summary>
        /// Locates the minimal value in the given array.
        /// </summary>
        public static int Min(int[] data, out int index)
        {
            int minVal = int.MaxValue;
            index = -1;

            for (int i = 0; i < data.Length; ++i)
                if (data[i] < minVal)
                {
                    index = i;
                    minVal = data[i];
                }

            return minVal;
        }

        /// <summary>
        /// Locates the minimal value in the given array.
        /// </summary>
        public static Int16 Min(Int16[] data, out int index)
        {
            Int32 minVal = Int16.MaxValue;
            index = -1;

            for (int i = 0; i < data.Length; ++i)
                if (data[i] < minVal)
                {
                    index = i;
                    minVal = data[i];
                }

            return (Int16)minVal;
        }

        /// <summary>
        /// Calculates a median value of the given dataset.
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The median value</returns>
        public static Int16 Median(Int16[] data)
        {
            // The median is taken on a copy so that the caller's array is not reordered by the
            // sort.
            Int16[] rawData = (Int16[])data.Clone();
            return MedianUnsafe(rawData);
        }

        /// <summary>
        /// Calculates a median value of the given dataset.
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The median value</returns>
        public static Int16 MedianUnsafe(Int16[] data)
        {
            // An empty array returns 0 instead of throwing.
            if (data.Length == 0)
                return 0;
            Array.Sort(data);
            // The element at Length/2 is returned with no averaging. For even lengths this is the
            // upper of the two middle values, for example 3 for {1,2,3,4}.
            return data[data.Length / 2];
        }

		/// <summary>
        /// Calculates a median value of the given dataset.
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The median value as 64-bit floating point</returns>
        public static double Median(double[] data)
        {
            // The median is taken on a copy because MedianUnsafe sorts its argument in place.
            double[] rawData = (double[])data.Clone();
            return MedianUnsafe(rawData);
        }

        /// <summary>
        /// Calculates a median value of the given dataset.
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The median value as 64-bit floating point</returns>
        public static double MedianUnsafe(double[] data)
        {
            if (data.Length == 0)
                return 0;
            // The sort reorders the caller's array.
            Array.Sort(data); 
            int len = data.Length;
            int halfLen = len / 2;
            // For even lengths, the two middle values are averaged: {1,2,3,4} gives 2.5. For odd
            // lengths, the single middle value is used.
            double retVal = len % 2 == 0 ? (data[halfLen] + data[halfLen - 1]) / 2 : data[halfLen];
            return retVal;
        }

        /// <summary>
        /// Calculates the nearest multiple based on the target and the value provided.
        /// </summary>
        /// <param name="value">Base of the multiple.</param>
        /// <param name="target">Boundary of the multiple.</param>
        /// <returns>An int which is the nearest multiple of the value provided based.</returns>
        public static int NearestMultiple(int value, int target)
        {
            // A negative value with a positive target throws. A positive value with a negative
            // target is not rejected here.
            if (value < 0 && target > 0)
                throw new ArgumentException("The sign of the value and of the target must agree.");
            if (value == 0 || target == 0)
            {
                return 0;
            }
            // A value whose magnitude already reaches the target is returned unchanged. With value
            // 12 and target 10, the result is 12.
            if (value == target || ((value > 0 && value > target) || (value < 0 && value < target)))
            {
                return value;
            }
            var mulDown = NearestMultipleDown(value, target);
            var mulUp = NearestMultipleUp(value, target);
            //If the value is greater than 0
            if (value > 0)
            {
                //Return the lower of either candidate.
                if ((target - mulDown) > (mulUp - target)) return mulUp;
                else return mulDown;
            }
            else
            //Return the greater of either candidate.
                if ((target - mulDown) < (mulUp - target)) return mulUp;
                else return mulDown;
        }

        /// <summary>
        /// Calculates the smallest multiple of the value parameter which is not smaller than the target parameter.
        /// </summary>
        /// <param name="value">Base of the multiple.</param>
        /// <param name="target">Boundary of the multiple.</param>
        /// <returns>An int which is the smallest multiple of the value provided that is not less than the target parameter.</returns>
        public static int NearestMultipleUp(int value, int target)
        {
            if (value < 0 && target > 0)
                throw new ArgumentException("The sign of the value and of the target must agree.");
            if (value == 0)
            {
                return 0;
            }
            if (target == 0)
            {
                return 0;
            }
            if (value == target)
            {
                return value;
            }
            // With value 3 and target 10, the ceiling of 3.33 is 4, giving 12. A target of 9 gives
            // exactly 9.
            return (int)Math.Ceiling((double)target / value) * value;
        }

        /// <summary>
        /// Calculates the largest multiple of the value parameter which is not larger than the target parameter.
        /// </summary>
        /// <param name="value">Base of the multiple.</param>
        /// <param name="target">Boundary of the multiple.</param>
        /// <returns>An int which is the largest multiple of the value provided that is not greater than the target parameter.</returns>
        public static int NearestMultipleDown(int value, int target)
        {
            if (value < 0 && target > 0)
                throw new ArgumentException("The sign of the value and of the target must agree.");
            if (value == 0 || target == 0)
            {
                return 0;
            }
            // If the value's magnitude reaches the target, the value itself is returned, even
            // though it is larger than the target.
            if (value == target || (value > 0 && value > target) || (value < 0 && value < target))
            {
                return value;
            }
            // With value 3 and target 10, the floor of 3.33 is 3, giving 9.
            return (int)Math.Floor((double)target / value) * value;
        }

        /// <summary>
        /// Normalizes each valueq of the given array with the given factor of normalization.
        /// </summary>
        public static double[] Normalize(double[] data, double factor)
        {
            // The array is divided in place and the same array is returned. Callers that ignore
            // the return value still see the change. A factor of 0 gives infinities or NaN.
            for (int i = 0; i < data.Length; ++i)
                data[i] /= factor;

            return data;
        }

        /// <summary>
        /// Normalizes each value of the given array with the given factor of normalization.
        /// </summary>
        public static double[] Normalize(double[] data, double factor, out double maxVal)
        {
            // The maximum starts at 0, so if every normalized value is negative, 0 is reported.
            maxVal = 0;

            for (int i = 0; i < data.Length; ++i)
            {
                data[i] /= factor;
                if (data[i] > maxVal)
                    maxVal = data[i];
            }

            return data;
        }

		#region Standard Deviation
        /// <summary>
        /// \bar{\sigma} = \sqrt{\frac{\sum_u^v(X_i - \bar{X})^2 }{n}}
        /// </summary>
        /// <param name="data">Input array values</param>
        /// <param name="length">Number of elements in the array to check</param>
        /// <param name="mean">Out parameter of the mean value of the given array</param>
        /// <returns>A standard deviation of the given values</returns>
        public static unsafe double StandardDeviationdAndMean(double* data, long length, out double mean)
        {
            double retVal = 0;
            double movingSum = 0;
            for (int i = 0; i < length; ++i)
            {
                movingSum += data[i];
            }
            // length must be positive. With 0, the mean is 0/0, which is NaN.
            mean = movingSum / length;
            for (int i = 0; i < length; ++i)
            {
                retVal += Math.Pow(mean - data[i], 2); //Square of the difference from mean
            }

            // The division is by n, which gives the population deviation. For {2,4}: the mean is
            // 3, and sqrt((1+1)/2) = 1.
            return Math.Sqrt(retVal / length);
        }

        /// <summary>
        /// \bar{\sigma} = \sqrt{\frac{\sum_u^v(X_i - \bar{X})^2 }{n}}
        /// </summary>
        /// <param name="data">Input array values</param>
        /// <param name="std">Out parameter of the standard deviation of the given values</param>
        /// <param name="mean">Out parameter of the mean value of the given array</param>
        public static unsafe void StandardDeviationdAndMean(double[] data, out double std, out double mean)
        {
            // Two passes are made: the mean first, then the deviation around it.
            mean = Mean(data);
            std = StandardDeviation(data, mean);
        }

        /// <summary>
        /// \bar{\sigma} = \sqrt{\frac{\sum_u^v(X_i - \bar{X})^2 }{n}}
        /// </summary>
        /// <param name="data">Input array values</param>
        /// <param name="std">Out parameter of the standard deviation of the given values</param>
        /// <param name="mean">Out parameter of the mean value of the given array</param>
        public static unsafe void StandardDeviationdAndMean(Int16[] data,  out double std, out double mean)
        {
            // This calls the private Int16 Mean and StandardDeviation overloads, which accumulate
            // in double so that sums cannot wrap.
            mean = Mean(data);
            std = StandardDeviation(data, mean);
        }

        /// <summary>
        /// Updates the mean and std values of a vector based on the new data provided.
        /// </summary>
        /// <param name="newData">New data added to the mean and std vector pair.</param>
        /// <param name="updateRate">The rate at which the values should be steered towards newly entered thing.</param>
        /// <param name="std">Old standard deviation.</param>
        /// <param name="mean">Old mean.</param>
        public static void UpdateStandardDeviationAndMean(short[] newData, double updateRate, ref double std, ref double mean)
        {
            double newMean = Mean(newData);
            double newSTD = StandardDeviation(newData, newMean);

            // This is an exponential blend. With updateRate 0.25, an old mean of 10 and a new mean
            // of 20, the result is 12.5. An updateRate of 0 keeps the old values and 1 replaces
            // them.
            mean = mean * (1 - updateRate) + newMean * updateRate;
            // Standard deviations are blended linearly with the same weight. This is not a pooled
            // deviation of the combined data.
            std = std * (1 - updateRate) + newSTD * updateRate;
        }

        /// <summary>
        /// \bar{\sigma} = \sqrt{\frac{\sum_u^v(X_i - \bar{X})^2 }{n}}
        /// </summary>
        /// <param name="data">Input array values</param>
        /// <param name="mean">Mean value of the given array</param>
        /// <returns>A standard deviation of the given values</returns>
        public static double StandardDeviation(double[] data, double mean)
        {
            double retVal = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                retVal += Math.Pow(mean - data[i], 2); //Square of the difference from mean
            }
            // This is the population form, dividing by data.Length. The mean passed in must belong
            // to this data for the result to be a deviation.
            return Math.Sqrt(retVal / data.Length);
        }

        /// <summary>
        /// \bar{\sigma} = \sqrt{\frac{\sum_u^v(X_i - \bar{X})^2 }{n}}
        /// </summary>
        /// <param name="data">Input array values</param>
        /// <param name="mean">Mean value of the given array</param>
        /// <returns>A standard deviation of the given values</returns>
        private static double StandardDeviation(Int16[] data, double mean)
        {
            double retVal = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                retVal += Math.Pow(mean - data[i], 2); //Square of the difference from mean
            }
            return Math.Sqrt(retVal / data.Length);
        }
		#endregion    

		#region Sum 
        /// <summary>
        /// Calculates the sum of all values in the given array.
        /// </summary>
        /// <param name="values">An array of values.</param>
        /// <returns>A sum of the values given.</returns>
        public static double Sum(double[] values)
        {
            double retVal = 0;
            for (int i = 0; i < values.Length; ++i)
            {
                retVal += values[i];
            }
            return retVal;
        }

        /// <summary>
        /// Calculates the sum of all values in the given array.
        /// </summary>
        /// <param name="values">An array of values.</param>
        /// <returns>A sum of the values given.</returns>
        public static int Sum(int[] values)
        {
            // The sum is int and wraps on overflow in the default unchecked context.
            int retVal = 0;
            for (int i = 0; i < values.Length; ++i)
            {
                retVal += values[i];
            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// From a set of artifact trains returns the corresponding time intervals in which
        /// there are artifacts present.
        /// </summary>
        /// <param name="artifactTrains">A dictionary of artifacts, which is a standardized datastructure
        /// used throughout the project for representing the artifacts. For more information on the datastructure
        /// please see the class artifact!</param>
        /// <returns>An array of time intervals corresponding to the intervals of time in which
        /// there are artifacts.</returns>
        public static TimeInterval[] CalcArtifactRegions(Dictionary<ChCoord, Artifact[]> artifactTrains)
        {
            TimeInterval[] timeIntervals;
            // An empty dictionary gives an empty array and no marker processing.
            if (artifactTrains.Count == 0) return new TimeInterval[0];

            //Creates a new datastructure with of which the keys are in increasing order in the tree, this
            //is done for the sake of simplicity and not in the sake of speed!
            SortedDictionary<long, Char> starts = new SortedDictionary<long, char>();
            SortedDictionary<long, int> depthChange = new SortedDictionary<long, int>();

            //Fills the newly created dictionary with the new key values.
            //Ensures the uniqueness of the key values in the dictionary by checking if there is a key already
            //present for the given value.
            foreach (KeyValuePair<ChCoord, Artifact[]> train in artifactTrains)
            {
                foreach (Artifact art in train.Value)
                {
                    // The key is the time point, so each time is kept once; its marker is set
                    // again below from the depth summed in depthChange.
                    if (!starts.ContainsKey(art.Start))
                        starts.Add(art.Start, 's');
                    if (!starts.ContainsKey(art.End))
                        starts.Add(art.End, 'e');
                    int d;
                    depthChange.TryGetValue(art.Start, out d);
                    depthChange[art.Start] = d + 1;
                    depthChange.TryGetValue(art.End, out d);
                    depthChange[art.End] = d - 1;
                }
            }
            
            //Converts the given data to arrays of data. One for the time points and another one for the
            //start/end marker. 's' for start and 'e' for end.
            long[] keys = new long[starts.Keys.Count];
            char[] vals = new char[starts.Values.Count];
            starts.Keys.CopyTo(keys, 0);
            starts.Values.CopyTo(vals, 0);

            // A marker is 'e' only where the covered span ends. All other markers are set to 's'
            // so that markers inside a covered span are dropped by the run merge below.
            int depth = 0;
            for (int i = 0; i < keys.Length; ++i)
            {
                int before = depth;
                depth += depthChange[keys[i]];
                vals[i] = (before > 0 && depth == 0) ? 'e' : 's';
            }

            //Joins overlapping artifacts by removing the inner markers of consecutive equal markers.
            ArrayList times = new ArrayList(keys.Length);
            for (int i = 0; i < keys.Length; ++i)
                times.Add(keys[i]);

            // Overlapping artifacts are merged here. After sorting, a run of consecutive 's'
            // markers keeps only its first time, and a run of consecutive 'e' markers keeps only
            // its last time. For example, s10 s12 e15 e20 leaves 10 and 20, which form one region
            // [10, 20). The next step pairs the remaining times two by two, so they must alternate
            // start, end, start, end.
            for (int i = 0; i < keys.Length - 1; ++i)
            {
                int j = i + 1;
                if (vals[i] == vals[j])
                {
                    for (; (j < vals.Length) && (vals[i] == vals[j]); ++j)
                    {
                        // times.Remove deletes the first element equal to the boxed long. Each
                        // time occurs at most once because the keys come from a dictionary.
                        if (vals[i] == 's')
                            times.Remove(keys[j]);
                        else
                            times.Remove(keys[j - 1]);
                    }
                    // This moves i to the last marker of the run, so the loop's ++i resumes at the
                    // first marker of the next run. Without it, inner markers would be processed
                    // again.
                    i = j - 1;
                }
            }
            //Adds in all other values
            timeIntervals = new TimeInterval[times.Count/2];
            {
                int i = 0, j = 0;
                for (; i < times.Count; i += 2, j++)
                {
                    // Start and end come from consecutive entries of the merged list: the even
                    // position is the start and the odd position is the end.
                    timeIntervals[j] = new TimeInterval((long)times[i], (long)times[i + 1]);
                }
            }
            return timeIntervals;
        }

        /// <summary>
        /// Calculates the span between the minimal and the maximal value of the data, scaled by the gain
        /// and shifted by the minimal scale value.
        /// </summary>
        public static double SimpleVariance(double[] data, double gain, double valMinScale, bool avoidSaturation, double lowThr)
        {
            int indexOfMinVal, indexOfMaxVal;
            double potentialMin, potentialMax;
            if (avoidSaturation)
            {
                // Only values strictly inside these limits are considered, so the minimum and
                // maximum exclude any sample at or beyond them.
                FindExtrema(data, -3712.5, 3712.5, out indexOfMinVal, out indexOfMaxVal);
                if (indexOfMaxVal != -1 && indexOfMinVal != -1)
                {
                    potentialMin = data[indexOfMinVal];
                    potentialMax = data[indexOfMaxVal];
                }
                else
                    potentialMin = potentialMax = double.MinValue;
            }
            else
            {
                FindExtrema(data, out indexOfMinVal, out indexOfMaxVal);
                potentialMin = data[indexOfMinVal];
                potentialMax = data[indexOfMaxVal];
            }

            //Checks if the difference is at least lowThr, if not abort and leave potential as is.
            if ((potentialMax - potentialMin) < lowThr)
                return valMinScale;
            else
                return (((potentialMax - potentialMin) * gain) + valMinScale);
        }

        /// <summary>
        /// Calculates the span between the minimal and the maximal value of the data, scaled by the gain
        /// and shifted by the minimal scale value.
        /// </summary>
        public static double SimpleVariance(Int16[] data, double gain, double valMinScale, bool avoidSaturation, double lowThr)
        {
            int indexOfMinVal, indexOfMaxVal;
            double potentialMin, potentialMax;
            if (avoidSaturation)
            {
                // The search is bounded exclusively by these limits, with the same -1 handling as
                // the double overload.
                FindExtrema(data, (Int16)409, (Int16)3686, out indexOfMinVal, out indexOfMaxVal);
                if (indexOfMaxVal != -1 && indexOfMinVal != -1)
                {
                    potentialMin = data[indexOfMinVal];
                    potentialMax = data[indexOfMaxVal];
                }
                else
                    potentialMin = potentialMax = double.MinValue;
            }
            else
            {
                FindExtrema(data, out indexOfMinVal, out indexOfMaxVal);
                potentialMin = data[indexOfMinVal];
                potentialMax = data[indexOfMaxVal];
            }

            //Checks if the difference is at least lowThr, if not abort and leave potential as is.
            if ((potentialMax - potentialMin) < lowThr)
                return valMinScale;
            else
                return (((potentialMax - potentialMin) * gain) + valMinScale);
        }

        /// <summary>
        /// Returns the given value if it lies strictly inside the working range, otherwise 0.
        /// </summary>
        public static double Potential(Int16 data, bool avoidSaturation)
        {
            // Both limits are exclusive. A sample equal to either limit becomes 0.
            return (data > 409 && data < 3686) ? data : 0;
        }

        /// <summary>
        /// Computes the polynomial fit of the given degree
        /// </summary>
        /// <param name="x">Array of X values</param>
        /// <param name="y">Array of Y values</param>
        /// <param name="degree">Degree of the polynomial</param>
        /// <returns>A 1D array of polynomial coefficients, where the first element represents the lowest degree component of the polynomial and 
        /// the last one represents the highest degree of the component of the polinomial</returns>
        /// <remarks>
        /// The method uses the vandermonde matrix system to compute the fit.
        /// </remarks>
        public static double[] Polyfit(double[] x, double[] y, int degree)
        {
            // There is one row per sample and one column per power 0 to degree. x and y must have
            // the same length.
            MathNet.Numerics.LinearAlgebra.Double.DenseMatrix v = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(x.Length, degree + 1);
            for (int i = 0; i < v.RowCount; i++)
                for (int j = 0; j <= degree; j++)
                    v[i, j] = Math.Pow(x[i], j);

            MathNet.Numerics.LinearAlgebra.Matrix<double> dataMatrix = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(y).ToColumnMatrix();

            MathNet.Numerics.LinearAlgebra.Factorization.QR<double> qr = v.QR(MathNet.Numerics.LinearAlgebra.Factorization.QRMethod.Full);
            // Only the square upper block of R is kept. Its size is (degree+1) by (degree+1), and
            // it must be invertible, which needs at least degree+1 distinct x values.
            MathNet.Numerics.LinearAlgebra.Matrix<double> r = qr.R.SubMatrix(0, degree + 1, 0, degree + 1);


            // The matrix V has entries x_i^j. From the full QR decomposition V = QR, V times R^-1
            // gives the first degree+1 columns of Q. The coefficients are then R^-1 Q1^T y, which
            // is the least-squares solution.
            MathNet.Numerics.LinearAlgebra.Matrix<double> vtv = v.Multiply(r.Inverse());
            MathNet.Numerics.LinearAlgebra.Matrix<double> powersOfCoefficients = r.Inverse().Multiply(vtv.TransposeThisAndMultiply(dataMatrix));

            // Coefficients run from the constant term upward. For degree 1 the result is
            // [intercept, slope].
            return powersOfCoefficients.Column(0).ToArray();
        }
    }
}
