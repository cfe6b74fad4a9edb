/*
 * Sets the contract for membership queries over a single AdsConnection. Subclasses return either a
 * group's members or the groups that a principal belongs to, as search results. The connection is
 * fixed at construction and is visible only to subclasses.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal abstract class AdsMembershipManager
	{
		private readonly AdsConnection connection;

		protected AdsMembershipManager(AdsConnection connection)
		{
			this.connection = connection;
		}

		protected AdsConnection Connection
		{
			get { return connection; }
		}

		/// <summary>
		/// includeIndirectMembers asks for nested membership as well; propertiesToFetch names the
		/// attributes to request for each result.
		/// </summary>
		public abstract IEnumerable<AdmSearchResult> GetGroupMembers(string groupPath, bool includeIndirectMembers,
		                                                             ICollection<string> propertiesToFetch);

		public abstract IEnumerable<AdmSearchResult> GetParentGroups(string principalPath,
		                                                             bool includeIndirectParentGroups,
		                                                             ICollection<string> propertiesToFetch);
	}
}
