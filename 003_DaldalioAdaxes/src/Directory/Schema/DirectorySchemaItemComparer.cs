using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Implements the <see cref="IEqualityComparer{T}"/> and <see cref="IComparer{T}"/> interfaces for directory schema items
	/// </summary>
	/// <typeparam name="T">The directory schema item type.</typeparam>
	public class DirectorySchemaItemComparer<T> : IEqualityComparer<T>, IComparer<T>
		where T: DirectorySchemaItem
	{
		/// <summary>
		/// Determines whether an instances of <typeparamref name="T"/> is equal to another.
		/// </summary>
		/// <param name="x">The first <typeparamref name="T"/> to compare.</param>
		/// <param name="y">The second <typeparamref name="T"/> to compare.</param>
		/// <returns>
		/// <see langword="true"/> if the specified instances are equal; otherwise, <see langword="false"/>.
		/// </returns>
		public bool Equals(T x, T y)
		{
			// Equality, hashing and ordering use only Oid, compared ordinally and
			// case-sensitively. Name and Forests are ignored, so items with the same Oid count as
			// equal.
			if (object.ReferenceEquals(x, y)) return true;
			if (x == null || y == null) return false;

			return StringComparer.Ordinal.Equals(x.Oid, y.Oid);
		}

		/// <summary>
		/// Returns a hash code for this instance of <typeparamref name="T"/>.
		/// </summary>
		/// <param name="obj">The <typeparamref name="T"/> for which a hash code is to be returned.</param>
		/// <returns>
		/// A hash code for the specified object.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">The type of <paramref name="obj" /> is a reference type and <paramref name="obj" /> is <see langword="null" />.</exception>
		public int GetHashCode(T obj)
		{
			// Unlike Equals, this rejects null.
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			return StringComparer.Ordinal.GetHashCode(obj.Oid);
		}

		/// <summary>
		/// Compares the specified instances of <typeparamref name="T"/>.
		/// </summary>
		/// <param name="x">The first <typeparamref name="T"/>.</param>
		/// <param name="y">The second <typeparamref name="T"/>.</param>
		/// <returns>A 32-bit signed integer that indicates the relative order of <paramref name="x"/> and <paramref name="y"/>.</returns>
		public int Compare(T x, T y)
		{
			if (object.ReferenceEquals(x, y)) return 0;
			// Nulls sort before any item.
			if (x == null) return -1;
			if (y == null) return 1;

			return StringComparer.Ordinal.Compare(x.Oid, y.Oid);
		}
	}
}
