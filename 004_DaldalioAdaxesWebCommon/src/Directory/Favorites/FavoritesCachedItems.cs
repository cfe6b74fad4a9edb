/*
 * Wraps a set of item ids and answers membership queries while holding a lock on the instance.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Favorites
{
    using System;
    using System.Collections.Generic;

    public class FavoritesCachedItems
    {
        private HashSet<Guid> cachedItemIds;
        public FavoritesCachedItems(HashSet<Guid> itemIds)
        {
            // The set is stored by reference, not copied, so later changes made through the
            // caller's reference show up in Contains.
            this.cachedItemIds = itemIds;
        }

        public bool Contains(Guid id)
        {
            lock (this)
            {
                return this.cachedItemIds.Contains(id);
            }
        }
    }
}
