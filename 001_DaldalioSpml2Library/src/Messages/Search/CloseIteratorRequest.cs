/*
 * Asks for a result iterator to be closed, serialized as closeIteratorRequest in the search
 * namespace; all of its data lives in BasicIterationRequest.
 */
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Search
{
    [XmlRootAttribute(ElementName = CloseIteratorRequest.ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:search")]
    public class CloseIteratorRequest : BasicIterationRequest
    {
        public const string ElementName = "closeIteratorRequest";

        public CloseIteratorRequest()
        {
        }

        public CloseIteratorRequest(ResultsIterator iterator)
            : base(iterator)
        {
        }

        public CloseIteratorRequest(ResultsIterator iterator, string requestId, ExecutionMode executionMode)
            : base(iterator, requestId, executionMode)
        {
        }

        public override bool Equals(object obj)
        {
            // The type test stops an iterate request with the same iterator and request fields
            // from counting as equal to this one.
            return base.Equals(obj) && obj is CloseIteratorRequest;
        }

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^ 1466038721);
        }
    }
}
