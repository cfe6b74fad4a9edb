using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Provides default implementation for <see cref="IEqualityComparer{T}"/> and <see cref="IComparer{T}"/> for <see cref="DirectorySchemaItemRef"/> type.
	/// </summary>
	public class DirectorySchemaItemRefComparer : IComparer<DirectorySchemaItemRef>, IEqualityComparer<DirectorySchemaItemRef>
	{
		/// <summary>
		/// Gets an instance of <see cref="DirectorySchemaItemRefComparer"/>.
		/// </summary>
		public static readonly DirectorySchemaItemRefComparer Default =
			new DirectorySchemaItemRefComparer(ignoreForests: false);

		/// <summary>
		/// Gets an instance of <see cref="DirectorySchemaItemRefComparer"/> that ignores the forests.
		/// </summary>
		public static readonly DirectorySchemaItemRefComparer NoForests =
			new DirectorySchemaItemRefComparer(ignoreForests: true);


		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItemRefComparer"/> class.
		/// </summary>
		public DirectorySchemaItemRefComparer(bool ignoreForests)
		{
			this.ignoreForests = ignoreForests;
		}


		/// <summary>
		/// Compares the specified instances of <see cref="DirectorySchemaItemRef"/>.
		/// </summary>
		/// <param name="x">The first <see cref="DirectorySchemaItemRef"/>.</param>
		/// <param name="y">The second <see cref="DirectorySchemaItemRef"/>.</param>
		/// <returns>A 32-bit signed integer that indicates the relative order of <paramref name="x"/> and <paramref name="y"/>.</returns>
		public int Compare(DirectorySchemaItemRef x, DirectorySchemaItemRef y)
		{
			// Names order first, ordinal case-insensitive. The NoForests instance stops here,
			// which gives the order Build sorts by and FindReference searches.
			int result = StringComparer.OrdinalIgnoreCase.Compare(x.ItemName, y.ItemName);

			if (result != 0 || ignoreForests)
			{
				return result;
			}

			// A null forest list (unrestricted) sorts before any list, even an empty one.
			if (x.Forests == null && y.Forests == null)
			{
				return 0;
			}

			if (x.Forests == null)
			{
				return -1;
			}

			if (y.Forests == null)
			{
				return 1;
			}

			// Lists compare element by element, so order matters: {"A","B"} and {"B","A"} differ.
			// A list that is a prefix of the other sorts first.
			int minLen = Math.Min(x.Forests.Count, y.Forests.Count);

			for (int i = 0; i < minLen; ++i)
			{
				result = StringComparer.OrdinalIgnoreCase.Compare(x.Forests[i], y.Forests[i]);

				if (result != 0)
				{
					return result;
				}
			}

			if (x.Forests.Count > minLen) return 1;
			if (y.Forests.Count > minLen) return -1;

			return 0;
		}

		/// <summary>
		/// Determines whether an instances of <see cref="DirectorySchemaItemRef"/> is equal to another.
		/// </summary>
		/// <param name="x">The first <see cref="DirectorySchemaItemRef"/> to compare.</param>
		/// <param name="y">The second <see cref="DirectorySchemaItemRef"/> to compare.</param>
		/// <returns>
		/// <see langword="true"/> if the specified instances are equal; otherwise, <see langword="false"/>.
		/// </returns>
		public bool Equals(DirectorySchemaItemRef x, DirectorySchemaItemRef y)
		{
			// Defined through Compare so that equality and ordering agree.
			return Compare(x, y) == 0;
		}

		/// <summary>
		/// Returns a hash code for this instance of <see cref="DirectorySchemaItemRef"/>.
		/// </summary>
		/// <param name="obj">The <see cref="DirectorySchemaItemRef"/> for which a hash code is to be returned.</param>
		/// <returns>
		/// A hash code for the specified object.
		/// </returns>
		public int GetHashCode(DirectorySchemaItemRef obj)
		{
			int result = StringComparer.OrdinalIgnoreCase.GetHashCode(obj.ItemName) * 397;

			// XOR makes the forest part order-independent. Lists that Compare tells apart may
			// share a hash, which equality allows, and equal references always hash alike.
			if (obj.Forests == null || ignoreForests)
			{
				return result;
			}

			foreach (string forest in obj.Forests)
			{
				result = result ^ (StringComparer.OrdinalIgnoreCase.GetHashCode(forest) * 397);
			}

			return result;
		}


		private readonly bool ignoreForests;
	}
}
