using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// The interface represents a factory which creates instances of <see cref="IConfigurationConverter"/>.
    /// </summary>
    public interface IConfigurationConverterFactory
    {
        /// <summary>
        /// Creates the available <see cref="IConfigurationConverter"/> instances.
        /// </summary>
        IEnumerable<IConfigurationConverter> CreateConfigurationConverters();

        /// <summary>
        /// Creates the available <see cref="IRestApiConfigurationConverter"/> instances.
        /// </summary>
        IEnumerable<IRestApiConfigurationConverter> CreateRestApiConfigurationConverters();

        /// <summary>
        /// Creates the instance of specific type.
        /// </summary>
        /// <typeparam name="T">The type of converter.</typeparam>
        T CreateConfigurationConverter<T>() where T : IConfigurationConverter;
    }
}
