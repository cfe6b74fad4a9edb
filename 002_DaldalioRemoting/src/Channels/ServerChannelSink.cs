using Daldalio.Remoting.Messaging;

namespace Daldalio.Remoting.Channels;

/// <summary>
/// A base abstraction allowing implementation to do custom processing of server side messages before and after
/// the actual user defined methods are invoked. The derived classes are implementing a specific transport.
/// </summary>
public abstract class ServerChannelSink : ServerMessageSink
{
    /// <summary>
    /// A base uri (scheme, authority) the sink is currently listening on.
    /// </summary>
    public abstract string BaseUri { get; }

    /// <summary>
    /// In case of the server initiates the listening this method is responsible for starting it and return
    /// immediately. The server may call <see cref="StopListening"/> prior shutting down to stop the 
    /// underlying communication stack.
    /// </summary>
    public abstract void StartListening();

    /// <summary>
    /// A complimentary method to <see cref="StartListening"/> invoked from <see cref="RemotingServer"/> to
    /// shutdown the underlying communication stack.
    /// </summary>
    public abstract void StopListening();
    
    /// <summary>
    /// Hands the message on unchanged. A sink with no next sink set is a setup error, and throwing
    /// here makes that visible.
    /// </summary>
    public override Task<Message> ProcessMessage(Message message)
    {
        if (NextSink == null)
        {
            throw new InvalidOperationException();
        }

        return NextSink.ProcessMessage(message);
    }
}
