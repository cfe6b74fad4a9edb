/*
 * Implements the directory object for report scheduled tasks, extending the general scheduled task
 * with a collection of scheduled report items and a self-service path through which the client
 * context's current user schedules or unschedules reports for themselves. ScheduleForCurrentUser
 * first removes that user's earlier self-scheduled copies of the same report from each report task
 * in the ReportSchedule container. It then creates a report item whose activity scope is just the
 * user, deleting anything half-created on failure. UnscheduleForCurrentUser removes either one
 * item chosen by ID or all of the user's self-scheduled items. AdmReportScheduledTaskHelper holds
 * the shared logic: reading the self-scheduling flag, building item collections, converting report
 * data to and from its attribute, building recipient searchers and resolving the current user.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.ScheduledTasks;

namespace Daldalio.Adaxes.Reports.Schedule;
////////////////////////////////////////////////////////////////////////////////

[DirectoryObjectType ("adm-ReportScheduledTask", Extending = "adm-ScheduledTaskExtendingObject")]
public class AdmReportScheduledTask : AdmScheduledTask, IAdmReportScheduledTask, IAdmReportScheduledTaskSelfService
{
    /// <summary>
    /// A single instance shared by all tasks, pairing the pipelined type with
    /// IAdmReportScheduledTask; the ObjectTypeInfo override returns it.
    /// </summary>
    private static readonly AdmObjectTypeInfo objectTypeInfo =
        new(typeof(AdmReportScheduledTaskPipelined), typeof(IAdmReportScheduledTask));


    public AdmReportScheduledTask()
    {
    }

    public AdmReportScheduledTask (AdmObjectInfo objectInfo, AdmSearchResult entry) : base (objectInfo, entry)
    {
    }


    //------------------------------------------------------------------------
    // IAdmReportScheduledTask members

    public IAdmCollection ScheduledReports
    {
        get
        {
            return AdmReportScheduledTaskHelper.GetScheduledReportsCollection (this);
        }
    }

    //------------------------------------------------------------------------

    // IAdmReportScheduledTaskSelfService members

    public bool AllowForSelfScheduling
    {
        get
        {
            // Reads adm-AllowForSelfScheduling through the helper, where one specific COM error
            // code is turned into false instead of being thrown.
            return AdmReportScheduledTaskHelper.IsAllowedForSelfScheduling (this);
        }
        set
        {
            Put ("adm-AllowForSelfScheduling", value);
        }
    }

    public IAdmScheduledReportData CreateReportData()
    {
        return new AdmScheduledReportData();
    }

    public bool IsReportScheduledForCurrentUser (IAdmReport reportArg)
    {
        // Delegates to the helper, which returns false rather than throwing when there is no
        // client context, access token or user.
        return AdmReportScheduledTaskHelper.IsReportScheduledForCurrentUser (this, reportArg);
    }

    public IAdmScheduledReportData[] GetReportsScheduledForCurrentUser()
    {
        // The helper returns null when no current user can be resolved and an empty array when the
        // user receives nothing; both become an empty array here. Items without ReportData are
        // dropped, so three items, one of them with null ReportData, give two entries. Items count
        // whether or not they were self-scheduled.
        IAdmScheduledReportItem[] scheduledReportsForCurrentUser = AdmReportScheduledTaskHelper.GetScheduledReportItemsForCurrentUser (this);
        if (scheduledReportsForCurrentUser == null || scheduledReportsForCurrentUser.Length == 0)
        {
            return Array.Empty<IAdmScheduledReportData>();
        }

        var result = new List<IAdmScheduledReportData> (scheduledReportsForCurrentUser.Length);
        foreach (IAdmScheduledReportItem scheduledReport in scheduledReportsForCurrentUser)
        {
            IAdmScheduledReportData scheduleData = scheduledReport?.ReportData;
            if (scheduleData != null)
            {
                result.Add (scheduleData);
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Requires a non-null data object, self-scheduling enabled on this task and a resolvable
    /// current user, each checked before anything is changed.
    /// </summary>
    public void ScheduleForCurrentUser (IAdmScheduledReportData scheduleDataArg)
    {
        if (scheduleDataArg == null)
        {
            throw new ArgumentNullException(nameof(scheduleDataArg));
        }

        if (!AllowForSelfScheduling)
        {
            // Raised as a DirectoryComException with an HRESULT built from Win32 code 8245;
            // UnscheduleForCurrentUser uses the same code when asked to remove an item that was
            // not self-scheduled.
            throw new DirectoryComException (ReportStrings.ErrorScheduledTaskNotAllowedForSelfService, ComHresult.FromWin32 (8245));
        }

        IAdmObject currentUser = GetCurrentUser();
        if (currentUser == null)
        {
            throw new InvalidOperationException();
        }

        // This call runs outside the try block. Earlier self-scheduled copies of the same report
        // are removed from each report task found in the ReportSchedule container before the new
        // item is created, and they are not restored if the creation below fails.
        UnscheduleAllTasksForCurrentUser (scheduleDataArg.Report);

        IAdmActivityScopeItem? activityScopeItem = null;
        IAdmScheduledReportItem? scheduledReportItem = null;

        try
        {
            var scheduledReportsColl = ScheduledReports;
            scheduledReportItem = (IAdmScheduledReportItem)scheduledReportsColl.Create();

            // Marks the caller's own data object as self-scheduled, changing the argument in
            // place, before storing it. That flag is what lets UnscheduleForCurrentUser remove the
            // item later.
            scheduleDataArg.SelfScheduled = true;
            scheduledReportItem.ReportData = scheduleDataArg;
            scheduledReportItem.SetInfo();

            IAdmCollection scopeItemsColl = scheduledReportItem.ActivityScopeItems;
            activityScopeItem = (IAdmActivityScopeItem)scopeItemsColl.Create();
            // The scope is the current user object alone, included and with base scope only, so
            // the item's activity scope covers just that one object.
            activityScopeItem.BaseObject = (IAdmTop)currentUser;
            activityScopeItem.Exclude = false;
            activityScopeItem.Inheritance = ADS_SCOPEENUM.ADS_SCOPE_BASE;
            activityScopeItem.Type = ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_CONTAINER;
            activityScopeItem.SetInfo();
            scopeItemsColl.Add (activityScopeItem);

            // The item joins the collection only after its scope item has been saved and added, so
            // a failure earlier never adds it.
            scheduledReportsColl.Add (scheduledReportItem);
        }
        catch (Exception)
        {
            // Cleanup deletes the scope item first, then the report item, each by directory path
            // via DeleteEntryIfExist. Errors during cleanup are swallowed so that the rethrow
            // reports the original exception with its stack trace.
            if (activityScopeItem != null)
            {
                try { AdsiHelper.DeleteEntryIfExist (((IAdmObject)activityScopeItem).ObjectInfo.Path); }
                catch (Exception) { /* nop */ }
            }

            if (scheduledReportItem != null)
            {
                try { AdsiHelper.DeleteEntryIfExist (((IAdmObject)scheduledReportItem).ObjectInfo.Path); }
                catch (Exception) { /* nop */ }
            }

            throw;
        }
    }

    /// <summary>
    /// Works in two modes. A non-null argument with an ID removes the one item with that ID,
    /// compared ignoring case, and that item must be self-scheduled. A null argument, or one whose
    /// ID is null or empty, removes every self-scheduled item the current user receives from this
    /// task. Returns the number removed.
    /// </summary>
    public int UnscheduleForCurrentUser (IAdmScheduledReportData? scheduleDataArg)
    {
        IAdmObject currentUser = GetCurrentUser();
        if (currentUser == null)
        {
            throw new InvalidOperationException();
        }

        IAdmScheduledReportItem[] scheduledReportItems = AdmReportScheduledTaskHelper.GetScheduledReportItemsForCurrentUser (this);
        // Returns 0 here even when an argument was given, so the not-found error below is raised
        // only if the user receives at least one item from this task.
        if (scheduledReportItems == null || scheduledReportItems.Length == 0)
        {
            return 0;
        }

        string? scheduleDataID = scheduleDataArg?.ID;
        int unscheduledCount = 0;

        foreach (IAdmScheduledReportItem scheduleItem in scheduledReportItems)
        {
            if (scheduleItem == null)
            {
                continue;
            }

            IAdmScheduledReportData? scheduleData = scheduleItem.ReportData;
            if (scheduleData == null)
            {
                continue;
            }

            // Example with items A (self-scheduled, ID x), B (not self-scheduled, ID y) and C
            // (self-scheduled, ID z): a null argument removes A and C and returns 2; ID Y matches
            // B and throws; ID q matches nothing and ends in the not-found error.
            if (!String.IsNullOrEmpty (scheduleDataID))
            {
                if (!StringComparer.OrdinalIgnoreCase.Equals (scheduleData.ID, scheduleDataID))
                {
                    continue;
                }

                if (!scheduleData.SelfScheduled)
                {
                    // the request is to unschedule a report that is not self-scheduled
                    throw new DirectoryComException (ReportStrings.ErrorCannotSelfUnscheduleNotSelfScheduledReport, ComHresult.FromWin32 (8245));
                }

                ScheduledReports.Remove (scheduleItem);
                unscheduledCount++;
                break;
            }
            else
            {
                if (scheduleData.SelfScheduled)
                {
                    ScheduledReports.Remove (scheduleItem);
                    unscheduledCount++;
                }
            }
        }

        // Covers both an ID that matched nothing and an argument with an empty ID when none of the
        // user's items is self-scheduled.
        if (scheduleDataArg != null && unscheduledCount == 0)
        {
            throw new DirectoryComException (ReportStrings.ErrorSpecifiedScheduleDataNotFound, ComHresult.FromWin32 (8240));
        }

        return unscheduledCount;
    }

    //------------------------------------------------------------------------

    protected override void UpdateTasksSchedule()
    {
        // Override hooks of AdmScheduledTask. Schedule changes are passed to the report task
        // manager client as an out-of-turn poll, and RunNowCore hands this task to the same
        // client.
        ScheduledReportTaskManagerClient.Instance.InitiateUnexpectedPoll();
    }

    protected override void RunNowCore()
    {
        ScheduledReportTaskManagerClient.Instance.RunNow (this);
    }

    public override AdmObjectTypeInfo ObjectTypeInfo => objectTypeInfo;

    protected override AdmObjectPipelined CreatePipelinedObject()
    {
        return new AdmReportScheduledTaskPipelined (this);
    }

    //------------------------------------------------------------------------

    private IAdmObject GetCurrentUser()
    {
        // Unlike the helper's GetCurrentUser, which returns null, this version throws
        // InvalidOperationException with its own message for a missing client context or token and
        // for an unresolved user, so callers here never receive null.
        if (ObjectInfo.ClientContext?.AccessToken == null)
        {
            throw new InvalidOperationException (ReportStrings.ErrorCannotGetCurrentUserNoClientContext);
        }

        IAdmObject currentUser = ObjectInfo.ClientContext.AccessToken.GetUser();
        if (currentUser == null)
        {
            throw new InvalidOperationException (ReportStrings.ErrorCannotGetCurrentUser);
        }

        return currentUser;
    }

    private void UnscheduleAllTasksForCurrentUser (IAdmReport report)
    {
        // Searches the backend's ReportSchedule container for objects of type
        // adm-ReportScheduledTask, loading only objectGuid and objectClass for the bind below.
        AdsPath reportTasksContainerPath = BackendInfo.GetContainerPath ("ReportSchedule");

        Criteria reportTaskCriteria = new Criteria().AddType("adm-ReportScheduledTask");

        foreach (var scheduleMeta in DirectorySearcherBuilder.Default (reportTasksContainerPath)
                                                             .Criteria (reportTaskCriteria)
                                                             .AddPropertiesToLoad ("objectGuid", "objectClass")
                                                             .Build())
        {
            // Each task is bound with this task's client context, so the current user is the same
            // user in every task examined.
            var currentTask = (IAdmReportScheduledTaskSelfService) AdmObjectBinder.BindToObject (scheduleMeta, this.ObjectInfo.ClientContext, false);

            IAdmScheduledReportData[] scheduledReportsForCurrentUser = currentTask.GetReportsScheduledForCurrentUser();
            if (scheduledReportsForCurrentUser == null || scheduledReportsForCurrentUser.Length == 0)
            {
                continue;
            }

            foreach (IAdmScheduledReportData scheduleData in scheduledReportsForCurrentUser)
            {
                if (scheduleData == null)
                {
                    continue;
                }

                // Non-self-scheduled entries are skipped: the user receives them without having
                // scheduled them, and UnscheduleForCurrentUser throws for such an entry when it is
                // matched by ID.
                if (!scheduleData.SelfScheduled)
                {
                    continue;
                }

                if (scheduleData.Report == null)
                {
                    continue;
                }

                // Each entry whose report AdsiHelper.IsEqualObject matches with the report being
                // scheduled is removed through that task's own UnscheduleForCurrentUser, which
                // locates it by its ID.
                if (AdsiHelper.IsEqualObject (scheduleData.Report, report))
                {
                    currentTask.UnscheduleForCurrentUser (scheduleData);
                }
            }
        }
    }
}

