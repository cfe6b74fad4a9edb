/*
 * Exposes a System.DirectoryServices.Protocols LdapConnection through the ILdapConnection
 * interface by subclassing it, so callers can depend on the interface while the same object stays
 * usable as a real LdapConnection. Constructors pass their arguments straight to the base class.
 * Explicit interface members forward each call to the inherited member of the same name, adding no
 * state or behavior. Session options are adapted by a nested wrapper around the base
 * SessionOptions, created anew on each read of the interface property; the wrapper reads and
 * writes the wrapped options directly, so changes made through it act on this connection.
 */
using System;
using System.Net;
using System.DirectoryServices.Protocols;
using System.Security.Cryptography.X509Certificates;

namespace Daldalio.Adaxes.Directory
{
	/// <summary>
	/// Wraps the LdapConnection with the <see cref="ILdapConnection"/> interface
	/// </summary>
	internal class LdapConnectionImpl: LdapConnection, ILdapConnection
	{
		/// <summary>
		/// Every constructor hands its arguments unchanged to the matching LdapConnection
		/// constructor and does nothing else.
		/// </summary>
		public LdapConnectionImpl(string server): base(server)
		{
		}

		public LdapConnectionImpl(LdapDirectoryIdentifier identifier): base(identifier)
		{
		}

		public LdapConnectionImpl(LdapDirectoryIdentifier identifier, NetworkCredential credential): base(identifier, credential)
		{
		}

		public LdapConnectionImpl(LdapDirectoryIdentifier identifier, NetworkCredential credential, AuthType authType)
			: base(identifier, credential, authType)
		{
		}

		/// <summary>
		/// A new adapter is built on every read, so two reads give different wrapper objects, yet
		/// both forward to this connection's base options.
		/// </summary>
		ILdapSessionOptions ILdapConnection.SessionOptions
		{
			//There is no interface in System.DirectoryServices,
			//need to create adapter object
			get { return new LdapSessionOptionsImpl(base.SessionOptions); }
		}

		/// <summary>
		/// Returns this instance, because the wrapper itself is the LdapConnection; callers needing
		/// members missing from the interface can use it without a cast.
		/// </summary>
		public LdapConnection UnderlayingConnection
		{
			get { return this; }
		}

		#region Implementation of ILdapConnection interface

		/// <summary>
		/// Inside these explicit implementations the unqualified names resolve to the inherited
		/// LdapConnection members, not back to the interface, so the calls do not recurse.
		/// </summary>
		AuthType ILdapConnection.AuthType
		{
			get { return AuthType; }
			set { AuthType = value; }
		}

		bool ILdapConnection.AutoBind
		{
			get { return AutoBind; }
			set { AutoBind = value; }
		}

		X509CertificateCollection ILdapConnection.ClientCertificates
		{
			get { return this.ClientCertificates; }
		}

		/// <summary>
		/// Expects the IAsyncResult handed back by one of the BeginSendRequest overloads below.
		/// </summary>
		void ILdapConnection.Abort(IAsyncResult asyncResult)
		{
			Abort(asyncResult);
		}

		/// <summary>
		/// This overload passes no timeout, leaving that choice to the base class; the next one
		/// forwards an explicit per-request timeout.
		/// </summary>
		IAsyncResult ILdapConnection.BeginSendRequest(DirectoryRequest request, PartialResultProcessing partialMode, AsyncCallback callback, object state)
		{
			return BeginSendRequest(request, partialMode, callback, state);
		}

		IAsyncResult ILdapConnection.BeginSendRequest(DirectoryRequest request, TimeSpan requestTimeout, PartialResultProcessing partialMode, AsyncCallback callback, object state)
		{
			return BeginSendRequest(request, requestTimeout, partialMode, callback, state);
		}

		void ILdapConnection.Bind()
		{
			Bind();
		}

		void ILdapConnection.Bind(NetworkCredential newCredential)
		{
			Bind(newCredential);
		}

		/// <summary>
		/// Completes a request started by BeginSendRequest on this connection; errors raised by the
		/// base call reach the caller unchanged.
		/// </summary>
		DirectoryResponse ILdapConnection.EndSendRequest(IAsyncResult asyncResult)
		{
			return EndSendRequest(asyncResult);
		}

		/// <summary>
		/// Synchronous send with a per-request timeout, forwarded as is.
		/// </summary>
		DirectoryResponse ILdapConnection.SendRequest(DirectoryRequest request, TimeSpan requestTimeout)
		{
			return SendRequest(request, requestTimeout);
		}
		#endregion Implementation of ILdapConnection interface

