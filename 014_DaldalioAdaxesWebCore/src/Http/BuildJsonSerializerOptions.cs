using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Http
{
	/// <summary>
	/// Provides fluent API for configuring <see cref="JsonSerializerOptions"/>.
	/// </summary>
	public class BuildJsonSerializerOptions
	{
		/// <summary>
		/// Gets the dictionary that stores polymorphism options.
		/// </summary>
		public Dictionary<Type, JsonDerivedType[]> DerivedTypes { get; } = [];

		/// <summary>
		/// Gets or sets the list of custom converters.
		/// </summary>
		public JsonConverter[]? Converters { get; set; }

		/// <summary>
		/// Adds types that participate in polymorphic serialization as derived types to <see cref="JsonPolymorphismOptions.DerivedTypes"/>.
		/// </summary>
		/// <param name="type">The base type that supports polymorphic serialization.</param>
		/// <param name="derivedTypes">The derived types that are used in polymorphic serialization.</param>
		/// <param name="noDiscriminator">
		/// The boolean value indicated whether polymorphic serialization must be configured with discriminator or not.
		/// If configured with discriminator each type must contain the public static field named <c>TypeName</c> with name of the type as string value.
		/// </param>
		/// <returns>The same instance of <see cref="BuildJsonSerializerOptions"/>.</returns>
		public BuildJsonSerializerOptions AddDerivedTypes(Type type, Type[] derivedTypes, bool noDiscriminator = false)
		{
			// Dictionary.Add throws ArgumentException when the same base type is registered twice,
			// so each base type can be configured only once per builder.
			DerivedTypes.Add(type, Array.ConvertAll(derivedTypes, t => CreateDerivedType(t, noDiscriminator)));
			return this;
		}

		private static JsonDerivedType CreateDerivedType(Type t, bool noDiscriminator)
		{
			if (noDiscriminator)
			{
				return new JsonDerivedType(t);
			}

			// Only a public static field counts; a property or an instance field named TypeName is
			// not found and leads to the exception below.
			var typeNameField = t.GetField("TypeName", BindingFlags.Public | BindingFlags.Static);
			if (typeNameField == null)
			{
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorTypeHasNoStaticFieldTemplate, t, "TypeName"));
			}

			// The field is static, so the argument passed to GetValue is ignored; a non-string
			// value yields null through the "as" cast and is rejected like an empty one.
			string? typeNameValue = typeNameField.GetValue(t) as string;
			if (string.IsNullOrEmpty(typeNameValue))
			{
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorNotStringInFieldTemplate, "TypeName", t));
			}

			// The string in TypeName becomes the type discriminator written to and read from JSON,
			// so renaming it changes the wire format.
			return new JsonDerivedType(t, typeNameValue);
		}
	}
}
