/*
 * Signals a locked-out account and adds two details to the API error body: whether self-unlock is
 * enabled and the lockout duration in minutes. Both values come only from the three-argument
 * constructor. AddSpecificErrorCodes writes them into the HttpError alongside the fixed code
 * accountLockedOut.
 */
using System;
using System.Runtime.Serialization;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Errors
{
    [Serializable]
    public class AuthAccountLockedOutException : Web.Core.Common.Errors.ApiAuthBaseException
    {
        /// <summary>
        /// These stay false and null unless the three-argument constructor sets them, so the other
        /// constructors report those defaults.
        /// </summary>
        private bool isSelfUnlockEnabled;
        private int? lockoutDurationMinutes;

        /// <inheritdoc />
        public AuthAccountLockedOutException()
        {
        }

        /// <inheritdoc />
        public AuthAccountLockedOutException(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public AuthAccountLockedOutException(string message, bool isSelfUnlockEnabled, int? lockoutDurationMinutes)
            : base(message)
        {
            this.isSelfUnlockEnabled = isSelfUnlockEnabled;
            this.lockoutDurationMinutes = lockoutDurationMinutes;
        }
        
        /// <inheritdoc />
        public AuthAccountLockedOutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        
        protected AuthAccountLockedOutException(SerializationInfo info, StreamingContext context)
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

            // Both keys are always added, so a null duration is written as a null value rather
            // than omitted. For example, true and 30 add isSelfUnlockEnabled=true and
            // lockoutDurationMinutes=30.
            result.Add("isSelfUnlockEnabled", isSelfUnlockEnabled);
            result.Add("lockoutDurationMinutes", lockoutDurationMinutes);
        }

        /// <inheritdoc />
        protected override string Code { get { return ApiErrorCode; } }

        /// <summary>
        /// Error code returned to API.
        /// </summary>
        private const string ApiErrorCode = "accountLockedOut";
    }
}
