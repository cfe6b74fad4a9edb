/*
 * Request body for AuthChangePasswordController.ChangePassword, which treats a null NewPassword as
 * an empty password and otherwise decrypts it before use.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    public class AuthChangePasswordParameters
    {
        private readonly SecuritySensitiveData newPassword;


        public AuthChangePasswordParameters(SecuritySensitiveData newPassword)
        {
            this.newPassword = newPassword;
        }


        public SecuritySensitiveData NewPassword => newPassword;
    }
}
