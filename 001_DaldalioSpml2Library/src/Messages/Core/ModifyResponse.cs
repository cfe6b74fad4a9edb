using System;
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPML <code>modifyResponse</code> element.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName, Namespace = SpmlNamespaces.Namespace)]
    public class ModifyResponse : ResponseWithPso
    {
        /// <summary>
        /// Gets the name used for this element when serialized.
        /// </summary>
        public new const string ElementName = "modifyResponse";

		/// <summary>
		/// Standard default constructor.
		/// </summary>
		public ModifyResponse()
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="ModifyResponse"/>.
		/// </summary>
		/// <param name="pso">
		/// The <see cref="Pso"/> object corresponding to the requested PSO.
		/// </param>
		public ModifyResponse(Pso pso)
			: this(pso, null)
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="ModifyResponse"/>.
		/// </summary>
		/// <param name="pso">
        /// The <see cref="Pso"/> object corresponding to the requested PSO.
        /// </param>
        /// <param name="requestId">The ID of the request message to which this responds.</param>
		public ModifyResponse(Pso pso, string requestId)
			: base(pso, requestId)
		{
		}

        /// <summary>
        /// Constructs an instance of <see cref="ModifyResponse"/>.
        /// </summary>
        /// <param name="errorCode">The error code corresponding to the failure.</param>
        /// <param name="errorMessage">An optional message describing the failure.</param>
        /// <param name="requestId">The ID of the corresponding request message.</param>
        public ModifyResponse(ErrorCode errorCode, string errorMessage, string requestId)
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
            // ResponseWithPso compares the content; the type test separates this from
            // LookupResponse.
            return base.Equals(obj) && obj is ModifyResponse;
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
            // The constant is specific to ModifyResponse.
            return base.GetHashCode() ^ -1987912456;
        }

        #endregion
    }
}
