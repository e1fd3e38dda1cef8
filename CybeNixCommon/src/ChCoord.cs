/*
 * Represents a channel position as a row and column pair, with value equality, row-major ordering
 * and conversions to and from text. Text output joins the two numbers with a separator. The
 * explicit string cast and FromString parse such text back, so ToString output like "3_5"
 * round-trips. The pair (0,0) is reserved as None and prints as "None" instead. Equality, hashing,
 * the == operators and both CompareTo methods all reduce to comparing row and col, while
 * ByColumnComparer gives a column-major order for sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CybeNix.Common
{
    [Serializable]
    public class ChCoord : IEqualityComparer<ChCoord>, ICloneable, IComparable, IComparable<ChCoord>, IEquatable<ChCoord>
    {
        /// <summary>
        /// Shared instance for the undefined coordinate. Any ChCoord equal to (0,0), wherever it
        /// was created, is treated as None by the text methods, because they compare with != rather
        /// than by reference.
        /// </summary>
        public static ChCoord None = new ChCoord(0, 0);
        public const string NOT_DEFINED_STRING = "None";

        /// <summary>
        /// Builds a fresh (0,0) on each call, so callers get their own instance. It still equals
        /// None and so prints as "None".
        /// </summary>
        public static ChCoord Empty
        {
            get
            {
                return new ChCoord(0, 0);
            }
        }

        /// <summary>
        /// Both coordinates are stored as 16-bit values. Only the constructors assign them; Row,
        /// Col and ToArray read them.
        /// </summary>
        private volatile short row;
        private volatile short col;

        /// <summary>
        /// The int arguments are narrowed to short to fit the 16-bit fields.
        /// </summary>
        public ChCoord(int row, int column)
        {
            this.row = (short)row;
            this.col = (short)column;
        }

        /// <summary>
        /// Copy constructor used by Clone.
        /// </summary>
        private ChCoord(ChCoord a)
        {
            this.row = a.row;
            this.col = a.col;
        }

        public int Row
        {
            get
            {
                return row;
            }
        }

        public int Col
        {
            get
            {
                return col;
            }
        }

        /// <summary>
        /// Any object that is not a ChCoord, including null, is unequal. Otherwise the typed Equals
        /// compares row and col.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if ((obj is ChCoord) == false)
            {
                return false;
            }
            return this.Equals((ChCoord)obj);
        }

        /// <summary>
        /// Mixes row and column, e.g. (2,3) gives 2*17+3 = 37. Equal coordinates always hash alike,
        /// as Equals requires.
        /// </summary>
        public override int GetHashCode()
        {
            return this.row * 17 + this.col;
        }

        /// <summary>
        /// Uses "_" as the separator, which is the form the explicit string cast parses back.
        /// </summary>
        public override string ToString()
        {
            return ToString("_");
        }


        #region Operators and explicit casts

        /// <summary>
        /// The == operator.
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <returns>
        /// true/ false
        /// </returns>
        ///
        public static bool operator ==(ChCoord x, ChCoord y)
        {
            // The same reference, including two nulls, is equal and exactly one null is unequal.
            // Only when both are non-null does it compare row and col.
            if (Object.ReferenceEquals(x, y))
            {
                return true;
            }

            if ((Object.ReferenceEquals(x, null)) || (Object.ReferenceEquals(y, null)))
            {
                return false;
            }

            return x.Equals(y);
        }

        /// <summary>
        /// The != operator.
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <returns>
        /// true/ false
        /// </returns>
        public static bool operator !=(ChCoord x, ChCoord y)
        {
            if (Object.ReferenceEquals(x, y))
            {
                return false;
            }

            if ((Object.ReferenceEquals(x, null)) || (Object.ReferenceEquals(y, null)))
            {
                return true;
            }

            return !x.Equals(y);
        }

        public static explicit operator string(ChCoord ch)
        {
            return ch.ToString();
        }

        /// <summary>
        /// conversion from string to chcoord:
        /// converts string formarted as row_Col to ChCoord
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static explicit operator ChCoord(string s)
        {
            // Expects exactly one underscore, e.g. "3_5" gives (3,5). Any other number of parts
            // throws InvalidCastException, and non-numeric parts fail in Convert.ToInt32. "None"
            // is not accepted here; FromString handles that case.
            String[] split = s.Split('_');
            if (split.Length != 2)
                throw new InvalidCastException();
            return new ChCoord(Convert.ToInt32(split[0]), Convert.ToInt32(split[1]));
        }
        #endregion

        /// <summary>
        /// Coordinates equal to (0,0) print as "None" whatever the separator, so (0,0) has no
        /// numeric text form.
        /// </summary>
        public string ToString(string separator)
        {
            if (this != None)
                return row.ToString() + separator + col.ToString();
            else
                return NOT_DEFINED_STRING;
        }

        /// <summary>
        /// A null or empty format falls back to plain numbers. Otherwise both values use the same
        /// numeric format, e.g. "00" with "_" turns (3,5) into "03_05".
        /// </summary>
        public string ToString(string separator, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                return ToString(separator);
            }
            else
            {
                if (this != None)
                    return row.ToString(format) + separator + col.ToString(format);
                else
                    return NOT_DEFINED_STRING;
            }
        }

        /// <summary>
        /// Same as ToString(separator) with a "Ch " prefix, e.g. "Ch 3_5". FromString reads this
        /// form back.
        /// </summary>
        public string ToLongString(string separator)
        {
            if (this != None)
                return "Ch " + row.ToString() + separator + col.ToString();
            else
                return NOT_DEFINED_STRING;
        }

        public string ToLongString(string separator, string numberFormat)
        {
            if (this != None)
                return "Ch " + row.ToString(numberFormat) + separator + col.ToString(numberFormat);
            else
                return NOT_DEFINED_STRING;
        }

        /// <summary>
        /// Returns a new array of [row, col], so changing it does not affect this coordinate.
        /// </summary>
        public Int16[] ToArray()
        {
            Int16[] retVal = new Int16[2];
            retVal[0] = this.row;
            retVal[1] = this.col;
            return retVal;
        }

        /// <summary>
        /// Accepts three forms: "None"; text starting with a digit, handled by the explicit cast
        /// and so needing the row_col form; and text with a non-digit prefix such as "Ch 3_5",
        /// whose digit runs are found by scanning. Any failure, including null, empty or digitless
        /// input, surfaces as ArgumentException.
        /// </summary>
        public static ChCoord FromString(string s)
        {
            try
            {
                if (s.Equals(NOT_DEFINED_STRING))
                    return None;
                if (!Char.IsDigit(s, 0))
                {
                    // Skips the prefix to the first digit, takes that digit run as the row, and
                    // takes the next run after any non-digit characters as the column. For "Ch
                    // 3_5" this yields row "3" and column "5".
                    int rowStart = 0;
                    while (!Char.IsDigit(s, rowStart))
                        rowStart++;
                    int rowEnd = rowStart;
                    while (rowEnd < s.Length && Char.IsDigit(s, rowEnd))
                        rowEnd++;
                    int colStart = rowEnd;
                    while (colStart < s.Length && !Char.IsDigit(s, colStart))
                        colStart++;
                    if (colStart < s.Length)
                    {
                        int colEnd = colStart;
                        while (colEnd < s.Length && Char.IsDigit(s, colEnd))
                            colEnd++;
                        // A '-' just before a run makes it negative, e.g. "R3_-5" gives (3,-5).
                        // For the column, the minus counts only when another separator character
                        // precedes it, so in "R3-5" the dash stays a separator and the result is
                        // (3,5).
                        if (rowStart > 0 && s[rowStart - 1] == '-')
                            rowStart--;
                        if (colStart > rowEnd + 1 && s[colStart - 1] == '-')
                            colStart--;
                        return new ChCoord(Convert.ToInt32(s.Substring(rowStart, rowEnd - rowStart)), Convert.ToInt32(s.Substring(colStart, colEnd - colStart)));
                    }
                    // With only one digit run, the digits are split in half, e.g. "Ch1234" gives
                    // row 12 and column 34.
                    var chtemp = s.Where(a => Char.IsDigit(a));
                    return new ChCoord(Convert.ToInt32(new string(chtemp.ToArray(), 0, chtemp.Count() / 2)), Convert.ToInt32(new string(chtemp.ToArray(), chtemp.Count() / 2, chtemp.Count() / 2)));
                }
                return (ChCoord)s;
            }
            catch (Exception)
            {
                // Convert, Substring, index and cast errors are all reported as the same
                // ArgumentException.
                throw new ArgumentException("invalid string format.");
            }
        }

        #region ICloneable Members

        /// <summary>
        /// clones this instance.
        /// </summary>
        /// <returns>a new instance</returns>
        public object Clone()
        {
            return new ChCoord(this);
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Compares the current instance to another instance.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>
        /// 1, if this instance is bigger than the other
        /// 0, if this instance is the same as the other
        /// -1, if this instance is smaller than the other
        /// </returns>        
        public int CompareTo(object obj)
        {
            // Orders row-major: row decides first and column breaks ties, e.g. (1,9) sorts before
            // (2,0) and (2,3) before (2,4). A non-ChCoord argument throws InvalidCastException at
            // the cast.
            ChCoord other = (ChCoord)obj;
            if (Equals(this, other))
            {
                return 0;
            }
            if (row > other.row || (row == other.row && col > other.col))
                return +1;
            else
                return -1;
        }

        #endregion

        #region IComparable<ChCoord> Members

        /// <summary>
        /// Same row-major order as the object overload.
        /// </summary>
        public int CompareTo(ChCoord other)
        {
            if (Equals(this, other))
            {
                return 0;
            }
            if (this.row > other.row || (row == other.row && col > other.col))
                return +1;
            else
                return -1;
        }

        #endregion

        #region IEquatable<ChCoord> Members

        /// <summary>
        /// The null test goes through the == operator, which checks references first, so it never
        /// recurses into this method.
        /// </summary>
        public bool Equals(ChCoord other)
        {
            if (other == null)
            {
                return false;
            }

            if (this.row == other.row && this.col == other.col)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region IEqualityComparer<ChCoord> Members

        /// <summary>
        /// Lets any ChCoord serve as a collection comparer. It delegates to the == operator, so two
        /// nulls are equal and one null is not.
        /// </summary>
        public bool Equals(ChCoord x, ChCoord y)
        {
            return x == y;
        }

        public int GetHashCode(ChCoord obj)
        {
            return obj.GetHashCode();
        }

        #endregion


        #region Subclass: ByColumnComparer

        /// <summary>
        /// Column-major order for sorting: column decides first and row breaks ties, e.g. (9,1)
        /// sorts before (0,2).
        /// </summary>
        public class ByColumnComparer : IComparer<ChCoord>
        {
            public int Compare(ChCoord x, ChCoord y)
            {
                if (x.Equals(y))
                {
                    return 0;
                }
                if (x.Col > y.Col || (x.Col == y.Col && x.Row > y.Row))
                    return +1;
                else
                    return -1;
            }
        }
        #endregion
    }
}
