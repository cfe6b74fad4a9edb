/*
 * Requests one object's full access property. IncludeInherited and AutoMapping default to false
 * when omitted.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetFullAccessPropertyRequest : GetExchangePropertiesRequest<ExchangeFullAccessValueDto>
{
	public bool IncludeInherited { get; set; }

	public bool AutoMapping { get; set; }
}
