/*
 * Parameterless MediatR request answered with an array of Exchange server versions.
 */
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetExchangeServerVersionsRequest : IRequest<ExchangeVersion[]>
{
}
