/*
 * Changes a user's password from a view. The user name is parsed, the domain's RootDSE is bound
 * with secure delegation, and its change-password operation is called with the old and new
 * passwords. The outcome is shown through the view, and only after success does the view sign the
 * user in with the new password.
 */
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Security
{
    public class ChangePasswordPresenter : PresenterBase<IChangePasswordView>
    {
        public ChangePasswordPresenter(IChangePasswordView view)
            : base(view)
        {
        }

        public void ChangePassword()
        {
            // Declared outside the try so the catch can fetch the last operation info when binding
            // succeeded before the failure.
            IAdmTop iadm = null;
            try
            {
                PrincipalCracker principalCracker = new PrincipalCracker(View.UserName);
                AdsPath adsPath = new AdsPath(principalCracker.NormalizedDomainName, "RootDSE");

                iadm = AdmObjectFactory.GetObject<IAdmTop>(adsPath, null,
                    ADS_AUTHENTICATION_ENUM.ADS_AUTHENTICATION_SECURE_DELEGATION);
                IAdmChangePasswordOps changePasswordOps = (IAdmChangePasswordOps)iadm;

                changePasswordOps.ChangeUserPassword(principalCracker.ToString(), View.OldPassword, View.NewPassword);
                View.DisplayResult(new OperationResult((string)null, AdsiHelper.GetLastOperationInfo(iadm)));
            }
            catch (COMException ex)
            {
                IAdmOperationInfo operationInfo = null;
                if (iadm != null)
                {
                    operationInfo = AdsiHelper.GetLastOperationInfo(iadm);
                }
                View.DisplayResult(new OperationResult(ex, operationInfo));
                return;
            }
            catch (System.FormatException ex)
            {
                // Input that raises FormatException, such as a user name PrincipalCracker cannot
                // parse, ends here with a result carrying no operation info.
                View.DisplayResult(new OperationResult(ex, null));
                return;
            }

            // Reached only when neither catch ran, after the success result has been displayed.
            View.AuthenticateUser(View.UserName, View.NewPassword);
        }
    }
}
