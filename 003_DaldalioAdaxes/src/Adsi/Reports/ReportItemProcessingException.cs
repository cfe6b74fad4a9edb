/*
 * Exception for failures while processing a report item. It offers the standard constructors,
 * including the protected one used when a serialized instance is restored.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Adsi.Reports {
	[Serializable]
	public class ReportItemProcessingException : Exception {
		public ReportItemProcessingException() : base() {
		}

		public ReportItemProcessingException(string message) : base(message) {
		}

		public ReportItemProcessingException(string message, Exception innerException) : base(message, innerException) {
		}

		protected ReportItemProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}
	}
}
