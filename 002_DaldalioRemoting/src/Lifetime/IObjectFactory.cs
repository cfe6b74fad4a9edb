namespace Daldalio.Remoting.Lifetime;

/// <summary>
/// Remote Object Factory Interface.
/// </summary>
public interface IObjectFactory
{
    /// <summary>
    /// Checks if specified remote is wellknown/registered.
    /// </summary>
    /// <param name="objectId">Absolute remote object URI.</param>
    /// <returns>True if remote object is wellknown or false otherwise.</returns>
    bool IsWellKnown(string objectId);

    /// <summary>
    /// Tries to retrieve the local object. The object successfully retrieved
    /// either if it is a client-activated object or if it is a well-known object which is registered.
    /// </summary>
    /// <param name="objectId">Server object identifying URI.</param>
    /// <param name="result">The activated/registered local object or null.</param>
    /// <returns>result != null</returns>
    bool TryActivateObject(string objectId, out MarshalByRefObjectBase result);

    /// <summary>
    /// Creates a transparent proxy for well-known or activated remote object.
    /// </summary>
    /// <param name="objRef">The server object reference or well-known object URI.</param>
    /// <returns>Transparent proxy instance.</returns>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ArgumentException"/>
    /// <exception cref="UnknownRemoteObjectException"/>
    IServiceProxy CreateProxy(ObjRef objRef);
}
