using System;
using System.Collections.Specialized;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Adsi.Search
{
	/// <summary>
	/// The search options.
	/// </summary>
	/// <remarks>
	/// You can use the AdmSearch object to search Active Directory
	/// for a particular user, computer, printer or other object according to your
	/// criteria.
	/// </remarks>
	public partial class SearchParameters
	{
		#region Fields (27) 

		private Boolean asynchronous;
		private String attributeScopeQuery;
		private AdsPath baseObjectPath;
		private Boolean cacheResults;
		private TimeSpan clientTimeout;
		private ADS_DEREFENUM derefAlias;
		private AdmDirectorySynchronization directorySynchronization;
		private AdmExtendedDN extendedDN;
		private Daldalio.Adaxes.Directory.Criteria.Criteria criteria;
		private Int32 pageSize;
		private AdmSearchPagingInfo pagingInfo;
		private readonly StringCollection propertiesToLoad;
		private Boolean propertyNamesOnly;
		private ADS_CHASE_REFERRALS_ENUM referralChasing;
		private ADS_SCOPEENUM searchScope;
		private ADS_SECURITY_INFO_ENUM securityMasks;
		private TimeSpan serverTimeLimit;
		private Int32 sizeLimit;
		private AdmSortOption sort;
		private Boolean tombstone;
		private AdmDirectoryVirtualListView virtualListView;
		private Boolean virtualRoot;
		private IDirectoryObjectDNRecover dnRecover;
		private ISearchResultSourceFactory searchResultSourceFactory;
		private IDirectoryConnector preferredConnector;

		#endregion Fields 

		#region Constructors (2) 

		/// <summary>
		/// Initializes a new instance of the SearchParameters class.
		/// </summary>
		public SearchParameters()
		{
			// Caching is on by default so MovePrevious, Reset and Count work without extra setup.
			this.cacheResults = true;
			// The all-bits-set value is stored before any caller sets one, so every flag of
			// AdmExtendedDN reads as on by default.
			this.extendedDN = unchecked((AdmExtendedDN)(-1));
			// Created once here and never replaced, since PropertiesToLoad has no setter; callers
			// fill it in place.
			this.propertiesToLoad = new StringCollection();
			this.searchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			// Two minutes; copied by the copy constructor like every other value here.
			this.clientTimeout = new TimeSpan(0, 2, 0);
			// Both referral kinds are chased unless the caller narrows this mask.
			this.referralChasing =
				ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_SUBORDINATE |
				ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_EXTERNAL;
			// Owner, group and DACL are requested together; SACL is left out of the default mask.
			this.securityMasks =
				ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_OWNER |
				ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_GROUP |
				ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_DACL;
		}

		/// <summary>
		/// Initializes a new instance of the SearchParameters class,
		/// containing the same search preferences, as specified in <paramref name="searchParameters"/>.
		/// </summary>
		/// <param name="searchParameters">
		/// A <see cref="SearchParameters"/> object which contains the search preferences.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="searchParameters"/> is a null reference.</para>
		/// </exception>
		public SearchParameters(SearchParameters searchParameters)
		{
			if (searchParameters == null)
			{
				throw new ArgumentNullException("searchParameters");
			}

			// Copies every option; mutable option objects get their own instance so later edits to
			// the source do not leak into this copy.
			this.asynchronous = searchParameters.Asynchronous;
			this.attributeScopeQuery = searchParameters.AttributeScopeQuery;
			if (searchParameters.BaseObjectPath != null)
			{
				// A null path stays null here, since the copy is made only when one is set.
				this.baseObjectPath = new AdsPath(searchParameters.BaseObjectPath.ToString());
			}
			this.cacheResults = searchParameters.CacheResults;
			this.clientTimeout = searchParameters.ClientTimeout;
			this.derefAlias = searchParameters.DerefAlias;
			if (searchParameters.DirectorySynchronization != null)
			{
				this.directorySynchronization = new AdmDirectorySynchronization(searchParameters.DirectorySynchronization);
			}
			this.extendedDN = searchParameters.ExtendedDN;
			// Criteria is shared with the source, not copied, so changing it through either object
			// affects both.
			this.criteria = searchParameters.Criteria;
			this.pageSize = searchParameters.PageSize;
			if (searchParameters.PagingInfo != null)
			{
				this.pagingInfo = new AdmSearchPagingInfo(searchParameters.PagingInfo);
			}
			// A fresh collection is filled because the field is readonly and must not alias the
			// source's list.
			this.propertiesToLoad = new StringCollection();
			foreach (String property in searchParameters.PropertiesToLoad)
			{
				this.propertiesToLoad.Add(property);
			}
			this.propertyNamesOnly = searchParameters.PropertyNamesOnly;
			this.referralChasing = searchParameters.ReferralChasing;
			this.searchScope = searchParameters.SearchScope;
			this.securityMasks = searchParameters.SecurityMasks;
			this.serverTimeLimit = searchParameters.ServerTimeLimit;
			// Read through the field rather than the property; the two hold the same value.
			this.sizeLimit = searchParameters.sizeLimit;
			if (searchParameters.Sort != null)
			{
				this.sort = new AdmSortOption(searchParameters.Sort);
			}
			this.tombstone = searchParameters.Tombstone;
			if (searchParameters.VirtualListView != null)
			{
				this.virtualListView = new AdmDirectoryVirtualListView(searchParameters.VirtualListView);
			}
			this.virtualRoot = searchParameters.virtualRoot;
			// The internal collaborators (DN recover, source factory, connector) are shared by
			// reference, not cloned.
			this.dnRecover = searchParameters.DNRecover;
			this.searchResultSourceFactory = searchParameters.SearchResultSourceFactory;
			this.preferredConnector = searchParameters.preferredConnector;
		}

		#endregion Constructors 

		#region Properties (27) 

		/// <summary>
		/// Enables or disables the asynchronous mode for the search operation.
		/// </summary>
		/// <value>
		/// <para><see langword="true"/> to use the asynchronous search mode; otherwise, <see langword="false"/>.</para>
		/// <para>The default value is <see langword="false"/> (the synchronous search mode is used).</para>
		/// </value>
		/// <remarks>
		/// If the asynchronous mode is used, the search results can be retrieved
		/// using the <see cref="AdmSearchResultIterator"/> object.
		/// </remarks>
		public Boolean Asynchronous
		{
			get
			{
				return this.asynchronous;
			}
			set
			{
				this.asynchronous = value;
			}
		}

		/// <summary>
		/// Gets or sets a string containing filter to retrieve and display a subset
		/// of the attributes for each object.
		/// </summary>
		/// <value>
		/// <para>A string containing an LDAP query similar to one described in <see cref="SearchParameters.Criteria"/> property.</para>
		/// <para>If not set, a null reference.</para>
		/// </value>
		public String AttributeScopeQuery
		{
			get
			{
				return this.attributeScopeQuery;
			}
			set
			{
				this.attributeScopeQuery = value;
			}
		}

		/// <summary>
		/// Gets or sets an object that specifies a start position for object enumeration.
		/// </summary>
		/// <value>
		/// <para>An object that specifies a start position for object enumeration.</para>
		/// <para>If not set, a null reference.</para>
		/// </value>
		public AdsPath BaseObjectPath
		{
			get
			{
				return this.baseObjectPath;
			}
			set
			{
				this.baseObjectPath = value;
			}
		}

		/// <summary>
		/// Enables or disables caching of search results for future reuse.
		/// </summary>
		/// <value>
		/// <para><see langword="true"/> to enable caching of search results; otherwise, <see langword="false"/>.</para>
		/// <para>The default value is <see langword="true"/>.</para>
		/// </value>
		/// <remarks>
		/// <para>
		/// If the cache is enabled, it is possible to move to the previous search result
		/// by calling the <see cref="AdmSearchResultIterator.MovePrevious"/> method
		/// and request the number of found entries from the <see cref="AdmSearchResultIterator.Count"/> property.
		/// However, depending on the search result set size this can consume a large amount of memory.
		/// </para>
		/// <para>
		/// If the cache is disabled, you cannot move to the previous search result
		/// (an <see cref="InvalidOperationException"/> is thrown),
		/// reset the result set using <see cref="AdmSearchResultIterator.Reset"/> method,
		/// and request search information such as <see cref="AdmSearchResultIterator.Count"/> property
		/// on the search result iterator.
		/// </para>
		/// </remarks>
		public Boolean CacheResults
		{
			get
			{
				return this.cacheResults;
			}
			set
			{
				this.cacheResults = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum amount of time that the client waits for a search, regardless of how much data is returned.
		/// </summary>
		/// <value>
		/// <para>A time interval.</para>
		/// <para>The default value is 2 minutes.</para>
		/// </value>
		/// <remarks>
		/// If the timeout expires and the search is still in progress,
		/// the search operation is aborted.
		/// To avoid aborting the search due to a timeout, set this value
		/// to <see cref="Timeout.InfiniteTimeSpan"/>.
		/// </remarks>
		public TimeSpan ClientTimeout
		{
			get
			{
				return this.clientTimeout;
			}
			set
			{
				this.clientTimeout = value;
			}
		}

		/// <summary>
		/// Gets or sets the alias object handling option.
		/// </summary>
		/// <value>
		/// <para>A value of the <see cref="ADS_DEREFENUM"/> enumeration.</para>
		/// <para>The default value is <see cref="ADS_DEREFENUM.ADS_DEREF_NEVER"/>.</para>
		/// </value>
		public ADS_DEREFENUM DerefAlias
		{
			get
			{
				return this.derefAlias;
			}
			set
			{
				this.derefAlias = value;
			}
		}

		/// <summary>
		/// Gets or sets the DirSync control parameters.
		/// </summary>
		/// <value>The DirSync control parameters.</value>
		public AdmDirectorySynchronization DirectorySynchronization
		{
			get
			{
				return this.directorySynchronization;
			}
			set
			{
				this.directorySynchronization = value;
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates whether the ADsPath or extended DN will be returned.
		/// </summary>
		public AdmExtendedDN ExtendedDN
		{
			get
			{
				return this.extendedDN;
			}
			set
			{
				this.extendedDN = value;
			}
		}

		/// <summary>
		/// Gets or sets the search filter representing a string containing
		/// an LDAP query.
		/// </summary>
		/// <value>
		/// <para>
		/// A <see cref="Criteria"/> object representing an LDAP filter. 
		/// </para>
		/// </value>
		public Daldalio.Adaxes.Directory.Criteria.Criteria Criteria
		{
			get
			{
				return this.criteria;
			}
			set
			{
				this.criteria = value;
			}
		}

		/// <summary>
		/// Gets or sets a number of objects to receive per page when viewing the results of a search query.
		/// </summary>
		/// <value>
		/// <para>An integer value.</para>
		/// <para>The default value is 0 (results are not paginated).</para>
		/// </value>
		public Int32 PageSize
		{
			get
			{
				return this.pageSize;
			}
			set
			{
				this.pageSize = value;
			}
		}

		/// <summary>
		/// Gets or sets information about the previous page for search operations using the <see cref="PageSize"/> option.
		/// </summary>
		/// <value>
		/// <para>
		/// An <see cref="AdmSearchPagingInfo"/> object
		/// that specifies the values returned by the server
		/// in the search results.<para/>
		/// If not set, a null reference.
		/// </para>
		/// </value>
		public AdmSearchPagingInfo PagingInfo
		{
			get
			{
				return this.pagingInfo;
			}
			set
			{
				this.pagingInfo = value;
			}
		}

		/// <summary>
		/// Gets a list of attribute names to load from directory.
		/// </summary>
		/// <value>
		/// A <see cref="StringCollection"/> containing a list of attribute names to load from directory.
		/// </value>
		/// <remarks>
		/// The list is empty when initialized (default). 
		/// The strings in the list are named according to the
		/// <see href="http://www.ietf.org/rfc/rfc2251.txt">LDAP protocol.</see>
		/// </remarks>
		public StringCollection PropertiesToLoad
		{
			get
			{
				return this.propertiesToLoad;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether to retrieve all attribute names and values (the default) 
		/// or only attribute names from the object identified by this search.
		/// </summary>
		/// <value>
		/// <para><see langword="true"/> to retrieve only attribute names; <see langword="false"/> to retrieve all attribute names and values.</para>
		/// <para>The default value is <see langword="false"/>.</para>
		/// </value>
		public Boolean PropertyNamesOnly
		{
			get
			{
				return this.propertyNamesOnly;
			}
			set
			{
				this.propertyNamesOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies how referrals (continuation references) are handled during the search.
		/// </summary>
		/// <value>
		/// <para>
		/// A value of the <see cref="ADS_CHASE_REFERRALS_ENUM"/> enumeration
		/// specifying how referrals (continuation references) are handled during the search.
		/// <para/>
		/// </para>
		/// <para>The default value is <see cref="ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_SUBORDINATE"/>
		/// combined with <see cref="ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_EXTERNAL"/>.</para>
		/// </value>
		public ADS_CHASE_REFERRALS_ENUM ReferralChasing
		{
			get
			{
				return this.referralChasing;
			}
			set
			{
				this.referralChasing = value;
			}
		}

		/// <summary>
		/// Gets or sets a value of the <see cref="ADS_SCOPEENUM"/> enumeration
		/// that indicates the scope of the directory search.
		/// </summary>
		/// <value>
		/// <para>
		/// A value of the <see cref="ADS_SCOPEENUM"/> enumeration
		/// that indicates the scope of the directory search.
		/// </para>
		/// <para>The default value is <see cref="ADS_SCOPEENUM.ADS_SCOPE_SUBTREE"/>.</para>
		/// </value>
		public ADS_SCOPEENUM SearchScope
		{
			get
			{
				return this.searchScope;
			}
			set
			{
				this.searchScope = value;
			}
		}

		/// <summary>
		/// Gets or sets the options controlling the security descriptor of each item when retrieved.
		/// </summary>
		/// <value>
		/// <para>A value of the <see cref="ADS_SECURITY_INFO_ENUM"/> enumeration.</para>
		/// <para>The default value is <see cref="ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_OWNER"/>
		/// combined with <see cref="ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_GROUP"/>
		/// and <see cref="ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_DACL"/>.</para>
		/// </value>
		public ADS_SECURITY_INFO_ENUM SecurityMasks
		{
			get
			{
				return this.securityMasks;
			}
			set
			{
				this.securityMasks = value;
			}
		}

		/// <summary>
		/// Gets or sets a restriction on how long the server should spend searching.
		/// </summary>
		/// <value>
		/// The default value is zero.
		/// </value>
		public TimeSpan ServerTimeLimit
		{
			get
			{
				return this.serverTimeLimit;
			}
			set
			{
				this.serverTimeLimit = value;
			}
		}

		/// <summary>
		/// Gets or sets a limit on the amount of objects from the search to retrieve.
		/// </summary>
		/// <value>
		/// An integer value representing a limit on the amount of items to return from the result of a search operation.<para/>
		/// If the value is zero, there is no limit.<para/>
		/// On a lightweight directory access protocol (LDAP) server, the size limit is minimum
		/// between this value and the server's ldapserver size limit.<para/>
		/// The default value is zero (no limit).
		/// </value>
		public Int32 SizeLimit
		{
			get
			{
				return this.sizeLimit;
			}
			set
			{
				this.sizeLimit = value;
			}
		}

		/// <summary>
		/// Gets or sets the criterion for the sort operation in search.
		/// </summary>
		/// <value>
		/// <para>
		/// An <see cref="AdmSortOption"/> object
		/// that specifies the criterion for the sort operation in a search.
		/// </para>
		/// <para>If not set, a null reference.</para>
		/// </value>
		public AdmSortOption Sort
		{
			get
			{
				return this.sort;
			}
			set
			{
				this.sort = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether tombstoned objects are to be searched.
		/// </summary>
		/// <value>
		/// <para><see langword="true"/> to search for tombstoned objects; otherwise, <see langword="false"/>.</para>
		/// <para>The default value is <see langword="false"/>.</para>
		/// </value>
		public Boolean Tombstone
		{
			get
			{
				return this.tombstone;
			}
			set
			{
				this.tombstone = value;
			}
		}

		/// <summary>
		/// Gets or sets the VirtualListView control parameters.
		/// </summary>
		/// <value>The VirtualListView control parameters.</value>
		public AdmDirectoryVirtualListView VirtualListView
		{
			get
			{
				return this.virtualListView;
			}
			set
			{
				this.virtualListView = value;
			}
		}

		/// <summary>
		/// Gets or sets the root of the VirtualListView search.
		/// </summary>
		public Boolean VirtualRoot
		{
			get
			{
				return this.virtualRoot;
			}
			set
			{
				this.virtualRoot = value;
			}
		}

		/// <summary>
		/// Internal hook passed on to the search; null when not set.
		/// </summary>
		internal IDirectoryObjectDNRecover DNRecover
		{
			get
			{
				return this.dnRecover;
			}
			set
			{
				this.dnRecover = value;
			}
		}

		/// <summary>
		/// When null, SearchResultIteratorImpl falls back to
		/// DefaultSearchResultSourceFactory.Instance.
		/// </summary>
		internal ISearchResultSourceFactory SearchResultSourceFactory
		{
			get
			{
				return this.searchResultSourceFactory;
			}
			set
			{
				this.searchResultSourceFactory = value;
			}
		}

		/// <summary>
		/// Internal; copied by reference in the copy constructor.
		/// </summary>
		internal IDirectoryConnector PreferredConnector
		{
			get
			{
				return this.preferredConnector;
			}
			set
			{
				this.preferredConnector = value;
			}
		}

		#endregion Properties 
	}
}