////////////////////////////////////////////////////////////////////////////////

internal static class AdmReportScheduledTaskHelper
{
    //------------------------------------------------------------------------
    // General
    //------------------------------------------------------------------------

    public static bool IsAllowedForSelfScheduling (IAdmObject scheduledTask)
    {
        if (scheduledTask == null)
        {
            throw new ArgumentNullException("scheduledTask");
        }

        try
        {
            // Unboxes the value of adm-AllowForSelfScheduling. A COMException with exactly the
            // code below yields false, while other COM errors, or a value that is not a bool,
            // propagate.
            return (bool) ((IADs) scheduledTask).Get ("adm-AllowForSelfScheduling");
        }
        catch (COMException exc) when (exc.ErrorCode == -2147463155)
        {
            return false;
        }
    }

    //------------------------------------------------------------------------
    // Getting stuff
    //------------------------------------------------------------------------

    public static AdmCollectionBase GetScheduledReportsCollection (IAdmObject task)
    {
        // Builds a collection over the task's adm-ScheduledReports attribute. New items default to
        // class adm-ScheduledReportInfo, and this collection is sorted, unlike the activity scope
        // collection below.
        AdmCollectionSettings settings = new AdmCollectionSettings (task, "adm-ScheduledReports")
        {
            DefaultItemObjectClass = "adm-ScheduledReportInfo",
            CanManageItems = true,
            Sorted = true,
        };

        return AdmCollectionBase.Create (settings);
    }

