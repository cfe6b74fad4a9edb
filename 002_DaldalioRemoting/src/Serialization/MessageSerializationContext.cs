using System;
using System.Globalization;
using Daldalio.Remoting.Lifetime;
using Daldalio.Remoting.Resources;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Serialization
{
	/// <summary>
	/// Serialization context of the messages between one endpoint and another. Local objects leave
	/// as references to this endpoint; references come back as the local object when it lives
	/// here and as a proxy otherwise.
	/// </summary>
	public class MessageSerializationContext : IMessageSerializationContext
	{
		private readonly IObjectRepository objectRepository;
		private readonly IObjectFactory objectFactory;
		private readonly ITypeNameBinder typeNameBinder;
		private readonly string? currentBaseUri;
		private readonly string? destinationBaseUri;

		/// <param name="currentBaseUri">Base URI of this endpoint; <c>null</c> for a client that
		/// hosts no objects.</param>
		/// <param name="destinationBaseUri">Base URI of the other endpoint.</param>
		public MessageSerializationContext(IObjectRepository objectRepository, IObjectFactory objectFactory,
			ITypeNameBinder typeNameBinder, string? currentBaseUri, string? destinationBaseUri)
		{
			ExceptionHelper.ThrowIfNull(objectRepository, nameof(objectRepository));
			ExceptionHelper.ThrowIfNull(objectFactory, nameof(objectFactory));
			ExceptionHelper.ThrowIfNull(typeNameBinder, nameof(typeNameBinder));

			this.objectRepository = objectRepository;
			this.objectFactory = objectFactory;
			this.typeNameBinder = typeNameBinder;
			this.currentBaseUri = currentBaseUri;
			this.destinationBaseUri = destinationBaseUri;
		}

		public ITypeNameBinder TypeNameBinder => typeNameBinder;

		public bool IsMarshalByRefOrProxy(Type objType)
		{
			ExceptionHelper.ThrowIfNull(objType, nameof(objType));

			return typeof(MarshalByRefObjectBase).IsAssignableFrom(objType)
				|| typeof(IServiceProxy).IsAssignableFrom(objType);
		}

		public ObjRef GetObjRefFor(object obj)
		{
			ExceptionHelper.ThrowIfNull(obj, nameof(obj));

			if (obj is IServiceProxy proxy)
			{
				var objRef = proxy.ObjRef;
				// The endpoint that owns the object knows its type, so only the URI goes back there.
				return IsUnder(objRef.Uri, destinationBaseUri) ? objRef.ToLightweight() : objRef;
			}

			if (obj is MarshalByRefObjectBase localObject)
			{
				if (string.IsNullOrEmpty(currentBaseUri))
					throw new RemotingException(Strings.ErrorMarshalByRefObjFromClient);

				// The object must stay reachable while the other endpoint holds the reference.
				localObject.EnsureLeaseActivated();
				objectRepository.EnsureObjectRegistered(localObject);
				return localObject.CreateObjRef(currentBaseUri!);
			}

			throw new ArgumentException(
				string.Format(CultureInfo.CurrentCulture, Strings.ErrorMarshalObjTypeTemplate, obj.GetType().FullName),
				nameof(obj));
		}

		public object GetRealObjectFor(ObjRef objRef)
		{
			ExceptionHelper.ThrowIfNull(objRef, nameof(objRef));

			var uri = objRef.Uri;
			if (IsUnder(uri, currentBaseUri))
			{
				var objectId = uri.Substring(currentBaseUri!.Length);
				var localObject = objectRepository.GetObject(objectId);
				if (localObject == null && !objectFactory.TryActivateObject(objectId, out localObject))
				{
					throw new UnknownRemoteObjectException(
						string.Format(CultureInfo.CurrentCulture, Strings.ErrorObjectIsNotRegisteredTemplate, uri));
				}
				return localObject!;
			}

			var proxy = objectRepository.GetProxy(uri);
			if (proxy != null)
				return EnsureProxyHasInterfacesOf(proxy, objRef);

			// A lightweight reference carries no type information to build a proxy from.
			if (objRef.TypeInfo == null)
				throw new RemotingException(Strings.ErrorNotRemotingInfoFound);

			return objectRepository.EnsureProxyRegistered(objectFactory.CreateProxy(objRef));
		}

		/// <summary>
		/// A reference may offer interfaces the proxy already held for its URI lacks; then a proxy
		/// with the interfaces of both replaces it, unless another thread replaced it first.
		/// </summary>
		private IServiceProxy EnsureProxyHasInterfacesOf(IServiceProxy proxy, ObjRef objRef)
		{
			var oldTypeInfo = proxy.ObjRef.TypeInfo;
			if (oldTypeInfo == null || objRef.TypeInfo == null)
				return proxy;

			var newTypeInfo = oldTypeInfo.MergeWith(objRef.TypeInfo);
			if (newTypeInfo == oldTypeInfo)
				return proxy;

			// The reference itself is kept when it offers every interface, so its own type survives.
			var newObjRef = objRef.TypeInfo.MergeWith(oldTypeInfo) == objRef.TypeInfo
				? objRef
				: new ObjRef(objRef.Uri, newTypeInfo);
			var newProxy = objectFactory.CreateProxy(newObjRef);
			return objectRepository.RegisterOrUpdateProxyIfNotModified(newProxy, proxy);
		}

		/// <summary>
		/// Whether <paramref name="uri"/> names an object at the endpoint <paramref name="baseUri"/>.
		/// </summary>
		private static bool IsUnder(string uri, string? baseUri)
		{
			return !string.IsNullOrEmpty(baseUri)
				&& uri.Length > baseUri!.Length
				&& uri[baseUri.Length] == '/'
				&& uri.StartsWith(baseUri, StringComparison.OrdinalIgnoreCase);
		}
	}
}
