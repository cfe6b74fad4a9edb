/*
 * Runs Exchange operations through a remote PowerShell session. Each operation is turned into a
 * cmdlet command object, run through ExecutePSCommand, and the returned property sets are copied
 * into ADSI-style result objects on the operation. Most entry points follow one pattern: a
 * TryExecuteOperation override checks CanExecuteOperationCommon, builds an ExecuteCommandContext
 * and hands off to a private ExecuteOperation. Every command passes through the ExecutePSCommand
 * override, which turns a missing cmdlet into a PowerlessExchangeApiException naming the account
 * in use. ExchangeVersion gates some operations and parameters. Meeting cancellation over long
 * ranges continues on a thread-pool task that reuses the same command and context.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;

using System.Management.Automation;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.PowerShell;

using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Directory.Connectors;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    /// <summary>
    /// <para>
    ///   Exposes interaction with Exchange using remote <see cref="IPowerShellCommandExecutor"/>.
    /// </para>
    /// </summary>
    internal abstract class RemotePowerShellApi : PowerShellExchangeApi
    {
        /// <summary>
        /// Supplies the raw mobile device statistics for the operation's mailbox, and derived
        /// classes decide how to fetch them. ExecuteOperation for GetExchangeMobileDevicesOperation
        /// enumerates the result with foreach, so this must return a collection, possibly empty,
        /// and never null.
        /// </summary>
        protected abstract ReadOnlyCollection<MobileDeviceStatisticsPropertySet> GetMailboxMobileDevices(
            GetExchangeMobileDevicesOperation operation, 
            ExecuteCommandContext context);

        /// <summary>
        /// Passes all three dependencies straight to PowerShellExchangeApi. This class declares no
        /// fields of its own, so derived classes only add behaviour on top of the shared base
        /// state.
        /// </summary>
        protected RemotePowerShellApi(
            IPowerShellCommandExecutorFactory executorFactory, 
            IAdmObjectReferenceConverterFactory objectRefConverterFactory,
            IExchangeOperationCredentialProvider credentialProvider
        ) : base(
            executorFactory,
            objectRefConverterFactory,
            credentialProvider
        ) { }

        /// <summary>
        /// Every command in this class goes through this override, including the follow-up calls
        /// made by CancelMeetingsTask. A missing cmdlet can show up in two ways: as a local
        /// CommandNotFoundException, or as a RemoteException whose serialized inner exception has
        /// that type. Both cases go to CreateNotAllowedException. Any other RemoteException is
        /// rethrown unchanged, so callers such as ExecuteNewMoveMailboxRequestCommand and
        /// GetMoveRequestInfo can still inspect its serialized type.
        /// </summary>
        protected override void ExecutePSCommand(IPowerShellCommand command, ExecuteCommandContext context)
        {
            try
            {
                base.ExecutePSCommand(command, context);
            }
            catch (RemoteException e)
            {
                // SerializedRemoteException may be null, so it is tested first. The type test goes
                // through PowerShellHelper rather than the is operator because the remote
                // exception arrives as a serialized object.
                if (e.SerializedRemoteException != null && PowerShellHelper.IsInstanceOfType(e.SerializedRemoteException, typeof(CommandNotFoundException)))
                {
                    throw CreateNotAllowedException(command, context);
                }

                // A bare throw keeps the original stack trace for callers further up.
                throw;
            }
            catch (CommandNotFoundException)
            {
                throw CreateNotAllowedException(command, context);
            }
        }

        /// <summary>
        /// Supplies the account name shown in "not allowed" messages. By default it is the user
        /// name extracted from the context's credential, and derived classes can override it.
        /// </summary>
        protected virtual string GetServicePrincipalDisplayName(ExecuteCommandContext context)
        {
            return NetworkCredentialHelper.ExtractUserName(context.Credential);
        }

        /// <summary>
        /// Builds the message for a cmdlet the session cannot run. The export-request template
        /// takes only the account name, while the general template also takes the cmdlet's Name.
        /// </summary>
        private PowerlessExchangeApiException CreateNotAllowedException(IPowerShellCommand command, ExecuteCommandContext context)
        {
            string servicePrincipalName = GetServicePrincipalDisplayName(context);
            string errorMsg;
            // All three export request commands share one message, so a missing export cmdlet is
            // reported the same way whichever of create, status or delete hit it.
            if (command is NewMailboxExportRequestCommand || command is GetMailboxExportRequestStatisticsCommand || command is RemoveMailboxExportRequestCommand)
            {
                errorMsg = string.Format(
                    CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorUserNotAllowedExecuteExportPSCmdletTemplate,
                    servicePrincipalName
                );
            }
            else
            {
                errorMsg = string.Format(
                    CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorUserNotAllowedExecutePSCmdletTemplate,
                    servicePrincipalName,
                    command.Name
                );
            }

            throw new PowerlessExchangeApiException(errorMsg);
        }

        #region MailboxMoveRequest

        /// <summary>
        /// Copies the statistics shared by move and export requests. Nullable timestamps,
        /// durations, sizes and counts are copied only when present, so the target keeps its own
        /// value otherwise. Durations are cast to whole seconds, which truncates: 2 minutes 5.9
        /// seconds becomes 125. Byte quantities become AdmByteQuantifiedSize from their Bytes
        /// value, and item counts become AdsLargeInteger.
        /// </summary>
        private static void FillCommonRequestInfo(RequestStatisticsPropertySet source, IExchangeMailboxRequestInfo target)
        {
            target.SourceVersion = source.SourceVersion;
            target.SourceDatabase = source.SourceDatabase;
            target.SourceServer = source.SourceServer;

            target.BadItemsEncountered = source.BadItemsEncountered;
            target.LargeItemsEncountered = source.LargeItemsEncountered;

            // A null timestamp leaves the target property as it was instead of writing a default
            // date.
            if (source.QueuedTimestamp != null)
            {
                target.QueuedTimestamp = source.QueuedTimestamp.Value;
            }
            if (source.StartTimestamp != null)
            {
                target.StartTimestamp = source.StartTimestamp.Value;
            }
            if (source.LastUpdateTimestamp != null)
            {
                target.LastUpdateTimestamp = source.LastUpdateTimestamp.Value;
            }
            if (source.CompletionTimestamp != null)
            {
                target.CompletionTimestamp = source.CompletionTimestamp.Value;
            }
            if (source.SuspendedTimestamp != null)
            {
                target.SuspendedTimestamp = source.SuspendedTimestamp.Value;
            }

            if (source.OverallDuration != null)
            {
                target.OverallDurationSec = (int)source.OverallDuration.Value.TotalSeconds;
            }
            if (source.TotalSuspendedDuration != null)
            {
                target.TotalSuspendedDurationSec = (int)source.TotalSuspendedDuration.Value.TotalSeconds;
            }
            if (source.TotalQueuedDuration != null)
            {
                target.TotalQueuedDurationSec = (int)source.TotalQueuedDuration.Value.TotalSeconds;
            }
            if (source.TotalInProgressDuration != null)
            {
                target.TotalInProgressDurationSec = (int)source.TotalInProgressDuration.Value.TotalSeconds;
            }

            if (source.BytesTransferred != null)
            {
                // Only the byte count crosses over, cast to long, wrapped in the ADSI size type
                // the result interface expects.
                IAdmByteQuantifiedSize adsiSize = new AdmByteQuantifiedSize((long)source.BytesTransferred.Value.Bytes);
                target.BytesTransferred = adsiSize;
            }
            if (source.BytesTransferredPerMinute != null)
            {
                IAdmByteQuantifiedSize adsiSize = new AdmByteQuantifiedSize((long)source.BytesTransferredPerMinute.Value.Bytes);
                target.BytesTransferredPerMinute = adsiSize;
            }

            if (source.ItemsTransferred != null)
            {
                // The item count is wrapped in AdsLargeInteger for the ADSI-facing result.
                IADsLargeInteger adsiItemsCount = new AdsLargeInteger(source.ItemsTransferred.Value);
                target.ItemsTransferred = adsiItemsCount;
            }
            target.PercentComplete = source.PercentComplete;
            // Message becomes FailureMessage only for Failed requests. For suspended move
            // requests, ExecuteOperation copies the same Message into SuspendComment instead.
            if (source.Status == RequestStatus.Failed)
            {
                target.FailureMessage = source.Message;
            }

            target.MRSServerName = source.MrsServerName;
            // Report is whatever the statistics command returned. The callers set IncludeReport
            // from their own operation or, for the move retry, to false.
            target.DetailedLog = source.Report;
        }

        /// <summary>
        /// Builds the New-MoveRequest command and runs it through
        /// ExecuteNewMoveMailboxRequestCommand, which handles an existing request and the Exchange
        /// 2010 binding error.
        /// </summary>
        protected override void ExecuteOperation(CreateLocalMoveMailboxRequestOperation operation, ExecuteCommandContext context)
        {
            NewMoveRequestCommand newMoveRequestCommand = CreateNewMoveRequestPSCommand(operation);
            ExecuteNewMoveMailboxRequestCommand(newMoveRequestCommand, operation.PureRecipient, context);
        }

        /// <summary>
        /// Identity parameters come from AddCommonIdentityPSCommandParameters. Without a primary
        /// target database, only the archive is moved (ArchiveOnly). Without an archive target,
        /// PrimaryOnly is set, but only when the mailbox database's server is Exchange 2010 or
        /// later. The method is virtual so derived classes can supply a differently filled command.
        /// </summary>
        protected virtual NewMoveRequestCommand CreateNewMoveRequestPSCommand(CreateLocalMoveMailboxRequestOperation operation)
        {
            NewMoveRequestCommand cmd = new NewMoveRequestCommand();

            AddCommonIdentityPSCommandParameters(cmd, operation.PureRecipient);

            if (operation.PrimaryMailboxTargetDatabase != null)
            {
                // The target database is passed by its distinguished name string.
                cmd.TargetDatabase = operation.PrimaryMailboxTargetDatabase.DN.ToString();
            }
            else
            {
                cmd.ArchiveOnly = true;
            }

            if (operation.ArchiveMailboxTargetDatabase != null)
            {
                cmd.ArchiveTargetDatabase = operation.ArchiveMailboxTargetDatabase.DN.ToString();
            }
            else if (operation.MailboxDatabase.Server.Version >= ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
            {
                // This version check uses the server of operation.MailboxDatabase, not the
                // ExchangeVersion of this API object.
                cmd.PrimaryOnly = true;
            }

            // BadItemLimit == 0 by default, in such case we don't set the "BadItemLimit" command parameter
            if (operation.BadItemLimit != 0)
            {
                cmd.BadItemLimit = operation.BadItemLimit;
            }

            return cmd;
        }

        /// <summary>
        /// Runs New-MoveRequest and handles two remote failures. On Exchange 2010, a
        /// ParameterBindingException becomes a NotSupportedException carrying the SP1 message. If a
        /// request already exists for the target, its status is read: while the request is still
        /// active, the original error is rethrown. Once it is Completed, CompletedWithWarning or
        /// Failed, the old request is removed and the same command is run once more. Errors from
        /// that second run propagate without further handling.
        /// </summary>
        protected void ExecuteNewMoveMailboxRequestCommand(NewMoveRequestCommand newMoveRequestCommand, IAdmObject targetObject, ExecuteCommandContext context)
        {
            try
            {
                ExecutePSCommand(newMoveRequestCommand, context);
            }
            catch (RemoteException e)
            {
                // This check comes first, so on Exchange 2010 a parameter binding error never
                // reaches the already-exists branch.
                if (e.SerializedRemoteException != null && PowerShellHelper.IsInstanceOfType(e.SerializedRemoteException, "System.Management.Automation.ParameterBindingException") && ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
                {
                    throw new NotSupportedException(AdsiStrings.ErrorMoveMailboxIsSupportedForExchange2010SP1);
                }
                else if (e.SerializedRemoteException == null || !PowerShellHelper.IsInstanceOfType(e.SerializedRemoteException, "Microsoft.Exchange.Configuration.Tasks.ManagementObjectAlreadyExistsException"))
                {
                    // Any failure other than ManagementObjectAlreadyExistsException is rethrown as
                    // is, including a RemoteException with no serialized details.
                    throw;
                }
                else
                {
                    // We even will not await to Status = 'CompletedWithWarning',
                    // because we can move user away and request will stay in such task until it is removed
                    if (!IsRequestCompleted(GetMoveRequestInfo(targetObject, false, context).Status))
                    {
                        // mailbox is being moved
                        throw;
                    }
                    else
                    {
                        // The old request must be removed before the retry, or New-MoveRequest
                        // would fail again with the same already-exists error. The status lookup
                        // just above passes includeReport false because only Status is read.
                        RemoveMoveMailboxRequest(targetObject, context);
                        ExecutePSCommand(newMoveRequestCommand, context);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the move request statistics and derives two flags from Status. None gives neither
        /// flag. A finished or failed request counts as canceled. CompletionInProgress allows
        /// nothing. Every other status allows further actions such as move or resume. After that,
        /// target, archive, remote-host, size and count details are copied onto the result.
        /// </summary>
        protected override void ExecuteOperation(GetMoveMailboxRequestInfoOperation operation, ExecuteCommandContext context)
        {
            MoveRequestStatisticsPropertySet psResult = GetMoveRequestInfo(operation.PureRecipient, operation.IncludeReport, context);

            bool moveAllowed; // can be "move", "resume", etc.
            bool canceled;

            if (psResult.Status == RequestStatus.None)
            {
                moveAllowed = false;
                canceled = false;
            }
            else if (IsRequestCompleted(psResult.Status))
            {
                moveAllowed = false;
                // Failed is included in IsRequestCompleted, so a failed request is reported as
                // canceled and not as movable.
                canceled = true;
            }
            else if (psResult.Status == RequestStatus.CompletionInProgress)
            {
                moveAllowed = false;
                canceled = false;
            }
            else
            {
                moveAllowed = true;
                canceled = false;
            }

            operation.Result = new AdmMoveExchangeMailboxRequestInfo(moveAllowed, canceled);

            // An enum cast maps by numeric value, so ADM_MOVEMAILBOXREQUESTSTATUS_ENUM must keep
            // the same numbering as RequestStatus.
            operation.Result.Status = (ADM_MOVEMAILBOXREQUESTSTATUS_ENUM)psResult.Status;
            // The shared request fields are filled here. The move-only source, target and archive
            // fields follow.
            FillCommonRequestInfo(psResult, operation.Result);
            operation.Result.TargetVersion = psResult.TargetVersion;
            operation.Result.TargetDatabase = psResult.TargetDatabase;
            operation.Result.TargetServer = psResult.TargetServer;

            operation.Result.SourceArchiveVersion = psResult.SourceArchiveVersion;
            operation.Result.SourceArchiveDatabase = psResult.SourceArchiveDatabase;
            operation.Result.SourceArchiveServer = psResult.SourceArchiveServer;
            operation.Result.TargetArchiveVersion = psResult.TargetArchiveVersion;
            operation.Result.TargetArchiveDatabase = psResult.TargetArchiveDatabase;
            operation.Result.TargetArchiveServer = psResult.TargetArchiveServer;

            operation.Result.RemoteHostName = psResult.RemoteHostName;

            // Mailbox and archive totals are optional. Each one is converted only when present,
            // the same way FillCommonRequestInfo converts transferred bytes and items.
            if (psResult.TotalMailboxSize != null)
            {
                IAdmByteQuantifiedSize adsiSize = new AdmByteQuantifiedSize((long)psResult.TotalMailboxSize.Value.Bytes);
                operation.Result.TotalMailboxSize = adsiSize;
            }
            if (psResult.TotalMailboxItemCount != null)
            {
                IADsLargeInteger adsiItemsCount = new AdsLargeInteger(psResult.TotalMailboxItemCount.Value);
                operation.Result.TotalMailboxItemCount = adsiItemsCount;
            }
            if (psResult.TotalArchiveSize != null)
            {
                IAdmByteQuantifiedSize adsiSize = new AdmByteQuantifiedSize((long)psResult.TotalArchiveSize.Value.Bytes);
                operation.Result.TotalArchiveSize = adsiSize;
            }
            if (psResult.TotalArchiveItemCount != null)
            {
                IADsLargeInteger adsiItemsCount = new AdsLargeInteger(psResult.TotalArchiveItemCount.Value);
                operation.Result.TotalArchiveItemCount = adsiItemsCount;
            }

            // For AutoSuspended and Suspended, Message is exposed as SuspendComment.
            // FillCommonRequestInfo used Message only for Failed, so the two fields are never both
            // set from it.
            if (psResult.Status == RequestStatus.AutoSuspended || psResult.Status == RequestStatus.Suspended)
            {
                operation.Result.SuspendComment = psResult.Message;
            }
        }

        /// <summary>
        /// Runs Get-MoveRequestStatistics for the target. A ManagementObjectNotFoundException means
        /// there is no request. In that case a new, empty MoveRequestStatisticsPropertySet is
        /// returned, so callers read a Status instead of handling an exception. Any other remote
        /// error is rethrown.
        /// </summary>
        private MoveRequestStatisticsPropertySet GetMoveRequestInfo(IAdmObject targetObject, bool includeReport, ExecuteCommandContext context)
        {
            try
            {
                GetMoveRequestStatisticsCommand cmd = new GetMoveRequestStatisticsCommand();
                AddCommonIdentityPSCommandParameters(cmd, targetObject);
                cmd.IncludeReport = includeReport;

                ExecutePSCommand(cmd, context);

                return cmd.Result;
            }
            catch (RemoteException e)
            {
                if (e.SerializedRemoteException != null && PowerShellHelper.IsInstanceOfType(e.SerializedRemoteException, "Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
                {
                    return new MoveRequestStatisticsPropertySet();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletion uses the same helper as the retry path in ExecuteNewMoveMailboxRequestCommand.
        /// </summary>
        protected override void ExecuteOperation(DeleteMoveMailboxRequestOperation operation, ExecuteCommandContext context)
        {
            RemoveMoveMailboxRequest(operation.PureRecipient, context);
        }
        
        /// <summary>
        /// Runs Remove-MoveRequest for the target's identity. Nothing here catches a missing
        /// request, so that RemoteException reaches the caller.
        /// </summary>
        private void RemoveMoveMailboxRequest(IAdmObject targetObject, ExecuteCommandContext context)
        {
            RemoveMoveRequestCommand cmd = new RemoveMoveRequestCommand();

            AddCommonIdentityPSCommandParameters(cmd, targetObject);

            ExecutePSCommand(cmd, context);
        }

        /// <summary>
        /// Completed, CompletedWithWarning and Failed all count as finished. Both the retry
        /// decision in ExecuteNewMoveMailboxRequestCommand and the canceled flag depend on this
        /// set.
        /// </summary>
        private static bool IsRequestCompleted(RequestStatus status)
        {
            return status == RequestStatus.Completed 
                || status == RequestStatus.CompletedWithWarning
                || status == RequestStatus.Failed;
        }
        #endregion

        #region MailboxExportRequest

        /// <summary>
        /// Returns false without running any command when CanExecuteOperation rejects the
        /// operation; otherwise it runs the export and returns true.
        /// </summary>
        protected override bool TryExecuteOperation(CreateMailboxExportRequestOperation operation)
        {
            if (!CanExecuteOperation(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// The mailbox is identified by its object GUID string. RequestName is the operation's
        /// RequestId, which the status and delete paths later join with the alias to find the same
        /// request. LargeItemLimit is sent only from Exchange 2013 on, while BadItemLimit is always
        /// sent, even when zero.
        /// </summary>
        private void ExecuteOperation(CreateMailboxExportRequestOperation operation, ExecuteCommandContext context)
        {
            NewMailboxExportRequestCommand cmd = new NewMailboxExportRequestCommand();

            cmd.FilePath = operation.FilePath;
            cmd.Mailbox = operation.TargetObject.ObjectInfo.ObjectGuid.ToString();
            cmd.RequestName = operation.RequestId;
            cmd.BadItemLimit = operation.BadItemLimit;
            if (ExchangeVersion >= ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
            {
                cmd.LargeItemLimit = operation.LargeItemLimit;
            }

            ExecuteMailboxExportCommand(cmd, operation.PureRecipient, context);
        }

        protected override bool TryExecuteOperation(GetMailboxExportRequestStatusOperation operation)
        {
            if (!CanExecuteOperation(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Maps the statistics status to an export status plus inProgress and completed flags.
        /// Queued, running, suspended or completing requests count as in process. Completed and
        /// CompletedWithWarning succeed. Failed is completed but failed. None and any unlisted
        /// value give NONE with both flags false.
        /// </summary>
        private void ExecuteOperation(GetMailboxExportRequestStatusOperation operation, ExecuteCommandContext context)
        {
            GetMailboxExportRequestStatisticsCommand cmd = new GetMailboxExportRequestStatisticsCommand();

            // The request identity is alias\requestId, built by BuildMailboxExportRequestIdentity.
            cmd.Identity = BuildMailboxExportRequestIdentity(operation.RequestId, operation.PureRecipient);
            cmd.IncludeReport = operation.IncludeReport;

            ExecuteMailboxExportCommand(cmd, operation.PureRecipient, context);

            // When no statistics object comes back, the else branch gives an info object with both
            // flags false and Status left at its default.
            if (cmd.Result != null)
            {
                ADM_EXPORTMAILBOXSTATUS_ENUM status;
                bool inProgress;
                bool completed;
                switch (cmd.Result.Status)
                {
                    case RequestStatus.None:
                        {
                            status = ADM_EXPORTMAILBOXSTATUS_ENUM.ADM_EXPORTMAILBOXSTATUS_NONE;
                            inProgress = false;
                            completed = false;
                            break;
                        }
                    case RequestStatus.Queued:
                    case RequestStatus.InProgress:
                    case RequestStatus.AutoSuspended:
                    case RequestStatus.CompletionInProgress:
                    case RequestStatus.Suspended:
                        {
                            status = ADM_EXPORTMAILBOXSTATUS_ENUM.ADM_EXPORTMAILBOXSTATUS_INPROCESS;
                            inProgress = true;
                            completed = false;
                            break;
                        }
                    case RequestStatus.Completed:
                    case RequestStatus.CompletedWithWarning:
                        {
                            status = ADM_EXPORTMAILBOXSTATUS_ENUM.ADM_EXPORTMAILBOXSTATUS_SUCCEEDED;
                            inProgress = false;
                            completed = true;
                            break;
                        }
                    // Failed also sets completed to true, so callers must read Status to tell
                    // success from failure.
                    case RequestStatus.Failed:
                        {
                            status = ADM_EXPORTMAILBOXSTATUS_ENUM.ADM_EXPORTMAILBOXSTATUS_FAILED;
                            inProgress = false;
                            completed = true;
                            break;
                        }
                    // Any status not listed above is treated the same as None.
                    default:
                        {
                            status = ADM_EXPORTMAILBOXSTATUS_ENUM.ADM_EXPORTMAILBOXSTATUS_NONE;
                            inProgress = false;
                            completed = false;
                            break;
                        }
                }

                AdmExportExchangeMailboxRequestInfo result = new AdmExportExchangeMailboxRequestInfo(inProgress, completed);

                result.Status = status;
                FillCommonRequestInfo(cmd.Result, result);

                operation.RequestInfo = result;
            }
            else
            {
                operation.RequestInfo = new AdmExportExchangeMailboxRequestInfo(false, false);
            }
        }

        protected override bool TryExecuteOperation(DeleteMailboxExportRequestOperation operation)
        {
            if (!CanExecuteOperation(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Uses the same alias\requestId identity as the status lookup, so both find the request
        /// created under that RequestId.
        /// </summary>
        private void ExecuteOperation(DeleteMailboxExportRequestOperation operation, ExecuteCommandContext context)
        {
            RemoveMailboxExportRequestCommand cmd = new RemoveMailboxExportRequestCommand();

            cmd.Identity = BuildMailboxExportRequestIdentity(operation.RequestId, operation.PureRecipient);

            ExecuteMailboxExportCommand(cmd, operation.PureRecipient, context);
        }

        /// <summary>
        /// Reads mailNickname from the directory object and joins it to the request ID with a
        /// backslash. For example, alias "alias1" and request "Export1" give "alias1\Export1". A
        /// null alias gives "\Export1", because string concatenation treats null as empty.
        /// </summary>
        private static string BuildMailboxExportRequestIdentity(string requestId, IAdmObject targetObject)
        {
            string alias = (string)targetObject.Get("mailNickname");
            string identity = alias + "\\" + requestId;

            return identity;
        }

        /// <summary>
        /// Export operations use exactly the common check and add no export-specific condition.
        /// </summary>
        private bool CanExecuteOperation(MailboxExportBaseOperation operation)
        {
            return CanExecuteOperationCommon(operation);
        }

        /// <summary>
        /// Every export command gets its DomainController parameter from
        /// GetDomainControllerParameterValue for the target object before it runs.
        /// </summary>
        private void ExecuteMailboxExportCommand(MailboxExportBaseCommand command, IAdmObject targetObject, ExecuteCommandContext context)
        {
            command.DomainController = GetDomainControllerParameterValue(targetObject);
            ExecutePSCommand(command, context);
        }
        #endregion

        #region IMailParametersExchangeApiAdapter

        /// <summary>
        /// Each call creates a fresh adapter bound to this API instance and the given context.
        /// </summary>
        protected override IMailParametersExchangeApiAdapter CreateMailParametersApiAdapter(ExecuteCommandContext context)
        {
            return new RemoteMailParametersExchangeApiAdapter(this, context);
        }

        /// <summary>
        /// Remote flavour of the mail-parameter adapter. It supplies the remote
        /// Get-CalendarProcessing command and reads auto-reply settings through
        /// ExecuteIdentityPSCommand.
        /// </summary>
        protected class RemoteMailParametersExchangeApiAdapter : MailParametersExchangeApiAdapter
        {
            public RemoteMailParametersExchangeApiAdapter(PowerShellExchangeApi api, ExecuteCommandContext context)
                : base(api, context)
            { }

            public override GetCalendarProcessingBaseCommand CreateGetCalendarProcessingCommand()
            {
                return new GetCalendarProcessingCommand();
            }

            /// <summary>
            /// Runs the auto-reply configuration command for the target and copies its fields. The
            /// two enum casts map by numeric value, so the ADM enums must mirror the PowerShell
            /// ones. StartTime and EndTime are copied only when present.
            /// </summary>
            public override AdmExchangeMailboxAutoReplyConfiguration LoadAutoReplyConfiguration(IAdmObject targetObject)
            {
                GetMailboxAutoReplyConfigurationCommand cmd = new GetMailboxAutoReplyConfigurationCommand();
                ExecuteIdentityPSCommand(cmd, targetObject);

                MailboxAutoReplyConfigurationPropertySet psrResult = cmd.ResultPropertySet;

                AdmExchangeMailboxAutoReplyConfiguration result = new AdmExchangeMailboxAutoReplyConfiguration();
                result.AutoReplyState = (ADM_EXCHANGE_OOFSTATETYPE_ENUM)psrResult.AutoReplyState;
                if (psrResult.StartTime != null)
                {
                    result.StartTime = psrResult.StartTime.Value;
                }
                if (psrResult.EndTime != null)
                {
                    result.EndTime = psrResult.EndTime.Value;
                }
                result.InternalMessage = psrResult.InternalMessage;
                result.ExternalAudience = (ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM)psrResult.ExternalAudience;
                result.ExternalMessage = psrResult.ExternalMessage;
                // The PowerShell property AutoDeclineFutureRequestsWhenOOF is exposed under the
                // name AutoDeclineNewRequests.
                result.AutoDeclineNewRequests = psrResult.AutoDeclineFutureRequestsWhenOOF;

                return result;
            }
        }
        #endregion

        #region MobileDevicesOperation

        /// <summary>
        /// Unlike most overrides here, this one has no CanExecuteOperationCommon gate and always
        /// returns true once the command has run.
        /// </summary>
        protected override bool TryExecuteOperation(GetExchangeMobileDevicesOperation operation)
        {
            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Converts each statistics entry into an AdmExchangeMobileDevice in the same order. An
        /// empty collection yields an empty result, with warnings still attached.
        /// </summary>
        private void ExecuteOperation(GetExchangeMobileDevicesOperation operation, ExecuteCommandContext context)
        {
            ReadOnlyCollection<MobileDeviceStatisticsPropertySet> psResult = GetMailboxMobileDevices(operation, context);

            AdmExchangeMobileDeviceCollection result = new AdmExchangeMobileDeviceCollection();

            foreach (MobileDeviceStatisticsPropertySet psrResultItem in psResult)
            {
                AdmExchangeMobileDevice resultItem = new AdmExchangeMobileDevice();

                resultItem.Identity = psrResultItem.Identity;

                resultItem.DeviceId = psrResultItem.DeviceId;
                resultItem.DeviceType = psrResultItem.DeviceType;
                resultItem.DeviceFriendlyName = psrResultItem.DeviceFriendlyName;
                resultItem.DeviceModel = psrResultItem.DeviceModel;
                resultItem.DevicePhoneNumber = psrResultItem.DevicePhoneNumber;
                resultItem.DeviceMobileOperator = psrResultItem.DeviceMobileOperator;
                resultItem.DeviceImei = psrResultItem.DeviceImei;
                resultItem.DeviceOS = psrResultItem.DeviceOS;
                resultItem.DeviceOSLanguage = psrResultItem.DeviceOSLanguage;
                resultItem.DeviceUserAgent = psrResultItem.DeviceUserAgent;

                // A null or empty policy leaves DevicePolicyApplied unset. Otherwise the raw value
                // is stored as UnknownObjectId on an ActiveSync mailbox policy reference, without
                // being resolved here.
                if (!string.IsNullOrEmpty(psrResultItem.DevicePolicyApplied))
                {
                    var admRef = new AdmExchangeConfigurationObjectReference(
                        ExchangeConfigurationObjectReferenceType.ActiveSyncMailboxPolicy
                    );

                    admRef.UnknownObjectId = psrResultItem.DevicePolicyApplied;

                    resultItem.DevicePolicyApplied = admRef;
                }
                resultItem.DevicePolicyApplicationStatus = ConvertMobileDevicePolicyAppStatus(psrResultItem.DevicePolicyApplicationStatus);

                if (psrResultItem.LastPolicyUpdateTime != null)
                {
                    // ToUniversalTime treats a value of Unspecified kind as local time, so all
                    // three sync and policy times end up in UTC.
                    resultItem.LastPolicyUpdateTimeUtc = psrResultItem.LastPolicyUpdateTime.Value.ToUniversalTime();
                }

                resultItem.ClientType = psrResultItem.ClientType;
                resultItem.ClientVersion = psrResultItem.ClientVersion;

                // Access state and reason go through the switch helpers below, and the results are
                // stored in the LastCommitted and reason fields.
                resultItem.DeviceAccessStateLastCommitted = ConvertMobileDeviceAccessState(psrResultItem.DeviceAccessState);
                resultItem.DeviceAccessStateReason = ConvertMobileDeviceAccessStateReason(psrResultItem.DeviceAccessStateReason);

                // The wipe state is read from the entry's Status property.
                resultItem.WipeStatusLastCommitted = ConvertMobildeDeviceWipeStatus(psrResultItem.Status);

                if (psrResultItem.FirstSyncTime != null)
                {
                    resultItem.FirstSyncTimeUtc = psrResultItem.FirstSyncTime.Value.ToUniversalTime();
                }

                if (psrResultItem.LastSuccessSync != null)
                {
                    resultItem.LastSuccessSyncUtc = psrResultItem.LastSuccessSync.Value.ToUniversalTime();
                }

                resultItem.NumberOfFoldersSynced = psrResultItem.NumberOfFoldersSynced;

                result.Add(resultItem);
            }

            // Warnings are copied after the list is built, so any recorded on the operation while
            // fetching are included.
            result.SetWarnings(operation.GetWarnings());

            operation.Result = result;
        }

        /// <summary>
        /// Maps each known value by name. Any other value, including one added to the PowerShell
        /// enum later, becomes the unknown member instead of throwing.
        /// </summary>
        private static ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM ConvertMobileDevicePolicyAppStatus(DevicePolicyApplicationStatus psValue)
        {
            switch (psValue)
            {
                case DevicePolicyApplicationStatus.NotApplied:
                    return ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM.ADM_MOBILE_DEVICE_POLICY_APPSTATUS_NOTAPPLIED;
                case DevicePolicyApplicationStatus.AppliedInFull:
                    return ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM.ADM_MOBILE_DEVICE_POLICY_APPSTATUS_APPLIEDINFULL;
                case DevicePolicyApplicationStatus.PartiallyApplied:
                    return ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM.ADM_MOBILE_DEVICE_POLICY_APPSTATUS_PARTIALLYAPPLIED;
                case DevicePolicyApplicationStatus.ExternallyManaged:
                    return ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM.ADM_MOBILE_DEVICE_POLICY_APPSTATUS_EXTERNALLYMANAGED;
                default:
                    return ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM.ADM_MOBILE_DEVICE_POLICY_APPSTATUS_UNKNWON;
            }
        }

        /// <summary>
        /// Maps the five known remote wipe states by name; every other value returns the UNKNOWN
        /// member.
        /// </summary>
        private static ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM ConvertMobildeDeviceWipeStatus(DeviceRemoteWipeStatus psStatus)
        {
            switch (psStatus)
            {
                case DeviceRemoteWipeStatus.DeviceOk:
                    return ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_OK;
                case DeviceRemoteWipeStatus.DeviceWipePending:
                    return ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_WIPEPENDING;
                case DeviceRemoteWipeStatus.DeviceWipeSucceeded:
                    return ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_WIPESUCCEEDED;
                case DeviceRemoteWipeStatus.AccountOnlyDeviceWipePending:
                    return ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_ACCOUNTWIPEPENDING;
                case DeviceRemoteWipeStatus.AccountOnlyDeviceWipeSucceeded:
                    return ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_ACCOUNTWIPESUCCEEDED;

                default:
                    return ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_UNKNOWN;
            }
        }

        /// <summary>
        /// Maps the four known access states by name; every other value becomes UNKNOWN.
        /// </summary>
        private static ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM ConvertMobileDeviceAccessState(DeviceAccessState psValue)
        {
            switch (psValue)
            {
                case DeviceAccessState.Allowed:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_ALLOWED;
                case DeviceAccessState.Blocked:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_BLOCKED;
                case DeviceAccessState.Quarantined:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_QUARANTINED;
                case DeviceAccessState.DeviceDiscovery:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_DEVICEDISCOVERY;
                default:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_UNKNOWN;
            }
        }

        /// <summary>
        /// Maps by name rather than by numeric cast, so the two enums may number their members
        /// differently. Note that ExternallyManaged maps to the EXTERNALMDM member.
        /// </summary>
        private static ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM ConvertMobileDeviceAccessStateReason(DeviceAccessStateReason psValue)
        {
            switch (psValue)
            {
                case DeviceAccessStateReason.Global:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_GLOBAL;
                case DeviceAccessStateReason.Individual:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_INDIVIDUAL;
                case DeviceAccessStateReason.DeviceRule:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_DEVICERULE;
                case DeviceAccessStateReason.Upgrade:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_UPGRADE;
                case DeviceAccessStateReason.Policy:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_POLICY;
                case DeviceAccessStateReason.UserAgentsChanges:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_USERAGENTSCHANGES;
                case DeviceAccessStateReason.RecentCommands:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_RECENTCOMMANDS;
                case DeviceAccessStateReason.Watsons:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_WATSONS;
                case DeviceAccessStateReason.OutOfBudgets:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_OUTOFBUDGETS;
                case DeviceAccessStateReason.SyncCommands:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_SYNCCOMMANDS;
                case DeviceAccessStateReason.EnableNotificationEmail:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENABLENOTIFICATIONEMAIL;
                case DeviceAccessStateReason.CommandFrequency:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_COMMANDFREQUENCY;
                case DeviceAccessStateReason.ExternallyManaged:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_EXTERNALMDM;
                case DeviceAccessStateReason.ExternalCompliance:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_EXTERNALCOMPLIANCE;
                case DeviceAccessStateReason.ExternalEnrollment:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_EXTERNALENROLLMENT;
                case DeviceAccessStateReason.UnfamiliarLocation:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_UNFAMILIARLOCATION;
                case DeviceAccessStateReason.DeviceNotKnownWithManagedApp:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_DEVICENOTKNOWNWITHMANAGEDAPP;
                case DeviceAccessStateReason.OutlookMobileUpsellInterrupt:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_OUTLOOKMOBILEUPSELLINTERRUPT;
                case DeviceAccessStateReason.AadRequireMfa:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_AADREQUIREMFA;
                case DeviceAccessStateReason.AadBlockDueToAccessPolicy:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_AADBLOCKDUETOACCESSPOLICY;
                case DeviceAccessStateReason.AadBlockDueToCompromisedPassword:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_AADBLOCKDUETOCOMPROMISEDPASSWORD;
                case DeviceAccessStateReason.AadInteractionRequiredDueToCompromisedPassword:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_AADINTERACTIONREQUIREDDUETOCOMPROMISEDPASSWORD;
                case DeviceAccessStateReason.OutlookDesktopBlockDueToConsumerMigration:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_OUTLOOKDESKTOPBLOCKDUETOCONSUMERMIGRATION;
                default:
                    return ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_UNKNOWN;
            }
        }
        #endregion

        #region SharedMailboxOperation
        /// <summary>
        /// The policy listings below share one shape. A CanExecuteOperationCommon gate comes first,
        /// then a Get cmdlet with no identity, then each returned property set is wrapped in a
        /// builder and appended to ResultObjects.
        /// </summary>
        protected override bool TryExecuteOperation(GetManagedFolderMailboxPoliciesOperation operation)
        {
            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Results are appended to operation.ResultObjects, so existing entries stay. An empty
        /// result adds nothing.
        /// </summary>
        private void ExecuteOperation(GetManagedFolderMailboxPoliciesOperation operation, ExecuteCommandContext context)
        {
            GetManagedFolderMailboxPolicyCommand cmd = new GetManagedFolderMailboxPolicyCommand();

            ExecutePSCommand(cmd, context);

            ReadOnlyCollection<ManagedFolderMailboxPolicyPropertySet> results = cmd.GetResultObjects();

            foreach (ManagedFolderMailboxPolicyPropertySet policyPropSet in results)
            {
                MailboxPolicyBuilder objResult = new MailboxPolicyBuilder(policyPropSet);
                operation.ResultObjects.Add(objResult);
            }
        }

        protected override bool TryExecuteOperation(GetSharingPoliciesOperation operation)
        {
            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Sharing policies are wrapped in SharingPolicyBuilder instead of MailboxPolicyBuilder.
        /// </summary>
        private void ExecuteOperation(GetSharingPoliciesOperation operation, ExecuteCommandContext context)
        {
            GetSharingPolicyCommand cmd = new GetSharingPolicyCommand();

            ExecutePSCommand(cmd, context);

            ReadOnlyCollection<SharingPolicyPropertySet> results = cmd.GetResultObjects();

            foreach (SharingPolicyPropertySet policyPropSet in results)
            {
                SharingPolicyBuilder objResult = new SharingPolicyBuilder(policyPropSet);
                operation.ResultObjects.Add(objResult);
            }
        }

        protected override bool TryExecuteOperation(GetOwaMailboxPoliciesOperation operation)
        {
            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// OWA policies reuse MailboxPolicyBuilder, like the managed folder, role assignment and
        /// address book lists.
        /// </summary>
        private void ExecuteOperation(GetOwaMailboxPoliciesOperation operation, ExecuteCommandContext context)
        {
            GetOwaMailboxPolicyCommand cmd = new GetOwaMailboxPolicyCommand();

            ExecutePSCommand(cmd, context);

            ReadOnlyCollection<OwaMailboxPolicyPropertySet> results = cmd.GetResultObjects();

            foreach (OwaMailboxPolicyPropertySet policyPropSet in results)
            {
                MailboxPolicyBuilder objResult = new MailboxPolicyBuilder(policyPropSet);
                operation.ResultObjects.Add(objResult);
            }
        }

        protected override bool TryExecuteOperation(GetRoleAssignmentPoliciesOperation operation)
        {
            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Role assignment policies are listed without any filter; every returned set becomes one
        /// builder.
        /// </summary>
        private void ExecuteOperation(GetRoleAssignmentPoliciesOperation operation, ExecuteCommandContext context)
        {
            GetRoleAssignmentPolicyCommand cmd = new GetRoleAssignmentPolicyCommand();

            ExecutePSCommand(cmd, context);

            ReadOnlyCollection<RoleAssignmentPolicyPropertySet> results = cmd.GetResultObjects();

            foreach (RoleAssignmentPolicyPropertySet policyPropSet in results)
            {
                MailboxPolicyBuilder objResult = new MailboxPolicyBuilder(policyPropSet);
                operation.ResultObjects.Add(objResult);
            }
        }

        protected override bool TryExecuteOperation(GetAddressBookPoliciesOperation operation)
        {
            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Address book policies are listed the same way, without any filter.
        /// </summary>
        private void ExecuteOperation(GetAddressBookPoliciesOperation operation, ExecuteCommandContext context)
        {
            GetAddressBookPolicyCommand cmd = new GetAddressBookPolicyCommand();

            ExecutePSCommand(cmd, context);

            ReadOnlyCollection<AddressBookPolicyPropertySet> results = cmd.GetResultObjects();

            foreach (AddressBookPolicyPropertySet policyPropSet in results)
            {
                MailboxPolicyBuilder objResult = new MailboxPolicyBuilder(policyPropSet);
                operation.ResultObjects.Add(objResult);
            }
        }
        #region Retention Policies

        protected override bool TryExecuteOperation(GetRetentionPoliciesOperation operation)
        {
            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Retention policies use their own RetentionPolicyBuilder.
        /// </summary>
        private void ExecuteOperation(GetRetentionPoliciesOperation operation, ExecuteCommandContext context)
        {
            GetRetentionPolicyCommand cmd = new GetRetentionPolicyCommand();

            ExecutePSCommand(cmd, context);

            ReadOnlyCollection<RetentionPolicyPropertySet> results = cmd.GetResultObjects();

            foreach (RetentionPolicyPropertySet policyPropSet in results)
            {
                RetentionPolicyBuilder objResult = new RetentionPolicyBuilder(policyPropSet);
                operation.ResultObjects.Add(objResult);
            }
        }
        #endregion Retention Policies
        #endregion

        #region HybridConfigurationOperation

        protected override bool TryExecuteOperation(HasOrganizationHybridConfigurationOperation operation)
        {
            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Result is true when Get-HybridConfiguration returns at least one object, and false when
        /// it returns none.
        /// </summary>
        private void ExecuteOperation(HasOrganizationHybridConfigurationOperation operation, ExecuteCommandContext context)
        {
            GetHybridConfigurationCommand cmd = new GetHybridConfigurationCommand();

            ExecutePSCommand(cmd, context);

            operation.Result = (cmd.GetResultObjects().Count > 0);
        }
        #endregion

        #region RemoteMailboxOperations

        protected override bool TryExecuteOperation(EnableRemoteMailboxOperation operation)
        {
            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Copies every remote mailbox setting from the operation onto the command, after the
        /// identity parameters.
        /// </summary>
        private void ExecuteOperation(EnableRemoteMailboxOperation operation, ExecuteCommandContext context)
        {
            EnableRemoteMailboxCommand cmd = new EnableRemoteMailboxCommand();

            this.AddCommonIdentityPSCommandParameters(cmd, operation.PureRecipient);

            cmd.RemoteRoutingAddress = operation.RemoteRoutingAddress;
            cmd.Alias = operation.Alias;
            cmd.Equipment = operation.Equipment;
            cmd.Room = operation.Room;
            cmd.Shared = operation.Shared;
            cmd.Archive = operation.Archive;
            cmd.ArchiveName = operation.ArchiveName;
            cmd.PrimarySmtpAddress = operation.PrimarySmtpAddress;

            ExecutePSCommand(cmd, context);
        }

        protected override bool TryExecuteOperation(DisableRemoteMailboxOperation operation)
        {
            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// The identity parameters always come from the recipient.
        /// </summary>
        private void ExecuteOperation(DisableRemoteMailboxOperation operation, ExecuteCommandContext context)
        {
            DisableRemoteMailboxCommand cmd = new DisableRemoteMailboxCommand();

            this.AddCommonIdentityPSCommandParameters(cmd, operation.PureRecipient);

            // Archive is set only when requested; otherwise the parameter is left untouched on the
            // command.
            if (operation.Archive)
            {
                cmd.Archive = true;
            }

            ExecutePSCommand(cmd, context);
        }

        #endregion
        #region CancelMeetingsAction

        /// <summary>
        /// The version check throws before CanExecuteOperationCommon, so an older on-premises
        /// version fails with an error instead of returning false. Exchange Online passes whatever
        /// its position in the enum.
        /// </summary>
        protected override bool TryExecuteOperation(CancelMeetingsExchangeOperation operation)
        {
            if (ExchangeVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2019 && ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
            {
                throw new PowerlessExchangeApiException(AdsiStrings.ErrorOperationSupportedStartingExchange2019);
            }

            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Cancels meetings from StartTime, or from the current UTC time, onward, with each command
        /// covering at most 1825 days. A shorter range runs once, synchronously. Otherwise the
        /// first 1825 days run now and the rest go to CancelMeetingsTask. For example, a 4000-day
        /// range runs 1825 days here, then the task runs 1825 and 350.
        /// </summary>
        private void ExecuteOperation(CancelMeetingsExchangeOperation operation, ExecuteCommandContext context)
        {
            RemoveCalendarEventsCommand cmd = new RemoveCalendarEventsCommand();
            // Identity is filled from the recipient when the command does not already carry one.
            if (string.IsNullOrEmpty(cmd.Identity))
            {
                cmd.Identity = GetTargetObjectIdentity(operation.PureRecipient);
            }
            cmd.QueryStartTime = operation.StartTime ?? DateTime.Now.ToUniversalTime();
            int cancelDayWindow = 1825;
            if (operation.EndTime != null)
            {
                // The day count comes from CancelMeetingsAction.CalculateQueryWindowInDays, from
                // the effective start time to EndTime.
                int queryWindowInDays = CommandPipeline.Actions.CancelMeetingsAction.CalculateQueryWindowInDays(cmd.QueryStartTime, operation.EndTime.Value);
                // The test is strict. A range of exactly 1825 days takes the else branch: it runs
                // 1825 days now and passes 0 to the task, whose loop then does nothing.
                if (queryWindowInDays < cancelDayWindow)
                {
                    cmd.QueryWindowInDays = queryWindowInDays;
                    ExecutePSCommand(cmd, context);
                }
                else
                {
                    cmd.QueryWindowInDays = cancelDayWindow;
                    ExecutePSCommand(cmd, context);
                    // The start moves forward before the task is created, so the task picks up
                    // right after the range just covered.
                    cmd.QueryStartTime = cmd.QueryStartTime.AddDays(cancelDayWindow);
                    queryWindowInDays = queryWindowInDays - cancelDayWindow;
                    CancelMeetingsTask task = new CancelMeetingsTask(cmd, this, context, queryWindowInDays);
                    // Returns without waiting. The command object is now shared with the task,
                    // which keeps changing its QueryStartTime and QueryWindowInDays.
                    TaskManager.Instance.ExecuteTaskAsync(task);
                }
            }
            else
            {
                // With no end time, 1825 days run now and the task gets 1825 × 19 = 34675 more
                // days, 36500 days in all.
                cmd.QueryWindowInDays = cancelDayWindow;
                ExecutePSCommand(cmd, context);
                cmd.QueryStartTime = cmd.QueryStartTime.AddDays(cancelDayWindow);
                int queryWindowInDays = cancelDayWindow * 19;
                CancelMeetingsTask task = new CancelMeetingsTask(cmd, this, context, queryWindowInDays);
                TaskManager.Instance.ExecuteTaskAsync(task);
            }
        }

        /// <summary>
        /// Continues a meeting cancellation in 1825-day chunks on a thread-pool thread. It holds
        /// the same RemoveCalendarEventsCommand, API and context as the caller and changes the
        /// command in place as it goes.
        /// </summary>
        private class CancelMeetingsTask : Task
        {
            private readonly RemoveCalendarEventsCommand command;

            private readonly RemotePowerShellApi api;

            private readonly ExecuteCommandContext context;

            /// <summary>
            /// The number of days still to cover, counted from the command's current
            /// QueryStartTime.
            /// </summary>
            private readonly int queryWindowInDays;

            public CancelMeetingsTask(RemoveCalendarEventsCommand command, RemotePowerShellApi api, ExecuteCommandContext context, int queryWindowInDays)
            {
                this.command = command;
                this.api = api;
                this.context = context;
                this.queryWindowInDays = queryWindowInDays;
            }

            /// <summary>
            /// Asks TaskManager to run this task on the thread pool.
            /// </summary>
            public override TaskExecutionMode ExecutionMode
            {
                get
                {
                    return TaskExecutionMode.ThreadPool;
                }
            }

            /// <summary>
            /// While days remain, each pass runs one full window and moves the start forward. When
            /// the rest fits in one window, it runs once with the remainder and stops. For example,
            /// 2175 days runs 1825 and then 350. A value of zero or less runs nothing. An exception
            /// from ExecutePSCommand ends the loop, so later windows are not attempted.
            /// </summary>
            public override void Execute()
            {
                int cancelInDays = queryWindowInDays;
                int cancelDayWindow = 1825;
                while (cancelInDays > 0)
                {
                    if (cancelInDays <= cancelDayWindow)
                    {
                        command.QueryWindowInDays = cancelInDays;
                        api.ExecutePSCommand(command, context);
                        break;
                    }
                    else
                    {
                        command.QueryWindowInDays = cancelDayWindow;
                        api.ExecutePSCommand(command, context);
                        command.QueryStartTime = command.QueryStartTime.AddDays(cancelDayWindow);
                        cancelInDays = cancelInDays - cancelDayWindow;
                    }
                }                
            }
        }

        #endregion
        #region MailboxOperations

        /// <summary>
        /// Sealed, so every derived API uses the same gate. Versions before Exchange 2010 throw,
        /// with "2010" filled into the template, before the common check. Otherwise the method
        /// returns false when CanExecuteOperationCommon rejects the operation.
        /// </summary>
        protected sealed override bool TryExecuteOperation(ConvertMailboxExchangeOperation operation)
        {
            if (ExchangeVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
            {
                string errorTemplate = AdsiStrings.ErrorExchangeOperationNotSupportedTemplate;
                throw new PowerlessExchangeApiException(String.Format(CultureInfo.CurrentCulture, errorTemplate, "2010"));
            }

            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Linked mailboxes first have their master account cleared. Then Set-Mailbox runs with the
        /// type string from GetMailboxType. The method is virtual so derived APIs can convert
        /// differently.
        /// </summary>
        protected virtual void ExecuteOperation(ConvertMailboxExchangeOperation operation, ExecuteCommandContext context)
        {
            if (operation.RecipientInfo.RecipientType == ExchangeRecipientType.LinkedMailbox ||
                operation.RecipientInfo.RecipientType == ExchangeRecipientType.LinkedMailboxMasterAccount)
            {
                // operation.PureRecipient contains LinkedMaster account
                // Set-Mailbox fails, if we try to convert linked mailbox when operation.PureRecipient.LinkedMasterAccount is set
                ResetMasterAccountForLinkedMailbox(operation, context);
            }

            SetMailboxCommand cmd = new SetMailboxCommand();
            // GetMailboxType returns null for an unlisted value, and that null is assigned to
            // MailboxType as is.
            cmd.MailboxType = GetMailboxType(operation.MailboxType);
            AddCommonIdentityPSCommandParameters(cmd, operation.PureRecipient);
            ExecutePSCommand(cmd, context);
        }

        /// <summary>
        /// Sets LinkedMasterAccount to null on a Set-User command for the same recipient and runs
        /// it in the same context as the later Set-Mailbox.
        /// </summary>
        private void ResetMasterAccountForLinkedMailbox(ConvertMailboxExchangeOperation operation, ExecuteCommandContext context)
        {
            SetUserCommand cmd = new SetUserCommand();
            cmd.PropertySet.LinkedMasterAccount = null;
            AddCommonIdentityPSCommandParameters(cmd, operation.PureRecipient);
            this.ExecutePSCommand(cmd, context);
        }

        /// <summary>
        /// Translates the conversion enum to the MailboxType strings Set-Mailbox takes. Any other
        /// value gives null.
        /// </summary>
        protected static string GetMailboxType(ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType)
        {
            switch (mailboxType)
            {
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR:
                    return "Regular";
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED:
                    return "Shared";
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_ROOM:
                    return "Room";
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_EQUIPMENT:
                    return "Equipment";
                default:
                    return null;
            }
        }
        #endregion

        #region LinkedMailbox Operations

        /// <summary>
        /// The context is built with the credential CredentialProvider returns for the operation's
        /// Exchange organization, rather than through the single-argument overload.
        /// </summary>
        protected override bool TryExecuteOperation(CreateLinkedMailboxExchangeOperation operation)
        {
            if (!CanExecuteOperationCommon(operation))
            {
                return false;
            }

            ExecuteCommandContext context = CreateExecuteCommandContext(operation, CredentialProvider.GetCredential(operation.ExchangeOrganization));
            ExecuteOperation(operation, context);
            return true;
        }

        /// <summary>
        /// Builds New-Mailbox for a linked mailbox. The DomainController comes from the mailbox
        /// domain. Alias, OU, address book policy and database are set only when given. The OU and
        /// policy references are converted through a converter made for this operation.
        /// PureRecipient is the master account: its SID and its own domain controller become
        /// LinkedMasterAccount and LinkedDomainController.
        /// </summary>
        private void ExecuteOperation(CreateLinkedMailboxExchangeOperation operation, ExecuteCommandContext context)
        {
            NewMailboxCommand cmd = new NewMailboxCommand();
            cmd.DomainController = GetLinkedMailboxDomainController(operation.MailboxDomain);
            cmd.AccountName = operation.Name;

            cmd.UserPrincipalName = operation.UserLogonName;
            if (!String.IsNullOrEmpty(operation.Alias))
            {
                cmd.Alias = operation.Alias;
            }
            if (operation.OrganizationalUnit != null)
            {
                // The OU needs ConversionType.ForOrganizationalUnit, while the address book policy
                // below uses General; each builds its own converter.
                IAdmObjectReferenceConverter refProvider = ObjectReferenceConverterFactory.CreateObjectReferenceProvider(operation);
                var ouRef = AdmObjectReference.ToAdmObjectReference(operation.OrganizationalUnit);
                cmd.OrganizationalUnit = refProvider.ConvertToApiSpecificObjectId(ouRef, ConversionType.ForOrganizationalUnit);
            }
            if (operation.StorageDatabase != null)
            {
                cmd.Database = operation.StorageDatabase.DN.ToString();
            }

            if (operation.AddressBookPolicy != null)
            {
                IAdmObjectReferenceConverter refProvider = ObjectReferenceConverterFactory.CreateObjectReferenceProvider(operation);
                var abpRef = AdmObjectReference.ToAdmObjectReference(operation.AddressBookPolicy);
                cmd.AddressBookPolicy = refProvider.ConvertToApiSpecificObjectId(abpRef, ConversionType.General);
            }

            IAdmObject targetObject = operation.PureRecipient;
            string masterAccountDomainController = GetDomainControllerParameterValue(targetObject);
            // objectSid is read as a byte array and parsed from offset 0.
            Sid masterAccountSid = new Sid((byte[])targetObject.Get("objectSid"), 0);
            //format MyDomain\Username or DomainController\username is not supported
            cmd.LinkedMasterAccount = masterAccountSid.ToString();
            cmd.LinkedDomainController = masterAccountDomainController;
            
            ExecutePSCommand(cmd, context);
        }

        /// <summary>
        /// Gets the directory connector for the mailbox domain and asks it for a preferred domain
        /// controller in that domain, passing true.
        /// </summary>
        private static string GetLinkedMailboxDomainController(string mailboxDomain)
        {
            IDirectoryConnector directoryConnector = DirectoryConnectorProvider.Instance.GetConnector(mailboxDomain);
            //get any DC since attribute value can be changed only with DC [MyDomain.lcl]
            return directoryConnector.GetGetPreferredDomainController(mailboxDomain, true);
        }
        #endregion
    }
}
