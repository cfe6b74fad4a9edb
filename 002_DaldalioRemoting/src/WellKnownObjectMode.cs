namespace Daldalio.Remoting;

/// <summary>
/// Provides parameter values for the mode parameter of <see cref="RemotingConfiguration.RegisterWellKnownServiceType"/>.
/// </summary>
public enum WellKnownObjectMode
{
    /// <summary>
    /// Only one instance of the object is created and used to service requests from all clients.
    /// </summary>
    Singleton,

    /// <summary>
    /// A new instance of the object is created to service each request coming from a client.
    /// </summary>
    SingleCall

}
