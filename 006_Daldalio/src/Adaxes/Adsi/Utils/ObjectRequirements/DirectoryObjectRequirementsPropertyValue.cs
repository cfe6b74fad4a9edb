/*
 * Builds the search requirements for a dialog that picks a value for one directory attribute:
 * which domains may be searched, which domain is the default, and which object-type criteria apply
 * overall and per domain. Create first calls GetAllowedDomains, which merges the on-premises
 * forest domains from GetAllowedDomainsOnPrem with the Azure AD and synced domains from
 * GetAllowedDomainsAzure. It then takes the object-type filter that PropertyCriteria assigns to
 * the attribute and adjusts it per domain for Azure AD sync. The 'directReports' attribute gets
 * special handling in all three steps, so that on-premises and Azure AD objects referencing each
 * other can be selected.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using SaAttributeNames = Daldalio.Adaxes.Ldap.AttributeNames;
using SaClassNames = Daldalio.Adaxes.Ldap.ObjectClassNames;
using StringComparison = System.StringComparison;

namespace Daldalio.Adaxes.Adsi.Utils.ObjectRequirements
{
    /// <summary>
    /// Providing information about the directory search requirements for an attribute value selection dialog.
    /// </summary>
    internal class DirectoryObjectRequirementsPropertyValue : DirectoryObjectRequirementsBase
    {
        /// <summary>
        /// The attribute whose value is being chosen; every domain and criteria decision in this
        /// class is keyed on it.
        /// </summary>
        private readonly string propertyName;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectRequirementsPropertyValue"/> class.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public DirectoryObjectRequirementsPropertyValue(AdmDirectoryObjectRequirementsArgs args) : base(args)
        {
            ExceptionHelper.ThrowIfNull(args, "args");
            // The 'as string' cast turns a missing parameter and a non-string value alike into
            // null, so both are rejected below.
            string propertyName = args.GetParameter("propertyName") as string;
            if (null == propertyName)
            {
                throw new Parameters.InvalidParameterValueException();
            }
            this.propertyName = propertyName;
        }

        /// <summary>
        /// True only for the 'directReports' attribute, compared case-insensitively; it switches on
        /// the cross-directory rules for on-premises and Azure AD objects.
        /// </summary>
        private bool AzureOnPremBacklink => propertyName.Equals(SaAttributeNames.DirectReports, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Method to produce an object implementing the <see cref="IAdmDirectoryObjectRequirements"/> interface.
        /// </summary>
        public override AdmDirectoryObjectRequirements Create()
        {
            // Domain restrictions are filled in first because the per-domain criteria below
            // iterate over AllowedDomains.
            var dos = new AdmDirectoryObjectRequirements();
            string defaultDomain;
            string[] allowedDomains = GetAllowedDomains(out defaultDomain);
            dos.DefaultDomain = defaultDomain;
            // A null array means no domain restriction, so AllowedDomains is left empty.
            if (null != allowedDomains)
            {
                foreach (string domain in allowedDomains)
                {
                    dos.AllowedDomains.Add(domain);
                }
            }

            // Attributes in BackendDNAttributes get no criteria at all, and GetAllowedDomains
            // returns no domain list for them either.
            if (!Ldap.AttributeNames.BackendDNAttributes.Contains(propertyName))
            {
                // Falls back to an empty Criteria when the attribute has no entry in
                // PropertyCriteria or its entry has no criteria.
                Criteria defaultCriteria = new Criteria();
                PropertyCriteria propertySpecificCriteria = PropertyCriteria.Create(propertyName);
                if (propertySpecificCriteria != null)
                {
                    dos.SearchFromRoot = propertySpecificCriteria.SearchFromRoot;
                    defaultCriteria = propertySpecificCriteria.Criteria ?? defaultCriteria;
                }

                // The test is equality, not a flag check, so this branch runs only when every
                // managed domain in Domains is Azure AD; a mix of on-premises and Azure AD domains
                // takes the else branch.
                DirectoryTypes managedDomainTypes = ManagedDomains.GetDomainTypes(Domains);
                if (managedDomainTypes == DirectoryTypes.AzureAD)
                {
                    // Only Azure domains target domains (for which the object belongs or Azure if the current user's domain is undetermined).
                    Criteria azureDefaultCriteria = Object is not null
                        ? CriteriaOps.AddCriteriaForSyncedAzureObjects(Object, defaultCriteria, ManagedDomains)
                        : defaultCriteria;
                    dos.DefaultCriteria = azureDefaultCriteria;
                    dos.DomainCriteria[dos.DefaultDomain] = azureDefaultCriteria;

                    // Built lazily on the first on-premises domain and then shared by all later
                    // on-premises domains, so the sync filtering is computed once.
                    Criteria onPremDomainCriteria = null;
                    foreach (string allowedDomain in dos.AllowedDomains)
                    {
                        if (ManagedDomains.GetDomainType(allowedDomain) == DirectoryType.OnPremise)
                        {
                            if (onPremDomainCriteria == null)
                            {
                                onPremDomainCriteria = defaultCriteria;
                                // An unrestricted filter is narrowed to users and groups before
                                // the not-synced exclusion is added.
                                if (onPremDomainCriteria.HasNoRestriction())
                                {
                                    onPremDomainCriteria.AddTypes(new[]
                                    {
                                        SaClassNames.User,
                                        SaClassNames.Group
                                    });
                                }
                                // On-premises objects offered in an Azure-only context are limited
                                // to those synced to Azure AD.
                                onPremDomainCriteria = CriteriaOps.ExcludeNotSyncedToAzure(onPremDomainCriteria);
                            }
                            dos.DomainCriteria[allowedDomain] = onPremDomainCriteria;
                        }
                        else
                        {
                            // Azure AD domains in the allowed list use the same criteria as the
                            // default domain.
                            dos.DomainCriteria[allowedDomain] = azureDefaultCriteria;
                        }
                    }
                }
                else
                {
                    // Mixed or on-premises-only contexts keep the property's criteria as the
                    // default; per-domain overrides are added only for the 'directReports' case
                    // below.
                    dos.DefaultCriteria = defaultCriteria;

                    // The value of property 'DirectReports' are directory domain objects.
                    // To satisfy the case when it is an AzureAD object referencing the object from its on-premises
                    // domain we pass its on-premises directory domains to the criteria to filter out the objects that are not
                    // synced with Azure domains.
                    if (AzureOnPremBacklink)
                    {
                        IAdmObject obj = Object;
                        if (obj != null &&
                            obj.DirectoryType == DirectoryType.OnPremise)
                        {
                            Criteria syncedWithDomainCriteria = null;
                            // Only Azure AD domains in the allowed list get an override;
                            // on-premises domains fall back to DefaultCriteria.
                            foreach (string allowedDomain in dos.AllowedDomains.Where(d => ManagedDomains.GetDomainType(d) == DirectoryType.AzureAD))
                            {
                                if (syncedWithDomainCriteria == null)
                                {
                                    // The forest is found from the edited object's own domain,
                                    // which is extracted from its DN.
                                    string objDomainName = Transform.ExtractDomainNameFromDN(Object.ObjectInfo.DN);
                                    string[] syncedWithDomains = ManagedDomains.GetDomainsFromSameForest(objDomainName, false)?.ToArray();
                                    // With no forest domains known, Azure AD objects are offered
                                    // with the plain default criteria.
                                    if (syncedWithDomains.IsNullOrEmpty())
                                    {
                                        syncedWithDomainCriteria = defaultCriteria;
                                    }
                                    else
                                    {
                                        // Otherwise Azure AD objects qualify only if they have no
                                        // on-premises domain name or one from the object's forest.
                                        // For example, an object in a.corp whose forest holds
                                        // a.corp and b.corp admits Azure AD objects with an empty
                                        // onPremisesDomainName, or with a.corp or b.corp.
                                        syncedWithDomainCriteria = defaultCriteria.And(CreateNotSyncedOrSyncedWithDomainsCriteria(syncedWithDomains), true);
                                    }
                                }
                                dos.DomainCriteria[allowedDomain] = syncedWithDomainCriteria;
                            }
                        }
                    }
                }
            }
            return dos;
        }

        /// <summary>
        /// Gets the names of the allowed domains.
        /// </summary>
        /// <param name="defaultDomain">The name of the default domain.</param>
        /// <returns>An array of names of the allowed domains and the name of the default domain.
        /// <para>Returns <see langword="null"/> there are no restrictions.</para></returns>
        internal string[] GetAllowedDomains(out string defaultDomain)
        {
            // Cleared up front so that every early return leaves the out parameter defined.
            defaultDomain = null;
            if (Domains.IsNullOrEmpty())
            {
                // Empty or missing Domains means the search is unrestricted and there is no
                // default domain.
                return null;
            }

            // A default domain is chosen only when exactly one domain is given; with several, none
            // is preferred.
            defaultDomain = Domains.Count == 1 ? Domains.ElementAt(0) : null;
            if (Ldap.AttributeNames.BackendDNAttributes.Contains(propertyName))
            {
                // The default domain stays set for these attributes, but no domain list is
                // returned.
                return null;
            }

            // ORs the directory type of each domain into flags. For example, one on-premises
            // domain and one Azure AD domain give OnPremise | AzureAD, so both sections below run.
            DirectoryTypes manageDomainType = Domains.Aggregate<string, DirectoryTypes>(DirectoryTypes.None, AddDomainType);

            // The forest domains from which the objects for the attribute can be selected.
            var onPremForestDomains = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if ((manageDomainType & DirectoryTypes.OnPremise) != 0)
            {
                IList<string> onPremDomains = GetAllowedDomainsOnPrem();
                if (!onPremDomains.IsNullOrEmpty())
                {
                    foreach (string onPremDomain in onPremDomains)
                    {
                        onPremForestDomains.Add(onPremDomain);
                    }
                }
            }

            if ((manageDomainType & DirectoryTypes.AzureAD) != 0)
            {
                IList<string> azureDomains = GetAllowedDomainsAzure();
                if (!azureDomains.IsNullOrEmpty())
                {
                    foreach (string azureDomain in azureDomains)
                    {
                        onPremForestDomains.Add(azureDomain);
                    }
                }
            }

            // If neither helper produced a domain, for instance because none of Domains is a
            // managed domain, the original Domains are returned unchanged.
            return onPremForestDomains.Count == 0
                ? Domains.ToArray()
                : onPremForestDomains.ToArray();
        }

        private IList<string> GetAllowedDomainsOnPrem()
        {
            // Collects the forests of the requested domains; requested names that are not managed
            // domains are skipped.
            var objectAdDomains = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string domainName in Domains)
            {
                IAdmManagedDomainInfo managedDomain;
                if (ManagedDomains.Domains.TryGetValue(domainName, out managedDomain))
                {
                    objectAdDomains.Add(managedDomain.Forest);
                }
            }

            // Expands each forest to all of its managed on-premises domains. For example, a.corp
            // in forest corp whose siblings are b.corp and c.corp yields all three.
            var forestDomains = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IAdmManagedDomainInfo domain in ManagedDomains.Domains.Values)
            {
                if (domain.DomainType == DirectoryType.OnPremise && objectAdDomains.Contains(domain.Forest))
                {
                    forestDomains.Add(domain.Name);
                }
            }

            var searchDomains = new List<string>(forestDomains);

            // For 'directReports' only, Azure AD domains are added when no object is known or the
            // object is an on-premises user, inetOrgPerson or group synced to Azure AD.
            if (AzureOnPremBacklink &&
                (Object == null || (IsAzureObjectType(Object) && IsOnPremObjectSyncedToAzureAD(Object))))
            {
                // AzureAD domains, synchronized with the filtering AD domain, can be treated as a scoping variant.
                foreach (IAdmManagedDomainInfo azureDomain in ManagedDomains.Domains.Values
                    .Where(d => d.DomainType == DirectoryType.AzureAD))
                {
                    string[] syncedDomainNames = azureDomain.SyncedDomainNames;
                    // Azure AD domains that report no synced on-premises domains are never added.
                    if (syncedDomainNames.IsNullOrEmpty()) continue;
                    // An Azure AD domain qualifies if at least one of its synced domains lies in
                    // the collected forests.
                    if (syncedDomainNames.Any(d => forestDomains.Contains(d)))
                    {
                        searchDomains.Add(azureDomain.Name);
                    }
                }
            }

            return searchDomains;
        }

        private IList<string> GetAllowedDomainsAzure()
        {
            // Stays null unless the object is synced with some forest; null means synced
            // on-premises domains are not filtered below.
            HashSet<string> azureDomainNames = null;
            if (Object != null)
            {
                // The on-premises domains of the forest this object is synced with, used to limit
                // which synced domains are added.
                string[] onPremSyncedDomains = ManagedDomains.GetDomainsFromForestAzureObjectSyncedWith(Object)?.ToArray();
                if (onPremSyncedDomains != null && onPremSyncedDomains.Length > 0)
                {
                    azureDomainNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string domainName in onPremSyncedDomains)
                    {
                        azureDomainNames.Add(domainName);
                    }
                }
            }

            var searchDomains = new List<string>();
            foreach (string domain in Domains)
            {
                IAdmManagedDomainInfo domainInfo;
                // Only requested domains that are managed and of Azure AD type are considered
                // here; on-premises ones are handled by GetAllowedDomainsOnPrem.
                if (ManagedDomains.Domains.TryGetValue(domain, out domainInfo) && domainInfo.DomainType == DirectoryType.AzureAD)
                {
                    searchDomains.Add(domainInfo.Name);
                    if (AzureOnPremBacklink)
                    {
                        // For 'directReports' only the Azure AD domain itself is searched; its
                        // synced on-premises domains come from GetAllowedDomainsOnPrem instead.
                        continue;
                    }

                    string[] syncedDomains = domainInfo.SyncedDomainNames;
                    if (syncedDomains.IsNullOrEmpty())
                    {
                        continue;
                    }

                    foreach (string onPremDomain in syncedDomains)
                    {
                        // A synced on-premises domain is added only when no forest restriction
                        // exists or the domain is in the object's synced forest.
                        if (azureDomainNames == null || azureDomainNames.Contains(onPremDomain))
                        {
                            // Synced domain names that are not managed domains are dropped.
                            if (ManagedDomains.Domains.ContainsKey(onPremDomain))
                            {
                                searchDomains.Add(onPremDomain);
                            }
                        }
                    }
                }
            }
            // The list may hold the same domain more than once; GetAllowedDomains merges it into a
            // case-insensitive set.
            return searchDomains;
        }

        /// <summary>
        /// Classes that count as Azure-syncable for the 'directReports' check: user, inetOrgPerson
        /// and group, matched case-insensitively.
        /// </summary>
        private static bool IsAzureObjectType(IAdmObject obj)
        {
            return obj.Class.Equals(SaClassNames.User, StringComparison.OrdinalIgnoreCase) ||
                   obj.Class.Equals(SaClassNames.InetOrgPerson, StringComparison.OrdinalIgnoreCase) ||
                   obj.Class.Equals(SaClassNames.Group, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsOnPremObjectSyncedToAzureAD(IAdmObject obj)
        {
            // Only on-premises objects can be synced to Azure AD in this sense; all others yield
            // false at once.
            if (obj.DirectoryType != DirectoryType.OnPremise)
            {
                return false;
            }
            // Tests sync state by checking the object against a filter of its own class that
            // excludes objects not synced to Azure.
            var syncedObjectCriteria = new Criteria().AddType(obj.Class);
            syncedObjectCriteria = CriteriaOps.ExcludeNotSyncedToAzure(syncedObjectCriteria);
            return DoesObjectMeetCriteria(obj, syncedObjectCriteria);
        }

        /// <summary>
        /// Adds additional directory type information for the specified target domain
        /// to the current aggregated information and returns the result.
        /// </summary>
        private DirectoryTypes AddDomainType(DirectoryTypes current, string domain)
        {
            // Used as the Aggregate step in GetAllowedDomains; casting the single DirectoryType to
            // the DirectoryTypes flags lets the types of several domains accumulate.
            return current | (DirectoryTypes)ManagedDomains.GetDomainType(domain);
        }

        private static Criteria CreateNotSyncedOrSyncedWithDomainsCriteria(string[] domains)
        {
            // Applies to any object type ("*"): onPremisesDomainName is empty, or it equals one of
            // the given domains, with the values combined by OR.
            return new Criteria()
                .AddType("*",
                    new CompoundCriteriaItem()
                    {
                        LogicalOperator = LogicalOperator.Or,
                        Items =
                        {
                            new SimpleCriteriaItem
                            {
                                Property = SaAttributeNames.OnPremisesDomainName,
                                Operator = "empty",
                                Values = { true }
                            },
                            new SimpleCriteriaItem
                            {
                                Property = SaAttributeNames.OnPremisesDomainName,
                                Operator = "eq",
                                ValueLogicalOperator = LogicalOperator.Or
                            }
                                .AddValues(domains)
                        }
                    });
        }

        /// <summary>
        /// Maps an attribute name to the object classes that may be its value, and says whether the
        /// search starts at the directory root.
        /// </summary>
        private class PropertyCriteria
        {
            public Criteria Criteria { get; private set; }

            public bool SearchFromRoot { get; private set; }

            /// <summary>
            /// The first matching group wins and all names are compared case-insensitively; an
            /// unrecognized attribute returns null, and Create then uses an empty Criteria.
            /// </summary>
            public static PropertyCriteria Create(string propertyName)
            {
                PropertyCriteria result;

                // Membership attributes accept any member-capable class: users, computers,
                // contacts, groups, persons and the mailbox classes listed.
                if (propertyName.Equals(StandardPropertyNames.Member, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(CriteriaProperties.DirectMembers, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(CriteriaProperties.Members, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    result.Criteria = new Criteria()
                        .AddTypes(new[]
                        {
                         SaClassNames.User, SaClassNames.Computer, SaClassNames.Contact, SaClassNames.Group,
                         SaClassNames.Person, SaClassNames.OrganizationalPerson,
                         SaClassNames.AdmRoomMailbox,SaClassNames.AdmEquipmentMailbox,SaClassNames.AdmLinkedMailbox, SaClassNames.AdmPublicFolderMailbox
                        });
                    return result;
                }
                // Membership-of and default group attributes accept groups only.
                if (propertyName.Equals(CriteriaProperties.MemberOf, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(CriteriaProperties.DirectMemberOf, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(StandardPropertyNames.MemberOf, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(StandardPropertyNames.DefaultGroup, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { SaClassNames.Group });
                    return result;
                }
                if (propertyName.Equals(StandardPropertyNames.AddressBookRoots, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    // Address book roots are searched from the root and may be containers or
                    // organizational units.
                    result.SearchFromRoot = true;
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { SaClassNames.Container, SaClassNames.OrganizationalUnit });
                    return result;
                }
                // Person-reference attributes, including 'directReports', accept users and
                // contacts.
                if (propertyName.Equals(SaAttributeNames.Assistant, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals("manager", StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(SaAttributeNames.Secretary, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(SaAttributeNames.DirectReports, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(CriteriaProperties.Subordinates, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(SaAttributeNames.DocumentAuthor, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(StandardPropertyNames.NonSecurityMember, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals("uniqueMember", StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals("adm-SearchAttrAllManagers", StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { SaClassNames.User, SaClassNames.Contact });
                    return result;
                }
                // Manager and owner attributes accept users and groups.
                if (propertyName.Equals(SaAttributeNames.ManagedBy, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(SaAttributeNames.MsExchCoManagedByLink, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(CriteriaProperties.Owners, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(CriteriaProperties.DirectOwners, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(CriteriaProperties.ManagedByPrimary, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(CriteriaProperties.DirectManagedByPrimary, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { SaClassNames.User, SaClassNames.Group });
                    return result;
                }
                // Managed-object attributes accept computers, groups, organizational units,
                // volumes and domain objects.
                if (propertyName.Equals(CriteriaProperties.ManagedObjects, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(CriteriaProperties.ManagedObjectsPrimary, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(CriteriaProperties.DirectManagedObjects, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(CriteriaProperties.DirectManagedObjectsPrimary, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { SaClassNames.Computer, SaClassNames.Group, SaClassNames.OrganizationalUnit, SaClassNames.Volume, "domain" });
                    return result;
                }
                if (propertyName.Equals(SaAttributeNames.DomainID, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    // The domain ID attribute searches from the root for domain objects only.
                    result.SearchFromRoot = true;
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { "domain" });
                    return result;
                }
                if (propertyName.Equals(SaAttributeNames.PreferredOU, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { SaClassNames.OrganizationalUnit });
                    return result;
                }
                if (propertyName.Equals(SaAttributeNames.PhysicalLocationObject, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    result.SearchFromRoot = true;
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { SaClassNames.PhysicalLocation });
                    return result;
                }
                if (propertyName.Equals("adm-UserOrGroupThatCanJoinComputerToDomain", StringComparison.OrdinalIgnoreCase))
                {
                    // Joining a computer to the domain needs a trustee, so the special user and
                    // group rules below apply.
                    return new PropertyCriteria
                    {
                        Criteria = CreateTrusteeCriteria()
                    };
                }
                if (propertyName.Equals(SaAttributeNames.HomeMDB, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(SaAttributeNames.MsExchArchiveDatabaseLink, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    // Mailbox and archive database links are searched from the root for private
                    // mailbox databases.
                    result.SearchFromRoot = true;
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { SaClassNames.MsExchPrivateMDB });
                    return result;
                }
                // Password retrieval and delegation principals may be users, groups or computers.
                if (propertyName.Equals(StandardPropertyNames.PrincipalsAllowedToRetrieveManagedPassword, StringComparison.OrdinalIgnoreCase) ||
                    propertyName.Equals(StandardPropertyNames.PrincipalsAllowedToDelegateToAccount, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { SaClassNames.User, SaClassNames.Group, SaClassNames.Computer });
                    return result;
                }
                if (propertyName.Equals(SaAttributeNames.MsDsManagedAccountPrecededByLink, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { SaClassNames.User });
                    return result;
                }
                if (propertyName.Equals(SaAttributeNames.MsDsSupersededManagedServiceAccountLink, StringComparison.OrdinalIgnoreCase))
                {
                    result = new PropertyCriteria();
                    result.Criteria = new Criteria()
                        .AddTypes(new[] { SaClassNames.MsDsDelegatedManagedServiceAccount });
                    return result;
                }

                // No match leaves SearchFromRoot false and no type filter.
                return null;
            }

            private static Criteria CreateTrusteeCriteria()
            {
                var criteria = new Criteria();

                // Users qualify unless their mailbox type is shared.
                criteria.AddType(SaClassNames.User,
                    Daldalio.Adaxes.Directory.Criteria.SimpleCriteriaItem.CreateNotEqual(
                        CriteriaProperties.MailboxType, "shared"));

                // Groups qualify only when their group type is security.
                criteria.AddType(SaClassNames.Group,
                    Daldalio.Adaxes.Directory.Criteria.SimpleCriteriaItem.CreateEqual(
                        CriteriaProperties.GroupType, "security"));

                return criteria;
            }
        }
    }
}
