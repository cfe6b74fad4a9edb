/*
 * Chooses a directory connector by server name for an object or an ADS path. GetForPath tries the
 * path's own server first, then a replica server or domain derived from a DN, and otherwise binds
 * the object and uses the server from its path.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Connectors
{
	internal static class DirectoryConnectorProviderExtensions
	{
		public static IDirectoryConnector GetForObject(this IDirectoryConnectorProvider provider, IAdmObject admObject)
		{
			return provider.GetConnector(admObject.ObjectInfo.Path.Server);
		}

		public static IDirectoryConnector GetForPath(this IDirectoryConnectorProvider provider, AdsPath adsPath)
		{
			if (!string.IsNullOrEmpty(adsPath.Server))
			{
				return provider.GetConnector(adsPath.Server);
			}

			if (adsPath.PathType == AdsPathType.DN)
			{
				DN dn = new DN(adsPath.DN);
				string serverName = AdsiHelper.GetObjectReplicaServerName(dn);
				// When no replica server name is found, the object's domain is used as the server
				// name instead.
				if (string.IsNullOrEmpty(serverName))
				{
					serverName = AdsiHelper.GetObjectDomain(dn);
				}
				return provider.GetConnector(serverName);
			}

			IAdmObject admObject = AdmObjectBinder.BindToObject(adsPath, null, false, null);
			return provider.GetForObject(admObject);
		}
	}
}
