using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Provides simple means to find objects in trusted and non-managed forests.
    /// </summary>
    internal static class InterForestQueries
    {
        #region Object search in managed domains

        /// <summary>
        /// Gets the object by the object SID from managed domains.
        /// </summary>
        /// <param name="sid">The SID of the object to search.</param>
        /// <param name="requestedAttributes">The set of attributes to return or <c>null</c> to return
        /// no attributes.</param>
        /// <param name="directoryTypes">The directory types to restrict the search.</param>
        /// <param name="searchInBackend">Indicates whether to search in the Adaxes backend as well.</param>
        /// <param name="suppressNotFoundException">Specifies whether to suppress the
        /// <see cref="System.Runtime.InteropServices.COMException" /> exception
        /// "The specified object was not found".</param>
        /// <returns>The found object search result, or <c>null</c> if not found and
        /// <paramref name="suppressNotFoundException" /> is <c>true</c> .</returns>
        /// <exception cref="System.Runtime.InteropServices.COMException">The object was not
        /// found.</exception>
        public static AdmSearchResult GetObjectBySid(
            Sid sid,
            string[] requestedAttributes,
            DirectoryTypes directoryTypes,
            bool searchInBackend,
            bool suppressNotFoundException)
        {
            // "1.1" is the LDAP request for no attributes, so a null or empty list returns only
            // the entries themselves.
            if (requestedAttributes.IsNullOrEmpty())
            {
                requestedAttributes = new string[] { "1.1" };
            }

            // Try to find in a domain or in a trusted forest based on the domain SID.
            if (sid.IsAccountSid())
            {
                // The domain part of an account SID picks the single domain that can hold the
                // object, so only that domain is searched.
                Sid accountDomainSid = sid.AccountDomainSid;
                ManagedDomain accountDomain = null;
                foreach (ManagedDomain domain in ManagedDomainServices.AllManagedDomains)
                {
                    // The first operating domain whose directory type is in the filter and whose
                    // SID matches wins; later matches are ignored.
                    if (domain.Status.IsOperating
                        && (((DirectoryTypes)domain.DirectoryType & directoryTypes) != 0)
                        && domain.SecurityIdentifier.Equals(accountDomainSid))
                    {
                        accountDomain = domain;
                        break;
                    }
                }

                // If no managed domain matches, the search falls through to the backend check
                // below rather than to the forest loop.
                if (accountDomain != null)
                {
                    Criteria objectCriteria = CreateCriteriaToFindByObjectSid(sid);
                    IList<AdmSearchResult> objects = FindObjectsInDomain(
                        accountDomain,
                        objectCriteria,
                        requestedAttributes,
                        true);

                    if (objects.Count > 0)
                    {
                        return objects[0];
                    }
                    else if (suppressNotFoundException)
                    {
                        return null;
                    }
                    else
                    {
                        // A miss in the owning domain is final: the backend replica is never
                        // searched for an account SID whose domain was found.
                        throw new NoSuchObjectExceptionBuilder(new AdsPath("Adaxes", string.Empty, sid))
                            .CreateException();
                    }
                }
            }
            else
            {
                // SIDs without a domain part, such as well-known ones, can live in any forest, so
                // every matching forest is searched in turn.
                Criteria objectCriteria = CreateCriteriaToFindByObjectSid(sid);
                foreach (ManagedForest forest in GetForests(directoryTypes))
                {
                    IList<AdmSearchResult> objects = DirectoryConnectorProvider.Instance
                        .GetConnector(forest.DirectoryType)
                        .Queries.FindObjects(
                            forest,
                            objectCriteria,
                            true,
                            requestedAttributes);

                    // Forest order decides which object is returned when several forests hold the
                    // same SID.
                    if (objects.Count > 0)
                    {
                        return objects[0];
                    }
                }
            }

            // Try to find in the backend replica.
            if (searchInBackend)
            {
                AdmSearchResult result = FindObjectInBackend(sid, requestedAttributes);
                if (result != null)
                {
                    return result;
                }
            }

            if (suppressNotFoundException)
            {
                return null;
            }
            else
            {
                throw new NoSuchObjectExceptionBuilder(new AdsPath("Adaxes", string.Empty, sid))
                    .CreateException();
            }
        }

        /// <summary>
        /// Gets the object by the object GUID from managed domains.
        /// </summary>
        /// <param name="guid">The object GUID.</param>
        /// <param name="requestedAttributes">The set of attributes to return or <c>null</c> to return
        /// no attributes.</param>
        /// <param name="directoryTypes">The directory types to restrict the search.</param>
        /// <param name="searchInBackend">Indicates whether to search in the Adaxes backend as well.</param>
        /// <param name="suppressNotFoundException">Specifies whether to suppress the
        /// <see cref="System.Runtime.InteropServices.COMException" /> exception
        /// "The specified object was not found".</param>
        /// <returns>The found object search result, or <c>null</c> if not found and
        /// <paramref name="suppressNotFoundException" /> equals <c>true</c> .</returns>
        /// <exception cref="System.Runtime.InteropServices.COMException">The object was not
        /// found.</exception>
        public static AdmSearchResult GetObjectByGuid(
            Guid guid,
            string[] requestedAttributes,
            DirectoryTypes directoryTypes,
            bool searchInBackend,
            bool suppressNotFoundException)
        {
            if (requestedAttributes.IsNullOrEmpty())
            {
                requestedAttributes = new string[] { "1.1" };
            }

            // Connectors are asked in order and the first non-null result is returned, so a GUID
            // found in several directories resolves to the first connector's object.
            foreach (IDirectoryConnector directoryConnector
                     in DirectoryConnectorProvider.Instance.GetConnectors(directoryTypes))
            {
                AdmSearchResult result = directoryConnector.Queries.FindObject(guid, requestedAttributes);

                if (result != null)
                {
                    return result;
                }
            }

            if (searchInBackend)
            {
                // A base-scope search bound directly to the GUID path returns at most that one
                // object.
                DirectorySearcher searcher = DirectorySearcherBuilder.Default(
                    new AdsPath(BackendInfo.Instance.Server, guid)).Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
                        .PropertiesToLoad(requestedAttributes)
                        .Build();

                try
                {
                    // We know result set is either empty or has exactly one element.
                    AdmSearchResult result = searcher.FirstOrDefault();
                    if (result != null)
                    {
                        return result;
                    }
                }
                catch (System.Runtime.InteropServices.COMException comException)
                    when (comException.HResult == ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT))
                {
                    // Object does not exist.
                }
            }

            if (suppressNotFoundException)
            {
                return null;
            }
            else
            {
                throw new NoSuchObjectExceptionBuilder(new AdsPath(guid)).CreateException();
            }
        }

        /// <summary>
        /// Finds the objects in a domain forest.
        /// </summary>
        /// <param name="server">Any domain controller in the domain forest.</param>
        /// <param name="criteria">The search filter to use.</param>
        /// <param name="oneObjectExpected">Pass <c>true</c> if at most one object is expected in a
        /// forest; otherwise, pass <c>false</c>.</param>
        /// <param name="requestedAttributes">The object attributes to return from search.</param>
        /// <returns>The list of found objects or empty list.</returns>
        public static IList<AdmSearchResult> FindObjectsInForest(
            string server,
            Criteria criteria,
            bool oneObjectExpected,
            params string[] requestedAttributes)
        {
            // The connector is chosen from the server name, and the forest is then resolved
            // through that connector's server info.
            IDirectoryConnector directoryConnector = DirectoryConnectorProvider.Instance.GetConnector(server);
            ManagedForest searchForest = ManagedDomainServices.GetManagedForest(
                directoryConnector.GetServerInfo(server).ForestName);

            return directoryConnector.Queries.FindObjects(
                searchForest,
                criteria,
                oneObjectExpected,
                requestedAttributes);
        }

        /// <summary>
        /// Finds the objects in all managed forests.
        /// </summary>
        /// <param name="criteria">The search filter to use.</param>
        /// <param name="oneObjectExpected">Pass <c>true</c> if at most one object is expected in a
        /// forest; otherwise, pass <c>false</c>.</param>
        /// <param name="requestedAttributes">The object attributes to return from search.</param>
        /// <returns>The list of found objects or empty list.</returns>
        public static IList<AdmSearchResult> FindObjects(
            Criteria criteria, bool oneObjectExpected, params string[] requestedAttributes)
        {
            return FindObjects(
                ManagedDomainServices.AllManagedForests,
                criteria,
                oneObjectExpected,
                requestedAttributes);
        }

        public static IList<AdmSearchResult> FindObjects(
            ICollection<ManagedForest> forests,
            Criteria criteria,
            bool oneObjectExpected,
            string[] requestedAttributes)
        {
            // Created only on the first hit, so a search that finds nothing allocates no list and
            // returns the shared empty array.
            List<AdmSearchResult> resultList = null;

            foreach (ManagedForest forest in forests)
            {
                // Forests without operating domains are skipped, so they never cause a query or an
                // error.
                if (forest.HasOperatingDomains)
                {
                    IList<AdmSearchResult> result = DirectoryConnectorProvider.Instance
                        .GetConnector(forest.Name).Queries.FindObjects(
                            forest,
                            criteria,
                            oneObjectExpected,
                            requestedAttributes);

                    if (result.Count > 0)
                    {
                        if (oneObjectExpected)
                        {
                            // With one object expected, the first forest that yields any results
                            // ends the search and its list is returned as is.
                            return result;
                        }
                        else
                        {
                            if (resultList == null)
                            {
                                resultList = new List<AdmSearchResult>();
                            }

                            resultList.AddRange(result);
                        }
                    }
                }
            }

            // Callers always get a list, never null; the empty array is read-only, so callers must
            // not add to it.
            return resultList ?? (IList<AdmSearchResult>)Array.Empty<AdmSearchResult>();
        }

        /// <summary>
        /// Finds the objects by ADSI paths.
        /// </summary>
        /// <param name="adsPaths">The ADSI paths.</param>
        /// <param name="requestedAttributes">The attributes to retrieve.</param>
        /// <exception cref="ArgumentNullException"><paramref name="adsPaths" /> equals <c>null</c>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="adsPaths" /> collection contains
        /// ADSI paths of a type not supported by this method.</exception>
        /// <returns>A zero based list that contains the search results. This list can be empty.</returns>
        public static List<AdmSearchResult> FindObjects(
            ICollection<AdsPath> adsPaths, string[] requestedAttributes)
        {
            if (adsPaths == null)
            {
                throw new ArgumentNullException("adsPaths");
            }

            var allResults = new List<AdmSearchResult>(adsPaths.Count);

            // Group objects in collection by server name and for each server in list
            // query the server to find all objects in collection, instead of searching
            // each object separately.
            foreach (KeyValuePair<string, List<AdsPath>> adsPathsByServer in GroupObjectsByServer(adsPaths))
            {
                // An empty key means no server could be determined; a null base path makes
                // FindObjects search from the virtual root.
                AdsPath baseObjectPath = string.IsNullOrEmpty(adsPathsByServer.Key)
                    ? null : new AdsPath(adsPathsByServer.Key, string.Empty);
                try
                {
                    FindObjects(baseObjectPath, adsPathsByServer.Value, requestedAttributes, allResults);
                }
                catch (Exceptions.InvalidDomainException)
                {
                    // Ignore
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    // Skip servers that are down or unavailable.
                    if (e.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_SERVER_DOWN)
                        || e.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_UNAVAILABLE))
                    {
                        continue;
                    }

                    // Any other COM error aborts the whole call, discarding results already
                    // gathered from other servers.
                    throw;
                }
            }

            return allResults;
        }

        /// <summary>
        /// Searches the operating managed domains of the forest that <paramref name="server"/>
        /// belongs to with an LDAP filter.
        /// </summary>
        /// <param name="server">Any domain controller in the domain forest.</param>
        /// <param name="filter">The LDAP search filter.</param>
        /// <param name="baseDN">The DN to search under in each domain, or <c>null</c> to search
        /// each domain from its root.</param>
        /// <param name="oneObjectExpected">Pass <c>true</c> to stop at the first domain that
        /// yields results; otherwise, pass <c>false</c>.</param>
        /// <param name="requestedAttributes">The object attributes to return from search.</param>
        /// <returns>The list of found objects or empty list.</returns>
        public static IList<AdmSearchResult> CurrentForestSearch(
            string server,
            string filter,
            string baseDN,
            bool oneObjectExpected,
            string[] requestedAttributes)
        {
            IDirectoryConnector directoryConnector = DirectoryConnectorProvider.Instance.GetConnector(server);
            ManagedForest searchForest = ManagedDomainServices.GetManagedForest(
                directoryConnector.GetServerInfo(server).ForestName);

            var results = new List<AdmSearchResult>();
            if (searchForest == null)
            {
                return results;
            }

            foreach (ManagedDomain domain in searchForest.ManagedDomains)
            {
                if (!domain.Status.IsOperating)
                {
                    continue;
                }

                SearchDomain(domain.Name, baseDN, filter, requestedAttributes, results);
                if (oneObjectExpected && results.Count > 0)
                {
                    break;
                }
            }

            return results;
        }

        /// <summary>
        /// Finds the foreign security principals that stand for the SID in the operating
        /// on-premises managed domains outside the forest of <paramref name="server"/>.
        /// </summary>
        /// <param name="server">Any domain controller in the forest of the object.</param>
        /// <param name="objectSid">The SID of the object, in binary form.</param>
        /// <param name="requestedAttributes">The object attributes to return from search.</param>
        /// <returns>The found principals, or <c>null</c> when there are none.</returns>
        public static IList<AdmSearchResult> FindObjectFsp(
            string server,
            byte[] objectSid,
            string[] requestedAttributes)
        {
            string objectForest = DirectoryConnectorProvider.Instance.GetConnector(server)
                .GetServerInfo(server).ForestName;
            string filter = FilterBuilder.CombineWithAnd(
                FilterBuilder.Create("objectClass", ObjectClassNames.ForeignSecurityPrincipal),
                FilterBuilder.Create("objectSid", objectSid));

            var results = new List<AdmSearchResult>();
            foreach (ManagedForest forest in ManagedDomainServices.GetManagedForests(DirectoryType.OnPremise))
            {
                // Principals for the object's own forest do not exist; only other forests hold them.
                if (StringComparer.OrdinalIgnoreCase.Equals(forest.Name, objectForest))
                {
                    continue;
                }

                foreach (ManagedDomain domain in forest.ManagedDomains)
                {
                    if (domain.Status.IsOperating)
                    {
                        SearchDomain(domain.Name, null, filter, requestedAttributes, results);
                    }
                }
            }

            return results.Count > 0 ? results : null;
        }

        /// <summary>
        /// Adds the objects under <paramref name="baseDN"/> (the domain root when null) of the
        /// domain that match the filter. Domains whose servers are down or unavailable are skipped.
        /// </summary>
        private static void SearchDomain(string domainName, string baseDN, string filter,
            string[] requestedAttributes, List<AdmSearchResult> results)
        {
            var searcher = new DirectorySearcher(null, false);
            searcher.SearchParameters.BaseObjectPath = new AdsPath(domainName, baseDN ?? string.Empty);
            // Results are read once, so caching them would only cost memory.
            searcher.SearchParameters.CacheResults = false;
            searcher.SearchParameters.Filter = filter;
            if (requestedAttributes != null)
            {
                searcher.SearchParameters.PropertiesToLoad.AddRange(requestedAttributes);
            }
            searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
            searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
            searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize(domainName);

            try
            {
                foreach (AdmSearchResult result in searcher)
                {
                    results.Add(result);
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                if (e.ErrorCode != ComHresult.FromWin32(Win32Error.ERROR_DS_SERVER_DOWN)
                    && e.ErrorCode != ComHresult.FromWin32(Win32Error.ERROR_DS_UNAVAILABLE))
                {
                    throw;
                }
            }
        }

        #endregion

        private static AdmSearchResult FindObjectInBackend(Sid sid, string[] requestedAttributes)
        {
            Criteria searchCriteria = CreateCriteriaToFindByObjectSid(sid);

            // Only the first match from the replicated partition is returned; the loop exits on
            // its first item.
            foreach (AdmSearchResult result in DirectorySearcherBuilder.Default(
                BackendInfo.Instance.ReplicatedPartition.PartitionPath)
                    .Criteria(searchCriteria)
                    .PropertiesToLoad(requestedAttributes)
                    .Build())
            {
                return result;
            }

            return null;
        }

        private static Criteria CreateCriteriaToFindByObjectSid(Sid sid)
        {
            var accountCriteria = new Criteria();
            accountCriteria.AddType(
                "*",
                new CompoundCriteriaItem()
                {
                    LogicalOperator = LogicalOperator.And,
                    Items =
                    {
                        // Do not get foreign security principals.
                        new SimpleCriteriaItem()
                        {
                            // A foreign security principal shares the SID of the account it stands
                            // for, so excluding them avoids returning the proxy instead of the
                            // real account.
                            Property = "adm-SearchAttrObjectType",
                            Operator = "ne",
                            Values = { "foreignSecurityPrincipal"}
                        },
                        new SimpleCriteriaItem()
                        {
                            Property = "objectSid",
                            Operator = "eq",
                            Values = { sid.GetBinaryForm()}
                        }
                    }
                });

            return accountCriteria;
        }

        /// <summary>
        /// Groups the ADSI paths by server name.
        /// </summary>
        /// <remarks>
        /// This method groups the ADSI paths so they can be more efficiently
        /// searched using <see cref="FindObjects" /> method.
        /// </remarks>
        /// <param name="adsPaths">The list of ADSI paths.</param>
        /// <returns>The dictionary grouping the ADSI paths by server names.</returns>
        private static Dictionary<string, List<AdsPath>> GroupObjectsByServer(
            ICollection<AdsPath> adsPaths)
        {
            // Server names are compared case-insensitively so "DC1" and "dc1" share one query.
            var groupedObjects = new Dictionary<string, List<AdsPath>>(StringComparer.OrdinalIgnoreCase);

            foreach (AdsPath adsPath in adsPaths)
            {
                // Only DN, GUID and SID paths can be turned into search criteria, so any other
                // type rejects the whole collection.
                if (adsPath.PathType != AdsPathType.DN
                    && adsPath.PathType != AdsPathType.Guid
                    && adsPath.PathType != AdsPathType.Sid)
                {
                    throw new ArgumentException(ExceptionHelper.FormatMessage(
                        Adaxes.Resources.AdsiStrings.ErrorAdsPathInvalidTemplate,
                        adsPath.ToString()));
                }
                else
                {
                    string serverName;
                    if (string.IsNullOrEmpty(adsPath.Server))
                    {
                        serverName = string.Empty;
                        // A serverless DN is assigned to the server that holds a replica of its
                        // naming context; GUID and SID paths stay in the empty-key group searched
                        // from the virtual root.
                        if (adsPath.PathType == AdsPathType.DN)
                        {
                            // Group by DN, put an object into appropriate group - default or specified by DN.
                            // Otherwise, grouping works incorrectly.
                            serverName = AdsiHelper.GetObjectReplicaServerName(new DN(adsPath.DN)) ?? string.Empty;
                        }
                    }
                    else
                    {
                        serverName = adsPath.Server;
                    }

                    List<AdsPath> objectList;
                    if (!groupedObjects.TryGetValue(serverName, out objectList))
                    {
                        objectList = new List<AdsPath>();
                        groupedObjects.Add(serverName, objectList);
                    }

                    objectList.Add(adsPath);
                }
            }

            return groupedObjects;
        }

        /// <summary>
        /// Performs search of objects in given base directory path using given ADSI paths
        /// (search scope is always <c>ADS_SCOPE_SUBTREE</c>) and a set of requested attributes.
        /// </summary>
        /// <param name="baseObjectPath">Base object path, or <c>null</c> to search from the
        /// virtual root.</param>
        /// <param name="adsPaths">The ADSI paths.</param>
        /// <param name="requestedAttributes">The object attributes to return.</param>
        /// <param name="results">An array of search results.</param>
        private static void FindObjects(
            AdsPath baseObjectPath,
            ICollection<AdsPath> adsPaths,
            string[] requestedAttributes,
            List<AdmSearchResult> results)
        {
            // An empty group issues no query.
            if (adsPaths.Count == 0)
            {
                return;
            }

            Criteria criteria = BuildCriteriaForAdsPaths(adsPaths);
            if (criteria == null)
            {
                return;
            }

            foreach (AdmSearchResult searchResult in new DirectorySearcherBuilder()
                            .BaseObjectPath(baseObjectPath)
                            .VirtualRoot(baseObjectPath == null)
                            .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                            .PageSize(AdsiHelper.GetServerMaxPageSize(baseObjectPath))
                            .DoNotCacheResults()
                            .AddPropertiesToLoad(requestedAttributes)
                            .Criteria(criteria)
                            .Build())
            {
                results.Add(searchResult);
            }
        }

        /// <summary>
        /// Builds one filter per server: values of the same path type are OR-ed, then the three
        /// groups are OR-ed, e.g. two DNs and one SID give (dn=a OR dn=b) OR (sid=s).
        /// </summary>
        private static Criteria BuildCriteriaForAdsPaths(ICollection<AdsPath> adsPaths)
        {
            SimpleCriteriaItem criteriaDn = null;
            SimpleCriteriaItem criteriaGuid = null;
            SimpleCriteriaItem criteriaSid = null;

            foreach (AdsPath adsPath in adsPaths)
            {
                if (adsPath.PathType == AdsPathType.DN)
                {
                    if (criteriaDn == null)
                    {
                        criteriaDn = new SimpleCriteriaItem()
                        {
                            Property = "distinguishedName",
                            Operator = "eq",
                            ValueLogicalOperator = LogicalOperator.Or,
                        };
                    }

                    criteriaDn.AddValue(adsPath.DN);
                }
                else if (adsPath.PathType == AdsPathType.Guid)
                {
                    if (criteriaGuid == null)
                    {
                        criteriaGuid = new SimpleCriteriaItem()
                        {
                            Property = "objectGuid",
                            Operator = "eq",
                            ValueLogicalOperator = LogicalOperator.Or,
                        };
                    }

                    // objectGuid is matched in its binary form, so the GUID is passed as its byte
                    // array.
                    criteriaGuid.AddValue(adsPath.Guid.ToByteArray());
                }
                else if (adsPath.PathType == AdsPathType.Sid)
                {
                    if (criteriaSid == null)
                    {
                        criteriaSid = new SimpleCriteriaItem()
                        {
                            Property = "objectSid",
                            Operator = "eq",
                            ValueLogicalOperator = LogicalOperator.Or,
                        };
                    }

                    criteriaSid.AddValue(adsPath.Sid.GetBinaryForm());
                }
            }

            var compoundCriteria = new CompoundCriteriaItem()
            {
                LogicalOperator = LogicalOperator.Or,
            };

            if (criteriaDn != null)
            {
                compoundCriteria.Add(criteriaDn);
            }

            if (criteriaGuid != null)
            {
                compoundCriteria.Add(criteriaGuid);
            }

            if (criteriaSid != null)
            {
                compoundCriteria.Add(criteriaSid);
            }

            // Returns null when no path contributed a value; callers treat that as nothing to
            // search.
            if (compoundCriteria.Items.Count == 0)
            {
                return null;
            }

            var criteria = new Criteria();
            criteria.AddType("*", compoundCriteria);

            return criteria;
        }

        private static List<ManagedForest> GetForests(DirectoryTypes directoryTypes)
        {
            ManagedForest[] managedForests = ManagedDomainServices.AllManagedForests;
            var managedForestList = new List<ManagedForest>(managedForests.Length);
            foreach (ManagedForest managedForest in managedForests)
            {
                if (((DirectoryTypes)managedForest.DirectoryType & directoryTypes) != 0
                    && managedForest.HasOperatingDomains)
                {
                    managedForestList.Add(managedForest);
                }
            }

            return managedForestList;
        }

        private static IList<AdmSearchResult> FindObjectsInDomain(
            ManagedDomain domain,
            Criteria criteria,
            string[] requestedAttributes,
            bool oneObjectExpected)
        {
            DirectorySearcher searcher = DirectorySearcherBuilder.Default(
                new AdsPath(domain.Name, domain.DefaultNamingContext))
                    .Criteria(criteria)
                    .PropertiesToLoad(requestedAttributes)
                    .Build();

            // The capacity hint is 1 for a single expected object and the default otherwise.
            var resultList = new List<AdmSearchResult>(oneObjectExpected ? 1 : 0);

            foreach (AdmSearchResult result in searcher)
            {
                resultList.Add(result);
                // Stops after the first result so a one-object search never pages through further
                // matches.
                if (oneObjectExpected)
                {
                    break;
                }
            }

            return resultList;
        }
    }
}
