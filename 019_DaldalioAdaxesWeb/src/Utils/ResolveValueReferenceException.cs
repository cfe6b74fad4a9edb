using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Utils
{
    /// <summary>
    /// The exception that is thrown when some errors occured while resolving value references.
    /// </summary>
    [Serializable]
    public class ResolveValueReferenceException : Exception
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the ResolveValueReferenceException class.
        /// </summary>
        public ResolveValueReferenceException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ResolveValueReferenceException class
        /// with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ResolveValueReferenceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ResolveValueReferenceException class
        /// with a specified error message and a reference to the inner exception
        /// that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception.
        /// -or-
        /// A null reference (Nothing in Visual Basic) if no inner exception is specified.
        /// </param>
        public ResolveValueReferenceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        #endregion

        #region	Protected Methods
        /// <summary>
        /// Initializes a new instance of the ResolveValueReferenceException class
        /// with serialized data.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about 
        /// the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The StreamingContext that contains contextual information 
        /// about the source or destination.
        /// </param>
        protected ResolveValueReferenceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
