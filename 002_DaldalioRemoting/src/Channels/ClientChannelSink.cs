/*
 * Client channel sink base whose SetNext always throws NotSupportedException, so nothing can
 * follow it.
 */
using Daldalio.Remoting.Messaging;

namespace Daldalio.Remoting.Channels;

public abstract class ClientChannelSink : ClientMessageSink
{
    public override void SetNext(IClientMessageSink sink)
    {
        throw new NotSupportedException();
    }
}
