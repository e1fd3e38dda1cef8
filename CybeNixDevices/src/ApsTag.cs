/*
 * Stores a chip's identification, usage and calibration record and converts it to and from a fixed
 * byte layout: 8 header bytes followed by 32 data bytes, 40 in total. The header carries a tag
 * version and a 16-bit checksum over the data fields. AddCheckSum must run after the fields are
 * set and before ToBinary for the stored sum to match, and CheckSum compares it again after
 * FromBinary. The OnlyData variants write and read the same 32 data bytes with no header, and the
 * VoltTemp helpers convert between counts and volts on a 3.3 V scale.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace CybeNix.Devices
{
	[Serializable]
	public class ApsTag
	{
		/// <summary>
		/// Bytes 0–1 hold tagVersion and bytes 2–3 chekSum; ToBinary leaves bytes 4–7 as zero and
		/// FromBinary ignores them, so notUsed never reaches the binary form.
		/// </summary>
		public class TagHeader
		{
			public const int LENGTH = 8;

			public const short MIN_VALID_TAG_VERSION = 100;
			public const short MAX_VALID_TAG_VERSION = 100;

			public short tagVersion;
			public short chekSum;
			public byte[] notUsed = new byte[4];

			/// <summary>
			/// Only version 100 passes, since both bounds equal 100.
			/// </summary>
			public bool IsValidTagVersion { get { return ( MIN_VALID_TAG_VERSION <= tagVersion ) && ( tagVersion <= MAX_VALID_TAG_VERSION ); } }

			public byte[] ToBinary()
			{
				byte[] retVal = new byte[LENGTH];

				Array.Copy( BitConverter.GetBytes( tagVersion ), 0, retVal, 0, 2 );
				Array.Copy( BitConverter.GetBytes( chekSum ), 0, retVal, 2, 2 );

				return retVal;
			}

			public static TagHeader FromBinary( byte[] bytes )
			{
				// Any array that is not exactly 8 bytes long throws ArgumentException.
				if ( bytes.Length != LENGTH )
					throw new ArgumentException();
				return new TagHeader { tagVersion = BitConverter.ToInt16( bytes, 0 ), chekSum = BitConverter.ToInt16( bytes, 2 ) };
			}
		}

		public const int HEADER_LENGTH = 8;
		public const int TAG_LENGTH = 32;
		public const int TOTAL_LENGTH = 40;

		/// <summary>
		/// Shared instance whose fields keep their defaults, with a fresh header of version 0 and
		/// checksum 0.
		/// </summary>
		static public readonly ApsTag Empty = new ApsTag();
        #region definition of data fields

        TagHeader header = new TagHeader();

        MeaModel3Brain.Model chipModel;

		ChipId chipId;

		[VolatileChipTagField]
		ushort usageRate;

		DateTime firstUsageDateUtc;

		[VolatileChipTagField]
		DateTime lastUsageDateUtc;

		short calTemp;

		ushort calVoltTemp;

		ushort calVoltOffset;

        #endregion

        #region properties
        public TagHeader Header
        {
            get { return header; }
            set { header = value; }
        }

		public MeaModel3Brain.Model ChipModel
		{
            get { return chipModel; }
            set { chipModel = value; }
        }

        public ChipId ChipId
		{
            get { return chipId; }
            set { chipId = value; }
        }

        public ushort UsageRate
		{
            get { return usageRate; }
            set { usageRate = value; }
        }

		/// <summary>
		/// usageRate counts units of 10 minutes: setting 125 gives 12.5, which the cast truncates
		/// to 12, and reading back gives 120.
		/// </summary>
		public int MinutesOfUse
		{
			get { return usageRate * 10; }
			set { usageRate = (ushort)( Math.Round( (double)value ) / 10 ); }
		}

        public DateTime FirstUsageDateUtc
		{
            get { return firstUsageDateUtc; }
            set { firstUsageDateUtc = value; }
        }

        public DateTime LastUsageDateUtc
		{
            get { return lastUsageDateUtc; }
            set { lastUsageDateUtc = value; }
        }

        public short CalTemp
		{
            get { return calTemp; }
            set { calTemp = value; }
        }

        public ushort CalVoltTemp
		{
            get { return calVoltTemp; }
            set { calVoltTemp = value; }
        }

        public ushort CalVoltOffset
		{
            get { return calVoltOffset; }
            set { calVoltOffset = value; }
        }
        #endregion

        /// <summary>
        /// Field order here must match FromBinary and ComputeCheckSum. FromBinary reads the model
        /// at offset 8 (2 bytes), generation at 10 (2), serial at 12 (4) and usage at 16 (2). The
        /// two dates follow at 18 and 26 as DateTime.ToBinary values (8 each), then calTemp at 34,
        /// calVoltTemp at 36 and calVoltOffset at 38.
        /// </summary>
        public byte[] ToBinary()
		{
			using ( MemoryStream stream = new MemoryStream( TOTAL_LENGTH ) )
			{
				BinaryWriter bw = new BinaryWriter( stream );

				bw.Write( header.ToBinary() );

                bw.Write((short) chipModel);
        
                bw.Write( chipId.Generation );
				bw.Write( chipId.SerialNumber );

				bw.Write( usageRate );
				bw.Write( firstUsageDateUtc.ToBinary() );
				bw.Write( lastUsageDateUtc.ToBinary() );
				bw.Write( calTemp );

				bw.Write( calVoltTemp );
				bw.Write( calVoltOffset );

				return stream.ToArray();
			}
		}

		public byte[] ToBinaryOnlyData()
		{
			using ( MemoryStream stream = new MemoryStream( TAG_LENGTH ) )
			{
				BinaryWriter bw = new BinaryWriter( stream );

                bw.Write((short) chipModel);
		
                bw.Write( chipId.Generation );
				bw.Write( chipId.SerialNumber );

				bw.Write( usageRate );
				bw.Write( firstUsageDateUtc.ToBinary() );
				bw.Write( lastUsageDateUtc.ToBinary() );
				bw.Write( calTemp );

				bw.Write( calVoltTemp );
				bw.Write( calVoltOffset );

				return stream.ToArray();
			}
		}

		public void AddCheckSum()
		{
			header.chekSum = ComputeCheckSum();
		}

		/// <summary>
		/// Adds all data fields, header excluded, into a long, and the short cast keeps only the
		/// low 16 bits, so the sum wraps.
		/// </summary>
		short ComputeCheckSum()
		{
			long accT = 0;

			accT += (short) chipModel;

            accT += chipId.Generation;
			accT += chipId.SerialNumber;

			accT += usageRate;
			accT += firstUsageDateUtc.ToBinary();
			accT += lastUsageDateUtc.ToBinary();
			accT += calTemp;

			accT += calVoltTemp;
			accT += calVoltOffset;

			return (short)accT;
		}

		/// <summary>
		/// True when the stored header sum equals one recomputed from the current fields, so
		/// changing any field after AddCheckSum makes it false until AddCheckSum runs again.
		/// </summary>
		public bool CheckSum()
		{
			return header.chekSum == ComputeCheckSum();
		}

		/// <summary>
		/// Expects exactly 40 bytes, else ArgumentException, and i advances by each field's size
		/// from offset 8. Header version and checksum are not validated here; IsValidTagVersion and
		/// CheckSum test them.
		/// </summary>
		public static ApsTag FromBinary( byte[] tagData )
		{
			if ( tagData.Length != TOTAL_LENGTH )
				throw new ArgumentException();

			ApsTag retVal = new ApsTag();

			retVal.header = TagHeader.FromBinary( tagData.Take( TagHeader.LENGTH ).ToArray() );

			int i = HEADER_LENGTH;

            retVal.chipModel = (MeaModel3Brain.Model) BitConverter.ToInt16( tagData, i ); i += sizeof( Int16 );
			retVal.chipId = new ChipId( BitConverter.ToUInt16( tagData, i ), BitConverter.ToInt32( tagData, i + sizeof( UInt16 ) ) ); i += sizeof( UInt16 ) + sizeof( Int32 );
			retVal.usageRate = BitConverter.ToUInt16( tagData, i ); i += sizeof( UInt16 );

			// A stored value that DateTime.FromBinary rejects leaves the date at DateTime.MinValue
			// instead of failing the whole read.
			DateTime d = DateTime.MinValue;
			try
			{
				d = DateTime.FromBinary( BitConverter.ToInt64( tagData, i ) );
			}
			catch ( Exception )
			{
			}
			retVal.firstUsageDateUtc = d; i += sizeof( Int64 );

			d = DateTime.MinValue;
			try
			{
				d = DateTime.FromBinary( BitConverter.ToInt64( tagData, i ) );
			}
			catch ( Exception )
			{
			}
			retVal.lastUsageDateUtc = d; i += sizeof( Int64 );

			retVal.calTemp = BitConverter.ToInt16( tagData, i ); i += sizeof( Int16 );
			retVal.calVoltTemp = BitConverter.ToUInt16( tagData, i ); i += sizeof( UInt16 );
			retVal.calVoltOffset = BitConverter.ToUInt16( tagData, i ); i += sizeof( UInt16 );

			return retVal;
		}

		/// <summary>
		/// Reads the same fields as FromBinary, starting at offset 0 of a 32-byte array; the header
		/// stays at its defaults with checksum 0.
		/// </summary>
		public static ApsTag FromBinaryOnlyData( byte[] tagData )
		{
			if ( tagData.Length != TAG_LENGTH )
				throw new ArgumentException();

			ApsTag retVal = new ApsTag();

            retVal.chipModel = (MeaModel3Brain.Model) BitConverter.ToInt16( tagData, 0 );
			
			int i = sizeof( Int16 );
			retVal.chipId = new ChipId( BitConverter.ToUInt16( tagData, i ), BitConverter.ToInt32( tagData, i + 2 ) ); i += sizeof( UInt16 ) + sizeof( Int32 );
			retVal.usageRate = BitConverter.ToUInt16( tagData, i ); i += sizeof( UInt16 );

			DateTime d = DateTime.MinValue;
			try
			{
				d = DateTime.FromBinary( BitConverter.ToInt64( tagData, i ) );
			}
			catch ( Exception )
			{
			}
			retVal.firstUsageDateUtc = d; i += sizeof( Int64 );

			d = DateTime.MinValue;
			try
			{
				d = DateTime.FromBinary( BitConverter.ToInt64( tagData, i ) );
			}
			catch ( Exception )
			{
			}
			retVal.lastUsageDateUtc = d; i += sizeof( Int64 );

			retVal.calTemp = BitConverter.ToInt16( tagData, i ); i += sizeof( Int16 );
			retVal.calVoltTemp = BitConverter.ToUInt16( tagData, i ); i += sizeof( UInt16 );
			retVal.calVoltOffset = BitConverter.ToUInt16( tagData, i ); i += sizeof( UInt16 );

			return retVal;
		}

		public static double VoltTempDAC( ushort vTempDigital )
		{
			// A count scaled against 3.3 V over 4096 steps: 2048 gives 1.65 V.
			return vTempDigital * ( 3.3 / 4096 );
		}

		public static double[] VoltTempDAC( ushort[] vTempDigital )
		{
			double[] ret = new double[vTempDigital.Length];

			for ( int i = 0; i < vTempDigital.Length; i++ )
				ret[i] = VoltTempDAC( vTempDigital[i] );

			return ret;
		}

		public static ushort VoltTempADC( double vTemp )
		{
			// Inverse of VoltTempDAC on the same 3.3 V over 4096 scale, rounded: 1.65 V gives
			// 2048.
			return (ushort)Math.Round( vTemp * 4096d / 3.3 );
		}

		public static ushort[] VoltTempADC( double[] vTemp )
		{
			ushort[] ret = new ushort[vTemp.Length];

			for ( int i = 0; i < vTemp.Length; i++ )
				ret[i] = VoltTempADC( vTemp[i] );

			return ret;
		}
	}
}
