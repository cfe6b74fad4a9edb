/*
 * Represents a managed domain as a directory object, pairing its polymorphic configuration with
 * its discovery information and directory type.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models.Directory;
using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    public class ManagedDomainDto : DirectoryObjectDto
    {
        /// <summary>
        /// Typed as the abstract base, so the JSON discriminator decides whether the on-premise or
        /// Entra variant is created.
        /// </summary>
        public ManagedDomainConfigDto Config { get; set; }

        public ManagedDomainInfoDto Info { get; set; }

        /// <summary>
        /// The directory type of the managed domain.
        /// </summary>
        public DirectoryType DirectoryType { get; set; }

        public ManagedDomainDto()
            : base("adm-ManagedDomain", DirectoryObjectTypeCode.ManagedDomain)
        { }

        public ManagedDomainDto(Guid guid, string dn)
          : base(guid, dn, "adm-ManagedDomain", DirectoryObjectTypeCode.ManagedDomain)
        {
        }
    }
}
