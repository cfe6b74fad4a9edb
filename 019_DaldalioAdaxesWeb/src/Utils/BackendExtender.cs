using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Utils
{
    /// <summary>
    /// Provides methods to simplify access to properties of the <c>IAdmServiceBackend</c> object.
    /// </summary>
    internal static class BackendExtender
    {
        /// <summary>
        /// Gets the host name and port number of the specified backend.
        /// </summary>
        /// <param name="backend">The backend object to get the host name and port for.</param>
        /// <returns>The host name and port number of the specified backend.</returns>
        public static string GetHostPort(this IAdmServiceBackend backend)
        {
            // The port is formatted with the invariant culture, so it is never culture-formatted.
            // For example, "dc1.example.com" with port 389 gives "dc1.example.com:389".
            return backend.DnsHostName + ":" +
                backend.PortNumber.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the root DSE object path of the specified backend.
        /// </summary>
        /// <param name="backend">The backend to build the RootDSE object path for.</param>
        /// <returns>
        /// ADsPath of the RootDSE object of the specified backend.
        /// </returns>
        public static AdsPath GetRootDsePath(this IAdmServiceBackend backend)
        {
            // The host:port pair becomes the server part of the path, with RootDSE as the object.
            return new AdsPath(backend.GetHostPort(), "RootDSE");
        }
    }
}
