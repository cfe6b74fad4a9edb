using System;
using System.Collections;
using System.Collections.Generic;

namespace Daldalio.Spml2Library.Utils
{
    /// <summary>
    /// Compares collection for equality working around the behavior
    /// of <see cref="IEnumerable{T}"/> in the Microsoft .NET
    /// Framework 2.0 RTM compiler (<see cref="IEnumerable{T}"/>
    /// does not support anonymous arguments).
    /// </summary>
    /// <typeparam name="T">The type of each element in a pair of collection.</typeparam>
    /// <remarks>
    /// Items in collections compared by see <see cref="EqualityComparer{T}.Default"/> implementation.
    /// Or you can use overloaded constructor with <see cref="IEqualityComparer{T}"/> parameter
    /// to specify other logic for comparison of two items.
    /// </remarks>
    public class CollectionEqualityComparer<T> : EqualityComparer<IEnumerable<T>>, IEqualityComparer<IEnumerable>
    {
        /// <summary>
        /// Object compares two items in collections.
        /// </summary>
        private IEqualityComparer<T> itemComparer;

        /// <summary>
        /// Constructs an instance of
        /// <see cref="CollectionEqualityComparer{T}"/>
        /// class using <see cref="EqualityComparer{T}.Default"/>
        /// as item comparer object.
        /// </summary>
        public CollectionEqualityComparer()
            : this(EqualityComparer<T>.Default)
        {
        }

        /// <summary>
        /// Constructs an instance of
        /// <see cref="CollectionEqualityComparer{T}"/>
        /// class.
        /// </summary>
        /// <param name="itemComparer">
        /// An <see cref="IEqualityComparer{T}"/> to use
        /// when comparing items in collections.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="itemComparer"/> is <c>null</c>.
        /// </exception>
        public CollectionEqualityComparer(IEqualityComparer<T> itemComparer)
        {
            // The null check stays so that every later comparison can call the item comparer
            // without testing it first.
            if (itemComparer == null)
            {
                throw new ArgumentNullException("itemComparer");
            }
            this.itemComparer = itemComparer;
        }

        #region IEqualityComparer<IEnumerable> Members

        /// <inheritdoc />
        bool IEqualityComparer<IEnumerable>.Equals(IEnumerable x, IEnumerable y)
        {
            // Two null collections are equal, and a null collection never equals a non-null one.
            if (x == null)
            {
                return (y == null);
            }
            if (y == null)
            {
                return (x == null);
            }

            // Both sequences are walked in step, so order matters: {1, 2} and {2, 1} are not equal
            // here. Use AreEquivalent for an order-free check.
            IEnumerator xerator = x.GetEnumerator();
            IEnumerator yerator = y.GetEnumerator();
            for (; ; )
            {
                // Both enumerators advance on every pass, so the lengths are checked together with
                // the items.
                bool needsRelease1 = xerator.MoveNext();
                bool needsRelease2 = yerator.MoveNext();
                if (!needsRelease1 || !needsRelease2)
                {
                    // This is true only when both sequences end on the same step. Three items
                    // against two gives false.
                    return ((!needsRelease1) && (!needsRelease2));
                }
                // Each element is cast to T, so a non-generic collection holding elements of
                // another type throws InvalidCastException.
                if (!this.itemComparer.Equals((T)xerator.Current, (T)yerator.Current))
                {
                    return false;
                }
            }
        }

        /// <inheritdoc />
        int IEqualityComparer<IEnumerable>.GetHashCode(IEnumerable obj)
        {
            // Unlike Equals, which accepts null, this rejects a null collection.
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // XOR ignores order, so collections that hold the same items in any order hash alike,
            // and null items add nothing. For example, items hashing to 5 and 3 give 6 in either
            // order.
            int hashCode = 0;
            foreach (T item in obj)
            {
                if (item != null)
                {
                    hashCode ^= this.itemComparer.GetHashCode(item);
                }
            }

            return hashCode;
        }
        #endregion

        #region IEqualityComparer<IEnumerable<T>> Members

        /// <inheritdoc />
        public override bool Equals(IEnumerable<T> x, IEnumerable<T> y)
        {
            // Two nulls are equal, and null against non-null is not equal.
            if (x == null)
            {
                return (y == null);
            }
            if (y == null)
            {
                return (x == null);
            }

            IEnumerator<T> xerator = x.GetEnumerator();
            IEnumerator<T> yerator = y.GetEnumerator();
            for (;;)
            {
                bool needsRelease1 = xerator.MoveNext();
                bool needsRelease2 = yerator.MoveNext();
                if (!needsRelease1 || !needsRelease2)
                {
                    return ((!needsRelease1) && (!needsRelease2));
                }
                if (!this.itemComparer.Equals(xerator.Current, yerator.Current))
                {
                    return false;
                }
            }
        }

