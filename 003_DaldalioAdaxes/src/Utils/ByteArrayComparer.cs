using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Serves as an immutable base class for array comparers
	/// and gives the possibility to get pre-created common implementations.
	/// </summary>
	public abstract class ByteArrayComparer : EqualityComparer<byte[]>, IComparer<byte[]>, System.Collections.IComparer
	{
		// Hash code returned for a null array.
		private const int hashOfNull = -1451705555;

		// Provides the pre-created instance of a default-implemented comparer.
		private static readonly ByteArrayComparer defaultOne = new DefaultByteArrayComparer();
		// Provides the pre-created instance of a strictly-implemented comparer with stopping on null values.
		private static readonly ByteArrayComparer nullRejecting = new NullRejectingByteArrayComparer();

		#region IComparer Members
		/// <summary>
		/// Returns a value indicating the relation between the specified byte arrays.
		/// </summary>
		/// <param name="x">
		/// The first byte array.
		/// </param>
		/// <param name="y">
		/// The second byte array.
		/// </param>
		/// <returns>
		/// The value that follows the rules for <see cref="IComparer{object}.Compare"/>.
		/// </returns>
		public abstract int Compare(byte[] x, byte[] y);

		/// <summary>
		/// Returns a value indicating the relation between the specified byte arrays.
		/// </summary>
		/// <param name="x">
		/// The first byte array.
		/// </param>
		/// <param name="y">
		/// The second byte array.
		/// </param>
		/// <returns>
		/// The value that follows the rules for <see cref="System.Collections.IComparer.Compare"/>.
		/// </returns>
		public int Compare(object x, object y)
		{
			// Only when both arguments are byte arrays is the byte-wise order used; any other mix,
			// including one null, goes to the default object comparer.
			byte[] x0 = x as byte[];
			if (x0 != null)
			{
				byte[] y0 = y as byte[];
				if (y0 != null)
				{
					return Compare(x0, y0);
				}
			}

			// Mixed or non-array arguments fall back here, which can throw if neither argument
			// implements IComparable.
			return Comparer<object>.Default.Compare(x, y);
		}
		#endregion IComparer Members

		/// <summary>
		/// Creates the default implementation of byte arrays comparer.
		/// </summary>
		/// <remarks>
		/// The default implementation treat <see langword="null"/> values as minimal ones.
		/// </remarks>
		/// <value>
		/// Pre-created typed earlier object.
		/// </value>
		public static ByteArrayComparer Default
		{
			get
			{
				return defaultOne;
			}
		}

		/// <summary>
		/// Creates the strict implementation of byte arrays comparer.
		/// </summary>
		/// <remarks>
		/// The strict implementation throws <see cref="ArgumentNullException"/>
		/// when values are <see langword="null"/>.
		/// </remarks>
		/// <value>
		/// Pre-created typed earlier object.
		/// </value>
		public static ByteArrayComparer NullRejecting
		{
			get
			{
				return nullRejecting;
			}
		}

		/// <summary>
		/// Compares the 2 non-<see langword="null"/> value arrays.
		/// </summary>
		/// <param name="x">
		/// A first byte array to compare.
		/// </param>
		/// <param name="y">
		/// A second byte array to compare.
		/// </param>
		/// <returns>
		/// The value that follows the rules for <see cref="IComparer{object}.Compare"/>.
		/// </returns>
		private static int CompareImpl(byte[] x, byte[] y)
		{
			// Order is lexicographic by unsigned byte value, with a shorter prefix sorting first:
			// {1,2} < {1,2,0} < {1,3}.
			int xLength = x.Length;
			int yLength = y.Length;
			int i = 0;
			int j = 0;
			// The loop runs only up to the shorter length, so the remaining lengths decide ties
			// below.
			for (; i < xLength && j < yLength; i++, j++)
			{
				if (x[i] < y[j])
				{
					return -1;
				}
				else if (x[i] > y[j])
				{
					return 1;
				}
			}

			// +1: On the left the sequences are equal on all the length of the smaller one.
			// -1: On the left the sequences are equal on all the length of the right one.
			if (i != xLength)
			{
				Debug.Assert(j == yLength);
				return +1;
			}
			else if (j != yLength)
			{
				Debug.Assert(i == xLength);
				return -1;
			}
			else
			{
				Debug.Assert(i == xLength && j == yLength);
				return 0;
			}
		}

		/// <summary>
		/// Represents the default implementation of byte arrays comparer
		/// that treats <see langword="null"/> values as minimal ones.
		/// </summary>
		private class DefaultByteArrayComparer : ByteArrayComparer
		{
			#region EqualityComparer<byte[]> Members
			/// <summary>
			/// Compares the specified byte arrays.
			/// </summary>
			/// <param name="x">
			/// A first value to compare.
			/// If <see langword="null"/> value is specified it is treated as minimal.
			/// </param>
			/// <param name="y">
			/// A second value to compare.
			/// If <see langword="null"/> value is specified it is treated as minimal.
			/// </param>
			/// <returns>
			/// The value that follows the rules for <see cref="IComparer{byte[]}.Compare"/>.
			/// </returns>
			public override int Compare(byte[] x, byte[] y)
			{
				// Reference equality also covers both arguments being null, which must equal zero
				// before the single-null checks below.
				if (x == y)
				{
					// Both > null: Arrays are equal, could be pointing to the same array.
					return 0;
				}
				if (x == null)
				{
					// x < y: We consider null as a minimal element.
					// No reverse comparison.
					return -1;
				}
				if (y == null)
				{
					// x > y: We consider null as a minimal element.
					// No reverse comparison.
					return 1;
				}

				return CompareImpl(x, y);
			}

			/// <summary>
			/// Determines whether the specified <see cref="System.Byte"/> arrays are equal.
			/// </summary>
			/// <param name="x">
			/// A first value to compare.
			/// </param>
			/// <param name="y">
			/// A second value to compare.
			/// </param>
			/// <returns>
			/// <see langword="true"/> if all the bytes in the first array
			/// are the same as the second ones, otherwise <see langword="false"/>.
			/// </returns>
			public override bool Equals(byte[] x, byte[] y)
			{
				// Same reference, or both null, counts as equal without looking at the bytes.
				if (x == y)
				{
					// Both > null: Arrays are equal, could be pointing to the same array.
					return true;
				}

				if (x == null || y == null)
				{
					// -1: x < y: We consider null as a minimal element.
					// +1: x > y: We consider null as a minimal element.
					return false;
				}

				// The length check must come first, because the byte-wise comparison alone treats
				// a prefix as merely smaller, not unequal.
				if (x.Length != y.Length)
				{
					return false;
				}

				return CompareImpl(x, y) == 0;
			}

			/// <summary>
			/// Returns the hash code for the specified object.
			/// </summary>
			/// <param name="obj">
			/// The object for which to get a hash code.
			/// </param>
			/// <returns>
			/// If the byte array is <see langword="null"/>, the hash code for null reference.
			/// otherwise, hash code for the <see cref="System.Byte"/> array.
			/// </returns>
			public override int GetHashCode(byte[] obj)
			{
				// Null maps to a fixed constant so that null keys can still be hashed consistently
				// with Equals, where two nulls are equal.
				if (obj == null)
				{
					return hashOfNull;
				}
				// The hash depends only on the contents, matching Equals, which compares bytes
				// rather than references.
				var hash = Fnv32.GetHash(obj);
				return hash;
			}
			#endregion EqualityComparer<byte[]> Members
		}

		/// <summary>
		/// Represents the implementation of byte arrays comparer
		/// that throws an exception if <see langword="null"/> values is specified.
		/// </summary>
		private class NullRejectingByteArrayComparer : ByteArrayComparer
		{
			#region EqualityComparer<byte[]> Members
			/// <summary>
			/// Compares the specified byte arrays.
			/// </summary>
			/// <param name="x">
			/// A first value to compare.
			/// </param>
			/// <param name="y">
			/// A second value to compare.
			/// </param>
			/// <returns>
			/// The value that follows the rules for <see cref="IComparer{byte[]}.Compare"/>.
			/// </returns>
			/// <exception cref="ArgumentNullException">
			/// Any of <paramref name="x"/> or <paramref name="y"/> values is <see langword="null"/>.
			/// </exception>
			public override int Compare(byte[] x, byte[] y)
			{
				// The null checks run before the reference check, so two nulls still throw instead
				// of comparing as equal.
				if (x == null)
				{
					throw new ArgumentNullException("x");
				}
				if (y == null)
				{
					throw new ArgumentNullException("y");
				}

				if (x == y)
				{
					return 0;
				}

				return CompareImpl(x, y);
			}

			/// <summary>
			/// Determines whether the specified <see cref="System.Byte"/> arrays are equal.
			/// </summary>
			/// <param name="x">
			/// A first value to compare.
			/// </param>
			/// <param name="y">
			/// A second value to compare.
			/// </param>
			/// <returns>
			/// <see langword="true"/> if all the bytes in the first array
			/// are the same as the second ones, otherwise <see langword="false"/>.
			/// </returns>
			/// <exception cref="ArgumentNullException">
			/// Any of <paramref name="x"/> or <paramref name="y"/> values is <see langword="null"/>.
			/// </exception>
			public override bool Equals(byte[] x, byte[] y)
			{
				// Nulls throw here as well, even when both arguments are null.
				if (x == null)
				{
					throw new ArgumentNullException("x");
				}
				if (y == null)
				{
					throw new ArgumentNullException("y");
				}

				if (x == y)
				{
					return true;
				}

				// Without this length check a prefix would be treated as equal only when the
				// lengths already match; mismatched lengths return false here.
				if (x.Length != y.Length)
				{
					return false;
				}

				return CompareImpl(x, y) == 0;
			}

			/// <summary>
			/// Returns the hash code for the specified object.
			/// </summary>
			/// <param name="obj">
			/// The object for which to get a hash code.
			/// </param>
			/// <returns>
			/// Hash code for the <see cref="System.Byte"/> array.
			/// </returns>
			/// <exception cref="ArgumentNullException">
			/// <paramref name="obj"/> is <see langword="null"/>.
			/// </exception>
			public override int GetHashCode(byte[] obj)
			{
				if (obj == null)
				{
					throw new ArgumentNullException("obj");
				}

				var hash = Fnv32.GetHash(obj);
				return hash;
			}
			#endregion EqualityComparer<byte[]> Members
		}
	}
}
