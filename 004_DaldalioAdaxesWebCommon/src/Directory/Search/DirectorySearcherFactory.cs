/*
 * Builds one IDirectorySearcher from a DirectorySearchScope, an optional object name and an
 * optional LDAP filter. CreateSearcher picks a builder for the scope type. Each builder's
 * BuildSearcherCore returns one searcher already limited to the scope. BuildNestedSearchers calls
 * it once per name-matching or category pass, and BuildSearcher merges the passes through the
 * backend aggregator, then ANDs in the caller's filter and the common browsing filter. Builders
 * that honour an IncludeOnly descriptor take their object-type filter from a
 * SearchScopeDescriptorFilterBuilder chosen by descriptor type, and can add managed domain roots
 * as separate searchers. Object types the injected IConfigurationRestrictor does not allow are
 * kept out of the filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory.Basket;
using Daldalio.Adaxes.Web.Common.Directory.ValueReferences;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    /// <summary>
    /// Allows to create <see cref="IDirectorySearcher"/> objects.
    /// </summary>
    public class DirectorySearcherFactory : IDirectorySearcherFactory
    {
        /// <summary>
        /// Services set once by the constructor and never null afterwards. Every builder reaches
        /// them through its Owner reference, so one factory serves all the builders it creates.
        /// </summary>
        private IAdmObjectProvider objectProvider;
        private IConfigurationRestrictor configurationRestrictor;
        private IValueReferenceUtils valueReferenceUtils;
        private IBasketUtils basketUtils;
        private IManagedDomainsUtils managedDomainsUtils;
        private IAuthenticatedUserInfoProvider currentUserProvider;
        private IConfigurationUtils configurationUtils;
        private IDirectoryObjectKeyResolver objectKeyResolver;

        /// <summary>
        /// Creates an instance of <see cref="DirectorySearcherFactory"/> class.
        /// </summary>
        /// <param name="objectProvider">Allows to access Adaxes objects.</param>
        /// <param name="configurationRestrictor"><see cref="IConfigurationRestrictor"/> that will be used to retrieve information about access to various objects and properties based on their type. This information is used to remove from the search returned objects to which the client should have no access.</param>
        /// <param name="valueReferenceUtils">Allows to resolve value references in the filter properties.</param>
        /// <param name="basketUtils"><see cref="IBasketUtils"/> that allows to work with Basket and its contents.</param>
        /// <param name="managedDomainsUtils"><see cref="IManagedDomainsUtils"/> that allows to work with collection of managed domains.</param>
        /// <param name="currentUserProvider">Used to access info about currently authenticated user.</param>
        /// <param name="configurationUtils">Utils used manage configuration data.</param>
        /// <param name="objectKeyResolver">Allows to resolve object keys.</param>
        public DirectorySearcherFactory(IAdmObjectProvider objectProvider,
            IConfigurationRestrictor configurationRestrictor, IValueReferenceUtils valueReferenceUtils,
            IBasketUtils basketUtils, IManagedDomainsUtils managedDomainsUtils,
            IAuthenticatedUserInfoProvider currentUserProvider, IConfigurationUtils configurationUtils,
            IDirectoryObjectKeyResolver objectKeyResolver)
        {
            // Each dependency is checked in declaration order. The first null one raises
            // ArgumentNullException with its parameter name, and no instance is created, so later
            // code can use every field without null checks.
            if (objectProvider == null)
            {
                throw new ArgumentNullException("objectProvider");
            }

            if (configurationRestrictor == null)
            {
                throw new ArgumentNullException("configurationRestrictor");
            }

            if (valueReferenceUtils == null)
            {
                throw new ArgumentNullException("valueReferenceUtils");
            }

            if (basketUtils == null)
            {
                throw new ArgumentNullException("basketUtils");
            }

            if (managedDomainsUtils == null)
            {
                throw new ArgumentNullException(nameof(managedDomainsUtils));
            }

            if (currentUserProvider == null)
            {
                throw new ArgumentNullException(nameof(currentUserProvider));
            }

            if (configurationUtils == null)
            {
                throw new ArgumentNullException(nameof(configurationUtils));
            }

            if (objectKeyResolver == null)
            {
                throw new ArgumentNullException(nameof(objectKeyResolver));
            }

            this.objectProvider = objectProvider;
            this.configurationRestrictor = configurationRestrictor;
            this.valueReferenceUtils = valueReferenceUtils;
            this.basketUtils = basketUtils;
            this.managedDomainsUtils = managedDomainsUtils;
            this.currentUserProvider = currentUserProvider;
            this.configurationUtils = configurationUtils;
            this.objectKeyResolver = objectKeyResolver;
        }

        /// <summary>
        /// Creates <see cref="IDirectorySearcher"/> for specified <see cref="DirectorySearchScope"/>.
        /// </summary>
        /// <param name="scope">Object that defines scope of the searcher.</param>
        /// <param name="createObjectParams">Default parameters that should be used when creating a <see cref="DirectoryObject"/> object from <see cref="AdmSearchResult"/> objects returned by the created searcher if another set of parameters is not specified when calling <see cref="IDirectorySearcher.CreateDirectoryObject(AdmSearchResult)"/> method.</param>
        /// <param name="ldapFilter">Defines filter, that should be applied to the result of the search.</param>
        public IDirectorySearcher CreateSearcher(DirectorySearchScope scope,
            CreateDirectoryObjectParameters createObjectParams, string ldapFilter)
        {
            // Same argument checks as the four-argument overload, repeated so the exception names
            // this call's parameters before delegation.
            if (scope == null)
            {
                throw new ArgumentNullException(nameof(scope));
            }

            if (createObjectParams == null)
            {
                throw new ArgumentNullException(nameof(createObjectParams));
            }

            // Passes a null object name, so BuildNestedSearchers takes its no-name branch and
            // splits the scope into two category passes instead of three name-matching passes.
            return CreateSearcher(scope, createObjectParams, null, ldapFilter);
        }

        /// <summary>
        /// Creates <see cref="IDirectorySearcher"/> for specified <see cref="DirectorySearchScope"/>.
        /// </summary>
        /// <param name="scope">Object that defines scope of the searcher.</param>
        /// <param name="createObjectParams">Default parameters that should be used when creating a <see cref="DirectoryObject"/> object from <see cref="AdmSearchResult"/> objects returned by the created searcher if another set of parameters is not specified when calling <see cref="IDirectorySearcher.CreateDirectoryObject(AdmSearchResult)"/> method.</param>
        /// <param name="objectName">If not null or empty then applies a filter on the search result by objects' name.</param>
        /// <param name="ldapFilter">Defines filter, that should be applied to the result of the search.</param>
        public IDirectorySearcher CreateSearcher(DirectorySearchScope scope,
            CreateDirectoryObjectParameters createObjectParams, string objectName, string ldapFilter)
        {
            if (scope == null)
            {
                throw new ArgumentNullException(nameof(scope));
            }

            if (createObjectParams == null)
            {
                throw new ArgumentNullException(nameof(createObjectParams));
            }

            // A new builder is made on every call. Its caches (backend RootDSE, resolved
            // IncludeOnly filter, base object, member GUIDs, filter builders) therefore live only
            // while this one searcher is built.
            var builder = DirectorySearcherBuilder.Create(scope, objectName, ldapFilter, this);
            var directorySearcher = builder.BuildSearcher();
            // Set after BuildSearcher on the outermost searcher. That is the aggregator's result
            // searcher, or the single nested searcher itself when only one pass was built.
            directorySearcher.CreateObjectParameters = createObjectParams;
            return directorySearcher;
        }

        #region DirectorySearcherBuilder

        /// <summary>
        /// Base of every scope-specific builder. Subclasses implement BuildSearcherCore to return
        /// one searcher limited to their scope. This class calls it once per pass, merges the
        /// passes and applies the caller's filter and the browsing filter, so subclasses never
        /// handle the object name or the caller filter directly.
        /// </summary>
        private abstract class DirectorySearcherBuilder
        {
            #region fields

            /// <summary>
            /// Object name and caller filter are kept exactly as passed; either may be null or
            /// empty, which BuildNestedSearchers and FilterBuilder.CreateAnded have to cope with.
            /// </summary>
            private string objectName;
            private string ldapFilter;
            private DirectorySearcherFactory owner;

            /// <summary>
            /// Filled on first use by BackendRootDse, so the well-known object is fetched at most
            /// once per builder, however many passes need an aggregator.
            /// </summary>
            private IAdmRootDseWrapper backendRootDse;

            #endregion

            /// <summary>
            /// Builds an instance of core <see cref="IDirectorySearcher"/>. Defines the objects and properties that should be returned in the search result.
            /// </summary>
            protected abstract IDirectorySearcher BuildSearcherCore();

            protected DirectorySearcherBuilder(string objectName, string ldapFilter, DirectorySearcherFactory owner)
            {
                this.objectName = objectName;
                this.ldapFilter = ldapFilter;
                this.owner = owner;
            }

            protected string ObjectName
            {
                get { return objectName; }
            }

            public DirectorySearcherFactory Owner
            {
                get { return owner; }
            }

            private IAdmRootDseWrapper BackendRootDse
            {
                get
                {
                    if (backendRootDse == null)
                    {
                        // The cast assumes the provider returns a root DSE wrapper for this
                        // well-known object; any other type makes the cast raise
                        // InvalidCastException.
                        backendRootDse = (IAdmRootDseWrapper)owner.objectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse);
                    }

                    return backendRootDse;
                }
            }

            /// <summary>
            /// Builds an instance of <see cref="IDirectorySearcher"/> that is going to be returned from the factory.
            /// </summary>
            public IDirectorySearcher BuildSearcher()
            {
                // Order matters here: nested passes are built first, then merged. Only the merged
                // searcher gets the caller filter, the browsing filter and the match-all fallback,
                // so these are applied once and not per pass.
                var searchers = new List<IDirectorySearcher>();

                BuildNestedSearchers(searchers);

                // Duplicates are not tracked because the passes from BuildNestedSearchers are
                // built with filters that exclude one another: name, ANR and substring passes each
                // negate the earlier ones, and the two category filters are complements.
                var aggregator = CreateAggregatedSearcher(searchers, false);
                // When only one pass exists, the aggregator variable is that pass itself, so the
                // caller filter is ANDed straight into the pass's own scope filter instead of into
                // a wrapper searcher.
                aggregator.SearchFilter = FilterBuilder.CreateAnded(aggregator.SearchFilter, ldapFilter);
                // Virtual hook: Basket and Aggregate builders return the filter unchanged, and the
                // ChildObjects builder skips the browsing filter when its base is a backend
                // object.
                aggregator.SearchFilter = AddBrowsingFilterOptionsFilter(aggregator.SearchFilter);
                // If the pass filter, the caller filter and the browsing filter were all empty,
                // the searcher would have no filter at all, so a match-everything filter is set
                // instead.
                if (String.IsNullOrEmpty(aggregator.SearchFilter))
                {
                    aggregator.SearchFilter = "(objectClass=*)";
                }

                return aggregator;
            }

            public static DirectorySearcherBuilder Create(DirectorySearchScope searchScope, string objectName, string ldapFilter, DirectorySearcherFactory owner)
            {
                // The scope type decides the builder, and the scope must be an instance of the
                // matching class or the cast raises InvalidCastException. Basket and the three My*
                // scopes need no scope data, only the basket or the current user. Any other type
                // raises ArgumentOutOfRangeException.
                switch (searchScope.ScopeType)
                {
                    case DirectorySearchScopeType.Everywhere:
                        return new EverywhereDirectorySearcherBuilder((EverywhereSearchScope)searchScope, objectName, ldapFilter, owner);
                    case DirectorySearchScopeType.ChildObjects:
                        return new ChildObjectsDirectorySearcherBuilder((ChildObjectsSearchScope)searchScope, objectName, ldapFilter, owner);
                    case DirectorySearchScopeType.GroupMembers:
                        return new GroupMembersSearcherBuilder((GroupMembersSearchScope)searchScope, objectName, ldapFilter, owner);
                    case DirectorySearchScopeType.BusinessUnitMembers:
                        return new BusinessUnitMembersSearcherBuilder((BusinessUnitMemebersSearchScope)searchScope, objectName, ldapFilter, owner);
                    case DirectorySearchScopeType.Aggregate:
                        return new AggregateSearcherBuilder((AggregateSearchScope)searchScope, objectName, ldapFilter, owner);
                    case DirectorySearchScopeType.Basket:
                        return new BasketSearcherBuilder(objectName, ldapFilter, owner);
                    case DirectorySearchScopeType.MyDepartment:
                        return new MyDepartmentSearcherBuilder(objectName, ldapFilter, owner);
                    case DirectorySearchScopeType.MyTeam:
                        return new MyTeamSearcherBuilder(objectName, ldapFilter, owner);
                    case DirectorySearchScopeType.MyManagedObjects:
                        return new MyManagedObjectsSearcherBuilder(objectName, ldapFilter, owner);
                    case DirectorySearchScopeType.DeletetedObjects:
                        return new DeletedObjectsDirectorySearcherBuilder((DeletedObjectsSearchScope)searchScope, objectName, ldapFilter, owner);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Virtual so the deleted-objects builder can substitute its own per-type filter.
            /// CreateObjectTypesFilter and the descriptor filter builders call it through Owner, so
            /// the override reaches them as well.
            /// </summary>
            public virtual string CreateObjectTypeFilter(string objectType)
            {
                // The user type is matched by sAMAccountType for normal user accounts, which keeps
                // out computers whose objectClass also contains user, and drops accounts that
                // share any bit with the given msExchRecipientTypeDetails mask. Every other type
                // goes to FilterBuilder.
                if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "user"))
                {
                    return "(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))";
                }

                return FilterBuilder.CreateObjectTypeFilter(objectType);
            }

            /// <summary>
            /// Example: an empty list gives a negation of (objectClass=*), which matches nothing;
            /// ['user'] gives the user filter alone with no OR wrapper; ['group','contact'] gives
            /// (| group-filter contact-filter). Each type goes through CreateObjectTypeFilter, so
            /// subclass overrides apply to every entry.
            /// </summary>
            public string CreateObjectTypesFilter(ICollection<string> objectTypes)
            {
                if (objectTypes.Count == 0)
                {
                    return FilterBuilder.CreateNegation("(objectClass=*)");
                }

                var objectTypesFilter = new StringBuilder();

                if (objectTypes.Count > 1)
                {
                    objectTypesFilter.Append("(|");
                }

                foreach (var objectType in objectTypes)
                {
                    objectTypesFilter.Append(CreateObjectTypeFilter(objectType));
                }

                if (objectTypes.Count > 1)
                {
                    objectTypesFilter.Append(")");
                }

                return objectTypesFilter.ToString();
            } //end of CreateObjectTypesFilter()

            /// <summary>
            /// A null list from the restrictor is passed on as null rather than a filter, while an
            /// empty list reaches CreateObjectTypesFilter and yields a filter matching nothing.
            /// Callers must therefore handle both outcomes.
            /// </summary>
            public string CreateAllReadableObjectTypesFilter(IConfigurationRestrictor configurationRestrictor)
            {
                var readableObjectTypes = configurationRestrictor.GetReadableObjectTypes();
                if (readableObjectTypes == null)
                {
                    return null;
                }
                var filter = CreateObjectTypesFilter(readableObjectTypes);
                return filter;
            }

            /// <summary>
            /// With a name, three passes are built, each from a fresh BuildSearcherCore result and
            /// each excluding what the earlier ones match: name prefix, then ANR, then substring on
            /// naming attributes. Without a name, two complementary category passes are built.
            /// Searchers are appended in pass order, which is the order they join the aggregator.
            /// </summary>
            protected virtual void BuildNestedSearchers(IList<IDirectorySearcher> searchers)
            {
                if (!String.IsNullOrEmpty(ObjectName))
                {
                    // Build search filter that searches objects by name
                    string searchFilterNameFilter = FilterBuilder.Create("name", ObjectName + "*", true);
                    // BuildSearcherCore is called again for every pass so each pass can hold its
                    // own filter; the name-prefix term is ANDed onto the scope filter of this
                    // first pass.
                    IDirectorySearcher innerSearcher = BuildSearcherCore();
                    innerSearcher.SearchFilter = FilterBuilder.CreateAnded(innerSearcher.SearchFilter, searchFilterNameFilter);

                    searchers.Add(innerSearcher);

                    // Additional search filter that searches by ANR which for user objects is FirstName + LastName
                    var searchFilterAccountFilter = FilterBuilder.Create("anr", ObjectName);
                    // Filter assembled by hand as (& anr-term (! name-term) scope-filter), with
                    // the scope part left out when empty. Example: for name 'Ann', objects whose
                    // name starts with Ann were found by the first pass and are removed here, so
                    // they are not listed twice.
                    innerSearcher = BuildSearcherCore();
                    StringBuilder accountFilter = new StringBuilder("(&");
                    accountFilter.Append(searchFilterAccountFilter);
                    accountFilter.Append("(!");     // Filter out what was found in the name filter
                    accountFilter.Append(searchFilterNameFilter);
                    accountFilter.Append(")");      // End (!
                    if (!String.IsNullOrEmpty(innerSearcher.SearchFilter))
                    {
                        accountFilter.Append(innerSearcher.SearchFilter);
                    }
                    accountFilter.Append(")");      // End (&...
                    innerSearcher.SearchFilter = accountFilter.ToString();

                    searchers.Add(innerSearcher);
                    innerSearcher = BuildSearcherCore();
                    // Third pass looks for the name anywhere inside any of these attributes.
                    // Example: 'Ann' becomes *Ann* for each attribute, and the per-attribute
                    // matches are ORed.
                    string[] criticalAttibutes = new string[]{
                        "name",
                        "givenName",
                        "sn",
                        "displayName",
                        "sAMAccountName",
                        "userPrincipalName",
                        "legacyExchangeDN",
                        "msDS-AdditionalSamAccountName",
                        "msDS-PhoneticDisplayName",
                        "msDS-PhoneticFirstName",
                        "msDS-PhoneticLastName"
                    };

                    // Built as (& (| attr=*name* ...) (! name-term) (! anr-term) scope-filter).
                    // Objects found by either earlier pass are removed, so the three passes
                    // together list each match once, prefix matches first.
                    StringBuilder string2Objectfilter = new StringBuilder();
                    string2Objectfilter.Append("(&");
                    string2Objectfilter.Append("(|");
                    string someString = "*" + ObjectName + "*";

                    foreach (var criticalAttr in criticalAttibutes)
                    {
                        string2Objectfilter.Append(FilterBuilder.Create(criticalAttr, someString, true));
                    }

                    string2Objectfilter.Append(")");
                    string2Objectfilter.Append("(!");
                    string2Objectfilter.Append(searchFilterNameFilter);           // Filter out what was found in the name filter
                    string2Objectfilter.Append(")");
                    string2Objectfilter.Append("(!");
                    string2Objectfilter.Append(searchFilterAccountFilter);           // Filter out what was found in the account name filter (ANR)
                    string2Objectfilter.Append(")");

                    if (!String.IsNullOrEmpty(innerSearcher.SearchFilter))
                    {
                        string2Objectfilter.Append(innerSearcher.SearchFilter);
                    }

                    string2Objectfilter.Append(")");

                    innerSearcher.SearchFilter = string2Objectfilter.ToString();

                    searchers.Add(innerSearcher);
                }
                else
                {
                    // Keeps objects that are not groups or pass every listed group test, and that
                    // are not SAM user accounts or are non-critical users whose
                    // msExchRecipientDisplayType is absent or not 12.
                    string string1Filter = String.Concat(
                        "(&(|(!(objectcategory=group))",    // Criteria for objects other than Group
                        "(&(!(samaccounttype=536870912))",  // SAM_LOCAL_GROUP_OBJECT
                        "(!(grouptype:1.2.840.113556.1.4.803:=1))",
                        "(!(&(msexchbypassaudit=*)(!(msexchrecipienttypedetails=*))))",
                        "(!(iscriticalsystemobject=TRUE))",
                        "(!(cn=DnsUpdateProxy)))",
                        ")",   // Close filter for groups
                        "(|(!(samaccounttype=805306368))",  // SAM_USER_OBJECT
                        "(&(!(iscriticalsystemobject=TRUE))",
                        "(|(!(msExchRecipientDisplayType=*))",
                        "(!(msExchRecipientDisplayType=12))))",  // EX_MAILBOX
                        "))");

                    // This is the logical negation of string1Filter: a group failing the group
                    // tests, or a SAM user account failing the user tests. Used as the second
                    // pass, it returns the objects the first pass rejects, so both passes cover
                    // the scope without overlap.
                    string string2Filter = String.Concat(
                        "(|(&(objectcategory=group)",        // Criteria for security enabled, non-exchange group
                        "(!",
                        "(&(!(samaccounttype=536870912))",  // SAM_LOCAL_GROUP_OBJECT
                        "(!(grouptype:1.2.840.113556.1.4.803:=1))",
                        "(!(&(msexchbypassaudit=*)(!(msexchrecipienttypedetails=*))))",
                        "(!(iscriticalsystemobject=TRUE))",
                        "(!(cn=DnsUpdateProxy)))",
                        "))",
                        "(&(samaccounttype=805306368)",    // SAM_USER_OBJECT
                        "(!",
                        "(&(!(iscriticalsystemobject=TRUE))",
                        "(|(!(msExchRecipientDisplayType=*))",
                        "(!(msExchRecipientDisplayType=12))))", // EX_MAILBOX
                        ")))"
                        );

                    // Each category filter is ANDed onto its own fresh scope searcher, so the two
                    // passes share the scope but differ in category.
                    string[] objectCategoryFilters = new string[] { string1Filter, string2Filter };

                    foreach (var objectCategoryFilter in objectCategoryFilters)
                    {
                        IDirectorySearcher innerSearcher = BuildSearcherCore();
                        innerSearcher.SearchFilter = FilterBuilder.CreateAnded(innerSearcher.SearchFilter, objectCategoryFilter);
                        searchers.Add(innerSearcher);
                    }
                }
            }

            /// <summary>
            /// Creates an aggregated searcher on top of all searchers passed.
            /// </summary>
            /// <param name="searchers">searchers</param>
            /// <param name="trackDuplicates">trackDuplicates </param>
            /// <returns>aggregated searcher</returns>
            protected IDirectorySearcher CreateAggregatedSearcher(
                IList<IDirectorySearcher> searchers, bool trackDuplicates)
            {
                // A single searcher is returned unchanged, and trackDuplicates has no effect then.
                // Otherwise each searcher registers itself with a new aggregator from the backend
                // root DSE, and the aggregator's result searcher is returned. An empty list still
                // creates an aggregator, holding no searchers.
                if (searchers.Count == 1)
                {
                    return searchers[0];
                }

                var aggregator = BackendRootDse.CreateAggregator(trackDuplicates);

                foreach (var searcher in searchers)
                {
                    searcher.AddToAggregator(aggregator);
                }

                return aggregator.GetResultSearcher();
            }

            /// <summary>
            /// Used by the Descendants depth to remove the base object from a subtree search. A
            /// well-known key is first turned into its DN so the negated distinguishedName match
            /// has a real value; any other key supplies its own search filter, which is negated.
            /// </summary>
            protected string GetBaseObjectExcludeFilter(DirectoryObjectKey directoryObjectKey)
            {
                var wellKnownDirectoryObjectKey = directoryObjectKey as WellKnownDirectoryObjectKey;
                if (wellKnownDirectoryObjectKey != null)
                {
                    var directoryObjectDN = owner.objectProvider.GetWellKnownObjectDN(wellKnownDirectoryObjectKey.WellKnownDirectoryObject);
                    return FilterBuilder.CreateNegation(FilterBuilder.Create("distinguishedName", directoryObjectDN));
                }

                return FilterBuilder.CreateNegation(directoryObjectKey.ToSearchFilter());
            }

            /// <summary>
            /// Returns whatever configuration holds as top-level object; the My* builders treat
            /// null as no top-level node configured.
            /// </summary>
            protected IAdmTopWrapper GetTopLevelNode()
            {
                return owner.configurationUtils.GetTopLevelObject();
            }

            /// <summary>
            /// Looks up the authenticated user's domain, asks for the managed domains of the same
            /// forest, and returns a fast wrapper for each domain's default naming context in the
            /// order the domains come back.
            /// </summary>
            protected IList<IAdmTopWrapper> GetCurrentUserForestDomains()
            {
                var domains = new List<IAdmTopWrapper>();

                var userAccountInfo = owner.currentUserProvider.GetAuthUserInfo();

                var forestDomains = owner.managedDomainsUtils.GetDomainsFromSameForest(userAccountInfo.DomainName);

                for (var i = 0; i < forestDomains.Count; i++)
                {
                    var forestDomain = forestDomains[i];
                    var domainKey = new DNDirectoryObjectKey(forestDomain.DefaultNamingContext);
                    domains.Add(owner.objectProvider.GetObjectFast(domainKey));
                }

                return domains;
            }

            /// <summary>
            /// ANDs the configured common browsing filter with the given filter; subclasses
            /// override this to skip the browsing filter for their scope.
            /// </summary>
            protected virtual string AddBrowsingFilterOptionsFilter(string filter)
            {
                return FilterBuilder.CreateAnded(owner.configurationUtils.GetCommonBrowsingFilter(), filter);
            }
        }
        #endregion

        #region IncludeOnlyDirectorySearcherBuilder

        /// <summary>
        /// Base for builders whose scope carries an optional IncludeOnly descriptor restricting
        /// object types. It maps the descriptor to a SearchScopeDescriptorFilterBuilder, hands it
        /// to the subclass's BuildSearcherCore(filterBuilder), and for descriptors that can include
        /// domains adds a FindSelf searcher for each managed domain root in scope.
        /// </summary>
        private abstract class IncludeOnlyDirectorySearcherBuilder : DirectorySearcherBuilder
        {
            #region fields

            /// <summary>
            /// Result of resolving the descriptor's LDAP filter template; computed on first use and
            /// then shared by every filter builder of this builder.
            /// </summary>
            private string includeOnlyResolvedFilter;

            /// <summary>
            /// Created on the first BuildSearcherCore call and reused for later passes, so
            /// cacheable filter builders compute their filter only once per builder.
            /// </summary>
            private SearchScopeDescriptorFilterBuilder searchFilterBuilder;

            #endregion

            protected abstract IncludeOnlyDirectorySearchScope SearchScope { get; }

            /// <summary>
            /// Builds an instance of core <see cref="IDirectorySearcher"/>. Defines the objects and properties that should be returned in the search result.
            /// </summary>
            /// <param name="filterBuilder">Allows to build filter for a core <see cref="IDirectorySearcher"/>.</param>
            protected abstract IDirectorySearcher BuildSearcherCore(SearchScopeDescriptorFilterBuilder filterBuilder);

            /// <summary>
            /// Domains whose root objects may appear as results of this scope; an empty list means
            /// no domain searchers are added.
            /// </summary>
            protected abstract IList<ManagedDomain> GetManageDomainsBelongToScope();

            protected IncludeOnlyDirectorySearcherBuilder(string objectName, string ldapFilter, DirectorySearcherFactory owner)
                : base(objectName, ldapFilter, owner)
            {
            }

            protected sealed override void BuildNestedSearchers(IList<IDirectorySearcher> searchers)
            {
                // Domain searchers are wanted when there is no descriptor, when a generic
                // descriptor lists domainDns or is empty, or when a containers descriptor is not
                // limited to organizational units.
                var managedDomainsAdded = false;

                if (SearchScope.IncludeOnly == null)
                {
                    managedDomainsAdded = AddManagedDomainSearchers(searchers);
                }
                else if (SearchScope.IncludeOnly.DescriptorType == DirectoryObjectSearchScopeDescriptorType.Generic)
                {
                    // With an explicit type list, domain roots are added only if domainDns is
                    // among the types, compared without case; a type list without it adds no
                    // domain searcher.
                    var objectDescriptor = (GenericSearchScopeDescriptor)SearchScope.IncludeOnly;
                    if (objectDescriptor.ObjectTypes != null)
                    {
                        var hasDomainObject = false;
                        foreach (var objectType in objectDescriptor.ObjectTypes)
                        {
                            if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "domainDns"))
                            {
                                hasDomainObject = true;
                                break;
                            }
                        }

                        if (hasDomainObject)
                        {
                            managedDomainsAdded = AddManagedDomainSearchers(searchers);
                        }
                    }
                    else if (objectDescriptor.IsEmpty())
                    {
                        managedDomainsAdded = AddManagedDomainSearchers(searchers);
                    }
                }
                else if (SearchScope.IncludeOnly.DescriptorType == DirectoryObjectSearchScopeDescriptorType.Containers)
                {
                    var containerObjectDescriptor = (ContainersSearchScopeDescriptor)SearchScope.IncludeOnly;
                    if (!containerObjectDescriptor.IncludeOUOnly)
                    {
                        AddManagedDomainSearchers(searchers);
                    }
                }

                if (managedDomainsAdded)
                {
                    // The count taken before the base call marks where the name or category passes
                    // begin. Only those later searchers get the not-domainDns clause, because the
                    // domain roots are already returned by their own FindSelf searchers and would
                    // otherwise appear twice.
                    var searchersCount = searchers.Count;
                    base.BuildNestedSearchers(searchers);
                    var filter = FilterBuilder.CreateNegation(FilterBuilder.CreateObjectTypeFilter("domainDns"));
                    for (var i = searchersCount; i < searchers.Count; ++i)
                    {
                        var searcher = searchers[i];
                        searcher.SearchFilter = FilterBuilder.CreateAnded(searcher.SearchFilter, filter);
                    }
                }
                else
                {
                    base.BuildNestedSearchers(searchers);
                }
            }

            /// <summary>
            /// Sealed bridge from the base class's parameterless hook to the subclass's
            /// BuildSearcherCore(filterBuilder); the descriptor type picks the filter builder.
            /// </summary>
            protected sealed override IDirectorySearcher BuildSearcherCore()
            {
                // Without a descriptor a new NoScopeDescriptorFilterBuilder is made on each call;
                // its core filter is null, so it falls back to all readable object types.
                if (SearchScope.IncludeOnly == null)
                {
                    var searchFilterBuilder = new NoScopeDescriptorFilterBuilder(this);
                    return BuildSearcherCore(searchFilterBuilder);
                }

                // The builder is created once and kept in the field for later passes. The
                // Containers case stores nothing and builds its searcher again on every call.
                if (searchFilterBuilder == null)
                {
                    switch (SearchScope.IncludeOnly.DescriptorType)
                    {
                        case DirectoryObjectSearchScopeDescriptorType.Generic:
                            searchFilterBuilder =
                                new GenericSearchScopeDescriptorFilterBuilder(
                                    (GenericSearchScopeDescriptor)SearchScope.IncludeOnly, IncludeOnlyResolvedFilter,
                                    this);
                            break;
                        case DirectoryObjectSearchScopeDescriptorType.Containers:
                            var containerDescriptor = (ContainersSearchScopeDescriptor)SearchScope.IncludeOnly;
                            // Containers descriptors need one or two searchers rather than one
                            // filter builder, so this case returns its own searcher directly.
                            return BuildContainerScopeSearch(containerDescriptor, IncludeOnlyResolvedFilter);
                        case DirectoryObjectSearchScopeDescriptorType.EditExchangeProperty:
                            searchFilterBuilder =
                                new EditExchangePropertySearchScopeDescriptorFilterBuilder(
                                    (EditExchangePropertySearchScopeDescriptor)SearchScope.IncludeOnly,
                                    IncludeOnlyResolvedFilter, this);
                            break;
                        case DirectoryObjectSearchScopeDescriptorType.GroupTypes:
                            var groupTypesObjectDescriptor =
                                (GroupTypesSearchScopeDescriptor)SearchScope.IncludeOnly;
                            searchFilterBuilder = new GroupTypesSearchScopeDescriptorFilterBuilder(
                                groupTypesObjectDescriptor, IncludeOnlyResolvedFilter, this);
                            break;
                        case DirectoryObjectSearchScopeDescriptorType.PossibleParentGroups:
                            var parentGroupsObjectDescriptor =
                                (PossibleParentGroupsSearchScopeDescriptor)SearchScope.IncludeOnly;
                            searchFilterBuilder =
                                new PossibleParentGroupsSearchScopeDescriptorFilterBuilder(
                                    parentGroupsObjectDescriptor,
                                    IncludeOnlyResolvedFilter, this);
                            break;
                        case DirectoryObjectSearchScopeDescriptorType.DirectParentGroups:
                            var directParentObjectDescriptor =
                                (DirectParentGroupsSearchScopeDescriptor)SearchScope.IncludeOnly;
                            searchFilterBuilder =
                                new DirectParentGroupsSearchScopeDescriptorFilterBuilder(directParentObjectDescriptor,
                                    IncludeOnlyResolvedFilter, this);
                            break;
                        case DirectoryObjectSearchScopeDescriptorType.GroupMemberTypes:
                            searchFilterBuilder =
                                new GroupMemberTypesSearchScopeDescriptorFilterBuilder(
                                    (GroupMemberTypesSearchScopeDescriptor)SearchScope.IncludeOnly,
                                    IncludeOnlyResolvedFilter, this);
                            break;
                        case DirectoryObjectSearchScopeDescriptorType.PossibleGroupMembers:
                            searchFilterBuilder =
                                new PossibleGroupMembersSearchScopeDescriptorFilterBuilder(
                                    (PossibleGroupMembersSearchScopeDescriptor)SearchScope.IncludeOnly,
                                    IncludeOnlyResolvedFilter, this);
                            break;
                        case DirectoryObjectSearchScopeDescriptorType.LockedOutAccounts:
                            searchFilterBuilder =
                                new LockedOutAccountsSearchScopeDescriptorFilterBuilder(IncludeOnlyResolvedFilter,
                                    this);
                            break;
                        case DirectoryObjectSearchScopeDescriptorType.DirectoryAccounts:
                            var staleAccountsObjectDescriptor =
                                (DirectoryAccountsSearchScopeDescriptor)SearchScope.IncludeOnly;
                            searchFilterBuilder =
                                new DirectoryAccountSearchScopeDescriptorFilterBuilder(staleAccountsObjectDescriptor,
                                    IncludeOnlyResolvedFilter, this);
                            break;
                        case DirectoryObjectSearchScopeDescriptorType.ExchangeRecipients:
                            searchFilterBuilder =
                                new ExchangeRecipientsSearchScopeDescriptorFilterBuilder(
                                    (ExchangeRecipientsSearchScopeDescriptor)SearchScope.IncludeOnly,
                                    IncludeOnlyResolvedFilter, this);
                            break;
                        case DirectoryObjectSearchScopeDescriptorType.TotpEnrolledAccounts:
                            searchFilterBuilder = new TotpEnrolledAccountsSearchScopeDescriptorFilterBuilder((TotpEnrolledAccountsSearchScopeDescriptor)SearchScope.IncludeOnly, IncludeOnlyResolvedFilter, this);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // Reached with a stored filter builder for every descriptor type except
                // Containers, which returned above.
                return BuildSearcherCore(searchFilterBuilder);
            }

            /// <summary>
            /// Null when there is no descriptor or its template is empty. Otherwise the template's
            /// value references are resolved against the authenticated user, with values encoded
            /// for LDAP filters, and the result is stored; a null result is resolved again on the
            /// next read.
            /// </summary>
            private string IncludeOnlyResolvedFilter
            {
                get
                {
                    if (SearchScope.IncludeOnly == null || String.IsNullOrEmpty(SearchScope.IncludeOnly.LdapFilterTemplate))
                    {
                        return null;
                    }

                    if (includeOnlyResolvedFilter == null)
                    {
                        includeOnlyResolvedFilter = Owner.valueReferenceUtils.ResolveOnAuthUser(SearchScope.IncludeOnly.LdapFilterTemplate,
                            ResolveValueReferenceOptions.EncodeForLdapFilter);
                    }

                    return includeOnlyResolvedFilter;
                }
            }

            /// <summary>
            /// Base DNs below the configuration root get a wrapper restrictor that also treats
            /// 'container' as readable; every other base DN uses the factory's own restrictor. Both
            /// DNs are parsed with DN, so the comparison is by DN structure and not by string.
            /// </summary>
            protected IConfigurationRestrictor GetConfigurationRestrictor(string baseObjectDN)
            {
                var configurationBaseDN =
                    new DN(Owner.objectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ConfigurationRoot));

                var baseObjectDN2 = new DN(baseObjectDN);

                if (baseObjectDN2.IsDescendantOf(configurationBaseDN))
                {
                    return new ConfigurationObjectsRestrictor(Owner.configurationRestrictor);
                }

                return Owner.configurationRestrictor;
            }

            #region Manage domain searcher

            /// <summary>
            /// Virtual so the deleted-objects builder can return the Deleted Objects container
            /// under the domain instead of the domain root.
            /// </summary>
            protected virtual IAdmTopWrapper GetDefaultNamingContext(ManagedDomain managedDomain)
            {
                var domainKey = new DNDirectoryObjectKey(managedDomain.DefaultNamingContext);
                return Owner.objectProvider.GetObjectFast(domainKey);
            }

            /// <summary>
            /// Returns false only when the scope has no domains; once any exist it returns true
            /// even if the name test skips all of them. Each kept domain yields a FindSelf searcher
            /// on its root with the IncludeOnly filter, or match-all when there is none. Example:
            /// name 'dev' keeps dev.example.com and skips prod.example.com.
            /// </summary>
            private bool AddManagedDomainSearchers(IList<IDirectorySearcher> searchers)
            {
                var managedDomains = GetManageDomainsBelongToScope();
                if (managedDomains.Count == 0)
                {
                    return false;
                }

                foreach (var managedDomain in managedDomains)
                {
                    // IndexOf with OrdinalIgnoreCase is a substring test, so the name may occur
                    // anywhere in the domain name and case is ignored.
                    if (!String.IsNullOrEmpty(ObjectName) &&
                        managedDomain.Name.IndexOf(ObjectName, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        continue;
                    }

                    var domainObject = GetDefaultNamingContext(managedDomain);
                    var searcher = domainObject.FindSelf();
                    searcher.SearchFilter = IncludeOnlyResolvedFilter ?? "(objectClass=*)";
                    searchers.Add(searcher);
                }
                return true;
            }

            #endregion

            #region Search scope: ContainersSearchScopeDescriptorFilterBuilder

            /// <summary>
            /// Turns a containers descriptor into one or two searchers. OU-only restricts results
            /// to organizationalUnit. Otherwise the configured container types are used without
            /// domainDns, since domain roots come from the domain searchers, and the mode decides
            /// how plain containers are treated.
            /// </summary>
            private IDirectorySearcher BuildContainerScopeSearch(ContainersSearchScopeDescriptor containerDescriptor, string additionalFilter)
            {
                if (containerDescriptor.IncludeOUOnly)
                {
                    var objectTypes = new[] {"organizationalUnit"};
                    var filterBuilder = new SpecificObjectTypesFilterBuilder(objectTypes, additionalFilter, this);
                    return BuildSearcherCore(filterBuilder);
                }

                var allContainerObjectTypes = Owner.configurationUtils.GetContainerObjectTypes();
                // Domain node is managed separately when built searcher
                allContainerObjectTypes.Remove("domainDns");

                switch (containerDescriptor.IncludeContainersMode)
                {
                    case IncludeContainersMode.Default:
                        var defaultFilterBuilder = new SpecificObjectTypesFilterBuilder(allContainerObjectTypes,
                            additionalFilter, this);
                        return BuildSearcherCore(defaultFilterBuilder);
                    case IncludeContainersMode.Exclude:
                        // Exclude mode drops the plain container type entirely; the other
                        // container types remain.
                        allContainerObjectTypes.Remove("container");
                        var noContainerFilterBuilder = new SpecificObjectTypesFilterBuilder(allContainerObjectTypes,
                            additionalFilter, this);
                        return BuildSearcherCore(noContainerFilterBuilder);
                    case IncludeContainersMode.IncludeAtEnd:
                        // IncludeAtEnd builds a second searcher for the plain container type,
                        // added after the main one, so these objects follow the other container
                        // types in the merged result. If the type list had no 'container', only
                        // the main searcher exists and it is returned unchanged.
                        var searchers = new List<IDirectorySearcher>(2);
                        var containerRemoved = allContainerObjectTypes.Remove("container");
                        var mainSearcher = BuildSearcherCore(
                            new SpecificObjectTypesFilterBuilder(allContainerObjectTypes, additionalFilter, this));
                        searchers.Add(mainSearcher);
                        if (containerRemoved)
                        {
                            var lostAndFoundSearcher = BuildSearcherCore(
                                new SpecificObjectTypesFilterBuilder(new[] {"container"}, additionalFilter, this));
                            searchers.Add(lostAndFoundSearcher);
                        }

                        return CreateAggregatedSearcher(searchers, false);
                    default:
                        throw new NotSupportedException();
                }
            }

            /// <summary>
            /// Produces the object-type part of a scope searcher's filter for a given base DN and
            /// restrictor, ANDed with the resolved IncludeOnly filter. GetSearchResultFilter lets a
            /// subclass supply a filter applied to results after the search; the base supplies
            /// none.
            /// </summary>
            protected abstract class SearchScopeDescriptorFilterBuilder
            {
                #region fields

                private DirectorySearcherBuilder owner;
                private string additionalLdapFilter;
                #endregion

                public abstract string BuildFilter(string baseObjectDN, IConfigurationRestrictor configurationRestrictor);

                protected SearchScopeDescriptorFilterBuilder(string additionalLdapFilter, DirectorySearcherBuilder owner)
                {
                    this.additionalLdapFilter = additionalLdapFilter;
                    this.owner = owner;
                }

                protected string AdditionalLdapFilter
                {
                    get { return additionalLdapFilter; }
                }

                protected DirectorySearcherBuilder Owner
                {
                    get { return owner; }
                }

                public virtual DirectorySearchResultFilter GetSearchResultFilter()
                {
                    return null;
                }

                /// <summary>
                /// Creates a LDAP filter based on object types that are considered readable by configuration restrictor.
                /// </summary>
                /// <param name="configurationRestrictor"><see cref="IConfigurationRestrictor"/> that defines what object types are readable.</param>
                /// <returns>LDAP filter.</returns>
                protected string CreateAllReadableObjectTypesFilter(IConfigurationRestrictor configurationRestrictor)
                {
                    // Forwards to the owning builder so restrictor handling, including a null type
                    // list, stays in one place.
                    return owner.CreateAllReadableObjectTypesFilter(configurationRestrictor);
                }
            }

            /// <summary>
            /// Builds the filter on the first BuildFilter call and returns that same string on
            /// every later call, whatever base DN or restrictor is passed then. An empty core
            /// filter is replaced by the all-readable-types filter before the IncludeOnly filter is
            /// ANDed in.
            /// </summary>
            private abstract class CacheableSearchScopeDescriptorFilterBuilder : SearchScopeDescriptorFilterBuilder
            {
                private string resultFilter;

                public sealed override string BuildFilter(string baseObjectDN, IConfigurationRestrictor configurationRestrictor)
                {
                    if (resultFilter == null)
                    {
                        var filter = BuildFilterCore(configurationRestrictor);
                        if (String.IsNullOrEmpty(filter))
                        {
                            // create default one
                            filter = CreateAllReadableObjectTypesFilter(configurationRestrictor);
                        }
                        resultFilter = FilterBuilder.CreateAnded(filter, AdditionalLdapFilter);
                    }

                    return resultFilter;
                }

                protected CacheableSearchScopeDescriptorFilterBuilder(string additionalLdapFilter, DirectorySearcherBuilder owner)
                    : base(additionalLdapFilter, owner)
                {
                }

                protected abstract string BuildFilterCore(IConfigurationRestrictor configurationRestrictor);
            }

            /// <summary>
            /// Builds object search filter for case when no scope descriptor is specified.
            /// </summary>
            private class NoScopeDescriptorFilterBuilder : CacheableSearchScopeDescriptorFilterBuilder
            {
                /// <summary>
                /// Passes no extra filter; its core filter is null, so BuildFilter falls back to
                /// all readable object types.
                /// </summary>
                public NoScopeDescriptorFilterBuilder(DirectorySearcherBuilder owner)
                    : base(null, owner)
                {
                }

                protected override string BuildFilterCore(IConfigurationRestrictor configurationRestrictor)
                {
                    return null;
                }
            }

            /// <summary>
            /// Builds generic object search filter.
            /// </summary>
            private class GenericSearchScopeDescriptorFilterBuilder : CacheableSearchScopeDescriptorFilterBuilder
            {
                private GenericSearchScopeDescriptor objectDescriptor;

                public GenericSearchScopeDescriptorFilterBuilder(GenericSearchScopeDescriptor objectDescriptor, string additionalLdapFilter, DirectorySearcherBuilder owner)
                    : base(additionalLdapFilter, owner)
                {
                    this.objectDescriptor = objectDescriptor;
                }

                /// <summary>
                /// An empty descriptor returns null, which the cacheable base replaces with all
                /// readable types. Otherwise each selected and readable category adds one
                /// alternative inside (| ...). If no alternative was added the result matches
                /// nothing instead of everything.
                /// </summary>
                protected override string BuildFilterCore(IConfigurationRestrictor configurationRestrictor)
                {
                    if (objectDescriptor.IsEmpty())
                    {
                        return null;
                    }

                    var hasObjectType = false;

                    var sb = new StringBuilder();
                    sb.Append("(|");

                    if (objectDescriptor.IncludeGroups() && configurationRestrictor.IsObjectTypeReadable("group"))
                    {
                        var baseGroupFilter = Owner.CreateObjectTypeFilter("group");
                        string groupTypeFilter = null;
                        // The groupType high bit, passed as int.MinValue, must be set for
                        // security-only and must be clear for distribution-only. With both or
                        // neither selected, no type clause is added and all group types pass.
                        if (objectDescriptor.SecurityGroups && !objectDescriptor.DistributionGroups)
                        {
                            // Show only security enabled groups
                            groupTypeFilter = FilterBuilder.CreateBitAndMatch("groupType", int.MinValue);
                        }

                        if (!objectDescriptor.SecurityGroups && objectDescriptor.DistributionGroups)
                        {
                            // Show only distribution groups
                            groupTypeFilter = FilterBuilder.CreateNegation(
                                    FilterBuilder.CreateBitAndMatch(
                                        "groupType", int.MinValue));
                        }

                        // resolve group sope filter
                        var groupFlags = 0;

                        if (objectDescriptor.LocalGroups)
                        {
                            groupFlags |= 4;
                        }

                        if (objectDescriptor.GlobalGroups)
                        {
                            groupFlags |= 2;
                        }

                        if (objectDescriptor.UniversalGroups)
                        {
                            groupFlags |= 8;
                        }

                        string groupScopeFilter = null;

                        if (groupFlags != 0)
                        {
                            groupScopeFilter = FilterBuilder.CreateBitORMatch("groupType", groupFlags);
                        }

                        // The group alternative becomes (& group-filter type-clause scope-clause)
                        // when either clause exists, otherwise the plain group filter.
                        if (!String.IsNullOrEmpty(groupTypeFilter) || !String.IsNullOrEmpty(groupScopeFilter))
                        {
                            sb.Append("(&");
                            sb.Append(baseGroupFilter);

                            if (!String.IsNullOrEmpty(groupTypeFilter))
                            {
                                sb.Append(groupTypeFilter);
                            }

                            if (!String.IsNullOrEmpty(groupScopeFilter))
                            {
                                sb.Append(groupScopeFilter);
                            }

                            sb.Append(")");
                        }
                        else
                        {
                            sb.Append(baseGroupFilter);
                        }

                        hasObjectType = true;
                    }

                    if (objectDescriptor.IncludeUsers() && configurationRestrictor.IsObjectTypeReadable("user"))
                    {
                        var baseUserFilter = Owner.CreateObjectTypeFilter("user");
                        string userTypeFilter = null;
                        // Bit 2 of userAccountControl is treated as disabled: disabled-only
                        // requires it set, enabled-only requires it clear, and both or neither add
                        // no clause. The computer block below applies the same rule.
                        if (!objectDescriptor.EnabledUsers && objectDescriptor.DisabledUsers)
                        {
                            userTypeFilter = FilterBuilder.CreateBitAndMatch("userAccountControl", 2);
                        }

                        if (objectDescriptor.EnabledUsers && !objectDescriptor.DisabledUsers)
                        {
                            userTypeFilter = FilterBuilder.CreateNegation(
                                    FilterBuilder.CreateBitAndMatch("userAccountControl", 2));
                        }

                        if (!String.IsNullOrEmpty(userTypeFilter))
                        {
                            sb.Append(FilterBuilder.CreateAnded(baseUserFilter, userTypeFilter));
                        }
                        else
                        {
                            sb.Append(baseUserFilter);
                        }

                        hasObjectType = true;
                    }

                    if (objectDescriptor.IncludeComputers() && configurationRestrictor.IsObjectTypeReadable("computer"))
                    {
                        var baseComputerFilter = Owner.CreateObjectTypeFilter("computer");
                        string computerTypeFilter = null;
                        if (!objectDescriptor.EnabledComputers && objectDescriptor.DisabledComputers)
                        {
                            computerTypeFilter = FilterBuilder.CreateBitAndMatch("userAccountControl", 2);
                        }

                        if (objectDescriptor.EnabledComputers && !objectDescriptor.DisabledComputers)
                        {
                            computerTypeFilter = FilterBuilder.CreateNegation(
                                    FilterBuilder.CreateBitAndMatch("userAccountControl", 2));
                        }

                        if (!String.IsNullOrEmpty(computerTypeFilter))
                        {
                            sb.Append(FilterBuilder.CreateAnded(baseComputerFilter, computerTypeFilter));
                        }
                        else
                        {
                            sb.Append(baseComputerFilter);
                        }

                        hasObjectType = true;
                    }

                    // Listed types are kept only if readable. The ignore-case HashSet drops
                    // repeats such as 'User' and 'user' before the OR filter is built.
                    if (objectDescriptor.ObjectTypes != null)
                    {
                        var objectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var objectType in objectDescriptor.ObjectTypes)
                        {
                            if (configurationRestrictor.IsObjectTypeReadable(objectType))
                            {
                                objectTypes.Add(objectType);
                            }
                        }

                        if (objectTypes.Count > 0)
                        {
                            sb.Append(Owner.CreateObjectTypesFilter(objectTypes));
                            hasObjectType = true;
                        }
                    }

                    // Excluded types are added as one negated alternative, with no readability
                    // check, and they count as an object type for the final result.
                    if (objectDescriptor.ExcludeObjectTypes != null && objectDescriptor.ExcludeObjectTypes.Length > 0)
                    {
                        sb.Append(
                            FilterBuilder.CreateNegation(Owner.CreateObjectTypesFilter(objectDescriptor.ExcludeObjectTypes))
                        );

                        hasObjectType = true;
                    }

                    sb.Append(")");

                    return hasObjectType ? sb.ToString() : FilterBuilder.CreateNegation("(objectClass=*)");
                }
            }

            /// <summary>
            /// Builds object search filter for specified list with object types.
            /// </summary>
            private class SpecificObjectTypesFilterBuilder : CacheableSearchScopeDescriptorFilterBuilder
            {
                #region fields

                private IEnumerable<string> objectTypes;
                #endregion

                public SpecificObjectTypesFilterBuilder(IEnumerable<string> objectTypes, string additionalLdapFilter, DirectorySearcherBuilder owner) : base(additionalLdapFilter, owner)
                {
                    this.objectTypes = objectTypes;
                }

                /// <summary>
                /// Keeps the listed types that are readable, in list order. When none are,
                /// CreateObjectTypesFilter returns a match-nothing filter, which is not empty, so
                /// the cacheable base does not fall back to all readable types.
                /// </summary>
                protected override string BuildFilterCore(IConfigurationRestrictor configurationRestrictor)
                {
                    var filteredObjectTypes = new List<string>();
                    foreach (var objectType in objectTypes)
                    {
                        if (!configurationRestrictor.IsObjectTypeReadable(objectType))
                        {
                            continue;
                        }
                        filteredObjectTypes.Add(objectType);
                    }

                    return Owner.CreateObjectTypesFilter(filteredObjectTypes);
                }
            }

            /// <summary>
            /// Builds object search filter for specified <see cref="EditExchangePropertySearchScopeDescriptor"/> object.
            /// </summary>
            private class EditExchangePropertySearchScopeDescriptorFilterBuilder : SearchScopeDescriptorFilterBuilder
            {
                private EditExchangePropertySearchScopeDescriptor scopeDescriptor;

                /// <summary>
                /// Fixed LDAP filters chosen by recipient location and filter type; their
                /// msExchRecipientTypeDetails bit-OR tests use the masks as written.
                /// </summary>
                private const string GeneralRecipientsFilter = "(&(|(objectCategory=group)(objectCategory=person)(objectCategory=msExchDynamicDistributionList))" +
                    "(|(&(!(msExchUserAccountControl=2))" +
                        "(!(msExchRecipientTypeDetails=*)))" +
                        "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2261300283391))" +
                    "(mail=*)" +
                    "(mailNickname=*))";

                private const string GeneralRecipientsOnlineFilter = "(|(&(|(objectCategory=group)(&(objectCategory=person)(objectClass=contact)))" +
                    "(mail=*))" +
                    "(&(&(objectClass=user)(objectCategory=person))" +
                        "(|(!(msExchRecipientTypeDetails=*))" +
                        "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2261302444221))))";

                private const string SendOnBehalfOfTrusteesFilter = "(&(objectClass=user)(mail=*)" +
                    "(|(&(!(msExchUserAccountControl=2))" +
                        "(!(msExchRecipientTypeDetails=*)))" +
                        "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2147483787))" +
                    "(mailNickname=*))";

                private const string SendOnBehalfOfTrusteesOnlineFilter = "(&(sAMAccountType=805306368)" +
                    "(|(!(msExchRecipientTypeDetails=*))" +
                    "(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))";

                private const string GroupModeratorsFilter = "(&(objectCategory=person)(mail=*)" +
                    "(|(&(!(msExchUserAccountControl=2))" +
                        "(!(msExchRecipientTypeDetails=*)))" +
                        "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=36507222223))" +
                    "(mailNickname=*))";

                private const string GroupModeratorsOnlineFilter = "(&(objectCategory=person)" +
                    "(|(!(msExchRecipientTypeDetails=*))" +
                    "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=36507222221)))";

                private const string CalendarPermissionsTrusteesFilter = "(|(&(sAMAccountType=805306368)" +
                    "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2147483787))" +
                    "(&(objectCategory=group)" +
                    "(groupType:1.2.840.113556.1.4.803:=2147483648)" +
                    "(mail=*)" +
                    "(mailNickname=*)))";

                private const string CalendarPermissionsTrusteesOnlineFilter = "(|(&(sAMAccountType=805306368)" +
                    "(|(!(msExchRecipientTypeDetails=*))" +
                    "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2147483787)))" +
                    "(&(objectCategory=group)" +
                    "(groupType:1.2.840.113556.1.4.803:=2147483648)" +
                    "(mail=*)))";

                public EditExchangePropertySearchScopeDescriptorFilterBuilder(EditExchangePropertySearchScopeDescriptor scopeDescriptor, string additionalLdapFilter, DirectorySearcherBuilder owner) : base(additionalLdapFilter, owner)
                {
                    this.scopeDescriptor = scopeDescriptor;
                }

                /// <summary>
                /// Not cached: the external case depends on the base object's domain, so the filter
                /// is rebuilt on every call. An empty core filter falls back to all readable types
                /// before the IncludeOnly filter is ANDed in.
                /// </summary>
                public override string BuildFilter(string baseObjectDN, IConfigurationRestrictor configurationRestrictor)
                {
                    var filter = BuildFilterCore(baseObjectDN, configurationRestrictor);
                    if (String.IsNullOrEmpty(filter))
                    {
                        // create default one
                        filter = CreateAllReadableObjectTypesFilter(configurationRestrictor);
                    }
                    return FilterBuilder.CreateAnded(filter, AdditionalLdapFilter);
                }


                private string BuildFilterCore(string baseObjectDN, IConfigurationRestrictor configurationRestrictor)
                {
                    // Recipient location picks the family of filters; any other location yields a
                    // filter matching no objects.
                    switch (scopeDescriptor.RecipientLocation)
                    {
                        case ADM_EXCHANGERECIPIENTLOCATION_ENUM.adm_exchange_recipient_location_AllExternal:
                            return BuildExternalFilter(baseObjectDN, configurationRestrictor);
                        case ADM_EXCHANGERECIPIENTLOCATION_ENUM.adm_exchange_recipient_location_Cloud:
                            return BuildOnlineFilter(configurationRestrictor);
                        case ADM_EXCHANGERECIPIENTLOCATION_ENUM.adm_exchange_recipient_location_OnPremise:
                            return BuildOnPremiseFilter(configurationRestrictor);
                        default:
                            return FilterBuilder.CreateNoObjectFilter();
                    }

                }

                /// <summary>
                /// When a linked mailbox domain is set, the names of all domains in its forest are
                /// collected without case, and the base object's domain is looked up among them. No
                /// linked mailbox domain, or a base domain outside that forest, means the
                /// non-same-forest branch is taken.
                /// </summary>
                private string BuildExternalFilter(string baseObjectDN, IConfigurationRestrictor configurationRestrictor)
                {
                    var baseObjectDomain = Owner.Owner.managedDomainsUtils.GetObjectDomain(baseObjectDN);

                    HashSet<string> sameForestDomainNames = null;
                    if (!String.IsNullOrEmpty(scopeDescriptor.LinkedMailboxDomain))
                    {
                        sameForestDomainNames =
                            new HashSet<string>(
                                Owner.Owner.managedDomainsUtils.GetDomainsFromSameForest(scopeDescriptor.LinkedMailboxDomain)
                                    .Select(x => x.Name), StringComparer.OrdinalIgnoreCase);
                    }

                    var hasSameForestDomains =
                        sameForestDomainNames != null && sameForestDomainNames.Contains(baseObjectDomain.Name);
                    // Same-forest General, SendOnBehalfOfTrustees and SendAsFullAccessTrustees use
                    // filters shared with the on-premises path; the remaining branches return the
                    // user-account filter or the external SendAs filter.
                    switch (scopeDescriptor.FilterType)
                    {
                        case EditExchangePropertyFilterType.General:
                            if (hasSameForestDomains)
                            {
                                return GeneralRecipientsFilter;
                            }
                            
                            return SendOnBehalfOfTrusteesOnlineFilter;
                        case EditExchangePropertyFilterType.SendOnBehalfOfTrustees:
                            if (hasSameForestDomains)
                            {
                                return SendOnBehalfOfTrusteesFilter;
                            }

                            return SendOnBehalfOfTrusteesOnlineFilter;
                        case EditExchangePropertyFilterType.SendAsFullAccessTrustees:
                            if (hasSameForestDomains)
                            {
                                return BuildSendAsFullAccessTrusteesFilter(false, configurationRestrictor);
                            }

                            return BuildSendAsFullAccessTrusteesExternalFilter(configurationRestrictor);
                        case EditExchangePropertyFilterType.CalendarPermissionsTrustees:
                            return SendOnBehalfOfTrusteesOnlineFilter;
                        default:
                            return SendOnBehalfOfTrusteesOnlineFilter;
                    }
                }



                /// <summary>
                /// Cloud location maps each filter type to its online constant or builder; unlisted
                /// types use the general online filter.
                /// </summary>
                private string BuildOnlineFilter(IConfigurationRestrictor configurationRestrictor)
                {
                    switch (scopeDescriptor.FilterType)
                    {
                        case EditExchangePropertyFilterType.General:
                            return GeneralRecipientsOnlineFilter;
                        case EditExchangePropertyFilterType.SendOnBehalfOfTrustees:
                            return SendOnBehalfOfTrusteesOnlineFilter;
                        case EditExchangePropertyFilterType.GroupModerators:
                            return GroupModeratorsOnlineFilter;
                        case EditExchangePropertyFilterType.SendAsFullAccessTrustees:
                            return BuildSendAsFullAccessTrusteesFilter(true, configurationRestrictor);
                        case EditExchangePropertyFilterType.CalendarPermissionsTrustees:
                            return CalendarPermissionsTrusteesOnlineFilter;
                        default:
                            return GeneralRecipientsOnlineFilter;
                    }
                }

                /// <summary>
                /// On-premises location maps each filter type to its on-premises constant or
                /// builder; unlisted types use the general recipients filter.
                /// </summary>
                private string BuildOnPremiseFilter(IConfigurationRestrictor configurationRestrictor)
                {
                    switch (scopeDescriptor.FilterType)
                    {
                        case EditExchangePropertyFilterType.General:
                            return GeneralRecipientsFilter;
                        case EditExchangePropertyFilterType.SendOnBehalfOfTrustees:
                            return SendOnBehalfOfTrusteesFilter;
                        case EditExchangePropertyFilterType.GroupModerators:
                            return GroupModeratorsFilter;
                        case EditExchangePropertyFilterType.SendAsFullAccessTrustees:
                            return BuildSendAsFullAccessTrusteesFilter(false, configurationRestrictor);
                        case EditExchangePropertyFilterType.CalendarPermissionsTrustees:
                            return CalendarPermissionsTrusteesFilter;
                        default:
                            return GeneralRecipientsFilter;
                    }
                }

                /// <summary>
                /// Users come from the user-account filter; groups must have the security bit and
                /// scope bit 2 or 8, the global and universal bits as mapped in the generic
                /// builder. Parts are ORed through FilterBuilder, and when neither type is readable
                /// the filter matches nothing.
                /// </summary>
                private string BuildSendAsFullAccessTrusteesExternalFilter(IConfigurationRestrictor configurationRestrictor)
                {
                    var filters = new List<string>();
                    if (configurationRestrictor.IsObjectTypeReadable("user"))
                    {
                        filters.Add(SendOnBehalfOfTrusteesOnlineFilter);
                    }

                    if (configurationRestrictor.IsObjectTypeReadable("group"))
                    {
                        // Only security enabled groups
                        var securityGroupFilter = FilterBuilder.CreateBitAndMatch("groupType",
                            int.MinValue);
                        var groupScopeFilter = FilterBuilder.CreateBitORMatch("groupType",
                            2 | 8);

                        filters.Add($"(&{securityGroupFilter}{groupScopeFilter})");
                    }

                    return filters.Count == 0 ? "(!(objectClass=*))" : FilterBuilder.CreateFromParts("|", filters.ToArray());
                }

                /// <summary>
                /// Online or on-premises user clause plus security groups. With one readable type
                /// its clause is returned alone, with two they are wrapped in (| ...), and with
                /// none nothing matches.
                /// </summary>
                private string BuildSendAsFullAccessTrusteesFilter(bool exchangeOnline, IConfigurationRestrictor configurationRestrictor)
                {
                    List<string> filters = new List<string>();
                    if (configurationRestrictor.IsObjectTypeReadable("user"))
                    {
                        if (exchangeOnline)
                        {
                            filters.Add(SendOnBehalfOfTrusteesOnlineFilter);
                        }
                        else
                        {
                            filters.Add("(&(sAMAccountType=805306368)(|(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2147483787)(!(msExchRecipientTypeDetails=*))))");
                        }
                    }
                    if (configurationRestrictor.IsObjectTypeReadable("group"))
                    {
                        filters.Add("(&(objectCategory=group)(groupType:1.2.840.113556.1.4.803:=2147483648))");
                    }

                    if (filters.Count == 0)
                    {
                        return "(!(objectClass=*))";
                    }
                    if (filters.Count == 1)
                    {
                        return filters[0];
                    }

                    StringBuilder resultingFilter = new StringBuilder();
                    resultingFilter.Append("(|");

                    foreach (string filter in filters)
                    {
                        resultingFilter.Append(filter);
                    }
                    resultingFilter.Append(")");

                    return resultingFilter.ToString();
                }

            }

            /// <summary>
            /// Builds a filter for Exchange recipients of the selected kinds. Not cached, since the
            /// organization type can depend on the base object's domain.
            /// </summary>
            private class ExchangeRecipientsSearchScopeDescriptorFilterBuilder : SearchScopeDescriptorFilterBuilder
            {
                private ExchangeRecipientsSearchScopeDescriptor scopeDescriptor;

                private const string MailEnabledGroupsFilter = "(&(objectCategory=group)(mail=*)(mailNickname=*))";
                private const string MailEnabledGroupsOnlineFilter = "(&(objectCategory=group)(mail=*))";

                private const string MailEnabledUsersFilter = "(&(sAMAccountType=805306368)(mailNickname=*)(mail=*)(!(homeMDB=*))" +
                    "(|(!(msExchRecipientTypeDetails=*))" +
                    "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=128)))";

                private const string MailEnabledUsersOnlineFilter = "(&(sAMAccountType=805306368)" +
                    "(!(homeMDB=*))" +
                    "(|(!(msExchRecipientTypeDetails=*))" +
                    "(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=9133247954944))))";

                private const string MailEnabledContactsFilter = "(&(objectCategory=person)(objectClass=contact)(mail=*)(mailNickname=*))";
                private const string MailEnabledContactsOnlineFilter = "(&(objectCategory=person)(objectClass=contact)(mail=*))";

                private const string MailEnabledUserOrContactFilter = "(|(&(objectCategory=person)(objectClass=contact)(mail=*)(mailNickname=*))" +
                    "(&(sAMAccountType=805306368)(mailNickname=*)(mail=*)(!(homeMDB=*))" +
                    "(|(!(msExchRecipientTypeDetails=*))" +
                    "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=128))))";

                private const string MailEnabledUserOrContactOnlineFilter =
                    "(|(&(objectCategory=person)(objectClass=contact)(mail=*))" +
                    "(&(sAMAccountType=805306368)(!(homeMDB=*))" +
                    "(|(!(msExchRecipientTypeDetails=*))" +
                    "(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=9133247954944)))))";

                public ExchangeRecipientsSearchScopeDescriptorFilterBuilder(ExchangeRecipientsSearchScopeDescriptor scopeDescriptor, string additionalLdapFilter, DirectorySearcherBuilder owner) : base(additionalLdapFilter, owner)
                {
                    this.scopeDescriptor = scopeDescriptor;
                }

                public override string BuildFilter(string baseObjectDN, IConfigurationRestrictor configurationRestrictor)
                {
                    // A None organization type, or no recipient kind with a readable object class,
                    // ends with a match-nothing filter before any part is built.
                    var organizationType = GetExchangeOrganizationTypes(baseObjectDN, scopeDescriptor.RecipientLocation);
                    if (organizationType == ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_None)
                    {
                        return FilterBuilder.CreateNoObjectFilter();
                    }

                    var filterParts = new List<string>();

                    var categoryFilterParts = new List<string>();

                    var requiredRecipientType = GetRequiredRecipientTypes(configurationRestrictor);
                    if (requiredRecipientType == ExchangeRecipientTypes.None)
                    {
                        return FilterBuilder.CreateNoObjectFilter();
                    }

                    // Each selected kind adds one alternative. Parts that come back empty, such as
                    // linked mailboxes without on-premises Exchange, are skipped.
                    if ((requiredRecipientType & ExchangeRecipientTypes.UserMailbox) > 0)
                    {
                        // PersonalRecM
                        var userMailboxFilter = BuildUserMailboxesFilter(organizationType);
                        if (!String.IsNullOrEmpty(userMailboxFilter))
                        {
                            categoryFilterParts.Add(userMailboxFilter);
                        }
                    }

                    if ((requiredRecipientType & ExchangeRecipientTypes.SharedMailbox) > 0)
                    {
                        // SharedM
                        var sharedMailboxFilter = BuildSharedMailboxesFilter(organizationType);
                        if (!String.IsNullOrEmpty(sharedMailboxFilter))
                        {
                            categoryFilterParts.Add(sharedMailboxFilter);
                        }
                    }

                    if ((requiredRecipientType & ExchangeRecipientTypes.LinkedMailbox) > 0)
                    {
                        // LinkM
                        var linkedMailboxFilter = BuildLinkedMailboxesFilter(organizationType);
                        if (!String.IsNullOrEmpty(linkedMailboxFilter))
                        {
                            categoryFilterParts.Add(linkedMailboxFilter);
                        }
                    }
                    if ((requiredRecipientType & ExchangeRecipientTypes.RoomMailbox) > 0)
                    {
                        // RoomM
                        var roomMailboxFilter = BuildResourceMailboxesFilter(organizationType, 16L, 8589934592L);
                        if (!String.IsNullOrEmpty(roomMailboxFilter))
                        {
                            categoryFilterParts.Add(roomMailboxFilter);
                        }
                    }
                    if ((requiredRecipientType & ExchangeRecipientTypes.EquipmentMailbox) > 0)
                    {
                        // EquipmentM
                        var equipmentMailboxFilter = BuildResourceMailboxesFilter(organizationType, 32L,
                            17179869184L);
                        if (!String.IsNullOrEmpty(equipmentMailboxFilter))
                        {
                            categoryFilterParts.Add(equipmentMailboxFilter);
                        }
                    }
                    if ((requiredRecipientType & ExchangeRecipientTypes.MailEnabledGroups) > 0)
                    {
                        // MailEG
                        var mailGroupFilter = BuildMailEnabledFilter(organizationType, MailEnabledGroupsOnlineFilter, MailEnabledGroupsFilter);
                        if (!String.IsNullOrEmpty(mailGroupFilter))
                        {
                            categoryFilterParts.Add(mailGroupFilter);
                        }
                    }
                    if ((requiredRecipientType & ExchangeRecipientTypes.MailEnabledUsers) > 0)
                    {
                        // MailEU
                        var mailUserFilter = BuildMailEnabledFilter(organizationType, MailEnabledUsersOnlineFilter, MailEnabledUsersFilter);
                        if (!String.IsNullOrEmpty(mailUserFilter))
                        {
                            categoryFilterParts.Add(mailUserFilter);
                        }
                    }
                    if ((requiredRecipientType & ExchangeRecipientTypes.MailEnabledContacts) > 0)
                    {
                        // MailEC
                        var mailContactFilter = BuildMailEnabledFilter(organizationType, MailEnabledContactsOnlineFilter, MailEnabledContactsFilter);
                        if (!String.IsNullOrEmpty(mailContactFilter))
                        {
                            categoryFilterParts.Add(mailContactFilter);
                        }
                    }
                    if ((requiredRecipientType & ExchangeRecipientTypes.MailEnabledUserOrContact) > 0)
                    {
                        // ECMailEU
                        var mailUserOrContactFilter = BuildMailEnabledFilter(organizationType, MailEnabledUserOrContactOnlineFilter, MailEnabledUserOrContactFilter);
                        if (!String.IsNullOrEmpty(mailUserOrContactFilter))
                        {
                            categoryFilterParts.Add(mailUserOrContactFilter);
                        }
                    }

                    // Kinds are ORed. If combining yields an empty string, no kind produced a
                    // part, and the result matches nothing.
                    var recipientCategoryFilter = FilterBuilder.CreateFromParts("|", categoryFilterParts.ToArray());

                    if (String.IsNullOrEmpty(recipientCategoryFilter))
                    {
                        return FilterBuilder.CreateNoObjectFilter();
                    }

                    filterParts.Add(recipientCategoryFilter);

                    // Archive-only requires msExchArchiveDatabaseLink to be present, ANDed with
                    // the kind alternatives.
                    if (scopeDescriptor.IsArchiveOnly)
                    {
                        filterParts.Add("(msExchArchiveDatabaseLink=*)");
                    }

                    var searchFilter = FilterBuilder.CreateFromParts("&", filterParts.ToArray());
                    return FilterBuilder.CreateAnded(searchFilter, AdditionalLdapFilter);
                }

                /// <summary>
                /// Scans every ExchangeRecipientTypes value; with no kinds selected, all are
                /// candidates. A kind is kept if at least one object class from GetObjectClass is
                /// readable. Example: MailEnabledUserOrContact with only contact readable is still
                /// kept. None maps to no classes and is never kept.
                /// </summary>
                private ExchangeRecipientTypes GetRequiredRecipientTypes(
                    IConfigurationRestrictor configurationRestrictor)
                {
                    var requiredTypes = ExchangeRecipientTypes.None;

                    foreach (ExchangeRecipientTypes recipientType in Enum.GetValues(typeof(ExchangeRecipientTypes)))
                    {
                        if (scopeDescriptor.RecipientTypes == ExchangeRecipientTypes.None ||
                            ((scopeDescriptor.RecipientTypes & recipientType) > 0))
                        {
                            var objectClasses = GetObjectClass(recipientType);
                            foreach (var objectClass in objectClasses)
                            {
                                if (configurationRestrictor.IsObjectTypeReadable(objectClass))
                                {
                                    requiredTypes |= recipientType;
                                    break;
                                }
                            }
                        }
                    }

                    return requiredTypes;
                }

                /// <summary>
                /// Object classes whose readability decides whether a recipient kind is searched; a
                /// value not listed gives an empty array.
                /// </summary>
                private string[] GetObjectClass(ExchangeRecipientTypes mailboxType)
                {
                    var objectClasses = new List<string>();

                    switch (mailboxType)
                    {
                        case ExchangeRecipientTypes.UserMailbox:
                        case ExchangeRecipientTypes.SharedMailbox:
                            objectClasses.Add("user");
                            break;
                        case ExchangeRecipientTypes.LinkedMailbox:
                            objectClasses.Add("adm-LinkedMailbox");
                            break;
                        case ExchangeRecipientTypes.RoomMailbox:
                            objectClasses.Add("adm-RoomMailbox");
                            break;
                        case ExchangeRecipientTypes.EquipmentMailbox:
                            objectClasses.Add("adm-EquipmentMailbox");
                            break;
                        case ExchangeRecipientTypes.MailEnabledGroups:
                            objectClasses.Add("group");
                            break;
                        case ExchangeRecipientTypes.MailEnabledUsers:
                            objectClasses.Add("user");
                            break;
                        case ExchangeRecipientTypes.MailEnabledContacts:
                            objectClasses.Add("contact");
                            break;
                        case ExchangeRecipientTypes.MailEnabledUserOrContact:
                            objectClasses.Add("user");
                            objectClasses.Add("contact");
                            break;
                    }

                    return objectClasses.ToArray();
                }

                #region Mailbox filter builders

                /// <summary>
                /// An explicit recipient location maps directly to an organization type. Without
                /// one, or for a location not listed, the base object's domain supplies its
                /// available types, and None when it reports none.
                /// </summary>
                private ADM_EXCHANGE_ORGTYPE_ENUM GetExchangeOrganizationTypes(string baseObjectDN, ADM_EXCHANGERECIPIENTLOCATION_ENUM? recipientLocation)
                {
                    if (recipientLocation.HasValue && recipientLocation.HasValue)
                    {
                        switch (recipientLocation.Value)
                        {
                            case ADM_EXCHANGERECIPIENTLOCATION_ENUM.adm_exchange_recipient_location_AllExternal:
                                return ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_HybridRemote;
                            case ADM_EXCHANGERECIPIENTLOCATION_ENUM.adm_exchange_recipient_location_Cloud:
                                return ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_HybridCloud;
                            case ADM_EXCHANGERECIPIENTLOCATION_ENUM.adm_exchange_recipient_location_OnPremise:
                                return ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_Server;
                            case ADM_EXCHANGERECIPIENTLOCATION_ENUM.adm_exchange_recipient_location_None:
                                return ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_None;
                        }
                    }
                    var domain = Owner.Owner.managedDomainsUtils.GetObjectDomain(baseObjectDN);
                        return domain.AvailableExchangeOrganizationTypes ?? ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_None;
                }

                /// <summary>
                /// A set hybrid cloud bit picks the online variant; otherwise the on-premises one
                /// is used.
                /// </summary>
                private string BuildMailEnabledFilter(ADM_EXCHANGE_ORGTYPE_ENUM exchangeOrganizationTypes, string onlineFilter, string onPremiseFilter)
                {
                    var hasHybridCloud =
                        (exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_HybridCloud) > 0;

                    return hasHybridCloud ? onlineFilter : onPremiseFilter;
                }

                /// <summary>
                /// Hybrid cloud accepts user accounts with no recipient details or any bit of the
                /// wider mask; otherwise bit 4 of the details must be set.
                /// </summary>
                private string BuildSharedMailboxesFilter(ADM_EXCHANGE_ORGTYPE_ENUM exchangeOrganizationTypes)
                {
                    string recipientTypeDetailsFilter;
                    var hasHybridCloud =
                        (exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_HybridCloud) > 0;

                    if (hasHybridCloud)
                    {
                        long recipientTypes = 34359738372L;

                        recipientTypeDetailsFilter = $"(|(!(msExchRecipientTypeDetails=*))" + BuildRecipientTypeDetailsFilter(recipientTypes) + ")";
                    }
                    else
                    {
                        recipientTypeDetailsFilter = BuildRecipientTypeDetailsFilter(4L);
                    }

                    return $"(&(sAMAccountType=805306368){recipientTypeDetailsFilter})";
                }

                /// <summary>
                /// Example: a room mailbox in a hybrid cloud organization tests 16 | 8589934592 =
                /// 8589934608, so either bit satisfies the bit-OR match; without hybrid cloud only
                /// 16 is tested.
                /// </summary>
                private string BuildResourceMailboxesFilter(ADM_EXCHANGE_ORGTYPE_ENUM exchangeOrganizationTypes, long recipientTypeDetails, long remoteRecipientTypeDetails)
                {
                    var hasHybridCloud = 
                        (exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_HybridCloud) > 0;

                    string recipientTypeDetailsFilter;
                    var recipientTypes = recipientTypeDetails;

                    if (hasHybridCloud)
                    {
                        recipientTypes |= remoteRecipientTypeDetails;
                    }

                    recipientTypeDetailsFilter = BuildRecipientTypeDetailsFilter(recipientTypes);
                    return $"(&(sAMAccountType=805306368){recipientTypeDetailsFilter})";
                }

                /// <summary>
                /// Only organizations with the on-premises bit get a linked mailbox filter; the
                /// empty string tells the caller to skip this kind.
                /// </summary>
                private string BuildLinkedMailboxesFilter(ADM_EXCHANGE_ORGTYPE_ENUM exchangeOrganizationTypes)
                {
                    var hasOnPremise = (exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_Server) > 0;

                    if (hasOnPremise)
                    {
                        return $"(&(sAMAccountType=805306368)" + BuildRecipientTypeDetailsFilter(2L) + ")";
                    }

                    return String.Empty;
                }

                /// <summary>
                /// Hybrid organizations accept user accounts with no recipient details or any bit
                /// of the hybrid mask. Otherwise accounts need a homeMDB link and no details with
                /// msExchUserAccountControl not 2, or any bit of mask 9.
                /// </summary>
                private string BuildUserMailboxesFilter(ADM_EXCHANGE_ORGTYPE_ENUM exchangeOrganizationTypes)
                {
                    var hasHybridCloud = (exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_HybridCloud) > 0;
                    var hasHybridRemote = (exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.adm_exchange_orgtype_HybridRemote) > 0;

                    if (hasHybridCloud || hasHybridRemote)
                    {
                        var recipientTypes = 2147483657L;

                        return "(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))" + BuildRecipientTypeDetailsFilter(recipientTypes) + "))";
                    }

                    long recipientTypesOnPremise = 9L;

                    return "(&(sAMAccountType=805306368)(|(&(!(msExchUserAccountControl=2))(!(msExchRecipientTypeDetails=*))(homeMDB=*))" + BuildRecipientTypeDetailsFilter(recipientTypesOnPremise) + "))";
                }

                /// <summary>
                /// Example: 4 gives (msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=4). That
                /// matching rule is Active Directory's bitwise OR rule, so a value sharing any bit
                /// with the mask matches.
                /// </summary>
                private string BuildRecipientTypeDetailsFilter(long recipientTypeDetails)
                {
                    return String.Format("(msExchRecipientTypeDetails:{0}:={1})", "1.2.840.113556.1.4.804", recipientTypeDetails);
                }

                #endregion
            }

            /// <summary>
            /// Builds object search filter for specified <see cref="GroupTypesSearchScopeDescriptor"/> object.
            /// </summary>
            private class GroupTypesSearchScopeDescriptorFilterBuilder : CacheableSearchScopeDescriptorFilterBuilder
            {
                private GroupTypesSearchScopeDescriptor objectDescriptor;

                public GroupTypesSearchScopeDescriptorFilterBuilder(GroupTypesSearchScopeDescriptor objectDescriptor, string additionalLdapFilter, DirectorySearcherBuilder owner)
                    : base(additionalLdapFilter, owner)
                {
                    this.objectDescriptor = objectDescriptor;
                }

                protected override string BuildFilterCore(IConfigurationRestrictor configurationRestrictor)
                {
                    return BuildGroupTypesFilter(objectDescriptor, configurationRestrictor);
                }

                /// <summary>
                /// Static so the parent-group builders can reuse it with their own descriptors.
                /// Unreadable groups give a match-nothing filter. Otherwise the result is (&amp;
                /// group-filter ...) with an optional scope bit-OR clause and a security or
                /// distribution clause, as in the generic builder.
                /// </summary>
                public static string BuildGroupTypesFilter(GroupTypesSearchScopeDescriptor objectDescriptor, IConfigurationRestrictor configurationRestrictor)
                {
                    if (!configurationRestrictor.IsObjectTypeReadable("group"))
                    {
                        return FilterBuilder.CreateNoObjectFilter();
                    }

                    var sb = new StringBuilder();

                    sb.Append("(&");
                    sb.Append(FilterBuilder.CreateObjectTypeFilter("group"));

                    // resolve group sope filter
                    ADS_GROUP_TYPE_ENUM groupFlags = 0;

                    if (objectDescriptor.LocalGroupsOnly)
                    {
                        groupFlags |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP;
                    }

                    if (objectDescriptor.GlobalGroupsOnly)
                    {
                        groupFlags |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP;
                    }

                    if (objectDescriptor.UniversalGroupsOnly)
                    {
                        groupFlags |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
                    }

                    if (groupFlags != 0)
                    {
                        sb.Append(FilterBuilder.CreateBitORMatch("groupType", (int)groupFlags));
                    }

                    if (objectDescriptor.SecurityGroupsOnly && !objectDescriptor.DistributionGroupsOnly)
                    {
                        // Show only security enabled groups
                        sb.Append(FilterBuilder.CreateBitAndMatch("groupType", int.MinValue));
                    }

                    if (!objectDescriptor.SecurityGroupsOnly && objectDescriptor.DistributionGroupsOnly)
                    {
                        // Show only distribution groups
                        sb.Append("(!");
                        sb.Append(FilterBuilder.CreateBitAndMatch("groupType", int.MinValue));
                        sb.Append(")");
                    }

                    sb.Append(")");

                    return sb.ToString();
                }
            }

            /// <summary>
            /// Builds LDAP filter for AvailableParentGroups.
            /// </summary>
            private class PossibleParentGroupsSearchScopeDescriptorFilterBuilder : SearchScopeDescriptorFilterBuilder
            {
                #region fields

                private PossibleParentGroupsSearchScopeDescriptor objectDescriptor;
                private DirectoryObject directoryObject;
                #endregion

                public PossibleParentGroupsSearchScopeDescriptorFilterBuilder(PossibleParentGroupsSearchScopeDescriptor objectDescriptor, string additionalLdapFilter, DirectorySearcherBuilder owner)
                    :
                    base(additionalLdapFilter, owner)
                {
                    this.objectDescriptor = objectDescriptor;
                }

                /// <summary>
                /// The group-type filter is ANDed with the possible-parent filter built for the
                /// base object's domain. An empty second part means no group can qualify, so
                /// nothing matches.
                /// </summary>
                public override string BuildFilter(string baseObjectDN, IConfigurationRestrictor configurationRestrictor)
                {
                    // Resolve AvailableParentGroups filter
                    var filterPart1 = GroupTypesSearchScopeDescriptorFilterBuilder.BuildGroupTypesFilter(objectDescriptor, configurationRestrictor);

                    ManagedDomain managedDomainOfTheObject = null;
                    // The object to add may be absent; the possible-parent builder then receives
                    // null for both the object and its domain.
                    var objectToAdd = GetDirectoryObject(configurationRestrictor);
                    if (objectToAdd != null)
                    {
                        managedDomainOfTheObject = Owner.Owner.managedDomainsUtils.GetDomain(objectToAdd.DomainName);
                    }

                    var possibleParentGroupsFilterBuilder = new PossibleParentGroupsFilterBuilder(objectToAdd, managedDomainOfTheObject);
                    possibleParentGroupsFilterBuilder.BuildSearchFilters();

                    var baseObjectDomain = Owner.Owner.managedDomainsUtils.GetObjectDomain(baseObjectDN);

                    var filterPart2 = possibleParentGroupsFilterBuilder.GetFilter(baseObjectDomain);
                    if (string.IsNullOrEmpty(filterPart2))
                    {
                        return FilterBuilder.CreateNoObjectFilter();
                    }

                    return FilterBuilder.CreateAnded(FilterBuilder.CreateAnded(filterPart1, filterPart2), AdditionalLdapFilter);
                }

                /// <summary>
                /// Loads the descriptor's object once and keeps its DirectoryObject form. If its
                /// class is not readable, DirectoryObjectNotFoundException is thrown instead of
                /// building a filter.
                /// </summary>
                private DirectoryObject GetDirectoryObject(IConfigurationRestrictor configurationRestrictor)
                {
                    if (objectDescriptor.DirectoryObject == null)
                    {
                        return null;
                    }

                    if (directoryObject != null)
                    {
                        return directoryObject;
                    }

                    var containerObject = Owner.Owner.objectProvider.GetObject(objectDescriptor.DirectoryObject);

                    if (!configurationRestrictor.IsObjectTypeReadable(containerObject.Class))
                    {
                        throw new DirectoryObjectNotFoundException();
                    }

                    directoryObject = containerObject.ToDirectoryObject(new CreateDirectoryObjectParameters());
                    return directoryObject;
                }
            }

            /// <summary>
            /// Builds LDAP filter for DirectMembers.
            /// </summary>
            private class DirectParentGroupsSearchScopeDescriptorFilterBuilder : SearchScopeDescriptorFilterBuilder
            {
                #region fields

                private DirectParentGroupsSearchScopeDescriptor objectDescriptor;

                private List<DirectoryObject> directoryObjects;
                #endregion

                public DirectParentGroupsSearchScopeDescriptorFilterBuilder(DirectParentGroupsSearchScopeDescriptor objectDescriptor, string additionalLdapFilter, DirectorySearcherBuilder owner)
                    : base(additionalLdapFilter, owner)
                {
                    this.objectDescriptor = objectDescriptor;
                }

                /// <summary>
                /// Unreadable groups end in a match-nothing filter; otherwise the group types, the
                /// direct-member test and the IncludeOnly filter are ANDed.
                /// </summary>
                public override string BuildFilter(string baseObjectDN, IConfigurationRestrictor configurationRestrictor)
                {
                    if (!configurationRestrictor.IsObjectTypeReadable("group"))
                    {
                        return FilterBuilder.CreateNoObjectFilter();
                    }

                    // Add groupTypeFilter
                    var groupTypeFilter = GroupTypesSearchScopeDescriptorFilterBuilder.BuildGroupTypesFilter(objectDescriptor, configurationRestrictor);

                    var baseObjectDomain = Owner.Owner.managedDomainsUtils.GetObjectDomain(baseObjectDN);

                    // Add directParentFilter
                    var directParentFilter = BuildDirectMemberFilter(baseObjectDomain);

                    return FilterBuilder.CreateAnded(
                        FilterBuilder.CreateAnded(groupTypeFilter, directParentFilter), AdditionalLdapFilter);
                }

                /// <summary>
                /// The fast path applies only when every key is a DN key whose domain lies in the
                /// base object's forest, so member=DN works directly. One non-DN key or one DN from
                /// another forest sends every object through the per-object path. No keys give a
                /// match-nothing filter.
                /// </summary>
                private string BuildDirectMemberFilter(ManagedDomain baseObjectDomain)
                {
                    var objectKeys = objectDescriptor.DirectoryObjects;

                    if (objectKeys == null || objectKeys.Length == 0)
                    {
                        return FilterBuilder.CreateNoObjectFilter();
                    }

                    var isSameForestObjectsExists = true;

                    var dnObjectKeys = new List<DNDirectoryObjectKey>(objectKeys.Length);

                    foreach (var objKey in objectKeys)
                    {
                        var dnObjKey = objKey as DNDirectoryObjectKey;

                        // With non DN means that the object is non same-forest object
                        if (dnObjKey == null)
                        {
                            isSameForestObjectsExists = false;
                            break;
                        }

                        var managedDomain = Owner.Owner.managedDomainsUtils.GetObjectDomain(dnObjKey.DN);

                        if (!StringComparer.OrdinalIgnoreCase.Equals(managedDomain.ForestName, baseObjectDomain.ForestName))
                        {
                            isSameForestObjectsExists = false;
                            break;
                        }

                        dnObjectKeys.Add(dnObjKey);
                    }

                    if (isSameForestObjectsExists)
                    {
                        return BuildDirectMemberSameForestFilter(dnObjectKeys);
                    }

                    return BuildDirectMemberDifferentForestFilter(baseObjectDomain);
                }

                /// <summary>
                /// ORs one member=DN term per key, in key order.
                /// </summary>
                private string BuildDirectMemberSameForestFilter(List<DNDirectoryObjectKey> directoryObjectKeys)
                {
                    var filter = new StringBuilder();
                    filter.Append("(|");

                    foreach (var directoryObjectKey in directoryObjectKeys)
                    {
                        filter.Append(FilterBuilder.Create("member", directoryObjectKey.DN.ToString()));
                    }

                    filter.Append(")");
                    return filter.ToString();
                }

                /// <summary>
                /// Resolves all objects, then per object: same domain, no objectSid, or same forest
                /// keeps member=DN. Only objects from another forest are matched through a foreign
                /// security principal DN built from their SID under the base domain. Domain lookups
                /// are cached by name for the loop.
                /// </summary>
                private string BuildDirectMemberDifferentForestFilter(ManagedDomain baseObjectDomain)
                {
                    var directoryObjects = GetDirectoryObjects();
                    if (directoryObjects.Count == 0)
                    {
                        return FilterBuilder.CreateNoObjectFilter();
                    }

                    var filter = new StringBuilder();
                    filter.Append("(|");

                    var managedDomains = new Dictionary<string, ManagedDomain>(StringComparer.OrdinalIgnoreCase);
                    foreach (var directoryObject in directoryObjects)
                    {
                        if (StringComparer.OrdinalIgnoreCase.Equals(baseObjectDomain.Name, directoryObject.DomainName))
                        {
                            filter.Append(FilterBuilder.Create("member", directoryObject.DN));
                            continue;
                        }

                        string objectSid;
                        if (!directoryObject.Properties.TryGetFirstValue("objectSid", out objectSid))
                        {
                            filter.Append(FilterBuilder.Create("member", directoryObject.DN));
                            continue;
                        }

                        ManagedDomain objectDomain;
                        if (!managedDomains.TryGetValue(directoryObject.DomainName, out objectDomain))
                        {
                            objectDomain = Owner.Owner.managedDomainsUtils.GetDomain(directoryObject.DomainName);
                            managedDomains.Add(directoryObject.DomainName, objectDomain);
                        }

                        if (objectDomain != null && StringComparer.OrdinalIgnoreCase.Equals(objectDomain.ForestName, baseObjectDomain.ForestName))
                        {
                            // Domains are in the same forest, so the common filter can be used.
                            filter.Append(FilterBuilder.Create("member", directoryObject.DN));
                            continue;
                        }

                        // Build direct member string.
                        // Foreign security principals share the same keys if they are the same principal.
                        // If we want to search for foreign principal done from account.domain.example direct member should look like:
                        // CN=FND\S-1-5-21-<domain identifier>-<relative identifier>,CN=ForeignSecurityPrincipals,DC=domain,DC=example
                        // So we can not use the common filter for this, as it will find principals that are not coming from account.domain.example
                        var directMemberValue = new DN(baseObjectDomain.DefaultNamingContext);
                        directMemberValue.AddLeaf("CN=ForeignSecurityPrincipals");
                        directMemberValue.AddLeaf(new Rdn("cn", objectSid));

                        filter.Append(FilterBuilder.Create("member", directMemberValue.ToString()));
                    }

                    filter.Append(")");
                    return filter.ToString();
                }

                /// <summary>
                /// Resolution runs once with objectSid copied into each object. Keys that resolve
                /// to nothing are dropped, so the list can be shorter than the key array.
                /// </summary>
                private List<DirectoryObject> GetDirectoryObjects()
                {
                    if (directoryObjects != null)
                    {
                        return directoryObjects;
                    }

                    var createObjectParameters = new CreateDirectoryObjectParameters();
                    createObjectParameters.PropertiesToCopy.Add("objectSid");
                    var resolvedObjects = Owner.Owner.objectKeyResolver.ResolveObjectKeys(objectDescriptor.DirectoryObjects,
                        createObjectParameters);

                    directoryObjects = new List<DirectoryObject>(resolvedObjects.Count);
                    foreach (var resolvedObject in resolvedObjects)
                    {
                        if (resolvedObject.Value == null)
                        {
                            // Skip not existing
                            continue;
                        }

                        directoryObjects.Add(resolvedObject.Value);
                    }

                    return directoryObjects;
                }
            }

            /// <summary>
            /// Builds LDAP filter for GroupMemberTypes.
            /// </summary>
            private class GroupMemberTypesSearchScopeDescriptorFilterBuilder : CacheableSearchScopeDescriptorFilterBuilder
            {
                private GroupMemberTypesSearchScopeDescriptor objectDescriptor;

                public GroupMemberTypesSearchScopeDescriptorFilterBuilder(GroupMemberTypesSearchScopeDescriptor objectDescriptor, string additionalLdapFilter, DirectorySearcherBuilder owner)
                    : base(additionalLdapFilter, owner)
                {
                    this.objectDescriptor = objectDescriptor;
                }

                protected override string BuildFilterCore(IConfigurationRestrictor configurationRestrictor)
                {
                    return BuildGroupMemeberTypesFilter(objectDescriptor, configurationRestrictor);
                }

                /// <summary>
                /// Static so the possible-members builder can reuse it. An empty descriptor gives
                /// null. Otherwise selected and readable kinds are ORed, users following the same
                /// bit-2 enabled/disabled rule as the generic builder; no readable kind gives a
                /// match-nothing filter.
                /// </summary>
                public static string BuildGroupMemeberTypesFilter(GroupMemberTypesSearchScopeDescriptor objectDescriptor, IConfigurationRestrictor configurationRestrictor)
                {
                    if (objectDescriptor.IsEmpty())
                    {
                        return null;
                    }

                    var hasObjectType = false;

                    var sb = new StringBuilder();
                    sb.Append("(|");

                    if (objectDescriptor.EnabledUsersOnly || objectDescriptor.DisabledUsersOnly)
                    {
                        if (configurationRestrictor.IsObjectTypeReadable("user"))
                        {
                            const string baseUserFilter = "(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))";
                            string userTypeFilter = null;
                            if (!objectDescriptor.EnabledUsersOnly && objectDescriptor.DisabledUsersOnly)
                            {
                                userTypeFilter = FilterBuilder.CreateBitAndMatch("userAccountControl", 2);
                            }

                            if (objectDescriptor.EnabledUsersOnly && !objectDescriptor.DisabledUsersOnly)
                            {
                                userTypeFilter = FilterBuilder.CreateNegation(
                                        FilterBuilder.CreateBitAndMatch("userAccountControl", 2));
                            }

                            if (!String.IsNullOrEmpty(userTypeFilter))
                            {
                                sb.Append(FilterBuilder.CreateAnded(baseUserFilter, userTypeFilter));
                            }
                            else
                            {
                                sb.Append(baseUserFilter);
                            }

                            hasObjectType = true;
                        }
                    }

                    if (objectDescriptor.GroupsOnly && configurationRestrictor.IsObjectTypeReadable("group"))
                    {
                        sb.Append(FilterBuilder.CreateObjectTypeFilter("group"));
                        hasObjectType = true;
                    }

                    if (objectDescriptor.ContactsOnly && configurationRestrictor.IsObjectTypeReadable("contact"))
                    {
                        sb.Append(FilterBuilder.CreateObjectTypeFilter("contact"));
                        hasObjectType = true;
                    }

                    if (objectDescriptor.ComputersOnly && configurationRestrictor.IsObjectTypeReadable("computer"))
                    {
                        sb.Append(FilterBuilder.CreateObjectTypeFilter("computer"));
                        hasObjectType = true;
                    }

                    if (objectDescriptor.LinkedMailboxesOnly &&
                        configurationRestrictor.IsObjectTypeReadable("adm-LinkedMailbox"))
                    {
                        sb.Append(FilterBuilder.CreateObjectTypeFilter("adm-LinkedMailbox"));
                        hasObjectType = true;
                    }

                    if (objectDescriptor.RoomMailboxesOnly &&
                        configurationRestrictor.IsObjectTypeReadable("adm-RoomMailbox"))
                    {
                        sb.Append(FilterBuilder.CreateObjectTypeFilter("adm-RoomMailbox"));
                        hasObjectType = true;
                    }

                    if (objectDescriptor.EquipmentMailboxesOnly &&
                        configurationRestrictor.IsObjectTypeReadable("adm-EquipmentMailbox"))
                    {
                        sb.Append(FilterBuilder.CreateObjectTypeFilter("adm-EquipmentMailbox"));
                        hasObjectType = true;
                    }

                    sb.Append(")");

                    return hasObjectType ? sb.ToString() : FilterBuilder.CreateNegation("(objectClass=*)");
                }
            }

            /// <summary>
            /// Builds LDAP filter for AvailableMembers.
            /// </summary>
            private class PossibleGroupMembersSearchScopeDescriptorFilterBuilder : SearchScopeDescriptorFilterBuilder
            {
                #region fields

                private PossibleGroupMembersSearchScopeDescriptor objectDescriptor;
                #endregion

                public PossibleGroupMembersSearchScopeDescriptorFilterBuilder(PossibleGroupMembersSearchScopeDescriptor objectDescriptor, string additionalLdapFilter, DirectorySearcherBuilder owner)
                    : base(additionalLdapFilter, owner)
                {
                    this.objectDescriptor = objectDescriptor;
                }

                /// <summary>
                /// A null member-type filter falls back to all readable types. The group's domain
                /// is looked up only when a name is given, and the possible-member part is built
                /// for the base object's domain.
                /// </summary>
                public override string BuildFilter(string baseObjectDN, IConfigurationRestrictor configurationRestrictor)
                {
                    var filterPart1 = GroupMemberTypesSearchScopeDescriptorFilterBuilder.BuildGroupMemeberTypesFilter(objectDescriptor, configurationRestrictor);
                    if (String.IsNullOrEmpty(filterPart1))
                    {
                        filterPart1 = CreateAllReadableObjectTypesFilter(configurationRestrictor);
                    }

                    ManagedDomain groupDomain = null;
                    if (!String.IsNullOrEmpty(objectDescriptor.GroupDomainName))
                    {
                        groupDomain = Owner.Owner.managedDomainsUtils.GetDomain(objectDescriptor.GroupDomainName);
                    }

                    var possibleMemberFilterBuilder = new PossibleMemberFilterBuilder(objectDescriptor.GroupInfo, groupDomain);
                    possibleMemberFilterBuilder.BuildSearchFilters();

                    var baseObjectDomain = Owner.Owner.managedDomainsUtils.GetObjectDomain(baseObjectDN);
                    var filterPart2 = possibleMemberFilterBuilder.GetFilter(baseObjectDomain);

                    return FilterBuilder.CreateAnded(FilterBuilder.CreateAnded(filterPart1, filterPart2), AdditionalLdapFilter);
                }
            }

            /// <summary>
            /// Finds locked-out user accounts below a base DN. Core filters are cached per base DN,
            /// compared without case, for the life of the builder.
            /// </summary>
            private class LockedOutAccountsSearchScopeDescriptorFilterBuilder : SearchScopeDescriptorFilterBuilder
            {
                private Dictionary<string, string> cachedFilters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                public LockedOutAccountsSearchScopeDescriptorFilterBuilder(string additionalLdapFilter, DirectorySearcherBuilder owner)
                    : base(additionalLdapFilter, owner)
                {
                }

                /// <summary>
                /// With users unreadable, a match-nothing filter is returned before any directory
                /// work or caching.
                /// </summary>
                public override string BuildFilter(string baseObjectDN, IConfigurationRestrictor configurationRestrictor)
                {
                    if (!configurationRestrictor.IsObjectTypeReadable("user"))
                    {
                        return "(!(objectClass=*))";
                    }

                    string filter;
                    if (!cachedFilters.TryGetValue(baseObjectDN, out filter))
                    {
                        filter = BuildFilterCore(baseObjectDN);
                        cachedFilters.Add(baseObjectDN, filter);
                    }

                    filter = FilterBuilder.CreateAnded(filter, AdditionalLdapFilter);
                    return filter;
                }

                /// <summary>
                /// Domains with Mode below MSDSUser are matched by lockoutTime alone, within the
                /// lockout window when one is known. Other domains, and a null domain, are
                /// enumerated and checked by the computed flag, then matched by GUID.
                /// </summary>
                private string BuildFilterCore(string baseObjectDN)
                {
                    var baseObjectDomain = Owner.Owner.managedDomainsUtils.GetObjectDomain(baseObjectDN);

                    if (baseObjectDomain != null && baseObjectDomain.Mode < AccountPropertyCreatorMode.MSDSUser)
                    {
                        var lockoutDuration = GetDomainLockoutDuration(baseObjectDomain);

                        var sb = new StringBuilder("(&");
                        sb.Append("(&(sAMAccountType=805306368)" +
                                            "(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=" +
                                            "7241860145202))))");

                        sb.Append("(lockoutTime=*)");
                        sb.Append("(!(lockoutTime=0))");

                        if (lockoutDuration.HasValue)
                        {
                            var utcNow = DateTime.UtcNow;
                            // Example: a 30-minute duration at 12:00 UTC gives the file time of
                            // 11:30 UTC, so only lockouts since then match. Invariant culture
                            // keeps the number free of group separators.
                            var beginningOfTheLockout = utcNow.Add(-lockoutDuration.Value);
                            var lockoutTime = beginningOfTheLockout.ToFileTimeUtc();

                            sb.Append($"(lockoutTime>={lockoutTime.ToString(CultureInfo.InvariantCulture)})");
                        }

                        if (!string.IsNullOrEmpty(AdditionalLdapFilter))
                        {
                            sb.Append(AdditionalLdapFilter);
                        }

                        sb.Append(")");

                        return sb.ToString();
                    }

                    var lockedOutUserGuids = GetLockedUserGuids(baseObjectDN);
                    if (lockedOutUserGuids.Count > 10000)
                    {
                        // Too much objects to enumerate, so defaulting to search by lockoutTime filter. This may result in some false locked-out detection.
                        return CreateUsersWithLockoutTimeFilter();
                    }

                    if (lockedOutUserGuids.Count == 0)
                    {
                        return "(!(objectClass=*))";
                    }

                    // Produces (& (| guid-terms) extra-filter) when an extra filter exists,
                    // otherwise just the OR of GUID terms.
                    var filter = new StringBuilder();

                    if (!string.IsNullOrEmpty(AdditionalLdapFilter))
                    {
                        filter.Append("(&");
                    }

                    filter.Append("(|");

                    foreach (var guid in lockedOutUserGuids)
                    {
                        filter.Append(FilterBuilder.Create(guid));
                    }
                    filter.Append(")");
                    // adding additional filter to double check the result of this search
                    if (!string.IsNullOrEmpty(AdditionalLdapFilter))
                    {
                        filter.Append(AdditionalLdapFilter);
                        filter.Append(")");
                    }

                    return filter.ToString();
                }

                /// <summary>
                /// Asks for the password policy that would apply to a new user at a DN built
                /// directly below the domain root, and returns its lockout duration, which may be
                /// null.
                /// </summary>
                private TimeSpan? GetDomainLockoutDuration(ManagedDomain managedDomain)
                {
                    var passwordOps =
                        (IAdmPasswordOpsWrapper)Owner.Owner.objectProvider.GetWellKnownObject(WellKnownDirectoryObject
                            .BackendRootDse);
                    var dn = new DN(managedDomain.DefaultNamingContext);
                    dn.AddLeaf("CN=FakeUser");
                    return passwordOps.GetPasswordPolicyInfoForNewUser(new DNDirectoryObjectKey(dn)).LockoutDuration;
                }

                /// <summary>
                /// Subtree search below the base, 500 entries per page, using the lockoutTime
                /// filter. Only results carrying both attributes with bit 16 set in the computed
                /// flags are kept, and their objectGuid bytes become Guid values.
                /// </summary>
                private List<Guid> GetLockedUserGuids(string baseObjectDN)
                {
                    var container = Owner.Owner.objectProvider.GetObjectFast(new DNDirectoryObjectKey(baseObjectDN));
                    var searcher = container.FindChildObject(true);
                    searcher.PageSize = 500;
                    searcher.SearchFilter = CreateUsersWithLockoutTimeFilter();

                    AdmSearchResult[] searchResults =
                        searcher.ExecuteAsSearchResults(new[] { "objectGuid", "msDS-User-Account-Control-Computed" });

                    var lockedOutUsers = new List<Guid>();

                    foreach (var searchResult in searchResults)
                    {
                        var hasGuid = searchResult.ContainsProperty("objectGuid");
                        var hasLockedOut = searchResult.ContainsProperty("msDS-User-Account-Control-Computed");
                        if (hasGuid && hasLockedOut && (((int)searchResult.Properties["msDS-User-Account-Control-Computed"].Value & 16) != 0))
                        {
                            var accountGuid = new Guid((byte[])searchResult.Properties["objectGuid"].Value);
                            lockedOutUsers.Add(accountGuid);
                        }
                    }

                    return lockedOutUsers;
                }

                /// <summary>
                /// Normal user accounts whose lockoutTime passes CreateGreater with 1, plus the
                /// extra filter. It is also the fallback when too many accounts are locked to list
                /// by GUID.
                /// </summary>
                private string CreateUsersWithLockoutTimeFilter()
                {
                    var sb = new StringBuilder();
                    sb.Append("(&");
                    sb.Append("(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))");
                    sb.Append(FilterBuilder.CreateGreater("lockoutTime", 1));

                    if (!string.IsNullOrEmpty(AdditionalLdapFilter))
                    {
                        sb.Append(AdditionalLdapFilter);
                    }

                    sb.Append(")");
                    return sb.ToString();
                }
            }

            private class DirectoryAccountSearchScopeDescriptorFilterBuilder : CacheableSearchScopeDescriptorFilterBuilder
            {
                /// <summary>
                /// Account types this descriptor accepts; requested types outside this set are
                /// ignored.
                /// </summary>
                private static readonly HashSet<string> accountObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    "user",
                    "computer",
                    "adm-RoomMailbox",
                    "adm-EquipmentMailbox",
                    "adm-LinkedMailbox"
                };

                private DirectoryAccountsSearchScopeDescriptor objectDescriptor;

                public DirectoryAccountSearchScopeDescriptorFilterBuilder(DirectoryAccountsSearchScopeDescriptor objectDescriptor, string additionalLdapFilter, DirectorySearcherBuilder owner)
                    : base(additionalLdapFilter, owner)
                {
                    this.objectDescriptor = objectDescriptor;
                }

                /// <summary>
                /// Requested types are narrowed to account types that are readable; no list means
                /// every readable account type. Example: ['user','group'] with both readable keeps
                /// only user. Nothing left gives a match-nothing filter.
                /// </summary>
                protected override string BuildFilterCore(IConfigurationRestrictor configurationRestrictor)
                {
                    var objectTypes = new List<string>();
                    if (objectDescriptor.ObjectTypes != null && objectDescriptor.ObjectTypes.Length > 0)
                    {
                        foreach (var testedObjectType in objectDescriptor.ObjectTypes)
                        {
                            if (!accountObjectTypes.Contains(testedObjectType))
                            {
                                continue;
                            }
                            if (!configurationRestrictor.IsObjectTypeReadable(testedObjectType))
                            {
                                continue;
                            }
                            objectTypes.Add(testedObjectType);
                        }
                    }
                    else
                    {
                        //No object types specified, will get all object Types available
                        foreach (var objectType in accountObjectTypes)
                        {
                            if (!configurationRestrictor.IsObjectTypeReadable(objectType))
                            {
                                continue;
                            }
                            objectTypes.Add(objectType);
                        }
                    }

                    if (objectTypes.Count == 0)
                    {
                        return "(!(objectClass=*))";
                    }

                    var objectTypeFilter = Owner.CreateObjectTypesFilter(objectTypes);
                    var finalFilter = new StringBuilder();
                    finalFilter.Append("(&");
                    finalFilter.Append(objectTypeFilter);

                    //Get Enabled state of object/user
                    if (objectDescriptor.EnabledState.HasValue)
                    {
                        var accountEnabledStateFilter = FilterBuilder.CreateBitAndMatch("userAccountControl", 2);
                        if (objectDescriptor.EnabledState.Value)
                        {
                            finalFilter.Append(FilterBuilder.CreateNegation(accountEnabledStateFilter));
                        }
                        else
                        {
                            finalFilter.Append(accountEnabledStateFilter);
                        }
                    }
                    finalFilter.Append(")");

                    return finalFilter.ToString();
                }
            }

            /// <summary>
            /// Same LDAP filter as the generic builder, plus a result filter that the Everywhere
            /// and ChildObjects builders attach to each searcher they create.
            /// </summary>
            private class TotpEnrolledAccountsSearchScopeDescriptorFilterBuilder : GenericSearchScopeDescriptorFilterBuilder
            {
                private DirectorySearchResultFilter resultFilter;

                public TotpEnrolledAccountsSearchScopeDescriptorFilterBuilder(TotpEnrolledAccountsSearchScopeDescriptor objectDescriptor, string additionalLdapFilter, DirectorySearcherBuilder owner)
                    : base(objectDescriptor, additionalLdapFilter, owner)
                {
                    resultFilter = new DirectorySearchResultTotpEnrolledFilter();
                }

                public override DirectorySearchResultFilter GetSearchResultFilter()
                {
                    return resultFilter;
                }
            }

            #endregion

            /// <summary>
            /// An <see cref="IConfigurationRestrictor"/> that allows to browse containers regardless of the actual <see cref="IConfigurationRestrictor"/>.
            /// </summary>
            private class ConfigurationObjectsRestrictor : IConfigurationRestrictor
            {
                #region fields

                private IConfigurationRestrictor nestedRestrictor;
                #endregion

                public ConfigurationObjectsRestrictor(IConfigurationRestrictor nestedRestrictor)
                {
                    this.nestedRestrictor = nestedRestrictor;
                }

                public ISchemaConfigurationRestrictor SchemaRestrictor
                {
                    get { return nestedRestrictor.SchemaRestrictor; }
                }

                /// <summary>
                /// Adds 'container' to the nested list when the nested restrictor does not allow
                /// it. The result is a new array, so the nested list is left unchanged.
                /// </summary>
                public string[] GetReadableObjectTypes()
                {
                    var objectTypes = nestedRestrictor.GetReadableObjectTypes();

                    if (nestedRestrictor.IsObjectTypeReadable("container"))
                    {
                        return objectTypes;
                    }

                    var added = new string[objectTypes.Length + 1];
                    objectTypes.CopyTo(added, 0);
                    added[added.Length - 1] = "container";

                    return added;
                }


                /// <summary>
                /// Anything the nested restrictor allows stays readable, and 'container', in any
                /// case, is allowed in addition.
                /// </summary>
                public bool IsObjectTypeReadable(string objectType)
                {
                    if (nestedRestrictor.IsObjectTypeReadable(objectType))
                    {
                        return true;
                    }

                    if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "container"))
                    {
                        return true;
                    }

                    return false;
                }
            }
        }
        #endregion

        #region EverywhereSearchScopeBuilder

        /// <summary>
        /// Searches all managed domains, or only the allowed ones, with one subtree searcher per
        /// domain root, merged into one.
        /// </summary>
        private class EverywhereDirectorySearcherBuilder : IncludeOnlyDirectorySearcherBuilder
        {
            #region fields

            private EverywhereSearchScope searchScope;

            private List<ManagedDomain> managedDomains;
            #endregion

            protected override IncludeOnlyDirectorySearchScope SearchScope
            {
                get { return searchScope; }
            }

            public EverywhereDirectorySearcherBuilder(EverywhereSearchScope searchScope,
                string objectName, string ldapFilter, DirectorySearcherFactory owner)
                : base(objectName, ldapFilter, owner)
            {
                this.searchScope = searchScope;
                // Allowed names compare without case, and a null list allows every domain. The
                // default domain is inserted at index 0 so its results come first; the rest keep
                // the order GetAllDomains returns.
                HashSet<string> allowedDomains = null;
                if (searchScope.AllowedDomains != null)
                {
                    allowedDomains =
                        new HashSet<string>(searchScope.AllowedDomains, StringComparer.OrdinalIgnoreCase);
                }

                var allDomains = Owner.managedDomainsUtils.GetAllDomains(true);
                managedDomains = new List<ManagedDomain>(allDomains.Count);
                for (var i = 0; i < allDomains.Count; i++)
                {
                    var managedDomain = allDomains[i];
                    if (allowedDomains != null && !allowedDomains.Contains(managedDomain.Name))
                    {
                        continue;
                    }

                    if (StringComparer.OrdinalIgnoreCase.Equals(this.searchScope.DefaultDomain, managedDomain.Name))
                    {
                        // default should be first to be displayed by default
                        managedDomains.Insert(0, managedDomain);
                    }
                    else
                    {
                        managedDomains.Add(managedDomain);
                    }
                }
            }

            protected override IDirectorySearcher BuildSearcherCore(
                SearchScopeDescriptorFilterBuilder filterBuilder)
            {
                // Per domain: a restrictor chosen by the root DN, a filter built for it, a subtree
                // search from the root, and an optional result filter. The domain searchers are
                // merged without duplicate tracking.
                var domainObjects = new List<IAdmTopWrapper>(managedDomains.Count);
                foreach (var managedDomain in managedDomains)
                {
                    var domainObject = GetDefaultNamingContext(managedDomain);
                    domainObjects.Add(domainObject);
                }

                var searchers = new List<IDirectorySearcher>(domainObjects.Count);
                foreach (var domainObject in domainObjects)
                {
                    var dnObject = domainObject.GetObjectDN();
                    var configurationRestrictor = GetConfigurationRestrictor(dnObject);
                    var searcher = domainObject.FindChildObject(true);
                    searcher.SearchFilter = filterBuilder.BuildFilter(dnObject, configurationRestrictor);

                    var filter = filterBuilder.GetSearchResultFilter();
                    if (filter != null)
                    {
                        searcher.SearchResultFilter = filter;
                    }

                    searchers.Add(searcher);
                }

                return CreateAggregatedSearcher(searchers, false);
            }

            protected override IList<ManagedDomain> GetManageDomainsBelongToScope()
            {
                return this.managedDomains;
            }
        }

        #endregion

        #region ChildObjectsDirectorySearcherBuilder

        /// <summary>
        /// Searches relative to one base object at the depth the scope specifies.
        /// </summary>
        private class ChildObjectsDirectorySearcherBuilder : IncludeOnlyDirectorySearcherBuilder
        {
            #region fields

            private ChildObjectsSearchScope searchScope;

            private IAdmTopWrapper baseObject;
            #endregion

            protected override IncludeOnlyDirectorySearchScope SearchScope
            {
                get { return searchScope; }
            }

            public ChildObjectsDirectorySearcherBuilder(ChildObjectsSearchScope searchScope, string objectName, string ldapFilter, DirectorySearcherFactory owner)
                : base(objectName, ldapFilter, owner)
            {
                this.searchScope = searchScope;
            }

            protected override IDirectorySearcher BuildSearcherCore(SearchScopeDescriptorFilterBuilder filterBuilder)
            {
                // The base object's class must be readable under the restrictor chosen by its DN;
                // otherwise it is reported as not found.
                var baseObject = GetBaseObject();
                var baseObjectDN = baseObject.GetObjectDN();

                var configurationRestrictor = GetConfigurationRestrictor(baseObjectDN);
                if (!configurationRestrictor.IsObjectTypeReadable(baseObject.Class))
                {
                    throw new DirectoryObjectNotFoundException();
                }

                var filter = filterBuilder.BuildFilter(baseObjectDN, configurationRestrictor);

                IDirectorySearcher searcher;

                // BaseObject searches only the base, OneLevel its direct children, Subtree the
                // base and everything below it, and Descendants the same subtree with the base
                // removed by a negated filter.
                switch (searchScope.Depth)
                {
                    case ChildObjectsSearchScopeDepth.BaseObject:
                        searcher = baseObject.FindSelf();
                        searcher.SearchFilter = filter;
                        break;
                    case ChildObjectsSearchScopeDepth.OneLevel:
                        searcher = baseObject.FindChildObject(false);
                        searcher.SearchFilter = filter;
                        break;
                    case ChildObjectsSearchScopeDepth.Descendants:
                        searcher = baseObject.FindChildObject(true);
                        var baseObjeFindSefFilter = GetBaseObjectExcludeFilter(searchScope.BaseObject);
                        searcher.SearchFilter = FilterBuilder.CreateAnded(filter, baseObjeFindSefFilter);
                        break;
                    case ChildObjectsSearchScopeDepth.Subtree:
                        searcher = baseObject.FindChildObject(true);
                        searcher.SearchFilter = filter;
                        break;
                    default:
                        throw new ArgumentException(Strings.ErrorScopeDepthIsInvalid);
                }

                var objectFilter = filterBuilder.GetSearchResultFilter();
                if (objectFilter != null)
                {
                    searcher.SearchResultFilter = objectFilter;
                }

                return searcher;
            }

            /// <summary>
            /// Domain searchers matter only when the base itself can be returned (BaseObject or
            /// Subtree) and the base is a domainDns object. A DN key whose leaf RDN is not dc rules
            /// this out without loading the object.
            /// </summary>
            protected override IList<ManagedDomain> GetManageDomainsBelongToScope()
            {
                if (searchScope.Depth != ChildObjectsSearchScopeDepth.BaseObject &&
                    searchScope.Depth != ChildObjectsSearchScopeDepth.Subtree)
                {
                    // Because we won't show the domain objects
                    return new ManagedDomain[0];
                }

                var dnObjectKey = searchScope.BaseObject as DNDirectoryObjectKey;
                if (dnObjectKey != null && !StringComparer.OrdinalIgnoreCase.Equals(dnObjectKey.DN.Leaf.RdnPart.Type, "dc"))
                {
                    // Base object is not a DC object, therefor, is low in hierarchy, so nested domains
                    // won't be included in the result then.
                    return new ManagedDomain[0];
                }

                var baseObject = GetBaseObject();
                if (!StringComparer.OrdinalIgnoreCase.Equals(baseObject.Class, "domainDns"))
                {
                    // Base object is not a domain, so nested domains
                    // won't be included in the result then.
                    return new ManagedDomain[0];
                }

                // The base object is the same as this domain, so include it for the search
                return new[] { this.Owner.managedDomainsUtils.GetObjectDomain(baseObject.GetObjectDN()) };
            }

            /// <summary>
            /// Backend objects are browsed without the common browsing filter; all other bases use
            /// it.
            /// </summary>
            protected override string AddBrowsingFilterOptionsFilter(string filter)
            {
                var baseObject = GetBaseObject();
                if (baseObject.IsBackendObject)
                {
                    return filter;
                }
                return base.AddBrowsingFilterOptionsFilter(filter);
            }

            #region Private methods

            /// <summary>
            /// The first call loads the object by the scope's key and caches it. Later calls return
            /// a fast wrapper fetched by the cached object's DN, not the cached wrapper. A null key
            /// raises ArgumentException.
            /// </summary>
            private IAdmTopWrapper GetBaseObject()
            {
                if (baseObject == null)
                {
                    if (searchScope.BaseObject == null)
                    {
                        throw new ArgumentException(Strings.ErrorBaseObjectNotSpecified);
                    }

                    baseObject = Owner.objectProvider.GetObject(searchScope.BaseObject);
                    return baseObject;
                }

                var directoryObjectDN = baseObject.GetObjectDN();
                return Owner.objectProvider.GetObjectFast(new DNDirectoryObjectKey(directoryObjectDN));
            }

            #endregion
        }

        #endregion

        #region AggregateSearcherBuilder

        /// <summary>
        /// Aggregated searcher.
        /// </summary>
        private class AggregateSearcherBuilder : DirectorySearcherBuilder
        {
            #region fields

            private AggregateSearchScope searchScope;
            #endregion

            public AggregateSearcherBuilder(AggregateSearchScope searchScope, string objectName, string ldapFilter, DirectorySearcherFactory owner)
                : base(objectName, ldapFilter, owner)
            {
                this.searchScope = searchScope;
            }

            /// <summary>
            /// Builds each inner scope with its own builder, without name or caller filter, and
            /// merges the finished searchers, honouring TrackDuplicates. A not-found error from one
            /// inner scope drops that scope when IgnoreBaseObjectNotFoundException is set;
            /// otherwise it propagates. With a name, each pass rebuilds all inner scopes.
            /// </summary>
            protected override IDirectorySearcher BuildSearcherCore()
            {
                var searchers = new List<IDirectorySearcher>(searchScope.InnerScopes.Length);
                foreach (var scope in searchScope.InnerScopes)
                {
                    // We don't need to do anything special for Aggregated scopes, because its scope will be already processed by inner scope builders
                    var builder = Create(scope, null, null, Owner);
                    try
                    {
                        searchers.Add(builder.BuildSearcher());
                    }
                    catch (DirectoryObjectNotFoundException)
                    {
                        // There is a chance that the one or more scopes failed to resolve the targe node and it is allowed to
                        // become invisible in the result
                        if (!searchScope.IgnoreBaseObjectNotFoundException)
                        {
                            throw;    
                        }
                    }
                }

                return CreateAggregatedSearcher(searchers, searchScope.TrackDuplicates);
            }

            /// <summary>
            /// Inner builders already applied their own browsing filters in BuildSearcher, so none
            /// is added at this level.
            /// </summary>
            protected override string AddBrowsingFilterOptionsFilter(string filter)
            {
                return filter;
            }
        }

        #endregion

        #region GroupMembersSearcherBuilder

        private class GroupMembersSearcherBuilder : DirectorySearcherBuilder
        {
            #region fields

            private GroupMembersSearchScope scopeData;

            private object[] groupMemberGuids;
            #endregion

            public GroupMembersSearcherBuilder(GroupMembersSearchScope scopeData, string objectName,
                string ldapFilter, DirectorySearcherFactory owner)
                : base(objectName, ldapFilter, owner)
            {
                this.scopeData = scopeData;
            }

            /// <summary>
            /// Member GUIDs are ORed as objectGuid matches, limited to readable types and searched
            /// in all domains of the backend. No members give a match-nothing filter.
            /// </summary>
            protected override IDirectorySearcher BuildSearcherCore()
            {
                if (scopeData.Group == null)
                {
                    throw new ArgumentException(Strings.ErrorBaseObjectNotSpecified);
                }

                string guidsFilter;
                var guids = GetGroupMemberGuids();
                if (guids.Length > 0)
                {
                    var guidsStringFilter = new StringBuilder();
                    guidsStringFilter.Append("(|");
                    foreach (byte[] guid in guids)
                    {
                        guidsStringFilter.Append(FilterBuilder.Create("objectGuid", guid));
                    }
                    guidsStringFilter.Append(")");

                    guidsFilter = FilterBuilder.CreateAnded(guidsStringFilter.ToString(),
                        CreateAllReadableObjectTypesFilter(Owner.configurationRestrictor));
                }
                else
                {
                    guidsFilter = FilterBuilder.CreateNoObjectFilter();
                }

                var backendRootDse = (IAdmRootDseWrapper)Owner.objectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse);
                var searcher = backendRootDse.FindInAllDomains();
                searcher.SearchFilter = guidsFilter;
                return searcher;
            }

            /// <summary>
            /// Loaded once. The group's class must be readable. Direct-only reads the direct member
            /// GUID property, otherwise the full one, and a missing value counts as no members.
            /// </summary>
            private object[] GetGroupMemberGuids()
            {
                if (groupMemberGuids == null)
                {
                    if (scopeData.Group == null)
                    {
                        throw new ArgumentException(Strings.ErrorBaseObjectNotSpecified);
                    }

                    var group = Owner.objectProvider.GetObject(scopeData.Group);

                    if (!Owner.configurationRestrictor.IsObjectTypeReadable(group.Class))
                    {
                        throw new DirectoryObjectNotFoundException();
                    }

                    var memberGuidsPropName = scopeData.DirectMemebersOnly
                        ? "adm-DirectMembersGuid"
                        : "adm-MembersGuid";

                    groupMemberGuids = group.GetPropertyValues(memberGuidsPropName) ?? new object[0];
                }

                return groupMemberGuids;
            }
        }
        #endregion

        #region BusinessUnitMembersSearcherBuilder

        private class BusinessUnitMembersSearcherBuilder : DirectorySearcherBuilder
        {
            #region fields

            private BusinessUnitMemebersSearchScope scopeData;

            private object[] businessUnitMemberGuids;
            #endregion

            public BusinessUnitMembersSearcherBuilder(BusinessUnitMemebersSearchScope scopeData, string objectName,
                string ldapFilter, DirectorySearcherFactory owner)
                : base(objectName, ldapFilter, owner)
            {
                this.scopeData = scopeData;
            }

            /// <summary>
            /// Same shape as the group members case: GUIDs of business unit members, limited to
            /// readable types and searched in all domains; an empty list matches nothing.
            /// </summary>
            protected override IDirectorySearcher BuildSearcherCore()
            {
                if (scopeData.BusinessUnit == null)
                {
                    throw new ArgumentException(Strings.ErrorBaseObjectNotSpecified);
                }

                string guidsFilter;
                var memberGuids = GetBusinessUnitMemberGuids();
                if (memberGuids.Length > 0)
                {
                    var guidsStringFilter = new StringBuilder();
                    guidsStringFilter.Append("(|");
                    foreach (byte[] guid in memberGuids)
                    {
                        guidsStringFilter.Append(FilterBuilder.Create("objectGuid", guid));
                    }
                    guidsStringFilter.Append(")");

                    guidsFilter = FilterBuilder.CreateAnded(guidsStringFilter.ToString(),
                        CreateAllReadableObjectTypesFilter(Owner.configurationRestrictor));
                }
                else
                {
                    guidsFilter = FilterBuilder.CreateNoObjectFilter();
                }

                var backendRootDse = (IAdmRootDseWrapper)Owner.objectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse);
                var searcher = backendRootDse.FindInAllDomains();
                searcher.SearchFilter = guidsFilter;
                return searcher;
            }

            /// <summary>
            /// Loaded once. The business unit's class must be readable, and a missing member
            /// property counts as an empty member list.
            /// </summary>
            private object[] GetBusinessUnitMemberGuids()
            {
                if (businessUnitMemberGuids == null)
                {
                    if (scopeData.BusinessUnit == null)
                    {
                        throw new ArgumentException(Strings.ErrorBaseObjectNotSpecified);
                    }

                    var businessUnitObject = GetBusinessUinitObject(scopeData.BusinessUnit);
                    if (!Owner.configurationRestrictor.IsObjectTypeReadable(businessUnitObject.Class))
                    {
                        throw new DirectoryObjectNotFoundException();
                    }

                    businessUnitMemberGuids = businessUnitObject.GetPropertyValues("adm-BusinessUnitMembersGuid") ?? new object[0];
                }

                return businessUnitMemberGuids;
            }

            /// <summary>
            /// The business unit must be the business units container itself or lie below it; any
            /// other object is reported as not found even if the key resolves.
            /// </summary>
            private IAdmTopWrapper GetBusinessUinitObject(DirectoryObjectKey businessUnitKey)
            {
                var businessUnitsContainerDN =
                    new DN(Owner.objectProvider.GetWellKnownObject(WellKnownDirectoryObject.BusinessUnitsContainer).
                        GetObjectDN());

                var businnessUnit = Owner.objectProvider.GetObject(businessUnitKey);

                var businessUnitDN = new DN(businnessUnit.GetObjectDN());

                if (!businessUnitDN.Equals(businessUnitsContainerDN) &&
                    !businessUnitDN.IsDescendantOf(businessUnitsContainerDN))
                {
                    throw new DirectoryObjectNotFoundException();
                }

                return businnessUnit;
            }
        }

        #endregion

        #region BasketSearcherBuilder

        private class BasketSearcherBuilder : DirectorySearcherBuilder
        {
            public BasketSearcherBuilder(string objectName, string ldapFilter, DirectorySearcherFactory owner)
                : base(objectName, ldapFilter, owner)
            {

            }

            /// <summary>
            /// Basket GUIDs are matched across all domains and also below the business units
            /// container. If that container is not found, only the domain searcher remains and is
            /// returned unchanged.
            /// </summary>
            protected override IDirectorySearcher BuildSearcherCore()
            {
                var guids = Owner.basketUtils.GetItems().Get();

                string guidsFilter;
                if (guids.Length == 0)
                {
                    guidsFilter = "(!(objectClass=*))";
                }
                else
                {
                    guidsFilter = FilterBuilder.CreateAnded(FilterBuilder.CreateOrred("objectGuid", guids),
                        CreateAllReadableObjectTypesFilter(Owner.configurationRestrictor));
                }

                var backendRootDse = (IAdmRootDseWrapper)Owner.objectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse);

                var searchers = new List<IDirectorySearcher>(2);

                var backendRootDseSearcher = backendRootDse.FindInAllDomains();
                backendRootDseSearcher.SearchFilter = guidsFilter;
                searchers.Add(backendRootDseSearcher);

                try
                {
                    var businessUnitContainer = Owner.objectProvider.GetWellKnownObject(WellKnownDirectoryObject.BusinessUnitsContainer);

                    var businessUnitSearcher = businessUnitContainer.FindChildObject(true);
                    businessUnitSearcher.SearchFilter = guidsFilter;
                    searchers.Add(businessUnitSearcher);
                }
                catch (DirectoryObjectNotFoundException)
                {
                    // ignore business units failure if not configured
                }

                return CreateAggregatedSearcher(searchers, false);
            }

            protected override string AddBrowsingFilterOptionsFilter(string filter)
            {
                // Basket scope should show everything that is added to it.
                return filter;
            }
        }

        #endregion

        #region MyPages Base Searcher Builders
        private abstract class MyPagesBaseSearcherBuilder : DirectorySearcherBuilder
        {
            protected MyPagesBaseSearcherBuilder(string objectName, string ldapFilter, DirectorySearcherFactory owner)
                :
                base(objectName, ldapFilter, owner)
            {
            }

            /// <summary>
            /// One subtree searcher per base node, each with the same filter, merged without
            /// duplicate tracking; a single node's searcher is returned directly.
            /// </summary>
            protected IDirectorySearcher CreateAggregatedSearcher(IList<IAdmTopWrapper> baseNodes, string filter)
            {
                var searchers = new List<IDirectorySearcher>(baseNodes.Count);
                foreach (var baseNode in baseNodes)
                {
                    var searcher = baseNode.FindChildObject(true);
                    searcher.SearchFilter = filter;
                    searchers.Add(searcher);
                }

                return CreateAggregatedSearcher(searchers, false);
            }

            /// <summary>
            /// A configured top-level object takes precedence; with none, the current user's forest
            /// domains become the base nodes.
            /// </summary>
            protected IList<IAdmTopWrapper> GetMyPagesBaseNodes()
            {
                // Check if we have a configured top level not
                var topNode = GetTopLevelNode();
                if (topNode != null)
                {
                    return new List<IAdmTopWrapper>
                    {
                        topNode
                    };
                }

                // Fall back to logged-in users forest domains
                return GetCurrentUserForestDomains();
            }
        }
        #endregion

        #region MyDepartmentSearcherBuilder

        private class MyDepartmentSearcherBuilder : MyPagesBaseSearcherBuilder
        {
            public MyDepartmentSearcherBuilder(string objectName, string ldapFilter, DirectorySearcherFactory owner)
                :
                base(objectName, ldapFilter, owner)
            {
            }

            /// <summary>
            /// Persons with the user's first department value, the same company when set, minus the
            /// user's own account; no department matches nothing. objectGuid is read as a string
            /// and parsed into a Guid.
            /// </summary>
            protected override IDirectorySearcher BuildSearcherCore()
            {
                string filter;

                var baseNodes = GetMyPagesBaseNodes();

                var account = Owner.currentUserProvider.GetAuthUser();

                var departmentProperty = account.GetPropertyValues("department");
                if (departmentProperty == null)
                {
                    filter = FilterBuilder.CreateNoObjectFilter();
                }
                else
                {
                    var department = (string)departmentProperty[0];

                    var personSearchFilter = FilterBuilder.Create("objectCategory", "person");
                    var departmentFilter = FilterBuilder.Create("department", department);

                    filter = FilterBuilder.CreateAnded(personSearchFilter, departmentFilter);

                    // Additionally filter by the company of the logged-in user if it is specified
                    var companyProperty = account.GetPropertyValues("company");
                    if (companyProperty != null)
                    {
                        var companyFilter = FilterBuilder.Create("company", (string)companyProperty[0]);
                        filter = FilterBuilder.CreateAnded(filter, companyFilter);
                    }

                    // Exclude the account the logged-in user uses
                    var objectGuidProperty = account.GetPropertyValues("objectGuid");
                    if (objectGuidProperty != null)
                    {
                        var preventLoggedInAccountFilter = FilterBuilder.Create(new Guid((string)objectGuidProperty[0]));
                        filter = FilterBuilder.CreateAnded(filter, FilterBuilder.CreateNegation(preventLoggedInAccountFilter));
                    }
                }

                return CreateAggregatedSearcher(baseNodes, filter);
            }
        }
        #endregion

        #region MyTeamSearcherBuilder

        private class MyTeamSearcherBuilder : MyPagesBaseSearcherBuilder
        {
            private const int MaxValuesInFilter = 500;

            public MyTeamSearcherBuilder(string objectName, string ldapFilter, DirectorySearcherFactory owner)
                :
                base(objectName, ldapFilter, owner)
            {
            }

            /// <summary>
            /// Direct reports are matched by DN in batches of MaxValuesInFilter. Example: 1234
            /// reports give batches of 500, 500 and 234, each searched under every base node, then
            /// merged. Without direct reports, the manager and accounts sharing that manager are
            /// returned, minus the user; with neither, nothing matches.
            /// </summary>
            protected override IDirectorySearcher BuildSearcherCore()
            {
                var baseNodes = GetMyPagesBaseNodes();

                var account = Owner.currentUserProvider.GetAuthUser();

                // There might be so many dirrect reports that the resulting ldap filter might be too long and cause an exception when querying the directory.
                // If that is the case, then query for every 500 objects and join the result later.
                var directReports = account.GetAllPropertyValues("directReports");
                if (directReports != null)
                {
                    var distinguishedNames = Array.ConvertAll(directReports,
                        directReportsObject =>
                        {
                            return (string) directReportsObject;
                        });

                    var teamMemberSearchers = new List<IDirectorySearcher>();
                    for (var startSequenceIndex = 0;
                        startSequenceIndex < distinguishedNames.Length;
                        startSequenceIndex += MaxValuesInFilter)
                    {
                        // The remaining count, capped at the batch size, is the size of this
                        // batch; only the last batch can be shorter.
                        var takeDistinguishedNames = distinguishedNames.Length - startSequenceIndex;
                        var amountToTake = takeDistinguishedNames >= MaxValuesInFilter
                            ? MaxValuesInFilter
                            : takeDistinguishedNames;

                        var distinguishedNamesBatch = new string[amountToTake];
                        Array.Copy(distinguishedNames, startSequenceIndex, distinguishedNamesBatch,
                            0, amountToTake);

                        var searchFilterPart =
                            FilterBuilder.CreateOrred("distinguishedName", distinguishedNamesBatch);

                        teamMemberSearchers.Add(CreateAggregatedSearcher(baseNodes, searchFilterPart));
                    }

                    return CreateAggregatedSearcher(teamMemberSearchers, false);
                }

                // Users that do not have DirectReports property might still have manager specified
                var manager = account.GetPropertyValues("manager");
                string filter = null;
                if (manager != null)
                {
                    var managerDN = (string) manager[0];

                    // Include the manager and all accounts that have the same manager
                    filter = CreateMergedFilter("|", FilterBuilder.Create("distinguishedName", managerDN),
                        FilterBuilder.Create("manager", managerDN));

                    // Exclude the account the logged-in user uses
                    var objectGuidProperty = account.GetPropertyValues("objectGuid");
                    if (objectGuidProperty != null)
                    {
                        var preventLoggedInAccountFilter = FilterBuilder.Create(new Guid((string)objectGuidProperty[0]));
                        filter = FilterBuilder.CreateAnded(filter, FilterBuilder.CreateNegation(preventLoggedInAccountFilter));
                    }
                }

                filter = filter ?? FilterBuilder.CreateNoObjectFilter();
                return CreateAggregatedSearcher(baseNodes, filter);
            }

            /// <summary>
            /// Wraps the parts as (sign part1 part2 ...), with no check for empty parts.
            /// </summary>
            private string CreateMergedFilter(string mergedSign, params string[] filters)
            {
                var sb = new StringBuilder();
                sb.Append("(");
                sb.Append(mergedSign);

                foreach (var filter in filters)
                {
                    sb.Append(filter);
                }

                sb.Append(")");

                return sb.ToString();
            }
        }
        #endregion

        #region MyManagedObjectsSearcherBuilder

        private class MyManagedObjectsSearcherBuilder : MyPagesBaseSearcherBuilder
        {
            public MyManagedObjectsSearcherBuilder(string objectName, string ldapFilter, DirectorySearcherFactory owner)
                :
                base(objectName, ldapFilter, owner)
            {
            }

            /// <summary>
            /// Managed object GUIDs come from the authenticated user, are ORed and limited to
            /// readable types; no value matches nothing.
            /// </summary>
            protected override IDirectorySearcher BuildSearcherCore()
            {
                string guidsFilter;

                var baseNodes = GetMyPagesBaseNodes();

                var managedGuids =
                    Owner.currentUserProvider.GetAuthUser().GetPropertyValues("adm-ManagedObjectsGuid");

                if (managedGuids != null)
                {
                    var sb = new StringBuilder();
                    sb.Append("(|");
                    foreach (byte[] guid in managedGuids)
                    {
                        sb.Append(FilterBuilder.Create("objectGuid", guid));
                    }

                    sb.Append(")");
                    guidsFilter = FilterBuilder.CreateAnded(sb.ToString(),
                        CreateAllReadableObjectTypesFilter(Owner.configurationRestrictor));
                }
                else
                {
                    guidsFilter = FilterBuilder.CreateNoObjectFilter();
                }

                return CreateAggregatedSearcher(baseNodes, guidsFilter);
            }
        }
        #endregion

        #region DeletedObjectsDirectorySearcherBuilder

        private class DeletedObjectsDirectorySearcherBuilder : IncludeOnlyDirectorySearcherBuilder
        {
            #region fields

            private DeletedObjectsSearchScope searchScope;

            private List<ManagedDomain> managedDomains;
            #endregion

            protected override IncludeOnlyDirectorySearchScope SearchScope
            {
                get { return searchScope; }
            }

            public DeletedObjectsDirectorySearcherBuilder(DeletedObjectsSearchScope searchScope,
                string objectName, string ldapFilter, DirectorySearcherFactory owner)
                : base(objectName, ldapFilter, owner)
            {
                this.searchScope = searchScope;

                // No default domain keeps every managed domain. Otherwise only the first domain
                // whose naming context equals the default, ignoring case, or contains it by DN is
                // kept, so the list holds at most one.
                var managedDomainsList = Owner.managedDomainsUtils.GetAllDomains(true);
                if (String.IsNullOrEmpty(this.searchScope.DefaultDomain))
                {
                    managedDomains = new List<ManagedDomain>(managedDomainsList);
                }
                else
                {
                    managedDomains = new List<ManagedDomain>();
                    var defaultDomainDN = new DN(searchScope.DefaultDomain);

                    for (var i = 0; i < managedDomainsList.Count; i++)
                    {
                        var managedDomain = managedDomainsList[i];
                        var managedDomainDN = new DN(managedDomain.DefaultNamingContext);

                        if (StringComparer.OrdinalIgnoreCase.Equals(this.searchScope.DefaultDomain, managedDomain.DefaultNamingContext) ||
                            defaultDomainDN.IsDescendantOf(managedDomainDN))
                        {
                            managedDomains.Add(managedDomain);
                            break;
                        }
                    }
                }
            }

            protected override IDirectorySearcher BuildSearcherCore(
                SearchScopeDescriptorFilterBuilder filterBuilder)
            {
                var domainObjects = new List<IAdmTopWrapper>(managedDomains.Count);
                foreach (var managedDomain in managedDomains)
                {
                    var domainObject = GetDefaultNamingContext(managedDomain);
                    domainObjects.Add(domainObject);
                }

                var searchers = new List<IDirectorySearcher>(domainObjects.Count);
                foreach (var domainObject in domainObjects)
                {
                    var dnObject = domainObject.GetObjectDN();
                    var configurationRestrictor = GetConfigurationRestrictor(dnObject);

                    // Searches each domain's Deleted Objects container with tombstones enabled,
                    // requiring isDeleted=TRUE. Since GetDefaultNamingContext returns that
                    // container here, the excluded DN is the container itself.
                    var isDeletedFilter = FilterBuilder.Create("isDeleted", "TRUE");
                    var excludeNCRootFilter = FilterBuilder.CreateNegation(FilterBuilder.Create("distinguishedName", domainObject.GetObjectDN()));
                    var objectTypeFilter = filterBuilder.BuildFilter(dnObject, configurationRestrictor);
                    var filter = string.Concat("(&", isDeletedFilter, excludeNCRootFilter, objectTypeFilter, ")");

                    var searcher = domainObject.FindChildObject(true);
                    searcher.SearchFilter = filter;
                    searcher.Tombstone = true;
                    searchers.Add(searcher);
                }

                return CreateAggregatedSearcher(searchers, false);
            }

            /// <summary>
            /// Appends the Deleted Objects RDN to the domain's naming context and fetches that
            /// container with a fast lookup.
            /// </summary>
            protected override IAdmTopWrapper GetDefaultNamingContext(ManagedDomain managedDomain)
            {
                var dn = new DN(managedDomain.DefaultNamingContext);
                dn.AddLeaf("cn=Deleted Objects");

                var domainKey = new DNDirectoryObjectKey(dn.ToString());
                return Owner.objectProvider.GetObjectFast(domainKey);
            }

            protected override IList<ManagedDomain> GetManageDomainsBelongToScope()
            {
                // Because we don't want to show domains that could come with objects in the search result, because
                // they are deleted objects we do not want to manage.
                return new ManagedDomain[0];
            }

            /// <summary>
            /// User drops computer accounts and accounts sharing the given mailbox bits. Domain,
            /// domainDns and builtinDomain give an empty string and so add no term inside
            /// CreateObjectTypesFilter. Every other type matches by objectClass.
            /// </summary>
            public override string CreateObjectTypeFilter(string objectType)
            {
                var filter = new StringBuilder();
                if (StringComparer.OrdinalIgnoreCase.Equals("user", objectType))
                {
                    // For deleted user objects we exclude computer accounts and mailboxes
                    filter.Append("(&");
                    filter.Append(FilterBuilder.Create("objectClass", objectType));
                    filter.Append(FilterBuilder.CreateNegation(FilterBuilder.Create("objectClass", "computer")));
                    filter.Append("(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202)))");
                    filter.Append(")");
                }
                else if (!StringComparer.OrdinalIgnoreCase.Equals("domainDns", objectType) &&
                        !StringComparer.OrdinalIgnoreCase.Equals("domain", objectType) &&
                        !StringComparer.OrdinalIgnoreCase.Equals("builtinDomain", objectType))
                {
                    // Domains won't go into the search result
                    filter.Append(FilterBuilder.Create("objectClass", objectType));
                }

                return filter.ToString();
            }
        }
        #endregion
    }
}
