/*
 * Schedules the delete task: a full run over all on-premises domains once per interval, plus
 * earlier runs limited to on-premises domains where an object deletion was reported. At most one
 * task is handed out at a time: isRunning is set when a task is returned and cleared in
 * NotifyTaskIsExecuted, which requests an immediate poll if work piled up meanwhile. All shared
 * state is read and written under syncRoot.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Adsi.Utils;

using Configuration;

using Daldalio.Adaxes.Utils;

public class DeletePreCreatedAzureADSyncedObjectTaskClient : TaskManagerClient
{
    /// <remarks>
    /// Deletion Pre-Created Azure AD objects that are hanged in delete process
    /// when they are about to delete but there weren't moved to the deleted objects yet.
    /// </remarks>
    private static readonly TimeSpan defaultRunInterval = TimeSpan.FromHours(1);
    /// <summary>
    /// Lazily created and thread-safe; constructing it subscribes to deletion events, so domains
    /// are only queued after Instance is first read.
    /// </summary>
    private static readonly Lazy<DeletePreCreatedAzureADSyncedObjectTaskClient> instance =
        new(
            () => new DeletePreCreatedAzureADSyncedObjectTaskClient(defaultRunInterval),
            LazyThreadSafetyMode.ExecutionAndPublication);

    private readonly TimeSpan runInterval;

    private readonly object syncRoot = new();
    private bool isRunning;
    private DateTime nextFullRunTime;
    private HashSet<string> outOfTurnRunDomains = new(StringComparer.OrdinalIgnoreCase);

    private DeletePreCreatedAzureADSyncedObjectTaskClient(TimeSpan runInterval)
    {
        this.runInterval = runInterval;

        // The first full run comes one interval after construction, measured in local time.
        this.nextFullRunTime = DateTime.Now.Add(this.runInterval);

        Daldalio.Adaxes.Utils.EventBus.EventBus.Instance.Subscribe<ObjectDeletedEvent>(this.OnObjectDeleted);
    }

    public override DateTime FirstPollDateTime
    {
        get
        {
            lock (syncRoot)
            {
                return this.nextFullRunTime;
            }
        }
    }

    public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
    {
        nextPollTimeSpan = this.runInterval;

        DeletePreCreatedAzureADSyncedObjectTask? dptask = null;

        lock (syncRoot)
        {
            // While a task runs no new task is given, and queued domains wait for the next poll.
            if (isRunning)
            {
                return Array.Empty<ITask>();
            }

            var now = DateTime.Now;

            // Check if it is about time for full run.
            if (this.nextFullRunTime <= now)
            {
                // A full run covers every on-premises domain, so the queued domains are dropped.
                dptask = new(null);

                this.nextFullRunTime = now.Add(this.runInterval);
                outOfTurnRunDomains.Clear();
                isRunning = true;
            }
            else
            {
                // For example, if the full run is due in 40 minutes, the next poll is asked for in
                // 40 minutes.
                nextPollTimeSpan = this.nextFullRunTime.Subtract(now);

                if (outOfTurnRunDomains.Count == 0)
                {
                    return Array.Empty<ITask>();
                }

                dptask = new(outOfTurnRunDomains.ToArray());

                outOfTurnRunDomains.Clear();
                isRunning = true;
            }
        }

        return new ITask[] { dptask };
    }

    public override void NotifyTaskIsExecuted(ITask task)
    {
        bool unexpectedPoll;
        lock (syncRoot)
        {
            isRunning = false;
            // A full run that is now due, or domains queued during the run, trigger an immediate
            // poll.
            unexpectedPoll = this.nextFullRunTime <= DateTime.Now || outOfTurnRunDomains.Count != 0;
        }

        if (unexpectedPoll)
        {
            OnUnexpectedPollRequired(new(TimeSpan.Zero));
        }
    }

    public static DeletePreCreatedAzureADSyncedObjectTaskClient Instance => instance.Value;

    private void OnObjectDeleted(ObjectDeletedEvent e)
    {
        ManagedDomain? managedDomain = ManagedDomainServices.GetManagedDomainFor(e.ObjectInfo.Path);
        // Only deletions in on-premises domains can leave pre-created Azure objects behind.
        if (managedDomain is null || managedDomain.DirectoryType != DirectoryType.OnPremise)
        {
            return;
        }

        bool notifyUnexpectedPoll;
        lock (syncRoot)
        {
            // Add returns false for an already queued domain, so repeated deletions in one domain
            // request only one poll.
            notifyUnexpectedPoll = outOfTurnRunDomains.Add(managedDomain.Name);
        }

        if (notifyUnexpectedPoll)
        {
            this.OnUnexpectedPollRequired(new(TimeSpan.Zero));
        }
    }
}
