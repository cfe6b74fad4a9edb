using System;

namespace Daldalio.Adaxes
{
    /// <summary>
    /// LoggerEvent event stuff.
    /// </summary>
    public class LoggerEventArgs : EventArgs
    {
        private readonly int id;
        private readonly Exception exception;
        private readonly string message;
        private readonly MessageType type;

        /// <summary>
        /// Id stays 0 for entries built by these internal constructors.
        /// </summary>
        internal LoggerEventArgs(Exception exception)
        {
            this.exception = exception;
            this.type = MessageType.Error;
        }

        internal LoggerEventArgs(string message)
        {
            this.message = message;
            this.type = MessageType.Information;
        }

        internal LoggerEventArgs(Exception exception, MessageType type)
        {
            this.exception = exception;
            this.type = type;
        }

        internal LoggerEventArgs(string message, MessageType type)
        {
            this.message = message;
            this.type = type;
        }

        /// <summary>
        /// Initializes a new instance of the LoggerEventArgs class.
        /// </summary>
        /// <param name="id">Message ID, possibly 0.</param>
        /// <param name="message">Log message.</param>
        /// <param name="type">Message type.</param>
        public LoggerEventArgs(int id, string message, MessageType type)
        {
            this.id = id;
            this.message = message;
            this.type = type;
        }

        /// <summary>
        /// Gets log messsage Id
        /// </summary>
		public int Id
        {
            get { return id; }
        }

        /// <summary>
        /// Returns the exception occurred.
        /// </summary>
        public Exception Exception
        {
            get { return exception; }
        }

        /// <summary>
        /// Returns message, associated with exception, or log message.
        /// </summary>
        public string Message
        {
            get
            {
                // An empty message counts as absent, so the exception's message is used in that
                // case.
                if (!string.IsNullOrEmpty(message))
                {
                    return message;
                }
                if (exception != null)
                {
                    return exception.Message;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns message type.
        /// </summary>
        public MessageType Type
        {
            get { return type; }
        }
    }
}
