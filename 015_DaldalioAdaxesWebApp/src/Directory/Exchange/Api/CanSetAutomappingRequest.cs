/*
 * MediatR request over a set of directory objects, answered with an array of nullable
 * ExchangeNoAutomappingReason values.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Api;

public class CanSetAutomappingRequest : DirectoryObjectsRequestBase, IRequest<ExchangeNoAutomappingReason?[]>
{
}
