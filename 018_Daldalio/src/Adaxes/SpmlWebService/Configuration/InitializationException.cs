/*
 * Exception type for failures while loading the service's startup configuration files; the
 * two-argument form keeps the underlying error as the inner exception.
 */
using System;

namespace Daldalio.Adaxes.SpmlWebService.Configuration
{
    public class InitializationException : Exception
    {
        public InitializationException()
        {
        }

        public InitializationException(string message)
            : base(message)
        {
        }

        public InitializationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
