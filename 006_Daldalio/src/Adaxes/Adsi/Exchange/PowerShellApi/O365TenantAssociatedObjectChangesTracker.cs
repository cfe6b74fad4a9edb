/*
 * Reports whether data derived from O365 tenant objects under one base path is still current. Two
 * directory change trackers watch tenant objects and activity scope items. Any scope-item change
 * counts as stale. A tenant change is first compared with a snapshot of each tenant's GUID,
 * priority and scope-item DNs, so edits to other tenant attributes don't make the data stale. The
 * snapshot is taken at construction and on Reload, cleared by Reset, and guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	//Responsible for AdmO365Tenant objects tracking
	//We consider that Office 365 tenant object is changed when it's ActivityScopeItems are changed
	//It's a separate class because we may need to change tracking stratagy later
	internal class O365TenantAssociatedObjectChangesTracker : IDirectoryChangesTracker
	{
		AdsPath _baseObjectPath;
		/// <summary>
		/// Guards only the reads and swaps of _cacheData; the trackers themselves are called
		/// outside the lock.
		/// </summary>
		private readonly object _cacheDataSyncRoot = new object();

		IDirectoryChangesTracker _tenantChangesTracker;
		IDirectoryChangesTracker _scopeItemsChangesTracker;

		private O365TenantInfo[] _cacheData;

		public O365TenantAssociatedObjectChangesTracker(AdsPath baseObjectPath)
		{
			_baseObjectPath = baseObjectPath;

			_tenantChangesTracker = new DirectoryChangesTracker(
				baseObjectPath,
				FilterBuilder.CreateObjectTypeFilter("adm-O365Tenant"));

			_scopeItemsChangesTracker = new DirectoryChangesTracker(
				baseObjectPath,
				FilterBuilder.CreateObjectTypeFilter("adm-ActivityScopeItem"));

			// Taking an initial snapshot lets the first tenant-only change be compared, instead of
			// being reported as stale.
			_cacheData = ReadCacheData();
		}

		#region IDirectoryChangesTracker Members

		public bool IsUpToDate
		{
			get
			{
				if (!_scopeItemsChangesTracker.IsUpToDate)
				{
					return false;
				}

				// A tenant change triggers a reload and a snapshot comparison. If the snapshot
				// still matches, the tracker has already been reloaded, so the same change isn't
				// checked again on the next call.
				if (!_tenantChangesTracker.IsUpToDate)
				{
					_tenantChangesTracker.Reload();

					if (!IsTenantDataUpToDate())
					{
						// Returning false here leaves the snapshot unchanged; only Reload
						// refreshes it.
						_tenantChangesTracker.Reset();

						return false;
					}
				}

				return true;
			}
		}

		public void Reload()
		{
			// The trackers reload before the directory is read, so the snapshot can only be newer
			// than the tracker state, never older. The worst case is one extra stale report, not a
			// missed change.
			_scopeItemsChangesTracker.Reload();
			_tenantChangesTracker.Reload();

			O365TenantInfo[] cacheData = ReadCacheData();

			lock (_cacheDataSyncRoot)
			{
				_cacheData = cacheData;
			}
		}

		public void Reset()
		{
			_scopeItemsChangesTracker.Reset();
			_tenantChangesTracker.Reset();

			lock (_cacheDataSyncRoot)
			{
				_cacheData = null;
			}
		}

		#endregion

		private bool IsTenantDataUpToDate()
		{
			O365TenantInfo[] cacheData = ReadCacheData();
			O365TenantInfo[] oldCacheData;

			lock (_cacheDataSyncRoot)
			{
				oldCacheData = _cacheData;
			}
			
			// After Reset the snapshot is null, so the data is reported stale until Reload runs.
			if (oldCacheData == null)
			{
				return false;
			}

			if (cacheData.Length != oldCacheData.Length)
			{
				return false;
			}

			// The index-by-index comparison relies on both arrays coming from ReadCacheData, which
			// sorts them the same way.
			for (int i = 0; i < cacheData.Length; i++)
			{
				if (!O365TenantInfo.AreEqual(cacheData[i], oldCacheData[i]))
				{
					return false;
				}
			}
			
			return true;
		}

		private O365TenantInfo[] ReadCacheData()
		{			
			DirectorySearcher searcher = new DirectorySearcher(null, false);
			
			searcher.SearchParameters.BaseObjectPath = _baseObjectPath;
			searcher.SearchParameters.Filter = FilterBuilder.CreateObjectTypeFilter("adm-O365Tenant");
			searcher.SearchParameters.PageSize = 500;
			searcher.SearchParameters.PropertiesToLoad.AddRange(new[] { "adm-O365TenantGuid", "adm-Priority", "adm-ActivityScopeItems" });
			searcher.SearchParameters.ReferralChasing = Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			searcher.SearchParameters.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

			List<O365TenantInfo> tenants = new List<O365TenantInfo>();

			foreach (AdmSearchResult result in searcher)
			{
				tenants.Add(new O365TenantInfo(result));
			}

			// Sorting by priority gives the snapshot a fixed order for the element-wise
			// comparison; for example, priorities 3, 1, 2 become 1, 2, 3.
			tenants.Sort(new O365TenantInfoComparer());

			return tenants.ToArray();
		}

		private class O365TenantInfo
		{
			private Guid _tenantId;

			private int _priority;

			//This collection contains DNs of "adm-ActivityScopeItem"-s 
			private HashSet<string> _scopeItemDNs;

			public O365TenantInfo(AdmSearchResult searchResult)
			{
				if (searchResult.Properties.Contains("adm-O365TenantGuid"))
				{
					_tenantId = new Guid((byte[])searchResult.Properties["adm-O365TenantGuid"].Value);
				}

				if (searchResult.Properties.Contains("adm-Priority"))
				{
					_priority = (int)searchResult.Properties["adm-Priority"].Value;
				}

				// The set is case-insensitive, so DNs that differ only in letter case count as the
				// same scope item, and SetEquals ignores their order.
				_scopeItemDNs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

				if (searchResult.Properties.Contains("adm-ActivityScopeItems"))
				{
					foreach (string scopeItemDN in searchResult.Properties["adm-ActivityScopeItems"].Values)
					{
						_scopeItemDNs.Add(scopeItemDN);
					}
				}
			}

			public int Priority
			{
				get
				{
					return _priority;
				}
			}

			public static bool AreEqual(O365TenantInfo x, O365TenantInfo y)
			{
				return x._tenantId == y._tenantId &&
					x._priority == y._priority &&
					x._scopeItemDNs.SetEquals(y._scopeItemDNs);
			}
		}

		private class O365TenantInfoComparer : Comparer<O365TenantInfo>
		{
			public override int Compare(O365TenantInfo x, O365TenantInfo y)
			{
				// Nulls sort first. The search loop adds only constructed objects, never null, so
				// these branches matter only for general Comparer use.
				if (x == null && y == null)
				{
					return 0;
				}

				if (x == null)
				{
					return -1;
				}

				if (y == null)
				{
					return 1;
				}

				return x.Priority.CompareTo(y.Priority);
			}
		}
	}
}
