/*
 * Internal contract for an object that hands out its IServiceApiDispatcher on request.
 */
namespace Daldalio.Adaxes.Service.RemoteExecution {

    interface IServiceApiDispatcherHolder {

        IServiceApiDispatcher GetDispatcher();
    }//interface
}//ns
