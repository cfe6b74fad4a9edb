namespace Daldalio.Spml2Library.Messages.Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using System.Xml.Serialization;
    using Daldalio.Spml2Library.Marshalling;

    using Daldalio.Spml2Library.Utils;

    /// <summary>
    /// Represents a capability element of the Core schema.
    /// </summary>
    public class Capability : Extensible
    {
        private Collection<SchemaEntityRef> appliesTo;

        private string location;

        private string namespaceUri;

        /// <summary>
        /// Initializes a new instance of the <see cref="Capability"/> class.
        /// </summary>
        public Capability() { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Capability"/> class
        /// with the specified namespace URI.
        /// </summary>
        /// <param name="namespaceUri">Namespace URI</param>
        public Capability(string namespaceUri)
            : this(namespaceUri, null, null) 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Capability"/> class
        /// with the specified namespace URI and location.
        /// </summary>
        /// <param name="namespaceUri">Namespace URI where the capability is defined.</param>
        /// <param name="location">Schema location where the capability is defined.</param>
        public Capability(string namespaceUri, string location)
            : this(namespaceUri, location, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Capability"/> class
        /// with the specified namespace URI, location and a list of <see cref="SchemaEntityRef"/> objects.
        /// </summary>
        /// <param name="namespaceUri">Namespace URI where the capability is defined.</param>
        /// <param name="location">Schema location where the capability is defined.</param>
        /// <param name="appliesTo">A list of schema entities to which the capability may apply.</param>
        public Capability(
                string namespaceUri,
                string location,
                IList<SchemaEntityRef> appliesTo)
        {
            this.NamespaceUri = namespaceUri;
            this.Location = location;

            // The list is copied; null stays null until the getter creates an empty one.
            if (appliesTo != null)
            {
                this.appliesTo = new Collection<SchemaEntityRef>();

                foreach (SchemaEntityRef entRef in appliesTo)
                {
                    this.appliesTo.Add(entRef);
                }
            }
        }
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// <see langword="true"/> if the specified object  is equal to the current object; otherwise, <see langword="false"/>.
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

            Capability cap = obj as Capability;

            if (cap == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            CollectionEqualityComparer<SchemaEntityRef> comparer = 
                new CollectionEqualityComparer<SchemaEntityRef>();

            if (!comparer.AreEquivalent(this.AppliesTo, cap.AppliesTo))
            {
                return false;
            }

            // Namespace and location use string Equals, which is ordinal and case-sensitive.
            return object.Equals(this.NamespaceUri, cap.NamespaceUri)
                   && object.Equals(this.Location, cap.Location);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            CollectionEqualityComparer<SchemaEntityRef> comparer = 
                new CollectionEqualityComparer<SchemaEntityRef>();

            // Uses the default string hash, which matches the ordinal equality above.
            return base.GetHashCode()
                   ^ comparer.GetHashCode(this.AppliesTo)
                   ^ (this.NamespaceUri == null ? 0 : this.NamespaceUri.GetHashCode())
                   ^ (this.Location == null ? 0 : this.Location.GetHashCode())
                   ^ 1345690501;
        }

        /// <summary>
        /// Gets the list of <see cref="SchemaEntityRef"/> objects.
        /// </summary>
        /// <value>A list of schema entities to which the capability may apply.</value>
        [XmlElement(ElementName = SpmlSchema.AppliesTo)]
        public Collection<SchemaEntityRef> AppliesTo
        {
            get
            {
                if (this.appliesTo == null)
                {
                    this.appliesTo = new Collection<SchemaEntityRef>();
                }

                return this.appliesTo;
            }

            set
            {
                this.appliesTo = value;
            }
        }

        /// <summary>
        /// Gets the capability code corresponding to this capability.
        /// </summary>
        /// <value>The capability code.</value>
        public CapabilityCode CapabilityCode
        {
            get
            {
                // A capability with no namespace is treated as custom and is not looked up.
                if (this.NamespaceUri == null)
                {
                    return CapabilityCode.Custom;
                }

                // Any namespace not in the resolver map, including different casing if the map is
                // case-sensitive, is reported as Custom.
                if (!DefaultObjectTypeResolver.CapabilityNamespaceToCapabilityCodeMap.ContainsKey(this.NamespaceUri))
                {
                    return CapabilityCode.Custom;
                }

                return DefaultObjectTypeResolver.CapabilityNamespaceToCapabilityCodeMap[this.NamespaceUri];
            }
        }

        /// <summary>
        /// Gets or sets the namespace URI.
        /// </summary>
        /// <value>Namespace URI.</value>
        [XmlAttribute(SpmlSchema.NamespaceUriAttribute)]
        public string NamespaceUri
        {
            get
            {
                return this.namespaceUri;
            }

            set
            {
                this.namespaceUri = value;
            }
        }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>Schema location where the capability is defined.</value>
        [XmlAttribute(SpmlSchema.LocationAttribute)]
        public string Location
        {
            get
            {
                return this.location;
            }

            set
            {
                this.location = value;
            }
        }
    }
}
