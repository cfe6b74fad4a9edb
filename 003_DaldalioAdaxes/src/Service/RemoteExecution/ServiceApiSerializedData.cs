using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Service.RemoteExecution.Json;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Service.RemoteExecution
{
    /// <summary>
    /// Defines a serialized data of the Adaxes service request.
    /// </summary>
    [Serializable()]
    public class ServiceApiSerializedData
    {
        private readonly string body;

        private readonly Dictionary<Guid, object> remoteObjects;

        /// <summary>
        /// Gets the serialized data.
        /// </summary>
        public string Body => this.body;

        /// <summary>
        /// Gets a list of remote objects.
        /// </summary>
        public Dictionary<Guid, object> RemoteObjects => this.remoteObjects;

        /// <summary>
        /// Initializes an instance of ServiceApiSerializedData.
        /// </summary>
        /// <param name="body">Serialized data.</param>
        /// <param name="remoteObjects">A list of remote objects.</param>
        public ServiceApiSerializedData(string body, Dictionary<Guid, object> remoteObjects)
        {
            // Body must hold text, while remoteObjects may be null when the serialized graph
            // referenced no remote objects.
            ExceptionHelper.ThrowIfNullOrEmpty(body, nameof(body));
            this.body = body;
            // The dictionary is kept by reference, so later changes by its owner show through
            // RemoteObjects.
            this.remoteObjects = remoteObjects;
        }
    }
}
