/*
 * Exposes a directory searcher through an ADSI-style COM search interface. Callers set
 * preferences, execute a search to get a handle, walk rows and columns on that handle, and finally
 * close it. All search settings live in the single wrapped searcher, so preferences set through
 * SetSearchPreference or the typed properties apply to every search started afterwards. Each
 * executed search keeps its own iterator in a handle-keyed table, together with a column cursor
 * that row movement clears. GetNextPage is a batch alternative to the row-by-row calls and returns
 * limit errors as status codes, whereas GetNextRow throws them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.NonAutomation;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Search
{
	/// <summary>
	/// Provides access for searching in Active Directory.
	/// </summary>
	[ComVisible(true)]
	public class AdmDirectorySearchPipelined : AdmMarshalByRefObject,
		IAdmDirectorySearch,
		IDirectorySearch,
		IAdmDirectorySearcher,
		IAggregatableDirectorySearcher
	{
		#region Constants

		/// <summary>
		/// Source name attached to the last-error record that AdsiError stores when a row request
		/// finds no data yet.
		/// </summary>
		private const string ProviderName = "Adaxes provider";

		/// <summary>
		/// Name of the synthetic column reported first for every row; its value comes from the
		/// row's AdsPath rather than from the loaded properties.
		/// </summary>
		private const string AdsPathColumnName = "adspath";

		/// <summary>
		/// Reserved column name that GetColumn answers with the directory synchronization cookie of
		/// the whole result set instead of a row property.
		/// </summary>
		private const string DirectorySynchronizationColumnName = "fc8cb04d-311d-406c-8cb9-1ae8b843b418";

		/// <summary>
		/// Reserved column name that GetColumn answers with the virtual list view response of the
		/// result set.
		/// </summary>
		private const string VirtualListViewColumnName = "fc8cb04d-311d-406c-8cb9-1ae8b843b419";

		/// <summary>
		/// Win32 code recorded as the last error when the iterator has no row but the search has
		/// not completed.
		/// </summary>
		private const int ErrorMoreData = 234;

		/// <summary>
		/// This and the next constant are Win32 codes, converted to HRESULTs, that report a search
		/// stopped by the server time or size limit.
		/// </summary>
		private const int ErrorDsTimeLimitExceeded = 8226;

		private const int ErrorDsSizeLimitExceeded = 8227;

		/// <summary>
		/// Returned as a status rather than thrown when the rows are exhausted; SearchNoMoreColumns
		/// plays the same role for GetNextColumnName.
		/// </summary>
		private const int SearchNoMoreRows = 0x00005012;

		private const int SearchNoMoreColumns = 0x00005013;

		/// <summary>
		/// HRESULT of the exception raised for a handle that is not in searchResults.
		/// </summary>
		private const int ErrorBadParameter = unchecked((int)0x80005008);

		/// <summary>
		/// HRESULT raised when a requested column has no value on the current row or result set.
		/// </summary>
		private const int ErrorColumnNotSet = unchecked((int)0x80005010);

		#endregion Constants

		#region Fields

		/// <summary>
		/// Holds every search parameter and is shared by all handles, so parameters set here apply
		/// to each later ExecuteSearch call on this instance.
		/// </summary>
		private readonly DirectorySearcher searcher;

		/// <summary>
		/// Maps each handle returned from ExecuteSearch to its iterator and column cursor; an entry
		/// stays until CloseSearchHandle removes it.
		/// </summary>
		private readonly Dictionary<IntPtr, SearchResultRecord> searchResults = new();

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmDirectorySearchPipelined"/> class.
		/// </summary>
		/// <param name="searchParameters">The search parameters.</param>
		/// <param name="clientContext">The client context.</param>
		public AdmDirectorySearchPipelined(SearchParameters searchParameters, ClientContext clientContext)
		{
			// Both arguments are required; a null throws before any searcher is built.
			ExceptionHelper.ThrowIfNull(searchParameters, nameof(searchParameters));
			ExceptionHelper.ThrowIfNull(clientContext, nameof(clientContext));

			this.searcher = DirectorySearcherBuilder
				.WithParameters(searchParameters, clientContext, true)
				.Build();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmDirectorySearchPipelined"/> class using the specified base DN.
		/// </summary>
		/// <param name="baseObject">The base object path for performing a search.</param>
		protected AdmDirectorySearchPipelined(AdmObject baseObject)
		{
			ExceptionHelper.ThrowIfNull(baseObject, nameof(baseObject));

			// Only the base path and the client context come from the object; no other search
			// parameter is set here.
			this.searcher = new DirectorySearcherBuilder(baseObject.ObjectInfo.ClientContext, true)
				.BaseObjectPath(baseObject.ObjectInfo.Path)
				.Build();
		}

		#endregion Constructors

		#region IAdmDirectorySearch implementation

		#region Members

		/// <summary>
		/// Sets the search preferences.
		/// </summary>
		/// <param name="searchPreference">The search preference.</param>
		/// <param name="numPreferences">The number of search preferences to be set or changed.</param>
		public void SetSearchPreference(IntPtr searchPreference, int numPreferences)
		{
			#region argument validation

			// Only the pointer is checked; numPreferences is handed to the marshaler without
			// validation.
			if (searchPreference == IntPtr.Zero)
			{
				throw new ArgumentNullException(nameof(searchPreference));
			}

			#endregion

			// The entries are copied out of unmanaged memory so each entry's status can be set
			// here and written back at the end.
			AdsSearchPrefInfo[] prefs =
				DirectorySearchMarshaler.MarshalSearchPreferencesFromUnmanaged(searchPreference, numPreferences);

			// Every call starts from fresh parameters, so preferences from an earlier call are
			// dropped unless they are sent again; the base path and the result source factory
			// survive the reset.
			ResetSearchParameters();

			foreach (AdsSearchPrefInfo pref in prefs)
			{
				//assume that pref is valid
				pref.Status = ADS_STATUSENUM.ADS_STATUS_S_OK;

				// A mistyped value is still assigned: the helper marks the status invalid and
				// returns its default, so a string sent for SIZE_LIMIT leaves SizeLimit at 0. The
				// entries are shared objects, so a status written by a helper reaches the final
				// write-back.
				switch (pref.SearchPreference)
				{
					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_ASYNCHRONOUS:
						searcher.SearchParameters.Asynchronous = ProcessBooleanSearchPreference(pref);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_DEREF_ALIASES:
						searcher.SearchParameters.DerefAlias = (ADS_DEREFENUM)ProcessInt32SearchPreference(pref);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_SIZE_LIMIT:
						searcher.SearchParameters.SizeLimit = ProcessInt32SearchPreference(pref);
						break;

					// The integer is read as whole seconds, so a value of 30 gives a 30-second
					// limit.
					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_TIME_LIMIT:
						searcher.SearchParameters.ServerTimeLimit =
							new TimeSpan(0, 0, 0, ProcessInt32SearchPreference(pref), 0);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_ATTRIBTYPES_ONLY:
						searcher.SearchParameters.PropertyNamesOnly = ProcessBooleanSearchPreference(pref);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_SEARCH_SCOPE:
						searcher.SearchParameters.SearchScope = (ADS_SCOPEENUM)ProcessInt32SearchPreference(pref);
						break;

					// The client-side timeout is also read as whole seconds.
					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_TIMEOUT:
						searcher.SearchParameters.ClientTimeout =
							new TimeSpan(0, 0, 0, ProcessInt32SearchPreference(pref), 0);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_PAGESIZE:
						searcher.SearchParameters.PageSize = ProcessInt32SearchPreference(pref);
						break;

					// This writes the same ServerTimeLimit as TIME_LIMIT, so when both are sent
					// the one later in the array wins.
					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_PAGED_TIME_LIMIT:
						searcher.SearchParameters.ServerTimeLimit =
							new TimeSpan(0, 0, 0, ProcessInt32SearchPreference(pref), 0);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_CHASE_REFERRALS:
						searcher.SearchParameters.ReferralChasing =
							(ADS_CHASE_REFERRALS_ENUM)ProcessInt32SearchPreference(pref);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_SORT_ON:
						searcher.SearchParameters.Sort =
							ProcessSortOnSearchPreference(pref);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_CACHE_RESULTS:
						searcher.SearchParameters.CacheResults = ProcessBooleanSearchPreference(pref);
						break;

					// The current sync object is passed by reference so the helper can create one
					// when none exists; the possibly new instance is then stored back.
					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_DIRSYNC:
						AdmDirectorySynchronization dirSync =
							searcher.SearchParameters.DirectorySynchronization;

						ProcessDirectorySyncCookie(pref, ref dirSync);

						searcher.SearchParameters.DirectorySynchronization = dirSync;
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_TOMBSTONE:
						searcher.SearchParameters.Tombstone = ProcessBooleanSearchPreference(pref);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_VLV:
						searcher.SearchParameters.VirtualListView =
							ProcessVlvSearchPreference(pref);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_ATTRIBUTE_QUERY:
						searcher.SearchParameters.AttributeScopeQuery = ProcessStringSearchPreference(pref);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_SECURITY_MASK:
						searcher.SearchParameters.SecurityMasks =
							(ADS_SECURITY_INFO_ENUM)ProcessInt32SearchPreference(pref);
						break;

					// Options and cookie update the same sync object read back from the searcher,
					// so sending both in one call combines them in either order.
					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_DIRSYNC_FLAG:
						{
							AdmDirectorySynchronization dirSyncFlags =
								searcher.SearchParameters.DirectorySynchronization;

							ProcessDirectorySyncOptions(pref, ref dirSyncFlags);

							searcher.SearchParameters.DirectorySynchronization = dirSyncFlags;
						}

						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_EXTENDED_DN:
						searcher.SearchParameters.ExtendedDN = (AdmExtendedDN)ProcessInt32SearchPreference(pref);
						break;

					case ADM_SEARCHPREF_ENUM.ADM_SEARCHPREF_VIRTUAL_ROOT:
						searcher.SearchParameters.VirtualRoot = ProcessBooleanSearchPreference(pref);
						break;

					// Unknown preference kinds are not applied; only their status changes.
					default:
						//unsupported search preference
						pref.Status = ADS_STATUSENUM.ADS_STATUS_INVALID_SEARCHPREF;
						break;
				}
			}

			//notify adsi of unsupported/invalid preferences
			DirectorySearchMarshaler.UpdateSearchPreferencesStatus(prefs, searchPreference);
		}

		/// <summary>
		/// Executes the search.
		/// </summary>
		/// <param name="searchFilter">The search filter.</param>
		/// <param name="attributeNames">The attribute names.</param>
		/// <param name="numberAttributes">The number attributes.</param>
		/// <param name="searchHandle">The handle to the search resultset that is returned.</param>
		public void ExecuteSearch(
			string searchFilter,
			string[] attributeNames,
			int numberAttributes,
			out IntPtr searchHandle)
		{
			// A null or empty filter clears the criteria rather than building one. Otherwise the
			// text is wrapped as advanced criteria, replacing any criteria set earlier.
			searcher.SearchParameters.Criteria =
					searchFilter.IsNullOrEmpty()
						? null
						: Daldalio.Adaxes.Directory.Criteria.Criteria.CreateAdvanced(searchFilter, "*");

			// This shares the registration path with the IAdmDirectorySearcher overload;
			// attributeNames replaces the properties to load.
			searchHandle = ExecuteSearch(attributeNames);
		}

		/// <summary>
		/// Abandons searching.
		/// </summary>
		/// <param name="searchHandle">The search handle.</param>
		public void AbandonSearch(IntPtr searchHandle)
		{
			// The search is abandoned through the handle's iterator, but the handle stays
			// registered until CloseSearchHandle.
			GetSearchResultRecord(searchHandle).Iterator.AbandonSearch();
		}

		/// <summary>
		/// Gets the 1st row of the search results on the search handle.
		/// </summary>
		/// <param name="searchHandle">The search handle.</param>
		/// <returns>The HRESULT value.</returns>
		public int GetFirstRow(IntPtr searchHandle)
		{
			SearchResultRecord record = GetSearchResultRecord(searchHandle);
			// Rewinds the iterator, so the first row is then fetched by the same path as
			// GetNextRow, including its error handling.
			record.Iterator.Reset();

			return GetNextRow(searchHandle);
		}

		/// <summary>
		/// Gets the next row of the search results on the search handle.
		/// </summary>
		/// <param name="searchHandle">The search handle.</param>
		/// <returns>The HRESULT value.</returns>
		public int GetNextRow(IntPtr searchHandle)
		{
			SearchResultRecord record = GetSearchResultRecord(searchHandle);

			// Moving to another row clears the column cursor, so the next GetNextColumnName starts
			// again with adspath.
			record.ColumnEnumerator = null;

			if (!record.Iterator.MoveNext())
			{
				// When no row is available but the search has not completed, the last error is set
				// to more-data; a completed search clears it instead, so callers can tell an
				// unfinished search from an exhausted one.
				if (!record.Iterator.IsSearchCompleted)
				{
					AdsiError.SetLast(
						ErrorMoreData,
						null,
						ProviderName);
				}
				else
				{
					AdsiError.ClearLast();
				}

				// A limit stop surfaces as an exception carrying the Win32 code as an HRESULT; the
				// size limit takes precedence when both flags are set.
				if (record.Iterator.IsSizeLimitExceeded || record.Iterator.IsTimeLimitExceeded)
				{
					throw new ComExceptionBuilder(ComHresult.FromWin32(
						record.Iterator.IsSizeLimitExceeded
							? ErrorDsSizeLimitExceeded
							: ErrorDsTimeLimitExceeded), null).CreateException();
				}

				return SearchNoMoreRows;
			}

			return ComHresult.S_OK;
		}

		/// <summary>
		/// Gets the previous row of the search results on the search handle.
		/// </summary>
		/// <param name="searchHandle">The search handle.</param>
		/// <returns>The HRESULT value.</returns>
		public int GetPreviousRow(IntPtr searchHandle)
		{
			SearchResultRecord record = GetSearchResultRecord(searchHandle);

			// This uses the same cursor reset as GetNextRow, but reaching the start sets no last
			// error and throws nothing.
			record.ColumnEnumerator = null;

			if (!record.Iterator.MovePrevious())
			{
				return SearchNoMoreRows;
			}

			return ComHresult.S_OK;
		}

		/// <summary>
		/// Gets the 1st column name for the current row.
		/// </summary>
		/// <param name="searchHandle">the search handle.</param>
		/// <param name="columnName">the name of the column that is returned.</param>
		/// <returns>The HRESULT value.</returns>
		public int GetNextColumnName(IntPtr searchHandle, out string columnName)
		{
			SearchResultRecord record = GetSearchResultRecord(searchHandle);

			columnName = null;

			// A null cursor marks the first column request on this row. The cursor is created
			// unadvanced and adspath is returned, so the next call's MoveNext yields the first
			// loaded property. For example, properties cn and mail give adspath, cn, mail, then
			// SearchNoMoreColumns.
			if (record.ColumnEnumerator == null)
			{
				// The Properties collection must be a Collection of AdmSearchResultProperty, or
				// this cast throws.
				record.ColumnEnumerator =
					((Collection<AdmSearchResultProperty>)record.Iterator.Current.Properties).GetEnumerator();
				columnName = AdsPathColumnName;
			}
			else
			{
				if (!record.ColumnEnumerator.MoveNext())
				{
					return SearchNoMoreColumns;
				}

				// A null entry yields a null name together with S_OK.
				columnName = record.ColumnEnumerator.Current?.Name;
			}

			return ComHresult.S_OK;
		}

		/// <summary>
		/// Gets the column of a row in the current search results.
		/// </summary>
		/// <param name="searchHandle">The search handle.</param>
		/// <param name="columnName">The name of the requested column. This is the same value passed in pszColumnName 
		/// in the previous call to IAdmDirectorySearch::GetNextColumnName.</param>
		/// <param name="searchColumn">Pointer to an AdsSearchColumn structure. On input, Adaxes allocates this structure. 
		/// For more information about AdsSearchColumn, go to 
		/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa772430(v=vs.85).aspx.</param>
		public void GetColumn(
			IntPtr searchHandle,
			string columnName,
			IntPtr searchColumn)
		{
			SearchResultRecord record = GetSearchResultRecord(searchHandle);

			// Reserved names and adspath are resolved here as well; a column that cannot be found
			// throws the column-not-set COM exception.
			AdmSearchResultProperty property = GetSearchResultProperty(columnName, record.Iterator);

			AdsSearchColumn adsColumn = new AdsSearchColumn
			{
				AttributeName = property.Name,
				AdsType = property.AdsType,
			};

			// A property without values is written with null Values rather than an empty array.
			if (property.Values.Count == 0)
			{
				adsColumn.Values = null;
			}
			else
			{
				AdsValue[] adsValues = new AdsValue[property.Values.Count];

				int i = 0;
				foreach (object val in property.Values)
				{
					AdsValue av =
						new AdsValue
						{
							Type = property.AdsType,
						};

					// DN-with-binary and DN-with-string values are converted into their ADS
					// structs for marshaling, and the cast expects every value of such a property
					// to have that wrapper type. All other values are passed through unchanged.
					if (property.AdsType == ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY)
					{
						DNWithBinary dnb = (DNWithBinary)val;

						av.Value = new AdsDNWithBinaryStruct(dnb.Data, dnb.DN);
					}
					else if (property.AdsType == ADSTYPEENUM.ADSTYPE_DN_WITH_STRING)
					{
						DNWithString dns = (DNWithString)val;

						av.Value = new AdsDNWithStringStruct(dns.Data, dns.DN);
					}
					else
					{
						av.Value = val;
					}

					adsValues[i] = av;
					i++;
				}

				adsColumn.Values = adsValues;
			}

			// The caller allocates searchColumn, and this fills its fields; FreeColumn later
			// releases them.
			DirectorySearchMarshaler.WriteAdsColumnToUnmanaged(adsColumn, searchColumn);
		}

		/// <summary>
		/// Frees the column.
		/// </summary>
		/// <param name="searchColumn">The AdsSearchColumn structure that was allocated in the call to 
		/// IAdmDirectorySearch::GetColumn.</param>
		public void FreeColumn(IntPtr searchColumn)
		{
			// A zero pointer is a no-op.
			if (searchColumn == IntPtr.Zero)
			{
				return;
			}

			DirectorySearchMarshaler.FreeAdsColumnFields(searchColumn);
		}

		/// <summary>
		/// Closes the search handle.
		/// </summary>
		/// <param name="searchHandle">The search handle.</param>
		public void CloseSearchHandle(IntPtr searchHandle)
		{
			((IDisposable)this.GetSearchResultRecord(searchHandle).Iterator).Dispose();

			// An unknown handle has already thrown in GetSearchResultRecord, so removal runs only
			// for a registered handle, after its iterator is disposed.
			searchResults.Remove(searchHandle);
		}

		#endregion Members

		#endregion IAdmDirectorySearch implementation

		#region IAdmDirectorySearcher implementation

		/// <summary>
		/// A criteria object of any other IAdmCriteria implementation becomes null through the
		/// as-cast and leaves Criteria unset.
		/// </summary>
		public long ExecuteSearch(IAdmCriteria criteriaArg, string[] propertiesToLoadArg)
		{
			this.searcher.SearchParameters.Criteria = criteriaArg as Daldalio.Adaxes.Directory.Criteria.Criteria;

			// The IntPtr handle is widened to long; GetNextPage turns it back with new IntPtr.
			return (long)this.ExecuteSearch(propertiesToLoadArg);
		}

		public int GetNextPage(long searchHandleArg, out IAdmSearchResult[] searchResultArgs)
		{
			IntPtr searchHandle = new IntPtr(searchHandleArg);

			SearchResultRecord record = GetSearchResultRecord(searchHandle);

			// Batch reading shares the record with row-by-row reading, so the column cursor is
			// cleared here too.
			record.ColumnEnumerator = null;

			var results = new List<IAdmSearchResult>();
			while (record.Iterator.MoveNext())
			{
				IAdmSearchResult result = record.Iterator.Current;
				results.Add(result);

				// PageSize 0 collects every remaining row in one call. For example, PageSize 100
				// with 250 rows gives pages of 100, 100 and 50, followed by an empty page.
				if (this.PageSize != 0 && results.Count >= this.PageSize)
				{
					break;
				}
			}

			searchResultArgs = results.ToArray();

			// An empty page is the only case that reports anything other than S_OK.
			if (searchResultArgs.Length == 0)
			{
				// Unlike GetNextRow, an unfinished search returns SearchNoMoreRows at once with
				// the more-data last error, and limit stops come back as HRESULTs instead of
				// exceptions.
				if (!record.Iterator.IsSearchCompleted)
				{
					AdsiError.SetLast(
						ErrorMoreData,
						null,
						ProviderName);

					return SearchNoMoreRows;
				}

				AdsiError.ClearLast();

				if (record.Iterator.IsSizeLimitExceeded)
				{
					return ComHresult.FromWin32(ErrorDsSizeLimitExceeded);
				}
				else if (record.Iterator.IsTimeLimitExceeded)
				{
					return ComHresult.FromWin32(ErrorDsTimeLimitExceeded);
				}

				return SearchNoMoreRows;
			}

			return ComHresult.S_OK;
		}

		#endregion IAdmDirectorySearcher implementation

		#region AdmDirectorySearch implementation

		#region Search parameters

		/// <summary>
		/// Each property below reads or writes the shared searcher's parameters directly, so a
		/// change affects later ExecuteSearch calls; SetSearchPreference resets them all.
		/// </summary>
		public bool Asynchronous
		{
			get => searcher.SearchParameters.Asynchronous;
			set { searcher.SearchParameters.Asynchronous = value; }
		}

		public string AttributeScopeQuery
		{
			get => searcher.SearchParameters.AttributeScopeQuery;
			set { searcher.SearchParameters.AttributeScopeQuery = value; }
		}

		public bool CacheResults
		{
			get => searcher.SearchParameters.CacheResults;
			set { searcher.SearchParameters.CacheResults = value; }
		}

		public TimeSpan ClientTimeout
		{
			get => searcher.SearchParameters.ClientTimeout;
			set { searcher.SearchParameters.ClientTimeout = value; }
		}

		public Daldalio.Adaxes.Directory.Criteria.Criteria Criteria
		{
			get => searcher.SearchParameters.Criteria;
			set { searcher.SearchParameters.Criteria = value; }
		}

		public ADS_DEREFENUM DerefAlias
		{
			get => searcher.SearchParameters.DerefAlias;
			set { searcher.SearchParameters.DerefAlias = value; }
		}

		public AdmDirectorySynchronization DirectorySynchronization
		{
			get => searcher.SearchParameters.DirectorySynchronization;
			set { searcher.SearchParameters.DirectorySynchronization = value; }
		}

		public AdmExtendedDN ExtendedDN
		{
			get => searcher.SearchParameters.ExtendedDN;
			set { searcher.SearchParameters.ExtendedDN = value; }
		}

		public string SearchFilter
		{
			// The getter recovers filter text from the current criteria, and the setter mirrors
			// ExecuteSearch by turning null or empty text into no criteria.
			get => FilterBuilder.Extract(searcher.SearchParameters.Criteria);
			set
			{
				searcher.SearchParameters.Criteria =
					string.IsNullOrEmpty(value)
						? null
						: Daldalio.Adaxes.Directory.Criteria.Criteria.CreateAdvanced(value, "*");
			}
		}

		public int PageSize
		{
			get => searcher.SearchParameters.PageSize;
			set { searcher.SearchParameters.PageSize = value; }
		}

		public AdmSearchPagingInfo PagingInfo
		{
			get => searcher.SearchParameters.PagingInfo;
			set { searcher.SearchParameters.PagingInfo = value; }
		}

		public bool PropertyNamesOnly
		{
			get => searcher.SearchParameters.PropertyNamesOnly;
			set { searcher.SearchParameters.PropertyNamesOnly = value; }
		}

		public ADS_CHASE_REFERRALS_ENUM ReferralChasing
		{
			get => searcher.SearchParameters.ReferralChasing;
			set { searcher.SearchParameters.ReferralChasing = value; }
		}

		public ADS_SCOPEENUM SearchScope
		{
			get => searcher.SearchParameters.SearchScope;
			set { searcher.SearchParameters.SearchScope = value; }
		}

		public ADS_SECURITY_INFO_ENUM SecurityMasks
		{
			get => searcher.SearchParameters.SecurityMasks;
			set { searcher.SearchParameters.SecurityMasks = value; }
		}

		public TimeSpan ServerTimeLimit
		{
			get => searcher.SearchParameters.ServerTimeLimit;
			set { searcher.SearchParameters.ServerTimeLimit = value; }
		}

		public int SizeLimit
		{
			get => searcher.SearchParameters.SizeLimit;
			set { searcher.SearchParameters.SizeLimit = value; }
		}

		public AdmSortOption Sort
		{
			get => searcher.SearchParameters.Sort;
			set { searcher.SearchParameters.Sort = value; }
		}

		public bool Tombstone
		{
			get => searcher.SearchParameters.Tombstone;
			set { searcher.SearchParameters.Tombstone = value; }
		}

		public AdmDirectoryVirtualListView VirtualListView
		{
			get => searcher.SearchParameters.VirtualListView;
			set { searcher.SearchParameters.VirtualListView = value; }
		}

		public bool VirtualRoot
		{
			get => searcher.SearchParameters.VirtualRoot;
			set { searcher.SearchParameters.VirtualRoot = value; }
		}

		/// <summary>
		/// Returns a copy, so changes to the array do not reach the searcher.
		/// </summary>
		public string[] GetPropertiesToLoad()
		{
			var result = new string[searcher.SearchParameters.PropertiesToLoad.Count];
			searcher.SearchParameters.PropertiesToLoad.CopyTo(result, 0);

			return result;
		}

		public void SetPropertiesToLoad(string[] value)
		{
			// The list is cleared first, and a null argument leaves it empty.
			this.searcher.SearchParameters.PropertiesToLoad.Clear();
			if (value != null)
			{
				this.searcher.SearchParameters.PropertiesToLoad.AddRange(value);
			}
		}

		#endregion Search parameters

		#region Members

		/// <summary>
		/// Resets search parameters
		/// </summary>
		public void ResetSearchParameters()
		{
			// The base path and the result source factory are captured before ResetSearchParams
			// and restored after it, so they survive a reset while all other parameters are reset.
			var baseObjectPath = searcher.SearchParameters.BaseObjectPath;
			var searchResultSourceFactory = searcher.SearchParameters.SearchResultSourceFactory;

			searcher.ResetSearchParams();

			searcher.SearchParameters.BaseObjectPath = baseObjectPath;
			searcher.SearchParameters.SearchResultSourceFactory = searchResultSourceFactory;
		}

		/// <summary>
		/// Executes the search.
		/// </summary>
		/// <returns>The iterator for iterating on search results.</returns>
		/// <see cref="IAdmSearchResultIterator"/>
		public IAdmSearchResultIterator ExecuteSearch()
		{
			// Returns the iterator directly without registering a handle, so the handle-based row
			// methods cannot reach it.
			return searcher.ExecuteSearch();
		}

		/// <summary>
		/// Executes the search.
		/// </summary>
		/// <param name="remainingItemsThresholdArg">The threshold for the number of remaining items.</param>
		public IAdmListItems ExecuteSearch2(int remainingItemsThresholdArg)
		{
			return searcher.ExecuteSearch2(remainingItemsThresholdArg);
		}

		/// <summary>
		/// Adds search to aggregator.
		/// </summary>
		public void AddTo(AdmDirectorySearchAggregator aggregator)
		{
			// Hands the shared searcher, with its current parameters, to the aggregator.
			searcher.AddTo(aggregator);
		}

		private IntPtr ExecuteSearch(string[] propertiesToLoad)
		{
			searcher.SearchParameters.PropertiesToLoad.Clear();

			if (propertiesToLoad != null)
			{
				searcher.SearchParameters.PropertiesToLoad.AddRange(propertiesToLoad);
			}

			// The handle is the hash code of a fresh Guid, not a memory address; it serves only as
			// a key into searchResults.
			IntPtr handle = new IntPtr(Guid.NewGuid().GetHashCode());
			// The search runs with whatever parameters the shared searcher holds at this moment.
			var iterator = searcher.ExecuteSearch();

			searchResults.Add(handle, new SearchResultRecord(iterator));

			return handle;
		}

		#endregion Members

		#endregion AdmDirectorySearch implementation

		#region SearchPreference processing

		private static bool ProcessBooleanSearchPreference(AdsSearchPrefInfo preference)
		{
			// Only ADSTYPE_BOOLEAN is accepted; any other type marks the preference as an invalid
			// value and yields false.
			if (preference.Value.Type != ADSTYPEENUM.ADSTYPE_BOOLEAN)
			{
				preference.Status = ADS_STATUSENUM.ADS_STATUS_INVALID_SEARCHPREFVALUE;
				return false;
			}

			return (bool)preference.Value.Value;
		}

		/// <summary>
		/// The same rule applies to ADSTYPE_INTEGER, with 0 returned for a wrong type; callers cast
		/// the result to enums or use it as seconds.
		/// </summary>
		private static int ProcessInt32SearchPreference(AdsSearchPrefInfo preference)
		{
			if (preference.Value.Type != ADSTYPEENUM.ADSTYPE_INTEGER)
			{
				preference.Status = ADS_STATUSENUM.ADS_STATUS_INVALID_SEARCHPREFVALUE;
				return 0;
			}

			return (int)preference.Value.Value;
		}

		/// <summary>
		/// Sort keys arrive as provider-specific values; ReverseOrder selects Descending, and only
		/// the single key held in the value is used.
		/// </summary>
		private static AdmSortOption ProcessSortOnSearchPreference(AdsSearchPrefInfo preference)
		{
			if (preference.Value.Type != ADSTYPEENUM.ADSTYPE_PROV_SPECIFIC)
			{
				preference.Status = ADS_STATUSENUM.ADS_STATUS_INVALID_SEARCHPREFVALUE;
				return null;
			}

			AdsSortKey sortKey = (AdsSortKey)preference.Value.Value;

			return new AdmSortOption(
				sortKey.AttributeType,
				sortKey.ReverseOrder ? AdmSortDirection.Descending : AdmSortDirection.Ascending);
		}

		/// <summary>
		/// ContentCount maps to ApproximateTotal, and the context is copied only when present, so a
		/// request without one leaves it unset.
		/// </summary>
		private static AdmDirectoryVirtualListView ProcessVlvSearchPreference(AdsSearchPrefInfo preference)
		{
			if (preference.Value.Type != ADSTYPEENUM.ADSTYPE_PROV_SPECIFIC)
			{
				preference.Status = ADS_STATUSENUM.ADS_STATUS_INVALID_SEARCHPREFVALUE;
				return null;
			}

			AdsVlv vlv = (AdsVlv)preference.Value.Value;

			AdmDirectoryVirtualListView result = new AdmDirectoryVirtualListView
			{
				BeforeCount = vlv.BeforeCount,
				AfterCount = vlv.AfterCount,
				Offset = vlv.Offset,
				ApproximateTotal = vlv.ContentCount,
				Target = vlv.Target,
			};

			if (vlv.ContextID != null)
			{
				result.SetContext(vlv.ContextID);
			}

			return result;
		}

		/// <summary>
		/// Only a case-ignore string is accepted; it becomes the attribute scope query.
		/// </summary>
		private static string ProcessStringSearchPreference(AdsSearchPrefInfo preference)
		{
			if (preference.Value.Type != ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
			{
				preference.Status = ADS_STATUSENUM.ADS_STATUS_INVALID_SEARCHPREFVALUE;
				return null;
			}

			return (string)preference.Value.Value;
		}

		/// <summary>
		/// The cookie arrives as a byte array, and a sync object is created on demand so a cookie
		/// can be set before or without options.
		/// </summary>
		private static void ProcessDirectorySyncCookie(
			AdsSearchPrefInfo preference,
			ref AdmDirectorySynchronization dirSync)
		{
			if (preference.Value.Type != ADSTYPEENUM.ADSTYPE_PROV_SPECIFIC)
			{
				preference.Status = ADS_STATUSENUM.ADS_STATUS_INVALID_SEARCHPREFVALUE;
				return;
			}

			EnsureDirectorySyncInNotNull(ref dirSync);

			dirSync.SetCookie((byte[])preference.Value.Value);
		}

		private static void ProcessDirectorySyncOptions(
			AdsSearchPrefInfo preference,
			ref AdmDirectorySynchronization dirSync)
		{
			// Reuses the integer rule and then checks the status, which works because the loop set
			// it to OK before the switch; an invalid value leaves the sync object untouched.
			AdmDirectorySynchronizationOptions options =
				(AdmDirectorySynchronizationOptions)ProcessInt32SearchPreference(
					preference);

			if (preference.Status == ADS_STATUSENUM.ADS_STATUS_S_OK)
			{
				EnsureDirectorySyncInNotNull(ref dirSync);

				dirSync.Options = options;
			}
		}

		private static void EnsureDirectorySyncInNotNull(ref AdmDirectorySynchronization dirSync)
		{
			if (dirSync == null)
			{
				dirSync = new AdmDirectorySynchronization();
			}
		}

		#endregion SearchPreference processing

		#region Private helpers

		/// <summary>
		/// Resolves a column name. The two reserved names read result-set data, adspath is built
		/// from the current row's path, and any other name is looked up in the row's keyed property
		/// collection. The reserved names and adspath are matched ignoring case.
		/// </summary>
		private static AdmSearchResultProperty GetSearchResultProperty(
			string propertyName,
			IAdmSearchResultIterator iterator)
		{
			if (StringComparer.OrdinalIgnoreCase.Equals(
				propertyName,
				DirectorySynchronizationColumnName))
			{
				// When the iterator has no sync result, the column counts as not set.
				var dirSync = iterator.ResultDirectorySynchronization;

				if (dirSync == null)
				{
					throw CreateColumnNotSetException(DirectorySynchronizationColumnName);
				}

				return new AdmSearchResultProperty(DirectorySynchronizationColumnName, ADSTYPEENUM.ADSTYPE_PROV_SPECIFIC, new object[] { dirSync.GetCookie() });
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(
				propertyName,
				VirtualListViewColumnName))
			{
				AdmDirectoryVirtualListView vlv = iterator.ResultVirtualListView;

				if (vlv == null)
				{
					throw CreateColumnNotSetException(VirtualListViewColumnName);
				}

				// Only the count, offset and context are copied back; the other VLV fields keep
				// their defaults.
				AdsVlv adsVlv = new AdsVlv
				{
					ContentCount = vlv.ApproximateTotal,
					Offset = vlv.Offset,
					ContextID = vlv.GetContext(),
				};

				return new AdmSearchResultProperty(VirtualListViewColumnName, ADSTYPEENUM.ADSTYPE_PROV_SPECIFIC, new object[] { adsVlv });
			}

			// A missing property name and an InvalidOperationException raised during the lookup
			// both become the same column-not-set error.
			try
			{
				return StringComparer.OrdinalIgnoreCase.Equals(propertyName, AdsPathColumnName)
					? new AdmSearchResultProperty(AdsPathColumnName, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new object[] { iterator.Current.AdsPath.ToString() })
					: ((KeyedCollection<string, AdmSearchResultProperty>)iterator.Current.Properties)[propertyName];
			}
			catch (KeyNotFoundException)
			{
				throw CreateColumnNotSetException(propertyName);
			}
			catch (InvalidOperationException)
			{
				throw CreateColumnNotSetException(propertyName);
			}
		}

		/// <summary>
		/// Per-handle state: the iterator for the search and the column cursor for its current row,
		/// which stays null until GetNextColumnName is first called on that row.
		/// </summary>
		private class SearchResultRecord
		{
			public readonly IAdmSearchResultIterator Iterator;
			public IEnumerator<AdmSearchResultProperty> ColumnEnumerator;

			public SearchResultRecord(
				IAdmSearchResultIterator iterator,
				IEnumerator<AdmSearchResultProperty> columnEnumerator = null)
			{
				this.Iterator = iterator;
				this.ColumnEnumerator = columnEnumerator;
			}
		}

		/// <summary>
		/// Every handle-based method goes through this lookup, so closed or unknown handles raise
		/// the bad-parameter COM exception.
		/// </summary>
		private SearchResultRecord GetSearchResultRecord(IntPtr searchHandle)
		{
			if (!searchResults.TryGetValue(searchHandle, out var result))
			{
				throw new DirectoryComException(
					AdsiStrings.ErrorSearchHandlerInvalid,
					ErrorBadParameter);
			}

			return result;
		}

		/// <summary>
		/// Puts the column name into the message and carries the column-not-set HRESULT.
		/// </summary>
		private static DirectoryComException CreateColumnNotSetException(string columnName)
		{
			return new DirectoryComException(
				ExceptionHelper.FormatMessage(AdsiStrings.ErrorColumnNotSetTemplate, columnName),
				ErrorColumnNotSet);
		}

		#endregion Private helpers
	}
}
