/*
 * Declares the handler signature for setting e-mail proxies; it returns an untyped ApiResult.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common.Dto;
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api.Operations
{
 public delegate ApiResult SetEmailProxiesRequestHandler(SetEmailProxiesRequestAdaxes request);
}
