/*
 * Builds an in-memory snapshot of Exchange organizations from three sources: on-premises managed
 * forests, read by LDAP searches under the forest's Microsoft Exchange services container; managed
 * Azure AD domains with Exchange services; and cached M365 tenants with Exchange Online enabled.
 * BuildConfiguration walks the forests, then the tenants, and returns the organizations together
 * with change trackers that a caller can poll to decide when to rebuild. For an on-premises
 * forest, the private fetch methods fill one shared BuildExchangeConfigurationContext with
 * builders for organizations, administrative groups, mailbox databases and servers.
 * InitObjectRelationship must run after all four fetches so the builders are linked before the
 * organization objects are built. Tenant IDs already seen as Azure AD domains are skipped, so such
 * a tenant yields only one organization.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using Daldalio.Adaxes;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	internal class ExchangeConfigurationBuilder : IExchangeConfigurationBuilder
	{
		/// <summary>
		/// Supplies the forest ignore list and the check interval handed to the dirty-compare
		/// tracker.
		/// </summary>
		private readonly ExchangeConfigurationSettings configurationSettings;
		private readonly IM365TenantManager tenantManager;

		#region Constructors

		/// <summary>
		/// Wires in the process-wide settings and tenant manager instances; the other overload lets
		/// a caller pass its own.
		/// </summary>
		public ExchangeConfigurationBuilder()
			: this(ExchangeConfigurationSettings.Instance, M365TenantManager.Instance)
		{
		}

		public ExchangeConfigurationBuilder(ExchangeConfigurationSettings configurationSettings, IM365TenantManager tenantManager)
		{
			this.configurationSettings = configurationSettings;
			this.tenantManager = tenantManager;
		}

		#endregion

		#region Implementation of IExchangeConfigurationBuilder

		/// <summary>
		/// Builds a fresh result on every call and keeps nothing between calls. The token is
		/// checked only at the start of each forest iteration; the tenant loop below does not check
		/// it.
		/// </summary>
		public BuildExchangeConfigurationResult BuildConfiguration(System.Threading.CancellationToken cancellationToken)
		{
			List<IExchangeConfigurationChangesTracker> changesTrackers = new List<IExchangeConfigurationChangesTracker>();

			// Three trackers go into the result: this one receives every on-premises organization,
			// the dirty-compare tracker receives LDAP-inaccessible on-premises organizations and
			// all online ones, and the tenant tracker is seeded with the tenant list.
			ExchangeConfigurationDirectoryChangesTracker onPremiseConfigurationDirectoryChangesTracker = new ExchangeConfigurationDirectoryChangesTracker();
			changesTrackers.Add(onPremiseConfigurationDirectoryChangesTracker);

			// Constructed with this builder and the configured interval for checking organizations
			// that are not accessible via LDAP.
			DirtyCompareChangesTracker dirtyCompareChangesTracker
				= new DirtyCompareChangesTracker(configurationSettings.CheckLdapNotAccessibleOrganizationModificationsInterval, this);
			changesTrackers.Add(dirtyCompareChangesTracker);

			ManagedForest[] managedForests = ManagedDomainServices.AllManagedForests;
			List<ExchangeOrganization> organizations = new List<ExchangeOrganization>();

			// A tenant can be associated with both a managed forest and M365 scope of objects,
			// so need to account for both cases, and avoid getting duplicate organizations when
			// processing tenants while IDs of organizations found in managed forests:
			HashSet<Guid> processedOrganizationIdList = new HashSet<Guid>();

			foreach (ManagedForest managedForest in managedForests)
			{
				cancellationToken.ThrowIfCancellationRequested();

				if (managedForest.DirectoryType == DirectoryType.OnPremise)
				{
					OnPremiseExchangeOrganization exchangeOrganization = BuildOnPremiseOrganization((OnPremiseManagedForest)managedForest);

					if (exchangeOrganization != null)
					{
						onPremiseConfigurationDirectoryChangesTracker.AddOrganization(exchangeOrganization);
						// An organization whose container showed no children in the one-level
						// probe of DetermineIsOrganizationAccessibleViaLdap is also registered
						// with the dirty-compare tracker.
						if (exchangeOrganization.IsAccessibleViaLdap == false)
						{
							dirtyCompareChangesTracker.AddOrganization(exchangeOrganization);
						}
						organizations.Add(exchangeOrganization);
					}
				}
				else if (managedForest.DirectoryType == DirectoryType.AzureAD)
				{
					IList<ManagedDomain> adDomains = managedForest.ManagedDomains;
					// An Azure AD forest with no domains contributes nothing; otherwise only its
					// first domain is considered.
					if (adDomains.Count == 0)
					{
						continue;
					}

					AzureADManagedDomain azureDomain = (AzureADManagedDomain)adDomains[0];
					// Only an operating domain with Exchange services yields an organization, and
					// its Guid is recorded so the tenant with the same ID is skipped in the tenant
					// loop.
					if (azureDomain.Status.IsOperating && azureDomain.HasExchangeServices)
					{
						processedOrganizationIdList.Add(azureDomain.Guid);

						var builder = new ExchangeOnlineOrganizationBuilder(azureDomain);
						ExchangeOrganization exchangeOrganization = builder.BuildObject();

						dirtyCompareChangesTracker.AddOrganization(exchangeOrganization);
						organizations.Add(exchangeOrganization);
					}
				}
			}

			// Read once, so the tenant tracker and the loop below work on the same tenant list.
			IList<M365Tenant> mTenantsWithExchange = GetTenantsWithExchange();

            M365TenantChangesTracker m365TenantChangesTracker = new(mTenantsWithExchange, this);
			changesTrackers.Add(m365TenantChangesTracker);

			foreach (M365Tenant tenant in mTenantsWithExchange)
			{
				if (processedOrganizationIdList.Contains(tenant.Id))
				{
					// already processed and added
					continue;
				}

				ExchangeOrganization exchangeOrganization = BuildM365Organization(tenant);
				// Null when the tenant has no credential; such a tenant is still in the tenant
				// tracker but contributes no organization.
				if (exchangeOrganization != null)
				{
					dirtyCompareChangesTracker.AddOrganization(exchangeOrganization);
					organizations.Add(exchangeOrganization);
				}
			}

			ExchangeConfiguration exchangeConfiguration = new ExchangeConfiguration(organizations);
			return new BuildExchangeConfigurationResult(exchangeConfiguration, changesTrackers);
		}

		/// <summary>
		/// Returns null when GetManagedForest throws InvalidDomainException for the name. The
		/// forest must be on-premises; otherwise the cast throws InvalidCastException.
		/// </summary>
		public OnPremiseExchangeOrganization BuildOnPremiseOrganization(string forestName)
		{
			ManagedForest managedForest;
			try
			{
				managedForest = ManagedDomainServices.GetManagedForest(forestName);
			}
			catch (InvalidDomainException)
			{
				return null;
			}

			return BuildOnPremiseOrganization((OnPremiseManagedForest)managedForest);
		}

		/// <summary>
		/// Prefers a managed Azure AD domain with this ID when it is operating, then falls back to
		/// the tenant cache, and returns null when neither yields an organization. Unlike
		/// BuildConfiguration, this path does not check HasExchangeServices.
		/// </summary>
		public ExchangeOnlineOrganization BuildM365Organization(Guid tenantId)
		{
			if (ManagedDomainServices.TryGetManagedDomain(tenantId, out ManagedDomain domain))
			{
				if (domain is AzureADManagedDomain azureDomain && azureDomain.Status.IsOperating)
				{
					var builder = new ExchangeOnlineOrganizationBuilder(azureDomain);
					return (ExchangeOnlineOrganization)builder.BuildObject();
				}
			}

			M365Tenant tenant = tenantManager.Cache.GetTenant(tenantId);
			if (tenant != null)
			{
				// Binds to the private static overload, which returns null when the tenant has no
				// credential.
				return BuildM365Organization(tenant);
			}

			return null;
		}

		/// <summary>
		/// Keeps tenants with Exchange Online enabled and a non-empty associated object scope, in
		/// the order the cache returns them.
		/// </summary>
		public IList<M365Tenant> GetTenantsWithExchange()
		{
			M365Tenant[] allTenants = tenantManager.Cache.GetTenants();
			List<M365Tenant> tenantsWithExchange = new List<M365Tenant>(allTenants.Length);
			foreach (M365Tenant tenant in allTenants)
			{
				// checking that not empty - to filter out Office365 Global admin account
				if (tenant.IsExchangeOnlineEnabled && !tenant.AssociatedObjectsScope.IsEmpty)
				{
					tenantsWithExchange.Add(tenant);
				}
			}
			return tenantsWithExchange;
		}

		#endregion

		#region Non-public methods

		/// <summary>
		/// Returns null when the forest is in the ignore list, when any of its domains lacks
		/// Exchange, when it has no domains, or when no usable organization container is found.
		/// </summary>
		private OnPremiseExchangeOrganization BuildOnPremiseOrganization(OnPremiseManagedForest managedForest)
		{
			if (configurationSettings.IsForestInIgnoreList(managedForest.Name))
			{
				return null;
			}

			DN configurationNamingContextDn = null;
			// Every domain must have Exchange installed; the configuration naming context of the
			// last domain iterated is used, as that context is shared forest-wide.
			foreach (OnPremiseManagedDomain managedDomain in managedForest.ManagedDomains)
			{
				if (!managedDomain.ExchangeInstalled)
				{
					return null;
				}

				configurationNamingContextDn = new DN(managedDomain.ConfigurationNamingContext);
			}

			if (configurationNamingContextDn == null)
			{
				return null;
			}

			// Example: CN=Configuration,DC=corp,DC=example becomes CN=Microsoft
			// Exchange,CN=Services,CN=Configuration,DC=corp,DC=example.
			DN exchangeConfigurationContainerDn = new DN(configurationNamingContextDn);
			exchangeConfigurationContainerDn.AddLeaf("cn=Services");
			exchangeConfigurationContainerDn.AddLeaf("cn=Microsoft Exchange");

			// The server picked by GetObjectReplicaServerName for the container is used by every
			// later search and by the LDAP accessibility probe.
			BuildExchangeConfigurationContext context = new BuildExchangeConfigurationContext(new AdsPath(AdsiHelper.GetObjectReplicaServerName(exchangeConfigurationContainerDn), exchangeConfigurationContainerDn.ToString()));
			// Each fetch fills its own part of the context; InitObjectRelationship needs all four
			// filled before it links them.
			FetchOrganizations(context);
			FetchAdministrativeGroups(context);
			FetchExchangeMailboxDatabases(context);
			FetchExchangeServers(context);
			InitObjectRelationship(context);

			// Builders become objects only after linking, so each organization carries its
			// administrative groups, servers and databases.
			List<OnPremiseExchangeOrganization> exchangeOrganizations = new List<OnPremiseExchangeOrganization>(context.Organizations.Count);
			foreach (KeyValuePair<DN, OnPremiseExchangeOrganizationBuilder> organizationItem in context.Organizations)
			{
				exchangeOrganizations.Add((OnPremiseExchangeOrganization)organizationItem.Value.BuildObject());
			}
			if (exchangeOrganizations.Count == 0)
			{
				return null;
			}

			// When there are several Exchange organization containers within one forest,
			// it doesn't matter which container to return.
			// However, we return the first organization that has Exchange servers of Exchange 2000 or later in its administrative groups.
			OnPremiseExchangeOrganization organization = null;

			// With several organizations, the first in dictionary enumeration order that contains
			// a server of ADM_EXCHANGE_2003 or later is returned; if none does, the result is
			// null.
			if (exchangeOrganizations.Count == 1)
			{
				organization = exchangeOrganizations[0];
			}
			else
			{
				foreach (OnPremiseExchangeOrganization exchangeOrganization in exchangeOrganizations)
				{
					if (exchangeOrganization.ContainsServerOfVersionOrLater(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003))
					{
						organization = exchangeOrganization;
						break;
					}
				}
			}
			return organization;
		}

		/// <summary>
		/// Loads every organization container in one pass; a container without objectGuid is
		/// skipped, and a DN already in the context is neither probed nor replaced.
		/// </summary>
		private static void FetchOrganizations(BuildExchangeConfigurationContext context)
		{
			AdmSearchResult[] exchangeOrganizationContainers;
			using (ISearchResultIterator searchResultIterator
				= DirectorySearcherBuilder.Default(context.ExchangeConfigurationContainerPath)
				.PageSize(AdsiHelper.GetServerMaxPageSize((string)null))
				.AddPropertiesToLoad(new[]
					{
						"objectGuid",
						"description"
					})
				.Criteria(new Criteria()
						.AddType("msExchOrganizationContainer"))
				.Build()
				.ExecuteSearch())
			{
				exchangeOrganizationContainers = searchResultIterator.FetchAll();
			}

			foreach (AdmSearchResult exchangeOrganizationContainerResult in exchangeOrganizationContainers)
			{
				DN exchangeOrganizationContainerDn = new DN(exchangeOrganizationContainerResult.AdsPath.DN);
				if (context.Organizations.ContainsKey(exchangeOrganizationContainerDn))
				{
					continue;
				}

				Guid? exchangeOrganizationContainerGuid = exchangeOrganizationContainerResult.GetObjectGuid();
				if (exchangeOrganizationContainerGuid == null)
				{
					continue;
				}

				OnPremiseExchangeOrganizationBuilder exchangeOrganizationBuilder
					= new OnPremiseExchangeOrganizationBuilder(exchangeOrganizationContainerDn)
					{
						IsAccessibleViaLdap = DetermineIsOrganizationAccessibleViaLdap(context.ExchangeConfigurationContainerPath.Server, exchangeOrganizationContainerDn),
						ObjectGuid = exchangeOrganizationContainerGuid.Value
					};
				context.Organizations.Add(exchangeOrganizationContainerDn, exchangeOrganizationBuilder);
			}
		}

		/// <summary>
		/// A one-level search with size limit 1 and no properties fetches at most one child, so
		/// true means at least one child of the container was visible through this server.
		/// </summary>
		private static bool DetermineIsOrganizationAccessibleViaLdap(string server, DN organizationDN)
		{
			AdsPath adsPath = new AdsPath(server, organizationDN.ToString());

			using (ISearchResultIterator resultIterator = DirectorySearcherBuilder.Default(adsPath)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.SizeLimit(1)
				.DoNotLoadProperties()
				.Criteria(new Criteria())
				.Build()
				.ExecuteSearch())
			{
				return resultIterator.FetchAll().Length > 0;
			}
		}

		/// <summary>
		/// Adds one builder per distinct administrative group DN; a repeated DN is ignored.
		/// </summary>
		private static void FetchAdministrativeGroups(BuildExchangeConfigurationContext context)
		{
			foreach (AdmSearchResult administrativeGroupSearchResult
				in DirectorySearcherBuilder.Default(context.ExchangeConfigurationContainerPath)
					.PageSize(AdsiHelper.GetServerMaxPageSize((string)null))
					.AddPropertiesToLoad(new[]
						{
							"objectGuid",
							"description"
						})
					.Criteria(new Criteria()
							.AddType("msExchAdminGroup"))
					.Build())
			{
				DN administrativeGroupDn = new DN(administrativeGroupSearchResult.AdsPath.DN);
				if (!context.AdministrativeGroups.ContainsKey(administrativeGroupDn))
				{
					ExchangeAdministrativeGroupBuilder administrativeGroupBuilder
						= new ExchangeAdministrativeGroupBuilder(administrativeGroupDn);
					context.AdministrativeGroups.Add(administrativeGroupDn, administrativeGroupBuilder);
				}
			}
		}

		/// <summary>
		/// Each property is optional and copied only when present; missing ones leave the builder's
		/// default value, and a DN already in the context is ignored.
		/// </summary>
		private static void FetchExchangeServers(BuildExchangeConfigurationContext context)
		{
			foreach (AdmSearchResult serverSearchResult
				in DirectorySearcherBuilder.Default(context.ExchangeConfigurationContainerPath)
					.PageSize(AdsiHelper.GetServerMaxPageSize((string)null))
					.AddPropertiesToLoad(new[]
						{
							"objectGuid",
							"description",
							"serialNumber",
							"msExchServerSite",
							"networkAddress",
							"legacyExchangeDN",
							"msExchResponsibleMTAServer",
							"msExchCurrentServerRoles",
							"msExchServerRole"
						})
					.Criteria(new Criteria()
							.AddType("msExchExchangeServer"))
					.Build())
			{
				DN serverDn = new DN(serverSearchResult.AdsPath.DN);
				if (!context.Servers.ContainsKey(serverDn))
				{
					ExchangeServerBuilder serverBuilder = new ExchangeServerBuilder(serverDn);
					if (serverSearchResult.Properties.Contains("objectGuid"))
					{
						serverBuilder.ObjectGuid = new Guid((byte[])serverSearchResult.Properties["objectGuid"].Value);
					}
					if (serverSearchResult.Properties.Contains("serialNumber"))
					{
						serverBuilder.SerialNumber = (string)serverSearchResult.Properties["serialNumber"].Value;
					}
					if (serverSearchResult.Properties.Contains("msExchServerSite"))
					{
						string serverSiteDnString = (string)serverSearchResult.Properties["msExchServerSite"].Value;
						serverBuilder.SiteDN = new DN(serverSiteDnString);
					}
					if (serverSearchResult.Properties.Contains("networkAddress"))
					{
						serverBuilder.Fqdn = ExtractServerFqdn(serverSearchResult.Properties["networkAddress"]);
					}
					if (serverSearchResult.Properties.Contains("legacyExchangeDN"))
					{
						serverBuilder.LegacyExchangeDN = ((string)serverSearchResult.Properties["legacyExchangeDN"].Value);
					}
					if (serverSearchResult.Properties.Contains("msExchResponsibleMTAServer"))
					{
						serverBuilder.ResponsibleMtaServer = (string)serverSearchResult.Properties["msExchResponsibleMTAServer"].Value;
					}
					if (serverSearchResult.Properties.Contains("msExchCurrentServerRoles"))
					{
						// The attribute value is cast directly to the ExchangeServerRoles flags.
						serverBuilder.Roles = (ExchangeServerRoles)serverSearchResult.Properties["msExchCurrentServerRoles"].Value;
					}
					if (serverSearchResult.Properties.Contains("msExchServerRole"))
					{
						serverBuilder.IsFrontendServer = ((int)serverSearchResult.Properties["msExchServerRole"].Value == 1); // ADS_ROLE_FRONTEND (1)
					}

					context.Servers.Add(serverDn, serverBuilder);
				}
			}
		}

		/// <summary>
		/// Example: values {"ncalrpc:EX01", "ncacn_ip_tcp:ex01.example.com"} yield
		/// "ex01.example.com". The prefix match ignores case, the first matching value wins, and
		/// null is returned when none matches.
		/// </summary>
		private static string ExtractServerFqdn(AdmSearchResultProperty searchResultProperty)
		{
			foreach (string value in searchResultProperty.Values)
			{
				if (value.StartsWith("ncacn_ip_tcp:", StringComparison.OrdinalIgnoreCase))
				{
					return value.Substring("ncacn_ip_tcp:".Length);
				}
			}
			return null;
		}

		/// <summary>
		/// Only databases with msExchOwningServer are kept, since InitObjectRelationship links each
		/// one through its server DN; no duplicate check is made.
		/// </summary>
		private static void FetchExchangeMailboxDatabases(BuildExchangeConfigurationContext context)
		{
			foreach (AdmSearchResult mailboxDatabaseSearchResult
				in DirectorySearcherBuilder.Default(context.ExchangeConfigurationContainerPath)
					.PageSize(AdsiHelper.GetServerMaxPageSize((string)null))
					.AddPropertiesToLoad(new[]
						{
							"objectGuid",
							"description",
							"msExchOwningServer",
							"mDBStorageQuota",
							"mDBOverQuotaLimit",
							"mDBOverHardQuotaLimit",
							"garbageCollPeriod",
							"deletedItemFlags"
						})
					.Criteria(new Criteria()
							.AddType("msExchPrivateMDB"))
					.Build())
			{
				if (mailboxDatabaseSearchResult.Properties.Contains("msExchOwningServer"))
				{
					ExchangeMailboxDatabaseBuilder mailboxDatabaseBuilder = new ExchangeMailboxDatabaseBuilder(mailboxDatabaseSearchResult);
					context.MailboxDatabases.Add(mailboxDatabaseBuilder);
				}
			}
		}

		private static void InitObjectRelationship(BuildExchangeConfigurationContext context)
		{
			// link mailbox databases with Exchange servers
			foreach (ExchangeMailboxDatabaseBuilder mailboxDatabaseBuilder in context.MailboxDatabases)
			{
				ExchangeServerBuilder serverBuilder;
				// A database whose server DN matches no fetched server is not attached to any
				// server.
				if (context.Servers.TryGetValue(mailboxDatabaseBuilder.ServerDn, out serverBuilder))
				{
					serverBuilder.MailboxDatabases.Add(mailboxDatabaseBuilder);
				}
			}

			// link Exchange servers with administrative groups
			foreach (KeyValuePair<DN, ExchangeServerBuilder> serverPair in context.Servers)
			{
				// A server object sits two levels below its administrative group:
				// CN=EX01,CN=Servers,CN=AG1,... gives CN=AG1,....
				DN administrativeGroupDN = serverPair.Value.DN.Parent.Parent;

				ExchangeAdministrativeGroupBuilder administrativeGroupBuilder;
				if (context.AdministrativeGroups.TryGetValue(administrativeGroupDN, out administrativeGroupBuilder))
				{
					serverPair.Value.AdministrativeGroupDN = administrativeGroupDN;
					administrativeGroupBuilder.Servers.Add(serverPair.Value);
				}
				else
				{
					// Search for administrative group above the initial administrative group
					// because sometimes Adaxes cannot read the corresponding administrative group.
					// The problem is transitive - maybe another administrative group should be read too.
					foreach (KeyValuePair<DN, ExchangeAdministrativeGroupBuilder> administrativeGroupPair in context.AdministrativeGroups)
					{
						// The first group in dictionary order that is an ancestor of the server
						// receives it, while AdministrativeGroupDN still records the grandparent
						// DN computed above.
						if (serverPair.Key.IsDescendantOf(administrativeGroupPair.Key))
						{
							serverPair.Value.AdministrativeGroupDN = administrativeGroupDN;
							administrativeGroupPair.Value.Servers.Add(serverPair.Value);
							break;
						}
					}

					// With no ancestor group found, a builder is made for the grandparent DN and
					// stored in the context, so later servers in the same group find it by direct
					// lookup.
					if (serverPair.Value.AdministrativeGroupDN == null)
					{
						administrativeGroupBuilder = new ExchangeAdministrativeGroupBuilder(administrativeGroupDN);
						serverPair.Value.AdministrativeGroupDN = administrativeGroupDN;
						administrativeGroupBuilder.Servers.Add(serverPair.Value);

						context.AdministrativeGroups.Add(administrativeGroupDN, administrativeGroupBuilder);
					}
				}
			}

			// link administrative groups with Exchange organizations
			foreach (KeyValuePair<DN, ExchangeAdministrativeGroupBuilder> administrativeGroupPair in context.AdministrativeGroups)
			{
				foreach (KeyValuePair<DN, OnPremiseExchangeOrganizationBuilder> organizationPair in context.Organizations)
				{
					// A group is attached to every organization that is its ancestor;
					// OrganizationDn keeps the last match.
					if (administrativeGroupPair.Key.IsDescendantOf(organizationPair.Key))
					{
						administrativeGroupPair.Value.OrganizationDn = organizationPair.Key;
						organizationPair.Value.AdministrativeGroups.Add(administrativeGroupPair.Value);
					}
				}
			}
		}

		/// <summary>
		/// Tenants without a credential yield null, so no online organization is built for them.
		/// </summary>
		private static ExchangeOnlineOrganization BuildM365Organization(M365Tenant tenant)
		{
			if (tenant.Credential == null)
			{
				return null;
			}

			var builder = new ExchangeOnlineOrganizationBuilder(tenant);
			return (ExchangeOnlineOrganization)builder.BuildObject();
		}
		#endregion
	} // ExchangeConfigurationBuilder
} // Daldalio.Adaxes.Adsi.Exchange.Configuration
