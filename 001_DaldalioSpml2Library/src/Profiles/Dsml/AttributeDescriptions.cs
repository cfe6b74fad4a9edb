using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
    /// <summary>
    /// An "AttributeDescriptions" object is a list of attribute type names.
    /// </summary>
    [XmlRoot(ElementName = "attributes", Namespace = "urn:oasis:names:tc:DSML:2:0:core")]
    public class AttributeDescriptions : OpenContentXmlSerializableElement
    {
        /// <summary>
        /// The attribute descriptions list.
        /// </summary>
        private Collection<AttributeDescription> attributes;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeDescriptions"/> class.
        /// </summary>
        public AttributeDescriptions()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeDescriptions"/> class.
        /// </summary>
        /// <param name="attributes">The attribute descriptions.</param>
        public AttributeDescriptions(IList<AttributeDescription> attributes)
        {
            // A null list leaves the field unset; the Attributes getter later supplies an empty
            // collection.
            if (attributes != null)
            {
                this.attributes = new Collection<AttributeDescription>();
                // Items are copied so later changes to the caller's list do not alter this object.
                foreach (AttributeDescription value in attributes)
                {
                    this.attributes.Add(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the attribute descriptions.
        /// </summary>
        /// <value>The attribute descriptions list.</value>
        [XmlElement(Daldalio.Spml2Library.Profiles.Dsml.AttributeDescription.ElementName)]
        public Collection<AttributeDescription> Attributes
        {
            // Created lazily so the XML serializer and callers always get a collection to add to.
            get
            {
                if (this.attributes == null)
                {
                    this.attributes = new Collection<AttributeDescription>();
                }
                return this.attributes;
            }
            set
            {
                this.attributes = value;
            }
        }

        /// <summary>
        /// Returns true if the two objects are equivalent.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>True when the objects are equivalent, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (this == obj)
            {
                return true;
            }

            AttributeDescriptions attrDescrs = obj as AttributeDescriptions;
            if (attrDescrs == null)
            {
                return false;
            }
            // Reading Attributes instead of the field makes an unset list and an empty list
            // compare equal.
            return new CollectionEqualityComparer<AttributeDescription>().Equals(this.Attributes, attrDescrs.Attributes);
        }

        /// <summary>
        /// Returns the hash code for the object.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Goes through the getter for the same reason as Equals, so equal objects get equal
            // hash codes.
            return new CollectionEqualityComparer<AttributeDescription>().GetHashCode(this.Attributes) ^ 511197571;
        }
    }
}
