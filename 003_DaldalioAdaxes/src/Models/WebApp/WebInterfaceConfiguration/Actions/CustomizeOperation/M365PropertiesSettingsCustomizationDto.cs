/*
 * Overrides of Microsoft 365 properties settings for a customized operation, built on the generic
 * settings-override shape with its settings type.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation
{
	public class M365PropertiesSettingsCustomizationDto : SettingsOverrideDto<M365PropertiesSettingsDto>
	{
	}
}
