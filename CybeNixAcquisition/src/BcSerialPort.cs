/*
 * Holds serial line settings (baud rate, parity, stop bits, data bits) as a value type whose four
 * enum fields can be set only through the constructor. The presets and Empty each build a fresh
 * value, and equality, hashing and both operators compare those same four fields.
 */
using System;

namespace CybeNix.Acquisition
{
	public struct BcSerialPort : IEquatable<BcSerialPort>
	{
		#region Constructor, empty values
		/// <summary>
		/// Zero-initialised, so each field takes its first enum member (Baud110, ParityNone,
		/// StopBits1, Bits5), and Empty equals a value constructed with those settings.
		/// </summary>
		public static BcSerialPort Empty => new BcSerialPort();

		/// <summary>
		/// Serial Port Description
		/// </summary>
		public BcSerialPort(BaudRateType baudRate, ParityType parity, StopBitsType stopBits, DataBitsType dataBits) : this()
		{
			// The this() call zeroes the backing fields first, so the auto-properties can be
			// assigned inside the struct constructor.
			BaudRate = baudRate;
			Parity = parity;
			StopBits = stopBits;
			DataBits = dataBits;
		}
		#endregion
		#region Properties

		/// <summary>
		/// Code to format baud supported
		/// </summary>
		public enum BaudRateType
		{
			/// <summary>
			/// Members are ordinals counted from 0, not bit rates: Baud115200 has underlying value
			/// 9.
			/// </summary>
			Baud110,
			Baud300,
			Baud1200,
			Baud2400,
			Baud4800,
			Baud9600,
			Baud19200,
			Baud38400,
			Baud57600,
			Baud115200
		}

		public BaudRateType BaudRate { get; private set; }

		/// <summary>
		/// Type of error-detection scheme
		/// </summary>
		public enum ParityType
		{
			ParityNone,
			ParityEven,
			ParityOdd
		}

		public ParityType Parity { get; private set; }

		/// <summary>
		/// Standard number of stop bits per byte
		/// </summary>
		public enum StopBitsType
		{
			StopBits1,
			StopBits2
		}

		public StopBitsType StopBits { get; private set; }

		/// <summary>
		/// Data bits
		/// </summary>
		public enum DataBitsType
		{
			Bits5,
			Bits6,
			Bits7,
			Bits8
		}

		public DataBitsType DataBits { get; private set; }

		/// <summary>
		/// Default serial port config
		/// </summary>
		public static BcSerialPort DefaultLowSpeed => new BcSerialPort(BaudRateType.Baud2400, ParityType.ParityNone, StopBitsType.StopBits1, DataBitsType.Bits8);

		/// <summary>
		/// Only the baud rate differs from DefaultLowSpeed, so the two presets are unequal.
		/// </summary>
		public static BcSerialPort DefaultHighSpeed => new BcSerialPort(BaudRateType.Baud115200, ParityType.ParityNone, StopBitsType.StopBits1, DataBitsType.Bits8);

		#endregion
		#region Equality

		public bool Equals(BcSerialPort other)
		{
			if (BaudRate == other.BaudRate && Parity == other.Parity && StopBits == other.StopBits && DataBits == other.DataBits)
			{
				return true;
			}

			return false;
		}

		public override bool Equals(object obj)
		{
			// Null or any object that is not a BcSerialPort gives false.
			if (!(obj is BcSerialPort port))
			{
				return false;
			}
			return Equals(port);
		}

		public override int GetHashCode()
		{
			// Overflow wraps instead of throwing, and equal fields always give equal hashes, as
			// Equals requires.
			unchecked
			{
				var hashCode = 17;
				hashCode = hashCode * 31 + BaudRate.GetHashCode();
				hashCode = hashCode * 31 + Parity.GetHashCode();
				hashCode = hashCode * 31 + StopBits.GetHashCode();
				hashCode = hashCode * 31 + DataBits.GetHashCode();
				return hashCode;
			}
		}
		/// <summary>
		/// Operator == (equality)
		/// </summary>
		public static bool operator ==(BcSerialPort c1, BcSerialPort c2)
		{
			// Both operators defer to Equals(BcSerialPort), so they stay consistent with it.
			return c1.Equals(c2);
		}

		/// <summary>
		/// Operator != (non-equality)
		/// </summary>
		public static bool operator !=(BcSerialPort c1, BcSerialPort c2)
		{
			return !c1.Equals(c2);
		}
		#endregion
	}
}
