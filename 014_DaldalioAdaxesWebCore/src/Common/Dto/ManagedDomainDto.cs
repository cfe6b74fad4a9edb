/*
 * Data transfer object for a managed domain: its names, status, functional levels, available
 * Exchange organization types, recycle bin state and UPN suffixes. It can be shallow-copied, and
 * it can be projected into the domain DTO used where a domain appears as a directory object.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Common.Dto;

public class ManagedDomainDto
{
    public Guid Guid { get; set; }

    public string Name { get; set; }
    
    public string DisplayName { get; set; }

    public string NetbiosName { get; set; }
    
    public string ForestName { get; set; }

    public ManagedDomainStatusType Status { get; set; }

    public string DefaultNamingContext { get; set; }

    public DomainFunctionalLevelType Mode { get; set; }

    public ForestFunctionalLevelType? ForestMode { get; set; }

    public ADM_EXCHANGE_ORGTYPE_ENUM AvailableExchangeOrganizationTypes { get; set; }

    public bool IsRecycleBinEnabled { get; set; }

    public DirectoryType DomainType { get; set; }

    public string DefaultUpnSuffix { get; set; }

    public string[] UpnSuffixes { get; set; }

    /// <summary>
    /// Excluded from JSON, so only server-side code sees it.
    /// </summary>
    [JsonIgnore]
    public string[] SyncedDomainNames { get; set; }

    public ManagedDomainDto Clone()
    {
        // MemberwiseClone copies only the top level, so the clone shares the UpnSuffixes and
        // SyncedDomainNames arrays with the original.
        return (ManagedDomainDto)MemberwiseClone();
    }

    public DirectoryDomainDnsDto ToDirectoryObject()
    {
        // The default naming context becomes the DN of the new object; DomainType, the UPN
        // suffixes and the Exchange types are not carried over.
        return new DirectoryDomainDnsDto(this.Guid, this.DefaultNamingContext)
        {
            ForestName = this.ForestName,
            DisplayName = this.DisplayName,
            Mode = this.Mode,
            ForestMode = this.ForestMode,
            NetbiosName = this.NetbiosName,
            Status = this.Status,
        };
    }
}
