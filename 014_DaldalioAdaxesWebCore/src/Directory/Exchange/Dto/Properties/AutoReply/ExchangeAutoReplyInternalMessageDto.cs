namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply
{
    /// <summary>
    /// Automatic reply sent inside the organization.
    /// </summary>
    public class ExchangeAutoReplyInternalMessageDto
    {
        public string Message { get; set; }
    }
}
