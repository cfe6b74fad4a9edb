/*
 * Settings overrides for converting a mailbox in a customized operation, built on the generic
 * settings-override shape with Exchange conversion settings.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation
{
	public class ConvertMailboxSettingsCustomizationDto : SettingsOverrideDto<ConvertMailboxSettingsDto>
	{
	}
}
