using System;

namespace Daldalio.Adaxes.Models.Directory.DirectoryObjectReference
{
	//NOTE: it has to be public so that JSON.NET handles it as a custom converter while it is a part of DirectoryValueDto
	public class DirectoryObjectReferenceDtoJsonConverter : AbstractClassConverter<DirectoryObjectReferenceDto, DirectoryObjectReferenceType>
	{
		/// <summary>
		/// Reference records carry their discriminator in "ReferenceType" rather than "Type".
		/// </summary>
		protected override string PropertyName
		{
			get { return "ReferenceType"; }
		}

		/// <summary>
		/// Each reference kind maps to its own DTO; an unlisted kind returns null.
		/// </summary>
		protected override Type TryDetermineType(DirectoryObjectReferenceType typeId)
		{
			switch (typeId)
			{
				case DirectoryObjectReferenceType.DirectoryObject:
					return typeof(ConcreteDirectoryObjectReferenceDto);
				case DirectoryObjectReferenceType.Template:
					return typeof(TemplateDirectoryObjectReferenceDto);
				case DirectoryObjectReferenceType.UnknownObject:
					return typeof(UnknownDirectoryObjectReferenceDto);
				default:
					//this is not a derived type supported by the converter, so the converter will use default (de)serialization behavior
					return null;
			}
		}
	}
}
