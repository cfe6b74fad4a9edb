/*
 * Client string bundle: named groups plus an optional Extra map, which is left out of JSON when
 * null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Localization.Dto;

public class ClientLocaleResourcesDto
{
    public ClientLocaleResourceGroupDto[]? Groups { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Dictionary<string, string>? Extra { get; set; }
}
