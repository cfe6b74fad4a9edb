/*
 * Support routines for a directory tree picker. GetSearcher opens a search root for a node and
 * maps the pseudo DNs "top" and "adm-BusinessUnit" from the two pseudo-item builders to real
 * paths. A static, case-insensitive DN-to-type map is filled from managed domains and tree nodes.
 * Later lookups read the same map, so types learned once are reused. The remaining methods build
 * display names from DNs, format errors and escape value references.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn
{
    internal static class Helper
    {
        /// <summary>
        /// Builds a searcher rooted at startFromDn. "top" becomes the backend server's RootDSE with
        /// VirtualRoot set, "adm-BusinessUnit" becomes the business units configuration container,
        /// and anything else is used as a DN with no server. A null filter matches every object.
        /// Only distinguishedName and objectClass are loaded, in pages of 300, with a ten-minute
        /// server limit.
        /// </summary>
        internal static IAdmDirectorySearcher GetSearcher(IAdmService admService, string startFromDn, string searchFilter,
            ADS_SCOPEENUM searchScopeArg)
        {
            string searchRoot;
            bool virtualRoot = false;
            if (cmp.Equals("top", startFromDn))
            {
                // we are dealing with the top node
                virtualRoot = true;
                string server = GetServer(admService);
                startFromDn = "RootDSE";
                AdsPath adsPath = new AdsPath(server, startFromDn);
                searchRoot = adsPath.ToString();
            }
            else if (cmp.Equals("adm-BusinessUnit", startFromDn))
            {
                // we are dealing with the BusinessUnits container
                searchRoot = admService.Backend.GetConfigurationContainerPath("BusinessUnits");
            }
            else
            {
                AdsPath adsPath = new AdsPath(null, startFromDn);
                searchRoot = adsPath.ToString();
            }
            // The opened object is cast to IAdmDirectorySearcher, and the cast throws if the
            // object does not implement it.
            IAdmTop tmpTop = (IAdmTop)admService.OpenObject(searchRoot, null, null, 0);
            IAdmDirectorySearcher result = (IAdmDirectorySearcher)tmpTop;

            result.VirtualRoot = virtualRoot;
            result.SearchFilter = searchFilter ?? "(objectClass=*)";
            result.SearchScope = searchScopeArg;
            result.SetPropertiesToLoad(new string[] { "distinguishedName", "objectClass" });
            result.ServerTimeLimit = TimeSpan.FromMinutes(10);
            result.PageSize = 300;
            result.SizeLimit = int.MaxValue;
            return result;
        }

        /// <summary>
        /// Host name, plus ":port" only when the port is not 389; port 636 gives "host:636".
        /// </summary>
        private static string GetServer(IAdmService admService)
        {
            string server = admService.Backend.DnsHostName;
            if (admService.Backend.PortNumber != 389)
                server += @":" + admService.Backend.PortNumber.ToString(CultureInfo.InvariantCulture);
            return server;
        }

        internal static string GetCanonical(DN dn)
        {
            return CanonicalNameBuilder.BuildObjectName(dn, false);
        }

        /// <summary>
        /// Canonical form of the leaf component alone, used as an item's short Name.
        /// </summary>
        internal static string GetLeafCanonical(DN dn)
        {
            return CanonicalNameBuilder.BuildObjectName(dn.Leaf.ToString(), false);
        }

        /// <summary>
        /// Pseudo item for the tree top; its "top" DN is the value GetSearcher turns into a RootDSE
        /// search.
        /// </summary>
        internal static DnItemData GetTopmostDnDataItem()
        {
            DnItemData data = new DnItemData
            {
                Dn = "top",
                Name = "top",
                Canonical = Strings.AllDomains,
                ObjectType = "top"
            };
            return data;
        }

        internal static DnItemData GetBusinessUnitsDnDataItem()
        {
            DnItemData data = new DnItemData
            {
                Dn = "adm-BusinessUnit",
                Name = "adm-BusinessUnit",
                Canonical = Strings.BusinessUnitsText,
                ObjectType = "adm-BusinessUnit"
            };
            return data;
        }

        /// <summary>
        /// Static cache from DN to object type, compared ignoring case. This class only ever adds
        /// entries, so the first type recorded for a DN stays.
        /// </summary>
        private static readonly Dictionary<string, string> objectTypeByDn =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;        

        /// <summary>
        /// Registers each managed domain's DN as domainDns and returns the domains sorted by
        /// canonical name. Any exception is logged, and the items gathered before it are still
        /// returned. A result that is not an AdsCollection gives an empty list.
        /// </summary>
        internal static List<DnItemData> GetManagedDomainsItemDatas(IAdmService admServiceArg)
        {
            List<DnItemData> result = new List<DnItemData>();
            try
            {
                var coll = admServiceArg.GetManagedDomains() as AdsCollection;
                if (coll == null)
                    return result;
                foreach (IAdmManagedDomainInfo2 info in coll)
                {
                    string normal = info.DefaultNamingContext;
                    RegisterDnObjectType(normal, "domainDns");
                    result.Add(GetDomainDnsItemData(normal));
                }
            }
            catch (Exception ex)
            {
                Logger.Log(MessageType.Error, ex);
            }
            result = result.OrderBy(r => r.Canonical, cmp).ToList();
            return result;
        }

        private static DnItemData GetDomainDnsItemData(string dnString)
        {
            DN dn = new DN(dnString);
            return new DnItemData
            {
                Dn = dnString,
                Name = GetLeafCanonical(dn),
                Canonical = GetCanonical(dn),
                ObjectType = "domainDns"
            };
        }

        /// <summary>
        /// Appends every cached domainDns DN missing from the fresh list, so domains seen earlier
        /// still appear. The extras come after the sorted items: fresh [a, c] plus cached b gives
        /// [a, c, b].
        /// </summary>
        internal static List<DnItemData> GetCachedManagedDomainsItemDatas(IAdmService admServiceArg)
        {
            List<DnItemData> result = GetManagedDomainsItemDatas(admServiceArg);
            foreach (var pair in objectTypeByDn)
            {
                if (!cmp.Equals("domainDns", pair.Value))
                    continue;
                if (!result.Any(d => cmp.Equals(d.Dn, pair.Key)))
                    result.Add(GetDomainDnsItemData(pair.Key));
            }
            return result;
        }

        //changes parent object types right after
        //creating a tree node and after an object has been opened
        internal static void SaveParentObjectTypes(System.Windows.Forms.TreeNode node)
        {
            // Registers this node and then each ancestor in turn. The root node, which has no
            // parent, is never registered. The walk stops at the first node without DnItemData, a
            // DN or a type.
            if (node == null)
                return;
            if (node.Parent == null)
                return;

            DnItemData dnItemData = node.Tag as DnItemData;
            if (dnItemData == null)
                return;
            if (string.IsNullOrEmpty(dnItemData.Dn))
                return;
            if (string.IsNullOrEmpty(dnItemData.ObjectType))
                return;

            RegisterDnObjectType(dnItemData.Dn, dnItemData.ObjectType);

            if (node.Parent == null)
                return;
            SaveParentObjectTypes(node.Parent);
        }

        /// <summary>
        /// The argument is matched against the same case-insensitive map that RegisterDnObjectType
        /// fills with DNs.
        /// </summary>
        internal static string ResovleObjectType(string canonicalName)
        {
            string objectType;
            if (!objectTypeByDn.TryGetValue(canonicalName, out objectType))
            {
                //an object type is not found (never was expanded or opened before),
                //so make a container from it
                return "container";
            }
            return objectType;
        }

        /// <summary>
        /// Parent values come from the DN with its leaf removed. If parsing or building a name
        /// throws, all four display fields fall back to the raw DN string.
        /// </summary>
        internal static DnItemData CreateDnItemData(string dnString, string objectType)
        {
            DnItemData itemData = new DnItemData(dnString, objectType);
            try
            {
                DN dn = new DN(itemData.Dn);
                itemData.Name = GetLeafCanonical(dn);
                itemData.Canonical = GetCanonical(dn);
                dn = dn.Parent;
                itemData.ParentDn = dn.ToString();
                itemData.ParentCanonical = GetCanonical(dn);
            }
            catch (Exception)
            {
                itemData.Name = itemData.Dn;
                itemData.Canonical = itemData.Dn;
                itemData.ParentDn = itemData.Dn;
                itemData.ParentCanonical = itemData.Dn;
            }
            itemData.ObjectType = objectType;
            return itemData;
        }

        /// <summary>
        /// Adds an entry only when both values are non-empty and the DN is not present yet,
        /// ignoring case. Registering a known DN again, even with another type, has no effect.
        /// </summary>
        internal static void RegisterDnObjectType(string dn, string objectType)
        {
            if (string.IsNullOrEmpty(dn))
            {
                return;
            }
            if (string.IsNullOrEmpty(objectType))
            {
                return;
            }
            if (objectTypeByDn.ContainsKey(dn))
            {
                return;
            }

            objectTypeByDn.Add(dn, objectType);
        }

        /// <summary>
        /// Returns null for a null or empty DN. A cached DN gets full display data through the
        /// other overload. An unknown DN gets an item whose ObjectType and Canonical are the DN
        /// itself and whose Name and parent fields stay null.
        /// </summary>
        internal static DnItemData CreateDnItemData(string dn)
        {
            if (string.IsNullOrEmpty(dn))
                return null;
            DnItemData result = new DnItemData();
            string objectType;
            if (objectTypeByDn.TryGetValue(dn, out objectType))
                return CreateDnItemData(dn, objectType);
            result.Dn = dn;
            result.ObjectType = dn;
            result.Canonical = dn;
            return result;
        }

        /// <summary>
        /// Adds only the first inner exception's message on a new line; deeper inner exceptions are
        /// left out.
        /// </summary>
        internal static string GetErrLines(Exception exception)
        {
            if (exception == null)
                return string.Empty;
            string result = exception.Message;
            if (exception.InnerException != null)
                result += Environment.NewLine + exception.InnerException.Message;
            return result;
        }

        internal static void LogError(Exception ex)
        {
            Logger.Log(MessageType.Error, ex);
        }

        /// <summary>
        /// A null or empty DN returns an empty string without calling the escaper.
        /// </summary>
        internal static string EscapeValRef(string dn)
        {
            string escaped = string.Empty;
            if (string.IsNullOrEmpty(dn))
                return escaped;
            escaped = Daldalio.Adaxes.Adsi.ValueReferences.AdmValueReferenceUtils.Instance.Escape(dn);
            return escaped;
        }
    }
}
