using System;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>Contains parameters for setting credential properties.</summary>
    [Serializable]
    public class AuthSetCredentialsParams
    {
        private string username;
        private string password;
        private string securityQuestionAnswer;

        /// <summary>Initializes a new instance of the <see cref="AuthSetCredentialsParams"/> class.</summary>
        /// <param name="username">The new value for Adaxes credential username property.</param>
        /// <param name="password">The new value for Adaxes credential password property.</param>
        /// <param name="securityQuestionAnswer">
        /// The new value for Adaxes credential security question answer property.
        /// </param>
        public AuthSetCredentialsParams(string username, string password, string securityQuestionAnswer)
        {
            // Only the username is required. A null password or answer is allowed and passed
            // through as is.
            ExceptionHelper.ThrowIfNullOrEmpty(username, nameof(username));

            this.username = username;
            this.password = password;
            this.securityQuestionAnswer = securityQuestionAnswer;
        }

        /// <summary>Gets the new value for Adaxes credential username property.</summary>
        public string Username
        {
            get { return username; }
        }

        /// <summary>Gets the new value for Adaxes credential password property.</summary>
        public string Password
        {
            get { return password; }
        }

        /// <summary>Gets the new value for Adaxes credential security question answer property.</summary>
        public string SecurityQuestionAnswer
        {
            get { return securityQuestionAnswer; }
        }
    }
}
