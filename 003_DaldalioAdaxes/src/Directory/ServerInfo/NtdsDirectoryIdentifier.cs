/*
 * Extends LdapDirectoryIdentifier so that the port is carried inside the server string, as in
 * "dc1:636", instead of in a separate number. The constructors build that form: one joins host and
 * port, and the copy constructors append the source's PortNumber unless it is 389 or the source
 * already uses this form. The port tests, the port stripping and CreateNormalizedCopy all look
 * only at the first server string and match its suffix text. Equality, hashing and ToString are
 * delegated to NtdsDirectoryIdentifierComparer, so server lists compare without regard to case or
 * order.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Globalization;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
   public class NtdsDirectoryIdentifier : LdapDirectoryIdentifier
   {
      public NtdsDirectoryIdentifier(string server) : base(server)
      {
      }

      public NtdsDirectoryIdentifier(string server, bool fullyQualifiedDnsHostname, bool connectionless)
          : base(server, fullyQualifiedDnsHostname, connectionless)
      {
      }

      /// <summary>
      /// The port is formatted with the invariant culture, so hostname "dc1" and port 636 always
      /// give "dc1:636".
      /// </summary>
      public NtdsDirectoryIdentifier(string hostname, int portNumber)
          : base(hostname + ":" + portNumber.ToString(CultureInfo.InvariantCulture))
      {
      }

      /// <summary>
      /// Servers is computed first, and any null argument is rejected there with
      /// ArgumentNullException before the other two helpers run.
      /// </summary>
      public NtdsDirectoryIdentifier(LdapDirectoryIdentifier other)
          : base(GetServersSafe(other), GetFqdnSafe(other), GetConnectionlessSafe(other))
      {
      }

      /// <summary>
      /// Only the first server of the source is kept, together with its FQDN and connectionless
      /// flags.
      /// </summary>
      public NtdsDirectoryIdentifier(NtdsDirectoryIdentifier other)
          : base(GetServerSafe(other), GetFqdnSafe(other), GetConnectionlessSafe(other))
      {
      }

      /// <summary>
      /// All the port properties below read only this first entry of Servers.
      /// </summary>
      public string Server => Servers[0];

      public string ServerWithoutPort => GetServerWithoutPort(Server);

      /// <summary>
      /// The test looks for any colon, so "dc1:389" has a port and "dc1" does not.
      /// </summary>
      public bool HasNoPort => Server.IndexOf(':') == -1;

      /// <summary>
      /// This is true only when ":389" is written out; a bare "dc1" gives false even though
      /// HasNoPort is true.
      /// </summary>
      public bool HasStandardPort => Server.EndsWith(":389", StringComparison.Ordinal);

      public bool HasGlobalCatalogPort
      {
         get
         {
            string server = Server;
            return server.EndsWith(":3268", StringComparison.Ordinal)
               || server.EndsWith(":3269", StringComparison.Ordinal);
         }
      }

      public bool HasSecurePort => IsPortSecure(Server);

      public override bool Equals(object obj)
      {
         if (obj == null)
         {
            return false;
         }
         // An exact runtime type match is required, so an instance never equals a plain
         // LdapDirectoryIdentifier here, even when the comparer would call their fields equal.
         if (obj.GetType() != GetType())
         {
            return false;
         }
         var other = obj as NtdsDirectoryIdentifier;
         return NtdsDirectoryIdentifierComparer.Instance.Equals(this, other);
      }

      public override int GetHashCode()
      {
         return NtdsDirectoryIdentifierComparer.Instance.GetHashCode(this);
      }

      public override string ToString()
      {
         // Passing true limits the text to the server list, for example "dc1:636", with no FQDN or
         // CLDAP flags.
         return NtdsDirectoryIdentifierComparer.ToString(this, true);
      }

      /// <summary>
      /// Only a trailing 3268 or 3269 is removed: "dc1:3269" becomes "dc1", while "dc1:636" is kept
      /// as it is. The copy is built from the string alone, so this instance's FQDN and
      /// connectionless flags are not passed on.
      /// </summary>
      public NtdsDirectoryIdentifier CreateNormalizedCopy()
      {
         string server = Server;
         if (server.EndsWith(":3268", StringComparison.Ordinal))
         {
            server = server.Substring(0, server.Length - ":3268".Length);
         }
         else if (server.EndsWith(":3269", StringComparison.Ordinal))
         {
            server = server.Substring(0, server.Length - ":3269".Length);
         }
         return new NtdsDirectoryIdentifier(server);
      }

      public static bool IsPortSecure(string server)
      {
         if (server == null)
         {
            throw new ArgumentNullException("server");
         }
         return server.EndsWith(":636", StringComparison.Ordinal)
            || server.EndsWith(":3269", StringComparison.Ordinal);
      }

      /// <summary>
      /// Everything before the first colon is returned, so "dc1:389" gives "dc1" and a string with
      /// no colon comes back unchanged.
      /// </summary>
      public static string GetServerWithoutPort(string server)
      {
         if (server == null)
         {
            throw new ArgumentNullException("server");
         }
         int colon = server.IndexOf(':');
         if (colon != -1)
         {
            return server.Substring(0, colon);
         }
         return server;
      }

      /// <summary>
      /// Gives null when there is no colon or when the text after it does not parse as an int. For
      /// example, "dc1:636" gives 636, while "dc1" and "dc1:" give null.
      /// </summary>
      public static int? GetPort(string server)
      {
         if (server == null)
         {
            throw new ArgumentNullException("server");
         }
         int colon = server.IndexOf(':');
         if (colon == -1)
         {
            return null;
         }
         string portStr = server.Substring(colon + 1);
         if (!int.TryParse(portStr, out int port))
         {
            return null;
         }
         return port;
      }

      /// <summary>
      /// For source servers {"dc1","dc2"} with PortNumber 636 the result is {"dc1:636","dc2:636"}.
      /// For PortNumber 389, or a source that is already an NtdsDirectoryIdentifier, the source's
      /// own array is returned as it is.
      /// </summary>
      protected static string[] GetServersSafe(LdapDirectoryIdentifier other)
      {
         if (other != null)
         {
            var servers = other.Servers;
            if (other is NtdsDirectoryIdentifier || other.PortNumber == 389)
            {
               return servers;
            }
            var res = new string[servers.Length];
            for (int i = 0; i < servers.Length; i++)
            {
               var server = servers[i];
               res[i] = server + ":" + other.PortNumber.ToString(CultureInfo.InvariantCulture);
            }
            return res;
         }
         throw new ArgumentNullException("other");
      }

      protected static bool GetFqdnSafe(LdapDirectoryIdentifier other)
      {
         if (other != null)
         {
            return other.FullyQualifiedDnsHostName;
         }
         throw new ArgumentNullException("other");
      }

      protected static bool GetConnectionlessSafe(LdapDirectoryIdentifier other)
      {
         if (other != null)
         {
            return other.Connectionless;
         }
         throw new ArgumentNullException("other");
      }

      private static string GetServerSafe(NtdsDirectoryIdentifier other)
      {
         if (other != null)
         {
            return other.Server;
         }
         throw new ArgumentNullException("other");
      }
   }
}
