/*
 * Declares how an HttpRequestMessage is mapped to an ExecutionContext.
 */
using System.Net.Http;

namespace Daldalio.Adaxes.Web.Common.Core
{
    public interface IExecutionContextProvider
    {
        ExecutionContext GetExecutionContext(HttpRequestMessage request);
    }
}
