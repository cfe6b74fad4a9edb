/*
 * Lists user accounts whose DACL denies the change-password extended right to both Everyone and
 * SELF. Without a base path it searches every managed domain, and with one it searches under that
 * path. GetObjectGuids reads each user's security descriptor and keeps the GUIDs of matching
 * users. It also counts users it could and could not check, in two fields that
 * InitDirectoryGridView resets and reads afterwards. The GUIDs become the grid's search filter,
 * and unreadable descriptors raise an error or a warning on the page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using System.Text;
using System.Web.UI;

using BinarySecurityDescriptor = System.Security.AccessControl.RawSecurityDescriptor;
using ObjectAce = System.Security.AccessControl.ObjectAce;
using AceType = System.Security.AccessControl.AceType;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

using Adsi = Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class UsersWhoCannotChangeTheirPasswordReport : Report
    {
        /// <summary>
        /// Per-run tallies written by GetObjectGuids. They are reset at the start of
        /// InitDirectoryGridView so that counts from an earlier run do not reach the message.
        /// </summary>
        private int countUnprocessedObjects;
        private int countProcessedObjects;

        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.UsersWhoCannotChangeTheirPasswordDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.UsersWhoCannotChangeTheirPassword;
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
            if (gridView == null) throw new ArgumentNullException("gridView");

            // Must happen before any GetObjectGuids call, which only ever increments these counts.
            countUnprocessedObjects = 0;
            countProcessedObjects = 0;

            string searchFilter;

            // An empty base path means the whole directory. The GUIDs from every domain the cache
            // returns are merged into one list.
            if (string.IsNullOrEmpty(gridView.BaseObjectPath))
            {
                ManagedDomainCache managedDomains = new ManagedDomainCache(gridView.Context);
                ICollection<ManagedDomain> domains = managedDomains.GetDomains(true);

                List<byte[]> objectGuids = new List<byte[]>();
                foreach (ManagedDomain domain in domains)
                {
                    AdsPath domainPath = new AdsPath(domain.Name, domain.DefaultNamingContext);
                    objectGuids.AddRange(GetObjectGuids(domainPath, gridView.Context));
                }

                searchFilter = ReportHelper.BuildSearchFilterFromGuids(objectGuids, true, gridView.SizeLimit);
            }
            else
            {
                List<byte[]> objectGuids = new List<byte[]>();
                objectGuids.AddRange(GetObjectGuids(new AdsPath(gridView.BaseObjectPath), gridView.Context));

                searchFilter = ReportHelper.BuildSearchFilterFromGuids(objectGuids, false, gridView.SizeLimit);
            }

            // Chooses the message. Nothing readable at all is an error. Some unreadable users give
            // a warning, and the count is shown when there is more than one. For example, 3
            // unprocessed with 40 processed gives the template warning with 3, while 5 unprocessed
            // with 0 processed gives the error.
            if (countUnprocessedObjects > 0)
            {
                string message;
                OperationResultType type;
                if (countProcessedObjects == 0)
                {
                    message = ReportsEmbeddedStrings.ErrorBuildReportSecurityInfoCanNotRead;
                    type = OperationResultType.Error;
                }
                else if (countUnprocessedObjects == 1)
                {
                    message = ReportsEmbeddedStrings.ReportMayBeIncorrect;
                    type = OperationResultType.Warning;
                }
                else
                {
                    message = String.Format(CultureInfo.CurrentCulture,
                        ReportsEmbeddedStrings.ReportMayBeIncorrectTemplate, countUnprocessedObjects);
                    type = OperationResultType.Warning;
                }

                gridView.Page.DisplayResult(new OperationResult(message, type));
            }

            gridView.SearchFilter = searchFilter;
        }

        protected override Control CreateOptionsControl()
        {
            return null;
        }

        /// <summary>
        /// Searches the subtree under the base path for user accounts, loading objectGuid and the
        /// security descriptor. It returns the GUIDs of users whose DACL holds both denies.
        /// </summary>
        private ICollection<byte[]> GetObjectGuids(Adsi.AdsPath baseObjectPath, IHttpContext context)
        {
            var searcher = new DirectoryObjectSearcher(baseObjectPath, context);

            StringBuilder sb = new StringBuilder();
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "person"));
            sb.Append(FilterBuilder.Create("objectClass", "user"));
            sb.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306368));
            sb.Append(")");
            searcher.SearchFilter = sb.ToString();
            searcher.SetPropertiesToLoad(new string[] { "objectGuid", "ntSecurityDescriptor" });
            searcher.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
            // Requests only the DACL part of the descriptor, which is all the ACE check reads.
            searcher.SecurityMasks = ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_DACL;

            IList<DirectoryObjectInfo> searchResult = searcher.ExecuteSearch();

            List<byte[]> resultGuids = new List<byte[]>();
            foreach (var item in searchResult)
            {
                var securityDescrArray = (System.Collections.IList)item["ntSecurityDescriptor"];
                // Users with no descriptor value are counted as unprocessed and skipped.
                if (securityDescrArray == null || securityDescrArray.Count == 0)
                {
                    countUnprocessedObjects++;
                    continue;
                }

                // Parses the first descriptor value, starting at offset 0 of its byte array.
                BinarySecurityDescriptor securityDescriptor = new BinarySecurityDescriptor((byte[])securityDescrArray[0], 0);
                if (securityDescriptor.DiscretionaryAcl == null)
                {
                    countUnprocessedObjects++;
                    continue;
                }

                bool customAccessDenied = false;
                bool selfAccessDenied = false;
                // Scans object ACEs for the change-password right. It records a deny to Everyone
                // (WorldSid) and a deny to SELF (SelfSid) separately, so the two may sit in
                // different ACEs and come in either order.
                foreach (var ace in securityDescriptor.DiscretionaryAcl)
                {
                    var objAce = ace as ObjectAce;
                    if (objAce != null && objAce.ObjectAceType == ExtendedRights.UserChangePassword)
                    {
                        if (objAce.SecurityIdentifier.IsWellKnown(WellKnownSidType.WorldSid)
                             && ace.AceType == AceType.AccessDeniedObject)
                        {
                            customAccessDenied = true;
                        }

                        if (objAce.SecurityIdentifier.IsWellKnown(WellKnownSidType.SelfSid)
                            && ace.AceType == AceType.AccessDeniedObject)
                        {
                            selfAccessDenied = true;
                        }

                        // The GUID is taken only once both denies have been seen. The scan then
                        // stops, so the GUID is added only once.
                        if (customAccessDenied && selfAccessDenied)
                        {
                            var objectGuidArray = (System.Collections.IList)item["objectGuid"];
                            resultGuids.Add((byte[])objectGuidArray[0]);
                            break;
                        }
                    }
                }

                // Counts every user whose DACL was read, whether or not it matched.
                countProcessedObjects++;
            }

            return resultGuids;
        }
    }
}
