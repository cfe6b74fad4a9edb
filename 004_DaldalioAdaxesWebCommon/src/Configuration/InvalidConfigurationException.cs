/*
 * Exception for invalid configuration. Its three constructors pass straight to System.Exception:
 * one with nothing, one with a message, and one with a message and an inner exception.
 */
using System;


namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException()
            : base()
        {
        }

        public InvalidConfigurationException(string message)
            : base(message)
        {
        }

        public InvalidConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
