/*
 * Holds the request id and execution mode that SPML requests carry as XML attributes, on top of
 * Extensible. Derived requests pass both values up through the protected constructors. Their
 * Equals and GetHashCode chain through these overrides, which compare the id ordinally and the
 * mode by value.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
	/// <summary>
	/// Base class for all requests. It should not be used to create
	/// policy-complying envelopes.
	/// </summary>
	public abstract class Request : Extensible
	{
		private string requestId;
		private ExecutionMode executionMode;

		protected Request()
		{
		}

		/// <summary>
		/// For callers that need a mode but no request id.
		/// </summary>
		protected Request(ExecutionMode executionMode)
			: this(null, executionMode)
		{
		}

		protected Request(string requestId, ExecutionMode executionMode)
		{
			this.RequestId = requestId;
			this.ExecutionMode = executionMode;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
				return true;
			if (obj == null)
				return false;
			Request other = obj as Request;
			if (other == null)
				return false;

			if (!base.Equals(obj))
				return false;
			// Ordinal comparison makes ids case-sensitive, and two null ids count as equal.
			return StringComparer.Ordinal.Equals(RequestId, other.RequestId)
				&& ExecutionMode == other.ExecutionMode;
		}

		public override int GetHashCode()
		{
			// A null id contributes 0, which matches Equals, where null ids are equal.
			return base.GetHashCode()
				^ ((RequestId == null) ?
					0 : StringComparer.Ordinal.GetHashCode(RequestId))
				^ ExecutionMode.GetHashCode()
				^ 1533965758;
		}

		/// <summary>
		/// Id for current request
		/// </summary>
		[XmlAttribute("requestID")]
		public string RequestId
		{
			get { return this.requestId; }
			set { this.requestId = value; }
		}

		/// <summary>
		/// Execution mode for current request
		/// </summary>
		[XmlAttribute("executionMode")]
		[DefaultValue(ExecutionMode.None)]
		public ExecutionMode ExecutionMode
		{
			get { return this.executionMode; }
			set { this.executionMode = value; }
		}
	}
}
