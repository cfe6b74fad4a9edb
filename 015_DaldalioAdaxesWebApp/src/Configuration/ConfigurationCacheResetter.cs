/*
 * Lets other application domains reset the Web UI configuration cache through a remoting object
 * whose lease never expires. Reset drops the cached configuration items and clears the cached
 * modifiers.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

namespace Daldalio.Adaxes.Web.App.Configuration
{
	public class ConfigurationCacheResetter : MarshalByRefObject, IConfigurationCacheResetter
	{
		private readonly IWebUIConfigurationProviderCache configurationCache;

		#region .ctor

		/// <summary>
		/// Null is rejected here, so Reset never needs to check the cache.
		/// </summary>
		public ConfigurationCacheResetter(IWebUIConfigurationProviderCache configurationCache)
		{
			if (configurationCache == null)
			{
				throw new ArgumentNullException(nameof(configurationCache));
			}
			this.configurationCache = configurationCache;
		}

		#endregion

		#region IConfigurationCacheResetter implementation

		public void Reset()
		{
			configurationCache.ClearConfigurationItems();
			configurationCache.SetModifiersCache(null);
		}

		#endregion

		public override object InitializeLifetimeService()
		{
			// lease has infinite lifetime
			return null;
		}
	}
}
