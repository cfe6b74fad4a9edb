/*
 * Lets provider items list directory objects lazily. ExecuteSearch only captures the search
 * arguments; the connection and the search start when an enumerator is requested, and each result
 * is wrapped as a DirectoryObjectProviderItem as it is read. Every child item receives the parent
 * item's service, provider and credential. BuildCriteria turns name include and exclude lists and
 * a filter string into one criteria object. The remaining helpers open a connection or an object
 * on a given server.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Net;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.Adsi.Exceptions;
using AdmSearchResult = Daldalio.Adaxes.Adsi.Search.AdmSearchResult;
using Criteria = Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Base for provider items that list their children by running a directory search against one
    /// server, optionally through a Lorverio service.
    /// </summary>
    internal abstract class DirectorySearchAwareProviderItem : ProviderItem
    {
        /// <summary>
        /// When null, BuildAdsPath uses the LDAP prefix. The value is passed to every connection
        /// this item creates and to every child item it yields.
        /// </summary>
        private readonly IAdmService adaxesService;

        protected DirectorySearchAwareProviderItem(
            IAdmService adaxesService,
            IPowerShellProvider provider,
            NetworkCredential credential)
            : base(provider, credential)
        {
            this.adaxesService = adaxesService;
        }

        protected IAdmService AdaxesService
        {
            get { return this.adaxesService; }
        }

        protected AdsConnection CreateConnection(string server)
        {
            // A new connection is made on each call; nothing is cached here.
            return AdsConnection.CreateConnection(server, this.Credential, this.adaxesService);
        }

        protected IEnumerable<ProviderItem> ExecuteSearch(
            string server,
            string baseObjectDN,
            Criteria.Criteria criteria,
            ADSearchScope scope,
            bool virtualRoot,
            GetChildrenParameters parameters)
        {
            // Nothing runs until the result is enumerated. Each enumeration opens a new connection
            // and repeats the search.
            return new DirectoryObjectProviderItemEnumerable(
                this, server, baseObjectDN, criteria, scope, virtualRoot, parameters);
        }

        private class DirectoryObjectProviderItemEnumerable : IEnumerable<ProviderItem>
        {
            /// <summary>
            /// Arguments captured for the deferred search. The parent item supplies the connection
            /// factory, service, provider and credential.
            /// </summary>
            private readonly DirectorySearchAwareProviderItem parentProviderItem;
            private readonly string server;
            private readonly string baseObjectDN;
            private readonly Criteria.Criteria criteria;
            private readonly ADSearchScope scope;
            private readonly bool virtualRoot;
            private readonly GetChildrenParameters parameters;

            public DirectoryObjectProviderItemEnumerable(
                DirectorySearchAwareProviderItem parentProviderItem,
                string server,
                string baseObjectDn,
                Criteria.Criteria criteria,
                ADSearchScope scope,
                bool virtualRoot,
                GetChildrenParameters parameters)
            {
                this.parentProviderItem = parentProviderItem;
                this.server = server;
                this.baseObjectDN = baseObjectDn;
                this.criteria = criteria;
                this.scope = scope;
                this.virtualRoot = virtualRoot;
                this.parameters = parameters;
            }

            public IEnumerator<ProviderItem> GetEnumerator()
            {
                // Each call starts an independent search over its own connection.
                return new DirectoryObjectProviderItemEnumerator(this);
            }

            System.Collections.IEnumerator
                System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            private class DirectoryObjectProviderItemEnumerator : IEnumerator<ProviderItem>
            {
                /// <summary>
                /// Cleared on Dispose, so a second Dispose does nothing.
                /// </summary>
                private IEnumerator<AdmSearchResult> adObjectEnumerator;
                private readonly DirectoryObjectProviderItemEnumerable parentEnumerable;
                /// <summary>
                /// Shared by every object built from this search. It carries the requested property
                /// names and the connection the search used.
                /// </summary>
                private readonly CreateADEntityContext createAdEntityContext;

                public DirectoryObjectProviderItemEnumerator(
                    DirectoryObjectProviderItemEnumerable parentEnumerable)
                {
                    this.parentEnumerable = parentEnumerable;
                    // Connecting, configuring the searcher and starting the search all happen in
                    // this constructor. Any error they throw therefore surfaces when GetEnumerator
                    // is called, not at ExecuteSearch.
                    AdsConnection adsConnection = this.parentEnumerable.parentProviderItem.
                        CreateConnection(this.parentEnumerable.server);
                    DirectoryObjectSearcher searcher =
                        adsConnection.CreateSearcher(this.parentEnumerable.baseObjectDN);

                    // Without parameters the searcher keeps whatever page size and size limit its
                    // settings start with. With parameters both are copied, zero included.
                    if (this.parentEnumerable.parameters != null)
                    {
                        searcher.Settings.PageSize = this.parentEnumerable.parameters.PageSize;
                        searcher.Settings.SizeLimit = this.parentEnumerable.parameters.SizeLimit;
                    }

                    // GetRequiredProperties returns null when no parameters were given. The same
                    // list is passed again to the entity context below, so loading and object
                    // creation agree on the properties.
                    string[] propertiesToLoad = ADEntityTypeDescriptor.ADObjectTypeDescriptor.ConvertToDirectoryProperties(
                        this.GetRequiredProperties());
                    searcher.Settings.PropertiesToLoad.AddRange(propertiesToLoad);
                    searcher.Settings.Criteria = this.parentEnumerable.criteria;
                    searcher.Settings.SearchScope = this.parentEnumerable.scope;
                    // Deleted objects are left out of the listing.
                    searcher.Settings.Tombstone = false;
                    searcher.Settings.VirtualRoot = this.parentEnumerable.virtualRoot;

                    // The result enumerator stays open until Dispose.
                    this.adObjectEnumerator = searcher.ExecuteSearch().GetEnumerator();
                    this.createAdEntityContext = new CreateADEntityContext(
                        this.GetRequiredProperties(), adsConnection);
                }

                public void Dispose()
                {
                    if (this.adObjectEnumerator != null)
                    {
                        this.adObjectEnumerator.Dispose();
                        this.adObjectEnumerator = null;
                    }
                }

                public bool MoveNext()
                {
                    return this.adObjectEnumerator.MoveNext();
                }

                public void Reset()
                {
                    this.adObjectEnumerator.MoveNext();
                }

                object System.Collections.IEnumerator.Current
                {
                    get { return this.Current; }
                }

                public ProviderItem Current
                {
                    // A new DirectoryObjectProviderItem is built on every read of Current, so a
                    // caller should read it once per step.
                    get
                    {
                        return new DirectoryObjectProviderItem(
                            (ADObject)ADEntityTypeDescriptor.ADObjectTypeDescriptor.ObjectFactory.Create(
                            this.adObjectEnumerator.Current, this.createAdEntityContext),
                                this.parentEnumerable.parentProviderItem.AdaxesService,
                                this.parentEnumerable.parentProviderItem.Provider,
                                this.parentEnumerable.parentProviderItem.Credential);
                    }
                }

                private ICollection<string> GetRequiredProperties()
                {
                    // Null means no specific properties were requested.
                    return this.parentEnumerable.parameters == null ?
                        null : this.parentEnumerable.parameters.Properties;
                }
            }
        }

        /// <summary>
        /// Returns null when there are no include names, no exclude names and no filter, which
        /// leaves the search without criteria. Otherwise all parts are ANDed: include {a, b} with
        /// exclude {c} matches an object named a or b and not named c.
        /// </summary>
        protected static Criteria.Criteria BuildCriteria(
            string filter,
            Collection<string> include,
            Collection<string> exclude)
        {
            if ((include == null || include.Count == 0) &&
                (exclude == null || exclude.Count == 0) &&
                string.IsNullOrEmpty(filter))
            {
                return null;
            }

            CompoundCriteriaItem criteriaItem = new CompoundCriteriaItem()
            {
                LogicalOperator = LogicalOperator.And
            };

            // Values are ORed, so an object matches when its name equals any include name.
            if (include != null && include.Count > 0)
            {
                SimpleCriteriaItem includeCriteriaItem = new SimpleCriteriaItem()
                {
                    Property = "name",
                    ValueLogicalOperator = LogicalOperator.Or,
                    Operator = "eq"
                };

                includeCriteriaItem.AddValues(include);
                criteriaItem.Add(includeCriteriaItem);
            }
            // Every exclude name must differ from the object's name, so matching any one of them
            // removes the object.
            if (exclude != null && exclude.Count > 0)
            {
                SimpleCriteriaItem excludeCriteriaItem = new SimpleCriteriaItem()
                {
                    Property = "name",
                    ValueLogicalOperator = LogicalOperator.And,
                    Operator = "ne"
                };

                excludeCriteriaItem.AddValues(exclude);
                criteriaItem.Add(excludeCriteriaItem);
            }

            // Either branch below combines the filter with the name rules.
            if (!string.IsNullOrEmpty(filter))
            {
                try
                {
                    ADEntityTypeDescriptor defaultTypeDescriptor =
                        ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADObject));
                    // A filter that parses as PowerShell filter syntax is converted under the
                    // generic object type descriptor and ANDed with the name rules. In that case
                    // criteriaItem itself never receives the filter.
                    return CriteriaBuilder.ConvertPowerShellFilterToCriteria(
                        filter,
                        defaultTypeDescriptor,
                        null).MergeWith(
                        new Criteria.Criteria().AddType("*", criteriaItem),
                        LogicalOperator.And);
                }
                catch (InvalidFilterException)
                {
                    // A filter that is not valid PowerShell syntax is kept as a raw LDAP filter,
                    // such as (objectClass=user), and ANDed with the name rules.
                    criteriaItem.Add(new AdvancedCriteriaItem()
                    {
                        LdapFilter = filter
                    });
                }
            }

            // The "*" type applies the name rules, and any LDAP filter, to objects of every type.
            return new Criteria.Criteria().AddType("*", criteriaItem);
        }

        /// <summary>
        /// The provider prefix follows the connection: "LDAP" without a service, "Lorverio" through
        /// one.
        /// </summary>
        protected AdsPath BuildAdsPath(string server, string objectPath)
        {
            return this.adaxesService == null ?
                new AdsPath("LDAP", server, objectPath) :
                new AdsPath("Adaxes", server, objectPath);
        }

        protected AdsObjectAdapter OpenAdsObject(string server, string objectPath)
        {
            // Opens a fresh connection for each call, using the same service and credential as the
            // searches.
            return this.CreateConnection(server).OpenObject(objectPath);
        }
    }
}
