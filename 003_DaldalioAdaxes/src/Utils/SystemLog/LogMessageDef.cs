using Daldalio.Adaxes.Adsi.Resources;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Utils.SystemLog
{
    /// <summary>
    /// Represents the class that describes message ID, type, and format string.
    /// </summary>
    public class LogMessageDef
    {
        /// <summary>
        /// Initializes a new instance of the LogMessageDef
        /// class using the specified ID, default type and message.
        /// </summary>
        /// <param name="id">An integer representing ID of the message.</param>
        /// <param name="message">
        /// Message string tht can optional contains substitution parameters (see String.Format method for details).
        /// </param>
        /// <param name="defaultType">Default message type.</param>
        public LogMessageDef(int id, string message, MessageType defaultType)
        {
            Id = id;
            DefaultType = defaultType;
            Message = message;
        }

        /// <summary>
        /// Gets the ID of the message.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Gets the default type of the message.
        /// </summary>
        public MessageType DefaultType { get; }

        /// <summary>
        /// Gets the format string of the message.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Formats the log message with the specified parameters.
        /// </summary>
        /// <param name="parameters">substitution parameters</param>
        /// <param name="options">Additional information.</param>
        /// <returns>
        /// Formatted log message.
        /// </returns>
        public string Format(object[] parameters, LogMessageOptions? options)
        {
            var exception = options?.Exception;
            var additionalInfo = options?.AdditionalInfo;
            // AdditionalInfo counts only if its ToString output is non-empty, so an object that
            // prints as empty is ignored.
            var notEmptyRequestStr = additionalInfo is not null && !string.IsNullOrEmpty(additionalInfo.ToString());

            if (exception == null && !notEmptyRequestStr)
            {
                // With nothing extra, the plain formatted message is returned. The invariant
                // culture keeps numbers and dates the same whatever the machine locale.
                return string.Format(CultureInfo.InvariantCulture, Message, parameters);
            }

            StringBuilder result = new();
            result.AppendFormat(CultureInfo.InvariantCulture, Message, parameters);

            if (notEmptyRequestStr)
            {
                // A blank line separates each block: message, additional info, then exception.
                result.AppendLine();
                result.AppendLine();
                result.Append(additionalInfo);
            }

            if (exception is not null)
            {
                result.AppendLine();
                result.AppendLine();
                // The exception is printed through its ToString, which includes the type, message
                // and stack trace.
                result.AppendFormat(CultureInfo.InvariantCulture,
                    "{0}: {1}"
                    , Strings.Exception
                    , exception
                );
            }

            return result.ToString();
        }
    }
}
