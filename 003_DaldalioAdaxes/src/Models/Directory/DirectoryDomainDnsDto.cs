using System;

namespace Daldalio.Adaxes.Models.Directory
{
    public class DirectoryDomainDnsDto : DirectoryObjectDto
    {
        public DirectoryDomainDnsDto(Guid guid, string dn)
            : base(guid, dn, "domainDns", DirectoryObjectTypeCode.DomainDns) { }
    }
}
