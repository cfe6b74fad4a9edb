/*
 * Runs one configured search at a time. Each ExecuteSearch gets a directory searcher from the base
 * object, which is either passed in or bound from a path and context. It copies this instance's
 * settings onto that searcher and turns the fetched results into a DirectoryObjectInfo list. The
 * static SearchObjects helpers turn a set of DNs or GUIDs into one OR filter and search from the
 * RootDSE with VirtualRoot on. DoesAttributeExist runs a base-scope, names-only search on a single
 * object.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.Common
{
	/// <summary>
	/// Searches the directory from one base object through the service's IAdmDirectorySearcher and
	/// returns the found objects as DirectoryObjectInfo. Paging cookie and limit flags are those of
	/// the most recent search run through this instance.
	/// </summary>
	public class DirectoryObjectSearcher
	{
		/// <summary>
		/// The RootDSE of the service: with VirtualRoot on, a search from it spans every managed domain.
		/// </summary>
		public static readonly AdsPath RootAdsPath = new AdsPath(null, (string) null);

		/// <summary>
		/// baseObject is set only by the first constructor, and basePath and context only by the
		/// others; ExecuteSearch uses baseObject when it is non-null and otherwise binds basePath
		/// with context.
		/// </summary>
		private readonly IAdmTop baseObject;
		private readonly AdsPath basePath;
		private readonly IHttpContext context;
		private string[] propertiesToLoad;
		/// <summary>
		/// These three fields are written together at the end of each ExecuteSearch; a search that
		/// throws earlier leaves the values of the previous search in place.
		/// </summary>
		private byte[] resultPagingCookie;
		private bool isSizeLimitExceeded;
		private bool isTimeLimitExceeded;
		/// <summary>
		/// Kept so that EndExecuteSearch calls EndInvoke on the same delegate whose BeginInvoke
		/// produced the IAsyncResult.
		/// </summary>
		private Func<IList<DirectoryObjectInfo>> pendingSearch;

		public DirectoryObjectSearcher(IAdmTop baseObject)
		{
			if (baseObject == null)
			{
				throw new ArgumentNullException("baseObject");
			}
			this.baseObject = baseObject;
			// The default subtree scope and match-all filter apply until the caller sets its own.
			SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			SearchFilter = "(objectClass=*)";
		}

		/// <summary>
		/// A null path searches from <see cref="RootAdsPath"/>.
		/// </summary>
		public DirectoryObjectSearcher(AdsPath basePath, IHttpContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			// A null path falls back to the RootDSE here, so both path constructors end at
			// RootAdsPath for a missing path.
			this.basePath = basePath ?? RootAdsPath;
			this.context = context;
			SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			SearchFilter = "(objectClass=*)";
		}

		/// <summary>
		/// A null or empty string becomes a null AdsPath, which the constructor above maps to
		/// RootAdsPath.
		/// </summary>
		public DirectoryObjectSearcher(string basePath, IHttpContext context)
			: this(string.IsNullOrEmpty(basePath) ? null : new AdsPath(basePath), context)
		{
		}

		public bool CacheResults { get; set; }

		public ICancelOperationNotifier CancelOperationNotifier { get; set; }

		public int PageSize { get; set; }

		public AdmSearchPagingInfo PagingInfo { get; set; }

		public bool PropertyNamesOnly { get; set; }

		public ADS_CHASE_REFERRALS_ENUM ReferralChasing { get; set; }

		public string SearchFilter { get; set; }

		public ADS_SCOPEENUM SearchScope { get; set; }

		public ADS_SECURITY_INFO_ENUM SecurityMasks { get; set; }

		public int SizeLimit { get; set; }

		public AdmSortOption Sort { get; set; }

		public bool VirtualRoot { get; set; }

		public bool IsSizeLimitExceeded
		{
			get { return isSizeLimitExceeded; }
		}

		public bool IsTimeLimitExceeded
		{
			get { return isTimeLimitExceeded; }
		}

		/// <summary>
		/// Null loads the searcher's default property set.
		/// </summary>
		public void SetPropertiesToLoad(ICollection<string> propertyNames)
		{
			// The names are copied into a new array, so changes to the caller's collection after
			// this call do not reach the search.
			propertiesToLoad = propertyNames == null ? null : new List<string>(propertyNames).ToArray();
		}

		/// <summary>
		/// Returns a copy of the cookie of the last search; null before any search or when it
		/// returned no paging info.
		/// </summary>
		public byte[] GetResultPagingCookie()
		{
			// A clone is returned so the caller cannot alter the stored cookie.
			return resultPagingCookie == null ? null : (byte[]) resultPagingCookie.Clone();
		}

		public IList<DirectoryObjectInfo> ExecuteSearch()
		{
			EnsureNotCanceled();
			// The bound object is cast to IAdmDirectorySearcher, so it must implement that
			// interface for the search to run.
			IAdmDirectorySearcher searcher = (IAdmDirectorySearcher) (baseObject ??
				AdmObjectFactory.GetObject<IAdmTop>(basePath, context, default(ADS_AUTHENTICATION_ENUM)));
			searcher.CacheResults = CacheResults;
			// A zero PageSize, zero SizeLimit or default SecurityMasks leaves the searcher's own
			// value as it is. Other settings, such as a null PagingInfo or Sort, are passed on as
			// they are.
			if (PageSize != 0)
			{
				searcher.PageSize = PageSize;
			}
			searcher.PagingInfo = PagingInfo;
			searcher.PropertyNamesOnly = PropertyNamesOnly;
			searcher.ReferralChasing = ReferralChasing;
			searcher.SearchFilter = SearchFilter;
			searcher.SearchScope = SearchScope;
			if (SecurityMasks != default(ADS_SECURITY_INFO_ENUM))
			{
				searcher.SecurityMasks = SecurityMasks;
			}
			if (SizeLimit != 0)
			{
				searcher.SizeLimit = SizeLimit;
			}
			searcher.Sort = Sort;
			searcher.VirtualRoot = VirtualRoot;
			if (propertiesToLoad != null)
			{
				searcher.SetPropertiesToLoad(propertiesToLoad);
			}
			using (IAdmSearchResultIterator it = searcher.ExecuteSearch())
			{
				// FetchAll reads every result before cancellation is checked again, so a cancel
				// requested while fetching is noticed only after all results are in.
				AdmSearchResult[] results = it.FetchAll();
				EnsureNotCanceled();
				List<DirectoryObjectInfo> retval = new List<DirectoryObjectInfo>(results.Length);
				foreach (AdmSearchResult result in results)
				{
					retval.Add(new DirectoryObjectInfo(result));
				}
				AdmSearchPagingInfo resultPagingInfo = it.ResultPagingInfo;
				// The stored cookie comes from the iterator's paging info, which
				// GetResultPagingCookie hands out as a copy.
				resultPagingCookie = resultPagingInfo == null ? null : resultPagingInfo.GetCookie();
				isSizeLimitExceeded = it.IsSizeLimitExceeded;
				isTimeLimitExceeded = it.IsTimeLimitExceeded;
				return retval;
			}
		}

		/// <summary>
		/// Runs <see cref="ExecuteSearch()"/> on a pool thread; one search at a time per instance.
		/// </summary>
		public IAsyncResult BeginExecuteSearch(AsyncCallback callback, object state)
		{
			pendingSearch = ExecuteSearch;
			return pendingSearch.BeginInvoke(callback, state);
		}

		public IList<DirectoryObjectInfo> EndExecuteSearch(IAsyncResult asyncResult)
		{
			return pendingSearch.EndInvoke(asyncResult);
		}

		private void EnsureNotCanceled()
		{
			if (CancelOperationNotifier != null)
			{
				CancelOperationNotifier.EnsureNotCanceled();
			}
		}

		/// <summary>
		/// Finds the objects at the given paths (non-DN paths are dropped) across every managed domain.
		/// </summary>
		public static IList<DirectoryObjectInfo> SearchObjects(ICollection<string> objectPaths,
			ICollection<string> propertiesToLoad, AdmSortOption sortOption, IHttpContext context)
		{
			if (objectPaths == null)
			{
				throw new ArgumentNullException("objectPaths");
			}
			List<string> distNames = new List<string>(objectPaths.Count);
			foreach (string path in objectPaths)
			{
				AdsPath adsPath = new AdsPath(path);
				// Paths of any type other than DN are skipped without notice.
				if (adsPath.PathType == AdsPathType.DN)
				{
					distNames.Add(adsPath.DN);
				}
			}
			// When no DN is left, an empty array is returned without contacting the service.
			if (distNames.Count == 0)
			{
				return new DirectoryObjectInfo[0];
			}
			return SearchObjects(FilterBuilder.CombineWithOr("distinguishedName", distNames), propertiesToLoad,
				sortOption, context);
		}

		public static IList<DirectoryObjectInfo> SearchObjects(ICollection<byte[]> objectGuids,
			ICollection<string> propertiesToLoad, AdmSortOption sortOption, IHttpContext context)
		{
			if (objectGuids == null)
			{
				throw new ArgumentNullException("objectGuids");
			}
			// An empty GUID collection returns an empty array without running a search.
			if (objectGuids.Count == 0)
			{
				return new DirectoryObjectInfo[0];
			}
			return SearchObjects(FilterBuilder.CombineWithOr("objectGuid", objectGuids), propertiesToLoad,
				sortOption, context);
		}

		private static IList<DirectoryObjectInfo> SearchObjects(string filter, ICollection<string> propertiesToLoad,
			AdmSortOption sortOption, IHttpContext context)
		{
			// The cast picks the AdsPath constructor over the string one; either way the search
			// starts from RootAdsPath.
			DirectoryObjectSearcher searcher = new DirectoryObjectSearcher((AdsPath) null, context);
			searcher.CacheResults = false;
			searcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			searcher.SearchFilter = filter;
			searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			searcher.SetPropertiesToLoad(propertiesToLoad);
			searcher.Sort = sortOption;
			// VirtualRoot lets the RootDSE search span the managed domains, while referral chasing
			// stays off.
			searcher.VirtualRoot = true;
			return searcher.ExecuteSearch();
		}

		/// <summary>
		/// Whether the object holds a value of the attribute.
		/// </summary>
		public static bool DoesAttributeExist(IAdmTop obj, string attributeName)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			DirectoryObjectSearcher searcher = new DirectoryObjectSearcher(obj);
			searcher.CacheResults = false;
			searcher.PropertyNamesOnly = true;
			// With base scope and names only, the result holds at most the object itself, listing
			// the names of the loaded attributes that hold values.
			searcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_ALWAYS;
			searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
			searcher.SetPropertiesToLoad(new string[] { attributeName });
			IList<DirectoryObjectInfo> result = searcher.ExecuteSearch();
			// The count check covers a search that returns no entry, which counts as the attribute
			// being absent.
			return result.Count != 0 && result[0].Contains(attributeName);
		}
	}
}
