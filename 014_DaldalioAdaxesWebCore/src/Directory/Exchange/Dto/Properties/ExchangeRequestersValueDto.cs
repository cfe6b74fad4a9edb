using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Who may send requests to a resource mailbox: nobody, everyone or the listed objects.
    /// </summary>
    public class ExchangeRequestersValueDto
    {
        public ADM_EXCHANGE_SELECTITEMSMODE_ENUM Mode { get; set; }

        public ExchangeObjectReferenceDto[] Objects { get; set; }
    }
}
