using System;

using Daldalio.Adaxes.CommandPipeline;
using Iads = Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Credentials checker for commands representing actions of type <see cref="Iads.IAdmEnrollTotpAction"/>.
    /// </summary>
    public class EnrollTotpActionChecker : BaseCommandChecker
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
            Utils.ExceptionHelper.ThrowIfNull(command, nameof(command));

            return command.Action is Iads.IAdmEnrollTotpAction;
        }

        /// <summary>
        /// Checks if there are enough credentials to execute command.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Preprocess(ICommand command)
        {
            Utils.ExceptionHelper.ThrowIfNull(command, nameof(command));

            // Users may enroll only themselves. No permissions are consulted, and any other target
            // is denied.
            if (IsTargetObjectCurrentUser(command))
                return;

            FailCommandWithAccessDenied(command);
        }

        /// <summary>
        /// Performs any necessary postprocecssing after command checker was executed.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Postprocess(ICommand command)
        {
        }
    }
}
