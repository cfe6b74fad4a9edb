/*
 * A MediatR request that carries no data and expects a T response.
 */
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Common.Api
{
    public class GetEmptyRequest<T> : IRequest<T>
    {
    }
}
