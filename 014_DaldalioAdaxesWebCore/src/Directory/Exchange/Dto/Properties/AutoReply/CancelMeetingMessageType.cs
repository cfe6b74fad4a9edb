namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply
{
    /// <summary>
    /// Supported values for cancel meeting reply type.
    /// </summary>
    public enum CancelMeetingMessageType
    {
        /// <summary>
        /// Internal
        /// </summary>
        Internal,

        /// <summary>
        /// External
        /// </summary>
        External,

        /// <summary>
        /// Custom
        /// </summary>
        Custom
    }
}
