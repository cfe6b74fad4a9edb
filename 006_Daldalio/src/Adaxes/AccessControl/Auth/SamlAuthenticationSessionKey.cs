/*
 * Pairs a username with a SAML provider id as an immutable value key whose equality and hash code
 * both ignore case, using ordinal comparison.
 */
using System;

namespace Daldalio.Adaxes.AccessControl.Auth {
    internal struct SamlAuthenticationSessionKey {
        readonly string username;

        readonly string samlProviderId;

        public SamlAuthenticationSessionKey(
            string username,
            string samlProviderId)
        {
            this.username = username;
            this.samlProviderId = samlProviderId;
        }

        public string Username => this.username;

        public string SamlProviderId => this.samlProviderId;

        /// <summary>
        /// Both parts must match ignoring case, so ("Bob", "Idp1") equals ("BOB", "idp1"), and two
        /// null values count as equal.
        /// </summary>
        public bool Equals(SamlAuthenticationSessionKey other) {
            return
                StringComparer.OrdinalIgnoreCase.Equals(this.username, other.username)
                && StringComparer.OrdinalIgnoreCase.Equals(this.samlProviderId, other.samlProviderId);
        }

        public override string ToString() {
            return this.username + this.samlProviderId;
        }

        public override bool Equals(object obj) {
            if (obj is SamlAuthenticationSessionKey) {
                var typedObj = (SamlAuthenticationSessionKey)obj;
                return this.Equals(typedObj);
            }

            return false;
        }

        /// <summary>
        /// Multiplying the first hash by 397 before the XOR keeps keys with swapped values apart.
        /// Both values must be non-null here, because the comparer's GetHashCode throws on null.
        /// </summary>
        public override int GetHashCode() {
            return
                StringComparer.OrdinalIgnoreCase.GetHashCode(this.username) * 397
                ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.samlProviderId);
        }
    }
}
