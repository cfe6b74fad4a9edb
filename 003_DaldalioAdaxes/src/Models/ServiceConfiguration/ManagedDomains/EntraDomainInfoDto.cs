/*
 * Discovery information for an Entra managed domain: tenant identity and cache status, alongside
 * the shared status fields.
 */
using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    public class EntraDomainInfoDto : ManagedDomainInfoDto
    {
        public const string TypeName = "Entra";

        public Guid TenantId { get; set; }

        public string? TenantName { get; set; }

        public EntraDomainCacheStatusDto? Cache { get; set; }
    }
}
