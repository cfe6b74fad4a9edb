/*
 * Keeps short-lived copies of M365 account changes per object ID and replays them onto account
 * data read later, so that a read soon after an update reflects the requested values.
 * SaveModification turns the requested properties into a CacheItem with an expiry time and inserts
 * it into the object's list, which stays sorted by expiry. ApplyModifications drops expired items,
 * then overlays the remaining ones in list order onto a copy of the account. The per-object lists
 * and the cleanup timer are shared state and are touched only under syncRoot; CleanupModifications
 * purges expired items and disposes the timer once no object has any left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors;

/// <summary>
/// Plays the role of a temporary cache for M365 account property modifications.<br/>
/// This cache addresses the issue of lagging M365 account properties after an update.<br/>
/// It maintains recent modifications for a short period (e.g., 1 minute) and applies these modifications
/// when account data is requested.
/// </summary>
[CLSCompliant(false)]
internal class M365AccountPropertyRecentModificationCache
{
    /// <summary>
    /// Default setup: system timers, the shared clock and a one-minute lifetime per saved
    /// modification. The internal constructor lets these be supplied instead.
    /// </summary>
    public M365AccountPropertyRecentModificationCache()
        : this(new TimerFactory(), CurrentDateTime.Instance, TimeSpan.FromMinutes(1))
    {
    }

    internal M365AccountPropertyRecentModificationCache(
        ITimerFactory timerFactory,
        ICurrentDateTime currentTime,
        TimeSpan itemLifetime)
    {
        this.timerFactory = timerFactory;
        this.currentTime = currentTime;
        this.itemLifetime = itemLifetime;
    }

    /// <summary>
    /// Created on first access through Lazy, which calls the public parameterless constructor, so
    /// the shared instance uses the default one-minute lifetime.
    /// </summary>
    public static M365AccountPropertyRecentModificationCache Instance => instance.Value;

    /// <summary>
    /// Records one modification for objectId. The item's expiry is computed before the lock is
    /// taken. Inside the lock, the list is scanned from its tail for the last item expiring no
    /// later than the new one, and the new item goes right after it. This keeps the list ascending
    /// by expiry, and items with equal expiry stay in save order. Example: with expiries 10:00:30
    /// and 10:01:00 and a new one at 10:00:45, the 10:01:00 item is skipped and 10:00:30 matches,
    /// giving 30, 45, 60.
    /// </summary>
    public void SaveModification(
        string objectId,
        AdmM365AccountProperties modifications,
        M365Tenant tenant,
        bool areLicensesChanged)
    {
        var modification = this.CreateItem(modifications, tenant, areLicensesChanged);

        lock (syncRoot)
        {
            LinkedList<CacheItem> objectItems = GetItemsForObjectUnsafe(objectId, createIfNotExist: true)!;

            bool inserted = false;
            for (LinkedListNode<CacheItem>? node = objectItems.Last;
                node != null;
                node = node.Previous)
            {
                if (node.Value.ExpireAt > modification.ExpireAt)
                {
                    continue;
                }
                else
                {
                    objectItems.AddAfter(node, modification);
                    inserted = true;
                    break;
                }
            }

            // Reached when the list is empty or every item expires later than the new one, so the
            // new item becomes the head.
            if (!inserted)
            {
                objectItems.AddFirst(modification);
            }

            // Only one cleanup timer exists at a time. It is created with twice the item lifetime
            // (two minutes by default) and is cleared by CleanupModifications when the cache
            // empties, after which the next save creates a new one.
            if (activeTimer == null)
            {
                activeTimer = timerFactory.Create(CleanupModifications, TimeSpan.FromTicks(itemLifetime.Ticks * 2), false);
            }
        }
    }

    /// <summary>
    /// Returns accountInfo itself when no unexpired modification exists for its ObjectId; otherwise
    /// it returns a new object with the modifications applied. The current time is read once. An
    /// object whose list becomes empty is dropped from the dictionary here rather than waiting for
    /// the timer.
    /// </summary>
    public M365AccountInfo ApplyModifications(M365AccountInfo accountInfo)
    {
        DateTime now = currentTime.GetNow();

        CacheItem[] parsedItems;
        lock (syncRoot)
        {
            LinkedList<CacheItem>? objectItems = GetItemsForObjectUnsafe(accountInfo.ObjectId, createIfNotExist: false);
            if (objectItems == null)
            {
                return accountInfo;
            }

            RemoveExpired(objectItems, now);
            if (objectItems.Count == 0)
            {
                _ = items.Remove(accountInfo.ObjectId);
                return accountInfo;
            }

            // A snapshot is taken so the overlay can run outside the lock while other threads add
            // or expire items.
            parsedItems = objectItems.ToArray();
        }

        M365AccountInfo result = ApplyModifications(accountInfo, parsedItems);
        return result;
    }

    /// <summary>
    /// Applies items from the oldest expiry to the newest, so for each property the latest-expiring
    /// item that sets it wins. A null Location, Licenses or SignInBlocked means that item leaves
    /// the value unchanged. Licenses are edited on a copied list, so the input object's license
    /// list is not modified, and the identity fields are copied over as they are.
    /// </summary>
    private static M365AccountInfo ApplyModifications(M365AccountInfo accountInfo, CacheItem[] items)
    {
        string? location = accountInfo.Location;
        List<M365UserLicense> resultLicenses = new(accountInfo.Licenses);
        bool signInBlocked = accountInfo.Blocked;

        foreach (CacheItem modification in items)
        {
            if (modification.Location != null)
            {
                location = modification.Location;
            }

            if (modification.Licenses != null)
            {
                modification.Licenses.ModifyLicenses(resultLicenses);
            }

            if (modification.SignInBlocked != null)
            {
                signInBlocked = modification.SignInBlocked.Value;
            }
        }

        M365AccountInfo result = new(
            accountInfo.UserPrincipalName,
            accountInfo.ObjectId,
            location,
            signInBlocked,
            accountInfo.ImmutableId,
            accountInfo.LastDirSyncTime);

        foreach (M365UserLicense license in resultLicenses)
        {
            result.Licenses.Add(license);
        }

        return result;
    }

    /// <summary>
    /// Timer callback that purges expired items from every object's list. Emptied keys are gathered
    /// first and removed after the loop, because the dictionary cannot be changed while it is being
    /// enumerated.
    /// </summary>
    private void CleanupModifications()
    {
        DateTime now = currentTime.GetNow();

        lock (syncRoot)
        {
            List<string>? removedKeys = null;

            foreach (KeyValuePair<string, LinkedList<CacheItem>> kvp in this.items)
            {
                LinkedList<CacheItem> objectItems = kvp.Value;
                RemoveExpired(objectItems, now);
                if (objectItems.Count == 0)
                {
                    removedKeys ??= [];
                    removedKeys.Add(kvp.Key);
                }
            }

            if (removedKeys != null)
            {
                foreach (string key in removedKeys)
                {
                    _ = this.items.Remove(key);
                }
            }

            // With nothing left to expire, the timer is disposed and cleared, which lets
            // SaveModification create a new one.
            if (this.items.Count == 0)
            {
                activeTimer!.Dispose();
                activeTimer = null;
            }
        }
    }

    /// <summary>
    /// The caller must hold syncRoot. Returns null when the object has no list and createIfNotExist
    /// is false.
    /// </summary>
    private LinkedList<CacheItem>? GetItemsForObjectUnsafe(string objectId, bool createIfNotExist)
    {
        if (this.items.TryGetValue(objectId, out LinkedList<CacheItem>? objectItems))
        {
            return objectItems;
        }

        if (createIfNotExist)
        {
            objectItems = new LinkedList<CacheItem>();
            this.items.Add(objectId, objectItems);
        }

        return objectItems;
    }

    /// <summary>
    /// Depends on the list being sorted by expiry: items are removed from the head until the first
    /// one that is still live. An item whose ExpireAt equals now counts as expired.
    /// </summary>
    private static void RemoveExpired(LinkedList<CacheItem> objectItems, DateTime now)
    {
        while (objectItems.First != null)
        {
            if (objectItems.First.Value.ExpireAt > now)
            {
                break;
            }

            objectItems.RemoveFirst();
        }
    }

    /// <summary>
    /// License changes are recorded only when areLicensesChanged is set, and then RevokeAll takes
    /// precedence over LicenseList. Location and SignInBlocked are stored only when their
    /// modification flag is on, so null means no change. A Location that is null with the flag on
    /// is also treated as no change.
    /// </summary>
    private CacheItem CreateItem(AdmM365AccountProperties props, M365Tenant tenant, bool areLicensesChanged)
    {
        LicenseModifier? licenseModifier = null;
        if (areLicensesChanged && props.RevokeAllLicenses)
        {
            licenseModifier = LicenseModifier.RevokeAll;
        }
        else if (areLicensesChanged && props.LicenseList != null)
        {
            licenseModifier = LicenseModifierModifySpecific.Create(props.LicenseList, tenant);
        }

        var item = new CacheItem
        {
            ExpireAt = currentTime.GetNow().Add(itemLifetime),
            Location = props.LocationModificationEnabled ? props.Location : null,
            Licenses = licenseModifier,
            SignInBlocked = props.SignInBlockedModificationEnabled ? props.SignInBlocked : null,
        };
        return item;
    }

    private class CacheItem
    {
        public required DateTime ExpireAt { get; init; }

        public string? Location { get; init; }

        public LicenseModifier? Licenses { get; init; }

        public bool? SignInBlocked { get; init; }
    }

    /// <summary>
    /// A deferred edit of a license list held by CacheItem; RevokeAll is one shared stateless
    /// instance.
    /// </summary>
    private abstract class LicenseModifier
    {
        public static readonly LicenseModifier RevokeAll = new LicenseModifierRevokeAll();

        public abstract void ModifyLicenses(List<M365UserLicense> licenses);
    }

    private class LicenseModifierRevokeAll : LicenseModifier
    {
        public override void ModifyLicenses(List<M365UserLicense> licenses)
        {
            licenses.Clear();
        }
    }

    private class LicenseModifierModifySpecific : LicenseModifier
    {
        /// <summary>
        /// Sorts the requested changes by SKU part number, ignoring case. Entries whose Assigned
        /// modification is disabled are skipped, unassigned ones go to the revoke set, and assigned
        /// ones go to the assign map, where the first entry for a SKU wins. Returns null when
        /// neither collection was created, so the cache item records no license change.
        /// </summary>
        public static LicenseModifier? Create(List<AdmM365License> mods, M365Tenant tenant)
        {
            HashSet<string>? licensesToRevoke = null;
            Dictionary<string, IAdmM365ServiceAssignment[]>? licensesToAssign = null;

            foreach (AdmM365License modification in mods)
            {
                if (!modification.AssignedModificationEnabled)
                {
                    continue;
                }
                else if (!modification.Assigned)
                {
                    licensesToRevoke ??= new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    licensesToRevoke.Add(modification.Sku.SkuPartNumber);
                }
                else
                {
                    licensesToAssign ??= new Dictionary<string, IAdmM365ServiceAssignment[]>(StringComparer.OrdinalIgnoreCase);
                    if (!licensesToAssign.ContainsKey(modification.Sku.SkuPartNumber))
                    {
                        // Only services whose assignment is explicitly modified are carried over.
                        // If there are none, the SKU's default services from the tenant are used.
                        IAdmM365ServiceAssignment[] serviceAssignments = [.. modification.Services.Where(x => x.AssignedModificationEnabled)];
                        if (serviceAssignments.Length == 0)
                        {
                            // By definition if it assigned and is not a revoke modification, then services need to be assigned too.
                            serviceAssignments = GetDefaultServicesAssignments(modification.Sku.SkuPartNumber, tenant);
                        }

                        licensesToAssign.Add(modification.Sku.SkuPartNumber, serviceAssignments);
                    }
                }
            }

            if (licensesToRevoke == null && licensesToAssign == null)
            {
                return null;
            }

            return new LicenseModifierModifySpecific(licensesToRevoke, licensesToAssign);
        }

        /// <summary>
        /// Walks the list backwards so that RemoveAt does not shift entries still to be visited.
        /// Every existing SKU is recorded before the checks, and revoke is tested before assign, so
        /// a held SKU that appears in both sets is removed. Assigned SKUs the user did not hold are
        /// appended afterwards.
        /// </summary>
        public override void ModifyLicenses(List<M365UserLicense> licenses)
        {
            HashSet<string> existingSkus = new(StringComparer.OrdinalIgnoreCase);
            for (int i = licenses.Count - 1; i >= 0; i--)
            {
                M365UserLicense license = licenses[i];
                _ = existingSkus.Add(license.SkuPartNumber);

                if (licensesToRevoke?.Contains(license.SkuPartNumber) == true)
                {
                    licenses.RemoveAt(i);
                    continue;
                }

                if (licensesToAssign?.TryGetValue(license.SkuPartNumber, out IAdmM365ServiceAssignment[]? serviceAssignments) == true)
                {
                    licenses[i] = ModifyLicense(license, serviceAssignments);
                    continue;
                }
            }

            if (licensesToAssign != null)
            {
                foreach (var pair in licensesToAssign)
                {
                    if (!existingSkus.Contains(pair.Key))
                    {
                        licenses.Add(CreateLicense(pair.Key, pair.Value));
                    }
                }
            }
        }

        private LicenseModifierModifySpecific(
            HashSet<string>? licensesToRevoke,
            Dictionary<string, IAdmM365ServiceAssignment[]>? licensesToAssign)
        {
            this.licensesToRevoke = licensesToRevoke;
            this.licensesToAssign = licensesToAssign;
        }

        /// <summary>
        /// Assigns every enabled service of the matching tenant SKU, matched ignoring case. A SKU
        /// not found in the tenant yields no services.
        /// </summary>
        private static IAdmM365ServiceAssignment[] GetDefaultServicesAssignments(string skuPartNumber, M365Tenant tenant)
        {
            var sku = tenant.Skus.FirstOrDefault(sku => StringComparer.OrdinalIgnoreCase.Equals(skuPartNumber, sku.SkuPartNumber));
            if (sku == null)
            {
                return Array.Empty<IAdmM365ServiceAssignment>();
            }

            List<IAdmM365ServiceAssignment> result = new List<IAdmM365ServiceAssignment>(sku.Services.Count);
            foreach (var service in sku.Services)
            {
                if (service.Enabled)
                {
                    result.Add(new AdmM365ServiceAssignment(service) { Assigned = true, AssignedModificationEnabled = true });
                }
            }

            return result.ToArray();
        }

        private M365UserLicense CreateLicense(string skuPartNumber, IAdmM365ServiceAssignment[] serviceAssignments)
        {
            List<AdmM365Service> assignments = new List<AdmM365Service>(serviceAssignments.Length);
            foreach (IAdmM365ServiceAssignment serviceAssignment in serviceAssignments)
            {
                assignments.Add(new AdmM365Service(serviceAssignment.Service.ServiceName, serviceAssignment.Assigned, serviceAssignment.Service.AutoAssignable));
            }

            return new M365UserLicense(skuPartNumber, assignments);
        }

        /// <summary>
        /// Keeps the license's current services, taking the first occurrence of each name, then
        /// overwrites or adds the services named in serviceAssignments. Services not mentioned keep
        /// their current state.
        /// </summary>
        private M365UserLicense ModifyLicense(M365UserLicense license, IAdmM365ServiceAssignment[] serviceAssignments)
        {
            Dictionary<string, AdmM365Service> resultAssignments = new Dictionary<string, AdmM365Service>(StringComparer.OrdinalIgnoreCase);
            foreach (AdmM365Service serviceAssignment in license.Services)
            {
                resultAssignments.TryAdd(serviceAssignment.ServiceName, serviceAssignment);
            }

            foreach (IAdmM365ServiceAssignment serviceAssignment in serviceAssignments)
            {
                resultAssignments[serviceAssignment.Service.ServiceName] = new AdmM365Service(serviceAssignment.Service.ServiceName, serviceAssignment.Assigned, serviceAssignment.Service.AutoAssignable);
            }

            return new M365UserLicense(license.SkuPartNumber, resultAssignments.Values.ToList());
        }

        private readonly HashSet<string>? licensesToRevoke;
        private readonly Dictionary<string, IAdmM365ServiceAssignment[]>? licensesToAssign;
    }

    private readonly TimeSpan itemLifetime;
    private readonly ITimerFactory timerFactory;
    private readonly ICurrentDateTime currentTime;
    private readonly Lock syncRoot = new();
    /// <summary>
    /// Keyed by object ID, ignoring case. Each list is kept ascending by ExpireAt, and both
    /// RemoveExpired and the overlay order depend on that.
    /// </summary>
    private readonly Dictionary<string, LinkedList<CacheItem>> items = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Null while no cleanup timer exists.
    /// </summary>
    private IDisposable? activeTimer;

    private static Lazy<M365AccountPropertyRecentModificationCache> instance = new();
}
