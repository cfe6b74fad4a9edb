/*
 * Fixes the generic configuration-object query so it returns expansion servers.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetExpansionServersRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>
{
}
