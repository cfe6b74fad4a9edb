/*
 * Signals that a username matched more than one account. Beyond the base exception, it only
 * supplies the fixed API error code usernameIsAmbiguous through its Code override.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Errors
{
    [Serializable]
    public class AuthUsernameIsAmbiguousException : Web.Core.Common.Errors.ApiAuthBaseException
    {
        public AuthUsernameIsAmbiguousException()
        {
        }

        public AuthUsernameIsAmbiguousException(string message)
            : base(message)
        {
        }
        
        public AuthUsernameIsAmbiguousException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        
        /// <summary>
        /// Deserialization constructor that a Serializable exception needs; it restores only
        /// base-class state because this type adds no fields.
        /// </summary>
        protected AuthUsernameIsAmbiguousException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <inheritdoc />
        protected override string Code { get { return ApiErrorCode; } }

        /// <summary>
        /// Error code returned to API.
        /// </summary>
        private const string ApiErrorCode = "usernameIsAmbiguous";
    }
}
