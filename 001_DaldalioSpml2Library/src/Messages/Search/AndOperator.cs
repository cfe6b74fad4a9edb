/*
 * Logical AND clause serialized as and; its equality comes from LogicalOperator, and its own
 * constant keeps its hash apart from the other operators.
 */
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages.Search
{
    [XmlRootAttribute(ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:search")]
    public class AndOperator : LogicalOperator
    {
        public const string ElementName = "and";

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^ -1356441143);
        }
    }
}