        /// <inheritdoc />
        public override int GetHashCode(IEnumerable<T> obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // This uses the same order-free XOR hash as the non-generic overload, and null items
            // are skipped.
            int hashCode = 0;
            foreach (T item in obj)
            {
                if (item != null)
                {
                    hashCode ^= this.itemComparer.GetHashCode(item);
                }
            }

            return hashCode;
        }
        #endregion

        /// <summary>
        /// Checks whether the two collections are equivalent sets (checked
        /// using the equality comparer as is done in <see cref="Equals"/>).
        /// </summary>
        /// <param name="first">The first collection in the unordered pair.</param>
        /// <param name="second">The second collection in the unordered pair.</param>
        /// <returns>
        /// <c>true</c> if the two collections are pairwise equivalent under
        /// equality using the comparer; <c>false</c> otherwise.
        /// </returns>
        public bool AreEquivalent(IEnumerable<T> first, IEnumerable<T> second)
        {
            // Null handling is the same as in Equals.
            if (first == null)
            {
                return (second == null);
            }
            if (second == null)
            {
                return (first == null);
            }

            // Copies are taken because matching removes items from the second list, so the
            // caller's collections are left unchanged.
            List<T> firstList = new List<T>(first);
            List<T> secondList = new List<T>(second);
            return AreEquivalent(firstList, secondList);
        }

        /// <summary>
        /// Checks whether the two collections are equivalent sets (checked
        /// using the equality comparer as is done in <see cref="Equals"/>).
        /// </summary>
        /// <param name="first">The first collection in the unordered pair.</param>
        /// <param name="second">The second collection in the unordered pair.</param>
        /// <returns>
        /// <c>true</c> if the two collections are pairwise equivalent under
        /// equality using the comparer; <c>false</c> otherwise.
        /// </returns>
        /// <remarks>
        /// This method is to work-around the behavior of <see cref="IEnumerable{T}"/>
        /// in the Microsoft .NET 2.0 Framework RTM compiler, which does not support
        /// anonymous parameters to <see cref="IEnumerable{T}"/>.
        /// </remarks>
        public bool AreEquivalent(IEnumerable first, IEnumerable second)
        {
            if (first == null)
            {
                return (second == null);
            }
            if (second == null)
            {
                return (first == null);
            }

            List<T> firstList = new List<T>();
            List<T> secondList = new List<T>();
            foreach (object item in first)
            {
                // Each element is cast to T, and an element of another type throws
                // InvalidCastException.
                firstList.Add((T)item);
            }
            foreach (object item in second)
            {
                secondList.Add((T)item);
            }

            return AreEquivalent(firstList, secondList);
        }

        /// <summary>
        /// Checks whether the two collections are equivalent sets (checked
        /// using the equality comparer as is done in <see cref="Equals"/>).
        /// </summary>
        /// <param name="firstList">The first collection in the unordered pair.</param>
        /// <param name="secondList">The second collection in the unordered pair.</param>
        /// <returns>
        /// <c>true</c> if the two collections are pairwise equivalent under
        /// equality using the comparer; <c>false</c> otherwise.
        /// </returns>
        private bool AreEquivalent(List<T> firstList, List<T> secondList)
        {
            // Check that counts are equal
            if (firstList.Count != secondList.Count)
            {
                // Different counts can never pair up, so this returns before the quadratic
                // matching.
                return false;
            }

            // This is a multiset check: each first-list item uses up one equal second-list item,
            // so duplicates must match in number. For example, {a, a, b} against {a, b, b} fails
            // at the second a.
            for (int i = 0; i < firstList.Count; ++i)
            {
                T firstItem = firstList[i];
                bool matchFound = false;
                for (int j = 0; j < secondList.Count; ++j)
                {
                    T secondItem = secondList[j];
                    if (this.itemComparer.Equals(firstItem, secondItem))
                    {
                        // Removing the match stops one second-list item from pairing with two
                        // equal first-list items.
                        secondList.RemoveAt(j);
                        matchFound = true;
                        break;
                    }
                }

                if (!matchFound)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
