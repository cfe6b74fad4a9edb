/*
 * Declares Exchange configuration types: server-role bit flags, on-premise versus online location,
 * a change tracker, and a builder that produces the whole configuration under a cancellation
 * token, one forest's on-premise organization, one tenant's online organization, or the tenants
 * with Exchange.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Threading;

using Daldalio.Adaxes.Adsi.Exchange.Ews;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Serialization;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	[Flags]
	internal enum ExchangeServerRoles
	{
		None = 0,
		Mailbox = 0x0002,
		ClientAccess = 0x0004,
		UnifiedMessaging = 0x0010,
		HubTransport = 0x0020,
		Edge = 0x0040,
		/// <summary>
		/// All is the OR of every role above: 0x02 + 0x04 + 0x10 + 0x20 + 0x40 = 0x76.
		/// </summary>
		All = 0x0076
	}
	
	internal enum ExchangeLocation
	{
		OnPremise,
		ExchangeOnline,
	}

	internal interface IExchangeConfigurationChangesTracker
	{
		bool HasChanged();
	}

	internal interface IExchangeConfigurationBuilder
	{
		BuildExchangeConfigurationResult BuildConfiguration(CancellationToken cancellationToken);
		OnPremiseExchangeOrganization BuildOnPremiseOrganization(string forestName);
		ExchangeOnlineOrganization BuildM365Organization(Guid tenantId);
		IList<M365Tenant> GetTenantsWithExchange();
	}
}
