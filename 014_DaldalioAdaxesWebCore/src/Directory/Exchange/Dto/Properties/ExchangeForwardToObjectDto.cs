/*
 * Forwarding to a recipient in the directory, given as an object reference.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeForwardToObjectDto : ExchangeForwardToDto
    {
        public ExchangeObjectReferenceDto Object { get; set; }
    }
}
