/*
 * Turns an account token string into an authentication ticket and caches each ticket under the
 * Base64 form of the token's value hash, so repeated calls within the ticket lifetime return the
 * same ticket. On a cache miss, TryGetFor looks up the stored token through AccountTokenManager,
 * then CreateLogonSession checks the token expiry and the account state. Only after that does it
 * record activity and build a new ticket. One shared instance is created lazily and disposed when
 * the service shuts down. The constructor subscribes to AccountTokenManager.TokenDeleted so
 * deleted tokens are evicted from the cache, and Dispose unsubscribes.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using System.Collections.Generic;
using System.Threading;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Thread-safe <see cref="IAccountTokenAuthTicketProvider"/> implementation wrapping the
    ///  <see cref="AccountTokenManager"/> capabilities.
    /// </summary>
    internal sealed class AccountTokenAuthTicketProvider : IAccountTokenAuthTicketProvider, IDisposable
    {
        #region Instance Holder (Singleton)
        private static readonly object instanceSyncRoot = new();
        private static AccountTokenAuthTicketProvider? instance;
        public static AccountTokenAuthTicketProvider Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists, and the inner check
                // stops a second thread that passed the outer check from building another
                // instance.
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                        {
                            var newInstance = new AccountTokenAuthTicketProvider(ClientLogonService.Instance);

                            Thread.MemoryBarrier(); // make sure that instance is fully constructed before being
                                                    // assigned to the variable exposed to the outer world
                            instance = newInstance;

                            // Registered once, by the thread that creates the instance, so the
                            // shutdown handler disposes exactly that instance.
                            Initializer.ServiceShuttingDown += (_, _) => newInstance.Dispose();
                        }
                    }
                }

                return instance;
            }
        }
        #endregion

        #region Nested typed
        // Cache key is the Base64 form of the token value hash
        //  returned by the AccountTokenManager.TryGetTokenValueHash,
        //  and used in AccountTokenManager.TryGetToken.
        private class AccountTokenTicketCacheItem : ITempItemHolder
        {
            private readonly string key;
            private readonly AuthenticationTicket ticket;

            public AccountTokenTicketCacheItem(string key, AuthenticationTicket ticket)
            {
                this.key = key;
                this.ticket = ticket;
            }

            /// <summary>
            /// An item expires together with its ticket: once the ticket's ExpiresAtUtc is in the
            /// past, IsExpired is true.
            /// </summary>
            public bool IsExpired => ticket.ExpiresAtUtc < System.DateTime.UtcNow;
            public string Key => key;
            public AuthenticationTicket Ticket => ticket;
        }
        #endregion 

        private readonly IClientLogonService logonService;
        /// <summary>
        /// Used as the ticket expiry offset, which makes it the cache lifetime of each item as
        /// well, because item expiry follows ticket expiry.
        /// </summary>
        private static readonly TimeSpan ticketLifetime = TimeSpan.FromMinutes(5);
        
        // The time-to-live for the cached tickets is always 5 minutes,
        //  therefore cleaning up once per minute should be enough.
        private static readonly TimeSpan cacheCleanupPeriod = TimeSpan.FromMinutes(1);
        
        private readonly TempItemContainer<AccountTokenTicketCacheItem> cache = new(cacheCleanupPeriod);

        public AccountTokenAuthTicketProvider(IClientLogonService logonService)
        {
            this.logonService = logonService;

            // The static event keeps a reference to this instance until Dispose removes the
            // handler.
            AccountTokenManager.TokenDeleted += OnTokenDeleted;
        }

        /// <summary>
        /// Returns false when the token yields no value hash or no stored token matches it. It
        /// throws InvalidAuthenticationTokenException when the token or its account is no longer
        /// valid.
        /// </summary>
        public bool TryGetFor(string token, out AuthenticationTicket? result)
        {
            result = null;

            if (!AccountTokenManager.TryGetTokenValueHash(token, out byte[] tokenValueHash))
            {
                return false;
            }

            var key = CreateKey(tokenValueHash);
            // A hit skips the account checks and UpdateLastActivity; these run again only after
            // the cached item expires or is removed.
            if (cache.TryGet(key, out AccountTokenTicketCacheItem? ticketContainer))
            {
                result = ticketContainer.Ticket;

                return true;
            }

            if (!AccountTokenManager.TryGetToken(tokenValueHash, out var accountToken))
            {
                return false;
            }

            // Runs before UpdateLastActivity, so a token rejected by the checks throws before its
            // activity is recorded.
            var logonSession = CreateLogonSession(accountToken);
            AccountTokenManager.UpdateLastActivity(tokenValueHash);

            // The ticket holds a new random key, the original token, an expiry five minutes from
            // now, the user info and the session wrapper, and it is tied to the "<REST API>"
            // application name.
            var ticket = new AuthenticationTicket(AdsiHelper.GenerateRandomKey(40),
                token, DateTime.UtcNow.Add(ticketLifetime),
                logonSession.GetUserInfo(), new AdmLogonSession(logonSession), ["<REST API>"],
                null);

            // The result comes from what GetOrAdd returns rather than from the local ticket, so
            // the caller gets whichever item the cache holds for this key.
            ticketContainer = cache.GetOrAdd(new AccountTokenTicketCacheItem(key, ticket));
            result = ticketContainer.Ticket;
            return true;
        }

        private IClientLogonSession CreateLogonSession(AccountToken accountToken)
        {
            // A null ExpiresAt means the token never expires; otherwise it is compared with local
            // time, so an expiry of 10:00 checked at 10:01 throws.
            if (accountToken.ExpiresAt is DateTime expiresAt && expiresAt < DateTime.Now)
            {
                throw new InvalidAuthenticationTokenException();
            }

            try
            {
                // Binds by the token's account SID and requests the attributes that the disabled
                // and expiry checks below read; the as-cast yields null when the bound object is
                // not a user.
                var admUser = AdmObjectBinder.BindToObject(accountToken.AccountSid,
                    requiredAttributes: ["userAccountControl",
                        "msDS-User-Account-Control-Computed",
                        "accountExpires"]) as IADsUser;

                if (admUser is null)
                {
                    // ERROR_DS_NO_SUCH_OBJECT
                    throw new InvalidAuthenticationTokenException(
                        Adsi.ComExceptionBuilder.GetErrorMessage(
                            Interop.ComHresult.FromWin32(8240)));
                }

                // Only the AccountDisabled read is guarded, so a missing property counts as "not
                // disabled" while any other failure falls to the outer handlers.
                try
                {
                    if (admUser.AccountDisabled)
                    {
                        throw new InvalidAuthenticationTokenException(
                            Adsi.ComExceptionBuilder.GetErrorMessage(
                                Interop.ComHresult.FromWin32(Interop.COMConstants.ERROR_ACCOUNT_DISABLED)),
                            AuthTicketRevokeReason.AccountDisabled);
                    }
                }
                catch (System.Runtime.InteropServices.COMException ex)
                    when (ex.HResult == unchecked((int)0x8000500D)) // E_ADS_PROPERTY_NOT_FOUND
                {
                    // Not able to read userAccountControl , supposing that the account is not disabled.
                }

                if (AdsiHelper.IsAccountExpired(admUser))
                {
                    throw new InvalidAuthenticationTokenException(
                        Adsi.ComExceptionBuilder.GetErrorMessage(
                            Interop.ComHresult.FromWin32(Interop.COMConstants.ERROR_ACCOUNT_EXPIRED)),
                        AuthTicketRevokeReason.AccountExpired);
                }

                return logonService.CreateFor(admUser, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
            }
            catch (InvalidAuthenticationTokenException)
            {
                // Rethrown unchanged so the revoke reason set above survives instead of being
                // wrapped by the handler below.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a bind or logon error, becomes a token error that
                // carries only the original message.
                throw new InvalidAuthenticationTokenException(ex.Message);
            }
        }

        private void OnTokenDeleted(object? sender, AccountTokenDeletedArgs e)
        {
            // Uses the same key function as TryGetFor, so the hash from the event finds the item
            // cached for that token.
            string key = CreateKey(e.TokenValueHash);
            cache.Remove(key);
        }

        /// <summary>
        /// The same hash always gives the same key, which is what lets TryGetFor and OnTokenDeleted
        /// address one cache entry.
        /// </summary>
        private static string CreateKey(byte[] tokenValueHash) => Convert.ToBase64String(tokenValueHash);

        public void Dispose()
        {
            AccountTokenManager.TokenDeleted -= OnTokenDeleted;
        }
    }
}
