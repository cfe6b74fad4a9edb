using System;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>Contains registration information of the authenticator.</summary>
    [Serializable]
    public class AuthenticatorRegistration
    {
        private string id;
        private DateTime expireAtUtc;

        /// <summary>Initializes a new instance of the <see cref="AuthenticatorRegistration"/> class.</summary>
        /// <param name="id">Unique identifier of the authenticator.</param>
        /// <param name="expireAtUtc">
        /// The date and time when the authenticator registration will expire
        /// (when it becomes invalid), in coordinated universal time (UTC).
        /// </param>
        public AuthenticatorRegistration(string id, DateTime expireAtUtc)
        {
            // Only the id is checked. The expiration time is stored as given, and its Kind is not
            // checked.
            ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));

            this.id = id;
            this.expireAtUtc = expireAtUtc;
        }

        /// <summary>Gets the unique identifier of the authenticator.</summary>
        public string Id
        {
            get { return id; }
        }

        /// <summary>
        /// Gets the date and time when the authenticator registration will expire
        /// (when it becomes invalid), in coordinated universal time (UTC).
        /// </summary>
        public DateTime ExpireAtUtc
        {
            get { return expireAtUtc; }
        }
    }
}
