/*
 * Fixes the generic configuration-object query so it returns role assignment policies.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetRoleAssignmentPoliciesRequest : GetExchangeConfigurationObjectsRequest<ExchangeConfigurationObjectDto>
{
}
