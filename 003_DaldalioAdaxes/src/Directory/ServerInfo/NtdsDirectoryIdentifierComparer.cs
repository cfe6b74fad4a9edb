/*
 * Compares LDAP directory identifiers by their connectionless flag, their FQDN flag and their
 * server list. Server names are matched ordinal ignoring case, and the order of the list does not
 * matter. Equals sorts copies of both lists before it compares them pairwise. GetHashCode XORs the
 * case-folded server hashes onto constants chosen by the two flags, and since XOR does not depend
 * on order, identifiers that are equal also hash equal. The NtdsDirectoryIdentifier overloads cast
 * to the base type and delegate, and NtdsDirectoryIdentifier itself uses the shared Instance for
 * its own Equals, GetHashCode and ToString.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
   internal class NtdsDirectoryIdentifierComparer :
      IEqualityComparer<LdapDirectoryIdentifier>, IEqualityComparer<NtdsDirectoryIdentifier>
   {
      /// <summary>
      /// The protected constructor keeps callers on the shared Instance; the comparer holds no
      /// state, so one object serves every caller.
      /// </summary>
      protected NtdsDirectoryIdentifierComparer()
      {
      }

      public static NtdsDirectoryIdentifierComparer Instance => instance;

      public bool Equals(LdapDirectoryIdentifier x, LdapDirectoryIdentifier y)
      {
         if (object.ReferenceEquals(x, y))
         {
            return true;
         }
         if (x == null || y == null)
         {
            return false;
         }
         if (x.Connectionless != y.Connectionless
            || x.FullyQualifiedDnsHostName != y.FullyQualifiedDnsHostName)
         {
            return false;
         }
         if (x.Servers.Length != y.Servers.Length)
         {
            return false;
         }
         // Lists of zero or one server are settled without allocating; longer lists fall through
         // to the sorted comparison below.
         switch (x.Servers.Length)
         {
            case 0:
               return true;
            case 1:
               return string.Equals(x.Servers[0], y.Servers[0], StringComparison.OrdinalIgnoreCase);
         }
         // Copies are sorted so that the identifiers' own Servers arrays keep their order. For
         // example, {"DC2","dc1"} and {"dc1","dc2"} both sort to dc1, dc2 and compare equal.
         var value1 = new string[x.Servers.Length];
         x.Servers.CopyTo(value1, 0);
         Array.Sort(value1, StringComparer.OrdinalIgnoreCase);

         var value2 = new string[y.Servers.Length];
         y.Servers.CopyTo(value2, 0);
         Array.Sort(value2, StringComparer.OrdinalIgnoreCase);

         for (int i = 0; i < x.Servers.Length; i++)
         {
            if (!string.Equals(value1[i], value2[i], StringComparison.OrdinalIgnoreCase))
            {
               return false;
            }
         }
         return true;
      }

      public int GetHashCode(LdapDirectoryIdentifier obj)
      {
         if (obj == null)
         {
            throw new ArgumentNullException("obj");
         }
         // Each flag picks one of two fixed constants, so identifiers that differ only in a flag
         // usually get different hashes.
         int hashCode = obj.Connectionless ? 2137612542 : 135784605;
         hashCode ^= obj.FullyQualifiedDnsHostName ? -1980447961 : 319203314;
         if (obj.Servers.Length == 0)
         {
            return hashCode;
         }
         if (obj.Servers.Length == 1)
         {
            // Upper-casing with the invariant culture before hashing makes "dc1" and "DC1" hash
            // alike, matching the case-insensitive Equals.
            hashCode ^= obj.Servers[0].ToUpperInvariant().GetHashCode();
         }
         else
         {
            var value = new string[obj.Servers.Length];
            obj.Servers.CopyTo(value, 0);
            Array.Sort(value, StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < obj.Servers.Length; i++)
            {
               // XOR makes the result independent of order. Two identical entries cancel each
               // other out, which still gives both sides the same hash whenever Equals holds.
               hashCode ^= value[i].ToUpperInvariant().GetHashCode();
            }
         }
         return hashCode;
      }

      public bool Equals(NtdsDirectoryIdentifier x, NtdsDirectoryIdentifier y)
      {
         return Equals((LdapDirectoryIdentifier)x, (LdapDirectoryIdentifier)y);
      }

      public int GetHashCode(NtdsDirectoryIdentifier obj)
      {
         return GetHashCode((LdapDirectoryIdentifier)obj);
      }

      /// <summary>
      /// With hostsOnly false, servers {"dc1","dc2"} produce "dc1;dc2;FQDN=False;CLDAP=False". An
      /// empty or null list shows as "&lt;auto&gt;".
      /// </summary>
      public static string ToString(LdapDirectoryIdentifier obj, bool hostsOnly)
      {
         if (obj == null)
         {
            throw new ArgumentNullException("obj");
         }
         // Unset slots stay null, and string.Concat treats them as empty, so hostsOnly output is
         // just the server text.
         var parts = new string[5];
         var servers = obj.Servers;
         parts[0] = servers != null && servers.Length > 0 ? string.Join(";", servers) : "<auto>";
         if (!hostsOnly)
         {
            parts[1] = ";FQDN=";
            parts[2] = obj.FullyQualifiedDnsHostName.ToString();
            parts[3] = ";CLDAP=";
            parts[4] = obj.Connectionless.ToString();
         }
         return string.Concat(parts);
      }

      private static readonly NtdsDirectoryIdentifierComparer instance = new NtdsDirectoryIdentifierComparer();
   }
}
