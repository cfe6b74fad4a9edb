/*
 * Exception type with the standard constructor set; the protected SerializationInfo constructor
 * lets [Serializable] instances be rebuilt when deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Utils.Ldif
{
	[Serializable]
	public class LdifException : Exception
	{
		public LdifException()
		{
		}

		public LdifException(string message) : base(message)
		{
		}

		public LdifException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected LdifException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
