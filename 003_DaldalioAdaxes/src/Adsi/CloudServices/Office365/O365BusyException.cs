/*
 * A serializable exception type derived from O365Exception, whose constructors just forward the
 * message, inner exception or serialization data to the base.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	[Serializable]
	public class O365BusyException : O365Exception
	{
		public O365BusyException() { }
		public O365BusyException(string message)
			: base(message) { }
		public O365BusyException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		/// Lets the exception be rebuilt from SerializationInfo when it is deserialized.
		/// </summary>
		protected O365BusyException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
