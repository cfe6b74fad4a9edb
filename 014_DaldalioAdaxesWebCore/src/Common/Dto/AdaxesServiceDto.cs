/*
 * Describes a service instance to the web client: its id, an optional configuration set, its
 * version, the domains it serves, its configuration containers and two setup flags.
 */
using System;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using DirectoryDomainDnsDto = Daldalio.Adaxes.Models.Directory.DirectoryDomainDnsDto;

namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
    public class AdaxesServiceDto
    {
        public Guid Id { get; set; }

        public Guid? ConfigSetId { get; set; }

        /// <summary>
        /// The host name, site and both ports are left out of the JSON while they hold their
        /// default, so null strings and zero ports are never written.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string DnsHostName { get; set; }

        public Version Version { get; set; }

        public DirectoryDomainDnsDto[] Domains { get; set; }

        public ConfigContainerInfoDto[] ConfigContainers { get; set; }

        public bool WebInterfaceSpecified { get; set; }

        public bool Configured { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Site { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int BackendPort { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int Port { get; set; }
    }
}
