namespace Daldalio.Adaxes.Web.Core.Common;

/// <summary>Specifies that there is no link to the remote object.</summary>
public class RemoteObjectDetachedException : InvalidOperationException
{
    /// <summary>Initialize new instance of <c>RemoteObjectDetachedException</c>.</summary>
    public RemoteObjectDetachedException()
    {
    }
    /// <summary>Initialize new instance of <c>RemoteObjectDetachedException</c> with given message.</summary>
    public RemoteObjectDetachedException(string? message) : base(message)
    {
    }
    /// <summary>Initialize new instance of <c>RemoteObjectDetachedException</c> with given message.</summary>
    public RemoteObjectDetachedException(string? message, Exception? innerException) : base(message, innerException)
    {
    }
}
