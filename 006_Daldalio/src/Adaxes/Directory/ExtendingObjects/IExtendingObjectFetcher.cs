/*
 * Loads the extending objects tied to directory objects: one or many by GUID, by criteria, through
 * a custom searcher, or by binding. ObjectVersion exposes a version number for these objects.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Directory.ExtendingObjects;

internal interface IExtendingObjectFetcher
{
	int ObjectVersion { get; }

	AdmSearchResult FetchExtendingObject(Guid directoryObjectGuid, ICollection<string> propertiesToLoad);

	IEnumerable<AdmSearchResult> FetchExtendingObjects(ICollection<Guid> directoryObjectGuids,
		ICollection<string> propertiesToLoad);

	/// <summary>
	/// Passing true for skipConflictCheck is opt-in; the default is false.
	/// </summary>
	IEnumerable<AdmSearchResult> FetchExtendingObjects(Directory.Criteria.Criteria criteria,
		ICollection<string> propertiesToLoad, bool skipConflictCheck = false);

	DirectorySearcher CreateSearcher(Action<DirectorySearcherBuilder> initializer);

	IAdmObject BindToExtendingObject(Guid objectGuid, string objectType, ICollection<string> propertiesToLoad, Func<CreateExtendingObjectParams> createParamsProvider = null);
}
