/*
 * Maps a configuration to the restrictor that matches its Type. Sign-in and web interface
 * configurations get their own restrictors. A Configurator configuration gets a restrictor wrapped
 * around one built recursively for its nested configuration, if it has one.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Restrictors
{
    /// <summary>
    /// Provides <see cref="IConfigurationRestrictor"/> for the specific type of <see cref="WebInterfaceConfigurationBase"/>.
    /// </summary>
    internal class ConfiguratorConfigurationRestrictorProvider : ConfigurationRestrictorProvider
    {
        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"><paramref name="configuration"/> is null.</exception>
        /// <exception cref="NotSupportedException"><paramref name="configuration"/> has unsupported type.</exception>
        public override IConfigurationRestrictor GetRestrictor(WebInterfaceConfigurationBase configuration)
        {
            if (configuration is null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Each cast relies on Type agreeing with the runtime class of the configuration; if
            // they disagree, the cast throws InvalidCastException.
            switch (configuration.Type)
            {
                case WebInterfaceConfigurationType.CommonSignIn:
                    return new CommonSignInConfigurationRestrictor((CommonSignInConfiguration)configuration);

                case WebInterfaceConfigurationType.WebInterface:
                    return new WebUITypeConfigurationRestrictor((WebInterfaceConfiguration)configuration);

                case WebInterfaceConfigurationType.Configurator:
                    var config = (Web.Common.Configuration.ConfiguratorConfiguration)configuration;
                    // Stays null when there is no nested configuration, which makes the
                    // Configurator restrictor use its default object classes.
                    IConfigurationRestrictor nested = null;
                    if (config.NestedConfiguration != null)
                    {
                        // A nested web interface configuration yields a
                        // WebUITypeConfigurationRestrictor for the outer restrictor to delegate
                        // to. A nested Configurator configuration recurses again and yields
                        // another wrapping restrictor.
                        nested = GetRestrictor(config.NestedConfiguration);
                    }

                    return new ConfiguratorConfigurationRestrictor(nested);

                default:
                    throw new NotSupportedException();
            }
        }
    }
}
