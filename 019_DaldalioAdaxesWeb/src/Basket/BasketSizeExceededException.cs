using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Basket
{
    /// <summary>
    /// The exception that is thrown when the sum of the sizes of objects in the basket exceed the maximum allowed size.
    /// </summary>
    [Serializable]
    public class BasketSizeExceededException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BasketSizeExceededException"/> class with default properties.
        /// </summary>
        public BasketSizeExceededException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasketSizeExceededException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public BasketSizeExceededException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasketSizeExceededException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a <see langword="null"/> reference if no inner exception is specified.</param>
        public BasketSizeExceededException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasketSizeExceededException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected BasketSizeExceededException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
