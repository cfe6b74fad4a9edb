using System.Net;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Errors;

namespace Daldalio.Adaxes.Web.Core.Utils.Json
{
	/// <summary>
	/// Reads JSON for TBase by picking the concrete type named in the "$type" property; it only
	/// reads and never writes.
	/// </summary>
	public class InheritedClassConverter<TBase> : JsonConverter where TBase : class
	{
		#region Fields (2)

		private const string typePropertyName = "$type";
		private readonly IDictionary<string, Type> typeMap;

		#endregion Fields

	    #region Constructors (1)

        /// <summary>
        /// Each given type is registered under the value of its public static TypeName field; types
        /// without that field or with an empty name are skipped silently.
        /// </summary>
        public InheritedClassConverter(params Type[] types)
        {
	        if (types == null)
	        {
				throw new ArgumentNullException("types");
	        }

	        // Type names match regardless of case, so "User" and "user" resolve to the same type.
	        this.typeMap = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

	        foreach (Type type in types)
	        {
				FieldInfo fieldInfo = type.GetField("TypeName", BindingFlags.Static | BindingFlags.Public);

				if (fieldInfo != null)
				{
					// For a static field the argument to GetValue is ignored, so passing the type
					// itself is harmless.
					string name = fieldInfo.GetValue(type) as string; 
	
					if (!string.IsNullOrEmpty(name))
					{
						this.RegisterType(name, type);
					}
				}
	        }
        }

	    #endregion Constructors 

        #region Properties (1) 

	    /// <summary>
	    /// Gets a value indicating whether this <see cref="T:Newtonsoft.Json.JsonConverter"/> can write JSON.
	    /// </summary>
	    /// <returns>true if this <see cref="T:Newtonsoft.Json.JsonConverter"/> can write JSON; otherwise, false.
	    /// </returns>
	    public override bool CanWrite
	    {
            get
            {
	            return false;
            }
	    }

	    #endregion Properties 

        #region Methods (5) 

	    /// <summary>
	    /// Determines whether this instance can convert the specified object type.
	    /// </summary>
	    /// <param name="objectType">Type of the object.</param>
	    /// <returns>
	    /// 	<c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
	    /// </returns>
	    public override bool CanConvert(Type objectType)
	    {
	        // Only the exact base type is handled; derived types are deserialized normally, so
	        // ToObject on a concrete type does not loop back into this converter.
	        return (objectType == typeof (TBase));
	    }

		/// <summary>
		/// Writes the JSON representation of the object.
		/// </summary>
		/// <param name="writer">The <see cref="T:Newtonsoft.Json.JsonWriter"/> to write to.</param>
		/// <param name="value">The value.</param>
		/// <param name="serializer">The calling serializer.</param>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="T:Newtonsoft.Json.JsonReader"/> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
		/// <param name="existingValue">The existing value of object being read.</param>
		/// <param name="serializer">The calling serializer.</param>
        /// <returns>The object value.</returns>
	    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	    {
	        if (reader == null)
	        {
	            throw new ArgumentNullException("reader");
	        }
            
            // A JSON null yields null instead of failing on the missing "$type" property.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
			// The whole object is buffered first, because "$type" may appear anywhere among the
			// properties.
			JObject jObject = JObject.Load(reader);
			Type type = this.DetermineType(jObject);

			return (TBase)jObject.ToObject(type, serializer);
	    }

        /// <summary>
        /// Registers the type.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        public void RegisterType(string name, Type type)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            // The first registration of a name wins; later duplicates are ignored instead of
            // throwing.
            if (this.typeMap.ContainsKey(name))
            {
                return;
            }

            this.typeMap.Add(name, type);
        }

		/// <summary>
		/// Determines the type.
		/// </summary>
		/// <param name="jObject">The JSON object.</param>
		protected Type DetermineType(JObject jObject)
		{
			if (jObject == null)
			{
				throw new ArgumentNullException("jObject");
			}

			// The property name is also matched case-insensitively, so "$Type" is accepted.
			JToken jToken = jObject.GetValue(typePropertyName, StringComparison.OrdinalIgnoreCase);

			// A missing type property is reported as a 400 response with its line and position,
			// not as a server error.
			if (jToken == null)
			{
				IJsonLineInfo lineInfo = jObject;

				throw new WebApiException(
										  string.Format(
												CultureInfo.CurrentCulture,
												Strings.ErrorRequiredPropertyNotSpecifiedTemplate,
												typePropertyName,
												lineInfo.LineNumber,
                                                lineInfo.LinePosition),
						HttpStatusCode.BadRequest);
			}

			string typeName = jToken.Value<string>();
			Type type;
			// Unknown type names are likewise rejected with 400 and the token position.
			if (!this.typeMap.TryGetValue(typeName, out type))
			{
				IJsonLineInfo lineInfo = jToken;
	
				throw new WebApiException(
					string.Format(
						CultureInfo.CurrentCulture, 
						Strings.ErrorInvalidPropertyValueTemplate,
						jToken.Value<string>(),
						typePropertyName, 
						lineInfo.LineNumber,
						lineInfo.LinePosition),
						HttpStatusCode.BadRequest);
	
			}
			return type;
		}

	    #endregion Methods 
	}
}
