/*
 * Pairs a property name with its generic display name and, optionally, its scoped display names;
 * when the scoped list is null it is left out of the JSON.
 */
#nullable enable


using System.Text.Json.Serialization;

using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

public class PropertyDisplayNameDto
{
    public string Name { get; set; }

    public string GenericDisplayName { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public SpecificPropertyDisplayNameDto[]? SpecificDisplayNames { get; set; }
}
