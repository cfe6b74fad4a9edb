/*
 * Gathers server settings and maps well-known object ids to factory delegates. The type overload
 * adds a leading slash to the id and builds either a Singleton factory or a SingleCall factory.
 * Both factories stamp the registered id onto each object they create. The delegate overload
 * stores the id exactly as given. Registering a second service under the same id replaces the
 * first, and RemotingServer reads all of these settings when it is constructed.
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
	public class RemotingServerBuilder
	{
		public IList<IServerMessageSink> CustomServerSinks { get; } = new List<IServerMessageSink>();
		public IList<IClientMessageSink> CustomClientSinks { get; } = new List<IClientMessageSink>();
		public IMessageSerializer? Serializer { get; set; } = new BinaryMessageSerializer();
		public IObjectRepository? ObjectRepository { get; set; }
		public IChannel? Channel { get; set; } = new TcpChannel();
		public TypeNameBinderParams TypeNameBinder { get; } = new TypeNameBinderParams();
		public IDictionary<string, Func<object>> ObjectProviders { get; }
			= new Dictionary<string, Func<object>>(StringComparer.OrdinalIgnoreCase);

		public RemotingServerBuilder AddCustomServerSink(IServerMessageSink sink)
		{
			ExceptionHelper.ThrowIfNull(sink, nameof(sink));
			CustomServerSinks.Add(sink);
			return this;
		}

		public RemotingServerBuilder AddCustomClientSink(IClientMessageSink sink)
		{
			ExceptionHelper.ThrowIfNull(sink, nameof(sink));
			CustomClientSinks.Add(sink);
			return this;
		}

		public RemotingServerBuilder SetSerializer(IMessageSerializer serializer)
		{
			ExceptionHelper.ThrowIfNull(serializer, nameof(serializer));
			Serializer = serializer;
			return this;
		}

		public RemotingServerBuilder SetChannel(IChannel channel)
		{
			ExceptionHelper.ThrowIfNull(channel, nameof(channel));
			Channel = channel;
			return this;
		}

		public RemotingServerBuilder SetupTypeBinder(Action<TypeNameBinderParams> callback)
		{
			ExceptionHelper.ThrowIfNull(callback, nameof(callback));
			callback(TypeNameBinder);
			return this;
		}

		public RemotingServerBuilder SetObjectRepository(IObjectRepository objectRepository)
		{
			ExceptionHelper.ThrowIfNull(objectRepository, nameof(objectRepository));
			ObjectRepository = objectRepository;
			return this;
		}

		public RemotingServerBuilder RegisterWellKnownService(Type type, string objectId, WellKnownObjectMode objectMode)
		{
			ExceptionHelper.ThrowIfNull(type, nameof(type));
			ExceptionHelper.ThrowIfNullOrEmpty(objectId, nameof(objectId));

			// "calc" becomes "/calc", the same form the ObjectId setter produces.
			if (!objectId.StartsWith("/", StringComparison.Ordinal))
				objectId = "/" + objectId;

			Func<object> objectProvider;
			switch (objectMode) {
				case WellKnownObjectMode.Singleton:
					// Lazy's default mode constructs the instance only once, even if several first
					// calls race.
					var objHolder = new Lazy<object>(() => {
						var obj = (MarshalByRefObjectBase)Activator.CreateInstance(type)!;
						// Setting the id makes the object's ObjectId equal to its registration
						// key.
						obj.ObjectId = objectId;
						return obj;
					});
					objectProvider = () => objHolder.Value;
					break;
				case WellKnownObjectMode.SingleCall:
					objectProvider = () => {
						var obj = (MarshalByRefObjectBase)Activator.CreateInstance(type)!;
						obj.ObjectId = objectId;
						return obj;
					};
					break;
				default:
					// Any other mode is rejected before anything is stored.
					throw new ArgumentOutOfRangeException(nameof(objectMode));
			}
			ObjectProviders[objectId] = objectProvider;
			return this;
		}

		public RemotingServerBuilder RegisterWellKnownService(Func<MarshalByRefObjectBase> serviceProvider, string objectId)
		{
			ExceptionHelper.ThrowIfNull(serviceProvider, nameof(serviceProvider));
			ExceptionHelper.ThrowIfNullOrEmpty(objectId, nameof(objectId));

			// No slash is added here, so "calc" is stored as "calc" and is looked up only under
			// that key.
			ObjectProviders[objectId] = serviceProvider;
			return this;
		}

		public IRemotingServer Build()
		{
			return new RemotingServer(this);
		}
	}
}
