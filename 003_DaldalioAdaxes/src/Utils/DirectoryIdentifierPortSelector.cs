/*
 * Chooses a port for a directory server identifier that has no port, or has a global catalog port
 * without a secure one. It probes two candidate endpoints in parallel and keeps the one that
 * answers. SelectPort builds the pair: the identifier as given, and the same server on 3269 or
 * 636. ConnectionsChecker starts one ThreadPool probe per candidate through ConnectionHelper, and
 * each probe signals its own ConnectionWaiter when it finishes. Successful choices go into a
 * static cache, guarded by locking the dictionary, where each entry lives one minute before it is
 * probed again. When neither candidate answers, SelectPort throws DirectoryComException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Security.Authentication;
using System.Threading;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Utils
{
    public static class DirectoryIdentifierPortSelector
    {
        /// <summary>
        /// Cache entry pairing a chosen identifier with the time it stops being trusted without a
        /// new probe.
        /// </summary>
        private class ResolvedIdentifierInfo
        {
            private const int identifierExpirationTimeInMinutes = 1;

            private readonly NtdsDirectoryIdentifier resolvedIdentifier;
            private DateTime expirationDate;

            public ResolvedIdentifierInfo(NtdsDirectoryIdentifier resolvedIdentifier)
            {
                this.resolvedIdentifier = resolvedIdentifier;
                // The entry starts valid for one minute from creation, so a new entry is returned
                // without probing until then.
                ExtendExpirationDate();
            }

            public NtdsDirectoryIdentifier ResolvedIdentifier => resolvedIdentifier;

            public bool IsExpired()
            {
                // Uses local wall-clock time, so a clock change can shorten or lengthen an entry's
                // life.
                return DateTime.Now >= expirationDate;
            }

            public void ExtendExpirationDate()
            {
                expirationDate = DateTime.Now.AddMinutes(identifierExpirationTimeInMinutes);
            }
        }

        /// <summary>
        /// Races two connection probes and picks a winner: the first probe to finish wins if it
        /// succeeded, otherwise the other probe is awaited and used if it succeeded.
        /// </summary>
        private class ConnectionsChecker
        {
            private class ConnectionInfo : IDisposable
            {
                private readonly NtdsDirectoryIdentifier identifier;
                private readonly ConnectionWaiter connectionWaiter;

                public ConnectionInfo(NtdsDirectoryIdentifier identifier)
                {
                    this.identifier = identifier;
                    // Building the info object starts the probe at once, so both probes in Select
                    // run at the same time.
                    connectionWaiter = ConnectionHelper.TestConnection(this.identifier);
                }

                public NtdsDirectoryIdentifier Identifier => identifier;

                public ConnectionWaiter ConnectionWaiter => connectionWaiter;

                public void Dispose()
                {
                    // Disposing can happen while the background probe is still running, which is
                    // why ConnectionWaiter guards Set against a disposed handle.
                    connectionWaiter.Dispose();
                }
            }

            private readonly NtdsDirectoryIdentifier defaultIdentifier;
            private readonly NtdsDirectoryIdentifier secureIdentifier;

            public ConnectionsChecker(NtdsDirectoryIdentifier defaultIdentifier, NtdsDirectoryIdentifier secureIdentifier)
            {
                this.defaultIdentifier = defaultIdentifier;
                this.secureIdentifier = secureIdentifier;
            }

            /// <summary>
            /// Returns the first constructor argument or the second, or null when both probes fail;
            /// the first argument is preferred only when it finishes first.
            /// </summary>
            public NtdsDirectoryIdentifier Select()
            {
                using (ConnectionInfo defaultConnectionInfo = new ConnectionInfo(defaultIdentifier))
                using (ConnectionInfo secureConnectionInfo = new ConnectionInfo(secureIdentifier))
                {
                    // WaitAny returns the index of the first handle signaled, so 0 means the first
                    // identifier's probe finished first, even if it failed.
                    int completed = WaitHandle.WaitAny(new WaitHandle[] { defaultConnectionInfo.ConnectionWaiter, secureConnectionInfo.ConnectionWaiter });

                    ConnectionInfo successfulConnection = completed == 0 ? defaultConnectionInfo : secureConnectionInfo;
                    ConnectionInfo failedConnection = completed == 0 ? secureConnectionInfo : defaultConnectionInfo;

                    // A signaled waiter only means the probe finished; its result says whether the
                    // request went through.
                    if (successfulConnection.ConnectionWaiter.ConnectionResult)
                    {
                        return successfulConnection.Identifier;
                    }
                    // Waits for the slower probe, without limit beyond that probe's own connection
                    // timeout.
                    failedConnection.ConnectionWaiter.WaitOne();
                    if (failedConnection.ConnectionWaiter.ConnectionResult)
                    {
                        return failedConnection.Identifier;
                    }
                    // Both probes failed; SelectPort turns this null into a server-unavailable
                    // exception.
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds short-timeout LDAP connections and runs a single test request against them.
        /// </summary>
        private static class ConnectionHelper
        {
            private const int connectionTimeoutInSeconds = 5;
            /// <summary>
            /// Shared read-only probe: a base-scope search on the empty DN with a match-all filter,
            /// which reads the server's root entry and needs no knowledge of its naming contexts.
            /// </summary>
            private static readonly SearchRequest request;

            static ConnectionHelper()
            {
                request = new SearchRequest()
                {
                    DistinguishedName = string.Empty,
                    Filter = "(objectClass=*)",
                    Scope = SearchScope.Base,
                };
            }

            /// <summary>
            /// AutoBind is off and the timeout is 5 seconds, so a dead endpoint fails quickly.
            /// </summary>
            public static LdapConnection BuildConnection(NtdsDirectoryIdentifier identifier)
            {
                return new LdapConnectionBuilder(identifier)
                    .AutoBind(false)
                    .Timeout(TimeSpan.FromSeconds(connectionTimeoutInSeconds))
                    .Build();
            }

            /// <summary>
            /// Returns immediately with an unsignaled waiter; the probe runs on a ThreadPool thread
            /// and signals the waiter when done.
            /// </summary>
            public static ConnectionWaiter TestConnection(NtdsDirectoryIdentifier identifier)
            {
                ConnectionWaiter waiter = new ConnectionWaiter();

                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        using (var connection = BuildConnection(identifier))
                        {
                            connection.SendRequest(request);
                            // Any exception from building the connection or sending the request,
                            // including the timeout, is caught below and recorded as a failure.
                            waiter.ConnectionResult = true;
                        }
                    }
                    catch (Exception)
                    {
                        // Setting the result also signals the waiter, so a failed probe wakes
                        // waiters just like a successful one.
                        waiter.ConnectionResult = false;
                    }
                }
                );

                return waiter;
            }
        }

        /// <summary>
        /// Manual-reset event carrying a probe result; once set, it stays signaled, so both WaitAny
        /// and a later WaitOne see it.
        /// </summary>
        private class ConnectionWaiter : EventWaitHandle
        {
            private bool connectionResult;
            private bool disposed;
            private readonly object syncRoot = new object();

            public ConnectionWaiter() : base(false, EventResetMode.ManualReset) { }

            public bool ConnectionResult
            {
                get
                {
                    lock (syncRoot)
                    {
                        return connectionResult;
                    }
                }
                // The result is written before Set under the same lock, so a thread woken by the
                // event reads the final value.
                set
                {
                    lock (syncRoot)
                    {
                        connectionResult = value;
                        // After Dispose the handle must not be touched; the flag lets a late probe
                        // store its result without calling Set on a closed handle.
                        if (!disposed)
                        {
                            Set();
                        }
                    }
                }
            }

            /// <summary>
            /// Shares the result's lock, so disposal and a probe's Set cannot interleave; repeated
            /// calls do nothing.
            /// </summary>
            protected override void Dispose(bool explicitDisposing)
            {
                lock (syncRoot)
                {
                    if (disposed)
                    {
                        return;
                    }
                    disposed = true;
                    base.Dispose(explicitDisposing);
                }
            }
        }

        /// <summary>
        /// Maps each requested identifier to its chosen endpoint using
        /// NtdsDirectoryIdentifierComparer; all access goes through lock(cache).
        /// </summary>
        private static readonly Dictionary<NtdsDirectoryIdentifier, ResolvedIdentifierInfo> cache =
            new Dictionary<NtdsDirectoryIdentifier, ResolvedIdentifierInfo>(NtdsDirectoryIdentifierComparer.Instance);


        /// <summary>
        /// Identifiers with any other port combination, such as an explicit secure port, are
        /// returned unchanged without probing or caching.
        /// </summary>
        public static NtdsDirectoryIdentifier SelectPort(NtdsDirectoryIdentifier identifier)
        {
            // Example: a server name without a port, or one carrying a global catalog port but not
            // a secure port, takes this path.
            if (identifier.HasNoPort || (identifier.HasGlobalCatalogPort && !identifier.HasSecurePort))
            {
                NtdsDirectoryIdentifier defaultIdentifier;
                NtdsDirectoryIdentifier secureIdentifier;

                // Thread safety: cache is readonly.
                lock (cache)
                {
                    ResolvedIdentifierInfo resolvedIdentifierInfo;
                    // A cached entry is used as is while fresh; when expired it is probed again
                    // while the lock is held, so other callers wait for that probe.
                    if (cache.TryGetValue(identifier, out resolvedIdentifierInfo))
                    {
                        if (!resolvedIdentifierInfo.IsExpired())
                        {
                            return resolvedIdentifierInfo.ResolvedIdentifier;
                        }
                        else if (CheckIdentifier(resolvedIdentifierInfo.ResolvedIdentifier))
                        {
                            // A still-reachable cached choice gets another minute, so steady use
                            // re-probes once per minute.
                            resolvedIdentifierInfo.ExtendExpirationDate();
                            return resolvedIdentifierInfo.ResolvedIdentifier;
                        }
                        else
                        {
                            // A cached endpoint that no longer answers is dropped, and the code
                            // below selects again from both candidates.
                            cache.Remove(identifier);
                        }
                    }
                }

                // The global catalog case pairs the identifier with port 3269; the no-port case
                // pairs it with 636.
                if (identifier.HasGlobalCatalogPort)
                {
                    defaultIdentifier = new NtdsDirectoryIdentifier(identifier.ServerWithoutPort, 3269);
                }
                else
                {
                    defaultIdentifier = new NtdsDirectoryIdentifier(identifier.ServerWithoutPort, 636);
                }

                // The original identifier is passed first and the fixed-port one second, so the
                // original is chosen when its probe finishes first and succeeds.
                secureIdentifier = FindAppropriateIdentifier(identifier, defaultIdentifier);
                if (secureIdentifier != null)
                {
                    // Thread safety: cache is readonly.
                    lock (cache)
                    {
                        ResolvedIdentifierInfo resolvedIdentifierInfo = new ResolvedIdentifierInfo(secureIdentifier);
                        // Another thread may have cached an entry while this one probed outside
                        // the lock; the newest result replaces it.
                        if (!cache.ContainsKey(identifier))
                        {
                            cache.Add(identifier, resolvedIdentifierInfo);
                        }
                        else
                        {
                            cache[identifier] = resolvedIdentifierInfo;
                        }
                    }
                    return secureIdentifier;
                }
                else
                {
                    // Nothing is cached on failure, so the next call probes both candidates again.
                    throw new DirectoryComException(
                        ExceptionHelper.FormatMessage(DirectoryErrors.ServerUnavailableTemplate, identifier.ServerWithoutPort),
                        ComHresult.FromWin32(8207));
                }
            }
            else
            {
                return identifier;
            }
        }

        /// <summary>
        /// Synchronously probes one endpoint and waits for its result, bounded by the 5-second
        /// connection timeout.
        /// </summary>
        private static bool CheckIdentifier(NtdsDirectoryIdentifier identifier)
        {
            using (var waiter = ConnectionHelper.TestConnection(identifier))
            {
                waiter.WaitOne();
                return waiter.ConnectionResult;
            }
        }

        /// <summary>
        /// Runs both probes and returns the chosen identifier or null.
        /// </summary>
        private static NtdsDirectoryIdentifier FindAppropriateIdentifier(NtdsDirectoryIdentifier defaultIdentifier, NtdsDirectoryIdentifier secureIdentifier)
        {
            ConnectionsChecker connectionsChecker = new ConnectionsChecker(defaultIdentifier, secureIdentifier);
            return connectionsChecker.Select();
        }
    }
}
