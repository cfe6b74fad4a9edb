using System;

namespace Daldalio.Adaxes.Service.RemoteExecution
{
    /// <summary>
    /// Defines a request to the Adaxes service.
    /// </summary>
    public class ServiceApiRequest
    {
        /// <summary>
        /// Gets or sets the type to which a method was called.
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// Gets or sets a method name.
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets method arguments.
        /// </summary>
        public ServiceApiRequestArg[] Args { get; set; }
    }
}
