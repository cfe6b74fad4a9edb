/*
 * Adds the user's directory type, OAuth parameters and OAuth ID token input to the
 * explicit-credential authenticator.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Extends <see cref="IExplicitCredAuthenticator"/> interface.
    /// </summary>
    public interface IExplicitCredAuthenticator2 : IExplicitCredAuthenticator, IAuthenticator
    {
        #region IExplicitCredAuthenticator2 Members

        DirectoryType DirectoryType { get; }

        OAuthParams OAuthParams { get; }

        /// <summary>
        /// Overload of the inherited SetUsernameAsync; SetUsernameOptions is a flags enum, so its
        /// values can be combined.
        /// </summary>
        Task SetUsernameAsync(string username, SetUsernameOptions options);

        Task SetOAuthIdTokenAsync(string token);

        #endregion IExplicitCredAuthenticator2 Members
    }
}
