/*
 * Finds organizational units whose direct children all belong to a given object category, or that
 * have no children when no category is given, and turns their GUIDs into the grid's search filter.
 * InitDirectoryGridView searches under the grid's base path when one is set, otherwise under the
 * default naming context of every domain from ManagedDomainCache. It passes all collected GUIDs to
 * ReportHelper.BuildSearchFilterFromGuids with the grid's size limit.
 * GetOUGuidsForSpecifiedObjectCategory runs one subtree search for OUs, then one or two one-level
 * searches per OU.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Represents a report for the Organizational unit selection based on the class of objects they contain.
	/// </summary>
	public abstract class ContentOrganizationalUnitReport : Report
	{
		/// <summary>
		/// Implements a common algorithm for the report based on classes of objects contained in organizational units.
		/// </summary>
		protected static void InitDirectoryGridView(IDirectoryGridView gridView, string objectCategory)
		{
			if ( gridView == null )
			{
				throw new ArgumentNullException("gridView");
			}

			// An empty base path means every managed domain is searched instead of a single
			// subtree.
			if ( String.IsNullOrEmpty(gridView.BaseObjectPath) )
			{
				ManagedDomainCache managedDomainCache = new ManagedDomainCache(gridView.Context);

				ICollection<ManagedDomain> domains = managedDomainCache.GetDomains(true);

				List<byte[]> guidList = new List<byte[]>();

				foreach ( ManagedDomain domain in domains )
				{
					// Each domain is searched from the root of its default naming context.
					AdsPath path = new AdsPath(domain.Name, domain.DefaultNamingContext);

					guidList.AddRange(GetOUGuidsForSpecifiedObjectCategory(path.ToString(), gridView.Context, objectCategory));
				}

				gridView.SearchFilter = ReportHelper.BuildSearchFilterFromGuids(guidList, true, gridView.SizeLimit);
			}
			else
			{
				List<byte[]> guidList = new List<byte[]>();

				guidList.AddRange(GetOUGuidsForSpecifiedObjectCategory(gridView.BaseObjectPath, gridView.Context, objectCategory));

				gridView.SearchFilter = ReportHelper.BuildSearchFilterFromGuids(guidList, true, gridView.SizeLimit);
			}
		}

		/// <summary>
		/// Gets guids for OUs that contains objects of the specified object category.
		/// </summary>
		private static ICollection<byte[]> GetOUGuidsForSpecifiedObjectCategory(string baseObjectPath, IHttpContext context, string objectCategory)
		{
			DirectoryObjectSearcher populatedOUdSearcher = new DirectoryObjectSearcher(baseObjectPath, context);
			StringBuilder filter = new StringBuilder();
			filter.Append("(&");
			filter.Append(FilterBuilder.Create("objectCategory", "organizationalUnit"));
			filter.Append(FilterBuilder.Create("objectClass", "organizationalUnit"));
			filter.Append(")");
			populatedOUdSearcher.SearchFilter = filter.ToString();

			// Only objectGuid is loaded, because the GUID is the only value used from each OU
			// result.
			populatedOUdSearcher.SetPropertiesToLoad(new[] {"objectGuid"});
			populatedOUdSearcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

			IList<DirectoryObjectInfo> populatedOUSearchResults = populatedOUdSearcher.ExecuteSearch();

			List<byte[]> ou_guid_list = new List<byte[]>();

			foreach ( DirectoryObjectInfo info in populatedOUSearchResults )
			{
				filter = new StringBuilder();
				if ( String.IsNullOrEmpty(objectCategory) )
				{
					// With no category, any child matches, so an empty result means the OU is
					// empty.
					filter.Append("(" + "objectClass" + "=*)");
				}
				else
				{
					// With a category, this search looks for children of any other category;
					// finding one rules the OU out.
					filter.Append(FilterBuilder.CreateNegation(FilterBuilder.Create("objectCategory", objectCategory)));
				}

				DirectoryObjectSearcher objectSearcher = new DirectoryObjectSearcher(info.Path, context);
				objectSearcher.SearchFilter = filter.ToString();
				objectSearcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;

				IList<DirectoryObjectInfo> objectSearchResults = objectSearcher.ExecuteSearch();

				bool ok = false;

				// Example with "computer": an OU with two computers and a user fails here; one
				// with only two computers passes the first search, the second finds two, and it is
				// kept; an empty OU finds nothing in either and is left out.
				if ( objectSearchResults.Count == 0 )
				{
					if ( String.IsNullOrEmpty(objectCategory) )
					{
						ok = true;
					}
					else
					{
						filter = new StringBuilder();
						filter.Append(FilterBuilder.Create("objectCategory", objectCategory));

						objectSearcher = new DirectoryObjectSearcher(info.Path, context);
						objectSearcher.SearchFilter = filter.ToString();
						objectSearcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
						// The "1.1" attribute list requests no attributes, since only the result
						// count matters.
						objectSearcher.SetPropertiesToLoad(new[] {"1.1"});

						IList<DirectoryObjectInfo> emptyOUSearchResults = objectSearcher.ExecuteSearch();

						if ( emptyOUSearchResults.Count > 0 )
						{
							ok = true;
						}
					}
				}

				if ( ok )
				{
					IList objectGuid = info["objectGuid"];
					// The first value of objectGuid is taken as the raw GUID bytes used to build
					// the filter.
					ou_guid_list.Add((byte[]) objectGuid[0]);
				}
			}

			return ou_guid_list;
		}
	}
}
