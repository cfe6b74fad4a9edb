/*
 * Builds the directory search behind a print view of chosen objects. On the first load it reads
 * distinguished-name strings from the application cache, using a key given in the query string. It
 * parses them into ADSI paths, groups them by server, and picks the search base, scope and filter
 * from the number of groups. No objects gives a filter that matches nothing, one server searches
 * that server's domain subtree, and several servers search with no base. COM errors raised while
 * setting up the search are caught in Load and shown to the user as an error result.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
    public class PrintObjectsPagePresenter : AuthenticatedUserPresenter<IPrintObjectsPage>
    {
        public const string ObjectPathsSessionKey = "ObjectPaths";

        public PrintObjectsPagePresenter(IPrintObjectsPage view)
            : base(view)
        {
        }

        /// <summary>
        /// Runs only on the first request; on postback the view keeps what it was given before.
        /// Column visibility is applied even when no objects are found.
        /// </summary>
        public void Load()
        {
            if (View.Page.IsPostBack)
            {
                return;
            }

            ICollection<string> objectDNs = null;

            string[] visibleColumns =
                QueryStringUtils.GetArrayStringParameter(View.Context, "visibleColumns");
            View.SetVisibleColumns(visibleColumns);

            string cacheKey = View.Context.Request.QueryString["key"];
            if (!string.IsNullOrEmpty(cacheKey))
            {
                // A missing "key" parameter or an evicted cache entry leaves objectDNs null, which
                // falls through to the empty case below.
                objectDNs = (ICollection<string>)View.Context.Cache.Get(cacheKey);
            }

            if (objectDNs == null)
            {
                objectDNs = new string[0];
            }

            // Strings that fail to parse are dropped here, so the path list can be shorter than
            // the cached list.
            List<AdsPath> objectPaths = ConvertToAdsPaths(objectDNs);

            try
            {
                var groupedObjectPaths = GroupObjectsByServer(objectPaths);
                if (groupedObjectPaths.Count == 0)
                {
                    SetSettingsForNoObjects();
                }
                else if (groupedObjectPaths.Count == 1)
                {
                    // Count is 1 here, so the first key is the only key.
                    string server = null;
                    foreach (KeyValuePair<string, List<string>> pair in groupedObjectPaths)
                    {
                        server = pair.Key;
                        break;
                    }

                    SetSettingsForOneServer(server, groupedObjectPaths[server]);
                }
                else
                {
                    SetSettingsForManyServers(groupedObjectPaths);
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                OperationResult operationResult =
                    OperationResult.CreateErrorOperationResult(e, null);
                View.Page.DisplayResult(operationResult);
            }
        }

        /// <summary>
        /// Keeps input order and skips any string whose AdsPath constructor throws FormatException
        /// or ArgumentException.
        /// </summary>
        private static List<AdsPath> ConvertToAdsPaths(ICollection<string> paths)
        {
            var result = new List<AdsPath>(paths.Count);

            foreach (string path in paths)
            {
                try
                {
                    AdsPath objectPath = new AdsPath(path);
                    result.Add(objectPath);
                }
                catch (FormatException)
                {
                }
                catch (ArgumentException)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Only DN-type paths are grouped; other path types are left out entirely. Server names are
        /// compared without case, so paths naming "dc1" and "DC1" land in one list. An empty input
        /// gives an empty dictionary, which Load treats as no objects.
        /// </summary>
        private static Dictionary<string, List<string>> GroupObjectsByServer(List<AdsPath> objectPaths)
        {
            var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

            for (int i = 0; i < objectPaths.Count; i++)
            {
                AdsPath path = objectPaths[i];
                if (path.PathType == AdsPathType.DN)
                {
                    string server = path.Server;
                    string dn = path.DN;

                    List<string> dns;
                    if (!result.TryGetValue(server, out dns))
                    {
                        dns = new List<string>();
                        result.Add(server, dns);
                    }

                    dns.Add(dn);
                }
            }

            return result;
        }

        private void SetSettingsForNoObjects()
        {
            View.SearchBaseObjectPath =
                NearestService.Backend.GetConfigurationContainerPath("ReplicatedPartition");
            View.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_BASE;
            // Every directory entry has an objectClass, so this filter matches nothing; with base
            // scope on the configuration container the search returns an empty result instead of
            // failing.
            View.SearchFilter = "(!(objectClass=*))";
        }

        private void SetSettingsForOneServer(string server, List<string> objectDNs)
        {
            AdsPath replicatedConfigurationPath =
                new AdsPath(NearestService.Backend.GetConfigurationContainerPath("ReplicatedPartition"));
            // When the objects live on the server that holds the replicated configuration
            // container, that container's path becomes the base and RootDSE is not read.
            if (StringComparer.OrdinalIgnoreCase.Equals(replicatedConfigurationPath.Server, server))
            {
                View.SearchBaseObjectPath = replicatedConfigurationPath.ToString();
            }
            else
            {
                // Otherwise the server's RootDSE supplies defaultNamingContext, and the base
                // becomes that naming context on the same server.
                AdsPath serverRootDsePath = new AdsPath(server, "RootDSE");
                Interop.Adsi.IAdmTop defaultNamingContextObject = BindToDirectoryObject(serverRootDsePath);
                try
                {
                    string defaultNamingContext = (string)defaultNamingContextObject.Get(
                        "defaultNamingContext");
                    View.SearchBaseObjectPath =
                        new AdsPath(server, defaultNamingContext).ToString();
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    // For this one COM error code the base is cleared to null and setup goes on;
                    // any other COM error is rethrown to the handler in Load.
                    if (e.ErrorCode == unchecked((int)0x8000500D))
                    {
                        View.SearchBaseObjectPath = null;
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            View.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
            // Example: DNs "CN=A,DC=x" and "CN=B,DC=x" become one OR filter on distinguishedName,
            // searched through the whole subtree under the base.
            View.SearchFilter = Daldalio.Adaxes.Ldap.FilterBuilder.CombineWithOr(
                "distinguishedName", objectDNs);
        }

        private void SetSettingsForManyServers(Dictionary<string, List<string>> groupedObjectDNs)
        {
            List<string> allObjectDNs = new List<string>();

            foreach (KeyValuePair<string, List<string>> pair in groupedObjectDNs)
            {
                allObjectDNs.AddRange(pair.Value);
            }

            // Objects on different servers share no single base, so the base is left null and one
            // OR filter covers every DN from all groups.
            View.SearchBaseObjectPath = null;
            View.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
            View.SearchFilter = Daldalio.Adaxes.Ldap.FilterBuilder.CombineWithOr(
                "distinguishedName", allObjectDNs);
        }
    }
}
