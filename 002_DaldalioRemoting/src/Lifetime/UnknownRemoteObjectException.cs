using System.Runtime.Serialization;

namespace Daldalio.Remoting.Lifetime;

/// <summary>
/// This exception is thrown when the remote server fails to find the object with the specified
/// id on the client call.
/// </summary>
[Serializable]
public class UnknownRemoteObjectException : RemotingException
{
    public UnknownRemoteObjectException()
    { }

    public UnknownRemoteObjectException(string message) : base(message)
    { }

    /// <summary>
    /// Serialization constructor needed by the base exception pattern for [Serializable] types.
    /// </summary>
    protected UnknownRemoteObjectException(
        SerializationInfo info,
        StreamingContext context) : base(info, context)
    { }

    public UnknownRemoteObjectException(string message, Exception innerException) : base(message, innerException)
    { }

    /// <summary>
    /// Lets the client tell an unknown remote object apart from other remoting errors.
    /// </summary>
    public override RemotingErrorCode ErrorCode => RemotingErrorCode.UnknownRemoteObject;
}
