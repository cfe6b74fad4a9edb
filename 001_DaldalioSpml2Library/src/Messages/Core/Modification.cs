using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Daldalio.Spml2Library.Utils;
using Daldalio.Spml2Library.Marshalling;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPML "modificationType" element.
    /// </summary>    
    public class Modification : Extensible
    {
        private Collection<CapabilityData> capabilityData;
        private Selection component;
        private Extensible data;
        /// <summary>
        /// Defaults to ModificationMode.None, which matches [DefaultValue(None)] so the attribute
        /// is left out when unset.
        /// </summary>
        private ModificationMode modificationMode;

		/// <summary>
		/// Standard default constructor.
		/// </summary>
		public Modification()
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="Modification"/>.
		/// </summary>
		/// <param name="modificationMode">
		/// The <see cref="ModificationMode"/> enum providing the kind of modification to perform.
        /// <seealso cref="ModificationMode"/>
		/// </param>
		public Modification(ModificationMode modificationMode)
			: this(modificationMode, null, null, null)
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="Modification"/>.
		/// </summary>
		/// <param name="data">
		/// An <see cref="Extensible"/> derived object providing replacement data.
		/// </param>
		public Modification(Extensible data)
			: this(ModificationMode.None, data, null, null)
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="Modification"/>.
		/// </summary>
		/// <param name="modificationMode">
		/// The <see cref="ModificationMode"/> enum providing the kind of modification to perform.
        /// <seealso cref="ModificationMode"/>
        /// </param>
        /// <param name="data">
        /// An <see cref="Extensible"/> derived object providing replacement data.
        /// </param>
		public Modification(ModificationMode modificationMode, Extensible data)
			: this(modificationMode, data, null, null)
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="Modification"/>.
		/// </summary>
		/// <param name="modificationMode">
		/// The <see cref="ModificationMode"/> enum providing the kind of modification to perform.
        /// <seealso cref="ModificationMode"/>
		/// </param>
		/// <param name="data">
		/// An <see cref="Extensible"/> derived object providing replacement data.
		/// </param>
		/// <param name="component">
		/// Identifies which data of a multivalued or complex attribute value to delete.
		/// </param>
		public Modification(ModificationMode modificationMode, Extensible data, Selection component)
			: this(modificationMode, data, component, null)
		{
		}

        /// <summary>
        /// Constructs an instance of <see cref="Modification"/>.
        /// </summary>
        /// <param name="modificationMode">
        /// The <see cref="ModificationMode"/> enum providing the kind of modification to perform.
        /// <seealso cref="ModificationMode"/>
        /// </param>
        /// <param name="data">
        /// An <see cref="Extensible"/> derived object providing replacement data.
        /// </param>
        /// <param name="component">
        /// Identifies which data of a multivalued or complex attribute value to delete.
        /// </param>
        /// <param name="capabilityData">
        /// The capability data for the modification.
        /// </param>
		public Modification(ModificationMode modificationMode, Extensible data, Selection component,
            IList<CapabilityData> capabilityData)
        {
            this.ModificationMode = modificationMode;
            this.Data = data;
            this.Component = component;
            // With a null list the field stays null, and the CapabilityData getter creates an
            // empty collection on demand.
            if (capabilityData != null)
            {
                this.capabilityData = new Collection<CapabilityData>();
                foreach (CapabilityData capabilityDataToAdd in capabilityData)
                {
                    // Only the list is copied. The CapabilityData items are shared with the
                    // caller.
                    this.capabilityData.Add(capabilityDataToAdd);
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
            Modification modification = obj as Modification;
            if (modification == null)
            {
                return false;
            }
            if (!base.Equals(obj))
            {
                return false;
            }
            CollectionEqualityComparer<CapabilityData> capabilityDataComparer = new
                CollectionEqualityComparer<CapabilityData>();
            // The getter never returns null, so unset and empty capability data compare as equal.
            if (!capabilityDataComparer.AreEquivalent(this.CapabilityData, modification.CapabilityData))
            {
                return false;
            }
            // Component and Data are compared with their own Equals overrides, and a null on both
            // sides counts as equal.
            return Object.Equals(this.Component, modification.Component) &&
                Object.Equals(this.Data, modification.Data) &&
                this.ModificationMode == modification.ModificationMode;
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
            // Reading CapabilityData here also creates the collection if it was null.
            return base.GetHashCode() ^
                (this.Component == null ? 0 : this.Component.GetHashCode()) ^
                (this.Data == null ? 0 : this.Data.GetHashCode()) ^
                capabilityDataComparer.GetHashCode(this.CapabilityData) ^
                this.ModificationMode.GetHashCode() ^
                -717059129;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the component of interest for modification.
        /// </summary>
		[XmlElement(ElementName = "component")]
		public Selection Component
        {
            get { return this.component; }
            set { this.component = value; }
        }

        /// <summary>
        /// Gets or sets the data for the modification. 
        /// This property stands for an open content (any) element (as opposed to <see cref="Extensible.OpenContentElements"/> property, serialized as <b>any lax elements</b>)
        /// </summary>
		[XmlElement(ElementName = "data")]
		public Extensible Data
        {
            // Serialized as the spml data element. The runtime type must be one XmlSerializer
            // knows for Extensible.
            get { return this.data; }
            set { this.data = value; }
        }

        /// <summary>
        /// Gets or sets the capability data for the modification.
        /// </summary>
        [XmlElement("capabilityData")]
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
            // Null may be assigned, but the next read replaces it with an empty collection.
            set
            {
                this.capabilityData = value;
            }
        }

        /// <summary>
        /// Gets or sets the modificationMode attribute of the modification.
        /// </summary>
        [XmlAttribute("modificationMode")]
        [DefaultValue(ModificationMode.None)]
        public ModificationMode ModificationMode
        {
            get { return this.modificationMode; }
            set { this.modificationMode = value; }
        }
        #endregion
    }
}
