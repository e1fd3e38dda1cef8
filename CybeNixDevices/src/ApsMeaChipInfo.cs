/*
 * Holds the fixed parameters of a 64×64 recording chip with 4096 channels, plus helpers that turn
 * channel selections into acquisition rectangles, find neighbouring channels and convert
 * temperature and ADC readings. FromChsToAcqChs sends each channel group through
 * FromRectangleToAcqRectangle, which widens its bounding rectangle to whole 16-column blocks. It
 * then drops the rectangles that others enclose and turns the rest back into channel lists.
 * Channel coordinates are 1-based, as the bounds check in NeighborsOfChs shows, and the class
 * holds no mutable state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CybeNix.Common;

namespace CybeNix.Devices
{
	public static class ApsMeaChipInfo
	{
		public const int NROWS = 64;
		public const int NCOLS = 64;
		public const int NCHS = 4096;
		public const int SAMPLING_RATE_AT_FULL_FRAME = 7022;
		public const int NSTIM_ROWS = 4;
		public const int NSTIM_COLS = 4;
		public const int NSTIM_CHS = 16;
		public const double MINIMUM_VOLTAGE = -4125d;
		public const double MAXIMUM_VOLTAGE = 4125d;
		public const double GAIN_COMPENSATION = 400d;
		public const float DEFAULT_SHORT_CALIBRATION_INTERVAL_MS = 40f;
		public const float DEFAULT_NORMAL_CALIBRATION_INTERVAL_MS = 150f;
		public const float DEFAULT_LONG_CALIBRATION_INTERVAL_MS = 400f;
		public const int DEFAULT_CHIP_GAIN = 1;
		public const double INVERTED_SIGNAL = -1d;
		public const int BIT_DEPTH = 12;
		public const short NDIGITAL_VALUES = 4096;
		public const int NBYTES_SAMPLE = 2;
		public const double UPPER_SATURATION_THRESHOLD_ANALOG = 3712.5;
		public const double LOWER_SATURATION_THRESHOLD_ANALOG = -3712.5;
		public const short UPPER_SATURATION_THRESHOLD_DIGITAL = 3686;
		public const short LOWER_SATURATION_THRESHOLD_DIGITAL = 409;
		public const ChLabelingConventions CH_LABEL_CONV = ChLabelingConventions.Matrix;
		public const double MIN_MEASURABLE_VOLT_TEMP = 0.5;
		public const double MAX_MEASURABLE_VOLT_TEMP = 2d;
		public const double VOLT_TEMP_STEP = 0.004;
		public const double MIN_SETTABLE_TEMP = 28d;
		public const double MAX_SETTABLE_TEMP = 40d;

		public static readonly ChCoord DEFAULT_SYSTEM_CH = new ChCoord( 1, 1 );

		public static ChCoord[] CreateFullChsArray()
		{
			return MeaChip.CreateFullChsArray( NROWS, NCOLS );
		}

		/// <summary>
		/// Turns each channel group into its block-aligned surrounding rectangle, then repeatedly
		/// removes rectangles that another one surrounds, so only rectangles not enclosed by
		/// another remain; the output can hold fewer groups than the input.
		/// </summary>
		public static ChCoord[][] FromChsToAcqChs( ChCoord[][] chs )
		{
			MeaRectangle[] rects = new MeaRectangle[chs.Length];
			for ( int i = 0; i < chs.Length; i++ )
				rects[i] = FromRectangleToAcqRectangle( chs[i].SurroundingRect() );

			bool done = false;
			while ( !done )
			{
				// Each pass picks the rectangle that surrounds the most others; OrderByDescending
				// is stable, so ties go to the lowest index. An empty chs array makes ElementAt(0)
				// throw.
				Tuple<int, List<int>> best = rects
					.Select( ( rect, idx ) =>
					{
						Tuple<int, List<int>> surrounded = new Tuple<int, List<int>>( idx, new List<int>() );
						for ( int other = 0; other < rects.Length; other++ )
						{
							// An empty rectangle is never counted as surrounding anything.
							if ( other == idx || rects[idx].IsEmpty )
								continue;
							if ( rect.IsSurrounding( rects[other] ) )
								surrounded.Item2.Add( other );
						}
						return surrounded;
					} )
					.OrderByDescending( t => t.Item2.Count )
					.ElementAt( 0 );

				// The filtered array is renumbered, so surrounded indices are recomputed on the
				// next pass; the loop ends once the best rectangle surrounds none.
				if ( best.Item2.Count != 0 )
					rects = rects.Where( ( rect, idx ) => !best.Item2.Contains( idx ) ).ToArray();
				else
					done = true;
			}

			ChCoord[][] retVal = new ChCoord[rects.Length][];
			for ( int i = 0; i < rects.Length; i++ )
				retVal[i] = MeaChip.FromRectangleToChs( rects[i] );

			return retVal;
		}

		/// <summary>
		/// Returns the 3×3 block centred on ch, ch itself included, clipped to the chip edges: ch
		/// (1,1) yields four channels, an inner channel nine.
		/// </summary>
		public static ChCoord[] NeighborsOfChs( ChCoord ch, Direction dir )
		{
			List<ChCoord> neighbors = new List<ChCoord>();

			for ( int row = ch.Row - 1; row <= ch.Row + 1; row++ )
				for ( int col = ch.Col - 1; col <= ch.Col + 1; col++ )
					if ( row >= 1 && row <= NROWS && col >= 1 && col <= NCOLS )
						neighbors.Add( new ChCoord( row, col ) );

			return neighbors.ToArray();
		}

		public static ChCoord[] NeighborsOfStimChs( ChCoord ch )
		{
			// Maps a stimulation-grid coordinate to a recording channel by row*16-8 and col*16-8;
			// for example (1,1) becomes (8,8), giving rows and columns 7 to 9.
			return NeighborsOfChs( new ChCoord( ch.Row * NSTIM_CHS - 8, ch.Col * NSTIM_CHS - 8 ), Direction.All );
		}

		public static Roi[] RoiFullArray( RecMode userRecType )
		{
			return new Roi[] { new Roi( "Full Array", Color.Empty, userRecType, CreateFullChsArray() ) };
		}

		/// <summary>
		/// Widens the column span outward to multiples of NSTIM_CHS (16) and keeps rows unchanged:
		/// LeftCol 20 and RightCol 35 give leftCol 19/16*16+1 = 17 and rightCol (34/16+1)*16 = 48,
		/// so the width is 32.
		/// </summary>
		public static MeaRectangle FromRectangleToAcqRectangle( MeaRectangle rect )
		{
			if ( rect.IsEmpty )
				return rect;

			int leftCol = ( rect.LeftCol - 1 ) / NSTIM_CHS * NSTIM_CHS + 1;
			int rightCol = ( ( rect.RightCol - 1 ) / NSTIM_CHS + 1 ) * NSTIM_CHS;

			return new MeaRectangle( leftCol, rect.TopRow, rightCol - leftCol + 1, rect.NRows );
		}

		public static double VoltTempDAC( ushort vTempDigital )
		{
			// Scales a count against 3.3 V over 4096 steps: 2048 gives 1.65 V.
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
			// Uses 16384 counts over 2.5 V, rounded: 1.0 V gives 6553.6, stored as 6554.
			return (ushort)Math.Round( vTemp * 16384d / 2.5 );
		}

		public static ushort[] VoltTempADC( double[] vTemp )
		{
			ushort[] ret = new ushort[vTemp.Length];

			for ( int i = 0; i < vTemp.Length; i++ )
				ret[i] = VoltTempADC( vTemp[i] );

			return ret;
		}

		public static double GetMVOffset()
		{
			return MAXIMUM_VOLTAGE;
		}

		public static double GetADCCountsToMV()
		{
			// The full span of 8250 mV over 2^12 counts is about 2.014 mV per count, negated by
			// INVERTED_SIGNAL to about -2.014.
			return INVERTED_SIGNAL * ( ( MAXIMUM_VOLTAGE - MINIMUM_VOLTAGE ) / Math.Pow( 2d, BIT_DEPTH ) );
		}
	}
}
