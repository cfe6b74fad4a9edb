using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.SecurityRoles
{
    /// <summary>
    /// One right granted or denied by a role; only Right and AccessType always appear in the JSON.
    /// </summary>
    public class SecurityRolePermissionDto
    {
        /// <summary>
        /// Together with AccessType this is always serialized, even at its enum default.
        /// </summary>
        public SecurityRoleRight Right { get; set; }
        public SecurityRoleAccessType AccessType { get; set; }

        /// <summary>
        /// Optional property depending on a permission nature. Must be ignored by the server.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string? ObjectType { get; set; }

        /// <summary>
        /// Optional property depending on a permission nature. Must be ignored by the server.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string? Property { get; set; }

        /// <summary>
        /// Optional property depending on a permission nature. Must be ignored by the server.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public Guid? ExtendedRight { get; set; }

        /// <summary>
        /// Optional property depending on a permission nature
        /// </summary>
        public string? InheritedObjectType { get; set; }
    }
}
