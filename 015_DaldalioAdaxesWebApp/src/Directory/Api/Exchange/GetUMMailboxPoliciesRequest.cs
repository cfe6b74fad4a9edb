/*
 * Specializes the configuration-object request to return the base DTO type and adds a flag for
 * filtering policies by dial plan.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
	public class GetUMMailboxPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>
	{
		public bool FilterPoliciesByDialPlan
		{
			get;
			set;
		}
	}
}
