/*
 * Resolves post-authentication redirect settings for named configurations.
 */
namespace Daldalio.Adaxes.AccessControl.Auth
{
    public interface IPostAuthRedirectInfoProvider
    {
        #region IPostAuthRedirectInfoProvider Members

        /// <summary>
        /// Takes an array of configuration names and returns a single redirect info object.
        /// </summary>
        IPostAuthRedirectInfo GetPostAuthRedirectionInfo(string[] configurations);

        #endregion IPostAuthRedirectInfoProvider Members
    }
}
