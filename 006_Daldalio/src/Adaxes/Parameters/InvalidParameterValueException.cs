using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Parameters
{
    /// <summary>
    /// The exception is thrown when parameter value has wrong format or
    /// required parameter value is empty.
    /// </summary>
    [Serializable]
    public class InvalidParameterValueException : COMException
    {
        /// <summary>
        /// Every constructor except the parameterless one sets this HRESULT, so COM callers receive
        /// one fixed code for invalid parameter values.
        /// </summary>
        const int Error = unchecked((int)0x80005008);

        /// <summary>
        /// Initializes a new instance of the InvalidParameterValueException class to empty string.
        /// </summary>
        public InvalidParameterValueException() { }

        /// <summary>
        /// Initializes a new instance of the InvalidParameterValueException class
        /// with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InvalidParameterValueException(string message)
            : base(message, Error) { }

        /// <summary>
        /// Initializes a new instance of the InvalidParameterValueException class with a
        /// specified error message and a reference to the inner exception that is the cause of
        /// this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If
        /// the inner parameter is not a null reference (Nothing in Visual Basic), the current
        /// exception is raised in a catch block that handles the inner exception.</param>
        public InvalidParameterValueException(string message, Exception inner)
            : base(message, inner)
        {
            // This COMException base constructor takes no error code, so the code is assigned
            // afterwards.
            HResult = Error;
        }

        /// <summary>
        /// Initializes a new instance of the InvalidParameterValueException class with
        /// serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about
        /// the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about
        /// the source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">The info parameter is a null
        /// reference (Nothing in Visual Basic). </exception>
        /// <exception cref="T:System.Runtime.Serialization.SerializationException">The class
        /// name is a null reference (Nothing in Visual Basic) or HResult is zero (0). </exception>
        protected InvalidParameterValueException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
