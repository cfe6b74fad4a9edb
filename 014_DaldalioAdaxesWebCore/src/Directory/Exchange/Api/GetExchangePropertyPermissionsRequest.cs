/*
 * Requests one directory object's Exchange property permissions as an array.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class GetExchangePropertyPermissionsRequest : DirectoryObjectRequestBase, IRequest<ExchangePropertyPermission[]>
{
}
