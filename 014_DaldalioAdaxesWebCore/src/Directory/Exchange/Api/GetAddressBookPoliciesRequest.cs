/*
 * Request for the address book policy list, reusing the generic configuration-objects request
 * unchanged.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api
{
    public class GetAddressBookPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>
    {
    }
}
