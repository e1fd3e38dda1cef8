using System;

namespace _melreVan.Core
{
    /// <summary>
    /// Holds no state; its members are static helpers.
    /// </summary>
    public class Functions
    {
        public Functions()
        { }

        /// <summary>
        /// Calculates a median value of the given dataset.
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The median value</returns>
        public static Int16 Median(Int16[] data)
        {
            // The median is taken on a copy so that the caller's array is not reordered by the
            // sort. An empty array returns 0.
            Int16[] rawData = (Int16[])data.Clone();
            if (rawData.Length == 0)
                return 0;
            Array.Sort(rawData);
            // The element at Length/2 is returned with no averaging. For even lengths this is the
            // upper of the two middle values, for example 3 for {1,2,3,4}.
            return rawData[rawData.Length / 2];
        }
    }
}
