/*
 * ArgumentException subtype for search-base errors, with the standard constructors; the protected
 * one rebuilds it during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Adsi.Search
{
	[Serializable]
	public class InvalidSearchBaseException : ArgumentException
	{
		public InvalidSearchBaseException()
		{
		}

		public InvalidSearchBaseException(String message)
			: base(message)
		{
		}

		public InvalidSearchBaseException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected InvalidSearchBaseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

}//end namespace Daldalio.Adaxes.Adsi.Search
