using System;
using System.Configuration;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Directory.Configuration
{
    /// <summary>
    /// Exception thrown when Adaxes configuration settings are not correct or are missing.
    /// </summary>
    [Serializable]
    public class AdaxesConfigurationException : ConfigurationErrorsException
    {
        /// <summary>
        /// Initializes an instance of <see cref="AdaxesConfigurationException"/> class.
        /// </summary>
        public AdaxesConfigurationException() : base()
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="AdaxesConfigurationException"/> class using raw message.
        /// </summary>
        /// <param name="message">Message that describes the configuration error.</param>
        public AdaxesConfigurationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="AdaxesConfigurationException"/> class using a message and an inner exception.
        /// </summary>
        /// <param name="message">Message that describes the configuration error.</param>
        /// <param name="innerException">Inner exception.</param>
        public AdaxesConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #region Serialization Support

        /// <summary>
        /// Initializes an instance of <see cref="AdaxesConfigurationException"/> class by deserializing the specified serialization information.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        protected AdaxesConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
