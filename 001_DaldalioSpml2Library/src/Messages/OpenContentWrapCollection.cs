using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages
{
    /// <summary>
    /// Exposes open content elements of an <see cref="Extensible"/> object as a wrapper collection of a specified type.
    /// </summary>
    /// <typeparam name="T">A type, which must implement <see cref="IOpenContentElement"/>, of the elements in the <see cref="ICollection{T}"/>. </typeparam>
    public class OpenContentWrapCollection<T>
        : ICollection<T>
        where T : class, IOpenContentElement
    {
        /// <summary>
        /// This wrapper holds no elements of its own; every member reads or writes the open content
        /// list of this object, so changes show through both ways.
        /// </summary>
        private Extensible extensible;

        /// <summary>
        /// Basic constructor.
        /// </summary>
        /// <param name="extensible">Target <see cref="Extensible"/> object with open content elements.</param>
        /// <exception cref="ArgumentNullException"><paramref name="extensible"/> is null.</exception>
        public OpenContentWrapCollection(Extensible extensible)
        {
            if (extensible == null)
            {
                throw new ArgumentNullException("extensible");
            }

            this.extensible = extensible;
        }

        #region ICollection<T> Members

        /// <summary>
        /// Gets the number of elements actually contained in the open content collection of the <see cref="Extensible"/> object of type <typeparamref name="T"/>.
        /// </summary>
        public int Count
        {
            // The filtered list is rebuilt on every call, so Count costs a full scan of the open
            // content list.
            get { return extensible.GetOpenContentElements<T>(true).Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the underlying open content collection if read-only.
        /// </summary>
        /// <returns><list><description><c>false</c> - open content collection is modifiable.</description></list></returns>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Adds target item into open content collection.
        /// </summary>
        /// <param name="item">Target item.</param>
        public void Add(T item)
        {
            // The item goes into the shared list untyped, next to elements of other types, and is
            // not checked for null.
            extensible.OpenContentElements.Add(item);
        }

        /// <summary>
        /// Removes all elements of type <typeparamref name="T"/> from the open content collection of the <see cref="Extensible"/> object. 
        /// </summary>
        public void Clear()
        {
            // Walking backwards keeps the indexes still to be visited valid after each RemoveAt.
            for (int i = extensible.OpenContentElements.Count - 1; i >= 0; i--)
            {
                // Only elements of type T are removed; elements of other types in the same list
                // are left in place.
                if (extensible.OpenContentElements[i] as T != null)
                {
                    extensible.OpenContentElements.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Determines whether an element is in the open content collection.
        /// </summary>
        /// <param name="item">
        /// Target element.
        /// If value is null, returns true, if open content collection contains a null reference; otherwise, false.
        /// </param>
        /// <returns>True if item is found in the open content array of the <see cref="Extensible"/> object; otherwise, false.</returns>
        public bool Contains(T item)
        {
            // This searches the whole unfiltered list, so a null item can match a null of any
            // type.
            return extensible.OpenContentElements.Contains(item);
        }

        /// <summary>
        /// Copies the entire open content collection of type <typeparamref name="T"/> of the Extensible object to a compatible one-dimensional System.Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">
        /// The one-dimensional System.Array that is the destination of the elements copied from the <see cref="Extensible"/> object. The System.Array must have zero-based indexing.
        /// </param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies a fresh filtered snapshot, so the array must have room for Count elements
            // from arrayIndex on.
            extensible.GetOpenContentElements<T>(true).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the first occurrence of a specific element from the open content collection.
        /// </summary>
        /// <param name="item">Target item.</param>
        /// <returns>True if item was found and successfully removed from open content collection; otherwise, false.</returns>
        /// <remarks>This method returns false if item is not found in the open content collection.</remarks>
        public bool Remove(T item)
        {
            // Removes from the shared list, so the first equal element is removed wherever it sits
            // among other types.
            return extensible.OpenContentElements.Remove(item);
        }
        #endregion

        #region IEnumerable<T> Members

        /// <summary>
        /// Returns an <see cref="IEnumerator{T}"/> that iterates through the collection of type <typeparamref name="T"/>.
        /// </summary>
        /// <returns>An <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // The enumerator runs over a snapshot, so changing the collection while enumerating
            // does not throw.
            return extensible.GetOpenContentElements<T>(true).GetEnumerator();
        }
        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an <see cref="IEnumerator"/> that iterates through the collection of type <typeparamref name="T"/>.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> that can be used to iterate through the collection.</returns>
        public IEnumerator GetEnumerator()
        {
            // The non-generic enumerator goes through the generic one so both yield the same
            // filtered elements.
            return ((IEnumerable<T>)this).GetEnumerator();
        }
        #endregion
    }
}
