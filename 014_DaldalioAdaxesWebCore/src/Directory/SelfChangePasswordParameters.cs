/*
 * An immutable set of inputs for a user's own password change: the authentication data, the new
 * password and the security question answers. The constructor rejects any null argument. Equality
 * compares all three parts, so two instances built from equal parts count as the same request.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public class SelfChangePasswordParameters
    {
        public SelfChangePasswordParameters(
            AuthenticationParameters authenticationParameters,
            string newPassword,
            SecurityQuestionParameters securityQuestionParameters)
        {
            if (authenticationParameters == null)
            {
                throw new System.ArgumentNullException(nameof(authenticationParameters));
            }

            if (newPassword == null)
            {
                throw new System.ArgumentNullException(nameof(newPassword));
            }

            if (securityQuestionParameters == null)
            {
                throw new System.ArgumentNullException(nameof(securityQuestionParameters));
            }

            this.authenticationParameters = authenticationParameters;
            this.securityQuestionParameters = securityQuestionParameters;
            this.newPassword = newPassword;
        }

        /// <summary>
        /// The password is compared with ordinal comparison, which is case-sensitive. The security
        /// question and authentication parts are compared through their own Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as SelfChangePasswordParameters;
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (!System.StringComparer.Ordinal.Equals(newPassword, other.NewPassword))
            {
                return false;
            }

            if (!securityQuestionParameters.Equals(other.SecurityQuestionParameters))
            {
                return false;
            }

            if (!authenticationParameters.Equals(other.AuthenticationParameters))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Combines a fixed seed by XOR with a case-insensitive hash of the password and the
            // hashes of both parameter objects. The null checks give 0, but the constructor
            // prevents null fields. The case-insensitive hash is coarser than the ordinal Equals,
            // so instances that are equal always hash alike.
            return -2098490455 ^ (newPassword == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(newPassword)) ^ (securityQuestionParameters == null ? 0 : securityQuestionParameters.GetHashCode()) ^ (authenticationParameters == null ? 0 : authenticationParameters.GetHashCode());
        }

        public AuthenticationParameters AuthenticationParameters
        {
            get
            {
                return authenticationParameters;
            }
        }

        public string NewPassword
        {
            get
            {
                return newPassword;
            }
        }

        public SecurityQuestionParameters SecurityQuestionParameters
        {
            get
            {
                return securityQuestionParameters;
            }
        }

        private readonly AuthenticationParameters authenticationParameters;
        private readonly string newPassword;
        private readonly SecurityQuestionParameters securityQuestionParameters;
    }
}
