using System.Runtime.InteropServices;

namespace Daldalio.Remoting;

/// <summary>
/// A Marshal-By-Reference object Future representation.
/// Provides access to Local object data (ObjRef) and method to create Transparent Proxy for it.
/// </summary>
[ComVisible(true)]
public interface IServiceProxy
{
    /// <summary>
    /// Represent all the information required to create a proxy, which can communicate with a remote object.
    /// </summary>
    ObjRef ObjRef { get; }

}
