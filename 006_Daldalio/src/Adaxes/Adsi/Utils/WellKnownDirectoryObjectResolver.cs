/*
 * Resolves the distinguished names of well-known directory objects for a given server, each
 * starting from that server's on-premises RootDSE naming contexts.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.Utils
{
	internal static class WellKnownDirectoryObjectResolver
	{
		/// <summary>
		/// Builds the DN as text only, with no bind, from the Partitions container under the
		/// configuration naming context.
		/// </summary>
		public static string GetCrossRefContainerDN(string server)
		{
			var info = Directory.ServerInfoFactory.GetOnPremiseServerInfo(server);
			return "cn" + "=Partitions," +
				info.RootDse.ConfigurationNamingContext;
		}

		public static string GetInfrastructureContainerDN(string server)
		{
			var info = Directory.ServerInfoFactory.GetOnPremiseServerInfo(server);
			// Binds through a well-known GUID path under the default naming context, so the
			// directory locates the object by GUID rather than by name, then reads its real
			// distinguishedName.
			var path = new AdsPath("Adaxes", server,
				new WellKnownGuid("2fbac1870ade11d297c400c04fd8d5cd",
					info.RootDse.DefaultNamingContext));
			var obj = (IADs)AdmObjectBinder.BindToObject(path, (ClientContext)null, false,
				new[] { "distinguishedName" });
			return (string)obj.Get("distinguishedName");
		}

		public static string GetRidManagerDN(string server)
		{
			var info = Directory.ServerInfoFactory.GetOnPremiseServerInfo(server);
			// Binds to the domain root object and returns its rIDManagerReference attribute, which
			// holds the DN.
			var path = new AdsPath(server, info.RootDse.DefaultNamingContext);
			var obj = (IADs)AdmObjectBinder.BindToObject(path, (ClientContext)null, false,
				new[] { "rIDManagerReference" });
			return (string)obj.Get("rIDManagerReference");
		}
	}
}
