using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Class that compares two LdapDirectoryIdentifier instances.
	/// </summary>
	internal class LdapDirectoryIdentifierComparer :
		IEqualityComparer<LdapDirectoryIdentifier>,
		IEqualityComparer<NtdsDirectoryIdentifier>
	{
		#region Constructors

		protected LdapDirectoryIdentifierComparer() { }

		#endregion

		#region Properties

		/// <summary>
		/// Gets instance of the comparer class.
		/// </summary>
		/// <returns>The LdapDirectoryIdentifierComparer instance.</returns>
		public static LdapDirectoryIdentifierComparer Instance
		{
			get { return instance; }
		}
		#endregion

		#region IEqualityComparer<LdapDirectoryIdentifier> Members

		/// <summary>
		/// Checks whether the specified LdapDirectoryIdentifier objects
		/// have the same properties and the same servers.
		/// </summary>
		/// <param name="x">The first LdapDirectoryIdentifier.</param>
		/// <param name="y">The second LdapDirectoryIdentifier.</param>
		/// <returns>true if the specified objects are equal; otherwise, false.</returns>
		public bool Equals(LdapDirectoryIdentifier x, LdapDirectoryIdentifier y)
		{
			if (Object.ReferenceEquals(x, y))
			{
				return true;
			}
			if (x == null || y == null)
			{
				return false;
			}
			if (x.Connectionless != y.Connectionless ||
				x.FullyQualifiedDnsHostName != y.FullyQualifiedDnsHostName)
			{
				return false;
			}
			if (x.Servers.Length != y.Servers.Length)
			{
				return false;
			}
			if (x.Servers.Length == 0)
			{
				return true;
			}
			// A single server needs no sorting.
			if (x.Servers.Length == 1)
			{
				return String.Equals(x.Servers[0], y.Servers[0], StringComparison.OrdinalIgnoreCase);
			}

			// Copies are sorted so the caller's Servers arrays keep their order; sorted copies
			// allow a pairwise compare, so "a;B" equals "b;A".
			string[] xservers = new string[x.Servers.Length];
			x.Servers.CopyTo(xservers, 0);
			Array.Sort<string>(xservers, StringComparer.OrdinalIgnoreCase);

			string[] yservers = new string[y.Servers.Length];
			y.Servers.CopyTo(yservers, 0);
			Array.Sort<string>(yservers, StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < x.Servers.Length; i++)
			{
				if (!String.Equals(xservers[i], yservers[i], StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the hash code for the specified LdapDirectoryIdentifier instance.
		/// </summary>
		/// <param name="obj">The LdapDirectoryIdentifier instance for which to get the hash code.</param>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public int GetHashCode(LdapDirectoryIdentifier obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			// The fixed constants give each flag state its own contribution to the hash.
			int result = obj.Connectionless ? 2137612542 : 135784605;
			result ^= obj.FullyQualifiedDnsHostName ? -1980447961 : 319203314;
			if (obj.Servers.Length == 0)
			{
				return result;
			}
			if (obj.Servers.Length == 1)
			{
				result ^= obj.Servers[0].ToUpperInvariant().GetHashCode();
			}
			else
			{
				// Sorting has no effect on an XOR result; it only keeps this branch in step with
				// Equals.
				string[] servers = new string[obj.Servers.Length];
				obj.Servers.CopyTo(servers, 0);
				Array.Sort<string>(servers, StringComparer.OrdinalIgnoreCase);
				for (int i = 0; i < obj.Servers.Length; i++)
				{
					result ^= servers[i].ToUpperInvariant().GetHashCode();
				}
			}
			return result;
		}
		#endregion

		#region IEqualityComparer<NtdsDirectoryIdentifier> Members

		/// <summary>
		/// Checks whether the specified NtdsDirectoryIdentifier objects
		/// have the same properties and the same servers.
		/// </summary>
		/// <param name="x">The first NtdsDirectoryIdentifier.</param>
		/// <param name="y">The second NtdsDirectoryIdentifier.</param>
		/// <returns>true if the specified objects are equal; otherwise, false.</returns>
		public bool Equals(NtdsDirectoryIdentifier x, NtdsDirectoryIdentifier y)
		{
			return this.Equals(
				(LdapDirectoryIdentifier)x,
				(LdapDirectoryIdentifier)y);
		}

		/// <summary>
		/// Returns the hash code for the specified NtdsDirectoryIdentifier instance.
		/// </summary>
		/// <param name="obj">The NtdsDirectoryIdentifier instance for which to get the hash code.</param>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public int GetHashCode(NtdsDirectoryIdentifier obj)
		{
			return this.GetHashCode((LdapDirectoryIdentifier)obj);
		}

		#endregion

		#region Public static methods

		/// <summary>
		/// Returns string representation of the specified LdapDirectoryIdentifier instance.
		/// </summary>
		/// <param name="obj">The LdapDirectoryIdentifier instance to get the string representation.</param>
		/// <param name="hostsOnly">Whether the result must contain the host names only.</param>
		/// <returns>The string representation of the specified LdapDirectoryIdentifier.</returns>
		public static string ToString(LdapDirectoryIdentifier obj, bool hostsOnly)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			return String.Concat(
				obj.Servers != null && obj.Servers.Length != 0 ? String.Join(";", obj.Servers) : "<auto>",
				hostsOnly ? null : ";FQDN=", hostsOnly ? null : obj.FullyQualifiedDnsHostName.ToString(),
				hostsOnly ? null : ";CLDAP=", hostsOnly ? null : obj.Connectionless.ToString());
		}
		#endregion

		private static LdapDirectoryIdentifierComparer instance =
			new LdapDirectoryIdentifierComparer();
	}
}
