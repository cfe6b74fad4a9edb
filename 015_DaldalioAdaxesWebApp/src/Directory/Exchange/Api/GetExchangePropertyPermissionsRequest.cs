/*
 * Asks for the Exchange property permissions of a directory object, returned as an array.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Api;

public class GetExchangePropertyPermissionsRequest : DirectoryObjectRequestBase
     , IRequest<ExchangePropertyPermission[]>
{
}
