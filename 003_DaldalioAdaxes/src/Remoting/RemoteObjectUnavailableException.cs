/*
 * Remote invocation exception for an unavailable remote object; the parameterless constructor uses
 * the localized ErrorRemoteObjectUnavaiable message, and each constructor keeps the base HResult.
 */
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Remoting;

public class RemoteObjectUnavailableException : RemoteInvocationException
{
    public RemoteObjectUnavailableException()
        : this(Strings.ErrorRemoteObjectUnavaiable)
    {
    }

    public RemoteObjectUnavailableException(string message)
        : base(message)
    {
    }

    public RemoteObjectUnavailableException(string message, System.Exception innerException)
        : base(message, innerException)
    {
    }
}
