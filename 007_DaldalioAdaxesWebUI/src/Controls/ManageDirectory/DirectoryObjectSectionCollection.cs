using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
    /// <summary>
    /// Typed view over the child controls of a panel; it holds no items of its own, so every count,
    /// lookup and change reads or writes the owner's control collection directly.
    /// </summary>
    public class DirectoryObjectSectionCollection : ICollection<DirectoryObjectSection>, ICollection
    {
        /// <summary>
        /// Set once in the constructor and never null, so members use it without checks.
        /// </summary>
        private Panel owner;
        public DirectoryObjectSectionCollection(Panel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            this.owner = owner;
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="DirectoryObjectSectionCollection"/>.
        /// </summary>
        /// <returns>The number of elements contained in the <see cref="DirectoryObjectSectionCollection"/>.</returns>
        public int Count
        {
            get
            {
                // Counts every child control of the owner, so it matches the number of sections
                // only while the panel holds sections alone.
                return this.owner.Controls.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="DirectoryObjectSectionCollection"/> is read-only.
        /// </summary>
        /// <returns>true if the <see cref="DirectoryObjectSectionCollection"/> is read-only; otherwise, false.</returns>
        public bool IsReadOnly
        {
            get
            {
                return this.owner.Controls.IsReadOnly;
            }
        }
        int ICollection<DirectoryObjectSection>.Count
        {
            get
            {
                return this.Count;
            }
        }

        bool ICollection<DirectoryObjectSection>.IsReadOnly
        {
            get
            {
                return this.IsReadOnly;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread-safe).
        /// </summary>
        /// <returns>true if access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread-safe); otherwise, false.</returns>
        bool ICollection.IsSynchronized
        {
            get
            {
                // Forwards to the public member, which forwards to the owner's control collection.
                return this.IsSynchronized;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.
        /// </summary>
        /// <returns>An object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.</returns>
        object ICollection.SyncRoot
        {
            get
            {
                return this.SyncRoot;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the <see cref="DirectoryObjectSectionCollection"/> is synchronized (thread-safe).
        /// </summary>
        /// <returns>true if access to the <see cref="DirectoryObjectSectionCollection"/> is synchronized (thread-safe); otherwise, false.</returns>
        public bool IsSynchronized
        {
            get
            {
                return this.owner.Controls.IsSynchronized;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the <see cref="DirectoryObjectSectionCollection"/>.
        /// </summary>
        /// <returns>An object that can be used to synchronize access to the <see cref="DirectoryObjectSectionCollection"/>.</returns>
        public object SyncRoot
        {
            get
            {
                return this.owner.Controls.SyncRoot;
            }
        }

        /// <summary>
        /// Gets the <see cref="DirectoryObjectSection"/> at the specified index.
        /// </summary>
        /// <returns>The element at the specified index.</returns>
        public DirectoryObjectSection this[int index]
        {
            get
            {
                // Casts the child control, so an index holding a control of another type throws an
                // invalid cast instead of returning null.
                return (DirectoryObjectSection)this.owner.Controls[index];
            }
        }

        /// <summary>
        /// Adds an item to the <see cref="DirectoryObjectSectionCollection"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="DirectoryObjectSectionCollection"/>.</param>
        /// <exception cref="T:System.NotSupportedException">
        /// The <see cref="DirectoryObjectSectionCollection"/> is read-only.
        /// </exception>
        public void Add(DirectoryObjectSection item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Adding a control already parented elsewhere moves it into this panel, under the
            // usual control tree rules.
            this.owner.Controls.Add(item);
        }

        /// <summary>
        /// Removes all items from the <see cref="DirectoryObjectSectionCollection"/>.
        /// </summary>
        /// <exception cref="T:System.NotSupportedException">
        /// The <see cref="DirectoryObjectSectionCollection"/> is read-only.
        /// </exception>
        public void Clear()
        {
            this.owner.Controls.Clear();
        }

        /// <summary>
        /// Determines whether the <see cref="DirectoryObjectSectionCollection"/> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="DirectoryObjectSectionCollection"/>.</param>
        /// <returns>
        /// true if <paramref name="item"/> is found in the <see cref="DirectoryObjectSectionCollection"/>; otherwise, false.
        /// </returns>
        public bool Contains(DirectoryObjectSection item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Membership is checked on the owner's controls, so a section added straight to the
            // panel also counts.
            return this.owner.Controls.Contains(item);
        }

        /// <summary>
        /// Copies the elements of the <see cref="DirectoryObjectSectionCollection"/> to an <see cref="T:System.Array"/>, starting at a particular <see cref="T:System.Array"/> index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied from <see cref="DirectoryObjectSectionCollection"/>. The <see cref="T:System.Array"/> must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        public void CopyTo(DirectoryObjectSection[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex");
            }
            // Checks the whole copy fits before writing anything, so a failing call leaves the
            // array untouched. Example: four sections from index 7 into a length 10 array gives
            // 11, which is over 10 and throws.
            if (arrayIndex + this.owner.Controls.Count > array.Length)
            {
                throw new ArgumentException(Strings.ErrorIndexInvalidOffset, "array");
            }
            int index = arrayIndex;
            // The cast in the loop throws if the panel holds a control that is not a section.
            foreach (DirectoryObjectSection item in this.owner.Controls)
            {
                array[index] = item;
                index++;
            }
        }

        /// <summary>
        /// Copies the elements of the <see cref="DirectoryObjectSectionCollection"/> to an <see cref="T:System.Array"/>, starting at a particular <see cref="T:System.Array"/> index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied from <see cref="DirectoryObjectSectionCollection"/>. The <see cref="T:System.Array"/> must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // Relies on the control collection's own argument checks, unlike the typed overload
            // above.
            this.owner.Controls.CopyTo(array, index);
        }

        /// <summary>
        /// Removes the first occurrence of a specific control from the <see cref="DirectoryObjectSectionCollection"/>.
        /// </summary>
        /// <param name="item">The control to remove from the <see cref="DirectoryObjectSectionCollection"/>.</param>
        /// <returns>
        /// true if <paramref name="item"/> was successfully removed from the <see cref="DirectoryObjectSectionCollection"/>; otherwise, false. This method also returns false if <paramref name="item"/> is not found in the original <see cref="DirectoryObjectSectionCollection"/>.
        /// </returns>
        /// <exception cref="T:System.NotSupportedException">
        /// The <see cref="DirectoryObjectSectionCollection"/> is read-only.
        /// </exception>
        public bool Remove(DirectoryObjectSection item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Tracks the position by hand so the match can be removed by index.
            int index = 0;
            foreach (DirectoryObjectSection existingItem in this.owner.Controls)
            {
                // Removes only the first match; a duplicate later in the panel stays.
                if (existingItem.Equals(item))
                {
                    this.owner.Controls.RemoveAt(index);
                    // Returns at once, so the collection is never changed while the enumeration
                    // continues.
                    return true;
                }
                index++;
            }
            return false;
        }
        IEnumerator<DirectoryObjectSection> IEnumerable<DirectoryObjectSection>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the <see cref="DirectoryObjectSectionCollection"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.IEnumerator"/> for the
        /// <see cref="DirectoryObjectSectionCollection"/>.
        /// </returns>
        public IEnumerator<DirectoryObjectSection> GetEnumerator()
        {
            // Yields live from the owner's controls, so changing the panel while enumerating fails
            // in the underlying enumerator.
            foreach (DirectoryObjectSection item in this.owner.Controls)
            {
                yield return item;
            }
        }

    }
}
