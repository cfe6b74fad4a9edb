/*
 * Builds the LDAP filter for groups that directly contain given directory objects. The setter
 * returns the no-object filter when groups are not readable; otherwise it ANDs the group-type
 * filter with a member filter. When every key is a DN key in the base object's forest, the member
 * filter is one clause per DN. Otherwise all keys are resolved to objects, and each object is
 * matched by its DN or by a ForeignSecurityPrincipals DN built from its SID. Resolved objects are
 * cached in the setter, and domain lookups are cached per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
    [ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
    public class DirectParentGroupsDirectorySearchScopeFilterHandler : GroupsDirectorySearchScopeFilterHandler<DirectParentGroupsDirectorySearchScopeFilter>
    {
        protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(DirectParentGroupsDirectorySearchScopeFilter filter, string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            return new IDirectorySearchScopeFilterSetter[]
            {
                new DirectParentGroupsDirectorySearchScopeFilterSetter(filter, resolvedLdapFilter, context)
            };
        }

        private class DirectParentGroupsDirectorySearchScopeFilterSetter : DirectorySearchScopeFilterSetter
        {
            /// <summary>
            /// Filled lazily by GetDirectoryObjects and reused for the life of this setter, so the
            /// keys are resolved at most once.
            /// </summary>
            private List<DirectoryObjectDto> directoryObjects;

            public DirectParentGroupsDirectorySearchScopeFilterSetter(DirectParentGroupsDirectorySearchScopeFilter filter, string additionalLdapFilter, ICreateDirectorySearcherContext createSearcherContext)
                : base(filter, additionalLdapFilter, createSearcherContext)
            {
            }

            /// <summary>
            /// baseObjectDN must be non-empty. Its managed domain gives the domain and forest that
            /// the member filter compares each key against.
            /// </summary>
            protected override string BuildLdapFilter(string baseObjectDN, IBuildLdapFilterContext buildFilterContext)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(baseObjectDN, "baseObjectDN");
                if (buildFilterContext == null)
                    throw new ArgumentNullException("buildFilterContext");

                if (!buildFilterContext.IsObjectTypeReadable("group"))
                {
                    return FilterBuilder.CreateNoObjectFilter();
                }

                string groupTypeFilter = BuildGroupTypesFilter(base.Filter, buildFilterContext);
                ManagedDomain baseObjectDomain
                    = base.CreateSearcherContext.ManagedDomainsUtils.GetObjectDomain(baseObjectDN);
                string directMembersFilter = BuildDirectMemberFilter(
                    baseObjectDomain);

                return FilterBuilder.CreateAnded(groupTypeFilter, directMembersFilter);
            }

            protected override DirectorySearchResultFilter GetSearchResultFilter()
            {
                return new DirectorySearchResultAssignedGroupsFilter();
            }

            private string BuildDirectMemberFilter(ManagedDomain baseObjectDomain)
            {
                DirectoryObjectKey[] directoryObjectKeys = base.Filter.DirectoryObjects;
                // No keys means no group can match, so the no-object filter is used.
                if (directoryObjectKeys == null || directoryObjectKeys.Length == 0)
                {
                    return FilterBuilder.CreateNoObjectFilter();
                }

                // first, attempt to form filter based on only DNs (can be the most efficient way)
                bool onlyDNs = true;
                var dnKeys = new List<DNDirectoryObjectKey>(directoryObjectKeys.Length);
                // The loop stops at the first key that is not a DN key, or whose domain lies in a
                // different forest than the base object; forest names compare ignoring case.
                // Example: keys [DN in forest A, GUID key] with the base in forest A stop at the
                // GUID key, and then all keys take the resolving path.
                foreach (var directoryObjectKey in directoryObjectKeys)
                {
                    DNDirectoryObjectKey dnObjectKey = directoryObjectKey as DNDirectoryObjectKey;
                    if (dnObjectKey == null)
                    {
                        onlyDNs = false;
                        break;
                    }
                    
                    ManagedDomain domain
                        = base.CreateSearcherContext.ManagedDomainsUtils.GetObjectDomain(dnObjectKey.DN);

                    // we need to handle DN objects in same forest in special way
                    if (!StringComparer.OrdinalIgnoreCase.Equals(domain.ForestName, baseObjectDomain.ForestName))
                    {
                        onlyDNs = false;
                        break;
                    }

                    dnKeys.Add(dnObjectKey);
                }

                if (onlyDNs)
                {
                    return BuildDirectMemberSameForestFilter(dnKeys);
                }
                else
                {
                    return BuildDirectMemberDifferentForestFilter(baseObjectDomain);
                }
            }

            private static string BuildDirectMemberSameForestFilter(List<DNDirectoryObjectKey> directoryObjectKeys)
            {
                // filter is based on only DNs
                StringBuilder sb = new StringBuilder();
                // Each DN becomes one member clause inside an OR; a single key still gets the OR
                // wrapper.
                sb.Append("(|");
                foreach (var dnKey in directoryObjectKeys)
                {
                    sb.Append(FilterBuilder.Create("member", dnKey.DN.ToString()));
                }

                sb.Append(")");
                return sb.ToString();
            }

            private string BuildDirectMemberDifferentForestFilter(ManagedDomain baseObjectDomain)
            {
                // filter in some from contains some elements that cannot be processed via DN
                var directoryObjects = GetDirectoryObjects();
                // Keys that failed to resolve were dropped, so an empty list means none of them
                // resolved.
                if (directoryObjects.Count == 0)
                {
                    // all directory objects are invalid
                    return FilterBuilder.CreateNoObjectFilter();
                }

                StringBuilder sb = new StringBuilder();
                sb.Append("(|");
                Dictionary<string, ManagedDomain> domains
                    = new Dictionary<string, ManagedDomain>(StringComparer.OrdinalIgnoreCase);

                foreach (var directoryObject in directoryObjects)
                {
                    // Objects in the base object's own domain, compared by domain name ignoring
                    // case, are matched by DN directly.
                    if (StringComparer.OrdinalIgnoreCase.Equals(baseObjectDomain.Name, directoryObject.DomainName))
                    {
                        // we can append DN in member list since is is same domain
                        sb.Append(FilterBuilder.Create("member", directoryObject.DN));
                    }
                    else
                    {
                        string objectSid;
                        // An object without an objectSid value cannot be mapped to a foreign
                        // security principal, so its DN is used and the rest of the loop body is
                        // skipped.
                        if (!directoryObject.Properties.TryGetFirstValue<string>("objectSid", out objectSid))// EPPO-5814 Filter not built correctly using Foreign Security Principals
                        {
                            sb.Append(FilterBuilder.Create("member", directoryObject.DN));
                            continue;
                        }

                        ManagedDomain domain;
                        // Domains are cached for this call, keyed by domain.Name. A lookup that
                        // returns null is not stored, so that domain name is queried again for
                        // each of its objects.
                        if (!domains.TryGetValue(directoryObject.DomainName, out domain))
                        {
                            domain = base.CreateSearcherContext.ManagedDomainsUtils
                                .GetDomain(directoryObject.DomainName);
                            if (domain != null)
                                domains[domain.Name] = domain;
                        }

                        // An object whose domain is in the base object's forest keeps its own DN.
                        // An unknown domain or one in another forest gets the foreign security
                        // principal form.
                        if (domain != null
                            && StringComparer.OrdinalIgnoreCase.Equals(domain.ForestName, baseObjectDomain.ForestName))
                        {
                            sb.Append(FilterBuilder.Create("member", directoryObject.DN));
                        }
                        else
                        {
                            // build Foreign Security Principal DN using sidString
                            DN fspDN = new DN(baseObjectDomain.DefaultNamingContext);
                            // Starting from the base domain's default naming context,
                            // CN=ForeignSecurityPrincipals and then cn set to the SID string are
                            // added as leaves. The member clause therefore names the principal
                            // object inside the base object's domain.
                            fspDN.AddLeaf("CN=ForeignSecurityPrincipals");
                            fspDN.AddLeaf(new Rdn("cn", objectSid));
                            sb.Append(FilterBuilder.Create("member", fspDN.ToString()));
                        }
                    }
                }

                sb.Append(")");
                return sb.ToString();
            }

            private List<DirectoryObjectDto> GetDirectoryObjects()
            {
                if (directoryObjects == null)
                {
                    // objectSid is copied so that the resolving path can read it. Entries that
                    // resolved to null are left out, and the list is stored even when it is empty.
                    CreateDirectoryObjectDtoParameters createParams = new CreateDirectoryObjectDtoParameters();
                    createParams.PropertiesToCopy.Add("objectSid");
                    var resolvedKeys
                        = base.CreateSearcherContext.DirectoryObjectKeyResolver
                        .ResolveObjectKeys(base.Filter.DirectoryObjects, createParams);
                    this.directoryObjects = new List<DirectoryObjectDto>(resolvedKeys.Count);
                    foreach(var resolvedKey in resolvedKeys)
                    {
                        if(resolvedKey.Value != null)
                            this.directoryObjects.Add(resolvedKey.Value);
                    }
                }

                return this.directoryObjects;
            }
        }
    }
}
