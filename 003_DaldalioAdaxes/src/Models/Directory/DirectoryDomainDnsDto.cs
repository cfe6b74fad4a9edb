/*
 * A domain entry whose base DTO is fixed to object type "domainDns" and type code DomainDns,
 * adding the domain and forest functional levels, the forest and NetBIOS names, the managed
 * status, the Exchange organization types, the Recycle Bin state and the UPN suffixes.
 */
using System;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;

namespace Daldalio.Adaxes.Models.Directory
{
    /// <summary>
    /// Managed domain entry with object type "domainDns"; the web interface fills it from the
    /// managed domain's settings (014 ManagedDomainInfo.ToDto).
    /// </summary>
    public class DirectoryDomainDnsDto : DirectoryObjectDto
    {
        public string ForestName { get; set; }

        public DomainFunctionalLevel Mode { get; set; }

        /// <summary>
        /// Nullable, unlike Mode, so an entry can carry a domain level with no forest level.
        /// </summary>
        public ForestFunctionalLevel? ForestMode { get; set; }

        public string NetbiosName { get; set; }

        public ManagedDomainStatus Status { get; set; }

        public ExchangeOrgTypes AvailableExchangeOrganizationTypes { get; set; }

        public bool IsRecycleBinEnabled { get; set; }

        public string DefaultUpnSuffix { get; set; }

        public string[] UpnSuffixes { get; set; }

        public bool HasAssociatedM365Tenants { get; set; }

        public DirectoryDomainDnsDto(Guid guid, string dn)
            : base(guid, dn, "domainDns", DirectoryObjectTypeCode.DomainDns) { }
    }
}
