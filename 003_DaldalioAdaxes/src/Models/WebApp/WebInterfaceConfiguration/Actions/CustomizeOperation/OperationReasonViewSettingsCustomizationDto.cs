/*
 * Overrides of the operation-reason view settings for a customized operation, built on the generic
 * settings-override shape.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation
{
	public class OperationReasonViewSettingsCustomizationDto : SettingsOverrideDto<OperationReasonViewSettingsDto>
	{
	}
}
