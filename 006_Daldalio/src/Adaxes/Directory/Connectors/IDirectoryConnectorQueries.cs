/*
 * Object lookups across directories: one object by GUID, objects matching criteria within a
 * forest, and bulk GUID-to-DN conversion.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryConnectorQueries
{
	/// <summary>
	/// params lets callers list required attributes inline, or pass none.
	/// </summary>
	AdmSearchResult FindObject(Guid objectGuid, params string[] requiredAttributes);

	IList<AdmSearchResult> FindObjects(ManagedForest forest, Criteria.Criteria criteria, bool oneObjectExpected,
		string[] requiredAttributes);

	IDictionary<Guid, string> ConvertToDNs(ManagedForest forest, IEnumerable<Guid> objectGuids);
}
