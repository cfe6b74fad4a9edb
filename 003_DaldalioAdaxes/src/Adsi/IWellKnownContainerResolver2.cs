using System;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// A stand-alone interface that does not extend IWellKnownContainerResolver.
    /// </summary>
    public interface IWellKnownContainerResolver2
    {
        Guid GetGuid(string containerName);

        /// <summary>
        /// Pings the service to check availability.
        /// </summary>
        void PingIWellKnownContainerResolver2();
    }
}
