using System;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Updates
{
    /// <summary>
    /// CloseIteratorRequest class.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(
        ElementName = CloseIteratorRequest.ElementName,
        Namespace = "urn:oasis:names:tc:SPML:2:0:updates")]
    public class CloseIteratorRequest
        : BasicIterationRequest
    {
        #region Public constants

        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string ElementName = "closeIteratorRequest";
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseIteratorRequest"/> class.
        /// </summary>
        public CloseIteratorRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseIteratorRequest"/> class.
        /// </summary>
        /// <param name="iterator">An iterator element for the iteration.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when iterator value is null.</exception>
        public CloseIteratorRequest(
            ResultsIterator iterator)
            : base(iterator)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseIteratorRequest"/> class.
        /// </summary>
        /// <param name="iterator">An iterator element for the iteration.</param>
        /// <param name="requestId">Unique identifier of the request.</param>
        /// <param name="executionMode">Execution mode for the current request.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when iterator value is null.</exception>
        public CloseIteratorRequest(
            ResultsIterator iterator,
            string requestId,
            ExecutionMode executionMode)
            : base(iterator, requestId, executionMode)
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
            // The subclass check stops a CloseIteratorRequest from equalling an IterateRequest
            // with the same iterator.
            return base.Equals(obj)
                   && obj is CloseIteratorRequest;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // The constant separates this hash from an IterateRequest carrying the same iterator.
            return base.GetHashCode()
                   ^ -1487611917;
        }
        #endregion
    }
}
