namespace Daldalio.Adaxes.Web.App.Favorites
{
    /// <summary>
    /// Favorites operations beyond add and remove.
    /// </summary>
    public enum FavoritesExtraOperation : int
    {
        /// <summary>
        /// Folder move operation.
        /// </summary>
        MoveFolder,

        /// <summary>
        /// Item move operation.
        /// </summary>
        MoveObject,

        /// <summary>
        /// Rename operation.
        /// </summary>
        Rename
    }
}