    //------------------------------------------------------------------------
    // Report recipients
    //------------------------------------------------------------------------

    public static AdmCollectionBase CreateReportRecipientsScope (IAdmObject obj)
    {
        AdmCollectionSettings settings = new AdmCollectionSettings (obj, "adm-ActivityScopeItems")
        {
            DefaultItemObjectClass = "adm-ActivityScopeItem",
            CanManageItems = true,
            Sorted = false
        };

        return AdmCollectionBase.Create (settings);
    }

    //------------------------------------------------------------------------
    // Scheduled report data
    //------------------------------------------------------------------------

    public static IAdmScheduledReportData GetScheduledReportData (IAdmObject obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException ("obj");
        }

        // Reads the binary attribute adm-ScheduledReportData. Returns null both when the attribute
        // is absent and when the decoded data names no report, so callers cannot tell those cases
        // apart.
        byte[] propertyValue = AdsiHelper.GetAttributeValue<byte[]> (obj, "adm-ScheduledReportData", null, false);
        if (propertyValue == null)
        {
            return null;
        }

        var scheduleData = new AdmScheduledReportData();
        scheduleData.InitFromPropertyValue (obj.ObjectInfo.ClientContext, obj.Pipelined, propertyValue);

        if (scheduleData.Report == null)
        {
            // Report may be deleted.
            return null;
        }

