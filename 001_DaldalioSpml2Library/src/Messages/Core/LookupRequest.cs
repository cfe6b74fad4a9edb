using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPML <code>lookupRequest</code> element.
    /// </summary>
    [XmlRoot(ElementName, Namespace = SpmlNamespaces.Namespace)]
    public class LookupRequest : RequestWithPsoId
    {
        /// <summary>
        /// Gets the name used for this element when serialized.
        /// </summary>
        public new const string ElementName = "lookupRequest";

        private ReturnData returnData;

        /// <summary>
        /// Standard default constructor.
        /// </summary>
        public LookupRequest()
        {
            // Matches [DefaultValue(Everything)], so a deserialized request without a returnData
            // attribute keeps Everything.
            returnData = ReturnData.Everything;
        }

		/// <summary>
		/// Constructs an instance of <see cref="LookupRequest"/>.
		/// </summary>
		/// <param name="psoId">
		/// The <see cref="PsoIdentifier"/> identifying the PSO object to be looked up.
		/// </param>
		public LookupRequest(PsoIdentifier psoId)
			: this(psoId, ReturnData.Everything)
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="LookupRequest"/>.
		/// </summary>
		/// <param name="psoId">
		/// The <see cref="PsoIdentifier"/> identifying the PSO object to be looked up.
		/// </param>
		/// <param name="returnData">
		/// The <see cref="ReturnData"/> enum value.
		/// </param>
		public LookupRequest(PsoIdentifier psoId, ReturnData returnData)
			: this(psoId, returnData, null, ExecutionMode.None)
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="LookupRequest"/>.
		/// </summary>
		/// <param name="psoId">
		/// The <see cref="PsoIdentifier"/> identifying the PSO object to be looked up.
		/// </param>
		/// <param name="returnData">
		/// The <see cref="ReturnData"/> enum value.
		/// </param>
		/// <param name="requestId">The request id.</param>
		/// <param name="executionMode">The <see cref="ExecutionMode"/> of the request.</param>
		public LookupRequest(PsoIdentifier psoId, ReturnData returnData, string requestId, ExecutionMode executionMode)
			: base(psoId, requestId, executionMode)
		{
            // The property setter does no validation, so any ReturnData value, including undefined
            // ones, is stored.
            this.ReturnData = returnData;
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
            if (obj == this)
			{
				return true;
			}
			if (obj == null)
			{
				return false;
			}
			LookupRequest request = obj as LookupRequest;
			if (request == null)
			{
				return false;
			}
			// The base comparison covers the PSO identifier, request fields and open content; only
			// ReturnData is compared here.
			if (!base.Equals(obj))
			{
				return false;
			}

            // An enum comparison, so the underlying numeric values are compared.
            return this.ReturnData == request.ReturnData;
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
            // The type constant separates this from other RequestWithPsoId hashes that share the
            // same base fields.
            return base.GetHashCode() ^
                this.ReturnData.GetHashCode() ^
                1520626356;
        }

        #endregion

        #region Properties

        ///<summary>
        /// Gets or sets a flag that dictates what type of information
        /// should be returned from the Lookup.
        ///</summary>
        [XmlAttribute("returnData")]
        [DefaultValue(ReturnData.Everything)]
        public ReturnData ReturnData
        {
            get { return this.returnData; }
            set { this.returnData = value; }
        }    

        #endregion
    }
}
