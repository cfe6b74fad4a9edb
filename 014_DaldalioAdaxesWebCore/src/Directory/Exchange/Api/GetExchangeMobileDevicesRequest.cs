/*
 * Uses the shared Exchange properties request to ask for an object's mobile devices.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetExchangeMobileDevicesRequest : GetExchangePropertiesRequest<ExchangeMobileDeviceDto[]>
{
}
