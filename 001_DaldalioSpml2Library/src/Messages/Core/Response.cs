/*
 * Base SPML response: a status, the id of the request it answers, an optional standard error code
 * and a list of free-text error messages, all mapped to XML. Success-style constructors set the
 * status and request id. The error constructors set Status to Failure and record the code and,
 * when it is non-empty, one message. ErrorMessages is created on first read, so it is never null
 * to callers, Equals or GetHashCode. Derived responses extend the Equals and GetHashCode chain
 * that starts here.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
	/// <summary>
	/// Base class for response messages.
	/// </summary>
	[Serializable]
	[XmlRoot(ElementName = "response", Namespace = "urn:oasis:names:tc:SPML:2:0")]
	public class Response : Extensible
	{
		public const string ElementName = "response";

		private Collection<string> errorMessages;
		private StatusCode status;
		private string requestId;
		private ErrorCode errorCode;

		public Response()
		{
		}

		public Response(StatusCode status)
			: this(status, null)
		{
		}

		public Response(StatusCode status, string requestId)
		{
			this.Status = status;
			this.RequestId = requestId;
		}

		public Response(ErrorCode errorCode, string errorMessage)
			: this(errorCode, errorMessage, null)
		{
		}

		/// <summary>
		/// Example: new Response(code, "", "r1") gives Status Failure, that code, RequestId "r1"
		/// and no messages, because null or empty text is not added.
		/// </summary>
		public Response(ErrorCode errorCode, string errorMessage, string requestId)
		{
			this.Status = StatusCode.Failure;
			this.ErrorCode = errorCode;
			if (!string.IsNullOrEmpty(errorMessage))
				this.ErrorMessages.Add(errorMessage);
			this.RequestId = requestId;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
				return true;
			if (obj == null)
				return false;
			Response other = obj as Response;
			if (other == null)
				return false;

			if (!base.Equals(obj))
				return false;
			// ErrorMessages is read through its getter, so a response whose list was never touched
			// compares as having an empty list.
			CollectionEqualityComparer<string> collectionComparer =
				new CollectionEqualityComparer<string>();
			if (!collectionComparer.AreEquivalent(this.ErrorMessages, other.ErrorMessages))
				return false;
			// Request ids compare ordinally and case-sensitively, and null ids are equal.
			return StringComparer.Ordinal.Equals(this.RequestId, other.RequestId)
				&& this.Status == other.Status
				&& this.ErrorCode == other.ErrorCode;
		}

		public override int GetHashCode()
		{
			CollectionEqualityComparer<string> collectionComparer =
				new CollectionEqualityComparer<string>();
			// ErrorCode contributes 0 when it is the zero enum value, and a null RequestId
			// contributes 0. Both cases line up with Equals.
			return base.GetHashCode()
				^ collectionComparer.GetHashCode(this.ErrorMessages)
				^ this.Status.GetHashCode()
				^ ((this.ErrorCode == 0) ? 0 : this.ErrorCode.GetHashCode())
				^ ((this.RequestId == null) ?
					0 : StringComparer.Ordinal.GetHashCode(this.RequestId))
				^ -624832846;
		}

		/// <summary>
		/// Returns the status code of the operation.
		/// </summary>
		[XmlAttribute("status")]
		public StatusCode Status
		{
			get { return this.status; }
			set { this.status = value; }
		}

		/// <summary>
		/// Returns the requestId that has been given a response.
		/// </summary>
		[XmlAttribute("requestID")]
		public string RequestId
		{
			get { return this.requestId; }
			set { this.requestId = value; }
		}

		/// <summary>
		/// Returns a standard error code. See ErrorCode facet.
		/// </summary>
		[XmlAttribute("error")]
		[DefaultValue(ErrorCode.None)]
		public ErrorCode ErrorCode
		{
			get { return this.errorCode; }
			set { this.errorCode = value; }
		}

		/// <summary>
		/// Returns the service-provider specific error messages.
		/// </summary>
		[XmlElement(ElementName = "errorMessage")]
		public Collection<string> ErrorMessages
		{
			get
			{
				Contract.Ensures(Contract.Result<Collection<string>>() != null);
				return this.errorMessages ?? (this.errorMessages = new Collection<string>());
			}
			// Accepts null, and the getter replaces it with a new empty collection on the next
			// read.
			set
			{
				this.errorMessages = value;
			}
		}
	}
}
