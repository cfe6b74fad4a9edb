/*
 * A single shared instance gives out one restrictor per configuration name and keeps it in a
 * case-insensitive cache. A cached entry is reused only while the configuration's hash code
 * matches the one it was built with, and otherwise a new restrictor replaces it. One lock around
 * the lookup and the construction keeps concurrent requests from reading or writing the dictionary
 * at the same time.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	[ServiceRegistration(typeof(IConfigurationRestrictorProvider), ServiceRegistrationScope.SingleInstance)]
	internal class AppConfigurationRestrictorProvider : ConfigurationRestrictorProvider
	{
		/// <summary>
		/// Pairs a built restrictor with the hash code of the configuration it was built from, so a
		/// later request can tell whether that configuration changed.
		/// </summary>
		private class RestrictorCacheItem
		{
			private readonly IAppConfigurationRestrictor restrictor;
			private readonly int configurationHashCode;


			public RestrictorCacheItem(IAppConfigurationRestrictor restrictor, int configurationHashCode)
			{
				this.restrictor = restrictor;
				this.configurationHashCode = configurationHashCode;
			}


			public IAppConfigurationRestrictor Restrictor => restrictor;
			public int ConfigurationHashCode => configurationHashCode;
		}


		/// <summary>
		/// Because names are compared ignoring case, names that differ only in letter case share
		/// one cache entry.
		/// </summary>
		private readonly Dictionary<string, RestrictorCacheItem> restrictorsCache = new Dictionary<string, RestrictorCacheItem>(StringComparer.OrdinalIgnoreCase);


		public override IConfigurationRestrictor GetRestrictor(WebInterfaceConfigurationBase configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			int configurationHashCode = configuration.GetHashCode();
			RestrictorCacheItem restrictorCacheItem;

			lock (restrictorsCache)
			{
				// A cache hit needs both the same name and an equal hash code. A mismatch falls
				// through and rebuilds, and the new item overwrites the old one.
				if (restrictorsCache.TryGetValue(configuration.Name, out restrictorCacheItem) &&
					restrictorCacheItem.ConfigurationHashCode == configurationHashCode)
				{
					return restrictorCacheItem.Restrictor;
				}

				IAppConfigurationRestrictor restrictor;

				switch (configuration.Type)
				{
					case WebInterfaceConfigurationType.CommonSignIn:
						restrictor = new CommonSignInConfigurationRestrictor((CommonSignInConfiguration)configuration);
						break;

					case WebInterfaceConfigurationType.WebInterface:
						// WebInterface configurations are split further: REST API apps get a
						// RestApiConfigurationRestrictor and the rest get the web UI restrictor.
						restrictor = configuration.IsRestApiApp() ? 
							new RestApiConfigurationRestrictor((WebInterfaceConfiguration)configuration) :
							new WebUITypeConfigurationRestrictor((WebInterfaceConfiguration)configuration);
						break;

					default:
						// Unhandled configuration types produce null. Null is never cached, so
						// each such call runs the switch again and returns null.
						restrictor = null;
						break;
				}


				if (restrictor != null)
				{
					restrictorsCache[configuration.Name] = new RestrictorCacheItem(restrictor, configurationHashCode);
				}

				return restrictor;
			}
		}
	}
}
