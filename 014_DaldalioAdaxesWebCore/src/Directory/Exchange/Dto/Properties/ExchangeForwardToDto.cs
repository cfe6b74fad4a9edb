namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Where a recipient's mail is forwarded: a directory object or an external address.
    /// </summary>
    public abstract class ExchangeForwardToDto
    {
        /// <summary>
        /// Whether a copy stays in the mailbox.
        /// </summary>
        public bool KeepCopy { get; set; }
    }
}
