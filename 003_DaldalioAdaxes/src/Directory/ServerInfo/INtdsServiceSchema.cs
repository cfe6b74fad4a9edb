using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// The schema of the service: the schemas of all managed directories merged into one view,
	/// where one name may stand for several items, one per naming context.
	/// </summary>
	public interface INtdsServiceSchema : INtdsSchema
	{
		ReadOnlyCollection<NtdsAttributeType> GetAttributeTypesByName(string attributeName);

		ReadOnlyCollection<NtdsObjectClass> GetObjectClassesByName(string objectClassName);

		NtdsAttributeType LookupAttributeType(string attributeName, string contextName);

		NtdsObjectClass LookupObjectClass(string objectClassName, string contextName);

		NtdsAttributeType TryGetAttributeType(Guid attributeGuid);

		NtdsObjectClass TryGetObjectClass(Guid objectClassGuid);
	}
}
