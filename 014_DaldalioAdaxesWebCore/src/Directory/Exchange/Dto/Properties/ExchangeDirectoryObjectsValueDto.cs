namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Value of an Exchange property that lists recipients, such as send on behalf, send as or
    /// the mailbox members.
    /// </summary>
    public class ExchangeDirectoryObjectsValueDto
    {
        public ExchangeObjectReferenceDto[] Objects { get; set; }
    }
}
