/*
 * Reads and maintains the directory data behind rule-based groups, which are adm-ExtendingGroup
 * entries one level under the backend's extending-objects container. GetRuleBasedGroups finds the
 * entries with adm-GroupMembershipType 1, binds each one to the object named by its
 * adm-ExtendingObjectGuid and sorts them by last membership update. The multi-valued
 * adm-GroupUpdatingInfo attribute holds "host|filetime" markers. The append, remove, query and
 * startup-cleanup methods reload that attribute through FetchUpdatingInfos and write it through
 * RemoveUpdatingInfoFromDirectory or PutEx. CalculateChangeOwnershipDelay combines the replication
 * interval with the group's schedule gap.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.RuleBasedGroups
{
    internal static class RuleBasedGroupHelper
    {
        /// <summary>
        /// Passed through ComHresult.FromWin32 below, so it can be compared with the HRESULT a
        /// COMException carries.
        /// </summary>
        private const int ErrorDsNoSuchObject = 8240;

        public static IAdmObject GetExtendingObjectForMembershipUpdate(IAdmObject group)
        {
            ExceptionHelper.ThrowIfNull(group, "group");
            var admInfo = (AdmObject)group.AsNonPipelined();
            return admInfo.FetchExtendingObject((string[])null, false);
        }

        public static Guid[] GetRuleBasedGroupGuids()
        {
            // GUIDs come out in GetRuleBasedGroups order, oldest update first. Passing false keeps
            // groups synced to Azure AD. Entries without adm-ExtendingObjectGuid were already
            // filtered out there, so the cast has a value to read.
            var groups = GetRuleBasedGroups(false);
            var groupGuids = new Guid[groups.Count];
            for (int i = 0; i < groups.Count; ++i)
            {
                var extendingObjectGuidBuffer = (byte[])groups[i].Item2.Properties["adm-ExtendingObjectGuid"].Value;
                var extendingObjectGuid = new Guid(extendingObjectGuidBuffer);
                groupGuids[i] = extendingObjectGuid;
            }

            return groupGuids;
        }

        /// <summary>
        /// Returns list of rule-based groups sorted on adm-GroupMembershipLastUpdateDate stamp.
        /// </summary>
        /// <param name="skipAzureADSynced">if true, then azure ad synced groups will be skipped</param>
        /// <returns></returns>
        public static List<Tuple<IAdmGroup2, AdmSearchResult>> GetRuleBasedGroups(bool skipAzureADSynced)
        {
            var searcher = DirectorySearcherBuilder.Default(BackendInfo.Instance.ExtendingObjectsContainerPath)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                .AddPropertiesToLoad(new[]
                {
                    "adm-ExtendingObjectGuid",
                    "adm-GroupMembershipLastUpdateDate"
                })
                .Criteria(Criteria.Create("adm-GroupMembershipType", new[] { 1 }, "adm-ExtendingGroup"))
                .Build();

            var result = new List<Tuple<IAdmGroup2, AdmSearchResult>>();
            foreach (var dynamicGroup in searcher)
            {
                if (!dynamicGroup.ContainsProperty("adm-ExtendingObjectGuid"))
                {
                    continue;
                }

                var extendingObjectGuidBuffer = (byte[])dynamicGroup.Properties["adm-ExtendingObjectGuid"].Value;
                var extendingObjectGuid = new Guid(extendingObjectGuidBuffer);
                IAdmObject extendingObject;
                try
                {
                    // Only the two attributes used below are loaded. A missing object is skipped;
                    // any other COMException propagates to the caller.
                    extendingObject = AdmObjectBinder.BindToObject(extendingObjectGuid, null, false,
                        "objectSid",
                        "onPremisesSyncEnabled");
                }
                catch (COMException exception) when (exception.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                {
                    continue;
                }

                var admGroup = extendingObject as IAdmGroup2;
                if (admGroup == null)
                {
                    continue;
                }
                // An entry is skipped only when all three conditions hold. An absent
                // onPremisesSyncEnabled counts as false, so such groups stay in the list.
                if (skipAzureADSynced && ((IAdmTop)extendingObject).DirectoryType == Directory.DirectoryType.AzureAD &&
                    AdsiHelper.GetAttributeValue<bool>((IADsPropertyList)extendingObject, "onPremisesSyncEnabled", false))
                {
                    continue;
                }

                var groupInfo = new Tuple<IAdmGroup2, AdmSearchResult>(admGroup, dynamicGroup);
                result.Add(groupInfo);
            }

            // sort by adm-GroupMembershipLastUpdateDate
            result.Sort((x, y) =>
            {
                // Ascending order puts the group updated longest ago first. List.Sort is not
                // stable, so groups with equal stamps can come out in any order.
                long updateXDate = x.Item2.GetValue<long>("adm-GroupMembershipLastUpdateDate");
                long updateYDate = y.Item2.GetValue<long>("adm-GroupMembershipLastUpdateDate");
                return updateXDate.CompareTo(updateYDate);
            });

            return result;
        }

        /// <summary>
        /// Changes ownership delay is the maximum of (minimum of (replication interval, group membership update period), 5) minutes.
        /// </summary>
        /// <param name="groupExtendingObject"></param>
        /// <returns></returns>
        public static TimeSpan CalculateChangeOwnershipDelay(IAdmObject groupExtendingObject)
        {
            TimeSpan minReplicationInterval = BackendInfo.Instance.CalculateReplicationInterval(5);
            var executionInterval = CalculateExecutionInterval(groupExtendingObject);
            // The cast truncates to whole minutes. For example, a replication interval of 12.9 and
            // a schedule gap of 30 give min 12.9, which max keeps, and the result is 12 minutes.
            // With no next scheduled run the gap is TimeSpan.MinValue, so the result is the
            // 5-minute floor.
            return TimeSpan.FromMinutes((long)Math.Max(Math.Min(minReplicationInterval.TotalMinutes, executionInterval.TotalMinutes), 5));
        }

        /// <summary>
        /// Gets a value indicating whether group is marked as updating.
        /// </summary>
        /// <param name="groupExtendingObject">The group extending object.</param>
        /// <returns></returns>
        /// <remarks>The removal of update information is out of scope.</remarks>
        public static bool IsGroupMarkedAsUpdating(IAdmObject groupExtendingObject)
        {
            // The attribute is reread from the directory, so markers written by other servers
            // count too. Unparsable strings also count as marking.
            return !FetchUpdatingInfos(groupExtendingObject).IsNullOrEmpty();
        }

        public static void AppendUpdatingInfo(string dnsHostName, IAdmObject groupExtendingObject)
        {
            // This host's old entry is replaced rather than duplicated, using two separate
            // directory writes; between them the host has no entry.
            var updateInfo = FindUpdatingInfo(dnsHostName, groupExtendingObject);
            if (updateInfo != null)
            {
                RemoveUpdatingInfoFromDirectory(updateInfo, groupExtendingObject);
            }

            var updatingInfo = new UpdatingInfo(dnsHostName, DateTime.Now);

            ((IADs)groupExtendingObject).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, "adm-GroupUpdatingInfo", new object[] { updatingInfo.ToString() });
            ((IAdmTop)groupExtendingObject).SetInfoEx(new[] { "adm-GroupUpdatingInfo" });
        }

        public static void RemoveUpdatingInfo(string dnsHostName, IAdmObject groupExtendingObject)
        {
            // Nothing is written when the host has no parsable entry. The delete matches the
            // stored text, so it relies on ToString reproducing that string.
            var updateInfo = FindUpdatingInfo(dnsHostName, groupExtendingObject);
            if (updateInfo == null)
            {
                return;
            }

            RemoveUpdatingInfoFromDirectory(updateInfo, groupExtendingObject);
        }

        public static DateTime GetMaxStartUpdateTime(IAdmObject groupExtendingObject)
        {
            // Returns local time, or DateTime.MinValue when there are no entries or none parse.
            // Each unparsable entry is deleted from the directory with its own write. The loop
            // runs over the fetched array, so these writes do not disturb it.
            var updatingInfos = FetchUpdatingInfos(groupExtendingObject);
            var result = DateTime.MinValue;
            if (updatingInfos.IsNullOrEmpty())
            {
                return result;
            }

            foreach (var updatingInfoString in updatingInfos)
            {
                UpdatingInfo updatingInfo;
                if (!UpdatingInfo.TryParse(updatingInfoString, out updatingInfo))
                {
                    RemoveUpdatingInfoFromDirectory(updatingInfoString, groupExtendingObject);
                    continue;
                }

                if (updatingInfo.StartUpdatingTime > result)
                {
                    result = updatingInfo.StartUpdatingTime;
                }
            }

            return result;
        }

        /// <summary>
        /// Cleanup unfinished updates info in the extending objects. Running on the service start.
        /// </summary>
        public static void CleanupUnfinishedUpdatesInfo()
        {
            try
            {
                var searchCriteria = new Criteria()
                    .AddType("*", SimpleCriteriaItem.CreateEmpty("adm-GroupUpdatingInfo", false));
                var searcher = DirectorySearcherBuilder.Default(BackendInfo.Instance.ExtendingObjectsContainerPath)
                    .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                    .AddPropertiesToLoad(new[] { "adm-GroupUpdatingInfo", "objectGuid", "objectClass" })
                    .Criteria(searchCriteria)
                    .Build();
                foreach (var entry in searcher)
                {
                    if (!entry.ContainsProperty("adm-GroupUpdatingInfo"))
                    {
                        continue;
                    }
                    var updatingInfos = entry.GetValues<string>("adm-GroupUpdatingInfo");
                    if (updatingInfos.IsNullOrEmpty())
                    {
                        continue;
                    }
                    var updatingInfosToRemove = new List<UpdatingInfo>();

                    foreach (var updatingInfoString in updatingInfos)
                    {
                        UpdatingInfo updatingInfo;
                        // Unlike FindUpdatingInfo and GetMaxStartUpdateTime, this scan leaves
                        // unparsable entries in place.
                        if (!UpdatingInfo.TryParse(updatingInfoString, out updatingInfo))
                        {
                            continue;
                        }

                        var dnsHostName = BackendInfo.Instance.NtdsBasicInfo.DnsHostName;
                        // Only markers whose host matches this server's NTDS DNS host name,
                        // ignoring case, are removed; other servers' markers stay. An empty host
                        // name never matches.
                        if (!string.IsNullOrEmpty(updatingInfo.DnsHostName) &&
                            updatingInfo.DnsHostName.Equals(dnsHostName, StringComparison.OrdinalIgnoreCase))
                        {
                            updatingInfosToRemove.Add(updatingInfo);
                        }
                    }
                    if (updatingInfosToRemove.Count == 0)
                    {
                        continue;
                    }
                    // Objects are bound only when they have something to remove, and each removal
                    // is its own directory write.
                    var adObject = AdmObjectBinder.BindToObject(entry, null, false);
                    foreach (var updateInfo in updatingInfosToRemove)
                    {
                        RemoveUpdatingInfoFromDirectory(updateInfo, adObject);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception from the search, a bind or a write ends the whole scan; entries
                // not yet reached are left as they are.
                Logger.Log(LogMessagesService.UnhandledExceptionId, exception.Message, 
                   new LogMessageOptions { Exception = exception });
            }
        }

        /// <summary>
        /// Returns the gap between the last membership update and the next run the schedule
        /// computes from it, both in local time. For example, 10:00 and 11:30 give 90 minutes. A
        /// next run of DateTime.MinValue gives TimeSpan.MinValue.
        /// </summary>
        private static TimeSpan CalculateExecutionInterval(IAdmObject groupExtendingObject)
        {
            var propertiesToGet = new string[] { "adm-GroupMembershipLastUpdateDate" };

            ((IADs)groupExtendingObject).GetInfoEx(propertiesToGet, 0);
            var lastUpdateDateUtc = AdmGroupHelper.GetMembershipLastUpdateDateUtc(groupExtendingObject);
            var lastUpdateDateLocal = lastUpdateDateUtc.ToLocalTime();
            var schedule = AdmGroupHelper.GetMembershipUpdateSchedule(groupExtendingObject);
            var nextScheduledUpdateDateLocal = schedule.CalcNextRunTime(lastUpdateDateLocal);
            if (nextScheduledUpdateDateLocal == DateTime.MinValue)
            {
                return TimeSpan.MinValue;
            }
            else
            {
                return nextScheduledUpdateDateLocal - lastUpdateDateLocal;
            }
        }

        private static void RemoveUpdatingInfoFromDirectory(UpdatingInfo updatingInfo, IAdmObject groupExtendingObject)
        {
            RemoveUpdatingInfoFromDirectory(updatingInfo.ToString(), groupExtendingObject);
        }

        /// <summary>
        /// Deletes one exact value of the multi-valued attribute, then commits only
        /// adm-GroupUpdatingInfo.
        /// </summary>
        private static void RemoveUpdatingInfoFromDirectory(string updatingInfo, IAdmObject groupExtendingObject)
        {
            ((IADs)groupExtendingObject).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE, "adm-GroupUpdatingInfo", new object[] { updatingInfo });
            ((IAdmTop)groupExtendingObject).SetInfoEx(new[] { "adm-GroupUpdatingInfo" });
        }

        /// <summary>
        /// Returns the first parsable entry whose host equals dnsHostName, ignoring case, or null.
        /// Unparsable entries met before the match are deleted; entries after it are not examined.
        /// </summary>
        private static UpdatingInfo FindUpdatingInfo(string dnsHostName, IAdmObject groupExtendingObject)
        {
            var updatingInfos = FetchUpdatingInfos(groupExtendingObject);
            if (updatingInfos.IsNullOrEmpty())
            {
                return null;
            }

            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            foreach (var updatingInfoString in updatingInfos)
            {
                UpdatingInfo updatingInfo;
                if (!UpdatingInfo.TryParse(updatingInfoString, out updatingInfo))
                {
                    RemoveUpdatingInfoFromDirectory(updatingInfoString, groupExtendingObject);
                    continue;
                }

                if (comparer.Equals(updatingInfo.DnsHostName, dnsHostName))
                {
                    return updatingInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// GetInfoEx reloads the attribute before it is read, so callers see current directory
        /// values rather than the object's cache.
        /// </summary>
        private static string[] FetchUpdatingInfos(IAdmObject groupExtendingObject)
        {
            ((IADs)groupExtendingObject).GetInfoEx(new[] { "adm-GroupUpdatingInfo" }, 0);
            return AdsiHelper.GetAttributeValues<string>(groupExtendingObject, "adm-GroupUpdatingInfo", false);
        }

        public class UpdatingInfo
        {
            private readonly string dnsHostName;
            private readonly DateTime startUpdatingTime;

            public UpdatingInfo(string dnsHostName, DateTime startUpdatingTime)
            {
                this.dnsHostName = dnsHostName;
                // Parsed times arrive as UTC and are converted to local time here; DateTime.Now
                // from AppendUpdatingInfo is already local.
                this.startUpdatingTime = startUpdatingTime.ToLocalTime();
            }

            public string DnsHostName
            {
                get { return dnsHostName; }
            }

            public DateTime StartUpdatingTime
            {
                get { return startUpdatingTime; }
            }

            public static bool TryParse(string info, out UpdatingInfo updatingInfo)
            {
                updatingInfo = null;
                var delimiter = "|";
                // Empty pieces are dropped, so "host||131" still parses. A lone "host" or "" gives
                // fewer than two parts, and a host containing '|' gives three; all of these fail.
                // A null info throws.
                var infos = info.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
                if (infos.Length != 2)
                {
                    return false;
                }

                var dnsHostName = infos[0];
                long startUpdateTimeUtc;
                if (!long.TryParse(infos[1], out startUpdateTimeUtc))
                {
                    return false;
                }

                // A negative number passes long.TryParse but makes FromFileTimeUtc throw
                // ArgumentOutOfRangeException, so this method can throw as well as return false.
                DateTime startUpdateDate = DateTime.FromFileTimeUtc(startUpdateTimeUtc);
                updatingInfo = new UpdatingInfo(dnsHostName, startUpdateDate);
                return true;
            }

            public override string ToString()
            {
                // Converts the local time back to a UTC file time written in invariant culture,
                // which is the form TryParse reads.
                var updateTime = startUpdatingTime.ToFileTimeUtc();
                var str = updateTime.ToString(CultureInfo.InvariantCulture);
                return dnsHostName + "|" + str;
            }
        }
    }
}
