using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Represents the AD server info fetcher.
    /// </summary>
    internal static class ServerInfoFetcher
    {
        /// <summary>
        /// Fetches the information about the specified AD server.
        /// </summary>
        /// <param name="server">The server name.</param>
        /// <returns>
        /// The AD server information.
        /// </returns>
        public static ServerInfo Fetch(string server)
        {
            // A name containing "*" is treated as no server, and the same null is returned as when
            // the server cannot be reached.
            if (server.Contains("*"))
            {
                return null;
            }

            // A null server makes server.Contains above throw before this point.
            LdapDirectoryIdentifier ldi = new LdapDirectoryIdentifier(server);
            NtdsRootDse rootDse;
            try
            {
                rootDse = NtdsRootDse.GetRootDse(ldi);
            }
            catch (DirectoryComException)
            {
                return null;
            }

            List<DN> namingContexts = new List<DN>();
            foreach (string namingContext in rootDse.NamingContexts)
            {
                try
                {
                    namingContexts.Add(new DN(namingContext));
                }
                catch (InvalidDNException)
                {
                    // Cannot recognize the naming context as distinguished name
                }
            }

            return new ServerInfo(server, namingContexts);
        }
    }
}
