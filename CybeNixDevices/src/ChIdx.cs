/*
 * Packs a 1-based row/column channel coordinate into one Int32 by placing row-1 above a bit field
 * just wide enough for col-1, and unpacks it again for a given column count. Callers must pass the
 * same nCols to pack and unpack, because the field width comes from it; the Aps helpers fix it to
 * the chip's NCOLS or NSTIM_COLS. A row or column of 0 yields -1, which equals None. Equality,
 * hashing and the operators compare only the packed integer.
 */
using System;
using System.Text;
using CybeNix.Common;

namespace CybeNix.Devices
{
    // a compressed row/column identifier for a platform channel
    public struct ChIdx : IEquatable<ChIdx>
    {
        public static ChIdx None = new ChIdx(-1);

        /// <summary>
        /// Packed value: -1 for no channel, otherwise (row-1) shifted left by the column field
        /// width, OR'd with (col-1).
        /// </summary>
        private Int32 compressed;

        private ChIdx(Int32 compressed)
        {
            // Only -1 or non-negative values are accepted, so None's -1 is the sole negative
            // value.
            if (compressed < -1)
            {
                throw new ArgumentException();
            }
            this.compressed = compressed;
        }

        public ChIdx(Int32 row, Int32 col, Int32 nCols)
        {
            // check arguments
            if (row < 0 || col < 0 || col > nCols || nCols <= 0)
            {
                throw new ArgumentException();
            }
            // A zero row or column means no channel, so the result equals None.
            if (row == 0 || col == 0)
            {
                compressed = -1;
                return;
            }

            // The field width is ceil(log2(nCols)): nCols 8 and nCols 5 both give 3 bits, and
            // nCols 1 gives 0.
            Int32 numShiftLeft = ((Int32)Math.Ceiling(Math.Log((double)nCols, 2)));
            // Example: row 2, col 4, nCols 8 gives (1 << 3) | 3 = 11.
            compressed = (row - 1) << numShiftLeft | (col - 1);
        }

        public ChIdx(ChCoord ch, Int32 nCols)
            : this(ch.Row, ch.Col, nCols)
        { }

        // static / conversion methods //////////////////////////////////////

        public static ChIdx FromCh(ChCoord ch, Int32 nCols) // convenience method
        {
            return new ChIdx(ch.Row, ch.Col, nCols);
        }

        public static ChIdx FromApsCh(ChCoord ch) // convenience method
        {
            return new ChIdx(ch.Row, ch.Col, ApsMeaChipInfo.NCOLS);
        }

        public static ChIdx FromApsStimCh(ChCoord ch) // convenience method
        {
            return new ChIdx(ch.Row, ch.Col, ApsMeaChipInfo.NSTIM_COLS);
        }

        public static ChCoord ToCh(ChIdx chIdx, Int32 nCols) // convenience method
        {
            Int32 numShiftLeft = ((Int32)Math.Ceiling(Math.Log((double)nCols, 2)));
            // Reverses the packing: with nCols 8, 11 >> 3 = 1 and 11 & 7 = 3, which gives back row
            // 2, col 4.
            return new ChCoord((chIdx.compressed >> numShiftLeft)+1, (chIdx.compressed&((nCols - 1)))+1);
        }

        public static ChCoord ToApsCh(ChIdx chIdx)
        {
            return ToCh(chIdx, ApsMeaChipInfo.NCOLS);
        }

        public static ChCoord ToApsStimCh(ChIdx chIdx)
        {
            return ToCh(chIdx, ApsMeaChipInfo.NSTIM_COLS);
        }

        public byte ToByte()
        {
            // Keeps only the low 8 bits, so None becomes 255.
            return (byte)compressed;
        }

        public Int16 ToInt16()
        {
            return (Int16)compressed;
        }

        public Int32 ToInt32()
        {
            return compressed;
        }

        public ChCoord ToCh(Int32 nCols)
        {
            return ToCh(this, nCols);
        }

        // instance methods /////////////////////////////////////////////////

        public Byte[] GetBytes()
        {
            // Returns four bytes in BitConverter's machine byte order.
            return System.BitConverter.GetBytes(compressed);
        }

        public override string ToString()
        {
            // Negative values such as None print as 32 ones and ffffffff.
            return "BIN: " + System.Convert.ToString(compressed, 2).PadLeft(32, '0') + " -- Hex: " + System.Convert.ToString(compressed, 16).PadLeft(8, '0');
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ChIdx))
            {
                return false;
            }
            return Equals((ChIdx)obj);
        }

        public override int GetHashCode()
        {
            return compressed.GetHashCode();
        }

        // operator overload methods //////////////////////////////////////

        public static bool operator ==(ChIdx x, ChIdx y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(ChIdx x, ChIdx y)
        {
            return !x.Equals(y);
        }

        // IEquatable<ChIdx> members //////////////////////////////////////

        public bool Equals(ChIdx other)
        {
            return compressed == other.compressed;
        }
    }
}
