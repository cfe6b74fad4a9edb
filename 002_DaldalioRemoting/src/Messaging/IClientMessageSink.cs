using System;
using System.Threading.Tasks;

namespace Daldalio.Remoting.Messaging;

/// <summary>
/// Client channel end.  Responsible for sending a method call message from client to server.
/// </summary>
public interface IClientMessageSink : IDisposable
{
    /// <summary>
    /// Synchronously processes the given message.
    /// </summary>
    /// <param name="uri">Destination machine's Uri. Actually, redundant parameter.</param>
    /// <param name="message"><see cref="IMethodMessage"/> to process.</param>
    /// <returns>Returns a <see cref="IMethodReturnMessage"/> resulting from processing the method call.</returns>
    Message ProcessMessage(string uri, Message message);

    /// <summary>
    /// Asynchronously processes the given message.
    /// </summary>
    /// <param name="uri">Destination machine's Uri. Actually, redundant parameter.</param>
    /// <param name="message"><see cref="IMessage"/> to process.</param>
    /// <returns>Returns a <see cref="IMessage"/> resulting from processing the method call.</returns>
    Task<Message> ProcessMessageAsync(string uri, Message message);

    /// <summary>
    /// Sets the next sink in the sink chain.
    /// </summary>
    /// <param name="sink">The next sink in the sink chain.</param>
    void SetNext(IClientMessageSink sink);

}
