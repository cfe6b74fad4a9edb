/*
 * Holds the object repository, object factory and type name binder that every context shares. Each
 * GetContext call builds a new MessageSerializationContext from them plus the current and
 * destination base URIs.
 */
using Daldalio.Remoting.Lifetime;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Serialization
{
	public class MessageSerializationContextProvider : IMessageSerializationContextProvider
	{
		private readonly IObjectRepository objectRepository;
		private readonly IObjectFactory objectFactory;
		private readonly ITypeNameBinder typeNameBinder;

		public MessageSerializationContextProvider(IObjectRepository objectRepository, IObjectFactory objectFactory, ITypeNameBinder typeNameBinder)
		{
			ExceptionHelper.ThrowIfNull(objectRepository, nameof(objectRepository));
			ExceptionHelper.ThrowIfNull(objectFactory, nameof(objectFactory));
			ExceptionHelper.ThrowIfNull(typeNameBinder, nameof(typeNameBinder));

			this.objectRepository = objectRepository;
			this.objectFactory = objectFactory;
			this.typeNameBinder = typeNameBinder;
		}

		public IMessageSerializationContext GetContext(string? currentBaseUri, string? destinationBaseUri)
		{
			// Either base URI may be null and is passed through as given.
			return new MessageSerializationContext(this.objectRepository, this.objectFactory, this.typeNameBinder,
				currentBaseUri, destinationBaseUri);
		}
	}
}
