/*
 * DTO for a group, with the type name fixed to "group" and the code to Group. Its base class is
 * the Models DirectoryObjectDto, imported under an alias, and not the one in Common.Dto.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public class DirectoryGroupDto : DirectoryObjectDto
    {
        public DirectoryGroupType GroupType { get; set; }
        public DirectoryGroupScope GroupScope { get; set; }
        public GroupMembershipType MembershipType { get; set; }
        public Interop.Adsi.AzureADGroupType AzureGroupType { get; set; }

        /// <summary>
        /// Together, the default value and the Ignore handling drop IsSystem from the JSON whenever
        /// it is false.
        /// </summary>
        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsSystem { get; set; }
        public DirectoryGroupDto(Guid guid, string dn)
            : base(guid, dn, "group", DirectoryObjectTypeCode.Group)
        {
        }
    }
}
