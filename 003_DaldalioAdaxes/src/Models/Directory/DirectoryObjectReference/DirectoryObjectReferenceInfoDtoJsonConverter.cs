using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Directory.DirectoryObjectReference
{
	//NOTE: it has to be public so that JSON.NET handles it as a custom converter while it is a part of DirectoryValueDto
	public class DirectoryObjectReferenceInfoDtoJsonConverter
		: AbstractClassConverter<DirectoryObjectReferenceReferencedObjectInfoDto, string>
	{
		protected override string PropertyName
		{
			get { return "ObjectType"; }
		}

		/// <summary>
		/// Only "group", matched without regard to case, gets the derived type; any other object
		/// type, including unknown ones, is read as the base type.
		/// </summary>
		protected override Type TryDetermineType(string typeId)
		{
			// A null type identifier throws here instead of falling back to the base type.
			ExceptionHelper.ThrowIfNull(typeId, nameof(typeId));

			// The only known derived type is group
			if (typeId.Equals("group", StringComparison.OrdinalIgnoreCase))
			{
				return typeof(DirectoryObjectReferenceReferencedGroupInfoDto);
			}
			
			// The base type will be used otherwise
			return typeof(DirectoryObjectReferenceReferencedObjectInfoDto);
		}
		
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader == null)
				throw new ArgumentNullException(nameof(reader));
			
			if (serializer == null)
				throw new ArgumentNullException(nameof(serializer));
			
			if (reader.TokenType == JsonToken.Null)
				return null;

			// Any requested type other than the base type yields null, so this converter never
			// builds other subtypes.
			if (objectType != typeof(DirectoryObjectReferenceReferencedObjectInfoDto))
				return null;
			
			// Load the original JSON item
			var jObject = JObject.Load(reader);
			
			// Determine the actual type
			var actualType = DetermineType(jObject);
			// The object is created here and filled by Populate, so the serializer does not pick
			// this converter again for the same type, which would recurse.
			if (actualType == typeof(DirectoryObjectReferenceReferencedGroupInfoDto))
			{
				// Populate a group info object from the loaded JSON
				var group = new DirectoryObjectReferenceReferencedGroupInfoDto();
				serializer.Populate(jObject.CreateReader(), group);
				return group;
			}

			// Populate a base info object from the loaded JSON
			var referencedObject = new DirectoryObjectReferenceReferencedObjectInfoDto();
			serializer.Populate(jObject.CreateReader(), referencedObject);
			return referencedObject;
		}
	}
}
