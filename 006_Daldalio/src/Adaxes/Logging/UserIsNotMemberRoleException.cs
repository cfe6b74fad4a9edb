/*
 * Exception for a user who is not a member of a required role, derived from COMException. Each
 * public constructor sets the same fixed HResult. The serialization constructor keeps whatever
 * HResult was stored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Logging
{
    [Serializable]
    [SuppressMessage("Microsoft.Design", "CA1058:TypesShouldNotExtendCertainBaseTypes", Justification = "It is for backward compatibility")]
    public class UserIsNotMemberRoleException : COMException
    {
        #region Constructors

        /// <summary>
        /// Without a message, the base exception's default message applies; only the HResult is set
        /// here.
        /// </summary>
        public UserIsNotMemberRoleException()
        {
            HResult = -2147024891;
        }

        protected UserIsNotMemberRoleException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public UserIsNotMemberRoleException(string message)
            : base(message)
        {
            HResult = -2147024891;
        }

        public UserIsNotMemberRoleException(string message, Exception inner)
            : base(message, inner)
        {
            HResult = -2147024891;
        }
        #endregion
    }
}
