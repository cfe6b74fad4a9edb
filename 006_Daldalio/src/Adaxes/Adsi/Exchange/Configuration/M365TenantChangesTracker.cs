using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Tracks changes of the cloud EX (M365 organization / tenant).
	/// </summary>
	internal class M365TenantChangesTracker : ExchangeConfigurationChangesTracker
	{
		private readonly Dictionary<Guid, M365Tenant> tenantsMap;
		private readonly IExchangeConfigurationBuilder builder;

		/// <summary>
		/// Initializes a new instance of the <see cref="M365TenantChangesTracker"/> class.
		/// </summary>
		/// <param name="tenants">The known tenants.</param>
		/// <param name="builder">The builder.</param>
		public M365TenantChangesTracker(IList<M365Tenant> tenants, IExchangeConfigurationBuilder builder)
		{
			// Duplicate tenant ids keep the first tenant seen, so a later duplicate with other
			// credentials is ignored.
			tenantsMap = new Dictionary<Guid, M365Tenant>(tenants.Count);
			foreach (M365Tenant tenant in tenants)
			{
				if (!tenantsMap.ContainsKey(tenant.Id))
				{
					tenantsMap.Add(tenant.Id, tenant);
				}
			}

			this.builder = builder;
		}

		/// <inheritdoc/>
		public override bool HasChanged()
		{
			var newTenants = builder.GetTenantsWithExchange();
			// A differing count is reported as a change before any ids are compared; if the new
			// list repeats an id the counts differ and this also reports a change.
			if (newTenants.Count != tenantsMap.Count)
			{
				return true;
			}

			foreach (var newTenant in newTenants)
			{
				if (!tenantsMap.TryGetValue(newTenant.Id, out var oldTenant))
				{
					return true;
				}

				// we care only about the updated admin credentials
				if (newTenant.Credential == null || oldTenant.Credential == null)
				{
					if (newTenant.Credential == null && oldTenant.Credential == null)
					{
						continue;
					}
					
					return true;
				}
				else
				{
					// Relies on the credential type's Equals; a type with only reference equality
					// would report every refresh as a change.
					if (!oldTenant.Credential.Equals(newTenant.Credential))
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
