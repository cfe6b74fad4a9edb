/*
 * Abstract base that pairs writing a message to a stream with reading one back, both under a
 * caller-supplied serialization context.
 */
using System.IO;
using Daldalio.Remoting.Messaging;

namespace Daldalio.Remoting.Serialization
{
	public abstract class MessageSerializer : IMessageSerializer
	{
		public abstract void Serialize(Message message, Stream stream, IMessageSerializationContext context);

		public abstract Message Deserialize(Stream stream, IMessageSerializationContext context);
	}
}
