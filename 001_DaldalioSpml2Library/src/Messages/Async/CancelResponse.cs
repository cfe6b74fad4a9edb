using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Async
{
    /// <summary>Encapsulates the service provider's response to the <see cref="CancelRequest"/>.</summary>
    [Serializable]
    [XmlRoot(ElementName=ElementName, Namespace=DefaultObjectTypeResolver.AsyncCapabilityNamespaceUri)]
    public class CancelResponse : Response
    {
        /// <summary> The name of the data element of the message.</summary>
        public const string ElementName = "cancelResponse"; 

        /// <summary>An identifier that was assigned to the cancelRequest. This identifier is required to enable cancellation on later follow-up requests</summary>
        private string asyncRequestId;


        /// <summary> Initializes new <see cref="CancelResponse"/> instance.</summary>
        public CancelResponse()
        {
		}
        /// <summary>Initializes new <see cref="CancelResponse"/> instance.</summary>
        /// <param name="asyncRequestId">An identifier for this asynchronous request.</param>
        public CancelResponse(string asyncRequestId):
            this(asyncRequestId,null)
            {}

        /// <summary>Initializes a new <see cref="CancelResponse"/> instance.</summary>
        /// <param name="asyncRequestId">The async request id.</param>
        /// <param name="requestId">The RequestID.</param>
		public CancelResponse(string asyncRequestId, string requestId):
			base(StatusCode.Success, requestId)
		{
			// Rejects null or empty before the setter runs, naming the constructor parameter in
			// the exception.
			ExceptionHelper.ThrowIfNullOrEmpty(asyncRequestId, "asyncRequestId");
			// Only the success constructor sets the identifier; the error constructor leaves it
			// null.
			this.AsyncRequestId = asyncRequestId;
		}

		/// <summary>Initializes a new <see cref="CancelResponse"/> instance.</summary>
		/// <param name="errorCode">Provides the errorCode enumeration for the response.</param>
		/// <param name="errorMessage">Provides the errorMessage accompanying the errorCode.</param>
		/// <param name="requestId">An identifier provided by the requestor to correlate the response.</param>
		public CancelResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId)
		{
        }

        /// <summary>Gets or sets the async request identifier.</summary>
        /// <value>The async request identifier for the async request.</value>
        [XmlAttribute("asyncRequestID")]
        public string AsyncRequestId {
            get { return asyncRequestId; }
            set {
                // Once assigned, the identifier can never be cleared to null or empty through this
                // setter.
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

            var other = obj as CancelResponse;
            if (other == null) {
                return false;
            }

            // Reached only when obj is a CancelResponse, so the base comparison never sees an
            // unrelated type.
            if (!base.Equals(obj)) {
                return false;
            }

            // Ordinal, case-sensitive comparison of the identifiers; two nulls compare equal.
            return StringComparer.Ordinal.Equals(AsyncRequestId, other.AsyncRequestId);
        }

        /// <summary>Serves as a hash function for a particular type.</summary>
        /// <returns>A hash code for the current <see cref="System.Object"/>.</returns>
        public override int GetHashCode()
        {
            // The constant differs from the one in CancelRequest so that request and response with
            // equal fields are less likely to share a hash.
            return base.GetHashCode() ^
                (AsyncRequestId == null ? 0 : StringComparer.Ordinal.GetHashCode(AsyncRequestId))
                ^ 224650963;
        }
    }
}
