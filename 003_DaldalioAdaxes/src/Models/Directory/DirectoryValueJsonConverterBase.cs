/*
 * Base for converters of tagged directory values whose JSON is an object holding a numeric type
 * property beside other properties. Reading first scans a copy of the reader for the type, so the
 * type may sit anywhere in the object. It then hands the untouched reader and the found type to
 * the derived Read. Writing opens the object, writes the type as an integer, lets the derived
 * class add its properties, then closes it. ReadValue and ConvertToType map each tag to a CLR type
 * and deserialize into it.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;
using JsonConverter = System.Text.Json.Serialization.JsonConverter;

namespace Daldalio.Adaxes.Models.Directory;

public abstract class DirectoryValueJsonConverterBase<T> : System.Text.Json.Serialization.JsonConverter<T>
{
    /// <summary>
    /// Belongs to each converter instance and caches the options copies used for String values.
    /// </summary>
    private readonly JsonSerializerOptionsProvider optionsProvider = new();


    protected abstract string TypePropertyName { get; }

    protected abstract DirectoryValueType ExtractValueType(T value);


    public sealed override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // Utf8JsonReader is a struct, so the copy advances on its own while the original stays at
        // StartObject for the derived Read.
        var readerCopy = reader;
        var valueType = ReadValueType(ref readerCopy);
        return Read(ref reader, typeToConvert, valueType, options);
    }


    protected abstract T Read(ref Utf8JsonReader reader, Type typeToConvert, DirectoryValueType valueType,
        JsonSerializerOptions options);


    public sealed override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
    {
        ExceptionHelper.ThrowIfNull(writer, nameof(writer));

        writer.WriteStartObject();

        DirectoryValueType valueType = ExtractValueType(value);
        // The tag is written as its integer value and is always the first property in the object.
        writer.WriteNumber(TypePropertyName, (int)valueType);

        WriteProperties(writer, value, options);

        writer.WriteEndObject();
    }


    protected abstract void WriteProperties(Utf8JsonWriter writer, T value, JsonSerializerOptions options);


    /// <summary>
    /// Scans top-level properties for the type name, compared ignoring case. Nested values are
    /// skipped, so only the outer EndObject ends the loop. Throws JsonException when the object
    /// ends without the type.
    /// </summary>
    protected DirectoryValueType ReadValueType(ref Utf8JsonReader reader)
    {
        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                break;
            }

            if (reader.TokenType == JsonTokenType.PropertyName)
            {
                string propertyName = reader.GetString();
                reader.Read();

                if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, TypePropertyName))
                {
                    return ReadValueTypeCore(ref reader);
                }
                else
                {
                    reader.TrySkip();
                }
            }
        }

        throw new JsonException(string.Format(CultureInfo.CurrentCulture,
            Strings.ErrorRequiredPropertyNotSpecifiedTemplate, TypePropertyName));
    }


    /// <summary>
    /// Virtual, so a derived converter can parse the tag token differently.
    /// </summary>
    protected virtual DirectoryValueType ReadValueTypeCore(ref Utf8JsonReader reader)
    {
        return reader.GetEnumValue<DirectoryValueType>();
    }


    /// <summary>
    /// A JSON null gives null whatever the tag; otherwise the token is deserialized into the type
    /// that ConvertToType picks.
    /// </summary>
    protected object ReadValue(ref Utf8JsonReader reader, DirectoryValueType valueType, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Null)
        {
            return null;
        }

        // Only String gets the extra PossiblyEncryptedStringJsonConverter; Sid also maps to string
        // but is read with the plain options.
        if (valueType == DirectoryValueType.String)
        {
            options = optionsProvider.CombineOptionsWithStringConverter(options);
        }

        Type type = ConvertToType(valueType);
        return JsonSerializer.Deserialize(ref reader, type, options);
    }


    /// <summary>
    /// Maps each tag to its CLR type, for example DN to DirectoryObjectKey and Timestamp to
    /// TimestampDto; any tag not listed throws JsonException.
    /// </summary>
    protected virtual Type ConvertToType(DirectoryValueType valueType)
    {
        switch (valueType)
        {
            case DirectoryValueType.DN:
                return typeof(DirectoryObjectKey);

            case DirectoryValueType.String:
                return typeof(string);

            case DirectoryValueType.Boolean:
                return typeof(bool);

            case DirectoryValueType.Integer:
                return typeof(int);

            case DirectoryValueType.Binary:
                return typeof(byte[]);

            case DirectoryValueType.BinaryBlob:
                return typeof(BinaryBlobDto);

            case DirectoryValueType.DateTime:
                return typeof(DateTime);

            case DirectoryValueType.LargeInteger:
                return typeof(LargeIntegerDto);

            case DirectoryValueType.Timestamp:
                return typeof(TimestampDto);

            case DirectoryValueType.Guid:
                return typeof(Guid);

            case DirectoryValueType.Sid:
                return typeof(string);

            case DirectoryValueType.UserParameters:
                return typeof(UserParametersDto);

            case DirectoryValueType.M365Licenses:
                return typeof(M365LicensesValueDto);

            case DirectoryValueType.MembershipRules:
                return typeof(MembershipRulesValueDto);

            case DirectoryValueType.RecurrencePattern:
                return typeof(RecurrencePatternDto);

            default:
                throw new JsonException(string.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorPropertyTypeNotSupportedTemplate, valueType));
        }
    }


    private sealed class JsonSerializerOptionsProvider
    {
        private readonly JsonConverter stringConverter = new PossiblyEncryptedStringJsonConverter();

        /// <summary>
        /// Keyed weakly by the caller's options instance: each distinct options object gets one
        /// combined copy, built on first use and released along with that options object.
        /// </summary>
        private readonly ConditionalWeakTable<JsonSerializerOptions, JsonSerializerOptions> combinedOptionsCache = new();


        public JsonSerializerOptions CombineOptionsWithStringConverter(JsonSerializerOptions options)
        {
            // The copy keeps every setting of the given options and appends the string converter,
            // leaving the caller's options unchanged.
            return combinedOptionsCache.GetValue(options, a => new JsonSerializerOptions(a)
            {
                Converters = { stringConverter }
            });
        }
    }
}
