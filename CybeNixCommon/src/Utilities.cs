using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace CybeNix.Common
{
	/// <summary>
	/// Collection of useful methods to manage objects
	/// </summary>
	/// 
	public class Utilities
	{
		public enum MachineType
		{
			Native = 0,
			I386 = 0x014c,
			Itanium = 0x0200,
			x64 = 0x8664
		}

		#region Conversion Methods

		public static MachineType GetMachineType(string fileName)
		{
			byte[] buffer = new byte[4096];
			using (var stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				stream.Read(buffer, 0, 4096);
			}

			// dos header is 64 bytes, last element, long (4 bytes) is the address of the PE header
			int PE_HEADER_ADDR = 60;
			int PE_IMAGE_FILE_MACHINE_OFFSET = 4;

			// The DOS header stores the PE header offset at byte 60. Only the first 4096 bytes are
			// read, so a PE header offset beyond about 4090 makes the ToUInt16 read run past the
			// buffer and throw.
			int peHeaderAddr = BitConverter.ToInt32(buffer, PE_HEADER_ADDR);
			// The machine field follows the 4-byte "PE\0\0" signature. Values outside the enum are
			// cast through unchanged, not rejected.
			int machineUint = BitConverter.ToUInt16(buffer, peHeaderAddr + PE_IMAGE_FILE_MACHINE_OFFSET);
			return (MachineType)machineUint;
		}

		public static string TranslateMsiProductCode(Guid productCode)
		{
			// The "N" format gives 32 hex digits with no dashes. The mapping below reverses the
			// first three groups (8, 4 and 4 digits) and swaps each pair of digits in the last 16.
			// For example, the digits "12345678" become "87654321", and "ABCD" as a trailing pair
			// group becomes "BADC".
			string s = productCode.ToString("N").ToUpper();
			StringBuilder sb = new StringBuilder(s);

			sb[0] = s[7];
			sb[1] = s[6];
			sb[2] = s[5];
			sb[3] = s[4];
			sb[4] = s[3];
			sb[5] = s[2];
			sb[6] = s[1];
			sb[7] = s[0];
			sb[8] = s[11];
			sb[9] = s[10];
			sb[10] = s[9];
			sb[11] = s[8];
			sb[12] = s[15];
			sb[13] = s[14];
			sb[14] = s[13];
			sb[15] = s[12];
			sb[16] = s[17];
			sb[17] = s[16];
			sb[18] = s[19];
			sb[19] = s[18];
			sb[20] = s[21];
			sb[21] = s[20];
			sb[22] = s[23];
			sb[23] = s[22];
			sb[24] = s[25];
			sb[25] = s[24];
			sb[26] = s[27];
			sb[27] = s[26];
			sb[28] = s[29];
			sb[29] = s[28];
			sb[30] = s[31];
			sb[31] = s[30];

			return sb.ToString();
		}
		// Method that provides the correct string converting a value into string 
		// taking into account the considerations given in the 'Note' section at
		// <a href="http://msdn2.microsoft.com/en-us/library/3b1ff23f.aspx">http://msdn2.microsoft.com/en-us/library/3b1ff23f.aspx</a>

		/// <summary>
		/// Gets the correct string converting a value into string.
		/// </summary>
		/// <param name="value">The value to be converted into string.</param>
		/// <remarks>
		/// This method takes into account the considerations given in 
		/// MSDN documentation section 'Note' given at <a href="http://msdn2.microsoft.com/en-us/library/3b1ff23f.aspx">http://msdn2.microsoft.com/en-us/library/3b1ff23f.aspx</a>
		/// </remarks>
		public static string GetValueString(double value)
		{
			string fmt = "0.";

			// exp is the decimal exponent of value. The format gets 1 - exp decimals, and none
			// when exp is 1 or more. For example, 0.0123 gives exp = -2 and the format "0.000", so
			// the result is "0.012". For 250, the format is "0." with no decimals. Log10 of zero
			// or a negative value is not finite, so the (int) cast gives an undefined result for
			// such input.
			int exp = (int)System.Math.Floor(System.Math.Log10(value));
			for (int nZero = 0; nZero < System.Math.Max(0, 1 - exp); nZero++)
				fmt += "0";

			return value.ToString(fmt);
		}

		/// <summary>
		/// Formats the number of decimals though the specific format string.
		/// </summary>
		/// <param name="decimals">The number of decimals to use in the format string</param>
		public static string GetFormatString(int decimals)
		{
			string fmt = "0.";

			for (int i = 0; i < decimals; i++)
				fmt += "0";

			return fmt;
		}

		public static bool IsValidPhoneNumber(string phoneNumber)
		{
			// The pattern has no anchors, so any run of nine or more digits, dashes or spaces
			// anywhere in the string passes, even with other text around it.
			Regex r = new Regex(@"\+?[\d\- ]{9,}");
			return r.IsMatch(phoneNumber);
		}
		#endregion

		#region Utility Methods

		/// <summary>
		/// Check if a specific value is contained in an array.
		/// </summary>
		/// <param name="controlArray">The array to check.</param>
		/// <param name="checkingValues">The values to check.</param>
		/// <returns>TRUE/FALSE if the value is contained.</returns>
		public static bool ContainsAny(int[] controlArray, int[] checkingValues)
		{
			for (int i = 0; i < checkingValues.Length; i++)
			{
				if (controlArray.Contains(checkingValues[i]) == true)
					return true;
			}
			return false;
		}

		#region Internal.
		private static char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
		#endregion

		// Binary to string functions
		public static String BytesToHexString(Byte[] bytes)
		{
			Char[] chars = new Char[bytes.Length * 2];

			for (int i = 0; i < bytes.Length; i++)
			{
				chars[i * 2] = hexDigits[bytes[i] >> 4];
				chars[(i * 2) + 1] = hexDigits[bytes[i] & 0x0f];
			}
			return new String(chars);
		}
		
		/// <summary>
		/// Check in a generic way the equality between two objects.
		/// </summary>
		/// <param name="obj1">The first object.</param>
		/// <param name="obj2">The Second object.</param>
		/// <param name="type">The type of the objects.</param>
		/// <param name="isEnum">If the objects is an enumeration type.</param>
		/// <param name="isArray">If the object is an array type.</param>
		/// <returns>True/False in case the two objects are equals.</returns>
		public static bool AreObjectEqual(object obj1, object obj2, string type, bool isEnum, bool isArray)
		{
			if (isArray)
			{
				Array arr1 = (obj1 as Array);
				Array arr2 = (obj2 as Array);
				if (arr1.Length != arr2.Length)
					return false;

				for (int i = 0; i < arr1.Length; i++)
				{
					// Elements must have identical runtime type names at each position. A null
					// element throws NullReferenceException here.
					if (arr1.GetValue(i).GetType().Name != arr2.GetValue(i).GetType().Name)
						return false;

					if (!AreObjectEqual(arr1.GetValue(i), arr2.GetValue(i), arr1.GetValue(i).GetType().Name, arr1.GetValue(i).GetType().IsEnum, arr1.GetValue(i).GetType().IsArray))
						return false;
				}

				return true;
			}

			if (isEnum)
			{
				bool isEnumEquals = false;
				try
				{
					// The enum value is tried as int, then short, then byte, because unboxing
					// needs the exact underlying type. Enums backed by other types (long, uint,
					// sbyte, ushort, ulong) fall through every cast and compare as false. obj2 is
					// assumed to share obj1's underlying type; if it differs, the cast on obj2
					// throws and the next attempt runs.
					isEnumEquals = (((int)obj1 == (int)obj2));
				}
				catch (InvalidCastException)
				{
					try
					{
						isEnumEquals = (((short)obj1 == (short)obj2));
					}
					catch (InvalidCastException)
					{
						
						try
						{
							isEnumEquals = (((byte)obj1 == (byte)obj2));
						}
						catch (InvalidCastException)
						{

						}
					}
				}
				return isEnumEquals;
			}

			// The comparison goes by the type name passed in, not by the runtime type of the
			// objects. Any name not listed here returns false even when the objects are equal.
			switch (type)
			{
				case "Boolean":
					return (bool)obj1 == (bool)obj2;
				case "SByte":
					return (sbyte)obj1 == (sbyte)obj2;
				case "Byte":
					return (byte)obj1 == (byte)obj2;
				case "Int16":
					return (short)obj1 == (short)obj2;
				case "UInt16":
					return (ushort)obj1 == (ushort)obj2;
				case "Int32":
					return (int)obj1 == (int)obj2;
				case "UInt32":
					return (uint)obj1 == (uint)obj2;
				case "Int64":
					return (long)obj1 == (long)obj2;
				case "UInt64":
					return (ulong)obj1 == (ulong)obj2;
				case "Single":
					return (float)obj1 == (float)obj2;
				case "Double":
					return (double)obj1 == (double)obj2;
				case "Decimal":
					return (decimal)obj1 == (decimal)obj2;
				case "Char":
					return (char)obj1 == (char)obj2;
				case "String":
					return (string)obj1 == (string)obj2;
			}

			return false;
		}

		/// <summary>
		/// Make upper the first letter of a string.
		/// </summary>
		/// <param name="s">The string to convert to.</param>
		/// <returns>A string with the first letter capitalized.</returns>
		public static string FirstCharToUpper(string s)
		{
			// An empty string throws IndexOutOfRangeException here. ToUpper uses the current
			// culture.
			char firstChar = s[0];
			string newS;
			newS = firstChar.ToString().ToUpper();

			return newS + s.Substring(1);
		}

		/// <summary>
		/// Extracts the values located at the given indexes.
		/// </summary>
		/// <param name="data">The source values.</param>
		/// <param name="indexes">The indexes of the values to extract.</param>
		/// <returns>The extracted values.</returns>
		public static double[] GetValues(double[] data, int[] indexes)
		{
			double[] values = new double[indexes.Length];
			int j = 0;

			for (int i = 0; i < indexes.Length; i++)
			{
				// Only the upper bound is checked. A negative index throws
				// IndexOutOfRangeException instead of ArgumentException.
				if (indexes[i] < data.Length)
					values[j++] = data[indexes[i]];
				else
					throw new ArgumentException("index out of the data range");
			}

			return values;
		}

		/// <summary>
		/// Check if two sequences contain the same elements in the same order.
		/// </summary>
		/// <param name="x">The first sequence.</param>
		/// <param name="y">The second sequence.</param>
		/// <returns>True/False if the two sequences are equal.</returns>
		public static bool SequencesEqual<T>(IEnumerable<T> x, IEnumerable<T> y)
		{
			if (object.ReferenceEquals(x, y))
				return true;
			if (x == null || y == null)
				return false;
			// Count() may enumerate each sequence once before SequenceEqual enumerates it again.
			if (x.Count() != y.Count())
				return false;

			return x.SequenceEqual(y);
		}
		#endregion

		#region INestedClasses

		#region Utilities for list
		public static class ManageLists
		{
		   public static bool AreCollectionsEqual(System.Collections.ICollection current, System.Collections.ICollection other)
		   {
			  if (System.Object.ReferenceEquals(current, other))
				 return true;
			  if (current == null || other == null)
				 return false;
			  if (current.Count != other.Count)
				 return false;
			  System.Collections.IEnumerator enumCurrent = current.GetEnumerator();
			  System.Collections.IEnumerator enumOther = other.GetEnumerator();
			  // Both counts are equal, so the two enumerators finish together.
			  while (enumCurrent.MoveNext() && enumOther.MoveNext())
			  {
				 
				 // Value types and reference types alike compare by Equals, so equal strings held in
				 // different instances count as equal. A null element in current throws here.
				 if (!enumCurrent.Current.Equals(enumOther.Current))
					   return false;
				 
			  }
			  return true;
			}
		}

		#endregion

		#region Utilities for array
		public static class ManageArrays
		{
			#region Internal.
			// Utility for the TotalLength function.
			internal static long TotalLength(object[][] data)
			{
				long total = 0;
				// Sums the element counts of all inner arrays as a long, so the total cannot
				// overflow int. A null inner array throws.
				for (int i = 0; i < data.Length; i++) total = total + data[i].LongLength;
				return total;
			}
			#endregion

			#region Compare Arrays.
			/// <summary>
			/// Check if two arrays are equal
			/// </summary>
			/// <param name="a">Array to check</param>
			/// <param name="b">Array to check</param>
			/// <returns>True/False if the two arrays are equal.</returns>
			public static bool ArrayEquals<T>(T[] a, T[] b)
			{
				if (object.ReferenceEquals(a, b))
					return true;
				if (a == null || b == null)
					return false;
				if (a.Length != b.Length)
					return false;
				// The default comparer honours IEquatable<T> and avoids boxing value types.
				EqualityComparer<T> comparer = EqualityComparer<T>.Default;
				for (int i = 0; i < a.Length; i++)
				{
					if (!comparer.Equals(a[i], b[i]))
						return false;
				}
				return true;
			}

			#endregion

			#region Conversion methods

			public static bool[][] ConvertToJagged(bool[,] array)
			{
				bool[][] _new = new bool[array.GetLength(0)][];
				for (int i = 0; i < _new.Length; i++)
				{
					// The jagged rows are sized from dimension 1, so every row has the same length
					// as in the source.
					_new[i] = new bool[array.GetLength(1)];
					for (int j = 0; j < _new[i].Length; j++)
					{
						_new[i][j] = array[i, j];
					}
				}

				return _new;
			}
			public static string[][] ConvertToJagged(string[,] array)
			{
				string[][] _new = new string[array.GetLength(0)][];
				for (int i = 0; i < _new.Length; i++)
				{
					_new[i] = new string[array.GetLength(1)];
					for (int j = 0; j < _new[i].Length; j++)
					{
						_new[i][j] = array[i, j];
					}
				}

				return _new;
			}
			#endregion

			#region Utility methods

			/// <summary>
			/// Resize an array
			/// </summary>
			/// <param name="array">The original array</param>
			/// <param name="newSize">The new dimension</param>
			/// <returns>The resized array.</returns>
			public static System.Array ResizeArray(System.Array array, int newSize)
			{
				System.Array destArray = Array.CreateInstance(array.GetType().GetElementType(), newSize);

				// newSize must be at least array.Length, or Copy throws. Slots beyond the old
				// length keep the element type's default value.
				System.Array.Copy(array, 0, destArray, 0, array.Length);
				return destArray;
			}

			public static System.Array TrimArray(System.Array array, int newSize)
			{
				System.Array destArray = System.Array.CreateInstance(array.GetType().GetElementType(), newSize);

				// newSize must not exceed array.Length.
				System.Array.Copy(array, 0, destArray, 0, newSize);
				return destArray;
			}

			/// <summary>
			/// Removes the desired items from within an array
			/// </summary>
			/// <param name="array">The array to edit</param>
			/// <param name="remIndexes">The indexes of the items to be removes</param>
			/// <returns>The remaining items </returns>
			public static System.Array RemoveItems(System.Array array, int[] remIndexes)
			{
				// remIndexes must hold distinct indexes that are in range. If an index is
				// duplicated or out of range, the result array is too short or too long, and
				// SetValue throws or trailing slots stay at their default value.
				System.Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length - remIndexes.Length);
				for (int i = 0, j = 0; i < array.Length; i++)
				{
					if (!remIndexes.Contains(i))
						newArray.SetValue(array.GetValue(i), j++);
				}

				return newArray;
			}

			/// <summary>
			/// Removes the empty items from within an array.
			/// </summary>
			/// <param name="array">The array to be edited.</param>
			public static System.Array RemoveEmptyItems(System.Array array)
			{
				Type type = array.GetType().GetElementType();
				// The empty value is the element type's default, created by Activator. A reference
				// element type with no parameterless constructor throws, and a null element throws
				// at Equals.
				object defValue = Activator.CreateInstance(type);
				ArrayList newArray = new ArrayList();
				for (int i = 0; i < array.Length; i++)
				{
					object current = array.GetValue(i);
					if (!current.Equals(defValue))
						newArray.Add(current);
				}

				return newArray.ToArray(type);
			}

			public static void Sort(System.Array keys, params System.Array[] values)
			{
				if (keys.Rank != 1)
					throw new System.ArgumentException("Array must be one-dimensional");

				// Each of the leading value arrays needs a fresh copy of the keys, because
				// Array.Sort reorders the keys it is given. The real keys are sorted only once,
				// together with the final value array. An empty values array makes values.Length -
				// 1 equal -1, so the final sort throws.
				for (int i = 0; i < values.Length - 1; i++)
				{
					if (values[i].Rank != 1)
						throw new System.ArgumentException("Array must be one-dimensional");

					Array _keys;
					_keys = Array.CreateInstance(keys.GetType().GetElementType(), keys.Length);
					System.Array.Copy(keys, _keys, keys.Length);
					System.Array.Sort(_keys, values[i]);
				}
				System.Array.Sort(keys, values[values.Length - 1]);
			}

			/// <summary>
			/// Moves the elements of a sequence to the specified positions.
			/// </summary>
			/// <param name="array">The array to rearrange.</param>
			/// <param name="positions">The new positions of the existing elements.</param>
			/// <returns>System.Array</returns>
			/// <remarks>The number of positions must be lower or equal to the number of elements in the sequence.</remarks>
			public static System.Array Rearrange(System.Array array, int[] positions)
			{
				if (array.Rank != 1)
					throw new System.ArgumentException("The array must be one-dimensional");

				if (positions.Length > array.Length)
					throw new System.ArgumentException("Number of elements to move must be shorter than the array dimension");

				System.Array result = System.Array.CreateInstance(array.GetType().GetElementType(), array.Length);

				// Element i moves to positions[i]. Only the first positions.Length elements are
				// moved, and result slots that no position targets keep the default value.
				// Duplicate positions overwrite earlier elements.
				for (int i = 0; i < positions.Length; i++)
					result.SetValue(array.GetValue(i), positions[i]);

				return result;
			}

			/// <summary>
			/// Combine two arrays of the same type.
			/// </summary>
			/// <param name="array1">First array.</param>
			/// <param name="array2">Second array.</param>
			public static System.Array CombineArrays(System.Array array1, System.Array array2)
			{
				if (array1.Rank != 1 || array2.Rank != 1)
					throw new System.ArgumentException("Arrays must be one-dimensional");

				if (array1.GetType().GetElementType() != array2.GetType().GetElementType())
					throw new System.ArgumentException("Array must be of the same type");

				System.Array result = System.Array.CreateInstance(array1.GetType().GetElementType(), array1.Length + array2.Length);

				System.Array.Copy(array1, result, array1.Length);
				System.Array.Copy(array2, 0, result, array1.Length, array2.Length);

				return result;
			}

			/// <summary>
			/// Combines two arrays by means of indexes.
			/// </summary>
			/// <param name="array1">The first array.</param>
			/// <param name="array2">The second array.</param>
			/// <param name="positions1">The indexes of the first array</param>
			/// <param name="positions2">The indexes of the second array.</param>
			/// <returns>System.Array</returns>
			public static System.Array CombineArrays(System.Array array1, System.Array array2, int[] positions1, int[] positions2)
			{
				if (array1.Rank != 1 || array2.Rank != 1)
					throw new System.ArgumentException("Arrays must be one-dimensional");

				if (array1.GetType().GetElementType() != array2.GetType().GetElementType())
					throw new System.ArgumentException("Array must be of the same type");

				if (array1.Length != positions1.Length || array2.Length != positions2.Length)
					throw new System.ArgumentException("Arrays and respective indexes must have same dimension");

				System.Array result = System.Array.CreateInstance(array1.GetType().GetElementType(), array1.Length + array2.Length);

				// The positions of both arrays together must cover the result without duplicates.
				// Any slot left uncovered keeps the default value.
				for (int i = 0; i < positions1.Length; i++)
					result.SetValue(array1.GetValue(i), positions1[i]);
				for (int i = 0; i < positions2.Length; i++)
					result.SetValue(array2.GetValue(i), positions2[i]);

				return result;
			}

			/// <summary>
			/// Gets a value randomly selected from a sequence.
			/// </summary>
			/// <param name="array">The Array containing the elements that are randomly selected.</param>
			/// <returns>Randomly selected element.</returns>
			public static object GetRandomly(System.Array array)
			{
				// A new Random is seeded from the clock on every call, so calls that come close
				// together can return the same pick.
				Random rng = new Random();
				return array.GetValue(rng.Next(array.Length));
			}

			/// <summary>
			/// Gets a defined number of elements randomly selected from an array.
			/// </summary>
			/// <param name="array">The array to randomly pick elements from.</param>
			/// <param name="noOfElements">The number of elements to extract.</param>
			/// <returns>System.Array</returns>
			public static System.Array GetRandomly(System.Array array, int noOfElements)
			{
				if (noOfElements > array.Length)
					throw new System.ArgumentException("The number of values to be randomly selected cannot be higher than the number of elements within the array.");

				Random rng = new Random();
				System.Array randomlySelected = System.Array.CreateInstance(array.GetType().GetElementType(), noOfElements);
				List<int> usedIndexes = new List<int>();
				int randomPick, j = 0;

				while (j < noOfElements)
				{
					randomPick = rng.Next(array.Length);

					// Indexes are drawn by rejection until an unused one turns up. This slows down
					// as noOfElements approaches array.Length.
					while (usedIndexes.Contains(randomPick) == true)
						randomPick = rng.Next(array.Length);

					randomlySelected.SetValue(array.GetValue(randomPick), j);
					usedIndexes.Add(randomPick);

					j++;
				}

				return randomlySelected;
			}

			/// <summary>
			/// Gets a subset of an array
			/// </summary>
			/// <param name="original">The original array.</param>
			/// <param name="indexes">The indexes for the element to construct the new array.</param>
			/// <param name="include">If true the indexes are the one to include, otherwise the one to exclude.</param>
			/// <returns>System.Array</returns>
			public static System.Array GetSubset(System.Array original, int[] indexes, bool include)
			{
				int _count;

				if (include)
					_count = indexes.Length;
				else
					_count = original.Length - indexes.Length;

				System.Array newArray = System.Array.CreateInstance(original.GetType().GetElementType(), _count);

				if (include)
				{
					for (int i = 0; i < indexes.Length; i++)
						newArray.SetValue(original.GetValue(indexes[i]), i);
				}
				else
				{
					// Excluded indexes are assumed to be distinct and in range, so that _count
					// matches the number of elements kept.
					List<int> indxs = indexes.ToList();
					int j = 0;
					for (int i = 0; i < original.Length; i++)
					{
						if (!indxs.Contains(i))
							newArray.SetValue(original.GetValue(i), j++);
					}
				}

				return newArray;
			}

			/// <summary>
			/// Retrieves the longest array out of an array of arrays.
			/// </summary>
			/// <param name="arrays">The array of arrays.</param>
			/// <param name="indexMaxL">The index of the longest array.</param>
			/// <returns>System.Array</returns>
			public static System.Array LongestArray(System.Array[] arrays, out int indexMaxL)
			{
				indexMaxL = 0;
				// An empty input throws here. On ties the first array of the equal length wins.
				int max = arrays[0].Length;

				for (int i = 1; i < arrays.Length; i++)
				{
					int cur = arrays[i].Length;
					if (cur > max)
					{
						max = arrays[i].Length;
						indexMaxL = i;
					}
				}

				return arrays[indexMaxL];
			}

			/// <summary>
			/// Retrieves the longest array out of an array of arrays.
			/// </summary>
			/// <param name="arrays">The array of arrays.</param>
			/// <returns>System.Array</returns>
			public static System.Array LongestArray(System.Array[] arrays)
			{
				int a;
				return LongestArray(arrays, out a);
			}

			/// <summary>
			/// Retrieves the shortest array out of an array of arrays.
			/// </summary>
			/// <param name="arrays">The array of arrays.</param>
			/// <param name="indexMinL">The index of the shortest array.</param>
			/// <returns>System.Array</returns>
			public static System.Array ShortestArray(System.Array[] arrays, out int indexMinL)
			{
				indexMinL = 0;
				// Throws on an empty input. On ties the first array found is kept.
				int min = arrays[0].Length;

				for (int i = 1; i < arrays.Length; i++)
				{
					int cur = arrays[i].Length;
					if (cur < min)
					{
						min = arrays[i].Length;
						indexMinL = i;
					}
				}

				return arrays[indexMinL];
			}

			/// <summary>
			/// Retrieves the shortest array out of an array of arrays.
			/// </summary>
			/// <param name="arrays">The array of arrays.</param>
			/// <returns>System.Array</returns>
			public static System.Array ShortestArray(System.Array[] arrays)
			{
				int a;
				return ShortestArray(arrays, out a);
			}
			#endregion
		}
		#endregion

		#region Converters
		public class Converters
		{
			#region Time converters

			public static double SecToFrames(double value, double samplingRate)
			{
				// The unit conversion goes through frames. For example, 2 s at 10000 Hz gives 2 ×
				// 10000 = 20000 frames.
				return value *= GetConversionFactor(TimeUnitMeasures.Seconds, TimeUnitMeasures.Frames, samplingRate);
			}

			public static double MsToFrames(double value, double samplingRate)
			{
				return value *= GetConversionFactor(TimeUnitMeasures.Milliseconds, TimeUnitMeasures.Frames, samplingRate);
			}

			/// <summary>
			/// Computes the factor necessary to convert a time value from one unit measure to an other.
			/// </summary>
			/// <param name="initialUnitMeasure">The initial units of measure.</param>
			/// <param name="targetUnitMeasure">The target units of measure.</param>
			/// <returns>The conversion factor.</returns>
			public static double GetConversionFactor(TimeUnitMeasures initialUnitMeasure, TimeUnitMeasures targetUnitMeasure, double samplingRate)
			{
				// The source unit is converted to frames and then frames to the target unit. An
				// enum value that no case handles, such as Frames, keeps a factor of 1. For
				// example, converting ms to s at 20000 Hz gives (0.001 × 20000) × (1 / 20000) =
				// 0.001. A zero samplingRate gives NaN or infinity whenever the target unit is not
				// frames.
				double factorSecIn = 1;
				// 1) Convert from the initial uinit measure to frames.
				switch (initialUnitMeasure)
				{
					case TimeUnitMeasures.Milliseconds:
						factorSecIn = 0.001 * (double)samplingRate;
						break;

					case TimeUnitMeasures.Seconds:
						factorSecIn = (double)samplingRate;
						break;

					case TimeUnitMeasures.Minutes:
						factorSecIn = 60 * (double)samplingRate;
						break;
				}

				double factorSecOut = 1;
				// 2) Convert from frames to the target unit measure.
				switch (targetUnitMeasure)
				{
					case TimeUnitMeasures.Milliseconds:
						factorSecOut = ((double)1 / (double)samplingRate) * 1000;
						break;
					case TimeUnitMeasures.Seconds:
						factorSecOut = ((double)1 / (double)samplingRate);
						break;
					case TimeUnitMeasures.Minutes:
						factorSecOut = ((double)1 / (double)samplingRate) / 60;
						break;
				}

				// 3) Compute the factor.
				return factorSecIn * factorSecOut;
			}

			/// <summary>
			/// Computes the factor necessary to convert a voltage value from one unit measure to an other.
			/// </summary>
			/// <param name="initialUnitMeasure">The initial units of measure.</param>
			/// <param name="targetUnitMeasure">The target units of measure.</param>
			/// <returns>The conversion factor.</returns>
			public static double GetConversionFactor(VoltageUnitMeasures initialUnitMeasure, VoltageUnitMeasures targetUnitMeasure)
			{
				// Only MilliVolt changes the factor; every other unit is treated as microvolts. So
				// microvolts to millivolts gives 1 × 0.001 and millivolts to millivolts 1000 × 0.001 = 1.
				double factorMvIn = 1;
				// 1) Convert from the initial uinit measure to microvolts.
				switch (initialUnitMeasure)
				{
					case VoltageUnitMeasures.MilliVolt:
						factorMvIn = (double)1000;
						break;
				}

				double factorMvOut = 1;
				// 2) Convert from microvolts to the target unit measure.
				switch (targetUnitMeasure)
				{
					case VoltageUnitMeasures.MilliVolt:
						factorMvOut = (double)1 / 1000;
						break;
				}

				// 3) Compute the factor.
				return factorMvIn * factorMvOut;
			}

			/// <summary>
			/// Convert a time value in the specified unit measure.
			/// </summary>
			/// <param name="value">The value to convert.</param>
			/// <param name="initialUnitMeasure">The initial units of measure.</param>
			/// <param name="targetUnitMeasure">The target units of measure.</param>
			/// <returns>Converted value.</returns>
			public static double ConvertTimeValue(double value, TimeUnitMeasures initialUnitMeasure, TimeUnitMeasures targetUnitMeasure, double samplingRate)
			{
				return value *= GetConversionFactor(initialUnitMeasure, targetUnitMeasure, samplingRate);
			}

			/// <summary>
			/// Convert an array of time values in the specified unit measure.
			/// </summary>
			/// <param name="values">The values array to convert.</param>
			/// <param name="initialUnitMeasure">The initial units of measure.</param>
			/// <param name="targetUnitMeasure">The target units of measure.</param>
			/// <returns>Array of converted values.</returns>
			/// <remarks>The input array is not altered during process, a new array is built-in.</remarks>
			public static double[] ConvertTimeValue(double[] values, TimeUnitMeasures initialUnitMeasure, TimeUnitMeasures targetUnitMeasure, double samplingRate)
			{
				double[] convertedValues = new double[values.Length];
				for (int i = 0; i < values.Length; i++)
					convertedValues[i] = ConvertTimeValue(values[i], initialUnitMeasure, targetUnitMeasure, samplingRate);

				return convertedValues;
			}

			/// <summary>
			/// Convert a voltage value in the specified unit measure.
			/// </summary>
			/// <param name="value">The value to convert.</param>
			/// <param name="initialUnitMeasure">The initial units of measure.</param>
			/// <param name="targetUnitMeasure">The target units of measure.</param>
			/// <returns>Converted value.</returns>
			public static double ConvertVoltageValue(double value, VoltageUnitMeasures initialUnitMeasure, VoltageUnitMeasures targetUnitMeasure)
			{
				return value *= GetConversionFactor(initialUnitMeasure, targetUnitMeasure);
			}

			/// <summary>
			/// Convert an array of voltage values in the specified unit measure.
			/// </summary>
			/// <param name="values">The values array to convert.</param>
			/// <param name="initialUnitMeasure">The initial units of measure.</param>
			/// <param name="targetUnitMeasure">The target units of measure.</param>
			/// <returns>Array of converted values.</returns>
			/// <remarks>The input array is not altered during process, a new array is built-in.</remarks>
			public static double[] ConvertVoltageValue(double[] values, VoltageUnitMeasures initialUnitMeasure, VoltageUnitMeasures targetUnitMeasure)
			{
				double[] convertedValues = new double[values.Length];
				for (int i = 0; i < values.Length; i++)
					convertedValues[i] = ConvertVoltageValue(values[i], initialUnitMeasure, targetUnitMeasure);

				return convertedValues;
			}

			public static void SplitMilliseconds(double millisecondsInput, out int hours, out int minutes, out int seconds, out int milliseconds)
			{
				// Hours, minutes and seconds are each removed in turn, and the remainder is
				// truncated to whole milliseconds. For example, 3723500 ms gives 1 h, 2 min, 3 s
				// and 500 ms. The (int) casts overflow for very large inputs.
				hours = (int)Math.Floor(millisecondsInput / (1000 * 60 * 60));
				millisecondsInput = millisecondsInput - (hours * (1000 * 60 * 60));
				minutes = (int)Math.Floor(millisecondsInput / (1000 * 60));
				millisecondsInput -= minutes * (1000 * 60);
				seconds = (int)Math.Floor(millisecondsInput / (1000));
				millisecondsInput -= seconds * (1000);
				milliseconds = (int)(millisecondsInput);
			}
			#endregion

			#region Other Converters

			public static Int32 UInt16ToInt32(UInt16 p)
			{
				return (Int32)p;
			}

			public static byte[] StringToByteASCIIEncoding(string s)
			{
				// ASCII encoding maps each non-ASCII character to '?'.
				System.Text.ASCIIEncoding te = new System.Text.ASCIIEncoding();
				return te.GetBytes(s);
			}

			/// <summary>
			/// Transform a string into a null-terminated byte array, useful when passing a string to a native dll.
			/// </summary>
			/// <param name="s">String to be converted</param>
			/// <returns>Null-terminated byte array of the specified input string.</returns>
			public static byte[] StringToByteASCIIEncodingNullTerminated(string s)
			{
				byte[] b = StringToByteASCIIEncoding(s);
				byte[] nT = new byte[b.Length + 1];
				b.CopyTo(nT, 0);
				// The trailing zero byte gives native code a C-style terminated string. new
				// already zeroes it, so this assignment only makes that explicit.
				nT[b.Length] = 0;
				return nT;
			}
			#endregion
		}
		#endregion

		#region Net utilities

		public static class Net
		{

			public static bool IsValidEmail(string email)
			{
				// The local part allows single dots between characters but no leading, trailing or
				// doubled dot. The domain needs at least one dot, and each label must start with a
				// letter.
				Regex r = new Regex(@"^[-!#$%&'*+/0-9=?A-Z^_a-z{|}~](\.?[-!#$%&'*+/0-9=?A-Z^_a-z{|}~])*@[a-zA-Z](-?[a-zA-Z0-9])*(\.[a-zA-Z](-?[a-zA-Z0-9])*)+$");
				return r.IsMatch(email);
			}

			/// <summary>
			/// Check if Internet connection is available
			/// </summary>
			/// <returns>True/False if INternet connection is available.</returns>
			[DllImport("wininet.dll", SetLastError = true)]
			private static extern bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);

			public static bool IsInternetConnectionAvailable()
			{
				int InetDesc;
				// The flags output is discarded; only the boolean result is returned.
				return InternetGetConnectedState(out InetDesc, 0);

			}
		}

		#endregion
		
		#region Extensions for Clusters, ESegments and patient's variables.
		public static class ManageClusters
		{
			/// <summary>
			/// Converts an array of custers to a more generic object.
			/// </summary>
			/// <param name="clusters">The array of clusters to convert.</param>
			/// <returns>The converted array of clusters.</returns>
			public static object[] ConvertToObjects(UserCluster[] clusters)
			{
				return Array.ConvertAll(clusters, delegate(UserCluster a) { return (object)a; });
			}
		}
		#endregion

		#region Extensions for ChCoords
		public static class ManageChCoords
		{
			/// <summary>
			/// Extracts the minimum row value within a ChCoords array.
			/// </summary>
			/// <param name="chs">The ChCoord array</param>
			/// <returns>The minimum row value of the array.</returns>
			public static int MinRow(ChCoord[] chs)
			{
				int min = int.MaxValue;

				for (int i = 0; i < chs.Length; i++)
				{
					// An empty array returns int.MaxValue. MaxRow, MinCol and MaxCol below return
					// their matching sentinel in the same way.
					if (chs[i].Row < min)
						min = chs[i].Row;
				}
				return min;
			}

			/// <summary>
			/// Extracts the maximum row value within a ChCoords array.
			/// </summary>
			/// <param name="chs">The ChCoord array</param>
			/// <returns>The maximum row value of the array.</returns>
			public static int MaxRow(ChCoord[] chs)
			{
				int max = Int32.MinValue;

				for (int i = 0; i < chs.Length; i++)
				{
					if (chs[i].Row > max)
						max = chs[i].Row;
				}
				return max;
			}

			/// <summary>
			/// Extracts the minimum column value within a ChCoords array.
			/// </summary>
			/// <param name="chs">The ChCoord array</param>
			/// <returns>The minimum column value of the array.</returns>
			public static int MinCol(ChCoord[] chs)
			{
				int min = Int32.MaxValue;

				for (int i = 0; i < chs.Length; i++)
				{
					if (chs[i].Col < min)
						min = chs[i].Col;
				}
				return min;
			}

			/// <summary>
			/// Extracts the maximum column value within a ChCoords array.
			/// </summary>
			/// <param name="chs">The ChCoord array</param>
			/// <returns>The maximum column value of the array.</returns>
			public static int MaxCol(ChCoord[] chs)
			{
				int max = Int32.MinValue;

				for (int i = 0; i < chs.Length; i++)
				{
					if (chs[i].Col > max)
						max = chs[i].Col;
				}
				return max;
			}

			/// <summary>
			/// Sort a chennel coordinates array in varying ways.
			/// </summary>
			/// <param name="chCoords">The channel coordinates to sort.</param>
			/// <param name="order">Sorting order to be invoked.</param>
			/// <returns>The newly sorted array.</returns>
			public static ChCoord[] SortChCoords(ChCoord[] chCoords, SortChsOrder order)
			{
				// None returns the same array instance, not a copy, so the caller shares it.
				if (order == SortChsOrder.None)
					return chCoords;

				ChCoord[] newChCoords = new ChCoord[chCoords.Length];
				Array.Copy(chCoords, newChCoords, chCoords.Length);

				switch (order)
				{
					case SortChsOrder.ByRows:
						// Sorting by rows relies on ChCoord's own IComparable ordering.
						Array.Sort(newChCoords);
						break;
					case SortChsOrder.ByColumns:
						Array.Sort(newChCoords, new ChCoord.ByColumnComparer());
						break;
				}
				return newChCoords;
			}
			public static ChCoord[] SortChCoords(ChCoord[] chCoords, Dictionary<ChCoord, int> lookUpTable, out int[] indexes)
			{
				indexes = new int[chCoords.Length];
				int[] newIndexes = new int[chCoords.Length];

				for (int i = 0; i < chCoords.Length; i++)
				{
					indexes[i] = i;
					// Every coordinate must be a key in lookUpTable, or the indexer throws
					// KeyNotFoundException.
					newIndexes[i] = lookUpTable[chCoords[i]];
				}

				// Every array except the last is sorted against its own copy of the keys, and the
				// last one against the keys themselves. Here indexes is reordered by lookup
				// position, then chCoords is reordered in place together with newIndexes. The
				// caller's chCoords array is therefore changed, and the same reference is
				// returned.
				ManageArrays.Sort(newIndexes, indexes, chCoords);
				return chCoords;
			}

			public static ChCoord[] SortAndCombineChCoords(ChCoord[] chCoords1, ChCoord[] chCoords2, Dictionary<ChCoord, int> lookUpTable, out int[] indexes1, out int[] indexes2)
			{
				indexes1 = new int[chCoords1.Length];
				indexes2 = new int[chCoords2.Length];

				List<ChCoord> chs1 = chCoords1.ToList();
				List<ChCoord> chs2 = chCoords2.ToList();

				int[] newIndexes1 = new int[chCoords1.Length];
				int[] newIndexes2 = new int[chCoords2.Length];

				int index = 0;

				for (int i = 0; i < chCoords1.Length; i++)
				{
					// Each coordinate must be a key in lookUpTable, otherwise KeyNotFoundException
					// is thrown.
					newIndexes1[index++] = lookUpTable[chCoords1[i]];
				}
				index = 0;
				for (int i = 0; i < chCoords2.Length; i++)
				{
					newIndexes2[index++] = lookUpTable[chCoords2[i]];
				}

				// Compute the joined array of channel coordinates
				ChCoord[] jointChCoords = chCoords1.Concat(chCoords2).ToArray();
				int[] jointIndexes = newIndexes1.Concat(newIndexes2).ToArray();

				// Coordinates are sorted by their lookup-table positions. Afterwards each original
				// element records its slot in the joined array. Each joined entry takes the first
				// unassigned matching element, in chCoords1 first and then in chCoords2.
				Array.Sort(jointIndexes, jointChCoords);
				bool[] taken1 = new bool[chs1.Count];
				bool[] taken2 = new bool[chs2.Count];
				index = 0;
				for (int i = 0; i < jointChCoords.Length; i++)
				{
					int k = FindFree(chs1, taken1, jointChCoords[i]);
					if (k >= 0)
					{
						taken1[k] = true;
						indexes1[k] = index;
					}
					else
					{
						k = FindFree(chs2, taken2, jointChCoords[i]);
						if (k >= 0)
						{
							taken2[k] = true;
							indexes2[k] = index;
						}
					}

					index++;
				}

				return jointChCoords;

			}

			private static int FindFree(List<ChCoord> list, bool[] taken, ChCoord ch)
			{
				for (int k = 0; k < list.Count; k++)
				{
					if (!taken[k] && EqualityComparer<ChCoord>.Default.Equals(list[k], ch))
						return k;
				}
				return -1;
			}

			public static ChCoord[] GetLastChannelsCoords(ChCoord[] chCoordsList, int numberOfChCoords)
			{
				int dimension = chCoordsList.Length;

				// When the input is not longer than the count requested, the same array is
				// returned, not a copy.
				if (dimension <= numberOfChCoords)
					return chCoordsList;

				ChCoord[] lastChInputChCoords = new ChCoord[numberOfChCoords];
				for (int i = 0; i < numberOfChCoords; i++)
					lastChInputChCoords[i] = chCoordsList[chCoordsList.Length + i - numberOfChCoords];

				return lastChInputChCoords;
			}

			public static ChCoord[] SubtractChCoords(ChCoord[] minuendChCoords, ChCoord[] subtrahendChCoords)
			{
				// it searches for common elements between the two arrays and then it excludes them from the first one

				int found = 0;
				// constructs number of elements in a chCoords
				int counter = 0;
				// to be used as an array counter

				int[] remainingIndices = new int[minuendChCoords.Length];


				ChCoord[] newArray;

				for (int i = 0; i < minuendChCoords.Length; i++)
				{
					found = 0;

					for (int j = 0; j < subtrahendChCoords.Length; j++)
					{
						if (subtrahendChCoords[j] == minuendChCoords[i])
						{
							found = 1;
							break;

						}
					}
					if (found != 1)
						remainingIndices[counter++] = i;
				}

				newArray = new ChCoord[counter];

				for (int i = 0; i < counter; i++)
					newArray[i] = minuendChCoords[remainingIndices[i]];

				return newArray;
			}

			public static ChCoord[] SubtractChCoords(ChCoord[] minuendChCoords, ChCoord[] subtrahendChCoords, out ChCoord[] crossingChCoords)
			{
				// it searches for common elements between the two arrays and then it excludes them from the first one

				int counter = 0;
				// to be used as an array counter

				int[] remainingIndices = new int[minuendChCoords.Length];

				int sameElementsCounter = 0;
				int[] eqIndices = new int[minuendChCoords.Length];

				ChCoord[] newArray;

				for (int i = 0; i < minuendChCoords.Length; i++)
				{
					bool match = false;
					for (int j = 0; j < subtrahendChCoords.Length; j++)
					{
						// Matching here is by Row and Col. The overload above uses ==.
						if (subtrahendChCoords[j].Row == minuendChCoords[i].Row && subtrahendChCoords[j].Col == minuendChCoords[i].Col)
						{
							match = true;
							break;
						}
					}

					if (!match)
						remainingIndices[counter++] = i;
					else
						eqIndices[sameElementsCounter++] = i;
				}


				newArray = new ChCoord[counter];
				crossingChCoords = new ChCoord[sameElementsCounter];

				for (int i = 0; i < counter; i++)
					newArray[i] = minuendChCoords[remainingIndices[i]];
				for (int i = 0; i < sameElementsCounter; i++)
					crossingChCoords[i] = minuendChCoords[eqIndices[i]];

				return newArray;
			}

			/// <summary>
			/// Check two ChCoord array for their equality.
			/// </summary>
			/// <param name="firstChCoords">The first ChCoord array.</param>
			/// <param name="secondChCoords">The second ChCoord array</param>
			/// <returns>TRUE or FALSE in case the two passed arrays are equal.</returns>
			public static bool ChCoordsMatch(ChCoord[] firstChCoords, ChCoord[] secondChCoords)
			{
				// Except works by set, so duplicates and order are ignored. Arrays of equal length
				// with different duplicate counts, such as {a,a,b} and {a,b,b}, count as matching.
				if (firstChCoords == null || secondChCoords == null || !(firstChCoords.Length == secondChCoords.Length))
					return false; // guard clause that prevents performing of the following tests

				// if both arrays contain the same entries, then after subtracting them the first from the second, no element is expected to remain
				return firstChCoords.Except(secondChCoords).Count() == 0;
			}

			/// <summary>
			/// Checks if a set of ChCoord arrays are equal.
			/// </summary>
			/// <param name="chCoords">The array containing the arrays of ChCoord.</param>
			/// <returns>TRUE or FALSE is the ChCoord arrays are equals.</returns>
			public static bool ChCoordsMatch(ChCoord[][] chCoords)
			{
				// Only adjacent pairs are compared, so every array is checked against the next
				// one. A null or single-element outer array returns true.
				for (int i = 0; i < chCoords.Length - 1; i++)
				{
					bool flagMatch = ChCoordsMatch(chCoords[i], chCoords[i + 1]);

					if (!flagMatch)
						return false;
				}

				return true;
			}

			/// <summary>
			/// Produces the intersecting ChCoords of two ChCoord array.
			/// </summary>
			/// <param name="chCoords1">The first Channel Coordinates</param>
			/// <param name="chCoords2">The second Channel Coordinates</param>
			/// <returns>A ChCoord array.</returns>
			public static ChCoord[] ChCoordsIntersection(ChCoord[] chCoords1, ChCoord[] chCoords2)
			{
				if (chCoords1.Length == 0)
					return new ChCoord[0];
				if (chCoords2.Length == 0)
					return new ChCoord[0];

				int counter = 0;
				int[] commonIndices = new int[chCoords1.Length];

				// Search for the common chCoords.
				for (int i = 0; i < chCoords1.Length; i++)
				{
					for (int j = 0; j < chCoords2.Length; j++)
					{
						// Each element of chCoords1 is counted at most once, and its order is
						// kept. Any duplicates in chCoords1 stay.
						if (chCoords1[i] == chCoords2[j])
						{
							commonIndices[counter++] = i;
							break;
						}
					}
				}

				// Return the common chCoords.
				ChCoord[] newintersectingChCoord = new ChCoord[counter];
				for (int i = 0; i < newintersectingChCoord.Length; i++)
					newintersectingChCoord[i] = chCoords1[commonIndices[i]];

				return newintersectingChCoord;
			}

			/// <summary>
			/// Produces the union ChCoords of two ChCoord array.
			/// </summary>
			/// <param name="chCoords1">The first Channel Coordinates</param>
			/// <param name="chCoords2">The second Channel Coordinates</param>
			/// <returns>A ChCoord array.</returns>
			public static ChCoord[] ChCoordsUnion(ChCoord[] chCoords1, ChCoord[] chCoords2)
			{
				ArrayList al = new ArrayList();

				al.AddRange(chCoords1);
				for (int i = 0; i < chCoords2.Length; i++)
				{
					// Duplicates within chCoords2 are added only once, but duplicates already in
					// chCoords1 stay.
					if (al.Contains(chCoords2[i]))
						continue;

					al.Add(chCoords2[i]);
				}

				// sorting it
				al.Sort();

				ChCoord[] sortedArray = (ChCoord[])al.ToArray(typeof(ChCoord));
				return sortedArray;

			}

			/// <summary>
			/// Produces the ChCoords that adds the first to the second.
			/// </summary>
			/// <param name="originalChCoords">The first Channel Coordinates</param>
			/// <param name="addingChCoords">The second Channel Coordinates</param>
			/// <returns>A ChCoord array.</returns>
			public static ChCoord[] NewChCoords(ChCoord[] originalChCoords, ChCoord[] addingChCoords)
			{
				ArrayList al = new ArrayList();

				for (int i = 0; i < addingChCoords.Length; i++)
				{
					if (originalChCoords.Contains(addingChCoords[i]))
						continue;

					al.Add(addingChCoords[i]);
				}

				ChCoord[] sortedArray = (ChCoord[])al.ToArray(typeof(ChCoord));
				return sortedArray;
			}

			/// <summary>
			/// Checks if a ChCoord is contained within a ChCoord array.
			/// </summary>
			/// <param name="chCoords">The array of ChCoord</param>
			/// <param name="checkChCoord">The check ChCoord</param>
			/// <returns>TRUE or FALSE in case the ChCoords is contained.</returns>
			public static bool IsChCoordContained(ChCoord[] chCoords, ChCoord checkChCoord)
			{
				bool intersection = false;

				for (int i = 0; i < chCoords.Length; i++)
				{
					if (chCoords[i] == checkChCoord)
					{
						intersection = true;
						break;
					}
				}

				return intersection;
			}

			/// <summary>
			/// Retrieves the indices of certain ChCoord contained in a ChCoord array
			/// </summary>
			/// <param name="chCoord">The containing ChCoord.</param>
			/// <param name="chCoordToLocate">The ChCoord to be located.</param>
			/// <returns>An array of indexes.</returns>
			public static ushort[] GetIndexesWithin(ChCoord[] chCoord, ChCoord[] chCoordToLocate)
			{
				// construct a ushort array of the same size of the input ChCoord array to locate
				ushort[] u = new ushort[chCoordToLocate.Length];

				// here we want a list type instead of a simple array because it offers more low level tools
				List<ChCoord> chTemp = chCoord.ToList();

				// cycles the input ChCoord array to locate
				for (int i = 0; i < chCoordToLocate.Length; i++)
				{
					// A coordinate that is not found gives IndexOf of -1, which becomes 65535
					// after the cast. Any index above 65535 wraps.
					u[i] = (ushort)chTemp.IndexOf(chCoordToLocate[i]);
				}

				return u;
			}

			/// <summary>
			/// Retrieves a sub ChCoords array from within a ChCoords array.
			/// </summary>
			/// <param name="chCoord">The containing array.</param>
			/// <param name="indexes">The indexes of ChCoord to be retrieved.</param>
			/// <returns>The new ChCoord array.</returns>
			public static ChCoord[] GetChannels(ChCoord[] chCoord, ushort[] indexes)
			{
				ChCoord[] c = new ChCoord[indexes.Length];

				for (int i = 0; i < indexes.Length; i++)
					c[i] = chCoord[indexes[i]];

				return c;
			}

			/// <summary>
			/// Retrieves a sub ChCoords array from within a ChCoords array.
			/// </summary>
			/// <param name="chCoord">The containing array.</param>
			/// <param name="indexes">The indexes of ChCoord to be retrieved.</param>
			/// <returns>The new ChCoord array.</returns>
			public static ChCoord[] GetChannels(ChCoord[] chCoord, int[] indexes)
			{
				ChCoord[] c = new ChCoord[indexes.Length];

				for (int i = 0; i < indexes.Length; i++)
					c[i] = chCoord[indexes[i]];

				return c;
			}

			/// <summary>
			/// Composes a new label for a channel based on the channel labeling conventions menu option selected.
			/// </summary>
			/// <param name="channelLabelingConvention">The labeling convention to use.</param>        
			/// <param name="chCoord">The channel coordinates.</param>
			/// <returns>A new label for each channel.</returns>
			public static string GetChannelLabel(ChLabelingConventions channelLabelingConvention, ChCoord chCoord)
			{
				// ChCoord rows and columns are 1-based. The overload below takes 0-based values
				// and adds 1 back.
				return GetChannelLabel(channelLabelingConvention, chCoord.Row - 1, chCoord.Col - 1);
			}
			
			public static string GetChannelLabel(ChLabelingConventions channelLabelingConvention, int row, int column)
			{
				string newLabel;

				switch (channelLabelingConvention)
				{
					case ChLabelingConventions.Matrix:
						// Matrix convention identify the channel with the row number and the column number separated by a comma
						int value1 = row + 1;
						newLabel = value1.ToString() + "," + (column + 1).ToString();
						break;
					case ChLabelingConventions.MultiChannelSystems:
						// MCS convention identify the channels with the column number and the row number attached together 
						int value2 = column + 1;
						// The column and row numbers are joined with no separator. For example,
						// column 1 and row 12 give "112", which is the same as column 11 and row
						// 2.
						newLabel = value2.ToString() + (row + 1).ToString();
						break;
					default:
						newLabel = "";
						break;
				}
				return newLabel;
			}

			#region Clusters and ChCoords
			/// <summary>
			/// Updates and sorts the channel in the cluster array from the channel input array
			/// </summary>
			/// <param name="clusters">The cluster to be updated.</param>
			/// <param name="chCoords">The channels to be attached to the cluster.</param>
			/// <param name="sortChsOrder">Indicates the sorting method used to sort the cluster array.</param>
			/// <returns>The new cluster array.</returns>
			public static ChCoord[][] GroupChCoords(UserCluster[] clusters, ChCoord[] chCoords, SortChsOrder sortChsOrder)
			{
				List<ChCoord>[] grouped = new List<ChCoord>[clusters.Length];

				for (int a = 0; a < clusters.Length; a++)
				{
					grouped[a] = new List<ChCoord>();
				}

				for (int i = 0; i < chCoords.Length; i++)
				{
					for (int j = 0; j < clusters.Length; j++)
					{
						// A channel found in several clusters is added to each of them. Channels
						// outside every cluster are dropped.
						if (clusters[j].Chs.Contains(chCoords[i]))
							grouped[j].Add(chCoords[i]);
					}
				}
				ChCoord[][] retChCoords = new ChCoord[clusters.Length][];
				for (int a = 0; a < clusters.Length; a++)
				{
					retChCoords[a] = SortChCoords(grouped[a].ToArray(), sortChsOrder);
				}


				return retChCoords;
			}

			/// <summary>
			/// Updates and sorts the channel in the cluster array from the channel input array
			/// </summary>
			/// <param name="clusters">The cluster to be updated.</param>
			/// <param name="chCoords">The channels to be attached to the cluster.</param>
			/// <param name="sortChsOrder">Indicates the sorting method used to sort the cluster array.</param>
			/// <param name="takenClusters">The new cluster array that contains the clusters.</param>
			/// <param name="groupedChCoords">The channels sorted in a jagged array.</param>
			public static void GroupChCoords(UserCluster[] clusters, ChCoord[] chCoords, SortChsOrder sortChsOrder, out UserCluster[] takenClusters, out ChCoord[][] groupedChCoords)
			{
				// Initialize a jagged array of sorted channel coordinates using the input sorting strategy.
				ChCoord[][] retChCoords = GroupChCoords(clusters, chCoords, sortChsOrder);

				List<int> clustersTaken = new List<int>();
				// This list will host the indexes of taken clusters.
				for (int i = 0; i < retChCoords.Length; i++)
				{
					// Clusters left with no channels are removed, and the order of the clusters
					// that remain is kept.
					if (retChCoords[i].Length == 0)
						continue;

					clustersTaken.Add(i);
				}

				// Initializ a set of arrays containing the final grouping information.
				takenClusters = new UserCluster[clustersTaken.Count];
				groupedChCoords = new ChCoord[clustersTaken.Count][];

				for (int i = 0; i < clustersTaken.Count; i++)
				{
					takenClusters[i] = clusters[clustersTaken[i]];
					groupedChCoords[i] = retChCoords[clustersTaken[i]];
				}

			}
			#endregion Clusters And ChCoords

			/// <summary>
			/// Converts an array of channel coordinates to a more generic object.
			/// </summary>
			/// <param name="chCoords">The array of channel coordinates to convert.</param>
			/// <returns>The converted array.</returns>
			public static object[] ConvertToObjects(ChCoord[] chCoords)
			{
				return Array.ConvertAll(chCoords, delegate(ChCoord a) { return (object)a; });
			}

			/// <summary>
			/// Converts an array of generic objects back to channel coordinates.
			/// </summary>
			/// <param name="objs">The array of objects to convert.</param>
			/// <returns>The converted array of channel coordinates.</returns>
			public static ChCoord[] ConvertFromObjects(object[] objs)
			{
				return Array.ConvertAll(objs, delegate(object a) { return (ChCoord)a; });
			}
		}
		#endregion

		#endregion

		#region Generic ManagePointers
		public static class ManagePointers
		{
			public static unsafe void FreeHGlobal(short** ppShort, int nPShort)
			{
				try
				{
					if (ppShort != null)
					{
						for (int i = 0; i < nPShort; i++)
						{
							// Every inner pointer and the outer array must come from AllocHGlobal.
							// nPShort must not exceed the number of inner pointers.
							IntPtr temp = new IntPtr(*(ppShort + i));
							Marshal.FreeHGlobal(temp);
						}
						IntPtr ptr2 = new IntPtr(ppShort);
						Marshal.FreeHGlobal(ptr2);
					}
				}
				catch (Exception)
				{
					throw;
				}
			}
		}
		#endregion

		public static class Runtime
		{
			[DllImport("kernel32.dll")]
			public extern static IntPtr LoadLibrary(String dllToLoad);

			public static void ExtractAndLoadLibrary(byte[] dllData, string dllName, string extractionDir = null)
			{
				if (extractionDir == null)
				{
					// With no directory given, each call extracts into a new directory named by a
					// fresh GUID, so separate calls never share a path.
					extractionDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString());
				}

				if (!System.IO.Directory.Exists(extractionDir))
				{
					System.IO.Directory.CreateDirectory(extractionDir);
				}


				var path = System.IO.Path.Combine(extractionDir, dllName);
				try
				{
					// Create truncates any existing file at this path. A write failure is
					// swallowed so that a copy already present and locked by an earlier load can
					// still be loaded below.
					using (var dll = System.IO.File.Create(path))
						dll.Write(dllData, 0, dllData.Length);
				}
				catch
				{
					// probably being run multiple times in same directory and this one is already loaded/locked
				}

				// LoadLibrary returns IntPtr.Zero on failure. The library stays loaded for the
				// life of the process and is never freed here.
				if (LoadLibrary(path) == IntPtr.Zero)
					throw new System.DllNotFoundException("Missing " + dllName);
			}

		}
	}
}
