/*
 * Exception type for a search that exceeds its size limit, with a default resource message and
 * serialization support.
 */
using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    [Serializable]
    public class SearchSizeLimitExceededException : Exception
    {
        /// <summary>
        /// Uses the ErrorSizeLimitExceeded resource string when no message is given.
        /// </summary>
        public SearchSizeLimitExceededException()
            : this(Strings.ErrorSizeLimitExceeded)
        {
        }

        public SearchSizeLimitExceededException(string message)
            : base(message)
        {
        }

        public SearchSizeLimitExceededException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets the Serializable exception be rebuilt during deserialization.
        /// </summary>
        protected SearchSizeLimitExceededException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }
    }
}
