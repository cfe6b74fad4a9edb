/*
 * Collects the data for one audit log record in two phases. The constructor records the start
 * time, the operation description XML in the given culture, the client context and the sender.
 * MarkAsCompleted later builds an immutable snapshot of completion time, operation types, reason,
 * execution log, target details and final state, and publishes it through an interlocked field.
 * Members that need the snapshot throw InvalidOperationException until it exists, so the order
 * must be: construct, call MarkAsCompleted, then query or call CreateLogRecord. CreateLogRecord
 * merges both phases with an initiator description built from the service account, the user's
 * directory object or the bare SID, with strings cut to fixed maximum lengths.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Logging
{
    internal class LoggedCommandInfo
    {
        // Empirical values.
        private const int initiatorAdsPathMaxLength = 255;
        private const int initiatorNameMaxLength = 255;
        private const int initiatorObjectClassMaxLength = 60;
        private const int targetObjectNameMaxLength = 255;
        private const int targetObjectTypeMaxLength = 60;
        private const int serviceHostMaxLength = 255;
        private const int operationLogonComputerMaxLength = 50;

        private readonly DateTime startTime;
        private readonly string commandDescriptionXml;

        // Save reference instead of a copy to allow easy check if it's
        // a service account without explicit comparison of SIDs.
        private readonly ClientContext clientContext;

        private readonly CommandSender sender;
        /// <summary>
        /// Computed from the target as it is when the command starts, not at completion, so this
        /// property works before MarkAsCompleted.
        /// </summary>
        private readonly bool isTargetConfigurationObject;

        // Set by MarkAsCompleted() when the command's execution finished.
        // Before that it's null.
        private object completedCommandInfoObj;

        public LoggedCommandInfo(ICommand command, CultureInfo cultureInfo)
        {
            // Local time; CreateLogRecord converts it to UTC together with the completion time,
            // which is also local.
            startTime = DateTime.Now;
            isTargetConfigurationObject = CheckWhetherTargetIsConfigurationObject(
                command.TargetObject);

            // The culture scope covers only the rendering of the description, so the stored XML is
            // in the caller's culture no matter what culture the thread had.
            using (new ChangeCurrentCultureContext(cultureInfo, cultureInfo))
            {
                if (command.Action != null)
                {
                    commandDescriptionXml = command.Action.GetOperationNameXml(
                        command.TargetObject, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);
                }
                else
                {
                    // Without an action there is no operation name, so the localized "not
                    // available" text is stored in place of XML and is handled by
                    // CommandDescription and CreateLogRecord the same way.
                    commandDescriptionXml = Adsi.Resources.Strings.NotAvailable;
                }
            }

            clientContext = command.ClientContext;
            sender = command.Sender;
        }

        #region Public properties
        /// <summary>
        /// Checks whether all the command data is already gathered
        /// (i.e. the execution has finished).
        /// </summary>
		public bool IsCompleted
		{
			// Passes false so an unfinished command yields false here rather than an exception.
			get { return GetCompletedCommandInfo(false) != null; }
		}

		public DateTime StartTime
		{
			get { return startTime; }
		}

        public DateTime CompletionTime
        {
            get { return GetCompletedCommandInfo(true).CompletionTime; }
        }

        public CommandSender Sender
        {
            get { return sender; }
        }

        public OPERATION_STATE_ENUM State
        {
            get { return GetCompletedCommandInfo(true).State; }
        }

        public string CommandDescription
        {
            // The stored value stays as XML for CreateLogRecord; the markup is stripped on each
            // read.
            get { return FormattedMessageXml.StripXmlText(commandDescriptionXml); }
        }

        public string[] OperationTypes
        {
        	get
        	{
			    var info = GetCompletedCommandInfo(true);
				// Hands back a copy so callers cannot change the array held in the shared
				// snapshot.
				return (string[]) info.OperationTypeNames.Clone();
        	}
        }

        public Sid InitiatorSid
        {
            // Read from the live client context, not from the snapshot, so it is available before
            // completion.
            get { return clientContext.AccessToken.UserSid; }
        }

        public string InitiatorHost
        {
            get { return clientContext.Hostname; }
        }

        public Guid TargetObjectGuid
        {
            get { return GetCompletedCommandInfo(true).TargetObjectInfo.ObjectGuid; }
        }

        public AdsPath TargetObjectPath
        {
            get { return GetCompletedCommandInfo(true).TargetObjectInfo.ObjectPath; }
        }

        public bool IsTargetConfigurationObject
        {
            get { return isTargetConfigurationObject; }
        }
        #endregion


        /// <summary>
        /// Throws until completed; the set's own comparer decides matching, and a target whose
        /// class could not be read is compared as the "not available" text.
        /// </summary>
        public bool IsLoggingEnabledForObject(HashSet<string> excludedObjectTypes)
        {
            var info = GetCompletedCommandInfo(true);

            var enabled = !excludedObjectTypes.Contains(info.TargetObjectInfo.ObjectType);
            return enabled;
        }

        public void MarkAsCompleted(ICommand command)
        {
            var commandInfo = new CompletedCommandInfo(command);
            SetCompletedCommandInfo(commandInfo);
        }

        public bool IsOperationOfType(string operationType)
        {
            var commandInfo = GetCompletedCommandInfo(true);
            // Ordinal, case-insensitive match, so "Create" and "create" count as the same type.
            return Array.Exists(commandInfo.OperationTypeNames,
                x => StringComparer.OrdinalIgnoreCase.Equals(operationType, x));
        }

        /// <summary>
        /// Throws InvalidOperationException if MarkAsCompleted has not run yet.
        /// </summary>
        public AdmLogRecord CreateLogRecord()
        {
            var commandInfo = GetCompletedCommandInfo(true);

            var initiator = GetAdmInitiator();
            // Operation types are null when the command had no action, so the record gets a
            // one-element list holding the "not available" text.
            var operationTypes = commandInfo.OperationTypeNames ?? new[]
            {
                Adsi.Resources.Strings.NotAvailable
            };
            // The GUID goes into the record as its 16-byte .NET layout.
            var targetGuid = commandInfo.TargetObjectInfo.ObjectGuid.ToByteArray();
            var formattedTargetName = TruncateString(commandInfo.TargetObjectInfo.ObjectName,
                targetObjectNameMaxLength);
            var targetType = TruncateString(commandInfo.TargetObjectInfo.ObjectType,
                targetObjectTypeMaxLength);
            // The service host is this machine's DNS name, identical for every record this process
            // writes.
            var serviceHost = TruncateString(AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName,
                serviceHostMaxLength);

            var logRecord = new AdmLogRecord(
                startTime.ToUniversalTime(),
                commandInfo.CompletionTime.ToUniversalTime(),
                targetGuid,
                initiator,
                sender.ToString(),
                operationTypes,
                commandDescriptionXml,
                commandInfo.State,
                commandInfo.ExecutionLog,
                formattedTargetName,
                targetType,
                serviceHost,
                commandInfo.OperationReason);

            return logRecord;
        }

        public AdmInitiator GetAdmInitiator()
        {
            var userSid = new byte[clientContext.AccessToken.UserSid.BinaryLength];
            clientContext.AccessToken.UserSid.GetBinaryForm(userSid, 0);

            // Reference comparison with the pipeline's service context: only that exact instance
            // counts as the service itself, not another context for the same account.
            if (clientContext == PipelineProcessor.ServiceClientContext)
            {
                // Operation initiated by Adaxes service itself. Do not create an object
                // for it.
                return GetAdmInitiatorFromServiceAccount();
            }

            IAdmObject initiator = null;
            // A COM failure here leaves initiator null, which sends control to the SID-only
            // initiator below.
            try
            {
                initiator = clientContext.AccessToken.GetUser();
            }
            catch (COMException)
            {
                // Maybe not initialized. May be is in a read faulty state.
            }

            if (initiator != null)
            {
                try
                {
                    return GetAdmInitiatorFromAdmObject(initiator);
                }
                catch (COMException ex)
                {
                    // Only these two error codes fall back to the SID-only initiator; any other
                    // COM error propagates to the caller.
                    if (ex.ErrorCode != ComHresult.FromWin32(8240)
                        && ex.ErrorCode != unchecked((int)0x80005001))
                    {
                        throw;
                    }
                }
            }

            // Reached when the user object could not be obtained or could not be read with one of
            // the tolerated errors.
            return GetAdmInitiatorFromNoAdmObject();
        }

        public AdmExecutionLogEntryCollection GetExecutionLog()
        {
            var commandInfo = GetCompletedCommandInfo(true);

            var entries = new AdmExecutionLogEntryCollection();
            // Each call copies into a new collection, so callers can change the result without
            // affecting the snapshot.
            commandInfo.ExecutionLog.CopyTo(entries);

            return entries;
        }

        private AdmInitiator GetAdmInitiatorFromServiceAccount()
        {
            var userSid = new byte[clientContext.AccessToken.UserSid.BinaryLength];
            clientContext.AccessToken.UserSid.GetBinaryForm(userSid, 0);

            // Path of type "Adaxes" with no DN that identifies the account by SID only, since no
            // directory object is created for the service.
            var formattedAdspath = new AdsPath(
                "Adaxes",                           // Type
                null,                               // DN
                clientContext.AccessToken.UserSid); // Sid
            var formattedName = Adsi.Resources.Strings.AdaxesService;
            formattedName = TruncateString(formattedName, initiatorNameMaxLength);

            // No directory object exists here, so the GUID is empty and the object class is null.
            return new AdmInitiator(
                TruncateString(formattedAdspath.ToString(), initiatorAdsPathMaxLength),
                formattedName,
                TruncateString(clientContext.Hostname, operationLogonComputerMaxLength),
                userSid, Guid.Empty.ToByteArray(), null);
        }

        private AdmInitiator GetAdmInitiatorFromAdmObject(IAdmObject initiator)
        {
            string accountName;
            try
            {
                // The listed error code means the attribute cannot be read; it is treated like an
                // empty display name.
                accountName = AdsiHelper.GetAttributeValue<string>(initiator,
                    "displayName", string.Empty, false);
            }
            catch (COMException ex)
                when (ex.ErrorCode == ComHresult.FromWin32(8240))
            {
                accountName = null;
            }
            if (string.IsNullOrEmpty(accountName))
            {
                // An empty or unreadable display name falls back to a name derived from the
                // object's DN.
                accountName = DisplayNameBuilder.GetNameOnly(initiator.ObjectInfo.DN,
                    Adsi.Utils.ServiceContext.Instance);
            }

            string username;
            try
            {
                username = AdsiHelper.GetUsernameWithDomainName(initiator);
            }
            catch (COMException ex)
                when (ex.ErrorCode == ComHresult.FromWin32(8240))
            {
                // With a null username, the display name builder gets only the account name.
                username = null;
            }
            
            var formattedName = DisplayNameBuilder.GetUserDisplayName(accountName, username);
            
            string initiatorObjectClass;
            try
            {
                // Any COM error leaves the class null; TruncateString returns null unchanged, so
                // the record gets no class.
                initiatorObjectClass = initiator.Class;
            }
            catch (COMException)
            {
                initiatorObjectClass = null;
            }

            byte[] initiatorSid;
            try
            {
                initiatorSid = (byte[])initiator.Get("objectSid");
            }
            catch (COMException ex)
            {
                // For these codes the SID from the caller's access token replaces the object's
                // own; the record still carries the object's path and GUID.
                if (ex.ErrorCode == ComHresult.FromWin32(8240)
                    || ex.ErrorCode == unchecked((int)0x80005001)
                    || ex.ErrorCode == unchecked((int)0x8000500D))
                {
                    // User is not visible for current normal user access mode.
                    initiatorSid = new byte[clientContext.AccessToken.UserSid.BinaryLength];
                    clientContext.AccessToken.UserSid.GetBinaryForm(initiatorSid, 0);
                }
                else
                {
                    throw;
                }
            }

            // Unlike the other two builders, this one fills in the object's real GUID and class.
            return new AdmInitiator(
                TruncateString(initiator.ADsPath, initiatorAdsPathMaxLength),
                TruncateString(formattedName, initiatorNameMaxLength),
                TruncateString(clientContext.Hostname, operationLogonComputerMaxLength),
                initiatorSid, initiator.ObjectInfo.ObjectGuid.ToByteArray(), 
                TruncateString(initiatorObjectClass, initiatorObjectClassMaxLength));
        }

        private AdmInitiator GetAdmInitiatorFromNoAdmObject()
        {
            var formattedPath = new AdsPath(
                "Adaxes",                           // Type
                null,                               // DN
                clientContext.AccessToken.UserSid); // Sid

            string formattedName;

            // Well-known principals are shown by their display name; any other SID is shown in its
            // string form.
            if (WellKnownSecurityPrincipalInfo.IsWellKnown(clientContext.AccessToken.UserSid))
            {
                formattedName =
                    WellKnownSecurityPrincipalInfo.GetInfo(
                        clientContext.AccessToken.UserSid).DisplayName;
            }
            else
            {
                formattedName = clientContext.AccessToken.UserSid.ToString();
            }

            // Only the name is cut here; path and host are cut when passed to the constructor
            // below.
            formattedName = TruncateString(formattedName, initiatorNameMaxLength);

            var userSid = new byte[clientContext.AccessToken.UserSid.BinaryLength];
            clientContext.AccessToken.UserSid.GetBinaryForm(userSid, 0);

            return new AdmInitiator(
                TruncateString(formattedPath.ToString(), initiatorAdsPathMaxLength),
                formattedName,
                TruncateString(clientContext.Hostname, operationLogonComputerMaxLength),
                userSid,
                Guid.Empty.ToByteArray(),
                null);
        }

        /// <summary>
        /// Volatile.Read pairs with the Interlocked.Exchange in SetCompletedCommandInfo, so a
        /// reader on another thread sees either null or a fully built snapshot. Passing true makes
        /// every completion-dependent member throw before MarkAsCompleted.
        /// </summary>
        private CompletedCommandInfo GetCompletedCommandInfo(bool throwIfNotInitialized)
        {
            var obj = Volatile.Read(ref completedCommandInfoObj);
            if (obj == null)
            {
                if (throwIfNotInitialized)
                {
                    throw new InvalidOperationException();
                }
                return null;
            }

            return (CompletedCommandInfo)obj;
        }

        private void SetCompletedCommandInfo(CompletedCommandInfo info)
        {
            // A second MarkAsCompleted replaces the earlier snapshot; the last call wins.
            Interlocked.Exchange(ref completedCommandInfoObj, info);
        }

        /// <summary>
        /// Null and empty strings pass through unchanged; longer strings keep their first maxLength
        /// UTF-16 units, e.g. a 300-character name with limit 255 keeps characters 0 to 254.
        /// </summary>
        private static string TruncateString(string str, int maxLength)
        {
            if (string.IsNullOrEmpty(str) || str.Length <= maxLength)
            {
                return str;
            }

            return str.Substring(0, maxLength);
        }

        private static bool CheckWhetherTargetIsConfigurationObject(IAdmObject obj)
        {
            // GUID, SID and other non-DN paths are never treated as configuration objects.
            if (obj.ObjectInfo.Path.PathType != AdsPathType.DN)
            {
                return false;
            }
            
            // Case-insensitive suffix match on the DN, so any object whose DN ends with the
            // configuration container's DN, including the container itself, qualifies.
            return obj.ObjectInfo.Path.DN.EndsWith(
                Backend.BackendInfo.Instance.ConfigurationContainerPath.DN, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Immutable snapshot of the command's outcome, created once in MarkAsCompleted and then
        /// read from any thread.
        /// </summary>
        private class CompletedCommandInfo
        {
            private readonly DateTime completionTime;
            private readonly LoggedCommandTargetObjectInfo targetObjectInfo;

            private readonly string[] operationTypeNames;
            private readonly OperationReasonInfo operationReason;
            private readonly IAdmExecutionLogEntryCollection executionLog;
            private readonly OPERATION_STATE_ENUM state;

            public CompletedCommandInfo(ICommand command)
            {
                // Local time, converted to UTC only when the log record is built.
                completionTime = DateTime.Now;

                if (command.Action != null)
                {
                    // Operation types and reason are set only when there is an action; otherwise
                    // both stay null.
                    operationTypeNames = (string[]) command.Action.GetOperationTypes(
                        command.TargetObject);
                    operationReason = ((IActionWithReason) command.Action).OperationReason;
                }

                executionLog = new AdmExecutionLogEntryCollection();
                // Copied so entries the command adds later do not change what gets logged.
                command.ExecutionLog.CopyTo(executionLog);

                targetObjectInfo = new LoggedCommandTargetObjectInfo(command.TargetObject);
                state = command.State;
                // Canceled commands are logged as failed.
                if (state == OPERATION_STATE_ENUM.OPERATION_STATE_CANCELED)
                {
                    state = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
                }
                else if (state == OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED &&
                         command.ExecutionStage != CommandExecutionStage.Executed)
                {
                    state = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
                }
            }

            public DateTime CompletionTime
            {
                get { return completionTime; }
            }

            public LoggedCommandTargetObjectInfo TargetObjectInfo
            {
                get { return targetObjectInfo; }
            }

            public OPERATION_STATE_ENUM State
            {
                get { return state; }
            }

            public string[] OperationTypeNames
            {
                get { return operationTypeNames; }
            }

            public IAdmExecutionLogEntryCollection ExecutionLog
            {
                get { return executionLog; }
            }

            public OperationReasonInfo OperationReason
            {
                get { return operationReason; }
            }
        }
    }
}
