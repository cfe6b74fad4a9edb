/*
 * Models a rejected authentication token as its own subtype of UnauthorizedAccessException, so
 * code catching the base type also catches it.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
    [System.Serializable]
    public class AuthTokenInvalidException : UnauthorizedAccessException
    {
        public AuthTokenInvalidException() { }
        public AuthTokenInvalidException(string message) : base(message) { }
        public AuthTokenInvalidException(string message, System.Exception inner) : base(message, inner) { }

        /// <summary>
        /// Rebuilds the exception from serialized data during runtime deserialization.
        /// </summary>
        protected AuthTokenInvalidException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
