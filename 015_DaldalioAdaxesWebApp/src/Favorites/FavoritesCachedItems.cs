using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Favorites {
	/// <summary>
	/// Represents a collection of favorites items.
	/// </summary>
	public class FavoritesCachedItems {

		private readonly HashSet < Guid > cachedItemIds;

		/// <summary>
		/// Initalizes a new instance of the FavoritesCachedItems class.
		/// </summary>
		/// <param name="itemIds">ADM object ids.</param>
		public FavoritesCachedItems ( HashSet < Guid > itemIds ) {
			// The set is kept by reference, not copied, so changes the caller makes later show up
			// here without this object's lock.
			cachedItemIds = itemIds;
		}

		/// <summary>
		/// Returns true if the specified object id is present in the cache.
		/// </summary>
		/// <param name="id">ADM object id.</param>
		/// <returns>True if the specified object id is present in the cache; false otherwise.</returns>
		public bool Contains ( Guid id ) {
			// Locks on this instance, so any other code that locks the same object is serialised
			// with lookups.
			lock ( this ) {
				return cachedItemIds.Contains ( id );
			}
		}
	}
}
