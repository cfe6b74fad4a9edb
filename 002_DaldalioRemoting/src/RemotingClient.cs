/*
 * Turns a URI and a requested type into a Castle DynamicProxy interface proxy, keeping one cached
 * proxy per URI in an object repository. Outgoing calls pass through the custom sinks in list
 * order and then through the channel's client sink. If the cached proxy lacks the requested type,
 * the type infos are merged and a wider proxy replaces the old one, but only while the repository
 * still holds the old one; otherwise the step is retried. A client created for a server shares
 * that server's repository and type binder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Daldalio.Remoting.Lifetime;
using Daldalio.Remoting.Serialization;
using Daldalio.Remoting.Utils;
using Daldalio.Remoting.Channels;
using Daldalio.Remoting.Messaging;

namespace Daldalio.Remoting
{
	public sealed class RemotingClient : IRemotingClient, IDisposable, IObjectFactory
	{
		private static readonly ProxyGenerator proxyGenerator = new();

		private readonly IChannel channel;
		private readonly IClientMessageSink rootSink;
		private readonly IMessageSerializer serializer;
		private readonly IObjectRepository objectRepository;
		private readonly ITypeNameBinder typeNameBinder;
		private readonly RemotingServer? server;

		internal RemotingClient(RemotingClientBuilder builder, RemotingServer? server)
		{
			ExceptionHelper.ThrowIfNull(builder, nameof(builder));
			this.server = server;
			serializer = builder.Serializer!;
			objectRepository = builder.ObjectRepository ?? new ObjectRepository(30000);
			typeNameBinder = server?.TypeNameBinder ?? new TypeNameBinder(builder.TypeNameBinder);
			channel = builder.Channel!;
			rootSink = BuildSinkChain(builder.CustomSinks);
		}

		public T GetRemoteObject<T>(string uri)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(uri, nameof(uri));
			return (T)GetRemoteObject(uri, typeof(T));
		}

		public object GetRemoteObject(string uri, Type type)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(uri, nameof(uri));
			ExceptionHelper.ThrowIfNull(type, nameof(type));

			// The URI as returned by the channel is the key used for the repository lookup and for
			// the new ObjRef.
			uri = channel.PrepareUri(uri);
			var proxy = objectRepository.GetProxy(uri);
			if (proxy == null) {
				var objRef = new ObjRef(uri, TypeInfo.GetForType(type));
				proxy = CreateProxy(objRef);
				// If another thread registered a proxy for this URI first, that proxy is returned
				// instead. It is then checked against the requested type below.
				var actualProxy = objectRepository.EnsureProxyRegistered(proxy);
				if (actualProxy == proxy)
					return actualProxy;
			}

			return EnsureProxyCanBeUsedForType(proxy, type);
		}

		public void Dispose()
		{
			if (server == null) (objectRepository as IDisposable)?.Dispose(); // a server disposes the repository it shares
			rootSink.Dispose();
		}

		public bool IsWellKnown(string objectId)
		{
			// A client never serves well-known objects.
			return false;
		}

		public bool TryActivateObject(string objectId, out MarshalByRefObjectBase? result)
			=> throw new NotSupportedException();

		public IServiceProxy CreateProxy(ObjRef objRef)
		{
			ExceptionHelper.ThrowIfNull(objRef, nameof(objRef));
			return (IServiceProxy)proxyGenerator.CreateInterfaceProxyWithoutTarget(
				typeof(IServiceProxy), objRef.TypeInfo!.Interfaces.ToArray(), ProxyGenerationOptions.Default,
				new ServiceProxyInterceptor(objRef, this));
		}

		public IMessageSerializer Serializer => serializer;
		public IObjectRepository ObjectRepository => objectRepository;
		public ITypeNameBinder TypeNameBinder => typeNameBinder;
		public RemotingServer? Server => server;
		internal Task<Message> SendMessageAsync(string uri, Message message) => rootSink.ProcessMessageAsync(uri, message);
		internal Message SendMessage(string uri, Message message) => rootSink.ProcessMessage(uri, message);

		private IClientMessageSink BuildSinkChain(IList<IClientMessageSink> customSinks)
		{
			IClientMessageSink currentSink = channel.CreateClientSink(this);
			// The loop walks backwards so each sink is linked to the one after it. With sinks [A,
			// B], B is linked to the channel sink, then A is linked to B, and A is returned as the
			// root.
			for (int i = customSinks.Count - 1; i >= 0; --i) {
				customSinks[i].SetNext(currentSink);
				currentSink = customSinks[i];
			}
			return currentSink;
		}

		private IServiceProxy EnsureProxyCanBeUsedForType(IServiceProxy proxy, Type newType)
		{
			var oldTypeInfo = proxy.ObjRef.TypeInfo!;
			// Fast path: the requested interface is already implemented by the cached proxy.
			if (newType.IsInterface && oldTypeInfo.Interfaces.Contains(newType))
				return proxy;

			var newTypeInfo = oldTypeInfo.MergeWith(TypeInfo.GetForType(newType));
			// When merging adds nothing compared with the old info, the cached proxy is kept.
			if (newTypeInfo == oldTypeInfo)
				return proxy;

			var newObjRef = new ObjRef(proxy.ObjRef.Uri, newTypeInfo);
			var newProxy = CreateProxy(newObjRef);
			// The replacement succeeds only if the repository still holds the old proxy. Otherwise
			// the recursive call retries against whatever proxy is now stored, which may already
			// cover the type.
			var actualProxy = objectRepository.RegisterOrUpdateProxyIfNotModified(newProxy, proxy);
			if (actualProxy != newProxy)
				return EnsureProxyCanBeUsedForType(actualProxy, newType);
			return actualProxy;
		}
	}
}
