/*
 * Exception carrying a reason code alongside the usual message and inner exception. The reason
 * survives binary serialization: GetObjectData writes it after the base data, and the protected
 * constructor reads it back by the same key.
 */
namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class SelfPasswordResetException : Exception
    {
        /// <summary>
        /// Stays at the enum's default value when a constructor without a reason is used.
        /// </summary>
        private SelfPasswordResetExceptionReason reason;
        private const string fieldNameReason = "Reason";

        public SelfPasswordResetException() { }

        public SelfPasswordResetException(SelfPasswordResetExceptionReason reason)
        {
            this.reason = reason;
        }

        public SelfPasswordResetException(SelfPasswordResetExceptionReason reason, string message)
            : base(message)
        {
            this.reason = reason;
        }

        public SelfPasswordResetException(string message) : base(message) { }


        public SelfPasswordResetException(string message, Exception innerException)
            : base(message, innerException) { }


        protected
            SelfPasswordResetException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Reads the entry GetObjectData wrote under the same key as an Int32 and casts it back
            // to the enum.
            this.reason = (SelfPasswordResetExceptionReason)info.GetInt32(fieldNameReason);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // Base data is written first, so the message and inner exception are kept alongside
            // the reason.
            base.GetObjectData(info, context);
            info.AddValue(fieldNameReason, this.reason);
        }

        public SelfPasswordResetExceptionReason Reason
        {
            get { return reason; }
        }
    }
}
