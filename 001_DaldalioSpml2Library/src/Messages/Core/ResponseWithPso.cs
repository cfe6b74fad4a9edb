/*
 * Base for responses that return one PSO. The success constructor marks Status Success and stores
 * the PSO. The error constructor leaves Pso null and hands status, code and message to Response.
 * Equality adds the PSO, compared with object.Equals so two null PSOs match.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages.Core
{
	public abstract class ResponseWithPso : Response
	{
		private Pso pso;

		protected ResponseWithPso()
		{
		}

		protected ResponseWithPso(Pso pso, string requestId)
			: base(StatusCode.Success, requestId)
		{
			this.Pso = pso;
		}

		protected ResponseWithPso(ErrorCode errorCode, string errorMessage, string requestId)
			: base(errorCode, errorMessage, requestId)
		{
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
				return true;
			if (obj == null)
				return false;
			ResponseWithPso other = obj as ResponseWithPso;
			if (other == null)
				return false;

			if (!base.Equals(obj))
				return false;

			return object.Equals(this.Pso, other.Pso);
		}

		public override int GetHashCode()
		{
			// A null PSO, as on error responses, contributes 0.
			return base.GetHashCode()
				^ ((this.Pso == null) ? 0 : this.Pso.GetHashCode())
				^ -838421376;
		}

		[XmlElement(ElementName = "pso")]
		public Pso Pso
		{
			get
			{
				return this.pso;
			}
			set
			{
				this.pso = value;
			}
		}
	}
}
