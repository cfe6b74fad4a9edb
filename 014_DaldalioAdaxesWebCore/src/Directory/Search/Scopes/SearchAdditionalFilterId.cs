namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    /// <summary>
    /// Values of search additional filters.
    /// Represents a serves as identifier of additional filter.
    /// </summary>
    public enum SearchAdditionalFilterId
    {
        /// <summary>
        /// Undefined filter.
        /// </summary>
        None = 0,

        /// <summary>
        /// Enrolled in TOTP applications.
        /// </summary>
        TotpEnrolled = 1,
    }
}
