/*
 * Lazily yields every ordering of an array, n! arrays in all, using the iterative Heap's
 * algorithm; each yielded array is a fresh copy, so callers may keep it.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils
{
	public static class PermutationsGenerator
	{
		public static IEnumerable<T[]> GeneratePermutations<T>(T[] array)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			
			int arrayLength = array.Length;
			if (arrayLength <= 1)
			{
				// For a length of zero or one, the input array itself is yielded, not a copy.
				yield return array;
				yield break;
			}
			
			int[] indexes = new int[arrayLength];
			for (int i = 0; i < arrayLength; i++)
			{
				indexes[i] = 0;
			}

			T[] tempArray = new T[arrayLength];
			Array.Copy(array, tempArray, arrayLength);
			yield return tempArray;
			
			// A second working copy is made because the first copy was already handed to the
			// caller and must not be changed by the swaps.
			tempArray = new T[arrayLength];
			Array.Copy(array, tempArray, arrayLength);
			for (int i = 1; i < arrayLength;)
			{
				if (indexes[i] < i)
				{
					// When i is odd, the item is swapped with position indexes[i]; when i is even,
					// it is swapped with position 0. For abc, the first swap at i=1 gives bac, and
					// then i=2 gives cab.
					int j = ((i % 2) == 1) ? indexes[i] : 0;
					SwapItems(tempArray, i, j);
					T[] result = new T[arrayLength];
					Array.Copy(tempArray, result, arrayLength);
					
					yield return result;

					++indexes[i];
					i = 1;
				}
				else
				{
					indexes[i++] = 0;
				}
			}
		}

		private static void SwapItems<T>(IList<T> array, int firstIndex, int secondIndex)
		{
			if (firstIndex < 0 || firstIndex >= array.Count)
			{
				throw new ArgumentOutOfRangeException("firstIndex");
			}
			if (secondIndex < 0 || secondIndex >= array.Count)
			{
				throw new ArgumentOutOfRangeException("secondIndex");
			}
			
			T swappedItem = array[firstIndex];
			array[firstIndex] = array[secondIndex];
			array[secondIndex] = swappedItem;
		}
	}
}
