using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// The exception raised when the password violates the domain password policy.
    /// </summary>
    [Serializable]
    public class PasswordRestrictionException : DirectoryComException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordRestrictionException"/> class.
        /// </summary>
        public PasswordRestrictionException()
            : this(DirectoryErrors.PasswordRestriction)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordRestrictionException"/> class.
        /// </summary>
        /// <param name="message">The message about exception raised by server.</param>
        public PasswordRestrictionException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordRestrictionException"/> class.
        /// </summary>
        /// <param name="message">The message about exception raised by server.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        public PasswordRestrictionException(string message, Exception inner)
            : base(message ?? DirectoryErrors.PasswordRestriction, ComHresult.FromWin32(1325), inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordRestrictionException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        protected PasswordRestrictionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Keeps the current message; the built-in text is used only when the message is null.
        /// </summary>
        public override Exception Clone(Exception innerException)
        {
            return new PasswordRestrictionException(Message, innerException);
        }
    }
}
