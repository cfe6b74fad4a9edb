using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Service.RemoteExecution.Json
{
    /// <summary>
    /// Implements a base serializer of the Adaxes service API objects
    /// using System.Text.JSON.
    /// </summary>
    public abstract partial class JsonServiceApiSerializer
        : IServiceApiSerializer
    {
        /// <summary>
        /// One shared options instance serves every call; the remote-object converters get the
        /// active context through GetSerializationContext, because converters are built once and
        /// cannot hold a per-call context.
        /// </summary>
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            Converters =
            {
                new TypeJsonConverter(),
                new CriteriaJsonConverter(),
                new EncryptedStringJsonConverter(),
                new RemoteObjectJsonConverter<IRepoSearchResult>(GetSerializationContext),
                new RemoteObjectJsonConverter<IEnumerator<Models.Directory.DirectoryObjectDto>>(GetSerializationContext),
            },
        };

        /// <summary>
        /// The context is kept per async flow, so concurrent serializations on different threads or
        /// tasks do not see each other's remote objects.
        /// </summary>
        private static readonly AsyncLocal<JsonSerializationContext> currentContext = new AsyncLocal<JsonSerializationContext>();

        /// <summary>
        /// Creates a serialization context for the supplied remote objects.
        /// </summary>
        /// <param name="remoteObjects">A list of remote objects.</param>
        /// <returns>The created serialization context.</returns>
        protected abstract JsonSerializationContext CreateSerializationContext(Dictionary<Guid, object>? remoteObjects);

        /// <summary>
        /// Serializes the supplied object to the instance of <see cref="ServiceApiSerializedData"/>.
        /// </summary>
        /// <param name="obj">Object to serialize.</param>
        /// <param name="objType">Type of object to serialize.</param>
        /// <returns>The serialized data of the supplied object.</returns>
        public ServiceApiSerializedData Serialize(object obj, Type objType)
        {
            // Serialization starts with no remote objects; the context creates the dictionary only
            // when the first remote object is registered.
            JsonSerializationContext context = this.CreateSerializationContext(remoteObjects: null);

            // The context must be set before JsonSerializer runs, because the remote-object
            // converters read it during the call.
            currentContext.Value = context;
            try
            {
                return new ServiceApiSerializedData(JsonSerializer.Serialize(obj, objType, options), context.RemoteObjects);
            }
            finally
            {
                // Clearing it in finally keeps a later call on the same flow from reusing this
                // context, even when serialization throws.
                currentContext.Value = null;
            }
        }

        /// <summary>
        /// Deserializes the supplied serialized data to an instance of type <c ref="objType">objType</c>.
        /// </summary>
        /// <param name="serializedData">Serialized data to be deserialized.</param>
        /// <param name="objType">Type of object to deserialize supplied serialized data to.</param>
        /// <returns>A deserialized object built from supplied serialized data.</returns>
        public object Deserialize(ServiceApiSerializedData serializedData, Type objType)
        {
            ExceptionHelper.ThrowIfNull(serializedData, nameof(serializedData));

            // Deserialization resolves ids against the remote objects that came with the data.
            JsonSerializationContext context = this.CreateSerializationContext(serializedData.RemoteObjects);

            currentContext.Value = context;
            try
            {
                return JsonSerializer.Deserialize(serializedData.Body, objType, options);
            }
            finally
            {
                currentContext.Value = null;
            }
        }

        /// <summary>
        /// Returns null outside Serialize or Deserialize, so a remote-object converter used then
        /// would fail.
        /// </summary>
        private static IJsonSerializationContext GetSerializationContext()
        {
            return currentContext.Value;
        }
    }
}
