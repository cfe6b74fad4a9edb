/*
 * Guards account-token commands. It claims commands whose action is the "create/delete account
 * token" or "get account token" operation on the target, and before they run it fails them with
 * access denied unless the caller is an administrator or the target object is the caller.
 */
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Provides an action checker to check access to create and delete account tokens.
    /// </summary>
    public class AccountTokenActionChecker: BaseCommandChecker
    {
        protected override bool CanCheck( Daldalio.Adaxes.CommandPipeline.ICommand command )
        {
            ExceptionHelper.ThrowIfNull( command, "command" );
            return this.CanCreateDeleteAccountToken( command ) || this.CanGetAccountToken( command );
        }

        /// <summary>
        /// Nothing is needed after the command runs; all checking happens in Preprocess.
        /// </summary>
        protected override void Postprocess( Daldalio.Adaxes.CommandPipeline.ICommand command )
        {
        }

        protected override void Preprocess( Daldalio.Adaxes.CommandPipeline.ICommand command )
        {
            ExceptionHelper.ThrowIfNull(command, "command");
            // Either condition is enough: administrators pass for any target, and other callers
            // pass only when the target is themselves.
            if( !AdmConfigurationSetAdmistratorManager.IsAdministrator( command.ClientContext.AccessToken ) &&
                !IsTargetObjectCurrentUser( command ) )
                FailCommandWithAccessDenied( command );
        }

        private bool CanCreateDeleteAccountToken( Daldalio.Adaxes.CommandPipeline.ICommand command )
        {
            return command.Action.IsOperationOfType(command.TargetObject, "create/delete account token");
        }

        private bool CanGetAccountToken( Daldalio.Adaxes.CommandPipeline.ICommand command )
        {
            return command.Action.IsOperationOfType(command.TargetObject, "get account token");
        }
    }
}
