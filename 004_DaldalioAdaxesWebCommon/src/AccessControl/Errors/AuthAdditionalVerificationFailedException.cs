/*
 * Signals a failed extra verification step and attaches the brute-force protection error type to
 * the API error body, under the fixed code additionalVerificationFailed. The type is supplied only
 * by the two-argument constructor and written out by AddSpecificErrorCodes.
 */
using System;
using System.Runtime.Serialization;
using System.Web.Http;

using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Errors
{
    [Serializable]
    public class AuthAdditionalVerificationFailedException : Web.Core.Common.Errors.ApiAuthBaseException
    {
        /// <summary>
        /// Holds the default value of BruteForceProtectionErrorType unless the (message,
        /// bruteForceErrorType) constructor sets it, so the other constructors still report that
        /// default.
        /// </summary>
        private BruteForceProtectionErrorType bruteForceErrorType;

        /// <inheritdoc />
        public AuthAdditionalVerificationFailedException()
        {
        }

        /// <inheritdoc />
        public AuthAdditionalVerificationFailedException(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public AuthAdditionalVerificationFailedException(string message, BruteForceProtectionErrorType bruteForceErrorType)
            : base(message)
        {
            this.bruteForceErrorType = bruteForceErrorType;
        }
        
        /// <inheritdoc />
        public AuthAdditionalVerificationFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        
        protected AuthAdditionalVerificationFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <inheritdoc />
        public override void AddSpecificErrorCodes(HttpError result)
        {
            // A null error body is rejected before anything is added. The bruteForceErrorType key
            // is then always written, even when no type was supplied.
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            result.Add("bruteForceErrorType", bruteForceErrorType);
        }

        /// <inheritdoc />
        protected override string Code { get { return ApiErrorCode; } }

        /// <summary>
        /// Error code returned to API.
        /// </summary>
        private const string ApiErrorCode = "additionalVerificationFailed";
    }
}
