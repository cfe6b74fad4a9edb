/*
 * Lists users and contacts whose memberOf names any group found by a subtree search in the managed
 * domains. It first collects, per domain from ManagedDomainCache, the DNs of groups matching
 * objectCategory group and a mailNickname * term. It then builds one filter that ORs a memberOf
 * term for each DN. When no group is found, the grid gets a filter that no object can match.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;


namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class DistributionListMembersReport : Report
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.DistributionListMembersDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.DistributionListMembers;
            }
        }

        protected override string OptionsSpecificDescription
        {
            get
            {
                return Description;
            }
        }

        protected override void InitDirectoryGridView(IDirectoryGridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            List<string> groupDNs = new List<string>();

            ManagedDomainCache managedDomainCache = new ManagedDomainCache(gridView.Context);
            ICollection<ManagedDomain> domains = managedDomainCache.GetDomains(true);
            foreach (ManagedDomain domain in domains)
            {
                // Each domain is searched from its default naming context, so groups anywhere
                // under the domain root are collected.
                AdsPath path = new AdsPath(domain.Name, domain.DefaultNamingContext);
                groupDNs.AddRange(GetDistributionGroupDNs(path.ToString(), gridView.Context));
            }

            // (objectClass=*) matches every object, so its negation matches none. This branch also
            // avoids building an OR with no terms below.
            if (groupDNs.Count == 0)
            {
                gridView.SearchFilter = FilterBuilder.CreateNegation("(objectClass=*)");
                return;
            }

            // With two groups A and B the result has the shape
            // (&(|(&person,user,sAMAccountType)(&person,contact))(|(memberOf=A)(memberOf=B))): the
            // first OR picks users or contacts, the second requires membership in at least one
            // group.
            StringBuilder sb = new StringBuilder();
            sb.Append("(&(|");
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "person"));
            sb.Append(FilterBuilder.Create("objectClass", "user"));
            sb.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306368));
            sb.Append(")");
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "person"));
            sb.Append(FilterBuilder.Create("objectClass", "contact"));
            sb.Append("))");
            sb.Append("(|");
            // One term is added per group DN, so the filter grows in length with the number of
            // groups across all domains.
            foreach (string dn in groupDNs)
            {
                sb.Append(FilterBuilder.Create("memberOf", dn));
            }
            sb.Append("))");

            gridView.SearchFilter = sb.ToString();
        }

        protected override System.Web.UI.Control CreateOptionsControl()
        {
            return null;
        }


        #region Helper Methods

        /// <summary>
        /// Returns the DN of every object found under baseObjectPath in subtree scope with the same
        /// group criteria DistributionListsReport uses as its whole filter. An empty search yields
        /// an empty list.
        /// </summary>
        private static ICollection<string> GetDistributionGroupDNs(string baseObjectPath, IHttpContext context)
        {
            DirectoryObjectSearcher searcher = new DirectoryObjectSearcher(baseObjectPath, context);

            StringBuilder sb = new StringBuilder();
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "group"));
            sb.Append(FilterBuilder.Create("mailNickname", "*", true));
            sb.Append(")");

            searcher.SearchFilter = sb.ToString();
            searcher.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

            IList<DirectoryObjectInfo> dirObjects = searcher.ExecuteSearch();

            List<string> res = new List<string>();
            foreach (DirectoryObjectInfo dirObject in dirObjects)
            {
                res.Add(dirObject.Path.DN);
            }
            return res;
        }

        #endregion
    }
}
