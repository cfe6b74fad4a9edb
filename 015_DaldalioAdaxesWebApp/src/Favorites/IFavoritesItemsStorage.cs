/*
 * Caches favorites items per SID, with lookup, add-or-update and removal.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.App.Favorites
{
    public interface IFavoritesItemsStorage
    {
        bool TryGetValue(Sid sid, out FavoritesCachedItems items);

        void AddOrUpdate(Sid sid, FavoritesCachedItems items);

        void Remove(Sid sid);
    }
}
