namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Specifies how client application should redirect user session after authentication.
    /// </summary>
    public interface IPostAuthRedirectInfoProvider2 : IPostAuthRedirectInfoProvider
    {
        #region IPostAuthRedirectInfoProvider2 Members

        /// <summary>
        /// Property form that needs no configurations argument; the inherited method remains
        /// available.
        /// </summary>
        IPostAuthRedirectInfo PostAuthRedirectionInfo { get; }

        #endregion IPostAuthRedirectInfoProvider2 Members
    }
}
