using Daldalio.Adaxes.Service.RemoteExecution;

namespace Daldalio.Adaxes.Service.RemoteExecution {

    /// <summary>
    /// Creates proxies, which use dispatchers to delegate implementation to Service API. 
    /// Run time proxy creation.
    /// </summary>
    public interface IServiceApiProxyFactory {

        /// <summary>
        /// Creates a proxy for members of T, which use a dispatcher with the specified 
        /// <paramref name="dispatcherId"/> to delegate the implementation to the Service API.
        /// </summary>
        /// <param name="dispatcherArgs">Arbitrary arguments that are passed to a dispatcher factory.</param>
        T Create<T>(
            ServiceApiDispatcherId dispatcherId, 
            object dispatcherArgs) 
        where T : class;

        /// <summary>
        /// Creates a proxy for members of <paramref name="type"/>, which use a 
        /// dispatcher with the specified <paramref name="dispatcherId"/> 
        /// to delegate the implementation to the Service API.
        /// </summary>
        /// <param name="dispatcherArgs">Arbitrary arguments that are passed to a dispatcher factory.</param>
        object Create(
            ServiceApiDispatcherId dispatcherId, 
            object dispatcherArgs,
            System.Type type);
    }//interface
}//ns