        return scheduleData;
    }

    public static void SetScheduledReportData (IAdmObject obj, IAdmScheduledReportData data)
    {
        if (obj == null)
        {
            throw new ArgumentNullException ("obj");
        }

        // A null result from ConvertToPropertyValue clears the attribute instead of writing a
        // value. In ADSI, Put and PutEx only change the property cache, so nothing is stored until
        // SetInfo is called on the object.
        byte[] propertyValue = AdmScheduledReportData.ConvertToPropertyValue (data, true);

        if (propertyValue == null)
        {
            ((IADs) obj).PutEx (ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-ScheduledReportData", null);
        }
        else
        {
            ((IADs) obj).Put ("adm-ScheduledReportData", propertyValue);
        }
    }

    //------------------------------------------------------------------------
    // Activity scope
    //------------------------------------------------------------------------

    public static DirectorySearcher CreateActivityScopeSearcher (IAdmObject reportItem)
    {
        if (reportItem == null)
        {
            throw new ArgumentNullException ("reportItem");
        }

        // Walks up the DN from the item's parent, binding each ancestor on the backend server with
        // no client context, until it finds one whose class equals adm-ReportScheduledTask
        // ignoring case; an item two levels below its task therefore costs two binds. Reaching the
        // top without a match throws a COM exception built from Win32 code 8245.
        DN? scheduledTaskDN = AdsiHelper.GetObjectParent (reportItem.ObjectInfo.DN);
        while (scheduledTaskDN != null)
        {
            IAdmObject controlTask = AdmObjectBinder.BindToObject (
                new AdsPath (BackendInfo.Instance.Server, scheduledTaskDN.ToString()), null, false);

            if (StringComparer.OrdinalIgnoreCase.Equals (((IADs) controlTask).Class, "adm-ReportScheduledTask"))
            {
                return CreateActivityScopeSearcher (reportItem, controlTask);
            }

            scheduledTaskDN = AdsiHelper.GetObjectParent (scheduledTaskDN);
        }

        throw new ComExceptionBuilder (ComHresult.FromWin32 (8245)).CreateException();
    }

    public static DirectorySearcher CreateActivityScopeSearcher (IAdmObject reportItem, IAdmObject scheduledTask)
    {
        // Get the ActivityScope search parameters
        SearchParameters parameters = FindAffectedObjectsHelper.GetFindAffectedObjectsSearchParameters (reportItem, scheduledTask, false);

        // Optimization: use page since no back-links are resolved for scheduled reports
        parameters.PageSize = 500;

        // Specify the persons due to we send reports to users only
        parameters.SearchResultSourceFactory.ExtraCriteria = new Criteria().AddType("user");

        // We need objectClass to check for virtual containers
        parameters.PropertiesToLoad.Add ("objectClass");

        // The objectGuid is required for the ActivityScope entries
        parameters.PropertiesToLoad.Add ("objectGuid");

        // The objectSid is required if using unmanaged accounts
        if (!UnmanagedAccountsCache.Instance.IsEmpty())
        {
            parameters.PropertiesToLoad.Add ("objectSid");
        }

        // The searcher runs with the report item's client context and pipelined flag, not the
        // task's.
        return DirectorySearcherBuilder.WithParameters (parameters, reportItem.ObjectInfo.ClientContext, reportItem.Pipelined).Build();
    }

    public static bool IsReportScheduledForCurrentUser(IAdmObject scheduledTask, IAdmReport report)
    {
        if (scheduledTask == null)
        {
            throw new ArgumentNullException(nameof(scheduledTask));
        }

        // A missing context, token or user yields false rather than an exception; the task must
        // also implement IAdmReportScheduledTask, or the cast below throws InvalidCastException.
        IAdmTop? currentUser = GetCurrentUser(scheduledTask.ObjectInfo.ClientContext);
        if (currentUser == null)
        {
            return false;
        }

        return IsReportScheduledForUser((IAdmReportScheduledTask)scheduledTask, report, currentUser);
    }

    public static bool IsReportScheduledForUser (IAdmReportScheduledTask task, IAdmReport report, IAdmTop user)
    {
        if (task == null)
        {
            throw new ArgumentNullException ("task");
        }

        if (report == null)
        {
            throw new ArgumentNullException ("report");
        }

        if (user == null)
        {
            throw new ArgumentNullException ("user");
        }

        // Items with no resolvable report are skipped. An item for the same report that does not
        // list the user as a recipient does not end the search; the first item that does returns
        // true.
        foreach (IAdmScheduledReportItem scheduleItem in task.ScheduledReports)
        {
            IAdmReport itemReport = scheduleItem?.ReportData?.Report;
            if (itemReport == null)
            {
                continue;
            }

            if (!AdsiHelper.IsEqualObject (itemReport, report))
            {
                continue;
            }

            if (scheduleItem.IsRecipient (user))
            {
                return true;
            }
        }

        return false;
    }

    public static IAdmScheduledReportItem[] GetScheduledReportItemsForCurrentUser(IAdmObject scheduledTask)
    {
        if (scheduledTask == null)
        {
            throw new ArgumentNullException (nameof(scheduledTask));
        }

        // Returns null when no user can be resolved and an empty array when the user receives
        // nothing, which is why callers in this file check both. Items are chosen by recipient
        // alone, whatever their report and whether or not they were self-scheduled.
        IAdmTop? currentUser = GetCurrentUser (scheduledTask.ObjectInfo.ClientContext);
        if (currentUser == null)
        {
            return null;
        }

        var result = new List<IAdmScheduledReportItem>();

        foreach (IAdmScheduledReportItem scheduleItem in ((IAdmReportScheduledTask)scheduledTask).ScheduledReports)
        {
            IAdmReport itemReport = scheduleItem?.ReportData?.Report;
            if (itemReport == null)
            {
                continue;
            }

            if (scheduleItem.IsRecipient (currentUser))
            {
                result.Add (scheduleItem);
            }
        }

        return result.ToArray();
    }

    private static IAdmTop? GetCurrentUser(ClientContext? clientContext)
    {
        // Returns null at the first missing link: no context, no access token, or GetUser itself
        // returning null.
        if (clientContext == null)
        {
            return null;
        }

        if (clientContext.AccessToken == null)
        {
            return null;
        }

        return clientContext.AccessToken.GetUser();
    }
}
