/*
 * Exception type for an invalid target object. It provides the standard constructors, including
 * the serialization constructor that a Serializable exception needs.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Home
{
    [Serializable]
	public class InvalidTargetObjectException : Exception
	{
		#region Ctors

		public InvalidTargetObjectException()
		{}

		public InvalidTargetObjectException(string message)
			: base(message)
		{}

		public InvalidTargetObjectException(string message, Exception innerException)
			: base(message, innerException)
		{}

	    /// <summary>
	    /// Lets the runtime rebuild the exception from serialized data.
	    /// </summary>
	    protected InvalidTargetObjectException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{}
		#endregion
	}
}
