/*
 * Gets server-information objects through the directory connector provider. GetServerInfo lets the
 * provider pick the connector from the identifier. The other two methods force the on-premise
 * connector and cast its result to NtdsServerInfo, so a result of a different type raises
 * InvalidCastException. GetBackendServerInfo applies that to the backend server name.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory
{
    /// <summary>
    /// Provides server information objects for directories.
    /// </summary>
    internal static class ServerInfoFactory
    {
        public static IDirectoryServerInfo GetServerInfo(string identifier)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(identifier, "identifier");
            // Both the connector lookup and the server-info query receive the same identifier.
            return DirectoryConnectorProvider.Instance.GetConnector(identifier).GetServerInfo(identifier);
        }

        public static NtdsServerInfo GetBackendServerInfo()
        {
            return GetOnPremiseServerInfo(BackendInfo.Instance.Server);
        }

        public static NtdsServerInfo GetOnPremiseServerInfo(string identifier)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(identifier, "identifier");
            return (NtdsServerInfo)DirectoryConnectorProvider.Instance.GetConnector(DirectoryType.OnPremise)
                .GetServerInfo(identifier);
        }
	}
}
