/*
 * Reads and writes scheduled-task state kept as directory attributes on a task object: the
 * recurrence pattern, the last run, start, finish and abort times, the run-now flag, the owning
 * service host and the identity the task runs under. Timestamps are stored as large integers, and
 * each getter here turns a missing, "never" or "unspecified" value into DateTime.MinValue. Abort
 * records the abort time locally first. If another service host owns the task, it then queues a
 * background call that opens the task on that host and aborts it there.
 * FixInappropriatelyStoppedTasks finds tasks owned by this host that have a start time but no
 * finish time, logs their names and stamps the current time as their finish.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.ScheduledTasks
{
    /// <summary>
    /// Stateless helpers that each take the task object as a parameter, so a pipelined wrapper can
    /// delegate its properties and methods here.
    /// </summary>
    static class AdmScheduledTaskHelper
    {
        /// <summary>
        /// The adm-ActionLog attribute holds a distinguished name, which is turned into an LDAP
        /// path on the backend server. The log is bound with the task's own client context and
        /// pipelining mode, and adm-InspectedObjectGuid is preloaded.
        /// </summary>
        public static IAdmActionLog GetActivityLog(IAdmObject task)
        {
            string value = (string)task.Get("adm-ActionLog");
            AdsPath path = new AdsPath("LDAP", BackendInfo.Instance.Server, value);

            string[] propertiesToLoad = new string[]
            {
                "adm-InspectedObjectGuid"
            };
            return (IAdmActionLog)AdmObjectBinder.BindToObject(path, task.ObjectInfo.ClientContext, task.Pipelined, propertiesToLoad);
        }

        /// <summary>
        /// All six schedule attributes are fetched in one GetInfoEx call before any value is read.
        /// Fields that do not apply to the recurrence type are left as the new AdmRecurrencePattern
        /// set them.
        /// </summary>
        public static IAdmRecurrencePattern GetRecurrencePattern(IAdmObject obj)
        {
            ExceptionHelper.ThrowIfNull(obj, "obj");

            string periodTypeAttr = "adm-SchedulePeriodType";
            string startDateTimeAttr = "adm-ScheduleStartDateTime";
            string numOfPeriodsAttr = "adm-ScheduleNumOfPeriods";
            string weekDaysAttr = "adm-ScheduleWeekDays";
            string monthDayAttr = "adm-ScheduleMonthDay";
            string[] names = new string[] { periodTypeAttr, startDateTimeAttr, numOfPeriodsAttr, weekDaysAttr, monthDayAttr, "adm-ScheduledTaskNotBeforeDateTime" };
            obj.GetInfoEx(names, 0);

            AdmRecurrencePattern result = new AdmRecurrencePattern();

            IADsLargeInteger dtDate = AdsiHelper.GetAttributeValue<IADsLargeInteger>(obj, startDateTimeAttr, null);
            if (dtDate == null || AdsLargeInteger.IsNever(dtDate) || AdsLargeInteger.IsUnspecified(dtDate))
            {
                // DateTime.MinValue stands for "no start time". SetRecurrencePattern maps it back
                // to a null write, so a read followed by a write keeps the attribute cleared.
                result.PatternStartDateTime = DateTime.MinValue;
            }
            else
            {
                result.PatternStartDateTime = AdsiConvert.ToDateTime(dtDate);
            }

            IADsLargeInteger notBeforeDate = AdsiHelper.GetAttributeValue<IADsLargeInteger>(obj, "adm-ScheduledTaskNotBeforeDateTime", null);
            if (notBeforeDate == null || AdsLargeInteger.IsNever(notBeforeDate) || AdsLargeInteger.IsUnspecified(notBeforeDate))
            {
                // A missing not-before time becomes the current time. SetRecurrencePattern always
                // writes NotBeforeDateTime, so reading and then saving a pattern stores this
                // moment as a real limit.
                result.NotBeforeDateTime = DateTime.Now;
            }
            else
            {
                result.NotBeforeDateTime = AdsiConvert.ToDateTime(notBeforeDate);
            }

            // If the attribute is absent, 0 is used. Any number that is not defined in
            // ADM_RECURRENCEPATTERNTYPE_ENUM makes ThrowIfValueNotInEnum throw, so no pattern is
            // returned.
            int intRecurType = AdsiHelper.GetAttributeValue<int>(obj, periodTypeAttr, 0);
            ExceptionHelper.ThrowIfValueNotInEnum(
                typeof(ADM_RECURRENCEPATTERNTYPE_ENUM), intRecurType);
            result.RecurrenceType = (ADM_RECURRENCEPATTERNTYPE_ENUM)intRecurType;

            // Only minutely, hourly and daily patterns carry an interval, and it defaults to 1
            // when the attribute is absent. For example, an hourly task with no stored count runs
            // every hour.
            if (ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MINUTELY == result.RecurrenceType
                || ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_HOURLY == result.RecurrenceType
                || ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY == result.RecurrenceType)
            {
                result.Interval = AdsiHelper.GetAttributeValue<int>(obj, numOfPeriodsAttr, 1);
            }

            if (ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY == result.RecurrenceType)
            {
                // The stored integer is cast straight to the days-of-week flags. If the attribute
                // is absent the value is 0, which has no day bits set.
                result.DayOfWeekMask = (ADM_DAYSOFWEEK_ENUM)AdsiHelper.GetAttributeValue<int>(obj, weekDaysAttr, 0);
            }

            if (ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MONTHLY == result.RecurrenceType)
            {
                // If the attribute is absent the day of month is -1, a value that can never be a
                // real day.
                result.DayOfMonth = AdsiHelper.GetAttributeValue<int>(obj, monthDayAttr, -1);
            }

            return result;
        }

        /// <summary>
        /// Only Put is called, so nothing is saved until the caller commits the object. Each
        /// attribute that does not apply to the new type is written as null to clear values left
        /// from an earlier type. For example, changing from weekly to daily writes the interval and
        /// nulls adm-ScheduleWeekDays and adm-ScheduleMonthDay.
        /// </summary>
        public static void SetRecurrencePattern(IAdmObject obj, IAdmRecurrencePattern recurrencePattern)
        {
            ExceptionHelper.ThrowIfNull(obj, "obj");
            ExceptionHelper.ThrowIfNull(recurrencePattern, "recurrencePattern");

            IADsLargeInteger dtDate = null;
            // MinValue means "no start time", so null is written to clear the attribute instead of
            // converting the sentinel.
            if (recurrencePattern.PatternStartDateTime != DateTime.MinValue)
            {
                dtDate = AdsiConvert.ToAdsLargeInteger(recurrencePattern.PatternStartDateTime);
            }
            obj.Put("adm-ScheduleStartDateTime", dtDate);

            IADsLargeInteger notBefore = AdsiConvert.ToAdsLargeInteger(recurrencePattern.NotBeforeDateTime);
            obj.Put("adm-ScheduledTaskNotBeforeDateTime", notBefore);

            obj.Put("adm-SchedulePeriodType", (int)recurrencePattern.RecurrenceType);

            if (ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MINUTELY == recurrencePattern.RecurrenceType
                || ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_HOURLY == recurrencePattern.RecurrenceType
                || ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY == recurrencePattern.RecurrenceType)
            {
                obj.Put("adm-ScheduleNumOfPeriods", recurrencePattern.Interval);
            }
            else
            {
                obj.Put("adm-ScheduleNumOfPeriods", null);
            }

            if (ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY == recurrencePattern.RecurrenceType)
            {
                obj.Put("adm-ScheduleWeekDays", (int)recurrencePattern.DayOfWeekMask);
            }
            else
            {
                obj.Put("adm-ScheduleWeekDays", null);
            }

            if (ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MONTHLY == recurrencePattern.RecurrenceType)
            {
                obj.Put("adm-ScheduleMonthDay", recurrencePattern.DayOfMonth);
            }
            else
            {
                obj.Put("adm-ScheduleMonthDay", null);
            }
        }

        /// <summary>
        /// Unlike GetRecurrencePattern, this issues no GetInfoEx first. It returns MinValue when
        /// the value is missing, "never" or "unspecified".
        /// </summary>
        public static DateTime GetLastRunTime(IAdmScheduledTask obj)
        {
            IADsLargeInteger r_varDate = AdsiHelper.GetAttributeValue<IADsLargeInteger>(
                (IAdmObject)obj, "adm-ScheduledTaskLastRunDateTime", null);
            if (r_varDate == null || AdsLargeInteger.IsNever(r_varDate) || AdsLargeInteger.IsUnspecified(r_varDate))
            {
                return DateTime.MinValue;
            }
            else
            {
                return AdsiConvert.ToDateTime(r_varDate);
            }
        }

        /// <summary>
        /// The flag is saved at once through SetInfoEx, which commits only this one attribute.
        /// </summary>
        public static void RunNow(IAdmObject obj)
        {
            obj.Put("adm-ScheduledTaskRunNow", true);
            obj.SetInfoEx(new object[] { "adm-ScheduledTaskRunNow" });
        }

        /// <summary>
        /// Builds a client context that acts as the task itself. The access token comes from the
        /// task's own objectSid, and the context is named after the task, targets localhost with
        /// secure authentication and uses the local time zone. It returns null when the task is
        /// null or has no objectSid.
        /// </summary>
        public static ClientContext CreateTaskClientContext(IAdmObject task)
        {
            if (task == null)
            {
                return null;
            }

            // The object returned by AsNonPipelined supplies both the task name and the SID read
            // below.
            var taskPipelined = (IAdmScheduledTask)task.AsNonPipelined();
            var taskName = taskPipelined.TaskName;

            var byteSid = AdsiHelper.GetAttributeValue<byte[]>((IAdmObject)taskPipelined, "objectSid", null);
            if (byteSid == null)
            {
                return null;
            }

            // The SID is parsed from the start of the attribute's byte array, at offset 0.
            var sid = new Sid(byteSid, 0);
            var taskAccessToken = AccessTokenFactory.Instance.GetAccessToken(sid);

            return new ClientContext(
                taskName, 
                taskAccessToken,
                "localhost",
                ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION,
                TimeZoneInfo.Local);
        }

        /// <summary>
        /// The abort attribute is refreshed from the store before it is read. An absent, "never" or
        /// "unspecified" value, or a COMException during the read, all give DateTime.MinValue, so
        /// callers see "no abort requested".
        /// </summary>
        public static DateTime GetTaskAbortTime(IAdmScheduledTask task)
        {
            ExceptionHelper.ThrowIfNull(task, "task");

            try
            {
                task.GetInfoEx(new object[] { "adm-ScheduledTaskAbortDateTime" }, 0);
                IADsLargeInteger dateValue =
                    AdsiHelper.GetAttributeValue<IADsLargeInteger>((IAdmObject)task, "adm-ScheduledTaskAbortDateTime", null);
                if (dateValue == null)
                {
                    return DateTime.MinValue;
                }

                if (AdsLargeInteger.IsNever(dateValue) || AdsLargeInteger.IsUnspecified(dateValue))
                {
                    return DateTime.MinValue;
                }

                return AdsiConvert.ToDateTime(dateValue);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Records the run time and saves it at once. If the task is a one-time task marked for
        /// deletion after execution, it then deletes the task.
        /// </summary>
        public static void OnTaskExecuted(IAdmScheduledTask scheduledTask, DateTime runTime, string scheduledTaskName)
        {
            if (scheduledTask == null)
            {
                throw new ArgumentNullException("scheduledTask");
            }

            IADsLargeInteger lastRun;
            // A runTime of MinValue is stored as long.MaxValue rather than converted, because
            // MinValue is the sentinel used in this class.
            if (runTime == DateTime.MinValue)
            {
                lastRun = new AdsLargeInteger(long.MaxValue);
            }
            else
            {
                lastRun = AdsiConvert.ToAdsLargeInteger(runTime);
            }
            
            scheduledTask.Put("adm-ScheduledTaskLastRunDateTime", lastRun);
            scheduledTask.SetInfoEx(new object[] { "adm-ScheduledTaskLastRunDateTime" });

            // Note that if task deletion fails the attribute adm-ScheduledTaskLastRunDateTime remains
            // established till the next scheduler cycle.

            IAdmObject taskObj = (IAdmObject)scheduledTask;

            // Both conditions must hold, so a recurring task is kept even when its delete flag is
            // set. The defaults, false and NONE, mean a task missing either attribute is never
            // deleted here.
            if (AdsiHelper.GetAttributeValue(taskObj, "adm-ScheduleDeleteTaskAfterExecution", false) &&
                AdsiHelper.GetAttributeValue(taskObj, "adm-SchedulePeriodType", ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_NONE) ==
                ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_ONCE)
            {
                ((IADsDeleteOps)scheduledTask).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);

                // Event 1003 is logged with the task name only after DeleteObject returns. If the
                // delete throws, nothing is logged and the exception reaches the caller.
                Logger.Log(1003, scheduledTaskName);
            }
        }

        /// <summary>
        /// Each owner accessor below wraps the object in a new CrossServiceSyncRoot, so this class
        /// keeps no state between calls.
        /// </summary>
        public static string GetOwnerServiceDnsHostName(IAdmObject scheduledTaskObj)
        {
            var crossServiceSyncRoot = new CrossServiceSyncRoot(scheduledTaskObj);

            return crossServiceSyncRoot.OwnerServiceDnsHostName;
        }

        public static void SetOwnerServiceDnsHostName(IAdmObject scheduledTaskObj, string value)
        {
            var crossServiceSyncRoot = new CrossServiceSyncRoot(scheduledTaskObj);

            crossServiceSyncRoot.OwnerServiceDnsHostName = value;
        }

        public static bool GetIsOwnerServicePermanent(IAdmObject scheduledTaskObj)
        {
            var crossServiceSyncRoot = new CrossServiceSyncRoot(scheduledTaskObj);

            return crossServiceSyncRoot.IsOwnerPermanent;
        }

        public static void SetIsOwnerServicePermanent(IAdmObject scheduledTaskObj, bool value)
        {
            var crossServiceSyncRoot = new CrossServiceSyncRoot(scheduledTaskObj);

            crossServiceSyncRoot.IsOwnerPermanent = value;
        }

        /// <summary>
        /// Along with the finish getter below, this maps missing, "never" or "unspecified" values
        /// to MinValue. FixInappropriatelyStoppedTasks treats a start with no finish as a run that
        /// was left open.
        /// </summary>
        public static DateTime GetLastRunStartDateTime(IAdmObject scheduledTaskObj)
        {
            var ldt = AdsiHelper.GetAttributeValue<IADsLargeInteger>(scheduledTaskObj, "adm-ScheduledTaskLastStartDateTime", null);

            if (ldt == null)
            {
                return DateTime.MinValue;
            }

            if (AdsLargeInteger.IsUnspecified(ldt) ||
                AdsLargeInteger.IsNever(ldt))
            {
                return DateTime.MinValue;
            }

            return AdsiConvert.ToDateTime(ldt);
        }

        public static DateTime GetLastRunFinishDateTime(IAdmObject scheduledTaskObj)
        {
            var ldt = AdsiHelper.GetAttributeValue<IADsLargeInteger>(scheduledTaskObj, "adm-ScheduledTaskLastFinishDateTime", null);

            if (ldt == null)
            {
                return DateTime.MinValue;
            }

            if (AdsLargeInteger.IsUnspecified(ldt) || 
                AdsLargeInteger.IsNever(ldt))
            {
                return DateTime.MinValue;
            }

            return AdsiConvert.ToDateTime(ldt);
        }

        /// <summary>
        /// The abort time is saved locally before any remote step, so the request stays recorded
        /// even if the owner host cannot be reached.
        /// </summary>
        public static void Abort(IAdmObject scheduledTaskObj)
        {
            scheduledTaskObj.Put("adm-ScheduledTaskAbortDateTime", AdsiConvert.ToAdsLargeInteger(DateTime.Now));
            scheduledTaskObj.SetInfoEx(new object[] { "adm-ScheduledTaskAbortDateTime" });

            EnsureTaskAbortedOnRemoteOwner(scheduledTaskObj);
        }

        /// <summary>
        /// Reads the owner host from the pipelined form of the task. It acts only when that host is
        /// non-empty and differs, ignoring case, from this service's DNS host name. Exceptions are
        /// swallowed, so Abort never fails because of this step.
        /// </summary>
        private static void EnsureTaskAbortedOnRemoteOwner(IAdmObject scheduledTaskObj)
        {
            try
            {
                var taskPipelined = AdsiHelper.GetPipelined<IAdmObject>(scheduledTaskObj, false);
                var crossServiceSyncRoot = new CrossServiceSyncRoot(taskPipelined);
                var ownerServiceDnsHostName = crossServiceSyncRoot.OwnerServiceDnsHostName;

                if (string.IsNullOrEmpty(ownerServiceDnsHostName) == false && ownerServiceDnsHostName.Equals(BackendInfo.Instance.NtdsBasicInfo.DnsHostName, StringComparison.OrdinalIgnoreCase) == false)
                {
                    // The array order, host first and DN second, must match the unpacking in
                    // EnsureTaskAbortedOnRemoteOwnerImpl.
                    string[] args = new[]
                                        {
                            ownerServiceDnsHostName, 
                            taskPipelined.ObjectInfo.DN.ToString()
                        };
                    // The remote call runs on the thread pool, so Abort returns without waiting
                    // for the other host.
                    ThreadPool.QueueUserWorkItem(EnsureTaskAbortedOnRemoteOwnerImpl, args);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Connects directly to the owning service and opens the task there by DN, passing null
        /// credentials and 0 flags. It then calls that object's Abort. Any failure is swallowed, so
        /// a remote abort that fails leaves no trace.
        /// </summary>
        private static void EnsureTaskAbortedOnRemoteOwnerImpl(object state)
        {
            try
            {
                string[] pair = (string[])state;
                string ownerServiceDnsHostName = pair[0];
                string distinguishedName = pair[1];

                IAdmService service = new AdmNamespace().GetServiceDirectly(ownerServiceDnsHostName);

                var adsPath = new AdsPath("Adaxes", null, distinguishedName);
                var admObject = (IAdmScheduledTask)service.OpenObject(Convert.ToString(adsPath), null, null, 0);
                admObject.Abort();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Searches under basePath for objects of taskObjectType that this host owns, that have a
        /// last start time and that have no last finish time. Each match gets the current time as
        /// its finish time, and the batch is logged once. Any exception, from the search or from a
        /// write, is logged as event 1006 and not rethrown.
        /// </summary>
        public static void FixInappropriatelyStoppedTasks(AdsPath basePath, string taskObjectType)
        {
            try
            {
                DirectorySearcher searcher =
                    DirectorySearcherBuilder.Default(basePath)
                        .AddPropertiesToLoad(new[] { "objectClass", "objectGuid" })
                        .Criteria(
                            new Criteria(
                                new Dictionary<string, CompoundCriteriaItem>
                                    {
                                        {
                                            taskObjectType,
                                            new CompoundCriteriaItem
                                                {
                                                    LogicalOperator = LogicalOperator.And,
                                                    Items =
                                                        {
                                                            new SimpleCriteriaItem
                                                                {
                                                                    // This limits the repair to tasks owned by this
                                                                    // service host, so tasks run by other hosts are left
                                                                    // alone.
                                                                    Property = "adm-SyncRootOwnerDnsHostName",
                                                                    Operator = "eq",
                                                                    Values =
                                                                        {
                                                                            BackendInfo.Instance.NtdsBasicInfo.DnsHostName
                                                                        }
                                                                },
                                                            new SimpleCriteriaItem
                                                                {
                                                                    Property = "adm-ScheduledTaskLastStartDateTime",
                                                                    Operator = "empty",
                                                                    Values =
                                                                        {
                                                                            false
                                                                        }
                                                                },
                                                            new SimpleCriteriaItem
                                                                {
                                                                    Property = "adm-ScheduledTaskLastFinishDateTime",
                                                                    Operator = "empty",
                                                                    Values =
                                                                        {
                                                                            true
                                                                        }
                                                                }
                                                        }
                                                }
                                        }
                                    }))
                            .Build();

                // Every match is bound and named before any is changed, so a single log entry can
                // list them all.
                var tasks = new List<IAdmObject>();
                var taskNames = new System.Text.StringBuilder();

                foreach (AdmSearchResult aobj in searcher)
                {
                    var task = AdmObjectBinder.BindToObject(aobj, null, false);
                    tasks.Add(task);
                    // The separator is added only between names, which gives "A, B, C" with no
                    // trailing comma.
                    if (taskNames.Length > 0)
                    {
                        taskNames.Append(", ");
                    }

                    taskNames.Append(ObjectNameHelper.GetConfigObjectNameForErrorMessage(task));
                }

                // If nothing matches, the method returns without logging or writing anything.
                if (tasks.Count == 0)
                {
                    return;
                }

                Logger.Log(1004, taskNames);

                // Each task is committed on its own with SetInfo. If one write throws, the tasks
                // after it are left unchanged and the catch logs the error.
                foreach (IAdmObject iObj in tasks)
                {
                    var task = (IADs)iObj;
                    // The time is taken inside the loop, so each task gets the moment of its own
                    // update.
                    IADsLargeInteger currentTime = AdsiConvert.ToAdsLargeInteger(DateTime.Now);
                    task.Put("adm-ScheduledTaskLastFinishDateTime", currentTime);
                    task.SetInfo();
                }
            }
            catch (Exception exception)
            {
                // Only the exception is attached; the null argument means no message values are
                // passed.
                Logger.Log(1006, new LogMessageOptions { Exception = exception }, (object)null);
            }
        }
    }
}
