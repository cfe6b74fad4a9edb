using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPML <code>modifyRequest</code> element.
    /// </summary>
    [XmlRoot(ElementName, Namespace = SpmlNamespaces.Namespace)]
    public class ModifyRequest : RequestWithPsoId
    {
        /// <summary>
        /// Gets the name used for this element when serialized.
        /// </summary>
        public new const string ElementName = "modifyRequest";

        private Collection<Modification> modifications;
        private ReturnData returnData;

        /// <summary>
        /// Standard default constructor.
        /// </summary>
        public ModifyRequest()
        {
            // Matches [DefaultValue(Everything)], so the default is not written out and is
            // restored when the attribute is missing.
            returnData = ReturnData.Everything;
        }

		/// <summary>
		/// Constructs an instance of <see cref="ModifyRequest"/>.
		/// </summary>
		/// <param name="psoId">
		/// The <see cref="PsoIdentifier"/> identifying the PSO object to be modified.
		/// </param>
        public ModifyRequest(PsoIdentifier psoId)
            : this(psoId, null, ReturnData.Everything, null, ExecutionMode.None)
        {
        }

		/// <summary>
		/// Constructs an instance of <see cref="ModifyRequest"/>.
		/// </summary>
		/// <param name="psoId">
		/// The <see cref="PsoIdentifier"/> identifying the PSO object to be modified.
		/// </param>
        /// <param name="modifications">
        /// The list of modifications
        /// </param>
        /// <param name="returnData">
        /// The <see cref="ReturnData"/> enum.
        /// </param>
		public ModifyRequest(PsoIdentifier psoId, IList<Modification> modifications, ReturnData returnData)
			: this(psoId, modifications, returnData, null, ExecutionMode.None)
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="ModifyRequest"/>.
		/// </summary>
		/// <param name="psoId">
		/// The <see cref="PsoIdentifier"/> identifying the PSO object to be modified.
		/// </param>
		/// <param name="modifications">
		/// The list of modifications
		/// </param>
		/// <param name="returnData">
		/// The <see cref="ReturnData"/> enum.
		/// </param>
		/// <param name="requestId">The request id.</param>
		/// <param name="executionMode">The <see cref="ExecutionMode"/> of the request.</param>
        public ModifyRequest(PsoIdentifier psoId, IList<Modification> modifications, ReturnData returnData, string requestId, ExecutionMode executionMode)
			: base(psoId, requestId, executionMode)
        {
            // Assigned to the field directly, which has the same effect as the property setter,
            // which does no checks.
            this.returnData = returnData;
            // A null list leaves the field unset, and the getter creates an empty collection on
            // first access.
            if (modifications != null)
            {
                this.modifications = new Collection<Modification>();
                foreach (Modification modification in modifications)
                {
                    // The items are kept by reference in order. Duplicates and null entries are
                    // not filtered out.
                    this.modifications.Add(modification);
                }
            }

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
            ModifyRequest request = obj as ModifyRequest;
            if (request == null)
            {
                return false;
            }
            if (!base.Equals(obj))
            {
                return false;
            }
            CollectionEqualityComparer<Modification> modificationComparer = new
                CollectionEqualityComparer<Modification>();
            // The getter creates the list on demand, so a request built without modifications
            // equals one with an empty list.
            if (!modificationComparer.AreEquivalent(this.Modifications, request.Modifications))
            {
                return false;
            }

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
            CollectionEqualityComparer<Modification> modificationComparer = new
                CollectionEqualityComparer<Modification>();
            // The null guard never fires because the getter always returns a collection.
            return base.GetHashCode() ^
                (this.Modifications == null ? 0 : modificationComparer.GetHashCode(this.Modifications)) ^
                this.ReturnData.GetHashCode() ^
                -1238053396;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the modification for this request.
        /// </summary>
        [XmlElement(ElementName = "modification")]
        public Collection<Modification> Modifications
        {
            get
            {
                if (this.modifications == null)
                {
                    this.modifications = new Collection<Modification>();
                }
                return this.modifications;
            }
            set
            {
                this.modifications = value;
            }
        }

        /// <summary>
        /// Gets or sets flag that dictates what type of information should be returned from the Modify.
        /// </summary>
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
