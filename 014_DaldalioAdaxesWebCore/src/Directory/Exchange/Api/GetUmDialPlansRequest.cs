/*
 * Fixes the generic configuration-object query to return UM dial plans.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetUmDialPlansRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>
{
}
