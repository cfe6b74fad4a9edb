using System.Web;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Web.Security
{
    /// <summary>
    /// <para>The interface implemented by the login page.</para>
    /// </summary>
    public interface ISignInView : IViewBase
    {
        /// <summary>
        /// Gets the username of the person logging in.
        /// </summary>
        /// <value>The username.</value>
        string Username { get; }
        /// <summary>
        /// Gets the password of the person logging in
        /// </summary>
        /// <value>The password.</value>
        string Password { get; }
        /// <summary>
        /// Displays the change password form.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        void DisplayChangePasswordForm( string userName );
        /// <summary>
        /// 	<para>Indicates that the authentication has failed.</para>
        /// </summary>
        void FailAuthentication();
        /// <summary>
        /// 	<para>Indicates that the authentication has succeeded.</para>
        /// </summary>
        void SucceedAuthentication();
    }
}
