/*
 * Adds ServiceApiSerializedData overloads, synchronous and task-based, to the string dispatcher;
 * implementers must still supply the inherited obsolete string members.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Service.RemoteExecution{
    public interface IServiceApiDispatcher2
        : IServiceApiDispatcher {

        ServiceApiSerializedData Dispatch(
            ServiceApiSerializedData serializedData);

        Task<ServiceApiSerializedData> DispatchAsync(
            ServiceApiSerializedData serializedData);
    }//interface
}//ns
