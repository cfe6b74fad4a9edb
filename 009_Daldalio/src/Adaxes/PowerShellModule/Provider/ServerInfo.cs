using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Represents the AD server information.
    /// </summary>
    internal sealed class ServerInfo
    {
        /// <summary>
        /// The server name is stored as given; it is not checked or normalized.
        /// </summary>
        private readonly string server;
        private readonly ReadOnlyCollection<DN> namingContexts;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerInfo"/> class using the specified
        /// server and naming contexts.
        /// </summary>
        /// <param name="server">The server name.</param>
        /// <param name="namingContexts">The collection of naming contexts.</param>
        public ServerInfo(string server, IList<DN> namingContexts)
        {
            this.server = server;
            // The wrapper does not copy the list, so the caller must not change it afterwards. A
            // null list throws here.
            this.namingContexts = new ReadOnlyCollection<DN>(namingContexts);
        }

        /// <summary>
        /// Gets the server name.
        /// </summary>
        /// <value>
        /// The server name.
        /// </value>
        public string Server
        {
            get { return this.server; }
        }

        /// <summary>
        /// Gets the collection of naming contexts.
        /// </summary>
        /// <value>
        /// The naming contexts.
        /// </value>
        public ReadOnlyCollection<DN> NamingContexts
        {
            get { return this.namingContexts; }
        }
    }
}
