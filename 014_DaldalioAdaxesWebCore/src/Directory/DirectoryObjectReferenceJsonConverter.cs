using System;
using Daldalio.Adaxes.Web.Core.Utils.Json;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	/// <summary>
	/// Provides the mechanism for writing/reading directory type references to/from JSON.
	/// </summary>
	public class DirectoryObjectReferenceJsonConverter : AbstractClassConverter<DirectoryObjectReference, DirectoryObjectReferenceType>
	{
		/// <summary>
		/// Gets the name of a type identifier property which is used to determine actual class.
		/// </summary>
		protected override string PropertyName
		{
			// Must match the ReferenceType property name on DirectoryObjectReference, or the type
			// id cannot be found in JSON.
			get { return "ReferenceType"; }
		}

		protected override Type TryDetermineType(DirectoryObjectReferenceType typeId)
		{
			// A new DirectoryObjectReferenceType value needs a case here. Otherwise it falls to
			// default and no class is mapped.
			switch (typeId)
			{
				case DirectoryObjectReferenceType.DirectoryObject:
					return typeof(ConcreteDirectoryObjectReference);

				case DirectoryObjectReferenceType.Template:
					return typeof(TemplateDirectoryObjectReference);

				case DirectoryObjectReferenceType.UnknownObject:
					return typeof(UnknownDirectoryObjectReference);

				default:
					return null;
			}
		}
	}
}
