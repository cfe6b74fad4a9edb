using System;
using System.Text;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Represents the Adaxes provider path.
    /// </summary>
    /// <remarks>
    /// The Adaxes provider path starts with the root ("Adaxes:" or "Adaxes_AD:"), followed by
    /// the optional service name, server name and object distinguished name, separated by a
    /// slash character (<c>/</c>).
    /// </remarks>
    internal class ProviderPath
    {
        private readonly ProviderRoot root;
        private readonly string adaxesService;
        private readonly string server;
        private readonly DN objectDN;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderPath"/> class for the path that
        /// starts with the Adaxes root.
        /// </summary>
        /// <param name="adaxesService">The Adaxes service name.</param>
        /// <param name="server">The server name.</param>
        /// <param name="objectDN">The object distinguished name.</param>
        public ProviderPath(string adaxesService, string server, string objectDN)
        {
            // The Adaxes root is always set here; the service, server and DN stay null when their
            // arguments are null or empty, so an empty string and null build equal paths.
            this.root = ProviderRoot.Adaxes;
            if (!string.IsNullOrEmpty(adaxesService))
            {
                this.adaxesService = adaxesService;
            }
            if (!string.IsNullOrEmpty(server))
            {
                this.server = server;
            }
            if (!string.IsNullOrEmpty(objectDN))
            {
                // The DN is parsed here, so a malformed distinguished name fails at construction
                // rather than when the path is printed or compared.
                this.objectDN = new DN(objectDN);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderPath"/> class for the path that
        /// starts with the Adaxes AD root.
        /// </summary>
        /// <param name="server">The server name.</param>
        /// <param name="objectDN">The object distinguished name.</param>
        public ProviderPath(string server, string objectDN)
        {
            // This overload never sets a service name, so AdaxesService is always null for the AD
            // root.
            this.root = ProviderRoot.ActiveDirectory;
            if (!string.IsNullOrEmpty(server))
            {
                this.server = server;
            }
            if (!string.IsNullOrEmpty(objectDN))
            {
                this.objectDN = new DN(objectDN);
            }
        }

        /// <summary>
        /// Determines whether the specified object is equal to this <see cref="ProviderPath"/>
        /// instance.
        /// </summary>
        /// <param name="obj">The object to compare to this instance.</param>
        /// <returns>
        /// <c>true</c> if objects are equal; <c>false</c> otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj == this)
            {
                return true;
            }

            ProviderPath other = obj as ProviderPath;
            if (other == null)
            {
                return false;
            }

            // Service and server names compare case-insensitively, matching how host names are
            // treated; the DN uses its own Equals.
            return Root == other.Root &&
                StringComparer.OrdinalIgnoreCase.Equals(AdaxesService, other.AdaxesService) &&
                StringComparer.OrdinalIgnoreCase.Equals(Server, other.Server) &&
                Equals(ObjectDN, other.ObjectDN);
        }

        /// <summary>
        /// Returns a hash code of the <see cref="ProviderPath"/> instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        /// <remarks>
        /// The hash code of the <see cref="ProviderPath"/> instance is calculated as an XOR of
        /// the hash codes of the components with a seed.
        /// </remarks>
        public override int GetHashCode()
        {
            // Each component hashes with the same comparer Equals uses, so paths that differ only
            // in host name case hash alike. Null components add 0, which keeps the hash stable
            // when parts are absent.
            return 0x21E8B5DB ^ Root.GetHashCode() ^
                (AdaxesService == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(AdaxesService)) ^
                (Server == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Server)) ^
                (ObjectDN == null ? 0 : ObjectDN.GetHashCode());
        }

        /// <summary>
        /// Gets the provider path string representation.
        /// </summary>
        /// <returns>
        /// The provider path string representation.
        /// </returns>
        /// <seealso cref="ToString(PathFormat)"/>
        public override string ToString()
        {
            // The parameterless form always prints the DN in X500 form, whatever format the drive
            // was opened with.
            return ToString(PathFormat.X500);
        }

        /// <summary>
        /// Gets the provider root.
        /// </summary>
        /// <value>
        /// The provider root.
        /// </value>
        public ProviderRoot Root
        {
            get { return this.root; }
        }

        /// <summary>
        /// Gets the name of the Adaxes service.
        /// </summary>
        /// <value>
        /// The name of the Adaxes service.
        /// </value>
        public string AdaxesService
        {
            get { return this.adaxesService; }
        }

        /// <summary>
        /// Gets the name of the server.
        /// </summary>
        /// <value>
        /// The name of the server.
        /// </value>
        public string Server
        {
            get { return this.server; }
        }

        /// <summary>
        /// Gets the object distinguished name.
        /// </summary>
        /// <value>
        /// The object distinguished name.
        /// </value>
        public DN ObjectDN
        {
            get { return this.objectDN; }
        }

        /// <summary>
        /// Gets the provider path string representation using the specified path format.
        /// </summary>
        /// <param name="pathFormat">The path format.</param>
        /// <returns>
        /// The provider path string representation.
        /// </returns>
        public string ToString(PathFormat pathFormat)
        {
            StringBuilder sb = new StringBuilder();
            if (Root == ProviderRoot.Adaxes)
            {
                sb.Append("Adaxes:");
                // The service segment is written only for the Adaxes root. For example, service
                // "svc", server "dc1" and DN "CN=A,DC=x" give "Adaxes:/svc/dc1/CN=A,DC=x".
                if (!string.IsNullOrEmpty(AdaxesService))
                {
                    sb.Append(ProviderPathParser.Separator);
                    sb.Append(AdaxesService);
                }
            }
            else
            {
                // The AD root has no service segment, so the server, if any, follows directly:
                // "Adaxes_AD:/dc1".
                sb.Append("Adaxes_AD:");
            }

            if (!string.IsNullOrEmpty(Server))
            {
                sb.Append(ProviderPathParser.Separator);
                sb.Append(Server);
            }

            if (ObjectDN != null)
            {
                sb.Append(ProviderPathParser.Separator);
                if (pathFormat == PathFormat.Canonical)
                {
                    // In canonical format the DN is rewritten as a canonical name; the root,
                    // service and server segments are the same in both formats.
                    sb.Append(CanonicalProviderPathParser.BuildCanonicalName(ObjectDN));
                }
                else
                {
                    sb.Append(ObjectDN);
                }
            }

            return sb.ToString();
        }
    }
}
