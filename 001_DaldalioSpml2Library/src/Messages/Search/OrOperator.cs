/*
 * Logical OR clause serialized as or; LogicalOperator supplies the exact-type equality, and its
 * own constant keeps its hash apart from and and not.
 */
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages.Search
{
    [XmlRootAttribute(ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:search")]
    public class OrOperator : LogicalOperator
    {
        public const string ElementName = "or";

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^ 775158413);
        }
    }
}
