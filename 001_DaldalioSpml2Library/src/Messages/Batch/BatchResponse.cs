using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Batch
{
    ///<summary>Encapsulates responses related to batched requests..</summary>
    [Serializable]
    [XmlRoot(ElementName=ElementName, Namespace=DefaultObjectTypeResolver.BatchCapabilityNamespaceUri)]
    public class BatchResponse : Response
    {

        /// <summary> The name of the data element of the message.</summary>
        public const string ElementName = "batchResponse";

        /// <summary>A collection of responses corresponding to the requests in the <see cref="BatchRequest"/> that was received.</summary>
        [NonSerialized]
        private OpenContentWrapCollection<Response> nestedResponses;

        /// <summary> Initializes a new <see cref="BatchResponse"/> instance.</summary>
        public BatchResponse()
        {
		}
        /// <summary>Initializes a new Instance of the <see cref="BatchResponse"/> class.</summary>
        /// <param name="nestedResponses">A list of nested responses. Can be null.</param>
        public BatchResponse(IList<Response> nestedResponses) : this(nestedResponses, null)
        {
        }

        /// <summary>Initializes a new Instance of the <see cref="BatchResponse"/> class.</summary>
        /// <param name="nestedResponses">A list of nested responses. Can be null.</param>
        /// <param name="requestId">The requestId for correlating a response.</param>
        public BatchResponse(IList<Response> nestedResponses, string requestId) : base(StatusCode.Success, requestId)
        {
            // A null list leaves the backing field null so that NestedResponses creates an empty
            // collection on first read; an empty list gets an empty collection straight away.
            if (nestedResponses != null) {
                // The collection is given this response as its owner, so every added response is
                // wrapped against this batch.
                this.nestedResponses = new OpenContentWrapCollection<Response>(this);
                foreach(Response r in nestedResponses) {
                    // Adds through the property so that the same path is used as for later
                    // additions; duplicates in the list are added as they come.
                    this.NestedResponses.Add(r);
                }
            }
        }

        /// <summary>Initializes a new Instance of the <see cref="BatchResponse"/> class.</summary>
        /// <param name="errorCode">Provides the errorCode enumeration for the response.</param>
        /// <param name="errorMessage">Provides the errorMessage accompanying the errorCode.</param>
        /// <param name="requestId">An identifier provided by the requestor to correlate the response.</param>
        public BatchResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId)
        {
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

            // Nested responses take no part in equality, so two batches with different nested
            // responses but equal base state compare equal.
            return (obj is BatchResponse) ? base.Equals(obj) : false;
        }

        /// <summary>Serves as a hash function for a particular type.</summary>
        /// <returns>A hash code for the current <see cref="System.Object"/>.</returns>
        public override int GetHashCode()
        {
            // The constant only separates this hash from a plain Response with the same base
            // state; it adds nothing from the nested responses, matching Equals.
            return base.GetHashCode() ^ 130149505;
        }

        /// <summary>Gets a collection of Nested <see cref="Response"/> elements of the <see cref="BatchResponse"/>.</summary>
        /// <remarks>In this collection are stored nested responses for <see cref="BatchRequest"/>.</remarks>
        [XmlIgnore]
        public ICollection<Response> NestedResponses {
            get {
                // Created lazily so that instances built by the parameterless constructor or by
                // deserialisation still return a usable collection instead of null.
                return nestedResponses ?? (nestedResponses = new OpenContentWrapCollection<Response>(this));
            }
        }
    }
}
