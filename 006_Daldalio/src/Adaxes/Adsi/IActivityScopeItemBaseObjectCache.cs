/*
 * Declares a GUID-keyed object cache that stores objects, marks GUIDs deleted, and try-gets by
 * GUID.
 */
using System;

namespace Daldalio.Adaxes.Adsi
{
	internal interface IActivityScopeItemBaseObjectCache
	{
		bool TryGetObject(Guid objectGuid, out IAdmObject admObject);
		void SetObject(IAdmObject admObject);
		void SetDeletedObject(Guid objectGuid);
	}
}
