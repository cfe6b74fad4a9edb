using System;

namespace Daldalio.Remoting;

/// <summary>
/// Remoting Object Factory.
/// </summary>
public interface IRemotingClient
{
    /// <summary>
    /// Retrieves an instance of an object from the specified URI. The object is either activated locally if it is a client-activated object, 
    /// or a proxy is returned if it is a well-known object.
    /// </summary>
    /// <remarks>The specified Type must be an interface type.</remarks>
    /// <typeparam name="T">The object type.</typeparam>
    /// <param name="uri">The URI of the well-known object. Must be valid URI as defined in RFC 2396.</param>
    /// <returns>Instance of an object or a proxy of specified type.</returns>
    T GetRemoteObject<T>(string uri);

    /// <summary>
    /// Retrieves an instance of an object from the specified URI. The object is either activated locally if it is a client-activated object, 
    /// or a proxy is returned if it is a well-known object.
    /// </summary>
    /// <remarks>The specified Type must be an interface type.</remarks>
    /// <param name="uri">The URI of the well-known object. Must be valid URI as defined in RFC 2396.</param>
    /// <param name="type">The object type.</param>
    /// <returns>Instance of an object or a proxy of specified type.</returns>
    object GetRemoteObject(string uri, Type type);
}
