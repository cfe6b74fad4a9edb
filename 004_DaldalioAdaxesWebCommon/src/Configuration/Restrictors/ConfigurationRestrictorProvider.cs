/*
 * Declares the abstract provider that derived classes implement to build a configuration
 * restrictor from a web interface configuration.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Common.Configuration.Restrictors
{
    public abstract class ConfigurationRestrictorProvider : IConfigurationRestrictorProvider
    {
        public abstract IConfigurationRestrictor GetRestrictor(
            WebInterfaceConfigurationBase configuration);
    }
}
