/*
 * Operation request that applies Exchange property modifications to one object. Modifications is
 * required, while SessionId may be left null.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class SetExchangePropertiesRequest : DirectoryObjectOperationRequest
{
	[Required]
	public ExchangePropertiesDto Modifications { get; set; }

	public string SessionId { get; set; }
}
