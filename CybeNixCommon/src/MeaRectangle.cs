using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace CybeNix.Common
{
    /// <summary>
    /// Stores coordinates of a rectangle set on 60 x 60 grid representing MEA
    /// </summary>
    public struct MeaRectangle
    {
        /// <summary>
        /// Rectangle instance for the MeaRectangle not posessing any rectangle (same as default)
        /// </summary>
        public static readonly MeaRectangle Empty = new MeaRectangle();

        #region Properties
        /// <summary>
        /// Rectangle's vertical position
        /// </summary>
        public int TopRow
        {
            // The setters reject negatives; the upper limit of the grid is not checked.
            get => rTop;
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException();
                }
                rTop = value;
            }
        }

        /// <summary>
        /// Rectangle's vertical position. Same as <see cref="TopRow"/>.
        /// </summary>
        public int StartRow => rTop;

        /// <summary>
        /// Rectangle's bottom vertical position
        /// </summary>
        public int BottomRow => (rTop + rHeight) - 1;

        /// <summary>
        /// Bottom position of rectangle + 1
        /// </summary>
        public int StopRow => rTop + rHeight;

        /// <summary>
        /// Rectangle's height
        /// </summary>
        public int NRows
        {
            get => rHeight;
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException();
                }

                rHeight = value;
            }
        }

        /// <summary>
        /// Rectangle's horizontal position
        /// </summary>
        public int LeftCol
        {
            get => rLeft;
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException();
                }

                rLeft = value;
            }
        }

        /// <summary>
        /// Rectangle's horizontal position. Same as <see cref="LeftCol"/>.
        /// </summary>
        public int StartCol => rLeft;

        /// <summary>
        /// Rectangle's rightmost horizontal position
        /// </summary>
        public int RightCol => (rLeft + rWidth) -1;

        /// <summary>
        /// Rightmost position of rectangle + 1
        /// </summary>
        public int StopCol => rLeft + rWidth;

        /// <summary>
        /// Rectangle's width
        /// </summary>
        public int NCols
        {
            get => rWidth;
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException();
                }

                rWidth = value;
            }
        }

        /// <summary>
        /// Whether the stored rectangle has any area
        /// </summary>
        public bool IsEmpty => rHeight == 0 || rWidth == 0;

        /// <summary>
        /// Rectangle's position. Both coordinates are non-negative.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// Provided at least one coordinate is negative
        /// No changes in this class are made
        /// </exception>
        public System.Drawing.Point Location
        {
            get => new System.Drawing.Point(rLeft, rTop);
            set
            {
                // Both coordinates are validated before either is written, so a failure leaves the
                // struct unchanged.
                if (value.X < 0 || value.Y < 0)
                {
                    throw new ArgumentException();
                }

                rLeft = value.X;
                rTop = value.Y;
            }
        }

        /// <summary>
        /// Rectangle's width and height. Both non-negative.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// Provided at least one dimension is negative
        /// No changes in this class are made
        /// </exception>
        public System.Drawing.Size Size
        {
            get => new System.Drawing.Size(rWidth, rHeight);
            set
            {
                // Both dimensions are validated before either is written, so a failure leaves the
                // struct unchanged.
                if (value.Width < 0 || value.Height < 0)
                {
                    throw new ArgumentException();
                }

                rWidth = value.Width;
                rHeight = value.Height;
            }
        }
        #endregion
        #region Backing Fields
        private int rLeft;
        private int rTop;
        private int rHeight;
        private int rWidth;
        #endregion

        #region Constructors
        /// <summary>
        /// Create a rectangle by specifying all the parameters
        /// </summary>
        /// <param name="leftCol">Rectangle's horizontal position</param>
        /// <param name="topRow">Rectangle's vertical position</param>
        /// <param name="nCols">Rectangle's width</param>
        /// <param name="nRows">Rectangle's height</param>
        public MeaRectangle(int leftCol, int topRow, int nCols, int nRows)
        {
            // A struct constructor must assign every field before using property setters; this
            // zeroes all fields first.
            this = new MeaRectangle();
            // The setters validate each argument, so a negative value throws ArgumentException.
            LeftCol = leftCol;
            TopRow = topRow;
            NCols = nCols;
            NRows = nRows;
        }

        /// <summary>
        /// Create MeaRectangle by specifying position and size
        /// </summary>
        /// <param name="location">Rectange position in coordinates of MEA</param>
        /// <param name="size">Rectangle dimensions in MEA numbers of rows and columns</param>
        public MeaRectangle(System.Drawing.Point location, System.Drawing.Size size)
        {
            this = new MeaRectangle();
            Location = location;
            Size = size;
        }
        #endregion

        #region Methods
        /// <summary>
        /// C# standard ToString override
        /// </summary>
        /// <returns>Text representation of the rectangle</returns>
        public override string ToString() => "{TopRow=" + rTop.ToString(CultureInfo.CurrentCulture) + ",LeftColumn=" + rLeft.ToString(CultureInfo.CurrentCulture) + ",NRows=" + rHeight.ToString(CultureInfo.CurrentCulture) + ",NCols=" + rWidth.ToString(CultureInfo.CurrentCulture) + "}";
        #endregion
    }
}
