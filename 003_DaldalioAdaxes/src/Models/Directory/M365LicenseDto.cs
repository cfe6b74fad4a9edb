/*
 * Describes one license with its app ids and optional unit counts.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Directory;

[Serializable]
public class M365LicenseDto
{
    public string Id { get; set; }


    public string DisplayName { get; set; }


    public string[] Apps { get; set; }


    /// <summary>
    /// Null counts are left out of the JSON; the builder leaves them null under SkipUnitNumbers.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? TotalUnits { get; set; }


    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? ConsumedUnits { get; set; }
}
