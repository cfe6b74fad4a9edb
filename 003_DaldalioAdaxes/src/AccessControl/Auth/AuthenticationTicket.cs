using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>Contains information about an authentication ticket.</summary>
    [Serializable]
    public class AuthenticationTicket
    {
        private readonly string id;
        private readonly DateTime expiresAtUtc;
        private readonly AdmUserInfo userInfo;
        private readonly IAdmLogonSession logonSession;
        private readonly HashSet<string> applications;
        private readonly byte[] signaturePublicKey;
        private readonly string token;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationTicket"/> class.
        /// </summary>
        /// <param name="id">The unique identifier of the ticket.</param>
        /// <param name="token">The authentication token.</param>
        /// <param name="expiresAtUtc">
        /// The date and time when the ticket is no longer valid, in coordinated universal time (UTC).
        /// </param>
        /// <param name="userInfo">The user account information.</param>
        /// <param name="logonSession">The user's Adaxes logon session.</param>
        /// <param name="applications">The short names of the applications that user can login.</param>
        /// <param name="signaturePublicKey">The public key for signing hashing.</param>
        public AuthenticationTicket(
            string id,
            string token,
            DateTime expiresAtUtc,
            AdmUserInfo userInfo,
            IAdmLogonSession logonSession,
            ICollection<string> applications,
            byte[] signaturePublicKey)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));
            ExceptionHelper.ThrowIfNullOrEmpty(token, nameof(token));
            if (userInfo == null)
            {
                throw new ArgumentNullException(nameof(userInfo));
            }
            if (logonSession == null)
            {
                throw new ArgumentNullException(nameof(logonSession));
            }
            // An empty application set is rejected as well as null. Both cases throw
            // ArgumentNullException.
            if (applications == null || applications.Count == 0)
            {
                throw new ArgumentNullException(nameof(applications));
            }

            this.id = id;
            this.token = token;
            this.expiresAtUtc = expiresAtUtc;
            this.userInfo = userInfo;
            this.logonSession = logonSession;
            // Application names are matched without regard to case. Duplicates that differ only in
            // case collapse into one entry.
            this.applications = new HashSet<string>(applications, StringComparer.OrdinalIgnoreCase);
            // The public key is not checked, and the array is stored without a copy.
            this.signaturePublicKey = signaturePublicKey;
        }

        /// <summary>Gets the unique identifier of the ticket.</summary>
        public string Id
        {
            get { return id; }
        }

        /// <summary>Gets the authentication token.</summary>
        public string Token
        {
            get { return token; }
        }

        /// <summary>
        /// Gets the date and time when the ticket is no longer valid, in coordinated universal time (UTC).
        /// </summary>
        public DateTime ExpiresAtUtc
        {
            get { return expiresAtUtc; }
        }

        /// <summary>Gets the user account information.</summary>
        public AdmUserInfo UserInfo
        {
            get { return userInfo; }
        }

        /// <summary>Gets the user's Adaxes logon session.</summary>
        public IAdmLogonSession LogonSession
        {
            get { return logonSession; }
        }

        /// <summary>Gets the short names of the applications that user can login.</summary>
        public ISet<string> Applications
        {
            // The returned set is the ticket's own set, so callers that change it change the
            // ticket.
            get { return applications; }
        }

        /// <summary>Gets the public key for signing hashing.</summary>
        public byte[] SignaturePublicKey
        {
            get { return signaturePublicKey; }
        }
    }
}
