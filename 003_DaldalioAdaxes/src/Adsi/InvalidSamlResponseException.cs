using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Defines the reason for the <see cref="InvalidSamlResponseException"/>
    /// exception instance.
    /// </summary>
    public enum InvalidSamlResponseReason
    {
        /// <summary>
        /// The response is not an XML document, or is an unknown XML document
        /// type.
        /// </summary>
        UnexpectedDocument = 0,

        /// <summary>
        /// The response has no valid signature, or is not properly signed.
        /// </summary>
        InvalidSignature = 1,

        /// <summary>
        /// The response contains invalid subject confirmation data (a
        /// timestamp, IP address, or recipient, for example).
        /// </summary>
        InvalidSubject = 2,

        /// <summary>
        /// The response indicates a Status code that is not Success.
        /// </summary>
        InvalidStatusCode = 3,

        /// <summary>
        /// Something unknown went wrong.
        /// </summary>
        Unknown = 4
    }

    /// <summary>
    /// The exception that is thrown when an invalid SAML response is received.
    /// </summary>
    [Serializable]
    public class InvalidSamlResponseException : Exception
    {
        /// <summary>
        /// Defaults to UnexpectedDocument (0) when the constructor used takes no reason.
        /// </summary>
        private InvalidSamlResponseReason reason;

        #region Constructors

        /// <summary>
        /// Initializes an instance of the exception.
        /// </summary>
        public InvalidSamlResponseException() { }

        /// <summary>
        /// Initializes an instance of the exception with a message.
        /// </summary>
        public InvalidSamlResponseException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes an instance of the exception with a message and
        /// reason code.
        /// </summary>
        public InvalidSamlResponseException(
            string message, InvalidSamlResponseReason reason)
            : base(message)
        {
            this.reason = reason;
        }

        /// <summary>
        /// Initializes an instance of the exception with a message and
        /// inner exception.
        /// </summary>
        public InvalidSamlResponseException(
            string message, Exception innerException)
            : base(message, innerException)
        { }

        #endregion

        #region Serialization

        private const string sKeyReason = "reason";

        /// <summary>
        /// Initializes an instance of the exception with serialized data.
        /// </summary>
        protected InvalidSamlResponseException(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null) {
                throw new ArgumentNullException("info");
            }

            // Data serialized without a reason entry is read back as Unknown instead of failing.
            try {
                reason = (InvalidSamlResponseReason)info.GetInt32(sKeyReason);
            } catch (SerializationException) {
                reason = InvalidSamlResponseReason.Unknown;
            }
        }

        /// <summary>
        /// Implements the <see cref="T:System.Runtime.Serialization.ISerializable"/> interface and returns the data needed to serialize the <see cref="InvalidSamlResponseException"/> instance.
        /// </summary>
        /// <param name="info">A <see cref="T:System.Runtime.Serialization.SerializationInfo"/> object that contains the information required to serialize the <see cref="InvalidSamlResponseException"/> instance.</param>
        /// <param name="context">A <see cref="T:System.Runtime.Serialization.StreamingContext"/> object that contains the source and destination of the serialized stream associated with the <see cref="InvalidSamlResponseException"/> instance.</param>
        /// <exception cref="T:System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            if (info == null) {
                throw new ArgumentNullException("info");
            }

            // The base state is written first, and the reason is stored as an int to match
            // GetInt32 when it is read back.
            base.GetObjectData(info, context);

            info.AddValue(sKeyReason, (int)reason);
        }

        #endregion

        /// <summary>
        /// Gets the error reason.
        /// </summary>
        public InvalidSamlResponseReason Reason
        {
            get { return reason; }
        }
    }
}
