/*
 * Builds converters that map identifiers used by an on-premises Exchange organization to
 * AdmObjectReference instances and back. Both factory methods ask DirectoryObjectInfo for the
 * replica server of the organization's DN and bind the new converter to that server. The object
 * converter translates names of the configured type to GUIDs with ObjectNameTranslator, in one
 * batch first and then name by name. The principal converter resolves well-known accounts to SIDs
 * locally. It resolves other names by sAMAccountName, first through the global catalog and then
 * through a RootDSE virtual-root search on the backend server. Callers add IDs, call
 * ConvertAllToObjectReferences, then read results; entries still mapped to null stay unresolved.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;
	using System.Collections.Generic;
	using System.Net;
	using System.Runtime.InteropServices;
	using System.Text;

	using Daldalio.Adaxes.AccessControl;
	using Daldalio.Adaxes.Adsi.Directory;
	using Daldalio.Adaxes.Adsi.Exchange.Configuration;
	using Daldalio.Adaxes.Adsi.Search;
	using Daldalio.Adaxes.Backend;
	using Daldalio.Adaxes.Directory.Configuration;
	using Daldalio.Adaxes.Interop;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Ldap;
	using Daldalio.Adaxes.Utils;

	//*******************************************************************
    // OnPremiseAdmObjectReferenceConverterFactory
    //*******************************************************************

    internal class OnPremiseAdmObjectReferenceConverterFactory : AdmObjectReferenceConverterFactory
    {
        /// <summary>
        /// Source name format for every ObjectReferenceConverter this factory creates; the
        /// principal converter ignores it.
        /// </summary>
        private ObjectNameType objectReferenceOriginalType;

        #region Constructors

        public OnPremiseAdmObjectReferenceConverterFactory(ObjectNameType objectReferenceOriginalType)
        {
            this.objectReferenceOriginalType = objectReferenceOriginalType;
        }
        #endregion

        #region IAdmObjectReferenceConverterFactory

        public override IAdmObjectReferenceConverter CreateObjectReferenceProvider(ExchangeOrganization organization,
                                                                                   NetworkCredential credential)
        {
            // The credential goes only to the object converter, where ObjectNameTranslator uses it
            // together with this server.
            string domainController = DirectoryObjectInfo.GetObjectReplicaServerName(organization.DN);
            return new ObjectReferenceConverter(domainController, credential, objectReferenceOriginalType);
        }

        public override IAdmObjectReferenceConverter CreatePrincipalReferenceProvider(ExchangeOrganization organization,
                                                                                      NetworkCredential credential)
        {
            string domainController = DirectoryObjectInfo.GetObjectReplicaServerName(organization.DN);
            // Only the server is kept; the principal searches run through DirectorySearcher
            // without the supplied credential.
            return new PrincipalReferenceConverter(domainController);
        }
        #endregion

        //*******************************************************************
        // ObjectReferenceConverter
        //*******************************************************************

        private class ObjectReferenceConverter : AdmObjectReferenceConverter
        {
            private ObjectNameType originalType;
            private ObjectNameTranslator objectNameTranslator;

            #region Constructors

            public ObjectReferenceConverter(string server, NetworkCredential credential,
                                             ObjectNameType originalType)
            {
                // One translator per converter, shared by the batch call and the per-name
                // fallback.
                this.objectNameTranslator = new ObjectNameTranslator(server, credential);
                this.originalType = originalType;
            }
            #endregion

            #region AdmObjectReferenceConverter

            public override void ConvertAllToObjectReferences()
            {
                // Only keys still mapped to null are taken, so a second call retries just the
                // names that failed before.
                List<string> originalNames = GetUnresolvedNames();
                if (originalNames.Count == 0)
                {
                    return;
                }
                try
                {
                    // Results are paired with inputs purely by index, which holds only when both
                    // arrays have the same length.
                    string[] convertedIds = objectNameTranslator.Translate(originalNames.ToArray(), originalType, ObjectNameType.Guid);
                    if (convertedIds.Length != originalNames.Count)
                    {
                        // NameTranslator resolves each name for just one entry even if multiple entries with the same name exist.
                        // However, it does not fail, rather returns the state, ID, and type of each resolved name.
                        // Therefore, we need to use another method in this situation.
                        ResolveAllViaNameTranslatorSlowly(originalNames);
                        // Nothing from the mismatched batch is stored; every name is translated
                        // again on its own.
                        return;
                    }

                    // For example, inputs [a, b] with results [g1, g2] map a to g1 and b to g2.
                    for (int i = 0; i < originalNames.Count; i++)
                    {
                        // The translated string is parsed as a GUID, and the reference carries
                        // only that GUID.
                        Guid convertedObjectGuid = new Guid(convertedIds[i]);
                        ResolvingMap[originalNames[i]] = AdmObjectReference.CreateFromGuid(convertedObjectGuid);
                    }
                }
                catch (COMException cex)
                {
                    // A COM failure of the batch call for any name retries all names one at a
                    // time, so one bad name does not block the others.
                    ResolveAllViaNameTranslatorSlowly(originalNames);
                }
            }

            /// <summary>
            /// Each name is translated separately; a name that fails keeps its null entry and stays
            /// unresolved.
            /// </summary>
            private void ResolveAllViaNameTranslatorSlowly(
                IList<string> originalNames)
            {
                foreach (string originalName in originalNames)
                {
                    try
                    {
                        string convertedId = objectNameTranslator.Translate(originalName, originalType, ObjectNameType.Guid);
                        Guid convertedObjectGuid = new Guid(convertedId);
                        ResolvingMap[originalName] = AdmObjectReference.CreateFromGuid(convertedObjectGuid);
                    }
                    catch (COMException cex)
                    {
                        // Ok, this one is going to pop up from time to time.

                        // NameTranslator does not guarantee that a successful translation will be returned with any input name.
                        // Some names may not be resolved. This is perfectly normal.
                    }
                }
            }
            #endregion
        }

        //*******************************************************************
        // PrincipalReferenceConverter
        //*******************************************************************

        private class PrincipalReferenceConverter : AdmObjectReferenceConverter
        {

            /// <summary>
            /// Domain controller used to build the global catalog path for the first search pass.
            /// </summary>
            string server;

            #region Constructors

            public PrincipalReferenceConverter(string server)
            {
                this.server = server;
            }
            #endregion

            #region AdmObjectReferenceProvider
            public override void ConvertAllToObjectReferences()
            {
                List<string> originalNames = GetUnresolvedNames();
                if (originalNames.Count == 0)
                {
                    return;
                }

                // Collects names that are not well-known or builtin accounts; these need a
                // directory search.
                List<string> nt4Names = new List<string>(originalNames.Count);
                foreach (string originalName in originalNames)
                {
                    Sid wellKnownSid;
                    // Well-known and builtin accounts get their SID without any directory query.
                    if (AccountNameResolver.IsWellKnownOrBuiltinAccount(originalName, out wellKnownSid))
                    {
                        ResolvingMap[originalName] = AdmObjectReference.CreateFromSid(wellKnownSid);
                    }
                    else
                    {
                        nt4Names.Add(originalName);
                    }
                }
                // When every name was a well-known account, no search is made.
                if (nt4Names.Count == 0)
                {
                    return;
                }

                try
                {
                    // A COM failure of the global catalog search is swallowed, so the RootDSE pass
                    // below still runs for every name.
                    ResolveNT4NamesToSidsViaGC(nt4Names);
                }
                catch (COMException cex)
                {
                    // Ok, this will pop up from time to time.
                    // We'll try to resolve through the local RootDSE instead
                }

                // Walks backwards so RemoveAt does not shift entries not yet visited. Example: [A,
                // B, C] with only B resolved removes B and leaves [A, C] for the next pass.
                for (int i = nt4Names.Count - 1; i >= 0; i--)
                {
                    string originalName = nt4Names[i];
                    AdmObjectReference principalReference;
                    if (!ResolvingMap.TryGetValue(originalName, out principalReference))
                    {
                        // This name is not in the resolving map
                        nt4Names.RemoveAt(i);
                    }
                    else if (principalReference != null)
                    {
                        // We have already resolved this NT4 name - nothing to do
                        nt4Names.RemoveAt(i);
                    }
                }
                if (nt4Names.Count == 0)
                {
                    return;
                }

                // Second pass, only for names the global catalog search left unresolved.
                ResolveNT4NamesToSidsViaVirtualRootSearch(nt4Names);
            }

            /// <summary>
            /// Unlike the base order, which prefers a DN, this order tries a SID first, then the
            /// search result's objectSid, then a DN, GUID or unknown ID.
            /// </summary>
            public override string ConvertToApiSpecificObjectId(AdmObjectReference objectReference)
            {
                if (objectReference == null)
                {
                    return null;
                }

                // Exchange operations generally require identification of a principal via SID, including ownership changes.
                // However, a recipient is referenced via GUID in the OnBehalfOf* parameters (i.e. if any Delegate rights are granted).
                // GUID and SID are handled identically when strings are passed in instead, so SIDs are converted as strings.

                if (!string.IsNullOrEmpty(objectReference.ObjectSid))
                {
                    return objectReference.ObjectSid;
                }
                if (objectReference.SearchResult != null)
                {
                    if (objectReference.SearchResult.Properties.Contains("objectSid"))
                    {
                        // If the search result is provided, convert through its objectSid
                        byte[] sidBuffer = (byte[])objectReference.SearchResult.Properties["objectSid"].Value;
                        // The binary objectSid attribute is read from offset 0 and returned in its
                        // string form.
                        Sid objectSid = new Sid(sidBuffer, 0);
                        return objectSid.ToString();
                    }
                    if (objectReference.SearchResult.AdsPath.PathType == AdsPathType.DN)
                    {
                        // If a DN is provided, use it for direct resolution
                        return objectReference.SearchResult.AdsPath.DN;
                    }
                }
                if (!string.IsNullOrEmpty(objectReference.ObjectDN))
                {
                    return objectReference.ObjectDN;
                }
                if (!string.IsNullOrEmpty(objectReference.ObjectGuid))
                {
                    return objectReference.ObjectGuid;
                }
                if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
                {
                    return objectReference.UnknownObjectId;
                }

                // Returned when the reference carries no usable identification at all.
                return null;
            }
            #endregion

            private void ResolveNT4NamesToSidsViaGC(List<string> originalNamesToResolve)
            {
                // Port 3268 is the global catalog port, so one search covers every domain in the
                // forest.
                AdsPath gcPath = new AdsPath(server + ":" + 3268, null);
                ResolveNT4NamesToSidsViaSearcher(originalNamesToResolve, gcPath, false);
            }

            private void ResolveNT4NamesToSidsViaVirtualRootSearch(List<string> originalNamesToResolve)
            {
                // The RootDSE on the backend server is used as base with VirtualRoot set, as a
                // second route for names the global catalog missed.
                AdsPath rootDsePath = new AdsPath(BackendInfo.Current.Server, "RootDSE");
                ResolveNT4NamesToSidsViaSearcher(originalNamesToResolve, rootDsePath, true);
            }

            private void ResolveNT4NamesToSidsViaSearcher(List<string> originalNamesToResolve, AdsPath baseObjectPath, bool virtualRoot)
            {
                StringBuilder filterBuilder = new StringBuilder();
                // Records whether at least one clause was added, so an empty OR filter is never
                // searched.
                bool isFilterBuilt = false;

                filterBuilder.Append("(|");
                foreach (string originalName in originalNamesToResolve)
                {
                    PrincipalCracker principalCracker;
                    try
                    {
                        // Only the Username part goes into the filter. The domain is matched
                        // later, by rebuilding the name from each result's own domain.
                        principalCracker = new PrincipalCracker(originalName);
                        filterBuilder.Append(FilterBuilder.Create("sAMAccountName", principalCracker.Username));
                        isFilterBuilt = true;
                    }
                    catch (FormatException fex)
                    {
                        // We have mistakenly considered this name NT4
                    }
                }
                filterBuilder.Append(")");

                if (!isFilterBuilt)
                {
                    // No valid name
                    return;
                }

                // Case-insensitive cache from domain name to NetBIOS name. It is seeded with
                // operating managed domains and extended with names found by the domain controller
                // lookup below.
                Dictionary<string, string> domainNameToNetbiosNameMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (ManagedDomain mngDmn in ManagedDomainServices.RegisteredDomains)
                {
                    if (mngDmn.Status == ManagedDomainStatus.Operating)
                    {
                        domainNameToNetbiosNameMap.Add(mngDmn.Name, mngDmn.NetbiosName);
                    }
                }
                DirectorySearcher searcher = new DirectorySearcher(null, false);
                searcher.SearchParameters.BaseObjectPath = baseObjectPath;
                searcher.SearchParameters.CacheResults = false;
                searcher.SearchParameters.Filter = filterBuilder.ToString();
                // A page size makes the search paged instead of bounded by a single server
                // response limit.
                searcher.SearchParameters.PageSize = 500;
                searcher.SearchParameters.PropertiesToLoad.AddRange(new string[]
                    {
                        "objectSid",
                        "sAMAccountName"
                    });
                // Referrals are not followed, so only the base server's view of the directory is
                // searched.
                searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
                searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
                searcher.SearchParameters.VirtualRoot = virtualRoot;

                foreach (AdmSearchResult result in searcher)
                {
                    // Results lacking objectSid or sAMAccountName cannot be matched or resolved
                    // and are skipped.
                    if (!result.Properties.Contains("objectSid"))
                    {
                        continue;
                    }
                    byte[] sidBuffer = (byte[])result.Properties["objectSid"].Value;
                    Sid objectSid = new Sid(sidBuffer, 0);

                    if (!result.Properties.Contains("sAMAccountName"))
                    {
                        continue;
                    }
                    string accountName = (string)result.Properties["sAMAccountName"].Value;
                    // The result's domain comes from its path, so the same sAMAccountName in two
                    // domains yields two different NetBIOS names.
                    string domain = DirectoryObjectInfo.GetObjectDomain(result.AdsPath);
                    string domainNetbiosName;
                    if (!domainNameToNetbiosNameMap.TryGetValue(domain, out domainNetbiosName))
                    {
                        DomainControllerInfo domainController = null;
                        try
                        {
                            // Domains not in the cache are looked up with the domain controller
                            // locator, asking for the flat (NetBIOS) name. The answer is cached
                            // for later results.
                            domainController = SafeNativeMethods.GetDomainControllerInfo(null, domain, null,
                                    LookupDCFlags.DirectoryServicesRequired | LookupDCFlags.ReturnFlatName
                                    );
                            domainNetbiosName = domainController.DomainName;
                            domainNameToNetbiosNameMap.Add(domain, domainNetbiosName);
                        }
                        catch (Exception ex)
                        {
                            // If the lookup fails, this result is dropped and its name stays
                            // unresolved.
                            continue;
                        }
                    }
                    string objectNetbiosName = PrincipalCracker.ToNetbiosName(accountName, domainNetbiosName);
                    // Only names the caller actually asked for are updated. A result that shares a
                    // username with a requested name but lives in another domain is ignored.
                    if (ResolvingMap.ContainsKey(objectNetbiosName))
                    {
                        ResolvingMap[objectNetbiosName] = AdmObjectReference.CreateFromSid(objectSid);
                    }
                }
            }
        }
    }
}
