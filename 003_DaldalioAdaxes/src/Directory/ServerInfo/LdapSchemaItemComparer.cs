/*
 * Orders schema items and tests them for equality by ObjectIdentifier, using case-sensitive
 * ordinal comparison. Nulls sort first, and equality and hashing are consistent with each other,
 * so the class suits both sorted lists and hashed sets.
 */
namespace Daldalio.Adaxes.Directory.ServerInfo
{
	using System;
	using System.Collections.Generic;

	public class LdapSchemaItemComparer<T> : IEqualityComparer<T>, IComparer<T> where T : LdapSchemaItem
	{
		#region IEqualityComparer<T> Members

		/// <summary>
		/// Compares two LdapSchemaItems by ObjectIdentifier value.
		/// </summary>
		public bool Equals(T x, T y)
		{
			// Reference equality, which covers two nulls, is checked before the null test.
			if (x == y)
			{
				return true;
			}

			if (x == null || y == null)
			{
				return false;
			}

			return StringComparer.Ordinal.Equals(x.ObjectIdentifier, y.ObjectIdentifier);
		}

		/// <summary>
		/// Gets item's hash code.
		/// </summary>
		public int GetHashCode(T obj)
		{
			// A null item has no hash code, so this throws instead of returning a value.
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			return StringComparer.Ordinal.GetHashCode(obj.ObjectIdentifier);
		}

		#endregion

		#region IComparer<T> Members

		public int Compare(T x, T y)
		{
			// Two nulls, or the same instance, compare equal; after that a single null sorts
			// before any item.
			if (x == y)
			{
				return 0;
			}

			if (x == null)
			{
				return -1;
			}

			if (y == null)
			{
				return 1;
			}

			return StringComparer.Ordinal.Compare(x.ObjectIdentifier, y.ObjectIdentifier);
		}

		#endregion
	}
}
