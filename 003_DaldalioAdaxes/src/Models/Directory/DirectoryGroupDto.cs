/*
 * A group object: the base DTO is fixed to object type "group" and type code Group, and this class
 * adds the group type, the scope, the membership type and the Azure AD group type.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Models.Directory
{
    public class DirectoryGroupDto : DirectoryObjectDto
    {
        public DirectoryGroupType GroupType { get; set; }
        public DirectoryGroupScope GroupScope { get; set; }
        public GroupMembershipType MembershipType { get; set; }
        public AzureADGroupType AzureGroupType { get; set; }

        /// <summary>
        /// Newtonsoft.Json leaves IsSystem out of the JSON while it holds false, its declared
        /// default.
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
