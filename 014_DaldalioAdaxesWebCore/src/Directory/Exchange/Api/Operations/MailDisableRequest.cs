/*
 * Declares the handler signature for deleting e-mail proxies, which returns a typed result.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common.Dto;
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api.Operations
{
 public delegate ApiResult<DeleteEmailProxiesResultAdaxes> DeleteEmailProxiesRequestHandler(DeleteEmailProxiesRequestAdaxes request);
}
