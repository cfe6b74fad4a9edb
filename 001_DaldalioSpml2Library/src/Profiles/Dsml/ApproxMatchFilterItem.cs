using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
    /// <summary>
    /// An "ApproxMatchFilterItem" specifies an approximate matching filter.
    /// </summary>
    [XmlRoot(ElementName = ApproxMatchFilterItem.ElementName, Namespace = "urn:oasis:names:tc:DSML:2:0:core")]
    public class ApproxMatchFilterItem : AttributeValueAssertion
    {
        /// <summary>
        /// The element name.
        /// </summary>
        public const string ElementName = "approxMatch";

        /// <summary>
        /// Initializes a new instance of the <see cref="ApproxMatchFilterItem"/> class.
        /// </summary>
        public ApproxMatchFilterItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApproxMatchFilterItem"/> class.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <param name="value">The attribute value.</param>
        /// <exception cref="DsmlProfileException">If attribute name is null or has zero length.</exception>
        /// <exception cref="ArgumentNullException">If attribute value is null.</exception>
        public ApproxMatchFilterItem(string name, DsmlValue value)
            : base(name, value)
        {
        }

        /// <summary>
        /// Returns true if the two objects have the same type and values.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>True when the objects have the same type and values, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // The type check keeps an approximate match from equalling another assertion kind with
            // the same name and value.
            return base.Equals(obj) && obj is ApproxMatchFilterItem;
        }

        /// <summary>
        /// Returns the hash code for the object.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // The constant separates this hash from other assertion kinds with the same name and
            // value.
            return base.GetHashCode() ^ 362320973;
        }
    }
}
