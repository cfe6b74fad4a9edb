using System;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.PostponedOperations;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

/// <summary>
/// Implements Exchange PowerShell API for Exchange On-Premises.
/// </summary>
/// <remarks>
/// All Public methods of this class are thread-safe.
/// </remarks>
internal class OnPremiseExchangeEdgePowerShellApi : ExchangeEdgePowerShellApi
{
    /// <summary>
    /// Receives the deferred send-as sync when the recipient is still waiting for replication to
    /// Exchange Online.
    /// </summary>
    private readonly IPostponedOperationQueue postponedOperationQueue;

    /// <summary>
    /// Creates an instance of the <see cref="OnPremiseExchangeEdgePowerShellApi"/> class.
    /// </summary>
    /// <param name="version">Exchange server version to use.</param>
    public OnPremiseExchangeEdgePowerShellApi(ADM_EXCHANGE_VERSION version)
        : this(
            version,
            new OnPremisePowerShellCommandExecutorFactory(version),
            new OnPremiseAdmObjectReferenceConverterFactory(
                ObjectNameType.NT4,
                ExchangeOperationCredentialProvider.Instance
            ),
            ExchangeOperationCredentialProvider.Instance,
            PostponedOperationQueue.Instance
        ) { }

    /// <summary>
    /// Creates an instance of the <see cref="OnPremiseExchangeEdgePowerShellApi"/> class for a testing purpose.
    /// </summary>
    /// <param name="version">Exchange server version to use.</param>
    /// <param name="executorFactory">An instance of the <see cref="IPowerShellCommandExecutorFactory"/> to use.</param>
    /// <param name="objectRefConverterFactory">
    /// An instance of the <see cref="IAdmObjectReferenceConverterFactory"/> to use.
    /// </param>
    /// <param name="credentialProvider">A credential provider to use.</param>
    public OnPremiseExchangeEdgePowerShellApi(
        ADM_EXCHANGE_VERSION version,
        IPowerShellCommandExecutorFactory executorFactory,
        IAdmObjectReferenceConverterFactory objectRefConverterFactory,
        IExchangeOperationCredentialProvider credentialProvider,
        IPostponedOperationQueue postponedOperationQueue
    )
        : base(version, executorFactory, objectRefConverterFactory, credentialProvider)
    {
        this.postponedOperationQueue = postponedOperationQueue;
    }

    /// <summary>
    /// Runs the regular mail parameter update first, then, for calendar parameters with send-as
    /// modification enabled, also pushes send-as to Exchange Online.
    /// </summary>
    protected override void ExecuteOperation(
        SetMailParametersOperation operation,
        IMailParametersExchangeApiAdapter apiAdapter
    )
    {
        // The on-premises update must finish before the sync so that Exchange Online receives the
        // rights just written.
        base.ExecuteOperation(operation, apiAdapter);

        if (
            operation.MailParametersType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_CALENDAR
            && operation.MailParameters.SendAsModificationEnabled
        )
        {
            // The sendAs parameter for a calendar mailbox is synced only to onprem exchange servers.
            // We need to sync it to Exchange Online too.
            EnsureSendAsSyncedToExchangeOnline(operation);
        }
    }

    /// <summary>
    /// Status None means nothing is synced to Exchange Online. WaitingForReplication defers the
    /// sync by a day. Any other status syncs now. A failed sync is logged and not rethrown, so the
    /// on-premises change already made stays in effect.
    /// </summary>
    private void EnsureSendAsSyncedToExchangeOnline(SetMailParametersOperation operation)
    {
        ExchangeOnlineRecipientSyncStatus syncStatus = SyncSendAsHelper.GetExchangeOnlineRecipientSyncStatus(
            operation.PureRecipient
        );
        if (syncStatus == ExchangeOnlineRecipientSyncStatus.NotReplicated)
            return;

        // If the mailbox is waiting for replication, postpone the synchronization.
        if (syncStatus == ExchangeOnlineRecipientSyncStatus.WaitingForReplication)
        {
            // The retry time uses local time, 24 hours after now.
            postponedOperationQueue.Enqueue(
                new SynchronizeSendAsWithExchangeOnlinePostponedOperation(),
                operation.PureRecipient,
                DateTime.Now.AddHours(24)
            );
            return;
        }

        try
        {
            SyncSendAsHelper.SynchronizeSendAsToExchangeOnline(operation.PureRecipient);
        }
        catch (Exception ex)
        {
            // The error is logged instead of thrown because the mail parameter change has already
            // succeeded on premises.
            Logger.Log(
                id: 1312,
                arg1: ObjectNameHelper.GetObjectNameForErrorMessage(operation.PureRecipient),
                options: new LogMessageOptions() { Exception = ex }
            );
        }
    }

    /// <summary>
    /// Returns false without running anything when the common checks fail, so the caller can fall
    /// back to another path.
    /// </summary>
    protected override bool TryExecuteOperation(CreateResourceMailboxOperation operation)
    {
        if (!CanExecuteOperationCommon(operation))
            return false;

        ExecuteCommandContext context = CreateExecuteCommandContext(operation);
        ExecuteOperation(operation, context);
        return true;
    }

    protected void ExecuteOperation(CreateResourceMailboxOperation operation, ExecuteCommandContext context)
    {
        // The domain controller is taken from the connector for the parent's server. The port is
        // stripped before the preferred controller is looked up. Room and Equipment are set by
        // comparing the mailbox type, so at most one of them is true.
        Commands.NewMailboxCommand cmd =
            new Exchange.PowerShellApi.Commands.NewMailboxCommand
            {
                DomainController = DirectoryConnectorProvider.Instance.GetConnector(
                    operation.ParentPath.Server
                ).GetGetPreferredDomainController(
                    NtdsDirectoryIdentifier.GetServerWithoutPort(operation.ParentPath.Server),
                    true
                ),
                AccountName = operation.Name,
                Room = operation.MailboxType == ResourceMailboxType.Room,
                Equipment = operation.MailboxType == ResourceMailboxType.Equipment,
                OrganizationalUnit = operation.ParentPath.DN,
                Database = operation.Database,
            };

        ExecutePSCommand(cmd, context);
    }
}
