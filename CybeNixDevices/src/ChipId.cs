/*
 * Identifies a chip by a 16-bit generation and a 32-bit serial number, and converts it to and from
 * a fixed 6-byte form. ToBinary and FromBinary share one layout, so bytes written by one can be
 * read back by the other on a machine with the same byte order. Equality compares both fields, and
 * the struct can be changed through its properties.
 */
using System;

namespace CybeNix.Devices
{
    public struct ChipId : IEquatable<ChipId>
    {
        private ushort generation;
        private int sn;

        public ChipId(ushort generation, int serialNumber)
        {
            this.generation = generation;
            this.sn = serialNumber;
        }

        public ushort Generation
        {
            get { return generation; }
            set { generation = value; }
        }

        public int SerialNumber
        {
            get { return sn; }
            set { sn = value; }
        }

        public byte[] ToBinary()
        {
            byte[] val = new byte[6]
            {
                0,0,0,0,0,0
            };

            {
                // Bytes 0-1 hold the generation, in BitConverter's machine byte order.
                Array.Copy(BitConverter.GetBytes(generation), 0, val, 0, 2);

                // Bytes 2-5 hold the serial number.
                Array.Copy(BitConverter.GetBytes(sn), 0, val, 2, 4);

                return val;
            }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ChipId))
            {
                return false;
            }
            return Equals((ChipId)obj);
        }

        public override int GetHashCode()
        {
            // Example: generation 2 and serial 100 give 100 + 34 = 134; equal chips always get
            // equal hashes.
            return sn + 17*generation;
        }

        public override string ToString()
        {
            object[] val = new object[4]
            {
                "Gen: "
                ,0
                ," - SN: "
                ,0
            };
            val[1] = generation;
            val[3] = sn;

            // Produces text such as "Gen: 2 - SN: 100".
            return string.Concat(val);
        }

        // static methods /////////////////////////////////////////////////////////

        public static bool operator ==(ChipId x, ChipId y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(ChipId x, ChipId y)
        {
            return !x.Equals(y);
        }

        // IEquatable<ChipId> implemenation ///////////////////////////////////////

        public bool Equals(ChipId other)
        {
            return sn == other.sn && generation == other.generation;
        }

        // other static methods ///////////////////////////////////////////////////

        public static ChipId FromBinary(byte[] bytes)
        {
            // Any length other than exactly six bytes is rejected, matching the length ToBinary
            // writes.
            if (bytes.Length != 6)
            {
                throw new ArgumentException();
            }
            else
            {
                return new ChipId(BitConverter.ToUInt16(bytes, 0), BitConverter.ToInt32(bytes, 2));
            }
        }
    }
}
