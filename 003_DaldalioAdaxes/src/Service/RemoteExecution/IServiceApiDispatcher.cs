/*
 * Both members take a request as a serialized string and return a serialized string, either
 * directly or as a task; both are marked obsolete.
 */
namespace Daldalio.Adaxes.Service.RemoteExecution {

    public interface IServiceApiDispatcher {

        [System.Obsolete("Use Dispatch(ServiceApiSerializedData).")]
        string Dispatch(string requestSerialized);

        [System.Obsolete("Use DispatchAsync(ServiceApiSerializedData).")]
        System.Threading.Tasks.Task<string> DispatchAsync(string requestSerialized);
    }//interface
}//ns
