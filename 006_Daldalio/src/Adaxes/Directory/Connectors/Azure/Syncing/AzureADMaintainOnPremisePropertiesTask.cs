/*
 * Brings the on-premises attribute data of one Azure AD domain's objects up to date on a separate
 * thread, using the backend store's attribute syncer. It runs per listed on-premises domain, or as
 * a single full pass when no list is given. Abort cancels the token handed to the syncer;
 * cancellation ends the run quietly, other failures are logged, and the duration is traced in
 * debug builds.
 */
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using SystemLog = Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;

/// <summary>
/// Task that maintains an up-to-date state of the on-premises AD properties for Azure AD objects.
/// If not specified, updates all relevant properties (full maintain), otherwise updates for the
/// specified on-premises domains only (partial maintain).
/// </summary>
internal class AzureADMaintainOnPremisePropertiesTask : Utils.Task, IAzureADDomainSyncTask
{
    private const string taskName = "Maintain On-Premises Properties";

    private readonly AzureADObjectBackendStore store;
    private readonly string[] onPremiseDomains;
    private readonly CancellationTokenSource cts;

    public AzureADMaintainOnPremisePropertiesTask(AzureADManagedDomain azureDomain, string[] onPremiseDomains)
    {
        store = new AzureADObjectBackendStore(azureDomain);
        this.onPremiseDomains = onPremiseDomains;
        cts = new();
    }

    public AzureADManagedDomain Domain => store.ManagedDomain;
    /// <summary>
    /// A null array means full maintain; an empty array is partial and updates nothing.
    /// </summary>
    public bool IsFullMaintain => onPremiseDomains == null;

    public override TaskExecutionMode ExecutionMode => TaskExecutionMode.SeparateThread;

    public override void Execute()
    {
        Stopwatch sw = new();
        sw.Start();

        try
        {
            // Domains run in order; because the catch sits outside the loop, an exception for one
            // domain skips all later ones.
            if (onPremiseDomains != null)
            {
                foreach (string domain in onPremiseDomains)
                {
                    store.OnPremiseAttributesSyncer.EnsureAttributesUpToDate(domain, cts.Token);
                }
            }
            else
            {
                store.OnPremiseAttributesSyncer.EnsureAttributesUpToDate(cts.Token);
            }
        }
        catch (OperationCanceledException)
        { }
        catch (Exception e)
        {
            // Any exception other than cancellation is logged with the domain and task name
            // instead of propagating.
            Logger.Log(
                SystemLog.LogMessagesService.ErrorUpdateAzureADObjectCache,
                new object[]{ Domain.Name, taskName },
                new SystemLog.LogMessageOptions() { Exception = e });
        }

        // Reached after success, cancellation or a logged failure; the Conditional attribute drops
        // this call in non-DEBUG builds.
        LogTaskExecutedRecord(sw.Elapsed);
    }

    [System.Diagnostics.ConditionalAttribute("DEBUG")]
    private void LogTaskExecutedRecord(TimeSpan duration)
    {
        StringBuilder builder = new();
        builder.AppendFormat(
            CultureInfo.CurrentCulture,
            DebugStrings.TraceUpdateAzureADCacheTemplate,
            store.ManagedDomain.Name);
        builder.AppendLine();
        builder.AppendFormat(
            CultureInfo.CurrentCulture,
            DebugStrings.TraceTaskTemplate,
            taskName);
        builder.AppendLine();
        builder.AppendFormat(
            CultureInfo.CurrentCulture,
            DebugStrings.TraceDurationTemplate,
            duration);
    }

    public override void Abort()
    {
        base.Abort();
        // If the syncer observes this token, Execute ends through the OperationCanceledException
        // handler, which does nothing.
        cts.Cancel();
    }
}
