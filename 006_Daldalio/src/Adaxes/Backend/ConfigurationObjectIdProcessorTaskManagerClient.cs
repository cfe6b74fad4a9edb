using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Backend;

internal class ConfigurationObjectIdProcessorTaskManagerClient : TaskManagerClient
{
    private readonly Directory.Connectors.IDirectoryServerInfo backendServerInfo;
    private readonly bool periodical;
    /// <summary>
    /// Stays zero until the first poll completes, which makes the first custom command task
    /// unfiltered.
    /// </summary>
    private long lastHighestCommittedUsn; // Highest committed USN value as of the last service polling. Used to update detached objects.
    private readonly TimeSpan periodicalInterval = TimeSpan.FromHours(1);
    /// <summary>
    /// Guards lastHighestCommittedUsn, which is read at the start of a poll and written at its end.
    /// </summary>
    private readonly object syncRoot = new object();

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationObjectIdProcessorTaskManagerClient"/> class.
    /// </summary>
    public ConfigurationObjectIdProcessorTaskManagerClient(bool periodical = false)
    {
        // The server info is resolved once here and reused on every poll to read the highest
        // committed USN.
        backendServerInfo = ServerInfoFactory.GetServerInfo(BackendInfo.Instance.Server);
        this.periodical = periodical;
    }

    /// <summary>
    /// Polling scheduler settings - first polling datetime.
    /// </summary>
    public override DateTime FirstPollDateTime => CurrentDateTime.Instance.GetNow();

    /// <summary>
    /// Returns a list of service tasks for today.
    /// </summary>
    /// <param name="nextPollTimeSpan">Time to wait until the next poll.</param>
    public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
    {
        // Update TaskManager properties
        nextPollTimeSpan = periodical ? periodicalInterval : Timeout.InfiniteTimeSpan;

        // The USN is copied under the lock so every custom command task in this poll uses one
        // consistent watermark, even if another poll stores a new value concurrently.
        long usn;
        lock (syncRoot)
            usn = lastHighestCommittedUsn;

        // Custom commands are the only area filtered by change counter; every other area selects
        // objects whose adm-ObjectID is empty.
        var newTasks = new List<ITask>() // List size should be updated if new service tasks are added.
        {
            CreateTaskForAccessControl(),
            CreateTaskForBusinessRules(),
            CreateTaskForBusinessUnits(),
            CreateTaskForCustomCommands(usn),
            CreateTaskForPasswordSelfService(),
            CreateTaskForScheduledTasks(),
            CreateTaskForWebUiSettings(),
            CreateTaskForApprovalRequests(),
            CreateTaskForCloudServices(),
            CreateTaskForManagedDomains(),
            CreateTaskForPropertyPatterns(),
            CreateTaskForReports(),
            CreateTaskForServiceLog(),
            CreateTaskForSmsSettings(),
        };

        // The watermark is read after the tasks above were built, so the next poll filters custom
        // commands changed after this moment; a change committed between the task's search and
        // this read can be skipped on the next poll.
        usn = backendServerInfo.RootDse.FetchHighestCommittedUsn();

        lock (syncRoot)
            lastHighestCommittedUsn = usn;

        return newTasks;
    }

    /// <summary>
    /// Called when the task stops, no regard to the reason.
    /// </summary>
    /// <param name="task">The executed task.</param>
    public override void NotifyTaskIsExecuted(ITask task) { }

    /// <summary>
    /// Creates a task for processing the AccessControl container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForAccessControl()
    {
        var path = BackendInfo.GetContainerPath("AccessControl");
        var criteria = new Criteria()
            .AddType("adm-BuiltinObjectContainer", GetEmptyObjectIdCriteria())
            .AddType("container", GetEmptyObjectIdCriteria())
            .AddType("adm-Role", GetEmptyObjectIdCriteria());
        return new(path, criteria, false);
    }

    /// <summary>
    /// Creates a task for processing the BusinessRules container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForBusinessRules()
    {
        var path = BackendInfo.GetContainerPath("BusinessRules");
        var criteria = new Criteria()
            .AddType("adm-BuiltinObjectContainer", GetEmptyObjectIdCriteria())
            .AddType("container", GetEmptyObjectIdCriteria())
            .AddType("adm-BusinessRule", GetEmptyObjectIdCriteria());
        return new(path, criteria, false);
    }

    /// <summary>
    /// Creates a task for processing the BusinessUnits container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForBusinessUnits()
    {
        var path = BackendInfo.GetContainerPath("BusinessUnits");
        var criteria = new Criteria()
            .AddType("adm-BuiltinObjectContainer", GetEmptyObjectIdCriteria())
            .AddType("container", GetEmptyObjectIdCriteria())
            .AddType("adm-BusinessUnit", GetEmptyObjectIdCriteria());
        return new(path, criteria, false);
    }

    /// <summary>
    /// Creates a task for processing the CustomCommands container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForCustomCommands(long highestUsn)
    {
        var path = BackendInfo.GetContainerPath("CustomCommands");
        var criteria = new Criteria()
            .AddType("adm-BuiltinObjectContainer", GetEmptyObjectIdCriteria())
            .AddType("container", GetEmptyObjectIdCriteria())
            .AddType("adm-CustomCommand", GetHighestCommittedUsnCriteria(highestUsn));
        return new(path, criteria, false);
    }

