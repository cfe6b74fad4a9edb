using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Logging
{
    /// <summary>
    /// The exception is thrown when the database type is invalid.
    /// </summary>
    [Serializable]
    public class InvalidDatabaseTypeException : System.Runtime.InteropServices.COMException
    {
        /// <summary>
        /// The parameterless and message constructors leave the base class default HRESULT.
        /// </summary>
        public InvalidDatabaseTypeException() { }

        public InvalidDatabaseTypeException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the InvalidDatabaseTypeException class with a specified error message and
        /// a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the inner parameter is not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception. </param>
        public InvalidDatabaseTypeException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Initializes a new instance of the InvalidDatabaseTypeException class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown. </param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination. </param>
        /// <exception cref="T:System.ArgumentNullException">The info parameter is a null reference (Nothing in Visual Basic). </exception>
        /// <exception cref="T:System.Runtime.Serialization.SerializationException">The class name is a null reference (Nothing in Visual Basic) or HResult is zero (0). </exception>
        protected InvalidDatabaseTypeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
