/*
 * Holds the settings for building a TcpServerChannelSink. Secure defaults to true, while the other
 * properties default to null or zero until set.
 */
using System;
using System.Net;
using Daldalio.Remoting.Serialization;

namespace Daldalio.Remoting.Channels.Tcp
{
	internal class TcpServerChannelSinkParams
	{
		public bool Secure { get; set; } = true;

		public IPEndPoint EndPoint { get; set; }

		public TimeSpan AuthTimeout { get; set; }

		public IMessageSerializer MessageSerializer { get; set; }

		public IMessageSerializationContextProvider SerializationContextProvider { get; set; }
	}
}
