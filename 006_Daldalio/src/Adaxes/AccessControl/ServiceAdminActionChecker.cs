/*
 * Limits service-level management commands to administrators of the configuration set. CanCheck
 * claims the logging-database, service-administrator and license actions plus two operation types
 * on the target. Preprocess denies any claimed command whose caller's access token does not belong
 * to an administrator, and Postprocess does nothing.
 */
using System;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Management;


namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Checks access for service management actions (e.g. configuration pursue, setting database type, activate license).
    /// </summary>
    public class ServiceAdminActionChecker : BaseCommandChecker
    {
        /// <inheritdoc/>
        protected override bool CanCheck(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }


            // The two operation types are recognized by the names 'modify unmanage accounts' and
            // 'scheduled task', tested against the target object.
            return command.Action is IAdmSetLoggingDatabaseTypeAction ||
                   command.Action is IAdmAddRemoveServiceAdminAction ||
                   command.Action is IAdmSetAdaxesLicenseAction ||
                   command.Action.IsOperationOfType(command.TargetObject, "modify unmanage accounts") ||
                   command.Action.IsOperationOfType(command.TargetObject, "scheduled task");
        }


        /// <inheritdoc/>
        protected override void Postprocess(ICommand command)
        {
        }


        /// <inheritdoc/>
        protected override void Preprocess(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }


            if (!AdmConfigurationSetAdmistratorManager.IsAdministrator(command.ClientContext.AccessToken))
            {
                FailCommandWithAccessDenied(command);
            }
        }
    }
}
