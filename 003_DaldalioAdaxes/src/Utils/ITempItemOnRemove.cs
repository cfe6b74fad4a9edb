namespace Daldalio.Adaxes.Utils
{

    /// <summary>
    /// Describes item which can be notified about removing from <see cref="TemporaryItemsStorage"/>.
    /// </summary>
    public interface ITempItemOnRemove
    {
        /// <summary>
        /// Notifies object about removing.
        /// </summary>
        void NotifyRemove();
    }
}
