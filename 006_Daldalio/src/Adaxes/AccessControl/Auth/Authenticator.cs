/*
 * Provides the shared sign-in flow that concrete authenticators build on: public members take the
 * SyncRoot lock and hand off to abstract Core members, so a subclass's Core code runs one call at
 * a time per instance. Ticket creation goes through the protected AuthenticateCore helper, which
 * first runs a sign-in action through the command pipeline and then either extends a prototype
 * ticket for the same user or registers a new ticket with the authentication manager. The
 * signature public key and prototype ticket set beforehand shape the tickets that later
 * Authenticate calls produce. Failed attempts are reported through the same pipeline as sign-in
 * actions that carry the exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions;


namespace Daldalio.Adaxes.AccessControl.Auth
{
	/// <summary>
	/// Implements common authenticator functionality.
	/// </summary>
	internal abstract class Authenticator: AdmMarshalByRefObject, IAuthenticator, IPostAuthRedirectInfoProvider2
	{
		#region Fields

		private readonly AuthConfigurationProvider configProvider;
		private readonly string clientHost;
		private readonly AppHostInfo appHost;
		private readonly IClientLogonService clientLogonService;
		private readonly IAuthenticationManagerInternal authManager;

		/// <summary>
		/// Guards the mutable fields below and every Core call made from the public members;
		/// subclasses and the assembly reach it through SyncRoot.
		/// </summary>
		private readonly object syncRoot = new object();
		private byte[] signaturePublicKey;
		private AuthenticationTicketInfo prototypeTicketInfo;
		/// <summary>
		/// Filled on the first read of PostAuthRedirectionInfo that finds settings, then reused by
		/// later reads on this instance.
		/// </summary>
		private IPostAuthRedirectInfo postAuthRedirectInfo;

		#endregion

		#region Construction

		protected Authenticator(
			AuthConfigurationProvider configProvider,
			string clientHost,
			AppHostInfo appHost,
			IClientLogonService clientLogonService,
			IAuthenticationManagerInternal authManager)
		{
			this.configProvider = configProvider;
			this.clientHost = clientHost;
			this.appHost = appHost;
			this.clientLogonService = clientLogonService;
			this.authManager = authManager;
		}

		#endregion

		#region Public methods

		#region IAuthenticator

		public bool CanAuthenticate
		{
			get
			{
				lock (this.SyncRoot)
				{
					return this.CanAuthenticateCore;
				}
			}
		}

		/// <summary>
		/// The access-token refresh for the user's SID runs after the lock is released, and only
		/// when AuthenticateCore returned without throwing.
		/// </summary>
		public AuthenticationTicket Authenticate()
		{
			AuthenticationTicket ticket;
			lock (this.SyncRoot)
			{
				ticket = this.AuthenticateCore();
			}

			AccessTokenFactory.Instance.EnsureIsUpToDate(ticket.UserInfo.SidInternal);

			return ticket;
		}

		public void SetSignaturePublicKey(byte[] value)
		{
			lock (this.SyncRoot)
			{
				this.signaturePublicKey = value;
			}
		}

		/// <summary>
		/// The lookup runs outside the lock, and an unknown id throws ArgumentException before any
		/// state changes; a found ticket is stored and handed to the subclass inside one lock so
		/// both happen together.
		/// </summary>
		public void SetPrototypeTicketId(string ticketId)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(ticketId, "ticketId");

			var ticket = this.authManager.GetAuthTicketInfo(ticketId);
			if (ticket ==null)
			{
				throw new ArgumentException(AccessControlStrings.ErrorAuthTokenIsInvalid);
			}

			lock (this.SyncRoot)
			{
				this.prototypeTicketInfo = ticket;
				this.ApplyPrototypeTicketHolder(ticket);
			}
		}

		#endregion

		#region IPostAuthRedirectInfoProvider2

		/// <summary>
		/// Unlike the PostAuthRedirectionInfo property, the result here is computed on every call
		/// from the given configurations and is not cached; null means no post-auth Web UI
		/// selection settings are configured.
		/// </summary>
		public IPostAuthRedirectInfo GetPostAuthRedirectionInfo(string[] configurations)
		{
			lock (this.SyncRoot)
			{
				var settings = this.ConfigProvider.PostAuthWebUISelectionSettings;
				if (settings == null)
				{
					return null;
				}

				return this.GetPostAuthRedirectionInfoCore(settings, configurations);
			}
		}

		#endregion

		#region IPostAuthRedirectInfoProvider

		public IPostAuthRedirectInfo PostAuthRedirectionInfo
		{
			get
			{
				lock (this.SyncRoot)
				{
					var settings = this.ConfigProvider.PostAuthWebUISelectionSettings;
					if (settings == null)
					{
						return null;
					}

					// Nothing is cached while settings are null, so a read after settings appear
					// still computes a value. Computing needs an app host, hence the throw when
					// this authenticator was built without one.
					if (this.postAuthRedirectInfo == null)
					{
						if (this.appHost == null)
						{
							throw new InvalidOperationException();
						}

						this.postAuthRedirectInfo = this.GetPostAuthRedirectionInfoCore(settings, this.appHost);
					}

					return this.postAuthRedirectInfo;
				}
			}
		}

		#endregion

		#endregion

		#region Protected/internal methods

		protected abstract bool CanAuthenticateCore { get; }
		protected abstract void ApplyPrototypeTicketHolder(AuthenticationTicketInfo ticketInfo);
		protected abstract AuthenticationTicket AuthenticateCore();
		protected abstract IPostAuthRedirectInfo GetPostAuthRedirectionInfoCore(
			WebInterfaceSelectionSettings configSettings, string[] configurations);
		protected abstract IPostAuthRedirectInfo GetPostAuthRedirectionInfoCore(
			WebInterfaceSelectionSettings configSettings, AppHostInfo appHost);

		protected abstract DateTime? GetPasswordVerifiedAtUtc();

		internal AuthConfigurationProvider ConfigProvider => this.configProvider;
		internal object SyncRoot => this.syncRoot;

		protected IClientLogonService ClientLogonService => this.clientLogonService;
		protected string ClientHost => this.clientHost;

		/// <summary>
		/// Reads signaturePublicKey and prototypeTicketInfo without taking SyncRoot itself;
		/// Authenticate holds the lock while it calls the abstract AuthenticateCore.
		/// </summary>
		protected AuthenticationTicket AuthenticateCore(IClientLogonSession logonSession,
			AuthTicketApplicationInfo applicationInfo)
		{
			if (logonSession == null)
			{
				throw new ArgumentNullException("logonSession");
			}
			if (applicationInfo == null)
			{
				throw new ArgumentNullException("applicationInfo");
			}

			// The sign-in action is processed before user info is read, so if processing throws,
			// no ticket is built.
			this.ProcessSignInAction(logonSession);

			var userInfo = logonSession.GetUserInfo();
			var publicKey = this.signaturePublicKey;

			var prototypeTicket = this.prototypeTicketInfo;
			// A prototype is reused only when it belongs to the same SID as the user who just
			// signed in; otherwise a fresh ticket is created below.
			if (prototypeTicket != null &&
				prototypeTicket.UserInfo.SidInternal.Equals(userInfo.SidInternal))
			{
				// create a copy of prototype ticket
				// with updated application list

				var applications = new Dictionary<string, AuthTicketApplicationInfo>(
					prototypeTicket.Applications, StringComparer.OrdinalIgnoreCase);

				// Names compare case-insensitively and an entry already on the prototype wins: a
				// prototype holding "Web" plus an incoming "web" keeps the prototype's entry.
				if (!applications.ContainsKey(applicationInfo.Name))
				{
					applications.Add(applicationInfo.Name, applicationInfo);
				}

				// The copy keeps the prototype's Id, issue time, user, logon session and signature
				// key, gets a new Guid and a fresh expiry of now plus TicketLifetime, and uses the
				// subclass's password-verified time only when the prototype has none. It is
				// converted but not passed to AddAuthTicket.
				var otherTicketInfo = new AuthenticationTicketInfo(
					prototypeTicket.Id,
					System.Guid.NewGuid(),
					prototypeTicket.IssuedAtUtc,
					prototypeTicket.PasswordVerifiedAtUtc ?? this.GetPasswordVerifiedAtUtc(),
					DateTime.UtcNow.Add(this.ConfigProvider.TicketLifetime),
					prototypeTicket.UserInfo,
					prototypeTicket.LogonSession,
					new ReadOnlyDictionary<string, AuthTicketApplicationInfo>(applications),
					prototypeTicket.SignaturePublicKey);

				return this.authManager.ToTicket(otherTicketInfo);
			}

			// A new ticket carries the key last set through SetSignaturePublicKey, which is null
			// if it was never set, and is registered with the manager before conversion.
			var ticketInfo = new AuthenticationTicketInfo(this.GetPasswordVerifiedAtUtc(),
				DateTime.UtcNow.Add(this.ConfigProvider.TicketLifetime),
				userInfo, logonSession, applicationInfo, publicKey);

			this.authManager.AddAuthTicket(ticketInfo);

			return this.authManager.ToTicket(ticketInfo);
		}

		protected void ProcessSignInAction(IClientLogonSession innerSession)
		{
			if (innerSession is null)
				throw new ArgumentNullException(nameof(innerSession));

			var clientContext = innerSession.GetClientContext();
			PipelineProcessor.ProcessCommand(
				new SignInAction(clientContext, false) { ClientHost = this.clientHost }
					.ToCommand(this.configProvider.AdmObject, CommandSender.Client, clientContext),
				true);
		}

		/// <summary>
		/// Reports against the configuration's AdmObject as the target application.
		/// </summary>
		protected void ProcessFailedSignInAttemptAction(Exception exception,
			IClientLogonSession clientSession, string username)
		{
			this.ProcessFailedSignInAttemptAction(exception, clientSession, this.ConfigProvider.AdmObject, username);
		}

		protected void ProcessFailedSignInAttemptAction(Exception exception,
			IClientLogonSession clientSession, IAdmObject application, string username)
		{
			// Without a session, an anonymous one is created with the default
			// ADS_AUTHENTICATION_ENUM value so the action still gets a client context.
			if (clientSession == null)
			{
				clientSession = this.ClientLogonService.CreateForAnonymous(default(ADS_AUTHENTICATION_ENUM));
			}

			var clientContext = clientSession.GetClientContext();
			var action = new SignInAction(exception, clientContext, false);
			action.ClientHost = this.ClientHost;
			// Username stays unset when the given name is null or empty.
			if (!string.IsNullOrEmpty(username))
			{
				action.Username = username;
			}
			var command = action.ToCommand(application, CommandSender.Client, clientContext);

			// If processing the failure action throws, that error is dropped and the sign-in
			// exception passed in is thrown instead; if processing succeeds, the method returns
			// normally and the caller decides what to do with the exception.
			try
			{
				PipelineProcessor.ProcessCommand(command, true);
			}
			catch (Exception)
			{
				throw exception;
			}
		}

		#endregion
	}

	/// <summary>
	/// Base class for auth ticket application info.
	/// </summary>
	internal abstract class AuthTicketApplicationInfo
	{
		#region Fields

		private readonly string name;

		#endregion

		#region Construction

		protected AuthTicketApplicationInfo(string name)
		{
			this.name = name;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Used as the key in a ticket's application map, where AuthenticateCore matches it
		/// case-insensitively.
		/// </summary>
		public string Name => this.name;
		public abstract AuthenticationType AuthType { get; }

		#endregion
	}
}
