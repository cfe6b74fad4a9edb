using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
    /// Helper methods to combine arrays
    /// </summary>
    internal static class ArrayExtenstion
	{
        /// <summary>
        /// Combines 2 arrays into a single one
        /// </summary>
        /// <typeparam name="T">Item type</typeparam>
        /// <param name="first">First array</param>
        /// <param name="second">Second aray</param>
        /// <returns></returns>
        public static T[] Combine<T>(this T[] first, T[] second)
        {
            // A null input returns the other array itself, not a copy, so the caller may share it.
            if (first == null && second == null)
            {
                return null;
            }
            if (first == null)
            {
                return second;
            }
            if (second == null)
            {
                return first;
            }
            T[] results = new T[first.Length + second.Length];
            Array.Copy(first, 0, results, 0, first.Length);
            Array.Copy(second, 0, results, first.Length, second.Length);
            return results;
        }

        /// <summary>
        /// Combines multiple arrays into a single one
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="arrays"></param>
        /// <returns></returns>
		public static T[] Combine<T>(params T[][] arrays)
		{
			return Combine((IList<T[]>)arrays);
		}

        /// <summary>
        /// Combines multiple arrays into a single one
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="arrays"></param>
        /// <returns></returns>
		public static T[] Combine<T>(IList<T[]> arrays)
		{
			int total = 0;
			for (int i = 0; i < arrays.Count; i++)
			{
				T[] item = arrays[i];
                // Null entries are skipped in both passes; all-null or empty input gives an empty
                // array, not null.
                if (item != null)
			        total += item.Length;
			}
			T[] results = new T[total];
			int pos = 0;
			for (int i = 0; i < arrays.Count; i++)
			{
				T[] item = arrays[i];
                if (item != null)
                {
                    int l = item.Length;
					Array.Copy(item, 0, results, pos, l);
					pos += l;
				}
			}
			return results;
		}

        /// <summary>
        /// Get array part
        /// </summary>
        /// <typeparam name="T">Item type</typeparam>
        /// <param name="array"></param>
        /// <param name="offset">Part start index</param>
        /// <param name="count">Part length</param>
        /// <returns></returns>
        public static T[] Part<T>(this T[] array, int offset, int count)
        {
            ExceptionHelper.ThrowIfNull(array, "array");
            // ArraySegment checks offset and count against the array bounds and throws when they
            // fall outside.
            return new ArraySegment<T>(array, offset, count).Part();
        }

        /// <summary>
        /// Get array segment part
        /// </summary>
        /// <typeparam name="T">Item type</typeparam>
        /// <param name="segment"></param>
        /// <returns></returns>
        public static T[] Part<T>(this ArraySegment<T> segment)
        {
            // A default segment has a null Array, so Array.Copy throws for it.
            T[] results = new T[segment.Count];
            Array.Copy(segment.Array, segment.Offset, results, 0, segment.Count);
            return results;
        }
	}
}
