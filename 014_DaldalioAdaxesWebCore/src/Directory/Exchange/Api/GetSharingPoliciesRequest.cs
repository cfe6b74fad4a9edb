/*
 * Fixes the generic configuration-object query to return sharing policies.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetSharingPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>
{
}
