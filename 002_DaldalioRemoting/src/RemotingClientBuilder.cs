/*
 * Collects the settings for a standalone RemotingClient: custom client sinks, an optional
 * repository, a serializer and a channel (binary serializer and TCP channel by default), and type
 * binder parameters. The Set and Add methods reject null and return the builder for chaining. The
 * properties can also be assigned directly. Build creates a client with no server, so that client
 * disposes its repository itself.
 */
using System;
using System.Collections.Generic;
using Daldalio.Remoting.Channels;
using Daldalio.Remoting.Channels.Tcp;
using Daldalio.Remoting.Lifetime;
using Daldalio.Remoting.Messaging;
using Daldalio.Remoting.Serialization;
using Daldalio.Remoting.Serialization.Binary;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting
{
	public class RemotingClientBuilder
	{
		/// <summary>
		/// List order is call order: the first sink added is the first to see an outgoing message.
		/// </summary>
		public IList<IClientMessageSink> CustomSinks { get; } = new List<IClientMessageSink>();
		public IObjectRepository? ObjectRepository { get; set; }
		public IMessageSerializer? Serializer { get; set; } = new BinaryMessageSerializer();
		public TypeNameBinderParams TypeNameBinder { get; } = new TypeNameBinderParams();
		public IChannel? Channel { get; set; } = new TcpChannel();

		public RemotingClientBuilder AddCustomSink(IClientMessageSink sink)
		{
			ExceptionHelper.ThrowIfNull(sink, nameof(sink));
			CustomSinks.Add(sink);
			return this;
		}
		public RemotingClientBuilder SetSerializer(IMessageSerializer serializer)
		{
			ExceptionHelper.ThrowIfNull(serializer, nameof(serializer));
			Serializer = serializer;
			return this;
		}
		public RemotingClientBuilder SetObjectRepository(IObjectRepository objectRepository)
		{
			ExceptionHelper.ThrowIfNull(objectRepository, nameof(objectRepository));
			ObjectRepository = objectRepository;
			return this;
		}
		public RemotingClientBuilder SetChannel(IChannel channel)
		{
			ExceptionHelper.ThrowIfNull(channel, nameof(channel));
			Channel = channel;
			return this;
		}
		/// <summary>
		/// The callback edits the same parameter object that the client later passes to its
		/// TypeNameBinder.
		/// </summary>
		public RemotingClientBuilder SetupTypeBinder(Action<TypeNameBinderParams> callback)
		{
			ExceptionHelper.ThrowIfNull(callback, nameof(callback));
			callback(TypeNameBinder);
			return this;
		}

		public IRemotingClient Build()
		{
			return new RemotingClient(this, server: null);
		}
	}
}
