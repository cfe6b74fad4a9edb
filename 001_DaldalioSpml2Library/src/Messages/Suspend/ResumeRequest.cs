/*
 * Asks to resume a PSO, serialized as resumeRequest in the suspend namespace; the target
 * identifier, the optional effective date and the request fields are all held by
 * BasicDatedRequest.
 */
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Suspend
{
    [XmlRootAttribute(ElementName = ResumeRequest.ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:suspend")]
    public class ResumeRequest : BasicDatedRequest
    {
        public const string ElementName = "resumeRequest";

        public ResumeRequest()
        {
        }

        public ResumeRequest(PsoIdentifier psoId)
            : base(psoId)
        {
        }

        /// <summary>
        /// A null effectiveDate is passed on unchanged to the base.
        /// </summary>
        public ResumeRequest(PsoIdentifier psoId, System.DateTime?  effectiveDate)
            : base(psoId, effectiveDate)
        {
        }

        public ResumeRequest(PsoIdentifier psoId, System.DateTime?  effectiveDate, string requestId, ExecutionMode executionMode)
            : base(psoId, effectiveDate, requestId, executionMode)
        {
        }

        public override bool Equals(object obj)
        {
            // The type test keeps a suspend request with the same PSO and date from comparing
            // equal.
            return base.Equals(obj) && obj is ResumeRequest;
        }

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^ -238208440);
        }
    }
}
