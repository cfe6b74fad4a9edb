/*
 * Runs one search over every operating managed domain, and optionally the backend directory, by
 * splitting it into one subtree search per base path; the aggregate base class may run these
 * simultaneously. On the first fetch, InnerSourceEnumerable asks CreateSearchInfoItems for the
 * base paths, and the criteria decide which paths appear. Azure AD domains are included only when
 * some object type applies to Azure AD, and one configuration partition per forest only when some
 * type may live outside the default partition. Enumeration then builds each inner source from this
 * source's parameters, its tombstone flag and its shared data.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Adsi.Search
{
    internal class VirtualRootSearchResultSource : AggregateSearchResultSourceBase, ITombstoneSearchCapability
    {
        /// <summary>
        /// Built once on the first fetch and then kept, so the base paths stay fixed from that
        /// point even if Criteria or the managed domains change.
        /// </summary>
        private InnerSourceEnumerable innerSources;
        private readonly bool searchInBackend;
        /// <summary>
        /// Read when inner sources are created during enumeration, not when the path list is built.
        /// </summary>
        private bool tombstone;

        public VirtualRootSearchResultSource(
            ClientContext clientContext)
            : this(false, clientContext)
        {
        }

        // Pass true to searchInBackend parameter to search in the backend directory in addition to 
        // the managed directories (by default, we only search in the managed directories)

        public VirtualRootSearchResultSource(
            bool searchInBackend, ClientContext clientContext)
            : base(false, clientContext)
        {
            this.searchInBackend = searchInBackend;
        }

        //ITombstoneSearchCapability members
        public bool Tombstone
        {
            get { return tombstone; }
            set { tombstone = value; }
        }

        protected override void OnBeforeFetch()
        {
            base.OnBeforeFetch();

            if (innerSources == null)
            {
                innerSources = new InnerSourceEnumerable(this);
            }
        }

        protected override IEnumerable<ISearchResultSource> InnerSources
        {
            // Null until OnBeforeFetch has run at least once.
            get { return innerSources; }
        }

        protected override bool SimultaneousSearchesAllowed
        {
            get { return true; }
        }

        /// <summary>
        /// Each path gets a subtree scope and null criteria, and CreateSource copies that criteria
        /// into the inner parameters as is. An override changes both values for every path.
        /// </summary>
        protected virtual List<SearchInfoItem> CreateSearchInfoItems(IList<AdsPath> baseObjects)
        {
            List<SearchInfoItem> searchInfoItems = new List<SearchInfoItem>(baseObjects.Count);
            foreach(AdsPath path in baseObjects)
            {
                searchInfoItems.Add(new SearchInfoItem(path, ADS_SCOPEENUM.ADS_SCOPE_SUBTREE, null));
            }

            return searchInfoItems;
        }


        /// <summary>
        /// Paths come in this order: per forest, each operating domain's default naming context,
        /// with the forest's configuration naming context right after the first qualifying
        /// on-premise domain, and the backend last. Example: one forest with on-premise domains A
        /// and B and unrestricted criteria yields A default, A configuration, B default.
        /// </summary>
        private List<SearchInfoItem> CreateSearchInfoItems()
        {
            CriteriaInfo criteriaInfo = GetCriteriaInfo();

            ManagedForest[] managedForests = ManagedDomainServices.AllManagedForests;

            List<AdsPath> dirPaths = new List<AdsPath>();

            foreach (ManagedForest forest in managedForests)
            {
                // The configuration partition is shared by all domains of an AD forest, so adding
                // it once per forest keeps it from being searched twice.
                bool processedConfigPath = false;
                foreach (ManagedDomain domain in forest.ManagedDomains)
                {
                    // A skipped domain cannot supply the configuration path either, so the next
                    // operating on-premise domain in the same forest supplies it instead.
                    if (!domain.Status.IsOperating)
                    {
                        continue;
                    }

                    if (!criteriaInfo.HasTypesForAzureAD && domain.DirectoryType == DirectoryType.AzureAD)
                    {
                        continue; // skip Azure domains without Microsoft 365 types
                    }

                    AdsPath domainAdsPath = new AdsPath(domain.Name, domain.DefaultNamingContext);
                    dirPaths.Add(domainAdsPath);

                    if (criteriaInfo.HasTypesForConfigPartition && !processedConfigPath && domain.DirectoryType == DirectoryType.OnPremise)
                    {
                        // The cast relies on domains of type OnPremise being
                        // OnPremiseManagedDomain instances.
                        OnPremiseManagedDomain onPremiseDomain = (OnPremiseManagedDomain)domain;

                        AdsPath configAdsPath = new AdsPath(domain.Name, onPremiseDomain.ConfigurationNamingContext);

                        processedConfigPath = true; // process config path only once

                        dirPaths.Add(configAdsPath);
                    }
                }
            }

            if (searchInBackend)
            {
                // The backend is addressed by its server and RootDSE instead of by a naming
                // context.
                AdsPath backendPath = new AdsPath(BackendInfo.Instance.Server, "RootDSE");
                dirPaths.Add(backendPath);
            }

            return CreateSearchInfoItems(dirPaths);
        }

        /// <summary>
        /// No criteria, an unrestricted one, or the all-types name turns both flags on. Otherwise
        /// any type that IsObjectForAzureAD accepts sets the Azure AD flag, and any type outside
        /// objectClassesForDefaultPartitionOnly sets the configuration flag. Example: user and
        /// group leave the configuration flag off, and adding container turns it on. With no object
        /// types both flags stay off, which leaves out Azure AD domains and configuration paths.
        /// </summary>
        private CriteriaInfo GetCriteriaInfo()
        {
            if (Criteria == null || Criteria.HasNoRestriction())
            {
                return new CriteriaInfo(true, true);
            }

            bool hasTypesForConfigPartition = false;
            bool hasTypesForAzureAD = false;

            foreach (string type in Criteria.ObjectTypes)
            {
                if (Daldalio.Adaxes.Directory.Criteria.Criteria.IsAllTypesName(type))
                {
                    return new CriteriaInfo(true, true);
                }

                if (IsObjectForAzureAD(type))
                {
                    hasTypesForAzureAD = true;
                }

                if (!objectClassesForDefaultPartitionOnly.Contains(type))
                {
                    hasTypesForConfigPartition = true;
                }

                // Neither flag can turn off again, so once both are set the remaining types need
                // not be checked.
                if (hasTypesForAzureAD && hasTypesForConfigPartition)
                {
                    break;
                }
            }

            return new CriteriaInfo(hasTypesForConfigPartition, hasTypesForAzureAD);
        }

        /// <summary>
        /// The type domain counts for Azure AD regardless of schema. Any other type needs a schema
        /// class marked applicable to AzureAD, and a type unknown to the schema gives false.
        /// </summary>
        private bool IsObjectForAzureAD(string objType)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(objType, "domain"))
            {
                return true;
            }

            ObjectClass objClass = ServiceDirectorySchemaProvider.Schema.TryGetObjectClass(objType);
            return  objClass != null && objClass.IsApplicableFor("AzureAD");
        }

        /// <summary>
        /// Immutable base path, scope and criteria for one inner search.
        /// </summary>
        protected class SearchInfoItem
        {
            private readonly AdsPath baseObjectPath;
            private readonly ADS_SCOPEENUM scope;
            private readonly Daldalio.Adaxes.Directory.Criteria.Criteria criteria;

            public SearchInfoItem(AdsPath baseObjectPath, ADS_SCOPEENUM scope, Daldalio.Adaxes.Directory.Criteria.Criteria criteria)
            {
                this.baseObjectPath = baseObjectPath;
                this.scope = scope;
                this.criteria = criteria;
            }

            public AdsPath BaseObjectPath
            {
                get { return this.baseObjectPath; }
            }

            public ADS_SCOPEENUM Scope
            {
                get { return this.scope; }
            }

            public Daldalio.Adaxes.Directory.Criteria.Criteria Criteria
            {
                get { return this.criteria; }
            }
        }

        /// <summary>
        /// The path list is computed once in the constructor, but each enumeration lazily creates
        /// new inner source objects through yield.
        /// </summary>
        protected class InnerSourceEnumerable : IEnumerable<ISearchResultSource>
        {
            private VirtualRootSearchResultSource parentSource;
            private List<SearchInfoItem> items;

			public InnerSourceEnumerable(VirtualRootSearchResultSource parentSource)
			{
				this.parentSource = parentSource;
				this.items = this.parentSource.CreateSearchInfoItems();
			}

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public IEnumerator<ISearchResultSource> GetEnumerator()
            {
                foreach (SearchInfoItem item in items)
                {
                    yield return CreateSource(item);
                }
            }

            private ISearchResultSource CreateSource(SearchInfoItem item)
            {
                // Starts from this source's parameters and, for each inner search, overrides the
                // base path, criteria, scope and tombstone flag and clears VirtualRoot.
                SearchParameters sp = parentSource.ToSearchParameters();
                sp.BaseObjectPath = item.BaseObjectPath;
                sp.Criteria = item.Criteria;
                sp.SearchScope = item.Scope;
                sp.Tombstone = parentSource.tombstone;
                sp.VirtualRoot = false;

                ISearchResultSource source = DefaultSearchResultSourceFactory.Instance.CreateSource(
                    sp, parentSource.ClientContext, parentSource.Pipelined);

                // Every inner source gets the parent's SharedData.
                source.SetSharedData(parentSource.SharedData);
                return source;
            }
        }

        private readonly struct CriteriaInfo
        {
            public bool HasTypesForConfigPartition { get; }

            public bool HasTypesForAzureAD { get; }

            public CriteriaInfo(bool hasTypesForConfigPartition, bool hasTypesForAzureAD)
            {
                HasTypesForConfigPartition = hasTypesForConfigPartition;
                HasTypesForAzureAD = hasTypesForAzureAD;
            }
        }

        /// <summary>
        /// Types that, for the configuration-path decision, count as living only in the default
        /// naming context; criteria made only of these types skip configuration partitions. Lookups
        /// ignore case.
        /// </summary>
        private static readonly HashSet<string> objectClassesForDefaultPartitionOnly = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "user",
            "group",
            "contact",
            "computer",
            "organizationalUnit",
            "adm-RoomMailbox",
            "adm-EquipmentMailbox",
            "adm-LinkedMailbox",
            "adm-PublicFolderMailbox",
            "adm-SystemMailbox"
        };
    }
}
