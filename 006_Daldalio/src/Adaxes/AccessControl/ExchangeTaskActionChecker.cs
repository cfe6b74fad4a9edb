/*
 * Gates Exchange mailbox and recipient tasks on the target object by an extended right chosen from
 * the task type. Preprocess fetches control-access and write-property information for the object's
 * DN, requires the action to also be a task action, maps each of four task types to its extended
 * right GUID, and lets the command through only when that right is granted; every other outcome
 * fails the command.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Ldap;
using Iads = Daldalio.Adaxes.Interop.Adsi;
using IadsExchange = Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Credentials checker for commands representing actions of IAdmExchangeMailboxAction or IAdmExchangeRecipientAction types.
    /// </summary>
    public class ExchangeTaskActionChecker : BaseCommandChecker
    {
        /// <summary>
        /// Determines whether checker can check the specified command.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        /// <returns>
        /// <b>true</b> if checker can check the specified command; otherwise, <b>false</b>.
        /// </returns>
        protected override bool CanCheck(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            return (command.Action is IadsExchange.IAdmExchangeMailboxAction ||
                command.Action is IadsExchange.IAdmExchangeRecipientAction);
        }

        /// <summary>
        /// Performs any necessary postprocecssing after command checker was executed.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Postprocess(ICommand command)
        {
        }

        /// <summary>
        /// Checks if there are enough credentials to execute command.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Preprocess(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            IAdmObject admObject = command.TargetObject.AsNonPipelined();

            IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(admObject.ObjectInfo.Path.Server);
            DN objectDN = new DN(admObject.ObjectInfo.Path.DN);

            // One lookup on the object's own server serves every task type; it runs before the
            // task type is examined, so a missing object is reported even for unsupported task
            // types.
            var accessInfos = ObjectAccessInfoFetcher.GetAccessInfo(
                serverInfo,
                new DN[] { objectDN },
                command.ClientContext.AccessToken,
                Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS | Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP);
            ObjectAccessInfo accessInfo;

            // No entry with a dead object reports no such object; with a live object it reports
            // access denied.
            if (!accessInfos.TryGetValue(objectDN, out accessInfo))
            {
                if (!AdsiHelper.IsAlive(admObject))
                {
                    DirectoryComException exception = new NoSuchObjectExceptionBuilder(admObject.ObjectInfo.Path).CreateException();
                    FailCommand(command, exception);
                }
                else
                    FailCommandWithAccessDenied(command);
                return;
            }

            // CanCheck admits mailbox and recipient actions, but the task type is only readable
            // through IAdmExchangeTaskAction, so an action not implementing it is refused.
            IadsExchange.IAdmExchangeTaskAction task = command.Action as IadsExchange.IAdmExchangeTaskAction;
            if (task == null)
            {
                FailCommandWithAccessDenied(command);
                return;
            }

            Guid taskGuid;
            // Each supported task type maps to exactly one extended right GUID; for example,
            // mail-enable requires EstablishEmailAddress and mail-disable requires
            // DeleteEmailAddress.
            switch (task.TaskType)
            {
                case IadsExchange.ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATEMAILBOX:
                    taskGuid = ExtendedRights.CreateMailbox;
                    break;

                case IadsExchange.ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_DELETEMAILBOX:
                    taskGuid = ExtendedRights.DeleteMailbox;
                    break;

                case IadsExchange.ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILENABLE:
                    taskGuid = ExtendedRights.EstablishEmailAddress;
                    break;

                case IadsExchange.ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILDISABLE:
                    taskGuid = ExtendedRights.DeleteEmailAddress;
                    break;

                // Any task type outside these four is refused without consulting the rights.
                default:
                    FailCommandWithAccessDenied(command);
                    return;
            }

            // Only a grant of the mapped right is looked at here; anything else, including no
            // entry for that GUID, ends in access denied.
            if (accessInfo.ExtendedRightsInfo.IsObjectRightGranted(taskGuid))
                return;

            FailCommandWithAccessDenied(command);
        }
    }
}
