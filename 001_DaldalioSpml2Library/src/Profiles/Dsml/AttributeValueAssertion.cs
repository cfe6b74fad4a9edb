using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
    /// <summary>
    /// An "AttributeValueAssertion" defines the elements of an attribute value assertion.
    /// </summary>
    public abstract class AttributeValueAssertion : NamedFilterItem
    {
        /// <summary>
        /// The value asserted for the named attribute.
        /// </summary>
        private DsmlValue val;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeValueAssertion"/> class.
        /// </summary>
        protected AttributeValueAssertion()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeValueAssertion"/> class.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <param name="value">The attribute value.</param>
        /// <exception cref="DsmlProfileException">If attribute name is null or has zero length.</exception>
        /// <exception cref="ArgumentNullException">If attribute value is null.</exception>
        protected AttributeValueAssertion(string name, DsmlValue value)
            : base(name)
        {
            // Only this constructor and the setter guard the value; the parameterless constructor
            // used by the XML serializer leaves it null.
            if (value == null)
            {
                throw new System.ArgumentNullException("value");
            }
            this.val = value;
        }

        /// <summary>
        /// Determines whether the two objects are equivalent.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>True when the objects are equivalent, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // The base check compares the name first, so only values of same-named assertions are
            // compared.
            if (!base.Equals(obj))
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            AttributeValueAssertion aitem = obj as AttributeValueAssertion;
            if (aitem == null)
            {
                return false;
            }

            // object.Equals lets two assertions with unset values compare equal.
            return object.Equals(this.Value, aitem.Value);
        }

        /// <summary>
        /// Returns the hash code for the object.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // A null value contributes 0, matching Equals treating two null values as equal.
            return base.GetHashCode() ^ (this.Value == null ? 0 : this.Value.GetHashCode()) ^ -1903011589;
        }

        /// <summary>
        /// Gets or sets the <see cref="DsmlValue"/> of the attribute.
        /// </summary>
        /// <value>The attribute value.</value>
        /// <exception cref="ArgumentNullException">On an attempt to set the value to <c>null</c>.</exception>
        [XmlElement(ElementName = "value")]
        public DsmlValue Value
        {
            get { return this.val; }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                this.val = value;
            }
        }
    }
}
