/*
 * Signals a general authentication failure. Beyond the base exception, it only supplies the fixed
 * API error code authFailed through its Code override.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Errors
{
    [Serializable]
    public class AuthFailedException : Web.Core.Common.Errors.ApiAuthBaseException
    {
        public AuthFailedException()
        {
        }

        public AuthFailedException(string message)
            : base(message)
        {
        }

        public AuthFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor that a Serializable exception needs; it restores only
        /// base-class state because this type adds no fields.
        /// </summary>
        protected AuthFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <inheritdoc />
        public override string Code { get { return ApiErrorCode; } }

        /// <summary>
        /// Error code returned to API.
        /// </summary>
        private const string ApiErrorCode = "authFailed";
    }
}
