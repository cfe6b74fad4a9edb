/*
 * Declares two exception types for the brute-force protection controls, one named for an invalid
 * captcha and one for incomplete validation. Each has only the standard constructors, including
 * the serialization constructor required by [Serializable], and carries no extra data.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Common.Controls.BruteForceProtection
{
    [Serializable]
    public class InvalidCaptchaException : Exception
    {
        public InvalidCaptchaException()
        {
        }

        public InvalidCaptchaException(string message)
            : base(message)
        {
        }

        public InvalidCaptchaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected InvalidCaptchaException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class ValidationIncompleteException : Exception
    {
        public ValidationIncompleteException()
        {
        }

        public ValidationIncompleteException(string message)
            : base(message)
        {
        }

        public ValidationIncompleteException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ValidationIncompleteException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
