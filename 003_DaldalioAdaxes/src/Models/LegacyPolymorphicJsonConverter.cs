/*
 * Reads a JSON object into the derived type chosen by a type discriminator, and writes values as
 * TInterfaceType. The discriminator is looked up in two places. The first is the discriminator
 * property configured in the polymorphism options of TInterfaceType. If that is absent, the
 * fallback is the property of T that carries LegacyTypeDiscriminatorAttribute, whose JSON name is
 * resolved through reflection and cached per converter instance. Both searches run on copies of
 * the reader. The original reader then deserializes the whole object as the type that
 * GetInheritorType picks from the registered derived types, or as the unknown-derived-type
 * fallback read in the constructor.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Models;

/// <summary>
/// JSON converter that repeats the old behavior used in .NET 8 and older versions when the type discriminator property name is required.
/// </summary>
/// <typeparam name="T">Converted type.</typeparam>
/// <typeparam name="TInterfaceType">Base type.</typeparam>
public class LegacyPolymorphicJsonConverter<T, TInterfaceType> : JsonConverter<T>
	where T : TInterfaceType
{
	public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		if (reader.TokenType != JsonTokenType.StartObject)
		{
			throw new JsonException();
		}

		// Utf8JsonReader is a struct, so this copy can scan ahead while the original reader stays
		// on StartObject for the final Deserialize call.
		var refReader = reader;

		var discriminatorValue = GetTypeDiscriminatorValue(ref refReader, options);
		if (discriminatorValue is null)
		{
			// The first scan may have stopped partway through the object, so the legacy search
			// starts again from StartObject.
			refReader = reader;

			// Try legacy custom name.
			discriminatorValue = GetLegacyTypeDiscriminatorValue(ref refReader, options);
		}

		// This value is never null here, because the legacy lookup throws instead of returning
		// null.
		var innerType = this.GetInheritorType(discriminatorValue.Value, options);
		// The object is read from the original position, so every property, including the
		// discriminator, is consumed as part of innerType.
		return (T?)JsonSerializer.Deserialize(ref reader, innerType, options);
	}

	public override void Write(Utf8JsonWriter writer, T? value, JsonSerializerOptions options)
		=> JsonSerializer.Serialize<TInterfaceType>(writer, value!, options);

	/// <summary>
	/// Number discriminators match only int discriminators, and string discriminators match only
	/// string ones. For example, 3 matches a derived type registered with 3, while "3" does not.
	/// </summary>
	protected virtual Type GetInheritorType(TypeDiscriminatorValue discriminatorValue, JsonSerializerOptions options)
	{
		var typeInfo = options.GetTypeInfo(typeof(TInterfaceType));
		if (typeInfo.PolymorphismOptions is null)
		{
			throw new NotSupportedException(); // won't hit it. It's to avoid warnings.
		}

		var derivedTypes = typeInfo.PolymorphismOptions.DerivedTypes;
		foreach (var derivedType in derivedTypes)
		{
			// A derived type registered without a discriminator can never be selected by value.
			if (derivedType.TypeDiscriminator is null)
			{
				continue;
			}

			var discriminatorInt = discriminatorValue.ValueInt;
			if (discriminatorInt.HasValue && derivedType.TypeDiscriminator is int value)
			{
				if (discriminatorInt.Value == value)
				{
					return derivedType.DerivedType;
				}
			}
			else
			{
				var discriminatorDerivedTypeName = derivedType.TypeDiscriminator as string;
				if (discriminatorDerivedTypeName != null && discriminatorValue.ValueString == discriminatorDerivedTypeName)
				{
					return derivedType.DerivedType;
				}
			}
		}

		// An unmatched discriminator falls back to the JsonUnknownDerivedType type of the base,
		// when one is declared; otherwise NotSupportedException is thrown.
		if (this.unknownInheritorType is not null)
		{
			return this.unknownInheritorType;
		}

		throw new NotSupportedException();
	}

	/// <summary>
	/// Unless AllowOutOfOrderMetadataProperties is set, only the first property is examined. For
	/// {"name":"a","$type":1}, the scan stops at "name" and returns null; with the option set, it
	/// skips the value "a" and then finds "$type". The name match is exact and ignores
	/// PropertyNameCaseInsensitive.
	/// </summary>
	private static TypeDiscriminatorValue? GetTypeDiscriminatorValue(ref Utf8JsonReader reader, JsonSerializerOptions options)
	{
		var typeInfo = options.GetTypeInfo(typeof(TInterfaceType));
		if (typeInfo.PolymorphismOptions is null)
		{
			throw new NotSupportedException(); // won't hit it. It's to avoid warnings.
		}

		// The name is encoded once so that each property-name token can be compared with
		// ValueTextEquals.
		var utf8TypeDiscriminatorPropertyName = Encoding.UTF8.GetBytes(typeInfo.PolymorphismOptions.TypeDiscriminatorPropertyName);

		while (reader.Read())
		{
			if (reader.TokenType == JsonTokenType.EndObject)
			{
				break;
			}

			if (reader.ValueTextEquals(utf8TypeDiscriminatorPropertyName))
			{
				// Moves from the property name to its value.
				reader.Read();
				return ReadDiscriminatorValue(ref reader, typeInfo.PolymorphismOptions.TypeDiscriminatorPropertyName);
			}
			else if (options.AllowOutOfOrderMetadataProperties)
			{
				// Skip unknown property;
				SkipProperty(ref reader);
			}
			else
			{
				break;
			}
		}

		return null;
	}

	/// <summary>
	/// JsonPropertyName wins over the naming policy here, so a policy set in the options changes
	/// the legacy name that is looked up only when no explicit name is given.
	/// </summary>
	private static string GetJsonPropertyName(PropertyInfo propInfo, JsonSerializerOptions options)
	{
		var jsonPropertyNameAttribute = propInfo.GetCustomAttribute<JsonPropertyNameAttribute>(inherit: false);
		if (jsonPropertyNameAttribute is not null)
		{
			return jsonPropertyNameAttribute.Name;
		}
		else
		{
			return options.PropertyNamingPolicy is not null
				? options.PropertyNamingPolicy.ConvertName(propInfo.Name)
				: propInfo.Name;
		}
	}

	/// <summary>
	/// The reflection result is cached in the field. The null/null CompareExchange acts as an
	/// atomic read, and the store succeeds only while the field is still unset. The JSON name
	/// itself is recomputed on each call because it depends on the naming policy in options. Only
	/// public instance properties declared directly on T are searched, the first marked one wins,
	/// and NotSupportedException is thrown when none is marked.
	/// </summary>
	private string GetLegacyTypeDiscriminatorPropertyName(JsonSerializerOptions options)
	{
		if (Interlocked.CompareExchange(ref this.legacyTypeDiscriminatorPropName, null, null) is not PropertyInfo legacyTypeDiscriminatorPropName)
		{
			legacyTypeDiscriminatorPropName = null;

			var propInfos = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			foreach (var propInfo in propInfos)
			{
				if (propInfo.GetCustomAttribute<LegacyTypeDiscriminatorAttribute>(inherit: false) is not null)
				{
					legacyTypeDiscriminatorPropName = propInfo;
					break;
				}
			}

			if (legacyTypeDiscriminatorPropName is null)
			{
				throw new NotSupportedException();
			}

			Interlocked.CompareExchange(ref this.legacyTypeDiscriminatorPropName, legacyTypeDiscriminatorPropName, null);
		}

		return GetJsonPropertyName(legacyTypeDiscriminatorPropName, options);
	}

	/// <summary>
	/// Walks every top-level property and skips each value that does not match. The match honours
	/// PropertyNameCaseInsensitive, so a legacy name "kind" also matches "Kind" when that option is
	/// on. If the object ends without a match, a required-property JsonException is thrown.
	/// </summary>
	private TypeDiscriminatorValue GetLegacyTypeDiscriminatorValue(ref Utf8JsonReader reader, JsonSerializerOptions options)
	{
		var legacyTypeDiscriminatorPropName = GetLegacyTypeDiscriminatorPropertyName(options);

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
			var sameName = options.PropertyNameCaseInsensitive
				? string.Equals(propName, legacyTypeDiscriminatorPropName, StringComparison.OrdinalIgnoreCase)
				: string.Equals(propName, legacyTypeDiscriminatorPropName);

			if (!sameName)
			{
				SkipProperty(ref reader);
				continue;
			}

			reader.Read();

			var discriminatorValue = ReadDiscriminatorValue(ref reader, legacyTypeDiscriminatorPropName);
			return discriminatorValue;
		}

		throw new JsonException(
			string.Format(CultureInfo.CurrentCulture, Strings.ErrorRequiredPropertyNotSpecifiedTemplate, legacyTypeDiscriminatorPropName));
	}

	/// <summary>
	/// TrySkip moves past a nested object or array, so the next Read lands on the following
	/// property name. A primitive value needs no skipping.
	/// </summary>
	private static void SkipProperty(ref Utf8JsonReader reader)
	{
		reader.Read(); // Move to the property value.
		reader.TrySkip();
	}

	/// <summary>
	/// Numbers are read with GetInt32, so a value such as 1.5 or 3000000000 throws. Strings are
	/// kept as text, and any other token becomes a JsonException that names the value and the
	/// property.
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

	/// <summary>
	/// Exactly one of the two values is set, depending on which constructor ran.
	/// </summary>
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

	/// <summary>
	/// The unknown-type fallback is read once, from the base type's attribute.
	/// </summary>
	public LegacyPolymorphicJsonConverter()
	{
		var unknownTypeAttribute = typeof(TInterfaceType).GetCustomAttribute<JsonUnknownDerivedTypeAttribute>();
		if (unknownTypeAttribute is not null)
		{
			this.unknownInheritorType = unknownTypeAttribute.UnknownType;
		}
	}

	private PropertyInfo? legacyTypeDiscriminatorPropName;
	private readonly Type? unknownInheritorType;
}
