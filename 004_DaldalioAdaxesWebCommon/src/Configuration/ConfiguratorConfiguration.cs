/*
 * A web interface configuration of the configurator type, built from a
 * ConfiguratorConfigurationDtoBase. That DTO carries the fixed configurator name and a nested
 * configuration. The display name is simply the name. The nested configuration is taken from the
 * DTO once, at construction, and later changes to the DTO's property are not seen.
 */
using System;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class ConfiguratorConfiguration : WebInterfaceConfigurationBase
    {
        /// <summary>
        /// ConfiguratorConfigurationDtoBase.Name returns this value.
        /// </summary>
        public const string ConfigurationName = "<Web Interface Configurator>";

        private readonly WebInterfaceConfigurationBase nestedConfiguration;


        public ConfiguratorConfiguration(ConfiguratorConfigurationDtoBase dto, TranslationCollection translations)
            : base(dto, translations, null)
        {
            if (dto == null)
                throw new ArgumentNullException("dto");

            nestedConfiguration = dto.NestedConfiguration;
        }


        #region Public Members

        public override WebInterfaceConfigurationType Type
        {
            get { return WebInterfaceConfigurationType.Configurator; }
        }

        public override string DisplayName
        {
            get { return Name; }
        }

        public WebInterfaceConfigurationBase NestedConfiguration
        {
            get { return nestedConfiguration; }
        }
        #endregion
    }
}
