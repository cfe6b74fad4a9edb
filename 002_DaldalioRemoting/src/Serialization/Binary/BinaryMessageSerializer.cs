/*
 * Serializes and deserializes remoting messages with a new BinaryFormatter for each call. Its
 * Remoting streaming context carries the IMessageSerializationContext that the surrogates and type
 * binding read. Deserialize unwraps selected inner exceptions so callers see the underlying
 * failure instead of the formatter's SerializationException.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Daldalio.Remoting.Lifetime;
using Daldalio.Remoting.Messaging;
using Daldalio.Remoting.Utils;
using Daldalio.Serialization.Formatters.Binary;

namespace Daldalio.Remoting.Serialization.Binary
{
	public class BinaryMessageSerializer : MessageSerializer
	{
		public override void Serialize(Message message, Stream stream, IMessageSerializationContext context)
		{
			ExceptionHelper.ThrowIfNull(message, nameof(message));
			ExceptionHelper.ThrowIfNull(stream, nameof(stream));
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			var formatter = CreateFormatter(context);

			formatter.Serialize(stream, message);
		}

		public override Message Deserialize(Stream stream, IMessageSerializationContext context)
		{
			ExceptionHelper.ThrowIfNull(stream, nameof(stream));
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			var formatter = CreateFormatter(context);

			try
			{
				return (Message)formatter.Deserialize(stream);
			}
			catch (SerializationException ex)
			{
				// Only these four inner cases are unwrapped; any other SerializationException,
				// including one with no inner exception, is rethrown unchanged by the final throw.
				if (ex.InnerException is UnknownRemoteObjectException)
				{
					throw ex.InnerException;
				}

				if (ex.InnerException is UnsafeDeserializationException)
				{
					throw ex.InnerException;
				}

				if (ex.InnerException is TypeLoadException)
				{
					throw ex.InnerException;
				}

				if (ex.InnerException is TargetInvocationException invEx && invEx.InnerException != null)
				{
					throw invEx.InnerException;
				}

				throw;
			}
		}

		private static BinaryFormatter CreateFormatter(IMessageSerializationContext context)
		{
			var formatter = new BinaryFormatter(
				new RemotingSurrogateSelector(),
				new StreamingContext(StreamingContextStates.Remoting, context));

			// Safe wraps the RemotingSurrogateSelector inside a SafeSurrogateSelector, which
			// chains it as the next selector behind the DataSet and WindowsIdentity registrations.
			return formatter.Safe(context.TypeNameBinder);
		}
	}
}
