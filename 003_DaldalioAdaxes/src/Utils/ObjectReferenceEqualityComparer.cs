/*
 * Compares objects by identity: two references are equal only when they point to the same
 * instance, and hash codes come from RuntimeHelpers, so overridden Equals and GetHashCode are
 * ignored.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Daldalio.Adaxes.Utils
{
	internal class ObjectReferenceEqualityComparer<T> : EqualityComparer<T>
		where T : class
	{
		private static IEqualityComparer<T> defaultComparer;

		public override bool Equals(T x, T y)
		{
			return ReferenceEquals(x, y);
		}

		public override int GetHashCode(T obj)
		{
			return RuntimeHelpers.GetHashCode(obj);
		}

		public static IEqualityComparer<T> Instance
		{
			get { return defaultComparer ?? (defaultComparer = new ObjectReferenceEqualityComparer<T>()); }
		}
	}
}
