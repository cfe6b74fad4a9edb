using System;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// Represents the information related to Configurator's Logger events and errors.
    /// </summary>
    public class ConfiguratorLoggerEventArgs : EventArgs
    {
        private readonly Exception exception;

        private readonly string message;

        private readonly MessageType type;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfiguratorLoggerEventArgs"/> class.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="type">The type.</param>
        internal ConfiguratorLoggerEventArgs(Exception exception, MessageType type)
        {
            this.exception = exception;
            this.type = type;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfiguratorLoggerEventArgs"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        internal ConfiguratorLoggerEventArgs(string message, MessageType type)
        {
            this.message = message;
            this.type = type;
        }

        /// <summary>
        /// Gets an exception (if any) which has occured.
        /// </summary>
        /// <value>The exception.</value>
        public Exception Exception
        {
            get { return this.exception; }
        }

        /// <summary>
        /// Gets a plain log message or exception message (the property <see cref="Exception"/> is not null) 
        /// which has occured.
        /// </summary>
        public string Message
        {
            // An explicit message takes precedence over the exception text. If neither is set, the
            // result is null.
            get
            {
                if (string.IsNullOrEmpty(this.message) == false)
                {
                    return this.message;
                }

                if (this.exception != null)
                {
                    return this.exception.Message;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets a type of the message.
        /// </summary>
        public MessageType Type
        {
            get { return this.type; }
        }
    }
}
