using System;
using System.Globalization;
using Autofac;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.Core
{
    /// <summary>
    /// Provides storage for <see cref="ILifetimeScope"/>s.
    /// </summary>
    public class CrossRequestScopeStorage : SelfCleaningContainer<ILifetimeScope>, ICrossRequestScopeStorage
    {
        private readonly TimeSpan scopeLifetime;

        /// <summary>
        /// cleanupInterval controls how often expired entries are purged; scopeLifetime is how long
        /// an entry lives without renewal.
        /// </summary>
        public CrossRequestScopeStorage(Daldalio.Adaxes.Utils.ITimerFactory timerFactory, TimeSpan cleanupInterval,
            Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger logger, TimeSpan scopeLifetime)
            : base(timerFactory, cleanupInterval, logger)
        {
            this.scopeLifetime = scopeLifetime;
        }

        /// <summary>
        /// How long a scope lives without renewal (the scope lifetime given to the constructor).
        /// </summary>
        public TimeSpan IdleTimeout => this.scopeLifetime;

        /// <summary>
        /// Saves a scope into the collection.
        /// </summary>
        /// <param name="scope">The lifetime scope needed to be saved.</param>
        /// <param name="principal">The <see cref="IUserPrincipal"/>, associated with the scope.</param>
        /// <returns>The generated GUID for the scope.</returns>
        public Guid Add(ILifetimeScope scope, IUserPrincipal principal)
        {
            if (scope == null)
                throw new ArgumentNullException("scope");
            if (principal == null)
                throw new ArgumentNullException("principal");

            var saved = false;
            var id = Guid.NewGuid();

            // The base Add throws ArgumentException on a duplicate key. A GUID clash is
            // practically impossible, but retrying with a fresh GUID guarantees the returned ID is
            // unique for this user.
            while (!saved)
            {
                var key = BuildKey(id, principal.AccountInfo);

                try
                {
                    // Exceptions other than ArgumentException escape the loop, and the scope is
                    // then left unsaved.
                    Add(key, scope, this.scopeLifetime);
                    saved = true;
                }
                catch (ArgumentException)
                {
                    id = Guid.NewGuid();
                }
            }

            return id;
        }

        /// <summary>
        /// Gets the scope by its GUID and updates its last seen time.
        /// </summary>
        /// <param name="id">The GUID of the scope.</param>
        /// <param name="principal">The <see cref="IUserPrincipal"/>, for which the scope is restored.</param>
        /// <exception cref="CrossRequestScopeNotFoundException">
        /// Occurs if a scope with required GUID is not found.</exception>
        public ILifetimeScope Get(Guid id, IUserPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");

            return Get(id, principal.AccountInfo);
        }

        /// <inheritdoc cref="Get(System.Guid,Daldalio.Adaxes.Web.Common.AccessControl.IUserPrincipal)"/>
        public ILifetimeScope Get(Guid id, AuthenticatedUserAccountInfo accountInfo)
        {
            if (accountInfo == null)
                throw new ArgumentNullException("accountInfo");

            var key = BuildKey(id, accountInfo);
            ILifetimeScope scope;

            // A missing entry, an expired entry, and a GUID that belongs to another account all
            // look the same to the caller: not found.
            if (!TryGetValue(key, out scope))
                throw new CrossRequestScopeNotFoundException();

            // Reading a scope extends its lifetime, so a scope stays alive while requests keep
            // using it.
            Renew(key);
            return scope;
        }

        /// <summary>
        /// Explicitly updates the last seen time of a scope.
        /// </summary>
        /// <param name="id">The GUID of the scope.</param>
        /// <param name="principal">The <see cref="IUserPrincipal"/>, with which the scope is associated.</param>
        /// <exception cref="CrossRequestScopeNotFoundException">
        /// Occurs if a scope with required GUID is not found.</exception>
        public void Renew(Guid id, IUserPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");

            var key = BuildKey(id, principal.AccountInfo);
            // Renew reports false for unknown keys, and this method turns that into the same
            // exception Get throws.
            if (!Renew(key))
                throw new CrossRequestScopeNotFoundException();
        }

        /// <summary>
        /// Removes a scope by its GUID.
        /// </summary>
        /// <param name="id">The GUID of the scope.</param>
        /// <param name="principal">The <see cref="IUserPrincipal"/>, with which the scope is associated.</param>
        public void Remove(Guid id, IUserPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");

            var key = BuildKey(id, principal.AccountInfo);
            // Removing an absent key raises no exception here, so repeated removals are harmless.
            Remove(key);
        }

        /// <summary>
        /// The key combines the owner's SID with the GUID, so a scope can only be reached by the
        /// account that created it. Example: SID "S-1-5-21-1" and a GUID give
        /// "S-1-5-21-1:xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx".
        /// </summary>
        private static string BuildKey(Guid id, AuthenticatedUserAccountInfo accountInfo)
        {
            return accountInfo.ObjectSid + ":"
                + id.ToString("D", CultureInfo.InvariantCulture);
        }
    }
}
