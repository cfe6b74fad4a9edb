/*
 * Exception for failed remote invocations; every constructor sets HResult to the same fixed
 * remoting code, so handlers can match it by HResult.
 */
using System;

namespace Daldalio.Adaxes.Remoting;

public class RemoteInvocationException : Exception
{
    const int remotingHresult = unchecked((int)0x8013150B);

    public RemoteInvocationException()
    {
        HResult = remotingHresult;
    }

    public RemoteInvocationException(string message)
        : base(message)
    {
        HResult = remotingHresult;
    }

    public RemoteInvocationException(string message, Exception innerException)
        : base(message, innerException)
    {
        HResult = remotingHresult;
    }
}
