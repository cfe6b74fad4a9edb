using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Ldap
{
	/// <summary>
	/// Represents basic information about server that supports Directory Services.
	/// </summary>
	internal class NtdsBasicInfo
    {
        /// <summary>
        /// Initializes a new instance of the NtdsBasicInfo class.
        /// </summary>
        /// <param name="directory">DNS host name, fully-qualified DNS domain name,
        /// or host name and port (for example, if port number is not the default one).
        /// </param>
        public NtdsBasicInfo(string directory)
        {
            Initialize(directory);
        }


        /// <summary>
        /// Initializes a new instance of the NtdsBasicInfo class.
        /// </summary>
        /// <param name="directoryId">Directory identifier to connect to.</param>
        public NtdsBasicInfo(LdapDirectoryIdentifier directoryId)
        {
            Initialize(directoryId);
        }


        /// <summary>
        /// Initializes a new instance of the NtdsBasicInfo class.
        /// </summary>
        /// <param name="connection">Connection to Directory Services server</param>
        public NtdsBasicInfo(LdapConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            LdapDirectoryIdentifier directoryId = connection.Directory as LdapDirectoryIdentifier;
            if (directoryId == null)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture,
                    Strings.ErrorConnectionWithUnxpectedDirectoryIdTypeTemplate,
                    connection.Directory.GetType(), typeof(LdapDirectoryIdentifier)));
            }

            // Only the first server of the identifier is kept as Directory, so an identifier
            // listing several servers is reported under its first name only. An empty Servers
            // array throws here, before any request is sent.
            this.directory = directoryId.Servers[0];

            // The caller's connection is used as given and is not disposed here, unlike the string
            // and identifier overloads, which build and dispose their own connection.
            Initialize(connection);
        }


        /// <summary>
        /// Directory to connect to. Dns host name, fully-qualified DNS domain name,
        /// or host name and port.
        /// </summary>
        public string Directory { get { return directory; } }


        /// <summary>
        /// Gets a value indicating whether the server is an Active Directory server.
        /// </summary>
        public bool IsActiveDirectory
        {
            get { return this.isActiveDirectory; }
        }


        /// <summary>
        /// Gets a value indicating whether the server is an ADAM server.
        /// </summary>
        public bool IsAdam
        {
            // Initialization throws unless the server is one of the two kinds, so any instance
            // that is not Active Directory is ADAM.
            get { return !this.isActiveDirectory; }
        }


        /// <summary>
        /// Always has a valid value for both Active Directory and ADAM servers.
        /// </summary>
        public string DnsHostName
        {
            get { return this.dnsHostName; }
        }


        /// <summary>
        /// Always has a valid value for both Active Directory and ADAM servers.
        /// </summary>
        public string ServerName
        {
            get { return this.serverName; }
        }


        /// <summary>
        /// Domain name for which the server is a canonical master.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Thrown for non-Active Directory server.
        /// </exception>
        public string DomainName
        {
            get
            {
                // domainName is only filled for Active Directory, so reading it on ADAM would
                // silently return null. The guard turns that into an error instead.
                if (!IsActiveDirectory)
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                        ServerInfoStrings.ErrorServerIsNotActiveDirectoryTemplate,
                        this.Directory));
                }
                return this.domainName;
            }
        }


        /// <summary>
        /// The LDAP port number for the server.
        /// Our NTDS beyond domain and partition definitions does not store
        /// is own LDAP port number, that is why this port value stands for
        /// LDAP port value.
        /// NTDS stores only Global Catalog LDAP port value, it is the port
        /// on which Global Catalog Service is running.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Thrown if server is not ADAM.
        /// </exception>
        public int PortNumber
        {
            get
            {
                // Ports are only read from the root entry for ADAM, so on Active Directory they
                // would stay 0.
                if (!IsAdam)
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                        ServerInfoStrings.ErrorServerIsNotAdamTemplate, this.Directory));
                }
                return portNumber;
            }
        }


        /// <summary>
        /// The LDAP port number for the server connection over SSL.
        /// Our NTDS beyond domain and partition definitions does not store
        /// is own LDAP port number over SSL, that is why this port number stands
        /// for LDAP port number over SSL.
        /// NTDS stores only Global Catalog LDAP port number over SSL value, it is the port
        /// on which Global Catalog Service is running over SSL.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Thrown if server is not ADAM.
        /// </exception>
        public int SslPortNumber
        {
            get
            {
                if (!IsAdam)
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                        ServerInfoStrings.ErrorServerIsNotAdamTemplate,
                        this.Directory));
                }
                return sslPortNumber;
            }
        }


        /// <summary>
        /// Represents the distinguished name of the default naming context.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Thrown if server is not Active Directory.
        /// </exception>
        public string DefaultNamingContext
        {
            get
            {
                // Same reasoning as DomainName: the naming context is only read for Active
                // Directory servers.
                if (!IsActiveDirectory)
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                        ServerInfoStrings.ErrorServerIsNotActiveDirectoryTemplate,
                        this.Directory));
                }
                return defaultNamingContext;
            }
        }


        /// <summary>
        /// Gets a collection of directory identifiers this instance holds information about.
        /// </summary>
        /// <remarks>
        /// One LDAP server can have several directory identifiers in next formats:
        /// server_fqdn, server_fqdn:port etc.
        /// Method always returns:
        /// - Input directory;
        /// For AD servers, the method besides it returns:
        /// - server_fqdn;
        /// - server_fqdn:389;
        /// - server_fqdn:636;
        /// - server_fqdn:3268 and server_fqdn:3269, if the input directory uses a Global Catalog port.
        /// For ADAM: 
        /// - server_fqdn:port;
        /// - server_fqdn:sslport.
        /// </remarks>
        internal ICollection<string> GetDirectoryIds()
        {
            // The dictionary is used as a case-insensitive set, so forms that differ only in case,
            // or repeat the input directory, appear once. Values are unused.
            Dictionary<string, string> ids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            string id = this.Directory;                  // 0010438: Always add input directory.
            ids[id] = null;

            // The fixed ports 389 and 636 are the standard LDAP and LDAP over SSL ports. Active
            // Directory does not publish its own port numbers in the root entry.
            if (this.IsActiveDirectory)
            {
                ids[this.DnsHostName] = null;
                id = this.DnsHostName + ":" + 389;
				ids[id] = null;
                id = this.DnsHostName + ":" + 636;
				ids[id] = null;

				// 0007764: [T59]: Support multiple AD GCs.
				if( Directory.EndsWith( ":3268", StringComparison.OrdinalIgnoreCase ) ||
					Directory.EndsWith( ":3269", StringComparison.OrdinalIgnoreCase ) )
				{
					// Both Global Catalog forms are added whenever either one was given. For
					// example, input "dc1:3269" also yields "dc1.example.com:3268" when that is
					// the DnsHostName.
					id = this.DnsHostName + ":" + 3268;
					ids[id] = null;
					id = this.DnsHostName + ":" + 3269;
					ids[id] = null;
				}
            }
            else
            {
                // These properties cannot throw here, because this branch only runs for ADAM.
                id = DnsHostName + ":" + PortNumber;
                ids[id] = null;
                id = DnsHostName + ":" + SslPortNumber;
                ids[id] = null;
            }

            // The collection is the live key view of a local dictionary. Order follows insertion
            // and is not part of any contract.
            return ids.Keys;
        }


        /// <summary>
        /// Throws an exception if this instance does not represent an Active Directory server.
        /// </summary>
        /// <exception cref="NotSupportedException">Thrown if server is not Active Directoty</exception>
        public void ThrowIfNotActiveDirectory()
        {
            // This throws NotSupportedException, while the property guards throw
            // InvalidOperationException for the same condition.
            if (!IsActiveDirectory)
            {
                throw new NotSupportedException(
                    string.Format(CultureInfo.InvariantCulture,
                    ServerInfoStrings.ErrorServerIsNotActiveDirectoryTemplate,
                    this.Directory));
            }
        }


		/// <summary>
		/// Information is taken from RootDSE.
		/// </summary>
		private void Initialize(string directoryName)
		{
			if (directoryName == null)
			{
				throw new ArgumentNullException("directoryName");
			}

			// Directory is assigned before connecting so that error messages built during
			// initialization can name it.
			this.directory = directoryName;

			// AutoBind is turned off so the root entry can be read without binding.
			using (LdapConnection LDAP = new LdapConnectionBuilder(directory)
				.AutoBind(false).Build())
			{
				Initialize(LDAP);
			}
		}


        private void Initialize(LdapDirectoryIdentifier directoryId)
        {
            if (directoryId == null)
            {
                throw new ArgumentNullException("directoryId");
            }
            this.directory = directoryId.Servers[0];

			using (LdapConnection LDAP = new LdapConnectionBuilder(directoryId)
				.AutoBind(false).Build())
            {
                Initialize(LDAP);
            }
        }

        
        private void Initialize(LdapConnection connection)
        {
            SearchRequest request = new SearchRequest();
            // An empty DN with base scope addresses the root entry, which is readable before
            // authentication.
            request.DistinguishedName = "";
            request.Filter = "(objectClass=*)";
            request.Scope = SearchScope.Base;
            request.Attributes.Add("supportedCapabilities");
            request.Attributes.Add("dnsHostName");
            request.Attributes.Add("serverName");
            request.Attributes.Add("defaultNamingContext");
            request.Attributes.Add("msDS-PortLDAP");
            request.Attributes.Add("msDS-PortSSL");

            SearchResponse response;
            try
            {
                // Directory errors are rethrown through the builder, which receives both the
                // original exception and the connection.
                response = (SearchResponse)connection.SendRequest(request);
            }
            catch (DirectoryException e)
            {
                throw new DirectoryErrorExceptionBuilder(e, connection).CreateException();
            }

            //
            // After retrieving the specified properties for the entity, you can 
            // retrieve them from the SearchResultEntry.Attributes property. To 
            // retrieve a particular attribute, simply call the attribute name 
            // using the indexer.
            //
            SearchResultEntry entry = response.Entries[0];

            string[] capabilities = LdapSearchHelper.GetTextValues(entry, "supportedCapabilities", true);
            // A server advertising the first capability is treated as Active Directory. Without
            // it, the second capability must be present, or the server is rejected as neither
            // kind. isActiveDirectory stays false for that ADAM case.
            if (Contains(capabilities, "1.2.840.113556.1.4.800"))
            {
                this.isActiveDirectory = true;
            }
            else if (!Contains(capabilities, "1.2.840.113556.1.4.1851"))
            {
                throw new InvalidServerException(string.Format(CultureInfo.InvariantCulture,
                    ServerInfoStrings.ErrorServerIsNeitherAdNorAdamTemplate,
                    this.Directory));
            }

            // Both values are read for either server kind. The true argument is passed for every
            // attribute read here.
            this.dnsHostName = LdapSearchHelper.GetTextValue(entry, "dnsHostName", true);
            this.serverName = LdapSearchHelper.GetTextValue(entry, "serverName", true);

            if (isActiveDirectory)
            {
                this.defaultNamingContext = LdapSearchHelper.GetTextValue(entry, "defaultNamingContext", true);
                // Each naming context component becomes one label of the domain name, e.g.
                // "DC=corp,DC=example,DC=com" gives "corp.example.com".
                string[] exploded = DN.Explode(defaultNamingContext, true);
                this.domainName = string.Join(".", exploded);
            }
            else
            {
                string text = LdapSearchHelper.GetTextValue(entry, "msDS-PortLDAP", true);
                // The invariant culture keeps parsing independent of locale. Non-numeric text
                // throws FormatException.
                portNumber = int.Parse(text, CultureInfo.InvariantCulture);

                text = LdapSearchHelper.GetTextValue(entry, "msDS-PortSSL", true);
                sslPortNumber = int.Parse(text, CultureInfo.InvariantCulture);
            }
        }


        private static bool Contains(string[] array, string pattern)
        {
            // Matching is ordinal and case-insensitive. A null array would throw here.
            foreach (string item in array)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(item, pattern))
                {
                    return true;
                }
            }

            return false;
        }


		#region Fields -------------------------------------------------------------

		private string directory;

        /// <summary>
        /// Defaults to false, which means ADAM until initialization proves Active Directory.
        /// </summary>
        private bool isActiveDirectory;
        private string dnsHostName;
        private string serverName;
        private string domainName;
        private string defaultNamingContext;
        private int portNumber;
        private int sslPortNumber;

        #endregion
    }
}
