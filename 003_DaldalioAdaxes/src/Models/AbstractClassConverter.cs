using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Models
{
    /// <summary>
    /// Converts JSON that represents a derived class to the appropriate instances.
    /// </summary>
    /// <typeparam name="TBase">The base class.</typeparam>
    /// <typeparam name="TEnum">The type of the property that describes derived type.</typeparam>
    public abstract class AbstractClassConverter<TBase, TEnum> : JsonConverter
    {
        /// <summary>
        /// This is lazy so that the virtual AddInheritedTypesConverters runs on first read, not
        /// from the base constructor before the derived instance is set up.
        /// </summary>
        private readonly Lazy<Dictionary<Type, JsonConverter>> inheritedTypeConverters;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractClassConverter{TBase,TEnum}"/> class.
        /// </summary>
        protected AbstractClassConverter()
        {
            inheritedTypeConverters = new Lazy<Dictionary<Type, JsonConverter>>(CreateInheritedTypeConverters);
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="JsonConverter"/> can write JSON.
        /// </summary>
        public override bool CanWrite => false;

        /// <summary>
        /// Gets the name of the json property which type descriminator.
        /// </summary>
        protected abstract string PropertyName { get; }

        /// <summary>
        /// Tries to determine type from the JSON by type id.
        /// </summary>
        /// <param name="typeId">The type id.</param>
        /// <returns>The determined type or <c>null</c> if <c>typeId</c> if unknown.</returns>
        protected abstract Type TryDetermineType(TEnum typeId);

        /// <summary>
        /// Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">The <see cref="JsonWriter"/> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            // Only the exact base type is claimed. Concrete derived types are not, so ToObject on
            // the resolved type does not loop back here through CanConvert.
            return typeof(TBase) == objectType;
        }

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="JsonReader"/> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>The object value.</returns>
        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            if (serializer == null)
                throw new ArgumentNullException(nameof(serializer));

            if (reader.TokenType == JsonToken.Null)
                return null;

            // The whole object is buffered so the discriminator can be read wherever it sits. The
            // object is then materialized as the concrete type with the same serializer.
            if (objectType == typeof(TBase))
            {
                JObject jObject = JObject.Load(reader);
                Type type = DetermineType(jObject);
                return jObject.ToObject(type, serializer);
            }

            // Derived types that need hand-written reading are routed to their registered
            // converter.
            if (inheritedTypeConverters.Value.TryGetValue(objectType, out JsonConverter converter) && converter.CanRead)
            {
                return converter.ReadJson(reader, objectType, existingValue, serializer);
            }

            // When this converter is attached to the type's contract, it is detached so that
            // Deserialize does not call back into it endlessly. This changes the resolver's cached
            // contract, so later reads of that type also skip this converter.
            var contract = serializer.ContractResolver.ResolveContract(objectType);
            if (contract.Converter == this)
            {
                contract.Converter = null;
            }

            return serializer.Deserialize(reader, objectType);
        }

        /// <summary>
        /// Determines type by json object.
        /// </summary>
        /// <param name="jObject">The json object.</param>
        /// <returns>The type of the object.</returns>
        protected Type DetermineType(JObject jObject)
        {
            if (jObject == null)
                throw new ArgumentNullException(nameof(jObject));

            // The name is matched case-insensitively, so both "Type" and camel-cased "type" are
            // found.
            JToken typeProperty = jObject.GetValue(PropertyName, StringComparison.OrdinalIgnoreCase);
            if (typeProperty == null)
            {
                IJsonLineInfo lineInfo = jObject;
                // The error carries the object's line and position to point at the bad input.
                throw new JsonException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorRequiredPropertyNotSpecifiedTemplate,
                    PropertyName,
                    lineInfo.LineNumber,
                    lineInfo.LinePosition));
            }

            // Conversion to the enum can itself throw for a value that does not fit TEnum.
            TEnum typeId = typeProperty.ToObject<TEnum>();
            Type type = TryDetermineType(typeId);
            // Subclasses that return a fallback type for every value never reach this branch.
            if (type == null)
            {
                IJsonLineInfo lineInfo = typeProperty;
                throw new JsonException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorInvalidPropertyValueTemplate,
                    typeProperty.Value<string>(),
                    PropertyName,
                    lineInfo.LineNumber,
                    lineInfo.LinePosition));
            }

            return type;
        }

        /// <summary>
        /// Adds inherited types converters.
        /// </summary>
        /// <param name="result">The result.</param>
        protected virtual void AddInheritedTypesConverters(IDictionary<Type, JsonConverter> result)
        {
        }

        /// <summary>
        /// Creates the inherited type converters.
        /// </summary>
        /// <returns>
        /// The converters.
        /// </returns>
        private Dictionary<Type, JsonConverter> CreateInheritedTypeConverters()
        {
            Dictionary<Type, JsonConverter> result = new Dictionary<Type, JsonConverter>();
            AddInheritedTypesConverters(result);
            return result;
        }
    }
}
