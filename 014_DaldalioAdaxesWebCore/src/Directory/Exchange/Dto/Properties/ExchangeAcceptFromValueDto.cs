namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Whose messages a recipient accepts; Objects holds the senders for ExplicitSenders.
    /// </summary>
    public class ExchangeAcceptFromValueDto
    {
        public ExchangeAcceptFromType Type { get; set; }

        public ExchangeObjectReferenceDto[] Objects { get; set; }
    }
}
