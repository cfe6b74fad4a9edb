using System;
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPML <b><code>lookupResponse</code></b> element.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName, Namespace = SpmlNamespaces.Namespace)]
    public class LookupResponse : ResponseWithPso
    {
        /// <summary>
        /// Gets the name used for this element when serialized.
        /// </summary>
        public new const string ElementName = "lookupResponse";

        /// <summary>
        /// Standard default constructor.
        /// </summary>
        public LookupResponse()
        {
        }

		/// <summary>
		/// Constructs an instance of <see cref="LookupResponse"/>.
		/// </summary>
		/// <param name="pso">
		/// The <see cref="Pso"/> object corresponding to the requested PSO.
		/// </param>
		public LookupResponse(Pso pso)
			: this(pso, null)
		{
		}

        /// <summary>
        /// Constructs an instance of <see cref="LookupResponse"/>.
        /// </summary>
        /// <param name="pso">The <see cref="Pso"/> object corresponding to the requested PSO.</param>
        /// <param name="requestId">The ID of the corresponding request message.</param>
        public LookupResponse(Pso pso, string requestId)
            : base(pso, requestId)
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="LookupResponse"/>.
        /// </summary>
        /// <param name="errorCode">The error code corresponding to the failure.</param>
        /// <param name="errorMessage">An optional message describing the failure.</param>
        /// <param name="requestId">The ID of the corresponding request message.</param>
        public LookupResponse(ErrorCode errorCode, string errorMessage, string requestId)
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
            // ResponseWithPso does the field comparison, and the type test keeps a ModifyResponse
            // with the same PSO from comparing equal.
            return base.Equals(obj) && obj is LookupResponse;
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
            // This constant differs from ModifyResponse's, so same-content lookup and modify
            // responses rarely collide.
            return base.GetHashCode() ^ 366104656;
        }

        #endregion
    }
}
