/*
 * Stores a value in the ASP.NET cache under a new GUID key, with a ten-minute sliding expiration
 * and high priority, and returns that key for a later lookup.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	using System;
	using System.Web;

	public abstract class CacheEnabledOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		private static readonly TimeSpan slidingExpiration = new TimeSpan(0, 10, 0);

		protected string SaveValueInCache(object value)
		{
			string cacheKey = Guid.NewGuid().ToString(String.Empty, System.Globalization.CultureInfo.InvariantCulture);

			View.Context.Cache.Insert(cacheKey, value, slidingExpiration, System.Web.Caching.CacheItemPriority.High);
			return cacheKey;
		}
	}
}
