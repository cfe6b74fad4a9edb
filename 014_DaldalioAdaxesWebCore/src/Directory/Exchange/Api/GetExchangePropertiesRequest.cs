/*
 * Base request for reading one directory object's Exchange properties. TResult sets the payload
 * inside ExchangePropertiesResultDto, and SessionId is optional.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetExchangePropertiesRequest<TResult> : DirectoryObjectRequestBase, IRequest<ExchangePropertiesResultDto<TResult>>
{
	public string SessionId { get; set; }
}