    /// <summary>
    /// Creates a task for processing the PasswordSelfService container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForPasswordSelfService()
    {
        var path = BackendInfo.GetContainerPath("PasswordSelfService");
        var criteria = new Criteria()
            .AddType("adm-PasswordSelfServicePolicyContainer", GetEmptyObjectIdCriteria())
            .AddType("adm-PasswordSelfServicePolicy", GetEmptyObjectIdCriteria());
        // The third argument is true for this area and false for the areas above, so the two
        // groups are handled differently by the task.
        return new(path, criteria, true);
    }

    /// <summary>
    /// Creates a task for processing the ScheduledTasks container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForScheduledTasks()
    {
        var path = BackendInfo.GetContainerPath("ScheduledTasks");
        var criteria = new Criteria()
            .AddType("adm-BuiltinObjectContainer", GetEmptyObjectIdCriteria())
            .AddType("container", GetEmptyObjectIdCriteria())
            .AddType("adm-ScheduledTask", GetEmptyObjectIdCriteria());
        return new(path, criteria, false);
    }

    /// <summary>
    /// Creates a task for processing the WebUISetting container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForWebUiSettings()
    {
        var path = BackendInfo.GetContainerPath("WebUISetting");
        var criteria = new Criteria()
            .AddType("adm-WebUITypeConfiguration", GetEmptyObjectIdCriteria());
        return new(path, criteria, false);
    }

    /// <summary>
    /// Creates a task for processing the ApprovalRequests container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForApprovalRequests()
    {
        // Built with only a container path, with no criteria or flag, unlike the areas above.
        return new(BackendInfo.GetContainerPath("ApprovalRequests"));
    }

    /// <summary>
    /// Creates a task for processing the CloudServices container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForCloudServices()
    {
        var path = BackendInfo.GetContainerPath("CloudServices");
        var criteria = new Criteria()
            .AddType("adm-O365Container", GetEmptyObjectIdCriteria());
        return new(path, criteria, true);
    }

    /// <summary>
    /// Creates a task for processing the ManagedDomains container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForManagedDomains()
    {
        var path = BackendInfo.GetContainerPath("ManagedDomains");
        var criteria = new Criteria()
            .AddType("adm-ManagedDomain", GetEmptyObjectIdCriteria());
        return new(path, criteria, true);
    }

    /// <summary>
    /// Creates a task for processing the PropertyPatterns container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForPropertyPatterns()
    {
        var path = BackendInfo.GetContainerPath("PropertyPatterns");
        var criteria = new Criteria()
            .AddType("adm-BuiltinObjectContainer", GetEmptyObjectIdCriteria())
            .AddType("container", GetEmptyObjectIdCriteria())
            .AddType("adm-PropertyPattern", GetEmptyObjectIdCriteria());
        return new(path, criteria, true);
    }

    /// <summary>
    /// Creates a task for processing the Reports container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForReports()
    {
        var path = BackendInfo.GetContainerPath("Reports");
        var criteria = new Criteria()
            .AddType("adm-BuiltinObjectContainer", GetEmptyObjectIdCriteria())
            .AddType("container", GetEmptyObjectIdCriteria())
            .AddType("adm-Report", GetEmptyObjectIdCriteria())
            .AddType("adm-ReportOverview", GetEmptyObjectIdCriteria())
            .AddType("adm-ReportCategory", GetEmptyObjectIdCriteria())
            .AddType("adm-ReportCategoryContainer", GetEmptyObjectIdCriteria());
        return new(path, criteria, true);
    }

    /// <summary>
    /// Creates a task for processing the ServiceLog container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForServiceLog()
    {
        // Like ApprovalRequests, this area passes only its container path.
        return new(BackendInfo.GetContainerPath("ServiceLog"));
    }

    /// <summary>
    /// Creates a task for processing the SmsSettings container.
    /// </summary>
    private ConfigurationObjectIdProcessorTask CreateTaskForSmsSettings()
    {
        // Like ApprovalRequests and ServiceLog, this area passes only its container path.
        return new(BackendInfo.GetContainerPath("SmsSettings"));
    }

    /// <summary>
    /// Gets a search filter for empty adm-ObjectID.
    /// </summary>
    private CompoundCriteriaItem GetEmptyObjectIdCriteria()
    {
        // A new item is built on each call, so no criteria object is shared between the types of
        // one task.
        return new CompoundCriteriaItem()
        {
            Items =
            {
                new SimpleCriteriaItem()
                {
                    // Selects objects with no adm-ObjectID value, so objects that already have one
                    // are not selected again.
                    Property = "adm-ObjectID",
                    Operator = "empty",
                    Values = { true }
                },
            },
        };
    }

    /// <summary>
    /// Gets a search filter for setting adm-ObjectID for configuration objects that are new or have USN greater than a highest committed.
    /// </summary>
    private CompoundCriteriaItem GetHighestCommittedUsnCriteria(long highestUsn)
    {
        // An empty compound item is returned when no USN is known; callers rely on it still being
        // a valid criterion for AddType.
        var criterion = new CompoundCriteriaItem();
        // On the first poll the watermark is still zero, so no uSNChanged condition is added and
        // every custom command matches, not only those missing adm-ObjectID.
        if (highestUsn > 0)
        {
            var compoundItem = new SimpleCriteriaItem()
            {
                Property = "uSNChanged",
                Operator = "gt",
                Values = { highestUsn }
            };
            // Matches only objects changed after the previous poll, e.g. a stored watermark of
            // 5000 selects custom commands with uSNChanged of 5001 or more.
            criterion.Add(compoundItem);
        }
        return criterion;
    }
}
