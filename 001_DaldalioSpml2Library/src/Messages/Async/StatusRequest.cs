using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Async
{
    /// <summary>Encapsulates the request for a response to either a pending asynchronous request, or to one that has already been processed.</summary>
    [XmlRoot(ElementName=ElementName, Namespace=DefaultObjectTypeResolver.AsyncCapabilityNamespaceUri)]
    public class StatusRequest : Request
    {
        /// <summary> The name of the data element of the message.</summary>
        public const string ElementName = "statusRequest";

        /// <summary>
        /// Attribute name matched ordinally, so a differently cased attribute is passed on to the
        /// base handler instead.
        /// </summary>
        private const string returnResultsAttribute = "returnResults";

        /// <summary>An identifier that was assigned to the original request. It is the same identifier returned in the <see cref="Async.StatusResponse"/> element.</summary>
        private string asyncRequestId;

		///<summary>Determines whether the inner responses of an asynchronous request are returned with the server's response. If false, only the status and pso-responses are returned. A server may ignore this flag.</summary>
		private bool? returnResults;

		/// <summary> Initializes new <see cref="StatusRequest"/> instance.</summary>
		public StatusRequest()
		{
        }

        /// <summary>Initializes a new <see cref="StatusRequest"/> instance.
        /// </summary>
        /// <param name="asyncRequestId">The request with this identifier will be requested for a status.</param>
        public StatusRequest(string asyncRequestId):
			this(asyncRequestId, null)
		{}

		/// <summary>Initializes a new <see cref="StatusRequest"/> instance.</summary>
		/// <param name="asyncRequestId">The request with this identifier will be requested for a status.</param>
		/// <param name="returnResults">Determines whether the inner responses of an asynchronous request are returned with the server's response. If false, only the status and PSO-responses are returned.</param>
		public StatusRequest(string asyncRequestId, bool? returnResults):
			this(asyncRequestId, returnResults, null)
		{}

		/// <summary>Initializes a new <see cref="StatusRequest"/> instance.</summary>
		/// <param name="asyncRequestId">The request with this identifier will be requested for a status.</param>
		/// <param name="returnResults">Determines whether the inner responses of an asynchronous request are returned with the server's response. If false, only the status and PSO-responses are returned.</param>
		/// <param name="requestId">The Service Requestor’s ID for correlating this request.</param>
		public StatusRequest(string asyncRequestId, bool? returnResults, string requestId):
			base(requestId, ExecutionMode.None)
        {
            // Unlike CancelRequest, no check is made here: null or empty identifiers are accepted.
            this.AsyncRequestId = asyncRequestId;
            // Null means the attribute is omitted when serialising, leaving the choice to the
            // server.
            this.ReturnResults = returnResults;
        }

        /// <summary>Gets or sets the value of the attribute which determines whether the inner responses of an asynchronous request are returned with the server's response. If <c>False</c>, only the status and PSO-responses are returned.</summary>
        /// <value>Determines whether the inner responses of an asynchronous request are returned with the server's response. If <c>False</c>, only the status and PSO-responses are returned.</value>
        [XmlIgnore]
        public bool? ReturnResults {
			// Marked XmlIgnore because XmlSerializer cannot write a nullable bool as an attribute;
			// it is handled by the extra-attribute hooks below.
			get { return returnResults; }
			set { returnResults = value; }
		}

        /// <summary>Gets or sets the async request identifier of the request for status.</summary>
        /// <value>The async request identifier of the request for status.</value>
        [XmlAttribute("asyncRequestID")]
        public string AsyncRequestId {
            get { return asyncRequestId; }
            set { asyncRequestId = value; }
        }

		/// <summary>Deserialize extra, non-standard SPML attribute.</summary>
		/// <param name="xmlAttribute">The xml attribute to deserialize</param>
		/// <remarks>The implementation handles <c>returnResults</c> (<see cref="ReturnResults"/> field) attribute.</remarks>
		protected override void DeserializeExtraAttribute(XmlAttribute xmlAttribute)
		{
		    if (xmlAttribute == null) {
		        throw new ArgumentNullException("xmlAttribute");
		    }

		    if (StringComparer.Ordinal.Equals(xmlAttribute.Name, returnResultsAttribute))
			{
				// Accepts "1", "0", or "True" or "False" in any case, with surrounding white space;
				// any other text makes Convert throw a FormatException.
				string value = xmlAttribute.Value.Trim();
				returnResults = value == "1" ? true : value == "0" ? false : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
				// Returns so that the base handler never sees this attribute.
				return;
			}

			// Every attribute other than returnResults is handled by the base class.
			base.DeserializeExtraAttribute(xmlAttribute);
		}

		/// <summary>Adds extra SPML attributes (<paramref name="extraAttributes"/>).</summary>
		/// <param name="extraAttributes">The collection in which the result is stored.</param>
		/// <param name="xmlDocument">Represents document that the result attributes belong to.</param>
		/// <remarks>The implementation handles <c>returnResults</c> (<see cref="ReturnResults"/> field) SPML attribute.</remarks>
		protected override void AddExtraAttributesForSerializing(IList<XmlAttribute> extraAttributes, XmlDocument xmlDocument)
		{
		    if (extraAttributes == null) {
		        throw new ArgumentNullException("extraAttributes");
		    }
		    if (xmlDocument == null) {
		        throw new ArgumentNullException("xmlDocument");
		    }
		    // Base attributes are added first, so returnResults comes after them in the output.
		    base.AddExtraAttributesForSerializing(extraAttributes, xmlDocument);
			// A null value writes no attribute, so a round trip keeps null instead of turning it
			// into false.
			if (this.returnResults != null)
			{
				var attribute = xmlDocument.CreateAttribute(returnResultsAttribute);
				// XmlConvert.ToString gives "true" or "false", which Convert.ToBoolean above reads back.
				attribute.Value = XmlConvert.ToString(returnResults.Value);
				extraAttributes.Add(attribute);
			}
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

			var other = obj as StatusRequest;
			if (other == null)
			{
				return false;
			}

			if (!base.Equals(obj))
			{
				return false;
			}

			if (!StringComparer.Ordinal.Equals(AsyncRequestId, other.AsyncRequestId)) {
				return false;
			}

			// Nullable comparison: null equals only null, so null and false are different.
			if (ReturnResults != other.ReturnResults) {
				return false;
			}
            
			return true;
		}

		/// <summary>Serves as a hash function for a particular type.</summary>
		/// <returns>A hash code for the current <see cref="System.Object"/>.</returns>
		public override int GetHashCode()
		{
			// A null ReturnResults hashes to 0 through Nullable.GetHashCode, so no null check is
			// needed.
			return base.GetHashCode() ^
				(AsyncRequestId == null ? 0 : StringComparer.Ordinal.GetHashCode(AsyncRequestId))
				^ ReturnResults.GetHashCode()
				^ -1895632911;
		}
	}
}
