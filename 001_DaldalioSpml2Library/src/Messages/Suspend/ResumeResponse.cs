/*
 * Answers a resume request, built from a status code or from an error code and message, plus the
 * request ID, all stored by Response.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Suspend
{
    [XmlRootAttribute(ElementName = ResumeResponse.ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:suspend")]
    [Serializable()]
    public class ResumeResponse : Response
    {
        public const string ElementName = "resumeResponse";

        public ResumeResponse()
        {
        }

        public ResumeResponse(StatusCode status, string requestId)
            : base(status, requestId)
        {
        }
        public ResumeResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId)
        {
        }

        public override bool Equals(object obj)
        {
            // Only the type test is added, so a suspend response with identical status fields is
            // unequal.
            return base.Equals(obj) && obj is ResumeResponse;
        }

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^ -71738884);
        }
    }
}
