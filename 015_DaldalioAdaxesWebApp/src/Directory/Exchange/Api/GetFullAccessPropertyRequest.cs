/*
 * A read of full-access permissions that adds two flags, IncludeInherited and AutoMapping, which
 * are passed to its handler.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Api;

public class GetFullAccessPropertyRequest : GetExchangePropertiesRequest<ExchangeFullAccessPermissionsDto>
{
    public bool IncludeInherited { get; set; }
    public bool AutoMapping { get; set; }
}
