/*
 * Supplies the LDAP referral callbacks that let referral chasing reuse pooled connections. When a
 * referral names a new server, QueryForConnection normalizes the identifier and skips Azure AD
 * managed domains. Otherwise it takes a connection from LdapConnectionPool and records the pool
 * wrapper against its underlying LdapConnection in a static dictionary. DereferenceConnection
 * later finds that wrapper, removes it and disposes it. The shared syncRoot lock guards both the
 * one-time creation of the callback object and every access to that dictionary, since callbacks
 * for several connections can run at once.
 */
namespace Daldalio.Adaxes.Directory.Ldap
{
    using System;
    using System.Collections.Generic;
    using System.DirectoryServices.Protocols;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using Adaxes.Ldap;
    using Configuration;
    using Connectors.OnPremise;
    using Utils;

    internal static class AdmReferralCallback
    {
        /// <summary>
        /// Guards the lazy creation of callback and every read or write of queriedConnections.
        /// </summary>
        private static readonly object syncRoot = new object();
        /// <summary>
        /// Maps each underlying connection handed to the LDAP library back to the pool wrapper that
        /// owns it, so that wrapper can be disposed when the library dereferences the connection.
        /// </summary>
        private static readonly IDictionary<LdapConnection, ILdapConnection> queriedConnections =
            new Dictionary<LdapConnection, ILdapConnection>();

        private static ReferralCallback callback;


        public static ReferralCallback Callback
        {
            get
            {
                // The double check lets every call after the first return without taking the lock.
                if (callback == null)
                {
                    lock (syncRoot)
                    {
                        if (callback == null)
                        {
                            var referralCallback = new ReferralCallback
                            {
                                QueryForConnection = QueryForConnection,
                                DereferenceConnection = DereferenceConnection,
                                NotifyNewConnection = NotifyNewConnection,
                            };

                            // The barrier keeps the three delegate assignments from becoming
                            // visible after the field itself, so a thread reading callback without
                            // the lock never sees a half-initialized object.
                            Thread.MemoryBarrier();
                            callback = referralCallback;
                        }
                    }
                }

                return callback;
            }
        }


        /// <summary>
        /// Converts a single-server identifier whose server name contains non-ASCII characters
        /// into an identifier with an ASCII-only server name.
        /// </summary>
        /// <param name="id">Directory locator.</param>
        /// <returns>a new <see cref="LdapDirectoryIdentifier"/> with ASCII-only fixed server name or the original parameter.</returns>
        public static LdapDirectoryIdentifier FixReferralServerIdentifier(LdapDirectoryIdentifier id)
        {
            if (id == null)
            {
                return null;
            }

            var servers = id.Servers;
            // Identifiers with a null server array, no servers or several servers pass through
            // unchanged; only a single server name is rewritten.
            if (servers is not { Length: 1 })
            {
                return id;
            }

            var server = servers[0];
            var hasNonAsciiCharacters = false;

            foreach (var c in server)
            {
                if (!char.IsAscii(c))
                {
                    hasNonAsciiCharacters = true;
                    break;
                }
            }

            // A purely ASCII name returns the very same identifier instance, not a copy.
            if (!hasNonAsciiCharacters)
            {
                return id;
            }

            // parse port number (optional) to keep in final result if exists
            var colonIndex = server.LastIndexOf(':');
            int? portNumber = default;
            // Example: "dc1.example:3268" gives port 3268 and server "dc1.example". If the text
            // after the last colon is not an integer, the colon stays in the server name and the
            // one-argument constructor is used.
            if (colonIndex >= 0 && int.TryParse(server.AsSpan(colonIndex + 1), System.Globalization.CultureInfo.InvariantCulture, out var port))
            {
                server = server[..colonIndex];
                portNumber = port;
            }

            // do conversions: first to chop any non-ASCII UTF16 chars, second to skip the rest of UTF8 chars
            var bytes = Encoding.Unicode.GetBytes(server);
            server = Encoding.ASCII.GetString(bytes);

            var nullTerminatorIndex = server.IndexOf('\0');
            if (nullTerminatorIndex >= 0)
            {
                server = server[..nullTerminatorIndex];
            }

            return portNumber.HasValue
                ? new LdapDirectoryIdentifier(server, portNumber.Value)
                : new LdapDirectoryIdentifier(server);
        }

