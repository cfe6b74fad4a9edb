/*
 * Holds one relationship entry: a referenced id plus optional removal info. The constants repeat
 * the JSON names used by the serializer attributes and UntypedNodeExtensions.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Models;

internal class AzureADRelationshipValue
{
    public const string IdName = "id";
    public const string RemovedName = "@removed";

    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("@removed")]
    public AzureADRemovedInfo? Removed { get; set; }
}
