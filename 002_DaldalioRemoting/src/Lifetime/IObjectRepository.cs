using System;

namespace Daldalio.Remoting.Lifetime;

/// <summary>
/// Repository for server objects (both proxy and local).
/// </summary>
public interface IObjectRepository
{
    /// <summary>
    /// Retrieves local object by URI.
    /// </summary>
    /// <param name="id">URI of the object.</param>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ArgumentException"/>
    /// <returns>Local instance(project) of <see cref="MarshalByRefObjectBase"/> or null.</returns>
    MarshalByRefObjectBase GetObject(string id);

    /// <summary>
    /// Register local object in repository.
    /// </summary>
    /// <remarks>If the passed object already registered, the call should be ignored.</remarks>
    void EnsureObjectRegistered(MarshalByRefObjectBase obj);

    /// <summary>
    /// Tells the Remoting system that the local object should no longer be maintained.
    /// </summary>
    /// <param name="obj">The MarshalByRefObject to disconnect.</param> 
    void Unregister(MarshalByRefObjectBase obj);

    /// <summary>
    /// Retrieves a Local representation of a remote object.
    /// </summary>
    /// <param name="uri">Remote server object uri.</param>
    /// <returns>Previously registered proxy or a new instance of <see cref="TransparentProxy"/></returns>
    IServiceProxy GetProxy(string uri);

    /// <summary>
    /// Register local representation of a MarshalByRefObject.
    /// </summary>
    /// <param name="proxy"></param>
    /// <remarks>If the passed proxy already registered, the call should be ignored.</remarks>
    IServiceProxy EnsureProxyRegistered(IServiceProxy proxy);

    /// <summary>
    /// Register or Update local proxy description(ObjRef) if object not modified(not in parameter list) since deserialization of proxy.
    /// </summary>
    /// <param name="newProxy">A new Proxy may contains more info then previously registered one.</param>
    /// <param name="compareWith">Previously registered proxy.</param>
    /// <returns>The registered proxy with proper description.</returns>
    IServiceProxy RegisterOrUpdateProxyIfNotModified(IServiceProxy newProxy, IServiceProxy compareWith);
}
