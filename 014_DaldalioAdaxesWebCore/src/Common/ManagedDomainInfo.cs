/*
 * Carries init-only facts about a managed directory domain: identity, names, functional levels,
 * status, Exchange organization types, recycle bin state and UPN suffixes. These are set once at
 * construction and projected into a DirectoryDomainDnsDto for callers.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using DirectoryDomainDnsDto = Daldalio.Adaxes.Models.Directory.DirectoryDomainDnsDto;

namespace Daldalio.Adaxes.Web.Core.Common;

/// <summary>Holds basic information about directory domains, used for internal needs.</summary>
public class ManagedDomainInfo
{
    public Guid Guid { get; init; }

    public string? Name { get; init; }

    public string? DisplayName { get; init; }

    public string? NetbiosName { get; init; }

    public string? ForestName { get; init; }

    public ManagedDomainStatus Status { get; init; }

    public string? DefaultNamingContext { get; init; }

    public DomainFunctionalLevel Mode { get; init; }

    public ForestFunctionalLevel? ForestMode { get; init; }

    public ExchangeOrgTypes AvailableExchangeOrganizationTypes { get; init; }

    public bool IsRecycleBinEnabled { get; init; }

    public DirectoryType DomainType { get; init; }

    public string? DefaultUpnSuffix { get; init; }

    /// <summary>
    /// Both the array and its elements may be null.
    /// </summary>
    public string?[]? UpnSuffixes { get; init; }

    public string?[]? SyncedDomainNames { get; init; }

    public bool HasAssociatedM365Tenants { get; init; }

    /// <summary>
    /// Guid and DefaultNamingContext go to the DTO constructor and the rest are set as
    /// initializers, with DomainType landing in DirectoryType. Name and SyncedDomainNames are not
    /// carried over, so values set there never reach the DTO.
    /// </summary>
    public DirectoryDomainDnsDto ToDto()
    {
        return new DirectoryDomainDnsDto(Guid, DefaultNamingContext)
        {
            DirectoryType = DomainType,
            ForestName = ForestName,
            DisplayName = DisplayName,
            Mode = Mode,
            ForestMode = ForestMode,
            NetbiosName = NetbiosName,
            Status = Status,
            AvailableExchangeOrganizationTypes = AvailableExchangeOrganizationTypes,
            IsRecycleBinEnabled = IsRecycleBinEnabled,
            DefaultUpnSuffix = DefaultUpnSuffix,
            UpnSuffixes = UpnSuffixes,
            HasAssociatedM365Tenants = HasAssociatedM365Tenants,
        };
    }
}
