/*
 * Builds the converters that an on-premises Exchange operation uses to turn incoming names into
 * directory object references and to turn references back into the identifier strings the Exchange
 * API takes. The factory picks the server holding a replica of the Exchange organization's DN and
 * chooses between plain and External converters by the target recipient's type. Each converter's
 * ConvertAllToObjectReferences reads the names from the inherited GetUnresolvedNames and stores
 * what it resolves in the inherited ResolvingMap. The ConvertToApiSpecificObjectId overloads then
 * map each reference to a SID, DN, GUID or address string. The External variants rerun the base
 * resolution and then swap each result for the account named by its msExchMasterAccountSid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters
{
    /// <summary>
    /// Holds only two values fixed at construction, so one factory can serve many operations; each
    /// call builds a fresh converter bound to that operation's server.
    /// </summary>
    internal class OnPremiseAdmObjectReferenceConverterFactory : AdmObjectReferenceConverterFactory
    {
        /// <summary>
        /// Name format of the incoming object names; every ObjectReferenceConverter translates from
        /// this type to ObjectNameType.Guid.
        /// </summary>
        private readonly ObjectNameType objectReferenceOriginalType;
        /// <summary>
        /// Queried once per CreateObjectReferenceProvider call; the principal converters receive no
        /// credential and search with the process's own context.
        /// </summary>
        private readonly IExchangeOperationCredentialProvider credProvider;

        public OnPremiseAdmObjectReferenceConverterFactory(
            ObjectNameType objectReferenceOriginalType,
            IExchangeOperationCredentialProvider credProvider)
        {
            this.objectReferenceOriginalType = objectReferenceOriginalType;
            this.credProvider = credProvider;
        }

        public override IAdmObjectReferenceConverter
            CreateObjectReferenceProvider(TargetObjectExchangeOperation operation)
        {
            // The replica server of the organization DN is where name translation, forest searches
            // and the IsSameOrganization forest comparison all run.
            string server = AdsiHelper.GetObjectReplicaServerName(operation.ExchangeOrganization.DN);
            var credential = credProvider.GetCredential(operation);
            // For a linked mailbox master account the External converter is returned, which after
            // normal resolution replaces each reference with the object found through
            // msExchMasterAccountSid.
            if (operation.RecipientInfo.RecipientType == ExchangeRecipientType.LinkedMailboxMasterAccount)
            {
                return new ExternalObjectReferenceConverter(server, credential, objectReferenceOriginalType);
            }
            return new ObjectReferenceConverter(server, credential, objectReferenceOriginalType);
        }

        public override IAdmObjectReferenceConverter
            CreatePrincipalReferenceProvider(TargetObjectExchangeOperation operation)
        {
            // Same server choice as above, but no credential is fetched because the principal
            // converters take only the server.
            string server = AdsiHelper.GetObjectReplicaServerName(operation.ExchangeOrganization.DN);
            // Mirrors the object case: only linked mailbox master accounts get the External
            // variant.
            if (operation.RecipientInfo.RecipientType != ExchangeRecipientType.LinkedMailboxMasterAccount)
            {
                return new PrincipalReferenceConverter(server);
            }
            return new ExternalPrincipalReferenceConverter(server);
        }

        /// <summary>
        /// Resolves object names to GUID-based references. Names that look like legacyExchangeDN
        /// values are found by a forest search, and all others go through the name translator,
        /// first as one batch and then name by name if the batch fails.
        /// </summary>
        private class ObjectReferenceConverter : AdmObjectReferenceConverter
        {
            private readonly string server;
            private readonly ObjectNameType originalType;
            /// <summary>
            /// Created once in the constructor, so the batch call and every per-name retry share
            /// the same server and credential.
            /// </summary>
            private readonly ObjectNameTranslator objectNameTranslator;

            public ObjectReferenceConverter(
                string server, NetworkCredential credential, ObjectNameType originalType)
            {
                this.server = server;
                // Only the Server part of the resolved identifier is handed to the translator; the
                // raw server string is kept separately for searches and forest lookups.
                NtdsDirectoryIdentifier serverIdentifier =
                    DirectoryIdentifierPortResolver.Resolve(server);
                objectNameTranslator = new ObjectNameTranslator(serverIdentifier.Server, credential);
                this.originalType = originalType;
            }

            public override void ConvertAllToObjectReferences()
            {
                List<string> unresolvedNames = GetUnresolvedNames();
                // With nothing to resolve, no translator or search call is made at all.
                if (unresolvedNames.Count == 0)
                {
                    return;
                }
                List<string> legacyExchangeDNs = new List<string>();
                // Walks backwards so RemoveAt(i) only shifts items already visited. For [a, L1,
                // b], where L1 looks like a legacyExchangeDN, i=2 keeps b, i=1 moves L1 out, and
                // i=0 still finds a at index 0. The result is two disjoint lists, so each name
                // reaches exactly one resolver.
                for (int i = unresolvedNames.Count - 1; i >= 0; --i)
                {
                    string name = unresolvedNames[i];
                    if (IsLegacyExchangeDNLike(name))
                    {
                        legacyExchangeDNs.Add(name);
                        unresolvedNames.RemoveAt(i);
                    }
                }
                // Each resolver runs only for a non-empty list. The legacyExchangeDN search runs
                // first, and translator errors later cannot undo its entries.
                if (legacyExchangeDNs.Count > 0)
                {
                    ResolveLegacyExchangeDNs(legacyExchangeDNs);
                }
                if (unresolvedNames.Count > 0)
                {
                    ResolveCanonicalNames(unresolvedNames);
                }
            }

            public override string ConvertToApiSpecificObjectId(
                AdmObjectReference objectReference, ConversionType type)
            {
                // Organizational unit targets need a DN. An existing ObjectDN is returned
                // unescaped without touching the directory, and only otherwise is the object bound
                // to read its DN.
                if (type == ConversionType.ForOrganizationalUnit)
                {
                    if (!string.IsNullOrEmpty(objectReference.ObjectDN))
                    {
                        return AdmObjectReference.ExtractObjectDN(
                            objectReference, EscapeAttributeValueOptions.None);
                    }
                    // This bind may return null; in that case, and for every other conversion
                    // type, the base implementation decides the result.
                    IAdmObject obj = AdmObjectBinder.BindToObject(objectReference, null, false);
                    if (obj != null)
                    {
                        return obj.ObjectInfo.DN.ToString(EscapeAttributeValueOptions.None);
                    }
                }
                return base.ConvertToApiSpecificObjectId(objectReference, type);
            }

            /// <summary>
            /// Returns either an internal object's GUID string or an external SMTP address, and
            /// isExternalAddress tells the caller which. It is set to false first so that every
            /// return path leaves it defined.
            /// </summary>
            public override string ConvertObjectReferenceToForwardingAddressApiSpecificId(
                AdmObjectReference objectReference, out bool isExternalAddress)
            {
                isExternalAddress = false;
                if (objectReference == null)
                {
                    return null;
                }
                // An UnknownObjectId counts as an address only when it parses as a custom id of
                // type "ExternalSmtpAddress"; any other unknown id is converted the ordinary
                // mail-delegation way.
                if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
                {
                    AdmObjectReferenceCustomId objRefCustomId = new AdmObjectReferenceCustomId();
                    if (!AdmObjectReferenceCustomId.TryParse(objectReference.UnknownObjectId, out objRefCustomId) ||
                        objRefCustomId.IdType != "ExternalSmtpAddress")
                    {
                        return ConvertToApiSpecificObjectId(
                            objectReference, ConversionType.ForMailDelegation);
                    }
                    // The address is looked up first. A linked mailbox in this forest wins, then
                    // an on-premises object in this forest whose recipient type is not NONE, and
                    // either one is returned as its GUID string.
                    var findResult = FindObjectsByEmail(objRefCustomId.Id);
                    if (findResult != null)
                    {
                        if (findResult.OnPremisesLinkedMailbox != null &&
                            IsSameOrganization(findResult.OnPremisesLinkedMailbox))
                        {
                            return ConvertToApiSpecificObjectId(findResult.OnPremisesLinkedMailbox);
                        }
                        if (findResult.OnPremiseObj != null &&
                            IsSameOrganization(findResult.OnPremiseObj) &&
                            findResult.OnPremiseObj is Interop.Adsi.Exchange.IAdmExchangeMailOps2 mailOps2 &&
                            mailOps2.RecipientType != Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_NONE)
                        {
                            return ConvertToApiSpecificObjectId(findResult.OnPremiseObj);
                        }
                    }
                    // Reached both when nothing was found and when the found objects are in
                    // another forest or are not mail recipients; the raw address is then passed on
                    // as external.
                    isExternalAddress = true;
                    return objRefCustomId.Id;
                }
                // An object bound from a search result is treated as external when it sits in
                // another forest, lacks the mail interface, or is not a mail recipient. In that
                // case its email address is returned, but only when it has one.
                if (objectReference.SearchResult != null)
                {
                    var obj = AdmObjectBinder.BindToObject(objectReference.SearchResult);
                    if (!IsSameOrganization(obj) || !(obj is Interop.Adsi.Exchange.IAdmExchangeMailOps2 mailOps2) ||
                        mailOps2.RecipientType == Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_NONE)
                    {
                        string emailAddress = GetObjectEmailAddress(obj);
                        if (!string.IsNullOrEmpty(emailAddress))
                        {
                            isExternalAddress = true;
                            return emailAddress;
                        }
                    }
                }
                // Everything not settled above, including an external candidate without an email
                // address, falls to mail-delegation conversion.
                return ConvertToApiSpecificObjectId(objectReference, ConversionType.ForMailDelegation);
            }

            /// <summary>
            /// Compares the forest of the object's managed domain with the forest reported for this
            /// converter's server. The comparison is ordinal and ignores case, so "FOREST" and
            /// "forest" count as the same organization.
            /// </summary>
            private bool IsSameOrganization(IAdmObject obj)
            {
                var ntdsServerInfo = ServerInfoFactory.GetOnPremiseServerInfo(server);
                var managedDomain = ManagedDomainServices.GetManagedDomainFor(obj);
                return StringComparer.OrdinalIgnoreCase.Equals(managedDomain.ForestName, ntdsServerInfo.ForestName);
            }

            /// <summary>
            /// The "D" format gives 32 hex digits split 8-4-4-4-12 by hyphens, with no braces;
            /// InvariantCulture keeps the string the same on any locale.
            /// </summary>
            private static string ConvertToApiSpecificObjectId(IAdmObject obj)
            {
                return obj.ObjectInfo.ObjectGuid.ToString("D", CultureInfo.InvariantCulture);
            }

            private void ResolveLegacyExchangeDNs(List<string> originalNames)
            {
                // One criteria object matches the legacyExchangeDN attribute against every input
                // name, so a single forest search covers the whole list.
                var criteria = Directory.Criteria.Criteria.Create("legacyExchangeDN", originalNames, "*");
                var props = new[] { "legacyExchangeDN", "objectGuid" };
                foreach (var result in InterForestQueries.FindObjectsInForest(server, criteria,
                                                                             originalNames.Count == 1, props))
                {
                    // Results that lack either objectGuid or legacyExchangeDN are skipped, and
                    // their input names get no entry from this pass.
                    if (result.Properties.Contains("objectGuid"))
                    {
                        var objectGuid = new Guid((byte[])result.Properties["objectGuid"].Value);
                        if (result.Properties.Contains("legacyExchangeDN"))
                        {
                            var legacyDN = (string)result.Properties["legacyExchangeDN"].Value;
                            // The key is the legacyExchangeDN value read back from the directory,
                            // not the input string; the reference built from it carries only the
                            // GUID.
                            ResolvingMap[legacyDN] = AdmObjectReference.CreateFromGuid(objectGuid);
                        }
                    }
                }
            }

            private void ResolveCanonicalNames(List<string> originalNames)
            {
                try
                {
                    // One batch call translates all names from originalType to GUID strings, and
                    // the results pair with the inputs by position.
                    var canonicalNames = objectNameTranslator.Translate(originalNames.ToArray(), originalType,
                                                                        ObjectNameType.Guid);
                    // A length mismatch means the batch results cannot be paired with the inputs
                    // by index, so every name is retried one at a time. The loop below is then
                    // skipped, so the batch array is only indexed when its length matches.
                    if (canonicalNames.Length != originalNames.Count)
                    {
                        ResolveAllViaNameTranslatorSlowly(originalNames);
                        return;
                    }
                    // Index i of the results belongs to name i of the inputs, because the batch
                    // was built from originalNames.ToArray() in list order.
                    for (int i = 0; i < originalNames.Count; ++i)
                    {
                        Guid objectGuid = new Guid(canonicalNames[i]);
                        ResolvingMap[originalNames[i]] = AdmObjectReference.CreateFromGuid(objectGuid);
                    }
                }
                catch (COMException)
                {
                    // Any COM failure of the batch call, such as one unresolvable name, sends
                    // every name through the per-name path, so the others still resolve.
                    ResolveAllViaNameTranslatorSlowly(originalNames);
                }
            }

            /// <summary>
            /// Translates names one at a time so that a single failure costs only that name. A name
            /// whose translation throws a COMException gets no entry, and the loop moves on.
            /// </summary>
            private void ResolveAllViaNameTranslatorSlowly(IList<string> originalNames)
            {
                foreach (var originalName in originalNames)
                {
                    try
                    {
                        var canonicalName = objectNameTranslator.Translate(originalName, originalType,
                                                                           ObjectNameType.Guid);
                        Guid objectGuid = new Guid(canonicalName);
                        ResolvingMap[originalName] = AdmObjectReference.CreateFromGuid(objectGuid);
                    }
                    catch (COMException) { }
                }
            }
        }

        /// <summary>
        /// Resolves account names to SID-based references in stages: well-known or builtin names,
        /// names already written as SID strings, then names in domain\account form through two
        /// directory searches. Each search only fills keys already in ResolvingMap.
        /// </summary>
        private class PrincipalReferenceConverter : AdmObjectReferenceConverter
        {
            /// <summary>
            /// Static, so the table is built once and shared by every instance, including the
            /// External subclass.
            /// </summary>
            private static readonly Dictionary<string, Sid> otherWellKnownPrincipalMap = CreateOtherWellKnownPrincipalMap();
            private readonly string server;

            public PrincipalReferenceConverter(string server)
            {
                this.server = server;
            }

            public override void ConvertAllToObjectReferences()
            {
                List<string> unresolvedNames = GetUnresolvedNames();
                if (unresolvedNames.Count == 0)
                {
                    return;
                }
                List<string> originalNamesToResolve = new List<string>(unresolvedNames.Count);
                foreach (string name in unresolvedNames)
                {
                    Sid wellKnownSid;
                    // Well-known or builtin names come first, then names that already parse as a
                    // SID string; both resolve without any directory access.
                    if (IsWellKnownOrBuiltinAccount(name, out wellKnownSid))
                    {
                        ResolvingMap[name] = AdmObjectReference.CreateFromSid(wellKnownSid);
                    }
                    else if (Sid.TryParse(name, out wellKnownSid))
                    {
                        ResolvingMap[name] = AdmObjectReference.CreateFromSid(wellKnownSid);
                    }
                    else
                    {
                        originalNamesToResolve.Add(name);
                    }
                }
                // If every name was settled locally, no search is started.
                if (originalNamesToResolve.Count == 0)
                {
                    return;
                }
                // A COMException from the server search is ignored, so the second search still
                // gets its chance.
                try
                {
                    ResolveNt4NamesToSidsViaGC(originalNamesToResolve);
                }
                catch (COMException) { }
                // Keeps only names whose map entry exists but is still null. Names with no map
                // entry are dropped because the searcher can only overwrite existing keys, and
                // names given a reference by the first search are finished. The loop runs
                // backwards so RemoveAt is safe.
                for (int i = originalNamesToResolve.Count - 1; i >= 0; --i)
                {
                    string name = originalNamesToResolve[i];
                    AdmObjectReference objRef;
                    if (!ResolvingMap.TryGetValue(name, out objRef))
                    {
                        originalNamesToResolve.RemoveAt(i);
                    }
                    else if (objRef != null)
                    {
                        originalNamesToResolve.RemoveAt(i);
                    }
                }
                if (originalNamesToResolve.Count == 0)
                {
                    return;
                }
                // The second search runs only for names the first one left null. It searches from
                // the backend server's RootDSE with virtualRoot set.
                ResolveNt4NamesToSidsViaVirtualRootSearch(originalNamesToResolve);
            }

            public override string ConvertToApiSpecificObjectId(
                AdmObjectReference objectReference, ConversionType type)
            {
                if (objectReference == null)
                {
                    return null;
                }
                // Calendar permissions use names of their own: the World SID becomes "Anonymous"
                // and the This Organization SID becomes "Default".
                if (type == ConversionType.ForCalendarPermissions)
                {
                    if (!string.IsNullOrEmpty(objectReference.ObjectSid))
                    {
                        Sid sid = new Sid(objectReference.ObjectSid);
                        if (sid.IsWellKnown(System.Security.Principal.WellKnownSidType.WorldSid))
                        {
                            return "Anonymous";
                        }
                        if (sid.IsWellKnown(System.Security.Principal.WellKnownSidType.ThisOrganizationSid))
                        {
                            return "Default";
                        }
                    }
                    // For a real object with a DN, the method calls itself on a reference built
                    // only from that DN, with ConversionType.General. The result therefore comes
                    // from the general order below.
                    if (objectReference.IsRealObject)
                    {
                        string dn = AdmObjectReference.ExtractObjectDN(objectReference);
                        if (!string.IsNullOrEmpty(dn))
                        {
                            return ConvertToApiSpecificObjectId(
                                AdmObjectReference.CreateFromDN(dn), ConversionType.General);
                        }
                    }
                }
                // General order of preference: SID string, UnknownObjectId, objectSid from a
                // search result, DN-type search result path, unescaped ObjectDN, GUID string, and
                // finally null.
                if (!string.IsNullOrEmpty(objectReference.ObjectSid))
                {
                    return objectReference.ObjectSid;
                }
                if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
                {
                    return objectReference.UnknownObjectId;
                }
                if (objectReference.SearchResult != null)
                {
                    if (objectReference.SearchResult.Properties.Contains("objectSid"))
                    {
                        // The objectSid value is raw binary; it is decoded from offset 0 and
                        // returned as a SID string.
                        return new Sid((byte[])objectReference.SearchResult.Properties["objectSid"].Value,
                                       0).ToString();
                    }
                    if (objectReference.SearchResult.AdsPath.PathType ==
                        AdsPathType.DN)
                    {
                        return objectReference.SearchResult.AdsPath.DN;
                    }
                }
                if (!string.IsNullOrEmpty(objectReference.ObjectDN))
                {
                    return AdmObjectReference.ExtractObjectDN(
                        objectReference, EscapeAttributeValueOptions.None);
                }
                if (!string.IsNullOrEmpty(objectReference.ObjectGuid))
                {
                    return objectReference.ObjectGuid;
                }
                return null;
            }

            public override string ConvertObjectReferenceToForwardingAddressApiSpecificId(
                AdmObjectReference objectReference, out bool isExternalAddress)
            {
                // Principals cannot be forwarding targets, so this converter rejects the call
                // outright.
                throw new NotSupportedException();
            }

            /// <summary>
            /// Protected so the external subclass can skip well-known names, which have no master
            /// account. The shared resolver is tried first and the local table second.
            /// </summary>
            protected static bool IsWellKnownOrBuiltinAccount(string name, out Sid sid)
            {
                if (AccountNameResolver.IsWellKnownOrBuiltinAccount(name, out sid))
                {
                    return true;
                }
                if (otherWellKnownPrincipalMap.TryGetValue(name, out sid))
                {
                    return true;
                }
                return false;
            }

            private void ResolveNt4NamesToSidsViaGC(List<string> originalNamesToResolve)
            {
                // Targets the converter's server at port 3268 with no base DN. virtualRoot is
                // false, unlike the RootDSE pass.
                AdsPath path = new AdsPath(
                    server + ":" + 3268.ToString(CultureInfo.InvariantCulture), null);
                ResolveNt4NamesToSidsViaSearcher(originalNamesToResolve, path, false);
            }

            private void ResolveNt4NamesToSidsViaVirtualRootSearch(
                List<string> originalNamesToResolve)
            {
                // The fallback search starts at the backend server's RootDSE with virtualRoot set,
                // so it does not depend on the Exchange server at all.
                AdsPath path = new AdsPath(BackendInfo.Instance.Server, "RootDSE");
                ResolveNt4NamesToSidsViaSearcher(originalNamesToResolve, path, true);
            }

            private void ResolveNt4NamesToSidsViaSearcher(
                List<string> originalNames, AdsPath baseObjectPath, bool virtualRoot)
            {
                List<string> nt5Names = new List<string>(originalNames.Count);
                foreach (string originalName in originalNames)
                {
                    int backslashPos = originalName.IndexOf('\\');
                    if (backslashPos >= 0)
                    {
                        string nt5Name = originalName.Substring(backslashPos + 1);
                        if (!string.IsNullOrEmpty(nt5Name))
                        {
                            nt5Names.Add(nt5Name);
                        }
                    }
                }
                // Without any domain\account names there is nothing to search for, and the map
                // stays as it is.
                if (nt5Names.Count == 0)
                {
                    return;
                }
                // Pre-fills DNS-to-NetBIOS names, ignoring case, from every operating on-premises
                // managed domain. Lookups for those domains then need no domain controller call.
                var cachedNetbiosNameByFqdn = new Dictionary<string, string>(
                    StringComparer.OrdinalIgnoreCase);
                foreach (var mdr in ManagedDomainServices.AllManagedDomains)
                {
                    if (mdr.Status.IsOperating && mdr.DirectoryType == DirectoryType.OnPremise)
                    {
                        OnPremiseManagedDomain ldapMdr = (OnPremiseManagedDomain)mdr;
                        cachedNetbiosNameByFqdn.Add(mdr.Name, ldapMdr.NetbiosName);
                    }
                }
                // Loads only objectSid and sAMAccountName, with result caching turned off. The
                // criteria match sAMAccountName against every short name at once, so accounts of
                // the same name from any domain can come back.
                var searcher = Search.DirectorySearcherBuilder.Default(baseObjectPath)
                                                              .VirtualRoot(virtualRoot)
                                                              .DoNotCacheResults()
                                                              .AddPropertiesToLoad("objectSid", "sAMAccountName")
                                                              .Criteria(Directory.Criteria.Criteria.Create(
                                                                            "sAMAccountName", nt5Names, "*"))
                                                              .Build();
                foreach (AdmSearchResult result in searcher)
                {
                    // Results without objectSid or sAMAccountName are skipped.
                    if (result.Properties.Contains("objectSid"))
                    {
                        Sid sid = new Sid((byte[])result.Properties["objectSid"].Value, 0);
                        if (result.Properties.Contains("sAMAccountName"))
                        {
                            string nt5Name = (string)result.Properties["sAMAccountName"].Value;
                            // The domain is taken from the result's path. Its NetBIOS name comes
                            // from the cache or from a domain controller lookup that asks for the
                            // flat name, and the lookup result is cached for the rest of the loop.
                            string baseDomainDnsName = AdsiHelper.GetObjectDomain(result.AdsPath);
                            string baseDomainNetbiosName;
                            if (!cachedNetbiosNameByFqdn.TryGetValue(baseDomainDnsName,
                                out baseDomainNetbiosName))
                            {
                                try
                                {
                                    baseDomainNetbiosName = SafeNativeMethods.GetDomainControllerInfo(
                                        null, baseDomainDnsName, null,
                                        LookupDCFlags.DirectoryServiceRequired | LookupDCFlags.ReturnFlatName)
                                                                       .DomainName;
                                    cachedNetbiosNameByFqdn.Add(
                                        baseDomainDnsName, baseDomainNetbiosName);
                                }
                                catch (Exception)
                                {
                                    // If the NetBIOS name cannot be found, that one result is
                                    // skipped and the search goes on.
                                    continue;
                                }
                            }
                            string nt4Name = PrincipalCracker.ToNetbiosName(nt5Name, baseDomainNetbiosName);
                            if (ResolvingMap.ContainsKey(nt4Name))
                            {
                                ResolvingMap[nt4Name] = AdmObjectReference.CreateFromSid(sid);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Fixed name-to-SID table consulted after AccountNameResolver, with keys compared by
            /// invariant culture and ignoring case.
            /// </summary>
            private static Dictionary<string, Sid> CreateOtherWellKnownPrincipalMap()
            {
                return new Dictionary<string, Sid>(StringComparer.InvariantCultureIgnoreCase)
                    {
                        {"Jeder", new Sid("S-1-1-0")},
                        {"ERSTELLER-BESITZER", new Sid("S-1-3-0")},
                        {"ERSTELLERGRUPPE", new Sid("S-1-3-1")},
                        {"NT-AUTORITÄT\\SELBST", new Sid("S-1-5-10")},
                        {"NT-AUTORITÄT\\Authentifizierte Benutzer", new Sid("S-1-5-11")},
                        {"NT-AUTORITÄT\\NETZWERK", new Sid("S-1-5-2")},
                        {"NT-AUTORITÄT\\BATCH", new Sid("S-1-5-3")},
                        {"NT-AUTORITÄT\\INTERAKTIV", new Sid("S-1-5-4")},
                        {"NT-AUTORITÄT\\DIENST", new Sid("S-1-5-6")},
                        {"NT-AUTORITÄT\\ANONYMOUS-ANMELDUNG", new Sid("S-1-5-7")},
                        {"NT-AUTORITÄT\\DIALUP", new Sid("S-1-5-1")},
                        {"NT-AUTORITÄT\\PROXY", new Sid("S-1-5-8")},
                        {"NT-AUTORITÄT\\DOMÄNENCONTROLLER DER ORGANISATION", new Sid("S-1-5-9")},
                        {"NT-AUTORITÄT\\EINGESCHRÄNKTER ZUGRIFF", new Sid("S-1-5-12")},
                        {"NT-AUTORITÄT\\SYSTEM", new Sid("S-1-5-18")},
                        {"NT-AUTORITÄT\\TERMINALSERVERBENUTZER", new Sid("S-1-5-13")},
                        {"NT-AUTORITÄT\\Lokaler Dienst", new Sid("S-1-5-19")},
                        {"NT-AUTORITÄT\\Netzwerkdienst", new Sid("S-1-5-20")},
                        {"NT-AUTORITÄT\\Diese Organisation", new Sid("S-1-5-15")},
                        {"NT-AUTORITÄT\\Andere Organisation", new Sid("S-1-5-1000")},
                        {"NT-AUTORITÄT\\INTERAKTIVE REMOTEANMELDUNG", new Sid("S-1-5-14")},
                        {"NT-AUTORITÄT\\NTLM-Authentifizierung", new Sid("S-1-5-64-10")},
                        {"NT-AUTORITÄT\\Digestauthentifizierung", new Sid("S-1-5-64-21")},
                        {"NT-AUTORITÄT\\SChannel-Authentifizierung", new Sid("S-1-5-64-14")},
                        {"NT-AUTORITÄT\\IUSR", new Sid("S-1-5-17")},
                        {"EIGENTÜMERRECHTE", new Sid("S-1-3-4")},
                        {"KONSOLENANMELDUNG", new Sid("S-1-2-1")},
                        {"Von der Authentifizierungsstelle bestätigte ID", new Sid("S-1-18-1")},
                        {"Vom Dienst bestätigte ID", new Sid("S-1-18-2")},
                        {"Vertrauensidentität des Schlüssels", new Sid("S-1-18-4")},
                        {"Mehrstufige Authentifizierung für Schlüsseleigenschaft", new Sid("S-1-18-5")},
                        {"Nachweis der Schlüsseleigenschaft", new Sid("S-1-18-6")},
                        {"Neue Identität für öffentlichen Schlüssel", new Sid("S-1-18-3")},
                    };
            }
        }

        /// <summary>
        /// Used for linked mailbox master accounts. Each reference the base resolves is replaced by
        /// a GUID reference to the object named by the resolved object's msExchMasterAccountSid.
        /// </summary>
        private class ExternalObjectReferenceConverter : ObjectReferenceConverter
        {
            /// <summary>
            /// Records the names already replaced, so a later call does not replace a master
            /// reference again with that object's own master.
            /// </summary>
            private readonly HashSet<string> convertedReferences;

            public ExternalObjectReferenceConverter(
                string server, NetworkCredential credential, ObjectNameType originalType)
                : base(server, credential, originalType)
            {
                convertedReferences = new HashSet<string>();
            }

            public override void ConvertAllToObjectReferences()
            {
                // The base runs first and fills the map with GUID references, which the loop below
                // then binds.
                base.ConvertAllToObjectReferences();
                List<KeyValuePair<string, AdmObjectReference>> objectReferencesToReplace =
                    new
                    List<KeyValuePair<string, AdmObjectReference>>();
                // Replacements are collected in a list and written after the loop, because
                // assigning to a Dictionary while enumerating it makes the enumerator throw.
                foreach (KeyValuePair<string, AdmObjectReference> resolveInfo in ResolvingMap)
                {
                    string originalName = resolveInfo.Key;
                    if (convertedReferences.Contains(originalName))
                    {
                        continue;
                    }
                    IAdmObject obj = AdmObjectBinder.BindToObject(resolveInfo.Value);
                    // Any failure inside this block, such as a missing msExchMasterAccountSid or a
                    // master that cannot be bound, leaves the base reference for that name in
                    // place.
                    try
                    {
                        byte[] sidBytes = (byte[])obj.Get("msExchMasterAccountSid");
                        IAdmObject masterObj = AdmObjectBinder.BindToObject(
                            AdmObjectReference.CreateFromSid(new Sid((byte[])(sidBytes), 0)));
                        AdmObjectReference masterObjRef =
                            AdmObjectReference.CreateFromGuid(new Guid((byte[])masterObj.Get("objectGuid")));
                        objectReferencesToReplace.Add(
                            new KeyValuePair<string, AdmObjectReference>(originalName,
                                                                         masterObjRef));
                    }
                    catch (Exception)
                    {
                    }
                }
                foreach (var newReferenceInfo in objectReferencesToReplace)
                {
                    ResolvingMap[newReferenceInfo.Key] = newReferenceInfo.Value;
                    convertedReferences.Add(newReferenceInfo.Key);
                }
            }

            /// <summary>
            /// For a master-account recipient, returns its linked mailbox, as a DN for mail
            /// delegation and as a SID string otherwise. Under mail delegation, an object whose
            /// recipient type is NONE raises an error naming the object; everything else goes to
            /// the base.
            /// </summary>
            public override string ConvertToApiSpecificObjectId(
                AdmObjectReference objectReference, ConversionType type)
            {
                if (objectReference == null)
                {
                    return null;
                }
                // References carrying an UnknownObjectId go straight to the base, with no binding.
                if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
                {
                    return base.ConvertToApiSpecificObjectId(objectReference, type);
                }
                IAdmObject obj = AdmObjectBinder.BindToObject(objectReference);
                if (obj is Interop.Adsi.Exchange.IAdmExchangeMailOps2 mailOps2)
                {
                    if (mailOps2.RecipientLocation == Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_MASTERACCOUNT)
                    {
                        var mailMaster = AdmExchangeHelper.SearchLinkedMailbox(obj, "objectSid");
                        if (type == ConversionType.ForMailDelegation)
                        {
                            return mailMaster.AdsPath.DN;
                        }
                        return new Sid(
                            (byte[])mailMaster.Properties["objectSid"].Value,
                            0).ToString();
                    }
                    if (type == ConversionType.ForMailDelegation &&
                        mailOps2.RecipientType == Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_NONE)
                    {
                        // Uses the object's display path so the error names the account in the
                        // message.
                        string objName = DisplayNameBuilder.GetNameWithPath(
                            obj.ObjectInfo.DN, Utils.ServiceContext.Instance);
                        throw new DirectoryComException(
                            string.Format(CultureInfo.CurrentCulture,
                                          AdsiStrings.ErrorUserNotMailEnabledAccountOrNotExist,
                                          objName),
                            Interop.ComHresult.FromWin32(8245),
                            null);
                    }
                }
                return base.ConvertToApiSpecificObjectId(objectReference, type);
            }
        }

        /// <summary>
        /// Principal counterpart of the external object converter. Each resolved reference is
        /// replaced by a SID reference built from the object's msExchMasterAccountSid, and the
        /// master is not bound.
        /// </summary>
        private class ExternalPrincipalReferenceConverter : PrincipalReferenceConverter
        {
            private readonly HashSet<string> convertedReferences;

            public ExternalPrincipalReferenceConverter(string server)
                : base(server)
            {
                convertedReferences = new HashSet<string>();
            }

            public override void ConvertAllToObjectReferences()
            {
                base.ConvertAllToObjectReferences();
                List<KeyValuePair<string, AdmObjectReference>> replacementMap =
                    new List<KeyValuePair<string, AdmObjectReference>>();
                foreach (var item in ResolvingMap)
                {
                    string originalName = item.Key;
                    if (convertedReferences.Contains(originalName))
                    {
                        continue;
                    }
                    Sid wellKnownSid;
                    // Well-known names and null references, which the base left unresolved, are
                    // left as they are.
                    if (IsWellKnownOrBuiltinAccount(originalName, out wellKnownSid))
                    {
                        continue;
                    }
                    AdmObjectReference objectReference = item.Value;
                    if (objectReference == null)
                    {
                        continue;
                    }
                    IAdmObject obj = AdmObjectBinder.BindToObject(objectReference);
                    try
                    {
                        // Unlike the object variant, the master is not bound here: the SID bytes
                        // alone become the new reference.
                        byte[] sidBytes = (byte[])obj.Get("msExchMasterAccountSid");
                        AdmObjectReference masterReference =
                            AdmObjectReference.CreateFromSid(new Sid(sidBytes, 0));
                        replacementMap.Add(
                            new KeyValuePair<string, AdmObjectReference>(
                                originalName, masterReference));
                    }
                    catch (Exception)
                    {
                    }
                }
                foreach (var newReferenceInfo in replacementMap)
                {
                    ResolvingMap[newReferenceInfo.Key] = newReferenceInfo.Value;
                    convertedReferences.Add(newReferenceInfo.Key);
                }
            }

            public override string ConvertToApiSpecificObjectId(
                AdmObjectReference objectReference, ConversionType type)
            {
                if (objectReference == null)
                {
                    return null;
                }
                // Well-known SIDs are settled here, without binding. For calendar permissions,
                // World becomes "Anonymous", This Organization becomes "Default" and Self stays a
                // SID string. For every other type, any well-known SID is returned unchanged.
                if (!string.IsNullOrEmpty(objectReference.ObjectSid))
                {
                    var sid = new Sid(objectReference.ObjectSid);
                    if (type == ConversionType.ForCalendarPermissions)
                    {
                        if (sid.IsWellKnown(System.Security.Principal.WellKnownSidType.WorldSid))
                        {
                            return "Anonymous";
                        }
                        if (sid.IsWellKnown(System.Security.Principal.WellKnownSidType.ThisOrganizationSid))
                        {
                            return "Default";
                        }
                        if (sid.IsWellKnown(System.Security.Principal.WellKnownSidType.SelfSid))
                        {
                            return objectReference.ObjectSid;
                        }
                    }
                    else
                    {
                        if (Daldalio.Adaxes.Utils.WellKnownSecurityPrincipalInfo.IsWellKnown(sid))
                        {
                            return objectReference.ObjectSid;
                        }
                    }
                }
                // References that are not real objects skip binding and go to the base.
                if (!objectReference.IsRealObject)
                {
                    return base.ConvertToApiSpecificObjectId(objectReference, type);
                }
                IAdmObject obj;
                try
                {
                    // The bind error with Win32 code 8240 is treated as no object, so the base
                    // converts the reference instead. Other bind errors propagate to the caller.
                    obj = AdmObjectBinder.BindToObject(objectReference);
                }
                catch (COMException e) when (e.HResult == Interop.ComHresult.FromWin32(8240))
                {
                    obj = null;
                }
                // For a master account, the linked mailbox is returned as a DN for calendar
                // permissions and as a SID string otherwise. This is the opposite choice from the
                // object variant, which returns a DN for mail delegation.
                if (obj is Interop.Adsi.Exchange.IAdmExchangeMailOps2 mailOps2 &&
                    mailOps2.RecipientLocation == Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_MASTERACCOUNT)
                {
                    var mailMaster = AdmExchangeHelper.SearchLinkedMailbox(obj, "objectSid");
                    if (type == ConversionType.ForCalendarPermissions)
                    {
                        return mailMaster.AdsPath.DN;
                    }
                    return new Sid((byte[])mailMaster.Properties["objectSid"].Value, 0).ToString();
                }
                return base.ConvertToApiSpecificObjectId(objectReference, type);
            }
        }
    }
}
