/*
 * Finds groups whose member attribute is empty and that no person or computer account uses as its
 * primary group, then points the grid at exactly those groups through a GUID-based filter.
 * InitDirectoryGridView picks the scope: with no base path it runs GetObjectGuids once per managed
 * domain from that domain's root, otherwise once for the base path. GetObjectGuids makes two
 * directory searches. The first collects candidate groups keyed by the RID cut from each group's
 * SID. The second finds accounts whose primaryGroupID equals a candidate RID and drops those
 * groups, and the GUIDs left over are passed with the grid's size limit to ReportHelper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Provides information about all the groups with no members.
	/// </summary>
	public class GroupsWithoutMembersReport : Report
	{
		#region Overridden Properties
		/// <summary>
		/// See <see cref="Report.Description"/>.
		/// </summary>
		protected override string Description
		{
			get { return ReportsEmbeddedStrings.GroupsWithoutMembersDescription; }
		}

		/// <summary>
		/// See <see cref="Report.Name"/>.
		/// </summary>
		protected override string Name
		{
			get { return ReportsEmbeddedStrings.GroupsWithoutMembers; }
		}

		/// <summary>
		/// See <see cref="Report.OptionsSpecificDescription"/>.
		/// </summary>
		protected override string OptionsSpecificDescription
		{
			get { return Description; }
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// See <see cref="Report.InitDirectoryGridView"/>.
		/// </summary>
		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
				throw new ArgumentNullException("gridView");

			// An empty or null base path means the report covers every managed domain; each domain
			// is searched from its default naming context and all GUID lists are joined before one
			// filter is built.
			if (String.IsNullOrEmpty(gridView.BaseObjectPath))
			{
				ManagedDomainCache cache = new ManagedDomainCache(gridView.Context);
				ICollection<ManagedDomain> localDomains = cache.GetDomains(true);

				List<byte[]> groupGuids = new List<byte[]>();

				foreach (ManagedDomain domain in localDomains)
				{
					AdsPath path = new AdsPath(domain.Name, domain.DefaultNamingContext);
					groupGuids.AddRange(GetObjectGuids(path.ToString(), gridView.Context));
				}

				gridView.SearchFilter = 
					ReportHelper.BuildSearchFilterFromGuids(groupGuids, true, gridView.SizeLimit);
			}
			else
			{
				// With a base path only that subtree is searched for candidate groups, though
				// GetObjectGuids still checks primary-group use across the base path's whole
				// domain.
				List<byte[]> groupGuids = new List<byte[]>();
				groupGuids.AddRange(GetObjectGuids(gridView.BaseObjectPath, gridView.Context));

				gridView.SearchFilter =
					ReportHelper.BuildSearchFilterFromGuids(groupGuids, false, gridView.SizeLimit);
			}
		}

		/// <summary>
		/// See <see cref="Report.CreateOptionsControl"/>.
		/// </summary>
		protected override System.Web.UI.Control CreateOptionsControl()
		{
			return null;
		}
		#endregion

		#region Protected Methods
		#endregion

		#region Private Methods
		/// <summary>
		/// Returns the GUIDs of groups under baseObjectPath that have no member value and that no
		/// person or computer account names as its primary group. Throws DirectoryComException when
		/// a found group has no objectSid value, since its RID key cannot be formed.
		/// </summary>
		private static ICollection<byte[]> GetObjectGuids(string baseObjectPath, IHttpContext context)
		{
			DirectoryObjectSearcher searcher = 
				new DirectoryObjectSearcher(baseObjectPath, context);

			StringBuilder builder = new StringBuilder();

			// First pass ANDs a group-category test with the negation of a member presence test;
			// members through primaryGroupID are not stored in member, which is why a second pass
			// follows.
			builder.Append("(&");
			builder.Append(
				FilterBuilder.Create(AttributeNames.ObjectCategory, ObjectClassNames.Group));
			builder.Append(
				FilterBuilder.CreateNegation("(" + AttributeNames.Member + "=*)")
				);
			builder.Append(")");

			// Only the GUID (returned to the caller) and the SID (source of the RID key) are
			// loaded.
			List<string> properties = new List<string>();
			properties.Add(AttributeNames.ObjectGuid);
			properties.Add(AttributeNames.ObjectSid);
			searcher.SearchFilter = builder.ToString();
			searcher.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			searcher.SetPropertiesToLoad(properties);

			IList<DirectoryObjectInfo> results = searcher.ExecuteSearch();
			// Maps RID text to group GUID; Dictionary.Add throws if the same RID text appears
			// twice.
			Dictionary<string, byte[]> groupsInfo = new Dictionary<string,byte[]>();

			foreach (DirectoryObjectInfo objectInfo in results)
			{
				IList sids = objectInfo[AttributeNames.ObjectSid];
				if (sids == null || sids.Count == 0)
					throw new Adaxes.Adsi.Exceptions.DirectoryComException(
						ReportsEmbeddedStrings.ErrorCannotReadObjectSid);

				// The binary SID is read from offset 0 of the first objectSid value. Example: a
				// SID whose text is S-1-5-21-a-b-c-1107 gives lastIdIdx at the final dash and the
				// key "1107".
				SecurityIdentifier securityIdentifier = new SecurityIdentifier((byte[])sids[0], 0);
				string sidString = securityIdentifier.ToString();
				// this way it's possible to get sid like "S-1-5-21-<domain identifier>-513"
				// ids are delimited with '-', we need to find last one (the relative identifier - RID) 
				int lastIdIdx = sidString.LastIndexOf("-", StringComparison.Ordinal);
				string relativeIdentifierString = sidString.Substring(lastIdIdx + 1);

				IList guids = objectInfo[AttributeNames.ObjectGuid];
				groupsInfo.Add(relativeIdentifierString, (byte[])guids[0]);
			}

			// Skipped when there are no candidates, which would otherwise leave an empty OR list
			// and an extra search.
			if (groupsInfo.Count > 0)
			{
				builder = new StringBuilder();
				// Builds (&(|person-test
				// computer-test)(|(primaryGroupID=r1)(primaryGroupID=r2)...)) with one term per
				// candidate; e.g. candidates 1107 and 1110 give two primaryGroupID terms.
				builder.Append("(&(|");
				builder.Append(
					FilterBuilder.Create(AttributeNames.ObjectCategory, ObjectClassNames.Person));
				builder.Append(
					FilterBuilder.Create(AttributeNames.ObjectCategory, ObjectClassNames.Computer));
				builder.Append(")(|");
				foreach (string groupId in groupsInfo.Keys)
				{
					builder.Append(
						FilterBuilder.Create(AttributeNames.PrimaryGroupId, groupId));
				}
				builder.Append("))");

				properties = new List<string>();
				properties.Add(AttributeNames.ObjectGuid);
				properties.Add(AttributeNames.PrimaryGroupId);
				// A group's primary-group members may lie outside the base path, anywhere in its
				// domain, so this pass searches the whole domain of the base path.
				string domainName = AdsiHelper.GetObjectDomain(baseObjectPath);
				// When no domain name can be derived, the first searcher, still on the base path,
				// is reused with the new filter and properties.
				if (!String.IsNullOrEmpty(domainName))
					searcher = new DirectoryObjectSearcher(
						new AdsPath(domainName, Transform.CreateDefaultNamingContext(domainName)), context);
				searcher.SearchFilter = builder.ToString();
				searcher.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
				searcher.SetPropertiesToLoad(properties);

				results = searcher.ExecuteSearch();

				// Several accounts may share one primary group; the first match removes the key
				// and later ones find nothing to remove.
				foreach (DirectoryObjectInfo objectInfo in results)
				{
					IList propVals = objectInfo[AttributeNames.PrimaryGroupId];
					// primaryGroupID is read as Int32 and formatted with the invariant culture so
					// it matches the plain decimal keys cut from the SID text, e.g. 1107 becomes
					// "1107".
					Int32 relativeIdentifier = (Int32)propVals[0];

					string idString = 
						relativeIdentifier.ToString(CultureInfo.InvariantCulture);

					// check if we need to remove it
					if (groupsInfo.ContainsKey(idString))
					{
						groupsInfo.Remove(idString);
					}
				}
			}

			// The remaining values are the GUIDs of groups that passed both tests, copied into a
			// new list for the caller.
			List<byte[]> groupGuids = new List<byte[]>();
			groupGuids.AddRange(groupsInfo.Values);

			return groupGuids;
		}
		#endregion
	}
}
