/*
 * Issues, caches, renews and revokes authentication tickets, and keeps authenticators alive
 * between sign-in steps. Authenticators are built per application according to its logon type and
 * registered under a random 40-character id that expires after the application's sign-session
 * lifetime. A ticket is addressed either by its 40-character id or by an encrypted token;
 * GetAuthTicketInfo resolves both into the `tickets` container, where each ticket id maps to a
 * cache of up to five versions, newest first, and a token can rebuild a missing entry. Renewal
 * adds a version with a new Guid, and ToTicket turns any version back into an encrypted token.
 * Event-bus callbacks queue users for debounced removal of their ticket caches, and Dispose stops
 * the containers and the subscription.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.EventBus;
using Daldalio.Remoting;
using Daldalio.Saml;
using Daldalio.Saml.Saml2P;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ClientLogonService = Daldalio.Adaxes.Remoting.ClientLogonService;
using EventBus = Daldalio.Adaxes.Utils.EventBus.EventBus;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    public sealed class AuthenticationManager : MarshalByRefObjectBase, IAuthenticationManager,
        ISamlAuthenticationManager, IAuthenticationManagerInternal, IDisposable
    {
        /// <summary>
        /// How often the two temp containers run cleanup: the ticket container every 3 minutes,
        /// which also triggers the revocation sweep in OnBeforeCleanupExpiredItems, and the
        /// authenticator registrations every minute.
        /// </summary>
        private static readonly TimeSpan ticketContainerCleanupPeriod = TimeSpan.FromMinutes(3);
        private static readonly TimeSpan regAuthenticatorCleanupPeriod = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Renewal period used by CalculateRenewPeriod when none of the ticket's applications has a
        /// configuration that can be loaded, including a ticket with no applications.
        /// </summary>
        private static readonly TimeSpan defaultTicketLifetime = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Debounce window for queued deletions: each EnqueueItemDeletion call replaces the pending
        /// timer, so a burst of events for several users is handled in one DeletePendingItems pass.
        /// </summary>
        private static readonly TimeSpan debounceItemDeletionInterval = TimeSpan.FromSeconds(2);

        /// <summary>
        /// IsTicketId treats a string of exactly this length as a ticket id; a string of any other
        /// length goes down the encrypted-token path.
        /// </summary>
        internal const int TicketIdLength = 40;
        internal const int AuthenticatorRegistrationIdLength = 40;
        /// <summary>
        /// Most versions one ticket cache keeps; AddVersionUnsafe drops the oldest beyond this. A
        /// token whose version has been dropped is rebuilt through GetOrAddVersion on its next
        /// lookup.
        /// </summary>
        private const int authSessionCacheMaxLength = 5;

        /// <summary>
        /// Shared instance built through the public constructor with the default dependencies.
        /// </summary>
        private static readonly AuthenticationManager instance = new();

        private readonly IAuthConfigurationProviderFactory authConfigurationProviderFactory;
        private readonly IAuthenticationTokenEncryptor tokenEncryptor;
        private readonly IClientLogonService clientLogonService;
        private readonly IAuthenticationTicketInvalidationManager invalidationManager;
        private readonly IAccountTokenAuthTicketProvider accountTokenTicketProvider;

        /// <summary>
        /// Ticket caches keyed by ticket id, each holding that ticket's recent versions plus the
        /// user and logon session they share.
        /// </summary>
        private readonly AuthenticationTicketCacheContainer tickets;
        /// <summary>
        /// Registered authenticators keyed by registration id; a holder that expires or is removed
        /// disposes its authenticator.
        /// </summary>
        private readonly TempItemContainer<AuthenticatorRegistrationHolder> registeredAuthenticators;

        /// <summary>
        /// Handle for both event handlers; disposing it in Dispose stops the callbacks into a
        /// disposed container.
        /// </summary>
        private readonly IDisposable eventSubscription;

        public AuthenticationManager()
            : this(new AuthConfigurationProviderFactory(), new AuthenticationTokenEncryptor(),
                ClientLogonService.Instance, AuthenticationTicketInvalidationManager.Instance,
                AccountTokenAuthTicketProvider.Instance, EventBus.Instance)
        {
        }

        /// <summary>
        /// Receives every collaborator from the caller. The ticket container gets a TimerFactory,
        /// which it uses both for periodic cleanup and for the deletion debounce timer.
        /// </summary>
        internal AuthenticationManager(
            IAuthConfigurationProviderFactory authConfigurationProviderFactory,
            IAuthenticationTokenEncryptor tokenEncryptor,
            IClientLogonService clientLogonService,
            IAuthenticationTicketInvalidationManager invalidationManager,
            IAccountTokenAuthTicketProvider accountTokenTicketProvider,
            IEventBus eventBus)
        {
            this.authConfigurationProviderFactory = authConfigurationProviderFactory;
            this.tokenEncryptor = tokenEncryptor;
            this.clientLogonService = clientLogonService;
            this.invalidationManager = invalidationManager;
            tickets = new AuthenticationTicketCacheContainer(new TimerFactory(), ticketContainerCleanupPeriod);
            registeredAuthenticators =
                new TempItemContainer<AuthenticatorRegistrationHolder>(regAuthenticatorCleanupPeriod);
            this.accountTokenTicketProvider = accountTokenTicketProvider;
            // Account changes and revoked sign sessions both end in EnqueueItemDeletion keyed by
            // the object's GUID.
            eventSubscription = eventBus.Subscribe<ObjectModifiedEvent, SignSessionRevokeEvent>(OnObjectModified,
                OnSignSessionRevoke);
        }

        public static AuthenticationManager Instance => instance;

        public int GetRegisteredAuthenticatorsCount()
        {
            return registeredAuthenticators.Count;
        }

        #region IAuthenticationManager

        /// <summary>
        /// Picks the authenticator class from the application's configured logon type. Only the
        /// explicit-credential and Windows authenticators also receive the configuration factory.
        /// Any other logon type throws ServiceNotSupportFeatureException.
        /// </summary>
        public IAuthenticator CreateAuthenticator(CreateAuthenticatorParams createParams)
        {
            if (createParams == null)
            {
                throw new ArgumentNullException(nameof(createParams));
            }

            var configProvider = CreateConfigurationProvider(createParams.ApplicationName);
            switch (configProvider.LogonType)
            {
                case AutoLogonType.Disabled:
                    return new ExplicitCredAuthenticator(configProvider, createParams.ClientHost,
                        createParams.AppHost, clientLogonService, this, authConfigurationProviderFactory);

                case AutoLogonType.Windows:
                    return new WindowsAuthenticator(configProvider, createParams.ClientHost, createParams.AppHost,
                        clientLogonService, this, authConfigurationProviderFactory);

                case AutoLogonType.Saml:
                    return new SamlAuthenticator(configProvider, createParams.ClientHost, createParams.AppHost,
                        clientLogonService, this);

                default:
                    throw new ServiceNotSupportFeatureException();
            }
        }

        /// <summary>
        /// The cast assumes an authenticator created by CreateAuthenticator; any other
        /// IAuthenticator implementation fails the cast with InvalidCastException. The registration
        /// expires at now plus the configured sign-session lifetime: with an 8-hour lifetime at
        /// 10:00 UTC it expires at 18:00. Its holder then reports IsExpired, and on removal the
        /// authenticator is disposed.
        /// </summary>
        public AuthenticatorRegistration RegisterAuthenticator(IAuthenticator authenticator)
        {
            if (authenticator == null)
            {
                throw new ArgumentNullException(nameof(authenticator));
            }

            var authenticatorInternal = (Authenticator)authenticator;

            var reg = new AuthenticatorRegistration(
                AdsiHelper.GenerateRandomKey(AuthenticatorRegistrationIdLength),
                DateTime.UtcNow.Add(authenticatorInternal.ConfigProvider.SignSessionLifetime));

            var holder = new AuthenticatorRegistrationHolder(reg, authenticator);
            registeredAuthenticators.Add(holder);

            return reg;
        }

        public IAuthenticator GetRegisteredAuthenticator(string id)
        {
            // An empty or null id throws instead of returning null. Only an unknown id yields
            // null.
            ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));

            if (!registeredAuthenticators.TryGet(id, out var holder))
            {
                return null;
            }

            return holder.Authenticator;
        }

        public void UnregisterAuthenticator(string id)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));

            registeredAuthenticators.Remove(id);
        }

        /// <summary>
        /// Account tokens are checked first, so a string the account-token provider accepts never
        /// reaches the ticket cache. An unknown or invalidated 40-character id returns null. An
        /// encrypted token that fails decryption or validation throws from GetAuthTicketInfo
        /// instead.
        /// </summary>
        public AuthenticationTicket GetAuthTicket(string ticketIdOrToken)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(ticketIdOrToken, nameof(ticketIdOrToken));

            // Try to handle account token first
            if (accountTokenTicketProvider.TryGetFor(ticketIdOrToken, out var accountToken))
            {
                return accountToken;
            }

            var ticketInfo = GetAuthTicketInfo(ticketIdOrToken);
            return ticketInfo == null ? null : ToTicket(ticketInfo);
        }

        /// <summary>
        /// Renewing keeps the ticket id and adds a new version, so the returned token differs from
        /// the one passed in. An id that is unknown or invalidated becomes an ArgumentException
        /// here rather than a null result.
        /// </summary>
        public AuthenticationTicket RenewAuthTicket(string ticketIdOrToken)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(ticketIdOrToken, nameof(ticketIdOrToken));

            var origTicket = GetAuthTicketInfo(ticketIdOrToken);
            if (origTicket == null)
            {
                throw new ArgumentException(AccessControlStrings.ErrorAuthTokenIsInvalid);
            }

            var newTicket = RenewAuthTicket(origTicket);
            return ToTicket(newTicket);
        }

        public void RemoveAuthTicket(string ticketIdOrToken)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(ticketIdOrToken, nameof(ticketIdOrToken));

            // For an id, the cache entry is read before removal because its user SID is needed to
            // record the invalidation. An unknown id is ignored.
            if (IsTicketId(ticketIdOrToken))
            {
                if (!tickets.TryGet(ticketIdOrToken, out var ticket))
                {
                    return;
                }
                tickets.Remove(ticketIdOrToken);
                invalidationManager.InvalidateTicket(ticket.UserInfo.SidInternal, ticketIdOrToken);
                return;
            }

            // A string that fails to decrypt is ignored. The invalidation is recorded even when no
            // cache entry exists, because GetAuthTicketInfo can rebuild an entry from the token
            // alone and then relies on IsTicketInvalid to reject it.
            AuthenticationToken authToken;
            try
            {
                authToken = tokenEncryptor.Decrypt(ticketIdOrToken);
            }
            catch (InvalidAuthenticationTokenException)
            {
                return;
            }

            invalidationManager.InvalidateTicket(authToken.UserSid, authToken.Id);
            tickets.Remove(authToken.Id);
        }

        /// <summary>
        /// Handles an IdP-initiated SAML logout. It parses the request, resolves the NameId to an
        /// account (an unknown name throws), and picks the configuration by the explicit name or
        /// else by the issuer's entity id. It then invalidates that user's SAML tickets for the
        /// issuer and returns a Success response that echoes the request id and relay state. The
        /// response is posted to the configured sign-out URL.
        /// </summary>
        public SamlResponseInfo ProcessSignOutRequest(SignOutSamlRequestInfo requestInfo)
        {
            if (requestInfo == null)
            {
                throw new ArgumentNullException(nameof(requestInfo));
            }

            var signOutRequest = Saml2LogoutRequest.Read(requestInfo.SamlRequest);
            var username = signOutRequest.NameId.Value;

            var providerEntityId = signOutRequest.Issuer.Id;

            // The logon session is created only to obtain the user's SID for the invalidation
            // below. Because it comes before the configuration lookup, an unresolvable user fails
            // first.
            var logonSession = clientLogonService.CreateFor(
                ResolvedUsername.Resolve(username,
                    new ResolveUsernameOptions { ThrowIfNotFound = true }),
                default(ADS_AUTHENTICATION_ENUM));

            AuthConfigurationProvider configurationProvider;
            if (!string.IsNullOrEmpty(requestInfo.ConfigurationName))
            {
                configurationProvider = CreateConfigurationProvider(requestInfo.ConfigurationName);
            }
            else
            {
                configurationProvider = CreateConfigProviderBySamlProviderEntityId(providerEntityId);
            }

            var samlSettings = configurationProvider.GetSignInSamlSettingsSafe();

            // Checked before any invalidation, so a configuration without a sign-out URL throws
            // and leaves the user's SAML tickets untouched.
            if (string.IsNullOrEmpty(samlSettings.ProviderSignOutUrl))
            {
                throw new DirectoryComException(Strings.ErrorProviderSignOutUrlMustBeSpecified,
                    ComHresult.FromWin32(8245));
            }

            invalidationManager.InvalidateSamlTickets(logonSession.ClientSid, providerEntityId);

            var responseBuilder = new Saml2LogoutResponse(Saml2StatusCode.Success)
            {
                InResponseTo = signOutRequest.Id,
                RelayState = signOutRequest.RelayState
            };

            // The response gets an Issuer only when the configuration defines an entity id;
            // otherwise it is serialized without one.
            if (!string.IsNullOrEmpty(samlSettings.EntityId))
            {
                responseBuilder.Issuer = new EntityId(samlSettings.EntityId);
            }

            return new SamlResponseInfo(responseBuilder.ToXml(), samlSettings.ProviderSignOutUrl);
        }

        #endregion

        #region IAuthenticationManagerInternal

        /// <summary>
        /// The internal interface members forward to the private implementations so that other
        /// authentication components can add and resolve tickets without the public checks.
        /// </summary>
        void IAuthenticationManagerInternal.AddAuthTicket(AuthenticationTicketInfo ticketInfo)
        {
            AddAuthTicket(ticketInfo);
        }

        AuthenticationTicketInfo IAuthenticationManagerInternal.GetAuthTicketInfo(string ticketIdOrToken)
        {
            return GetAuthTicketInfo(ticketIdOrToken);
        }

        AuthenticationTicket IAuthenticationManagerInternal.ToTicket(AuthenticationTicketInfo ticketInfo)
        {
            return ToTicket(ticketInfo);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Stops both containers' timers and unsubscribes from the event bus; event callbacks that
        /// arrive afterwards are no longer delivered through this subscription.
        /// </summary>
        public void Dispose()
        {
            tickets.Dispose();
            registeredAuthenticators.Dispose();
            eventSubscription.Dispose();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// For an id it only reads the cache: a missing entry or an invalidated latest version
        /// returns null, and nothing is rebuilt. For a token, decryption may throw. A missing cache
        /// is then created from the token with a fresh logon session, the token's version is found
        /// or added, and an invalidated version throws instead of returning null.
        /// </summary>
        private AuthenticationTicketInfo GetAuthTicketInfo(string ticketIdOrToken)
        {
            if (IsTicketId(ticketIdOrToken))
            {
                if (!tickets.TryGet(ticketIdOrToken, out var cache))
                {
                    return null;
                }

                var latestTicketInfo = cache.GetLatestVersion();
                if (invalidationManager.IsTicketInvalid(latestTicketInfo))
                {
                    return null;
                }

                return latestTicketInfo;
            }

            var authToken = tokenEncryptor.Decrypt(ticketIdOrToken);
            if (!tickets.TryGet(authToken.Id, out var ticketsCache))
            {
                var ticketInfo = CreateTicketInfo(authToken);
                // The cache constructor stores ticketInfo as its first version, so the
                // GetOrAddVersion call below finds that version instead of running its creator a
                // second time.
                ticketsCache = tickets.GetOrAdd(ticketInfo.Id, () => new AuthenticationTicketCache(ticketInfo));
            }

            // When the token names a version the cache lacks, for example one renewed elsewhere or
            // trimmed away, it is rebuilt from the token on top of the cached user and session.
            var versionTicketInfo = ticketsCache.GetOrAddVersion(authToken.Version,
                () => CreateTicketInfo(ticketsCache, authToken));
            if (invalidationManager.IsTicketInvalid(versionTicketInfo))
            {
                throw new InvalidAuthenticationTokenException();
            }

            return versionTicketInfo;
        }

        /// <summary>
        /// Builds a version from scratch: it opens a logon session for the token, reads the user
        /// and the token's applications, and then rejects the result with the revoke reason if the
        /// account check finds one.
        /// </summary>
        private AuthenticationTicketInfo CreateTicketInfo(AuthenticationToken authToken)
        {
            var logonSession = clientLogonService.CreateFor(authToken);
            var userInfo = logonSession.GetUserInfo();
            var applications = ReadApplications(authToken.Applications);

            var ticketInfo = new AuthenticationTicketInfo(authToken.Id, authToken.Version, authToken.IssuedAtUtc,
                authToken.PasswordVerifiedAtUtc, authToken.ExpiresAtUtc, userInfo, logonSession, applications,
                authToken.SigningPublicKey);
            EnsureCanCreateTicketForAccount(ticketInfo);
            return ticketInfo;
        }

        /// <summary>
        /// Reuses the cache's user info, logon session and signing key, taking only the per-version
        /// data from the token. This avoids a new logon session when only the version is missing.
        /// </summary>
        private AuthenticationTicketInfo CreateTicketInfo(AuthenticationTicketCache ticketCache,
            AuthenticationToken authToken)
        {
            var applications = ReadApplications(authToken.Applications);

            var ticketInfo = new AuthenticationTicketInfo(ticketCache.Id, authToken.Version, authToken.IssuedAtUtc,
                authToken.PasswordVerifiedAtUtc, authToken.ExpiresAtUtc, ticketCache.UserInfo,
                ticketCache.LogonSession, applications, ticketCache.SignaturePublicKey);
            EnsureCanCreateTicketForAccount(ticketInfo);
            return ticketInfo;
        }

        private static void EnsureCanCreateTicketForAccount(AuthenticationTicketInfo ticketInfo)
        {
            var revokeReason = GetTicketRevokeReason(ticketInfo);
            if (revokeReason.HasValue)
            {
                throw new InvalidAuthenticationTokenException(revokeReason.Value);
            }
        }

        /// <summary>
        /// Revocation is checked only for users of a managed domain. The root object is bound
        /// through the ticket's own logon session, and when that object does not implement
        /// IAuthTicketRevocationChecker no reason is returned and the ticket stays usable.
        /// </summary>
        private static AuthTicketRevokeReason? GetTicketRevokeReason(AuthenticationTicketInfo ticketInfo)
        {
            if (!ticketInfo.UserInfo.IsFromManagedDomain)
            {
                return null;
            }

            if (ticketInfo.LogonSession.BindToObject(null, false, null) is not IAuthTicketRevocationChecker checker)
            {
                return null;
            }

            return checker.GetTicketRevokeReason(ticketInfo);
        }

        /// <summary>
        /// Names are de-duplicated case-insensitively, keeping the first spelling, and unreadable
        /// applications are left out. For example, ["Portal", "portal", "Gone"], where "Gone" has
        /// no loadable configuration, yields one entry keyed "Portal".
        /// </summary>
        private ReadOnlyDictionary<string, AuthTicketApplicationInfo> ReadApplications(IEnumerable<string> appNames)
        {
            var applications = new Dictionary<string, AuthTicketApplicationInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var appName in appNames)
            {
                if (applications.ContainsKey(appName))
                {
                    continue;
                }

                var appInfo = ReadApplication(appName);
                if (appInfo != null)
                {
                    applications.Add(appName, appInfo);
                }
            }

            return new ReadOnlyDictionary<string, AuthTicketApplicationInfo>(applications);
        }

        /// <summary>
        /// Returns null instead of throwing when the configuration cannot be loaded, when its SAML
        /// settings are invalid, or when the logon type is unknown; ReadApplications then omits the
        /// application.
        /// </summary>
        private AuthTicketApplicationInfo ReadApplication(string appName)
        {
            AuthConfigurationProvider configProvider;
            try
            {
                configProvider = authConfigurationProviderFactory.CreateByApplicationName(appName);
            }
            catch (COMException)
            {
                return null;
            }

            switch (configProvider.LogonType)
            {
                case AutoLogonType.Disabled:
                    // The TOTP application is recorded only when TOTP settings exist and are
                    // enabled; otherwise the credential entry carries null.
                    ADM_TOTPENROLLMENTAPPLICATION_ENUM? totpApplication = null;
                    if (configProvider.SignInTotpSettings != null && configProvider.SignInTotpSettings.Enabled)
                    {
                        totpApplication = configProvider.SignInTotpSettings.TotpApplication;
                    }
                    return new CredentialsAuthTicketApplicationInfo(appName, totpApplication);

                case AutoLogonType.Windows:
                    return new WindowsAuthTicketApplicationInfo(appName);

                case AutoLogonType.Saml:
                    SignInSamlSettings samlSettings;
                    try
                    {
                        samlSettings = configProvider.GetSignInSamlSettingsSafe();
                    }
                    catch (InvalidOperationException)
                    {
                        return null;
                    }
                    return new SamlAuthTicketApplicationInfo(appName, samlSettings.ProviderEntityId,
                        samlSettings.ProviderSignInUrl);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Rechecks revocation before extending the ticket. The renewal keeps the id, issue time,
        /// password-verified time, user, session, applications and key, draws a new random version,
        /// and sets expiry to now plus the renew period. Older versions stay valid until they
        /// expire or are trimmed past five.
        /// </summary>
        private AuthenticationTicketInfo RenewAuthTicket(AuthenticationTicketInfo origTicketInfo)
        {
            EnsureCanCreateTicketForAccount(origTicketInfo);

            var renewPeriod = CalculateRenewPeriod(origTicketInfo);
            var newTicketInfo = new AuthenticationTicketInfo(origTicketInfo.Id, Guid.NewGuid(),
                origTicketInfo.IssuedAtUtc, origTicketInfo.PasswordVerifiedAtUtc, DateTime.UtcNow.Add(renewPeriod),
                origTicketInfo.UserInfo, origTicketInfo.LogonSession, origTicketInfo.Applications,
                origTicketInfo.SignaturePublicKey);

            tickets.GetOrAdd(newTicketInfo.Id, () => new AuthenticationTicketCache(newTicketInfo))
                .EnsureVersionAdded(newTicketInfo);

            return newTicketInfo;
        }

        /// <summary>
        /// Uses the longest lifetime among the ticket's applications. With lifetimes of 15 and 60
        /// minutes the ticket is renewed for 60 minutes. Applications whose configuration throws
        /// COMException are skipped, and if none remain the 30-minute default applies.
        /// </summary>
        private TimeSpan CalculateRenewPeriod(AuthenticationTicketInfo ticketInfo)
        {
            TimeSpan? renewPeriod = null;
            foreach (var application in ticketInfo.Applications)
            {
                AuthConfigurationProvider configProvider;
                try
                {
                    configProvider = authConfigurationProviderFactory.CreateByApplicationName(application.Key);
                }
                catch (COMException)
                {
                    continue;
                }

                var lifetime = configProvider.TicketLifetime;
                if (!renewPeriod.HasValue || lifetime > renewPeriod.Value)
                {
                    renewPeriod = lifetime;
                }
            }

            return renewPeriod ?? defaultTicketLifetime;
        }

        /// <summary>
        /// Re-creates the token from the version's data, using the application names as stored, and
        /// encrypts it. The caller gets a new AdmLogonSession wrapper whose lifetime restrictor is
        /// tied to this version, alongside the id and the encrypted token.
        /// </summary>
        private AuthenticationTicket ToTicket(AuthenticationTicketInfo ticketInfo)
        {
            var authToken = new AuthenticationToken(ticketInfo.Id, ticketInfo.Version, ticketInfo.UserInfo.SidInternal,
                ticketInfo.LogonSession.ClientUsername, ticketInfo.IssuedAtUtc, ticketInfo.PasswordVerifiedAtUtc,
                ticketInfo.ExpiresAtUtc, ticketInfo.Applications.Keys.ToArray(), ticketInfo.LogonSession.AuthOptions,
                ticketInfo.SignaturePublicKey);
            var encryptedToken = tokenEncryptor.Encrypt(authToken);

            var logonSession = new AdmLogonSession(ticketInfo.LogonSession);
            logonSession.AddLifetimeRestrictor(ticketInfo);

            return new AuthenticationTicket(authToken.Id, encryptedToken, authToken.ExpiresAtUtc, ticketInfo.UserInfo,
                logonSession, authToken.Applications, ticketInfo.SignaturePublicKey);
        }

        /// <summary>
        /// Creates the cache with this version or, if the id is already cached, adds the version
        /// unless it is present.
        /// </summary>
        private void AddAuthTicket(AuthenticationTicketInfo ticketInfo)
        {
            tickets.GetOrAdd(ticketInfo.Id, () => new AuthenticationTicketCache(ticketInfo))
                .EnsureVersionAdded(ticketInfo);
        }

        private AuthConfigurationProvider CreateConfigurationProvider(string applicationName)
        {
            return authConfigurationProviderFactory.CreateByApplicationName(applicationName);
        }

        private AuthConfigurationProvider CreateConfigProviderBySamlProviderEntityId(string providerEntityId)
        {
            return authConfigurationProviderFactory.CreateBySamlProviderEntityId(providerEntityId);
        }

        private static bool IsTicketId(string ticketIdOrToken)
        {
            // Purely length-based: ids and encrypted tokens are told apart only by whether the
            // string has exactly TicketIdLength characters.
            return ticketIdOrToken.Length == TicketIdLength;
        }

        /// <summary>
        /// Only changes to account state or password attributes queue the user's tickets for
        /// removal; any other modification is ignored. The object GUID is later matched against
        /// each cache's user GUID.
        /// </summary>
        private void OnObjectModified(ObjectModifiedEvent e)
        {
            if (!e.ModifiedAttributes.Contains("userAccountControl") &&
                !e.ModifiedAttributes.Contains("accountExpires") &&
                !e.ModifiedAttributes.Contains("pwdLastSet") &&
                !e.ModifiedAttributes.Contains("unicodePwd"))
            {
                return;
            }

            tickets.EnqueueItemDeletion(e.ObjectInfo.ObjectGuid);
        }

        private void OnSignSessionRevoke(SignSessionRevokeEvent e)
        {
            // Revoking a sign session queues the user's tickets unconditionally, through the same
            // debounced path.
            tickets.EnqueueItemDeletion(e.ObjectInfo.ObjectGuid);
        }

        #endregion

        #region Inner types

        /// <summary>
        /// Keyed by registration id and expired once the registration's UTC expiry has passed.
        /// Removal disposes the authenticator when it implements IDisposable.
        /// </summary>
        private class AuthenticatorRegistrationHolder : ITempItemHolder, ITempItemOnRemove
        {
            private readonly AuthenticatorRegistration item;
            private readonly IAuthenticator authenticator;

            public AuthenticatorRegistrationHolder(AuthenticatorRegistration item, IAuthenticator authenticator)
            {
                this.item = item;
                this.authenticator = authenticator;
            }

            #region ITempItemHolder

            public bool IsExpired => item.ExpireAtUtc < DateTime.UtcNow;

            public string Key => item.Id;

            public void NotifyRemove()
            {
                if (authenticator is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }

            #endregion

            public IAuthenticator Authenticator => authenticator;
        }

        /// <summary>
        /// Extends the temp container in two ways: a revocation sweep before each expiry cleanup,
        /// and debounced deletion of all caches belonging to queued user GUIDs.
        /// </summary>
        private class AuthenticationTicketCacheContainer : TempItemContainer<AuthenticationTicketCache>
        {
            private readonly ITimerFactory timerFactory;

            private HashSet<Guid> pendingDeletion;
            private IDisposable pendingDeletionTimer;
            private readonly Lock pendingDeletionLock = new();

            public AuthenticationTicketCacheContainer(ITimerFactory timerFactory, TimeSpan cleanupPeriod) : base(
                timerFactory, cleanupPeriod)
            {
                this.timerFactory = timerFactory;
            }

            /// <summary>
            /// Before each cleanup it runs the revocation check on every cache's latest version and
            /// force-expires the caches that have a revoke reason. Caches whose user GUID is empty
            /// are skipped.
            /// </summary>
            protected override void OnBeforeCleanupExpiredItems()
            {
                base.OnBeforeCleanupExpiredItems();

                foreach (var cache in GetAll())
                {
                    if (cache.UserInfo.GuidInternal == Guid.Empty)
                    {
                        continue;
                    }

                    var ticketRevokeReason = GetTicketRevokeReason(cache.GetLatestVersion());
                    if (ticketRevokeReason.HasValue)
                    {
                        cache.ForceExpiration();
                    }
                }
            }

            /// <summary>
            /// Disposes the base container first, then, only when called from Dispose, stops any
            /// pending debounce timer under the lock so it cannot fire later.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);

                if (!disposing)
                {
                    return;
                }

                using (pendingDeletionLock.EnterScope())
                {
                    pendingDeletionTimer?.Dispose();
                    pendingDeletionTimer = null;
                }
            }

            /// <summary>
            /// Adds the GUID to the pending set and replaces the timer with one set to the 2-second
            /// interval. For example, events for user A at 0 s and user B at 1.5 s leave one timer,
            /// and both users are handled in a single pass about 2 seconds after the second event.
            /// </summary>
            public void EnqueueItemDeletion(Guid objectId)
            {
                using (pendingDeletionLock.EnterScope())
                {
                    pendingDeletion ??= [];
                    pendingDeletion.Add(objectId);

                    pendingDeletionTimer?.Dispose();

                    pendingDeletionTimer =
                        timerFactory.Create(DeletePendingItems, debounceItemDeletionInterval, true);
                }
            }

            /// <summary>
            /// Takes the pending set and clears it under the lock, then scans the caches outside
            /// the lock, so events arriving during the scan start a new set and timer. Every cache
            /// whose user GUID was pending is removed by its ticket id.
            /// </summary>
            private void DeletePendingItems()
            {
                HashSet<Guid> pending;
                using (pendingDeletionLock.EnterScope())
                {
                    pendingDeletionTimer?.Dispose();
                    pendingDeletionTimer = null;

                    if (pendingDeletion == null)
                    {
                        // All pending items have been revoked revoked outside
                        return;
                    }

                    pending = pendingDeletion;
                    pendingDeletion = null;
                }

                foreach (var cache in GetAll())
                {
                    if (pending.Contains(cache.UserInfo.GuidInternal))
                    {
                        Remove(cache.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Holds one ticket id's shared identity (issue time, user, logon session, signing key) and
        /// a list of versions, newest first. Every access to the list and to forceExpired happens
        /// under lock(this).
        /// </summary>
        private class AuthenticationTicketCache : ITempItemHolder
        {
            private readonly LinkedList<AuthenticationTicketVersionCache> versions = [];

            private readonly string id;
            private readonly DateTime issuedAtUtc;
            private readonly AdmUserInfo userInfo;
            private readonly IClientLogonSession logonSession;
            private readonly byte[] signaturePublicKey;
            private bool forceExpired;

            public AuthenticationTicketCache(AuthenticationTicketInfo ticketInfo)
            {
                id = ticketInfo.Id;
                issuedAtUtc = ticketInfo.IssuedAtUtc;
                userInfo = ticketInfo.UserInfo;
                logonSession = ticketInfo.LogonSession;
                signaturePublicKey = ticketInfo.SignaturePublicKey;

                versions.AddFirst(new AuthenticationTicketVersionCache(ticketInfo.Version, ticketInfo.PasswordVerifiedAtUtc,
                    ticketInfo.ExpiresAtUtc,
                    ticketInfo.Applications));
            }

            #region ITempItemHolder

            /// <summary>
            /// Expired when forced or when no version expires in the future. With versions expiring
            /// at 10:05 and 10:35, at 10:20 the cache is not expired, because the later version is
            /// still live.
            /// </summary>
            public bool IsExpired
            {
                get
                {
                    lock (this)
                    {
                        if (forceExpired)
                        {
                            return true;
                        }

                        foreach (var version in versions)
                        {
                            if (version.ExpiresAtUtc > DateTime.UtcNow)
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }
            }

            public string Key => id;

            #endregion

            public string Id => id;

            public AdmUserInfo UserInfo => userInfo;

            public IClientLogonSession LogonSession => logonSession;

            public byte[] SignaturePublicKey => signaturePublicKey;

            /// <summary>
            /// Set by the revocation sweep; once set, IsExpired reports true regardless of the
            /// versions' expiry times.
            /// </summary>
            public void ForceExpiration()
            {
                lock (this)
                {
                    forceExpired = true;
                }
            }

            /// <summary>
            /// The constructor adds one version and trimming keeps at most five, so the list is
            /// never empty and First is the newest version.
            /// </summary>
            public AuthenticationTicketInfo GetLatestVersion()
            {
                lock (this)
                {
                    return CreateTicketInfo(versions.First!.Value);
                }
            }

            /// <summary>
            /// Runs the creator inside the lock, so two concurrent lookups of the same new version
            /// build it once. If the creator throws, for example on revocation, nothing is added. A
            /// version that already exists is returned as a fresh AuthenticationTicketInfo.
            /// </summary>
            public AuthenticationTicketInfo GetOrAddVersion(Guid version,
                Func<AuthenticationTicketInfo> creator)
            {
                lock (this)
                {
                    var ticketInfo = GetHolderUnsafe(version);
                    if (ticketInfo != null)
                    {
                        return ticketInfo;
                    }

                    ticketInfo = creator();

                    var holder = new AuthenticationTicketVersionCache(version, ticketInfo.PasswordVerifiedAtUtc,
                        ticketInfo.ExpiresAtUtc, ticketInfo.Applications);
                    AddVersionUnsafe(holder);

                    return ticketInfo;
                }
            }

            /// <summary>
            /// Adds the version unless one with the same Guid is already present, so repeated adds
            /// of the same ticket info are harmless.
            /// </summary>
            public void EnsureVersionAdded(AuthenticationTicketInfo ticketInfo)
            {
                lock (this)
                {
                    foreach (var version in versions)
                    {
                        if (version.Version == ticketInfo.Version)
                        {
                            return;
                        }
                    }

                    AddVersionUnsafe(new AuthenticationTicketVersionCache(ticketInfo.Version,
                        ticketInfo.PasswordVerifiedAtUtc, ticketInfo.ExpiresAtUtc, ticketInfo.Applications));
                }
            }

            /// <summary>
            /// Must be called with the lock held. It inserts the version at the front; adding a
            /// sixth version removes the oldest, keeping the five newest.
            /// </summary>
            private void AddVersionUnsafe(AuthenticationTicketVersionCache version)
            {
                versions.AddFirst(version);
                while (versions.Count > authSessionCacheMaxLength)
                {
                    versions.RemoveLast();
                }
            }

            /// <summary>
            /// Must be called with the lock held; returns null when the version Guid is not cached.
            /// </summary>
            private AuthenticationTicketInfo GetHolderUnsafe(Guid version)
            {
                foreach (var item in versions)
                {
                    if (item.Version == version)
                    {
                        return CreateTicketInfo(item);
                    }
                }

                return null;
            }

            /// <summary>
            /// Combines the cache's shared fields with one version's data to form a complete ticket
            /// info.
            /// </summary>
            private AuthenticationTicketInfo CreateTicketInfo(AuthenticationTicketVersionCache version)
            {
                return new AuthenticationTicketInfo(id, version.Version, issuedAtUtc,
                    version.PasswordVerifiedAtUtc,
                    version.ExpiresAtUtc, userInfo, logonSession, version.Applications,
                    signaturePublicKey);
            }
        }

        /// <summary>
        /// Per-version data that differs between renewals of one ticket: the version Guid,
        /// password-verified time, expiry, and application set.
        /// </summary>
        private class AuthenticationTicketVersionCache
        {
            private readonly Guid version;
            private readonly DateTime? passwordVerifiedAtUtc;
            private readonly DateTime expiresAtUtc;
            private readonly ReadOnlyDictionary<string, AuthTicketApplicationInfo> applications;

            public AuthenticationTicketVersionCache(Guid version, DateTime? passwordVerifiedAtUtc, DateTime expiresAtUtc,
                ReadOnlyDictionary<string, AuthTicketApplicationInfo> applications)
            {
                this.version = version;
                this.passwordVerifiedAtUtc = passwordVerifiedAtUtc;
                this.expiresAtUtc = expiresAtUtc;
                this.applications = applications;
            }

            public Guid Version => version;

            public DateTime? PasswordVerifiedAtUtc => passwordVerifiedAtUtc;

            public DateTime ExpiresAtUtc => expiresAtUtc;

            public ReadOnlyDictionary<string, AuthTicketApplicationInfo> Applications => applications;
        }

        #endregion
    }
}
