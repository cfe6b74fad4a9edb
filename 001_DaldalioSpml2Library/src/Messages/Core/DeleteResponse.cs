using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPML <b><code>deleteResponse</code></b> element.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName, Namespace = SpmlNamespaces.Namespace)]
    public class DeleteResponse : Response
    {
        /// <summary>
        /// Gets the name used for this element when serialized.
        /// </summary>
        public new const string ElementName = "deleteResponse";

        /// <summary>
        /// Standard default constructor.
        /// </summary>
        public DeleteResponse()
        {
        }

        /// <summary>
        /// Construct an instance of <see cref="DeleteResponse"/>.
        /// </summary>
        /// <param name="status">The <see cref="StatusCode"/> enum value indicating
        ///   the success or failure of the corresponding SPML <code>deleteRequest</code>.</param>
        /// <param name="requestId">The id of the corresponding request.</param>
        public DeleteResponse(StatusCode status, string requestId)
            : base(status, requestId)
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="DeleteResponse"/>.
        /// </summary>
        /// <param name="errorCode">The <see cref="ErrorCode"/> enum value indicating
        ///   the nature of the failure.</param>
        /// <param name="errorMessage">An optional error message meant for administrators and not end-users.</param>
        /// <param name="requestId">The ID of the corresponding request.</param>
        public DeleteResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId)
        {
        }

        #region Object overrides

        /// <summary>
        /// Indicates whether the current object is equal to <paramref name="obj"/> by value.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="Object"/> to be compared with the current object.
        /// </param>
        /// <returns>
        /// <b>true</b> if <paramref name="obj"/> is equal to the current object by value; <b>false</b> otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The base comparison comes first; the type test then rejects other Response
            // subclasses that carry the same status and request id.
            return base.Equals(obj) &&
                obj is DeleteResponse;
        }

        /// <summary>
        /// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures
        /// like a hash table.
        /// </summary>
        /// <returns>
        /// An integer that represents the hash code for the current object.
        /// </returns>
        public override int GetHashCode()
        {
            // A type-specific constant keeps this hash apart from other responses with identical
            // base fields.
            return base.GetHashCode() ^
                335313252;
        }

        #endregion
    }
}
