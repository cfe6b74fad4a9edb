using System;

namespace Daldalio.Adaxes.Utils.SystemLog
{
    /// <summary>
    /// Options for logging a message.
    /// </summary>
    /// <example>
    /// Logging a message with additional exception info:
    /// new LogMessageOptions{ Exception = ex }
    /// </example>
    public class LogMessageOptions
    {
        /// <summary>
        /// Gets or sets message type for logging.
        /// </summary>
        public System.Nullable<MessageType> MessageType { get; set; }

        /// <summary>
        /// Gets or sets an exception to log.
        /// </summary>
        public Exception? Exception { get; set; }

        /// <summary>
        /// Gets or sets additional information as an object that has a valid value in 'ToString()'.
        /// It can be, for example, request string.
        /// </summary>
        public object? AdditionalInfo { get; set; }
    }
}
