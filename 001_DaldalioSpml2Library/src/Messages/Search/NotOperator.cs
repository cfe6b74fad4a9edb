/*
 * Logical NOT clause serialized as not; equality is the exact-type test from LogicalOperator, and
 * a distinct constant separates its hash from and and or.
 */
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages.Search
{
    [XmlRootAttribute(ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:search")]
    public class NotOperator : LogicalOperator
    {
        public const string ElementName = "not";

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^ 1122836941);
        }
    }
}
