namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Represents the fallback mode used in the web UI auto selection if all authentication methods have failed.
    /// </summary>
    public enum WebUIAutoSelectionFallback
    {
        /// <summary>
        /// The authentication form is invisible. The error page is shown instead.
        /// </summary>
        Error = 0,

        /// <summary>
        /// The manual selection of the authentication method is an option in this case.
        /// </summary>
        ManualSelection = 1,
    }
}
