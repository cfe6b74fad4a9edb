/*
 * Base exception for remoting failures; Create maps an error code and message to the matching
 * exception subclass.
 */
using System;
using System.Runtime.Serialization;
using Daldalio.Remoting.Channels;
using Daldalio.Remoting.Lifetime;

namespace Daldalio.Remoting
{
	[Serializable]
	public class RemotingException : Exception
	{
		public RemotingException()
		{
		}

		protected RemotingException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public RemotingException(string message)
			: base(message)
		{
		}

		public RemotingException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Subclasses can override this to report their own code.
		/// </summary>
		public virtual RemotingErrorCode ErrorCode => RemotingErrorCode.Generic;

		public static RemotingException Create(RemotingErrorCode code, string message)
		{
			switch (code) {
				case RemotingErrorCode.Generic:
					return new RemotingException(message);
				case RemotingErrorCode.UnknownRemoteObject:
					return new UnknownRemoteObjectException(message);
				case RemotingErrorCode.ProtocolError:
					return new ProtocolErrorException(message);
				// Unrecognized codes fall back to the base type, so the message still reaches the
				// caller.
				default:
					return new RemotingException(message);
			}
		}
	}
}
