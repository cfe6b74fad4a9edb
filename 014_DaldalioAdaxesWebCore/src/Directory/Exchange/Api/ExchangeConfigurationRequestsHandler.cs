/*
 * Answers MediatR queries for Exchange configuration data: mailbox databases, several kinds of
 * configuration objects such as policies, expansion servers and UM dial plans, and Exchange server
 * versions. Every mailbox database query first passes a host setting check. It then reads from
 * exactly one source, chosen in this order: explicit GUIDs, given directory objects through the
 * backend RootDSE, or a walk over the managed domains' forests. List requests for configuration
 * objects pass the requested directory objects to IExchangeQueries. Single-object requests load
 * the whole list for the type and pick the entry whose Id matches case-insensitively. Both helpers
 * and all handlers share the injected managed-domain utilities and Exchange queries, along with
 * the base context's directory object provider.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

// Each attribute names one IRequestHandler interface that the class implements, so a new request
// type appears both here and in the interface list below.
[ServiceRegistration(typeof(IRequestHandler<GetMailboxDatabasesRequest, IList<MailboxDatabaseDto>>))]
[ServiceRegistration(typeof(IRequestHandler<GetMailboxDatabaseRequest, MailboxDatabaseDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetExpansionServersRequest, ExchangeConfigurationObjectDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetExpansionServerRequest, ExchangeConfigurationObjectDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetUmDialPlansRequest, ExchangeConfigurationObjectDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetUmMailboxPoliciesRequest, ExchangeConfigurationObjectDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetSharingPoliciesRequest, ExchangeConfigurationObjectDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetSharingPolicyRequest, ExchangeConfigurationObjectDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetRoleAssignmentPoliciesRequest, ExchangeConfigurationObjectDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetRoleAssignmentPolicyRequest, ExchangeConfigurationObjectDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetRetentionPoliciesRequest, ExchangeConfigurationObjectDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetRetentionPolicyRequest, ExchangeConfigurationObjectDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetAddressBookPoliciesRequest, ExchangeConfigurationObjectDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetAddressBookPolicyRequest, ExchangeConfigurationObjectDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetOwaMailboxPoliciesRequest, ExchangeConfigurationObjectDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetOwaMailboxPolicyRequest, ExchangeConfigurationObjectDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetMobileDevicesPoliciesRequest, ExchangeConfigurationObjectDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetMobileDevicesPolicyRequest, ExchangeConfigurationObjectDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetActiveSyncPoliciesRequest, ExchangeConfigurationObjectDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetActiveSyncPolicyRequest, ExchangeConfigurationObjectDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetExchangeServerVersionsRequest, ExchangeVersion[]>))]
public class ExchangeConfigurationRequestsHandler : DirectoryObjectRequestHandlerBase,
	IRequestHandler<GetMailboxDatabasesRequest, IList<MailboxDatabaseDto>>,
	IRequestHandler<GetMailboxDatabaseRequest, MailboxDatabaseDto>,
	IRequestHandler<GetExpansionServersRequest, ExchangeConfigurationObjectDto[]>,
	IRequestHandler<GetExpansionServerRequest, ExchangeConfigurationObjectDto>,
	IRequestHandler<GetUmDialPlansRequest, ExchangeConfigurationObjectDto[]>,
	IRequestHandler<GetUmMailboxPoliciesRequest, ExchangeConfigurationObjectDto[]>,
	IRequestHandler<GetSharingPoliciesRequest, ExchangeConfigurationObjectDto[]>,
	IRequestHandler<GetSharingPolicyRequest, ExchangeConfigurationObjectDto>,
	IRequestHandler<GetRoleAssignmentPoliciesRequest, ExchangeConfigurationObjectDto[]>,
	IRequestHandler<GetRoleAssignmentPolicyRequest, ExchangeConfigurationObjectDto>,
	IRequestHandler<GetRetentionPoliciesRequest, ExchangeConfigurationObjectDto[]>,
	IRequestHandler<GetRetentionPolicyRequest, ExchangeConfigurationObjectDto>,
	IRequestHandler<GetAddressBookPoliciesRequest, ExchangeConfigurationObjectDto[]>,
	IRequestHandler<GetAddressBookPolicyRequest, ExchangeConfigurationObjectDto>,
	IRequestHandler<GetOwaMailboxPoliciesRequest, ExchangeConfigurationObjectDto[]>,
	IRequestHandler<GetOwaMailboxPolicyRequest, ExchangeConfigurationObjectDto>,
	IRequestHandler<GetMobileDevicesPoliciesRequest, ExchangeConfigurationObjectDto[]>,
	IRequestHandler<GetMobileDevicesPolicyRequest, ExchangeConfigurationObjectDto>,
	IRequestHandler<GetActiveSyncPoliciesRequest, ExchangeConfigurationObjectDto[]>,
	IRequestHandler<GetActiveSyncPolicyRequest, ExchangeConfigurationObjectDto>,
	IRequestHandler<GetExchangeServerVersionsRequest, ExchangeVersion[]>
{
	// Used only by the managed-domain walk that lists mailbox databases when the request names no
	// IDs and no directory objects.
	private readonly IManagedDomainsUtils managedDomains;
	// Serves configuration-object lookups, UM mailbox policies and server versions. The query
	// methods other than GetExchangeServerVersions are called synchronously, and their results are
	// wrapped in completed tasks.
	private readonly IExchangeQueries exchangeQueries;

	public ExchangeConfigurationRequestsHandler(
		IDirectoryObjectRequestHandlerContext context,
		IManagedDomainsUtils managedDomains,
		IExchangeQueries exchangeQueries)
		: base(context)
	{
		this.managedDomains = managedDomains;
		this.exchangeQueries = exchangeQueries;
	}

	// Only the first non-empty input is used: Ids, then DirectoryObjects, then Domains. For
	// example, a request with both Ids and Domains returns just the databases for the Ids and
	// ignores Domains.
	public async Task<IList<MailboxDatabaseDto>> Handle(
		GetMailboxDatabasesRequest request,
		CancellationToken cancellationToken)
	{
		// The check runs before any branch, so even a request with no inputs throws
		// ActionNotAllowedException when mailbox storages are disallowed.
		EnsureGetMailboxStoragesAllowed();

		if (!request.Ids.IsNullOrEmpty())
		{
			// The result keeps the order of Ids and is sized for all of them. Unknown IDs, and IDs
			// that resolve to a non-database object, are skipped, so the list can be shorter. A
			// repeated ID adds its database twice.
			var result = new List<MailboxDatabaseDto>(request.Ids.Length);
			foreach (var id in request.Ids)
			{
				// Lookups are awaited one at a time, one directory call per ID.
				var database = await GetMailboxDatabaseAsync(id);

				if (database != null)
				{
					result.Add(database);
				}
			}

			return result;
		}

		// Database lookup for given directory objects goes through the backend RootDSE
		// (the well-known object that answers mailbox database queries), not through each domain.
		if (!request.DirectoryObjects.IsNullOrEmpty())
		{
			var wellKnownObject = await Context.DirectoryObjectProvider
				.GetWellKnownObjectAsync(WellKnownDirectoryObject.BackendRootDse);
			var databaseQueries = wellKnownObject.As<IExchangeMailboxDatabaseQueries>();

			// The databases come back in the order returned by GetMailboxDatabases, each converted
			// to a DTO.
			return Array.ConvertAll(
				databaseQueries.GetMailboxDatabases(request.DirectoryObjects),
				db => db.ToDatabaseDto());
		}

		IReadOnlyList<ManagedDomainInfo> domains;

		// With no domain names, the on-premise managed domains from GetDomains are used. Otherwise
		// only the named domains are resolved.
		if (request.Domains.IsNullOrEmpty())
		{
			domains = managedDomains.GetDomains(DirectoryTypes.OnPremise, true);
		}
		else
		{
			domains = managedDomains.GetDomains(request.Domains);
		}

		var databases = new List<MailboxDatabaseDto>();
		// Each domain's object DN is built under this container by adding a dc leaf holding the
		// domain name.
		var managedDomainsContainerDN = new DN(Context.DirectoryObjectProvider.GetWellKnownObjectDN(
			WellKnownDirectoryObject.ManagedDomains));

		// Create a unique list of forests that hold managed domains.
		var processedForests = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		// A domain is queried only if it is Running, has an on-premise Exchange organization, and
		// is the first such domain of its forest. Because processedForests.Add comes last in the
		// condition, a stopped domain does not claim its forest. For example, with a stopped
		// a.corp and a running b.corp in forest corp, b.corp is still queried.
		foreach (var managedDomain in domains)
		{
			// here we are interested in all Exchange servers, connected to our domains
			if (managedDomain.Status == ManagedDomainStatus.Running
				&& managedDomain.AvailableExchangeOrganizationTypes.HasFlag(ExchangeOrgTypes.OnPremise)
				&& processedForests.Add(managedDomain.ForestName))
			{
				// Each domain gets its own DN object built from the container DN, and AddLeaf then
				// appends the dc leaf to that object.
				var domainDN = new DN(managedDomainsContainerDN);
				domainDN.AddLeaf(new Rdn("dc", managedDomain.Name));

				var managedDomainObject = await Context.DirectoryObjectProvider
					.GetObjectAsync<IDirectoryObject>(new DNDirectoryObjectKey(domainDN));
				// Servers are discovered through the managed domain object, so all servers
				// reachable from that forest's first qualifying domain are covered.
				var servers = managedDomainObject.As<IManagedDomainExchangeOps>()
					.FindAvailableExchangeServers();

				foreach (var server in servers)
				{
					var storages = server.GetMailboxDatabases();

					// Databases from every server are appended without removing duplicates.
					databases.AddRange(Array.ConvertAll(storages, db => db.ToDatabaseDto()));
				}
			}
		}

		// The list is empty when no domain qualifies.
		return databases;
	}

	// Shares the lookup with the ID branch above, but turns a null result into
	// ItemNotFoundException. That null covers both a missing object and an object of the wrong
	// type.
	public async Task<MailboxDatabaseDto> Handle(
		GetMailboxDatabaseRequest request,
		CancellationToken cancellationToken)
	{
		EnsureGetMailboxStoragesAllowed();

		var database = await GetMailboxDatabaseAsync(request.Id);

		if (database == null)
		{
			throw new ItemNotFoundException(Strings.ObjectNotExist);
		}

		return database;
	}

	// Each list handler below differs only in the ExchangeConfigurationObjectType constant it
	// passes to GetConfigurationObjects.
	public Task<ExchangeConfigurationObjectDto[]> Handle(
		GetExpansionServersRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObjects(request, ExchangeConfigurationObjectType.ExpansionServer);
	}

	// Each single-object handler below resolves to null when nothing matches, unlike the mailbox
	// database lookup, which throws.
	public Task<ExchangeConfigurationObjectDto> Handle(
		GetExpansionServerRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObject(ExchangeConfigurationObjectType.ExpansionServer, request.Id);
	}

	public Task<ExchangeConfigurationObjectDto[]> Handle(
		GetUmDialPlansRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObjects(request, ExchangeConfigurationObjectType.UMDialPlan);
	}

	public Task<ExchangeConfigurationObjectDto[]> Handle(
		GetSharingPoliciesRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObjects(request, ExchangeConfigurationObjectType.SharingPolicy);
	}

	public Task<ExchangeConfigurationObjectDto> Handle(
		GetSharingPolicyRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObject(ExchangeConfigurationObjectType.SharingPolicy, request.Id);
	}

	public Task<ExchangeConfigurationObjectDto[]> Handle(
		GetRoleAssignmentPoliciesRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObjects(request, ExchangeConfigurationObjectType.RoleAssignmentPolicy);
	}

	public Task<ExchangeConfigurationObjectDto> Handle(
		GetRoleAssignmentPolicyRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObject(ExchangeConfigurationObjectType.RoleAssignmentPolicy, request.Id);
	}

	public Task<ExchangeConfigurationObjectDto[]> Handle(
		GetRetentionPoliciesRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObjects(request, ExchangeConfigurationObjectType.RetentionPolicy);
	}

	public Task<ExchangeConfigurationObjectDto> Handle(
		GetRetentionPolicyRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObject(ExchangeConfigurationObjectType.RetentionPolicy, request.Id);
	}

	public Task<ExchangeConfigurationObjectDto[]> Handle(
		GetAddressBookPoliciesRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObjects(request, ExchangeConfigurationObjectType.AddressBookPolicy);
	}

	public Task<ExchangeConfigurationObjectDto> Handle(
		GetAddressBookPolicyRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObject(ExchangeConfigurationObjectType.AddressBookPolicy, request.Id);
	}

	public Task<ExchangeConfigurationObjectDto[]> Handle(
		GetOwaMailboxPoliciesRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObjects(request, ExchangeConfigurationObjectType.OwaMailboxPolicy);
	}

	public Task<ExchangeConfigurationObjectDto> Handle(
		GetOwaMailboxPolicyRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObject(ExchangeConfigurationObjectType.OwaMailboxPolicy, request.Id);
	}

	public Task<ExchangeConfigurationObjectDto[]> Handle(
		GetMobileDevicesPoliciesRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObjects(request, ExchangeConfigurationObjectType.MobileDeviceMailboxPolicy);
	}

	public Task<ExchangeConfigurationObjectDto> Handle(
		GetMobileDevicesPolicyRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObject(ExchangeConfigurationObjectType.MobileDeviceMailboxPolicy, request.Id);
	}

	public Task<ExchangeConfigurationObjectDto[]> Handle(
		GetActiveSyncPoliciesRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObjects(request, ExchangeConfigurationObjectType.ActiveSyncMailboxPolicy);
	}

	public Task<ExchangeConfigurationObjectDto> Handle(
		GetActiveSyncPolicyRequest request,
		CancellationToken cancellationToken)
	{
		return GetConfigurationObject(ExchangeConfigurationObjectType.ActiveSyncMailboxPolicy, request.Id);
	}

	// FilterPoliciesByDialPlan defaults to true in the request, so callers who leave it unset get
	// the filtered list.
	public Task<ExchangeConfigurationObjectDto[]> Handle(
		GetUmMailboxPoliciesRequest request,
		CancellationToken cancellationToken)
	{
		return Task.FromResult(exchangeQueries.GetUMMailboxPolicies(
			request.DirectoryObjects,
			request.FilterPoliciesByDialPlan));
	}

	// The request has no fields, so fixed arguments are passed and the query's task is awaited
	// directly.
	public async Task<ExchangeVersion[]> Handle(
		GetExchangeServerVersionsRequest request,
		CancellationToken cancellationToken)
	{
		return await exchangeQueries.GetExchangeServerVersions(null, false);
	}

	// Only DirectoryObjects from the request is used. The synchronous query result is wrapped in a
	// completed task.
	private Task<ExchangeConfigurationObjectDto[]> GetConfigurationObjects(
		GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto> request,
		ExchangeConfigurationObjectType objectType)
	{
		return Task.FromResult(exchangeQueries.GetConfigurationObjects(objectType, request.DirectoryObjects));
	}

	// Loads every object of the type with a null scope, then scans linearly for the first Id equal
	// to id under OrdinalIgnoreCase. For example, "ABC" matches an object with Id "abc". A null id
	// matches only an object whose Id is null.
	private Task<ExchangeConfigurationObjectDto> GetConfigurationObject(
		ExchangeConfigurationObjectType objectType,
		string id)
	{
		var objects = exchangeQueries.GetConfigurationObjects(objectType, null);

		if (objects != null)
		{
			foreach (var o in objects)
			{
				if (string.Equals(o.Id, id, StringComparison.OrdinalIgnoreCase))
				{
					return Task.FromResult(o);
				}
			}
		}

		// Reached when the query returns null or nothing matches, so callers get a null result
		// instead of an exception.
		return Task.FromResult((ExchangeConfigurationObjectDto)null);
	}

	// Gates every mailbox database handler on the host application operations setting.
	private void EnsureGetMailboxStoragesAllowed()
	{
		if (!HostAppOperationsSettings.IsMailboxStoragesAllowed())
		{
			throw new ActionNotAllowedException();
		}
	}

	// Resolves the database by its GUID key and converts it to a DTO. A missing object or an
	// object that is not an IExchangeStorageDatabase yields null, and any other exception reaches
	// the caller.
	private async Task<MailboxDatabaseDto> GetMailboxDatabaseAsync(Guid databaseId)
	{
		try
		{
			var key = new GuidDirectoryObjectKey(databaseId);
			var database = await Context.DirectoryObjectProvider
				.GetObjectAsync<IExchangeStorageDatabase>(key);

			return database.ToDatabaseDto();
		}
		catch (Adsi.Exceptions.DirectoryObjectNotFoundException)
		{
			return null;
		}
		catch (InappropriateDirectoryObjectException)
		{
			return null;
		}
	}
}
