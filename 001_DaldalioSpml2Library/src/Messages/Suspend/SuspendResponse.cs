/*
 * Answers a suspend request, built from a status code or from an error code and message, together
 * with the request ID, all of which Response stores.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Suspend
{
    [XmlRootAttribute(ElementName = SuspendResponse.ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:suspend")]
    [Serializable()]
    public class SuspendResponse : Response
    {
        public const string ElementName = "suspendResponse";

        public SuspendResponse()
        {
        }

        public SuspendResponse(StatusCode status, string requestId)
            : base(status, requestId)
        {
        }

        public SuspendResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId)
        {
        }

        public override bool Equals(object obj)
        {
            // The type test makes a resume response with the same status fields unequal to this
            // one.
            return base.Equals(obj) && obj is SuspendResponse;
        }

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^ -1206797107);
        }
    }
}
