/*
 * COMException subtype for invalid parameter values that carries the fixed HRESULT held in Error.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Parameters;

[Serializable]
public class InvalidParameterValueException : COMException
{
    const int Error = unchecked((int)0x80005008);

    public InvalidParameterValueException()
    {
    }

    public InvalidParameterValueException(string message)
        : base(message, Error)
    {
    }

    /// <summary>
    /// COMException has no constructor taking a message, an inner exception and an error code, so
    /// HResult is set after the base call.
    /// </summary>
    public InvalidParameterValueException(string message, Exception inner)
        : base(message, inner)
    {
        HResult = Error;
    }

    protected InvalidParameterValueException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
