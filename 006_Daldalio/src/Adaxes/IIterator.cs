namespace Daldalio.Adaxes
{
    /// <summary>
    /// Cursor over a sequence. Call Begin before moving and End when finished. Current is only
    /// meaningful after a move has returned true.
    /// </summary>
    public interface IIterator<T>
    {
        /// <summary>
        /// Undefined after a move returns false.
        /// </summary>
        T Current { get; }

        /// <summary>
        /// Initialize itself to enumerate all objects.
        /// </summary>
        void Begin();

        /// <summary>
        /// Finalize itself.
        /// </summary>
        void End();

        /// <summary>
        /// Set Current to the next object.
        /// Current will be undefined if there are
        /// no more elements.
        /// </summary>
        /// <returns>true if Current has become valid.</returns>
        bool MoveNext();

        /// <summary>
        /// Set Current to the previous object.
        /// Current will be undefined if there are
        /// no more elements.
        /// </summary>
        /// <returns>true if Current has become valid.</returns>
        bool MovePrevious();

        /// <summary>
        /// Set Current to the object searched.
        /// Current will be undefined if there are
        /// no more elements.
        /// </summary>
        /// <returns>true if Current has become valid.</returns>
        bool MoveTo(T item);
    }
}
