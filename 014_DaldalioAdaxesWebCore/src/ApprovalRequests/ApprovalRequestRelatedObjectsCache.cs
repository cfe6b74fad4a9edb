using System;
using System.Collections.Concurrent;

using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models;


namespace Daldalio.Adaxes.Web.Core.ApprovalRequests
{
  /// <summary>
  /// Provides registration of objects included in approval requests.
  /// </summary>
  [ServiceRegistration(typeof(IApprovalRequestRelatedObjectsCache), ServiceRegistrationScope.SingleInstance)]
  public sealed class ApprovalRequestRelatedObjectsCache : IApprovalRequestRelatedObjectsCache, IDisposable
  {
    /// <summary>
    /// Stale entries are swept only on this interval, so an expired entry can still report a match
    /// for up to 30 minutes past its expiration.
    /// </summary>
    private static readonly TimeSpan cleanupInterval = TimeSpan.FromMinutes(30);
    /// <summary>
    /// Each registration keeps an object for 12 hours after the last request that mentioned it;
    /// re-adding the same object pushes the expiration forward.
    /// </summary>
    private static readonly TimeSpan defaultIdleTimeLimit = TimeSpan.FromHours(12);

    private readonly IDisposable timer;
    private readonly TimeSpan idleTimeLimit;
    /// <summary>
    /// Both maps are shared by request threads and the cleanup timer, hence the concurrent
    /// dictionaries. The value is the local time at which the entry expires.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DateTime> guidCache = new();
    /// <summary>
    /// DN keys compare with the DN comparer, so differently written forms of one DN that it treats
    /// as equal share an entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, DateTime> dnCache = new(DN.StringComparer);

    /// <summary>
    /// Initializes a new instance of the <see cref="ApprovalRequestRelatedObjectsCache"/> class.
    /// </summary>
    public ApprovalRequestRelatedObjectsCache(ITimerFactory timerFactory)
    {
      // The cleanup runs synchronously on the timer callback; it is stopped only by Dispose.
      this.timer = timerFactory.Create(this.CleanupCache, cleanupInterval, single: false);
      this.idleTimeLimit = defaultIdleTimeLimit;
    }

    /// <summary>
    /// Adds objects from the specified approval request.
    /// </summary>
    /// <param name="approval">The approval request the cache the related objects of.</param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="approval"/> is null.</para>
    /// </exception>
    public void AddRelatedObjects(ApprovalRequestDto approval)
    {
      ExceptionHelper.ThrowIfNull(approval, nameof(approval));

      // Example: a request added at 09:00 gives every object it touches an expiration of 21:00 the
      // same day.
      var expirationDate = DateTime.Now.Add(this.idleTimeLimit);

      // Initiator and processor are stored by GUID only; a lookup by DN alone will not find them.
      this.guidCache[approval.InitiatorId] = expirationDate;
      if (approval.ProcessedById != null)
      {
        this.guidCache[approval.ProcessedById.Value] = expirationDate;
      }

      if (approval.Operation != null)
      {
        var stringValueObjects = approval.Operation.RelatedObjects;
        if (stringValueObjects != null)
        {
          foreach (var stringValueObject in stringValueObjects)
          {
            var objectKeys = stringValueObject.ObjectIds;
            if (objectKeys != null)
            {
              foreach (var objectKey in objectKeys)
              {
                this.AddRelatedObject(objectKey, expirationDate);
              }
            }
          }
        }

        // The primary item and detail items can carry object-typed values that are not listed in
        // RelatedObjects, so they are scanned too.
        this.AddRelatedObjects(approval.Operation.PrimaryItem, expirationDate);

        var detailsItems = approval.Operation.DetailItems;
        if (detailsItems != null)
        {
          foreach (var group in detailsItems)
          {
            var items = group.Items;
            if (items != null)
            {
              foreach (var item in items)
              {
                this.AddRelatedObjects(item, expirationDate);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Checks if directory object is related to any approval request.
    /// </summary>
    /// <param name="obj">The directory object to check.</param>
    /// <returns>
    /// <c>true</c> if the object is related to at least one of cached approval requests;
    /// otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="obj"/> is null.</para>
    /// </exception>
    public bool IsRelatedObject(DirectoryObjectDto obj)
    {
      ExceptionHelper.ThrowIfNull(obj, nameof(obj));

      // The DN is checked first, then the GUID; a match on either counts, so an object keyed one
      // way is found whichever way it was registered.
      if (this.dnCache.ContainsKey(obj.DN))
      {
        return true;
      }

      if (this.guidCache.ContainsKey(obj.Guid))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Checks if directory object is related to any approval request.
    /// </summary>
    /// <param name="obj">The directory object to check.</param>
    /// <returns>
    /// <c>true</c> if the object is related to at least one of cached approval requests;
    /// otherwise, <c>false</c>.
    /// </returns>
    public bool IsRelatedObject(IDirectoryObject obj)
    {
      // Unlike the DTO overload, this one does not guard against a null argument.
      if (this.dnCache.ContainsKey(obj.GetObjectDN()))
      {
        return true;
      }

      if (this.guidCache.ContainsKey(obj.GetObjectGuid()))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Disposes the cache. Stops the cleanup process.
    /// </summary>
    public void Dispose()
    {
      this.timer.Dispose();
    }

    /// <summary>
    /// Only values typed as DN (object keys) are registered; every other value type in the item data is
    /// ignored.
    /// </summary>
    private void AddRelatedObjects(OperationItemDto? item, DateTime expirationDate)
    {
      if (item == null)
      {
        return;
      }

      if (item.Data?.Value != null)
      {
        foreach (var valueObject in item.Data.Value)
        {
          if (valueObject.Type == DirectoryValueType.DN)
          {
            this.AddRelatedObject((DirectoryObjectKey)valueObject.Value, expirationDate);
          }
        }
      }
    }

    /// <summary>
    /// Keys that are neither DN nor GUID keys are silently skipped.
    /// </summary>
    private void AddRelatedObject(DirectoryObjectKey objectKey, DateTime expirationDate)
    {
      if (objectKey is DNDirectoryObjectKey dn)
      {
        this.dnCache[dn.GetDN().ToString()] = expirationDate;
      }
      else if (objectKey is GuidDirectoryObjectKey guid)
      {
        this.guidCache[guid.ObjectGuid] = expirationDate;
      }
    }

    private void CleanupCache()
    {
      var now = DateTime.Now;

      foreach (var item in this.dnCache)
      {
        if (item.Value <= now)
        {
          // Removing by key and value together leaves an entry alone if it was refreshed with a
          // new expiration after enumeration read it.
          this.dnCache.TryRemove(item);
        }
      }

      foreach (var item in this.guidCache)
      {
        if (item.Value <= now)
        {
          this.guidCache.TryRemove(item);
        }
      }
    }
  }
}
