/*
 * Asks to suspend a PSO, serialized as suspendRequest in the suspend namespace; the PSO
 * identifier, the optional effective date, the request ID and the execution mode all live in
 * BasicDatedRequest.
 */
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Suspend
{
    [XmlRootAttribute(ElementName = SuspendRequest.ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:suspend")]
    public class SuspendRequest : BasicDatedRequest
    {
        public const string ElementName = "suspendRequest";

        public SuspendRequest()
        {
        }

        public SuspendRequest(PsoIdentifier psoId)
            : base(psoId)
        {
        }

        /// <summary>
        /// A null effectiveDate is forwarded unchanged to BasicDatedRequest.
        /// </summary>
        public SuspendRequest(PsoIdentifier psoId, System.DateTime?  effectiveDate)
            : base(psoId, effectiveDate)
        {
        }

        public SuspendRequest(PsoIdentifier psoId, System.DateTime?  effectiveDate, string requestId, ExecutionMode executionMode)
            : base(psoId, effectiveDate, requestId, executionMode)
        {
        }

        public override bool Equals(object obj)
        {
            // Adds a type test so that a resume request with the same PSO and date is never equal
            // to this one.
            return base.Equals(obj) && obj is SuspendRequest;
        }

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^ -383430349);
        }
    }
}
