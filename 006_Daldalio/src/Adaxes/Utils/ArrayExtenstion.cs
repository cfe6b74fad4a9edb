/*
 * Array helpers that join several arrays into one and copy out a slice.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils {
    internal static class ArrayExtenstion {
        /// <summary>
        /// When one side is null, the other array itself is returned, not a copy, and two nulls
        /// give null. Otherwise [1, 2] and [3] give a new array [1, 2, 3].
        /// </summary>
        public static T[] Combine<T>(this T[] first, T[] second) {
            if (first == null && second == null) {
                return null;
            }
            if (first == null) {
                return second;
            }
            if (second == null) {
                return first;
            }

            T[] result = new T[first.Length + second.Length];
            Array.Copy(first, 0, result, 0, first.Length);
            Array.Copy(second, 0, result, first.Length, second.Length);
            return result;
        }

        /// <summary>
        /// A T[][] is an IList&lt;T[]&gt;, so the params form hands its array straight to the list
        /// overload.
        /// </summary>
        public static T[] Combine<T>(params T[][] arrays) {
            return Combine<T>((IList<T[]>)arrays);
        }

        /// <summary>
        /// Works in two passes: it sums the lengths, then copies each array at the running offset.
        /// Null entries are skipped and the result is never null, so an empty list gives an empty
        /// array.
        /// </summary>
        public static T[] Combine<T>(IList<T[]> arrays)
        {
            Int32 resultLength = 0;
            for (Int32 i = 0; i < arrays.Count; i++) {
                T[] array = arrays[i];
                if (array != null) {
                    resultLength += array.Length;
                }
            }
            T[] result = new T[resultLength];
            Int32 offset = 0;
            for (Int32 i = 0; i < arrays.Count; i++) {
                T[] array = arrays[i];
                if (array != null) {
                    Int32 length = array.Length;
                    Array.Copy(array, 0, result, offset, length);
                    offset += length;
                }
            }
            return result;
        }

        /// <summary>
        /// ArraySegment checks offset and count against the array, so values out of range throw
        /// before anything is copied. For example, [10, 20, 30, 40] with offset 1 and count 2 gives
        /// [20, 30].
        /// </summary>
        public static T[] Part<T>(this T[] array, Int32 offset, Int32 count) {
            ExceptionHelper.ThrowIfNull(array, "array");
            return new ArraySegment<T>(array, offset, count).Part();
        }

        /// <summary>
        /// Always returns a new array, even when the segment covers the whole source.
        /// </summary>
        public static T[] Part<T>(this ArraySegment<T> segment) {
            T[] part = new T[segment.Count];
            Array.Copy(segment.Array, segment.Offset, part, 0, segment.Count);
            return part;
        }
    }
}
