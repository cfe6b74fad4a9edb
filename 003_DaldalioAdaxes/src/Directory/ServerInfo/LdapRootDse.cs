/*
 * Reads the root DSE, the entry with an empty DN, from an LDAP server and exposes a fixed set of
 * its attributes. GetRootDse opens a connection, FetchRootDseEntry sends a base-scope search, and
 * the constructor hands the entry to Initialize. Initialize copies each attribute into a field
 * through GetObject, which converts values to the requested type and throws when a required
 * attribute is missing. The collection properties wrap their arrays read-only and show an absent
 * attribute as an empty collection.
 */
using System;
using System.Diagnostics;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Utils;
using Strings = Daldalio.Adaxes.Adsi.Resources.ServerInfoStrings;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Root DSE description.
	/// </summary>
	public class LdapRootDse
	{
		/// <summary>
		/// A field stays null when the server omits its attribute, and the matching property then
		/// returns an empty collection.
		/// </summary>
		private string[] altServers;
		private string   subschemaSubentry;
		private string[] namingContexts;
		private string[] supportedControls;
		private string[] supportedExtensions;
		private string[] supportedFeatures;
		private string[] supportedSaslMechanisms;
		private int[]    supportedLdapVersions;

		#region Constructors

		protected LdapRootDse(SearchResultEntry entry)
		{
			Initialize(entry);
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets a collection of LDAP URLs for alternative servers.
		/// </summary>
		public ReadOnlyCollection<string> AlternativeServers
		{
			get { return new ReadOnlyCollection<string>(this.altServers ?? Array.Empty<string>()); }
		}

		/// <summary>
		/// Gets DN of the subschema (sub)entry for the server.
		/// </summary>
		public string SubschemaSubentry
		{
			get { return this.subschemaSubentry; }
		}

		/// <summary>
		/// Gets naming contexts recognized by the LDAP server.
		/// </summary>
		public ReadOnlyCollection<string> NamingContexts
		{
			get { return new ReadOnlyCollection<string>(this.namingContexts ?? Array.Empty<string>()); }
		}

		/// <summary>
		/// Gets object identifiers of the controls supported by the server.
		/// </summary>
		public ReadOnlyCollection<string> SupportedControls
		{
			get { return new ReadOnlyCollection<string>(this.supportedControls ?? Array.Empty<string>()); }
		}

		/// <summary>
		/// Gets object identifiers of the extensions supported by the server.
		/// </summary>
		public ReadOnlyCollection<string> SupportedExtensions
		{
			get { return new ReadOnlyCollection<string>(this.supportedExtensions ?? Array.Empty<string>()); }
		}

		/// <summary>
		/// Gets object identifiers of the features supported by the server.
		/// </summary>
		public ReadOnlyCollection<string> SupportedFeatures
		{
			get { return new ReadOnlyCollection<string>(this.supportedFeatures ?? Array.Empty<string>()); }
		}

		/// <summary>
		/// Gets short description of supported SASL mechanisms.
		/// </summary>
		public ReadOnlyCollection<string> SupportedSaslMechanisms
		{
			get { return new ReadOnlyCollection<string>(this.supportedSaslMechanisms ?? Array.Empty<string>()); }
		}

		/// <summary>
		/// Gets the versions of the LDAP protocol the server supports.
		/// </summary>
		public ReadOnlyCollection<int> SupportedLdapVersions
		{
			get { return new ReadOnlyCollection<int>(this.supportedLdapVersions ?? Array.Empty<int>()); }
		}

		#endregion

		#region Public static methods

		#region GetRootDse

		/// <summary>
		/// Validates the specified LDAP directory and returns a new LdapRootDse instance.
		/// </summary>
		/// <param name="directoryId">The LdapDirectoryIdentifier object identifying the LDAP directory.</param>
		public static LdapRootDse GetRootDse(LdapDirectoryIdentifier directoryId)
		{
			// The connection is disposed on leaving the block. By then the constructor has already
			// copied every value out of the entry into plain strings and arrays.
			using (LdapConnection locConn = new LdapConnectionBuilder(directoryId).
				AutoBind(false).
				Build())
			{
				return new LdapRootDse(LdapRootDse.FetchRootDseEntry(locConn));
			}
		}
		#endregion
		#endregion

		#region Protected static methods

		protected static SearchResultEntry FetchRootDseEntry(DirectoryConnection connection)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			SearchRequest request = new SearchRequest();
			// An empty base DN with base scope and a match-all filter is the standard LDAP request
			// for the root DSE, so one entry is expected back.
			request.DistinguishedName = "";
			request.Filter = "(objectClass=*)";
			request.Scope = SearchScope.Base;

			SearchResponse response = (SearchResponse)connection.SendRequest(request);
			// The assert is compiled only into debug builds. In a release build an empty response
			// makes the indexer below throw instead.
			Debug.Assert(response.Entries.Count != 0);
			return response.Entries[0];
		}
		#endregion

		private void Initialize(SearchResultEntry entry)
		{
			object tmp;

			tmp = LdapRootDse.GetObject(entry, "altServer", false, typeof(string[]));
			this.altServers = (string[])tmp;

			// subschemaSubentry and namingContexts are the only required attributes. A server
			// lacking either makes construction fail with an ArgumentException.
			tmp = LdapRootDse.GetObject(entry, "subschemaSubentry", true, typeof(string));
			this.subschemaSubentry = (string)tmp;

			tmp = LdapRootDse.GetObject(entry, "namingContexts", true, typeof(string[]));
			this.namingContexts = (string[])tmp;

			tmp = LdapRootDse.GetObject(entry, "supportedControl", false, typeof(string[]));
			this.supportedControls = (string[])tmp;

			tmp = LdapRootDse.GetObject(entry, "supportedExtension", false, typeof(string[]));
			this.supportedExtensions = (string[])tmp;

			tmp = LdapRootDse.GetObject(entry, "supportedFeatures", false, typeof(string[]));
			this.supportedFeatures = (string[])tmp;

			tmp = LdapRootDse.GetObject(entry, "supportedSaslMechanisms", false, typeof(string[]));
			this.supportedSaslMechanisms = (string[])tmp;

			// Versions are parsed as integers, so values "2" and "3" become {2, 3}. A non-numeric
			// value throws FormatException.
			tmp = LdapRootDse.GetObject(entry, "supportedLDAPVersion", false, typeof(int[]));
			this.supportedLdapVersions = (int[])tmp;
		}

		protected static object GetObject(SearchResultEntry entry, string attributeName, bool isRequired, Type type)
		{
			if (entry == null)
			{
				throw new ArgumentNullException("entry");
			}
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			// An absent attribute comes back as null here. That becomes an error or a null result
			// depending on isRequired.
			DirectoryAttribute attr = entry.Attributes[attributeName];
			if (attr == null)
			{
				if (isRequired)
				{
					throw new ArgumentException(String.Format(
						CultureInfo.InvariantCulture,
						Strings.ErrorExpectedLdapAttributeNotFoundTemplate, attributeName));
				}
				return null;
			}
			if (type == typeof(string))
			{
				// Scalar types read only the first value; any further values are ignored.
				return attr[0].ToString();
			}
			if (type == typeof(string[]))
			{
				string[] result = new string[attr.Count];
				for( int i = 0; i < attr.Count; i++)
				{
					result[i] = attr[i].ToString();
				}
				return result;
			}
			if (type == typeof(int))
			{
				// Numbers are parsed with the invariant culture, so the current locale does not
				// affect the result. A value that is not numeric or does not fit throws.
				return Int32.Parse(attr[0].ToString(), CultureInfo.InvariantCulture);
			}
			if (type == typeof(int[]))
			{
				int[] result = new int[attr.Count];
				for( int i = 0; i < attr.Count; i++)
				{
					result[i] = Int32.Parse(attr[i].ToString(), CultureInfo.InvariantCulture);
				}
				return result;
			}

			if (type == typeof(long))
			{
				return Int64.Parse(attr[0].ToString(), CultureInfo.InvariantCulture);
			}

			if (type == typeof(bool))
			{
				// Boolean.Parse ignores case, so "TRUE" and "true" both give true.
				return Boolean.Parse(attr[0].ToString());
			}
			// Any type other than string, int, long, bool, string[] or int[] is rejected here.
			throw new ArgumentException(String.Format(
					CultureInfo.InvariantCulture,
					Strings.ErrorUnexpectedTypeTemplate,
					type));
		}
	}
}
