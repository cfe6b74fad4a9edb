/*
 * Declares an exception type that adds no members of its own; each constructor forwards its
 * arguments unchanged to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// Serializable, with the standard constructor set, so it can cross serialization boundaries.
    /// </summary>
    [Serializable]
    public class WebInterfaceConfigurationException : Exception
    {
        public WebInterfaceConfigurationException()
        {
        }

        public WebInterfaceConfigurationException(string message) : base(message)
        {
        }

        public WebInterfaceConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The runtime calls this when it rebuilds the exception from serialized data, so removing
        /// it would break deserialization.
        /// </summary>
        protected WebInterfaceConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
