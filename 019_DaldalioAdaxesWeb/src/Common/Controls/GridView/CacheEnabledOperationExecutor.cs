/*
 * Stores a value in the ASP.NET cache under a new GUID key and returns the key to the subclass.
 * Each entry has a ten-minute sliding expiration and high priority.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Caching;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public abstract class CacheEnabledOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		private static readonly TimeSpan slidingExpiration = new TimeSpan(0, 10, 0);

		protected string SaveValueInCache(object value)
		{
			// An empty format string gives the default hyphenated GUID form.
			string key = Guid.NewGuid().ToString(string.Empty, CultureInfo.InvariantCulture);
			View.Context.Cache.Insert(key, value, slidingExpiration, CacheItemPriority.High);

			return key;
		}
	}
}
