using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Models
{
    /// <summary>
    /// Converts JSON that represents a derived class to the appropriate instances.
    /// </summary>
    /// <typeparam name="TBase">The base class whose inheritors are to be determined.</typeparam>
    public class InheritedClassConverter<TBase> : JsonConverter
        where TBase : class
    {
        /// <summary>
        /// This is the discriminator property name expected in the JSON.
        /// </summary>
        private const string typePropertyName = "$type";

        private readonly IDictionary<string, Type> typeMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="InheritedClassConverter{TBase}"/> class.
        /// </summary>
        /// <param name="types">The derived types supported by this serializer.</param>
        public InheritedClassConverter(params Type[] types)
        {
            if (types == null)
                throw new ArgumentNullException(nameof(types));

            // Type names are matched case-insensitively.
            typeMap = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            foreach (Type type in types)
            {
                // Only types that expose a public static TypeName field are registered. Any other
                // type is skipped silently.
                FieldInfo fieldInfo = type.GetField("TypeName", BindingFlags.Public | BindingFlags.Static);
                if (fieldInfo == null)
                    continue;

                // For a static field, the instance argument is ignored. Null or empty names are
                // not registered.
                string typeName = fieldInfo.GetValue(type) as string;
                if (!string.IsNullOrEmpty(typeName))
                {
                    RegisterType(typeName, type);
                }
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether this <see cref="JsonConverter"/> can write JSON.
        /// </summary>
        public override bool CanWrite => false;

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TBase);
        }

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

            if (reader.TokenType == JsonToken.Null)
                return null;

            if (objectType == typeof(TBase))
            {
                JObject jObject = JObject.Load(reader);
                Type type = DetermineType(jObject);

                // The cast only holds if every registered type derives from TBase.
                return (TBase)jObject.ToObject(type, serializer);
            }

            // The contract is cleared so that Deserialize does not re-enter this converter. This
            // mutates the cached contract for later reads as well.
            var contract = serializer.ContractResolver.ResolveContract(objectType);
            if (contract.Converter == this)
            {
                contract.Converter = null;
            }

            return serializer.Deserialize(reader, objectType);
        }

        /// <summary>
        /// Registers the type.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        public void RegisterType(string name, Type type)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            // The first registration of a name wins. Later duplicates, compared
            // case-insensitively, are ignored.
            if (typeMap.ContainsKey(name))
                return;

            typeMap.Add(name, type);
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

            JToken typeProperty = jObject.GetValue(typePropertyName, StringComparison.OrdinalIgnoreCase);
            if (typeProperty == null)
            {
                IJsonLineInfo lineInfo = jObject;
                throw new JsonSerializationException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorRequiredPropertyNotSpecifiedTemplate,
                    typePropertyName,
                    lineInfo.LineNumber,
                    lineInfo.LinePosition));
            }

            string typeName = typeProperty.Value<string>();
            Type type;
            // A name that is not in the map fails with its line and position.
            if (!typeMap.TryGetValue(typeName, out type))
            {
                IJsonLineInfo lineInfo = typeProperty;
                throw new JsonSerializationException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorInvalidPropertyValueTemplate,
                    typeProperty.Value<string>(),
                    typePropertyName,
                    lineInfo.LineNumber,
                    lineInfo.LinePosition));
            }

            return type;
        }
    }
}
