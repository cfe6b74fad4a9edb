/*
 * Describes a redirection condition that compares a directory attribute with a value, and converts
 * it to and from JSON by hand because Value is typed as object. The converter builds on
 * DirectoryValueJsonConverterBase. It names valueType as the property that carries the value's
 * type and supplies that type from ValueType. Read receives the type already resolved and hands it
 * to ReadValue to decode the value. Type is computed from the class, so the type number written
 * out is never read back.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

/// <summary>Property relation to value condition.</summary>
[JsonConverter(typeof(AttrOperatorValueRedirectionConditionDtoJsonConverter))]
public class AttrOperatorValueRedirectionConditionDto : RedirectionConditionDtoBase
{
    /// <summary>Gets redirection condition type.</summary>
    public override RedirectionConditionType Type => RedirectionConditionType.PropertyRelationValue;

    /// <summary>Gets or sets property name.</summary>
    public string AttributeName { get; set; }

    /// <summary>Gets or sets property value comparison operator.</summary>
    public ADM_COMPARISONOPERATOR_ENUM Operator { get; set; }

    /// <summary>Gets or sets value.</summary>
    public object Value { get; set; }

    /// <summary>Gets or sets value type.</summary>
    public DirectoryValueType ValueType { get; set; }

    /// <summary>Gets or sets a value indicating whether comparison is case sensitive.</summary>
    public bool CaseSensitive { get; set; }
}

/// <summary>JSON converter for the Property relation to value condition configuration item.</summary>
public class AttrOperatorValueRedirectionConditionDtoJsonConverter :
    DirectoryValueJsonConverterBase<AttrOperatorValueRedirectionConditionDto>
{
    private const string propertyNameId = "id";
    private const string propertyNameType = "type";
    private const string propertyNameAttributeName = "attributeName";
    private const string propertyNameOperator = "operator";
    private const string propertyNameCaseSensitive = "caseSensitive";
    private const string propertyNameValueType = "valueType";
    private const string propertyNameValue = "value";

    /// <inheritdoc cref="DirectoryValueJsonConverterBase{T}.TypePropertyName" />
    protected override string TypePropertyName => propertyNameValueType;

    /// <inheritdoc cref="DirectoryValueJsonConverterBase{T}.ExtractValueType" />
    protected override DirectoryValueType ExtractValueType(
        AttrOperatorValueRedirectionConditionDto value)
    {
        // Guards against a null condition before its ValueType is read.
        value.ThrowIfNull(propertyNameValue);

        return value.ValueType;
    }

    /// <inheritdoc />
    protected override AttrOperatorValueRedirectionConditionDto Read(ref Utf8JsonReader reader, Type typeToConvert, DirectoryValueType valueType, JsonSerializerOptions options)
    {
        // The condition must be a JSON object; any other token, such as an array or null, is
        // rejected.
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // ValueType is set up front from the resolved type, so the item keeps the type that
        // decoded its Value even though the valueType property itself falls through to the skip
        // branch below.
        var item = new AttrOperatorValueRedirectionConditionDto
        {
            ValueType = valueType
        };

        // Walks the object's tokens and stops at EndObject; TrySkip moves over whole nested
        // objects or arrays of unknown properties, so their inner tokens are not mistaken for this
        // object's own.
        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                break;
            }

            // Get the key.
            if (reader.TokenType == JsonTokenType.PropertyName)
            {
                // Names match case-insensitively, so attributeName and AttributeName both set
                // AttributeName.
                var cmp = StringComparer.OrdinalIgnoreCase;

                var propertyName = reader.GetString();
                // Moves from the property name onto its value token, which each branch below then
                // reads.
                reader.Read();
                if (cmp.Equals(propertyName, propertyNameId))
                {
                    item.Id = reader.GetString();
                }
                else if (cmp.Equals(propertyName, propertyNameAttributeName))
                {
                    item.AttributeName = reader.GetString();
                }
                else if (cmp.Equals(propertyName, propertyNameOperator))
                {
                    // The operator travels as its integer value, matching the int cast used when
                    // writing.
                    item.Operator = (ADM_COMPARISONOPERATOR_ENUM)reader.GetInt32();
                }
                else if (cmp.Equals(propertyName, propertyNameCaseSensitive))
                {
                    item.CaseSensitive = reader.GetBoolean();
                }
                else if (cmp.Equals(propertyName, propertyNameValue))
                {
                    item.Value = ReadValue(ref reader, valueType, options);
                }
                else
                {
                    // Unknown property, skip the token.
                    reader.TrySkip();
                }
            }
        }

        return item;
    }

    /// <inheritdoc />
    protected override void WriteProperties(Utf8JsonWriter writer, AttrOperatorValueRedirectionConditionDto value, JsonSerializerOptions options)
    {
        writer.ThrowIfNull(nameof(writer));

        // Written for consumers of the JSON; Read skips the type property because Type is fixed by
        // the class.
        writer.WriteNumber(propertyNameType, (int)value.Type);

        writer.WriteString(propertyNameId, value.Id);
        writer.WriteString(propertyNameAttributeName, value.AttributeName);
        writer.WriteNumber(propertyNameOperator, (int)value.Operator);
        writer.WriteBoolean(propertyNameCaseSensitive, value.CaseSensitive);

        writer.WritePropertyName(propertyNameValue);

        if (value.Value != null)
        {
            // Serializing with the runtime type, for example string or int, writes the value in
            // its own shape instead of as a bare object.
            JsonSerializer.Serialize(writer, value.Value, value.Value.GetType(), options);
        }
        else
        {
            writer.WriteNullValue();
        }
    }
}
