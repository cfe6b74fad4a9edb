/*
 * Declares the contract for finding extending objects linked to directory objects: by one GUID, by
 * many GUIDs, or by search criteria, or by binding to one with optional creation.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using System;
using System.Collections.Generic;
using Criteria = Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Adsi
{
	internal interface IExtendingObjectFetcher
	{
		AdmSearchResult FetchExtendingObject(Guid directoryObjectGuid,
		ICollection<string> propertiesToLoad);
		IEnumerable<AdmSearchResult>
		FetchExtendingObjects(ICollection<Guid> directoryObjectGuids,
			ICollection<string> propertiesToLoad);
		/// <summary>
		/// skipConflictCheck defaults to false, so callers that leave it out request the conflict
		/// check.
		/// </summary>
		IEnumerable<AdmSearchResult>
		FetchExtendingObjects(Criteria.Criteria criteria,
			ICollection<string> propertiesToLoad, bool skipConflictCheck = false);
		IAdmObject BindToExtendingObject(Guid objectGuid, string directoryObjectClass,
			DirectoryType directoryType, ICollection<string> propertiesToLoad,
			bool createIfNotExist);
	}
}
