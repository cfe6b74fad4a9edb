using System;
using System.Linq;
using System.Runtime.InteropServices;
using SoftAd = Daldalio.Adaxes.Adsi;
using SoftIAdsi = Daldalio.Adaxes.Interop.Adsi;
using SoftLItems = Daldalio.Adaxes.Interop.Adsi.ListItems;
using SoftLIWrap = Daldalio.Adaxes.Web.Common.Core.ListItems;
using SoftWCU = Daldalio.Adaxes.Web.Common.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	/// <summary>
	/// Represents a thin wrapper over <see cref="SoftAd.IAdmDirectorySearcher2"/>
	/// object.
	/// </summary>
	public class DirectorySearcher : IDirectorySearcher
	{
		private SoftAd.IAdmDirectorySearcher2 innerSearcher;

		/// <summary>
		/// Wraps the raw iterator so results become directory objects built with
		/// createObjectParams.
		/// </summary>
		private Func<SoftAd.IAdmSearchResultIterator2, CreateDirectoryObjectParameters, IDirectorySearchResultIterator> iteratorFactory;

		private Func<SoftLItems.IAdmListItems, CreateDirectoryObjectParameters, SoftLIWrap.IAdmListItemsWrapper> listItemsFactory;

		private CreateDirectoryObjectParameters createObjectParams;

		private IAdsiConvert adsiConvert;

		private SoftWCU.ILogger logger;

		private string searchFilter;

		private int pageSize;

		private int sizeLimit;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="DirectorySearcher"/> class.
		/// </summary>
		/// <param name="innerSearcher">
		/// Searcher object used in all operations
		/// on this wrapper.
		/// </param>
		/// <param name="iteratorFactory">
		/// A factory method which constructs iterator objects.
		/// </param>
		/// <param name="listItemsFactory">
		/// A factory method which constructs adm list items.
		/// </param>
		/// <param name="logger">
		/// A logger instance.
		/// </param>
		/// <param name="adsiConvert">
		/// A converter instance.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Any of the arguments is <c>null</c>.
		/// </exception>
		public DirectorySearcher(
			SoftAd.IAdmDirectorySearcher2 innerSearcher,
			Func<SoftAd.IAdmSearchResultIterator2, CreateDirectoryObjectParameters, IDirectorySearchResultIterator> iteratorFactory,
			Func<SoftLItems.IAdmListItems, CreateDirectoryObjectParameters, SoftLIWrap.IAdmListItemsWrapper> listItemsFactory,
			SoftWCU.ILogger logger,
			IAdsiConvert adsiConvert)
		{
			if (innerSearcher == null)
			{
				throw new ArgumentNullException("innerSearcher");
			}

			if (iteratorFactory == null)
			{
				throw new ArgumentNullException("iteratorFactory");
			}

			if (listItemsFactory == null)
			{
				throw new ArgumentNullException("listItemsFactory");
			}

			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			if (adsiConvert == null)
			{
				throw new ArgumentNullException("adsiConvert");
			}

			this.innerSearcher = innerSearcher;
			this.iteratorFactory = iteratorFactory;
			this.listItemsFactory = listItemsFactory;
			this.logger = logger;
			this.adsiConvert = adsiConvert;
		}

		/// <summary>
		/// Gets or sets the text of search filter
		/// in LDAP syntax with Adaxes extensions.
		/// </summary>
		/// <remarks>
		/// - Specifying <c>null</c> value is equal to specifying an empty string.
		/// </remarks>
		public string SearchFilter
		{
			get
			{
				return searchFilter;
			}
			set
			{
				// Stored as is; null or empty is skipped when parameters are applied.
				searchFilter = value;
			}
		}

		/// <summary>
		/// Gets or sets the size of a result page of iterator
		/// obtained from this searcher.
		/// </summary>
		/// <remarks>
		/// - Specifying <c>0</c> value leaves the page size of
		///   the inner searcher unchanged.
		/// </remarks>
		public int PageSize
		{
			get
			{
				return pageSize;
			}
			set
			{
				pageSize = value;
			}
		}

		/// <summary>
		/// Gets or sets a search results size limit.
		/// </summary>
		/// <remarks>
		/// - Specifying <c>0</c> value leaves the size limit of
		///   the inner searcher unchanged.
		/// </remarks>
		public int SizeLimit
		{
			get
			{
				return sizeLimit;
			}
			set
			{
				sizeLimit = value;
			}
		}

		/// <summary>
		/// Gets or sets parameters which will be used to construct directory object
		/// from adm search results.
		/// </summary>
		public CreateDirectoryObjectParameters CreateObjectParameters
		{
			get
			{
				return createObjectParams;
			}
			set
			{
				createObjectParams = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether to search among tombstoned objects
		/// or not.
		/// </summary>
		public bool Tombstone
		{
			get
			{
				return this.innerSearcher.Tombstone;
			}
			set
			{
				this.innerSearcher.Tombstone = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether the search
		/// is performed from the virtual root or not.
		/// </summary>
		public bool VirtualRoot
		{
			get
			{
				return this.innerSearcher.VirtualRoot;
			}
			set
			{
				this.innerSearcher.VirtualRoot = value;
			}
		}

		/// <summary>
		/// Gets or sets a filter of search result - directory objects categories
		/// to search for.
		/// </summary>
		public SoftAd.DirectorySearchResultFilter SearchResultFilter
		{
			get
			{
				return innerSearcher.SearchResultFilter;
			}
			set
			{
				innerSearcher.SearchResultFilter = value;
			}
		}

		/// <summary>
		/// Adds inner searcher object to the given aggregator.
		/// </summary>
		/// <param name="aggregator">
		/// An aggregator to add a searcher to.
		/// </param>
		public void AddToAggregator(IDirectorySearcherAggregator aggregator)
		{
			if (aggregator == null)
			{
				throw new ArgumentNullException("aggregator");
			}

			// Parameters must be applied first, because the aggregator receives the inner searcher
			// itself.
			ApplyParamsToSearcher();
			aggregator.WrappedAggregator.Add(innerSearcher);
		}

		/// <summary>
		/// Executes the search request and returns an iterator to
		/// a search result.
		/// </summary>
		/// <returns>Search result iterator.</returns>
		/// <exception cref="InvalidOperationException">
		/// Either directory object creation parameters not specified
		/// or
		/// applying operation fails cause generic server error.
		/// </exception>
		public IDirectorySearchResultIterator Execute()
		{
			PrepareExecution();

			// The cast assumes the inner searcher returns the extended iterator interface.
			SoftAd.IAdmSearchResultIterator2 iterator = (SoftAd.IAdmSearchResultIterator2)innerSearcher.ExecuteSearch();

			try
			{
				return iteratorFactory(iterator, createObjectParams);
			}
			catch (Exception)
			{
				iterator.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Executes the search request and returns a storage for result items.
		/// </summary>
		/// <param name="remainingItemsThreshold">
		/// Search operation is not complete until storage has stores this
		/// many entries.
		/// </param>
		/// <returns>Search result as list items.</returns>
		/// <exception cref="InvalidOperationException">
		/// Either directory object creation parameters not specified
		/// or
		/// applying operation fails cause generic server error.
		/// </exception>
		public SoftLIWrap.IAdmListItemsWrapper ExecuteAsItems(int remainingItemsThreshold)
		{
			PrepareExecution();

			SoftLItems.IAdmListItems items = innerSearcher.ExecuteAsItems(remainingItemsThreshold);
			try
			{
				// The first parameter is null here; only the display name and thumbnail settings
				// carry over to list items.
				var itemsParameters = new CreateDirectoryObjectParameters(null,
					createObjectParams.DisplayNameProperties, createObjectParams.ThumbnailPhoto);
				return listItemsFactory(items, itemsParameters);
			}
			catch (Exception)
			{
				items.Abort();
				throw;
			}
		}

		/// <summary>
		/// Executes the search request and returns an array of
		/// search results.
		/// </summary>
		/// <param name="requiredProperties">An array of
		/// attributes to load each object in search result.</param>
		/// <returns>Search result as adm search result array.</returns>
		/// <exception cref="InvalidOperationException">
		/// Either directory object creation parameters not specified
		/// or
		/// applying operation fails cause generic server error.
		/// </exception>
		/// <exception cref="COMException">
		/// Search operation fails cause an error occured.</exception>
		public SoftAd.AdmSearchResult[] ExecuteAsSearchResults(string[] requiredProperties)
		{
			// This path does not call PrepareExecution, so it works without createObjectParams; a
			// null list leaves the loaded properties unchanged.
			ApplyParamsToSearcher();
			if (requiredProperties != null)
			{
				if (requiredProperties.Length == 0)
				{
					// "1.1" requests no attributes to be returned.
					innerSearcher.SetPropertiesToLoad(new string[] { "1.1" });
				}
				else
				{
					innerSearcher.SetPropertiesToLoad(requiredProperties);
				}
			}

			logger.Trace("Enter {0}", "DirectorySearcher.ExecuteAsSearchResults");
			SoftAd.AdmSearchResult[] searchResults;
			try
			{
				try
				{
					// Disposing ends the search after all results are fetched, even if fetching
					// throws.
					using (SoftAd.IAdmSearchResultIterator iterator = innerSearcher.ExecuteSearch())
					{
						searchResults = iterator.FetchAll();
					}
				}
				catch (COMException e)
				{
					// COM errors are converted before the outer handler logs them, so the log
					// shows the converted exception.
					throw adsiConvert.NormalizeException(e);
				}
			}
			catch (Exception e)
			{
				logger.Trace("Exit {0}. Exception {1}", "DirectorySearcher.ExecuteAsSearchResults", e);
				throw;
			}

			logger.Trace("Exit {0}", "DirectorySearcher.ExecuteAsSearchResults");
			return searchResults;
		}

		/// <summary>
		/// Returns raw adsi searcher with adm extensions.
		/// </summary>
		/// <returns>Raw seacher object.</returns>
		/// <exception cref="InvalidOperationException">
		/// Either directory object creation parameters not specified
		/// or
		/// applying operation fails cause generic server error.
		/// </exception>
		public SoftAd.IAdmDirectorySearcher2 GetRawSearcher()
		{
			PrepareExecution();
			return innerSearcher;
		}

		private void PrepareExecution()
		{
			// The iterator and list item factories need these parameters to build objects.
			if (createObjectParams == null)
			{
				throw new InvalidOperationException();
			}

			ApplyParamsToSearcher();
			// Loads every property that object creation needs, replacing any earlier list.
			innerSearcher.SetPropertiesToLoad(createObjectParams.BuildAllPropertiesToFetch().ToArray());
		}

		private void ApplyParamsToSearcher()
		{
			// Zero or empty values keep the inner searcher's own setting, so these values override
			// it but never clear it.
			if (!string.IsNullOrEmpty(searchFilter))
			{
				innerSearcher.SearchFilter = searchFilter;
			}

			if (pageSize != 0)
			{
				innerSearcher.PageSize = pageSize;
			}

			if (sizeLimit != 0)
			{
				innerSearcher.SizeLimit = sizeLimit;
			}

			// Always set on every apply: results are not cached and referrals are never chased, so
			// other servers are not contacted.
			innerSearcher.CacheResults = false;

			innerSearcher.ReferralChasing = SoftIAdsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
		}
	}
}
