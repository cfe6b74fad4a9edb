/*
 * Carries one directory property value together with its DirectoryValueType tag; Create infers the
 * tag from the runtime value, and JSON goes through DirectoryValueDtoJsonConvertor as a
 * type-plus-value object.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Models.Directory;

[JsonConverter(typeof(DirectoryValueDtoJsonConvertor))]
[Serializable]
public class DirectoryValueDto
{
    public DirectoryValueType Type { get; set; }

    public object Value { get; set; }


    public static DirectoryValueDto Create(object value)
    {
        return new DirectoryValueDto
        {
            Type = DirectoryPropertyValueConverter.GetValueType(value),
            Value = value
        };
    }
}
