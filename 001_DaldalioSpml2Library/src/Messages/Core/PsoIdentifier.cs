using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPMLv2 "psoIdentifierType" element in the schema.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName, Namespace = SpmlNamespaces.Namespace)]
    public class PsoIdentifier : Identifier
    {
        /// <summary>
        /// Gets the name used for this element when serialized.
        /// </summary>
        public new const string ElementName = "psoID";

        /// <summary>
        /// A nested PsoIdentifier, so containment can be chained to any depth and is serialized as
        /// a child element.
        /// </summary>
        private PsoIdentifier containerId;
        private string targetId;

		/// <summary>
		/// Standard default constructor required for deserialization.
		/// </summary>
		public PsoIdentifier()
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="PsoIdentifier"/>.
		/// </summary>
		/// <param name="id">The unique id for the PSO.</param>
        public PsoIdentifier(string id)
            : this(id, null, null)
        {
        }

		/// <summary>
		/// Constructs an instance of <see cref="PsoIdentifier"/>.
		/// </summary>
		/// <param name="id">The unique id for the PSO.</param>
		/// <param name="targetId">The target of the PSO. 
		/// May be null if the this provider is responsible for the PSO.</param>
        public PsoIdentifier(string id, string targetId)
            : this(id, null, targetId)
        {
        }

		/// <summary>
		/// Constructs an instance of <see cref="PsoIdentifier"/>.
		/// </summary>
		/// <param name="id">The unique id for the PSO.</param>
		/// <param name="containerId">The container id. 
		/// May be null if the PSO is not contained with a larger PSO.</param>
		/// <param name="targetId">The target of the PSO. 
		/// May be null if the this provider is responsible for the PSO.</param>
		public PsoIdentifier(string id, PsoIdentifier containerId, string targetId)
            : base(id)
        {
            // Both may be null; a null targetId means no targetID attribute is written.
            this.containerId = containerId;
            this.targetId = targetId;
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
            PsoIdentifier psoId = obj as PsoIdentifier;
            if (psoId == null)
            {
                return false;
            }
            // Id and open content are compared in Identifier, then the container and target are
            // compared here.
            return base.Equals(obj) &&
                StringComparer.Ordinal.Equals(this.ContainerId, psoId.ContainerId) &&
                StringComparer.Ordinal.Equals(this.TargetId, psoId.TargetId);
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
			// Null container or target adds 0. The constant separates this from other Identifier
			// subclasses with the same id.
			return base.GetHashCode() ^
				(this.ContainerId == null ? 0 : StringComparer.Ordinal.GetHashCode(this.ContainerId)) ^
				(this.TargetId == null ? 0 : StringComparer.Ordinal.GetHashCode(this.TargetId)) ^
				-2113104330;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the container id. 
		/// May be null if the PSO is not contained with a larger PSO.
		/// </summary>
		[XmlElement("containerID")]
        public PsoIdentifier ContainerId
        {
            get { return this.containerId; }
            set { this.containerId = value; }
        }

        /// <summary>
        /// Gets or sets the target of the PSO. 
        /// May be null if the this provider is responsible for the PSO.
        /// Serialized as XML attribute
        /// </summary>
        [XmlAttribute("targetID")]
        public string TargetId
        {
            get { return this.targetId; }
            set { this.targetId = value; }
        }
        #endregion
    }
}
