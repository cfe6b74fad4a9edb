using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPML "psoType" object.
    /// </summary>
    [Serializable]
    public class Pso : Extensible
    {
        /// <summary>
        /// Set to non-null by the constructors that take an id and by the setter. It is null only
        /// after the parameterless constructor, before deserialization fills it.
        /// </summary>
        private PsoIdentifier psoId;
        private Extensible data;
        private Collection<CapabilityData> capabilityData;

		/// <summary>
		/// Standard default constructor.
		/// </summary>
		public Pso()
		{
		}

        /// <summary>
        /// Constructs an instance of <see cref="Pso"/>.
        /// </summary>
        /// <param name="psoId">The <see cref="PsoIdentifier"/> object associated with this PSO.</param>
        public Pso(PsoIdentifier psoId)
            : this(psoId, null, null)
        {
        }

		/// <summary>
		/// Constructs an instance of <see cref="Pso"/>.
		/// </summary>
		/// <param name="psoId">The <see cref="PsoIdentifier"/> object associated with this PSO.</param>
		/// <param name="data">The data associated with the PSO</param>
		public Pso(PsoIdentifier psoId, Extensible data)
			: this(psoId, data, null)
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="Pso"/>.
		/// </summary>
		/// <param name="psoId">The <see cref="PsoIdentifier"/> object associated with this PSO.</param>
		/// <param name="data">The data associated with the PSO</param>
        /// <param name="capabilityData">The capability data for the PSO.</param>
        public Pso(PsoIdentifier psoId, Extensible data, IList<CapabilityData> capabilityData)
        {
            // A PSO must have an identifier. Data and capabilityData may be null.
            if (psoId == null)
            {
                throw new ArgumentNullException("psoId");
            }
            this.psoId = psoId;
            this.data = data;
            if (capabilityData != null)
            {
                this.capabilityData = new Collection<CapabilityData>();
                // Copied into a new collection, so later changes to the caller's list do not show
                // up here.
                foreach (CapabilityData capDatum in capabilityData)
                {
                    this.capabilityData.Add(capDatum);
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
            Pso pso = obj as Pso;
            if (pso == null)
            {
                return false;
            }
            if (!base.Equals(obj))
            {
                return false;
            }

            CollectionEqualityComparer<CapabilityData> capabilityDataComparer = new
                CollectionEqualityComparer<CapabilityData>();
            // Unset and empty capability data compare as equal, because the getter creates an
            // empty collection.
            if (!capabilityDataComparer.AreEquivalent(this.CapabilityData, pso.CapabilityData))
            {
                return false;
            }

            // PsoId is compared by value through PsoIdentifier.Equals, so two separate identifier
            // objects with the same fields match.
            return Object.Equals(this.Data, pso.Data) &&
                 Object.Equals(this.PsoId, pso.PsoId);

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
            CollectionEqualityComparer<CapabilityData> capabilityDataComparer = new
                CollectionEqualityComparer<CapabilityData>();
            // The PsoId null guard matters for a PSO built with the parameterless constructor and
            // not yet filled.
            return base.GetHashCode() ^
                (this.CapabilityData == null ? 0 : capabilityDataComparer.GetHashCode(this.CapabilityData)) ^
                (this.Data == null ? 0 : this.Data.GetHashCode()) ^
                (this.PsoId == null ? 0 : this.PsoId.GetHashCode()) ^
                -153257725;
        }

        #endregion

        #region Properties
        /// <summary>
        /// The PSO ID associated with this PSO.
        /// </summary>
        [XmlElement(ElementName = "psoID", Namespace = SpmlNamespaces.Namespace)]
        public PsoIdentifier PsoId
        {
            get { return this.psoId; }
            set
            {
                // Null cannot be assigned. To clear the identifier, use the parameterless
                // constructor instead.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.psoId = value;
            }
        }

        /// <summary>
        /// Gets or sets the data associated with the PSO.
        /// This property stands for an open content (any) element (as opposed to <see cref="Extensible.OpenContentElements"/> property, serialized as <b>any lax elements</b>)
        /// </summary>

		[XmlElement(ElementName = "data", Namespace = SpmlNamespaces.Namespace)]
		public Extensible Data
        {
            get { return this.data; }
            set { this.data = value; }
        }

        /// <summary>
        /// Gets or sets the capability data associated with the PSO.
        /// </summary>
        [XmlElement("capabilityData", Namespace = SpmlNamespaces.Namespace)]
        public Collection<CapabilityData> CapabilityData
        {
            get
            {
                if (this.capabilityData == null)
                {
                    this.capabilityData = new Collection<CapabilityData>();
                }
                return this.capabilityData;
            }
            set
            {
                this.capabilityData = value;
            }
        }

        #endregion
    }
}
