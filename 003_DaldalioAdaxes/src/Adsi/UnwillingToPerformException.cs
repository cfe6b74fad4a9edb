/*
 * An exception whose HResult is built by ComHresult.FromWin32 from the
 * ERROR_DS_UNWILLING_TO_PERFORM code. The shorter constructors chain to the full one, passing null
 * for the missing message and inner exception.
 */
using System;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	public class UnwillingToPerformException : DirectoryComException
	{
		public UnwillingToPerformException()
			: this(null)
		{
		}
		public UnwillingToPerformException(string message)
			: this(message, null)
		{
		}
		public UnwillingToPerformException(string message, Exception inner)
			: base(message, ComHresult.FromWin32(COMConstants.ERROR_DS_UNWILLING_TO_PERFORM), inner)
		{
		}
		protected UnwillingToPerformException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
