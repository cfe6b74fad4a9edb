/*
 * Groups logged commands that change configuration objects, or objects beneath them, into one
 * composite log record per initiator and configuration object. TryAdd decides whether a command
 * joins an open group, starts a new one, or is refused (false). A group whose completion time plus
 * the idle period falls before a new command's start is moved to an outdated list.
 * FlushModifications turns outdated groups, and either all or only idle-expired open groups, into
 * AdmLogRecord entries and forgets them. Each collection is locked on itself whenever it is read
 * or changed.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Logging;

internal class ConfigurationObjectModificationBuffer
{
    #region Public members

    /// <summary>
    /// Uses the default idle period of two seconds.
    /// </summary>
    public ConfigurationObjectModificationBuffer()
        : this(defaultMaxModificationIdlePeriod)
    {
    }

    public ConfigurationObjectModificationBuffer(TimeSpan maxModificationIdlePeriod)
    {
        this.maxModificationIdlePeriod = maxModificationIdlePeriod;
        // Read once here. It later stops the upward parent search in TryAdd, so the container and
        // objects above it are never tested.
        configurationObjectsContainerDN = new DN(BackendInfo.Instance.ConfigurationContainerPath.DN);
    }

    /// <summary>
    /// Returns true when the command now belongs to a buffered group. Returns false if the target
    /// is not a configuration object, the operation is not set properties, create or delete, or the
    /// path is not a DN. It also returns false for a create or delete of an object that already has
    /// its own group, or when no configuration object is found above the target.
    /// </summary>
    public bool TryAdd(LoggedCommandInfo commandInfo)
    {
        if (!commandInfo.IsTargetConfigurationObject)
        {
            return false;
        }

        if (!commandInfo.IsOperationOfType("set properties") &&
            !commandInfo.IsOperationOfType("create") &&
            !commandInfo.IsOperationOfType("delete"))
        {
            return false;
        }

        if (commandInfo.TargetObjectPath.PathType != AdsPathType.DN)
        {
            return false;
        }

        var targetObjectDN = new DN(commandInfo.TargetObjectPath.DN);

        // Looks for an open group for the same initiator SID and host. A group keyed on the target
        // itself is checked first, then the nearest ancestor's group.
        lock (modificationsMap)
        {
            var id = new ModificationId(
                commandInfo.InitiatorSid, commandInfo.InitiatorHost, targetObjectDN);

            CompositeModification modification;
            if (modificationsMap.TryGetValue(id, out modification))
            {
                // A group on the target itself only absorbs further property changes. A create or
                // delete of that object is refused and left unbuffered.
                if (!commandInfo.IsOperationOfType("set properties"))
                {
                    return false;
                }
            }
            else
            {
                // Walks ancestors up to the root (no RDNs left). The first group found wins, and
                // id keeps the key it was found under so a stale group can be removed below.
                var parentDN = targetObjectDN.Parent;

                while (parentDN.Rdns.Count > 0)
                {
                    id = new ModificationId(
                        commandInfo.InitiatorSid, commandInfo.InitiatorHost, parentDN);

                    if (modificationsMap.TryGetValue(id, out modification))
                    {
                        break;
                    }

                    parentDN = parentDN.Parent;
                }
            }

            if (modification != null)
            {
                // With the default two seconds, a group completed at 10:00:05 accepts a command
                // starting at 10:00:07 (equality still counts) but not one starting at 10:00:07.5.
                if (modification.CompletionTime.Add(maxModificationIdlePeriod) >= commandInfo.StartTime)
                {
                    modification.AddCommand(commandInfo);
                    return true;
                }
                else
                {
                    // The stale group waits in the outdated list for the next flush. Processing
                    // then goes on as if no group existed, so a fresh group may be started below.
                    modificationsMap.Remove(id);
                    lock (outdatedModifications)
                    {
                        outdatedModifications.AddLast(modification);
                    }
                }
            }
        }

        // Binding happens outside the map lock, and AddModification takes the lock again. A group
        // keyed on the target itself is started only for property changes of a configuration
        // object.
        if (IsConfigurationObject(targetObjectDN, out IAdmObject admObject) &&
            commandInfo.IsOperationOfType("set properties"))
        {
            AddModification(admObject, commandInfo);
            return true;
        }

        // Otherwise searches ancestors up to, but not including, the configuration container.
        // Create, delete and property changes beneath a configuration object join the group of the
        // nearest such ancestor.
        var path = targetObjectDN.Parent;
        while (path.Rdns.Count > 0)
        {
            if (path.Equals(configurationObjectsContainerDN))
            {
                break;
            }

            if (IsConfigurationObject(path, out admObject))
            {
                AddModification(admObject, commandInfo);
                return true;
            }

            path = path.Parent;
        }

        return false;
    }

    /// <summary>
    /// Emits outdated groups first, then open ones. With flushOutDatedModificationsOnly set, an
    /// open group is kept while its completion time plus the idle period is still at or after
    /// DateTime.Now. Every emitted group is removed, so each yields one record.
    /// </summary>
    public IList<AdmLogRecord> FlushModifications(bool flushOutDatedModificationsOnly)
    {
        List<AdmLogRecord> result = [];

        lock (outdatedModifications)
        {
            foreach (var modification in outdatedModifications)
            {
                result.Add(modification.ToLogRecord());
            }

            outdatedModifications.Clear();
        }

        lock (modificationsMap)
        {
            // Keys are copied first so entries can be removed while iterating.
            foreach (var key in new List<ModificationId>(modificationsMap.Keys))
            {
                var modification = modificationsMap[key];

                if (flushOutDatedModificationsOnly)
                {
                    if ((modification.CompletionTime.Add(maxModificationIdlePeriod) >= DateTime.Now))
                    {
                        continue;
                    }
                }

                result.Add(modification.ToLogRecord());
                modificationsMap.Remove(key);
            }
        }

        return result;
    }

    #endregion

    #region Implementation details

    /// <summary>
    /// Holds only two hashes. The first is the SID hash times 397, XORed with the case-insensitive
    /// hash of the host when one is given. The second is the DN hash. Equality compares just these
    /// hashes, so host name case never splits keys.
    /// </summary>
    private readonly struct ModificationId
    {
        public ModificationId(Sid initiatorSid, string initiatorHost, DN configurationObjectDN)
        {
            initiatorHash = initiatorSid.GetHashCode() * 397;
            if (initiatorHost != null)
            {
                initiatorHash ^= StringComparer.OrdinalIgnoreCase.GetHashCode(initiatorHost);
            }

            configurationObjectHash = configurationObjectDN.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            // Unboxing a value of any other type throws InvalidCastException, which is reported as
            // not equal.
            try
            {
                return Equals((ModificationId)obj);
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }

        private bool Equals(ModificationId other)
        {
            return initiatorHash == other.initiatorHash &&
                         configurationObjectHash == other.configurationObjectHash;
        }

        public override int GetHashCode()
        {
            return (initiatorHash * 397) ^ configurationObjectHash;
        }

        public static bool operator ==(ModificationId left, ModificationId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ModificationId left, ModificationId right)
        {
            return !left.Equals(right);
        }

        private readonly int initiatorHash;
        private readonly int configurationObjectHash;
    }

    /// <summary>
    /// One group. The first command fixes the initiator, sender and configuration object, and the
    /// group's time window widens as commands are added.
    /// </summary>
    private class CompositeModification
    {
        public CompositeModification(IAdmObject configurationObject, LoggedCommandInfo firstCommand)
        {
            initiator = firstCommand.GetAdmInitiator();
            startTime = firstCommand.StartTime;
            completionTime = firstCommand.CompletionTime;
            commandSender = firstCommand.Sender;
            configurationObjectInfo = new LoggedCommandTargetObjectInfo(configurationObject);

            AddCommand(firstCommand);
        }

        public DateTime CompletionTime
        {
            get { return completionTime; }
        }

        /// <summary>
        /// Keeps the earliest start and the latest completion. For example, commands running
        /// 10:00:01 to 10:00:02 and 10:00:00 to 10:00:03 give a window of 10:00:00 to 10:00:03;
        /// idleness is measured from that completion.
        /// </summary>
        public void AddCommand(LoggedCommandInfo commandInfo)
        {
            modificationCommands.Add(commandInfo);

            if (commandInfo.StartTime < startTime)
            {
                startTime = commandInfo.StartTime;
            }

            if (commandInfo.CompletionTime > completionTime)
            {
                completionTime = commandInfo.CompletionTime;
            }
        }

        /// <summary>
        /// The combined state stays Completed only until the first failed or suspended command, and
        /// that first state then sticks. For example, Completed, Suspended, FailedNoContinue yields
        /// Suspended. Each command also becomes one execution entry, in order.
        /// </summary>
        public AdmLogRecord ToLogRecord()
        {
            OPERATION_STATE_ENUM state = OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED;

            var executionLog = new AdmExecutionLogEntryCollection();
            foreach (var commandInfo in modificationCommands)
            {
                if (state == OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED)
                {
                    // Combined state is overridden with more significant state of the modifications
                    if (commandInfo.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE
                        || commandInfo.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE
                        || commandInfo.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED)
                    {
                        state = commandInfo.State;
                    }
                }

                var executionEntry = ConvertToExecutionLogEntry(commandInfo);
                executionLog.Add(executionEntry);
            }

            var helper = new BuildDisplayDataHelper(OperationNameFormatter.Create(true), false);

            string configurationObjectDisplayName =
                helper.GetObjectDisplayName(
                    configurationObjectInfo.ObjectPath, ObjectDisplayNameOptions.IncludeObjectType);
            string logMessage = String.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Resources.LoggingStrings.ModifyObjectTemplate,
                configurationObjectDisplayName);
            // The localized message is wrapped as a formatted message XML document before it goes
            // into the record.
            logMessage = FormattedMessageXml.BuildDocument(logMessage);

            // Times go to UTC, and the record always names a single set properties operation,
            // whatever mix of commands the group holds.
            return new AdmLogRecord(
                startTime.ToUniversalTime(), completionTime.ToUniversalTime(), configurationObjectInfo.ObjectGuid.ToByteArray(), 
                initiator, commandSender.ToString(), new[] { "set properties" }, logMessage, state, executionLog,
                configurationObjectInfo.ObjectName, configurationObjectInfo.ObjectType,
                AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName, null);
        }

        /// <summary>
        /// Suspended and completed commands become information entries, and both failure states
        /// become error entries sharing one error code. Any other state is information with code 1.
        /// The command's own execution log is copied beneath the entry.
        /// </summary>
        private static AdmExecutionLogEntry ConvertToExecutionLogEntry(LoggedCommandInfo commandInfo)
        {
            int errCode;
			MessageType msgType;
			switch (commandInfo.State)
            {
				case OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED:
                    errCode = unchecked((int)0x8000000A);
                    msgType = MessageType.Information;
					break;
				case OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED:
                    errCode = 0;
					msgType = MessageType.Information;
					break;
                case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE:
				case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE:
                    errCode = unchecked((int)0x80004005);
					msgType = MessageType.Error;
					break;
				default:
                    errCode = 1;
					msgType = MessageType.Information;
					break;
			}

			var executionEntry = new AdmExecutionLogEntry(
				errCode, msgType, commandInfo.CommandDescription, null);
            commandInfo.GetExecutionLog().CopyTo(executionEntry.SubEntries);

            return executionEntry;
        }

        private readonly AdmInitiator initiator;
        private readonly LoggedCommandTargetObjectInfo configurationObjectInfo;
        private DateTime startTime;
        private DateTime completionTime;
        private readonly List<LoggedCommandInfo> modificationCommands = [];
        private readonly CommandSender commandSender;
    }

    /// <summary>
    /// Open groups, keyed by initiator and configuration object.
    /// </summary>
    private readonly Dictionary<ModificationId, CompositeModification> modificationsMap = [];
    /// <summary>
    /// Groups found stale in TryAdd, held until the next flush. This list is locked only inside the
    /// map lock or on its own, never the reverse.
    /// </summary>
    private readonly LinkedList<CompositeModification> outdatedModifications = [];

    private readonly TimeSpan maxModificationIdlePeriod;
    private readonly DN configurationObjectsContainerDN;

    private static readonly TimeSpan defaultMaxModificationIdlePeriod = TimeSpan.FromSeconds(2);

    /// <summary>
    /// True when the DN binds to an object whose class is in configurationObjectTypes. Any
    /// COMException from binding or from reading the class gives false with a null object.
    /// </summary>
    private static bool IsConfigurationObject(DN objectDN, out IAdmObject admObject)
    {
        var admObjectPath = new AdsPath(BackendInfo.Instance.Server, objectDN.ToString());
        try
        {
            admObject = AdmObjectBinder.BindToObject(admObjectPath);
            string objectClass = ((Interop.Adsi.IADs)admObject).Class;
            return configurationObjectTypes.Contains(objectClass);
        }
        catch (System.Runtime.InteropServices.COMException)
        {
            admObject = null;
            return false;
        }
    }

    /// <summary>
    /// Keys on the configuration object's DN rather than the command target, so commands on its
    /// children share one group. Creates the group or appends to it.
    /// </summary>
    private void AddModification(IAdmObject configurationObject, LoggedCommandInfo commandInfo)
    {
        lock (modificationsMap)
        {
            var id = new ModificationId(
                commandInfo.InitiatorSid, commandInfo.InitiatorHost, configurationObject.ObjectInfo.DN);

            if (!modificationsMap.TryGetValue(id, out CompositeModification modification))
            {
                modification = new CompositeModification(configurationObject, commandInfo);
                modificationsMap.Add(id, modification);
            }
            else
            {
                modification.AddCommand(commandInfo);
            }
        }
    }

    /// <summary>
    /// Class names are matched case-insensitively.
    /// </summary>
    private static readonly HashSet<string> configurationObjectTypes = 
        new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "adm-Role", "adm-BusinessRule", "adm-PropertyPattern", "adm-CustomCommand",
            "adm-ScheduledTask", "adm-PasswordSelfServicePolicy", "adm-Report", "adm-ReportOverview", 
            "adm-ReportScheduledTask", "adm-O365Tenant"
        };

    #endregion
}
