using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
    /// <summary>
    /// An "AndFilterItem" specifies an AND set.
    /// </summary>
    [XmlRoot(ElementName = AndFilterItem.ElementName, Namespace = "urn:oasis:names:tc:DSML:2:0:core")]
    public class AndFilterItem : MultipleFilterItem
    {
        /// <summary>
        /// The conjunction name.
        /// </summary>
        public const string ElementName = "and";

        /// <summary>
        /// Initializes a new instance of the <see cref="AndFilterItem"/> class.
        /// </summary>
        public AndFilterItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AndFilterItem"/> class.
        /// </summary>
        /// <param name="items">The items.</param>
        public AndFilterItem(IList<FilterItem> items)
            : base(items)
        {
        }

        /// <summary>
        /// Returns true if the two objects have the same type and values.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>True when the objects have the same type and values, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // The type check keeps an AND set from equalling another multiple-item filter that
            // holds the same items.
            return base.Equals(obj) && obj is AndFilterItem;
        }

        /// <summary>
        /// Returns the hash code for the object.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // The type-specific constant gives AND sets different hash codes from other
            // multiple-item filters with equal items.
            return base.GetHashCode() ^ -1737241455;
        }
    }
}
