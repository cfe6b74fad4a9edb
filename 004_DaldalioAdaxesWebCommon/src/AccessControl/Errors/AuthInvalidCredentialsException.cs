/*
 * Signals rejected credentials and reports how many attempts remain. AddSpecificErrorCodes writes
 * that count to the API error body under the code invalidCredentials.
 */
using System;
using System.Runtime.Serialization;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Errors
{
    [Serializable]
    public class AuthInvalidCredentialsException : Web.Core.Common.Errors.ApiAuthBaseException
    {
        /// <summary>
        /// Set only by the (message, attemptsLeft) constructor; otherwise it is 0, which the client
        /// receives just as it would a real count of zero.
        /// </summary>
        private int attemptsLeft;

        /// <inheritdoc />
        public AuthInvalidCredentialsException()
        {
        }

        /// <inheritdoc />
        public AuthInvalidCredentialsException(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public AuthInvalidCredentialsException(string message, int attemptsLeft)
            : base(message)
        {
            this.attemptsLeft = attemptsLeft;
        }

        /// <inheritdoc />
        public AuthInvalidCredentialsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        
        protected AuthInvalidCredentialsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <inheritdoc />
        public override void AddSpecificErrorCodes(HttpError result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            // For an exception created with attemptsLeft 2, the error body gains attemptsLeft=2.
            // The value is added without a range check, so a negative input passes through.
            result.Add("attemptsLeft", attemptsLeft);
        }

        /// <inheritdoc />
        protected override string Code { get { return ApiErrorCode; } }

        /// <summary>
        /// Error code returned to API.
        /// </summary>
        private const string ApiErrorCode = "invalidCredentials";
    }
}
