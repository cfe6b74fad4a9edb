/*
 * Drives the sign-in form. It parses the user name into a credential, validates that credential,
 * and then tells the view to fail, succeed, show an error, or switch to the change-password form.
 * An expired password is handled separately: the domain's RootDSE is bound to test reachability.
 * If that bind works, the user is sent to change the password; otherwise the bind failure becomes
 * the error shown.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Res = Daldalio.Adaxes.Web.Resources;
using System.Net;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.Security
{
    public class SignInPresenter
    {
        private ISignInView view;

        public SignInPresenter(ISignInView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            this.view = view;
        }

        /// <summary>
        /// Signs in the user in Adaxes Service
        /// </summary>
        public void SignIn()
        {
            // step 1. validate credentials are valid
            Exception exception = null;
            PrincipalCracker principal;
            NetworkCredential credential;
            OperationResult result;
            try
            {
                // A user name that cannot be parsed is reported through DisplayResult, not as a
                // failed authentication.
                principal = new PrincipalCracker(view.Username);
                credential = principal.ToNetworkCredential(view.Password);
            }
            catch (FormatException ex)
            {
                result = new OperationResult(ex, null);
                view.DisplayResult(result);
                return;
            }

            try
            {
                NetworkCredentialHelper.EnsureCredentialValid(credential);
            }
            catch (LogonFailureException ex)
            {
                // A wrong user name or password goes to FailAuthentication, with no error result.
                if (ex.Reason == LogonFailureReason.UserNameOrPasswordIncorrect)
                {
                    view.FailAuthentication();
                    return;
                }
                
                if (ex.Reason == LogonFailureReason.PasswordExpired)
                {
                    // check if it is an unmanaged domain
                    try
                    {
                        string domainName = NetworkCredentialHelper.ExtractDomain(credential);
                        // The bound object is discarded; only whether the bind throws matters.
                        AdmObjectFactory.GetObject<IAdmTop>(new AdsPath(domainName, "RootDSE"), null, ADS_AUTHENTICATION_ENUM.ADS_AUTHENTICATION_SECURE_DELEGATION);
                    }
                    catch (COMException ex2)
                    {
                        string message;
                        // Win32 code 1326 selects a fixed message; for any other COM error its
                        // text goes into a template. Either way the error is rewrapped with Win32
                        // code 1907.
                        if (ex2.ErrorCode == ComHresult.FromWin32(1326))
                        {
                            message = Res.SecurityStrings.ErrorCanNotLogonPasswordExpiresNoConnection;
                        }
                        else
                        {
                            string messageTemplate = Res.SecurityStrings.ErrorCanNotLogonPasswordExpiresCustomTemplate;
                            message = ExceptionHelper.FormatMessage(messageTemplate, ex2.Message);
                            message = FormattedMessageUtils.EnsureAccuracy(message);
                        }
                        exception = new DirectoryComException(message, ComHresult.FromWin32(1907));
                    }
                    
                    // When the bind succeeded, a warning is shown and the change-password form
                    // opens with the normalized principal name; no sign-in happens.
                    if (exception == null)
                    {
                        view.DisplayResult(new OperationResult(Res.SecurityStrings.ChangePasswordMessage, OperationResultType.Warning));
                        view.DisplayChangePasswordForm(principal.ToString());
                        return;
                    }
                }
                else
                {
                    // Any other logon failure reason is shown as an error, as is a COM exception
                    // from validation.
                    exception = ex;
                }
            }
            catch (COMException ex)
            {
                exception = ex;
            }

            // Each path that gets here produces one outcome: either an error result or
            // SucceedAuthentication.
            if (exception != null)
            {
                result = new OperationResult(exception, null);
                view.DisplayResult(result);
            }
            else
            {
                view.SucceedAuthentication();
            }
        }
    }
}
