using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Http.Swagger;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

/// <summary>
/// Gets, for each directory object, the reason why automapping cannot be set, if any.
/// </summary>
public class CanSetAutomappingRequest : DirectoryObjectsRequestBase, IRequest<ExchangeNoAutomappingReason?[]>;

/// <summary>
/// Gets a list of expansion servers.
/// </summary>
public class GetExpansionServersRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>;

/// <summary>
/// Gets an expansion server by its identifier.
/// </summary>
public class GetExpansionServerRequest : IRequest<ExchangeConfigurationObjectDto>
{
	/// <summary>
	/// Gets or sets the expansion server identifier.
	/// </summary>
	public string Id { get; set; }
}

/// <summary>
/// Gets a list of UM dial plans.
/// </summary>
public class GetUmDialPlansRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>;

/// <summary>
/// Gets a list of SharingPolicies.
/// </summary>
public class GetSharingPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>;

/// <summary>
/// Gets a sharing policy by its unique identifier.
/// </summary>
public class GetSharingPolicyRequest : IRequest<ExchangeConfigurationObjectDto>
{
	/// <summary>
	/// Gets or sets sharing policy's unique identifier.
	/// </summary>
	public string Id { get; set; }
}

/// <summary>
/// Gets a list of RoleAssignmentPolicies.
/// </summary>
public class GetRoleAssignmentPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>;

/// <summary>
/// Gets a role assignment policy by its unique identifier.
/// </summary>
public class GetRoleAssignmentPolicyRequest : IRequest<ExchangeConfigurationObjectDto>
{
	/// <summary>
	/// Gets or sets role assignment policy's unique identifier.
	/// </summary>
	public string Id { get; set; }
}

/// <summary>
/// Gets a list of RetentionPolicies.
/// </summary>
public class GetRetentionPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>;

/// <summary>
/// Gets a retention policy by its unique identifier.
/// </summary>
public class GetRetentionPolicyRequest : IRequest<ExchangeConfigurationObjectDto>
{
	/// <summary>
	/// Gets or sets retention policy's unique identifier.
	/// </summary>
	public string Id { get; set; }
}

/// <summary>
/// Gets a list of AddressBookPolicies.
/// </summary>
public class GetAddressBookPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>;

/// <summary>
/// Gets an address book policy by its unique identifier.
/// </summary>
public class GetAddressBookPolicyRequest : IRequest<ExchangeConfigurationObjectDto>
{
	/// <summary>
	/// Gets or sets address book policy's unique identifier.
	/// </summary>
	public string Id { get; set; }
}

/// <summary>
/// Gets a list of OwaMailboxPolicies.
/// </summary>
public class GetOwaMailboxPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>;

/// <summary>
/// Gets an OwaMailboxPolicy by its unique identifier.
/// </summary>
public class GetOwaMailboxPolicyRequest : IRequest<ExchangeConfigurationObjectDto>
{
	/// <summary>
	/// Gets or sets OWA mailbox policy's unique identifier.
	/// </summary>
	public string Id { get; set; }
}

/// <summary>
/// Gets a list of MobileDevicesPolicies.
/// </summary>
public class GetMobileDevicesPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>;

/// <summary>
/// Gets a MobileDevicesPolicy by its unique identifier.
/// </summary>
public class GetMobileDevicesPolicyRequest : IRequest<ExchangeConfigurationObjectDto>
{
	/// <summary>
	/// Gets or sets mobile devices policy's unique identifier.
	/// </summary>
	public string Id { get; set; }
}

/// <summary>
/// Gets a list of ActiveSyncPolicies.
/// </summary>
public class GetActiveSyncPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>;

/// <summary>
/// Gets an ActiveSyncPolicy by its unique identifier.
/// </summary>
public class GetActiveSyncPolicyRequest : IRequest<ExchangeConfigurationObjectDto>
{
	/// <summary>
	/// Gets or sets ActiveSync policy's unique identifier.
	/// </summary>
	public string Id { get; set; }
}

/// <summary>
/// Gets a list of dial UM mailbox policies.
/// </summary>
public class GetUmMailboxPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>
{
	/// <summary>
	/// Gets or sets whether the returned list should include policies containing dial plans only in the
	/// specified partition.
	/// </summary>
	public bool FilterPoliciesByDialPlan { get; set; } = true;
}

/// <summary>
/// Gets a list of mail database objects.
/// </summary>
public class GetMailboxDatabasesRequest : DirectoryObjectsRequestBase, IRequest<IList<MailboxDatabaseDto>>, IManagedDomainsRequest
{
	/// <summary>
	/// Gets or sets the list of managed domains to query within.
	/// </summary>
	public string[] Domains { get; set; }

	/// <summary>
	/// Gets or sets IDs of queried databases.
	/// </summary>
	public Guid[] Ids { get; set; }
}

/// <summary>
/// Gets a database with the specified ID.
/// </summary>
public class GetMailboxDatabaseRequest : IRequest<MailboxDatabaseDto>
{
	/// <summary>
	/// Gets or sets the queried database ID.
	/// </summary>
	public Guid Id { get; set; }
}

/// <summary>
/// Gets a list of supported Exchange Server versions.
/// </summary>
[ResponseType(typeof(ExchangeVersion[]))]
public class GetExchangeServerVersionsRequest : IRequest<ExchangeVersion[]>;
