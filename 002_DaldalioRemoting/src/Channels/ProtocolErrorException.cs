namespace Daldalio.Remoting.Channels;

/// <summary>
/// Thrown when unexpected response type is encountered while processing the client request.
/// </summary>
public class ProtocolErrorException : RemotingException
{
    public ProtocolErrorException()
    { }

    public ProtocolErrorException(string message) : base(message)
    { }

    public ProtocolErrorException(string message, Exception innerException) : base(message, innerException)
    { }

    /// <summary>
    /// Reported when the server sends a response type the client cannot handle.
    /// </summary>
    public override RemotingErrorCode ErrorCode => RemotingErrorCode.ProtocolError;
}
