/*
 * Generic base for reads of Exchange properties: the handler wraps a TResult in
 * ExchangePropertiesResultDto, and each derived request fixes TResult.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Api;

public class GetExchangePropertiesRequest<TResult> : DirectoryObjectRequestBase
     , IRequest<ExchangePropertiesResultDto<TResult>>
{
    public string SessionId { get; set; }
}
