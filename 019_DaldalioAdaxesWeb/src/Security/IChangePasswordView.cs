/*
 * Exposes the entered user name and the old and new passwords, plus authentication with explicit
 * credentials.
 */
namespace Daldalio.Adaxes.Web.Security
{
    public interface IChangePasswordView : IViewBase
    {
        string NewPassword { get; }
        string OldPassword { get; }
        string UserName { get; }

        void AuthenticateUser( string username, string password );
    }
}
