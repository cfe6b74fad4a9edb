using System;
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <summary>
    /// Represent exceptions that are thrown during domain initialization.
    /// </summary>
    [CLSCompliant(false)]
    internal class DomainInitializationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DomainInitializationException"/> class.
        /// </summary>
        /// <param name="message">The exception message, describing the exception that occurred.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception, or <code>null</code> if no inner exception is
        /// specified.
        /// </param>
        /// <param name="notInitializedDomain">The domain for which initialization is failed.</param>
        public DomainInitializationException(string message, Exception innerException,
            ManagedDomain notInitializedDomain)
            : base(message, innerException)
        {
            // The domain is kept for callers that need to know which domain failed; it may be null
            // if the caller passes null.
            this.notInitializedDomain = notInitializedDomain;
        }

        /// <summary>
        /// Gets the domain for which initialization is failed.
        /// </summary>
        public ManagedDomain NotInitializedDomain
        {
            get
            {
                return notInitializedDomain;
            }
        }

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private ManagedDomain notInitializedDomain;
    }
}
