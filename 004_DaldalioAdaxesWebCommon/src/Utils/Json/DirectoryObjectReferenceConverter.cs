/*
 * Picks the concrete DirectoryObjectReference subclass from the "ReferenceType" property, mapping
 * three reference kinds to their classes. Any other enum value returns null, which the base class
 * reports as a bad request.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class DirectoryObjectReferenceConverter :
		AbstractClassConverter<DirectoryObjectReference, DirectoryObjectReferenceType>
	{
		protected override String PropertyName
		{
			get { return "ReferenceType"; }
		}

		protected override Type TryDetermineType(DirectoryObjectReferenceType typeId)
		{
			switch (typeId)
			{
				case DirectoryObjectReferenceType.DirectoryObject:
					return typeof (ConcreteDirectoryObjectReference);
				case DirectoryObjectReferenceType.Template:
					return typeof (TemplateDirectoryObjectReference);
				case DirectoryObjectReferenceType.UnknownObject:
					return typeof (UnknownDirectoryObjectReference);
				default:
					return null;
			}
		}
	}
}
