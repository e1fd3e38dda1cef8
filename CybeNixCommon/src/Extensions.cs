/*
 * Extension methods for the common library: null-or-empty and membership checks on arrays, lists
 * and strings; binary-search lookups on sorted arrays and lists that map a missing value to a
 * neighbouring index; an in-place quicksort for arrays that runs large ranges in parallel; enum
 * description and listing helpers; bounding rectangles over channel coordinates and rectangles;
 * and reflection helpers that find and instantiate subclasses. Both sort entry points share one
 * Partition step, and the parallel sort hands ranges below a size limit to the sequential
 * recursion. The search helpers need input sorted ascending, as Array.BinarySearch and
 * List.BinarySearch give undefined results otherwise.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using CybeNix.Common;

namespace CybeNix.Common
{
    #region Array/List/String Extensions

    public static class ArrayExtensions
    {
        public static bool IsNullOrEmpty<T>(this T[] array)
        {
            if (array == null) return true;
            return array.Length == 0;
        }

        /// <summary>
        /// Returns true at the first null element. A value-type T never yields true.
        /// </summary>
        public static bool IsAnyNull<T>(this T[] array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == null) return true;
            }
            return false;
        }

        public static int OnSortedIndexOf<T>(this T[] array, T value)
            where T : IComparable<T>
        {
            return Array.BinarySearch<T>(array, value);
        }

        /// <summary>
        /// An exact match returns its own index. Otherwise this returns the index of the last
        /// element smaller than value, e.g. [1,3,5] with 4 gives ~(-3) - 1 = 1, and -1 when every
        /// element is larger.
        /// </summary>
        public static int OnSortedIndexOfLastBelow<T>(this T[] array, T value)
            where T : IComparable<T>
        {
            int index = Array.BinarySearch<T>(array, value);
            if (index >= 0)
                return index;
            return ~index - 1;
        }

        public static int OnSortedIndexOfFirstAbove<T>(this T[] array, T value)
            where T : IComparable<T>
        {
            // With duplicates, BinarySearch may land on any of the equal elements, so the
            // exact-match index is not necessarily the first or last of them.
            int index = Array.BinarySearch<T>(array, value);
            if (index < 0)
                index = ~index;
            // A negative search result is complemented to the insertion point. For [1,3,5], a
            // value of 4 gives 2 and a value of 6 gives 3, which is past the end and so becomes
            // -1.
            if (index >= array.Length)
                return -1;
            return index;
        }

        public static bool ContainsAny<T>(this T[] array, T[] values)
              where T : IEqualityComparer<T>
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (array.Contains(values[i])) return true;
            }
            return false;
        }
    }

    public static class ListExtensions
    {
        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            if (list == null) return true;
            return list.Count == 0;
        }

        //==================================================================================
        public static int IndexOfLastBelow<T>(this List<T> list, T value)
                      where T : IComparable<T>
        {
            // Same logic as the array version, but it uses List.BinarySearch with the default
            // comparer.
            int index = list.BinarySearch(value);
            if (index >= 0)
                return index;
            return ~index - 1;
        }

        public static int IndexOfFirstAbove<T>(this List<T> list, T value)
            where T : IComparable<T>
        {
            int index = list.BinarySearch(value);
            if (index < 0)
                index = ~index;
            if (index >= list.Count)
                return -1;
            return index;
        }

        /// <summary>
        /// Sorts the whole array in place. An empty array gives hi = -1, so no range is sorted.
        /// </summary>
        public static void SortParallel<T>(this T[] arr)
              where T: IComparable<T>
        {
            SortParallel(arr, 0, arr.Length - 1);
        }

        public static void Sort<T>(this T[] arr)
            where T : IComparable<T>
        {
            Sort(arr, 0, arr.Length - 1);
        }

        static void SortParallel<T>(T[] a, int lo, int hi)
            where T: IComparable<T>
        {
            if (lo < hi)
            {
                // Ranges shorter than 2048 elements are sorted sequentially, because small ranges
                // gain nothing from running as tasks.
                if (hi - lo < 2048)
                {
                    Sort(a, lo, hi);
                    return;
                }

                var p = Partition(a, lo, hi);

                // After partitioning, the two ranges exclude the pivot at p and do not overlap, so
                // each task writes only its own slice of the array. Parallel.Invoke returns only
                // when both halves are done.
                System.Threading.Tasks.Parallel.Invoke
                (
                    () => SortParallel(a, lo, p - 1),
                    () => SortParallel(a, p + 1, hi)
                );
            }
        }

        /// <summary>
        /// Recursive quicksort over the inclusive range lo..hi. A range of one element, or an empty
        /// range, ends the recursion.
        /// </summary>
        static void Sort<T>(T[] a, int lo, int hi)
            where T : IComparable<T>
        {
            if (hi > lo)
            {
                int p = Partition(a, lo, hi);
                Sort(a, lo, p - 1);
                Sort(a, p + 1, hi);
            }
        }
        
        static void Swap<T>(T[] a, int i, int j)
        {    
            var temp = a[i];
            a[i] = a[j];
            a[j] = temp;
        }

        static int Partition<T>(T[] a, int lo, int hi)
            where T : IComparable<T>
        {
            // The middle element is the pivot. It is parked at lo so the scan below can start at
            // lo + 1.
            int pivotIndex = (hi + lo) / 2;
            T pivot = a[pivotIndex];
            Swap(a, lo, pivotIndex);
            int i = lo;

            // Elements smaller than the pivot are moved into lo+1..i. Equal and larger elements
            // stay to the right of i.
            for (int j = lo + 1; j <= hi; j++)
            {
                if (a[j].CompareTo(pivot) < 0)
                {
                    i = i + 1;
                    Swap(a, j, i);
                }
            }
            // This moves the pivot to its final place. Example: [5,1,4,2,3] with pivot 4 becomes
            // [4,1,2,3,5] after the scan, then [3,1,2,4,5], and the method returns 3.
            Swap(a, lo, i);
            
            return i;
        }
        //==================================================================================

        public static bool AreCollectionsEqual(this ICollection current, ICollection other)
        {
            // The same reference, or two nulls, counts as equal. Order matters, because elements
            // are compared pairwise in enumeration order.
            if (ReferenceEquals(current, other)) return true;
            if (current == null || other == null) return false;
            if (current.Count != other.Count) return false;

            IEnumerator first = current.GetEnumerator();
            IEnumerator second = other.GetEnumerator();
            while (first.MoveNext())
            {
                if (!second.MoveNext()) break;
                // The static Equals treats two nulls as equal and calls the element's own Equals
                // otherwise.
                if (!Equals(first.Current, second.Current)) return false;
            }
            return true;
        }
    }

    public static class StringExtensions
    {
        public static bool ContainsAny(this string source, char[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (source.Contains(values[i])) return true;
            }
            return false;
        }

        public static string PadRightWithTabs(this string source, int minWidth, int tabLength = 8)
        {
            // Pads with tab characters rather than spaces, assuming tab stops every tabLength
            // columns. A string already at minWidth is returned unchanged.
            if (source.Length >= minWidth) return source;

            // This is the column that the first tab reaches. Example: length 5 and tabLength 8
            // give 8.
            int newLength = (source.Length / tabLength + 1) * tabLength;
            if (newLength >= minWidth)
                return source + "\t";

            // diff counts the extra tabs still needed past that first stop, and PadRight adds diff
            // + 1 tabs in total. Example: length 5 and minWidth 20 give ceil(12 / 8) = 2, so 3
            // tabs and column 24.
            int diff = (int)System.Math.Ceiling((double)(minWidth - newLength) / tabLength);
            return source + "".PadRight(diff + 1, '\t');
        }
    }
    #endregion

    #region Enum Extensions

    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            if (value == null) throw new ArgumentNullException("value");

            // The enum name is used to look up its field. A combined flags value, or a value
            // without a name, has no matching field, so its ToString text is returned instead.
            string description = value.ToString();
            FieldInfo field = value.GetType().GetField(description);
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            if (attribute != null)
                description = attribute.Description;
            return description;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static IList EnumToExtendedList<TNumericValue>(this Type type, params object[] excluded)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (!type.IsEnum) throw new ArgumentException("Argument must be Enum", "type");

            var list = new ArrayList();
            var enumValues = Enum.GetValues(type);
            foreach (Enum field in enumValues)
            {
                // excluded holds boxed objects compared with Equals. A boxed enum matches only a
                // value of the same enum type, not a bare number.
                if (excluded == null || !excluded.Contains(field))
                {
                    // Each entry is a Tuple of the enum value, its numeric value converted to
                    // TNumericValue with invariant culture, and its description text.
                    list.Add(new Tuple<Enum, TNumericValue, string>(
                        field,
                        (TNumericValue)Convert.ChangeType(field, typeof(TNumericValue), CultureInfo.InvariantCulture),
                        GetDescription(field)
                        ));
                }
            }
            return list;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static IList EnumToExtendedList<TNumericValue>(this Type type, Func<Enum, string> description, params object[] excluded)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (!type.IsEnum) throw new ArgumentException("Argument must be Enum", "type");

            var list = new ArrayList();
            var enumValues = Enum.GetValues(type);
            foreach (Enum field in enumValues)
            {
                if (excluded == null || !excluded.Contains(field))
                {
                    // Same as the overload above, except that the caller's delegate supplies the
                    // text instead of the Description attribute.
                    list.Add(new Tuple<Enum, TNumericValue, string>(
                        field,
                        (TNumericValue)Convert.ChangeType(field, typeof(TNumericValue), CultureInfo.InvariantCulture),
                        description(field)
                        ));
                }
            }
            return list;
        }

        /// <summary>
        /// Checks if recMode has raw recording
        /// </summary>
        /// <param name="recType"></param>
        /// <returns></returns>
        public static bool HasRawStream(this RecMode recType)
        {
            // Bitwise test of the Raw flag, so it also holds for combined modes that include Raw.
            return (recType & RecMode.Raw) != 0; 
        }

        /// <summary>
        /// Checks if recMode has spike recording
        /// </summary>
        /// <param name="recType"></param>
        /// <returns></returns>
        public static bool HasSpikeStream(this RecMode recType)
        { 
            return (recType & RecMode.Spk) != 0; 
        }
    }

    #endregion

    #region Core Struct Extensions

    public static class ChCoordExtension 
    {
	    public static MeaRectangle SurroundingRect(this ChCoord[] chs)
	    {
            // An empty array returns MeaRectangle.Empty, because Min and Max would throw on an
            // empty sequence.
            if (chs.Length == 0) return MeaRectangle.Empty;

		    int minRow = chs.Min(a => a.Row);
		    int minCol = chs.Min(a => a.Col);
		    int maxRow = chs.Max(a => a.Row);
		    int maxCol = chs.Max(a => a.Col);		

		    // Width and height count both end positions. Example: rows 2..5 and columns 3..4 give
		    // column 3, row 2, width 2, height 4.
		    return new MeaRectangle(minCol, minRow, maxCol - minCol + 1, maxRow - minRow + 1); 
	    }
    }

    public static class MeaRectangleExtension
    {
        public static MeaRectangle SurroundingRect(this MeaRectangle[] rects)
        {
            if (rects.Length == 0) return MeaRectangle.Empty;

            int minCol = rects.Min(a => a.LeftCol);
            int minRow = rects.Min(a => a.TopRow);
            int maxCol = rects.Max(a => a.RightCol);
            int maxRow = rects.Max(a => a.BottomRow);

            // RightCol and BottomRow are taken as the last covered column and row, which is why 1
            // is added to the spans.
            return new MeaRectangle(minCol, minRow, maxCol - minCol + 1, maxRow - minRow + 1);
        }

        public static bool IsSurrounding(this MeaRectangle _meaRect, MeaRectangle meaRect)
        {
            if (_meaRect.IsEmpty) return false;
            // The loop reaches meaRect.TopRow only if this rectangle starts at or above it. If it
            // starts lower, nothing runs and the method returns false. The remaining edges are
            // checked once, on that row.
            for (int meaRow = _meaRect.TopRow; meaRow <= meaRect.TopRow; meaRow++)
            {
                if (meaRow == meaRect.TopRow)
                {
                    if (_meaRect.LeftCol <= meaRect.LeftCol)
                        if (_meaRect.BottomRow >= meaRect.BottomRow)
                            if (_meaRect.RightCol >= meaRect.RightCol)
                                return true;
                    return false;
                }
            }
            return false;
        }

        public static bool IsComprisedIn(this MeaRectangle _meaRect, MeaRectangle meaRect)
        {
            // True when meaRect contains this rectangle, with the receiver and argument of
            // IsSurrounding swapped.
            return meaRect.IsSurrounding(_meaRect);
        }
    }

    #endregion

    #region Reflection Extensions

    public static class TypeExtension
    {
        /// <summary>
        /// Returns inheritors of a certain type from the type assembly.
        /// Note: A factory class may be more elegent and dynamic solution.
        /// </summary>
        /// <param name="t">Type from which inheritors are searched.</param>
        /// <param name="constructorArgs">Arguments to initilize objects as in an array.</param>
        /// <returns></returns>
        public static IEnumerable GetInstancesOfInheritors(this Type t, params object[] constructorArgs)
        {
            var instances = new ArrayList();
            // Only t's own assembly is scanned. The chain check starts at each candidate itself,
            // so a concrete t is included as well.
            var typesOfCollector = Assembly.GetAssembly(t).GetTypes().Where(a => a.IsClass && !a.IsAbstract && t.IsSubclassOfRawGeneric(a));
            foreach (var type in typesOfCollector)
            {
                // Each match is built with the same arguments. A type with no matching constructor
                // makes Activator throw, which aborts the whole search.
                instances.Add(Activator.CreateInstance(type, constructorArgs));
            }
            return instances;
        }

        /// <summary>
        /// Helper to find out base class in complex generic type usage.
        /// Extension Method:
        /// Check if a certain class has the same base class of reffered class.
        /// Example: result = generic::ControllerPlugin.IsSubclassOfRawGeneric(type::ControllerPlugin<Plugin.McRackModel>)
        /// </summary>
        /// <param name="generic"></param>
        /// <param name="toCheck"></param>
        /// <returns></returns>
        public static bool IsSubclassOfRawGeneric(this Type generic, Type toCheck)
        {
            // The walk starts at toCheck itself and stops before object, so typeof(object) never
            // matches.
            while (toCheck != null && toCheck != typeof(object))
            {
                // Generic types are reduced to their open definition, so passing typeof(Foo<>)
                // matches Foo<int> and any class derived from it.
                var cur = toCheck.IsGenericType
                    ? toCheck.GetGenericTypeDefinition()
                    : toCheck;
                if (generic == cur) return true;
                toCheck = toCheck.BaseType;
            }
            return false;
        }        
    }
    #endregion
}
