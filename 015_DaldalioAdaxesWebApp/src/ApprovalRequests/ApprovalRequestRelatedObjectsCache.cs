/*
 * Remembers for a limited time which directory objects appear in approval requests, so callers can
 * later ask whether a given object is related to one. Objects are kept in two concurrent maps, one
 * keyed by GUID and one by DN, whose values are expiry times. Adding an approval stamps every key
 * it names with now plus the idle limit. A timer created in the constructor periodically drops
 * expired keys. The class is registered as a single instance, so all callers share the same maps,
 * and Dispose stops the timer.
 */
using System;
using System.Collections.Concurrent;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;


namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
	[ServiceRegistration(typeof(IApprovalRequestRelatedObjectsCache), ServiceRegistrationScope.SingleInstance)]
	public sealed class ApprovalRequestRelatedObjectsCache : IApprovalRequestRelatedObjectsCache, IDisposable
	{
		private static readonly TimeSpan cleanupInterval = TimeSpan.FromMinutes(30);
		private static readonly TimeSpan defaultIdleTimeLimit = TimeSpan.FromHours(12);


		private readonly IDisposable timer;
		private readonly TimeSpan idleTimeLimit;

		private readonly ConcurrentDictionary<Guid, DateTime> guidCache = new ConcurrentDictionary<Guid, DateTime>();
		/// <summary>
		/// DN keys are matched with Ldap.DN.StringComparer rather than ordinal string comparison.
		/// </summary>
		private readonly ConcurrentDictionary<string, DateTime> dnCache = 
			new ConcurrentDictionary<string, DateTime>(Ldap.DN.StringComparer);


		public ApprovalRequestRelatedObjectsCache(ITimerFactory timerFactory)
		{
			timer = timerFactory.Create(CleanupCache, cleanupInterval);
			idleTimeLimit = defaultIdleTimeLimit;
		}


		public void AddRelatedObjects(ApprovalRequestDto approval)
		{
			ExceptionHelper.ThrowIfNull(approval, nameof(approval));

			// Re-adding an object overwrites its expiry, so it stays cached 12 hours after its
			// latest approval: added at T and again at T+5h, it expires at T+17h.
			var expirationDate = DateTime.Now.Add(idleTimeLimit);
			guidCache[approval.InitiatorId] = expirationDate;

			if (approval.ProcessedById != null)
				guidCache[approval.ProcessedById.Value] = expirationDate;

			if (approval.Operation != null)
			{
				if (approval.Operation.RelatedObjects != null)
				{
					foreach (var relObjGroup in approval.Operation.RelatedObjects)
					{
						if (relObjGroup.ObjectIds != null)
						{
							foreach(var item in relObjGroup.ObjectIds)
								AddRelatedObject(item, expirationDate);
						}
					}
				}

				AddRelatedObjects(approval.Operation.PrimaryItem, expirationDate);

				if (approval.Operation.DetailItems != null)
				{
					foreach (var projItem in approval.Operation.DetailItems)
					{
						if (projItem.Items == null)
							continue;

						foreach (var item in projItem.Items)
							AddRelatedObjects(item, expirationDate);
					}
				}
			}
		}


		private void AddRelatedObjects(OperationItemDto? item, DateTime expirationDate)
		{
			if (item == null)
				return;

			if (item.Data?.Value != null)
			{
				foreach (var val in item.Data.Value)
				{
					if (val.Type == DirectoryValueType.DirectoryObject)
						AddRelatedObject((DirectoryObjectKey)val.Value, expirationDate);
				}
			}
		}


		/// <summary>
		/// Keys that are neither DN nor GUID keys are ignored.
		/// </summary>
		private void AddRelatedObject(DirectoryObjectKey objectKey, DateTime expirationDate)
		{
			if (objectKey is DNDirectoryObjectKey dnKey)
			{
				dnCache[dnKey.GetDN().ToString()] = expirationDate;
			}
			else if (objectKey is GuidDirectoryObjectKey guidKey)
			{
				guidCache[guidKey.ObjectGuid] = expirationDate;
			}
		}


		public bool IsRelatedObject(DirectoryObjectDto obj)
		{
			ExceptionHelper.ThrowIfNull(obj, nameof(obj));

			if (dnCache.ContainsKey(obj.DN))
				return true;

			if (guidCache.ContainsKey(obj.Guid))
				return true;

			return false;
		}


		public bool IsRelatedObject(IDirectoryObject obj)
		{
			if (dnCache.ContainsKey(obj.GetObjectDN()))
				return true;

			if (guidCache.ContainsKey(obj.GetObjectGuid()))
				return true;

			return false;
		}


		private void CleanupCache()
		{
			var now = DateTime.Now;
			// ConcurrentDictionary allows enumeration during concurrent writes. TryRemove with the
			// whole pair removes an entry only if its expiry is unchanged, so a key refreshed
			// after enumeration read it survives. An entry expiring at T+12h is removed by the
			// first cleanup run at or after that, up to 30 minutes late.
			foreach (var row in dnCache)
			{
				if (row.Value <= now)
					dnCache.TryRemove(row);
			}

			foreach (var row in guidCache)
			{
				if (row.Value <= now)
					guidCache.TryRemove(row);
			}
		}


		public void Dispose()
		{
			timer.Dispose();
		}
	}
}
