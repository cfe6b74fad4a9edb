namespace Daldalio.Adaxes.Adsi.ListItems
{
    /// <summary>
    /// Reports list items changed since the last ping. Passing null for itemIds asks for all
    /// changed items instead of filtering a given set.
    /// </summary>
    public interface IListItemChanges
    {
        /// <summary>
        /// Gets items from specified list that was updated or inserted after last ping
        /// </summary>
        /// <param name="itemIds">List of id of updated items. If null, all updated items are retrieved.</param>
        /// <returns>Array of ids of updated items</returns>
        int[]   GetModifiedItems( int[] itemIds = null );
        
        /// <summary>
        /// Gets items that were deleted after last ping
        /// </summary>
        /// <param name="itemIds">List of ids of deleted items. If null, all deleted items are retrieved.</param>
        /// <returns>Array of ids of deleted items</returns>
        int[]   GetDeletedItems( int[] itemIds = null );
    }
}
