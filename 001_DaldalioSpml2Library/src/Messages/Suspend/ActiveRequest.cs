using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Suspend
{
    /// <summary>
    /// ActiveRequest class.
    /// </summary>
    [XmlRoot(
        ElementName = ActiveRequest.ElementName,
        Namespace = "urn:oasis:names:tc:SPML:2:0:suspend")]
    public class ActiveRequest
        : RequestWithPsoId
    {
        #region Public constants

        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string ElementName = "activeRequest";
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveRequest"/> class.
        /// </summary>
        public ActiveRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveRequest"/> class.
        /// </summary>
        /// <param name="psoId">An identifier for an existing object on the target SPML provider.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when psoId value is null.</exception>
        public ActiveRequest(
            PsoIdentifier psoId)
            : base(psoId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveRequest"/> class.
        /// </summary>
        /// <param name="psoId">An identifier for an existing object on the target SPML provider.</param>
        /// <param name="requestId">Unique identifier of the request.</param>
        /// <param name="executionMode">Execution mode for the current request.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when psoId value is null.</exception>
        public ActiveRequest(
            PsoIdentifier psoId,
            string requestId,
            ExecutionMode executionMode)
            : base(psoId, requestId, executionMode)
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
            // The base compares the psoId; the type check keeps other RequestWithPsoId types from
            // matching.
            return
                base.Equals(obj)
                && obj is ActiveRequest;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // The constant separates this hash from other requests on the same psoId.
            return base.GetHashCode()
                   ^ -250061799;
        }
        #endregion
    }
}