		/// <summary>
		/// Adapter needed because LdapSessionOptions has no interface of its own; it keeps no state
		/// beyond the wrapped reference.
		/// </summary>
		private class LdapSessionOptionsImpl: ILdapSessionOptions
		{
			/// <summary>
			/// Every property below reads or writes this object directly, so no option value is
			/// cached in the adapter.
			/// </summary>
			private LdapSessionOptions sessionOptions;

			public LdapSessionOptionsImpl(LdapSessionOptions sessionOptions)
			{
				this.sessionOptions = sessionOptions;
			}

			#region Implementation of ILdapSessionOptions interface

			public bool AutoReconnect
			{
				get { return sessionOptions.AutoReconnect; }
				set { sessionOptions.AutoReconnect = value; }
			}

			public string DomainName
			{
				get { return sessionOptions.DomainName; }
				set { sessionOptions.DomainName = value; }
			}

			public string HostName
			{
				get { return sessionOptions.HostName; }
				set { sessionOptions.HostName = value; }
			}

			/// <summary>
			/// Only a getter is forwarded here, as for SecurityContext and SslInformation, so these
			/// values can be read but not set through the interface.
			/// </summary>
			public bool HostReachable
			{
				get { return sessionOptions.HostReachable; }
			}

			public LocatorFlags LocatorFlag
			{
				get { return sessionOptions.LocatorFlag; }
				set { sessionOptions.LocatorFlag = value; }
			}

			public TimeSpan PingKeepAliveTimeout
			{
				get { return sessionOptions.PingKeepAliveTimeout; }
				set { sessionOptions.PingKeepAliveTimeout = value; }
			}

			public int PingLimit
			{
				get { return sessionOptions.PingLimit; }
				set { sessionOptions.PingLimit = value; }
			}

			public TimeSpan PingWaitTimeout
			{
				get { return sessionOptions.PingWaitTimeout; }
				set { sessionOptions.PingWaitTimeout = value; }
			}

			public int ProtocolVersion
			{
				get { return sessionOptions.ProtocolVersion; }
				set { sessionOptions.ProtocolVersion = value; }
			}

			public QueryClientCertificateCallback QueryClientCertificate
			{
				get { return sessionOptions.QueryClientCertificate; }
				set { sessionOptions.QueryClientCertificate = value; }
			}

			public ReferralCallback ReferralCallback
			{
				get { return sessionOptions.ReferralCallback; }
				set { sessionOptions.ReferralCallback = value; }
			}

			public ReferralChasingOptions ReferralChasing
			{
				get { return sessionOptions.ReferralChasing; }
				set { sessionOptions.ReferralChasing = value; }
			}

			public int ReferralHopLimit
			{
				get { return sessionOptions.ReferralHopLimit; }
				set { sessionOptions.ReferralHopLimit = value; }
			}

			public bool RootDseCache
			{
				get { return sessionOptions.RootDseCache; }
				set { sessionOptions.RootDseCache = value; }
			}

			public string SaslMethod
			{
				get { return sessionOptions.SaslMethod; }
				set { sessionOptions.SaslMethod = value; }
			}

			public bool Sealing
			{
				get { return sessionOptions.Sealing; }
				set { sessionOptions.Sealing = value; }
			}

			public bool SecureSocketLayer
			{
				get { return sessionOptions.SecureSocketLayer; }
				set { sessionOptions.SecureSocketLayer = value; }
			}

			public object SecurityContext
			{
				get { return sessionOptions.SecurityContext; }
			}

			public TimeSpan SendTimeout
			{
				get { return sessionOptions.SendTimeout; }
				set { sessionOptions.SendTimeout = value; }
			}

			public bool Signing
			{
				get { return sessionOptions.Signing; }
				set { sessionOptions.Signing = value; }
			}

			public SecurityPackageContextConnectionInformation SslInformation
			{
				get { return sessionOptions.SslInformation; }
			}

			/// <summary>
			/// Passed through as a raw int; the adapter does no range or flag checks on it.
			/// </summary>
			public int SspiFlag
			{
				get { return sessionOptions.SspiFlag; }
				set { sessionOptions.SspiFlag = value; }
			}

			public bool TcpKeepAlive
			{
				get { return sessionOptions.TcpKeepAlive; }
				set { sessionOptions.TcpKeepAlive = value; }
			}

			/// <summary>
			/// Stored on the wrapped options exactly as given, including null.
			/// </summary>
			public VerifyServerCertificateCallback VerifyServerCertificate
			{
				get { return sessionOptions.VerifyServerCertificate; }
				set { sessionOptions.VerifyServerCertificate = value; }
			}
			#endregion Implementation of ILdapSessionOptions interface

		}
	}
}
