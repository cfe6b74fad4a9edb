using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// A special exception, returned by utility functions when a user does not have sufficient permissions to
	/// read information on a domain. We want to distinguish this error from other errors because we want
	/// to ask a user for confirmation in this case: it is quite possible that he just didn't enter the credentials
	/// so it is unnessessary to show a warning box.
	/// </summary>
	[Serializable]
	public class DomainIsNotTrustedException : Exception
	{
		/// <summary>
		/// Kept apart from other errors so that callers can ask for confirmation instead of showing
		/// a warning.
		/// </summary>
		public DomainIsNotTrustedException()
		{
		}

		public DomainIsNotTrustedException(string message)
			: base(message)
		{
		}

		public DomainIsNotTrustedException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Needed so the exception can be deserialized across remoting or serialization boundaries.
		/// </summary>
		protected DomainIsNotTrustedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
