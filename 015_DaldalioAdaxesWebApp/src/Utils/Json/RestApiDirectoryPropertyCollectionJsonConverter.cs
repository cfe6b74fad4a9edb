/*
 * Converts DirectoryPropertyCollection to and from a JSON object that maps each property name to
 * an array of values, going through Dictionary<string, object[]> in both directions.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;

using System.Text.Json.Serialization;
using System.Text.Json;

namespace Daldalio.Adaxes.Web.App.Utils.Json;

/// <summary>
/// Converter for <see cref="DirectoryPropertyCollection"/> object.
/// </summary>
public class RestApiDirectoryPropertyCollectionJsonConverter : JsonConverter<DirectoryPropertyCollection>
{
    /// <inheritdoc/>
    public override DirectoryPropertyCollection Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Array elements typed as object are read by System.Text.Json as JsonElement unless the
        // options' converters supply another type.
        var values = JsonSerializer.Deserialize<Dictionary<string, object[]>>(ref reader, options);

        var result = new DirectoryPropertyCollection();
        // A duplicate key throws on Add.
        foreach (var item in values)
        {
            result.Add(item.Key, item.Value);
        }

        return result;
    }

    /// <inheritdoc/>
    public override void Write(Utf8JsonWriter writer, DirectoryPropertyCollection value, JsonSerializerOptions options)
    {
        // Serializing as the dictionary type keeps the output in the shape Read accepts, and stops
        // this converter from being chosen again for the same value.
        JsonSerializer.Serialize(writer, value, typeof(Dictionary<string, object[]>), options);
    }
}
