using MediatR;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Configuration.Api
{
    /// <summary>
    /// Request to update WebUI configuration.
    /// </summary>
    public class PatchConfigRequest : IRequest<OperationResult>
    {
        /// <summary>
        /// Constructs the request instance.
        /// </summary>
        /// <param name="configName">A name of configuration to update.</param>
        /// <param name="config">Configuration to update.</param>
        /// <exception cref="ArgumentNullException"><paramref name="configName"/> or <paramref name="config"/> is null.</exception>
        public PatchConfigRequest(
            string configName,
            WebInterfaceConfigurationDtoBase config)
        {
            // Both checks run before any assignment, so a constructed request always has a
            // non-empty name and a non-null config.
            ExceptionHelper.ThrowIfNullOrEmpty(configName, nameof(configName));
            ExceptionHelper.ThrowIfNull(config, nameof(config));

            ConfigName = configName;
            Config = config;
        }

        /// <summary>
        /// Gets a name of configuration to update.
        /// </summary>
        public string ConfigName { get; }

        /// <summary>
        /// Gets <see cref="WebInterfaceConfigurationDtoBase"/> to update.
        /// </summary>
        public WebInterfaceConfigurationDtoBase Config { get; }
    }
}
