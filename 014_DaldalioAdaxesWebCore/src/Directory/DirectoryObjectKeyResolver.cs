/*
 * Resolves a list of directory object keys (DN, GUID or SID) into directory object DTOs by running
 * directory searches and filling a map from each key to its object. Both public methods follow the
 * same path. BuildInitialMap seeds a map with null values. GetPossibleSearchRoot narrows the
 * search to one domain when every key is a DN in the same domain. The private ResolveObjectKeys
 * overloads search for every still-unresolved key at once and write the matches back into the map.
 * RemovePropertiesFromMap then strips properties that were requested only for matching. Keys that
 * no search finds stay in the returned map with a null value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;
namespace Daldalio.Adaxes.Web.Core.Directory
{
    /// <summary>
    /// The class holds only the two injected services, so each call builds its own map and no state
    /// is shared between calls.
    /// </summary>
    [ServiceRegistration(typeof(IDirectoryObjectKeyResolver))]
    public sealed class DirectoryObjectKeyResolver : IDirectoryObjectKeyResolver
    {
        /// <summary>
        /// Supplies well-known directory objects, their DNs and search starting points for every
        /// search below.
        /// </summary>
        private readonly IDirectoryObjectProvider _admObjectProvider;
        /// <summary>
        /// Lists the on-premise managed domains, so a domain name taken from a DN can be turned
        /// into that domain's default naming context.
        /// </summary>
        private readonly IManagedDomainsUtils _managedDomainsUtils;
        public DirectoryObjectKeyResolver(IDirectoryObjectProvider admObjectProvider,
                                          IManagedDomainsUtils managedDomainsUtils)
        {
            if (admObjectProvider == null)
            {
                throw new ArgumentNullException(nameof(admObjectProvider));
            }
            if (managedDomainsUtils == null)
            {
                throw new ArgumentNullException(nameof(managedDomainsUtils));
            }
            _admObjectProvider = admObjectProvider;
            _managedDomainsUtils = managedDomainsUtils;
        }
        /// <summary>
        /// Returns one entry per distinct non-null key, with a null value for keys that were not
        /// found; searchTombstone is passed to every search made here.
        /// </summary>
        public IDictionary<DirectoryObjectKey, DirectoryObjectDto> ResolveObjectKeys(IList<DirectoryObjectKey> keys,
                                                                                      CreateDirectoryObjectDtoParameters createObjectParams,
                                                                                      bool searchTombstone)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            if (createObjectParams == null)
            {
                throw new ArgumentNullException(nameof(createObjectParams));
            }
            var propertiesToRemoveFromResult = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var result = BuildInitialMap(keys, createObjectParams, propertiesToRemoveFromResult);
            // A non-null root means all keys are DNs in one domain, so a single search under that
            // root is enough.
            var searchRoot = GetPossibleSearchRoot(result);
            if (searchRoot != null)
            {
                ResolveObjectKeys(searchRoot, result, createObjectParams, searchTombstone);
            }
            else
            {
                // The first pass covers all managed domains. Keys still null afterwards get a
                // second pass under the configuration root (deleted objects included) when deleted
                // objects are wanted, or under the managed domains container otherwise.
                ResolveObjectKeys(null, result, createObjectParams, searchTombstone);
                // Only entries still null take part in the second pass, because
                // BuildSearchCriteria ignores resolved entries.
                if (result.Any(x => x.Value == null))
                {
                    DirectoryObjectKey searchKey;
                    if (searchTombstone)
                    {
                        searchKey = new DNDirectoryObjectKey(_admObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ConfigurationRoot));
                    }
                    else
                    {
                        searchKey = new DNDirectoryObjectKey(_admObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ManagedDomains));
                    }
                    ResolveObjectKeys(searchKey, result, createObjectParams, searchTombstone);
                }
            }
            // Stripping happens only after all passes, because AddDirectoryObjectsToMap needs
            // objectSid in each result to match SID keys.
            RemovePropertiesFromMap(result, propertiesToRemoveFromResult);
            return result;
        }
        /// <summary>
        /// Async mirror of ResolveObjectKeys with the same validation, pass order and fallback
        /// roots; only the object lookups and result reads are awaited.
        /// </summary>
        public async Task<IDictionary<DirectoryObjectKey, DirectoryObjectDto>> ResolveObjectKeysAsync(IList<DirectoryObjectKey> keys,
                                                                                                      CreateDirectoryObjectDtoParameters createObjectParams,
                                                                                                      bool searchTombstone)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            if (createObjectParams == null)
            {
                throw new ArgumentNullException(nameof(createObjectParams));
            }
            var propertiesToRemoveFromResult = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var result = BuildInitialMap(keys, createObjectParams, propertiesToRemoveFromResult);
            var searchRoot = GetPossibleSearchRoot(result);
            if (searchRoot != null)
            {
                await ResolveObjectKeysAsync(searchRoot, result, createObjectParams, searchTombstone);
            }
            else
            {
                await ResolveObjectKeysAsync(null, result, createObjectParams, searchTombstone);
                if (result.Any(x => x.Value == null))
                {
                    DirectoryObjectKey searchKey;
                    if (searchTombstone)
                    {
                        searchKey = new DNDirectoryObjectKey(_admObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ConfigurationRoot));
                    }
                    else
                    {
                        searchKey = new DNDirectoryObjectKey(_admObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ManagedDomains));
                    }
                    await ResolveObjectKeysAsync(searchKey, result, createObjectParams, searchTombstone);
                }
            }
            RemovePropertiesFromMap(result, propertiesToRemoveFromResult);
            return result;
        }
        /// <summary>
        /// Null keys and keys already in the map are skipped, so the map size can be smaller than
        /// keys.Count. When a SID key is present and objectSid was not already requested, objectSid
        /// is added to the caller's PropertiesToCopy and marked for later removal. The added entry
        /// stays in that parameters object after the call.
        /// </summary>
        private static IDictionary<DirectoryObjectKey, DirectoryObjectDto> BuildInitialMap(IList<DirectoryObjectKey> keys,
                                                                                            CreateDirectoryObjectDtoParameters createObjectParams,
                                                                                            HashSet<string> propertiesToRemoveFromResult)
        {
            var map = new Dictionary<DirectoryObjectKey, DirectoryObjectDto>(keys.Count);
            foreach (var key in keys)
            {
                if (key != null && !map.ContainsKey(key))
                {
                    // The && short-circuits, so Add runs only for SID keys, and objectSid is
                    // marked for removal only when Add reports it as newly added.
                    if (key is SidDirectoryObjectKey && createObjectParams.PropertiesToCopy.Add("objectSid"))
                    {
                        propertiesToRemoveFromResult.Add("objectSid");
                    }
                    map.Add(key, null);
                }
            }
            return map;
        }
        /// <summary>
        /// Returns null, which means search all managed domains, in three cases: any key is not a
        /// DN, the DNs yield different domain names, or the shared domain name is not among the
        /// managed on-premise domains. An empty map also gives null, because commonDomainName never
        /// gets set. An empty shared domain name selects the managed domains container.
        /// </summary>
        private DirectoryObjectKey GetPossibleSearchRoot(IDictionary<DirectoryObjectKey, DirectoryObjectDto> map)
        {
            var domains = _managedDomainsUtils.GetDomains(global::Daldalio.Adaxes.Directory.DirectoryTypes.OnPremise, true);
            string commonDomainName = null;
            foreach (var entry in map)
            {
                var dn = entry.Key as DNDirectoryObjectKey;
                if (dn == null)
                {
                    // A single GUID or SID key makes the domain unknowable from the keys, so
                    // narrowing is abandoned at once.
                    return null;
                }
                var domainName = Transform.ExtractDomainNameFromDN(dn.GetDN());
                if (commonDomainName == null)
                {
                    commonDomainName = domainName;
                }
                else if (!StringComparer.OrdinalIgnoreCase.Equals(commonDomainName, domainName))
                {
                    // Resetting to null makes the check below return null for mixed domains.
                    commonDomainName = null;
                    break;
                }
            }
            if (commonDomainName == null)
            {
                return null;
            }
            else if (String.IsNullOrEmpty(commonDomainName))
            {
                return new DNDirectoryObjectKey(_admObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ManagedDomains));
            }
            else
            {
                // Domain names are compared case-insensitively, matching the comparison used while
                // collecting them.
                var domain = domains.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(commonDomainName, x.Name));
                if (domain == null)
                {
                    return null;
                }
                return new DNDirectoryObjectKey(domain.DefaultNamingContext);
            }
        }
        /// <summary>
        /// With a null baseObjectKey the search runs across all managed domains; otherwise it runs
        /// from the object the key names. The map is updated in place, so calling this again
        /// searches only for keys the earlier call left null.
        /// </summary>
        private void ResolveObjectKeys(DirectoryObjectKey baseObjectKey,
                                        IDictionary<DirectoryObjectKey, DirectoryObjectDto> map,
                                        CreateDirectoryObjectDtoParameters createObjectParams,
                                        bool searchTombstone)
        {
            var criteria = BuildSearchCriteria(map);
            // A null criteria means every entry is already resolved, so no search is run.
            if (criteria == null)
            {
                return;
            }
            IDirectorySearcher search;
            if (baseObjectKey == null)
            {
                search = _admObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.ManagedDomains)
                                            .As<ICrossDomainSearch>()
                                            .FindInAllDomains();
            }
            else
            {
                search = _admObjectProvider.GetObject(baseObjectKey).FindChildObject(true);
            }
            search.Tombstone = searchTombstone;
            search.Criteria = criteria;
            // Results are fetched 500 per page, but GetAll below still collects every page into
            // one array.
            search.PageSize = 500;
            // The search creates its DTOs with the caller's parameters, including any objectSid
            // added by BuildInitialMap.
            search.CreateObjectParameters = createObjectParams;
            DirectoryObjectDto[] result;
            // The iterator is disposed as soon as all results are read, before the map is updated.
            using (var iterator = search.Execute())
            {
                result = iterator.GetAll();
            }
            AddDirectoryObjectsToMap(map, result);
        }
        /// <summary>
        /// Async counterpart of the search pass above; it awaits the starting object's lookup and
        /// the result read, and otherwise configures the search identically.
        /// </summary>
        private async Task ResolveObjectKeysAsync(DirectoryObjectKey baseObjectKey,
                                                  IDictionary<DirectoryObjectKey, DirectoryObjectDto> map,
                                                  CreateDirectoryObjectDtoParameters createObjectParams,
                                                  bool searchTombstone)
        {
            var criteria = BuildSearchCriteria(map);
            if (criteria == null)
            {
                return;
            }
            IDirectorySearcher search;
            if (baseObjectKey == null)
            {
                var searchRoot = await _admObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ManagedDomains);
                search = searchRoot.As<ICrossDomainSearch>().FindInAllDomains();
            }
            else
            {
                var searchRoot = await _admObjectProvider.GetObjectAsync(baseObjectKey);
                search = searchRoot.FindChildObject(true);
            }
            search.Tombstone = searchTombstone;
            search.Criteria = criteria;
            search.PageSize = 500;
            search.CreateObjectParameters = createObjectParams;
            DirectoryObjectDto[] result;
            using (var iterator = search.Execute())
            {
                result = await iterator.GetAllAsync();
            }
            AddDirectoryObjectsToMap(map, result);
        }
        /// <summary>
        /// Only resolved entries are touched; null values are skipped, and nothing runs when no
        /// property was marked.
        /// </summary>
        private static void RemovePropertiesFromMap(IDictionary<DirectoryObjectKey, DirectoryObjectDto> map,
                                                     HashSet<string> propertiesToRemoveFromResult)
        {
            if (propertiesToRemoveFromResult.Count > 0)
            {
                foreach (var obj in map)
                {
                    if (obj.Value != null)
                    {
                        foreach (string p in propertiesToRemoveFromResult)
                        {
                            obj.Value.Properties.Remove(p);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects the unresolved keys by kind and builds one criteria that ORs a DN group, a GUID
        /// group and a SID group, so one search can resolve mixed key kinds. Keys of any other kind
        /// are ignored and stay null. For example, one unresolved DN key and one unresolved SID key
        /// give a DN condition OR a SID condition.
        /// </summary>
        private static Daldalio.Adaxes.Directory.Criteria.Criteria BuildSearchCriteria(IDictionary<DirectoryObjectKey, DirectoryObjectDto> map)
        {
            var dns = new HashSet<string>();
            var guids = new HashSet<Guid>();
            var sids = new HashSet<Adsi.Sid>();
            foreach (var e in map)
            {
                if (e.Value == null)
                {
                    var key = e.Key as DNDirectoryObjectKey;
                    if (key != null)
                    {
                        // The DN text comes from the key's ToString and is matched against
                        // distinguishedName.
                        dns.Add(key.ToString());
                    }
                    else
                    {
                        var guidKey = e.Key as GuidDirectoryObjectKey;
                        if (guidKey != null)
                        {
                            guids.Add(guidKey.ObjectGuid);
                        }
                        else
                        {
                            var sidKey = e.Key as SidDirectoryObjectKey;
                            if (sidKey != null)
                            {
                                sids.Add(sidKey.ObjectSid);
                            }
                        }
                    }
                }
            }
            if (dns.Count == 0 && guids.Count == 0 && sids.Count == 0)
            {
                // Returning null rather than an empty criteria lets callers skip the search
                // entirely.
                return null;
            }
            CompoundCriteriaItem dnCriteria = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.Or
            };
            if (dns.Count > 0)
            {
                dnCriteria.Add(SimpleCriteriaItem.CombineWithOr("distinguishedName", dns));
            }
            if (guids.Count > 0)
            {
                dnCriteria.Add("objectGuid", guids);
            }
            if (sids.Count > 0)
            {
                // SID matches exclude objects whose adm-SearchAttrObjectType is
                // foreignSecurityPrincipal. Such entries carry the SID of an object from another
                // domain, and excluding them lets a SID key take the real principal instead.
                dnCriteria.Add(new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.And,
                    Items =
                    {
                        SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrObjectType", "foreignSecurityPrincipal"),
                        SimpleCriteriaItem.CombineWithOr("objectSid", sids)
                    }
                });
            }
            Daldalio.Adaxes.Directory.Criteria.Criteria criteria = new Daldalio.Adaxes.Directory.Criteria.Criteria()
                                            .AddType("*", dnCriteria);
            return criteria;
        }
        /// <summary>
        /// Each result is checked against all three key forms built from its DN, GUID and
        /// objectSid. One object can therefore fill several entries, for example a DN key and a
        /// GUID key that name the same object. Results matching no key are ignored, and a later
        /// match for the same key overwrites an earlier one.
        /// </summary>
        private static void AddDirectoryObjectsToMap(IDictionary<DirectoryObjectKey, DirectoryObjectDto> map, DirectoryObjectDto[] directoryObjects)
        {
            foreach (var dto in directoryObjects)
            {
                // A DN key is filled only if the key built from dto.DN is equal to it under the
                // key type's own equality.
                var dnKey = new DNDirectoryObjectKey(dto.DN);
                if (map.ContainsKey(dnKey))
                {
                    map[dnKey] = dto;
                }
                var guidKey = new GuidDirectoryObjectKey(dto.Guid);
                if (map.ContainsKey(guidKey))
                {
                    map[guidKey] = dto;
                }
                string stringSid;
                // objectSid is present in results when a SID key was requested, because
                // BuildInitialMap added it to the properties to copy.
                if (dto.Properties.TryGetFirstValue("objectSid", out stringSid))
                {
                    var sidKey = new SidDirectoryObjectKey(new Adsi.Sid(stringSid));
                    if (map.ContainsKey(sidKey))
                    {
                        map[sidKey] = dto;
                    }
                }
            }
        }
    }
}
