namespace Daldalio.Adaxes.PowerShellModule.Utils
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Implementation of the composite pattern for the enumerables, adapts an array of
    /// enumerables to an enumerable.
    /// </summary>
    /// <typeparam name="T">A type of a value returned by the enumerables.</typeparam>
    internal class CompositeEnumerable<T> : IEnumerable<T>
    {
        /// <summary>
        /// The sources are copied into a new list, so changes to the caller's array after
        /// construction are not seen; a null params array throws here.
        /// </summary>
        private readonly List<IEnumerable<T>> sources;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeEnumerable{T}"/> class.
        /// </summary>
        /// <param name="sources">An array of enumerables used by this enumerable.</param>
        public CompositeEnumerable(params IEnumerable<T>[] sources)
        {
            this.sources = new List<IEnumerable<T>>(sources);
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> object that can be used to iterate through the collection.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            return new CompositeEnumerator(this);
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Implementation of the <see cref="System.Collections.Generic.IEnumerator{T}"/> interface
        /// used by the <see cref="CompositeEnumerable{T}"/> class.
        /// </summary>
        private class CompositeEnumerator : IEnumerator<T>
        {
            private readonly CompositeEnumerable<T> parent;

            private IEnumerator<T> currentEnum;
            private int sourceIndex;

            /// <summary>
            /// Initializes a new instance of the <see cref="CompositeEnumerator"/> class.
            /// </summary>
            /// <param name="parent">A parent composite enumerable.</param>
            public CompositeEnumerator(CompositeEnumerable<T> parent)
            {
                this.parent = parent;
            }

            /// <summary>
            /// Moves to the next value.
            /// </summary>
            /// <returns><true/>if there is a next value, otherwise <false/>.</returns>
            public bool MoveNext()
            {
                // The loop moves past empty sources, so an empty enumerable in the middle never
                // ends the sequence early.
                while (currentEnum != null || sourceIndex < parent.sources.Count)
                {
                    if (currentEnum == null)
                    {
                        // Each source's enumerator is made lazily, only when the previous one is
                        // used up.
                        currentEnum = parent.sources[sourceIndex].GetEnumerator();
                    }

                    if (currentEnum.MoveNext())
                    {
                        return true;
                    }

                    // Each finished enumerator is disposed before moving on, so only one source
                    // enumerator is open at any time.
                    DisposeCurrentEnum();
                    currentEnum = null;

                    ++sourceIndex;
                }

                // When the loop exits, currentEnum is always null, so this returns false.
                return currentEnum != null;
            }

            /// <summary>
            /// Resets the enumerator.
            /// </summary>
            public void Reset()
            {
                // Reset does not rewind the sources themselves; a new enumerator is fetched from
                // each source on the next MoveNext.
                DisposeCurrentEnum();
                sourceIndex = 0;
            }

            /// <summary>
            /// Gets the current value.
            /// </summary>
            object IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// Gets the current value.
            /// </summary>
            public T Current
            {
                get
                {
                    // Before the first MoveNext and after the end, reading Current throws, as
                    // IEnumerator requires.
                    if (currentEnum == null)
                    {
                        throw new InvalidOperationException();
                    }

                    return currentEnum.Current;
                }
            }

            /// <summary>
            /// Disposes the resources.
            /// </summary>
            public void Dispose()
            {
                DisposeCurrentEnum();
            }

            private void DisposeCurrentEnum()
            {
                if (currentEnum != null)
                {
                    currentEnum.Dispose();
                    currentEnum = null;
                }
            }
        }
    }
}
