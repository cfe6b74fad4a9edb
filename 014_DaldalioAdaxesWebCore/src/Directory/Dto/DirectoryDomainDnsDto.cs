/*
 * DTO for a domain, with the type name fixed to "domainDns" and the code to DomainDns, carrying
 * forest and NetBIOS names, status, and nullable domain and forest functional levels.
 */
using System;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public class DirectoryDomainDnsDto : DirectoryObjectDto
    {
        public string ForestName { get; set; }
        public DomainFunctionalLevelType? Mode { get; set; }

        public ForestFunctionalLevelType? ForestMode { get; set; }

        public string NetbiosName { get; set; }
        public ManagedDomainStatusType Status { get; set; }

        public DirectoryDomainDnsDto(Guid guid, string dn)
            : base(guid, dn, "domainDns", DirectoryObjectTypeCode.DomainDns)
        {
        }
    }
}
