using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Equality and hashing use DirectorySchemaItemRefComparer.Default: the name
	/// case-insensitively, then the forests in order. default(DirectorySchemaItemRef) skips the
	/// constructors and has a null name.
	/// </summary>
	[Serializable]
	public readonly struct DirectorySchemaItemRef
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItemRef"/> structure.
		/// </summary>
		/// <param name="itemName">The directory schema item name.</param>
		public DirectorySchemaItemRef(string itemName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");

			this.itemName = itemName;
			// Null forests mean the reference applies to every forest.
			this.forests = null;
		}

		public DirectorySchemaItemRef(string itemName, string[] forests)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");

			this.itemName = itemName;
			// The array is stored, not copied. IsApplicableFor binary-searches it, so it must be
			// sorted ordinal case-insensitively.
			this.forests = forests;
		}


		/// <summary>
		/// The forests are left out.
		/// </summary>
		public override string ToString()
		{
			return itemName;
		}

		/// <summary>
		/// Determines whether the specified <see cref="DirectorySchemaItemRef"/>, is equal to the current <see cref="DirectorySchemaItemRef"/>.
		/// </summary>
		/// <param name="obj">The specified <see cref="DirectorySchemaItemRef"/> to compare with the current <see cref="DirectorySchemaItemRef"/>.</param>
		/// <returns>
		/// 	<see langword="true"/> if the specified <see cref="DirectorySchemaItemRef"/> is equal to the current <see cref="DirectorySchemaItemRef"/>; otherwise, <see langword="false"/>.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (obj is DirectorySchemaItemRef)
			{
				DirectorySchemaItemRef other = (DirectorySchemaItemRef)obj;
				return Equals(other);
			}

			return false;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:DirectorySchemaItemRef"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Uses the same comparer as Equals, so equal references get equal hashes.
			return DirectorySchemaItemRefComparer.Default.GetHashCode(this);
		}


		/// <summary>
		/// Implements the operator ==.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns>If <paramref name="left"/> is equal to <paramref name="right"/>, <see langword="true"/>; otherwise, <see langword="false"/>.</returns>
		public static bool operator ==(DirectorySchemaItemRef left, DirectorySchemaItemRef right)
		{
			return left.Equals(right);
		}

		/// <summary>
		/// Implements the operator !=.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns>If <paramref name="left"/> is not equal to <paramref name="right"/>, <see langword="true"/>; otherwise, <see langword="false"/>.</returns>
		public static bool operator !=(DirectorySchemaItemRef left, DirectorySchemaItemRef right)
		{
			return !left.Equals(right);
		}


		/// <summary>
		/// Gets the item name that this instance references.
		/// </summary>
		public string ItemName
		{
			get { return itemName; }
		}

		/// <summary>
		/// Gets the name of the forests that are applicable to the current item reference.
		/// If <see langword="null" /> then no restriction is applied (the reference is applicable for all forests).
		/// </summary>
		public IReadOnlyList<string> Forests
		{
			get { return forests; }
		}


		/// <summary>
		/// Determines whether the current <see cref="DirectorySchemaItemRef"/> is equal to another <see cref="DirectorySchemaItemRef"/> instance.
		/// </summary>
		/// <param name="other">The instance of the <see cref="DirectorySchemaItemRef"/> to compare.</param>
		/// <returns><see langword="true"/> if the current <see cref="DirectorySchemaItemRef"/> is equal to another one.</returns>
		public bool Equals(DirectorySchemaItemRef other)
		{
			return DirectorySchemaItemRefComparer.Default.Equals(this, other);
		}

		/// <summary>
		/// Determines whether this item reference is applicable for the specified forest.
		/// </summary>
		public bool IsApplicableFor(string forestName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(forestName, "forestName");

			// Null means unrestricted, while an empty array matches no forest.
			if (forests == null) // no forest references
			{
				return true;
			}

			return Array.BinarySearch(forests, forestName, StringComparer.OrdinalIgnoreCase) >= 0;
		}


		private readonly string itemName;

		private readonly string[] forests;
	}
}
