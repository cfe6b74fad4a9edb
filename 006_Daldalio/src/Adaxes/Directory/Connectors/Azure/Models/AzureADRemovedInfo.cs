/*
 * Holds the reason a relationship entry was removed, read from the "reason" JSON key.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Models;

internal class AzureADRemovedInfo
{
    public const string ReasonName = "reason";

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }
}
