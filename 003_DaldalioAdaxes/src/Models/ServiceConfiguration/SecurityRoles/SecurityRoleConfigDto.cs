/*
 * Editable security role settings, each one nullable so a request can leave any of them unset.
 */
using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.SecurityRoles
{
    public class SecurityRoleConfigDto
    {
        public Guid? Id { get; set; }
        public string? Name { get; set; }
        public bool? Enabled { get; set; }
        public string? Description { get; set; }
        public string? ProtectedFromDeletion { get; set; }
    }
}
