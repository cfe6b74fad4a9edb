/*
 * Declares a password change taking SelfChangePasswordParameters and UsernameParameters; it
 * returns void rather than an OperationResult.
 */
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmChangePasswordOpsWrapper
    {
        void ChangeUserPassword(SelfChangePasswordParameters parameters, UsernameParameters usernameParameters);
    }
}
