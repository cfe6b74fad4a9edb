/*
 * Builds the domain and object context that derived classes turn into directory object
 * requirements through Create. The constructors collect domain names from the DN-form paths they
 * are given, and bind the object when exactly one path is supplied or take it directly. The
 * directory types and the object class are then worked out lazily from that context. The nested
 * ManagedDomainOps loads the registered Running managed domains once, on the first read of its
 * Domains, and answers questions about domain types, forests and Azure domains synced with
 * on-premises ones. CriteriaOps composes search Criteria, either by narrowing types for Azure
 * sync, restricting to objects synced from one forest, or OR-merging, while AzureOps reads sync
 * attributes and binds to the on-premises counterpart by GUID.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Utils.ObjectRequirements
{
    internal abstract class DirectoryObjectRequirementsBase
    {
        /// <summary>
        /// Case-insensitive set of domain names taken only from DN-type paths; it may be empty.
        /// </summary>
        private readonly HashSet<string> domains;
        /// <summary>
        /// Null until DirectoryTypes is first read, then holds the cached OR of all domain types.
        /// </summary>
        private DirectoryTypes? directoryTypes;

        /// <summary>
        /// Set only when exactly one path bound successfully or an object was passed in directly;
        /// otherwise null.
        /// </summary>
        private readonly IAdmObject? @object;
        /// <summary>
        /// May come in null from the args; the ObjectType getter fills it from the bound object's
        /// class.
        /// </summary>
        private string? objectType;

        public abstract AdmDirectoryObjectRequirements Create();

        /// <summary>
        /// One cache per requirements instance, so the managed-domain list is fetched at most once
        /// for it.
        /// </summary>
        private readonly ManagedDomainOps managedDomainOps = new();

        protected DirectoryObjectRequirementsBase(AdmDirectoryObjectRequirementsArgs args)
        {
            ExceptionHelper.ThrowIfNull(args, nameof(args));

            domains = GetDomains(args.ObjectPaths);
            objectType = args.ObjectType;

            // The list pattern matches exactly one element; with zero or several paths @object
            // stays null and SingleObject is false.
            if (args.ObjectPaths is [var path])
            {
                try
                {
                    // If the object does not exist, the matching COMException is swallowed and
                    // @object stays null; any other binding error propagates out of the
                    // constructor.
                    @object = AdmObjectBinder.BindToObject(path, null, false, null);
                }
                catch (COMException ex) when (ex.ErrorCode == ComHresult.FromWin32(8240)) // ERROR_DS_NO_SUCH_OBJECT
                {
                }
            }
        }

        protected DirectoryObjectRequirementsBase(IAdmObject @object)
        {
            ArgumentNullException.ThrowIfNull(@object, nameof(@object));

            this.@object = @object;
            // objectType is left null here, so the ObjectType getter derives it from this object
            // on first use.
            domains = GetDomains([@object.ObjectInfo.Path]);
        }

        protected HashSet<string> Domains => domains;

        protected DirectoryTypes DirectoryTypes
        {
            get
            {
                // Computed once; later reads return the cached flags even if the domain set would
                // now give a different answer.
                if (directoryTypes == null)
                {
                    // The flags start from zero and each domain's type is ORed in. A domain that
                    // is missing from the Running cache contributes DirectoryType.None. With one
                    // on-premises and one Azure domain, the result carries both cast values ORed.
                    directoryTypes = 0;
                    foreach (var domain in Domains)
                    {
                        directoryTypes |= (DirectoryTypes)ManagedDomains.GetDomainType(domain);
                    }
                }
                return directoryTypes.Value;
            }
        }

        protected IAdmObject? Object => @object;

        /// <summary>
        /// A single path whose binding failed still leaves this false, because only a bound object
        /// counts.
        /// </summary>
        protected bool SingleObject => Object != null;

        protected string? ObjectType
        {
            get
            {
                // Looked up at most once once it succeeds. It stays null when the args gave no
                // type and no object is bound.
                objectType ??= @object == null? null : AdsiHelper.GetObjectClassName(@object);
                return objectType;
            }
        }

        protected ManagedDomainOps ManagedDomains => managedDomainOps;

        protected static bool DoesObjectMeetCriteria(IAdmObject obj, Criteria criteria)
        {
            ExceptionHelper.ThrowIfNull(obj, nameof(obj));
            ExceptionHelper.ThrowIfNull(criteria, nameof(criteria));

            // A base-scope search rooted at the object's own path, with a limit of one and no
            // properties loaded. It yields a result only if the object itself matches the
            // criteria, which makes it a server-side filter test without reading any attributes.
            return DirectorySearcherBuilder.Default(obj.ObjectInfo.Path)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
                .SizeLimit(1)
                .DoNotLoadProperties()
                .Criteria(criteria)
                .Build()
                .GetFirstSearchResult() != null;
        }

        private static HashSet<string> GetDomains(IReadOnlyList<AdsPath> adsPaths)
        {
            var domains = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // A null or empty list gives an empty set, so DirectoryTypes later becomes zero.
            if (adsPaths.IsNullOrEmpty())
            {
                return domains;
            }

            foreach (AdsPath adsPath in adsPaths)
            {
                // Paths of any other type are skipped and add no domain.
                if (adsPath.PathType != AdsPathType.DN)
                {
                    continue;
                }

                string domain = Transform.ExtractDomainNameFromDN(new DN(adsPath.DN));
                // Empty extraction results are ignored. Names that differ only in case collapse
                // into one entry in the case-insensitive set.
                if (!string.IsNullOrEmpty(domain))
                {
                    domains.Add(domain);
                }
            }
            return domains;
        }

        protected class ManagedDomainOps
        {
            /// <summary>
            /// Null until the first read of Domains; keys are compared ignoring case.
            /// </summary>
            private Dictionary<string, IAdmManagedDomainInfo>? domains;
            public Dictionary<string, IAdmManagedDomainInfo> Domains
            {
                get
                {
                    if (domains == null)
                    {
                        domains = new Dictionary<string, IAdmManagedDomainInfo>(StringComparer.OrdinalIgnoreCase);
                        // Fetched once per instance, so registration changes made afterwards are
                        // not seen by this object.
                        var managedDomainInfos = ManagedDomainsOpsManager.Instance.GetRegisteredDomains(GetDomainInfoOptions.None);
                        foreach (IManagedDomainInfo managedDomainInfo in managedDomainInfos)
                        {
                            // Only Running domains are kept, so every lookup below treats any
                            // other domain as unknown.
                            if (managedDomainInfo.DomainStatus == Models.ServiceConfiguration.ManagedDomains.ManagedDomainStatus.Running)
                            {
                                // Indexer assignment lets a repeated name overwrite the earlier
                                // entry instead of throwing.
                                domains[managedDomainInfo.Name] = managedDomainInfo;
                            }
                        }
                    }
                    return domains;
                }
            }

            public DirectoryType GetDomainType(string domain)
            {
                // Domains that are unknown or not running report DirectoryType.None rather than
                // failing.
                if (!Domains.TryGetValue(domain, out var domainInfo))
                {
                    return DirectoryType.None;
                }
                return domainInfo.DomainType;
            }

            public DirectoryTypes GetDomainTypes(IEnumerable<string>? domainList)
            {
                // A null list gives None. Domains missing from the cache are skipped, so they add
                // no flags.
                if (domainList == null)
                {
                    return DirectoryTypes.None;
                }

                DirectoryTypes rs = DirectoryTypes.None;
                foreach (var domain in domainList)
                {
                    if (Domains.TryGetValue(domain, out var domainInfo))
                    {
                        rs |= (DirectoryTypes)domainInfo.DomainType;
                    }
                }
                return rs;
            }

            public IEnumerable<string> GetAzureDomains()
            {
                // Lazily filters the cached domains by type each time it is enumerated.
                return Domains.Values.Where(d => d.DomainType == DirectoryType.AzureAD).Select(d => d.Name);
            }

            public IEnumerable<string> GetOnPremDomains()
            {
                return Domains.Values.Where(d => d.DomainType == DirectoryType.OnPremise).Select(d => d.Name);
            }

            public IEnumerable<string> GetDomainsFromSameForest(string domain, bool excludeGivenDomain = false)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(domain, nameof(domain));
                // An unknown domain yields an empty sequence. Otherwise the given domain itself is
                // included unless excludeGivenDomain is true.
                if (!Domains.TryGetValue(domain, out IAdmManagedDomainInfo? domainInfo))
                {
                    return [];
                }

                // The StringComparer comparison accepts null forests, treating two null forest
                // values as equal.
                return Domains.Values
                    .Where(d =>
                        (!excludeGivenDomain || !d.Name.Equals(domain, StringComparison.OrdinalIgnoreCase)) &&
                        StringComparer.OrdinalIgnoreCase.Equals(d.Forest, domainInfo.Forest))
                    .Select(d => d.Name);
            }

            public IEnumerable<string> GetOnPremDomainsOutsideForest(string domain)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(domain, nameof(domain));
                if (!Domains.TryGetValue(domain, out IAdmManagedDomainInfo? domainInfo))
                {
                    return [];
                }

                // Beyond the Running filter applied when loading, this also requires the operating
                // status and the on-premises type, and it keeps only forests other than the given
                // domain's.
                return Domains.Values
                    .Where(d =>
                        d.DomainType == DirectoryType.OnPremise &&
                        d.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING &&
                        !d.Forest.Equals(domainInfo.Forest, StringComparison.OrdinalIgnoreCase))
                    .Select(d => d.Name);
            }

            /// <summary>
            /// Returns null, not an empty sequence, when the object is not synced, lacks
            /// onPremisesDomainName, or that domain is not a Running managed domain. Otherwise it
            /// returns every domain of that forest, the named domain included.
            /// </summary>
            public IEnumerable<string>? GetDomainsFromForestAzureObjectSyncedWith(IAdmObject obj)
            {
                ExceptionHelper.ThrowIfNull(obj, nameof(obj));
                if (!AzureOps.IsSynced(obj))
                {
                    return null;
                }

                string onPremisesDomainName = AdsiHelper.GetAttributeValue(obj, "onPremisesDomainName", (string?)null);
                if (string.IsNullOrEmpty(onPremisesDomainName))
                {
                    return null;
                }

                if (!Domains.TryGetValue(onPremisesDomainName, out _))
                {
                    return null;
                }

                return GetDomainsFromSameForest(onPremisesDomainName, false);
            }
            public HashSet<string> GetForests(IEnumerable<string>? domainList)
            {
                // A null list gives an empty set, and domains with an empty forest name are
                // skipped; forests are deduplicated ignoring case.
                var rs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (string domain in domainList ?? Array.Empty<string>())
                {
                    if (Domains.TryGetValue(domain, out var domainInfo))
                    {
                        if (!string.IsNullOrEmpty(domainInfo.Forest))
                        {
                            rs.Add(domainInfo.Forest);
                        }
                    }
                }
                return rs;
            }

            public IEnumerable<string>? GetSyncedAzureDomains(string onPremDomain)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(onPremDomain, nameof(onPremDomain));

                // Stays null when no Azure domain lists onPremDomain, so callers get null instead
                // of an empty list.
                List<string>? rs = null;
                foreach (var domain in Domains.Values.Where(d => d.DomainType == DirectoryType.AzureAD))
                {
                    foreach (string syncedDomainName in domain.SyncedDomainNames ?? Array.Empty<string>())
                    {
                        if (syncedDomainName.Equals(onPremDomain, StringComparison.OrdinalIgnoreCase))
                        {
                            rs ??= [];
                            rs.Add(domain.Name);
                            // Stops scanning this Azure domain's synced names once it has matched,
                            // so each Azure domain is added at most once.
                            break;
                        }
                    }
                }

                return rs;
            }

            public bool AnySyncedAzureDomainManaged(string domain)
            {
                // A null or empty name returns false without touching the domain cache.
                if (string.IsNullOrEmpty(domain))
                {
                    return false;
                }

                return Domains.Values
                    .Where(domainInfo => domainInfo.DomainType == DirectoryType.AzureAD)
                    .Any(domainInfo => (domainInfo.SyncedDomainNames ?? Array.Empty<string>()).Any(syncedDomain => syncedDomain.Equals(domain, StringComparison.OrdinalIgnoreCase)));
            }
        }

        protected static class CriteriaOps
        {
            /// <summary>
            /// Adds extra conditions only for the object types named below; any other type in the
            /// criteria gets nothing added.
            /// </summary>
            public static Criteria? ExcludeNotSyncedToAzure(Criteria? criteria)
            {
                if (criteria == null)
                {
                    return null;
                }

                // Criteria with no restriction are returned as they are, with no per-type
                // conditions added.
                if (criteria.HasNoRestriction())
                {
                    return criteria;
                }

                // Collects per-type conditions, which are combined with the input only if at least
                // one was added.
                Criteria common = new();
                foreach (string type in criteria.ObjectTypes)
                {
                    if (string.IsNullOrEmpty(type))
                        continue;

                    // These four user-like types all get the same single condition:
                    // isCriticalSystemObject not equal to true.
                    if (type.Equals("user", StringComparison.OrdinalIgnoreCase) ||
                        type.Equals("inetOrgPerson", StringComparison.OrdinalIgnoreCase)||
                        type.Equals("adm-RoomMailbox", StringComparison.OrdinalIgnoreCase) ||
                        type.Equals("adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase))
                    {
                        common.AddType(type, new CompoundCriteriaItem
                        {
                            LogicalOperator = LogicalOperator.And, // '&' operation
                                Items = {
                                    new SimpleCriteriaItem
                                    {
                                        Property = "isCriticalSystemObject",
                                        Operator = "ne",
                                        Values = {true}
                                    }
                                }
                        });
                    }
                    else if (type.Equals("contact", StringComparison.OrdinalIgnoreCase))
                    {
                        // Contacts get one condition on mail, built by CreateEmpty.
                        common.AddType(type, SimpleCriteriaItem.CreateEmpty("mail", false));
                    }
                    else if (type.Equals("group", StringComparison.OrdinalIgnoreCase))
                    {
                        // For groups every clause added below must hold, because the compound uses
                        // And.
                        CompoundCriteriaItem item = new CompoundCriteriaItem { LogicalOperator = LogicalOperator.And }; // & operation
                        item.Add(SimpleCriteriaItem.CreateNotEqual("isCriticalSystemObject", true)); // !isCriticalSystemObject
                        item.Add(new CompoundCriteriaItem
                        {
                            LogicalOperator = LogicalOperator.Or, // '|' operation
                                Items = {
                                    SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrGroupType", "security"),
                                    new CompoundCriteriaItem
                                    {
                                        LogicalOperator = LogicalOperator.And, // '&' operation
                                        Items = {
                                            SimpleCriteriaItem.CreateEqual("adm-SearchAttrGroupType", "security"),
                                            SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrGroupType", "system")
                                        }
                                    }
                                }
                        });
                        // A security group passes this clause outright; any other group must
                        // instead meet a mail or proxyAddresses condition.
                        item.Add(new CompoundCriteriaItem
                        {
                            LogicalOperator = LogicalOperator.Or, // '|' operation
                                Items = {
                                    SimpleCriteriaItem.CreateEqual("adm-SearchAttrGroupType", "security"),
                                    SimpleCriteriaItem.CreateEmpty("mail", false),
                                    SimpleCriteriaItem.CreateEmpty("proxyAddresses", false)
                                }
                        });
                        // This clause passes when msExchRoleGroupType satisfies the CreateEmpty
                        // condition or equals 0.
                        item.Add(new CompoundCriteriaItem
                        {
                            LogicalOperator = LogicalOperator.Or, // '|' operation
                                Items = {
                                    SimpleCriteriaItem.CreateEmpty("msExchRoleGroupType", true),
                                    SimpleCriteriaItem.CreateEqual("msExchRoleGroupType", 0)
                                }
                        });
                        // Also excludes one specific msExchRecipientTypeDetails value.
                        item.Add(SimpleCriteriaItem.CreateNotEqual("msExchRecipientTypeDetails", 8796093022208L));
                        common.AddType(type, item);
                    }
                }

                // When none of the listed types appeared, the input criteria come back unchanged.
                if (!common.HasNoRestriction())
                {
                    return criteria.And(common, true);
                }
                return criteria;
            }

            /// <summary>
            /// Returns the criteria unchanged when obj or criteria is null, or when no synced
            /// forest can be resolved for obj.
            /// </summary>
            public static Criteria? AddCriteriaForSyncedAzureObjects(IAdmObject? obj, Criteria? criteria, ManagedDomainOps ops)
            {
                if (obj == null)
                {
                    return criteria;
                }

                if (criteria == null)
                {
                    return criteria;
                }

                // ToArray runs the query once, so the emptiness check and AddValues work on the
                // same list.
                var syncedForest = ops.GetDomainsFromForestAzureObjectSyncedWith(obj)?.ToArray();
                if (syncedForest.IsNullOrEmpty())
                {
                    return criteria;
                }

                Criteria syncedObjCriteria = new();
                // The "*" type applies the condition to every object type. For a forest with
                // domains a.com and b.a.com, it requires onPremisesDomainName equal to a.com or
                // b.a.com, and onPremisesSyncEnabled set to true.
                syncedObjCriteria.AddType("*", new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.And, // '&' operation
                        Items = {
                            new SimpleCriteriaItem
                            {
                                Property = "onPremisesDomainName",
                                Operator = "eq",
                                ValueLogicalOperator = LogicalOperator.Or // '|' operation
                            }.AddValues(syncedForest),
                            new SimpleCriteriaItem
                            {
                                Property = "onPremisesSyncEnabled",
                                Operator = "eq",
                                Values = { true }
                            }
                        }
                });

                // The synced-object condition is ANDed with the caller's criteria, so both must
                // match.
                return syncedObjCriteria.And(criteria, true);
            }

            /// <summary>
            /// Null arguments are dropped and the rest are ORed in x, y, z order. For example,
            /// null, y, z gives y.Or(z), one non-null argument is returned as is, and all null
            /// gives null.
            /// </summary>
            public static Criteria? MergeOr(Criteria? x, Criteria? y, Criteria? z)
            {
                if (x != null && y != null && z != null)
                    return x.Or(y).Or(z);
                if (x != null && y != null)
                    return x.Or(y);
                if (x != null && z != null)
                    return x.Or(z);
                if (y != null && z != null)
                    return y.Or(z);

                return x ?? y ?? z;
            }
        }

        protected static class AzureOps
        {
            public static bool IsSynced(IAdmObject? obj)
            {
                // A missing attribute reads as false, so unsynced and attribute-less objects are
                // treated alike.
                return obj != null && AdsiHelper.GetAttributeValue(obj, "onPremisesSyncEnabled", false);
            }

            public static IAdmObject? GetSyncedOnPremObject(IAdmObject? obj)
            {
                if (obj == null)
                {
                    return null;
                }

                if (!IsSynced(obj))
                {
                    return null;
                }

                // Null when the attribute is absent, and in that case no binding is attempted.
                byte[] onPremisesObjectGuid = AdsiHelper.GetAttributeValue(obj, "onPremisesObjectGuid", (byte[]?)null);
                if (onPremisesObjectGuid is null)
                {
                    return null;
                }

                // Guid(byte[]) throws ArgumentException unless the array holds exactly 16 bytes.
                Guid guid = new Guid(onPremisesObjectGuid);
                try
                {
                    return AdmObjectBinder.BindToObject(guid, null, false, null);
                }
                catch
                {
                    // Any exception raised while binding by GUID is turned into a null result.
                    return null;
                }
            }
        }
    }
}
