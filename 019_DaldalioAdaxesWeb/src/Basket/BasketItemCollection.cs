using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Basket
{
    /// <summary>
    /// Set of basket items keyed by object id, holding at most maxSize items and with no duplicate
    /// ids.
    /// </summary>
    [Serializable]
    public class BasketItemCollection : ICollection<BasketItem>
    {
        private const int maxSize = 1000;

        /// <summary>
        /// The comparer makes keys match by byte content rather than by array reference.
        /// </summary>
        private Dictionary<byte[], BasketItem> innerDictionary = new Dictionary<byte[], BasketItem>(ByteArrayComparer.Default);

        #region ICollection<BasketItem> Members

        /// <summary>
        /// Gets the number of items actually contained in the <see cref="BasketItemCollection"/>.
        /// </summary>
        public int Count
        {
            get { return this.innerDictionary.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        /// <returns>
        /// This property always returns <c>false</c>.
        /// </returns>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Adds an item to the <see cref="BasketItemCollection"/> collection.
        /// </summary>
        /// <param name="item">The object to add to the collection.</param>
        /// <exception cref="ArgumentNullException"><paramref name="item"/> is <c>null</c>.</exception>
        /// <exception cref="BasketSizeExceededException">The collection is full.</exception>
        public void Add(BasketItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The size check comes before the duplicate check, so adding an existing item to a
            // full basket also throws.
            if (this.innerDictionary.Count >= BasketItemCollection.maxSize)
            {
                throw new BasketSizeExceededException(Strings.ErrorBasketIsFull);
            }

            byte[] id = item.GetObjectId();
            // A duplicate id is ignored without error, and the item already stored is kept.
            if (this.innerDictionary.ContainsKey(id))
            {
                return;
            }

            this.innerDictionary.Add(id, item);
        }

        /// <summary>
        /// Removes all items from the <see cref="BasketItemCollection"/> collection.
        /// </summary>
        public void Clear()
        {
            this.innerDictionary.Clear();
        }

        /// <summary>
        /// Determines whether the <see cref="BasketItemCollection"/> collection contains a specific item.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        /// <returns><c>true</c> if item is found in the <see cref="BasketItemCollection"/>;
        /// otherwise, <c>false</c>.</returns>
        public bool Contains(BasketItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            byte[] id = item.GetObjectId();
            return this.innerDictionary.ContainsKey(id);
        }

        /// <summary>
        /// Copies the items of a <see cref="BasketItemCollection"/> collection
        /// to a one-dimensional <see cref="Array"/>, starting at the specified index
        /// of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="Array"/> that is the destination
        /// of the items copied from the current collection.</param>
        /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which
        /// copying begins.</param>
        /// <exception cref="ArgumentNullException"><paramref name="array"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="arrayIndex"/>
        /// is negative or its value plus the length of the <see cref="BasketItemCollection">current collection</see>
        /// exceeds length of the <paramref name="array"/>.</exception>
        public void CopyTo(BasketItem[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // An empty collection with an index equal to the array length is also rejected.
            if (arrayIndex < 0 || arrayIndex >= array.Length || 
                (arrayIndex + this.innerDictionary.Count) > array.Length)
            {
                throw new ArgumentOutOfRangeException("arrayIndex",
                     Strings.ErrorIndexInvalidOffset);
            }

            int count = 0;
            foreach (KeyValuePair<byte[], BasketItem> entry in this.innerDictionary)
            {
                array[arrayIndex + count] = entry.Value;
                count++;
            }
        }

        /// <summary>
        /// Removes the specified object from the <see cref="BasketItemCollection"/> collection.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="BasketItemCollection"/> collection.</param>
        /// <returns><c>true</c> if <paramref name="item"/> is successfully removed from the collection;
        /// otherwise, <c>false</c>.</returns>
        public bool Remove(BasketItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            byte[] id = item.GetObjectId();

            if (this.innerDictionary.ContainsKey(id))
            {
                this.innerDictionary.Remove(id);
                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerable<BasketItem> Members

        /// <summary>
        /// Enumeration order follows the dictionary and is not guaranteed to match the order in
        /// which items were added.
        /// </summary>
        public IEnumerator<BasketItem> GetEnumerator()
        {
            return this.innerDictionary.Values.GetEnumerator();
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #endregion
        /// <summary>
        /// Removes the specified object from the <see cref="BasketItemCollection"/> collection.
        /// </summary>
        /// <param name="objectId">The object id to remove
        /// from the <see cref="BasketItemCollection"/> collection.</param>
        /// <returns><c>true</c> if <paramref name="objectId"/> is successfully removed from the collection;
        /// otherwise, <c>false</c>.</returns>
        public bool Remove(byte[] objectId)
        {
            if (objectId == null)
            {
                throw new ArgumentNullException("objectId");
            }

            return this.innerDictionary.Remove(objectId);
        }
    }
}
