using System;

namespace Daldalio.Adaxes.Utils.Security
{
    /// <summary>Exception that is thrown on internal error of credential manager.</summary>
    /// <threadsafety static="true" instance="false" />
    public class ManageCredentialException : Exception
    {
        public ManageCredentialException()
        { }

        public ManageCredentialException(string message)
            : base(message)
        { }

        /// <summary>
        /// Wraps cryptographic and platform failures from protecting or unprotecting data, keeping
        /// the cause as the inner exception.
        /// </summary>
        public ManageCredentialException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
