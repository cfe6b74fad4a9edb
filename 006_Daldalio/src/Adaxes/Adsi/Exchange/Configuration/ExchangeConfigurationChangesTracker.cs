/*
 * Base for the trackers the cache polls; HasChanged returning true makes it rebuild the whole
 * configuration.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	internal abstract class ExchangeConfigurationChangesTracker : IExchangeConfigurationChangesTracker
	{
		protected ExchangeConfigurationChangesTracker()
		{
		}

		public abstract bool HasChanged();
	}
}
