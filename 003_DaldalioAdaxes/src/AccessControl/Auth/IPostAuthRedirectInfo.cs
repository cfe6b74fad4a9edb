namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Specifies how client application should redirect user session after authentication.
    /// </summary>
    public interface IPostAuthRedirectInfo
    {
        #region IPostAuthRedirectInfo members

        /// <summary>
        /// The text that should be displayed in case if redirect or post authentication validation failed.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Specifies the list of web interfaces to which redirect is allowed.
        /// </summary>
        string[] WebInterfacesAllowedToRedirect { get; }

        /// <summary>
        /// Specifies the web interface that will be used for this configuration when none is chosen.
        /// </summary>
        string DefaultWebInterface { get; }

        /// <summary>
        /// Specifies whether the default web interface should be remembered.
        /// </summary>
        bool? RememberDefault { get; }

        #endregion IPostAuthRedirectInfo members
    }
}
