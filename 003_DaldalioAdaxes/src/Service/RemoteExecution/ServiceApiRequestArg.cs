using System;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Service.RemoteExecution.Json;

namespace Daldalio.Adaxes.Service.RemoteExecution
{
    /// <summary>
    /// Defines a method argument.
    /// </summary>
    [JsonConverter(typeof(ServiceApiRequestArgJsonConverter))]
    public readonly struct ServiceApiRequestArg
    {
        /// <summary>
        /// Gets a method argument type.
        /// </summary>
        public Type ArgType { get; }

        /// <summary>
        /// Gets a method argument value.
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// Initializes an instance of ServiceApiRequestArg.
        /// </summary>
        /// <param name="argType">A method argument type.</param>
        /// <param name="value">A method argument value.</param>
        public ServiceApiRequestArg(Type argType, object value)
        {
            // Both values are stored as given, so a null type or value is not rejected here; the
            // JSON converter writes the value using ArgType as its declared type.
            this.ArgType = argType;
            this.Value = value;
        }
    }
}
