using System.Collections.Concurrent;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory.Favorites
{
    /// <summary>
    /// This interface provides access to the favourites items storage
    /// </summary>
    public interface IFavoritesItemsStorage
    {
        /// <summary>
        /// Attempts to get favorites items by sid
        /// </summary>
        /// <param name="sid">SID of the current user</param>
        /// <param name="items">Cached items, if exists. Otherwise - null.</param>
        /// <returns>'True' if items exists in cache, 'False' - otherwise</returns>
        bool TryGetValue(Sid sid, out FavoritesCachedItems items);

        /// <summary>
        /// Attempts to add new items to the storage. If items already exists - update it
        /// </summary>
        /// <param name="sid">SID of the current user</param>
        /// <param name="items">Favorites items to be added</param>
        void AddOrUpdate(Sid sid, FavoritesCachedItems items);
        
        /// <summary>
        /// Removes all cache favorites items for a specified SID if any.
        /// </summary>
        /// <param name="sid">SID of the current user</param>
        void Remove(Sid sid);
    }
}
