/*
 * An Exchange properties request whose result payload is an array of mobile devices.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Api;

public class GetExchangeMobileDevicesRequest : GetExchangePropertiesRequest<ExchangeMobileDeviceDto[]>
{
}
