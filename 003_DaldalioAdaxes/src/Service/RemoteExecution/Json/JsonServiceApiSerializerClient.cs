/*
 * Client-side serializer whose context swaps outgoing remote objects for their dispatchers and
 * turns incoming keys back into proxies. Registration stores the dispatcher obtained from the
 * object. Lookup wraps the stored dispatcher in interceptors and creates a proxy of the requested
 * type.
 */
using System;
using System.Collections.Generic;
using Castle.DynamicProxy;

namespace Daldalio.Adaxes.Service.RemoteExecution.Json
{
    internal class JsonServiceApiSerializerClient
        : JsonServiceApiSerializer
    {
        protected override JsonSerializationContext CreateSerializationContext(Dictionary<Guid, object>? remoteObjects)
        {
            return new JsonSerializationContextClient(this, remoteObjects);
        }

        private class JsonSerializationContextClient
            : JsonSerializationContext
        {
            public JsonSerializationContextClient(JsonServiceApiSerializerClient owner, Dictionary<Guid, object>? remoteObjects)
                : base(owner, remoteObjects)
            {
            }

            public override Guid RegisterRemoteObject(object obj, Type objectType)
            {
                // The object must implement IServiceApiDispatcherHolder, or this cast throws
                // InvalidCastException. Only the dispatcher, not the object, is kept in the
                // dictionary.
                IServiceApiDispatcherHolder holder = (IServiceApiDispatcherHolder)obj;
                return this.AddToRemoteObjects(holder.GetDispatcher());
            }

            public override object GetRegisteredObject(Guid id, Type objectType)
            {
                object objDispatcher = this.GetFromRemoteObjects(id);

                IServiceApiDispatcher dispatcher = (IServiceApiDispatcher)objDispatcher;
                // The dispatcher is already at hand, so the Lazy wrapper simply returns it when
                // the interceptors first use it.
                IInterceptor[] interceptors = ServiceApiProxyInterceptor.GetAll(new Lazy<IServiceApiDispatcher>(() => dispatcher));

                return ServiceApiProxyFactory.Create(objectType, interceptors);
            }
        }
    }
}
