/*
 * Chooses between the two WebUIConfigurationParameters subclasses, common sign-in page and web UI
 * type parameters, by the "ConfigurationType" property. Any other value returns null and is
 * rejected by the base converter.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Daldalio.Adaxes.Web.Common.Configuration;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class WebUIConfigurationParametersConverter :
		AbstractClassConverter<WebUIConfigurationParameters, WebUIConfigurationType>
	{
		protected override String PropertyName
		{
			get { return "ConfigurationType"; }
		}

		protected override Type TryDetermineType(WebUIConfigurationType typeId)
		{
			switch (typeId)
			{
				case WebUIConfigurationType.CommonSignInPage:
					return typeof (CommonSignInConfigurationParameters);
				case WebUIConfigurationType.WebUIType:
					return typeof (WebUITypeConfigurationParameters);
				default:
					return null;
			}
		}
	}
}
