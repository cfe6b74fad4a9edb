using System;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits
{
	/// <summary>
	/// The service's business unit queries: the members of a business unit, as GUIDs or as a
	/// searcher.
	/// </summary>
	public interface IBusinessUnitQueries : IDirectoryObject
	{
		Guid[] GetBusinessUnitMemberGuids(DirectoryObjectKey key);

		/// <summary>
		/// Throws ServiceNotSupportFeatureException where the service cannot search the members.
		/// </summary>
		IDirectorySearcher FindBusinessMembers(DirectoryObjectKey key);
	}
}
