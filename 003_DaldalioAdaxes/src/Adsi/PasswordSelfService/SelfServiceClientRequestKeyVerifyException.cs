/*
 * Exception type with the usual constructors and no extra state. The protected constructor lets
 * binary serialization rebuild it, restoring only the base Exception data.
 */
namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class SelfServiceClientRequestKeyVerifyException : Exception
    {
        public SelfServiceClientRequestKeyVerifyException()
        { }

        public SelfServiceClientRequestKeyVerifyException(string message)
            : base(message)
        { }

        public SelfServiceClientRequestKeyVerifyException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected SelfServiceClientRequestKeyVerifyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
