#nullable enable


using System.Text.Json.Serialization;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

/// <summary>
/// Limits a display name to a directory type, an object type, or both.
/// </summary>
public class PropertyDisplayNameScopeDto
{
    /// <summary>Directory type.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public DirectoryType DirectoryType { get; set; }

    /// <summary>The name of the display name scope. Uses an LDAP display name for an object type scope.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? ObjectType { get; set; }
}
