/*
 * Moves a cursor both ways over a read-only list, using -1 as the position before the first item
 * and Count as the position past the last. Movement methods return true only when they land on an
 * item, and Current throws InvalidOperationException at either of these two positions. Reads and
 * moves lock the list object itself, so other code that locks the same list can keep the cursor
 * out while it changes the list.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes
{
    public class ListIterator<T> : IIterator<T>
    {
        private readonly IReadOnlyList<T> container;
        private int currentIndex;

        public ListIterator(IReadOnlyList<T> container)
        {
            this.container = container;
            // Starting before the first item lets the first MoveNext land on index 0.
            currentIndex = -1;
        }

        protected IReadOnlyList<T> Container
        {
            get { return container; }
        }

        /// <summary>
        /// Rejects both outside positions along with any other out-of-range index, and leaves the
        /// position unchanged when it returns false.
        /// </summary>
        protected bool MoveTo(int index)
        {
            lock (Container)
            {
                if (!IsIndexValid(index))
                {
                    return false;
                }
                currentIndex = index;
                return true;
            }
        }

        private bool IsIndexValid(int index)
        {
            return (index >= 0) && (index < Container.Count);
        }


        public T Current
        {
            get
            {
                lock (Container)
                {
                    if (!IsIndexValid(currentIndex))
                    {
                        throw new InvalidOperationException();
                    }
                    return Container[currentIndex];
                }
            }
        }


        public void Begin()
        {
            currentIndex = -1;
        }


        public void End()
        {
            lock (Container)
            {
                currentIndex = Container.Count;
            }
        }


        public bool MoveNext()
        {
            lock (Container)
            {
                if (currentIndex >= Container.Count)
                {
                    return false;
                }
                // Stepping off the last item still advances to Count, so that a later MovePrevious
                // lands on the last item; with Count 3, index 2 becomes 3 and the call returns
                // false.
                if (currentIndex == Container.Count - 1)
                {
                    currentIndex++;
                    return false;
                }
                currentIndex++;
                return true;
            }
        }


        public bool MovePrevious()
        {
            lock (Container)
            {
                // From past the end, one step back lands on the last item; on an empty list this
                // gives -1 and returns false.
                if (currentIndex >= Container.Count)
                {
                    currentIndex = Container.Count - 1;
                    return currentIndex >= 0;
                }
                if (currentIndex == -1)
                {
                    return false;
                }
                // Stepping back from index 0 moves to -1 and returns false, so a following
                // MoveNext lands on index 0 again.
                if (currentIndex == 0)
                {
                    currentIndex--;
                    return false;
                }
                currentIndex--;
                return true;
            }
        }

        /// <summary>
        /// A linear search using object.Equals, so with duplicates the first matching index wins
        /// and a null item matches the first null entry; if nothing matches, the position stays
        /// where it was.
        /// </summary>
        public bool MoveTo(T item)
        {
            lock (Container)
            {
                for (int i = 0; i < Container.Count; i++)
                {

                    if (object.Equals(item, Container[i]))
                    {
                        currentIndex = i;
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
