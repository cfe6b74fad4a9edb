/*
 * Base class for converters that pick a concrete type from a discriminator property whose name the
 * subclass supplies. Read scans a copy of the reader for that property anywhere at the top level
 * of the object. It passes the integer or string value to the subclass's GetValueType, then
 * deserializes the whole object from the original reader as the returned type. Write serializes by
 * runtime type.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Models;

/// <summary>
/// Converter implementation for all classes that inherit from the given base class.
/// It reads the type discriminator property manually and matches it to the correct inheritor class
/// that the derived converter returns from <see cref="GetValueType"/>.
/// </summary>
/// <typeparam name="T">Base type.</typeparam>
public abstract class PolymorphicEmulatorJsonConvertor<T>
	: JsonConverter<T>
{
	protected abstract string DiscriminatorPropName { get; }

	protected readonly struct TypeDiscriminatorValue
	{
		public string? ValueString { get; }
		public int? ValueInt { get; }

		public TypeDiscriminatorValue(string valueString)
		{
			this.ValueInt = null;
			this.ValueString = valueString;
		}

		public TypeDiscriminatorValue(int valueInt)
		{
			this.ValueString = null;
			this.ValueInt = valueInt;
		}
	};

	protected PolymorphicEmulatorJsonConvertor() { }

	protected abstract Type GetValueType(TypeDiscriminatorValue discriminatorType);

    public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		if (reader.TokenType != JsonTokenType.StartObject)
		{
			throw new JsonException();
		}

		// This is a struct copy, so the scan leaves the original reader on StartObject.
		var refReader = reader;

		var discriminatorType = GetLegacyTypeDiscriminatorValue(ref refReader);
		Type resultType = GetValueType(discriminatorType);

		// The type returned by GetValueType must be assignable to T, or the cast throws.
		return (T)JsonSerializer.Deserialize(ref reader, resultType, options)!;
	}

	public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
	{
		// Uses the runtime type so that members of the derived class are written.
		JsonSerializer.Serialize(writer, value, value.GetType(), options);
	}

    /// <summary>
    /// The name is always matched case-insensitively, whatever the options say. If the property is
    /// missing, a required-property JsonException is thrown.
    /// </summary>
    private TypeDiscriminatorValue GetLegacyTypeDiscriminatorValue(ref Utf8JsonReader reader)
    {
        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                break;
            }

            if (reader.TokenType != JsonTokenType.PropertyName)
            {
                break;
            }

            var propName = reader.GetString();

            var sameName = StringComparer.OrdinalIgnoreCase.Equals(propName, this.DiscriminatorPropName);
            if (!sameName)
            {
                SkipProperty(ref reader);
                continue;
            }

            reader.Read();

            return ReadDiscriminatorValue(ref reader, this.DiscriminatorPropName);
        }

        throw new JsonException(
            string.Format(CultureInfo.CurrentCulture, Strings.ErrorRequiredPropertyNotSpecifiedTemplate, this.DiscriminatorPropName));
    }

	/// <summary>
	/// Moves to the value, then skips over a nested object or array so that the next Read reaches
	/// the following property name.
	/// </summary>
	private static void SkipProperty(ref Utf8JsonReader reader)
	{
		reader.Read(); // Move to the property value.
		reader.TrySkip();
	}

    /// <summary>
    /// Only integer and string tokens are accepted, and a non-integer number makes GetInt32 throw.
    /// </summary>
    private static TypeDiscriminatorValue ReadDiscriminatorValue(ref Utf8JsonReader reader, string propName)
	{
		var tokenType = reader.TokenType;
		if (tokenType == JsonTokenType.Number)
        {
            return new(reader.GetInt32());
        }
		else if (tokenType == JsonTokenType.String)
		{
			return new(reader.GetString()!);
		}
		else
		{
			// Read the value off the stream. This should cause the reader to throw a meaningful exception.
			var value = JsonSerializer.Deserialize<JsonNode>(ref reader);
			throw new JsonException(
				string.Format(CultureInfo.CurrentCulture, Strings.ErrorInvalidPropertyValueTemplate, value?.ToString(), propName));
		}
	}
}
