/*
 * Hosts remotable objects: it builds a server sink chain from the channel sink through the custom
 * sinks to a DispatchMessageSink, and resolves well-known ids through a provider dictionary. It
 * also owns an internal RemotingClient that shares its channel, serializer, repository and type
 * binder, so proxies it creates share one repository with the objects it serves. Register
 * activates an object's lease before adding the object to the repository.
 */
using System;
using System.Collections.Generic;
using Daldalio.Remoting.Channels;
using Daldalio.Remoting.Lifetime;
using Daldalio.Remoting.Messaging;
using Daldalio.Remoting.Serialization;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting
{
	public sealed class RemotingServer : IRemotingServer, IDisposable, IObjectFactory
	{
		private readonly ServerChannelSink rootSink;
		private readonly IMessageSerializer serializer;
		private readonly IObjectRepository objectRepository;
		private readonly ITypeNameBinder typeNameBinder;
		private readonly IDictionary<string, Func<object>> objectProviders;
		private readonly RemotingClient client;

		internal RemotingServer(RemotingServerBuilder builder)
		{
			ExceptionHelper.ThrowIfNull(builder, nameof(builder));

			serializer = builder.Serializer!;
			// This repository is also given to the inner client, which then leaves its disposal to
			// the server.
			objectRepository = builder.ObjectRepository ?? new ObjectRepository(30000);
			objectProviders = builder.ObjectProviders;
			typeNameBinder = new TypeNameBinder(builder.TypeNameBinder);
			rootSink = BuildSinkChain(builder);

			var clientBuilder = new RemotingClientBuilder {
				Channel = builder.Channel,
				ObjectRepository = objectRepository,
				Serializer = serializer
			};
			foreach (var customSink in builder.CustomClientSinks)
				clientBuilder.CustomSinks.Add(customSink);
			client = new RemotingClient(clientBuilder, server: this);
		}

		public IRemotingClient Client => client;
		public string BaseUri => rootSink.BaseUri;

		public void Register(MarshalByRefObjectBase obj)
		{
			ExceptionHelper.ThrowIfNull(obj, nameof(obj));
			obj.EnsureLeaseActivated();
			ObjectRepository.EnsureObjectRegistered(obj);
		}

		public void Disconnect(MarshalByRefObjectBase obj)
		{
			ObjectRepository.Unregister(obj);
		}

		public void StartListening()
		{
			rootSink.StartListening();
		}

		public void StopListening()
		{
			rootSink.StopListening();
		}

		public void Dispose()
		{
			(objectRepository as IDisposable)?.Dispose();
			rootSink.Dispose();
			client.Dispose();
		}

		public bool IsWellKnown(string objectId)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectId, nameof(objectId));
			// The dictionary comes from the builder and compares keys ordinally, ignoring case.
			return objectProviders.ContainsKey(objectId);
		}

		public bool TryActivateObject(string objectId, out MarshalByRefObjectBase? result)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectId, nameof(objectId));

			if (!objectProviders.TryGetValue(objectId, out var objectProvider)) {
				result = null;
				return false;
			}
			// The cast throws if a provider returns something that is not a
			// MarshalByRefObjectBase.
			result = (MarshalByRefObjectBase)objectProvider()!;
			return true;
		}

		public IServiceProxy CreateProxy(ObjRef objRef)
			=> client.CreateProxy(objRef);

		public IMessageSerializer Serializer => serializer;
		public IObjectRepository ObjectRepository => objectRepository;
		public ITypeNameBinder TypeNameBinder => typeNameBinder;

		private ServerChannelSink BuildSinkChain(RemotingServerBuilder builder)
		{
			var rootSink = builder.Channel!.CreateServerSink(this);
			IServerMessageSink currentSink = rootSink;
			// Each sink is linked to the one before it in the list: with sinks [A, B], the chain
			// is root, B, A, then the dispatcher. Server sinks therefore run in reverse order of
			// addition.
			for (int i = builder.CustomServerSinks.Count - 1; i >= 0; --i) {
				var sink = builder.CustomServerSinks[i];
				currentSink.SetNext(sink);
				currentSink = sink;
			}
			currentSink.SetNext(new DispatchMessageSink());

			return rootSink;
		}
	}
}
