using System;
using System.Web.Caching;

namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Represents an abstract cache of name-value pairs.
	/// Provides access to cached data through getting and setting properties.
	/// </summary>
	public interface ICache {
		/// <summary>
		/// Gets a value by its name. 
		/// </summary>
		/// <param name="key">The name of a value.</param>
		/// <returns>The value associated with <paramref name="key"/>.</returns>
		object Get( string key );

		/// <summary>
		/// Adds an item into the cache object using the specified key,
		/// sliding expiration and priority.
		/// </summary>
		/// <param name="key">The cache key used to reference the item.</param>
		/// <param name="value">The item to be added to the cache.</param>
		/// <param name="slidingExpiration">The interval between the time the added object
		/// was last accessed and when that object expires.</param>
		/// <param name="priority">An S:System.Web.Caching.CacheItemPriority value
		/// that represents the relative priority of items stored in the cache.</param>
		void Insert( string key, object value, TimeSpan slidingExpiration, CacheItemPriority priority );

		/// <summary>
		/// Adds an item into the cache object using the specified key,
		/// absolute expiration time and priority.
		/// </summary>
		/// <param name="key">The cache key used to reference the item.</param>
		/// <param name="value">The item to be added to the cache. </param>
		/// <param name="absoluteExpiration">The time at which the inserted object expires
		/// and is removed from the cache.</param>
		/// <param name="priority">An S:System.Web.Caching.CacheItemPriority value
		/// that represents the relative priority of items stored in the cache.</param>
		void Insert( string key, object value, DateTime absoluteExpiration, CacheItemPriority priority );

		/// <summary>
		/// Removes the specified item from the cache object.
		/// </summary>
		/// <param name="key">The identifier for the cache item to remove.</param>
		/// <returns>The item that was removed from the cache.</returns>
		object Remove( string key );
	}
}
