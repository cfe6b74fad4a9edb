using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Core.Configuration.Api
{
    /// <summary>
    /// Gets WebUI configuration.
    /// </summary>
    public class GetConfigRequest : IRequest<WebInterfaceConfigurationBase>
    {
        /// <summary>
        /// Gets or sets a name of configuration to return.
        /// </summary>
        public string ConfigName { get; set; }
    }
}
