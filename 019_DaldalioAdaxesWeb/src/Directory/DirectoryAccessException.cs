/*
 * Exception type for directory access failures; it adds no members beyond the standard
 * constructors, including the serialization one needed for a [Serializable] exception.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Directory
{
	[Serializable]
	public class DirectoryAccessException : Exception
	{
		public DirectoryAccessException()
		{
		}

		public DirectoryAccessException(string message) : base(message)
		{
		}

		public DirectoryAccessException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected DirectoryAccessException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
