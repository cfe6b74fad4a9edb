/*
 * Serializes service API calls to JSON, putting a dispatcher around each object that is passed by
 * reference. When an object is registered, it is wrapped in a ServiceApiDispatcher built for its
 * declared type, and that dispatcher is stored under a GUID. When the object is looked up, the
 * stored dispatcher is unwrapped back to the object it serves.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Service.RemoteExecution.Json;

namespace Daldalio.Adaxes.Service;

internal class JsonServiceApiSerializerService : JsonServiceApiSerializer
{
    protected override JsonSerializationContext CreateSerializationContext(
        Dictionary<Guid, object> remoteObjects)
        => new JsonSerializationContextService(this, remoteObjects);

    private class JsonSerializationContextService(
        JsonServiceApiSerializerService owner,
        Dictionary<Guid, object> remoteObjects)
        : JsonSerializationContext(owner, remoteObjects)
    {
        public override Guid RegisterRemoteObject(
            object obj,
            System.Type objectType)
        {
            // The dispatcher's generic type is closed over the declared objectType rather than the
            // runtime type. Activator needs a constructor that takes (obj, serializer).
            var dispatcherType = typeof(ServiceApiDispatcher<>).MakeGenericType(objectType);
            var dispatcher = Activator.CreateInstance(dispatcherType, obj, Owner)!;
            return AddToRemoteObjects(dispatcher);
        }

        /// <summary>
        /// The objectType argument is ignored. Every stored entry must implement
        /// IDelegateeProvider, or the cast throws.
        /// </summary>
        public override object GetRegisteredObject(Guid id, System.Type objectType)
            => ((IDelegateeProvider)GetFromRemoteObjects(id)).GetDelegatee();
    }
}
