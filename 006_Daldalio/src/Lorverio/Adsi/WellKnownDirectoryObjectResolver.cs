/*
 * Resolves the distinguished names of fixed directory objects for a given server, each starting
 * from RootDSE naming contexts fetched through ServerInfoFactory on every call. One only
 * concatenates a string; the others bind an object, one by a well-known GUID under the default
 * naming context and one at that context's root, and read a single attribute.
 */
using Daldalio.Lorverio.Directory;
using Daldalio.Lorverio.Directory.ServerInfo;
using Daldalio.Lorverio.Directory.ServerOperations;
using Daldalio.Lorverio.Interop.Adsi;

namespace Daldalio.Lorverio.Adsi
{
   internal static class WellKnownDirectoryObjectResolver
   {
      public static string GetCrossRefContainerDN( string server )
      {
         NtdsServerInfo info = ServerInfoFactory.GetServerInfo( server );
         // Pure string building with no bind, so the result is not checked against the directory.
         return "cn=Partitions," + info.RootDse.ConfigurationNamingContext;
      }

      public static string GetInfrastructureContainerDN( string server )
      {
         NtdsServerInfo info = ServerInfoFactory.GetServerInfo( server );
         AdsPath path = new AdsPath( "Lorverio", server, 
            new WellKnownGuid( "2fbac1870ade11d297c400c04fd8d5cd", info.RootDse.DefaultNamingContext ) );
         return (string)((IADs)AdmObjectBinder.BindToObject( path, null, false, new string[] { "distinguishedName" } )).Get( "distinguishedName" );
      }

      public static string GetRidManagerDN( string server )
      {
         NtdsServerInfo info = ServerInfoFactory.GetServerInfo( server );
         AdsPath path = new AdsPath(  server, info.RootDse.DefaultNamingContext );
         return (string)((IADs)AdmObjectBinder.BindToObject( path, null, false, new string[] { "rIDManagerReference" } )).Get( "rIDManagerReference" );
      }
   }
}
