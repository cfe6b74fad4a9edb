/*
 * Signals invalid mail settings as an InvalidOperationException subtype, so handlers for that base
 * type also catch it; the protected constructor lets the exception be restored from serialized
 * data.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Management
{
    [Serializable]
    public class InvalidMailSettingsException : InvalidOperationException
    {
        public InvalidMailSettingsException() { }
        public InvalidMailSettingsException(string message) : base(message) { }
        public InvalidMailSettingsException(string message, Exception innerException) : base(message, innerException) { }
        protected InvalidMailSettingsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
