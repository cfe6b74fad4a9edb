/*
 * Signals that the requested operation is not allowed through the web interface. Beyond the base
 * exception, it only supplies the fixed API error code operationNotAllowedForWebUI through its
 * Code override.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Errors
{
    [Serializable]
    public class AuthOperationNotAllowedForWebUIException : Web.Core.Common.Errors.ApiAuthBaseException
    {
        /// <inheritdoc />
        public AuthOperationNotAllowedForWebUIException()
        {
        }

        /// <inheritdoc />
        public AuthOperationNotAllowedForWebUIException(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public AuthOperationNotAllowedForWebUIException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor that a Serializable exception needs; it restores only
        /// base-class state because this type adds no fields.
        /// </summary>
        protected AuthOperationNotAllowedForWebUIException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <inheritdoc />
        protected override string Code { get { return ApiErrorCode; } }

        /// <summary>
        /// Error code returned to API.
        /// </summary>
        private const string ApiErrorCode = "operationNotAllowedForWebUI";
    }
}
