/*
 * Answers a close-iterator request, built either from a status code or from an error code and
 * message, each together with the request ID and passed on to Response.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Search
{
    [XmlRootAttribute(ElementName = CloseIteratorResponse.ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:search")]
    [Serializable()]
    public class CloseIteratorResponse : Response
    {
        public const string ElementName = "closeIteratorResponse";

        public CloseIteratorResponse()
        {
        }

        public CloseIteratorResponse(StatusCode status, string requestId)
            : base(status, requestId)
        {
        }

        public CloseIteratorResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId)
        {
        }

        public override bool Equals(object obj)
        {
            // Adds only a type test, so a response of another kind with identical status fields is
            // unequal.
            return base.Equals(obj) && obj is CloseIteratorResponse;
        }

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^ -1794038245);
        }
    }
}
