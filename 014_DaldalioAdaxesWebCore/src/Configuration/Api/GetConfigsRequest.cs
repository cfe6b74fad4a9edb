using MediatR;
using Daldalio.Adaxes.Web.Core.Configuration.Dto;

namespace Daldalio.Adaxes.Web.Core.Configuration.Api
{
    /// <summary>
    /// Represents a GET request for WebUI configurations.
    /// </summary>
    public class GetConfigsRequest : IRequest<IList<WebuiConfigDto>>
    {
    }
}
