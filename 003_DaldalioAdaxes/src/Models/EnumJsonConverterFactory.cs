/*
 * JSON converter factory that reads enums the way JsonStringEnumConverter does but always writes
 * them as numbers. For each enum type it has the string converter build an inner converter and
 * then wraps it, through reflection, in a generic wrapper. The wrapper passes Read to the inner
 * converter and replaces Write.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models;

public class EnumJsonConverterFactory : JsonConverterFactory
{
    public override bool CanConvert(Type typeToConvert)
    {
        return stringEnumConverter.CanConvert(typeToConvert);
    }

    public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
    {
        var innerConverter = stringEnumConverter.CreateConverter(typeToConvert, options);
        return (JsonConverter)Activator.CreateInstance(
            typeof(EnumJsonConverterWrapper<>).MakeGenericType(typeToConvert),
            [innerConverter]);
    }

    /// <summary>
    /// One JsonStringEnumConverter per factory instance supplies CanConvert and every inner
    /// converter.
    /// </summary>
    readonly JsonStringEnumConverter stringEnumConverter = new();

    class EnumJsonConverterWrapper<TEnum> : JsonConverter<TEnum> where TEnum : struct, Enum
    {
        private readonly JsonConverter<TEnum> innerConverter;

        public EnumJsonConverterWrapper(JsonConverter innerConverter)
        {
            this.innerConverter = (JsonConverter<TEnum>)innerConverter;
        }

        public override TEnum Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return innerConverter.Read(ref reader, typeToConvert, options);
        }

        // Use numeric representation only
        public override void Write(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
        {
            // Convert.ToInt32 works through the underlying type, so a byte-based value 3 writes 3;
            // values beyond the Int32 range throw OverflowException.
            writer.WriteNumberValue(Convert.ToInt32(value));
        }
    }
}
