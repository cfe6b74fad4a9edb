/*
 * Base for requests that name one PSO. It keeps a PsoIdentifier, serialized as the psoID element,
 * and adds it to the equality and hash chain of BatchableRequest. The identifying constructors and
 * the setter throw ArgumentNullException on null. The parameterless constructor leaves PsoId null
 * until it is assigned.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages.Core
{
	public abstract class RequestWithPsoId : BatchableRequest
	{
		private PsoIdentifier psoId;

		protected RequestWithPsoId()
		{
		}

		protected RequestWithPsoId(PsoIdentifier psoId)
			: this(psoId, null, ExecutionMode.None)
		{
		}

		protected RequestWithPsoId(PsoIdentifier psoId, string requestId,
			ExecutionMode executionMode)
			: base(requestId, executionMode)
		{
			if (psoId == null)
				throw new ArgumentNullException("psoId");
			this.psoId = psoId;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
				return true;
			if (obj == null)
				return false;
			RequestWithPsoId other = obj as RequestWithPsoId;
			if (other == null)
				return false;

			if (!base.Equals(obj))
				return false;
			return object.Equals(this.PsoId, other.PsoId);
		}

		public override int GetHashCode()
		{
			// The null branch covers instances made by the parameterless constructor.
			return base.GetHashCode()
				^ ((this.PsoId == null) ? 0 : PsoId.GetHashCode())
				^ 172961491;
		}

		[XmlElement(ElementName = "psoID")]
		public PsoIdentifier PsoId
		{
			get
			{
				return this.psoId;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				this.psoId = value;
			}
		}

	}
}
