/*
 * Runs the approval step of the command pipeline. Init prepares the shared approval-requests
 * container, its email and retention settings, and its event subscriptions. Preprocess turns an
 * "approval request" command into a stored request, then either approves it at once or suspends
 * the command and mails the approvers. It also checks rights on "process approval request" and
 * "modify action to approve" commands. Postprocess cancels requests still pending, mails the
 * requestor and records approved chains, so OnCommandQuit can mail the errors later. Every mail
 * goes through the static SendingNotification event, built by the nested builders from the stored
 * templates and the execution log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Utils.ValueReferences;
using SystemLog = Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.ApprovalRequests
{
    /// <summary>
    /// Instance state is only the approvedCommands map. The container, the task clients and the
    /// SendingNotification event are static, so every instance shares them and Init must have run
    /// before any notification or retention member is used.
    /// </summary>
    public class ApprovalRequestsCommandProcessor : ICommandProcessor
    {
        /// <summary>
        /// Fixed identity returned by Id; the pipeline tells processors apart by this value, so it
        /// must stay the same across builds.
        /// </summary>
        private readonly Guid processorId = new Guid("{6A7496CD-E6DD-4204-B249-43A96F40754F}");

        /// <summary>
        /// Guards requestsContainer and serializes the retention-period reads and writes and the
        /// template check. C# lock is reentrant on the same thread, so InitContainer can call
        /// members that take it again.
        /// </summary>
        private static readonly object requestsContainerLock = new object();

        /// <summary>
        /// Registered with the task manager only when PipelineProcessorInitialized fires, not in
        /// Init, and unregistered in Shutdown.
        /// </summary>
        private static readonly ApprovalRequestTaskManagerClient taskClient = new ApprovalRequestTaskManagerClient();
        /// <summary>
        /// Registered directly in Init, unlike taskClient, and unregistered in Shutdown.
        /// </summary>
        private static readonly ApprovalRequestNotifierTaskManagerClient notifierTaskClient = new ApprovalRequestNotifierTaskManagerClient();

        /// <summary>
        /// Maps the top command of an approved chain to its request. SaveInfoForErrorNotification
        /// fills it and OnCommandQuit drains it. It is locked on itself because pipeline events can
        /// arrive on different threads.
        /// </summary>
        private readonly Dictionary<Guid, IAdmApprovalRequest> approvedCommands = new Dictionary<Guid, IAdmApprovalRequest>();

        /// <summary>
        /// Written by EnsureRetentionPeriodSpecified only when the stored attribute is absent,
        /// which GetRetentionPeriod reports as -1.
        /// </summary>
        private const int defaultProcessedApprovalRetentionPeriod = 365;
        /// <summary>
        /// Same rule as the processed default, applied to adm-PendingApprovalRetentionPeriod.
        /// </summary>
        private const int defaultPendingApprovalRetentionPeriod = 365;

        /// <summary>
        /// Passed through ComHresult.FromWin32 to form the error code when a request is already
        /// processed or a client asks to set the state back to pending.
        /// </summary>
        private const int errorDsUnwillingToPerform = 8245;

        /// <summary>
        /// Null until InitContainer binds it, and set back to null by Shutdown.
        /// EmailNotificationSettings and the retention accessors dereference it, so they depend on
        /// Init having run.
        /// </summary>
        private static IADsContainer requestsContainer;

        /// <summary>
        /// Raised with a null sender for every approver, requestor and error mail. Init attaches
        /// SendingNotificationHandler, and any other subscriber sees the same messages and success
        /// callbacks.
        /// </summary>
        public static event EventHandler<SendApprovalNotificationEventArgs> SendingNotification;

        #region ICommandProcessor Members

        public Guid Id
        {
            get { return this.processorId; }
        }

        public string Name
        {
            get { return Strings.CommandProcessorNameApprovalRequests; }
        }

        /// <summary>
        /// The order matters: the container must be bound first, because the ownership update,
        /// notification settings and retention accessors all read it or its path.
        /// </summary>
        public void Init(InitializationContext context)
        {
            InitContainer(context);

            // A missing RestoreConfigurationInfo is treated like a false flag, so ownership is
            // only reassigned after a restore that included approval requests.
            if (context.RestoreConfigurationInfo?.RestoreApprovalRequests ?? false)
            {
                // Seizes unprocessed requests whose recorded owner host is no longer a known
                // instance.
                this.UpdateApprovalRequestOwnership();
            }

            SendingNotification += SendingNotificationHandler;

            PipelineProcessor.CommandQuit += this.OnCommandQuit;
            // taskClient is registered only when this event fires, so its tasks start after the
            // pipeline is ready.
            PipelineProcessor.PipelineProcessorInitialized += this.OnPipelineProcessorInitialized;

            TaskManager.Instance.RegisterClient(notifierTaskClient);

            // Starts the periodic approver-stamping work that PreprocessApprovalRequest also
            // triggers per request.
            ApproverStamper.InitPeriodicalTask();
        }

        /// <summary>
        /// Undoes Init: it unregisters both task clients and the well-known container, detaches the
        /// three handlers and clears the container. A later InitContainer call binds it again,
        /// because it only acts when the field is null.
        /// </summary>
        public void Shutdown()
        {
            TaskManager.Instance.UnregisterClient(taskClient);
            TaskManager.Instance.UnregisterClient(notifierTaskClient);

            WellKnownContainerManager.UnregisterWellKnownContainer("ApprovalRequests");

            PipelineProcessor.CommandQuit -= this.OnCommandQuit;
            PipelineProcessor.PipelineProcessorInitialized -= this.OnPipelineProcessorInitialized;

            SendingNotification -= SendingNotificationHandler;

            lock (requestsContainerLock)
            {
                requestsContainer = null;
            }
        }

        /// <summary>
        /// Throws on a null command. The read-only attribute check comes first and applies to any
        /// set-properties command. It only marks the command failed, so processing then continues
        /// into the type dispatch below.
        /// </summary>
        public void Preprocess(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // This runs before PreInspectCommand, so it also covers set-properties commands that
            // none of the branches below handles.
            if (command.Action.IsOperationOfType(command.TargetObject, "set properties"))
            {
                // This condition doesn't fully ensure that we get this very command (e.g. there's always a possibility
                // that a custom command processor allows a custom command to pass without setting processor or action
                // names), but this is going to be fine since we're just trying to unblock certain users/admins.
                this.EnsureReadOnlyAttributesNotBeingChanged(command);
            }

            // In the preprocess phase, PreInspectCommand returns true only for the three operation
            // types tested below. It throws on a command without a target or action, and returns
            // false for everything else.
            if (!this.PreInspectCommand(command, true))
            {
                return;
            }

            if (command.Action.IsOperationOfType(command.TargetObject, "approval request"))
            {
                PreprocessApprovalRequest(command);
            }
            else if (command.Action.IsOperationOfType(command.TargetObject, "process approval request"))
            {
                this.HandleApprovalRequestProcessing(command);
            }
            else if (command.Action.IsOperationOfType(command.TargetObject, "modify action to approve"))
            {
                this.EnsureCanModifyActionToApprove(command);
            }
            else
            {
                // PreInspectCommand has already accepted only these three types, so this is
                // reached only if a type test answers differently on the second call.
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// In this phase PreInspectCommand passes only "approval request" commands, so the other
        /// two types get no postprocessing.
        /// </summary>
        public void Postprocess(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (!this.PreInspectCommand(command, false))
            {
                return;
            }

            // A command left suspended by PreprocessApprovalRequest is skipped here; only
            // completed or failed commands reach PostprocessApprovalRequest.
            if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED)
            {
                return;
            }

            PostprocessApprovalRequest(command);
        }

        /// <summary>
        /// Reads the shared container under the lock. It returns null before Init and after
        /// Shutdown, so callers such as PreprocessApprovalRequest need Init to have run.
        /// </summary>
        public static IADsContainer RequestsContainer
        {
            get
            {
                lock (requestsContainerLock)
                {
                    return requestsContainer;
                }
            }
        }

        /// <summary>
        /// Each read refreshes the single attribute from the directory through GetRetentionPeriod,
        /// so a cached value is never returned. An absent attribute reads as -1. The private setter
        /// is used only by EnsureRetentionPeriodSpecified.
        /// </summary>
        public static int ProcessedApprovalRetentionPeriod
        {
            get
            {
                return GetRetentionPeriod("adm-ProcessedApprovalRetentionPeriod");
            }
            private set
            {
                SetRetentionPeriod("adm-ProcessedApprovalRetentionPeriod", value);
            }
        }

        /// <summary>
        /// Same pattern as ProcessedApprovalRetentionPeriod, on adm-PendingApprovalRetentionPeriod.
        /// </summary>
        public static int PendingApprovalRetentionPeriod
        {
            get
            {
                return GetRetentionPeriod("adm-PendingApprovalRetentionPeriod");
            }
            private set
            {
                SetRetentionPeriod("adm-PendingApprovalRetentionPeriod", value);
            }
        }

        #endregion

        #region Notification

        /// <summary>
        /// Throws on a null request. It resolves the requestor and target, treating a missing
        /// attribute or deleted object as null, and asks the approvers info for the current
        /// approver list. Before any mail is sent, it appends Guid.Empty bytes to
        /// adm-NotifiedApproversGuid. Each approver whose mail is later sent gets its own GUID
        /// appended through MarkApproverAsNotified.
        /// </summary>
        public static void NotifyApprovers(IAdmApprovalRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            IAdmObject requestor;
            try
            {
                requestor = (IAdmObject)request.Requestor;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Only a missing property or a deleted object becomes a null requestor. Any other
                // COM error propagates, and the thread-pool wrapper logs it.
                if (
                    ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND ||
                    ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT)
                    )
                {
                    requestor = null;
                }
                else
                {
                    throw;
                }
            }

            IAdmTop targetObject;
            try
            {
                targetObject = request.TargetObject;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (
                    ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND ||
                    ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT)
                    )
                {
                    targetObject = null;
                }
                else
                {
                    throw;
                }
            }

            // The requestor and target passed here may be null, so GetApproversEx must work out
            // the list without them.
            var approvers = ((IAdmRequestApproversInfo2)request.GetApproversInfo()).GetApproversEx(requestor, targetObject);

            const string propertyName = "adm-NotifiedApproversGuid";
            IAdmObject adsiRequest = (IAdmObject)request;
            // The append is made through the request's non-pipelined view and committed with
            // SetInfoEx for that one attribute only.
            adsiRequest = adsiRequest.AsNonPipelined();
            ((IADs)adsiRequest).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, propertyName, new object[] { Guid.Empty.ToByteArray() });
            adsiRequest.SetInfoEx(new object[] { propertyName });

            NotifyApprovers(request, requestor, approvers);
        }

        /// <summary>
        /// Throws on a null request or approvers. It returns at once when submitted notifications
        /// are off or have all-empty templates. The shared data (description, attachments, request
        /// time, reason) is built once, then each approver gets a separate mail built in that
        /// approver's culture.
        /// </summary>
        public static void NotifyApprovers(IAdmApprovalRequest request, IAdmObject requestor, IAdmApprovers approvers)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (approvers == null)
            {
                throw new ArgumentNullException("approvers");
            }

            EmailNotificationSettings notificationSettings = new EmailNotificationSettings();
            if (!notificationSettings.SubmittedNotificationEnabled)
            {
                return;
            }

            // The style string is computed once from the configured font and reused in every HTML
            // fragment of every mail in this call.
            var textStyle = notificationSettings.GetHtmlTextStyle();
            // Built before the per-approver culture switch, so its request time and description
            // use the service thread's culture, not the approver's.
            ApprovalRequestNotificationInfo notificationInfo = new ApprovalRequestNotificationInfo(request, textStyle);

            string requestorInfo;
            bool scheduledTask = false;
            if (requestor != null)
            {
                // The class comparison is case-insensitive; a scheduled-task requestor is shown by
                // name only and never gets a web link.
                scheduledTask = StringComparer.CurrentCultureIgnoreCase.Equals(((IADs)requestor).Class, "adm-ScheduledTask");
            }

            if (requestor != null)
            {
                requestorInfo = ObjectNameHelper.GetObjectName(requestor);
                if (scheduledTask)
                {
                    // For a scheduled task, the name is wrapped in the localized template, so its
                    // text is fixed here in the service culture.
                    requestorInfo = string.Format(CultureInfo.CurrentCulture, MailStrings.ApprovalRequestorScheduledTaskTemplate, requestorInfo);
                }
            }
            else
            {
                requestorInfo = Strings.NotAvailable;
            }

            XmlEncoder encoder = new XmlEncoder();
            string utcRequestDateValue = encoder.XmlElementTextEncode(notificationInfo.RequestTime);
            IAdmObject nonPipelinedRequest = ((IAdmObject)request).AsNonPipelined();

            // The reason is optional. When it is null, both reason values stay empty and both
            // labels stay null, so the builders leave out the reason row.
            OperationReasonInfo operationReason = ((IAdmApprovalRequest5)request).OperationReason;

            string htmlReasonValue = string.Empty;
            string plainReasonValue = string.Empty;
            string htmlReasonLabel = null;
            string plainReasonLabel = null;
            if (operationReason != null)
            {
                htmlReasonValue = encoder.XmlElementTextEncode(operationReason.Value);
                plainReasonValue = operationReason.Value;

                // An empty label leaves both labels null, and the builders then fall back to the
                // generic Reason caption.
                if (!string.IsNullOrEmpty(operationReason.Label))
                {
                    htmlReasonLabel = encoder.XmlElementTextEncode(operationReason.Label);
                    plainReasonLabel = operationReason.Label;
                }
            }

            // Null entries are skipped. A deleted approver is skipped silently. An approver
            // without a mail attribute is logged by name, and any other read failure is logged
            // with its exception. Mailing then continues with the next approver.
            foreach (IAdmObject approver in approvers)
            {
                if (approver == null)
                {
                    continue;
                }

                string approverEmail;
                try
                {
                    approverEmail = (string)((IADs)approver).Get("mail");
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    if (ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                    {
                        continue;
                    }

                    if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                    {
                        string objectName = ObjectNameHelper.GetObjectNameForErrorMessage((IADs)approver);
                        Logger.Log(SystemLog.LogMessagesService.ErrorEmailForApproverIsNotSpecified, objectName);
                        continue;
                    }

                    Logger.Log(SystemLog.LogMessagesService.ErrorEmailForApproverIsNotSpecified, new SystemLog.LogMessageOptions() { Exception = ex });
                    continue;
                }

                // Strings built inside this block use the approver's culture, and disposing the
                // context at the end of each iteration restores the previous culture.
                using (ChangeCurrentCultureContext cultureContext = ChangeCurrentCultureContext.CreateForObject(approver))
                {
                    string cancelRequestOriginalUrl;
                    string requestorOriginalLink = string.Empty;
                    string requestorLink;
                    string requestorForTextEmail = string.Empty;
                    string approveRequestLink = null;
                    string denyRequestLink = null;
                    WebUIService defaultWebService = WebUIService.DefaultService;
                    // Links are only possible when a default web service with a base URI exists.
                    // Otherwise the requestor is shown as plain encoded text and the request link
                    // is empty.
                    if (defaultWebService != null && defaultWebService.ApplicationBaseUri != null)
                    {
                        if (requestor != null)
                        {
                            if (scheduledTask)
                            {
                                requestorLink = encoder.XmlElementTextEncode(requestorInfo);
                            }
                            else
                            {
                                // The same show-object URL feeds both the HTML link and the
                                // plain-text link for the requestor.
                                string requestorInfoLink = defaultWebService.GetShowObjectUrl(requestor);

                                requestorLink = encoder.XmlElementTextEncode(requestorInfo);
                                requestorOriginalLink = requestorInfoLink;
                                requestorForTextEmail = requestorInfoLink;
                            }
                        }
                        else
                        {
                            // Unlike the other branches this value is not passed through the
                            // encoder.
                            requestorLink = Strings.NotAvailable;
                        }

                        // Approve and deny links need both the setting and encryption data on the
                        // request. Without either, only the view-request URL is produced.
                        ApprovalRequestEncryptionData encryptionData = ((IApprovalRequestEncryptionDataHolder)nonPipelinedRequest).GetEncryptionData();
                        if (notificationSettings.ApproveDenyLinksEnabled && encryptionData != null)
                        {
                            Guid approverGuid = approver.ObjectInfo.ObjectGuid;
                            Guid requestGuid = nonPipelinedRequest.ObjectInfo.ObjectGuid;
                            ApprovalRequestTokenParams approvalRequestTokenParams = new ApprovalRequestTokenParams(approverGuid, requestGuid);

                            // The token combines the approver's GUID and the request's GUID, so
                            // each approver receives distinct approve and deny URLs for the same
                            // request.
                            string path = ApprovalRequestTokenBuilder.Build(approvalRequestTokenParams, encryptionData);
                            approveRequestLink = defaultWebService.GetApproveRequestUrl(path);
                            denyRequestLink = defaultWebService.GetDenyRequestUrl(path);
                            // Both branches set cancelRequestOriginalUrl to the request's
                            // show-object URL. It becomes the RequestLink parameter of both mails.
                            cancelRequestOriginalUrl = defaultWebService.GetShowObjectUrl((IAdmTop)request);
                        }
                        else
                        {
                            cancelRequestOriginalUrl = defaultWebService.GetShowObjectUrl((IAdmTop)request);
                        }
                    }
                    else
                    {
                        requestorLink = encoder.XmlElementTextEncode(requestorInfo);
                        // With no web UI, the request link is empty. The HTML builder then omits
                        // the link section, but the text builder still formats its link template.
                        cancelRequestOriginalUrl = string.Empty;
                    }

                    string targetObjectTitle = string.Empty;
                    string targetObjectLink = string.Empty;
                    string targetObjectOriginalLink = string.Empty;
                    string targetObjectOriginalInfoLinkInText = string.Empty;
                    string targetObjectTitleInText = string.Empty;
                    string targetObjectNameInText = string.Empty;
                    // TargetObjectInfo is null only when the target is gone and the request is a
                    // create operation. Then every target field stays empty and both builders skip
                    // the target row.
                    if (notificationInfo.TargetObjectInfo != null)
                    {
                        targetObjectTitle = notificationInfo.TargetObjectInfo.BuildTargetObjectTitleHtml(encoder);
                        targetObjectLink = notificationInfo.TargetObjectInfo.BuildTargetObjectNameHtml(encoder);
                        targetObjectOriginalLink = notificationInfo.TargetObjectInfo.BuildTargetObjectLinkHtml(defaultWebService);
                        targetObjectTitleInText = notificationInfo.TargetObjectInfo.BuildTargetObjectTitleText();
                        targetObjectNameInText = notificationInfo.TargetObjectInfo.BuildTargetObjectNameText();
                        targetObjectOriginalInfoLinkInText = notificationInfo.TargetObjectInfo.BuildTargetObjectLinkText(defaultWebService);
                    }

                    // Positional order for CreateNotifyApproverParams: description, reason label,
                    // reason, requestor name, requestor link, target title, name, link, request
                    // time, request link, approve link, deny link. The text set takes the plain
                    // description, reason and target strings.
                    EmailParameters textParams = EmailParameters.CreateNotifyApproverParams(
                        notificationInfo.OperationDescription,
                        plainReasonLabel,
                        plainReasonValue,
                        requestorLink,
                        requestorForTextEmail,
                        targetObjectTitleInText,
                        targetObjectNameInText,
                        targetObjectOriginalInfoLinkInText,
                        notificationInfo.RequestTime,
                        cancelRequestOriginalUrl,
                        approveRequestLink,
                        denyRequestLink);

                    // The HTML set uses the encoded description, reason and target strings and the
                    // encoded request time, while sharing the same URLs as the text set.
                    EmailParameters htmlParams = EmailParameters.CreateNotifyApproverParams(
                        notificationInfo.OperationDescriptionHtml,
                        htmlReasonLabel,
                        htmlReasonValue,
                        requestorLink,
                        requestorOriginalLink,
                        targetObjectTitle,
                        targetObjectLink,
                        targetObjectOriginalLink,
                        utcRequestDateValue,
                        cancelRequestOriginalUrl,
                        approveRequestLink,
                        denyRequestLink);

                    // Since C# 5 each foreach iteration has its own loop variable, so each
                    // callback records the approver it was created for. It runs only from the send
                    // handler.
                    Action notificationProcessed = delegate()
                    {
                        MarkApproverAsNotified(request, approver);
                    };

                    // The builder rebinds the approver under the requestor's client context, so
                    // template value references are resolved as the requestor would see them.
                    EmailNotificationBuilder notificationBuilder = new ApproverEmailNotificationBuilder(notificationSettings, approver, requestor, htmlParams, textParams);
                    MailMessage message = CreateMailMessage(approverEmail, notificationBuilder, notificationInfo.Attachments);

                    // Raised synchronously on the current thread, which here is the thread-pool
                    // thread queued by PreprocessApprovalRequest.
                    OnSendingNotification(new SendApprovalNotificationEventArgs(message, notificationProcessed));
                }
            }

            encoder.Close();
        }

        /// <summary>
        /// WaitCallback entry point queued by PreprocessApprovalRequest. An exception left
        /// unhandled on a thread-pool thread ends the .NET process, so every exception is caught
        /// and logged, including the invalid casts and argument checks of the inner overload.
        /// </summary>
        private static void NotifyApprovers(object objRequest)
        {
            if (objRequest == null)
            {
                return;
            }

            try
            {
                NotifyApprovers((IAdmApprovalRequest)objRequest);
            }
            catch (Exception ex)
            {
                Logger.Log(SystemLog.LogMessagesService.ErrorFailedToSendApprovalInvitation, new SystemLog.LogMessageOptions() { Exception = ex });
            }
        }

        /// <summary>
        /// Thread-pool entry point queued by PostprocessApprovalRequest with a cloned request. Like
        /// the approver wrapper, it logs any exception instead of letting it escape.
        /// </summary>
        private static void NotifyRequestor(object objRequest)
        {
            if (objRequest == null)
            {
                return;
            }

            try
            {
                NotifyRequestor((IAdmApprovalRequest)objRequest);
            }
            catch (Exception ex)
            {
                Logger.Log(SystemLog.LogMessagesService.ErrorFailedToSendApprovalRequestProcessedNotification, new SystemLog.LogMessageOptions() { Exception = ex });
            }
        }

        /// <summary>
        /// It exits quietly when the requestor is missing or deleted, or when the requestor
        /// processed their own approved request. It also exits when the requestor has no mail
        /// address or the notification for this state is disabled. Otherwise it builds one mail in
        /// the requestor's culture with no success callback.
        /// </summary>
        private static void NotifyRequestor(IAdmApprovalRequest request)
        {
            IAdmObject requestor;

            try
            {
                requestor = (IAdmObject)request.Requestor;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                {
                    return;
                }

                if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    return;
                }

                throw;
            }

            if (requestor == null)
            {
                // Requestor is probably deleted, so there's no one to notify
                return;
            }

            // Precondition: the request has been processed. PostprocessApprovalRequest cancels a
            // still-pending request before queuing this call, so the check holds on that path.
            if (request.ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)
            {
                throw new InvalidOperationException();
            }

            IAdmObject approver;
            try
            {
                approver = (IAdmObject)request.ProcessedBy;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (
                    ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT)
                    ||
                    ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    approver = null;
                }
                else
                {
                    throw;
                }
            }

            // For example, a requestor who is also one of the approvers and approves their own
            // request gets no "approved" mail. A denial or cancel by the same person is still
            // mailed.
            if (request.ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED &&
                approver != null &&
                AdsiHelper.IsEqualObject(requestor, approver))
            {
                // If requestor approved their request (because there is approval
                // from anyone of the approvers), do not send them a notification.
                return;
            }

            string requestorEmail;

            // A missing mail attribute is logged without the exception and any other COM failure
            // with it. Both end the notification, since there is no address to send to.
            try
            {
                requestorEmail = (string)((IADs)requestor).Get("mail");
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                string objectName = ObjectNameHelper.GetObjectNameForErrorMessage((IADs)requestor);
                if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    Logger.Log(SystemLog.LogMessagesService.ErrorEmailForApprovalRequestorIsNotSpecified, objectName);
                }
                else
                {
                    Logger.Log(SystemLog.LogMessagesService.ErrorEmailForApprovalRequestorIsNotSpecified, objectName, new SystemLog.LogMessageOptions() { Exception = ex });
                }
                return;
            }

            EmailNotificationSettings notificationSettings = new EmailNotificationSettings();
            // The check comes after the mail lookup, so a requestor without an address is logged
            // even when this notification type is disabled.
            if (!notificationSettings.ProcessedNotificationEnabled(request.ApprovalState))
            {
                return;
            }

            using (ChangeCurrentCultureContext cultureContext = ChangeCurrentCultureContext.CreateForObject(requestor))
            {
                // Unlike the approver path, the shared info is built inside the requestor's
                // culture context.
                var textStyle = notificationSettings.GetHtmlTextStyle();
                ApprovalRequestNotificationInfo notificationInfo = new ApprovalRequestNotificationInfo(request, textStyle);

                string approverInfo;
                if (approver != null)
                {
                    approverInfo = ObjectNameHelper.GetObjectName(approver);
                }
                else
                {
                    approverInfo = Strings.NotAvailable;
                }

                // The state picks the caption of the processed-by row; states other than approved,
                // denied or canceled get the generic processed caption.
                string action;
                if (request.ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED)
                {
                    action = MailStrings.ApprovalRequestApprovedBy;
                }
                else if (request.ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED)
                {
                    action = MailStrings.ApprovalRequestDeniedBy;
                }
                else if (request.ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED)
                {
                    action = MailStrings.ApprovalRequestCanceledBy;
                }
                else
                {
                    action = MailStrings.ApprovalRequestProcessedBy;
                }

                string processedByLink = null;
                string processedByOriginalLink = string.Empty;
                string actionHtml;
                string actionPlain;

                string requestLink = null;
                string requestLinkOriginal = string.Empty;

                XmlEncoder encoder = new XmlEncoder();
                WebUIService defaultWebService = WebUIService.DefaultService;

                // Without a web UI or a known approver, the mail shows the approver as plain
                // encoded text and has no request link.
                if (defaultWebService == null ||
                    defaultWebService.ApplicationBaseUri == null ||
                    approver == null)
                {
                    actionHtml = encoder.XmlElementTextEncode(action);
                    processedByLink = encoder.XmlElementTextEncode(approverInfo);
                    actionPlain = action;

                    requestLink = string.Empty;
                }
                else
                {
                    string processedByInfoLink = defaultWebService.GetShowObjectUrl(approver);

                    actionHtml = encoder.XmlElementTextEncode(action);
                    processedByLink = encoder.XmlElementTextEncode(approverInfo);
                    processedByOriginalLink = processedByInfoLink;
                    actionPlain = action;

                    // In the text mail, the approver's show-object URL is what follows the
                    // approver name as "name | URL".
                    requestLinkOriginal = processedByInfoLink;
                    requestLink = defaultWebService.GetShowObjectUrl((IAdmTop)request);
                }

                // Denied and canceled requests read the denial or cancel reason, and approved ones
                // read the approving reason. A missing attribute yields no reason row instead of
                // an error.
                string reason;
                if (
                    request.ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED ||
                    request.ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED)
                {
                    try
                    {
                        reason = request.DenialOrCancelingReason;
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                        {
                            reason = null;
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
                else
                {
                    try
                    {
                        reason = ((IAdmApprovalRequest4)request).ApprovingReason;
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                        {
                            reason = null;
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                string reasonHtml;
                string reasonPlain;

                if (string.IsNullOrEmpty(reason))
                {
                    reasonHtml = string.Empty;
                    reasonPlain = string.Empty;
                }
                else
                {
                    // Only trailing space characters are removed, so "Not needed   " becomes "Not
                    // needed", while tabs and line breaks stay.
                    reason = reason.TrimEnd(' ');
                    reasonHtml = encoder.XmlElementTextEncode(reason);
                    reasonPlain = reason;
                }

                string targetObjectTitle = string.Empty;
                string targetObjectLink = string.Empty;
                string targetObjectOriginalLink = string.Empty;
                string targetObjectOriginalLinkInText = string.Empty;
                string targetObjectTitleInText = string.Empty;
                string targetObjectNameInText = string.Empty;
                if (notificationInfo.TargetObjectInfo != null)
                {
                    targetObjectTitle = notificationInfo.TargetObjectInfo.BuildTargetObjectTitleHtml(encoder);
                    targetObjectLink = notificationInfo.TargetObjectInfo.BuildTargetObjectNameHtml(encoder);
                    targetObjectOriginalLink = notificationInfo.TargetObjectInfo.BuildTargetObjectLinkHtml(defaultWebService);
                    targetObjectTitleInText = notificationInfo.TargetObjectInfo.BuildTargetObjectTitleText();
                    targetObjectNameInText = notificationInfo.TargetObjectInfo.BuildTargetObjectNameText();
                    targetObjectOriginalLinkInText = notificationInfo.TargetObjectInfo.BuildTargetObjectLinkText(defaultWebService);
                }

                // CreateNotifyRequesterParams takes description, reason, processed-by title, name,
                // link, target title, name, link, time and request link. So the action caption
                // becomes the row title, the encoded approver name becomes the name, and
                // requestLinkOriginal becomes the approver link.
                EmailParameters textParams = EmailParameters.CreateNotifyRequesterParams(
                    notificationInfo.OperationDescription,
                    reasonPlain,
                    actionPlain,
                    processedByLink,
                    requestLinkOriginal,
                    targetObjectTitleInText,
                    targetObjectNameInText,
                    targetObjectOriginalLinkInText,
                    notificationInfo.RequestTime,
                    requestLink);

                EmailParameters htmlParams = EmailParameters.CreateNotifyRequesterParams(
                    notificationInfo.OperationDescriptionHtml,
                    reasonHtml,
                    actionHtml,
                    processedByLink,
                    processedByOriginalLink,
                    targetObjectTitle,
                    targetObjectLink,
                    targetObjectOriginalLink,
                    encoder.XmlElementTextEncode(notificationInfo.RequestTime),
                    requestLink);

                // Closed before the builders run; each builder owns its own encoder.
                encoder.Close();

                EmailNotificationBuilder notificationBuilder = new RequesterEmailNotificationBuilder(notificationSettings, requestor, approver, htmlParams, textParams, request.ApprovalState);
                MailMessage message = CreateMailMessage(requestorEmail, notificationBuilder, notificationInfo.Attachments);

                // No success callback: requestor mails are not recorded anywhere after sending.
                OnSendingNotification(new SendApprovalNotificationEventArgs(message, null));
            }
        }

        /// <summary>
        /// Called from OnCommandQuit for an approved chain that logged an error. The requestor is
        /// read without a guard, so a COM error there propagates to the caller. A missing mail
        /// address is logged and ends the method before any settings are read.
        /// </summary>
        private static void NotifyAboutErrors(ICommand initialCommand, IAdmApprovalRequest request)
        {
            IAdmObject requestor = (IAdmObject)request.Requestor;

            string requestorEmail;
            try
            {
                requestorEmail = (string)((IADs)requestor).Get("mail");
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                string objectName = ObjectNameHelper.GetObjectNameForErrorMessage((IADs)requestor);
                if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    Logger.Log(SystemLog.LogMessagesService.ErrorEmailForRequestorOfFailedOperationIsNotSpecified, objectName);
                }
                else
                {
                    Logger.Log(SystemLog.LogMessagesService.ErrorEmailForRequestorOfFailedOperationIsNotSpecified, objectName, new SystemLog.LogMessageOptions() { Exception = ex });
                }
                return;
            }

            IAdmObject approver;
            try
            {
                approver = (IAdmObject)request.ProcessedBy;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT) ||
                    ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    approver = null;
                }
                else
                {
                    throw;
                }
            }

            EmailNotificationSettings notificationSettings = new EmailNotificationSettings();
            // Skips the mail when failed-operation notifications are disabled or all three of
            // their templates are empty.
            if (!notificationSettings.FailedNotificationEnabled)
            {
                return;
            }

            using (ChangeCurrentCultureContext cultureContext = ChangeCurrentCultureContext.CreateForObject(requestor))
            {
                // Only errors and warnings logged at or after the suspension point are collected.
                // An empty result means nothing worth reporting happened after approval, so no
                // mail is sent.
                List<NotificationLogEntry> errorStories = CollectErrorsFromExecutionLog(initialCommand);

                if (errorStories.IsNullOrEmpty())
                {
                    return;
                }

                // Attachments and the description come from the command that actually ran, not
                // from the stored request, so they reflect the executed operation.
                string targetObjectClassName = AdsiHelper.GetObjectClassName(initialCommand.TargetObject);
                EmailNotificationAttachments notificationAttachments = GetNotificationAttachments(initialCommand.Action, targetObjectClassName);

                OperationDescriptionBuilder operationDescriptionBuilder = OperationDescriptionBuilder.CreateFromCommand(initialCommand);
                operationDescriptionBuilder.SetAttachments(notificationAttachments);
                operationDescriptionBuilder.SetTargetObjectType(targetObjectClassName);
                operationDescriptionBuilder.SetTextStyle(notificationSettings.GetHtmlTextStyle());

                string operationDescriptionText = operationDescriptionBuilder.GetPlain();
                string operationDescriptionHtml = operationDescriptionBuilder.GetHtml();

                EmailNotificationBuilder notificationBuilder = new ErrorEmailNotificationBuilder(notificationSettings, requestor, approver, operationDescriptionText, operationDescriptionHtml, errorStories);
                MailMessage message = CreateMailMessage(requestorEmail, notificationBuilder, notificationAttachments);

                OnSendingNotification(new SendApprovalNotificationEventArgs(message, null));
            }
        }

        /// <summary>
        /// Returns null for actions that are not set-properties. Otherwise it returns a collection,
        /// possibly empty, holding every octet-string property whose schema syntax is Image or
        /// Binary, tagged with the object type for display-name lookup.
        /// </summary>
        private static EmailNotificationAttachments GetNotificationAttachments(IAdmAction action, string objectType)
        {
            IAdmSetPropertiesAction setPropertiesAction = action as IAdmSetPropertiesAction;
            if (setPropertiesAction == null)
            {
                return null;
            }

            IAdmPropertyList propertyList = setPropertiesAction.PropertyList;

            EmailNotificationAttachments notificationAttachments = new EmailNotificationAttachments();
            for (int i = 0; i < propertyList.PropertyCount; i++)
            {
                IADsPropertyEntry item = (IADsPropertyEntry)propertyList.Item(i);
                if (item.ADsType == ADSTYPEENUM.ADSTYPE_OCTET_STRING)
                {
                    Daldalio.Adaxes.Directory.Schema.Syntax syntax = ServiceDirectorySchemaProvider.Schema.GetAttributeSyntax(item.Name);
                    if (syntax.Type == SyntaxType.Image || syntax.Type == SyntaxType.Binary)
                    {
                        notificationAttachments.Add(item, objectType);
                    }
                }
            }
            return notificationAttachments;
        }

        /// <summary>
        /// Splits the attachments into linked resources and regular attachments. Each list is
        /// created only on first use, so a mail without either kind gets null rather than an empty
        /// array. The subject and both bodies are built here, so template-resolution failures
        /// surface in this call.
        /// </summary>
        private static MailMessage CreateMailMessage(string email, EmailNotificationBuilder builder, EmailNotificationAttachments attachments)
        {
            List<MailLinkedResource> linkedResources = null;
            List<MailAttachment> regularAttachments = null;
            if (attachments != null)
            {
                foreach (EmailNotificationAttachment attachment in attachments)
                {
                    MailAttachment mailAttachment = attachment.ToMailAttachment();

                    // The HTML from BuildAttachmentsHtml refers to images as "cid:" plus the
                    // attachment's ResourceId, which is how inline images are tied to these
                    // resources.
                    if (mailAttachment is MailLinkedResource linkedResource)
                    {
                        if (linkedResources == null)
                        {
                            linkedResources = new List<MailLinkedResource>();
                        }
                        linkedResources.Add(linkedResource);
                    }
                    else
                    {
                        if (regularAttachments == null)
                        {
                            regularAttachments = new List<MailAttachment>();
                        }
                        regularAttachments.Add(mailAttachment);
                    }
                }
            }

            MailMessage mailMessage = new MailMessage()
            {
                To = email,
                Subject = builder.BuildNotificationSubject(),
                TextBody = builder.BuildEmailBodyText(),
                HtmlBody = builder.BuildEmailBodyHtml(),
                LinkedResources = linkedResources?.ToArray(),
                Attachments = regularAttachments?.ToArray()
            };

            return mailMessage;
        }

        /// <summary>
        /// With no subscriber, the message is built but silently dropped.
        /// </summary>
        private static void OnSendingNotification(SendApprovalNotificationEventArgs args)
        {
            if (SendingNotification != null)
            {
                SendingNotification(null, args);
            }
        }

        /// <summary>
        /// Runs for every command that quits; only commands recorded by
        /// SaveInfoForErrorNotification pass the lookup. The dictionary is locked only around each
        /// access, so NotifyAboutErrors can build and send a mail without blocking other threads
        /// that record or remove entries.
        /// </summary>
        private void OnCommandQuit(object sender, CommandEventArgs e)
        {
            ICommand command = e.Command;
            if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED)
            {
                return;
            }

            IAdmApprovalRequest approvalRequest;
            lock (this.approvedCommands)
            {
                if (!this.approvedCommands.TryGetValue(command.Id, out approvalRequest))
                {
                    return;
                }
            }

            // An entry without errors is removed at once; nothing is mailed for it.
            if (command.ExecutionLog.FirstErrorEntry == null)
            {
                lock (this.approvedCommands)
                {
                    this.approvedCommands.Remove(command.Id);
                }
                return;
            }

            NotifyAboutErrors(command, approvalRequest);

            lock (this.approvedCommands)
            {
                this.approvedCommands.Remove(command.Id);
            }
        }

        /// <summary>
        /// Only format, invalid-operation and SMTP exceptions are caught, and each is logged with
        /// the recipient address. The finally block runs the success callback whenever none of
        /// those three was caught, so the recipient is marked as notified only in that case.
        /// </summary>
        private static void SendingNotificationHandler(object sender, SendApprovalNotificationEventArgs args)
        {
            Exception exception = null;
            try
            {
                MailerFactory.Instance.Create().Send(args.Message);
            }
            catch (FormatException ex)
            {
                exception = ex;
            }
            catch (InvalidOperationException ex)
            {
                exception = ex;
            }
            catch (System.Net.Mail.SmtpException ex)
            {
                exception = ex;
            }
            finally
            {
                if (exception != null)
                {
                    Logger.Log(SystemLog.LogMessagesService.ErrorFailedToSendApprovalRequestNotificationTo, args.Message.To, new SystemLog.LogMessageOptions() { Exception = exception });
                }
                else if (args.OnSuccessfulSend != null)
                {
                    args.OnSuccessfulSend();
                }
            }
        }

        #endregion

        /// <summary>
        /// Resets the whole approval settings object on the given directory object to its defaults,
        /// not only the template attributes.
        /// </summary>
        internal static void SetDefaultNotificationTemplateSettings(IADs settingsADs)
        {
            ApprovalSettingsManager manager = new ApprovalSettingsManager((IAdmObject)settingsADs);
            manager.ResetToDefaults();
        }

        /// <summary>
        /// Appends the approver's GUID bytes to adm-NotifiedApproversGuid and commits just that
        /// attribute. It runs from the send handler after a successful send, on the thread that
        /// raised the event.
        /// </summary>
        private static void MarkApproverAsNotified(IAdmApprovalRequest request, IAdmObject approver)
        {
            IAdmObject request2 = (IAdmObject)request;
            const string propertyName = "adm-NotifiedApproversGuid";
            ((IADs)request2).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, propertyName, new object[] { approver.ObjectInfo.ObjectGuid.ToByteArray() });
            request2.SetInfoEx(new string[] { propertyName });
        }

        /// <summary>
        /// Host names are compared case-insensitively. Each unprocessed request owned by a host
        /// missing from the current instance list is seized with the forcing argument true, and
        /// then marked with this service as successor.
        /// </summary>
        private void UpdateApprovalRequestOwnership()
        {
            HashSet<string> existingInstances = new HashSet<string>(
                AdamInfrastructureQueries.Instance.GetInstancesDnsHostNames(),
                StringComparer.OrdinalIgnoreCase);

            foreach (var request in GetNotProcessedRequests(new string[] { "objectClass", "objectGuid", "adm-SyncRootOwnerDnsHostName" }))
            {
                string requestHostName = request.GetValue<string>("adm-SyncRootOwnerDnsHostName");
                if (!existingInstances.Contains(requestHostName))
                {
                    CrossServiceSyncRoot syncRoot = new CrossServiceSyncRoot(AdmObjectBinder.BindToObject(request));
                    syncRoot.SeizeSyncRoot(true);
                    syncRoot.SetSuccessor();
                }
            }
        }

        /// <summary>
        /// Searches one level under the approval requests container for adm-ApprovalRequest objects
        /// whose adm-RequestProcessed is not true, loading only the listed properties.
        /// </summary>
        public static IEnumerable<Adsi.Search.AdmSearchResult> GetNotProcessedRequests(string[] properties)
        {
            return Adsi.Search.DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("ApprovalRequests"))
                                         .Criteria(Criteria.CreateNot<bool>("adm-RequestProcessed", new[] { true }, "adm-ApprovalRequest"))
                                         .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                                         .AddPropertiesToLoad(properties)
                                         .Build();
        }

        /// <summary>
        /// Records an approved request against the top command of its chain so OnCommandQuit can
        /// mail errors later. It exits without recording when the requestor cannot be read or is
        /// null, when the command runs as an internal trustee, or when a parent command in the
        /// chain is gone. An existing entry for the same top command is overwritten.
        /// </summary>
        private void SaveInfoForErrorNotification(ICommand command, IAdmApprovalRequest request)
        {
            IAdmObject requestor;
            try
            {
                requestor = (IAdmObject)request.Requestor;
            }
            catch
            {
                return;
            }

            if (requestor == null)
            {
                return;
            }

            if (command.ClientContext.AccessToken.IsInternalTrustee)
            {
                return;
            }

            Guid topCommandGuid = GetTopCommandInChain(command.Id);
            if (topCommandGuid == Guid.Empty)
            {
                return;
            }

            lock (this.approvedCommands)
            {
                if (this.approvedCommands.ContainsKey(topCommandGuid))
                {
                    this.approvedCommands[topCommandGuid] = request;
                }
                else
                {
                    this.approvedCommands.Add(topCommandGuid, request);
                }
            }
        }

        /// <summary>
        /// Precondition: the chain is non-empty. Its first id is always kept, and later ids only
        /// while their command is still in the pipeline. For example, chain [A, B, C] with B
        /// already out of the pipeline gives [A, C].
        /// </summary>
        private static IList<Guid> GetCommandsToWait(IList<Guid> commandChain)
        {
            Guid initialCommand = commandChain[0];
            List<Guid> commandsToWait = new List<Guid>(commandChain.Count) { initialCommand };

            for (int i = 1; i < commandChain.Count; i++)
            {
                Guid commandId = commandChain[i];
                ICommand command = PipelineProcessor.CommandQueue.GetCommand(commandId);

                if (command.IsInPipeline)
                {
                    commandsToWait.Add(commandId);
                }
            }

            return commandsToWait;
        }

        /// <summary>
        /// Follows parent links until the queue returns Guid.Empty as parent. For example, C whose
        /// parent is B whose parent is A returns A. Each parent is fetched only to prove it still
        /// exists; a deleted parent ends the walk with Guid.Empty.
        /// </summary>
        private static Guid GetTopCommandInChain(Guid commandId)
        {
            Guid commandGuid = commandId;
            Guid parentCommandId;
            while ((parentCommandId = PipelineProcessor.CommandQueue.GetParentCommandId(commandGuid)) != Guid.Empty)
            {
                try
                {
                    PipelineProcessor.CommandQueue.GetCommand(parentCommandId);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    if (ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                    {
                        // Parent command has been deleted. No need to notify anyone, because nobody can be waiting for the command anymore.
                        return Guid.Empty;
                    }

                    throw;
                }

                commandGuid = parentCommandId;
            }
            return commandGuid;
        }

        /// <summary>
        /// Gathers errors and warnings logged at or after the first entry marked as a suspended
        /// operation. Example log: [I1 info, S suspended with subs W1 warning and E1 error, E2
        /// error] gives [S{W1, E1}, E2]. I1 comes before the flag and holds no errors, so it is
        /// dropped.
        /// </summary>
        private static List<NotificationLogEntry> CollectErrorsFromExecutionLog(ICommand initialCommand)
        {
            bool shouldAddErrors = false;
            List<NotificationLogEntry> errorLogersEntries = new List<NotificationLogEntry>();
            IAdmExecutionLogEntryCollection logEntries = initialCommand.ExecutionLog;

            // If top-level command is a custom command,
            // the actual logic of execution is hidden
            // within the subentries of the custom command's.
            if (initialCommand.Action.IsOperationOfType(initialCommand.TargetObject, "custom command"))
            {
                // Only the first top-level entry is examined for a custom command, and an empty
                // log would throw here.
                logEntries = logEntries[0].SubEntries;
            }

            for (int i = 0; i < logEntries.Count; i++)
            {
                AdmExecutionLogEntry logEntry = (AdmExecutionLogEntry)logEntries[i];

                // The flag stays set for all later entries once raised, whether here or inside the
                // recursive overload through the ref argument.
                if (logEntry.IsSuspendedOperation)
                {
                    shouldAddErrors = true;
                }

                if (shouldAddErrors)
                {
                    if (logEntry.Type == MessageType.Error)
                    {
                        errorLogersEntries.Add(BuildLogEntry(logEntry));
                        continue;
                    }
                    if (logEntry.Type == MessageType.Warning)
                    {
                        errorLogersEntries.Add(BuildLogEntry(logEntry));
                        continue;
                    }
                }

                // Entries that are not flat errors or warnings are searched recursively. The node
                // is kept only if an error, not just a warning, was found somewhere below it.
                bool hasErrorAdded = false;
                NotificationLogEntry entry = CollectErrorsFromExecutionLog(logEntry, ref shouldAddErrors, ref hasErrorAdded);
                if (hasErrorAdded)
                {
                    errorLogersEntries.Add(entry);
                }
            }

            return errorLogersEntries;
        }

        /// <summary>
        /// Builds a node for this entry and attaches its qualifying sub-entries. Once the flag is
        /// set, error and warning sub-entries are added directly, and only errors set
        /// hasErrorAdded. Other sub-entries, including errors seen before the flag, are searched in
        /// turn and attached only when they contain an error.
        /// </summary>
        private static NotificationLogEntry CollectErrorsFromExecutionLog(AdmExecutionLogEntry logEntry, ref bool shouldAddErrors, ref bool hasErrorAdded)
        {
            if (logEntry.IsSuspendedOperation)
            {
                shouldAddErrors = true;
            }

            NotificationLogEntry builtLogEntry = BuildLogEntry(logEntry);
            foreach (AdmExecutionLogEntry subEntry in logEntry.SubEntries)
            {
                if (subEntry.Type == MessageType.Error && shouldAddErrors)
                {
                    builtLogEntry.SubEntries.Add(BuildLogEntry(subEntry));
                    hasErrorAdded = true;
                }
                else if (subEntry.Type == MessageType.Warning && shouldAddErrors)
                {
                    builtLogEntry.SubEntries.Add(BuildLogEntry(subEntry));
                }
                else
                {
                    bool entryError = false;
                    NotificationLogEntry entry = CollectErrorsFromExecutionLog(subEntry, ref shouldAddErrors, ref entryError);
                    if (entryError)
                    {
                        hasErrorAdded = true;
                        builtLogEntry.SubEntries.Add(entry);
                    }
                }
            }

            return builtLogEntry;
        }

        /// <summary>
        /// Copies only the type and message; codes and sources of the log entry are not carried
        /// into the mail.
        /// </summary>
        private static NotificationLogEntry BuildLogEntry(AdmExecutionLogEntry logEntry)
        {
            return new NotificationLogEntry(logEntry.Type, logEntry.Message);
        }

        private void OnPipelineProcessorInitialized(object sender, EventArgs e)
        {
            TaskManager.Instance.RegisterClient(taskClient);
        }

        /// <summary>
        /// Does nothing while a container is already bound. Otherwise it ensures the container
        /// exists and is registered, binds it, fills in missing template settings, applies the
        /// upgrade template update and fills in missing retention periods. Failures of the ensure
        /// steps are wrapped in InitializationException naming the container.
        /// </summary>
        private static void InitContainer(InitializationContext initContext)
        {
            lock (requestsContainerLock)
            {
                if (requestsContainer == null)
                {
                    Adsi.AdsPath path = BackendInfo.GetContainerPath("ApprovalRequests");

                    try
                    {
                        WellKnownContainerManager.EnsureExistsAndRegistered(path, "adm-ApprovalRequestContainer",
                            BackendStrings.BackendContainerDescriptionApprovalRequests, "ApprovalRequests");
                    }
                    catch (Exception ex)
                    {
                        throw new InitializationException(string.Format(CultureInfo.CurrentCulture,
                            Strings.ErrorFailedToCreateContainerTemplate,
                            FormattedMessageUtils.EncloseConfigObjectName("CN=Approval Requests")), ex);
                    }

                    // Must be assigned before the two ensure calls, since both throw
                    // InvalidOperationException while the field is null.
                    requestsContainer = (IADsContainer)Adsi.AdmObjectBinder.BindToObject(path);

                    try
                    {
                        EnsureEmailTemplateSettingsSpecified();
                    }
                    catch (Exception ex)
                    {
                        throw new InitializationException(string.Format(CultureInfo.CurrentCulture,
                            Strings.ErrorFailedToUpdateContainerTemplate,
                            FormattedMessageUtils.EncloseConfigObjectName("CN=Approval Requests")), ex);
                    }

                    // Only on the first start after an upgrade from the version named by that
                    // constant, this overwrites the failed-notification subject, header and footer
                    // with the current resource strings, through a separate binding, whether or
                    // not values were stored.
                    if (initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20192))
                    {
                        IADs requestContainer = (IADs)Adsi.AdmObjectBinder.BindToObject(path);
                        requestContainer.Put("adm-RequestEmailTemplateFailedSubject", MailStrings.ApprovalRequestNotificationFailedSubject);
                        requestContainer.Put("adm-RequestEmailTemplateFailedHeader", MailStrings.ApprovalRequestNotificationFailedHeader);
                        requestContainer.Put("adm-RequestEmailTemplateFailedFooter", MailStrings.ApprovalRequestNotificationFooter);
                        requestContainer.SetInfo();
                    }

                    try
                    {
                        EnsureRetentionPeriodSpecified();
                    }
                    catch (Exception ex)
                    {
                        throw new InitializationException(string.Format(CultureInfo.CurrentCulture,
                            Strings.ErrorFailedToUpdateContainerTemplate,
                            FormattedMessageUtils.EncloseConfigObjectName("CN=Approval Requests")), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Checks 17 template and font attributes and returns as soon as any one exists, so stored
        /// settings are never touched. Only when all are absent, as on a container without
        /// settings, are the defaults written and the event logged. Errors other than
        /// property-not-found propagate.
        /// </summary>
        private static void EnsureEmailTemplateSettingsSpecified()
        {
            if (requestsContainer == null)
            {
                throw new InvalidOperationException();
            }

            lock (requestsContainerLock)
            {
                // Handle upgrade
                string[] templateSettings = new string[]
                {
                    "adm-RequestEmailTemplateInitiatedSubject",
                    "adm-RequestEmailTemplateInitiatedHeader",
                    "adm-RequestEmailTemplateInitiatedFooter",
                    "adm-RequestEmailTemplateApprovedSubject",
                    "adm-RequestEmailTemplateApprovedHeader",
                    "adm-RequestEmailTemplateApprovedFooter",
                    "adm-RequestEmailTemplateDeniedSubject",
                    "adm-RequestEmailTemplateDeniedHeader",
                    "adm-RequestEmailTemplateDeniedFooter",
                    "adm-RequestEmailTemplateCancelledSubject",
                    "adm-RequestEmailTemplateCancelledHeader",
                    "adm-RequestEmailTemplateCancelledFooter",
                    "adm-RequestEmailTemplateFailedSubject",
                    "adm-RequestEmailTemplateFailedHeader",
                    "adm-RequestEmailTemplateFailedFooter",
                    "adm-RequestEmailTemplateFontName",
                    "adm-RequestEmailTemplateFontSize",
                };

                IADs requestsContainerCom = (IADs)requestsContainer;
                foreach (string setting in templateSettings)
                {
                    try
                    {
                        requestsContainerCom.Get(setting);
                        return;
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        if (ex.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                        {
                            throw;
                        }
                    }
                }

                SetDefaultNotificationTemplateSettings(requestsContainerCom);

                Logger.Log(SystemLog.LogMessagesService.DefaultApprovalNotificationSettingsApplied);
            }
        }

        /// <summary>
        /// The getters report an absent attribute as -1, and only those periods get the 365
        /// default. Explicit stored values, including 0, are kept.
        /// </summary>
        private static void EnsureRetentionPeriodSpecified()
        {
            if (requestsContainer == null)
            {
                throw new InvalidOperationException();
            }

            lock (requestsContainerLock)
            {
                if (ProcessedApprovalRetentionPeriod == -1)
                {
                    ProcessedApprovalRetentionPeriod = defaultProcessedApprovalRetentionPeriod;
                }
                if (PendingApprovalRetentionPeriod == -1)
                {
                    PendingApprovalRetentionPeriod = defaultPendingApprovalRetentionPeriod;
                }
            }
        }

        /// <summary>
        /// Throws when the command has no target or action. An "approval request" command is
        /// accepted in both phases but must carry IAdmRequestApprovalAction. "Process approval
        /// request" needs an approval-request target and a set-properties action, and both it and
        /// "modify action to approve" are accepted only in the preprocess phase.
        /// </summary>
        private bool PreInspectCommand(ICommand command, bool preprocess)
        {
            if (command.TargetObject == null || command.Action == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorPipelineProcessorNotEnoughInfoToProcessCommandTemplate, this.Name));
            }

            if (command.Action.IsOperationOfType(command.TargetObject, "approval request"))
            {
                if (!(command.Action is IAdmRequestApprovalAction))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorApprovalRequestActionNotImplExpectedInterfaceTemplate, typeof(IAdmRequestApprovalAction)));
                }

                return true;
            }
            else if (preprocess && command.Action.IsOperationOfType(command.TargetObject, "process approval request"))
            {
                if (!(command.TargetObject is IAdmApprovalRequest))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorProcessApprovalRequestTargetObjectNotImplInterfaceTemplate, typeof(IAdmApprovalRequest)));
                }

                if (!(command.Action is IAdmSetPropertiesAction))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorApprovalRequestActionNotImplExpectedInterfaceTemplate, typeof(IAdmSetPropertiesAction)));
                }

                return true;
            }
            else if (preprocess && command.Action.IsOperationOfType(command.TargetObject, "modify action to approve"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates and commits the request object, then branches. If the requestor qualifies as an
        /// approver, the request is approved and marked processed at once and the command
        /// continues. Otherwise the command is suspended and a waiter moves the chain into the
        /// request once it quits. The service takes ownership, mails approvers on the thread pool
        /// and starts approver stamping.
        /// </summary>
        private static void PreprocessApprovalRequest(ICommand command)
        {
            IAdmRequestApprovalAction3 action = command.Action as IAdmRequestApprovalAction3;
            ICommand commandToApprove = GetCommandToApprove(action);

            try
            {
                // A failure to refresh the operation description is only logged, so the request is
                // still created with whatever description the action holds.
                UpdateOperationDescription(action, commandToApprove);
            }
            catch (Exception ex)
            {
                Logger.Log(SystemLog.LogMessagesService.ErrorUpdateDescriptionOfOperationToApprove, new SystemLog.LogMessageOptions() { Exception = ex });
            }

            // Requires an initialized container; the new object gets a generated RDN and is not
            // stored until SetInfo below.
            IAdmApprovalRequest4 request = (IAdmApprovalRequest4)RequestsContainer.Create("adm-ApprovalRequest", AdsiHelper.GenerateRdn("adm-ApprovalRequest"));

            IAdmObject requestor = command.ClientContext.AccessToken.GetUser();
            request.Requestor = requestor;
            request.SetApproversInfo(action.ApproversInfo);
            request.DescriptionOfOperationToApprove = action.DescriptionOfOperationToApprove;
            request.DescriptionOfOperationToApproveXml = action.DescriptionOfOperationToApproveXml;
            request.TypeNamesOfOperationToApprove = action.TypeNamesOfOperationToApprove;
            request.ApprovalState = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING;

            // The approval command's own id is stored on the request and is also the starting
            // point of the waiting chain fetched later.
            Guid waitingCommandGuid = command.Id;
            ((IADs)request).Put("adm-WaitingCommandGuid", waitingCommandGuid.ToByteArray());

            try
            {
                // If assigning the target fails because it is missing or deleted, the request
                // records no target and keeps going.
                request.TargetObject = command.TargetObject;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND ||
                    ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                {
                    request.TargetObject = null;
                }
                else
                {
                    throw;
                }
            }
            // The parent is bound with the target's client context and pipelined flag, so it is
            // available even when the target itself is not.
            request.TargetObjectParent = AdmObjectBinder.BindToParent(command.TargetObject.ObjectInfo.Path, command.TargetObject.ObjectInfo.ClientContext, command.TargetObject.Pipelined);

            request.ActionToApprove = commandToApprove.Action;

            var displayData = AdmApprovalRequestHelper.BuildOperationDisplayData(commandToApprove.Action, commandToApprove.TargetObject);
            // The display data and the second-format XML name are derived from the command being
            // approved, not from the approval command.
            AdmApprovalRequestHelper.SetDisplayData((IAdmObject)request, displayData);

            var nameXml2 = AdmApprovalRequestHelper.GetOperationNameXml2(commandToApprove.Action, commandToApprove.TargetObject);
            ((IADs)request).Put("adm-DescriptionOfOperationToApproveXml2", nameXml2);

            ((IADs)request).Put("adm-DirectoryTypeOfOperationToApprove", (int)command.TargetObject.DirectoryType);

            // The reason is copied only when the approved action carries one; otherwise the
            // request has no reason attributes.
            OperationReasonInfo operationReason = ((IActionWithReason)commandToApprove.Action).OperationReason;
            if (operationReason != null)
            {
                AdmApprovalRequestHelper.SetOperationReason((IAdmObject)request, operationReason);
            }

            ((IADs)request).SetInfo();

            // Postprocess reads the request back through this property, and a null value there
            // means no postprocessing.
            action.ApprovalRequest = request;

            IAdmRequestApproversInfo2 approversInfo2 = (IAdmRequestApproversInfo2)action.ApproversInfo;

            // The requestor is passed both as candidate approver and as requestor, so a user who
            // is among their own request's approvers is auto-approved.
            if (requestor != null && approversInfo2.IsApproverEx(requestor, requestor, command.TargetObject))
            {
                // Approval goes through a fresh binding made from the path of the request's
                // non-pipelined view, using the command's client context.
                IAdmApprovalRequest3 requestNonPipelined = (IAdmApprovalRequest3)AdmObjectBinder.BindToObject(((IAdmObject)request).AsNonPipelined().ObjectInfo.Path, command.ClientContext);

                requestNonPipelined.Approve();
                ((IADs)requestNonPipelined).Put("adm-RequestProcessed", "TRUE");
                ((IADs)requestNonPipelined).SetInfo();

                string message = Strings.ExecutionLogApprovedAutomatically;
                AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(0, MessageType.Information, message, string.Empty);
                // Logged with code 0 as information; the return below leaves the command
                // unsuspended, so it runs on at once.
                command.ExecutionLog.Add(logEntry);

                return;
            }

            string waitForApprovalMessage = Strings.ExecutionLogSuspendedUntilApproved;
            AdmExecutionLogEntry waitForApprovalLogEntry = new AdmExecutionLogEntry(1, MessageType.ApprovalRequired, waitForApprovalMessage, string.Empty);
            command.ExecutionLog.Add(waitForApprovalLogEntry);

            // Postprocess and OnCommandQuit both ignore suspended commands, so this command skips
            // postprocessing and error tracking while it waits.
            command.State = OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED;

            IList<Guid> commandChain = PipelineProcessor.CommandQueue.GetWaitingCommandChain(waitingCommandGuid);
            // The waiter is not kept in a variable. Its subscription to the static PostCommandQuit
            // event keeps it alive until every awaited command has quit and it unsubscribes.
            new CommandQuitWaiter(GetCommandsToWait(commandChain), delegate
            {
                MoveCommandsToApprovalRequestContainer((IAdmContainer)request, command, commandChain);
            });

            IAdmObject adsRequest = (IAdmObject)request;
            TakeControlOfApprovalRequest(adsRequest);

            // The WaitCallback conversion selects the private object overload, which logs
            // failures. Approvers are mailed after ownership is taken, on a thread-pool thread.
            ThreadPool.QueueUserWorkItem(NotifyApprovers, request);
            ApproverStamper.StampApprovalRequestAsync(adsRequest.ObjectInfo.ObjectGuid);
        }

        /// <summary>
        /// For a create command that sets a non-empty "name", this rewrites the leaf RDN of the
        /// target path when the value differs. For example, "CN=Temp,OU=Sales" with name "New Name"
        /// becomes "CN=New Name,OU=Sales". The description is then regenerated from the updated
        /// command. Only the first name value is used, and the command to approve is changed in
        /// place.
        /// </summary>
        private static void UpdateOperationDescription(IAdmRequestApprovalAction action, ICommand commandToApprove)
        {
            // Change new object name in operation description
            IAdmRequestApprovalAction3 action3 = (IAdmRequestApprovalAction3)action;
            if (commandToApprove.Action.IsOperationOfType(commandToApprove.TargetObject, "create")) // Create action
            {
                IAdmSetPropertiesAction setPropertiesAction = commandToApprove.Action as IAdmSetPropertiesAction;
                if (setPropertiesAction != null)
                {
                    IAdmPropertyList propertyList = setPropertiesAction.PropertyList;
                    // If new object name specified 
                    if (propertyList != null && AdmPropertyList.IsEntryInCache(propertyList, "name"))
                    {
                        string[] newObjectNamesArr = AdsPropertyEntry.ExtractRawValues<string>(
                                                                (IADsPropertyEntry)propertyList.GetPropertyItem("name", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING),
                                                                false);
                        // If new object name's not empty
                        if (newObjectNamesArr.Length > 0 && !string.IsNullOrEmpty(newObjectNamesArr[0]))
                        {
                            string newObjectName = newObjectNamesArr[0];

                            AdsPath path = commandToApprove.TargetObject.ObjectInfo.Path;
                            // If target object path is DN
                            if (path != null && path.PathType == AdsPathType.DN)
                            {
                                DN dn = new DN(path.DN);
                                Rdn rdn = dn.Leaf;
                                // If new RDN and new object name differ
                                if (!StringComparer.InvariantCultureIgnoreCase.Equals(rdn.Value, newObjectName))
                                {
                                    Rdn newRdn = new Rdn(rdn.Type, newObjectName);
                                    DN newDn = new DN(dn.Parent);
                                    newDn.AddLeaf(newRdn);

                                    AdsPath newPath = new AdsPath(path.Server, ((object)newDn).ToString());
                                    commandToApprove.TargetObject.ObjectInfo.Path = newPath;
                                }
                            }
                        }
                    }
                }
            }

            RequestApprovalAction.UpdateDescriptionOfOperationToApprove(action3, commandToApprove);
        }

        /// <summary>
        /// Precondition: the command state is completed or one of the two failed states, otherwise
        /// it throws. A request still pending is canceled with a reason built from the outcome. The
        /// requestor is then mailed on the thread pool, and an approved request is recorded for
        /// later error mail.
        /// </summary>
        private void PostprocessApprovalRequest(ICommand command)
        {
            if (command.State != OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED &&
                command.State != OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE && command.State != OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE)
            {
                throw new InvalidOperationException();
            }

            IAdmRequestApprovalAction2 action = command.Action as IAdmRequestApprovalAction2;

            IAdmApprovalRequest request = null;
            if (action != null)
            {
                request = action.ApprovalRequest;
            }

            if (request == null)
            {
                return;
            }

            // A request still pending when its command ends was never decided. For a failed
            // command, the reason wraps the first error message, with "not available" standing in
            // for an empty one. For a completed command, a fixed not-processed message is used.
            if (request.ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)
            {
                string denyReason;
                switch (command.State)
                {
                    case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE:
                    case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE:
                        if (command.ExecutionLog.FirstErrorEntry != null)
                        {
                            string message = command.ExecutionLog.FirstErrorEntry.Message;
                            if (string.IsNullOrEmpty(message))
                            {
                                message = Strings.NotAvailable;
                            }
                            denyReason = string.Format(CultureInfo.CurrentCulture, Strings.ErrorFailedToProcessApprovalRequestTemplate, message);
                        }
                        else
                        {
                            denyReason = Strings.NotAvailable;
                        }
                        break;
                    default:
                        denyReason = Strings.ErrorApprovalRequestNotProcessed;
                        break;
                }
                request.Cancel(denyReason);
            }

            AdmObject requestObject = request as AdmObject;
            // The clone gives the worker thread its own request object. After the cancel above,
            // the state is no longer pending, so NotifyRequestor's precondition holds.
            ThreadPool.QueueUserWorkItem(new WaitCallback(NotifyRequestor), requestObject.Clone());

            if (request.ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED)
            {
                this.SaveInfoForErrorNotification(command, request);
            }
        }

        /// <summary>
        /// A missing state attribute counts as pending. An already-processed request fails the
        /// command with a message naming who processed it. The new state is read from the first
        /// adm-ApprovalState value, must be a defined enum value and must not be pending. Approve
        /// and deny are then checked with CanApproveOrDeny and cancel with CanCancel. Finally
        /// adm-ProcessedByGuid in the change list is aligned with the caller's GUID.
        /// </summary>
        private void HandleApprovalRequestProcessing(ICommand command)
        {
            IAdmApprovalRequest approvalRequest = command.TargetObject as IAdmApprovalRequest;
            IAdmSetPropertiesAction action = command.Action as IAdmSetPropertiesAction;

            ADM_APPROVALSTATE_ENUM requestState;
            try
            {
                requestState = approvalRequest.ApprovalState;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    requestState = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING;
                }
                else
                {
                    throw;
                }
            }

            if (requestState != ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)
            {
                // BuildApprovalRequestProcessedMessage turns the stored processed-by GUID into a
                // name for the log message.
                string message = BuildApprovalRequestProcessedMessage(requestState, AdsiHelper.GetGuidAttributeValue(command.TargetObject, "adm-ProcessedByGuid"));
                command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
                command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.FromWin32(errorDsUnwillingToPerform), MessageType.Error, message, this.Name));
                return;
            }

            IADsPropertyList propertyList = action.PropertyList;
            IADsPropertyEntry approvalStateEntry = (IADsPropertyEntry)propertyList.Item("adm-ApprovalState");

            // Indexing the property list throws when adm-ApprovalState is absent, so a process
            // command must carry a new state.
            int newApprovalStateInt = ((IADsPropertyValue)((object[])approvalStateEntry.Values)[0]).Integer;
            ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_APPROVALSTATE_ENUM), newApprovalStateInt);

            ADM_APPROVALSTATE_ENUM newApprovalState = (ADM_APPROVALSTATE_ENUM)newApprovalStateInt;
            if (newApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)
            {
                // Asking to set the state back to pending throws, rather than marking the command
                // failed like the checks below.
                throw new ComExceptionBuilder(ComHresult.FromWin32(errorDsUnwillingToPerform), null).CreateException();
            }

            bool isOperationOfApprove = newApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED;
            bool isOperationOfDeny = newApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED;
            bool isOperationOfCancel = newApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED;

            // Approve and deny share one permission test and differ only in the logged message;
            // cancel uses the separate requestor-only test.
            if (isOperationOfApprove && !CanApproveOrDeny(command.ClientContext, approvalRequest))
            {
                command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
                command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.FromWin32(ComHresult.ERROR_ACCESS_DENIED), MessageType.Error, Strings.ErrorNotAllowedToApproveRequest, this.Name));
                return;
            }

            if (isOperationOfDeny && !CanApproveOrDeny(command.ClientContext, approvalRequest))
            {
                command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
                command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.FromWin32(ComHresult.ERROR_ACCESS_DENIED), MessageType.Error, Strings.ErrorNotAllowedToDenyRequest, this.Name));
                return;
            }

            if (isOperationOfCancel && !CanCancel(command.ClientContext, approvalRequest))
            {
                command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
                command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.FromWin32(ComHresult.ERROR_ACCESS_DENIED), MessageType.Error, Strings.ErrorNotAllowedToCancelRequest, this.Name));
                return;
            }

            IADsPropertyEntry processedByEntry;
            try
            {
                processedByEntry = (IADsPropertyEntry)propertyList.Item("adm-ProcessedByGuid");
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    processedByEntry = null;
                }
                else
                {
                    throw;
                }
            }

            byte[] approverOctetsGuid = null;
            // A caller with no user object, or with an empty GUID, leaves approverOctetsGuid null.
            IAdmObject processedBy = command.ClientContext.AccessToken.GetUser();
            if (processedBy != null)
            {
                IAdmObject approverObject = processedBy.GetPipelined<IAdmObject>(false);
                if (approverObject.ObjectInfo.ObjectGuid != Guid.Empty)
                {
                    approverOctetsGuid = approverObject.ObjectInfo.ObjectGuid.ToByteArray();
                }
            }

            // A supplied processed-by value that differs from the caller's GUID is dropped from
            // consideration. When the caller's GUID is known, an UPDATE entry carrying it is put
            // into the list.
            if (processedByEntry != null)
            {
                IADsPropertyValue value = (IADsPropertyValue)((object[])processedByEntry.Values)[0];
                if (ByteArrayComparer.Default.Compare(approverOctetsGuid, (byte[])value.OctetString) != 0)
                {
                    processedByEntry = null;
                }
            }

            if (processedByEntry == null && approverOctetsGuid != null)
            {
                processedByEntry = new AdsPropertyEntry("adm-ProcessedByGuid", ADSTYPEENUM.ADSTYPE_OCTET_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { approverOctetsGuid });
                propertyList.PutPropertyItem(processedByEntry);
            }
        }

        /// <summary>
        /// The action must be exactly ModifyActionToApproveAction, and the applier must accept the
        /// modifications for the caller's context. Either failure marks the command failed with
        /// access denied instead of throwing.
        /// </summary>
        private void EnsureCanModifyActionToApprove(ICommand command)
        {
            ModifyActionToApproveAction action = command.Action as ModifyActionToApproveAction;
            if (action == null)
            {
                command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
                command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.FromWin32(ComHresult.ERROR_ACCESS_DENIED), MessageType.Error, Strings.AccessDenied, this.Name));
                return;
            }

            ActionToApproveModificationApplier modifir = new ActionToApproveModificationApplier(command.TargetObject);
            if (!modifir.CanApplyModifications(action.Modifications, command.ClientContext))
            {
                command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
                command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.FromWin32(ComHresult.ERROR_ACCESS_DENIED), MessageType.Error, Strings.AccessDenied, this.Name));
                return;
            }
        }

        /// <summary>
        /// Picks the template for approved, denied or canceled. Any other state returns a fixed
        /// message with no name. The name is the leaf RDN value of the processor's DN, so
        /// "CN=Approver1,OU=IT" gives "Approver1". A missing GUID or a failed bind gives "not
        /// available".
        /// </summary>
        private static string BuildApprovalRequestProcessedMessage(ADM_APPROVALSTATE_ENUM requestState, Guid? processedByGuid)
        {
            string template;
            switch (requestState)
            {
                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED:
                    template = Strings.RequestApprovedTemplate;
                    break;
                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED:
                    template = Strings.RequestDeniedTemplate;
                    break;
                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED:
                    template = Strings.RequestCancelledTemplate;
                    break;
                default:
                    return Strings.ErrorCantProcessProcessedRequest;
            }

            string approverName;
            if (processedByGuid != null)
            {
                try
                {
                    IAdmObject processedBy = AdmObjectBinder.BindToObject(processedByGuid.Value);
                    approverName = processedBy.ObjectInfo.DN.Leaf.Value;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    approverName = Strings.NotAvailable;
                }
            }
            else
            {
                approverName = Strings.NotAvailable;
            }

            return string.Format(CultureInfo.CurrentCulture, template, approverName);
        }

        /// <summary>
        /// Any attempt to set adm-ApprovalRequestData or adm-ActionToApprove marks the command
        /// failed with access denied and logs it. It does not throw, so Preprocess still goes on
        /// with its other checks.
        /// </summary>
        private void EnsureReadOnlyAttributesNotBeingChanged(ICommand command)
        {
            IAdmSetPropertiesAction action = (IAdmSetPropertiesAction)command.Action;

            if (
                AdmPropertyList.IsEntryInCache(action.PropertyList, "adm-ApprovalRequestData") ||
                AdmPropertyList.IsEntryInCache(action.PropertyList, "adm-ActionToApprove"))
            {
                Adsi.Exceptions.DirectoryComException exception = new ComExceptionBuilder(ComHresult.FromWin32(ComHresult.ERROR_ACCESS_DENIED), null).CreateException();
                command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
                command.ExecutionLog.Add(new AdmExecutionLogEntry(exception.ErrorCode, MessageType.Error, exception.Message, this.Name));
            }
        }

        /// <summary>
        /// Throws on a null context. Service administrators and internal trustees may always
        /// approve or deny, and a context with no user object may not. Everyone else is checked
        /// with IsApproverEx against the request's requestor and target, each null when missing or
        /// deleted.
        /// </summary>
        public static bool CanApproveOrDeny(ClientContext approverContext, IAdmApprovalRequest request)
        {
            if (approverContext == null)
            {
                throw new ArgumentNullException("approverContext");
            }

            if (AdmConfigurationSetAdmistratorManager.IsAdministrator(approverContext.AccessToken)) // All Adaxes service admins can approve requests
            {
                return true;
            }

            if (approverContext.AccessToken.IsInternalTrustee)
            {
                // An internal trustee can access everything (even if the designated admin goes away, the tasks are expected to be completed correctly)
                return true;
            }

            IAdmObject approver = approverContext.AccessToken.GetUser();
            // approver is null if approverContext's user is not available or does not exist

            if (approver == null)
            {
                return false;
            }

            IAdmRequestApproversInfo approversInfo = request.GetApproversInfo();

            IAdmTop requestor;
            try
            {
                requestor = request.Requestor;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (
                    ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND ||
                    ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT)
                    )
                {
                    requestor = null;
                }
                else
                {
                    throw;
                }
            }

            IAdmTop targetObject;
            try
            {
                targetObject = request.TargetObject;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (
                    ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND ||
                    ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT)
                    )
                {
                    targetObject = null;
                }
                else
                {
                    throw;
                }
            }

            return ((IAdmRequestApproversInfo2)approversInfo).IsApproverEx(
                approver,
                requestor,
                targetObject);
        }

        /// <summary>
        /// Throws on a null context. Only the requestor may cancel: a context without a user, or a
        /// request whose requestor is missing or deleted, returns false. Other COM errors
        /// propagate.
        /// </summary>
        public static bool CanCancel(ClientContext approverContext, IAdmApprovalRequest request)
        {
            if (approverContext == null)
            {
                throw new ArgumentNullException("approverContext");
            }

            IAdmObject approver = approverContext.AccessToken.GetUser();
            if (approver == null)
            {
                return false;
            }

            IAdmTop requestor;
            try
            {
                requestor = request.Requestor;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND ||
                    ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                {
                    return false;
                }
                throw;
            }

            return AdsiHelper.IsEqualObject(approver, requestor);
        }

        /// <summary>
        /// The action's ApprovalCommandID is turned into a Guid and used to fetch that command from
        /// the queue.
        /// </summary>
        private static ICommand GetCommandToApprove(IAdmRequestApprovalAction2 action)
        {
            Guid commandToApproveGuid = new Guid(action.ApprovalCommandID);
            return PipelineProcessor.CommandQueue.GetCommand(commandToApproveGuid);
        }

        /// <summary>
        /// Seizes the cross-service sync root without the forcing flag, unlike the forced seizure
        /// in UpdateApprovalRequestOwnership.
        /// </summary>
        private static void TakeControlOfApprovalRequest(IAdmObject request)
        {
            CrossServiceSyncRoot syncRoot = new CrossServiceSyncRoot(request);
            syncRoot.SeizeSyncRoot(false);
            try
            {
                syncRoot.SetSuccessor();
            }
            catch (Exception)
            {
                // It's OK if we couldn't set successor for an object that was deleted by
                // the time when we were seizing it (otherwise we cannot do seizure).
            }
        }

        /// <summary>
        /// Delegates to the pipeline, which moves the chain's commands under the request container
        /// once the waiter reports all of them have quit.
        /// </summary>
        private static void MoveCommandsToApprovalRequestContainer(IAdmContainer requestContainer, ICommand lastProcessedCommand, IList<Guid> commandChain)
        {
            PipelineProcessor.MoveCommandsToContainer(lastProcessedCommand, commandChain, requestContainer);
        }

        /// <summary>
        /// Refreshes only this attribute with GetInfoEx before reading, so values written by other
        /// services are seen. An absent attribute returns -1.
        /// </summary>
        private static int GetRetentionPeriod(string propertyName)
        {
            lock (requestsContainerLock)
            {
                IAdmObject container = (IAdmObject)RequestsContainer;
                ((IADs)container).GetInfoEx(new string[] { propertyName }, 0);

                return AdsiHelper.GetAttributeValue<int>(container, propertyName, -1);
            }
        }

        /// <summary>
        /// Writes and commits only this attribute with SetInfoEx, leaving other pending changes on
        /// the container object uncommitted.
        /// </summary>
        private static void SetRetentionPeriod(string propertyName, int value)
        {
            lock (requestsContainerLock)
            {
                IAdmObject container = (IAdmObject)RequestsContainer;

                ((IADs)container).Put(propertyName, value);
                container.SetInfoEx(new string[] { propertyName });
            }
        }

        /// <summary>
        /// Tries in order: the class of the live target, the object type of a create action, the
        /// main class derived from the action's objectClass values, then "top". Any COM error
        /// reading the target counts as unavailable, and a schema error while resolving classes
        /// falls through to "top".
        /// </summary>
        private static string GetTargetObjectType(IAdmApprovalRequest4 request)
        {
            IAdmObject targetObject;

            try
            {
                targetObject = (IAdmObject)((IAdmApprovalRequest)request).TargetObject;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                targetObject = null;
            }

            // If object is available
            if (targetObject != null)
            {
                return AdsiHelper.GetObjectClassName(targetObject);
            }

            IAdmAction actionToApprove = request.ActionToApprove;
            IAdmCreateObjectAction createObjectAction = actionToApprove as IAdmCreateObjectAction;

            // If action is create action
            if (createObjectAction != null)
            {
                return createObjectAction.ObjectType;
            }

            IAdmSetPropertiesAction setPropertiesAction = actionToApprove as IAdmSetPropertiesAction;

            // Otherwise, if the action is Set properties
            if (setPropertiesAction != null)
            {
                string[] objectClasses = setPropertiesAction.PropertyList.GetAttributeValues<string>("objectClass");
                if (objectClasses != null)
                {
                    // Else if we can detect base object class (user, group, computer) by classes from the action, return it
                    try
                    {
                        return ServiceDirectorySchemaProvider.Schema.GetQueries().GetMainObjectClass(objectClasses).Name;
                    }
                    catch (DirectorySchemaException)
                    {
                    }
                }
            }

            // Else return top
            return "top";
        }

        /// <summary>
        /// Collects once per notification the parts shared by every recipient: plain and HTML
        /// descriptions, attachments, request time and target info. It throws on a null request.
        /// </summary>
        private class ApprovalRequestNotificationInfo
        {
            private readonly string operationDescription;
            private readonly string operationDescriptionHtml;
            private readonly ApprovalRequestTargetObjectInfo targetObjectInfo;
            private readonly string requestTime;
            private readonly EmailNotificationAttachments attachments;

            public ApprovalRequestNotificationInfo(IAdmApprovalRequest request, string textStyle)
            {
                if (request == null)
                {
                    throw new ArgumentNullException("request");
                }

                IAdmApprovalRequest4 request4 = (IAdmApprovalRequest4)request;

                // The target type drives both attribute display names for attachments and the
                // description builder.
                string targetObjectType = GetTargetObjectType(request4);
                this.attachments = GetNotificationAttachments(request4.ActionToApprove, targetObjectType);

                OperationDescriptionBuilder descriptionBuilder = OperationDescriptionBuilder.CreateFromRequest((IAdmApprovalRequest4)request);
                descriptionBuilder.SetAttachments(this.attachments);
                descriptionBuilder.SetTargetObjectType(targetObjectType);
                descriptionBuilder.SetTextStyle(textStyle);

                this.operationDescription = descriptionBuilder.GetPlain();
                this.operationDescriptionHtml = descriptionBuilder.GetHtml();

                // The creation time is converted to local time and formatted with the "G" pattern
                // of the culture current when this object is built.
                DateTime requestTime = request.CreationDate.ToLocalTime();
                var requestTimeStr = requestTime.ToString("G", DateTimeFormatInfo.CurrentInfo);
                this.requestTime = requestTimeStr;

                IAdmTop targetObject;
                try
                {
                    targetObject = request.TargetObject;
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    if (
                        ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND ||
                        ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT)
                        )
                    {
                        targetObject = null;
                    }
                    else
                    {
                        throw;
                    }
                }

                // A live target gets full info. A missing target still gets a "not available" row
                // unless the request is a create operation, in which case TargetObjectInfo stays
                // null and no target row appears.
                if (targetObject != null)
                {
                    this.targetObjectInfo = new ApprovalRequestTargetObjectInfo(targetObject, textStyle);
                }
                else if (ShouldTargetObjectBeDisplayed(request))
                {
                    this.targetObjectInfo = new ApprovalRequestTargetObjectInfo(null, textStyle);
                }
            }

            public string OperationDescription
            {
                get
                {
                    return this.operationDescription;
                }
            }

            public string OperationDescriptionHtml
            {
                get
                {
                    return this.operationDescriptionHtml;
                }
            }

            public ApprovalRequestTargetObjectInfo TargetObjectInfo
            {
                get
                {
                    return this.targetObjectInfo;
                }
            }

            public string RequestTime
            {
                get
                {
                    return this.requestTime;
                }
            }

            public EmailNotificationAttachments Attachments
            {
                get
                {
                    return this.attachments;
                }
            }

            /// <summary>
            /// Returns false only when the request's type names include "create", ignoring case. A
            /// request without the newer interface, or whose type names cannot be read, shows the
            /// row.
            /// </summary>
            private static bool ShouldTargetObjectBeDisplayed(IAdmApprovalRequest request)
            {
                IAdmApprovalRequest3 request3 = request as IAdmApprovalRequest3;
                if (request3 == null)
                {
                    return true;
                }

                string[] requestTypes;
                try
                {
                    requestTypes = request3.TypeNamesOfOperationToApprove;
                }
                catch (Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException)
                {
                    requestTypes = null;
                }

                if (requestTypes == null)
                {
                    return true;
                }

                foreach (string requestType in requestTypes)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(requestType, "create"))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Holds the plain and XML descriptions and the action from either a stored request or an
        /// executed command. Fluent setters add attachments, target type and text style. GetHtml
        /// renders the XML to styled HTML and falls back to the encoded plain text.
        /// </summary>
        private class OperationDescriptionBuilder
        {
            private string description;
            private string descriptionXml;
            private IAdmAction actionToApprove;
            private EmailNotificationAttachments attachments;
            private string targetObjectType;
            private string textStyle;

            public static OperationDescriptionBuilder CreateFromRequest(IAdmApprovalRequest4 request)
            {
                return new OperationDescriptionBuilder()
                {
                    description = request.DescriptionOfOperationToApprove,
                    descriptionXml = request.DescriptionOfOperationToApproveXml,
                    actionToApprove = request.ActionToApprove,
                };
            }

            /// <summary>
            /// Both descriptions come from the live command: a custom description when set,
            /// otherwise the generated operation name.
            /// </summary>
            public static OperationDescriptionBuilder CreateFromCommand(ICommand command)
            {
                string opName = GetOperationName(command, false);
                string opNameXml = GetOperationName(command, true);
                return new OperationDescriptionBuilder()
                {
                    description = opName,
                    descriptionXml = opNameXml,
                    actionToApprove = command.Action,
                };
            }

            public OperationDescriptionBuilder SetTextStyle(string value)
            {
                this.textStyle = value;
                return this;
            }

            public OperationDescriptionBuilder SetAttachments(EmailNotificationAttachments value)
            {
                this.attachments = value;
                return this;
            }

            public OperationDescriptionBuilder SetTargetObjectType(string value)
            {
                this.targetObjectType = value;
                return this;
            }

            /// <summary>
            /// An empty XML description, or any exception while rendering, yields the encoded plain
            /// text instead. A set-properties action that is a create operation uses the create
            /// layout.
            /// </summary>
            public string GetHtml()
            {
                if (string.IsNullOrEmpty(this.descriptionXml))
                {
                    return this.GetPlainForHtml();
                }

                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(this.descriptionXml)))
                {
                    // Comments and processing instructions are skipped, whitespace is kept so
                    // spaces between elements survive, and CheckCharacters is off, so invalid XML
                    // characters do not stop parsing.
                    XmlReaderSettings readerSettings = new XmlReaderSettings()
                    {
                        IgnoreComments = true,
                        IgnoreWhitespace = false,
                        IgnoreProcessingInstructions = true,
                        CheckCharacters = false
                    };

                    using (XmlReader reader = XmlReader.Create(stream, readerSettings))
                    {
                        XmlEncoder xmlEncoder = new XmlEncoder();
                        try
                        {
                            IAdmSetPropertiesAction setPropertiesAction = this.actionToApprove as IAdmSetPropertiesAction;
                            if (setPropertiesAction != null && setPropertiesAction.IsOperationOfType(null, "create"))
                            {
                                return this.BuildCreateObjectDescriptionHtml(reader, xmlEncoder);
                            }

                            return this.BuildDefaultOperationDescriptionHtml(reader, xmlEncoder);
                        }
                        catch (Exception)
                        {
                            return this.GetPlainForHtml();
                        }
                        finally
                        {
                            xmlEncoder.Close();
                        }
                    }
                }
            }

            /// <summary>
            /// An empty plain description becomes the localized "not available", so this never
            /// returns null or empty.
            /// </summary>
            public string GetPlain()
            {
                if (string.IsNullOrEmpty(this.description))
                {
                    return Strings.NotAvailable;
                }

                return this.description;
            }

            private string GetPlainForHtml()
            {
                XmlEncoder encoder = new XmlEncoder();
                string safeNameString = encoder.XmlElementTextEncode(this.GetPlain());
                encoder.Close();

                return safeNameString;
            }

            /// <summary>
            /// Throws on a null command. A custom description is used as-is for both formats, so in
            /// the XML role it may not parse, and GetHtml then falls back. Failures of the name
            /// generators are logged and give "not available".
            /// </summary>
            private static string GetOperationName(ICommand command, bool formatForXml)
            {
                if (command == null)
                {
                    throw new ArgumentNullException("command");
                }

                string name;
                if (!command.Action.CustomDescription.IsNullOrEmpty())
                {
                    name = command.Action.CustomDescription;
                }
                else
                {
                    try
                    {
                        if (formatForXml)
                        {
                            name = command.Action.GetOperationNameXml(command.TargetObject, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_OBJECTTYPE);
                        }
                        else
                        {
                            name = command.Action.GetOperationName(command.TargetObject, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_OBJECTTYPE);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(SystemLog.LogMessagesService.UnhandledExceptionId, new SystemLog.LogMessageOptions() { Exception = ex });
                        name = Strings.NotAvailable;
                    }
                }

                return name;
            }

            /// <summary>
            /// Expects a root &lt;message&gt; in the message namespace. Known inline elements
            /// become coloured spans, text is encoded, and &lt;additionalData&gt; and
            /// &lt;additionalDataGroup&gt; open blocks. Example:
            /// &lt;message&gt;&lt;objectType&gt;user&lt;/objectType&gt;
            /// &lt;objectName&gt;A&lt;/objectName&gt;&lt;/message&gt; gives a div with two coloured
            /// spans separated by a space.
            /// </summary>
            private string BuildDefaultOperationDescriptionHtml(XmlReader reader, XmlEncoder xmlEncoder)
            {
                StringBuilder builder = new StringBuilder();

                reader.MoveToContent();
                // An empty root element returns an empty string directly, not the plain fallback.
                if (reader.IsEmptyElement)
                {
                    return string.Empty;
                }

                bool hasAdditionalData = false;
                bool hasAdditionalDataGroup = false;
                bool dataGroupStarted = false;

                // Throws when the root is not message in the expected namespace; GetHtml catches
                // that and falls back.
                reader.ReadStartElement("message", "http://daldalio.com/adaxes");

                builder.Append("<div>");
                while (!reader.EOF)
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.NamespaceURI == "http://daldalio.com/adaxes")
                    {
                        if (reader.LocalName == "message")
                        {
                            // Images are appended before the final close only when no
                            // additionalData block exists, since that block already rendered its
                            // attachments when it closed.
                            if (!hasAdditionalData)
                            {
                                if (this.attachments?.HasImages() ?? false)
                                {
                                    builder.Append("<div style='margin-bottom: 23px;'>");
                                    BuildAttachmentsHtml(builder, xmlEncoder);
                                    builder.Append("</div>");
                                }
                            }
                            builder.Append("</div>");
                            break;
                        }

                        if (reader.LocalName == "additionalData")
                        {
                            // Without groups, the line div opened by the first content still needs
                            // closing here. With groups, each group's end already closed both its
                            // line div and its own div.
                            if (!hasAdditionalDataGroup)
                            {
                                // </div> - closing the log tag
                                builder.Append("</div>");
                            }

                            // Unlike the final-close path, this one does not check HasImages
                            // before rendering attachments.
                            if (this.attachments != null)
                            {
                                BuildAttachmentsHtml(builder, xmlEncoder);
                            }

                            builder.Append("</div>");

                            reader.ReadEndElement();
                            continue;
                        }
                        else if (reader.LocalName == "additionalDataGroup")
                        {
                            builder.Append("</div>");
                            builder.Append("</div>");

                            reader.ReadEndElement();
                            continue;
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Inside additional data, each separator ends the current line with a
                        // comma and opens a new line div, spaced 6px in groups and 4px otherwise.
                        // Before any additional data, items stay on one line joined by ", ".
                        if (reader.LocalName == "separator")
                        {
                            if (hasAdditionalData)
                            {
                                // if has additional data,
                                // since we should break into new line,
                                // we use </div> tag with the comma, and <div>
                                builder.Append(",</div>");
                                builder.AppendFormat(CultureInfo.InvariantCulture, hasAdditionalDataGroup ? "<div style='margin-top: 6px; {0}'>" : "<div style='margin-top: 4px; {0}'>", this.textStyle);
                            }
                            else
                            {
                                // else if not has additional data yet
                                // continue printing into one line,
                                builder.Append(", ");
                            }

                            reader.ReadStartElement();
                            continue;
                        }

                        if (reader.LocalName == "additionalData")
                        {
                            hasAdditionalData = true;
                            builder.Append("<div style='margin-bottom: 23px;'>");

                            // description element that follows could be divided into several line
                            dataGroupStarted = true;

                            reader.ReadStartElement();
                            continue;
                        }
                        else if (reader.LocalName == "additionalDataGroup")
                        {
                            // A group writes its title from the title attribute in grey; its first
                            // content then opens the line div.
                            hasAdditionalDataGroup = true;

                            builder.AppendFormat(CultureInfo.InvariantCulture, "<div style='margin-top: 16px;'>");
                            builder.AppendFormat(CultureInfo.InvariantCulture, "<div style='margin-bottom: 2px; color:#585858; {0}'>", this.textStyle);

                            string attributeValue = reader["title"];
                            builder.Append(xmlEncoder.XmlElementTextEncode(attributeValue));

                            builder.Append("</div>");

                            // description element that follows could be divided into several line
                            dataGroupStarted = true;

                            reader.ReadStartElement();
                            continue;
                        }
                        else
                        {
                            // dataGroupStarted postpones opening the first line div of a block
                            // until real content arrives, so an empty block adds no empty line.
                            if (dataGroupStarted)
                            {
                                dataGroupStarted = false;

                                if (hasAdditionalData)
                                {
                                    builder.AppendFormat(CultureInfo.InvariantCulture, hasAdditionalDataGroup ? "<div style='margin-top: 6px; {0}'>" : "<div style='margin-top: 4px; {0}'>", this.textStyle);
                                }
                            }

                            string color = GetColorForTagName(reader.LocalName);

                            if (!string.IsNullOrEmpty(color))
                            {
                                builder.AppendFormat(CultureInfo.InvariantCulture, "<span style='color: {0}; {1}'>", color, this.textStyle);
                            }
                            else
                            {
                                builder.Append("<span>");
                            }
                            // ReadElementString reads a text-only element and moves past it; an
                            // element with child elements throws, which GetHtml turns into the
                            // plain fallback.
                            string elementString = reader.ReadElementString();
                            builder.Append(xmlEncoder.XmlElementTextEncode(elementString));

                            builder.Append("</span>");

                            continue;
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.Text)
                    {
                        if (dataGroupStarted)
                        {
                            dataGroupStarted = false;

                            if (hasAdditionalData)
                            {
                                builder.AppendFormat(CultureInfo.InvariantCulture, hasAdditionalDataGroup ? "<div style='margin-top: 6px; {0}'>" : "<div style='margin-top: 4px; {0}'>", this.textStyle);
                            }
                        }
                        builder.Append(xmlEncoder.XmlElementTextEncode(reader.ReadString()));
                        continue;
                    }
                    else if (reader.NodeType == XmlNodeType.Whitespace)
                    {
                        // Whitespace nodes are copied unencoded, which keeps the spacing between
                        // inline spans.
                        builder.Append(reader.ReadString());
                        continue;
                    }

                    // Nodes not handled above, such as end tags outside the namespace or CDATA,
                    // are skipped one at a time.
                    reader.Read();
                }

                // The loop breaks while positioned on the closing message tag, which this call
                // consumes.
                reader.ReadEndElement();

                return builder.ToString();
            }

            /// <summary>
            /// The same walk as the default layout, with these differences: separators always start
            /// a new 6px line, images go at the start of the additionalData block, group titles are
            /// bold and darker, and each group opens its line div at once.
            /// </summary>
            private string BuildCreateObjectDescriptionHtml(XmlReader reader, XmlEncoder xmlEncoder)
            {
                StringBuilder builder = new StringBuilder();

                reader.MoveToContent();
                if (reader.IsEmptyElement)
                {
                    return string.Empty;
                }

                reader.ReadStartElement("message", "http://daldalio.com/adaxes");

                builder.Append("<div>");
                while (!reader.EOF)
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.NamespaceURI == "http://daldalio.com/adaxes")
                    {
                        if (reader.LocalName == "message")
                        {
                            builder.Append("</div>");
                            break;
                        }

                        if (reader.LocalName == "additionalData")
                        {
                            builder.Append("</div>");
                            reader.ReadEndElement();
                            continue;
                        }
                        else if (reader.LocalName == "additionalDataGroup")
                        {
                            builder.Append("</div>");
                            builder.Append("</div>");

                            reader.ReadEndElement();
                            continue;
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.LocalName == "separator")
                        {
                            builder.Append(",</div>");
                            builder.AppendFormat(CultureInfo.InvariantCulture, "<div style='margin-top: 6px; {0}'>", this.textStyle);
                            reader.ReadStartElement();
                            continue;
                        }

                        if (reader.LocalName == "additionalData")
                        {
                            builder.Append("<div style='margin-bottom: 23px;'>");

                            if (this.attachments?.HasImages() ?? false)
                            {
                                builder.Append("<div style='margin-top: 6px;'>");
                                BuildAttachmentsHtml(builder, xmlEncoder);
                                builder.Append("</div>");
                            }

                            reader.ReadStartElement();
                            continue;
                        }
                        else if (reader.LocalName == "additionalDataGroup")
                        {
                            builder.Append("<div style='margin-top: 16px;'>");
                            builder.AppendFormat(CultureInfo.InvariantCulture, "<div style='margin-bottom: 2px; font-weight:600; color:#2c2c2c; {0}'>", this.textStyle);

                            string attributeValue = reader["title"];
                            builder.Append(xmlEncoder.XmlElementTextEncode(attributeValue));

                            builder.Append("</div>");

                            builder.AppendFormat(CultureInfo.InvariantCulture, "<div style='margin-top: 6px; {0}'>", this.textStyle);
                            reader.ReadStartElement();
                            continue;
                        }
                        else
                        {
                            string color = GetColorForTagName(reader.LocalName);

                            if (!string.IsNullOrEmpty(color))
                            {
                                builder.AppendFormat(CultureInfo.InvariantCulture, "<span style='color: {0}; {1}'>", color, this.textStyle);
                            }
                            else
                            {
                                builder.Append("<span>");
                            }

                            string elementString = reader.ReadElementString();
                            builder.Append(xmlEncoder.XmlElementTextEncode(elementString));

                            builder.Append("</span>");

                            continue;
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.Text)
                    {
                        builder.Append(xmlEncoder.XmlElementTextEncode(reader.ReadString()));
                        continue;
                    }
                    else if (reader.NodeType == XmlNodeType.Whitespace)
                    {
                        builder.Append(reader.ReadString());
                        continue;
                    }

                    reader.Read();
                }

                reader.ReadEndElement();

                return builder.ToString();
            }

            /// <summary>
            /// For each attribute listed as holding images, this writes a title from the
            /// attribute's display name for the target type. Each attachment with a resource id
            /// gets a div, with an 80px image referencing cid plus that id when its MIME type is an
            /// image.
            /// </summary>
            private void BuildAttachmentsHtml(StringBuilder builder, XmlEncoder xmlEncoder)
            {
                foreach (string attributeName in this.attachments.GetAttributesWithImages())
                {
                    IList<EmailNotificationAttachment> imagesHolders;
                    if (this.attachments.TryGetValues(attributeName, out imagesHolders))
                    {
                        string attributeDisplayName = PropertyNameHelper.GetDisplayName(attributeName, this.targetObjectType, ServiceContext.Instance);

                        builder.Append("<div style='margin-top: 16px;'>");
                        builder.AppendFormat(CultureInfo.InvariantCulture, "<div style='margin-bottom: 2px; color:#585858; {0}'>", this.textStyle);
                        builder.Append(xmlEncoder.XmlElementTextEncode(attributeDisplayName));
                        builder.Append("</div>");

                        foreach (EmailNotificationAttachment item in imagesHolders)
                        {
                            if (!string.IsNullOrEmpty(item.ResourceId))
                            {
                                builder.Append("<div style='margin-top: 6px;'>");
                                if (item.MimeType.IsImage())
                                {
                                    builder.Append("<img width='80' style='display:block; ");
                                    builder.Append("max-width:80px; max-height:80px; ");
                                    builder.Append("width: auto; height: auto;' ");
                                    builder.Append("src = 'cid:");
                                    builder.Append(item.ResourceId);
                                    builder.Append("' />");
                                }
                                builder.Append("</div>");
                            }
                        }

                        builder.Append("</div>");
                    }
                }
            }

            /// <summary>
            /// Ordinal, case-sensitive tag matching; any other tag gets an empty colour and a plain
            /// span.
            /// </summary>
            private static string GetColorForTagName(string tagName)
            {
                if (tagName == "objectName")
                {
                    return "#a31515";
                }

                if (tagName == "objectType")
                {
                    return "#0050a0";
                }

                if (tagName == "propertyName")
                {
                    return "#141414";
                }

                if (tagName == "propertyValue")
                {
                    return "#0c35a3";
                }

                if (tagName == "relation")
                {
                    return "#585858";
                }

                if (tagName == "regexp")
                {
                    return "#E700E7";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Holds the target's display name and type caption. A null target shows as "not available"
        /// under a generic object caption, and both link builders return null.
        /// </summary>
        private class ApprovalRequestTargetObjectInfo
        {
            private readonly IAdmTop targetObject;
            private readonly string textStyle;
            private readonly string fullTargetObjectName;
            private readonly string targetObjectTitle;

            public ApprovalRequestTargetObjectInfo(IAdmTop targetObject, string textStyle)
            {
                this.targetObject = targetObject;
                this.textStyle = textStyle;

                if (this.targetObject != null)
                {
                    this.fullTargetObjectName = ObjectNameHelper.GetObjectName(this.targetObject);
                    this.targetObjectTitle = GetObjectTypeTitle(targetObject);

                    return;
                }

                this.fullTargetObjectName = Strings.NotAvailable;
                this.targetObjectTitle = MailStrings.Object;
            }

            public string BuildTargetObjectTitleHtml(XmlEncoder xmlEncoder)
            {
                return xmlEncoder.XmlElementTextEncode(this.targetObjectTitle);
            }

            public string BuildTargetObjectTitleText()
            {
                return this.targetObjectTitle;
            }

            public string BuildTargetObjectNameHtml(XmlEncoder xmlEncoder)
            {
                return xmlEncoder.XmlElementTextEncode(this.fullTargetObjectName);
            }

            /// <summary>
            /// Returns null, so no link is drawn, when there is no web service or base URI or no
            /// live target.
            /// </summary>
            public string BuildTargetObjectLinkHtml(WebUIService defaultService)
            {
                if (defaultService == null || defaultService.ApplicationBaseUri == null || this.targetObject == null)
                {
                    return null;
                }
                return defaultService.GetShowObjectUrl(this.targetObject);
            }

            public string BuildTargetObjectNameText()
            {
                return this.fullTargetObjectName;
            }

            public string BuildTargetObjectLinkText(WebUIService defaultService)
            {
                if (defaultService == null || defaultService.ApplicationBaseUri == null || this.targetObject == null)
                {
                    return null;
                }
                return defaultService.GetShowObjectUrl(this.targetObject);
            }

            /// <summary>
            /// Six object classes, matched ignoring case, get their own caption; any other class
            /// gets the generic object caption.
            /// </summary>
            private static string GetObjectTypeTitle(IAdmTop targetObject)
            {
                var targetObjectClass = AdsiHelper.GetObjectClassName(targetObject);
                if (StringComparer.OrdinalIgnoreCase.Equals(targetObjectClass, "user"))
                {
                    return Daldalio.Adaxes.Adsi.Resources.Strings.ObjectTypeUser;
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(targetObjectClass, "group"))
                {
                    return Daldalio.Adaxes.Adsi.Resources.Strings.ObjectTypeGroup;
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(targetObjectClass, "computer"))
                {
                    return Daldalio.Adaxes.Adsi.Resources.Strings.ObjectTypeComputer;
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(targetObjectClass, "contact"))
                {
                    return Daldalio.Adaxes.Adsi.Resources.Strings.ObjectTypeContact;
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(targetObjectClass, "container"))
                {
                    return Daldalio.Adaxes.Adsi.Resources.Strings.ObjectTypeContainer;
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(targetObjectClass, "organizationalUnit"))
                {
                    return Daldalio.Adaxes.Adsi.Resources.Strings.ObjectTypeOrganizationalUnit;
                }
                else
                {
                    return MailStrings.Object;
                }
            }
        }

        /// <summary>
        /// A tree node of type and message built from the execution log. Children are added after
        /// construction through the mutable SubEntries list.
        /// </summary>
        private class NotificationLogEntry
        {
            private readonly MessageType type;
            private readonly string message;
            private readonly List<NotificationLogEntry> subEntries;

            public NotificationLogEntry(MessageType type, string message)
            {
                this.type = type;
                this.message = message;
                this.subEntries = new List<NotificationLogEntry>();
            }

            public MessageType Type
            {
                get
                {
                    return this.type;
                }
            }

            public string Message
            {
                get
                {
                    return this.message;
                }
            }

            public List<NotificationLogEntry> SubEntries
            {
                get
                {
                    return this.subEntries;
                }
            }
        }

        /// <summary>
        /// Waits for a set of command ids to quit, then runs the action once. It subscribes to the
        /// static PostCommandQuit event on construction. Each matching quit removes its id, and the
        /// subscription ends when the set empties. Duplicate ids collapse, and GetCommandsToWait
        /// always supplies at least one id.
        /// </summary>
        private class CommandQuitWaiter
        {
            private readonly HashSet<Guid> commandsToWait;
            private readonly Action onCommandsQuit;

            public CommandQuitWaiter(IList<Guid> commandsToWait, Action onCommandsQuit)
            {
                this.commandsToWait = new HashSet<Guid>(commandsToWait);
                this.onCommandsQuit = onCommandsQuit;

                PipelineProcessor.PostCommandQuit += this.OnPostCommandQuit;
            }

            private void OnPostCommandQuit(object sender, CommandEventArgs e)
            {
                Guid commandId = e.Command.Id;
                lock (this.commandsToWait)
                {
                    if (this.commandsToWait.Remove(commandId))
                    {
                        if (this.commandsToWait.Count == 0)
                        {
                            PipelineProcessor.PostCommandQuit -= this.OnPostCommandQuit;

                            // The callback runs on the event's thread while the lock on the set is
                            // held.
                            this.onCommandsQuit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A snapshot of the approval mail settings, read at construction from a fresh binding of
        /// the shared container's path. Each notification type keeps the last entry of that type in
        /// the list, and the font comes from the same read.
        /// </summary>
        internal class EmailNotificationSettings
        {
            private readonly ApprovalSettingsNotificationDto notificationSubmitted;
            private readonly ApprovalSettingsNotificationDto notificationApproved;
            private readonly ApprovalSettingsNotificationDto notificationDenied;
            private readonly ApprovalSettingsNotificationDto notificationCanceled;
            private readonly ApprovalSettingsNotificationDto notificationFailed;
            private readonly ApprovalSettingsNotificationFontDto font;

            public EmailNotificationSettings()
            {
                IAdmObject requestsContainerObj;
                lock (ApprovalRequestsCommandProcessor.requestsContainerLock)
                {
                    requestsContainerObj = (IAdmObject)ApprovalRequestsCommandProcessor.requestsContainer;
                }

                ApprovalSettingsManager manager = new ApprovalSettingsManager(AdmObjectBinder.BindToObject(requestsContainerObj.ObjectInfo.Path));

                ApprovalSettingsDto dto = manager.ToDto();

                foreach (var notificationSettings in dto.EmailNotifications)
                {
                    switch (notificationSettings.Type)
                    {
                        case ApprovalSettingsNotificationType.Submitted:
                            this.notificationSubmitted = notificationSettings;
                            continue;
                        case ApprovalSettingsNotificationType.Approved:
                            this.notificationApproved = notificationSettings;
                            continue;
                        case ApprovalSettingsNotificationType.Denied:
                            this.notificationDenied = notificationSettings;
                            continue;
                        case ApprovalSettingsNotificationType.Canceled:
                            this.notificationCanceled = notificationSettings;
                            continue;
                        case ApprovalSettingsNotificationType.Failed:
                            this.notificationFailed = notificationSettings;
                            continue;
                    }
                }

                this.font = dto.EmailFont;
            }

            /// <summary>
            /// An unset EmbedApprovalLinks value counts as false.
            /// </summary>
            public bool ApproveDenyLinksEnabled
            {
                get
                {
                    return this.notificationSubmitted.EmbedApprovalLinks.GetValueOrDefault();
                }
            }

            /// <summary>
            /// True when submitted notifications are enabled and at least one of subject, header or
            /// footer is non-empty.
            /// </summary>
            public bool SubmittedNotificationEnabled
            {
                get
                {
                    if (!this.notificationSubmitted.Enabled)
                    {
                        return false;
                    }

                    return
                        !string.IsNullOrEmpty(this.ApproverNotificationSubjectTemplate) ||
                        !string.IsNullOrEmpty(this.ApproverNotificationHeaderTemplate) ||
                        !string.IsNullOrEmpty(this.ApproverNotificationFooterTemplate);
                }
            }

            public bool FailedNotificationEnabled
            {
                get
                {
                    if (!this.notificationFailed.Enabled)
                    {
                        return false;
                    }

                    return
                        !string.IsNullOrEmpty(this.ErrorNotificationSubjectTemplate) ||
                        !string.IsNullOrEmpty(this.ErrorNotificationHeaderTemplate) ||
                        !string.IsNullOrEmpty(this.ErrorNotificationFooterTemplate);
                }
            }

            public string ApproverNotificationSubjectTemplate
            {
                get
                {
                    return this.notificationSubmitted.Subject;
                }
            }

            public string ApproverNotificationHeaderTemplate
            {
                get
                {
                    return this.notificationSubmitted.Header;
                }
            }

            public string ApproverNotificationFooterTemplate
            {
                get
                {
                    return this.notificationSubmitted.Footer;
                }
            }

            public string ErrorNotificationSubjectTemplate
            {
                get
                {
                    return this.notificationFailed.Subject;
                }
            }

            public string ErrorNotificationHeaderTemplate
            {
                get
                {
                    return this.notificationFailed.Header;
                }
            }

            public string ErrorNotificationFooterTemplate
            {
                get
                {
                    return this.notificationFailed.Footer;
                }
            }

            /// <summary>
            /// For approved, denied and canceled, a disabled notification returns false. Otherwise
            /// the result is true if any of that state's three templates is non-empty. Other states
            /// fall to empty templates and return false. Example: approved enabled with only a
            /// subject set returns true.
            /// </summary>
            public bool ProcessedNotificationEnabled(ADM_APPROVALSTATE_ENUM state)
            {
                bool stateEnabled = false;
                switch (state)
                {
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED:
                        stateEnabled = !this.notificationApproved.Enabled;
                        break;
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED:
                        stateEnabled = !this.notificationDenied.Enabled;
                        break;
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED:
                        stateEnabled = !this.notificationCanceled.Enabled;
                        break;
                }

                if (stateEnabled)
                {
                    return false;
                }

                return
                    !string.IsNullOrEmpty(this.GetRequestProcessedNotificationSubject(state)) ||
                    !string.IsNullOrEmpty(this.GetRequestProcessedNotificationHeader(state)) ||
                    !string.IsNullOrEmpty(this.GetRequestProcessedNotificationFooter(state));
            }

            /// <summary>
            /// Non-processed states map to an empty string so callers treat them as having no
            /// template.
            /// </summary>
            public string GetRequestProcessedNotificationSubject(ADM_APPROVALSTATE_ENUM state)
            {
                switch (state)
                {
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED:
                        return this.notificationApproved.Subject;
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED:
                        return this.notificationDenied.Subject;
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED:
                        return this.notificationCanceled.Subject;
                    default:
                        return string.Empty;
                }
            }

            public string GetRequestProcessedNotificationHeader(ADM_APPROVALSTATE_ENUM state)
            {
                switch (state)
                {
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED:
                        return this.notificationApproved.Header;
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED:
                        return this.notificationDenied.Header;
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED:
                        return this.notificationCanceled.Header;
                    default:
                        return string.Empty;
                }
            }

            public string GetRequestProcessedNotificationFooter(ADM_APPROVALSTATE_ENUM state)
            {
                switch (state)
                {
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED:
                        return this.notificationApproved.Footer;
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED:
                        return this.notificationDenied.Footer;
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED:
                        return this.notificationCanceled.Footer;
                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// A font named N with size 10 gives "font-family:N; font-size:10pt;". The invariant
            /// culture keeps the number format independent of the thread culture.
            /// </summary>
            public string GetHtmlTextStyle()
            {
                string name = this.font.Name;
                int size = this.font.Size;

                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "font-family:{0}; font-size:{1}pt;", name, size);
            }
        }

        /// <summary>
        /// Base for all three mail builders. It throws on null settings or recipient, and rebinds
        /// the recipient under a client context of the initiator. When that context cannot be
        /// created, the failure is logged and the default context is used.
        /// </summary>
        private abstract class EmailNotificationBuilder
        {
            protected readonly EmailNotificationSettings Settings;
            private readonly IAdmTop recipient;
            private readonly XmlEncoder xmlEncoder = new XmlEncoder();
            private readonly ValueReferencesHelper valueReferencesResolver = new ValueReferencesHelper(
                    Strings.ErrorInvalidValRefApprovalEmailTemplate,
                    Strings.ErrorInvalidValRefsApprovalEmailTemplate,
                    Strings.ErrorResolveValRefsApprovalEmailEmptyTemplate);

            protected EmailNotificationBuilder(EmailNotificationSettings settings, IAdmObject recipientArg, IAdmObject initiator)
            {
                if (settings == null)
                {
                    throw new ArgumentNullException("settings");
                }
                if (recipientArg == null)
                {
                    throw new ArgumentNullException("recipientArg");
                }

                this.Settings = settings;

                ClientContext context = null;
                if (initiator != null)
                {
                    try
                    {
                        context = AdsiHelper.CreateUserClientContext(initiator);
                    }
                    catch (Exception ex)
                    {
                        context = null;

                        string initiatorName = ObjectNameHelper.GetObjectNameForErrorMessage((IADs)initiator);
                        Logger.Log(SystemLog.LogMessagesService.ErrorFailedToCreateClientContextForUser, initiatorName, new SystemLog.LogMessageOptions() { Exception = ex });
                    }
                }

                this.recipient = AdmObjectBinder.BindToObject(recipientArg.ObjectInfo.Path, context);
            }

            /// <summary>
            /// Empty templates give an empty string. Value references are resolved against the
            /// recipient, and any warnings are logged together. In HTML mode the result is encoded
            /// and CRLF is replaced before LF, so "A\r\nB\nC" becomes "A&lt;br /&gt;B&lt;br /&gt;C"
            /// with no stray carriage return.
            /// </summary>
            protected string BuildEmailNotificationString(string template, bool html)
            {
                if (string.IsNullOrEmpty(template))
                {
                    return string.Empty;
                }

                string notificationString = this.valueReferencesResolver.ResolveValueReference(template, this.recipient);

                string[] warnings = this.valueReferencesResolver.Warnings;
                if ((warnings != null) && (warnings.Length > 0))
                {
                    Logger.Log(SystemLog.LogMessagesService.WarningApprovalRequestNotificationValueReferences, new SystemLog.LogMessageOptions() { AdditionalInfo = string.Join(Environment.NewLine, warnings) });
                }

                if (html)
                {
                    return this.xmlEncoder.XmlElementTextEncode(notificationString).Replace("\r\n", "<br />").Replace("\n", "<br />");
                }
                return notificationString;
            }

            public abstract string BuildNotificationSubject();

            public abstract string BuildEmailBodyHtml();

            public abstract string BuildEmailBodyText();
        }

        /// <summary>
        /// Adds the two parameter sets and helpers that render a name as a link when a URL is
        /// present. The HTML helpers expect names already encoded by the caller.
        /// </summary>
        private abstract class ParameterBasedEmailNotificationBuilder : EmailNotificationBuilder
        {
            protected readonly EmailParameters ParametersHtml;
            protected readonly EmailParameters ParametersText;

            protected readonly string textColor = "#000000";
            protected readonly string requestLinkColor = "#383838";
            protected readonly string linkColor = "#2c5ca5";
            protected readonly string dividerColor = "#e0e0e0";

            protected ParameterBasedEmailNotificationBuilder(EmailNotificationSettings settings, IAdmObject recipientArg, IAdmObject initiator, EmailParameters parametersHtml, EmailParameters parametersText)
                : base(settings, recipientArg, initiator)
            {
                this.ParametersHtml = parametersHtml;
                this.ParametersText = parametersText;
            }

            /// <summary>
            /// An empty link returns the requestor title alone; otherwise the title is wrapped in a
            /// link with the shared text style.
            /// </summary>
            protected string BuildInitiatorHtml()
            {
                if (string.IsNullOrEmpty(this.ParametersHtml.RequestorLink))
                {
                    return this.ParametersHtml.RequestorTitle;
                }
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "<a href=\"{0}\" target=\"_blank\" style=\"text-decoration:none; color:{2};\"><span style=\"line-height:14pt; {3}\">{1}</span></a>",
                    this.ParametersHtml.RequestorLink, this.ParametersHtml.RequestorTitle, this.linkColor, this.Settings.GetHtmlTextStyle());
            }

            /// <summary>
            /// The text form is "name | URL", or the name alone when there is no link.
            /// </summary>
            protected string BuildInitiatorText()
            {
                if (string.IsNullOrEmpty(this.ParametersText.RequestorLink))
                {
                    return this.ParametersText.RequestorTitle;
                }
                else
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0} | {1}", this.ParametersText.RequestorTitle, this.ParametersText.RequestorLink);
                }
            }

            protected string BuildProcessedByHtml()
            {
                if (string.IsNullOrEmpty(this.ParametersHtml.ProcessedByLink))
                {
                    return this.ParametersHtml.ProcessedByName;
                }
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "<a href=\"{0}\" target=\"_blank\" style=\"text-decoration:none; color:{2};\"><span style=\"line-height: 14pt; {3}\">{1}</span></a>",
                    this.ParametersHtml.ProcessedByLink, this.ParametersHtml.ProcessedByName, this.linkColor, this.Settings.GetHtmlTextStyle());
            }

            protected string BuildProcessedByText()
            {
                if (string.IsNullOrEmpty(this.ParametersText.ProcessedByLink))
                {
                    return this.ParametersText.ProcessedByName;
                }
                else
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0} | {1}", this.ParametersText.ProcessedByName, this.ParametersText.ProcessedByLink);
                }
            }

            protected string BuildTargetObjectLinkHtml()
            {
                if (string.IsNullOrEmpty(this.ParametersHtml.TargetObjectLink))
                {
                    return this.ParametersHtml.TargetObjectName;
                }
                return string.Format(
                    CultureInfo.CurrentCulture,
                    "<a href=\"{0}\" target=\"_blank\" style=\"text-decoration:none; color:{2};\"><span style=\"line-height:14pt; {3}\">{1}</span></a>",
                    this.ParametersHtml.TargetObjectLink, this.ParametersHtml.TargetObjectName, this.linkColor, this.Settings.GetHtmlTextStyle());
            }

            /// <summary>
            /// The text form uses TargetObjectTitle, not TargetObjectName, both alone and before "
            /// | link".
            /// </summary>
            protected string BuildTargetObjectLinkText()
            {
                if (string.IsNullOrEmpty(this.ParametersText.TargetObjectLink))
                {
                    return this.ParametersText.TargetObjectTitle;
                }
                else
                {
                    return string.Format(CultureInfo.CurrentCulture, "{0} | {1}", this.ParametersText.TargetObjectTitle, this.ParametersText.TargetObjectLink);
                }
            }
        }

        /// <summary>
        /// Approver mail: rows for operation, initiator, optional target, request date and optional
        /// reason. These are followed by either approve/deny buttons with a view link, or a single
        /// approve-or-deny link, then the header and footer templates.
        /// </summary>
        private class ApproverEmailNotificationBuilder : ParameterBasedEmailNotificationBuilder
        {
            public ApproverEmailNotificationBuilder(EmailNotificationSettings settings, IAdmObject recipientArg, IAdmObject initiator, EmailParameters parametersHtml, EmailParameters parametersText)
                : base(settings, recipientArg, initiator, parametersHtml, parametersText)
            {
            }

            public override string BuildNotificationSubject()
            {
                return this.BuildEmailNotificationString(this.Settings.ApproverNotificationSubjectTemplate, false);
            }

            public override string BuildEmailBodyHtml()
            {
                StringBuilder logEntriesBuilder = new StringBuilder();

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "<tr valign=\"top\"><td style=\"padding-bottom:7px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:7px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                            MailStrings.Operation, this.ParametersHtml.OperationDescription, this.Settings.GetHtmlTextStyle()));

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "<tr valign=\"top\"><td style=\"padding-bottom:4px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:4px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                            MailStrings.Initiator, this.BuildInitiatorHtml(), this.Settings.GetHtmlTextStyle()));

                string targetObjectNameHtml = this.BuildTargetObjectLinkHtml();
                if (!string.IsNullOrEmpty(targetObjectNameHtml))
                {
                    logEntriesBuilder.Append(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "<tr valign=\"top\"><td style=\"padding-bottom:4px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:4px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                                this.ParametersHtml.TargetObjectTitle, targetObjectNameHtml, this.Settings.GetHtmlTextStyle()));
                }

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "<tr valign=\"top\"><td style=\"padding-bottom:4px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:4px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                            MailStrings.RequestDate, this.ParametersHtml.RequestTime, this.Settings.GetHtmlTextStyle()));

                // The reason row appears only with a reason; an empty label falls back to the
                // generic Reason caption.
                if (!string.IsNullOrEmpty(this.ParametersHtml.Reason))
                {
                    string reasonLabel = string.IsNullOrEmpty(this.ParametersHtml.ReasonLabel)
                        ? MailStrings.Reason
                        : this.ParametersHtml.ReasonLabel;

                    logEntriesBuilder.Append(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "<tr valign=\"top\"><td style=\"padding-bottom:4px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:4px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                                reasonLabel, this.ParametersHtml.Reason, this.Settings.GetHtmlTextStyle()));
                }

                string requestLinkHtml = string.Empty;
                if (!string.IsNullOrEmpty(this.ParametersHtml.RequestLink))
                {
                    // With buttons, the request link is labelled "view request"; without them, it
                    // is the link used to approve or deny.
                    if (this.ParametersHtml.HasApproveDenyLinks)
                    {
                        requestLinkHtml = string.Format(
                            CultureInfo.CurrentCulture,
                            "<table cellspacing=\"0\" cellpadding=\"0\"><tr><td style=\"padding-bottom: 0px;\" valign=\"middle\"><a href=\"{0}\" target=\"_blank\" style=\" display: inline-block; margin-bottom: 4px; margin-top: 4px; text-decoration:none; color:{2}; {3}\"><span style=\" border: 1px solid transparent; line-height: 14pt; {3}\">{1}</span></a></td></tr></table>",
                                this.ParametersHtml.RequestLink, MailStrings.ViewRequest, this.requestLinkColor, this.Settings.GetHtmlTextStyle());
                    }
                    else
                    {
                        requestLinkHtml = string.Format(
                            CultureInfo.CurrentCulture,
                            "<u><a href=\"{0}\" target=\"_blank\" style=\"padding-left:4px; color:{2};\"><span style=\"line-height: 14pt; {3}\">{1}</span></a></u>",
                                this.ParametersHtml.RequestLink, MailStrings.ClickToApproveOrDenyRequest, this.requestLinkColor, this.Settings.GetHtmlTextStyle());
                    }
                }

                string approveDenyLinksHtml = string.Empty;
                if (this.ParametersHtml.HasApproveDenyLinks)
                {
                    // If button color is changed to black, please change it in notification template as well.
                    // Button color should be defined on client side, because we want to allow the customers to set
                    // the text on the button.
                    string buttonColor = "#e4e4e4";
                    string buttonTextColor = "#2d2d2d";

                    string buttonTemplateHtml = "<table cellspacing=\"0\" cellpadding=\"0\"><tr><td style=\"padding-bottom: 0px; border-radius: 100px;\" bgcolor=\"{4}\"><a href=\"{0}\" target=\"_blank\" style=\" color: {3}; text-decoration: none;\"><span style=\" padding: 11px 29px; border: 0px solid {4}; border-radius: 100px; display: inline-block; font-weight: bold; {2}\">{1}</span></a></td></tr></table>";

                    string approvalLinkHtml = string.Format(CultureInfo.InvariantCulture, buttonTemplateHtml, this.ParametersHtml.ApproveRequestLink, MailStrings.Approve, this.Settings.GetHtmlTextStyle(), buttonTextColor, buttonColor);
                    string disappoveLinkHtml = string.Format(CultureInfo.InvariantCulture, buttonTemplateHtml, this.ParametersHtml.DenyRequestLink, MailStrings.Deny, this.Settings.GetHtmlTextStyle(), buttonTextColor, buttonColor);

                    // The buttons table puts approve first, then deny, then the view-request link
                    // in the last cell.
                    approveDenyLinksHtml = string.Format(
                        CultureInfo.CurrentCulture,
                        "<table cellspacing=\"0\" cellpadding=\"0\" style=\"padding-top:44px; padding-bottom:9px;\"><tr><td style=\"padding-bottom:0px; padding-left:2px;\">{1}</td><td style=\"padding-bottom:0px; padding-left:6px;\">{2}</td><td style=\"padding-bottom:0px; padding-left:20px;\">{0}</td></tr></table>", requestLinkHtml, approvalLinkHtml, disappoveLinkHtml);
                }
                else if (!string.IsNullOrEmpty(requestLinkHtml))
                {
                    // Without buttons, the single request link is wrapped in its own table, and
                    // only when it is non-empty.
                    approveDenyLinksHtml = string.Format(CultureInfo.CurrentCulture, "<table cellspacing=\"0\" cellpadding=\"0\" style=\"padding-top:18px;\"><tr><td>{0}</td></tr></table>", requestLinkHtml);
                }

                return string.Format(
                    CultureInfo.CurrentCulture,
                    "<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" /></head><body><table border=\"0\" cellspacing=\"2\" cellpadding=\"0\" style=\"{6}\"><tr><td style=\"padding-bottom:30px;\" colspan=\"2\"><span style=\"line-height:12pt; color:{4}; {6}\">{0}</span></td></tr>{1}</table>{2}<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td style=\"padding-top:17px;border-bottom: 1px solid {5};\">&nbsp;</td></tr><tr><td style=\"padding-top:26px;\"><span style=\"color:{4}; line-height: 14pt; {6}\">{3}</span></td></tr></table></body>",
                        this.BuildNotificationHeader(true),
                        logEntriesBuilder.ToString(),
                        approveDenyLinksHtml,
                        this.BuildNotificationFooter(true),
                        this.textColor,
                        this.dividerColor,
                        this.Settings.GetHtmlTextStyle());
            }

            /// <summary>
            /// Text mail with the same rows as the HTML one, each followed by a blank line. The
            /// link template is formatted even when RequestLink is empty.
            /// </summary>
            public override string BuildEmailBodyText()
            {
                StringBuilder logEntriesBuilder = new StringBuilder();

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "{0}: {1}\r\n\r\n",
                            MailStrings.Operation, this.ParametersText.OperationDescription));

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "{0}: {1}\r\n\r\n",
                            MailStrings.Initiator, this.BuildInitiatorText()));

                string targetObjectNameText = this.BuildTargetObjectLinkText();
                if (!string.IsNullOrEmpty(targetObjectNameText))
                {
                    logEntriesBuilder.Append(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "{0}: {1}\r\n\r\n",
                                this.ParametersText.TargetObjectTitle, targetObjectNameText));
                }

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "{0}: {1}\r\n\r\n",
                            MailStrings.RequestDate, this.ParametersText.RequestTime));

                if (!string.IsNullOrEmpty(this.ParametersText.Reason))
                {
                    string reasonLabel = string.IsNullOrEmpty(this.ParametersText.ReasonLabel)
                        ? MailStrings.Reason
                        : this.ParametersText.ReasonLabel;

                    logEntriesBuilder.Append(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "{0}: {1}\r\n\r\n",
                                reasonLabel, this.ParametersText.Reason));
                }

                string requestLinkText;
                if (this.ParametersText.HasApproveDenyLinks)
                {
                    requestLinkText = string.Format(
                        CultureInfo.CurrentCulture,
                        "{0}: {1}",
                            MailStrings.ViewRequest, this.ParametersText.RequestLink);
                }
                else
                {
                    requestLinkText = string.Format(
                        CultureInfo.CurrentCulture,
                        MailStrings.ApprovalRequestLinkTextTemplate,
                            this.ParametersText.RequestLink);
                }

                string approveDenyInfo;
                if (this.ParametersText.HasApproveDenyLinks)
                {
                    string approveRequestLinkText = string.Format(
                        CultureInfo.InvariantCulture,
                        "{0}: {1}",
                            MailStrings.Approve, this.ParametersText.ApproveRequestLink);

                    string denyRequestLinkText = string.Format(
                        CultureInfo.InvariantCulture,
                        "{0}: {1}",
                            MailStrings.Deny, this.ParametersText.DenyRequestLink);

                    // With buttons, the text shows the view link, then approve and deny URLs on
                    // separate lines, with extra blank lines around them.
                    approveDenyInfo = string.Format(
                        CultureInfo.CurrentCulture, "{0}\r\n\r\n\r\n{1}\r\n\r\n{2}\r\n\r\n\r\n",
                        requestLinkText, approveRequestLinkText, denyRequestLinkText);
                }
                else
                {
                    approveDenyInfo = string.Format(
                        CultureInfo.CurrentCulture, "{0}\r\n\r\n",
                            requestLinkText);
                }

                return string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}\r\n\r\n{1}{2}-----------------------------------\r\n{3}",
                    this.BuildNotificationHeader(false),
                    logEntriesBuilder.ToString(),
                    approveDenyInfo,
                    this.BuildNotificationFooter(false));
            }

            private string BuildNotificationHeader(bool html)
            {
                return this.BuildEmailNotificationString(this.Settings.ApproverNotificationHeaderTemplate, html);
            }

            private string BuildNotificationFooter(bool html)
            {
                return this.BuildEmailNotificationString(this.Settings.ApproverNotificationFooterTemplate, html);
            }
        }

        /// <summary>
        /// Requestor mail chosen by final state: subject, header and footer come from that state's
        /// templates. The processed-by row uses the action caption as its title.
        /// </summary>
        private class RequesterEmailNotificationBuilder : ParameterBasedEmailNotificationBuilder
        {
            private readonly ADM_APPROVALSTATE_ENUM approvalState;

            public RequesterEmailNotificationBuilder(EmailNotificationSettings settings, IAdmObject recipientArg, IAdmObject initiator, EmailParameters parametersHtml, EmailParameters parametersText, ADM_APPROVALSTATE_ENUM approvalState)
                : base(settings, recipientArg, initiator, parametersHtml, parametersText)
            {
                this.approvalState = approvalState;
            }

            public override string BuildNotificationSubject()
            {
                return this.BuildEmailNotificationString(this.Settings.GetRequestProcessedNotificationSubject(this.approvalState), false);
            }

            public override string BuildEmailBodyHtml()
            {
                StringBuilder logEntriesBuilder = new StringBuilder();

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "<tr valign=\"top\"><td style=\"padding-bottom: 7px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:7px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                            MailStrings.Operation, this.ParametersHtml.OperationDescription, this.Settings.GetHtmlTextStyle()));

                // The processed-by row is left out when the name resolved to an empty string.
                string processedByText = this.BuildProcessedByHtml();
                if (!string.IsNullOrEmpty(processedByText))
                {
                    logEntriesBuilder.Append(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "<tr valign=\"top\"><td style=\"padding-bottom:4px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:4px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                                this.ParametersHtml.ProcessedByTitle, processedByText, this.Settings.GetHtmlTextStyle()));
                }

                if (!string.IsNullOrEmpty(this.ParametersHtml.Reason))
                {
                    logEntriesBuilder.Append(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "<tr valign=\"top\"><td style=\"padding-bottom:4px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:4px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                                MailStrings.Reason, this.ParametersHtml.Reason, this.Settings.GetHtmlTextStyle()));
                }

                string targetObjectText = this.BuildTargetObjectLinkHtml();
                if (!string.IsNullOrEmpty(targetObjectText))
                {
                    logEntriesBuilder.Append(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "<tr valign=\"top\"><td style=\"padding-bottom:4px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:4px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                                this.ParametersHtml.TargetObjectTitle, targetObjectText, this.Settings.GetHtmlTextStyle()));
                }

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "<tr valign=\"top\"><td style=\"padding-bottom:4px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:4px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                            MailStrings.RequestDate, this.ParametersHtml.RequestTime, this.Settings.GetHtmlTextStyle()));

                // The details link section is added only when a request URL exists.
                string requestLinkHtml = string.Empty;
                if (!string.IsNullOrEmpty(this.ParametersHtml.RequestLink))
                {
                    requestLinkHtml = string.Format(
                        CultureInfo.CurrentCulture,
                        "<table cellspacing=\"0\" cellpadding=\"0\" style=\"padding-top:18px;\"><tr><td><u><a href=\"{0}\" target=\"_blank\" style=\"padding-left:4px; color:{2};\"><span style=\"line-height:14pt; {3}\">{1}</span></a></u></td></tr></table>",
                            this.ParametersHtml.RequestLink,
                            MailStrings.ViewRequestDetails,
                            this.requestLinkColor,
                            this.Settings.GetHtmlTextStyle());
                }

                return string.Format(
                    CultureInfo.CurrentCulture,
                    "<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" /></head><body><table border=\"0\" cellspacing=\"2\" cellpadding=\"0\" style=\"{6}\"><tr><td style=\"padding-bottom:30px;\" colspan=\"2\"><span style=\"line-height:12pt; color:{4}; {6}\">{0}</span></td></tr>{1}</table>{2}<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td style=\"padding-top:17px; border-bottom:1px solid {5};\">&nbsp;</td></tr><tr><td style=\"padding-top:26px;\"><span style=\"color:{4}; line-height:14pt; {6}\">{3}</span></td></tr></table></body>",
                    this.BuildNotificationHeader(true), logEntriesBuilder.ToString(), requestLinkHtml, this.BuildNotificationFooter(true), this.textColor, this.dividerColor, this.Settings.GetHtmlTextStyle());
            }

            public override string BuildEmailBodyText()
            {
                StringBuilder logEntriesBuilder = new StringBuilder();

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "{0}: {1}\r\n\r\n",
                            MailStrings.Operation, this.ParametersText.OperationDescription));

                string processedByText = this.BuildProcessedByText();
                if (!string.IsNullOrEmpty(processedByText))
                {
                    logEntriesBuilder.Append(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "{0}: {1}\r\n\r\n",
                                this.ParametersText.ProcessedByTitle, processedByText));
                }

                if (!string.IsNullOrEmpty(this.ParametersText.Reason))
                {
                    logEntriesBuilder.Append(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "{0}: {1}\r\n\r\n",
                                MailStrings.Reason, this.ParametersText.Reason));
                }

                string targetObjectNameText = this.BuildTargetObjectLinkText();
                if (!string.IsNullOrEmpty(targetObjectNameText))
                {
                    logEntriesBuilder.Append(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "{0}: {1}\r\n\r\n",
                                this.ParametersText.TargetObjectTitle, targetObjectNameText));
                }

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "{0}: {1}\r\n\r\n",
                            MailStrings.RequestDate, this.ParametersText.RequestTime));

                // The details template is formatted even when RequestLink is empty.
                string requestLinkText = string.Format(
                    CultureInfo.CurrentCulture,
                    MailStrings.ApprovalRequestDetailsLinkTextTemplate, this.ParametersText.RequestLink);

                return string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}\r\n\r\n{1}\r\n\r\n{2}\r\n\r\n-----------------------------------\r\n{3}",
                    this.BuildNotificationHeader(false),
                    logEntriesBuilder.ToString(),
                    requestLinkText,
                    this.BuildNotificationFooter(false));
            }

            private string BuildNotificationHeader(bool html)
            {
                return this.BuildEmailNotificationString(this.Settings.GetRequestProcessedNotificationHeader(this.approvalState), html);
            }

            private string BuildNotificationFooter(bool html)
            {
                return this.BuildEmailNotificationString(this.Settings.GetRequestProcessedNotificationFooter(this.approvalState), html);
            }
        }

        /// <summary>
        /// Error mail listing the operation and the collected error tree. The constructor throws on
        /// an empty plain or HTML description or an empty error list. NotifyAboutErrors already
        /// returns before building when no errors were collected.
        /// </summary>
        private class ErrorEmailNotificationBuilder : EmailNotificationBuilder
        {
            private readonly string operationNameText;
            private readonly string operationNameHtml;
            private readonly List<NotificationLogEntry> errorStories;

            private const string tab = "\t";
            private const string errorColor = "#b03c3f";

            protected readonly string textColor = "#000000";
            protected readonly string dividerColor = "#e0e0e0";

            public ErrorEmailNotificationBuilder(EmailNotificationSettings settings, IAdmObject recipientArg, IAdmObject initiator, string operationNameText, string operationNameHtml, List<NotificationLogEntry> errorStories)
                : base(settings, recipientArg, initiator)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(operationNameText, "operationNameText");
                ExceptionHelper.ThrowIfNullOrEmpty(operationNameHtml, "operationNameHtml");
                ExceptionHelper.ThrowIfNullOrEmpty(errorStories, "errorStories");

                this.operationNameText = operationNameText;
                this.operationNameHtml = operationNameHtml;
                this.errorStories = errorStories;
            }

            public override string BuildNotificationSubject()
            {
                return this.BuildEmailNotificationString(this.Settings.ErrorNotificationSubjectTemplate, false);
            }

            public override string BuildEmailBodyHtml()
            {
                StringBuilder logEntriesBuilder = new StringBuilder();

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                            "<tr valign=\"top\"><td style=\"padding-bottom: 7px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:7px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                                MailStrings.Operation, this.operationNameHtml, Settings.GetHtmlTextStyle()));

                logEntriesBuilder.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "<tr valign=\"top\"><td style=\"padding-bottom:4px; padding-left:3px;\" nowrap><span style=\"line-height:14pt; white-space:nowrap; {2}\">{0}</span></td><td style=\"padding-bottom:4px; padding-left:13px; line-height:14pt; {2}\">{1}</td></tr>",
                            this.BuildErrorsSectionName(), this.BuildErrorsText(true), Settings.GetHtmlTextStyle()));

                return string.Format(
                    CultureInfo.CurrentCulture,
                    "<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" /></head><body><table border=\"0\" cellspacing=\"2\" cellpadding=\"0\" style=\"{5}\"><tr><td style=\"padding-bottom:30px;\" colspan=\"2\"><span style=\"line-height:12pt; color:{3}; {5}\">{0}</span></td></tr>{1}</table><table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td style=\"padding-top:17px; border-bottom:1px solid {4};\">&nbsp;</td></tr><tr><td style=\"padding-top:26px;\"><span style=\"color:{3}; line-height:14pt; {5}\">{2}</span></td></tr></table></body>",
                    this.BuildNotificationHeader(true), logEntriesBuilder.ToString(), this.BuildNotificationFooter(true), this.textColor, this.dividerColor, Settings.GetHtmlTextStyle());
            }

            public override string BuildEmailBodyText()
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}\r\n\r\n{1}: {2}\r\n\r\n{3}: \r\n{4}\r\n\r\n-----------------------------------\r\n{5}",
                    this.BuildNotificationHeader(false),
                    MailStrings.Operation, this.operationNameText,
                    this.BuildErrorsSectionName(), this.BuildErrorsText(false),
                    this.BuildNotificationFooter(false));
            }

            private string BuildNotificationHeader(bool html)
            {
                return this.BuildEmailNotificationString(this.Settings.ErrorNotificationHeaderTemplate, html);
            }

            private string BuildNotificationFooter(bool html)
            {
                return this.BuildEmailNotificationString(this.Settings.ErrorNotificationFooterTemplate, html);
            }

            /// <summary>
            /// A single top-level entry with no children gets the "Error" caption; anything else is
            /// labelled as the execution log.
            /// </summary>
            private string BuildErrorsSectionName()
            {
                if (this.errorStories.Count == 1 && this.errorStories[0].SubEntries.IsNullOrEmpty())
                {
                    return LoggingStrings.Error;
                }
                else
                {
                    return Strings.ExecutionLogString;
                }
            }

            /// <summary>
            /// Top-level trees are joined by &lt;br/&gt; in HTML. In text they are joined by a
            /// newline, which follows the newline after each entry and so leaves a blank line
            /// between trees.
            /// </summary>
            private string BuildErrorsText(bool html)
            {
                string separator = html ? "<br/>" : Environment.NewLine;
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < this.errorStories.Count; i++)
                {
                    NotificationLogEntry entry = this.errorStories[i];
                    this.BuildErrorsText(entry, builder, 0, html);
                    if (i < this.errorStories.Count - 1)
                    {
                        builder.Append(separator);
                    }
                }

                return builder.ToString();
            }

            /// <summary>
            /// Depth-first rendering: each entry is written at its depth, and its children one
            /// level deeper.
            /// </summary>
            private void BuildErrorsText(NotificationLogEntry notificationLogEntry, StringBuilder builder, int depth, bool html)
            {
                string str = BuildMessage(notificationLogEntry, depth, html);
                builder.Append(str);

                if (!html)
                {
                    builder.Append(Environment.NewLine);
                }

                foreach (NotificationLogEntry entry in notificationLogEntry.SubEntries)
                {
                    this.BuildErrorsText(entry, builder, depth + 1, html);
                }
            }

            /// <summary>
            /// Top-level errors appear without the "[Error]" prefix, and nested ones with it.
            /// Warnings always carry "[Warning]". In HTML mode, messages are encoded with
            /// WebUtility.HtmlEncode and errors are coloured.
            /// </summary>
            private static string BuildMessage(NotificationLogEntry logEntry, int depth, bool html)
            {
                if (logEntry.Type == MessageType.Error)
                {
                    bool addErrorFlag = depth != 0;
                    return BuildMessage(BuildErrorMessage(logEntry, html, addErrorFlag), depth, html);
                }
                else if (logEntry.Type == MessageType.Warning)
                {
                    return BuildMessage(BuildWarningMessage(logEntry, html), depth, html);
                }
                else
                {
                    return BuildMessage(html ? WebUtility.HtmlEncode(logEntry.Message) : logEntry.Message, depth, html);
                }
            }

            private static string BuildErrorMessage(NotificationLogEntry logEntry, bool html, bool addErrorFlag)
            {
                string encodedMessageValue = html ? WebUtility.HtmlEncode(logEntry.Message) : logEntry.Message;
                if (addErrorFlag)
                {
                    string formattedString = html
                        ? "<font color=\"" + errorColor + "\">[{0}] {1}</font>"
                        : "[{0}] {1}";
                    return string.Format(CultureInfo.CurrentCulture, formattedString, LoggingStrings.Error, encodedMessageValue);
                }
                else
                {
                    string formattedString = html ? "<font color=\"" + errorColor + "\">{0}</font>" : "{0}";
                    return string.Format(CultureInfo.CurrentCulture, formattedString, encodedMessageValue);
                }
            }

            private static string BuildWarningMessage(NotificationLogEntry logEntry, bool html)
            {
                string formattedString = "[{0}] {1}";
                string encodedMessageValue = html ? WebUtility.HtmlEncode(logEntry.Message) : logEntry.Message;
                return string.Format(CultureInfo.CurrentCulture, formattedString, LoggingStrings.Warning, encodedMessageValue);
            }

            /// <summary>
            /// HTML indents by depth times 1.5em, so depth 2 gives a 3em margin. Text indents with
            /// one tab per level.
            /// </summary>
            private static string BuildMessage(string message, int depth, bool html)
            {
                string formattedString;
                string tabStr;
                if (html)
                {
                    tabStr = (depth * 1.5).ToString(CultureInfo.InvariantCulture);
                    formattedString = "<div style=\"margin-left: {0}em; margin-top: 1px; margin-bottom: 1px;\">{1}</div>";
                }
                else
                {
                    tabStr = Repeat(tab, depth);
                    formattedString = "{0}{1}";
                }

                return string.Format(CultureInfo.CurrentCulture, formattedString, tabStr, message);
            }

            /// <summary>
            /// A count of 0 returns an empty string; the builder is sized to the exact result
            /// length.
            /// </summary>
            private static string Repeat(string input, int count)
            {
                if (!string.IsNullOrEmpty(input))
                {
                    StringBuilder builder = new StringBuilder(input.Length * count);
                    for (int i = 0; i < count; i++)
                    {
                        builder.Append(input);
                    }
                    return builder.ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// An immutable bag of mail fields. The approver factory leaves the processed-by fields
        /// null, and the requester factory leaves the reason label, requestor and approve/deny
        /// fields null.
        /// </summary>
        private class EmailParameters
        {
            private readonly string operationDescription;
            private readonly string processedByTitle;
            private readonly string processedByName;
            private readonly string processedByLink;
            private readonly string reasonLabel;
            private readonly string reason;
            private readonly string requestorName;
            private readonly string requestorLink;
            private readonly string targetObjectTitle;
            private readonly string targetObjectName;
            private readonly string targetObjectLink;
            private readonly string requestTime;
            private readonly string requestLink;
            private readonly string approveRequestLink;
            private readonly string denyRequestLink;

            private EmailParameters(
                string operationDescription,
                string processedByTitle,
                string processedByName,
                string processedByLink,
                string reasonLabel,
                string reason,
                string requestorName,
                string requestorLink,
                string targetObjectTitle,
                string targetObjectName,
                string targetObjectLink,
                string requestTime,
                string requestLink,
                string approveRequestLink,
                string denyRequestLink)
            {
                this.operationDescription = operationDescription;
                this.processedByTitle = processedByTitle;
                this.processedByName = processedByName;
                this.processedByLink = processedByLink;
                this.reasonLabel = reasonLabel;
                this.reason = reason;
                this.requestorName = requestorName;
                this.requestorLink = requestorLink;
                this.targetObjectTitle = targetObjectTitle;
                this.targetObjectName = targetObjectName;
                this.targetObjectLink = targetObjectLink;
                this.requestTime = requestTime;
                this.requestLink = requestLink;
                this.approveRequestLink = approveRequestLink;
                this.denyRequestLink = denyRequestLink;
            }

            /// <summary>
            /// True only when both approve and deny URLs are non-empty, so one link alone never
            /// shows buttons.
            /// </summary>
            public bool HasApproveDenyLinks
            {
                get
                {
                    return !string.IsNullOrEmpty(this.approveRequestLink) &&
                           !string.IsNullOrEmpty(this.denyRequestLink);
                }
            }

            public string OperationDescription
            {
                get
                {
                    return this.operationDescription;
                }
            }

            public string ProcessedByTitle
            {
                get
                {
                    return this.processedByTitle;
                }
            }

            public string ProcessedByName
            {
                get
                {
                    return this.processedByName;
                }
            }

            public string ProcessedByLink
            {
                get
                {
                    return this.processedByLink;
                }
            }

            public string ReasonLabel
            {
                get
                {
                    return this.reasonLabel;
                }
            }

            public string Reason
            {
                get
                {
                    return this.reason;
                }
            }

            public string RequestorTitle
            {
                get
                {
                    return this.requestorName;
                }
            }

            public string RequestorLink
            {
                get
                {
                    return this.requestorLink;
                }
            }

            public string TargetObjectTitle
            {
                get
                {
                    return this.targetObjectTitle;
                }
            }

            public string TargetObjectName
            {
                get
                {
                    return this.targetObjectName;
                }
            }

            public string TargetObjectLink
            {
                get
                {
                    return this.targetObjectLink;
                }
            }

            public string RequestTime
            {
                get
                {
                    return this.requestTime;
                }
            }

            public string RequestLink
            {
                get
                {
                    return this.requestLink;
                }
            }

            public string ApproveRequestLink
            {
                get
                {
                    return this.approveRequestLink;
                }
            }

            public string DenyRequestLink
            {
                get
                {
                    return this.denyRequestLink;
                }
            }

            /// <summary>
            /// Used for approver mails: no processed-by data, and the approve and deny links are
            /// null when not embedded.
            /// </summary>
            public static EmailParameters CreateNotifyApproverParams(string operationDescription, string reasonLabel, string reason, string requestorName, string requestorLink, string targetObjectTitle, string targetObjectName, string targetObjectLink, string requestTime, string requestLink, string approveRequestLink, string denyRequestLink)
            {
                return new EmailParameters(
                    operationDescription,
                    null,
                    null,
                    null,
                    reasonLabel,
                    reason,
                    requestorName,
                    requestorLink,
                    targetObjectTitle,
                    targetObjectName,
                    targetObjectLink,
                    requestTime,
                    requestLink,
                    approveRequestLink,
                    denyRequestLink);
            }

            /// <summary>
            /// Used for requestor mails: no requestor or reason label, and never approve or deny
            /// links, so HasApproveDenyLinks is false.
            /// </summary>
            public static EmailParameters CreateNotifyRequesterParams(string operationDescription, string reason, string processedByTitle, string processedByName, string processedByLink, string targetObjectTitle, string targetObjectName, string targetObjectLink, string requestTime, string requestLink)
            {
                return new EmailParameters(
                    operationDescription,
                    processedByTitle,
                    processedByName,
                    processedByLink,
                    null,
                    reason,
                    null,
                    null,
                    targetObjectTitle,
                    targetObjectName,
                    targetObjectLink,
                    requestTime,
                    requestLink,
                    null,
                    null);
            }
        }
    }
}
