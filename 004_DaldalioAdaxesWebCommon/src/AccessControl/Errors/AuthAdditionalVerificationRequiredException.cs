/*
 * Tells the client that extra verification is needed and which prompts to show. It adds
 * displayCaptcha and displaySecurityQuestion to the API error body under the code
 * additionalVerificationRequired. Only the four-argument public constructor sets the flags from
 * caller values; every other path leaves both false.
 */
using System;
using System.Runtime.Serialization;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Errors
{
    [Serializable]
    public class AuthAdditionalVerificationRequiredException : Web.Core.Common.Errors.ApiAuthBaseException
    {
        private bool displayCaptcha;
        private bool displaySecurityQuestion;

        /// <inheritdoc />
        public AuthAdditionalVerificationRequiredException()
        {
        }

        /// <inheritdoc />
        public AuthAdditionalVerificationRequiredException(string message)
            : base(message)
        {
            this.displayCaptcha = false;
            this.displaySecurityQuestion = false;
        }
        
        /// <summary>
        /// This constructor is protected, unlike its siblings, so outside code that wraps an inner
        /// exception must use the four-argument overload and state both flags.
        /// </summary>
        protected AuthAdditionalVerificationRequiredException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <inheritdoc />
        public AuthAdditionalVerificationRequiredException(string message, bool displayCaptcha, bool displaySecurityQuestion, Exception innerException)
            : base(message, innerException)
        {
            this.displayCaptcha = displayCaptcha;
            this.displaySecurityQuestion = displaySecurityQuestion;
        }
        
        protected AuthAdditionalVerificationRequiredException(SerializationInfo info, StreamingContext context)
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

            // Both flags are written every time; with the shorter constructors the client receives
            // false for each.
            result.Add("displayCaptcha", displayCaptcha);
            result.Add("displaySecurityQuestion", displaySecurityQuestion);
        }

        /// <inheritdoc />
        protected override string Code { get { return ApiErrorCode; } }

        /// <summary>
        /// Error code returned to API.
        /// </summary>
        private const string ApiErrorCode = "additionalVerificationRequired";
    }
}
