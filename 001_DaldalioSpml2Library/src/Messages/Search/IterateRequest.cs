/*
 * Asks to continue iterating over a result iterator, serialized as iterateRequest; the iterator
 * and the request fields come from BasicIterationRequest.
 */
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Search
{
    [XmlRootAttribute(ElementName = IterateRequest.ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:search")]
    public class IterateRequest : BasicIterationRequest
    {
        public const string ElementName = "iterateRequest";

        public IterateRequest()
        {
        }

        public IterateRequest(ResultsIterator iterator)
            : base(iterator)
        {
        }

        public IterateRequest(ResultsIterator iterator, string requestId, ExecutionMode executionMode)
            : base(iterator, requestId, executionMode)
        {
        }

        public override bool Equals(object obj)
        {
            // Rejects a close-iterator request carrying the same iterator, which the base equality
            // alone would accept.
            return base.Equals(obj) && obj is IterateRequest;
        }

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^ -1774771347);
        }
    }
}
