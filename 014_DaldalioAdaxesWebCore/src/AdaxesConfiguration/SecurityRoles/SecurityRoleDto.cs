namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.SecurityRoles
{
    /// <summary>
    /// Represents a security role.
    /// </summary>
    public class SecurityRoleDto : Common.Dto.DirectoryObjectDto
    {
        /// <summary>
        /// Gets or sets a value indicating whether the security role is enabled or disabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the security role is assigned.
        /// </summary>
        public bool Assigned { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="SecurityRoleDto"/> class.
        /// </summary>
        public SecurityRoleDto(Guid guid, string dn)
            : base(guid, dn, "adm-Role", Common.DirectoryObjectTypeCode.SecurityRole)
        {
        }
    }
}
