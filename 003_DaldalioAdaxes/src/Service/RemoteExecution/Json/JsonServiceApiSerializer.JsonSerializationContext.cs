/*
 * Base for the per-call state the JSON serializer uses to swap objects that cannot travel as JSON
 * for GUID keys. A dictionary maps each key to the object it stands for, and subclasses decide
 * what is stored on registration and what is rebuilt on lookup. The dictionary starts from the
 * caller's data or null and is created on the first registration. After serialization,
 * RemoteObjects holds every object registered during that call.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Service.RemoteExecution.Json
{
    partial class JsonServiceApiSerializer
    {
        protected abstract class JsonSerializationContext : IJsonSerializationContext
        {
            protected JsonServiceApiSerializer Owner { get; }

            public Dictionary<Guid, object>? RemoteObjects { get; private set; }

            protected JsonSerializationContext(JsonServiceApiSerializer owner, Dictionary<Guid, object>? remoteObjects)
            {
                this.Owner = owner;
                this.RemoteObjects = remoteObjects;
            }

            public abstract Guid RegisterRemoteObject(object obj, Type objectType);

            public abstract object GetRegisteredObject(Guid id, Type objectType);

            /// <summary>
            /// Draws fresh GUIDs until one is not already a key, up to ten tries, and throws
            /// InvalidOperationException if all ten collide.
            /// </summary>
            protected Guid AddToRemoteObjects(object obj)
            {
                Dictionary<Guid, object> allObjects;
                if (this.RemoteObjects == null)
                {
                    this.RemoteObjects = allObjects = new Dictionary<Guid, object>();
                }

                for (int i = 0; i < 10; i++)
                {
                    Guid id = Guid.NewGuid();
                    if (!this.RemoteObjects.ContainsKey(id))
                    {
                        this.RemoteObjects.Add(id, obj);
                        return id;
                    }
                }

                throw new InvalidOperationException();
            }

            protected object GetFromRemoteObjects(Guid id)
            {
                // Throws ArgumentException both when no dictionary exists and when the id is
                // absent, so an unknown key in the JSON fails the whole read.
                if (this.RemoteObjects != null && this.RemoteObjects.TryGetValue(id, out var obj))
                {
                    return obj;
                }

                throw new ArgumentException();
            }
        }
    }
}
