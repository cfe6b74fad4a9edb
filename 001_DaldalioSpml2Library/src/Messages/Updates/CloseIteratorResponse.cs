using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Updates
{
    /// <summary>
    /// CloseIteratorResponse class.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRoot(
        ElementName = CloseIteratorResponse.ElementName,
        Namespace = "urn:oasis:names:tc:SPML:2:0:updates")]
    public class CloseIteratorResponse
        : Response
    {
        #region Public constants

        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string ElementName = "closeIteratorResponse";
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseIteratorResponse"/> class.
        /// </summary>
        public CloseIteratorResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseIteratorResponse"/> class.
        /// </summary>
        /// <param name="status">A status indicator for the request.</param>
        /// <param name="requestId">Unique identifier of the request.</param>
        public CloseIteratorResponse(
            StatusCode status,
            string requestId)
            : base(status, requestId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseIteratorResponse"/> class.
        /// </summary>
        /// <param name="errorCode">Error code value for the request.</param>
        /// <param name="errorMessage">Detailed error message.</param>
        /// <param name="requestId">Unique identifier of the request.</param>
        public CloseIteratorResponse(
            ErrorCode errorCode,
            string errorMessage,
            string requestId)
            : base(errorCode, errorMessage, requestId)
        {
        }
        #endregion

        #region Object overridden methods

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// True if current object is equal to the specified object; otherwise, false.
        /// </returns>
        /// <seealso cref="object.Equals(object)"/>
        public override bool Equals(object obj)
        {
            // The type check keeps this from equalling another Response subclass with the same
            // status and id.
            return base.Equals(obj)
                   && obj is CloseIteratorResponse;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // The constant separates this hash from other responses with matching base fields.
            return base.GetHashCode()
                   ^ -271239027;
        }
        #endregion
    }
}
