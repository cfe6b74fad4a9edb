using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Credentials checker for commands representing actions of type <see cref="IAdmSignInAction"/>,
    /// and the check whether a user may sign in to an application (a web interface configuration)
    /// by the application's access control for users.
    /// </summary>
    public class SignInActionChecker : BaseCommandChecker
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

            return command.Action is IAdmSignInAction;
        }

        /// <summary>
        /// A sign-in to the target application is allowed only to users its access control for
        /// users admits. A failed sign-in attempt, which is only recorded, is not checked.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Preprocess(ICommand command)
        {
            Utils.ExceptionHelper.ThrowIfNull(command, nameof(command));

            if (command.Action is SignInAction signInAction && signInAction.HasException)
                return;

            if (command.TargetObject is IAdmObject application
                && !CanSignInTo(application, command.ClientContext?.AccessToken, out string signInDeniedReason))
            {
                FailCommand(command, new DirectoryComException(signInDeniedReason ?? Strings.AccessDenied, ComHresult.FromWin32(5)));
            }
        }

        /// <summary>
        /// Performs any necessary postprocecssing after command checker was executed.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Postprocess(ICommand command)
        {
        }

        /// <summary>
        /// Whether the user of <paramref name="accessToken"/> may sign in to
        /// <paramref name="application"/>: everyone may when its access control for users allows
        /// all; when it allows specific items only, the user or one of the user's groups must be
        /// among them; when it denies specific items, neither may be. Items are matched by SID;
        /// items without one (and references resolved through templates) match nobody. Without an
        /// access token nobody may sign in.
        /// </summary>
        /// <param name="signInDeniedReason">Why the sign-in is refused; null when it is allowed.</param>
        public static bool CanSignInTo(IAdmObject application, AccessToken accessToken, out string signInDeniedReason)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }

            bool allowed;
            if (accessToken == null)
            {
                allowed = false;
            }
            else
            {
                AccessControlSettings accessControl = WebInterfaceCommonConfigHelper.GetAccessControlForUsers(application, null);
                switch (accessControl.AccessControlType)
                {
                    case AccessControlType.AllowAll:
                        allowed = true;
                        break;
                    case AccessControlType.AllowSpecific:
                        allowed = IsInList(accessToken.BuildAllSids(), accessControl.AllowedSpecificItems);
                        break;
                    case AccessControlType.DenySpecific:
                        allowed = !IsInList(accessToken.BuildAllSids(), accessControl.DeniedSpecificItems);
                        break;
                    default:
                        // An access control type this version does not know admits nobody.
                        allowed = false;
                        break;
                }
            }

            signInDeniedReason = allowed ? null : AccessControlStrings.SignInConfigAccessDenied;
            return allowed;
        }

        private static bool IsInList(HashSet<Sid> userSids, IAdmObjectReference[] references)
        {
            if (references == null)
            {
                return false;
            }

            foreach (IAdmObjectReference reference in references)
            {
                // Only references resolved locally carry the object; a template is resolved per
                // operation, which a sign-in has none of.
                if (reference == null || !String.IsNullOrEmpty(reference.Template))
                {
                    continue;
                }

                AdmObjectReference admReference = AdmObjectReference.ToAdmObjectReference(reference);
                if (!String.IsNullOrEmpty(admReference.UnknownObjectId))
                {
                    continue;
                }

                Sid sid = admReference.GetObjectSid();
                if (sid != null && userSids.Contains(sid))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
