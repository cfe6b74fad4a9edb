/*
 * Configures the abstract-class JSON converter for WebUIConfigurationParameters. It gives the
 * converter the name of the type property and maps each WebUIConfigurationType value to its
 * concrete class.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using System;

    using Daldalio.Adaxes.Web.Core.Utils.Json;

    public class WebUIConfigurationParametersJsonConverter :
        AbstractClassConverter<WebUIConfigurationParameters, WebUIConfigurationType>
    {
        protected override string PropertyName
        {
            get { return "ConfigurationType"; }
        }

        protected override Type TryDetermineType(WebUIConfigurationType typeId)
        {
            switch (typeId)
            {
                case WebUIConfigurationType.CommonSignInPage:
                    return typeof(CommonSignInConfigurationParameters);
                case WebUIConfigurationType.WebUIType:
                    return typeof(WebUITypeConfigurationParameters);
                // Values without a case yield null, so a new configuration type needs a new case
                // here.
                default:
                    return null;
            }
        }
    }
}
