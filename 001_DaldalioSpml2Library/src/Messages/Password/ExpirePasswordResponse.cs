namespace Daldalio.Spml2Library.Messages.Password
{
    using System;
    using System.Xml.Serialization;

    using Daldalio.Spml2Library.Messages.Core;

    /// <summary>
    /// Represents an expirePasswordResponse element of the Password schema.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName, Namespace = SpmlSchema.Passwords)]
    public class ExpirePasswordResponse : Response
    {
        /// <summary>
        /// Defines the name of the corresponding XML element.
        /// </summary>
        public const string ElementName = "expirePasswordResponse";
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpirePasswordResponse"/> class.
        /// </summary>
        public ExpirePasswordResponse() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpirePasswordResponse"/> class
        /// with the specified <see cref="StatusCode"/> value and request ID.
        /// </summary>
        /// <param name="status">The status of the response.</param>
        /// <param name="requestId">The request ID.</param>
        /// <remarks>The <paramref name="status"/> should be set with either the <see cref="StatusCode.Success"/> or
        /// <see cref="StatusCode.Pending"/> value. The latter indicates that
        /// the operation is pending and execution status should be checked for the response
        /// in a batch where execution mode for the request is set to asynchronous.</remarks>
        public ExpirePasswordResponse(StatusCode status, string requestId) : base(status, requestId) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpirePasswordResponse"/> class
        /// with the specified <see cref="ErrorCode"/> value, error message,
        /// and request ID.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="requestId">The request ID.</param>
        public ExpirePasswordResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId) { }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The type check stops a plain Response or another response type with the same status
            // from being equal to this one.
            return base.Equals(obj) && obj is ExpirePasswordResponse;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The class constant keeps this hash apart from other responses that have the same
            // base state.
            return base.GetHashCode() ^ 1706451382;
        }
    }
}
