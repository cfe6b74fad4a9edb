/*
 * Defines a serializable exception for a configuration parameter that could not be updated,
 * carrying the failing element's path in ElementPath. The serialization constructor and
 * GetObjectData read and write that path under the same key, so it survives a round trip through
 * SerializationInfo.
 */
namespace Daldalio.Adaxes.Web.Migration.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown when a configuration parameter cannot be updated.
    /// </summary>
    [Serializable]
    public class WriteParameterException : Exception
    {
        /// <summary>
        /// This key is shared by GetObjectData and the serialization constructor, so changing it on
        /// only one side loses ElementPath when deserializing.
        /// </summary>
        private const string KeyElementPath = "ElementPath";

        public WriteParameterException()
        {
        }

        public WriteParameterException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The path goes only into the message text, so ElementPath stays null unless it is set
        /// afterwards.
        /// </summary>
        public WriteParameterException(string elementPath, Exception inner)
            : base(BuildMessage(elementPath), inner)
        {
        }

        protected WriteParameterException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info != null)
            {
                this.ElementPath = info.GetString(KeyElementPath);
            }
        }

        /// <summary>
        /// Gets or sets the path of the element that failed to update.
        /// </summary>
        public string ElementPath { get; set; }

        /// <inheritDoc />
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(KeyElementPath, this.ElementPath);
        }

        private static string BuildMessage(string elementPath)
        {
            return string.Format("Failed to update parameter {0}.", elementPath);
        }
    }
}
