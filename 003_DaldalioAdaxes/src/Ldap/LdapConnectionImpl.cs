/*
 * Wraps a System.DirectoryServices.Protocols LdapConnection behind ILdapConnection and forwards
 * every property and call straight to it. A connection built here by LdapConnectionBuilder, from a
 * server string, identifier, credential or auth type, is owned by the wrapper and disposed with
 * it. A connection passed in is disposed only if the caller sets disposeConnection, which defaults
 * to false. SendRequestAsync turns the Begin/End request pair into a Task through a per-call
 * launcher, which also hooks the cancellation token so that cancelling aborts the pending request.
 * Session options are reached through a nested adapter that reads and writes the live options of
 * the wrapped connection.
 */
namespace Daldalio.Adaxes.Ldap
{
    using System;
    using System.DirectoryServices.Protocols;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Lightweight wrapper around <see cref="LdapConnection"/>.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    internal sealed class LdapConnectionImpl : ILdapConnection
    {
        /// <summary>
        /// The single wrapped connection that every member delegates to. Settings such as timeout,
        /// credential or auth type live on it, so they are shared with anyone else holding the same
        /// instance, including callers of UnderlyingConnection.
        /// </summary>
        private readonly LdapConnection connection;

        /// <summary>
        /// Decides whether Dispose also disposes the connection. The builder-based constructors set
        /// it to true, since no other reference to their connection exists.
        /// </summary>
        private readonly bool disposeConnection;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LdapConnectionImpl"/> class.
        /// </summary>
        /// <param name="server">The address of the server with which to connect in the form "&lt;server&gt;[:&lt;port&gt;]"</param>
        public LdapConnectionImpl(string server)
        {
            // The builder creates a connection that nobody else references, so this wrapper must
            // be the one to dispose it.
            this.connection = new LdapConnectionBuilder(server).Build();
            this.disposeConnection = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LdapConnectionImpl"/> class.
        /// </summary>
        /// <param name="identifier">Server information</param>
        public LdapConnectionImpl(LdapDirectoryIdentifier identifier)
        {
            this.connection = new LdapConnectionBuilder(identifier).Build();
            this.disposeConnection = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LdapConnectionImpl"/> class.
        /// </summary>
        /// <param name="identifier">Server information</param> 
        /// <param name="credential">User credential</param>
        public LdapConnectionImpl(LdapDirectoryIdentifier identifier, NetworkCredential credential)
        {
            this.connection = new LdapConnectionBuilder(identifier, credential).Build();
            this.disposeConnection = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LdapConnectionImpl"/> class.
        /// </summary>
        /// <param name="identifier">Server information</param>
        /// <param name="credential">User credential</param>
        /// <param name="authType">Authentication type</param>
        public LdapConnectionImpl(LdapDirectoryIdentifier identifier, NetworkCredential credential, AuthType authType)
        {
            this.connection = new LdapConnectionBuilder(identifier, credential, authType).Build();
            this.disposeConnection = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LdapConnectionImpl"/> class.
        /// </summary>
        /// <param name="connection">Ldap connection instance</param>
        /// <param name="disposeConnection">Should this class dispose the underlying connection on Dispose or not</param>
        public LdapConnectionImpl(LdapConnection connection, bool disposeConnection = false)
        {
            // The caller keeps ownership by default: with disposeConnection false, Dispose leaves
            // this connection open, so a shared or pooled connection can be wrapped for a while
            // without being closed.
            this.connection = connection;
            this.disposeConnection = disposeConnection;
        }
        #endregion

        #region ILDAPConnection

        /// <inheritdoc />
        public AuthType AuthType
        {
            get { return this.connection.AuthType; }
            set { this.connection.AuthType = value; }
        }

        /// <inheritdoc />
        public bool AutoBind
        {
            get { return this.connection.AutoBind; }
            set { this.connection.AutoBind = value; }
        }

        /// <inheritdoc />
        public X509CertificateCollection ClientCertificates
        {
            get { return this.connection.ClientCertificates; }
        }

        /// <inheritdoc />
        public NetworkCredential Credential
        {
            // Write-only: the credential is passed on to the connection but cannot be read back
            // through this interface.
            set { this.connection.Credential = value; }
        }

        /// <inheritdoc />
        public DirectoryIdentifier Directory
        {
            get { return this.connection.Directory; }
        }

        /// <inheritdoc />
        public TimeSpan Timeout
        {
            get { return this.connection.Timeout; }
            set { this.connection.Timeout = value; }
        }

        /// <inheritdoc />
        public ILdapSessionOptions SessionOptions
        {
            // Each read allocates a new adapter, but every adapter wraps the connection's own
            // LdapSessionOptions. Setting a value through any of them therefore changes the live
            // connection at once.
            get { return new LdapSessionOptionsImpl(this.connection.SessionOptions); }
        }

        /// <inheritdoc />
        public LdapConnection UnderlyingConnection
        {
            // Hands out the raw connection. Disposing it directly ignores disposeConnection and
            // breaks this wrapper too.
            get { return this.connection; }
        }

        /// <inheritdoc />
        public void Abort(IAsyncResult asyncResult)
        {
            this.connection.Abort(asyncResult);
        }

        /// <inheritdoc />
        public IAsyncResult BeginSendRequest(DirectoryRequest request, PartialResultProcessing partialMode, AsyncCallback callback, object state)
        {
            return this.connection.BeginSendRequest(request, partialMode, callback, state);
        }

        /// <inheritdoc />
        public IAsyncResult BeginSendRequest(DirectoryRequest request, TimeSpan requestTimeout, PartialResultProcessing partialMode, AsyncCallback callback, object state)
        {
            return this.connection.BeginSendRequest(request, requestTimeout, partialMode, callback, state);
        }

        /// <inheritdoc />
        public void Bind()
        {
            this.connection.Bind();
        }

        /// <inheritdoc />
        public void Bind(NetworkCredential newCredential)
        {
            this.connection.Bind(newCredential);
        }

        /// <inheritdoc />
        public DirectoryResponse EndSendRequest(IAsyncResult asyncResult)
        {
            return this.connection.EndSendRequest(asyncResult);
        }

        /// <inheritdoc />
        public DirectoryResponse SendRequest(DirectoryRequest request)
        {
            return this.connection.SendRequest(request);
        }

        /// <inheritdoc />
        public DirectoryResponse SendRequest(DirectoryRequest request, TimeSpan requestTimeout)
        {
            return this.connection.SendRequest(request, requestTimeout);
        }

        /// <inheritdoc />
        public Task<DirectoryResponse> SendRequestAsync(DirectoryRequest request, TimeSpan requestTimeout, CancellationToken cancellationToken)
        {
            // The null request is rejected before a launcher is built, so it never reaches the
            // connection's BeginSendRequest.
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // A new launcher per call holds this operation's request, timeout, token and
            // cancellation registration, so concurrent calls share no state.
            SendRequestAsyncLauncher launcher = new SendRequestAsyncLauncher(this.connection, request, requestTimeout, cancellationToken);
            // FromAsync calls launcher.BeginSendRequest with its own completion callback and calls
            // launcher.EndSendRequest when that callback runs. Whatever EndSendRequest returns or
            // throws becomes the task's result or fault. The state is null because the launcher
            // already carries everything.
            return Task<DirectoryResponse>.Factory.FromAsync(
                launcher.BeginSendRequest,
                launcher.EndSendRequest,
                null);
        }
        #endregion
        #region IDisposable Members

        /// <inheritdoc />
        public void Dispose()
        {
            // Only an owned connection is disposed. For a non-owning wrapper this does nothing,
            // and the connection stays usable by its owner.
            if (this.disposeConnection)
            {
                this.connection.Dispose();
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// Adapts LdapSessionOptions to ILdapSessionOptions. Each property reads or writes the
        /// wrapped options directly, with no caching. HostReachable, SecurityContext and
        /// SslInformation are read-only.
        /// </summary>
        private class LdapSessionOptionsImpl : ILdapSessionOptions
        {
            private readonly LdapSessionOptions sessionOptions;

            public LdapSessionOptionsImpl(LdapSessionOptions sessionOptions)
            {
                this.sessionOptions = sessionOptions;
            }

            #region ILdapSessionOptions

            /// <inheritdoc />
            public bool AutoReconnect
            {
                get { return this.sessionOptions.AutoReconnect; }
                set { this.sessionOptions.AutoReconnect = value; }
            }

            /// <inheritdoc />
            public string DomainName
            {
                get { return this.sessionOptions.DomainName; }
                set { this.sessionOptions.DomainName = value; }
            }

            /// <inheritdoc />
            public string HostName
            {
                get { return this.sessionOptions.HostName; }
                set { this.sessionOptions.HostName = value; }
            }

            /// <inheritdoc />
            public bool HostReachable
            {
                get { return this.sessionOptions.HostReachable; }
            }

            /// <inheritdoc />
            public LocatorFlags LocatorFlag
            {
                get { return this.sessionOptions.LocatorFlag; }
                set { this.sessionOptions.LocatorFlag = value; }
            }

            /// <inheritdoc />
            public TimeSpan PingKeepAliveTimeout
            {
                get { return this.sessionOptions.PingKeepAliveTimeout; }
                set { this.sessionOptions.PingKeepAliveTimeout = value; }
            }

            /// <inheritdoc />
            public int PingLimit
            {
                get { return this.sessionOptions.PingLimit; }
                set { this.sessionOptions.PingLimit = value; }
            }

            /// <inheritdoc />
            public TimeSpan PingWaitTimeout
            {
                get { return this.sessionOptions.PingWaitTimeout; }
                set { this.sessionOptions.PingWaitTimeout = value; }
            }

            /// <inheritdoc />
            public int ProtocolVersion
            {
                get { return this.sessionOptions.ProtocolVersion; }
                set { this.sessionOptions.ProtocolVersion = value; }
            }

            /// <inheritdoc />
            public QueryClientCertificateCallback QueryClientCertificate
            {
                get { return this.sessionOptions.QueryClientCertificate; }
                set { this.sessionOptions.QueryClientCertificate = value; }
            }

            /// <inheritdoc />
            public ReferralCallback ReferralCallback
            {
                get { return this.sessionOptions.ReferralCallback; }
                set { this.sessionOptions.ReferralCallback = value; }
            }

            /// <inheritdoc />
            public ReferralChasingOptions ReferralChasing
            {
                get { return this.sessionOptions.ReferralChasing; }
                set { this.sessionOptions.ReferralChasing = value; }
            }

            /// <inheritdoc />
            public int ReferralHopLimit
            {
                get { return this.sessionOptions.ReferralHopLimit; }
                set { this.sessionOptions.ReferralHopLimit = value; }
            }

            /// <inheritdoc />
            public bool RootDseCache
            {
                get { return this.sessionOptions.RootDseCache; }
                set { this.sessionOptions.RootDseCache = value; }
            }

            /// <inheritdoc />
            public string SaslMethod
            {
                get { return this.sessionOptions.SaslMethod; }
                set { this.sessionOptions.SaslMethod = value; }
            }

            /// <inheritdoc />
            public bool Sealing
            {
                get { return this.sessionOptions.Sealing; }
                set { this.sessionOptions.Sealing = value; }
            }

            /// <inheritdoc />
            public bool SecureSocketLayer
            {
                get { return this.sessionOptions.SecureSocketLayer; }
                set { this.sessionOptions.SecureSocketLayer = value; }
            }

            /// <inheritdoc />
            public object SecurityContext
            {
                get { return this.sessionOptions.SecurityContext; }
            }

            /// <inheritdoc />
            public TimeSpan SendTimeout
            {
                get { return this.sessionOptions.SendTimeout; }
                set { this.sessionOptions.SendTimeout = value; }
            }

            /// <inheritdoc />
            public bool Signing
            {
                get { return this.sessionOptions.Signing; }
                set { this.sessionOptions.Signing = value; }
            }

            /// <inheritdoc />
            public SecurityPackageContextConnectionInformation SslInformation
            {
                get { return this.sessionOptions.SslInformation; }
            }

            /// <inheritdoc />
            public int SspiFlag
            {
                get { return this.sessionOptions.SspiFlag; }
                set { this.sessionOptions.SspiFlag = value; }
            }

            /// <inheritdoc />
            public bool TcpKeepAlive
            {
                get { return this.sessionOptions.TcpKeepAlive; }
                set { this.sessionOptions.TcpKeepAlive = value; }
            }

            /// <inheritdoc />
            public VerifyServerCertificateCallback VerifyServerCertificate
            {
                get { return this.sessionOptions.VerifyServerCertificate; }
                set { this.sessionOptions.VerifyServerCertificate = value; }
            }
            #endregion
        }

        /// <summary>
        /// Holds the state of one SendRequestAsync call. BeginSendRequest must run before
        /// EndSendRequest, because End disposes the cancellation registration that Begin creates.
        /// </summary>
        private class SendRequestAsyncLauncher
        {
            private LdapConnection connection;

            private DirectoryRequest request;

            private TimeSpan requestTimeout;

            private CancellationToken cancellationToken;

            private CancellationTokenRegistration registration;

            public SendRequestAsyncLauncher(LdapConnection connection, DirectoryRequest request, TimeSpan requestTimeout, CancellationToken cancellationToken)
            {
                this.connection = connection;
                this.request = request;
                this.requestTimeout = requestTimeout;
                this.cancellationToken = cancellationToken;
            }

            public IAsyncResult BeginSendRequest(AsyncCallback callback, object state)
            {
                // Partial result support is turned off, so the operation completes once with the
                // full response, which fits a single Task result.
                IAsyncResult result = this.connection.BeginSendRequest(
                    this.request, 
                    this.requestTimeout, 
                    PartialResultProcessing.NoPartialResultSupport, 
                    callback, 
                    state);

                // The registration happens after the request has started, because the delegate
                // needs its IAsyncResult. If the token is already cancelled, Register runs the
                // delegate at once on this thread, aborting the request before Begin even returns.
                this.registration = this.cancellationToken.Register(
                    delegate { 
                        this.connection.Abort(result);
                        // Invoking FromAsync's callback directly makes it call EndSendRequest,
                        // where the cancellation is turned into an exception.
                        callback.Invoke(result);
                    });

                return result;
            }

            public DirectoryResponse EndSendRequest(IAsyncResult asyncResult)
            {
                // The registration is disposed first, so a cancellation that arrives later no
                // longer aborts a request that has already completed.
                this.registration.Dispose();
                // If the token was cancelled, the task ends with OperationCanceledException, and
                // the connection's EndSendRequest is not called.
                this.cancellationToken.ThrowIfCancellationRequested();

                // Otherwise this returns the response, or passes the connection's exceptions (for
                // example DirectoryOperationException) on into the task.
                return this.connection.EndSendRequest(asyncResult);
            }
        }
        #endregion
    }
}
