using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Async
{
    /// <summary>Encapsulates request for cancellation of earlier submitted asynchronous request.</summary>
    [XmlRoot(ElementName=ElementName, Namespace=DefaultObjectTypeResolver.AsyncCapabilityNamespaceUri)]
    public class CancelRequest : Request
    {
        /// <summary> The name of the data element of the message.</summary>
        public const string ElementName = "cancelRequest";

        /// <summary>An async request identifier for the request to be cancelled.</summary>
        private string asyncRequestId;

        /// <summary> Initializes new <see cref="CancelRequest"/> instance.</summary>
        public CancelRequest()
        {
        }

        /// <summary>Initializes new instance of the <see cref="CancelRequest"/>.</summary>
        /// <param name="asyncRequestId">An identifier for this asynchronous request.</param>
        public CancelRequest(string asyncRequestId):
            this(asyncRequestId,null)
            {}

        /// <summary>Initializes new instance of the <see cref="CancelRequest"/>.</summary>
        /// <param name="asyncRequestId">An identifier for this asynchronous request.</param>
        /// <param name="requestId">The Service Requestor’s ID for correlating this request.</param>
        public CancelRequest(string asyncRequestId, string requestId) :
            base(requestId, ExecutionMode.None)
        {
            // Checked here as well as in the setter so that the parameter name in the exception is
            // the constructor's own.
            ExceptionHelper.ThrowIfNullOrEmpty(asyncRequestId, "asyncRequestId");
            this.AsyncRequestId = asyncRequestId;
        }

        /// <summary>Gets or sets the async request identifier for the request to be cancelled.</summary>
        /// <value>The async request identifier for the request to be cancelled.</value>
        [XmlAttribute("asyncRequestID")]
        public string AsyncRequestId {
            get { return asyncRequestId; }
            set {
                // The parameterless constructor leaves the field null, but once set it can never
                // go back to null or empty.
                ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
                asyncRequestId = value;
            }
        }

        /// <summary>Determines whether the specified object is equal to the current object.</summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj) {
            if (obj == this) {
                return true;
            }

            if (obj == null) {
                return false;
            }

            var other = obj as CancelRequest;
            if (other == null) {
                return false;
            }

            // The type check above comes first so that base.Equals only sees another
            // CancelRequest.
            if (!base.Equals(obj)) {
                return false;
            }

            // Ordinal comparison: identifiers differing only in case or culture rules are not
            // equal.
            return StringComparer.Ordinal.Equals(AsyncRequestId, other.AsyncRequestId);
        }

        /// <summary>Serves as a hash function for a particular type.</summary>
        /// <returns>A hash code for the current <see cref="System.Object"/>.</returns>
        public override int GetHashCode()
        {
            // Uses the same ordinal comparer as Equals so equal objects hash alike; the null
            // branch covers instances made by the parameterless constructor.
            return base.GetHashCode() ^
                (AsyncRequestId == null ? 0 : StringComparer.Ordinal.GetHashCode(AsyncRequestId))
                ^ - 649291127;
        }
    }
}
