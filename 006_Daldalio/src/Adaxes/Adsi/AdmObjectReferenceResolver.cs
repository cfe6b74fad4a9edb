/*
 * Batches the resolution of object references into one directory lookup. A private context first
 * sorts the incoming references. Those with a template or an already set search result are
 * skipped, and Exchange configuration references are answered from the cached Exchange
 * configuration. The rest are grouped by GUID, else SID, else DN. One overload turns the groups
 * into ADS paths and asks the object locator for all of them at once, while the other builds a
 * single OR filter and runs a subtree search under a base object. Each returned result is then
 * matched back by GUID, SID and DN and assigned to the references waiting on it.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Represents an object that provides methods to resolve object references.
    /// </summary>
    internal class AdmObjectReferenceResolver : IAdmObjectReferenceResolver
    {
        /// <summary>
        /// The attributes loaded for every located object; the same array goes to the locator and
        /// to the searcher.
        /// </summary>
        private readonly string[] requiredProperties;
        /// <summary>
        /// Default attribute set used by Instance; SetSearchResult can only match GUID and SID
        /// references when objectGuid and objectSid are present in a result.
        /// </summary>
        private static readonly string[] defaultRequiredProperties = new string[] {
            "objectGuid",
            "objectSid",
            "displayName",
            "sAMAccountName",
            "objectClass",
            "cn",
            "description",
            "groupType",
            "adm-Enabled",
            "userAccountControl",
            "accountExpires",
            "mail",
            "userPrincipalName",
            "adm-ObjectID",
            "adm-DirectoryType",
        };
        /// <summary>
        /// Shared instance built with the default attribute set; callers that need other attributes
        /// construct their own resolver.
        /// </summary>
        private static readonly AdmObjectReferenceResolver instance = new(defaultRequiredProperties);

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmObjectReferenceResolver" /> class.
        /// </summary>
        /// <param name="requiredProperties">An array of object properties that must be loaded. Cannot be <c>null</c>.</param>
        public AdmObjectReferenceResolver(string[] requiredProperties)
        {
            // Stored as given; no copy is made here.
            this.requiredProperties = requiredProperties;
        }

        #region IAdmObjectReferenceResolver Members

        /// <summary>
        /// Resolves object references as needed.
        /// </summary>
        /// <param name="objectReferences">The object references to resolve.</param>
        /// <include file="doc/AdmObjectReferenceResolver.xdoc" path="/doc/member[@name='ResolveObjectReferencesOperation']/*" />
        /// <include file="doc/AdmObjectReferenceResolver.xdoc" path="/doc/member[@name='ResolveObjectReferencesMethod']/*" />
        public void ResolveObjectReferences(ICollection<AdmObjectReference> objectReferences)
        {
            // The context constructor does all filtering and grouping; references it skips or
            // settles from the Exchange configuration never reach the lookup below.
            ResolveReferenceContext context = new(objectReferences);
            // One path per distinct key, not per reference: two references to the same DN plus one
            // by GUID give 1 + 1 + 0 = 2 paths.
            int contextCapacity = context.ReferencedByDnMap.Count + context.ReferencedByGuidMap.Count + context.ReferencedBySidMap.Count;
            // Nothing is left to look up, so the locator is not called at all.
            if (contextCapacity == 0)
            {
                return;
            }
            List<AdsPath> paths = new(contextCapacity);
            // Paths are added DN first, then GUID, then SID; matching does not depend on this
            // order because SetSearchResult looks each result up by its own GUID, SID and DN.
            foreach (KeyValuePair<DN, List<AdmObjectReference>> kvp in context.ReferencedByDnMap)
            {
                paths.Add(new AdsPath(null, kvp.Key.ToString()));
            }
            foreach (KeyValuePair<Guid, List<AdmObjectReference>> kvp in context.ReferencedByGuidMap)
            {
                paths.Add(new AdsPath(null, kvp.Key));
            }
            foreach (KeyValuePair<Sid, List<AdmObjectReference>> kvp in context.ReferencedBySidMap)
            {
                paths.Add(new AdsPath("Adaxes", null, kvp.Key));
            }
            // A single batched call for all keys; null results are skipped, so their references
            // keep a null search result.
            foreach (AdmSearchResult searchResult in AdmObjectLocator.Instance.LocateMany(paths, null, false, this.requiredProperties))
            {
                if (searchResult != null)
                {
                    SetSearchResult(searchResult, context);
                }
            }
        }

        /// <summary>
        /// Resolves object references as needed.
        /// </summary>
        /// <param name="baseObjectPath">The path of the base object.</param>
        /// <param name="objectReferences">The object references to resolve.</param>
        /// <include file="doc/AdmObjectReferenceResolver.xdoc" path="/doc/member[@name='ResolveObjectReferencesOperation']/*" />
        /// <include file="doc/AdmObjectReferenceResolver.xdoc" path="/doc/member[@name='ResolveObjectReferencesMethod']/*" />
        public void ResolveObjectReferences(AdsPath baseObjectPath, ICollection<AdmObjectReference> objectReferences)
        {
            // Same grouping as the first overload, but only objects found under baseObjectPath can
            // resolve a reference.
            ResolveReferenceContext context = new(objectReferences);
            // With all maps empty there is nothing to filter on, so no search is built.
            if (context.ReferencedByDnMap.Count == 0 && context.ReferencedByGuidMap.Count == 0 && context.ReferencedBySidMap.Count == 0)
            {
                return;
            }
            foreach (AdmSearchResult searchResult in DirectorySearcherBuilder.Default(baseObjectPath).Scope(Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                                        .Criteria(BuildCriteria(context))
                                        .AddPropertiesToLoad(requiredProperties)
                                        .Build())
            {
                SetSearchResult(searchResult, context);
            }
        }

        #endregion

        /// <summary>
        /// Gets an instance of the <see cref="AdmObjectReferenceResolver" /> class.
        /// </summary>
        public static AdmObjectReferenceResolver Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Builds one OR of up to three branches, one per non-empty map; with two GUIDs and one DN
        /// the filter is (objectGuid = g1 OR g2) OR (distinguishedName = dn1).
        /// </summary>
        private static Criteria BuildCriteria(ResolveReferenceContext context)
        {
            CompoundCriteriaItem mainItem = new() { LogicalOperator = LogicalOperator.Or };
            if (context.ReferencedByGuidMap.Count != 0)
            {
                // GUIDs are compared in binary form; Guid.ToByteArray yields the byte layout that
                // the Guid(byte[]) constructor in SetSearchResult reads back.
                SimpleCriteriaItem guidItem = new() { Property = "objectGuid", Operator = "eq", ValueLogicalOperator = LogicalOperator.Or };
                foreach (KeyValuePair<Guid, List<AdmObjectReference>> kvp in context.ReferencedByGuidMap)
                {
                    _ = guidItem.AddValue(kvp.Key.ToByteArray());
                }
                mainItem.Items.Add(guidItem);
            }
            if (context.ReferencedBySidMap.Count != 0)
            {
                // SID values are ANDed with an exclusion of foreignSecurityPrincipal objects, so a
                // foreign security principal carrying the same SID is never returned for a SID
                // reference.
                CompoundCriteriaItem sidCompoundItem = new() { LogicalOperator = LogicalOperator.And };
                _ = sidCompoundItem.Add(new SimpleCriteriaItem { Property = "adm-SearchAttrObjectType", Operator = "ne", Values = { "foreignSecurityPrincipal" } });
                SimpleCriteriaItem sidItem = new() { Property = "objectSid", Operator = "eq", ValueLogicalOperator = LogicalOperator.Or };
                foreach (KeyValuePair<Sid, List<AdmObjectReference>> kvp in context.ReferencedBySidMap)
                {
                    _ = sidItem.AddValue(kvp.Key.GetBinaryForm());
                }
                _ = sidCompoundItem.Add(sidItem);
                mainItem.Items.Add(sidCompoundItem);
            }
            if (context.ReferencedByDnMap.Count != 0)
            {
                // DNs are compared as the text produced by DN.ToString.
                SimpleCriteriaItem dnItem = new() { Property = "distinguishedName", Operator = "eq", ValueLogicalOperator = LogicalOperator.Or };
                foreach (KeyValuePair<DN, List<AdmObjectReference>> kvp in context.ReferencedByDnMap)
                {
                    _ = dnItem.AddValue(kvp.Key.ToString());
                }
                mainItem.Items.Add(dnItem);
            }
            Criteria criteria = new();
            // The whole OR tree is attached under the type key "*" rather than under a specific
            // object class.
            _ = criteria.AddType("*", mainItem);
            return criteria;
        }

        /// <summary>
        /// Collects every reference waiting on this result by GUID, SID and DN in turn; each
        /// reference sits in exactly one map, so none is collected twice, and a result that matches
        /// nothing leaves the list empty.
        /// </summary>
        private static void SetSearchResult(AdmSearchResult searchResult, ResolveReferenceContext context)
        {
            List<AdmObjectReference> relatedReferences = [];
            if (searchResult.Properties.Contains("objectGuid"))
            {
                // The value is cast straight to byte[]; a GUID reference only matches when this
                // property was loaded.
                byte[] guidBytes = (byte[])searchResult.Properties["objectGuid"].Value;
                Guid guid = new(guidBytes);
                if (context.ReferencedByGuidMap.TryGetValue(guid, out List<AdmObjectReference>? referencesByGuid))
                {
                    relatedReferences.AddRange(referencesByGuid);
                }
            }
            if (searchResult.Properties.Contains("objectSid"))
            {
                byte[] sidBytes = (byte[])searchResult.Properties["objectSid"].Value;
                Sid sid = new(sidBytes, 0);
                if (context.ReferencedBySidMap.TryGetValue(sid, out List<AdmObjectReference>? referencesBySid))
                {
                    relatedReferences.AddRange(referencesBySid);
                }
            }
            // DN matching needs a DN-based ADS path; a result addressed another way can still
            // satisfy GUID and SID references.
            if (searchResult.AdsPath.PathType == AdsPathType.DN)
            {
                DN dn = new(searchResult.AdsPath.DN);
                if (context.ReferencedByDnMap.TryGetValue(dn, out List<AdmObjectReference>? referencesByDn))
                {
                    relatedReferences.AddRange(referencesByDn);
                }
            }
            // With three references waiting on one object, the first receives searchResult itself
            // and the second and third each get a new AdmSearchResult built from it.
            for (int i = 0; i < relatedReferences.Count; i++)
            {
                // Try to reuse the existing search result to avoid creation of new IAdmSearchResult instances,
                // every new IAdmSearchResult instance is registered in Message Collector and after a series of objcet
                // reference resolution operations, it can lead to OutOfMemoryException.
                relatedReferences[i].SearchResult = i == 0
                    ? searchResult
                    : new AdmSearchResult((Interop.Adsi.Search.IAdmSearchResult)searchResult);
            }
        }

        /// <summary>
        /// Per-call state holding three maps from key to every reference waiting on that key,
        /// filled once in the constructor and then read by both resolve overloads, BuildCriteria
        /// and SetSearchResult.
        /// </summary>
        private class ResolveReferenceContext
        {
            private readonly Dictionary<Guid, List<AdmObjectReference>> referencedByGuidMap = new();
            private readonly Dictionary<Sid, List<AdmObjectReference>> referencedBySidMap = new();
            private readonly Dictionary<DN, List<AdmObjectReference>> referencedByDNMap = new();

            public ResolveReferenceContext(ICollection<AdmObjectReference> objectReferences)
            {
                foreach (AdmObjectReference objectReference in objectReferences)
                {
                    // References with a template, or already holding a search result, are left
                    // untouched.
                    if (!string.IsNullOrEmpty(objectReference.Template) || objectReference.SearchResult is not null)
                    {
                        continue;   // this object reference doesn't need to be resolved
                    }
                    // Exchange configuration references found in the cached configuration are
                    // settled here and never mapped; if not found they fall through to the generic
                    // lookup.
                    if (TryResolveAsExchangeConfigurationObject(objectReference))
                    {
                        continue;   // this object reference is really resolved
                    }
                    // Key priority is GUID, then SID, then DN: a reference goes into the first map
                    // whose value is non-empty and into no other. new Guid(string) throws
                    // FormatException on text it cannot parse.
                    string guidText = objectReference.ObjectGuid;
                    if (!string.IsNullOrEmpty(guidText))
                    {
                        Guid guid = new(guidText);
                        AddReferenceToMap(this.referencedByGuidMap, guid, objectReference);
                    }
                    else
                    {
                        string sidText = objectReference.ObjectSid;
                        if (!string.IsNullOrEmpty(sidText))
                        {
                            Sid sid = new(sidText);
                            // References to well-known security principals are neither mapped nor
                            // resolved, so their SearchResult stays null.
                            if (!WellKnownSecurityPrincipalInfo.IsWellKnown(sid))
                            {
                                AddReferenceToMap(this.referencedBySidMap, sid, objectReference);
                            }
                        }
                        else
                        {
                            string dnText = objectReference.ObjectDN;
                            // A reference with no GUID, SID or DN is left unresolved without
                            // error.
                            if (!string.IsNullOrEmpty(dnText))
                            {
                                DN dn = new(dnText);
                                AddReferenceToMap(this.referencedByDNMap, dn, objectReference);
                            }
                        }
                    }
                }
            }

            public Dictionary<Guid, List<AdmObjectReference>> ReferencedByGuidMap
            {
                get { return this.referencedByGuidMap; }
            }

            public Dictionary<Sid, List<AdmObjectReference>> ReferencedBySidMap
            {
                get { return this.referencedBySidMap; }
            }

            public Dictionary<DN, List<AdmObjectReference>> ReferencedByDnMap
            {
                get { return this.referencedByDNMap; }
            }

            /// <summary>
            /// Groups references by key, so several references to the same object share one lookup
            /// value and one directory match.
            /// </summary>
            private static void AddReferenceToMap<T>(Dictionary<T, List<AdmObjectReference>> map, T key, AdmObjectReference reference)
            {
                if (!map.TryGetValue(key, out List<AdmObjectReference>? list))
                {
                    list = new List<AdmObjectReference>();
                    map.Add(key, list);
                }
                list.Add(reference);
            }
            
            private static bool TryResolveAsExchangeConfigurationObject(AdmObjectReference objectReference)
            {
                // Only AdmExchangeConfigurationObjectReference instances take this route.
                if (objectReference is not AdmExchangeConfigurationObjectReference cfgReference)
                {
                    return false;
                }
                ExchangeConfiguration cfg = ExchangeConfigurationCache.Instance.ExchangeConfiguration;
                string objectGuid = cfgReference.ObjectGuid;
                // A present GUID decides the outcome alone: if no organization holds it, false is
                // returned without trying the DN, and the caller puts the reference into the GUID
                // map.
                if (!string.IsNullOrEmpty(objectGuid))
                {
                    Guid lookupGuid = new(objectGuid);
                    foreach (ExchangeOrganization org in cfg.Organizations)
                    {
                        // The first organization that contains the object wins; the reference
                        // takes the search result of a freshly built reference for that
                        // configuration object.
                        if (org.TryGetObject(lookupGuid, out ExchangeConfigurationObject? cfgObject))
                        {
                            cfgReference.SearchResult = cfgObject.BuildObjectReference().SearchResult;
                            return true;
                        }
                    }
                    return false;
                }
                string objectDN = cfgReference.ObjectDN;
                if (!string.IsNullOrEmpty(objectDN))
                {
                    DN lookupDN = new(objectDN);
                    foreach (ExchangeOrganization org in cfg.Organizations)
                    {
                        if (org.TryGetObject(lookupDN, out ExchangeConfigurationObject? cfgObject))
                        {
                            cfgReference.SearchResult = cfgObject.BuildObjectReference().SearchResult;
                            return true;
                        }
                    }
                    return false;
                }
                // With neither GUID nor DN set, the generic path only has the SID left to try.
                return false;
            }
        }
    }
}
