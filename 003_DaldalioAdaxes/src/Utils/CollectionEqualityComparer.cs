using System;
using System.Collections;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Provides a generic interface for equality comparison of collections.
	/// </summary>
	[Serializable]
	public class CollectionEqualityComparer<T> : EqualityComparer<IEnumerable<T>>, IEqualityComparer<IEnumerable>
	{
		#region Fields

		IEqualityComparer<T> itemComparer;

		#region Statics

		static readonly CollectionEqualityComparer<T> defaultCollectionComparer = new CollectionEqualityComparer<T>();

		#endregion Statics

		#endregion Fields

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="CollectionEqualityComparer&lt;T>"/> class.
		/// </summary>
		/// <remarks>
		/// By default, if <paramref name="itemComparer"/>
		/// is <see langword="null"/>, then <see cref="EqualityComparer&lt;T>.Default"/> is used.
		/// </remarks>
		public CollectionEqualityComparer()
			: this(EqualityComparer<T>.Default)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="CollectionEqualityComparer&lt;T>"/> class.
		/// </summary>
		/// <remarks>
		/// By default, if <paramref name="itemComparer"/>
		/// is <see langword="null"/>, then <see cref="EqualityComparer&lt;T>.Default"/> is used.
		/// </remarks>
		/// <param name="itemComparer">An <see cref="IEqualityComparer&lt;T>"/> object.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="itemComparer"/> is <see langword="null"/>.
		/// </exception>
		public CollectionEqualityComparer(IEqualityComparer<T> itemComparer)
		{
			// Unlike the remarks suggest, a null item comparer is rejected, not replaced with the
			// default.
			this.itemComparer = itemComparer ?? throw new ArgumentNullException("itemComparer");
		}

		#endregion Ctors

		#region IEqualityComparer<IEnumerable> Members

		bool IEqualityComparer<IEnumerable>.Equals(IEnumerable x, IEnumerable y)
		{
			if (x == null)
			{
				return (y == null);
			}
			if (y == null)
			{
				return false;
			}

			// These enumerators are not disposed, unlike in the generic overload's callers
			// elsewhere.
			var enumX = x.GetEnumerator();
			var enumY = y.GetEnumerator();

			for (; ; )
			{
				bool xMoved = enumX.MoveNext();
				bool yMoved = enumY.MoveNext();

				// The sequences are equal only if both end together; a longer one of them returns
				// false.
				if (!xMoved || !yMoved)
				{
					return (!xMoved && !yMoved);
				}
				// Each item is cast to T, so a non-generic sequence holding other types throws
				// InvalidCastException.
				if (!itemComparer.Equals((T)enumX.Current, (T)enumY.Current))
				{
					return false;
				}
			}
		}

		int IEqualityComparer<IEnumerable>.GetHashCode(IEnumerable obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// XOR ignores order, so sequences that differ only in order share a hash; null items
			// add nothing.
			int hash = 0;
			foreach (T item in obj)
			{
				if (item != null)
				{
					hash ^= itemComparer.GetHashCode(item);
				}
			}
			return hash;
		}

		#endregion IEqualityComparer<IEnumerable> Members

		#region Statics

		/// <summary>
		/// Gets an instance of the default collection comparer.
		/// </summary>
		/// <value>
		/// Static cached default collection comparer.
		/// </value>
		public static CollectionEqualityComparer<T> DefaultCollectionComparer
		{
			get
			{
				return defaultCollectionComparer;
			}
		}

		#endregion Statics

		#region EqualityComparer<IEnumerable<T>> Members

		/// <summary>
		/// Determines whether the specified sequences are equal.
		/// </summary>
		/// <remarks>
		/// This method requires the items of both collections to be in the same order.
		/// </remarks>
		/// <param name="x">The first object of type <paramref name="T"/> to compare.</param>
		/// <param name="y">The second object of type <paramref name="T"/> to compare.</param>
		/// <returns><see langword="true"/> if the specified sequences are equal; otherwise, <see langword="false"/>.</returns>
		public override bool Equals(IEnumerable<T> x, IEnumerable<T> y)
		{
			if (x == null)
			{
				return (y == null);
			}
			if (y == null)
			{
				return false;
			}

			// Equality here is order-sensitive, while the hash is order-free, which keeps equal
			// sequences hashing alike.
			IEnumerator<T> enumX = x.GetEnumerator();
			IEnumerator<T> enumY = y.GetEnumerator();

			for (; ; )
			{
				bool xMoved = enumX.MoveNext();
				bool yMoved = enumY.MoveNext();

				if (!xMoved || !yMoved)
				{
					return (!xMoved && !yMoved);
				}
				if (!itemComparer.Equals(enumX.Current, enumY.Current))
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Returns a hash code for the specified object.
		/// </summary>
		/// <param name="obj">The <see cref="Object"/> for which a hash code is to be returned.</param>
		/// <returns>A hash code for the specified object.</returns>
		public override int GetHashCode(IEnumerable<T> obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			int hash = 0;
			foreach (T item in obj)
			{
				if (item != null)
				{
					hash ^= itemComparer.GetHashCode(item);
				}
			}
			return hash;
		}

		#endregion EqualityComparer<IEnumerable<T>> Members

		#region Methods

		/// <summary>
		/// Determines whether the specified collections are equivalent independently on the items order.
		/// </summary>
		/// <remarks>
		/// If you need to determine collections equality where items
		/// always are placed in the one order <b>without</b> the different ones,
		/// use method with the <b>Equals</b> keyword.
		/// </remarks>
		/// <param name="first">A first collection for comparing.</param>
		/// <param name="second">A second collection for comparing.</param>
		/// <returns>
		/// <see langword="true"/> if all the items of the <paramref name="first"/> collection
		/// are in the <paramref name="second"/> collection, otherwise <see langword="false"/>
		/// (it provides no matter item order and using the given <see cref="CollectionEqualityComparer&lt;T>.IItemComparer"/>).
		/// </returns>
		public bool AreEquivalent(IEnumerable<T> first, IEnumerable<T> second)
		{
			if (first == null)
			{
				return (second == null);
			}
			if (second == null)
			{
				return false;
			}

			// Both inputs are copied because the matching below removes items from the second
			// list.
			List<T> copiedList1 = new List<T>(first);
			List<T> copiedList2 = new List<T>(second);

			return AreEquivalent(copiedList1, copiedList2);
		}

		/// <summary>
		/// Determines whether the specified collections are equivalent independently on the items order.
		/// </summary>
		/// <remarks>
		/// If you need to determine collections equality where items
		/// always are placed in the one order <b>without</b> the different ones,
		/// use method with the <b>Equals</b> keyword.
		/// </remarks>
		/// <param name="first">A first collection for comparing.</param>
		/// <param name="second">A second collection for comparing.</param>
		/// <returns>
		/// <see langword="true"/> if all the items of the <paramref name="first"/> collection
		/// are in the <paramref name="second"/> collection, otherwise <see langword="false"/>
		/// (it provides no matter item order and using the given <see cref="CollectionEqualityComparer&lt;T>.IItemComparer"/>).
		/// </returns>
		public bool AreEquivalent(IEnumerable first, IEnumerable second)
		{
			if (first == null)
			{
				return (second == null);
			}
			if (second == null)
			{
				return false;
			}

			List<T> copiedList1 = new List<T>();
			List<T> copiedList2 = new List<T>();

			foreach (object item in first)
			{
				copiedList1.Add((T)item);
			}
			foreach (object item in second)
			{
				copiedList2.Add((T)item);
			}

			return AreEquivalent(copiedList1, copiedList2);
		}

		/// <summary>
		/// Each match removes the found item, so duplicates must occur the same number of times:
		/// {a,a,b} and {a,b,b} are not equivalent. Cost is quadratic in the count.
		/// </summary>
		private bool AreEquivalent(List<T> firstList, List<T> secondList)
		{
			// Equal counts plus every first item finding its own distinct partner mean the second
			// list ends up empty.
			if (firstList.Count != secondList.Count)
			{
				return false;
			}

			foreach (T item1 in firstList)
			{
				bool found = false;

				for (int i = 0; i < secondList.Count; i++)
				{
					T item2 = secondList[i];
					if (itemComparer.Equals(item1, item2))
					{
						secondList.RemoveAt(i);
						found = true;
						break;
					}
				}

				if (!found)
				{
					return false;
				}
			}

			return true;
		}

		#endregion Methods
	}
}
