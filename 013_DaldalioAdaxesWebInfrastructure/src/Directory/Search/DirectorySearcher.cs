/*
 * Collects search settings (criteria, page size, size limit, sort, DTO creation parameters and
 * result modifiers) in fields. It copies them onto the wrapped IAdmDirectorySearcher only when a
 * search is run, the searcher is handed to an aggregator, or the raw searcher is exposed. Execute,
 * Execute2 and GetRawSearcher require CreateObjectParameters and derive the properties to load
 * from them; ExecuteAsSearchResults and AddToAggregator apply only the search settings. Tombstone
 * is the one property that writes through to the adaptee at once.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.ListItems;
using AdmSortOption = Daldalio.Adaxes.Adsi.AdmSortOption;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Search
{
    [ServiceRegistration(typeof(IDirectorySearcher))]
    public class DirectorySearcher :
        BaseAdsiAdapter<IAdmDirectorySearcher>,
        IDirectorySearcher
    {
        private readonly DirectorySearchResultIteratorCreator iteratorCreator;
        private readonly ListItemsCreator listItemsCreator;

        private CreateDirectoryObjectDtoParameters? createObjectParams;
        private Criteria? criteria;
        private int pageSize;
        private int sizeLimit;
        private SortParamsDto? sortBy;
        /// <summary>
        /// Null until the first AddResultModifier call; AddToAggregator refuses to run once it is
        /// non-null.
        /// </summary>
        private List<IDirectorySearchResultModifier>? resultModifiers;

        public DirectorySearcher(
            IAdmDirectorySearcher adaptee,
            AdsiAdapterContext context,
            DirectorySearchResultIteratorCreator iteratorCreator,
            ListItemsCreator listItemsCreator)
            : base(adaptee, context)
        {
            this.iteratorCreator = iteratorCreator ?? throw new ArgumentNullException(nameof(iteratorCreator));
            this.listItemsCreator = listItemsCreator ?? throw new ArgumentNullException(nameof(listItemsCreator));
        }

        public Criteria? Criteria
        {
            get { return this.criteria; }
            set { this.criteria = value; }
        }

        public int PageSize
        {
            get { return this.pageSize; }
            set { this.pageSize = value; }
        }

        public int SizeLimit
        {
            get { return this.sizeLimit; }
            set { this.sizeLimit = value; }
        }

        public SortParamsDto? SortBy
        {
            get { return this.sortBy; }
            set { this.sortBy = value; }
        }

        public CreateDirectoryObjectDtoParameters? CreateObjectParameters
        {
            get { return this.createObjectParams; }
            set { this.createObjectParams = value; }
        }

        /// <summary>
        /// Unlike the other properties, this reads and writes the adaptee directly, so it takes
        /// effect before any apply step.
        /// </summary>
        public bool Tombstone
        {
            get { return Adaptee.Tombstone; }
            set { Adaptee.Tombstone = value; }
        }

        public void AddToAggregator(IDirectorySearcherAggregator aggregator)
        {
            if (aggregator is null)
            {
                throw new ArgumentNullException(nameof(aggregator));
            }

            if (this.resultModifiers != null)
            {
                // Executing the searcher as an aggregated searcher prevents modifiers from being executed.
                // Also, the GetResult method allows the IAdmDirectorySearcher to be modified,
                // but this is prohibited in an aggregated searcher.
                throw new InvalidOperationException();
            }

            // Search settings are applied here but properties to load are not. The aggregator must
            // implement IRawAdapteeProvider, or the cast below throws InvalidCastException.
            ApplyParamsToSearcher();
            ((IRawAdapteeProvider<IAdmDirectorySearchAggregator>)aggregator).Adaptee.Add(Adaptee);
        }

        public IDirectorySearchResultIterator Execute()
        {
            PrepareExecution();
            IAdmSearchResultIterator iterator = Adaptee.ExecuteSearch();

            try
            {
                // Ownership of the interop iterator passes to the returned wrapper;
                // PrepareExecution has already thrown if createObjectParams was null.
                return this.iteratorCreator(iterator, this.createObjectParams!, this.resultModifiers);
            }
            catch (Exception)
            {
                // Closing the iterator is required if there is any exception.
                iterator.Dispose();
                throw;
            }
        }

        public IListItems Execute2(int remainingItemsThreshold)
        {
            PrepareExecution();
            // The threshold is forwarded unchanged. Result modifiers are not applied on this path,
            // since only the raw list and null reach the creator.
            IAdmListItems listItems = Adaptee.ExecuteSearch2(remainingItemsThreshold);
            try
            {
                return this.listItemsCreator(listItems, null);
            }
            catch (Exception)
            {
                // Closing the listItems object is required if there is any exception.
                listItems.Abort();
                throw;
            }
        }

        public AdmSearchResult[] ExecuteAsSearchResults(string[]? requiredProperties)
        {
            ApplyParamsToSearcher();

            if (requiredProperties != null)
            {
                // Null keeps whatever properties the adaptee already has. An empty array becomes
                // the LDAP attribute list "1.1", which requests no attributes; for example, an
                // empty array gives ["1.1"].
                Adaptee.SetPropertiesToLoad(requiredProperties.Length == 0 ? new[] { "1.1" } : requiredProperties);
            }

            Context.Logger.Trace(LogStrings.EnterMethodTemplate, nameof(DirectorySearcher) + "." + nameof(ExecuteAsSearchResults));
            AdmSearchResult[] searchResults;
            try
            {
                try
                {
                    // The iterator is disposed after FetchAll. Only COMException is normalized;
                    // other exceptions are traced and rethrown as raised.
                    using (IAdmSearchResultIterator iterator = Adaptee.ExecuteSearch())
                    {
                        searchResults = iterator.FetchAll();
                    }
                }
                catch (COMException ex)
                {
                    throw Context.AdsiConvert.NormalizeException(ex);
                }
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, nameof(DirectorySearcher) + "." + nameof(ExecuteAsSearchResults), ex);
                throw;
            }

            Context.Logger.Trace(LogStrings.ExitMethodTemplate, nameof(DirectorySearcher) + "." + nameof(ExecuteAsSearchResults));
            return searchResults;
        }

        public IAdmDirectorySearcher GetRawSearcher()
        {
            // The adaptee is returned fully configured, and any further changes the caller makes
            // act on the same object this adapter uses.
            PrepareExecution();
            return Adaptee;
        }

        public void AddResultModifier(IDirectorySearchResultModifier modifier)
        {
            ExceptionHelper.ThrowIfNull(modifier, nameof(modifier));
            this.resultModifiers ??= [];
            this.resultModifiers.Add(modifier);
        }

        private void PrepareExecution()
        {
            // CreateObjectParameters is needed both for the property list and for DTO creation, so
            // an unset value throws InvalidOperationException.
            if (this.createObjectParams == null)
            {
                throw new InvalidOperationException();
            }

            ApplyParamsToSearcher();
            // Overwrites any property list set earlier, including one left by
            // ExecuteAsSearchResults.
            Adaptee.SetPropertiesToLoad(this.createObjectParams.BuildAllPropertiesToFetch());
        }

        private void ApplyParamsToSearcher()
        {
            // Criteria is copied even when null, while a zero page size or size limit leaves the
            // adaptee's current value; for example, PageSize 0 keeps a size set by an earlier
            // apply.
            Adaptee.Criteria = Criteria;
            if (PageSize != 0)
            {
                Adaptee.PageSize = PageSize;
            }

            if (SizeLimit != 0)
            {
                Adaptee.SizeLimit = SizeLimit;
            }

            // A null SortBy leaves any sort already on the adaptee; the direction is cast by
            // numeric value.
            if (this.sortBy != null)
            {
                Adaptee.Sort = new AdmSortOption(this.sortBy.Property, (AdmSortDirection)this.sortBy.Direction);
            }

            // Result caching off and referral chasing set to never are forced on every apply,
            // overriding values set through the raw searcher.
            Adaptee.CacheResults = false;
            Adaptee.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
        }
    }
}
