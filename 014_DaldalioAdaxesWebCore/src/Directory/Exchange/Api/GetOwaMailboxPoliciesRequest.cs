/*
 * Fixes the generic configuration-object query so it returns OWA mailbox policies.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetOwaMailboxPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>
{
}
