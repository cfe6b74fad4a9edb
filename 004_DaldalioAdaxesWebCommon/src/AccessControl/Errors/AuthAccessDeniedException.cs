/*
 * Signals an authentication attempt rejected as access denied. Beyond the base exception, it only
 * supplies the fixed API error code accessDenied through its Code override.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Errors
{
    [Serializable]
    public class AuthAccessDeniedException : Web.Core.Common.Errors.ApiAuthBaseException
    {
        /// <inheritdoc />
        public AuthAccessDeniedException()
        {
        }

        /// <inheritdoc />
        public AuthAccessDeniedException(string message)
            : base(message)
        {
        }
        
        /// <inheritdoc />
        public AuthAccessDeniedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        
        /// <summary>
        /// Deserialization constructor that a Serializable exception needs; it restores only
        /// base-class state because this type adds no fields.
        /// </summary>
        protected AuthAccessDeniedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <inheritdoc />
        protected override string Code { get { return ApiErrorCode; } }

        /// <summary>
        /// Error code returned to API.
        /// </summary>
        private const string ApiErrorCode = "accessDenied";
    }
}
