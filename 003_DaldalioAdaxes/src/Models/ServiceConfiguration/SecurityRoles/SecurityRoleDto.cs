/*
 * Represents a security role as a directory object with a description and enabled, assigned and
 * restore-defaults flags.
 */
using Daldalio.Adaxes.Models.Directory;
using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.SecurityRoles
{
    public class SecurityRoleDto : DirectoryObjectDto
    {
        public string? Description { get; set; }
        public bool? Enabled { get; set; }
        public bool? Assigned { get; set; }
        public bool CanRestoreDefaults { get; set; }
        /// <summary>
        /// Unlike the other constructor, passes no object class or type code to the base.
        /// </summary>
        public SecurityRoleDto()
        { }

        public SecurityRoleDto(Guid guid, string dn)
            : base(guid, dn, "adm-Role", DirectoryObjectTypeCode.SecurityRole)
        {
        }
    }
}
