/*
 * Supplies one shared ReferralCallback so that LDAP referral chasing takes its connections from
 * LdapConnectionPool. When a referral needs a server, QueryForConnection gets a pooled connection
 * that uses the primary connection's authentication options. It records which pooled wrapper owns
 * the raw LdapConnection it hands back. DereferenceConnection later looks that raw connection up,
 * removes it and disposes the wrapper. The map and the lazy creation of the callback are both
 * guarded by syncRoot, because one static callback object is shared by every connection it is
 * assigned to.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory
{
    internal static class AdmReferralCallback
    {
        static readonly object syncRoot = new object();
        static ReferralCallback callback;
        /// <summary>
        /// Maps each raw connection handed to the LDAP library to the pooled wrapper that owns it;
        /// an entry lives from QueryForConnection until DereferenceConnection.
        /// </summary>
        static IDictionary<LdapConnection, ILdapConnection> queriedConnections =
            new Dictionary<LdapConnection, ILdapConnection>();

        public static ReferralCallback Callback
        {
            get
            {
                // Double-checked lazy creation: the unlocked check keeps the common path free of
                // locking, and the second check inside the lock stops two threads from both
                // building a callback.
                if (callback == null)
                {
                    lock (syncRoot)
                    {
                        if (callback == null)
                        {
                            ReferralCallback c = new ReferralCallback();
                            c.QueryForConnection =
                                new QueryForConnectionCallback(QueryForConnection);
                            c.DereferenceConnection =
                                new DereferenceConnectionCallback(DereferenceConnection);
                            c.NotifyNewConnection =
                                new NotifyOfNewConnectionCallback(NotifyNewConnection);
                            // The barrier keeps the three delegate assignments from being
                            // reordered after the publish, so a thread that reads callback without
                            // the lock never sees a half-filled object.
                            Thread.MemoryBarrier();
                            callback = c;
                        }
                    }
                }

                return callback;
            }
        }

        private static LdapConnection QueryForConnection(LdapConnection primaryConnection,
            LdapConnection referralFromConnection, string newDistinguishedName,
            LdapDirectoryIdentifier identifier, NetworkCredential credential,
            long currentUserToken)
        {
            // The cast requires the primary connection to have been built on a
            // PoolNtdsDirectoryIdentifier; its AuthOptions are reused so the referred server is
            // reached with the same authentication.
            PoolNtdsDirectoryIdentifier directory = (PoolNtdsDirectoryIdentifier)primaryConnection.Directory;
            NtdsDirectoryIdentifier resolvedId = new NtdsDirectoryIdentifier(identifier);
            ILdapConnection resultConn;
            try
            {
                resultConn = LdapConnectionPool.Instance.GetConnection(resolvedId, 
                    directory.AuthOptions, "AdmReferralCallback.QueryForConnection");
            }
            catch (COMException)
            {
                // Each of these three failures ends in null, so no connection is supplied for this
                // referral and the exception does not escape into the LDAP library.
                return null;
            }
            catch (InvalidServerException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }

            LdapConnection ldapConn = resultConn.UnderlayingConnection;
            // Copying the chasing setting and this same callback lets any referrals returned by
            // the referred server be chased the same way.
            ldapConn.SessionOptions.ReferralChasing = primaryConnection.SessionOptions.ReferralChasing;
            ldapConn.SessionOptions.ReferralCallback = primaryConnection.SessionOptions.ReferralCallback;

            lock (syncRoot)
            {
                // Dictionary.Add throws if this raw connection is already recorded, so one
                // underlying connection can be handed out only once until it is dereferenced.
                queriedConnections.Add(ldapConn, resultConn);
            }

            return ldapConn;
        }

        private static void DereferenceConnection(
            LdapConnection primaryConnection, LdapConnection connectionToDereference)
        {
            lock (syncRoot)
            {
                // Connections this callback did not hand out, or has already released, are
                // ignored.
                if (queriedConnections.ContainsKey(connectionToDereference))
                {
                    ILdapConnection resultConn = queriedConnections[connectionToDereference];
                    queriedConnections.Remove(connectionToDereference);
                    resultConn.Dispose();
                }
            }
        }

        private static bool NotifyNewConnection(LdapConnection primaryConnection,
            LdapConnection referralFromConnection, string newDistinguishedName,
            LdapDirectoryIdentifier identifier, LdapConnection newConnection,
            NetworkCredential credential, long currentUserToken, int errorCodeFromBind)
        {
            // Returns true for every new connection and ignores all its arguments,
            // errorCodeFromBind included.
            return true;
        }
    }
}
