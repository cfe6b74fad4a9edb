/*
 * Signals that a directory search went over its size limit. The parameterless constructor uses a
 * customizable resource message, and the serialization constructor lets the exception be rebuilt
 * from serialized data.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	[Serializable]
	public class SearchSizeLimitExceededException : Exception
	{
		public SearchSizeLimitExceededException()
			: this(Customizable.Directory.ErrorSizeLimitExceeded_Srv)
		{
		}

		public SearchSizeLimitExceededException(string message)
			: base(message)
		{
		}

		public SearchSizeLimitExceededException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected SearchSizeLimitExceededException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
