using System;
using System.Threading.Tasks;

namespace Daldalio.Remoting.Messaging;

/// <summary>
/// Server dispatch sink. Dispatches a message to a channel sink or an <see cref="MarshalByRefObjectBase "/>.
/// </summary>
public interface IServerMessageSink : IDisposable
{
    /// <summary>
    /// Processes message and returns response. 
    /// </summary>
    /// <param name="message"><see cref="Message"/> to process.</param>
    /// <returns>Asynchronously processes a <see cref="Message"/> and returns a reply <see cref="Message"/>.</returns>
    Task<Message> ProcessMessage(Message message);
    /// <summary>
    /// Sets sink next in processing chain.
    /// </summary>
    /// <param name="sink"><see cref="IServerMessageSink"/> next in processing chain.</param>
    void SetNext(IServerMessageSink sink);
}
