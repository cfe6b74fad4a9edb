/*
 * Builds a dispatcher from a ServiceApiDispatcherId, untyped arguments and a logon session, and
 * returns it as the string-based dispatcher interface.
 */
using Daldalio.Adaxes.Service.RemoteExecution;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Service.RemoteExecution {

    public interface IServiceApiDispatcherFactory {

        IServiceApiDispatcher Create(
            ServiceApiDispatcherId id,
            object args,
            IAdmLogonSession logonSession);
    }//interface
}//ns
