/*
 * Supplies the display-name properties and the custom user image property from the web interface
 * configuration. Any other kind of configuration yields null for both.
 */
using System;

using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.App.Configuration
{
    [ServiceRegistration(typeof(ICreateDirectoryObjectDtoCustomization))]
    public class CreateDirectoryObjectDtoCustomization : ICreateDirectoryObjectDtoCustomization
    {
        public CreateDirectoryObjectDtoCustomization(WebInterfaceConfigurationBase configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            // A non-web-interface configuration is stored as null, which makes both properties
            // below return null.
            this.configuration = configuration as WebInterfaceConfiguration;
        }


        public string[] DisplayNameProperties => configuration?.AdvancedParameters.DisplayNameProperties;


        /// <summary>
        /// The property name is returned only when CustomPropertyEnabled is true; false or no
        /// configuration gives null.
        /// </summary>
        public string CustomUserImageProperty
        {
            get
            {
                bool? enabled = null;
                if (configuration != null)
                {
                    enabled = configuration.UserImages.CustomPropertyEnabled;
                }

                if (enabled != true)
                    return null;

                return configuration.UserImages.CustomProperty;
            }
        }

        private readonly WebInterfaceConfiguration configuration;
    }
}
