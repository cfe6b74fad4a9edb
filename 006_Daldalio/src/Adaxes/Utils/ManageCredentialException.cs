using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// The exception that is thrown when an error occurrs
    /// while saving or loading credentials using
    /// <see cref="CredentialStorage"/> class.
    /// </summary>
    [Serializable]
    public class ManageCredentialException : Exception
    {

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageCredentialException"/> class.
        /// </summary>
        public ManageCredentialException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageCredentialException"/> class
        /// with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ManageCredentialException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageCredentialException"/> class
        /// with a specified error message and a reference to the inner exception that is
        /// the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception,
        /// or a null reference if no inner exception is specified.</param>
        public ManageCredentialException(
            string message,
            Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageCredentialException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// of the specific exception.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="info"/> parameter is a null reference.</exception>
        /// <exception cref="SerializationException">The class name is a null reference or <see cref="Exception.HResult"/> is zero.</exception>
        protected ManageCredentialException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
