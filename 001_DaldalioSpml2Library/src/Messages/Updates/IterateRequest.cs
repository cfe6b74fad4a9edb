using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Updates
{
    /// <summary>
    /// IterateRequest class.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(
        ElementName = IterateRequest.ElementName,
        Namespace = "urn:oasis:names:tc:SPML:2:0:updates")]
    public class IterateRequest
        : BasicIterationRequest
    {
        #region Public constants

        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string ElementName = "iterateRequest";
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IterateRequest"/> class.
        /// </summary>
        public IterateRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IterateRequest"/> class.
        /// </summary>
        /// <param name="iterator">An iterator element for the iteration.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when iterator value is null.</exception>
        public IterateRequest(
            ResultsIterator iterator)
            : base(iterator)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IterateRequest"/> class.
        /// </summary>
        /// <param name="iterator">An iterator element for the iteration.</param>
        /// <param name="requestId">Unique identifier of the request.</param>
        /// <param name="executionMode">Execution mode for the current request.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when iterator value is null.</exception>
        public IterateRequest(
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
            // The type check keeps an IterateRequest from equalling a CloseIteratorRequest on the
            // same iterator.
            return base.Equals(obj)
                   && obj is IterateRequest;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // The constant separates this hash from a CloseIteratorRequest on the same iterator.
            return base.GetHashCode()
                   ^ -916650685;
        }
        #endregion
    }
}
