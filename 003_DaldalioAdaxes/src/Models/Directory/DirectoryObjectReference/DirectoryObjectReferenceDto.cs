/*
 * Serializes the abstract object-reference DTO through a polymorphic converter. The converter maps
 * an integer discriminator to one of three concrete reference types. AddTypeInfoModifier reshapes
 * the JSON contract for two modes. In legacy mode Id is renamed "key", the object info is renamed
 * "$$refObjectInfo", and the reference type is kept. Otherwise the reference type and the object
 * info are dropped from output. The modifier must be registered on the resolver before the options
 * build their type info, because it only runs when that metadata is created.
 */
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Daldalio.Adaxes.Models.Directory.DirectoryObjectReference
{
	[Serializable]
	[JsonConverter(typeof(DirectoryObjectReferenceDtoConverter))]
	public abstract class DirectoryObjectReferenceDto : IStronglyTypedDirectoryObjectReference
	{
		[LegacyTypeDiscriminator]
		public abstract DirectoryObjectReferenceType ReferenceType { get; }

		public abstract DirectoryObjectReferenceDto Clone();
		
		[Obsolete("Will be removed when version 3.19 (2026.2) is no longer supported.")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string DisplayName { get; set; }
	}
	
	public class DirectoryObjectReferenceDtoConverter : LegacyPolymorphicJsonConverter<DirectoryObjectReferenceDto, IStronglyTypedDirectoryObjectReference>
	{
		private const string legacyPropNameId = "key";
		private const string legacyPropNameObjectInfo = "$$refObjectInfo";

		/// <summary>
		/// Compares the discriminator's integer value against each enum member in turn. Any value
		/// not matched here goes to the base converter's own resolution.
		/// </summary>
		protected override Type GetInheritorType(TypeDiscriminatorValue discriminatorValue, JsonSerializerOptions options)
		{
			if (discriminatorValue.ValueInt == (int)DirectoryObjectReferenceType.DirectoryObject)
			{
				return typeof(ConcreteDirectoryObjectReferenceDto);
			}
			
			if (discriminatorValue.ValueInt == (int)DirectoryObjectReferenceType.Template)
			{
				return typeof(TemplateDirectoryObjectReferenceDto);
			}

			if (discriminatorValue.ValueInt == (int)DirectoryObjectReferenceType.UnknownObject)
			{
				return typeof(UnknownDirectoryObjectReferenceDto);
			}

			return base.GetInheritorType(discriminatorValue, options);
		}

		public static void AddTypeInfoModifier(DefaultJsonTypeInfoResolver resolver, Version compatibilityVersion)
		{
			// Legacy mode applies only when a compatibility version is given and it is lower than
			// the constant. A null version always selects the current format.
			bool legacy = compatibilityVersion != null && compatibilityVersion < AdaxesVersions.Adaxes20262;
			resolver.Modifiers.Add(info =>
			{
				// These names pass through the naming policy so that they match the JSON names;
				// for example, a camel-case policy turns ReferenceType into "referenceType".
				string refType = GetPropertyName(nameof(DirectoryObjectReferenceDto.ReferenceType), info.Options);
				string key = GetPropertyName(nameof(ConcreteDirectoryObjectReferenceDto.Id), info.Options);
				string refObjectInfo = GetPropertyName(nameof(ConcreteDirectoryObjectReferenceDto.RefObjectInfo), info.Options);

				if (info.Type == typeof(ConcreteDirectoryObjectReferenceDto))
				{
					foreach (JsonPropertyInfo propInfo in info.Properties)
					{
						// Id carries a fixed JsonPropertyName, so its JSON name may not equal the
						// policy-converted name. Without a naming policy the key name is "Id"
						// while the property is "id", so the member-name check is what finds it.
						if (propInfo.Name == key || (propInfo.AttributeProvider as MemberInfo)?.Name == nameof(ConcreteDirectoryObjectReferenceDto.Id))
						{
							if (legacy)
								propInfo.Name = legacyPropNameId;
						}
						else if (propInfo.Name == refType)
						{
							// In current mode the type is not written, even though
							// LegacyTypeDiscriminator marks it as the discriminator.
							if (!legacy)
								propInfo.ShouldSerialize = (_, _) => false;
						}
						else if (propInfo.Name == refObjectInfo)
						{
							// The info is either renamed for legacy readers or never written. In
							// legacy mode a null info is still skipped because of its
							// WhenWritingNull attribute.
							if (legacy)
								propInfo.Name = legacyPropNameObjectInfo;
							else
								propInfo.ShouldSerialize = (_, _) => false;
						}
					}
				}
				else if (info.Type == typeof(TemplateDirectoryObjectReferenceDto))
				{
					// Template references have no Id or info to rename; only the discriminator is
					// hidden in current mode.
					foreach (JsonPropertyInfo propInfo in info.Properties)
					{
						if (propInfo.Name == refType && !legacy)
						{
							propInfo.ShouldSerialize = (_, _) => false;
						}
					}
				}
			});
		}

		/// <summary>
		/// With no naming policy the CLR name is used unchanged.
		/// </summary>
		private static string GetPropertyName(string name, JsonSerializerOptions options) 
			=>
				options.PropertyNamingPolicy?.ConvertName(name) ?? name;
	}
}