        /// <summary>
        /// Called by the LDAP library when a referral must be followed; every early exit returns
        /// null instead of a connection. The primary connection's Directory must be a
        /// PoolNtdsDirectoryIdentifier, or the cast throws InvalidCastException; its AuthOptions
        /// are reused for the referred server.
        /// </summary>
        private static LdapConnection QueryForConnection(LdapConnection primaryConnection,
            LdapConnection referralFromConnection, string newDistinguishedName, LdapDirectoryIdentifier identifier,
            NetworkCredential credential, long currentUserToken)
        {
            var pooledConnection = (PoolNtdsDirectoryIdentifier) primaryConnection.Directory;
            identifier = FixReferralServerIdentifier(identifier);

            var id = new ServerInfo.NtdsDirectoryIdentifier(identifier);
            // Referrals into a managed domain of Azure AD type get no connection. IsInitialized is
            // tested first, so TryGetManagedDomain is only called once that service is
            // initialized.
            if (ManagedDomainServices.IsInitialized &&
                ManagedDomainServices.TryGetManagedDomain(id.ServerWithoutPort, out var managedDomain))
            {
                if (managedDomain.DirectoryType == DirectoryType.AzureAD)
                {
                    return null;
                }
            }

            ILdapConnection ldapConnection;
            try
            {
                // The port is resolved before the pool lookup. Only the three exception types
                // below become a null result; any other exception propagates out of the callback.
                id = DirectoryIdentifierPortResolver.Resolve(id);
                ldapConnection = LdapConnectionPool.Instance.GetConnection(id, pooledConnection.AuthOptions, nameof(AdmReferralCallback) + "." + nameof(QueryForConnection));
            }
            catch (COMException) // either a DC no more exists or credentials does not allow to get the new DC's state
            {
                return null;
            }
            catch (InvalidServerException) // DC state is not optimal
            {
                return null;
            }
            catch (ArgumentException) // identifier is missing either a server name or port
            {
                return null;
            }

            var underlyingConnection = ldapConnection.UnderlyingConnection;
            // Copying the primary connection's chasing mode and callback means referrals met on
            // the new connection are chased the same way and come back through this class.
            underlyingConnection.SessionOptions.ReferralChasing = primaryConnection.SessionOptions.ReferralChasing;
            underlyingConnection.SessionOptions.ReferralCallback = primaryConnection.SessionOptions.ReferralCallback;

            lock (syncRoot)
            {
                // This entry is what lets DereferenceConnection find and dispose the pool wrapper
                // for the connection returned here.
                queriedConnections.Add(underlyingConnection, ldapConnection);
            }

            return underlyingConnection;
        }

        /// <summary>
        /// A connection that QueryForConnection did not return is not in the dictionary and is
        /// ignored. Disposal happens inside the lock, so the removal and the disposal form one step
        /// with respect to the other callbacks.
        /// </summary>
        private static void DereferenceConnection(LdapConnection primaryConnection,
            LdapConnection connectionToDereference)
        {
            lock (syncRoot)
            {
                if (queriedConnections.ContainsKey(connectionToDereference))
                {
                    var ldapConnection = queriedConnections[connectionToDereference];
                    queriedConnections.Remove(connectionToDereference);
                    ldapConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Accepts every new connection by returning true, without looking at the bind error code
        /// or any other argument.
        /// </summary>
        private static bool NotifyNewConnection(LdapConnection primaryConnection,
            LdapConnection referralFromConnection, string newDistinguishedName,
            LdapDirectoryIdentifier identifier, LdapConnection newConnection, NetworkCredential credential,
            long currentUserToken, int errorCodeFromBind)
        {
            return true;
        }
    }
}
