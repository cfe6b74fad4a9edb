using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Async
{
    /// <summary>Encapsulates the service provider's asynchronous status response, which optionally contains the responses of the initial processing of the request.</summary>
    [Serializable]
    [XmlRoot(ElementName=ElementName, Namespace=DefaultObjectTypeResolver.AsyncCapabilityNamespaceUri)]
    public class StatusResponse : Response
    {
        /// <summary> The name of the data element of the message.</summary>
        public const string ElementName = "statusResponse";

        /// <summary>An identifier that was assigned to the original request that was assigned <see cref="Async.StatusResponse"/>.</summary>
        private string asyncRequestId;

        /// <summary>A list of all the responses regarding the status of the original request, since the responses may be ongoing as opposed to done all at once.</summary>
        [NonSerialized]
        private OpenContentWrapCollection<Response> responses;

        /// <summary> Initializes new <see cref="StatusResponse"/> instance.</summary>
        public StatusResponse() {
		}

		/// <summary>Initializes a new Instance of the <see cref="StatusResponse"/> class.</summary>
        /// <param name="responses">The responses.</param>
		public StatusResponse(IList<Response> responses) :
			this(responses, null, null)
		{
        }

        /// <summary>Initializes a new Instance of the <see cref="StatusResponse"/> class.</summary>
        /// <param name="response">The response.</param>
        /// <param name="asyncRequestId">The async request id.</param>
        public StatusResponse(Response response, string asyncRequestId) :
            this(response, asyncRequestId, null)
        {
        }

        /// <summary>Initializes a new Instance of the <see cref="StatusResponse"/> class.</summary>
        /// <param name="response">The response.</param>
        /// <param name="asyncRequestId">The async request id.</param>
        /// <param name="requestId">The requestId for correlating a response.</param>
        private StatusResponse(Response response, string asyncRequestId, string requestId) :
            this(new List<Messages.Core.Response>{response}, asyncRequestId, requestId)
        {
        }

        /// <summary>Initializes a new Instance of the <see cref="StatusResponse"/> class.</summary>
		/// <param name="responses">The responses.</param>
		/// <param name="asyncRequestId">The async request id.</param>
        /// <param name="requestId">The requestId for correlating a response.</param>
        private StatusResponse(IList<Response> responses, string asyncRequestId, string requestId) :
			base(StatusCode.Success, requestId)
		{
            // Set even when null; this setter does no validation, unlike the one in
            // CancelResponse.
            this.AsyncRequestId = asyncRequestId;
			// A null list leaves the field null so that Responses builds it lazily; a list holding
			// a null entry is passed on to Add unchanged.
			if (responses != null) {
				// Owned by this response so added responses are wrapped against it.
				this.responses = new OpenContentWrapCollection<Response>(this);
                foreach(Response r in responses) {
                    // Adds through the property, the same path used for later additions.
                    this.Responses.Add(r);
                }
            }
		}

		/// <summary>Initializes a new <see cref="StatusResponse"/> instance.</summary>
		/// <param name="errorCode">Provides the errorCode enumeration for the response.</param>
		/// <param name="errorMessage">Provides the errorMessage accompanying the errorCode.</param>
		/// <param name="requestId">An identifier provided by the requestor to correlate the response.</param>
		public StatusResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId)
		{
		}

        /// <summary>Gets or sets the async request identifier of the request.</summary>
        /// <value>The async request identifier of the request.</value>
        [XmlAttribute("asyncRequestID")]
        public string AsyncRequestId {
            get { return asyncRequestId; }
            set { asyncRequestId = value; }
        }

		/// <summary>Gets or sets a collection of responses regarding the status of the original request. Since the responses may be ongoing in an asynchronous requests, there may be more than one response. This collection stores them.</summary>
		/// <value>A collection of responses regarding the status of the original request.</value>
		[XmlIgnore]
		public ICollection<Response> Responses {
			// Lazily created so that instances from the parameterless or error constructor, or
			// from deserialisation, never return null.
			get { return responses ?? (responses = new OpenContentWrapCollection<Response>(this)); }
		}

		/// <summary>Determines whether the specified object is equal to the current object.</summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			if (obj == this)
			{
				return true;
			}

			if (obj == null)
			{
				return false;
			}

			var other = obj as StatusResponse;
            if (other == null)
            {
                return false;
            }

			if (!base.Equals(obj))
			{
				return false;
			}

			// Responses take no part in equality; only the base state and the identifier do.
			return StringComparer.Ordinal.Equals(AsyncRequestId, other.AsyncRequestId);
		}

		/// <summary>Serves as a hash function for a particular type.</summary>
		/// <returns>A hash code for the current <see cref="System.Object"/>.</returns>
		public override int GetHashCode()
		{
			// Matches Equals: the responses collection is left out of the hash.
			return base.GetHashCode() ^
				(AsyncRequestId == null ? 0 : StringComparer.Ordinal.GetHashCode(AsyncRequestId))
				^ - 216732341;
		}
	}
}
