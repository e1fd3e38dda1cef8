/*
 * Holds a row and column count for a table, with setters that reject negative counts.
 */
using System;

namespace CybeNix.Common
{   
    public struct TableLayout
    {
        int numberOfRows;
        int numberOfColumns;

        /// <summary>
        /// Fields are assigned directly here, so this path skips the non-negative check the setters
        /// apply; a default instance is 0 by 0.
        /// </summary>
        public TableLayout(int numberOfRows, int numberOfColumns)
        {
            this.numberOfRows = numberOfRows;
            this.numberOfColumns = numberOfColumns;
        }

        public int NumberOfRows
        {
            // Zero is accepted; any negative value throws ArgumentException and leaves the stored
            // count unchanged.
            set
            {
                if (value >= 0)
                    this.numberOfRows = value;
                else
                    throw new ArgumentException("The number of rows can't be negative");
            }
            get
            {
                return this.numberOfRows;
            }
        }

        public int NumberOfColumns
        {
            // Same rule as for rows: zero or more is stored, a negative value throws.
            set
            {
                if (value >= 0)
                    this.numberOfColumns = value;
                else
                    throw new ArgumentException("The number of columns can't be negative");
            }
            get
            {
                return this.numberOfColumns;
            }
        }
    }
}
