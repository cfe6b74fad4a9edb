/*
 * Returns UM mailbox policies. It adds a FilterPoliciesByDialPlan flag that defaults to false.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetUmMailboxPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>
{
	public bool FilterPoliciesByDialPlan { get; set; }
}
