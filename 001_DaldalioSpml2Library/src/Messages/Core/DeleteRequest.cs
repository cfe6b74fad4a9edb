using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPML <code>deleteRequest</code> element.
    /// </summary>
    [XmlRoot(ElementName, Namespace = SpmlNamespaces.Namespace)]
    public class DeleteRequest : RequestWithPsoId
    {
        /// <summary>
        /// Gets the name used for this element when serialized.
        /// </summary>
        public new const string ElementName = "deleteRequest";

        /// <summary>
        /// Defaults to false; with [DefaultValue(false)] the recursive attribute is left out of the
        /// XML unless it is true.
        /// </summary>
        private bool recursive;

        /// <summary>
        /// Standard default constructor.
        /// </summary>
        public DeleteRequest()
        {
        }

		/// <summary>
		/// Constructs an instance of <see cref="DeleteRequest"/>.
		/// </summary>
		/// <param name="psoId">
		/// The <see cref="PsoIdentifier"/> identifying the PSO object to be deleted.
		/// </param>
        public DeleteRequest(PsoIdentifier psoId)
            : this(psoId, false, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="DeleteRequest"/>.
        /// </summary>
        /// <param name="psoId">
        /// The <see cref="PsoIdentifier"/> identifying the PSO object to be deleted.
        /// </param>
		/// <param name="recursive">
		/// Whether the delete should be recursive.
		/// </param>
        public DeleteRequest(PsoIdentifier psoId, bool recursive)
            : this(psoId, recursive, null, ExecutionMode.None)
        {
        }

		/// <summary>
		/// Constructs an instance of <see cref="DeleteRequest"/>.
		/// </summary>
		/// <param name="psoId">
		/// The <see cref="PsoIdentifier"/> identifying the PSO object to be deleted.
		/// </param>
		/// <param name="recursive">
		/// Whether the deleted should be recursive.
		/// </param>
		/// <param name="requestId">The request id.</param>
		/// <param name="executionMode">The <see cref="ExecutionMode"/> of the request.</param>
		public DeleteRequest(PsoIdentifier psoId, bool recursive, string requestId, ExecutionMode executionMode)
			: base(psoId, requestId, executionMode)
		{
            // Set through the property so that every constructor goes through the same path as
            // deserialization.
            this.Recursive = recursive;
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
            // The type check comes before base.Equals so that an object of another type returns
            // false without walking the base comparison chain.
            DeleteRequest request = obj as DeleteRequest;
            if (request == null)
            {
                return false;
            }
            // The base comparison covers the PSO identifier, request fields and open content; only
            // Recursive is compared here.
            if (!base.Equals(obj))
            {
                return false;
            }
            return Recursive == request.Recursive;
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
            // XOR with a type-specific constant, so a DeleteRequest and another request with the
            // same base fields usually hash differently. Recursive is a bool, so it only flips the
            // low bit of the base hash.
            return base.GetHashCode() ^
                Recursive.GetHashCode() ^
                1767189981;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The recursive attribute, whether to perform a recursive delete (delete children and/or references).
        /// </summary>
        [XmlAttribute("recursive")]
        [DefaultValue(false)]
        public bool Recursive
        {
            get { return this.recursive; }
            set { this.recursive = value; }
        }

        #endregion
    }
}
