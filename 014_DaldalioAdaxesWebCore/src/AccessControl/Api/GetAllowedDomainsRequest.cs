using MediatR;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Api
{
    /// <summary>
    /// Represents a request to get allowed domains.
    /// </summary>
    public class GetAllowedDomainsRequest : IRequest<string[]>
    {
    }
}
