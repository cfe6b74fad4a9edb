using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// How a resource mailbox handles in-policy booking requests, and whose requests it books
    /// automatically or passes on for approval.
    /// </summary>
    public class ExchangeBookingRequestsValueDto
    {
        public ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM Mode { get; set; }

        public ExchangeRequestersValueDto Automatic { get; set; }

        public ExchangeRequestersValueDto Manual { get; set; }
    }
}
