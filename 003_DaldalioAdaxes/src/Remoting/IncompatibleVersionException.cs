using System;
using System.Runtime.Serialization;

using Interop = Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Remoting
{
    /// <summary>
    /// The exception that is thrown when the version of an application doesn't fit
    /// the version of a service that application tries to connect.
    /// </summary>
    [Serializable]
    [Obsolete("Use ServiceUnavailableException.CreateVersionIncompatibleException method.")]
    public class IncompatibleVersionException : Exception
    {
        /// <summary>
        /// Win32 code that FromWin32 turns into the HResult on every construction path,
        /// deserialization included, so callers see the same code.
        /// </summary>
        private const int ErrorConnectionRefused = 1225;

        public IncompatibleVersionException()
        {
            HResult = Interop.ComHresult.FromWin32(ErrorConnectionRefused);
        }

        public IncompatibleVersionException(string message)
            : base(message)
        {
            HResult = Interop.ComHresult.FromWin32(ErrorConnectionRefused);
        }

        public IncompatibleVersionException(string message, Exception innerException)
            : base(message, innerException)
        {
            HResult = Interop.ComHresult.FromWin32(ErrorConnectionRefused);
        }

        protected IncompatibleVersionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            HResult = Interop.ComHresult.FromWin32(ErrorConnectionRefused);
        }
    }
}
