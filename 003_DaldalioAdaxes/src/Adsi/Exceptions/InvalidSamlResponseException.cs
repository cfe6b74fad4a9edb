using System;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// Exception thrown when ADFS authentication response is invalid.
    /// </summary>
    [Serializable]
    public class InvalidSamlResponseException : Exception
    {
        /// <summary>
        /// Stays at the enum's zero value when a constructor without a reason is used.
        /// </summary>
        private InvalidSamlResponseReason reason;

        /// <summary>
        /// Serialization key; it must match between GetObjectData and the deserializing
        /// constructor, or the reason becomes Unknown.
        /// </summary>
        private const String sKeyReason = "reason";

        /// <summary>
        /// Initializes a new instance of the InvalidSamlResponseException class.
        /// </summary>
        public InvalidSamlResponseException()
            : base()
        {}

        /// <summary>
        ///  Initializes a new instance of the InvalidSamlResponseException class with a specified error message.
        ///  </summary>
        public InvalidSamlResponseException(string message)
            : base(message)
        { }

        /// <summary>
        ///  Initializes a new instance of the InvalidSamlResponseException class with a specified error message and the reason of SAML response invalidity.
        ///  </summary>
        public InvalidSamlResponseException(string message, InvalidSamlResponseReason reason)
            : base(message)
        {
            this.reason = reason;
        }

        /// <summary>
        ///  Initializes a new instance of the InvalidSamlResponseException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        ///  </summary>
        public InvalidSamlResponseException(string message, Exception innerException)
            : base(message, innerException)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidSamlResponseException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected InvalidSamlResponseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // A situation when the received information is absent either in message or in exception instance is possible.
            // For example, a service might not be updated with the fix that implements enlisted reasons serialization and
            // reason equal to other possible values will be serialized. In this case we just throw an exception whose
            // reason is unknown.
            try
            {
                // A missing key throws SerializationException, which is mapped to Unknown below so
                // data without a reason still deserializes.
                this.reason = (InvalidSamlResponseReason) info.GetInt32(sKeyReason);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                this.reason = InvalidSamlResponseReason.Unknown;
            }
        }

        /// <summary>
        /// Executes serialization implementation of the exception instance.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds
        /// the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that
        /// contains contextual information about the source or destination.</param>
        /// <exception cref="System.ArgumentNullException">info parameter is null.</exception>
        /// <exception cref="System.Security.SecurityException">The caller does not have the required permission</exception>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            base.GetObjectData(info, context);
            // Stored as Int32 so the reading side can use GetInt32 without loading the enum type.
            info.AddValue(sKeyReason, (Int32) this.reason);
        }

        /// <summary>
        /// Reason of SAML message invalidity.
        /// </summary>
        public InvalidSamlResponseReason Reason
        {
            get { return reason; }
        }
    }
}
