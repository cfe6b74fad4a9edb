using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Checks access for SendMailNotificationAction.
    /// </summary>
    public class SendMailNotificationActionChecker : BaseCommandChecker
    {
        /// <inheritdoc/>
        protected override bool CanCheck(ICommand command)
        {
            ExceptionHelper.ThrowIfNull(command, "command");

            return command.Action is IAdmSendMailNotificationAction;
        }

        /// <inheritdoc/>
        protected override void Preprocess(ICommand command)
        {
            // Nothing is denied here; only the null check applies.
            ExceptionHelper.ThrowIfNull(command, "command");

            // to send mail message with IAdmSendMailNotificationAction,
            // the user account executing the action need not have
            // any special rights to the target scheduled action object
        }


        /// <inheritdoc/>
        protected override void Postprocess(ICommand command)
        {
        }
    }
}
