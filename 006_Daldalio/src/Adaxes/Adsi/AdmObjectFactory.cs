using System;

using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Creates the interfaces of <see cref="PersistentObjectsConstants.Adsnamespaces"/> namespace.
    /// </summary>
    public sealed class AdmObjectFactory : Daldalio.Remoting.MarshalByRefObjectBase, IAdmObjectFactory2, IAdmObjectFactoryComposite
    {
        /// <summary>
        /// Optional hook that opens a session for the current user; when null, every logon goes
        /// through ClientLogonService.
        /// </summary>
        private readonly Func<ADS_AUTHENTICATION_ENUM, IClientLogonSession> currentUserSessionFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmObjectFactory"/> class.
        /// </summary>
        public AdmObjectFactory()
            : this(null)
        {
            
        }

        internal AdmObjectFactory(Func<ADS_AUTHENTICATION_ENUM, IClientLogonSession> currentUserSessionFactory)
        {
            this.currentUserSessionFactory = currentUserSessionFactory;
        }

        #region IAdmObjectFactory members

        /// <summary>
        /// <para>Gets the directory object by the specified <paramref name="adsPath"/> and authentication credentials.</para>
        /// </summary>
        /// <param name="adsPath">The ADSI path to the object.</param>
        /// <param name="principalName">Principal name in the form <c>"&lt;domain&gt;\\&lt;username&gt;"</c>. If <c>null</c>, Adaxes will try to identify the current user.</param>
        /// <param name="userPassword">Authentication password. If <c>null</c>, the password of the current user will be used.</param>
        /// <param name="authOptions">Authentication mechanism to use while binding. Only <see cref="ADS_AUTHENTICATION_ENUM.ADS_SERVER_BIND"/>, <see cref="ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION"/> 
        /// and <see cref="ADS_AUTHENTICATION_ENUM.ADS_RESERVED_1"/> are supported.</param>
        /// <returns>The <see cref="IADs"/> pointer to the object.</returns>
        public object GetObject(string adsPath, string principalName, string userPassword, int authOptions)
        {
            ADS_AUTHENTICATION_ENUM authentication = (ADS_AUTHENTICATION_ENUM)authOptions;
            IClientLogonSession logonSession = CreateLogonSession(principalName, userPassword, authentication);

            // The client's time zone is only filled in when the session has none yet, so an
            // existing setting is never overwritten.
            TimeZoneInfo clientTimeZone = ClientTimeZoneMarshaller.GetClientTimeZone();
            if (clientTimeZone != null)
            {
                logonSession.SetClientTimeZoneIfEmpty(clientTimeZone);
            }
            ClientContext clientContext = logonSession.GetClientContext(new ClientContextParams { ClientVersion = ClientVersionHolder.Get() });

            // Paths from this entry point are always bound pipelined.
            return AdmObjectBinder.BindToObject(adsPath, clientContext, true, null);
        }

        /// <summary>
        /// Gets the directory object by the specified path using the specified logon session.
        /// </summary>
        /// <param name="path">The ADSI path to the object.</param>
        /// <param name="logonSession">The logon session to use.</param>
        /// <param name="useFastBind">Determines whether fast binding should be used.</param>
        /// <returns>The bound object.</returns>
        public object GetObject(string path, Interop.Adsi.IAdmLogonSession logonSession, bool useFastBind)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(path, "path");
            if (logonSession == null)
            {
                throw new ArgumentNullException("logonSession");
            }

            if (!(logonSession is AdmLogonSession))
            {
                throw new ArgumentException(Adaxes.Resources.AdsiStrings.ErrorLogonSessionInvalid);
            }

            AdmLogonSession currentLogonSession = logonSession as AdmLogonSession;
            if (!(logonSession is AdmLogonSession))
            {
                throw new ArgumentException(Adaxes.Resources.AdsiStrings.ErrorLogonSessionInvalid);
            }

            if (currentLogonSession.IsExpired())
            {
                throw new Exceptions.LogonFailureException(Daldalio.Adaxes.Adsi.LogonFailureReason.Expired,
                    Adaxes.Resources.Strings.ErrorLogonSessionIsExpired, null);
            }

            ClientContext clientContext = currentLogonSession.InnerSession.GetClientContext(new ClientContextParams { ClientVersion = ClientVersionHolder.Get() });
            if (useFastBind)
            {
                // The context is cloned before the fast-bind flag is added, so the session's
                // shared context is not altered for other callers.
                clientContext = clientContext.Clone();
                clientContext.AuthOptions = clientContext.AuthOptions | ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND;
            }
            return AdmObjectBinder.BindToObject(path, clientContext, true, null);
        }

        /// <summary>
        /// Returns null, so that infrastructure could detect that the current instance exports IAdmObjectFactory2
        /// for infinite lifetime.
        /// </summary>
        /// <returns>Null.</returns>
        public override object InitializeLifetimeService()
        {
            // A null lease means the remoted instance never expires.
            return null;
        }

        #region IAdmObjectFactory2 members

        /// <summary>
        /// Always success.
        /// </summary>
        public void PingIAdmObjectFactory2()
        {
        }

        #endregion

        #region IAdmLogonSessionFactory members

        /// <summary>
        /// Creates the logon session.
        /// </summary>
        /// <param name="username">The username of user. If <c>null</c>, current user will be used.</param>
        /// <param name="password">The password of user. If <c>null</c>, password of current user will be used.</param>
        /// <returns>The logon session.</returns>
        public Interop.Adsi.IAdmLogonSession CreateLogonSession(string username, string password)
        {
            return new AdmLogonSession(CreateLogonSession(username, password, Interop.Adsi.ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION));
        }

        /// <summary>
        /// Always success.
        /// </summary>
        public void PingIAdmLogonSessionFactory()
        {
        }

        #endregion

        #region IAdmSamlAuthenticationProvider Members

        /// <summary>
        /// Build SAML request (AuthnRequest) to identity provider.
        /// </summary>
        /// <param name="returnUrl">URL to call after the request is procceeded.</param>
        /// <param name="configurationName">Name of authentication configuration.</param>
        /// <returns>URL of identity provider and SAML request (AuthnRequest).</returns>
        [Obsolete("Use mechanism of authenticators (SAML authenticator) instead of this interface.")]
        public AdmSamlRequestInfo BuildSamlRequest(string returnUrl, string configurationName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(returnUrl, "returnUrl");
            ExceptionHelper.ThrowIfNullOrEmpty(configurationName, "configurationName");

            ISamlAuthenticator samlAuth = CreateSamlAuthenticator(configurationName);
            var info = samlAuth.BuildSignInRequest(returnUrl);
            return new AdmSamlRequestInfo(info.SamlRequest, info.DestinationUrl);
        }

        /// <summary>
        /// Performs SAML authentication using identity provider response (response to SAML request).
        /// </summary>
        /// <param name="samlResponseInfo">Contains SAML response (AuthnResponse from identity provide) and authentication configuration name.</param>
        /// <returns>Information about sign on user.</returns>
        [Obsolete("Use mechanism of authenticators (SAML authenticator) instead of this interface.")]
        public AdmSamlAuthenticationInfo AuthenticateUser(AdmSamlResponseInfo samlResponseInfo)
        {
            ExceptionHelper.ThrowIfNull<AdmSamlResponseInfo>(samlResponseInfo, "samlResponseInfo");

            string configurationName = samlResponseInfo.ConfigurationName;
            ISamlAuthenticator samlAuth = CreateSamlAuthenticator(configurationName);
            samlAuth.SetSignInResponse(samlResponseInfo.SamlResponse);

            var authInfo = ((IAuthenticator)samlAuth).Authenticate();
            // The ticket created during authentication is removed at once; this legacy entry point
            // returns the logon session directly and does not use ticket lookup.
            AuthenticationManager.Instance.RemoveAuthTicket(authInfo.Id);

            return new AdmSamlAuthenticationInfo(authInfo.LogonSession, configurationName);
        }

        /// <summary>
        /// Process SAML logout request and makes corresponding actions (rejecting sessions for example) 
        /// and build information for response.
        /// </summary>
        /// <param name="samlLogoutRequestInfo">Contains SAML logout request and authentication configuration name.</param>
        /// <returns>Information for the response (SAML response and destination URL).</returns>
        [Obsolete("Use mechanism of authenticators (SAML authenticator) instead of this interface.")]
        public AdmSamlLogoutResponseInfo LogoutUser(AdmSamlLogoutRequestInfo samlLogoutRequestInfo)
        {
            ExceptionHelper.ThrowIfNull<AdmSamlLogoutRequestInfo>(samlLogoutRequestInfo, "samlLogoutRequestInfo");

            var signOutInfo = new SignOutSamlRequestInfo(
                samlLogoutRequestInfo.SamlRequest,
                samlLogoutRequestInfo.ConfigurationName);
            var samlResponseInfo = AuthenticationManager.Instance.ProcessSignOutRequest(signOutInfo);
            return new AdmSamlLogoutResponseInfo(samlResponseInfo.SamlResponse, samlResponseInfo.DestinationUrl);
        }

        /// <summary>
        /// Always success.
        /// </summary>
        public void PingIAdmSamlAuthenticationProvider()
        {
        }

        #endregion

        #endregion

        private static ISamlAuthenticator CreateSamlAuthenticator(string configurationName)
        {
            CreateAuthenticatorParams p = new CreateAuthenticatorParams(configurationName, null);
            // A configuration whose authenticator is not SAML yields null from the cast and is
            // reported as having no SAML settings.
            ISamlAuthenticator auth = AuthenticationManager.Instance.CreateAuthenticator(p) as ISamlAuthenticator;
            if (auth == null)
            {
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Adaxes.Resources.Strings.ErrorConfigurationDoesNotHaveSamlSettings, configurationName));
            }
            return auth;
        }

        private IClientLogonSession CreateLogonSession(string username, string password, ADS_AUTHENTICATION_ENUM authOptions)
        {
            // The current-user factory is used only when no username is given, the hook is set,
            // and ADS_NO_AUTHENTICATION is not requested; all other cases go through
            // ClientLogonService.
            if (string.IsNullOrEmpty(username) && currentUserSessionFactory != null
                && (authOptions & ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION) == 0)
            {
                return currentUserSessionFactory(authOptions);
            }
            return ClientLogonService.Instance.Logon(username, password, authOptions);
        }
    }
}
