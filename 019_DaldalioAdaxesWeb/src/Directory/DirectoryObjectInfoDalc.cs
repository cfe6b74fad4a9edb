/*
 * Runs LDAP searches through the Adm ADSI wrappers with the current user's credential and turns
 * each search hit into a DirectoryObjectInfo. Every public search overload ends in the IAdmTop
 * overload, which configures the searcher and passes it to ExecuteSearch. ExecuteSearch stores the
 * paging cookie and the size and time limit flags on the instance, so those values belong to
 * whichever search ran last. DN lookups are grouped by server: the search runs in the default
 * naming context when only one server is named, and is split between the nearest backend's
 * configuration partition and a virtual-root search when several are named.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.Directory
{
	public class DirectoryObjectInfoDalc
	{
		private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int) 0x8000500D);
		private const int ERROR_DS_NO_SUCH_OBJECT = 8240;
		private const int ERROR_DS_NO_ATTRIBUTE_OR_VALUE = 8202;

		public static readonly AdsPath RootAdsPath = new AdsPath(null, null);
		/// <summary>
		/// Supplies the nearest service's backend host and port, plus the credential used for every
		/// bind.
		/// </summary>
		private ExecutionContext context;
		/// <summary>
		/// Overwritten by every ExecuteSearch call; it is null when the last search returned no
		/// paging info.
		/// </summary>
		private byte[] resultPagingCookie;
		/// <summary>
		/// Both limit flags are false until the first search, then copied from the result iterator
		/// of the latest search.
		/// </summary>
		private bool isSizeLimitExceeded;
		private bool isTimeLimitExceeded;

		public DirectoryObjectInfoDalc(ExecutionContext context)
		{
			this.context = context;
		}

		public bool IsSizeLimitExceeded
		{
			get {return isSizeLimitExceeded;}
		}

		public bool IsTimeLimitExceeded
		{
			get {return isTimeLimitExceeded;}
		}

		/// <summary>
		/// Returns a copy, so a caller that changes the array cannot alter the stored cookie.
		/// </summary>
		public byte[] GetResultPagingCookie()
		{
			if (resultPagingCookie == null)
			{
				return null;
			}
			byte[] retVal = new byte[resultPagingCookie.Length];
			resultPagingCookie.CopyTo(retVal, 0);
			return retVal;
		}

		/// <summary>
		/// Finds objects by LDAP path. Only DN-type paths count, so a collection with none of them
		/// yields an empty array without any search.
		/// </summary>
		public IList<DirectoryObjectInfo> SearchObjects(ICollection<string> objectPaths, ICollection<string> propertiesToLoad,
			AdmSortOption sortOption)
		{
			if (objectPaths == null)
			{
				throw new ArgumentNullException("objectPaths");
			}
			Dictionary<string, List<string>> distNamesByServer = GroupPathsByServer(objectPaths);
			if (distNamesByServer.Count == 0)
			{
				return new DirectoryObjectInfo[0];
			}
			else if (distNamesByServer.Count == 1)
			{
				// With one server, the DNs are looked up in that server's default naming context.
				return SearchObjectByDNOnOneServer(new List<string>(distNamesByServer.Keys)[0],
					new List<List<string>>(distNamesByServer.Values)[0], propertiesToLoad, sortOption);
			}
			else
			{
				List<string> objectsOnCurrentBackEnd = new List<string>(objectPaths.Count);
				List<string> objectsOnCurrentBackEndDNS = new List<string>();
				// Example: backend host "srv1" on port 389 gives "srv1:389" and the short form
				// "srv1", so the keys "SRV1" and "srv1:389" both match. On port 50000, only
				// "srv1:50000" matches.
				string currentBackendRefAddr = context.NearestService.Backend.DnsHostName + ":" + context.NearestService.Backend.PortNumber.ToString(CultureInfo.InvariantCulture);
				string currentBackendRefAddrShort = null;
				if (context.NearestService.Backend.PortNumber == 389) //if LDAP port is default: server or server:389
				{
					currentBackendRefAddrShort = context.NearestService.Backend.DnsHostName;
				}
				// DNs under a key that matches the nearest backend go to
				// objectsOnCurrentBackEndDNS. All other DNs go to objectsOnCurrentBackEnd.
				foreach (KeyValuePair<string, List<string>> serverAndDNs in distNamesByServer)
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(serverAndDNs.Key, currentBackendRefAddr) ||
						(currentBackendRefAddrShort != null &&
						 StringComparer.OrdinalIgnoreCase.Equals(serverAndDNs.Key, currentBackendRefAddrShort)))
					{
						objectsOnCurrentBackEndDNS.AddRange(serverAndDNs.Value);
					}
					else
					{
						objectsOnCurrentBackEnd.AddRange(serverAndDNs.Value);
					}
				}
				// DNs not tied to the nearest backend are combined into one OR filter and searched
				// from RootDSE in subtree scope with virtualRoot true.
				string nonCurBackendFilter = FilterBuilder.CombineWithOr("distinguishedName", objectsOnCurrentBackEnd);
				// search for objects registered on other back-ends
				IList<DirectoryObjectInfo> ret = SearchObjects(null, nonCurBackendFilter, ADS_SCOPEENUM.ADS_SCOPE_SUBTREE,
					propertiesToLoad, null, sortOption, true);
				if (objectsOnCurrentBackEndDNS.Count == 0)
				{
					return ret;
				}
				// search objects registered on current back-end
				List<DirectoryObjectInfo> retval = new List<DirectoryObjectInfo>();
				retval.AddRange(ret);
				string curBackendFilter = FilterBuilder.CombineWithOr("distinguishedName",
					objectsOnCurrentBackEndDNS);
				// DNs on the nearest backend are searched in its configuration partition, and
				// those results follow the first search's results. The paging and limit state now
				// reflects this second search.
				retval.AddRange(SearchObjectOnBackend(curBackendFilter, propertiesToLoad, sortOption));
				return retval;
			}
		}

		/// <summary>
		/// Looks up objects by objectGuid with one OR filter, searching from RootDSE across the
		/// virtual root.
		/// </summary>
		public IList<DirectoryObjectInfo> SearchObjects(ICollection<byte[]> objectGuids, ICollection<string> propertiesToLoad,
			AdmSortOption sortOption)
		{
			if (objectGuids == null)
			{
				throw new ArgumentNullException("objectGuids");
			}
			string filter = FilterBuilder.CombineWithOr("objectGuid", objectGuids);
			return SearchObjects(null, filter, ADS_SCOPEENUM.ADS_SCOPE_SUBTREE, propertiesToLoad, null, sortOption, true);
		}

		public IList<DirectoryObjectInfo> SearchObjects(string baseObjectPath, string filter, ADS_SCOPEENUM scope,
			ICollection<string> propertiesToLoad, AdmSearchPagingInfo pagingInfo, AdmSortOption sortOption, bool virtualRoot)
		{
			// A sizeLimit of 0 leaves the searcher's own size limit unchanged.
			return SearchObjects(baseObjectPath, filter, scope, propertiesToLoad, pagingInfo, sortOption, 0, virtualRoot);
		}

		public IList<DirectoryObjectInfo> SearchObjects(string baseObjectPath, string filter, ADS_SCOPEENUM scope,
			ICollection<string> propertiesToLoad, AdmSearchPagingInfo pagingInfo, AdmSortOption sortOption, int sizeLimit, bool virtualRoot)
		{
			// The default security mask means no SecurityMasks value is set on the searcher.
			return SearchObjects(baseObjectPath, filter, scope, propertiesToLoad, pagingInfo, sortOption, sizeLimit, virtualRoot,
				default(ADS_SECURITY_INFO_ENUM));
		}

		/// <summary>
		/// Searches objects, using given parameters.
		/// </summary>
		/// <param name="baseObjectPath">
		/// Distinguished name of the base object path to search from or object path with the protocol and <b>RootDSE</b>
		/// parts post-fixed. If passed as <c>null</c>, path to the RootDSE
		/// object is automatically built and used.
		/// </param>
		/// <param name="filter">LDAP filter.</param>
		/// <param name="scope">Search scope.</param>
		/// <param name="propertiesToLoad">A collection of property names to load.</param>
		/// <param name="pagingInfo">Specifies paging information.</param>
		/// <param name="sortOption">Specifies sorting options.</param>
		/// <param name="virtualRoot">
		/// If <c>true</c>, makes searches within the virtual root scope.
		/// </param>
		public IList<DirectoryObjectInfo> SearchObjects(string baseObjectPath, string filter, ADS_SCOPEENUM scope,
			ICollection<string> propertiesToLoad, AdmSearchPagingInfo pagingInfo, AdmSortOption sortOption, int sizeLimit, bool virtualRoot,
			ADS_SECURITY_INFO_ENUM securityMask)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(filter, "filter");
			// With no base path, the search starts at the nearest backend's RootDSE, addressed as
			// "host:port".
			if (string.IsNullOrEmpty(baseObjectPath))
			{
				string server = context.NearestService.Backend.DnsHostName;
				AdsPath ldap = new AdsPath(server + ":" + context.NearestService.Backend.PortNumber, "RootDSE");
				baseObjectPath = ldap.ToString();
			}
			// Binds with the current user's credential, so results depend on that user's
			// permissions.
			IAdmTop baseObject = AdmObjectFactory.GetObject<IAdmTop>(baseObjectPath, context.CurrentUser.Identity.Credential,
				default(ADS_AUTHENTICATION_ENUM));
			return SearchObjects(baseObject, filter, scope, propertiesToLoad, pagingInfo, sortOption, sizeLimit, virtualRoot,
				securityMask);
		}

		/// <summary>
		/// Searches objects, using given parameters.
		/// </summary>
		/// <param name="baseObject">
		/// Specifies the base object to search from.
		/// </param>
		/// <param name="filter">LDAP filter.</param>
		/// <param name="scope">Search scope.</param>
		/// <param name="propertiesToLoad">A collection of property names to load.</param>
		/// <param name="pagingInfo">Specifies paging information.</param>
		/// <param name="sortOption">Specifies sorting options.</param>
		/// <param name="virtualRoot">
		/// If <c>true</c>, makes searches within the virtual root scope.
		/// </param>
		public IList<DirectoryObjectInfo> SearchObjects(IAdmTop baseObject, string filter, ADS_SCOPEENUM scope,
			ICollection<string> propertiesToLoad, AdmSearchPagingInfo pagingInfo, AdmSortOption sortOption, int sizeLimit, bool virtualRoot,
			ADS_SECURITY_INFO_ENUM securityMask)
		{
			// The base object must also implement IAdmDirectorySearcher, or this cast throws
			// InvalidCastException.
			IAdmDirectorySearcher searcher = (IAdmDirectorySearcher) baseObject;
			searcher.CacheResults = false;
			searcher.PagingInfo = pagingInfo;
			// Referrals are never chased here, unlike in DoesAttributeExist.
			searcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			searcher.SearchFilter = filter;
			searcher.SearchScope = scope;
			if (sizeLimit != 0)
			{
				searcher.SizeLimit = sizeLimit;
			}
			// When propertiesToLoad is null, no property list is set and the searcher keeps its
			// own default.
			if (propertiesToLoad != null)
			{
				List<string> props = new List<string>(propertiesToLoad);
				// These three names are always appended, so every result carries them whatever the
				// caller asked for. A name the caller already listed is added a second time.
				props.Add("objectClass");
				props.Add("userAccountControl");
				props.Add("adm-Enabled");
				searcher.SetPropertiesToLoad(props.ToArray());
			}
			searcher.Sort = sortOption;
			searcher.VirtualRoot = virtualRoot;
			if (securityMask != default(ADS_SECURITY_INFO_ENUM))
			{
				searcher.SecurityMasks = securityMask;
			}
			return ExecuteSearch(searcher);
		}

		/// <summary>
		/// Checks whether object attribute exists.
		/// </summary>
		public bool DoesAttributeExist(IAdmTop obj, string attributeName)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");

			// Runs a base-scope search on the object itself for attribute names only, chasing
			// referrals, and reports whether the single result lists the attribute.
			IAdmDirectorySearcher searcher = (IAdmDirectorySearcher) obj;
			searcher.CacheResults = false;
			searcher.PropertyNamesOnly = true;
			searcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_ALWAYS;
			searcher.SearchFilter = "(objectClass=*)";
			searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
			searcher.SetPropertiesToLoad(new string[] { attributeName });
			IList<DirectoryObjectInfo> result = ExecuteSearch(searcher);
			// If the object is not returned at all, the answer is false rather than an exception.
			if (result.Count == 0)
			{
				return false;
			}
			return result[0].Contains(attributeName);
		}
		
		private IList<DirectoryObjectInfo> ExecuteSearch(IAdmDirectorySearcher searcher)
		{
			// Disposing the iterator ends the search, so all results are fetched and converted
			// before leaving this block.
			using (IAdmSearchResultIterator it = searcher.ExecuteSearch())
			{
				AdmSearchResult[] results = it.FetchAll();
				List<DirectoryObjectInfo> retval = new List<DirectoryObjectInfo>(results.Length);
				for (int i = 0; i < results.Length; i++)
				{
					retval.Add(DirectoryObjectInfo.CreateFromSearchResult(results[i]));
				}
				// The paging cookie and limit flags are read only after FetchAll, from the same
				// iterator, and replace whatever the previous search left.
				AdmSearchPagingInfo pagingInfo = it.ResultPagingInfo;
				if (pagingInfo != null)
				{
					resultPagingCookie = pagingInfo.GetCookie();
				}
				else
				{
					resultPagingCookie = null;
				}
				isSizeLimitExceeded = it.IsSizeLimitExceeded;
				isTimeLimitExceeded = it.IsTimeLimitExceeded;
				return retval;
			}
		}

		private static Dictionary<string, List<string>> GroupPathsByServer(ICollection<string> objectPaths)
		{
			// Server keys compare case-insensitively, so "DC1" and "dc1" fall into one group.
			Dictionary<string, List<string>> map = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
			foreach (string path in objectPaths)
			{
				AdsPath ldp = new AdsPath(path);
				// Paths that are not DN-type are skipped silently rather than rejected.
				if (ldp.PathType != AdsPathType.DN)
				{
					continue;
				}
				string server = ldp.Server;
				string dn = ldp.DN;
				List<string> dns;
				if (!map.TryGetValue(server, out dns))
				{
					dns = new List<string>();
					map.Add(server, dns);
				}
				dns.Add(dn);
			}
			return map;
		}

		private IList<DirectoryObjectInfo> SearchObjectByDNOnOneServer(string server, List<string> objectDNs,
			ICollection<string> propertiesToLoad, AdmSortOption sortOption)
		{
			// Reads defaultNamingContext from the server's RootDSE so the search can start in that
			// server's domain partition.
			AdsPath rootDSEPath = new AdsPath(server, "RootDSE");
			IAdmTop rootDSE = AdmObjectFactory.GetObject<IAdmTop>(rootDSEPath, context.CurrentUser.Identity.Credential,
				default(ADS_AUTHENTICATION_ENUM));
			string filter = FilterBuilder.CombineWithOr("distinguishedName", objectDNs);
			string defaultNamingContext;
			try
			{
				defaultNamingContext = new AdsPath(server, (String) rootDSE.Get("defaultNamingContext")).ToString();
			}
			catch (System.Runtime.InteropServices.COMException x)
			{
				// Only a missing defaultNamingContext property leads to the fallback. Any other
				// COM error propagates to the caller.
				if (x.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
				{
					throw;
				}
				// no default naming context on the server,
				// try search the whole backend (configuration partition)
				return SearchObjectOnBackend(filter, propertiesToLoad, sortOption);
			}
			// This search does not use the virtual root. It is limited to the naming context on
			// that one server.
			return SearchObjects(defaultNamingContext, filter, ADS_SCOPEENUM.ADS_SCOPE_SUBTREE, propertiesToLoad, null, sortOption, false);
		}

		private IList<DirectoryObjectInfo> SearchObjectOnBackend(string filter, ICollection<string> propertiesToLoad,
			AdmSortOption sortOption)
		{
			// Searches the nearest backend's replicated configuration partition in subtree scope.
			string backendConfigurationPath = context.NearestService.Backend.GetConfigurationContainerPath("ReplicatedPartition");
			try
			{
				return SearchObjects(backendConfigurationPath, filter, ADS_SCOPEENUM.ADS_SCOPE_SUBTREE, propertiesToLoad, null,
					sortOption, false);
			}
			catch (System.Runtime.InteropServices.COMException x)
			{
				// A missing container or missing attribute, compared as HRESULTs built from the
				// Win32 codes, yields an empty result. Any other COM error is rethrown.
				if (x.ErrorCode != ComHresult.FromWin32(ERROR_DS_NO_SUCH_OBJECT) && x.ErrorCode != ComHresult.FromWin32(ERROR_DS_NO_ATTRIBUTE_OR_VALUE))
				{
					throw;
				}
				return new DirectoryObjectInfo[0];
			}
		}
	}
}
