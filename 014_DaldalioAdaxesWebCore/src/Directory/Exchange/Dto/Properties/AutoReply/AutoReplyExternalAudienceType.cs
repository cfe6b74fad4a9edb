namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply
{
    /// <summary>
    /// Supported values for the External Audience type.
    /// </summary>
    public enum AutoReplyExternalAudienceType
    {
        /// <summary>
        /// None
        /// </summary>
        None,

        /// <summary>
        /// Known
        /// </summary>
        Known,

        /// <summary>
        /// All
        /// </summary>
        All
    }
}
