/*
 * Allows a custom-command action only when the caller's token is granted, on the target object,
 * either the execute-all-custom-commands extended right or the right identified by the command's
 * own ID, with a deny of either taking priority. Rights come from a single control-access lookup
 * keyed by the object's DN, and refusals based on those rights carry a message that names the
 * specific command.
 */
using System;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Iads = Daldalio.Adaxes.Interop.Adsi;
using CustomCommandInterops = Daldalio.Adaxes.Interop.Adsi.CustomCommands;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Credentials checker for commands representing actions of IAdmCustomCommandAction type.
    /// </summary>
    public class CustomCommandActionChecker : BaseCommandChecker
    {
        /// <summary>
        /// The standard COM access-denied HRESULT, attached to the refusal built by the local
        /// FailCommandWithAccessDenied overload.
        /// </summary>
        private const int E_ACCESSDENIED = unchecked((int)0x80070005);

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

            return (command.Action is CustomCommandInterops.IAdmCustomCommandAction);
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

            // Non-DN paths are refused with access denied, since the rights lookup is keyed by DN.
            if (admObject.ObjectInfo.Path.PathType != AdsPathType.DN)
            {
                FailCommandWithAccessDenied(command);
                return;
            }

            IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(admObject.ObjectInfo.Path.Server);
            DN objectDN = new DN(admObject.ObjectInfo.Path.DN);

            ObjectAccessInfo accessinfo;
            if (!ObjectAccessInfoFetcher.GetAccessInfo(
                serverInfo,
                new DN[] { objectDN },
                command.ClientContext.AccessToken,
                Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS).TryGetValue(objectDN, out accessinfo))
            {
                // When the lookup has no entry, IsAlive decides between reporting a missing object
                // and an access denial.
                if (!AdsiHelper.IsAlive(admObject))
                    FailCommand(command, new NoSuchObjectExceptionBuilder(admObject.ObjectInfo.Path).CreateException());
                else
                    FailCommandWithAccessDenied(command);
                return;
            }

            var customCommand = (CustomCommandInterops.IAdmCustomCommandAction)command.Action;
            // The command ID is converted to a Guid so it can be compared with extended-right
            // GUIDs in the access info.
            var customCommandId = new Guid(customCommand.CustomCommandId);
            var customCommandName = customCommand.CustomCommandName;

            var extendedRightsInfo = accessinfo.ExtendedRightsInfo;
            // Deny is checked before grant, so a deny on either right fails the command even when
            // the other is granted; for example, execute-all granted but this command's ID denied
            // still fails.
            if (extendedRightsInfo.IsObjectRightDenied(ExtendedRights.ExecuteAllCustomCommands) || extendedRightsInfo.IsObjectRightDenied(customCommandId))
            {
                FailCommandWithAccessDenied(command, customCommandName);
                return;
            }
            else if (extendedRightsInfo.IsObjectRightGranted(ExtendedRights.ExecuteAllCustomCommands) || extendedRightsInfo.IsObjectRightGranted(customCommandId))
            {
                // Either grant is enough once neither right is denied.
                return;
            }

            // Neither denied nor granted means no permission, which also fails with the command
            // name in the message.
            FailCommandWithAccessDenied(command, customCommandName);
        }

        /// <summary>
        /// Performs any necessary postprocecssing after command checker was executed.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Postprocess(ICommand command)
        {
        }

        /// <summary>
        /// Builds the refusal text in two steps: the command name goes into ExecuteTemplate, then
        /// the execute-all right name and that result fill YouMustHavePermissionsTemplate, both
        /// formatted with the current culture.
        /// </summary>
        private static void FailCommandWithAccessDenied(ICommand command, string customCommandName)
        {
            string right = string.Format(CultureInfo.CurrentCulture, AccessControlStrings.ExecuteTemplate, customCommandName);
            string message = string.Format(CultureInfo.CurrentCulture, AccessControlStrings.YouMustHavePermissionsTemplate, AccessControlStrings.ExecuteAllCustomCommands, right);
            var exception = new DirectoryComException(message, E_ACCESSDENIED);
            FailCommand(command, exception);
        }
    }
}
