/*
 * A MediatR request with no parameters, whose handler returns a T.
 */
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Common.Api
{
    public class GetInitialDataCoreRequest<T> : IRequest<T>
    {
    }
}
