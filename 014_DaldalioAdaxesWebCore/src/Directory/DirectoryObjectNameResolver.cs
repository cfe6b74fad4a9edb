/*
 * Resolves a batch of user-typed names to directory objects within a search scope.
 * ResolvingName.Create sorts each input string into one of six name kinds. Each kind supplies a
 * search filter, the properties needed to check a hit, and a match test. All filters are ORed into
 * one search, every returned object is tested against every name, and ResolvingNameInfo records
 * whether a name hit one object or several. Names still unresolved whose kind has a DN, GUID or
 * SID key get a second lookup through the key resolver, and results come back in the order of the
 * input array.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    /// <summary>
    /// Registered as the IDirectoryObjectNameResolver service; it keeps no per-call state, so all
    /// data for one batch lives in the locals of ResolveObjectNamesAsync.
    /// </summary>
    [ServiceRegistration(typeof(IDirectoryObjectNameResolver))]
    public class DirectoryObjectNameResolver : IDirectoryObjectNameResolver
    {
        /// <summary>
        /// Tracks how one input name matched the search results: either a single resolved object
        /// or, once a second match arrives, a list of all matches.
        /// </summary>
        private class ResolvingNameInfo
        {
            private readonly ResolvingName resolvingName;
            private DirectoryObjectDto resolvedObject;
            private List<DirectoryObjectDto> duplicateObjects;


            public ResolvingNameInfo(ResolvingName resolvingName)
            {
                this.resolvingName = resolvingName;
            }


            public ResolvingName ResolvingName
            {
                get
                {
                    return resolvingName;
                }
            }

            public DirectoryObjectDto ResolvedObject
            {
                get
                {
                    return resolvedObject;
                }
            }

            /// <summary>
            /// Null when the name matched fewer than two objects; otherwise a new array of every
            /// match in the order they were found.
            /// </summary>
            public DirectoryObjectDto[] DuplicateObjects
            {
                get
                {
                    return duplicateObjects?.ToArray();
                }
            }

            /// <summary>
            /// Works as a small state machine: the first match fills resolvedObject, the second
            /// moves both into duplicateObjects and clears resolvedObject, and later ones are
            /// appended. ResolvedObject is therefore non-null only when exactly one object matched;
            /// for example matches A, B, C leave ResolvedObject null and DuplicateObjects [A, B,
            /// C].
            /// </summary>
            public void SetResolvedObject(DirectoryObjectDto directoryObject)
            {
                if (duplicateObjects != null)
                {
                    duplicateObjects.Add(directoryObject);
                }
                else if (resolvedObject != null)
                {
                    duplicateObjects = new List<DirectoryObjectDto>(2)
                    {
                        resolvedObject,
                        directoryObject
                    };
                    resolvedObject = null;
                }
                else
                {
                    resolvedObject = directoryObject;
                }
            }
        }

        /// <summary>
        /// Base for the name kinds. IsUnique lets the matching loop stop at the first hit; a
        /// non-null AsKey lets an unmatched name be looked up again by key; GetCriteriaItem and
        /// AddRequiredProperties shape the shared search, and IsMatched picks this name's objects
        /// out of its results.
        /// </summary>
        private abstract class ResolvingName
        {
            public abstract bool IsUnique { get; }
            public abstract DirectoryObjectKey AsKey { get; }


            public abstract CriteriaItem GetCriteriaItem();

            public abstract void AddRequiredProperties(HashSet<string> container);

            public abstract bool IsMatched(DirectoryObjectDto directoryObject);

            public abstract string ToDisplayName();


            /// <summary>
            /// Tries interpretations in a fixed order and returns the first that fits, so the order
            /// decides the kind: an ADS path in the Adaxes namespace, then text containing '=' that
            /// parses as a DN, then a Kerberos- or NTLM-style principal, then a GUID, and finally a
            /// plain name. A bare GUID string contains no '=' and, if the principal parser rejects
            /// it, becomes an ObjectGuidResolvingName.
            /// </summary>
            public static ResolvingName Create(string str, DirectoryObjectNameResolver resolver)
            {
                if (AdsPath.TryParse(str, out var adsPath)
                    && StringComparer.Ordinal.Equals("Adaxes", adsPath.Namespace)
                    )
                {
                    switch (adsPath.PathType)
                    {
                        case AdsPathType.Guid:
                            return new ObjectGuidResolvingName(adsPath.Guid);

                        case AdsPathType.Sid:
                            return new ObjectSidResolvingName(adsPath.Sid);

                        case AdsPathType.DN:
                            return new DNResolvingName(new DN(adsPath.DN));
                    }

                    // An Adaxes ADS path of any other path type is searched as a plain name, using
                    // the whole input string.
                    return new AnyNameResolvingName(str);
                }

                // Only a FormatException from the DN parser is swallowed; the string then falls
                // through to the principal and GUID checks.
                if (str.Contains('='))
                {
                    try
                    {
                        return new DNResolvingName(new DN(str));
                    }
                    catch (FormatException)
                    {
                    }
                }

                if (PrincipalCracker.TryParse(str, out var principal))
                {
                    if (principal.Style == PrincipalStyle.Kerberos)
                    {
                        return new UpnResolvingName(principal.Username, principal.Domain);
                    }
                    else if (principal.Style == PrincipalStyle.Ntlm)
                    {
                        // For NTLM-style input the domain part is compared case-insensitively with
                        // each managed domain's NetBIOS name and, on a hit, replaced by that
                        // domain's Name, which SamAccountNameResolvingName.IsMatched later
                        // compares with the object's DomainName. With no hit the domain part is
                        // kept as typed.
                        var domain = principal.Domain;
                        foreach (var each in resolver.adaxesService.ManagedDomains)
                        {
                            if (StringComparer.OrdinalIgnoreCase.Equals(each.NetbiosName, principal.Domain))
                            {
                                domain = each.Name;
                                break;
                            }
                        }

                        return new SamAccountNameResolvingName(principal.Username, domain);
                    }
                }

                if (Guid.TryParse(str, out var guid))
                {
                    return new ObjectGuidResolvingName(guid);
                }

                return new AnyNameResolvingName(str);
            }
        }

        /// <summary>
        /// Matches by distinguished name; unique, and its DN serves as a lookup key when the search
        /// misses.
        /// </summary>
        private class DNResolvingName : ResolvingName
        {
            private readonly DN dn;


            public DNResolvingName(DN dn)
            {
                this.dn = dn;
            }


            public override bool IsUnique
            {
                get
                {
                    return true;
                }
            }

            public override DirectoryObjectKey AsKey
            {
                get
                {
                    return new DNDirectoryObjectKey(dn);
                }
            }


            public override CriteriaItem GetCriteriaItem()
            {
                return SimpleCriteriaItem.CreateEqual(
                    "distinguishedName",
                    dn.ToString());
            }

            public override void AddRequiredProperties(HashSet<string> container)
            {
            }

            /// <summary>
            /// Parses the object's DN and compares the two DN values with CompareTo rather than as
            /// raw strings.
            /// </summary>
            public override bool IsMatched(DirectoryObjectDto directoryObject)
            {
                return dn.CompareTo(new DN(directoryObject.DN)) == 0;
            }

            /// <summary>
            /// Shows only the value of the leaf RDN, not the full path.
            /// </summary>
            public override string ToDisplayName()
            {
                return dn.Leaf.Value;
            }
        }

        /// <summary>
        /// Matches by objectGuid; unique, and the GUID serves as a lookup key when the search
        /// misses.
        /// </summary>
        private class ObjectGuidResolvingName : ResolvingName
        {
            private Guid objectGuid;


            public ObjectGuidResolvingName(Guid objectGuid)
            {
                this.objectGuid = objectGuid;
            }


            public override bool IsUnique
            {
                get
                {
                    return true;
                }
            }

            public override DirectoryObjectKey AsKey
            {
                get
                {
                    return new GuidDirectoryObjectKey(objectGuid);
                }
            }


            public override CriteriaItem GetCriteriaItem()
            {
                return SimpleCriteriaItem.CreateEqual(
                    "objectGuid",
                    objectGuid);
            }

            public override void AddRequiredProperties(HashSet<string> container)
            {
            }

            public override bool IsMatched(DirectoryObjectDto directoryObject)
            {
                return objectGuid.Equals(directoryObject.Guid);
            }

            public override string ToDisplayName()
            {
                // Format "D" gives the hyphenated 36-character form, independent of culture.
                return objectGuid.ToString("D", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Matches by objectSid; unique, with the SID as lookup key. IsMatched reads the SID from
        /// the object's properties, which is why AddRequiredProperties requests objectSid.
        /// </summary>
        private class ObjectSidResolvingName : ResolvingName
        {
            private readonly Sid objectSid;


            public ObjectSidResolvingName(Sid objectSid)
            {
                this.objectSid = objectSid;
            }


            public override bool IsUnique
            {
                get
                {
                    return true;
                }
            }

            public override DirectoryObjectKey AsKey
            {
                get
                {
                    return new SidDirectoryObjectKey(objectSid);
                }
            }


            public override CriteriaItem GetCriteriaItem()
            {
                return SimpleCriteriaItem.CreateEqual(
                    "objectSid",
                    objectSid);
            }

            public override void AddRequiredProperties(HashSet<string> container)
            {
                container.Add("objectSid");
            }

            public override bool IsMatched(DirectoryObjectDto directoryObject)
            {
                // An object returned without an objectSid value cannot match this name.
                if (!directoryObject.Properties.TryGetFirstValue(
                        "objectSid",
                        out string sidStr)
                    )
                {
                    return false;
                }

                var objSid = new Sid(sidStr);

                return objectSid.Equals(objSid);
            }

            public override string ToDisplayName()
            {
                return objectSid.ToString();
            }
        }

        /// <summary>
        /// Matches a username in a domain. The filter covers only sAMAccountName, which can repeat
        /// across domains, so IsMatched also compares the object's DomainName. Unique, but it has
        /// no key, so a miss is not retried.
        /// </summary>
        private class SamAccountNameResolvingName : ResolvingName
        {
            private readonly string username;
            private readonly string domainName;


            public SamAccountNameResolvingName(string username, string domainName)
            {
                this.username = username;
                this.domainName = domainName;
            }


            public override bool IsUnique
            {
                get
                {
                    return true;
                }
            }

            public override DirectoryObjectKey AsKey
            {
                get
                {
                    return null;
                }
            }


            public override CriteriaItem GetCriteriaItem()
            {
                return SimpleCriteriaItem.CreateEqual(
                    "sAMAccountName",
                    username);
            }

            public override void AddRequiredProperties(HashSet<string> container)
            {
                container.Add("sAMAccountName");
            }

            public override bool IsMatched(DirectoryObjectDto directoryObject)
            {
                if (!directoryObject.Properties.TryGetFirstValue(
                        "sAMAccountName",
                        out string username)
                    )
                {
                    return false;
                }

                if (!StringComparer.OrdinalIgnoreCase.Equals(username, this.username))
                {
                    return false;
                }

                if (!StringComparer.OrdinalIgnoreCase.Equals(
                        directoryObject.DomainName,
                        domainName)
                    )
                {
                    return false;
                }

                return true;
            }

            public override string ToDisplayName()
            {
                // The domain is upper-cased for display only; matching compares
                // case-insensitively.
                return PrincipalCracker.ToNetbiosName(username, domainName.ToUpperInvariant());
            }
        }

        /// <summary>
        /// Matches a Kerberos-style name of user and suffix. Not unique, because the filter ORs
        /// sAMAccountName with userPrincipalName and may return several objects; all of them are
        /// tested, so several hits end up as duplicates.
        /// </summary>
        private class UpnResolvingName : ResolvingName
        {
            private readonly string username;
            private readonly string suffix;


            public UpnResolvingName(string username, string suffix)
            {
                this.username = username;
                this.suffix = suffix;
            }


            public override bool IsUnique
            {
                get
                {
                    return false;
                }
            }

            public override DirectoryObjectKey AsKey
            {
                get
                {
                    return null;
                }
            }


            public override CriteriaItem GetCriteriaItem()
            {
                return new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.Or,
                    Items =
                    {
                        SimpleCriteriaItem.CreateEqual(
                            "sAMAccountName",
                            username
                            ),
                        SimpleCriteriaItem.CreateEqual(
                            "userPrincipalName",
                            BuildUpn()
                            )
                    }
                };
            }

            public override void AddRequiredProperties(HashSet<string> container)
            {
                container.Add("sAMAccountName");
                container.Add("userPrincipalName");
            }

            /// <summary>
            /// A hit is either a userPrincipalName equal to BuildUpn(), or a sAMAccountName that,
            /// joined with the object's DomainName by the same ToKerberosStyleName call, gives that
            /// string; both are compared case-insensitively. An object with the same sAMAccountName
            /// in a domain named like the suffix therefore matches even without a UPN.
            /// </summary>
            public override bool IsMatched(DirectoryObjectDto directoryObject)
            {
                if (directoryObject.Properties.TryGetFirstValue(
                        "userPrincipalName",
                        out string upn
                        )
                    )
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(upn, BuildUpn()))
                    {
                        return true;
                    }
                }

                if (directoryObject.Properties.TryGetFirstValue(
                        "sAMAccountName",
                        out string username)
                    )
                {
                    var kerberosStyleName = PrincipalCracker.ToKerberosStyleName(
                        username,
                        directoryObject.DomainName);

                    if (StringComparer.OrdinalIgnoreCase.Equals(kerberosStyleName, BuildUpn()))
                    {
                        return true;
                    }
                }

                return false;
            }

            public override string ToDisplayName()
            {
                return BuildUpn();
            }


            private string BuildUpn()
            {
                return PrincipalCracker.ToKerberosStyleName(username, suffix);
            }
        }

        /// <summary>
        /// Fallback for any other text: looks for an exact value in name, sAMAccountName or
        /// displayName. Not unique and has no key, so zero or several matches end up unresolved.
        /// </summary>
        private class AnyNameResolvingName : ResolvingName
        {
            private readonly string name;


            public AnyNameResolvingName(string name)
            {
                this.name = name;
            }


            public override bool IsUnique
            {
                get
                {
                    return false;
                }
            }

            public override DirectoryObjectKey AsKey
            {
                get
                {
                    return null;
                }
            }


            public override CriteriaItem GetCriteriaItem()
            {
                return new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.Or,
                    Items =
                    {
                        SimpleCriteriaItem.CreateEqual(
                            "name",
                            name
                            ),

                        SimpleCriteriaItem.CreateEqual(
                            "sAMAccountName",
                            name
                            ),

                        SimpleCriteriaItem.CreateEqual(
                            "displayName",
                            name
                            )
                    }
                };
            }

            public override void AddRequiredProperties(HashSet<string> container)
            {
                container.Add("name");
                container.Add("sAMAccountName");
                container.Add("displayName");
            }

            /// <summary>
            /// Repeats the filter's three equality tests on the returned values,
            /// case-insensitively, so objects that the combined search returned for other names are
            /// rejected.
            /// </summary>
            public override bool IsMatched(DirectoryObjectDto directoryObject)
            {
                if (directoryObject.Properties.TryGetFirstValue(
                        "name",
                        out string cn)
                    && StringComparer.OrdinalIgnoreCase.Equals(name, cn))
                {
                    return true;
                }

                if (directoryObject.Properties.TryGetFirstValue(
                        "sAMAccountName",
                        out string username)
                    && StringComparer.OrdinalIgnoreCase.Equals(name, username))
                {
                    return true;
                }

                if (directoryObject.Properties.TryGetFirstValue(
                        "displayName",
                        out string displayname)
                    && StringComparer.OrdinalIgnoreCase.Equals(name, displayname))
                {
                    return true;
                }

                return false;
            }

            public override string ToDisplayName()
            {
                return name;
            }
        }


        private readonly IDirectorySearcherFactory searcherFactory;
        private readonly IDirectoryObjectKeyResolver objectKeyResolver;
        /// <summary>
        /// Used only by ResolvingName.Create, to map NetBIOS domain names to managed domain names.
        /// </summary>
        private readonly IAdaxesService adaxesService;


        public DirectoryObjectNameResolver(
            IDirectorySearcherFactory searcherFactory,
            IDirectoryObjectKeyResolver objectKeyResolver,
            IAdaxesService adaxesService)
        {
            if (searcherFactory == null)
            {
                throw new ArgumentNullException(nameof(searcherFactory));
            }
            if (objectKeyResolver == null)
            {
                throw new ArgumentNullException(nameof(objectKeyResolver));
            }
            if (adaxesService == null)
            {
                throw new ArgumentNullException(nameof(adaxesService));
            }

            this.searcherFactory = searcherFactory;
            this.objectKeyResolver = objectKeyResolver;
            this.adaxesService = adaxesService;
        }


        /// <summary>
        /// Returns one result per input name, in the same order; names that are null or empty,
        /// unmatched, or ambiguous yield results without a single object. Throws on null arguments
        /// and returns an empty array for empty input.
        /// </summary>
        public async Task<ResolveDirectoryObjectNameResult[]> ResolveObjectNamesAsync(
            string[] names,
            DirectorySearchScopeDto searchScope,
            CreateDirectoryObjectDtoParameters createObjectParams)
        {
            if (names == null)
            {
                throw new ArgumentNullException(nameof(names));
            }
            if (searchScope == null)
            {
                throw new ArgumentNullException(nameof(searchScope));
            }
            if (createObjectParams == null)
            {
                throw new ArgumentNullException(nameof(createObjectParams));
            }

            if (names.Length == 0)
            {
                return Array.Empty<ResolveDirectoryObjectNameResult>();
            }

            // The searcher gets its own parameter object, so the properties each name needs for
            // matching can be added without touching the caller's.
            var copyParams = new CreateDirectoryObjectDtoParameters(createObjectParams);
            // Parallel to names; a slot stays null for a null or empty name, and every later loop
            // relies on that to skip it.
            var infos = new ResolvingNameInfo[names.Length];
            var criteriaItem = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.Or
            };
            for (int i = 0; i < names.Length; ++i)
            {
                var name = names[i];
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                var resolvingName = ResolvingName.Create(name, this);
                var info = new ResolvingNameInfo(resolvingName);
                infos[i] = info;

                // Each name's filter is ORed into one criteria item, so a single search serves the
                // whole batch.
                criteriaItem.Add(resolvingName.GetCriteriaItem());
                resolvingName.AddRequiredProperties(copyParams.PropertiesToCopy);
            }

            // If every name was null or empty, each gets a result with no object, as in the mixed
            // case below, and no search is run.
            if (criteriaItem.Items.Count == 0)
            {
                return names.Select(n => new ResolveDirectoryObjectNameResult(n, null)).ToArray();
            }

            var criteria = new Criteria(
                criteriaItem,
                "*");

            var searcher = searcherFactory.CreateSearcher(
                searchScope,
                copyParams,
                null,
                CreateSearcherOptions.SkipSortingDesiredObjects
                | CreateSearcherOptions.SkipAppRestrictions
                );
            // The searcher may come with criteria of its own; merging with AND keeps both, so an
            // object must satisfy the searcher's criteria and at least one name's filter.
            if (searcher.Criteria == null)
            {
                searcher.Criteria = criteria;
            }
            else
            {
                searcher.Criteria = searcher.Criteria.MergeWith(
                    criteria,
                    LogicalOperator.And
                    );
            }

            // All results are loaded into memory, since each name is tested against every object.
            DirectoryObjectDto[] all;
            using (var iter = searcher.Execute())
            {
                all = await iter.GetAllAsync();
            }

            // Cost grows with names times results. One object can match several names, and for a
            // unique kind the scan stops at its first hit.
            for (int i = 0; i < infos.Length; ++i)
            {
                var info = infos[i];
                if (info == null)
                {
                    continue;
                }

                for (int j = 0; j < all.Length; ++j)
                {
                    var each = all[j];

                    if (info.ResolvingName.IsMatched(each))
                    {
                        info.SetResolvedObject(each);
                        if (info.ResolvingName.IsUnique)
                        {
                            break;
                        }
                    }
                }
            }

            // резолвим недостающие по ключу

            var keysToResolve = new List<DirectoryObjectKey>();
            // Names left without a single match are collected only if their kind provides a key,
            // which only the DN, GUID and SID kinds do.
            for (int i = 0; i < infos.Length; ++i)
            {
                var info = infos[i];
                if (info != null
                    && info.ResolvedObject == null
                    )
                {
                    var key = info.ResolvingName.AsKey;
                    if (key != null)
                    {
                        keysToResolve.Add(key);
                    }
                }
            }

            IDictionary<DirectoryObjectKey, DirectoryObjectDto> resolvedByKeyMap = null;
            // The key lookup runs only when some key is pending, using the caller's original
            // parameters and the scope's tombstone flag; otherwise resolvedByKeyMap stays null.
            if (keysToResolve.Count != 0)
            {
                resolvedByKeyMap = await objectKeyResolver.ResolveObjectKeysAsync(
                    keysToResolve,
                    createObjectParams,
                    searchScope.MayIncludeObjectsInTombstone
                    );
            }

            // After this, copyParams holds only the properties added for matching that the caller
            // did not request; they are stripped from search hits below, so results carry just
            // what the caller asked for.
            copyParams.PropertiesToCopy.ExceptWith(createObjectParams.PropertiesToCopy);

            var res = new ResolveDirectoryObjectNameResult[infos.Length];
            for (int i = 0; i < infos.Length; ++i)
            {
                var info = infos[i];

                ResolveDirectoryObjectNameResult resToAdd;
                // A null or empty input is echoed back with no object.
                if (info == null)
                {
                    resToAdd = new ResolveDirectoryObjectNameResult(
                        names[i],
                        null
                        );
                }
                else if (info.ResolvedObject == null)
                {
                    var key = info.ResolvingName.AsKey;
                    DirectoryObjectDto resolvedObject = null;
                    if (key != null)
                    {
                        // resolvedByKeyMap is set whenever a key exists here, because the same
                        // condition put that key into keysToResolve.
                        resolvedByKeyMap.TryGetValue(key, out resolvedObject);
                    }

                    // Still unresolved: the result carries the name as formatted by ToDisplayName
                    // and the duplicate matches, which are null when nothing matched.
                    if (resolvedObject == null)
                    {
                        resToAdd = new ResolveDirectoryObjectNameResult(
                            info.ResolvingName.ToDisplayName(),
                            info.DuplicateObjects
                            );
                    }
                    else
                    {
                        // The true flag marks an object found by key lookup rather than by the
                        // search.
                        resToAdd = new ResolveDirectoryObjectNameResult(
                            resolvedObject,
                            true
                            );
                    }
                }
                else
                {
                    // The matching-only properties are removed from the search result object
                    // itself before it is returned.
                    foreach (var each in copyParams.PropertiesToCopy)
                    {
                        info.ResolvedObject.Properties.Remove(each);
                    }

                    resToAdd = new ResolveDirectoryObjectNameResult(
                        info.ResolvedObject,
                        false
                        );
                }

                res[i] = resToAdd;
            }

            return res;
        }
    }
}
